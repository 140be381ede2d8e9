using System.IO;
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Core;
using CarriedAway.Lifts;
using CarriedAway.Objectives;
using CarriedAway.Riders;
using CarriedAway.Sandbox;
using CarriedAway.Simulation;
using UnityEngine;
using Xunit;

public class SimulationTests
{
    const string ToMenu = "key Escape;frames 5;key Escape;ui YesButton;frames 75";
    // Level 1: the rope handle dragged from the start hut over the slope to the end hut's exit.
    const string DrawLevel1Lift = "ui Level1Button;frames 75;world -16 2;down Mouse0;world -8 6;world 0 8;up Mouse0";

    static int Posted(string name) => AkSoundEngine.PostedEvents.Count(e => e.Key == name);

    // A new sandbox map keeps the last level's objectives (MapEditor.NewMap resets none), so the levels' are taken back
    // for the tests that follow.
    static void Done()
    {
        foreach (var objective in ObjectiveController.Objectives)
        {
            objective.isObjective = objective.isMedal = false;
            objective.SetNumber(0);
        }
        Assert.Equal(GameModeType.MainMenu, GameModeManager.CurrentGameModeType);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // Level 2 starts its rider inside the finish over a star: the rider reaches the top, the objectives complete, the
    // level is complete (medals, trophy, progress saved), and Try again goes back to the builder.
    [Fact]
    public void ARiderAtTheTopCompletesTheLevel()
    {
        TestGame.Start();
        TestGame.Run("ui Level2Button;frames 75;key Return;frames 120;ui ObjectivesBarButton");
        Assert.Equal(ObjectiveStatus.Complete, RiderToTop.instance.status);
        Assert.Equal(RiderPose.leanForwards, Object.FindObjectOfType<RiderController>().restingPose);
        Assert.Equal(ObjectiveStatus.Complete, CollectStars.instance.status);
        Assert.True(ObjectiveController.levelComplete);
        var levelComplete = Object.FindObjectOfType<LevelComplete>();
        Assert.Equal(4, levelComplete.medalPanel.transform.childCount);
        Assert.True(levelComplete.trophy.activeSelf);
        Assert.Equal("0", levelComplete.scoreText.text);
        Assert.Contains("\"completed\":true", File.ReadAllText(Path.Combine(Application.persistentDataPath, "saves", "$Level 2.json")));
        Assert.Equal("1/1", ObjectiveController.instance.primaryParent.GetComponentsInChildren<ObjectiveTemplate>().First(row => row.objective is RiderToTop).label.text);
        int saved = levelComplete.replayPanel.recorder.createdFiles.Count;
        TestGame.Run("ui ObjectivesBarButton;ui ReplayButton");
        for (int wait = 0; wait < 300 && levelComplete.replayPanel.recorder.createdFiles.Count == saved; wait++)
            TestGame.Run("frames 10");
        Assert.True(File.Exists(levelComplete.replayPanel.recorder.createdFiles[saved]));
        TestGame.Run("ui ReplayButton;ui TryAgainButton;frames 5");
        Assert.Equal(GameModeType.Builder, GameModeManager.CurrentGameModeType);
        Assert.False(levelComplete.gameObject.activeSelf);
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Done();
    }

    // Level 1's lift in the run: the rope is drawn in links and driven, chairs hang from the links, the rider at the
    // start hut takes a chair, which leaves the rope at the end hut and drops the rider at the top; stopping the run
    // clears the rope and chairs and shows the placed rider again.
    [Fact]
    public void TheDrawnLiftRunsAndCarriesTheRider()
    {
        TestGame.Start();
        int motorLoops = Posted("Play_Motor_Loop");
        TestGame.Run(DrawLevel1Lift + ";key Return;frames 40");
        var lift = Object.FindObjectOfType<Lift>();
        Assert.True(lift.rope.attachedToMotor);
        Assert.True(lift.rope.LinkCount > 0);
        var chairs = Object.FindObjectsOfType<ChairController>();
        Assert.NotEmpty(chairs);
        Assert.All(chairs, chair => Assert.NotNull(chair.ropeHingeJoints[0].connectedBody.GetComponent<RopeLink>()));
        var rider = Assert.Single(Object.FindObjectsOfType<RiderController>());
        Assert.True(rider.connected);
        Assert.Equal(rider.rigidBody, ((ChairController)rider.ropeItem).riderConnections[0].connectedBody);
        Assert.Equal(motorLoops + 1, Posted("Play_Motor_Loop"));
        var seat = rider.ropeItem;
        TestGame.Run("frames 1460");
        Assert.True(seat == null);
        Assert.False(rider.connected);
        Assert.Equal(ObjectiveStatus.Complete, RiderToTop.instance.status);
        TestGame.Run("key Escape;key Return;frames 5");
        Assert.Empty(Object.FindObjectsOfType<RopeLink>());
        Assert.Empty(Object.FindObjectsOfType<ChairController>());
        Assert.False(Assert.Single(Object.FindObjectsOfType<RiderController>()).connected);
        TestGame.Run(ToMenu.Substring("key Escape;frames 5;".Length));
        Done();
    }

    // Two stars on a new map, two riders falling through one: the two riders in one star count it once, in each run.
    [Fact]
    public void AStarCountsOnceARun()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui Star;world 0 2;key Mouse0;world 10 2;key Mouse0;ui Rider;world -0.05 2;key Mouse0;world 0.05 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 5;key Return;frames 60");
        Assert.Equal("1/2", CollectStars.instance.ToWords());
        Assert.Equal(ObjectiveStatus.Pending, CollectStars.instance.status);
        TestGame.Run("key Return;frames 5;key Return;frames 60");
        Assert.Equal("1/2", CollectStars.instance.ToWords());
        TestGame.Run("key Return;frames 5;key Escape;ui YesButton;frames 75");
        Done();
    }

    // The riders' row in the map editor's objectives sets how many riders must reach the top (typed 3, then one less;
    // a field cleared keeps the count): the first rider through the finish leaves the objective pending, the second
    // completes it.
    [Fact]
    public void TheRidersRowSetsHowManyRidersMustReachTheTop()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui ObjectivesButton;ui RidersIsObjective;ui RidersInput;type 3;ui RidersMinus;ui RidersInput");
        Object.FindObjectsOfType<UnityEngine.UI.InputField>().First(field => field.name == "RidersInput").text = "";
        TestGame.Run("ui ObjectivesButton");
        Assert.Equal("0/2", ObjectiveController.instance.primaryParent.GetComponentsInChildren<ObjectiveTemplate>(true).First(row => row.objective is RiderToTop).label.text);
        TestGame.Run("ui Lifts;ui Finish;world 0 2;key Mouse0;ui Rider;world 0 2;key Mouse0;world 10 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 5;key Return;frames 60");
        Assert.Equal("1/2", RiderToTop.instance.ToWords());
        Assert.Equal(ObjectiveStatus.Pending, RiderToTop.instance.status);
        var second = Object.FindObjectsOfType<RiderController>().OrderBy(rider => rider.transform.position.x).Last();
        second.transform.position = new Vector3(0, 2, 0);
        TestGame.Run("frames 60");
        Assert.Equal(ObjectiveStatus.Complete, RiderToTop.instance.status);
        TestGame.Run("key Escape;key Return;frames 5;key Escape;ui YesButton;frames 75");
        Done();
    }

    // A rider placed on a new map: pause, stress view, the rider's flip and pose keys, cycling the selection past the
    // last rider and back, and a fall from high up (snow spray from the skis, the skiing sound on the snow, replay frames
    // saved each second) that kills it (its health bar empty, the safety objective failed); dead, it is not counted at
    // the top when it passes through the finish.
    [Fact]
    public void TheRiderObeysKeysAndDiesInAHardFall()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui Finish;world 10 2;key Mouse0;ui Rider;world 0 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 5;key Return;frames 30");
        var rider = Assert.Single(Object.FindObjectsOfType<RiderController>());
        TestGame.Run("key P");
        Assert.Equal(0, Time.timeScale);
        TestGame.Run("key P;key I");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(PlayerPrefs.GetInt("forceIndication") == 0, Graph.forceIndication);
        TestGame.Run("key I;key Y;down UpArrow;frames 2");
        Assert.True(rider.transform.localScale.x < 0);
        Assert.Equal(RiderPose.standing, rider.CurrentPose);
        TestGame.Run("up UpArrow;frames 2");
        Assert.Equal(RiderPose.resting, rider.CurrentPose);
        TestGame.Run("key N;down UpArrow;frames 2");
        Assert.Equal(RiderPose.resting, rider.CurrentPose);
        TestGame.Run("up UpArrow;key N;down UpArrow;frames 2");
        Assert.Equal(RiderPose.standing, rider.CurrentPose);
        TestGame.Run("up UpArrow");
        rider.transform.position += new Vector3(0, 40, 0);
        int skiing = Posted("Play_Skiing_Start");
        string replay = Path.Combine(Application.persistentDataPath, "replay");
        int frames = Directory.GetFiles(replay).Length;
        TestGame.Run("frames 60");
        Assert.True(rider.skis.GetComponentInChildren<ParticleSystem>().isPlaying);
        TestGame.Run("frames 120");
        Assert.Equal(skiing + 1, Posted("Play_Skiing_Start"));
        Assert.Equal(frames + 3, Directory.GetFiles(replay).Length);
        Assert.True(rider.isDead);
        Assert.Equal(0, rider.healthBar.transform.localScale.x);
        Assert.Contains("\"RiderKillCount\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "steam/stats.json")));
        Assert.Equal(ObjectiveStatus.Failed, Object.FindObjectsOfType<ObjectiveSafetyTracker>().First(o => o.listeningEvent == GameEvent.RiderDied).status);
        rider.transform.position = new Vector3(10, 2, 0);
        TestGame.Run("frames 60");
        Assert.StartsWith("0/", RiderToTop.instance.ToWords());
        TestGame.Run("key Return;frames 5;key Escape;ui YesButton;frames 75");
        Done();
    }

    // A tree and a snow cannon placed on a new map, and a scenery tree placed in the 3D view: in the run the tree is
    // dynamic (the scenery tree out of the physics) and the cannon sprays, spins its fan and swings its blower on the
    // hinge motor, turning back past its upper angle and forward again past its lower one; stopping the run puts both
    // back as placed.
    [Fact]
    public void TheSnowCannonAndTreeRunAndReset()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;key C;frames 45;ui Tree;world -10 0;key Mouse0;key Escape;key C;frames 45");
        var scenery = Assert.Single(Object.FindObjectsOfType<TreeItem>());
        Assert.True(scenery.isScenery);
        TestGame.Run("ui Tree;world -5 2;key Mouse0;key Escape;ui Lifts;ui SnowCannon;world 5 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 5");
        var tree = Object.FindObjectsOfType<TreeItem>().Single(item => item != scenery);
        var cannon = Assert.Single(Object.FindObjectsOfType<SnowCannon>());
        var treePosition = tree.transform.position;
        var blowerAngle = cannon.blower.localEulerAngles.z;
        TestGame.Run("key Return;frames 30");
        Assert.False(tree.GetComponentInChildren<Rigidbody2D>().isKinematic);
        Assert.False(scenery.GetComponentInChildren<Rigidbody2D>().simulated);
        Assert.True(cannon.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(cannon.fanSpinAnim.isPlaying);
        Assert.Equal(!cannon.mapItem.isScenery, cannon.physics.enabled);
        Assert.Equal(cannon.power, cannon.physics.forceMagnitude);
        Assert.NotEqual(blowerAngle, cannon.blower.localEulerAngles.z);
        TestGame.Run("frames 100");
        var hinge = cannon.GetComponentInChildren<HingeJoint2D>();
        Assert.Equal(-cannon.motorRotationSpeed, hinge.motor.motorSpeed);
        for (int frame = 0; frame < 60 && hinge.motor.motorSpeed < 0; frame++)
        {
            TestGame.Run("frames 1");
        }
        Assert.Equal(cannon.motorRotationSpeed, hinge.motor.motorSpeed);
        Assert.InRange(cannon.blower.localEulerAngles.z, cannon.lowerAngle - 1, cannon.lowerAngle);
        TestGame.Run("key Return;frames 5");
        Assert.True(tree.GetComponentInChildren<Rigidbody2D>().isKinematic);
        Assert.Equal(treePosition, tree.transform.position);
        Assert.False(cannon.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.False(cannon.GetComponentInChildren<HingeJoint2D>().useMotor);
        Assert.Equal(blowerAngle, cannon.blower.localEulerAngles.z);
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Done();
    }

    // A rider dropping into a slope dispenser in the run comes out at its out gate, turned round, on the down slope's layer.
    [Fact]
    public void TheSlopeDispenserSendsTheRiderToItsOutGate()
    {
        TestGame.Start();
        int teleports = Posted("Play_NPC_Teleport");
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui Rider;world 0 2;key Mouse0;ui Slope dispenser;world 1 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 5;key Return;frames 60");
        var rider = Assert.Single(Object.FindObjectsOfType<RiderController>());
        Assert.Equal(teleports + 1, Posted("Play_NPC_Teleport"));
        Assert.Equal(Object.FindObjectOfType<SlopeDispenser>().outGate.transform.position.x, rider.transform.position.x, 1);
        Assert.True(rider.transform.localScale.x < 0);
        Assert.Equal(LayerMask.NameToLayer("downSlope"), rider.skis.gameObject.layer);
        TestGame.Run("key Return;frames 5;key Escape;ui YesButton;frames 75");
        Done();
    }

    // A skier spawner in the run sends out a rider every second, two at a time, each removed after 2.5 s; the run's end
    // removes the rest.
    [Fact]
    public void TheSkierSpawnerSendsOutRidersForAWhile()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui Skier spawner;world 0 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 5;key Return;frames 90");
        var first = Assert.Single(Object.FindObjectsOfType<RiderController>());
        TestGame.Run("frames 75");
        Assert.Equal(2, Object.FindObjectsOfType<RiderController>().Length);
        TestGame.Run("frames 75");
        Assert.True(first == null);
        Assert.Equal(2, Object.FindObjectsOfType<RiderController>().Length);
        TestGame.Run("key Return;frames 5");
        Assert.Empty(Object.FindObjectsOfType<RiderController>());
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Done();
    }

    // A magic carpet three belts long (its slider): in the run the belts stand while the rider is in the loading area and
    // run at the queue's speed once it has fallen through the snow.
    [Fact]
    public void TheMagicCarpetStopsForARiderInItsLoadingArea()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui Magic carpet;world 0 2;key Mouse0;ui Rider;world 0 2;key Mouse0;key Escape;ui CarpetLengthSlider 3;ui Scenery;key Tab;frames 5;key Return;frames 5");
        var carpet = Object.FindObjectOfType<ConveyorBeltLiftSystem>();
        var belts = carpet.GetComponentsInChildren<SurfaceEffector>();
        Assert.Equal(3, belts.Length);
        Assert.Equal(2, carpet.transform.Cast<Transform>().Count(child => child.name == "Fence(Clone)"));
        Assert.All(belts, belt => Assert.Equal(0, belt.speed));
        TestGame.Run("frames 60");
        Assert.All(belts, belt => Assert.Equal(carpet.GetComponent<QueueController>().conveyorBeltSpeed, belt.speed));
        TestGame.Run("key Return;frames 5;key Escape;ui YesButton;frames 75");
        Done();
    }
}
