/*
 * Holds the map editor's level settings: the level name, budget, terrain mesh and style presets,
 * and per-resource maximums. Awake loads the enabled presets, seeds the maximums, builds the
 * resource tab and dropdowns, and only then hooks the UI callbacks. Static methods reach the one
 * scene instance through a lazily found singleton. mCallbackBlock is raised while code writes to
 * input fields or records undo, so the UI callbacks return early instead of re-entering. Resource
 * edits broadcast MapEditorSettingsUpdated so listeners can refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using CarriedAway.Builder;
using CarriedAway.Environment;
using static CarriedAway.Lang.StringSet;
using CarriedAway;
namespace CarriedAway.Sandbox
{
    public class LevelSettingsEditorMode : MapEditorMode 
    {
        public Transform resourcesParent;
        public ResourceGraphItemMaxTextBox maxResourceGraphItemTextInputTemplate;
        public ResourceMapItemTextBox maxResourceMapItemTextInputTemplate;
        public Text ResourceSubHeading;
        public InputField levelNameInput;
        public Dropdown meshSettingsInput;
        public Dropdown styleSettingsInput;
        public static bool snowLayer = false;
        public static bool lightsOnHut = false;
        public static GameObject currentSun;
        public static GameObject currentClouds;
        public LanguageKey towerLanguageString;
        public LanguageKey groundLanguageString;
        public LanguageKey mapItemsLanguageString;
        public LanguageKey resourceMaxLanguageString;
        public Text levelName;
        public int budget;
        public SceneMeshSettings meshSettings;
        public StyleSettings styleSettings;

        /// <summary>
        /// One entry per limited tower type, then per jump type, each starting at -1.
        /// </summary>
        private List<ResourceMaxPair> maxResources;
        /// <summary>
        /// Filled by getMountainSettings. Dropdown option indices match list indices because
        /// populateDropdowns builds the options in list order.
        /// </summary>
        List<SceneMeshSettings> allMeshSettings = new List<SceneMeshSettings>();
        List<StyleSettings> allStyleSettings = new List<StyleSettings>();
        /// <summary>
        /// While true, levelNameUpdate and meshSettingsDropdownBoxUpdated return without acting.
        /// </summary>
        bool mCallbackBlock = false;

        static LevelSettingsEditorMode levelSettingsEditorMode;
        /// <summary>
        /// Finds the instance on first use and caches it. If none exists it logs an error and
        /// returns null, so the static methods below would throw.
        /// </summary>
        public static LevelSettingsEditorMode instance
        {
            get
            {
                if (levelSettingsEditorMode == null)
                {
                    levelSettingsEditorMode = UnityEngine.Object.FindObjectOfType<LevelSettingsEditorMode>();
                }

                if (levelSettingsEditorMode == null)
                {
                    UnityEngine.Debug.LogError("LevelSettingsEditorMode script not attached to any gameobject");
                }
                return levelSettingsEditorMode;
            }
        }

        /// <summary>
        /// getMountainSettings must run before populateDropdowns and setupResourceTab needs the
        /// resource tables. The null check skips re-seeding when the list is already assigned.
        /// </summary>
        void Awake()
        {
            getMountainSettings();
            if (maxResources == null)
            {
                initMaxResources();
                MapItemResourceManager.Init();
            }
            setupResourceTab();
            populateDropdowns();

            levelNameInput.onEndEdit.AddListener(levelNameUpdate);
            meshSettingsInput.onValueChanged.AddListener(meshSettingsDropdownBoxUpdated);
            // The style dropdown shares the mesh handler because that handler reads both
            // dropdowns.
            styleSettingsInput.onValueChanged.AddListener(meshSettingsDropdownBoxUpdated);
        }

        /// <summary>
        /// Fires when editing ends, copying the typed name to the label and into the current map
        /// save.
        /// </summary>
        void levelNameUpdate(string s)
        {
            if (mCallbackBlock)
            {
                return;
            }

            levelName.text = s;
            transferToCurrentMapSave();
        }

        /// <summary>
        /// The flag stays raised for the whole call, so any dropdown or input callbacks that func
        /// triggers are ignored.
        /// </summary>
        void callFunctionWithCallbackBlock(UnityAction func)
        {
            mCallbackBlock = true;
            func();
            mCallbackBlock = false;
        }

        /// <summary>
        /// Wraps to the first option. With 3 options, value 2 becomes 3, which is at least 3, so it
        /// becomes 0. Assigning value fires onValueChanged, so cycling records undo and applies the
        /// preset like a manual pick.
        /// </summary>
        public void CycleMeshSettings()
        {
            int numOfOptions = meshSettingsInput.options.Count;
            int currentOption = meshSettingsInput.value;
            currentOption++;
            if (currentOption >= numOfOptions)
            {
                currentOption = 0;
            }
            meshSettingsInput.value = currentOption;
        }

        public void CycleStyleSettings()
        {
            int numOfOptions = styleSettingsInput.options.Count;
            int currentOption = styleSettingsInput.value;
            currentOption++;
            if (currentOption >= numOfOptions)
            {
                currentOption = 0;
            }
            styleSettingsInput.value = currentOption;
        }

        /// <summary>
        /// Records the undo point before meshSettings and styleSettings change, then applies the
        /// new presets to terrain and style.
        /// </summary>
        void meshSettingsDropdownBoxUpdated(int v)
        {

            if (mCallbackBlock)
            {
                return;
            }

            callFunctionWithCallbackBlock(UndoManager.AddUndoPoint);
            // Both presets are read from the dropdowns, relying on options matching list order.
            meshSettings = allMeshSettings[meshSettingsInput.value];
            styleSettings = allStyleSettings[styleSettingsInput.value];
            updateMesh(v);
        }

        void updateMesh()
        {
            updateMesh(0);
        }
        /// <summary>
        /// Pushes foreground settings to the terrain and background settings to the background
        /// mountains, redraws the terrain, then applies the style.
        /// </summary>
        void updateMesh(int v)
        {
            TerrainEditMode.instance.terrain.SetMeshSettings(meshSettings.foreground);
            mapEditor.backgroundMountains.meshSettings = meshSettings.background;
            TerrainEditMode.instance.terrain.Redraw(false);
            styleSettings.Apply();
        }


        void transferToCurrentMapSave()
        {
            transferToMapSave(MapEditor.currentMapSave);
        }
        void transferToMapSave(MapSave destination)
        {
            destination.levelSettings = transferToLSD();
        }

        /// <summary>
        /// maxResources is a reference to the same list, so later edits through SetResourceMax also
        /// show in the returned data.
        /// </summary>
        LevelSettingsData transferToLSD()
        {
            return new LevelSettingsData()
            {
                levelName = levelName.text,
                budget = budget,
                meshSettings = meshSettings,
                styleSettings = styleSettings,
                maxResources = maxResources,
                maxMapItemResources = MapItemResourceManager.maxResources
            };
        }

        /// <summary>
        /// Copies the fields as they are, including null presets, which load replaces. Missing
        /// map-item maximums fall back to Init's defaults.
        /// </summary>
        void transferFromLSD(LevelSettingsData lsd)
        {
            levelName.text = lsd.levelName;
            budget = lsd.budget;
            meshSettings = lsd.meshSettings;
            styleSettings = lsd.styleSettings;
            maxResources = lsd.maxResources;
            if (lsd.maxMapItemResources != null)
            {
                MapItemResourceManager.maxResources = lsd.maxMapItemResources;
            }
            else
            {
                MapItemResourceManager.Init();
            }
        }

        /// <summary>
        /// Writes the inputs under the block so the dropdown handlers do not record undo.
        /// updateMesh runs after the flag drops and applies the presets directly.
        /// </summary>
        void updateFields()
        {
            mCallbackBlock = true;

            levelNameInput.text = levelName.text;
            meshSettingsInput.value = allMeshSettings.IndexOf(meshSettings);
            styleSettingsInput.value = allStyleSettings.IndexOf(styleSettings);
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
            mCallbackBlock = false;
            updateMesh();
        }

        void populateDropdowns()
        {
            meshSettingsInput.ClearOptions();
            meshSettingsInput.AddOptions(allMeshSettings.ConvertAll<string>(e => e.label.Get()));

            styleSettingsInput.ClearOptions();
            styleSettingsInput.AddOptions(allStyleSettings.ConvertAll<string>(e => e.label.Get()));
        }

        /// <summary>
        /// A type with no entry is ignored and no event is sent.
        /// </summary>
        public static void SetResourceMax(GraphItemType type, int count)
        {
            int index = instance.maxResources.FindIndex(e => e.type == type);
            if (index == -1)
            {
                return;
            }
            instance.maxResources[index].amount = count;
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        public static void IncreaseResource(GraphItemType type)
        {
            int index = instance.maxResources.FindIndex(e => e.type == type);
            if (index == -1)
            {
                return;
            }
            instance.maxResources[index].amount++;
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }
        public static void DecreaseResource(GraphItemType type)
        {
            int index = instance.maxResources.FindIndex(e => e.type == type);
            if (index == -1)
            {
                return;
            }
            // Decrements but never goes below -1: 2 becomes 1, 0 becomes -1, -1 stays -1, and -5
            // set through SetResourceMax becomes -1.
            instance.maxResources[index].amount = instance.maxResources[index].amount < 0 ? -1 : instance.maxResources[index].amount - 1;
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        /// <summary>
        /// Returns -1 both for a type with no entry and for an entry still at -1.
        /// </summary>
        public static int GetResourceMax(GraphItemType type)
        {
            int index = instance.maxResources.FindIndex(e => e.type == type);
            if (index == -1)
            {
                return -1;
            }
            return instance.maxResources[index].amount;
        }

        public static void Clear()
        {
            instance.clear();
        }

        public static LevelSettingsData Save()
        {
            return instance.save();
        }

        public static void Load(LevelSettingsData lsd, string campaignLevelName = "")
        {
            instance.load(lsd, campaignLevelName);
        }

        /// <summary>
        /// Resets the name and budget, picks random presets, and reseeds all maximums. The integer
        /// Random.Range excludes its upper bound, so the index is valid for a non-empty list.
        /// </summary>
        void clear()
        {
            levelName.text = string.Empty;
            budget = 0;

            int index = UnityEngine.Random.Range(0, allMeshSettings.Count);
            meshSettings = allMeshSettings[index];
            index = UnityEngine.Random.Range(0, allStyleSettings.Count);
            styleSettings = allStyleSettings[index];

            initMaxResources();
            MapItemResourceManager.Init();
            updateFields();
        }

        /// <summary>
        /// Syncs the input field with the label before building the data.
        /// </summary>
        LevelSettingsData save()
        {
            levelNameInput.text = levelName.text;
            return transferToLSD();
        }

        /// <summary>
        /// A non-empty campaignLevelName overrides the stored name. Null presets default to the
        /// first enabled one, so updateFields always has presets to apply.
        /// </summary>
        void load(LevelSettingsData lsd, string campaignLevelName = "")
        {
            transferFromLSD(lsd);
            if (!string.IsNullOrEmpty(campaignLevelName))
            {
                levelName.text = campaignLevelName;
            }
            if (meshSettings == null)
            {
                meshSettings = allMeshSettings[0];
            }
            if (styleSettings == null)
            {
                styleSettings = allStyleSettings[0];
            }
            updateFields();
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so data returned by an earlier save keeps its
        /// old list.
        /// </summary>
        void initMaxResources()
        {
            maxResources = new List<ResourceMaxPair>();
            foreach (var value in ResourceManager.limitedResourceTypeSprites[GraphType.Tower])
            {
                maxResources.Add(new ResourceMaxPair(value.Key, -1));
            }
            foreach (var value in ResourceManager.limitedResourceTypeSprites[GraphType.Jump])
            {
                maxResources.Add(new ResourceMaxPair(value.Key, -1));
            }
        }

        /// <summary>
        /// Loads presets from the MeshSettings and StyleSettings resource folders and keeps only
        /// those whose enabled flag is true.
        /// </summary>
        void getMountainSettings()
        {
            allMeshSettings = new List<SceneMeshSettings>(Resources.LoadAll<SceneMeshSettings>("MeshSettings")).FindAll(e => e.enabled == true);
            allStyleSettings = new List<StyleSettings>(Resources.LoadAll<StyleSettings>("StyleSettings")).FindAll(e => e.enabled == true);
        }

        /// <summary>
        /// Builds the resource tab under resourcesParent in order: a tower heading and rows, a
        /// ground heading with jump rows, then a map-item heading and rows. Passing false keeps
        /// each instance's local transform relative to the parent.
        /// </summary>
        void setupResourceTab()
        {
            Text towerHeading = Instantiate(ResourceSubHeading, resourcesParent, false);
            towerHeading.text = towerLanguageString.Get();
            string maxString = " " + resourceMaxLanguageString.Get();
            foreach (var value in ResourceManager.limitedResourceTypeSprites[GraphType.Tower])
            {
                ResourceGraphItemMaxTextBox newInput = Instantiate(maxResourceGraphItemTextInputTemplate, resourcesParent, false);
                newInput.SetResourceType(value.Key, value.Value);
            }

            Text groundHeading = Instantiate(ResourceSubHeading, resourcesParent, false);
            groundHeading.text = groundLanguageString.Get();
            foreach (var value in ResourceManager.limitedResourceTypeSprites[GraphType.Jump])
            {
                ResourceGraphItemMaxTextBox newInput = Instantiate(maxResourceGraphItemTextInputTemplate, resourcesParent, false);
                newInput.SetResourceType(value.Key, value.Value);
            }

            Text mapItemsHeading = Instantiate(ResourceSubHeading, resourcesParent, false);
            mapItemsHeading.text = mapItemsLanguageString.Get();
            foreach (var value in MapItemResourceManager.limitedResourceTypeSprites)
            {
                ResourceMapItemTextBox newInput = Instantiate(maxResourceMapItemTextInputTemplate, resourcesParent, false);
                newInput.SetResourceType(value.Key, value.Value);
            }
        }
    }
}
