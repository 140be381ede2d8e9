// The first scene of the game, built in code: what the scene file and its prefabs would hold in the engine.
// Each root is built switched off and switched on at the end, so every field is set before its Awake;
// the four game modes stay off until GameModeManager starts one.
using System.Collections.Generic;
using System.Linq;
using CarriedAway.Analytics;
using CarriedAway.Builder;
using CarriedAway.CameraControls;
using CarriedAway.Core;
using CarriedAway.Cursors;
using CarriedAway.Environment;
using CarriedAway.Highlighting;
using CarriedAway.InputControls;
using CarriedAway.Lang;
using CarriedAway.LevelSelect;
using CarriedAway.Lifts;
using CarriedAway.MainMenu;
using CarriedAway.Objectives;
using CarriedAway.Riders;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using CarriedAway.Simulation;
using CarriedAway.Steam;
using CarriedAway.TerrainGeneration;
using CarriedAway.Tooltip;
using CarriedAway.Tutorials;
using CarriedAway.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every root object of the main scene. It also holds the small builders (Node, Add, Label,
/// Icon, Button, MapItemPrefab, Blank) that OptionsScene brings in through a static import.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Guards Load, so a second call returns before "Main" is registered again.
    /// </summary>
    static bool loaded;

    public static void Load()
    {
        if (loaded)
            return;
        loaded = true;
        // The builder is registered under "Main" before the load of index 0 is requested.
        SceneManager.HostRegister("Main", Build);
        SceneManager.HostLoadNow(0);
    }

    static void Build()
    {
        var roots = new List<GameObject>();
        // Only objects made through Root join the list that the final loop switches on. Children
        // made with Node or Add follow their root's active state. Root is also passed to
        // OptionsScene, CameraScene and OnlineScene, so their roots join the same list.
        GameObject Root(string name)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            roots.Add(root);
            return root;
        }

        // Roots are switched on in the order they are created, and switching on an inactive object
        // runs its components' Awake at once. So EventManager wakes before Managers and the rest.
        Root("EventManager").AddComponent<EventManager>();
        var managers = Root("Managers");
        var input = managers.AddComponent<InputManager>();
        input.defaultControlScheme = RuntimeReferenceManager.GetRRSO<ControlScheme>("Default");
        // These four parents start under Managers; OptionsScene later moves them into the options
        // panel's controls tab.
        input.camControlsParent = Node("ControlsCam", managers.transform).transform;
        input.builderControlsParent = Node("ControlsBuilder", managers.transform).transform;
        input.simulationControlsParent = Node("ControlsSimulation", managers.transform).transform;
        input.sandboxControlsParent = Node("ControlsSandbox", managers.transform).transform;
        input.grabDistance = 1;
        Root("LanguageManager").AddComponent<LanguageManager>().currentStringSet = RuntimeReferenceManager.GetRRSO<StringSet>("Strings");
        Root("SteamMain").AddComponent<SteamMain>();
        Root("MusicManager").AddComponent<MusicManager>();
        Root("EventSystem").AddComponent<EventSystem>();

        // The camera, its target and the map.
        var cameraObject = Root("Main Camera");
        // This tag is what lets Camera.main find this camera.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        var cameraController = cameraObject.AddComponent<CameraController>();
        cameraController.outlineCamera = Add<Camera>(cameraObject.transform, "OutlineCamera");
        // The target is its own root and not a child of the camera, so moving the camera does not
        // drag its target along.
        cameraController.target = Root("CameraTarget").transform;
        cameraController.orthographicSettings = RuntimeReferenceManager.GetRRSO<CameraSettings>("Ortho");
        cameraController.perspectiveSettings = RuntimeReferenceManager.GetRRSO<CameraSettings>("Persp");
        cameraController.farAway = RuntimeReferenceManager.GetRRSO<CameraInformation>("FarAway");
        cameraController.filmSettings = RuntimeReferenceManager.GetRRSO<CameraFilmingSettings>("Film");
        cameraController.zoomSlider = Add<Slider>(cameraObject.transform, "ZoomSlider");
        cameraController.rotateSlider = Add<Slider>(cameraObject.transform, "RotateSlider");
        cameraController.panSlider = Add<Slider>(cameraObject.transform, "PanSlider");
        cameraController.timeTakenToLerp = 0.5f;
        cameraController.minY = 1;

        var map = Root("Map");
        var hider = map.AddComponent<MapHiderShower>();
        hider.timeForHide = 0.5f;
        hider.timeForShow = 0.5f;
        hider.hideYPosition = -100;
        // The foreground goes on the "map" layer, while map items are picked on "mapItemCollider".
        var foreground = Add<PlayTerrainBlock>(map.transform, "Foreground");
        foreground.gameObject.layer = LayerMask.NameToLayer("map");
        var meshSettings = RuntimeReferenceManager.GetRRSO<SceneMeshSettings>("Default");
        var styleSettings = RuntimeReferenceManager.GetRRSO<StyleSettings>("Default");
        // The foreground plug-in gets its two slope blocks here, and the foreground block is then
        // pointed at that plug-in.
        meshSettings.foreground = RuntimeReferenceManager.GetRRSO<PlayTerrainPlugIn>("Default");
        meshSettings.foreground.terrainBlocks = new List<TerrainBlock> { RuntimeReferenceManager.GetRRSO<UpSlopeTerrainBlock>("UpSlope"), RuntimeReferenceManager.GetRRSO<DownSlopeTerrainBlock>("DownSlope") };
        meshSettings.background = RuntimeReferenceManager.GetRRSO<MountainMeshSettings>("Mountains");
        styleSettings.styleSettings = RuntimeReferenceManager.GetRRSO<MountainStyleSettings>("Mountains");
        // A single plain Standard material is given as the list of steepness materials.
        styleSettings.styleSettings.steepnessMaterials = new List<Material> { new Material(Shader.Find("Standard")) };
        styleSettings.environmentStyle = RuntimeReferenceManager.GetRRSO<SceneLightingSettings>("Default");
        foreground.meshSettings = meshSettings.foreground;
        foreground.styleSettings = styleSettings.styleSettings;
        foreground.generateMeshColliders = true;
        var mountains = Add<MountainGenerator>(map.transform, "BackgroundMountains");
        mountains.meshSettings = meshSettings.background;
        mountains.styleSettings = styleSettings.styleSettings;
        Add<Graph>(map.transform, "Graph");
        Add<ResourceManager>(map.transform, "GraphResources");
        var grid = Add<Grid>(map.transform, "GridMesh");
        grid.gameObject.AddComponent<MeshFilter>();
        grid.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        grid.gameObject.AddComponent<LineRenderer>();
        // With 1 unit per minor and 4 minors per major, a major line falls every 4 units, so the
        // 100 by 100 grid has 25 major cells along each side.
        grid.size = new Vector2(100, 100);
        grid.unitsPerMinor = 1;
        grid.minorsPerMajor = 4;
        // MapItems splits into GameItems and SceneryItems. BuildEditMode gets all three as the
        // parents for what it places.
        var mapItems = Node("MapItems", map.transform).transform;
        var gameItems = Node("GameItems", mapItems).transform;
        var sceneryItems = Node("SceneryItems", mapItems).transform;

        var highlighters = Root("Highlighters");
        var highlight = Add<LineRenderer>(highlighters.transform, "ObjectHighlighter");
        highlight.sharedMaterial = new Material(Shader.Find("Standard"));
        highlight.gameObject.AddComponent<ObjectHighlighter>();
        var distance = Add<LineRenderer>(highlighters.transform, "DistanceHighlighter");
        distance.sharedMaterial = new Material(Shader.Find("Standard"));
        // The mover dot is a child of the distance highlighter, so it sits in that highlighter's
        // space.
        distance.gameObject.AddComponent<DistanceHighlighter>().massNodeMoverDot = Node("MassNodeMoverDot", distance.transform);

        // The managers that share one object.
        managers.AddComponent<CursorManager>();
        managers.AddComponent<SelectionBox>();
        // GameCanvas is a root of its own. The tool boxes, objectives panel and piste map panel
        // are nodes on it, and MainMenuGameMode receives it as mainCanvas.
        var gameCanvas = Root("GameCanvas").AddComponent<Canvas>();
        var toolBoxes = managers.AddComponent<ToolBoxManager>();
        toolBoxes.mapEditorToolBox2d = Node("ToolBox2D", gameCanvas.transform);
        toolBoxes.mapEditorToolBox3d = Node("ToolBox3D", gameCanvas.transform);
        toolBoxes.copyToolBox = Node("CopyToolBox", gameCanvas.transform);
        toolBoxes.mapitems = Node("MapItemTools", gameCanvas.transform);
        toolBoxes.graphitems = Node("GraphItemTools", gameCanvas.transform);
        Add<OrthoBlocker>(gameCanvas.transform, "OrthoBlocker");
        var tutorials = managers.AddComponent<TutorialManager>();
        // The tutorial canvas is made through Root, so it becomes a separate root that the final
        // loop switches on, with Upper and Lower as the two parents for tutorial content.
        tutorials.upperTutorialCanvas = Root("TutorialCanvas");
        tutorials.upperTutorialCanvas.AddComponent<Canvas>();
        tutorials.upperTutorialCanvasParent = Node("Upper", tutorials.upperTutorialCanvas.transform).transform;
        tutorials.lowerTutorialCanvasParent = Node("Lower", tutorials.upperTutorialCanvas.transform).transform;
        var objectives = managers.AddComponent<ObjectiveController>();
        objectives.objectivesPanel = Node("ObjectivesPanel", gameCanvas.transform);
        objectives.objectivesParent = Node("Objectives", objectives.objectivesPanel.transform).transform;
        objectives.primaryParent = Node("Primary", objectives.objectivesPanel.transform).transform;
        objectives.secondaryParent = Node("Secondary", objectives.objectivesPanel.transform).transform;
        var pisteMap = managers.AddComponent<PisteMapViewer>();
        pisteMap.panel = Node("PisteMapPanel", gameCanvas.transform);
        // A child's own inactive flag survives its root being switched on, so this panel stays
        // hidden after the final loop. The same holds for the other panels switched off below.
        pisteMap.panel.SetActive(false);
        managers.AddComponent<AnalyticsTracker>();
        managers.AddComponent<AudioManager>();
        managers.AddComponent<RiderManager>();
        managers.AddComponent<RiderMovement>();
        managers.AddComponent<LiftManager>();
        managers.AddComponent<MapItemResourceManager>();
        managers.AddComponent<EnvironmentManager>();
        managers.AddComponent<FPSCounter>();

        // The popup manager sits on the popup canvas. Because UIPopupManager creates its dialogs
        // under its own transform, every dialog ends up on this canvas.
        var popups = Add<UIPopupManager>(Root("PopupCanvas").AddComponent<Canvas>().transform, "Popups");
        popups.yesNoDialogPrefab = YesNoDialogPrefab();
        // Read by UIPopupManager.ExitToMainMenu as the yes/no box's title.
        popups.exitToMainMenuAreYouSureString = new StringSet.LanguageKey("exitToMenu", "ui");

        // The four game modes, and the manager that switches them (its Start runs after the other managers').
        var modes = Root("GameModeManager").AddComponent<GameModeManager>();
        var mapEditor = Root("MapEditor").AddComponent<MapEditor>();
        mapEditor.type = GameModeType.MapEditor;
        // The main menu's map is loaded from a JSON asset and handed to the map editor.
        mapEditor.mainMenuMap = Resources.HostLoadAsset<MapSave>("Scene/MainMenu.MapSave.json");
        mapEditor.foreground = foreground;
        mapEditor.backgroundMountains = mountains;
        mapEditor.pisteMap = pisteMap;
        mapEditor.mapParent = mapItems;
        var mapEditorCanvas = Add<Canvas>(mapEditor.transform, "MapEditorCanvas").transform;
        // The button binds GameModeManager's method on this instance now. The binding does not
        // depend on the manager's Awake having run.
        Button(mapEditorCanvas, "ToBuilderButton", "Build", modes.ToBuilder);
        Button(mapEditorCanvas, "MainMenuButton", "Main menu", modes.ToMainMenu);
        grid.sandboxToggle = Icon(mapEditorCanvas, "GridToggleSandbox");

        var buildEdit = Add<BuildEditMode>(mapEditor.transform, "BuildEditMode");
        buildEdit.mapEditor = mapEditor;
        buildEdit.mapParent = mapItems;
        buildEdit.gameItemParent = gameItems;
        buildEdit.sceneryItemParent = sceneryItems;
        buildEdit.categoryTemplate = CategoryButtonPrefab();
        // The items row template is made once, and each row it produces gets a grid layout and its
        // own toggle group.
        buildEdit.itemsTemplate = EngineHost.Prefab("ItemsRow", row =>
        {
            row.AddComponent<GridLayoutGroup>();
            // One item picked at a time; cancelling the placement turns its button off.
            row.AddComponent<ToggleGroup>().allowSwitchOff = true;
        });
        buildEdit.categoryParent = Add<GridLayoutGroup>(mapEditorCanvas, "Categories").transform;
        buildEdit.itemsParentScrollView = Add<ScrollRect>(mapEditorCanvas, "ItemsScroll").transform;
        // The items node gets an explicit RectTransform so it can lay out inside the scroll view.
        buildEdit.itemsParent = Node("Items", buildEdit.itemsParentScrollView).AddComponent<RectTransform>();
        buildEdit.paintBrushToggle = Add<Toggle>(mapEditorCanvas, "PaintBrushToggle");
        buildEdit.paintBrushVariables = Node("PaintBrushVariables", mapEditorCanvas);
        buildEdit.paintBrushVariables.SetActive(false);
        buildEdit.paintBrushRadiusInput = Add<Slider>(buildEdit.paintBrushVariables.transform, "RadiusSlider");
        buildEdit.paintBrushDensityInput = Add<Slider>(buildEdit.paintBrushVariables.transform, "DensitySlider");
        buildEdit.paintBrushRadiusDisplay = Label(buildEdit.paintBrushVariables.transform, "RadiusText", "");
        buildEdit.paintBrushDensityDisplay = Label(buildEdit.paintBrushVariables.transform, "DensityText", "");
        buildEdit.marker = Add<Projector>(buildEdit.transform, "Marker");
        buildEdit.marker.gameObject.SetActive(false);
        buildEdit.toolBox = Node("ToolBox", mapEditorCanvas);
        // If the sliders step by the increments, the radius has 19 settings (1, 1.5 up to 10) and
        // the density 20 (0.1 up to 2.0).
        buildEdit.scaleAmount = 1.1f;
        buildEdit.rotateAmount = 5;
        buildEdit.paddingAroundZZero = 1;
        buildEdit.minPaintBrushRadius = 1;
        buildEdit.maxPaintBrushRadius = 10;
        buildEdit.paintBrushRadiusIncrements = 0.5f;
        buildEdit.minPaintBrushDensity = 0.1f;
        buildEdit.maxPaintBrushDensity = 2;
        buildEdit.paintBrushDensityIncrements = 0.1f;

        var terrainEdit = Add<TerrainEditMode>(mapEditor.transform, "TerrainEditMode");
        terrainEdit.mapEditor = mapEditor;
        terrainEdit.backgroundMountains = mountains;
        // The chained assignment makes terrain the very object held in terrainEdit.terrain, so the
        // settings below land on that component.
        var terrain = terrainEdit.terrain = Add<TerrainAdjustmentBlock>(terrainEdit.transform, "TerrainAdjust");
        terrain.terrainBlock = foreground;
        // The adjustable terrain spans 40 to 200 units in width and at most 60 in height.
        terrain.minWidth = 40;
        terrain.maxWidth = 200;
        terrain.maxHeight = 60;
        terrain.leftHandle = Handle(terrain.transform, "LeftHandle");
        terrain.rightHandle = Handle(terrain.transform, "RightHandle");
        terrain.slope1 = Add<SlopeBlock>(terrain.transform, "UpSlopeLine");
        terrain.slope2 = Add<SlopeBlock>(terrain.transform, "DownSlopeLine");
        terrain.slope1.gameObject.AddComponent<LineRenderer>();
        terrain.slope2.gameObject.AddComponent<LineRenderer>();
        terrain.slope1EditToggle = Add<Toggle>(mapEditorCanvas, "Slope1EditToggle");
        terrain.slope2EditToggle = Add<Toggle>(mapEditorCanvas, "Slope2EditToggle");
        terrain.slope2LockToSlope1Toggle = Add<Toggle>(mapEditorCanvas, "Slope2LockToggle");
        terrain.slope2LockToSlope1UnlockedIcon = Node("Slope2UnlockedIcon", mapEditorCanvas);

        var levelSettings = Add<LevelSettingsEditorMode>(mapEditor.transform, "LevelSettings");
        levelSettings.mapEditor = mapEditor;
        levelSettings.levelNameInput = Add<InputField>(mapEditorCanvas, "LevelNameInput");
        levelSettings.levelName = Label(mapEditorCanvas, "LevelName", "");
        levelSettings.meshSettingsInput = Add<Dropdown>(mapEditorCanvas, "MeshDropdown");
        levelSettings.styleSettingsInput = Add<Dropdown>(mapEditorCanvas, "StyleDropdown");
        levelSettings.resourcesParent = Node("ResourceRows", mapEditorCanvas).transform;
        // The sub-heading template's text is set not to catch the pointer, like the labels made
        // through Label.
        levelSettings.ResourceSubHeading = EngineHost.Prefab("ResourceSubHeading", heading => heading.AddComponent<Text>().raycastTarget = false).GetComponent<Text>();

        var builder = Root("Builder").AddComponent<InGameEditor>();
        builder.type = GameModeType.Builder;
        // Links the map editor to the builder mode, which is created just above.
        mapEditor.inGameEditor = builder;
        var builderCanvas = Add<Canvas>(builder.transform, "BuilderCanvas").transform;
        Button(builderCanvas, "PlayButton", "Play", modes.ToSimulation);
        // Keeps the button's GameObject, not the Button, so the builder can show or hide the whole
        // button.
        builder.returnToSandbox = Button(builderCanvas, "ToSandboxButton", "Edit map", modes.ToMapEditor).gameObject;
        builder.snapshotButton = Button(builderCanvas, "SnapshotButton", "Snapshots", builder.ToggleSnapshotMenu);
        builder.snapshotMenu = Node("SnapshotMenu", builderCanvas);
        builder.snapshotMenu.SetActive(false);
        builder.snapshotNameText = Add<InputField>(builder.snapshotMenu.transform, "SnapshotName");
        Button(builder.snapshotMenu.transform, "SaveSnapshotButton", "Save", builder.SaveNewSnapshot);
        builder.snapshotParent = Node("Snapshots", builder.snapshotMenu.transform).transform;
        builder.snapshotTemplate = SnapshotPrefab();
        // The copy parent and builder map items hang under Map rather than the Builder root, so
        // they stay active while the Builder mode object is switched off.
        builder.copyParent = Node("CopyParent", map.transform).transform;
        grid.builderToggle = Icon(builderCanvas, "GridToggleBuilder");
        var mapItemEditor = Add<InGameMapItemEditor>(builder.transform, "InGameMapItems");
        mapItemEditor.mapItemParent = Add<GridLayoutGroup>(builderCanvas, "MapItemButtons").transform;
        mapItemEditor.mapItemBuilder = Node("BuilderMapItems", map.transform).transform;
        // Runs only now because it needs the builder mode and the popups that already exist.
        MapEditorScene.Build(mapEditor, buildEdit, terrain, levelSettings, popups, mapEditorCanvas);
        var surface = Add<SurfaceBuilder>(builder.transform, "SurfaceBuilder");
        surface.marker = Node("SurfaceMarker", surface.transform);
        surface.innerMarker = Node("SurfaceInnerMarker", surface.transform);
        surface.marker.SetActive(false);
        surface.innerMarker.SetActive(false);
        // The outer marker applies within 30 units and the inner one within 10.
        surface.activateDistance = 30;
        surface.activateInnerDistance = 10;

        var simulation = Root("Simulation").AddComponent<SimulationMode>();
        simulation.type = GameModeType.Simulation;
        var simulationCanvas = Add<Canvas>(simulation.transform, "SimulationCanvas").transform;
        Button(simulationCanvas, "StopButton", "Stop", simulation.StopSimulation);
        var timeControls = Add<ButtonTimeManagement>(simulationCanvas, "TimeControls");
        // The label starts at "1" as the initial speed text.
        timeControls.label = Label(timeControls.transform, "TimeLabel", "1");
        Button(timeControls.transform, "PauseButton", "Pause", timeControls.TogglePause);
        Button(timeControls.transform, "FasterButton", "Faster", timeControls.IncreaseSpeed);
        Button(timeControls.transform, "SlowerButton", "Slower", timeControls.DecreaseSpeed);
        Label(simulationCanvas, "SpeedLabel", "").gameObject.AddComponent<SimulationSpeedUpdater>();
        // levelComplete and simulation.levelPassed are the same component. It is switched off
        // here, so the object stays hidden until something shows it.
        var levelComplete = simulation.levelPassed = Add<LevelComplete>(simulationCanvas, "LevelComplete");
        levelComplete.gameObject.SetActive(false);
        levelComplete.animator = levelComplete.gameObject.AddComponent<Animator>();
        levelComplete.medalPanel = Node("MedalPanel", levelComplete.transform);
        levelComplete.bunting = Node("Bunting", levelComplete.transform);
        levelComplete.trophy = Node("Trophy", levelComplete.transform);

        var mainMenu = Root("MainMenu").AddComponent<MainMenuGameMode>();
        mainMenu.type = GameModeType.MainMenu;
        mainMenu.mainCanvas = gameCanvas;
        mainMenu.homeScreenCanvas = Add<Canvas>(mainMenu.transform, "HomeScreenCanvas");
        mainMenu.homescreenCamera = RuntimeReferenceManager.GetRRSO<CameraInformation>("HomeScreen");
        // The quit question reads the "quit" key from the "ui" table.
        mainMenu.quitAreYouSureSting = new StringSet.LanguageKey("quit", "ui");
        var home = mainMenu.homeScreenCanvas.transform;
        Label(home, "Title", "Lift-building game");
        mainMenu.homeScreenButtons = Node("HomeScreenButtons", home);
        Button(mainMenu.homeScreenButtons.transform, "SandboxButton", "New sandbox map", modes.ToMapEditor);
        Button(mainMenu.homeScreenButtons.transform, "CreditsButton", "Credits", mainMenu.ToggleCredits);
        Button(mainMenu.homeScreenButtons.transform, "QuitButton", "Quit", mainMenu.CloseApplication);
        mainMenu.returnToHomescreenButton = Node("ReturnToHomescreenButton", home);
        // The return button and the credits start hidden on the home screen, whose Credits button
        // calls ToggleCredits.
        mainMenu.returnToHomescreenButton.SetActive(false);
        mainMenu.credits = Label(home, "Credits", "A game about building ski lifts.").gameObject;
        mainMenu.credits.SetActive(false);
        // OptionsScene receives Root, so its canvas joins the roots switched on below. It also
        // receives the home screen buttons' parent, where it adds the options button.
        OptionsScene.Build(Root, input, managers.GetComponent<CursorManager>(), home, mainMenu.homeScreenButtons.transform);

        // The other builders run only after every field they read here has been set, and before
        // any root is switched on.
        BuilderScene.Build(managers, map.transform, builder, levelSettings, mapItemEditor);
        CameraScene.Build(Root);
        LiftScene.Build();
        SimulationScene.Build(managers, modes, builder, simulation, mainMenu.homeScreenButtons.transform);
        OnlineScene.Build(Root, managers, mapEditor, mapEditorCanvas, levelComplete, mainMenu);
        TutorialScene.Build(tutorials, mapEditor, mainMenu.homeScreenButtons.transform);

        foreach (var root in roots)
        {
            // The check looks only at the root object itself. A root that carries a GameMode stays
            // inactive, and the loop keeps the creation order, which sets the Awake order.
            if (root.GetComponent<GameMode>() == null)
                root.SetActive(true);
        }
    }

    // A map item: shown by a unit cube and picked by a unit box on the mapItemCollider layer, on the item (hovering it
    // lights it) or on a child (the item keeps its own layer and its triggers stay off the picking layer); registered
    // for the map editor's catalogue and the levels' saves.
    internal static GameObject MapItemPrefab<T>(string name, MapItemType type, MapItemCategory category, System.Action<GameObject> build = null,
        bool pickByChild = false) where T : MapItem
    {
        var prefab = EngineHost.Prefab(name, item =>
        {
            var mapItem = item.AddComponent<T>();
            mapItem.type = type;
            mapItem.category = category;
            // Lower-cases only the first letter, so "SkiLift" becomes the key "skiLift" in the
            // "items" table. An empty name throws here, because Substring(0, 1) needs at least one
            // character.
            mapItem.languageKey = new StringSet.LanguageKey(name.Substring(0, 1).ToLowerInvariant() + name.Substring(1), "items");
            item.AddComponent<ObjectInteraction>().selectionColour = Color.yellow;
            // The mesh has only two corner vertices, so RecalculateBounds gives a 1×1×1 box from y
            // 0 to 1, centred on x and z.
            var cube = new Mesh { vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 1, 0.5f) } };
            cube.RecalculateBounds();
            item.AddComponent<MeshFilter>().sharedMesh = cube;
            item.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            // With pickByChild the collider and picking layer go on a "Pick" child, and the item
            // keeps the layer it already has.
            var pick = pickByChild ? Node("Pick", item.transform) : item;
            pick.layer = LayerMask.NameToLayer("mapItemCollider");
            // Raising the centre by half a unit puts the box on the item's origin, matching the
            // mesh bounds.
            pick.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            // The optional build callback runs last, so it can change anything set above.
            build?.Invoke(item);
        });
        // The prefab is registered under "MapItems/" plus its name, the path through which it can
        // be looked up again.
        Resources.HostRegister("MapItems/" + name, prefab);
        return prefab;
    }

    // A blank material with the colours its shader carries, which the parts' colouring reads and restores.
    internal static Material Blank()
    {
        var material = new Material(Shader.Find("Standard"));
        // White colour and black emission are set explicitly on the material.
        material.SetColor("_Color", Color.white);
        material.SetColor("_EmissionColor", Color.black);
        return material;
    }

    internal static GameObject Node(string name, Transform parent)
    {
        var node = new GameObject(name);
        // Passing false keeps the node at its parent's origin with unit scale, instead of keeping
        // its world placement.
        node.transform.SetParent(parent, false);
        return node;
    }

    internal static T Add<T>(Transform parent, string name) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    // UI texts and images do not catch the pointer (no layout places them), so the world under them stays reachable.
    internal static Text Label(Transform parent, string name, string text)
    {
        var label = Add<Text>(parent, name);
        label.text = text;
        // Labels made here and by Icon ignore the pointer, so only buttons, toggles and panels
        // with their own Image catch it.
        label.raycastTarget = false;
        return label;
    }

    internal static Image Icon(Transform parent, string name)
    {
        var icon = Add<Image>(parent, name);
        icon.raycastTarget = false;
        return icon;
    }

    // The scene's inspector wiring: a button with its label, calling one of the game's public methods
    // (none for a prefab's buttons, which the game wires itself).
    internal static Button Button(Transform parent, string name, string label, UnityAction action)
    {
        var button = Add<Button>(parent, name);
        Label(button.transform, "Text", label);
        // A null action adds no listener, which the prefab buttons below rely on.
        if (action != null)
            button.onClick.AddListener(action);
        return button;
    }

    static TerrainEndHandle Handle(Transform parent, string name)
    {
        var handle = Add<TerrainEndHandle>(parent, name);
        // The handle gets a Standard material and a BoxCollider on its own object.
        handle.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        handle.gameObject.AddComponent<BoxCollider>();
        return handle;
    }

    static CategoryButton CategoryButtonPrefab()
    {
        return EngineHost.Prefab("CategoryButton", prefab =>
        {
            var category = prefab.AddComponent<CategoryButton>();
            category.toggleComp = prefab.AddComponent<Toggle>();
            // The category tabs share the template's group, so one tab is on at a time.
            prefab.AddComponent<ToggleGroup>();
            category.labelText = Label(prefab.transform, "Label", "");
            category.iconImage = Icon(prefab.transform, "Icon");
            // The tooltip text comes from MapEditorScene.Tooltip, built under this prefab.
            prefab.AddComponent<MouseOverTooltip>().tooltipText = MapEditorScene.Tooltip(prefab.transform);
        }).GetComponent<CategoryButton>();
    }

    static SnapshotGO SnapshotPrefab()
    {
        return EngineHost.Prefab("Snapshot", prefab =>
        {
            var snapshot = prefab.AddComponent<SnapshotGO>();
            snapshot.labelText = Label(prefab.transform, "Label", "");
            // Load and delete are created without listeners.
            snapshot.loadButton = Button(prefab.transform, "LoadSnapshotButton", "Load", null);
            snapshot.deleteButton = Button(prefab.transform, "DeleteSnapshotButton", "Delete", null);
        }).GetComponent<SnapshotGO>();
    }

    static YesNoDialog YesNoDialogPrefab()
    {
        return EngineHost.Prefab("YesNoDialog", prefab =>
        {
            var dialog = prefab.AddComponent<YesNoDialog>();
            dialog.titleText = Label(prefab.transform, "Title", "");
            // These buttons get no listener here; UIPopupManager.ExitToMainMenu sets the dialog's
            // yes and no callbacks.
            dialog.yesButton = Button(prefab.transform, "YesButton", "Yes", null);
            dialog.noButton = Button(prefab.transform, "NoButton", "No", null);
        }).GetComponent<YesNoDialog>();
    }
}
