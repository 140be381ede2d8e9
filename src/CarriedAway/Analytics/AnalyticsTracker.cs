/*
 * Collects per-level statistics into the current map save's AnalyticsData by reacting to game
 * events and to per-frame calls. Entering build mode resets the timing counters. Entering
 * simulation counts the run and clears the per-run results. Level completion records success,
 * objective results and best values, then submits a leaderboard score. Leaving simulation, or
 * LevelComplete while in simulation, snapshots spending, force and part counts, saves the map to
 * disk and sends the data as a GET request. BuilderUpdate and SimulationUpdate have to be called
 * each frame from outside. Every handler returns early when MapEditor.currentMapSave is null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using CarriedAway.Objectives;
using CarriedAway.Builder;
using CarriedAway.Core;
using CarriedAway.Leaderboards;
using CarriedAway.Sandbox;

namespace CarriedAway.Analytics
{
    public class AnalyticsTracker : SingletonA<AnalyticsTracker>
    {
        public static string statsURL = "http://www.stats-host.example/publishStats.php";
        
        bool mLevelPassedAtBeginningOfSimulation;

        //--------------------------------------------------
        // MONO
        //--------------------------------------------------
    
        void OnEnable()
        {
            // Method-group delegates built from the same method on the same instance compare
            // equal, which lets OnDisable remove exactly these subscriptions.
            EventManager.StartListening(GameEvent.BuildModeEntering          ,buildModeEntering           );
            EventManager.StartListening(GameEvent.SimulationModeEntering     ,simModeEntering             );
            EventManager.StartListening(GameEvent.SimulationModeExiting      ,simModeExiting              );
            EventManager.StartListening(GameEvent.LevelComplete              ,levelSuccess                );
            EventManager.StartListening(GameEvent.CableBrokenDueToTension    ,cableBrokenDueToTension     );
            EventManager.StartListening(GameEvent.CharacterControlsUsed      ,characterControlsUsed       );
        }
    
        void OnDisable()
        {
            EventManager.StopListening(GameEvent.BuildModeEntering          ,buildModeEntering          );
            EventManager.StopListening(GameEvent.SimulationModeEntering     ,simModeEntering            );
            EventManager.StopListening(GameEvent.SimulationModeExiting      ,simModeExiting             );
            EventManager.StopListening(GameEvent.LevelComplete              ,levelSuccess               );
            EventManager.StopListening(GameEvent.CableBrokenDueToTension    ,cableBrokenDueToTension    );
            EventManager.StopListening(GameEvent.CharacterControlsUsed      ,characterControlsUsed      );
        }
    
        void buildModeEntering()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            stats.timeInBuilder               = 0f;
            stats.timeInSimulation            = 0f;
                
            stats.totalFramesInBuilder        = 0f;
            stats.totalFramesInSimulation     = 0f;
            
            // -1 means no sample yet: the first update stores its delta as the minimum, and
            // Mathf.Max against -1 replaces the maximum with any real delta.
            stats.minDeltaTimeInBuilder       = -1f;
            stats.minDeltaTimeInSimulation    = -1f;
            stats.maxDeltaTimeInBuilder       = -1f;
            stats.maxDeltaTimeInSimulation    = -1f;
        }
    
        void simModeEntering()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            // The run number is never reset here, so it counts every simulation run recorded for
            // this map save.
            stats.simulationRunNumber += 1;
            stats.success              = 0;
            // Completion is captured as it stands at the start of the run, before this run can
            // change it.
            stats.previouslyCompleted  = (currentMap.completed ? 1 : 0);
            // -1 stays until simModeExiting or levelSuccess records the real spending and force
            // for this run.
            stats.amountSpent          = -1;
            stats.maxForce             = -1;
            
            stats.cableSnapDueToTension = 0;
            stats.characterControlsUsed = 0;
            
            stats.objRiderToTop      = 0;
            stats.objCollectStars    = 0;
            stats.objStructureSafety = 0;
            stats.objRiderSafety     = 0;
            stats.objBudget          = 0;
            stats.trophy             = 0;
        }

        /// <summary>
        /// Static because the static LevelComplete also calls it.
        /// </summary>
        static void simModeExiting()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;

            AnalyticsData stats = currentMap.stats;
            stats.amountSpent  = BudgetController.spent;
            stats.maxForce     = SafetyManager.maxForceOverallPercentage;
            // Planks and logs are counted by link type; wheelCount takes the count of all
            // Graph.entities.
            stats.plankCount   = Graph.links.FindAll(e=>e.graphItemType == GraphItemType.Plank).Count;
            stats.logCount     = Graph.links.FindAll(e=>e.graphItemType == GraphItemType.Log ).Count;
            stats.wheelCount   = Graph.entities.Count;            
            // The map is saved before sending; when levelName is empty sendStats returns without
            // sending, but the save has already happened.
            currentMap.SaveToDisk();
            
            sendStats();
        }

        void levelSuccess()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            stats.success = 1;
            getObjectiveStats(stats);

            stats.amountSpent = BudgetController.spent;
            stats.maxForce    = SafetyManager.maxForceOverallPercentage;

            // Keeps the lowest spending across successes: with a best of 500 and a run of 420, the
            // best becomes 420.
            if(stats.bestAmountSpentOverall == -1)
                stats.bestAmountSpentOverall = stats.amountSpent;
            else
                stats.bestAmountSpentOverall = Mathf.Min( stats.bestAmountSpentOverall, stats.amountSpent );    

            // Same rule for force: the lowest peak-force percentage across successful runs is
            // kept.
            if(stats.bestForceOverall == -1)
                stats.bestForceOverall = stats.maxForce;
            else
                stats.bestForceOverall = Mathf.Min( stats.bestForceOverall, stats.maxForce );    

            stats.simulationSuccessCount += 1;
            
            // The score is submitted after all stats for this success have been written.
            Leaderboard.SubmitScore();
        }
        
        void getObjectiveStats(AnalyticsData stats)
        {
            // Each result is dereferenced below without a null check, so a missing objective
            // throws a NullReferenceException.
            Objective safeConveyance    = ObjectiveController.GetObjective( ObjectiveType.RiderToTop  );
            Objective starsCollected    = ObjectiveController.GetObjective( ObjectiveType.Stars       );
            Objective structureIntegrity = ObjectiveController.GetObjective( ObjectiveType.Structure   );
            Objective riderLeftSide     = ObjectiveController.GetObjective( ObjectiveType.RiderDeath  );
            Objective budget            = ObjectiveController.GetObjective( ObjectiveType.Budget      );

            // Each objective becomes 1 when active and complete, 0 when active and not complete,
            // and -1 when inactive.
            stats.objRiderToTop      = safeConveyance.active    ? (safeConveyance.status    == ObjectiveStatus.Complete ? 1:0) : (-1);
            stats.objCollectStars    = starsCollected.active    ? (starsCollected.status    == ObjectiveStatus.Complete ? 1:0) : (-1);
            stats.objStructureSafety = structureIntegrity.active ? (structureIntegrity.status == ObjectiveStatus.Complete ? 1:0) : (-1);
            stats.objRiderSafety     = riderLeftSide.active     ? (riderLeftSide.status     == ObjectiveStatus.Complete ? 1:0) : (-1);
            stats.objBudget          = budget.active            ? (budget.status            == ObjectiveStatus.Complete ? 1:0) : (-1);

            // Only a 0 blocks the trophy, so inactive objectives count as met: 1, 1, -1, 1, -1
            // gives 1, and any single 0 gives 0.
            stats.trophy = (stats.objRiderToTop!=0
                         && stats.objCollectStars!=0
                         && stats.objStructureSafety!=0
                         && stats.objRiderSafety!=0
                         && stats.objBudget != 0) ? 1 : 0;
        }



        /// <summary>
        /// Stored as a flag rather than a count: several breaks in one run still give 1, and
        /// simModeEntering resets it to 0.
        /// </summary>
        void cableBrokenDueToTension()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            stats.cableSnapDueToTension = 1;
        }

        void characterControlsUsed()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            stats.characterControlsUsed = 1;
        }



        
        /// <summary>
        /// Sends nothing when there is no map save or the level name is empty; otherwise every pair
        /// from ToDictionary goes to statsURL through WWWSender.SendGET.
        /// </summary>
        static void sendStats()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;

            if(string.IsNullOrEmpty(currentMap.stats.levelName))
                return;

            Dictionary<string,string> dict = currentMap.stats.ToDictionary();
            WWWSender.SendGET(statsURL, dict);
        }
        
        /// <summary>
        /// Uses unscaled delta time, so time scaling does not change the totals. totalTimeInLevel
        /// is shared with SimulationUpdate and never reset here. Example: frame deltas of 0.016 and
        /// 0.033 give min 0.016, max 0.033 and 2 frames.
        /// </summary>
        public static void BuilderUpdate()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            float delta = Time.unscaledDeltaTime;
            stats.timeInBuilder += delta;
            stats.totalTimeInLevel += delta;
            stats.totalFramesInBuilder++;
            if(stats.minDeltaTimeInBuilder == -1)
                stats.minDeltaTimeInBuilder = delta;
            else
                stats.minDeltaTimeInBuilder = Mathf.Min(stats.minDeltaTimeInBuilder, delta);
                
            stats.maxDeltaTimeInBuilder = Mathf.Max(stats.maxDeltaTimeInBuilder, delta);
        }
    
        /// <summary>
        /// Mirrors BuilderUpdate but writes the simulation counters; the -1 minimum is reset on
        /// each build-mode entry, not on each run.
        /// </summary>
        public static void SimulationUpdate()
        {
            MapSave currentMap = MapEditor.currentMapSave;
            if(currentMap == null) return;
            
            AnalyticsData stats = currentMap.stats;
            float delta = Time.unscaledDeltaTime;
            stats.timeInSimulation += delta;
            stats.totalTimeInLevel += delta;
            stats.totalFramesInSimulation++;        
            if(stats.minDeltaTimeInSimulation == -1)
                stats.minDeltaTimeInSimulation = delta;
            else
                stats.minDeltaTimeInSimulation = Mathf.Min( stats.minDeltaTimeInSimulation, delta );
                
            stats.maxDeltaTimeInSimulation = Mathf.Max( stats.maxDeltaTimeInSimulation, delta );
        }

        /// <summary>
        /// Does nothing outside simulation mode; in simulation it takes the same snapshot, save and
        /// send path as leaving simulation.
        /// </summary>
        public static void LevelComplete()
        {
            if(GameModeManager.CurrentGameModeType != GameModeType.Simulation) return;
            
            simModeExiting();
        }
        
        
    }
}
