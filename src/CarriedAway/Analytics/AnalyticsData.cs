/*
 * Holds one map save's analytics for a level as a serializable record, filled in by
 * AnalyticsTracker and flattened into string pairs for sending or logging. Three computed
 * properties (timestamp, user name, version) are read fresh each time ToDictionary runs and are
 * not stored. In the stored fields, -1 marks a value that is not yet set, and each objective field
 * holds 1, 0 or -1 for complete, incomplete or inactive. Print logs the same pairs that
 * ToDictionary returns.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using CarriedAway.Builder;
using CarriedAway.Sandbox;
using CarriedAway.Core;
using CarriedAway.Objectives;
using CarriedAway.Steam;

namespace CarriedAway.Analytics
{
    /// <summary>
    /// Unity's serializer stores fields only, so the three properties below are recomputed on every
    /// read rather than saved.
    /// </summary>
    [Serializable]
    public class AnalyticsData
    {
    #region Generated
        public string dateTime
        {
            get
            {
                // Uses local time, not UTC, in a four-digit-year, 24-hour format.
                DateTime dt = DateTime.Now;
                return dt.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
    
        public string deviceID
        {
            // The value is whatever SteamMain.GetUserName returns.
            get{ return SteamMain.GetUserName(); }
        }
    
        public string version
        {
            get
            { 
                return VersionTracker.version;
            }
        }
    
        //DATA POINTS 
        public string levelName   = null;
        public string levelType   = null;
        public int campaignLevel;
        public int success;
        public int previouslyCompleted;

        /// <summary>
        /// Set by AnalyticsTracker.getObjectiveStats to 1 for complete, 0 for incomplete and -1 for
        /// an inactive objective; trophy is 1 when none of them is 0.
        /// </summary>
        public int objRiderToTop;
        public int objCollectStars;
        public int objStructureSafety;
        public int objRiderSafety;
        public int objBudget;
        public int trophy;

        public float timeInBuilder;
        public float timeInSimulation;
        public int amountSpent;
        public int maxForce;
        public int plankCount;
        public int logCount;
        public int wheelCount;
        public int ropeLinkMaxCount;
        public int cableSnapDueToTension;
        public int characterControlsUsed;
    
        /// <summary>
        /// AnalyticsTracker resets these to -1 on entering build mode, and the per-frame updates
        /// treat -1 as having no sample yet.
        /// </summary>
        public float minDeltaTimeInBuilder;
        public float maxDeltaTimeInBuilder;
        public float totalFramesInBuilder;
        public float minDeltaTimeInSimulation;
        public float maxDeltaTimeInSimulation;
        public float totalFramesInSimulation;

        /// <summary>
        /// Unlike the per-run fields, these accumulate across runs of the same map save; the two
        /// best values stay at -1 until the first success.
        /// </summary>
        public int simulationRunNumber = 0;
        public int bestAmountSpentOverall;
        public int bestForceOverall;
        public float totalTimeInLevel;
        public int simulationSuccessCount = 0;
    #endregion
        //--------------------------------------------------
        // CONSTRUCTOR
        //--------------------------------------------------
    
        public AnalyticsData()
        {
            // The best values start at -1 so that the first success stores its result directly
            // instead of comparing it against 0.
            simulationRunNumber     = 0;
            bestAmountSpentOverall  = -1;
            bestForceOverall        = -1;
        }

        //--------------------------------------------------
        // INTERFACE
        //--------------------------------------------------

        public Dictionary<string, string> ToDictionary()
        {
            // Dictionary.Add throws on a duplicate key, so every key below must stay distinct.
            // bestAmountSpentOverall, bestForceOverall, totalTimeInLevel and
            // simulationSuccessCount are not included.
            Dictionary<string, string> dict = new Dictionary<string, string>();

            dict.Add("dateTime", dateTime);
            dict.Add("deviceID", deviceID);
            dict.Add("version", version);
            // levelName and levelType may be null; Dictionary accepts null values, and
            // AnalyticsTracker.sendStats skips sending when levelName is empty.
            dict.Add("levelName", levelName);
            dict.Add("levelType", levelType);
            dict.Add("campaignLevel", campaignLevel.ToString());
            dict.Add("simulationRunNumber", simulationRunNumber.ToString());
            dict.Add("success", success.ToString());
            dict.Add("previouslyCompleted", previouslyCompleted.ToString());
            // float.ToString uses the current culture, so the decimal separator in these values
            // depends on the machine's locale.
            dict.Add("timeInBuilder", timeInBuilder.ToString());
            dict.Add("timeInSimulation", timeInSimulation.ToString());
            dict.Add("amountSpent", amountSpent.ToString());
            dict.Add("maxForce", maxForce.ToString());
            dict.Add("plankCount", plankCount.ToString());
            dict.Add("logCount", logCount.ToString());
            dict.Add("wheelCount", wheelCount.ToString());
            dict.Add("ropeLinkMaxCount", ropeLinkMaxCount.ToString());
            dict.Add("cableSnapDueToTension", cableSnapDueToTension.ToString());
            dict.Add("characterControlsUsed", characterControlsUsed.ToString());
            dict.Add("minDeltaTimeInBuilder", minDeltaTimeInBuilder.ToString());
            dict.Add("maxDeltaTimeInBuilder", maxDeltaTimeInBuilder.ToString());
            dict.Add("totalFramesInBuilder", totalFramesInBuilder.ToString());
            dict.Add("minDeltaTimeInSimulation", minDeltaTimeInSimulation.ToString());
            dict.Add("maxDeltaTimeInSimulation", maxDeltaTimeInSimulation.ToString());
            dict.Add("totalFramesInSimulation", totalFramesInSimulation.ToString());
            dict.Add("objRiderToTop", objRiderToTop.ToString());
            dict.Add("objCollectStars", objCollectStars.ToString());
            dict.Add("objStructureSafety", objStructureSafety.ToString());
            dict.Add("objRiderSafety", objRiderSafety.ToString());
            dict.Add("objBudget", objBudget.ToString());
            dict.Add("trophy", trophy.ToString());

            return dict;
        }

        public void Print()
        {        
            string printed = string.Empty;
            foreach(KeyValuePair<string,string> kvp in ToDictionary())
            {
                // Builds one "key = value" line per entry and logs them together as a single
                // message.
                printed += string.Format("{0} = {1}\n", kvp.Key, kvp.Value);
            }
            Debug.Log(printed);
        }

    }
}
