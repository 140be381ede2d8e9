/*
 * Holds one level as an unlockable asset: its settings, terrain, map items, checkpoint saves,
 * builder graphs, objective progress and analytics, and it names the save file. Most level values
 * live in levelSettings, which each accessor creates on demand before use. MapOnDisk is the
 * written form: ToDisk copies out of a MapSave and FromDisk copies back. For campaign levels both
 * directions carry only progress, so level content comes from the asset itself. LevelComplete
 * records completion, tells the owning piste map and then saves. UCCSave is a checkpoint of the
 * live graph, in-game map items and ropes.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System;
using CarriedAway.Builder;
using CarriedAway.Environment;
using CarriedAway.LevelSelect;
using CarriedAway.Lifts;
using CarriedAway.Lang;
using CarriedAway.Analytics;
using CarriedAway.Objectives;
using CarriedAway.Sandbox;
using CarriedAway.Tutorials;

namespace CarriedAway.Sandbox
{
    // Everything that has to do with each level is in this file (saving/loading, deleting/copying etc)
    public class MapSave : UnlockableObject
    {
        /// <summary>
        /// Owning piste map; when it is set, LevelComplete reports the completion to it before
        /// saving.
        /// </summary>
        public PisteMap piste;
        public bool unlockOverride;

        /// <summary>
        /// isCampaignLevel below decides where names come from and limits MapOnDisk to progress
        /// fields only; ResetUnlockable sets it back to true.
        /// </summary>
        [Header("Map Save")]
        public bool isCampaignLevel;
        public StringSet.LanguageKey campaignLevelName;
        public string gameVersion;
        public LevelSettingsData levelSettings;
        public bool editLock;

        public TerrainDataOnDisk terrainData;

        // Every piece of the meshes that make up the levels
        public MapItemsSave mapItems;

        // MapEditor stuff
        public Tutorial tutorial;
        public bool tutorialDone;
        public AnalyticsData analyticsData;

        /// <summary>
        /// Checkpoints kept alongside levelSave; ResetUnlockable replaces both with new, empty
        /// ones.
        /// </summary>
        public List<UCCSave> snapshots;
        public UCCSave levelSave = new UCCSave();

        // Builder
        [HideInInspector]
        public GraphSave graphSave;
        /// <summary>
        /// Unity's FormerlySerializedAs lets data stored under the field name mTutorialGraphSave
        /// still load into this field.
        /// </summary>
        [FormerlySerializedAs("mTutorialGraphSave")]
        public GraphSave tutorialGraphSave;

        // Objectives
        public bool completed;
        public bool completedAllObjectivesAtOnce;
        public List<ObjectiveSaveOnDisk> objectiveSOD;

        // Thumbnails
        public Sprite image;

        ////////////////////////////////////////////////////////////////////////////////

        public override string folderName { get { return "saves"; } }

        /// <summary>
        /// Campaign levels are keyed by a dollar sign plus their English name, so the key is the
        /// same in every language: a campaign level called Summit in English saves as $Summit.
        /// Other levels use the name in their settings.
        /// </summary>
        public override string saveName
        {
            get
            {
                if (isCampaignLevel)
                {
                    return string.Format("${0}", levelNameNonTranslated);
                }
                return levelNameTranslated;
            }
        }

        /// <summary>
        /// Created on first read and then reused, so every save and load of this level goes through
        /// the same MapOnDisk.
        /// </summary>
        public override ObjectOnDisk onDisk
        {
            get
            {
                if (mOnDisk == null)
                {
                    mOnDisk = new MapOnDisk();
                }
                return mOnDisk;
            }
        }

        /// <summary>
        /// Campaign levels look their name up in the current language; other levels return the name
        /// stored in their settings, which has no translation.
        /// </summary>
        public string levelNameTranslated
        {
            get
            {
                if (isCampaignLevel)
                {
                    return campaignLevelName.Get();
                }
                checkLevelSettingsExist();
                return levelSettings.levelName;
            }
        }

        public string levelNameNonTranslated
        {
            get
            {
                if (isCampaignLevel)
                {
                    return campaignLevelName.Get(Language.english);
                }
                checkLevelSettingsExist();
                return levelSettings.levelName;
            }
            // Campaign names come from the language key, so a new name is ignored for them; other
            // levels store it in levelSettings.
            set
            {
                if (isCampaignLevel) { return; }
                checkLevelSettingsExist();
                levelSettings.levelName = value;
            }
        }

        /// <summary>
        /// This accessor and the ones after it call checkLevelSettingsExist first, so when
        /// levelSettings is null a read returns the value from a fresh LevelSettingsData instead of
        /// throwing.
        /// </summary>
        public int budget
        {
            get
            {
                checkLevelSettingsExist();
                return levelSettings.budget;
            }
            set
            {
                checkLevelSettingsExist();
                levelSettings.budget = value;
            }
        }

        public SceneMeshSettings meshSettings
        {
            get
            {
                checkLevelSettingsExist();
                return levelSettings.meshSettings;
            }
            set
            {
                checkLevelSettingsExist();
                levelSettings.meshSettings = value;
            }
        }

        public StyleSettings styleSettings
        {
            get
            {
                checkLevelSettingsExist();
                return levelSettings.styleSettings;
            }
            set
            {
                checkLevelSettingsExist();
                levelSettings.styleSettings = value;
            }
        }

        public List<ResourceMaxPair> maxResources
        {
            get
            {
                checkLevelSettingsExist();
                return levelSettings.maxResources;
            }
            set
            {
                checkLevelSettingsExist();
                levelSettings.maxResources = value;
            }
        }

        /// <summary>
        /// Gets whether this <see cref="MapSave"/> is a tutorial.
        /// </summary>
        /// <value><c>true</c> if is tutorial; otherwise, <c>false</c>.</value>
        public bool isTutorial
        {
            get
            {
                // A level counts as a tutorial whenever a Tutorial is assigned.
                return tutorial != null;
            }
        }

        /// <summary>
        /// Analytics data
        /// </summary>
        /// <value>The stats.</value>
        public AnalyticsData stats
        {
            // Creates the data on first use and, on every read, stamps the English or settings
            // name and a 1 for campaign levels or a 0 otherwise, so ToDisk writes current values.
            get
            {
                if (analyticsData == null) { analyticsData = new AnalyticsData(); }
                analyticsData.levelName = levelNameNonTranslated;

                analyticsData.campaignLevel = isCampaignLevel ? 1 : 0;

                return analyticsData;
            }
            set
            {
                analyticsData = value;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Signal the completion of the level completion. This handles all and everything that
        /// needs to be done related to level completion.
        /// </summary>
        public void LevelComplete()
        {
            completed = true;

            // Starts true and is ANDed with each objective's check, so one failing objective makes
            // it false and an empty list leaves it true. Example: checks of true, false, true give
            // false.
            bool completedAllObjectives = true;
            foreach (var osod in objectiveSOD)
            {
                completedAllObjectives &= osod.checkCompletion();
            }
            // ORed in, so once any run completes every objective at once the flag stays true; a
            // later partial run cannot clear it.
            completedAllObjectivesAtOnce |= completedAllObjectives;

            // when this level is a campaginLevel, update the SO belonging to the pistemap
            if (piste != null)
            {
                piste.LevelCompleted(this);
            }

            // save this puppy
            SaveToDisk();
        }

        /// <summary>
        /// Only the completed flags are cleared; the objective entries stay in the list.
        /// </summary>
        public void clearObjectiveState()
        {
            foreach (ObjectiveSaveOnDisk osod in objectiveSOD)
            {
                osod.completed = false;
            }
        }

        /// <summary>
        /// Replaces a missing levelSettings with a default one; every settings accessor relies on
        /// this before touching levelSettings.
        /// </summary>
        private void checkLevelSettingsExist()
        {
            if (levelSettings == null)
            {
                levelSettings = new LevelSettingsData(); ;
            }
        }

        /// <summary>
        /// Returns the level to a fresh campaign state: progress flags, analytics, checkpoints and
        /// objective flags are cleared, and the base reset runs last.
        /// </summary>
        public override void ResetUnlockable()
        {
            completed = false;
            completedAllObjectivesAtOnce = false; 
            isCampaignLevel = true;
            tutorialDone = false;
            analyticsData = new AnalyticsData();
            levelSave = new UCCSave();
            snapshots = new List<UCCSave>();
            clearObjectiveState();

            // Finds the first resource limit for foundation01 and retypes it to foundation02,
            // leaving its limit as it was; when there is none, FindIndex returns -1 and nothing
            // changes.
            int foundationMaxMapItemIndex = levelSettings.maxMapItemResources.FindIndex(e => e.type == MapItemType.foundation01);
            if (foundationMaxMapItemIndex != -1)
            {
                levelSettings.maxMapItemResources[foundationMaxMapItemIndex].type = MapItemType.foundation02;
            }
            base.ResetUnlockable();
        }

        /// <summary>
        /// Builds a new GraphSave from the graph in levelSave and stores it as tutorialGraphSave.
        /// </summary>
        public void SetTutorialSave()
        {
            tutorialGraphSave = new GraphSave(levelSave.graphSave);
        }

        ////////////////////////////////////////////////////////////////////////////////

        [System.Serializable]
        public class MapOnDisk : UnlockableObjectSave
        {
            public string gameVersion;

            /// <summary>
            /// Level settings are written whole in LSD, and the mesh and style settings assets are
            /// also written by name in the two Ref fields, which FromDisk uses to restore them.
            /// </summary>
            public LevelSettingsData LSD;
            public string levelName;
            public int budget;
            public DateTime dateCreated;

            public string styleSettingsRef;
            public string meshSettingsRef;
            public List<ResourceMaxPair> maxResources;

            public bool tutorialDone;
            public TerrainDataOnDisk terrainData;

            // Earlier: Every piece in this level, this array cant get hybro diso( BIG )
            public MapItemsSave mapItems;

            public UCCSave levelSave;
            public List<UCCSave> snapshots;
            public GraphSave graphSave;

            // stuff
            public bool completed;
            public bool completedAllObjectivesAtOnce;
            public List<ObjectiveSaveOnDisk> objectiveSOD;
            public AnalyticsData stats;

            /// <summary>
            /// Copies back the fields every level keeps. For campaign levels it then only merges
            /// objective completion and returns, leaving settings, terrain and items as the asset
            /// defines them.
            /// </summary>
            public override void FromDisk(SaveableObject so)
            {
                base.FromDisk(so);
                MapSave save = so as MapSave;
                save.levelSave = levelSave;
                save.snapshots = snapshots;
                save.graphSave = graphSave;

                save.completed = completed;
                save.completedAllObjectivesAtOnce = completedAllObjectivesAtOnce;
                save.stats = stats;
                save.tutorialDone = tutorialDone;
                if (save.isCampaignLevel)
                {
                    foreach (var osod in objectiveSOD)
                    {
                        // Matches by objective type against the first entry of that type on the
                        // asset. A stored objective with no match is logged and skipped, so the
                        // asset's own list decides which objectives exist.
                        var saveObjectiveSOD = save.objectiveSOD.Find(e => e.type == osod.type);
                        if (saveObjectiveSOD == null)
                        {
                            Debug.Log("NULL");
                            continue;
                        }
                        saveObjectiveSOD.completed = osod.completed;
                    }
                    return;
                }

                save.objectiveSOD = objectiveSOD;
                save.gameVersion = gameVersion;
                save.levelSettings = LSD;

                save.terrainData = terrainData;
                save.mapItems = mapItems;

                // Handle the RR objects
                save.levelSettings.meshSettings = RuntimeReferenceManager.GetRRSO<SceneMeshSettings>(meshSettingsRef);
                // Like the mesh settings line above, style settings are restored from a stored
                // asset name through RuntimeReferenceManager rather than taken from LSD.
                save.levelSettings.styleSettings = RuntimeReferenceManager.GetRRSO<StyleSettings>(styleSettingsRef);
            }

            /// <summary>
            /// Mirrors FromDisk: progress fields are written for every level, and campaign levels
            /// stop there so their content is not written out.
            /// </summary>
            public override void ToDisk(SaveableObject so)
            {
                base.ToDisk(so);
                MapSave save = so as MapSave;
                levelSave = save.levelSave;
                snapshots = save.snapshots;
                graphSave = save.graphSave;

                completed = save.completed;
                completedAllObjectivesAtOnce = save.completedAllObjectivesAtOnce;
                objectiveSOD = save.objectiveSOD;
                stats = save.stats;
                objectiveSOD = save.objectiveSOD;
                tutorialDone = save.tutorialDone;

                if (save.isCampaignLevel)
                {
                    return;
                }

                gameVersion = save.gameVersion;
                LSD = save.levelSettings;
                terrainData = save.terrainData;
                mapItems = save.mapItems;
                // Names are written only when LSD and each settings asset exist; otherwise the Ref
                // field keeps whatever this reused MapOnDisk last held.
                if (LSD != null)
                {
                    if (LSD.meshSettings != null)
                    {
                        meshSettingsRef = LSD.meshSettings.name;
                    }
                    if (LSD.styleSettings != null)
                    {
                        styleSettingsRef = LSD.styleSettings.name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uccs the save. AKA ultimate checkpoint, who woulda thunk of that? UCC
    /// <para>Check is live in game to builder to map editor, and what not</para>
    /// </summary>
    [System.Serializable]
    public class UCCSave
    {
        public string label;
        public GraphSave graphSave;

        // what map items exist (i also use this for walking meshes)
        public MapItemsSave inGameMapItemSave;

        // any rope that may be live
        public List<ManualRopeSave> ropeSaves = new List<ManualRopeSave>();

        /// <summary>
        /// Leaves graphSave and inGameMapItemSave null and ropeSaves as an empty list.
        /// </summary>
        public UCCSave()
        {
        }

        /// <summary>
        /// With true, captures the live graph, the in-game map items and the rope states at the
        /// moment of the call; with false the result is the same as the empty constructor.
        /// </summary>
        public UCCSave(bool instantSave)
        {
            if (instantSave)
            {
                graphSave = Graph.Save(true);
                inGameMapItemSave = InGameMapItemEditor.Save();
                ropeSaves = LiftManager.GetRopeSaves();
            }
        }
    }
}
