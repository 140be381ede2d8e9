// The lifts' part of the first scene: the start huts of the chair, drag and gondola lifts, each with its lift (the
// hand-drawn manual rope with its handle, and the motor rope it hands its points to), the end hut and the gondola end hut,
// as map items in the map editor's Lifts category; the drag lift's and gondola lift's run parts. Their settings are JSON
// under src/Resources/Lifts/.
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
    public static GameObject startHut, endHut, ropeHandle, dragStartHut, gondolaStartHut, gondolaEndHut;

    public static void Build()
    {
        var category = Resources.LoadAll<MapItemCategory>("Lifts").First();
        var ropeSettings = Resources.LoadAll<RopeSettings>("Lifts").First();
        var ropeItemSprite = EngineHost.Prefab("RopeItemSprite", prefab => prefab.AddComponent<SpriteRenderer>().sharedMaterial = Blank());

        // The rope's end: dragged from the start hut's exit around the wheels to an end hut's exit; its reset button.
        ropeHandle = EngineHost.Prefab("RopeHandle", prefab =>
        {
            prefab.AddComponent<CircleCollider2D>().radius = 0.5f;
            Add<SpriteRenderer>(prefab.transform, "Sprite").sharedMaterial = Blank();
            var handle = prefab.AddComponent<RopeHandle>();
            handle.canvas = Add<Canvas>(prefab.transform, "HandleCanvas");
            handle.resetRopeButton = Button(handle.canvas.transform, "ResetRopeButton", "Reset rope", null);
        });

        // A start hut for each lift kind, each with its own lift settings (its rope item, pose on the lift, spacing).
        GameObject StartHutItem(string name, MapItemType type, string settingsName) => HutItem<StartHut>(name, type, category, hut =>
        {
            var liftSettings = RuntimeReferenceManager.GetRRSO<LiftSettings>(settingsName);
            liftSettings.ropeItemSprite = ropeItemSprite;
            hut.handleStartOffset = new Vector3(2, 0, 0);
            var lift = hut.lift = Add<Lift>(hut.transform, "Lift");
            lift.startHut = hut;
            lift.settings = liftSettings;
            lift.ropeType = RopeType.Manual;
            var rope = lift.rope = Add<MotorRope>(lift.transform, "Rope");
            rope.ropeSettings = ropeSettings;
            rope.MotorSettings = Resources.LoadAll<MotorRopeSettings>("Lifts").First();
            rope.mStartHut = hut;
            var line = Add<LineRenderer>(lift.transform, "ManualRope");
            line.sharedMaterial = Blank();
            var manualRope = lift.manualRope = line.gameObject.AddComponent<ManualRope>();
            manualRope.startHut = hut;
            manualRope.rope = rope;
            manualRope.liftSettings = liftSettings;
            manualRope.ropeSettings = ropeSettings;
            manualRope.ropeHandlePrefab = ropeHandle;
        });
        startHut = StartHutItem("StartHut", MapItemType.startHut, "Chair");
        dragStartHut = StartHutItem("DragStartHut", MapItemType.dragStartHut, "Drag");
        gondolaStartHut = StartHutItem("GondolaStartHut", MapItemType.gondolaStartHut, "Gondola");
        // The rope arrives at the end hut from the left.
        endHut = HutItem<EndHut>("EndHut", MapItemType.endHut, category, hut => hut.exitTransform.localPosition = new Vector3(-2, 2, 0));
        gondolaEndHut = HutItem<EndHut>("GondolaEndHut", MapItemType.gondolaEndHut, category, hut => hut.exitTransform.localPosition = new Vector3(-2, 2, 0));
    }

    // The drag and gondola lifts' run parts: their rope items, the gondola lift's queue (an icon for each waiting rider
    // on the simulation canvas) and the gondola end hut's zone that unloads the gondolas and takes them off the rope.
    public static void BuildRunParts(Transform simulationCanvas)
    {
        // A drag handle hangs below its link on a pole (which the end hut's delete zone catches); its grab box reaches
        // the arms of a rider of any placed size (the map editor places items at 0.3) and takes the rider by them.
        RuntimeReferenceManager.GetRRSO<LiftSettings>("Drag").ropeItem = EngineHost.Prefab("DragHandle", prefab =>
        {
            prefab.tag = "ropeItem";
            prefab.AddComponent<Rigidbody2D>();
            var pole = prefab.AddComponent<BoxCollider2D>();
            pole.offset = new Vector2(0, 0.7f);
            pole.size = new Vector2(0.1f, 1.4f);
            var drag = prefab.AddComponent<DragController>();
            drag.handle = SimulationScene.Trigger(Node("Handle", prefab.transform), Vector2.zero, new Vector2(0.6f, 1.2f)).gameObject;
            drag.slider = Node("Slider", prefab.transform);
            drag.ropeHingeJoints = new[] { SimulationScene.Joint(prefab, new Vector2(0, 1.4f), Vector2.zero) };
            drag.riderConnections = new[] { SimulationScene.Joint(prefab, Vector2.zero, Vector2.zero) };
            Add<SpriteRenderer>(prefab.transform, "Sprite").sharedMaterial = Blank();
        }).GetComponent<DragController>();
        // A gondola's cabin hangs below its link; its passengers are copies of the queued riders, set at its spawn point.
        RuntimeReferenceManager.GetRRSO<LiftSettings>("Gondola").ropeItem = EngineHost.Prefab("Gondola", prefab =>
        {
            prefab.tag = "ropeItem";
            prefab.AddComponent<Rigidbody2D>();
            SimulationScene.Trigger(prefab, new Vector2(0, -1), new Vector2(1.5f, 1.5f));
            var gondola = prefab.AddComponent<GondolaController>();
            gondola.SpawnPoint = Node("SpawnPoint", prefab.transform).transform;
            gondola.SpawnPoint.localPosition = new Vector3(-0.3f, -1.7f, 0);
            gondola.riderSpawnSpacing = new Vector2(0.6f, 0);
            gondola.ropeHingeJoints = new[] { SimulationScene.Joint(prefab, Vector2.zero, Vector2.zero) };
            Add<SpriteRenderer>(prefab.transform, "Sprite").sharedMaterial = Blank();
        }).GetComponent<GondolaController>();
        // Riders wait behind the gondola start hut.
        var icons = Node("GondolaQueue", simulationCanvas).transform;
        var lift = gondolaStartHut.GetComponent<StartHut>().lift;
        lift.queue = EngineHost.Prefab("Queue", queue =>
        {
            SimulationScene.Trigger(queue, new Vector2(-1.5f, 1), new Vector2(2, 2));
            var riders = queue.AddComponent<GondolaQueue>();
            riders.imageParent = icons;
            riders.imagePrefab = EngineHost.Prefab("QueueIcon", icon => icon.AddComponent<Image>().raycastTarget = false);
        });
        lift.queue.transform.SetParent(lift.transform, false);
        // Gondolas arrive from the left and let their riders out beside the end hut.
        EngineHost.Prefab("GondolaDeleteZone", zone =>
        {
            SimulationScene.Trigger(zone, new Vector2(-1.5f, 1.5f), new Vector2(3, 3));
            var unloading = zone.AddComponent<GondolaDeleteZone>();
            unloading.unloadPosition = Node("UnloadPosition", zone.transform).transform;
            unloading.unloadPosition.localPosition = new Vector3(1.5f, 0, 0);
        }).transform.SetParent(gondolaEndHut.transform, false);
    }

    // A hut map item, never scaled (only flipped): its motor (a slider joint on a kinematic body) two units up and its
    // rope exit beside it; placing or loading one tells the rope handles (LiftEdited).
    static GameObject HutItem<T>(string name, MapItemType type, MapItemCategory category, System.Action<T> wire) where T : Hut
    {
        return MapItemPrefab<MapItem>(name, type, category, item =>
        {
            var mapItem = item.GetComponent<MapItem>();
            mapItem.onBeingPlacedEvent = GameEvent.LiftEdited;
            mapItem.canScale = false;
            var hut = item.AddComponent<T>();
            var motor = Node("Motor", item.transform);
            motor.transform.localPosition = new Vector3(0, 2, 0);
            motor.AddComponent<Rigidbody2D>().isKinematic = true;
            // The huts' motors drive the rope's ends in the run, at the motor settings' speed.
            hut.motor = motor.AddComponent<SliderJoint2D>();
            hut.motor.useMotor = true;
            hut.motorTransform = motor.transform;
            hut.exitTransform = Node("Exit", item.transform).transform;
            hut.exitTransform.localPosition = new Vector3(2, 2, 0);
            wire(hut);
        });
    }
}
