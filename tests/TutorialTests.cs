using System.IO;
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.Core;
using CarriedAway.Sandbox;
using CarriedAway.Tutorials;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    // The tutorial level from the menu: each step waits for what it asks (a key, a plank, a multi-build, a moved bolt,
    // undo, redo, the foundation map item, the rope over the wheel); while the plank is asked for, Return (to the
    // simulation) is refused with the error sound, and the dragged bolt snaps to the asked point. Played to the end (the
    // simulation, a pause, back to the builder, an If and a Jump past two texts, the last text clicked away), the tutorial
    // is marked done in the level's save; loaded again it does not start. RestartTutorial (the game's replay call) clears
    // the mark for the other tests.
    [Fact]
    public void TheTutorialWaitsForThePlayerBlocksTheRestAndIsSavedAsDone()
    {
        TestGame.Start();
        var level = Resources.LoadAll<MapSave>("Levels").First(save => save.name == "Tutorial1");
        // Clearing the save data (another test) retypes a level's foundation01 stock (MapSave.ResetUnlockable); the asset is shared.
        level.levelSettings.maxMapItemResources[0].type = MapItemType.foundation01;
        TestGame.Run("ui TutorialButton;frames 75");
        Assert.True(TutorialManager.Active);
        Assert.True(Graph.entities.Single().tutorialApproved);
        TestGame.Run("key Space;frames 2");
        int posted = AkSoundEngine.PostedEvents.Count;
        TestGame.Run("key Return");
        Assert.Equal(GameModeType.Builder, GameModeManager.CurrentGameModeType);
        Assert.Contains(AkSoundEngine.PostedEvents.Skip(posted), e => e.Key == "Play_ToolSelect_Error");
        TestGame.Run("ui PlankTool;world -4 1;down Mouse0;world -3.8 4.2;up Mouse0;frames 2");
        Assert.Equal(new Vector2(-4, 4), Graph.links.Last().node2.position);
        TestGame.Run("world -4 2.5;down Mouse0;world -2 3;up Mouse0;frames 2;world -2 3;down Mouse1;world -2 2;up Mouse1;frames 2");
        TestGame.Run("ui UndoButton;frames 2;ui RedoButton;frames 2;ui MapItemButton;world 10 5;key Mouse0;frames 2");
        TestGame.Run("world -16 2;down Mouse0;world 10 2;world 18 2;up Mouse0;frames 2");
        // Waiting at the step that asks for the simulation.
        Assert.Equal(9, TutorialManager.CurrentPosition);
        TestGame.Run("key Return;frames 5;key P;frames 2;key Return;frames 10;key Space;frames 2");
        Assert.False(TutorialManager.Active);
        Assert.Contains("\"tutorialDone\":true", File.ReadAllText(Path.Combine(Application.persistentDataPath, "saves", "$Tutorial 1.json")));
        TestGame.Run("key Escape;ui YesButton;frames 75;ui TutorialButton;frames 75");
        Assert.True(level.tutorialDone);
        Assert.False(TutorialManager.Active);
        TutorialManager.instance.RestartTutorial();
        TestGame.Run("frames 2;key Escape;ui YesButton;frames 75");
        Assert.False(level.tutorialDone);
        Assert.Equal(0, EngineHost.exceptionCount);
    }
}
