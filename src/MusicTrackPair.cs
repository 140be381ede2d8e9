/*
 * ScriptableObject asset holding two AudioClips, lower and upper, creatable from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class MusicTrackPair : ScriptableObject
{
    public AudioClip lower;
    public AudioClip upper;
}
