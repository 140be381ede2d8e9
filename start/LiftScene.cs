// The lifts' part of the first scene: the start hut with its lift (the hand-drawn manual rope with its handle, and the
// motor rope it hands its points to) and the end hut, as map items in the map editor's Lifts category. Their settings
// are JSON under src/Resources/Lifts/.
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Highlighting;
using CarriedAway.Lang;
using CarriedAway.Lifts;
using CarriedAway.Sandbox;
using UnityEngine;
using UnityEngine.UI;
using static MainScene;

public static class LiftScene
{
    public static GameObject startHut, endHut, ropeHandle;

    public static void Build()
    {
        var category = Resources.LoadAll<MapItemCategory>("Lifts").First();
        var liftSettings = Resources.LoadAll<LiftSettings>("Lifts").First();
        var ropeSettings = Resources.LoadAll<RopeSettings>("Lifts").First();
        liftSettings.ropeItemSprite = EngineHost.Prefab("RopeItemSprite", prefab => prefab.AddComponent<SpriteRenderer>().sharedMaterial = Blank());

        // The rope's end: dragged from the start hut's exit around the wheels to an end hut's exit; its reset button.
        ropeHandle = EngineHost.Prefab("RopeHandle", prefab =>
        {
            prefab.AddComponent<CircleCollider2D>().radius = 0.5f;
            Child(prefab, "Sprite").AddComponent<SpriteRenderer>().sharedMaterial = Blank();
            var handle = prefab.AddComponent<RopeHandle>();
            handle.canvas = Child(prefab, "HandleCanvas").AddComponent<Canvas>();
            handle.resetRopeButton = Child(handle.canvas.gameObject, "ResetRopeButton").AddComponent<Button>();
            var label = Child(handle.resetRopeButton.gameObject, "Text").AddComponent<Text>();
            label.text = "Reset rope";
            label.raycastTarget = false;
        });

        startHut = HutItem<StartHut>("StartHut", MapItemType.startHut, category, hut =>
        {
            hut.handleStartOffset = new Vector3(2, 0, 0);
            var lift = hut.lift = Child(hut.gameObject, "Lift").AddComponent<Lift>();
            lift.startHut = hut;
            lift.settings = liftSettings;
            lift.ropeType = RopeType.Manual;
            var rope = lift.rope = Child(lift.gameObject, "Rope").AddComponent<MotorRope>();
            rope.ropeSettings = ropeSettings;
            rope.mStartHut = hut;
            var line = Child(lift.gameObject, "ManualRope").AddComponent<LineRenderer>();
            line.sharedMaterial = Blank();
            var manualRope = lift.manualRope = line.gameObject.AddComponent<ManualRope>();
            manualRope.startHut = hut;
            manualRope.rope = rope;
            manualRope.liftSettings = liftSettings;
            manualRope.ropeSettings = ropeSettings;
            manualRope.ropeHandlePrefab = ropeHandle;
        });
        // The rope arrives at the end hut from the left.
        endHut = HutItem<EndHut>("EndHut", MapItemType.endHut, category, hut => hut.exitTransform.localPosition = new Vector3(-2, 2, 0));
    }

    // A hut map item, never scaled (only flipped): picked like the map editor's items (a unit box on the mapItemCollider layer), its motor (a slider
    // joint on a kinematic body) two units up and its rope exit beside it; placing or loading one tells the rope handles (LiftEdited).
    static GameObject HutItem<T>(string name, MapItemType type, MapItemCategory category, System.Action<T> wire) where T : Hut
    {
        var prefab = EngineHost.Prefab(name, item =>
        {
            var mapItem = item.AddComponent<MapItem>();
            mapItem.type = type;
            mapItem.category = category;
            mapItem.languageKey = new StringSet.LanguageKey(name.Substring(0, 1).ToLowerInvariant() + name.Substring(1), "items");
            mapItem.onBeingPlacedEvent = GameEvent.LiftEdited;
            mapItem.canScale = false;
            item.AddComponent<ObjectInteraction>();
            var cube = new Mesh { vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 1, 0.5f) } };
            cube.RecalculateBounds();
            item.AddComponent<MeshFilter>().sharedMesh = cube;
            item.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            item.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            item.layer = LayerMask.NameToLayer("mapItemCollider");
            var hut = item.AddComponent<T>();
            var motor = Child(item, "Motor");
            motor.transform.localPosition = new Vector3(0, 2, 0);
            motor.AddComponent<Rigidbody2D>().isKinematic = true;
            hut.motor = motor.AddComponent<SliderJoint2D>();
            hut.motorTransform = motor.transform;
            hut.exitTransform = Child(item, "Exit").transform;
            hut.exitTransform.localPosition = new Vector3(2, 2, 0);
            wire(hut);
        });
        Resources.HostRegister("MapItems/" + name, prefab);
        return prefab;
    }
}
