/*
 * Serializable inspector entry linking a GameEvent to clips AudioManager picks from randomly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EventSound
{
    public GameEvent eventName;
    public List<AudioClip> clips;
    public bool enabled = true;

}
