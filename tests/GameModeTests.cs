using CarriedAway.Core;
using UnityEngine;
using Xunit;

public class GameModeTests
{
    // The main scene, switched through the game's own buttons and keys: menu, sandbox map, builder,
    // simulation, builder, map editor, menu.
    [Fact]
    public void ButtonsAndKeysSwitchTheGameModes()
    {
        TestGame.Start();
        void Step(string lines, GameModeType expected)
        {
            TestGame.Run(lines);
            Assert.Equal(expected, GameModeManager.CurrentGameModeType);
            Assert.Equal(0, EngineHost.exceptionCount);
        }
        Step("frames 1", GameModeType.MainMenu);
        Step("ui SandboxButton;frames 75", GameModeType.MapEditor);
        Step("key Tab;frames 5", GameModeType.Builder);
        Step("ui PlayButton;frames 5", GameModeType.Simulation);
        Step("key Return;frames 5", GameModeType.Builder);
        Step("ui ToSandboxButton;frames 5", GameModeType.MapEditor);
        Step("key Escape;ui YesButton;frames 75", GameModeType.MainMenu);
    }
}
