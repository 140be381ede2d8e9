using System;
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Highlighting;
using CarriedAway.Lifts;
using CarriedAway.Objectives;
using CarriedAway.Sandbox;
using UnityEngine;
using Xunit;

public class BuilderTests
{
    const string ToBuilder = "ui SandboxButton;frames 75;ui MapItemMaxPlus;ui PartMaxPlus;ui PartMaxPlus;key Tab;frames 30";
    const string PlaceFoundation = "ui MapItemButton;world 5 10;key Mouse0";
    const string ToMenu = "key Escape;ui YesButton;frames 75";

    // A foundation from the builder's limited stock, a plank dragged from its bolt and a wheel; a second wheel is past
    // the level's limit of 1 and is refused; BudgetController counts the cost; undo and redo take the wheel away and back.
    [Fact]
    public void PartsAreBuiltWithinTheLimitsAndUndone()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder + ";" + PlaceFoundation + ";ui MapItemButton");
        Assert.Single(InGameMapItemEditor.MapItems);
        TestGame.Run("ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0;ui WheelTool;world 7 3;key Mouse0;world 5 1;key Mouse0");
        Assert.Single(Graph.links);
        Assert.Single(Graph.entities);
        Assert.Equal(new Vector2(7, 3), Graph.entities[0].node.position);
        Assert.Equal(100 + Graph.links[0].cost + 10 + 200, BudgetController.spent);
        TestGame.Run("ui UndoButton");
        Assert.Empty(Graph.entities);
        TestGame.Run("ui RedoButton");
        Assert.Single(Graph.entities);
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // Leaving the builder writes the graph into the map save (Graph.Save) and entering loads it back (Graph.Load). A
    // foundation being moved (M) when the builder is left for a run stays where it was left.
    [Fact]
    public void LeavingTheBuilderKeepsTheConstruction()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder + ";" + PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0;key Tab;frames 5");
        var saved = MapEditor.currentMapSave.levelSave.graphSave;
        Assert.Single(saved.links);
        Assert.Equal(new Vector2(7, 3), (Vector2)saved.links[0].node2.position);
        TestGame.Run("key Tab;frames 30");
        Assert.Single(Graph.links);
        Assert.Equal(new Vector2(7, 3), Graph.links[0].node2.position);
        TestGame.Run("ui SelectButton;world 4 -0.5;down Mouse0;world 6 0.5;up Mouse0;key M;world 8 3;key Return;frames 5;key Return;frames 5;world 2 3;frames 2");
        Assert.Equal(8, Assert.Single(InGameMapItemEditor.MapItems).position.x, 2);
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // A snapshot loaded after Clear, then over the construction, joins its links to the new foundation map item, not to
    // the old one that is destroyed at the frame's end; the save made on leaving keeps the foundation's place.
    [Fact]
    public void ALoadedSnapshotKeepsTheFoundation()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder + ";" + PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0");
        TestGame.Run("ui SnapshotButton;ui SnapshotName;type kept;ui SaveSnapshotButton;ui ClearButton;ui LoadSnapshotButton;ui LoadSnapshotButton;frames 2");
        Assert.IsType<Foundation>(Graph.links[0].node1);
        Assert.True(Graph.links[0].node1);
        TestGame.Run("ui DeleteSnapshotButton;key Tab;frames 5");
        Assert.True(Vector2.Distance(new Vector2(5, 1), MapEditor.currentMapSave.levelSave.graphSave.links[0].node1.position) < 0.01f);
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }
    // With the grid on (PlayerPrefs "grid" 0) a dragged joint ends on the nearest grid point; its toggle turns snapping
    // off and saves 1. With the jump tool, a press on the ground marker fixes a jump bolt on the slope; the jump's other
    // end, dragged onto the ground, is fixed where it is dropped. In a run the ground marker, out of the builder, stops.
    [Fact]
    public void JointsSnapToTheGridAndJumpsStartOnTheGround()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder + ";" + PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 7.3 3.2;up Mouse0");
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(7, 3));
        TestGame.Run("ui GridToggleBuilder;world 7 3;down Mouse0;world 8.6 4.3;up Mouse0");
        Assert.Equal(1, PlayerPrefs.GetInt("grid"));
        Assert.Contains(Graph.nodes, node => Vector2.Distance(node.position, new Vector2(8.6f, 4.3f)) < 0.01f);
        TestGame.Run("ui GridToggleBuilder;ui JumpTool;world 12 0.5");
        Vector3 marker = SurfaceBuilder.instance.marker.transform.position;
        TestGame.Run(FormattableString.Invariant($"mouse {marker.x} {marker.y};down Mouse0;world 14 2;up Mouse0"));
        var jump = Assert.Single(Graph.links.OfType<Jump>());
        Assert.True(jump.node1 is JumpNode && jump.node1.isFixed && Mathf.Abs(jump.node1.position.y) < 0.5f);
        TestGame.Run("world 14 2;down Mouse1;world 15 0.1;up Mouse1");
        Assert.True(Vector2.Distance(new Vector2(15, 0), Assert.Single(Graph.links.OfType<Jump>()).node2.position) < 0.5f && jump.node2.isFixed);
        TestGame.Run("key Return;frames 2");
        Quaternion spin = SurfaceBuilder.instance.marker.transform.rotation;
        TestGame.Run("frames 3");
        Assert.Equal(spin, SurfaceBuilder.instance.marker.transform.rotation);
        TestGame.Run("key Return;frames 5;" + ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // Selected joints dragged with the right button move together; a second drag cancelled with Escape puts them back and
    // hides the length limits; a third one cancelled before the mouse moves leaves the first move in place.
    [Fact]
    public void SelectedJointsAreMovedTogetherOrPutBack()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder.Replace("ui MapItemMaxPlus", "ui MapItemMaxPlus;ui MapItemMaxPlus") + ";" + PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0;world 7 3;down Mouse0;world 9 3;up Mouse0");
        TestGame.Run("ui SelectButton;world 6.5 2.5;down Mouse0;world 9.5 3.5;up Mouse0;world 7 3;down Mouse1;world 6 3;up Mouse1");
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(8, 3));
        TestGame.Run("ui SelectButton;world 5.5 2.5;down Mouse0;world 8.5 3.5;up Mouse0;world 6 3;down Mouse1;world 5 3");
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(7, 3));
        TestGame.Run("key Escape;up Mouse1");
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(8, 3));
        Assert.DoesNotContain(Graph.nodes, node => node.position == new Vector2(7, 3));
        Assert.False(DistanceHighlighter.instance.GetComponent<LineRenderer>().enabled);
        TestGame.Run("ui SelectButton;world 5.5 2.5;down Mouse0;world 8.5 3.5;up Mouse0;world 6 3;down Mouse1;key Escape;up Mouse1");
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(8, 3));
        // Two joints, one held by a plank to a foundation and by a log to a joint beside it: the plank's circle lies inside
        // the log's, so the limit drawn is the plank's 21-point circle.
        TestGame.Run("ui MapItemButton;world 0 10;key Mouse0;ui PlankTool;world 0 1;down Mouse0;world 1 2;up Mouse0;world 0 1;down Mouse0;world -1 3;up Mouse0");
        TestGame.Run("world -1 3;down Mouse0;world -2 3;up Mouse0;ui LogTool;world 1 2;down Mouse0;world -1 3;up Mouse0");
        TestGame.Run("ui SelectButton;world -2.5 2.5;down Mouse0;world -0.5 3.5;up Mouse0;world -1 3;down Mouse1;world 3 5");
        Assert.Equal(21, DistanceHighlighter.instance.GetComponent<LineRenderer>().positionCount);
        TestGame.Run("up Mouse1;" + ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // Cut takes the selected plank away (its bolt shared with another plank stays) and pastes it where clicked.
    [Fact]
    public void ACutPlankIsPastedElsewhere()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder + ";" + PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0;world 7 3;down Mouse0;world 9 3;up Mouse0");
        TestGame.Run("ui SelectButton;world 7.5 2.5;down Mouse0;world 9.5 3.5;up Mouse0;ui CutButton");
        Assert.Single(Graph.links);
        TestGame.Run("world 3 6;key Mouse0;key Mouse1");
        Assert.Equal(2, Graph.links.Count);
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(7, 3));
        Assert.Contains(Graph.nodes, node => node.position == new Vector2(4, 6));
        Assert.DoesNotContain(Graph.nodes, node => node.position == new Vector2(9, 3));
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }
    // Huts placed in the map editor; in the builder the rope handle dragged from the start hut over a wheel to the end
    // hut wraps the wheel and attaches; leaving the builder keeps the rope in the map save and entering loads it back.
    // Two more wheels, one on each side of it, deleted together and brought back by undo join the rope again in order.
    [Fact]
    public void TheRopeIsDrawnAroundAWheelToTheEndHut()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder.Replace("key Tab", "ui PartMaxPlus;ui PartMaxPlus;frames 35;ui Lifts;ui Start hut;world -3 2;key Mouse0;key Escape;ui End hut;world 15 2;key Mouse0;key Escape;ui Scenery;key Tab"));
        TestGame.Run(PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 5 4;up Mouse0;ui WheelTool;world 5 4;key Mouse0");
        TestGame.Run("world 1 2;down Mouse0;world 3 7;world 13 2;up Mouse0;key Tab;frames 5");
        var saved = Assert.Single(MapEditor.currentMapSave.levelSave.ropeSaves);
        Assert.Equal(new Vector3(5, 4), Assert.Single(saved.wheels).position);
        TestGame.Run("key Tab;frames 30");
        var rope = Assert.Single(LiftManager.GetStartHuts()).lift.manualRope;
        Assert.True(rope.RopeHandle.attachedToMotor);
        Assert.Single(rope.Save().wheels);
        TestGame.Run("ui PlankTool;world 5 4;down Mouse0;world 3 4;up Mouse0;world 5 4;down Mouse0;world 7 4;up Mouse0;ui WheelTool;world 3 4;key Mouse0;world 7 4;key Mouse0");
        TestGame.Run("ui SelectButton;world 2.5 3.5;down Mouse0;world 3.5 4.5;up Mouse0;down LeftShift;world 6.5 3.5;down Mouse0;world 7.5 4.5;up Mouse0;up LeftShift;key Delete;frames 2");
        Assert.Single(rope.Save().wheels);
        TestGame.Run("ui UndoButton;frames 2");
        Assert.Equal(new[] { 3f, 5f, 7f }, rope.Save().wheels.Select(wheel => wheel.position.x));
        TestGame.Run(ToMenu);
        Assert.Empty(LiftManager.GetStartHuts());
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // In a run each plank hangs on its bolts from the foundation: two planks hold, coloured from the stress view's
    // gradient (green unloaded, red at the break force), and I switches to the plain colour. Two logs hung on the first
    // plank pull it past its break force: it breaks, the Structure objective fails, and in the builder it is marked red.
    [Fact]
    public void TheStructureHoldsOrItsFirstBrokenPlankIsMarked()
    {
        TestGame.Start();
        TestGame.Run(ToBuilder + ";" + PlaceFoundation + ";ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0;world 7 3;down Mouse0;world 9 3;up Mouse0");
        TestGame.Run("key Return;frames 60");
        var plank = Graph.links.Single(link => link.node2.position.x > 8);
        var structure = UnityEngine.Object.FindObjectsOfType<ObjectiveSafetyTracker>().Single(o => o.listeningEvent == GameEvent.FirstGraphItemBroken);
        Assert.True(Vector2.Distance(new Vector2(9, 3), plank.node2.position) < 0.2f);
        Color stress = plank.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor");
        Assert.True(stress.r > 0 && stress.g > stress.r && stress.b == 0);
        TestGame.Run("key I");
        Assert.Equal(new Color(0, 0, 0, 0), plank.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor"));
        Assert.Equal(ObjectiveStatus.Pending, structure.status);
        TestGame.Run("key I;key Return;frames 5;ui LogTool;world 7 3;down Mouse0;world 12 3;up Mouse0;world 12 3;down Mouse0;world 17 3;up Mouse0");
        TestGame.Run("key Return;frames 60");
        Assert.Equal(ObjectiveStatus.Failed, structure.status);
        TestGame.Run("key Return;frames 5");
        var broken = Graph.links.Single(link => link.node1 is Foundation);
        Assert.Equal(Color.red, broken.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor"));
        TestGame.Run(ToMenu);
        Assert.Equal(0, EngineHost.exceptionCount);
    }
}
