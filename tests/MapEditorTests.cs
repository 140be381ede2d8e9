/*
 * Drives the game end to end from the map editor. Each test starts the game, sends TestGame.Run a
 * script of semicolon-separated commands (ui clicks, keys, world-space mouse positions, held keys,
 * typed text and waits in frames), then checks the game's static state and the save files on disk.
 * State lives in statics such as BuildEditMode.allItems, MapEditor.currentMapSave and
 * EngineHost.exceptionCount, and in files under persistentDataPath/saves. Each test returns to the
 * menu with ToMenu and expects no exception to have been counted.
 */
using System.IO;
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Core;
using CarriedAway.Objectives;
using CarriedAway.Sandbox;
using CarriedAway.TerrainGeneration;
using UnityEngine;
using Xunit;

// The map editor's jobs, played through the start's input lines from a new sandbox map.
public class MapEditorTests
{
    /// <summary>
    /// Waits 110 frames after the sandbox click so the assertions that follow see the finished new
    /// map.
    /// </summary>
    const string NewMap = "ui SandboxButton;frames 110";
    /// <summary>
    /// Leaving through Escape and the Yes confirmation is what writes the autosave checked in the
    /// first test.
    /// </summary>
    const string ToMenu = "key Escape;ui YesButton;frames 75";
    // Picks the tree in the catalogue, places it on the flat new terrain at x = 5, and drops the tree again.
    const string PlaceTree = "ui Tree;world 5 2;key Mouse0;key Escape";
    /// <summary>
    /// Clicks just above the ground at x = 5, where PlaceTree put the tree, to select it.
    /// </summary>
    const string SelectTree = "world 5 0.15;key Mouse0";

    /// <summary>
    /// For example, "One" gives persistentDataPath/saves/One.json, the file that the load dialog
    /// lists as "One.json".
    /// </summary>
    static string SaveFile(string name) => Path.Combine(Application.persistentDataPath, "saves", name + ".json");

    [Fact]
    public void NewSandboxMapHasFreshSeedsMountainsAndIsAutosavedOnLeaving()
    {
        TestGame.Start();
        var mountains = Object.FindObjectOfType<MountainGenerator>();
        // The menu's seed is read before the new map starts, so the next assertion can show that a
        // fresh seed was rolled.
        float menuSeed = mountains.xSeed;
        TestGame.Run(NewMap);
        Assert.Equal(GameModeType.MapEditor, GameModeManager.CurrentGameModeType);
        Assert.NotEqual(menuSeed, mountains.xSeed);
        Assert.NotEmpty(mountains.GetComponentsInChildren<MeshFilter>());
        // A new map's left handle starts at -20, while the menu map's handle is at -30, as the
        // last test checks.
        Assert.Equal(-20, TerrainEditMode.instance.terrain.leftHandle.xPosition);
        Assert.Equal(PlayTerrainBlock.instance.RNGSeed, TerrainEditMode.Save().RNGSeed);
        // Deleting the old autosave makes sure the file read below was written by this test's
        // leave.
        File.Delete(SaveFile("Autosave"));
        TestGame.Run(PlaceTree + ";" + ToMenu);
        Assert.Contains("\"type2\":0", File.ReadAllText(SaveFile("Autosave")));
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    [Fact]
    public void ItemsArePlacedEditedCopiedMovedDeletedPaintedAndCleared()
    {
        TestGame.Start();
        TestGame.Run(NewMap + ";" + PlaceTree + ";" + SelectTree + ";ui ScaleUpButton;ui RotateZButton;ui FlipXButton");
        var tree = Assert.Single(BuildEditMode.allItems);
        // Scaling up once gives 0.33, and the X flip makes the x scale negative.
        Assert.Equal(new Vector3(-0.33f, 0.33f, 0.33f), tree.transform.localScale);
        Assert.Equal(5, tree.transform.eulerAngles.z, 3);
        // Scaling down stops at the smallest size, the flip kept.
        TestGame.Run(string.Concat(Enumerable.Repeat("ui ScaleDownButton;", 14)) + "frames 1");
        Assert.Equal(new Vector3(-0.1f, 0.1f, 0.1f), tree.transform.localScale);
        // Ctrl+C copies the selected tree and the click at x = -5 places the copy. MoveButton then
        // moves it to x = 0, so rounded and sorted the positions are 0 and 5.
        TestGame.Run("down LeftControl;key C;up LeftControl;world -5 1;frames 2;key Mouse0;ui MoveButton;world 0 1;frames 2;key Mouse0");
        Assert.Equal(new[] { 0f, 5f }, BuildEditMode.allItems.Select(item => Mathf.Round(item.position.x)).OrderBy(x => x));
        TestGame.Run("ui DeleteButton;frames 2");
        Assert.Single(BuildEditMode.allItems);
        TestGame.Run("ui PaintBrushToggle;ui Rock;world -10 2");
        // The brush's rocks land where their ghosts were shown.
        var ghosts = Object.FindObjectsOfType<MapItem>().Where(item => item.name == "ghost").Select(item => item.position).OrderBy(p => p.x).ToList();
        TestGame.Run("key Mouse0;key Escape;ui PaintBrushToggle");
        Assert.Equal(7, BuildEditMode.allItems.Count);
        // Seven items are the tree plus six rocks. Skip(1) leaves out the first entry, which the
        // test takes to be the tree.
        Assert.Equal(ghosts, BuildEditMode.allItems.Skip(1).Select(item => item.position).OrderBy(p => p.x));
        // Game items and scenery are cleared by two separate buttons, each with its own Yes, and
        // only both together empty the map.
        TestGame.Run("ui ClearGameItemsButton;ui YesButton;ui ClearSceneryButton;ui YesButton;frames 2");
        Assert.Empty(BuildEditMode.allItems);
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    [Fact]
    public void TerrainHandlesAndSlopePointsReshapeTheTerrain()
    {
        TestGame.Start();
        TestGame.Run(NewMap);
        // The surface at its right edge, its last curve point, is at ground level.
        var slope = PlayTerrainBlock.instance.terrainBlocks.OfType<UpSlopeTerrainBlock>().Single();
        Assert.Equal(0, slope.GetHeight(slope.maxX, slope.thisBlockMidZ));
        // This drags the left handle from -20 to -30, then drags up from the ground at x = 0 to
        // add one slope point at height 15.
        TestGame.Run("world -20 0;down Mouse0;world -30 0;up Mouse0;world 0 0;down Mouse0;world 0 15;up Mouse0;frames 2");
        var terrain = TerrainEditMode.Save();
        Assert.Equal(-30, terrain.startPosition, 2);
        Assert.Equal(15, Assert.Single(terrain.upSlopeSlopePoints).y, 2);
        Assert.Equal(SlopePointType.Hard, terrain.upSlopePointTypes[0]);
        // The built meshes' top near 15 shows that the new point reshaped the rendered terrain,
        // not only the save.
        float top = PlayTerrainBlock.instance.GetComponentsInChildren<MeshFilter>().Max(mesh => mesh.sharedMesh.bounds.max.y);
        Assert.InRange(top, 14, 16);
        TestGame.Run("down LeftControl;key Mouse0;up LeftControl");
        Assert.Equal(SlopePointType.Curve, TerrainEditMode.Save().upSlopePointTypes[0]);
        TestGame.Run("key Mouse1");
        Assert.Empty(TerrainEditMode.Save().upSlopeSlopePoints);
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    [Fact]
    public void LevelSettingsTakeNamePresetsCapsAndObjectives()
    {
        TestGame.Start();
        TestGame.Run(NewMap);
        var before = LevelSettingsEditorMode.Save();
        // Fog is switched on first, so the later False shows that cycling the presets turned it
        // off.
        RenderSettings.fog = true;
        TestGame.Run("ui LevelNameInput;type Peak;ui CycleMeshButton;ui CycleStyleButton;ui MapItemMaxPlus;ui MapItemMaxPlus;ui MapItemMaxMinus");
        var settings = LevelSettingsEditorMode.Save();
        Assert.Equal("Peak", settings.levelName);
        Assert.NotEqual(before.meshSettings, settings.meshSettings);
        Assert.NotEqual(before.styleSettings, settings.styleSettings);
        Assert.False(RenderSettings.fog);
        // Two Plus clicks and one Minus click leave a cap of 1. The same cap appears in the Peak
        // file after leaving.
        Assert.Equal(1, MapItemResourceManager.GetResourceAmount(MapItemType.foundation01));
        TestGame.Run("ui ObjectivesButton;ui BudgetIsObjective;ui BudgetPlus;ui BudgetPlus;ui SaveButton;ui BudgetMinus;ui BudgetInput");
        Object.FindObjectsOfType<UnityEngine.UI.InputField>().First(field => field.name == "BudgetInput").text = "";
        TestGame.Run("ui BudgetPlus;ui BudgetMinus");
        Assert.Equal(100, BudgetObjective.TotalBudget);
        Assert.True(Resources.FindObjectsOfTypeAll<BudgetObjective>()[0].isObjective);
        TestGame.Run("ui LoadButton;ui Peak.json;ui LoadDialogButton2;ui ObjectivesButton");
        Assert.Equal(200, BudgetObjective.TotalBudget);
        TestGame.Run(ToMenu);
        Assert.Contains("\"maxMapItemResources\":[{\"type\":5001,\"amount\":1}]", File.ReadAllText(SaveFile("Peak")));
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    [Fact]
    public void UndoAndRedoRestoreTheWholeMap()
    {
        TestGame.Start();
        // PlaceTree and then the drag at x = 0 are two separate edits: a tree, then a slope point.
        TestGame.Run(NewMap + ";" + PlaceTree + ";world 0 0;down Mouse0;world 0 10;up Mouse0");
        // Undo takes back the last edit first, which is the slope point, and the second undo
        // removes the tree. The two redos put both back.
        TestGame.Run("ui UndoButton;frames 2");
        Assert.Empty(TerrainEditMode.Save().upSlopeSlopePoints);
        Assert.Single(BuildEditMode.allItems);
        TestGame.Run("ui UndoButton;frames 2");
        Assert.Empty(BuildEditMode.allItems);
        TestGame.Run("ui RedoButton;ui RedoButton;frames 2");
        Assert.Single(BuildEditMode.allItems);
        Assert.Single(TerrainEditMode.Save().upSlopeSlopePoints);
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    [Fact]
    public void SavedMapLoadsBackThroughTheDialogAndOtherFilesAreRefused()
    {
        TestGame.Start();
        TestGame.Run(NewMap + ";" + PlaceTree + ";ui SaveAsButton;ui FileNameInput;type One;ui SaveDialogButton2");
        Assert.True(File.Exists(SaveFile("One")));
        // Clearing the items before loading proves that the single tree checked next came from
        // One.json.
        TestGame.Run("ui ClearGameItemsButton;ui YesButton;frames 2;ui LoadButton;ui One.json;frames 2");
        Assert.Equal(5, Assert.Single(BuildEditMode.allItems).position.x, 2);
        Assert.Equal("One", MapEditor.currentMapSave.levelNameNonTranslated);
        File.WriteAllText(SaveFile("Broken"), "not a level");
        TestGame.Run("ui LoadDialogButton2;ui LoadButton;ui Broken.json;frames 2;ui LoadDialogButton1");
        // The broken file raises exactly one counted exception. The count is reset so the final
        // zero check still holds, and the map and current save stay on One.
        Assert.Equal(1, EngineHost.exceptionCount);
        EngineHost.exceptionCount = 0;
        File.Delete(SaveFile("Broken"));
        Assert.Single(BuildEditMode.allItems);
        Assert.Equal("One", MapEditor.currentMapSave.levelNameNonTranslated);
        TestGame.Run(ToMenu);
        // A level's builder graph in its own field (which the menu moves into the level save) is kept through its file.
        var level = ScriptableObject.CreateInstance<MapSave>();
        level.levelNameNonTranslated = "Graph";
        level.graphSave = new GraphSave();
        level.graphSave.nodes.Add(new NodeSave());
        // LoadFromDisk leaves a Graph save on disk, which is deleted at once, and the node set in
        // memory is still there afterwards.
        level.LoadFromDisk();
        File.Delete(SaveFile("Graph"));
        Assert.Single(level.graphSave.nodes);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    [Fact]
    public void LoadSinksTheMapAndRaisesTheLevelThenTheMenuBackdropReturns()
    {
        TestGame.Start();
        TestGame.Run(NewMap + ";" + PlaceTree + ";ui SaveAsButton;ui FileNameInput;type Two;ui SaveDialogButton2;" + ToMenu);
        var level = ScriptableObject.CreateInstance<MapSave>();
        level.levelNameNonTranslated = "Two";
        // After ten frames the map is below ground. After 70 more frames it is back at height 0 in
        // Builder mode with the saved tree.
        MapEditor.instance.Load(level, GameModeType.Builder, true);
        TestGame.Run("frames 10");
        Assert.True(MapHiderShower.instance.transform.position.y < 0);
        TestGame.Run("frames 70");
        Assert.Equal(GameModeType.Builder, GameModeManager.CurrentGameModeType);
        Assert.Equal(0, MapHiderShower.instance.transform.position.y);
        Assert.Single(BuildEditMode.allItems);
        // Tab does not leave Builder mode for a map loaded this way.
        TestGame.Run("key Tab;frames 5");
        Assert.Equal(GameModeType.Builder, GameModeManager.CurrentGameModeType);
        TestGame.Run(ToMenu);
        // On the menu, the current save is the menu's own map again, with its left handle at -30.
        Assert.Same(MapEditor.instance.mainMenuMap, MapEditor.currentMapSave);
        Assert.Equal(-30, TerrainEditMode.instance.terrain.leftHandle.xPosition);
        Assert.Equal(0, EngineHost.exceptionCount);
    }
}
