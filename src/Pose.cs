/*
 * Asset describing one rider pose: leg and ski angles, a correction scale for each, and a force
 * multiplier curve, keyed by poseType.
 */
using UnityEngine;

[CreateAssetMenu]
public class Pose : ScriptableObject
{
    public RiderPose poseType;
    public float upperLegAngle;
    public float lowerLegAngle;
    public float skiAngle;

    public float upperLegCorrectionScale;
    public float lowerLegAngleCorrectionScale;
    public float skiAngleCorrectionScale;

    public bool overrideMainSettings;
    public AnimationCurve forceMultiplier;
}
