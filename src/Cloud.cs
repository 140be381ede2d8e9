using UnityEngine;

/// <summary>
/// A cloud that SkyClouds spawned; SkyClouds moves it by velocity every step.
/// </summary>
public class Cloud : MonoBehaviour
{
    /// <summary>
    /// World units per step.
    /// </summary>
    public Vector3 velocity;
}
