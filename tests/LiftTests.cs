using System.Linq;
using CarriedAway.Core;
using CarriedAway.Lifts;
using CarriedAway.Riders;
using UnityEngine;
using Xunit;

public class LiftTests
{
    const string ToMenu = "key Return;frames 5;key Escape;ui YesButton;frames 75";

    // A new map with a lift from the Lifts category: its start hut at x = -3 (rope exit (-1,2), rope handle at (1,2)), its
    // end hut (exit 2 to its left) and a rider; in the builder the rope handle is dragged to the end hut's exit; the run.
    static void RunLift(string startHut, string endHut, string endHutX, string endExitX, string riderX)
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui " + startHut + ";world -3 2;key Mouse0;key Escape;ui " + endHut + ";world "
            + endHutX + " 2;key Mouse0;key Escape;ui Rider;world " + riderX + " 2;key Mouse0;key Escape;ui Scenery;key Tab;frames 30"
            + ";world 1 2;down Mouse0;world 3 2;world " + endExitX + " 2;up Mouse0;key Return;frames 5");
    }

    static void Done()
    {
        TestGame.Run(ToMenu);
        Assert.Equal(GameModeType.MainMenu, GameModeManager.CurrentGameModeType);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // A chair lift from right to left: its start hut at x = 10 and its end hut at x = -8, each flipped in the map editor,
    // and a rider beside the start hut. The rope handle starts beyond the flipped start hut's exit (8,2) and is drawn to
    // the end hut's exit (-6,2); the chair takes the rider to the end hut and lets it go there. Saved and loaded again,
    // the lift keeps its rope and runs the same way.
    [Fact]
    public void AMirroredChairLiftCarriesTheRiderLeft()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Lifts;ui Start hut;world 10 2;key Mouse0;key Escape;ui End hut;world -8 2;key Mouse0;key Escape;ui Rider;world 8.5 2;key Mouse0;key Escape"
            + ";ui Scenery;world 10 0.15;key Mouse0;ui FlipXButton;world -8 0.15;key Mouse0;ui FlipXButton;ui LevelNameInput;type Leftward;ui SaveButton;key Tab;frames 30");
        var handle = Object.FindObjectOfType<Lift>().manualRope.RopeHandle;
        Assert.Equal(6, handle.transform.position.x, 1);
        TestGame.Run("world 6 2;down Mouse0;world 3 2;world -6 2;up Mouse0;key Tab;frames 5;ui SaveButton;frames 2");
        for (int run = 0; run < 2; run++)
        {
            TestGame.Run("key Tab;frames 30;key Return;frames 5");
            var rider = Assert.Single(Object.FindObjectsOfType<RiderController>());
            Assert.True(rider.connected);
            TestGame.Run("frames 250");
            Assert.False(rider.connected);
            Assert.InRange(rider.transform.position.x, -8, -4);
            TestGame.Run("key Return;frames 5;key Escape;ui YesButton;frames 75;ui SandboxButton;frames 110;ui LoadButton;ui Leftward.json;frames 2;ui LoadDialogButton2;frames 2");
        }
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // The rider beside the drag lift's start hut: the first handle takes it by the lower arms (its grab box off) and
    // pulls it along; held just off the snow (the stand-in's joints), the rider lets go after 2 s off the ground, well
    // before the end hut at x = 17, and the handle goes on with its grab box on again.
    [Fact]
    public void TheDragLiftPullsTheRiderUntilItLetsGo()
    {
        RunLift("Drag lift", "End hut", "17", "15", "-1.5");
        var rider = Assert.Single(Object.FindObjectsOfType<RiderController>());
        var handle = Assert.IsType<DragController>(rider.ropeItem);
        Assert.True(rider.isDragging);
        Assert.Equal(RiderPose.draglift, rider.restingPose);
        Assert.Equal(rider.lowerArms.rigidbody, handle.riderConnections[0].connectedBody);
        Assert.False(handle.handle.GetComponent<BoxCollider2D>().enabled);
        TestGame.Run("frames 150");
        Assert.False(rider.isDragging);
        Assert.Null(rider.ropeItem);
        Assert.InRange(rider.transform.position.x, 3, 12);
        Assert.True(handle.handle.GetComponent<BoxCollider2D>().enabled);
        Done();
    }

    // The rider behind the gondola lift's start hut queues (hidden, an icon on the simulation canvas); the next gondola
    // takes a copy of it up, and the gondola end hut lets the rider itself out beside it.
    [Fact]
    public void TheGondolaTakesTheQueuedRiderUp()
    {
        RunLift("Gondola lift", "Gondola end hut", "7", "5", "-4.5");
        var queue = Object.FindObjectOfType<GondolaQueue>();
        var rider = Assert.Single(queue.riders);
        Assert.False(rider.gameObject.activeSelf);
        Assert.Equal(1, queue.imageParent.childCount);
        TestGame.Run("frames 60");
        Assert.Empty(queue.riders);
        Assert.Equal(0, queue.imageParent.childCount);
        Assert.Single(Object.FindObjectsOfType<RiderController>(), r => r.name == "Gondola Rider");
        TestGame.Run("frames 200");
        Assert.True(rider.gameObject.activeSelf);
        Assert.Equal(8.5f, rider.transform.position.x, 1);
        Done();
    }
}
