/*
 * Asset of tuning values for a motor-driven rope: base speed, pulling and resisting motor power,
 * per-link boosts for speed and both powers, optional minimum and maximum power limits for each
 * motor, and acceleration in frames.
 */
using UnityEngine;

[CreateAssetMenu]
public class MotorRopeSettings : ScriptableObject
{
    [Header("Rope Speed")]
    public float baseSpeed = 10f;

    [Header("Pulling + Resisting Power")]
    public float pullingMotorBasePower = 30000;
    public float resistingMotorBasePower = 20000;

    /// <summary>
    /// The three boost fields below are amounts per link, while boostLinkCount is a link count.
    /// </summary>
    [Header("Speed + Power boost")]
    public int boostLinkCount;
    public float speedBoostPerLink;
    public float pullingMotorBoostPerLink;
    public float resistingMotorBoostPerLink;

    [Header("Power caps")]
    public bool clampPullingMotorPower;
    public float pullingMotorPowerMinimum;
    public float pullingMotorPowerMaximum;

    public bool clampResistingMotorPower;
    public float resistingMotorPowerMinimum;
    public float resistingMotorPowerMaximum;

    [Header("Rope acceleration")]
    [Tooltip("The number of frames that it takes for the rope to go from stationary to speed")]
    public int accelerationSteps = 250;

    [Tooltip("Zentetix idea how to make rope more dynamic")]
    public float resistanceMultiplierFromTarget;
    public float percentageChangeForTargetLinks;
}
