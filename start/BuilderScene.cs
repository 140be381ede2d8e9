// The builder's part of the first scene: the graph-item prefabs (parts) in the ResourceManager, the part buttons,
// undo/redo/copy/cut/delete/clear buttons, the builder's cost and safety keepers, the foundation map item (limited stock,
// placed from the builder), and the map editor's rows for the per-level part and map-item limits.
using System;
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Highlighting;
using CarriedAway.Lang;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using CarriedAway.Tooltip;
using CarriedAway.Tutorials;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainScene;

public static class BuilderScene
{
    public static void Build(GameObject managers, Transform map, InGameEditor builder, LevelSettingsEditorMode levelSettings, InGameMapItemEditor mapItemEditor)
    {
        managers.AddComponent<BudgetController>();
        managers.AddComponent<SafetyManager>();

        var bolt = Part<Node>("Bolt", GraphItemType.Bolt, GraphType.Tower, 0.25f);
        var jumpBolt = Part<JumpNode>("Bolt", GraphItemType.Bolt, GraphType.Jump, 0.25f);
        jumpBolt.GetComponent<JumpNode>().groundLockIndicator = Node("GroundLock", jumpBolt.transform);
        var jump = Part<Jump>("Jump", GraphItemType.Jump, GraphType.Jump, 0);
        jump.GetComponent<Jump>().secondaryCollider = Add<BoxCollider2D>(jump.transform, "SecondaryCollider");
        var foundation = Part<Foundation>("Foundation", GraphItemType.Foundation, GraphType.Tower, 0.4f);
        FoundationRenderers(foundation);
        // Wheels are on the layer the manual ropes sweep for the wheels they wrap around.
        var wheel = Part<Wheel>("Wheel", GraphItemType.Wheel, GraphType.Tower, 0.6f);
        wheel.layer = LayerMask.NameToLayer("entities");
        // The stress view's colours in a run: green when a part is unloaded, red at its break force.
        map.GetComponentInChildren<Graph>(true).forceGrad = new Gradient { colorKeys = new[] { new GradientColorKey(Color.green, 0), new GradientColorKey(Color.red, 1) } };
        map.GetComponentInChildren<ResourceManager>(true).resources.AddRange(new[]
        {
            bolt, jumpBolt, jump, foundation,
            Part<Plank>("Plank", GraphItemType.Plank, GraphType.Tower, 0),
            Part<Plank>("Log", GraphItemType.Log, GraphType.Tower, 0),
            Part<Plank>("Rope", GraphItemType.Rope, GraphType.Tower, 0),
            Part<Plank>("Support", GraphItemType.Support, GraphType.Tower, 0),
            wheel,
        });

        // The part buttons (the parts with a key binding: bolts come with the links, anchors are foundation map items)
        // and the editing buttons (a scene's inspector wiring of InGameEditor's public methods).
        var canvas = builder.GetComponentInChildren<Canvas>(true).transform;
        var parts = new GameObject("PartButtons").AddComponent<RectTransform>();
        parts.SetParent(canvas, false);
        foreach (var (name, type, graph) in new[]
        {
            ("Plank", GraphItemType.Plank, GraphType.Tower), ("Log", GraphItemType.Log, GraphType.Tower),
            ("Rope", GraphItemType.Rope, GraphType.Tower), ("Support", GraphItemType.Support, GraphType.Tower),
            ("Wheel", GraphItemType.Wheel, GraphType.Tower), ("Jump", GraphItemType.Jump, GraphType.Jump),
        })
            PartButton(parts, name + "Tool", type, graph);
        foreach (var (name, action) in new (string, UnityAction)[]
        {
            ("Undo", builder.Undo), ("Redo", builder.Redo), ("Copy", builder.Copy), ("Cut", builder.Cut),
            ("Delete", builder.Delete), ("Clear", builder.ClearItems),
            ("RotateLeft", () => builder.Rotate(false)), ("RotateRight", () => builder.Rotate(true)),
            ("FlipHorizontal", () => builder.Flip(true)), ("FlipVertical", () => builder.Flip(false)),
        })
            Button(canvas, name + "Button", name, action);
        // The grid's icon in the builder is its toggle button (the choice is kept in PlayerPrefs "grid").
        var grid = map.GetComponentInChildren<Grid>(true);
        grid.builderToggle.gameObject.AddComponent<Button>().onClick.AddListener(grid.toggle);
        var select = Button(canvas, "SelectButton", "Select", null);
        select.gameObject.AddComponent<Image>().raycastTarget = false;
        select.gameObject.AddComponent<SelectionTool>();

        // The foundation map item: the level's fixed anchor, a limited stock placed from the builder.
        mapItemEditor.mapItemButton = EngineHost.Prefab("MapItemButton", prefab =>
        {
            prefab.AddComponent<RectTransform>();
            var button = prefab.AddComponent<ItemButtonInGame>();
            button.icon = prefab.AddComponent<Image>();
            button.icon.raycastTarget = false;
            button.labelText = Label(prefab.transform, "Count", "");
            prefab.AddComponent<Button>();
            prefab.AddComponent<UIAnchor>();
            prefab.AddComponent<MouseOverTooltip>().tooltipText = MapEditorScene.Tooltip(prefab.transform);
        });
        Resources.HostRegister("MapItems/Foundation", EngineHost.Prefab("FoundationItem", prefab =>
        {
            prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            prefab.AddComponent<ObjectInteraction>();
            var item = prefab.AddComponent<MapItem>();
            item.type = MapItemType.foundation01;
            item.limitedResource = true;
            item.cost = 100;
            item.languageKey = new StringSet.LanguageKey("foundation", "parts");
            item.onBeingPlacedEvent = GameEvent.FoundationCreated;
            var anchor = Part<Foundation>("Foundation", GraphItemType.Foundation, GraphType.Tower, 0.4f);
            FoundationRenderers(anchor);
            anchor.GetComponent<Foundation>().isFixed = true;
            anchor.transform.SetParent(prefab.transform, false);
            anchor.transform.localPosition = new Vector3(0, 1, 0);
        }));

        // The map editor's limit rows (one per limited part and per limited map item).
        levelSettings.maxResourceGraphItemTextInputTemplate = LimitRow<ResourceGraphItemMaxTextBox>("PartMax", (row, icon, label, input, plus, minus) =>
        {
            row.icon = icon;
            row.label = label;
            row.input = input;
            row.plus = plus;
            row.minus = minus;
        });
        levelSettings.maxResourceMapItemTextInputTemplate = LimitRow<ResourceMapItemTextBox>("MapItemMax", (row, icon, label, input, plus, minus) =>
        {
            row.icon = icon;
            row.label = label;
            row.input = input;
            row.plus = plus;
            row.minus = minus;
        });
    }

    // A part prefab: the GraphItem with its properties asset, a kinematic body, a collider (a circle of the given radius
    // for joints and wheels, else a unit box that the link's scale stretches), a renderer and its ObjectInteraction.
    static GameObject Part<T>(string name, GraphItemType type, GraphType graph, float radius) where T : GraphItem
    {
        return EngineHost.Prefab(name, prefab =>
        {
            prefab.AddComponent<Rigidbody2D>().isKinematic = true;
            if (radius > 0)
                prefab.AddComponent<CircleCollider2D>().radius = radius;
            else
                prefab.AddComponent<BoxCollider2D>();
            prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            var item = prefab.AddComponent<T>();
            item.graphItemType = type;
            item.graphType = graph;
            item.properties = RuntimeReferenceManager.GetRRSO<GraphItemProperties>(name);
            item.objectInteraction = prefab.AddComponent<ObjectInteraction>();
            item.objectInteraction.type = ItemType.graphItem;
            item.label = new StringSet.LanguageKey(name.ToLowerInvariant(), "parts");
        });
    }

    // Foundation reads its bolt from the second renderer of its children, with two materials.
    static void FoundationRenderers(GameObject foundation)
    {
        Add<MeshRenderer>(foundation.transform, "Bolt").sharedMaterials = new[] { Blank(), Blank() };
    }

    static void PartButton(Transform parent, string name, GraphItemType type, GraphType graph)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.AddComponent<Toggle>();
        go.AddComponent<MouseOverTooltip>().tooltipText = MapEditorScene.Tooltip(go.transform);
        var button = go.AddComponent<BuildingItemButton>();
        button.resourceType = type;
        button.graphType = graph;
        button.icon = Icon(go.transform, "Icon");
        button.numberImage = Icon(go.transform, "Badge");
        button.resourceCountText = Label(go.transform, "Count", "");
        button.SFXName = "Play_ToolSelect";
        go.SetActive(true);
    }

    static T LimitRow<T>(string name, Action<T, Image, Text, InputField, Button, Button> wire) where T : Component
    {
        return EngineHost.Prefab(name + "Row", prefab =>
        {
            prefab.AddComponent<RectTransform>();
            var row = prefab.AddComponent<T>();
            wire(row, Icon(prefab.transform, "Icon"), Label(prefab.transform, "Label", ""), Add<InputField>(prefab.transform, name + "Input"),
                Button(prefab.transform, name + "Plus", "+", null), Button(prefab.transform, name + "Minus", "-", null));
        }).GetComponent<T>();
    }
}
