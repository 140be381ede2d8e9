// The start: does the host's part for the game's scripts (the first scene's objects, the frame loop, typed input).
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string line;
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "frames": EngineHost.Tick(int.Parse(words[1])); break;
                case "quit": EngineHost.quitRequested = true; break;
                default: Console.WriteLine("unknown input: " + line); break;
            }
        }
        return 0;
    }
}
