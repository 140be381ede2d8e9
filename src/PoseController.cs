/*
 * Builds a lookup from pose type to Pose asset in Awake; GetPose returns null for any type without
 * an asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoseController : SingletonA<PoseController>
{
    public List<Pose> poses;

    private Dictionary<RiderPose, Pose> mPoseLookup;

    void Awake()
    {
        createPoseLookup();
    }

    private void createPoseLookup()
    {
        mPoseLookup = new Dictionary<RiderPose, Pose>();

        foreach (var p in poses)
        {
            // Dictionary.Add throws if two assets in poses share the same poseType.
            mPoseLookup.Add(p.poseType, p);
        }
    }

    public static Pose GetPose(RiderPose riderPose)
    {
        if (!instance.mPoseLookup.ContainsKey(riderPose))
        {
            return null;
        }

        return instance.mPoseLookup[riderPose];
    }
}
