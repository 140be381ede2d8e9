using System.Linq;
using CarriedAway.Builder;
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

    // Leaving the builder writes the graph into the map save (Graph.Save) and entering loads it back (Graph.Load).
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
}
