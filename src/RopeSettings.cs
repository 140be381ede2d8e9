/*
 * A ScriptableObject asset of rope tuning values, created through the editor's Create menu by
 * CreateAssetMenu; it holds data only and has no behaviour of its own. The Range attributes limit
 * only the inspector sliders, not values assigned from code.
 */
using UnityEngine;

[CreateAssetMenu]
public class RopeSettings : ScriptableObject
{
    [Header("Main rope?")]
    public bool mainRope = true;
    [Header("Simulation mode rope settings")]
    public float maxDistance;
    public bool breakOnObjects;

    [Header("Don't change these")]
    public GameObject ropeSegmentGameObject;

    [Header("Build Mode rope settings")]
    public Color backgroundCollisionColour = Color.red;
    public float ropeLinkLinearDrag = 1;
    public float ropeLinkAngularDrag = 0.05f;
    [Range(1, 10)]
    public float stretchFactorBeforeBreak = 1.5f;
    public float breakForceOnObjects = 1000000f;
    [Range(0, 1)]
    public float ropeLinkInheritVelocityFromPreviousLinkRatio = 1;
    [Range(0, 1)]
    public float ropeLinkGravityScale = .6f;
    public float ropeLinkMass = 5;
    public float linkSpacing = 0.5f;
    public float linkSize = 0.5f;
    [Tooltip("Used with linkspacing to spawn rope links further or closer together than their hinges")]
    [Range(.7f, 1.3f)]    
    public float relativeSpawnDistance = 1f;

}
