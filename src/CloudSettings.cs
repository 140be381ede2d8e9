using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How SkyClouds fills the sky: which clouds, how often, how fast and where.
/// </summary>
[CreateAssetMenu(menuName = "Cloud Settings")]
public class CloudSettings : ScriptableObject
{
    public List<Cloud> cloudPrefabs = new List<Cloud>();

    /// <summary>
    /// Seconds between two clouds.
    /// </summary>
    public float spawnRate;

    /// <summary>
    /// Clouds are removed once they pass this far right of the start line.
    /// </summary>
    public float xWidth;

    /// <summary>
    /// World units per step, varied by up to speedVariance either way.
    /// </summary>
    public float speed;
    public float speedVariance;

    /// <summary>
    /// The spawn point lies up to yHeight above and zDepth behind the start line.
    /// </summary>
    public float yHeight;
    public float zDepth;
}
