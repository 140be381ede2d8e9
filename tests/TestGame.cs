using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: one game for the whole run, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the start builds it, started once per test run with its saves in a fresh folder.
// Each test begins and ends at the main menu, and drives the game with the start's input lines.
public static class TestGame
{
    static bool started;

    public static void Start()
    {
        if (!started)
        {
            started = true;
            Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid()));
            MainScene.Load();
            Run("frames 5");
        }
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // Input lines separated by ';'.
    public static void Run(string lines)
    {
        foreach (string line in lines.Split(';'))
            Assert.True(Program.Run(line), line);
    }
}
