/*
 * An asset of per-rider tuning read by RiderController: mass fractions, joint strengths, rope
 * timings, friction materials and damage values.
 */
using UnityEngine;

[CreateAssetMenu]
public class RiderSettings : ScriptableObject
{
    /// <summary>
    /// The sum of the seven mass fractions, recomputed by OnValidate when the asset changes in the
    /// editor; SetBodyPartMasses divides by it so the parts add up to totalMass.
    /// </summary>
    [HideInInspector] public float totalPercentageMass;

    [Header("Weight distribution")] public float totalMass = 10.0f;

    /// <summary>
    /// These are fractions, not masses, and they need not add up to 1 because they are normalised
    /// by totalPercentageMass.
    /// </summary>
    [Range(0.0f, 1.0f)] public float headMass;

    [Range(0.0f, 1.0f)] public float bodyMass;

    [Range(0.0f, 1.0f)] public float upperLegsMass;

    [Range(0.0f, 1.0f)] public float lowerLegsMass;

    [Range(0.0f, 1.0f)] public float skisMass;

    [Range(0.0f, 1.0f)] public float upperArmsMass;
    [Range(0.0f, 1.0f)] public float lowerArmsMass;

    [Header("Rider settings")] public float waistStrength = 1500f;
    public float kneeStrength = 1500.0f;
    public float skiStrength = 1500.0f;

    [Header("Pose Force multiplier")] public AnimationCurve forceMultiplier;

    [Header("Snow collision force multiplier")]
    public float snowForceMultiplier;

    [Header("General lift settings")] public float disconnectForce = 500.0f;
    public float timeToReconnect = 2.0f;
    public float timeToDisconnectAfterConnecting = 2.0f;

    [Header("Drag lift settings")] public float timeBeforeReleaseWhenOffFloor = 2.0f;
    [Header("Frictions")] public PhysicsMaterial2D skisFriction;
    public PhysicsMaterial2D bodyPartFriction;

    /// <summary>
    /// Hits below this force do no damage; a hit above it subtracts its full force from health.
    /// </summary>
    [Header("Impact Forces")] public float impactForceThreshold = 1000.0f;
    public int health;
    public bool impactSkiingSound;
    public float skiingSpeedSFXThreshold = 40f;

    private void OnValidate()
    {
        totalPercentageMass = headMass + bodyMass + upperLegsMass + lowerLegsMass + skisMass + upperArmsMass +
                              lowerArmsMass;
    }
}
