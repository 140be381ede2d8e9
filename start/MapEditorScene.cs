// The map editor's part of the first scene: its map-item prefabs, catalogue and dialog templates, the second
// mesh and style presets and the editor's buttons (the scene's inspector wiring).
using System.Linq;
using CarriedAway.Environment;
using CarriedAway.Highlighting;
using CarriedAway.Lang;
using CarriedAway.Objectives;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using CarriedAway.Tooltip;
using CarriedAway.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainScene;

/// <summary>
/// Every member is static and Build runs over editors the caller already holds; Tooltip is also
/// called by BuilderScene for its part and map-item buttons, and ObjectiveRow and NumberInputs are
/// internal helpers that give an objective row the shape the budget row uses here.
/// </summary>
public static class MapEditorScene
{
    /// <summary>
    /// Each parameter is written into and must already exist. Build also takes the first
    /// MapItemCategory, SelectionBox, ObjectiveController and ObjectiveSettings it finds, and First
    /// throws when a lookup finds none.
    /// </summary>
    public static void Build(MapEditor mapEditor, BuildEditMode buildEdit, TerrainAdjustmentBlock terrain, LevelSettingsEditorMode levelSettings,
        UIPopupManager popups, Transform canvas)
    {
        // Map items: two, in the one category (the limited foundation item comes with the builder's scene).
        var category = Resources.LoadAll<MapItemCategory>("Categories").First();
        // The tree (TreeItem): kinematic while editing, dynamic in the run, back in place after.
        MapItemPrefab<TreeItem>("Tree", MapItemType.tree1, category, item =>
        {
            // The trunk is a child with its own kinematic body, so the item's root carries no
            // Rigidbody2D; with the default 1 by 1 box, the 0.5 offset spans from the item's
            // origin to one unit above it.
            var trunk = new GameObject("Trunk");
            trunk.transform.SetParent(item.transform, false);
            trunk.AddComponent<Rigidbody2D>().isKinematic = true;
            trunk.AddComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
        });
        // Rock passes no wire action, so it gets only what MapItemPrefab itself adds.
        MapItemPrefab<MapItem>("Rock", MapItemType.rock1, category);
        buildEdit.itemTemplate = EngineHost.Prefab("ItemButton", prefab =>
        {
            // The ItemButton is given its own Toggle, label, icon and hidden tooltip; GetComponent
            // then returns that button as the template buildEdit holds.
            var button = prefab.AddComponent<ItemButton>();
            button.toggle = prefab.AddComponent<Toggle>();
            button.labelText = Label(prefab.transform, "Label", "");
            button.iconImage = Icon(prefab.transform, "Icon");
            prefab.AddComponent<MouseOverTooltip>().tooltipText = Tooltip(prefab.transform);
        }).GetComponent<ItemButton>();
        // The paint brush starts at radius 2 and density 0.5 (six items a stroke).
        buildEdit.paintBrushRadiusInput.maxValue = buildEdit.maxPaintBrushRadius;
        // The maximums are set before the start values, since a control that clamps to its range
        // would otherwise hold 2 and 0.5 to its previous maximum.
        buildEdit.paintBrushRadiusInput.value = 2;
        buildEdit.paintBrushDensityInput.maxValue = buildEdit.maxPaintBrushDensity;
        buildEdit.paintBrushDensityInput.value = 0.5f;
        buildEdit.clearSceneryItemsAreYouSureString = new StringSet.LanguageKey("clearScenery", "ui");
        buildEdit.clearGameItemsAreYouSureString = new StringSet.LanguageKey("clearGameItems", "ui");
        // All editor buttons go under one MapEditorTools node on the canvas; each Button call
        // takes a name, a caption and the handler a click runs.
        var tools = Node("MapEditorTools", canvas).transform;
        Button(tools, "SaveButton", "Save", mapEditor.SaveButton);
        Button(tools, "SaveAsButton", "Save as", mapEditor.SaveAsButton);
        Button(tools, "LoadButton", "Load", mapEditor.LoadButton);
        Button(tools, "UndoButton", "Undo", mapEditor.Undo);
        Button(tools, "RedoButton", "Redo", mapEditor.Redo);
        Button(tools, "ClearSceneryButton", "Clear scenery", buildEdit.ClearSceneryItems);
        Button(tools, "ClearGameItemsButton", "Clear game items", buildEdit.ClearGameItems);
        Button(tools, "ScaleUpButton", "Bigger", buildEdit.SelectedObjectsScalePositive);
        Button(tools, "ScaleDownButton", "Smaller", buildEdit.SelectedObjectsScaleNegative);
        Button(tools, "RotateXButton", "Rotate +X", buildEdit.SelectedObjectsRotatePositiveX);
        Button(tools, "RotateBackXButton", "Rotate -X", buildEdit.SelectedObjectsRotateNegativeX);
        Button(tools, "RotateYButton", "Rotate +Y", buildEdit.SelectedObjectsRotatePositiveY);
        Button(tools, "RotateBackYButton", "Rotate -Y", buildEdit.SelectedObjectsRotateNegativeY);
        Button(tools, "RotateZButton", "Rotate +Z", buildEdit.SelectedObjectsRotatePositiveZ);
        Button(tools, "RotateBackZButton", "Rotate -Z", buildEdit.SelectedObjectsRotateNegativeZ);
        Button(tools, "FlipXButton", "Flip X", buildEdit.SelectedObjectsFlipX);
        Button(tools, "FlipYButton", "Flip Y", buildEdit.SelectedObjectsFlipY);
        Button(tools, "FlipZButton", "Flip Z", buildEdit.SelectedObjectsFlipZ);
        Button(tools, "MoveButton", "Move", buildEdit.ButtonMove);
        // The selection tool's button, whose image is tinted while the tool (or the additive key) is on.
        var select = Button(tools, "SelectButton", "Select", null);
        var selectImage = select.gameObject.AddComponent<Image>();
        selectImage.raycastTarget = false;
        select.gameObject.AddComponent<SelectionTool>();
        // FindObjectsOfTypeAll also returns inactive objects, so the box is found even while
        // hidden.
        Resources.FindObjectsOfTypeAll<SelectionBox>().First().selectionToolImage = selectImage;
        Button(tools, "DeleteButton", "Delete", buildEdit.SelectedObjectsDelete);

        // Terrain: the edit and lock toggles call their handlers, as the inspector wires them; slope points.
        terrain.slope1EditToggle.onValueChanged.AddListener(on => terrain.Slope1EditToggleOnValueChanged());
        terrain.slope2EditToggle.onValueChanged.AddListener(on => terrain.Slope2EditToggleOnValueChanged());
        terrain.slope2LockToSlope1Toggle.onValueChanged.AddListener(on => terrain.Slope2LockToSlope1ToggleOnValueChanged());
        terrain.downslopeLockAreYouSureString = new StringSet.LanguageKey("lockDownSlope", "ui");
        Button(tools, "RandomSeedButton", "New mountain", terrain.RandomSeed);
        // Both slopes share this one point template; it uses a 3D BoxCollider and a fresh Standard
        // material rather than Blank().
        var slopePoint = EngineHost.Prefab("SlopePoint", prefab =>
        {
            prefab.AddComponent<SlopeLinePoint>();
            prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            prefab.AddComponent<BoxCollider>();
        }).GetComponent<SlopeLinePoint>();
        terrain.slope1.lineCurvePointTemplate = slopePoint;
        terrain.slope2.lineCurvePointTemplate = slopePoint;

        // Level settings: the presets beyond the first share its terrain and style parts; captions; cycle buttons; cap rows.
        var meshes = Resources.LoadAll<SceneMeshSettings>("MeshSettings");
        // A preset with a null foreground takes foreground and background from meshes[0]. With no
        // presets loaded the loop never runs, so meshes[0] is never read; meshes[0] is itself
        // matched when its own foreground is null and then keeps its nulls.
        foreach (var mesh in meshes.Where(mesh => mesh.foreground == null))
        {
            mesh.foreground = meshes[0].foreground;
            mesh.background = meshes[0].background;
        }
        var styles = Resources.LoadAll<StyleSettings>("StyleSettings");
        // The same sharing as for meshes, keyed on styleSettings being null and copying
        // styleSettings and environmentStyle from styles[0].
        foreach (var style in styles.Where(style => style.styleSettings == null))
        {
            style.styleSettings = styles[0].styleSettings;
            style.environmentStyle = styles[0].environmentStyle;
        }
        // Each caption is a new label placed as a child of its own input.
        levelSettings.meshSettingsInput.captionText = Label(levelSettings.meshSettingsInput.transform, "Caption", "");
        levelSettings.styleSettingsInput.captionText = Label(levelSettings.styleSettingsInput.transform, "Caption", "");
        Button(tools, "CycleMeshButton", "Next terrain", levelSettings.CycleMeshSettings);
        Button(tools, "CycleStyleButton", "Next style", levelSettings.CycleStyleSettings);
        levelSettings.mapItemsLanguageString = new StringSet.LanguageKey("mapItemCaps", "ui");

        // Objectives: the budget goal, set in the objectives panel (its rows come from the template).
        var objectives = Resources.FindObjectsOfTypeAll<ObjectiveController>().First();
        Button(tools, "ObjectivesButton", "Objectives", objectives.ToggleObjectivePanel);
        // The budget objective is added to the found controller's object, so that controller and
        // its panel must be in the scene before Build runs.
        var budget = objectives.gameObject.AddComponent<BudgetObjective>();
        budget.settings = Resources.LoadAll<ObjectiveSettings>("Objectives").First();
        budget.objectiveTemplate = EngineHost.Prefab("BudgetObjectiveRow", prefab =>
        {
            // ObjectiveRow and NumberInputs both take the prefix "Budget", so the row's parts are
            // named BudgetIsObjective, BudgetInput, BudgetPlus and so on.
            var row = ObjectiveRow<ObjectiveBudgetTemplate>(prefab, "Budget");
            (row.input, row.plus, row.minus) = NumberInputs(prefab, "Budget");
        }).GetComponent<ObjectiveBudgetTemplate>();

        // The load and save dialogs.
        popups.loadDialogPrefab = EngineHost.Prefab("LoadDialog", prefab =>
        {
            var dialog = prefab.AddComponent<LoadDialog>();
            dialog.titleText = Label(prefab.transform, "Title", "");
            // The dialog buttons are built with empty captions; GetComponentInChildren<Text>
            // returns the first Text on each button or below it, which the dialog keeps as that
            // button's caption.
            dialog.button1 = Button(prefab.transform, "LoadDialogButton1", "", null);
            dialog.button1Text = dialog.button1.GetComponentInChildren<Text>();
            dialog.button2 = Button(prefab.transform, "LoadDialogButton2", "", null);
            dialog.button2Text = dialog.button2.GetComponentInChildren<Text>();
            dialog.fileParent = Node("Files", prefab.transform).transform;
            // An entry is named after its file, so `ui NAME` picks it.
            dialog.fileTemplate = EngineHost.Prefab("File", file =>
            {
                file.AddComponent<Button>();
                Label(file.transform, "Text", "");
            });
        }).GetComponent<LoadDialog>();
        popups.saveDialogPrefab = EngineHost.Prefab("SaveDialog", prefab =>
        {
            var dialog = prefab.AddComponent<SaveDialog>();
            // The input's textComponent is a child label, so what is typed shows inside the field.
            dialog.fileNameInput = Add<InputField>(prefab.transform, "FileNameInput");
            dialog.fileNameInput.textComponent = Label(dialog.fileNameInput.transform, "Text", "");
            dialog.button1 = Button(prefab.transform, "SaveDialogButton1", "", null);
            dialog.button1Text = dialog.button1.GetComponentInChildren<Text>();
            dialog.button2 = Button(prefab.transform, "SaveDialogButton2", "", null);
            dialog.button2Text = dialog.button2.GetComponentInChildren<Text>();
        }).GetComponent<SaveDialog>();
    }

    // An objective row: its two toggles (calling the row, as wired in the editor), label, icon and tooltip.
    internal static T ObjectiveRow<T>(GameObject prefab, string prefix) where T : ObjectiveTemplate
    {
        // Both toggles call the same UpdateObjectives, so a change to either one refreshes the
        // row; nameof ties the listener to that method at compile time.
        var row = prefab.AddComponent<T>();
        row.toggleObjective = Add<Toggle>(prefab.transform, prefix + "IsObjective");
        row.toggleMedal = Add<Toggle>(prefab.transform, prefix + "IsMedal");
        row.toggleObjective.onValueChanged.HostAddPersistentListener(row, nameof(ObjectiveTemplate.UpdateObjectives));
        row.toggleMedal.onValueChanged.HostAddPersistentListener(row, nameof(ObjectiveTemplate.UpdateObjectives));
        row.label = Label(prefab.transform, "Label", "");
        row.icon = Icon(prefab.transform, "Icon");
        row.tooltip = prefab.AddComponent<MouseOverTooltip>();
        row.tooltip.tooltipText = Tooltip(prefab.transform);
        return row;
    }

    // An objective row's number: its input field, and its + and - buttons.
    internal static (InputField, Button, Button) NumberInputs(GameObject prefab, string prefix)
    {
        // The three parts are returned in the order input, plus, minus, which is the order the
        // budget row's tuple assignment relies on; with prefix "Budget" they are BudgetInput,
        // BudgetPlus and BudgetMinus.
        var input = Add<InputField>(prefab.transform, prefix + "Input");
        input.textComponent = Label(input.transform, "Text", "");
        return (input, Button(prefab.transform, prefix + "Plus", "+", null), Button(prefab.transform, prefix + "Minus", "-", null));
    }

    // A tooltip's text, shown while the pointer is over its button.
    public static Text Tooltip(Transform parent)
    {
        // The label is created inactive; each caller shown assigns it as a MouseOverTooltip's
        // tooltipText.
        var tooltip = Label(parent, "Tooltip", "");
        tooltip.gameObject.SetActive(false);
        return tooltip;
    }
}
