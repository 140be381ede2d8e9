// The simulation's part of the first scene: the riders' poses and the rider map item (a ragdoll of six limbs on the
// body), the chairs and rope links the lift makes in a run, the end hut's chair delete zone, the finish (end zone) and
// star map items, the five objectives with their rows, the level-complete screen's medals and buttons (its score and
// replay panels are the online part's), the replay capture, and the menu's buttons that open the campaign levels.
// Settings are JSON under src/Resources/ (Riders/, Objectives/, Levels/, Lifts/).
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Core;
using CarriedAway.Highlighting;
using CarriedAway.Lang;
using CarriedAway.Lifts;
using CarriedAway.Objectives;
using CarriedAway.Riders;
using CarriedAway.SFX;
using CarriedAway.Sandbox;
using CarriedAway.Simulation;
using CarriedAway.Tooltip;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainScene;

public static class SimulationScene
{
    public static void Build(GameObject managers, GameModeManager modes, InGameEditor builder, SimulationMode simulation, Transform homeButtons)
    {
        managers.AddComponent<PoseController>().poses = Resources.LoadAll<Pose>("Riders/Poses").ToList();
        var category = Resources.LoadAll<MapItemCategory>("Lifts").First();

        // The objectives (the budget one comes with the map editor's part); every level names all five.
        var objectiveRow = EngineHost.Prefab("ObjectiveRow", prefab => MapEditorScene.ObjectiveRow<ObjectiveTemplate>(prefab, "")).GetComponent<ObjectiveTemplate>();
        T Goal<T>(string settings) where T : Objective
        {
            var goal = managers.AddComponent<T>();
            goal.settings = RuntimeReferenceManager.GetRRSO<ObjectiveSettings>(settings);
            goal.objectiveTemplate = objectiveRow;
            return goal;
        }
        // The riders' row also sets how many riders must reach the top.
        Goal<RiderToTop>("RiderToTop").objectiveTemplate = EngineHost.Prefab("RidersObjectiveRow", prefab =>
        {
            var row = MapEditorScene.ObjectiveRow<ObjectiveRiderTemplate>(prefab, "Riders");
            (row.input, row.plus, row.minus) = MapEditorScene.NumberInputs(prefab, "Riders");
        }).GetComponent<ObjectiveRiderTemplate>();
        Goal<CollectStars>("Stars");
        var safety = Goal<ObjectiveSafetyTracker>("RiderSafety");
        safety.listeningEvent = GameEvent.RiderDied;
        safety.waitingObjective = true;
        var structure = Goal<ObjectiveSafetyTracker>("Structure");
        structure.listeningEvent = GameEvent.FirstGraphItemBroken;
        structure.waitingObjective = true;
        managers.GetComponent<BudgetObjective>().waitingObjective = true;
        var objectives = managers.GetComponent<ObjectiveController>();
        var simulationCanvas = simulation.GetComponentInChildren<Canvas>(true).transform;
        Button(builder.GetComponentInChildren<Canvas>(true).transform, "ObjectivesBarButton", "Objectives", objectives.ToggleObjectivePanel);
        Button(simulationCanvas, "ObjectivesBarButton", "Objectives", objectives.ToggleObjectivePanel);

        // The lift's run parts: rope links (no collider: ropes break on objects only when their settings say so) and chairs.
        var ropeSettings = Resources.LoadAll<RopeSettings>("Lifts").First();
        ropeSettings.ropeSegmentGameObject = EngineHost.Prefab("RopeLink", prefab =>
        {
            prefab.AddComponent<Rigidbody2D>();
            prefab.AddComponent<HingeJoint2D>();
            var link = prefab.AddComponent<RopeLink>();
            link.p1 = Node("P1", prefab.transform).transform;
            link.p2 = Node("P2", prefab.transform).transform;
            link.chairGrip = Node("ChairGrip", prefab.transform);
            link.chairGrip.SetActive(false);
            Add<SpriteRenderer>(prefab.transform, "Sprite").sharedMaterial = Blank();
        });
        // A chair hangs from its link by its top; the rider's body sits on its seat, the upper legs just below.
        RuntimeReferenceManager.GetRRSO<LiftSettings>("Chair").ropeItem = EngineHost.Prefab("Chair", prefab =>
        {
            prefab.tag = "ropeItem";
            prefab.AddComponent<Rigidbody2D>();
            var seat = prefab.AddComponent<BoxCollider2D>();
            seat.isTrigger = true;
            seat.size = new Vector2(1, 1.5f);
            var chair = prefab.AddComponent<ChairController>();
            chair.ropeHingeJoints = new[] { Joint(prefab, new Vector2(0, 1), Vector2.zero) };
            chair.riderConnections = new[] { Joint(prefab, Vector2.zero, new Vector2(0, 1)), Joint(prefab, new Vector2(0, -0.3f), Vector2.zero) };
            Add<SpriteRenderer>(prefab.transform, "Sprite").sharedMaterial = Blank();
        }).GetComponent<ChairController>();
        // Chairs reaching the end hut leave the rope there (the rope arrives from the left).
        var deleteZone = EngineHost.Prefab("ChairDeleteZone", zone => Trigger(zone, new Vector2(-1.5f, 1.5f), new Vector2(3, 3)));
        deleteZone.AddComponent<ChairDeleteZone>();
        deleteZone.transform.SetParent(LiftScene.endHut.transform, false);
        LiftScene.BuildRunParts(simulationCanvas);

        // The rider: a map item whose placed copy is the template the run clones.
        var riderSettings = Resources.LoadAll<RiderSettings>("Riders").First();
        MapItem<RiderItem>("Rider", MapItemType.rider1, category, item =>
        {
            item.tag = "rider";
            item.layer = LayerMask.NameToLayer("rider");
            item.AddComponent<Rigidbody2D>().isKinematic = true;
            var body = item.AddComponent<BoxCollider2D>();
            body.offset = new Vector2(0, 1.2f);
            body.size = new Vector2(0.5f, 0.8f);
            Add<ParticleSystem>(item.transform, "DeathParticles");
            var rider = item.AddComponent<RiderController>();
            rider.settings = riderSettings;
            var health = rider.healthBar = Add<HealthBar>(item.transform, "HealthBar");
            health.transform.localPosition = new Vector3(0, 2.3f, 0);
            health.initWidth = 1;
            health.initHeight = 0.1f;
            BodyPartController Limb(string name, Vector2 at, Vector2 size)
            {
                var limb = Node(name, item.transform);
                limb.transform.localPosition = at;
                limb.AddComponent<Rigidbody2D>().isKinematic = true;
                limb.AddComponent<BoxCollider2D>().size = size;
                var hinge = limb.AddComponent<HingeJoint2D>();
                hinge.connectedBody = item.GetComponent<Rigidbody2D>();
                hinge.connectedAnchor = at;
                hinge.useLimits = true;
                hinge.limits = new JointAngleLimits2D { min = -90, max = 90 };
                limb.AddComponent<RelativeJoint2D>().connectedBody = hinge.connectedBody;
                var part = limb.AddComponent<BodyPartController>();
                part.riderController = rider;
                return part;
            }
            rider.head = Limb("Head", new Vector2(0, 1.8f), new Vector2(0.4f, 0.4f));
            rider.upperArms = Limb("UpperArms", new Vector2(0.15f, 1.3f), new Vector2(0.15f, 0.4f));
            rider.lowerArms = Limb("LowerArms", new Vector2(0.3f, 1.05f), new Vector2(0.15f, 0.4f));
            rider.upperLegs = Limb("UpperLegs", new Vector2(0, 0.65f), new Vector2(0.2f, 0.5f));
            rider.lowerLegs = Limb("LowerLegs", new Vector2(0, 0.3f), new Vector2(0.2f, 0.4f));
            rider.skis = Limb("Skis", new Vector2(0, 0.05f), new Vector2(1.5f, 0.1f));
            // The skis' sound on the snow and their spray when fast.
            rider.skis.gameObject.AddComponent<SkiSFX>().riderController = rider;
            rider.skis.gameObject.AddComponent<SkierParticleController>().minSpeed = 5;
            Add<ParticleSystem>(rider.skis.transform, "Spray");
        });

        // The finish: a rider passing both gates has reached the top. A star, collected by a rider in the run.
        MapItem<MapItem>("EndZone", MapItemType.endZone, category, item =>
        {
            Trigger(Node("gate1", item.transform), new Vector2(0, 0), new Vector2(3, 4)).gameObject.AddComponent<RiderDeleteZone>();
            var gate2 = Node("gate2", item.transform);
            gate2.transform.localPosition = new Vector3(0, -3, 0);
            Trigger(gate2, Vector2.zero, new Vector2(3, 4)).gameObject.AddComponent<RiderDeleteZone>();
        });
        // A pose zone: a rider entering it in the run rests in its pose (here leaning forward).
        MapItem<MapItem>("PoseZone", MapItemType.riderAction01, category, item =>
            Trigger(item, new Vector2(0, 1), new Vector2(2, 2)).gameObject.AddComponent<RiderPoseSetter>().pose = RiderPose.leanForwards);
        MapItem<StarMapItem>("Star", MapItemType.collectable1, category, item => Trigger(item, new Vector2(0, 1), new Vector2(1, 1)));
        // A snow cannon: its blower swings on a motor hinge between its lower and upper angles (Euler angles, 0 to 360),
        // sprays and pushes (the effector) in the run, and is reset after.
        MapItem<MapItem>("SnowCannon", MapItemType.other2, category, item =>
        {
            var root = item.AddComponent<Rigidbody2D>();
            root.isKinematic = true;
            var cannon = Add<SnowCannon>(item.transform, "SnowCannon");
            cannon.mapItem = item.GetComponent<MapItem>();
            cannon.lowerAngle = 30;
            cannon.upperAngle = 60;
            cannon.motorRotationSpeed = 30;
            cannon.power = 50;
            var blower = Node("Blower", cannon.transform);
            blower.transform.localPosition = new Vector3(0, 1, 0);
            cannon.blower = blower.transform;
            blower.AddComponent<Rigidbody2D>();
            var hinge = blower.AddComponent<HingeJoint2D>();
            hinge.connectedBody = root;
            hinge.connectedAnchor = new Vector2(0, 1);
            blower.AddComponent<ParticleSystem>();
            cannon.fanSpinAnim = blower.AddComponent<Animation>();
            cannon.physics = Trigger(blower, new Vector2(0, 2), new Vector2(2, 4)).gameObject.AddComponent<PointEffector2D>();
        });
        // A slope dispenser: a rider entering its gate (just under the snow) in the run comes out at its out gate, turned
        // round and moved to the down slope's layer. Map items are placed at a third of their size.
        MapItem<MapItem>("SlopeDispenser", MapItemType.other3, category, item =>
        {
            var dispenser = Trigger(item, new Vector2(0, -4), new Vector2(10, 6)).gameObject.AddComponent<SlopeDispenser>();
            dispenser.outGate = Node("OutGate", item.transform);
            dispenser.outGate.transform.localPosition = new Vector3(-20, 0, 0);
            dispenser.riderHeight = 1;
        });
        // A skier spawner: in the run (and behind the menu) it sends out a rider every second, two at a time, each for 2.5 s.
        MapItem<SkierSpawner>("SkierSpawner", MapItemType.other4, category, item =>
        {
            var spawner = item.GetComponent<SkierSpawner>();
            spawner.timeBetweenSpawn = 1;
            spawner.skierLifeTime = 2.5f;
            spawner.maxSkierCount = 2;
        });
        // A magic carpet: belts (surface effectors) and fences as long as its slider says, driven at the queue's speed
        // but halted while a rider stands in its loading area.
        var belt = EngineHost.Prefab("Belt", prefab =>
        {
            prefab.AddComponent<BoxCollider2D>().size = new Vector2(2, 0.2f);
            prefab.AddComponent<SurfaceEffector>().forceScale = 0.5f;
        });
        var fence = EngineHost.Prefab("Fence", prefab => prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank());
        MapItem<MapItem>("MagicCarpet", MapItemType.magicCarpet, category, item =>
        {
            var carpet = item.AddComponent<ConveyorBeltLiftSystem>();
            carpet.mapItem = item.GetComponent<MapItem>();
            carpet.beltPrefab = belt;
            carpet.fence = fence;
            carpet.startingBlock = Node("StartingBlock", item.transform);
            carpet.slider = Add<Slider>(item.transform, "CarpetLengthSlider");
            carpet.slider.maxValue = 10;
            carpet.slider.onValueChanged.HostAddPersistentListener(carpet, nameof(ConveyorBeltLiftSystem.AdjustLength));
            var queue = item.AddComponent<QueueController>();
            queue.conveyorSystem = carpet;
            queue.conveyorBeltSpeed = 2;
            Trigger(Node("LoadingArea", item.transform), new Vector2(0, 2), new Vector2(4, 4)).gameObject.AddComponent<QueueLoadingArea>().queueController = queue;
        });

        // The level-complete screen: score, medals, trophy, leaderboard and the follow-up buttons.
        var levelComplete = simulation.levelPassed;
        var panel = levelComplete.transform;
        levelComplete.scoreText = Label(panel, "ScoreText", "");
        levelComplete.levelTypeIcon = Icon(panel, "LevelTypeIcon");
        levelComplete.levelDifficultyIcon = Icon(panel, "LevelDifficultyIcon");
        levelComplete.scoreButton = Button(panel, "ScoreButton", "Score", levelComplete.ScoreButton);
        levelComplete.pistemapButton = Button(panel, "PisteMapButton", "Piste map", modes.ToMainMenu);
        levelComplete.backToWorkshopButton = Button(panel, "WorkshopBackButton", "Workshop", modes.ToMainMenu);
        levelComplete.uploadToWorkshopButton = Button(panel, "LevelUploadButton", "Upload", null);
        Button(panel, "TryAgainButton", "Try again", levelComplete.TryAgainButtonOnClick);
        Button(panel, "NextLevelButton", "Next level", levelComplete.NextLevelButtonOnClick);
        Button(panel, "HideButton", "Hide", levelComplete.HideButtonOnClick);
        Button(panel, "NextButton", "Next", levelComplete.NextButton);
        levelComplete.medalPrefab = EngineHost.Prefab("Medal", prefab =>
        {
            var medal = prefab.AddComponent<Medal>();
            medal.icon = prefab.AddComponent<Image>();
            medal.icon.raycastTarget = false;
            medal.tooltip = prefab.AddComponent<MouseOverTooltip>();
            medal.tooltip.tooltipText = MapEditorScene.Tooltip(prefab.transform);
            medal.anim = prefab.AddComponent<Animator>();
        }).GetComponent<Medal>();
        levelComplete.startWaitTime = 0.1f;
        levelComplete.timeBetweenMedals = 0.1f;

        // Frames of the run saved for the replay, once a second.
        var replay = Node("Replay", simulation.transform).AddComponent<CarriedAway.Replay.Replay>();
        replay.captureEveryNthFrame = 60;
        replay.replayTexture = new RenderTexture(512, 256, 0);

        // The campaign levels, opened from the menu (the piste map's part): locked for editing, straight to the builder.
        foreach (string level in new[] { "Level1", "Level2" })
        {
            var save = RuntimeReferenceManager.GetRRSO<MapSave>(level);
            Button(homeButtons, level + "Button", level, () => MapEditor.instance.Load(save, GameModeType.Builder, true));
        }
    }

    // A map item placed from the map editor's Lifts category, picked by a box on a child.
    static void MapItem<T>(string name, MapItemType type, MapItemCategory category, System.Action<GameObject> build) where T : MapItem
    {
        MapItemPrefab<T>(name, type, category, build, true);
    }

    internal static HingeJoint2D Joint(GameObject on, Vector2 anchor, Vector2 connectedAnchor)
    {
        var joint = on.AddComponent<HingeJoint2D>();
        joint.anchor = anchor;
        joint.connectedAnchor = connectedAnchor;
        joint.enabled = false;
        return joint;
    }

    internal static BoxCollider2D Trigger(GameObject on, Vector2 offset, Vector2 size)
    {
        var box = on.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.offset = offset;
        box.size = size;
        return box;
    }

}
