using System;
using System.IO;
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
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "carried-away-tests-" + Guid.NewGuid()));
        MainScene.Load();
        void Step(string lines, GameModeType expected)
        {
            foreach (string line in lines.Split(';'))
                Assert.True(Program.Run(line));
            Assert.Equal(expected, GameModeManager.CurrentGameModeType);
            Assert.Equal(0, EngineHost.exceptionCount);
        }
        Step("frames 5", GameModeType.MainMenu);
        Step("ui SandboxButton;frames 75", GameModeType.MapEditor);
        Step("key Tab;frames 5", GameModeType.Builder);
        Step("ui PlayButton;frames 5", GameModeType.Simulation);
        Step("key Return;frames 5", GameModeType.Builder);
        Step("ui ToSandboxButton;frames 5", GameModeType.MapEditor);
        Step("key Escape;ui YesButton;frames 75", GameModeType.MainMenu);
    }
}
