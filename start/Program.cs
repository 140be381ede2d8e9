// The start: does the host's part for the game's scripts. It builds the first scene (MainScene), then runs frames and
// feeds the keyboard and mouse from typed input lines (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Loads the first scene before any input is read, then handles one line per pass; a line Run
    /// does not understand is reported and skipped. Run is not wrapped in a try, so a line whose
    /// words do not parse (a missing count, an unknown key name) throws out of Main and ends the
    /// program.
    /// </summary>
    public static int Main(string[] args)
    {
        MainScene.Load();
        string line;
        // The flag is tested before ReadLine, so once it is set (a "quit" line sets it) no further
        // line is read; the loop also ends when standard input runs out.
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Run(line))
                Console.WriteLine("unknown input: " + line);
        }
        return 0;
    }

    // Carries out one input line; false when the line is not understood.
    public static bool Run(string line)
    {
        // Only spaces separate words, and repeated spaces collapse, so "frames   3" gives the two
        // words "frames" and "3".
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # count as understood, so comments in an input
        // script print no message.
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        // The invariant culture makes "0.5" read as one half whatever the system locale is.
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "frames":
                // "frames 10" hands the count 10 to the host; every other command ticks the host
                // itself after changing the input, so its effect reaches the scripts without a
                // separate "frames" line.
                EngineHost.Tick(int.Parse(words[1]));
                break;
            case "key":
                Press(KeyOf(words[1]));
                break;
            case "down":
                // The key stays held through all later frames until a matching "up" line.
                Input.HostSetKey(KeyOf(words[1]), true);
                EngineHost.Tick();
                break;
            case "up":
                Input.HostSetKey(KeyOf(words[1]), false);
                EngineHost.Tick();
                break;
            case "mouse":
                Input.HostSetMousePosition(new Vector3(F(1), F(2)));
                EngineHost.Tick();
                break;
            case "world":
                // World x and y (with z 0) are turned into screen coordinates by the main camera,
                // so "world 0 0" points at the world origin wherever the camera is.
                Input.HostSetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(F(1), F(2))));
                EngineHost.Tick();
                break;
            case "click":
                Input.HostSetMousePosition(new Vector3(F(1), F(2)));
                // An optional fourth word is added to Mouse0, so "click 10 20" uses Mouse0 and
                // "click 10 20 1" uses the KeyCode right after it.
                Press(KeyCode.Mouse0 + (words.Length > 3 ? int.Parse(words[3]) : 0));
                break;
            case "ui":
                // Inactive elements are dropped here, so a hidden element with the same name
                // cannot be picked.
                var shown = Resources.FindObjectsOfTypeAll<Selectable>().Where(s => s.gameObject.activeInHierarchy).ToList();
                // The "(Clone)" form lets an instantiated prefab be found under the prefab's own
                // name.
                var target = shown.FirstOrDefault(s => s.name == words[1] || s.name == words[1] + "(Clone)");
                if (target == null)
                {
                    // Else the element labelled with that text (in it or beside it, as in a row).
                    string label = line.Trim().Substring(3);
                    // A component matches only when its own Text holds exactly the whole label;
                    // for example, "ui New Game" needs a Text reading "New Game".
                    bool Says(Component c) => c.GetComponent<Text>() != null && c.GetComponent<Text>().text == label;
                    // Looks first in the element's own Text children, then among everything under
                    // its parent, which covers a label that is a sibling in the same row.
                    target = shown.FirstOrDefault(s => s.GetComponentsInChildren<Text>().Any(Says) || s.transform.parent != null && s.transform.parent.Cast<Transform>().Any(Says));
                }
                // A value after the name: the dropdown item or the slider position chosen with the pointer.
                if (target != null && target.name == words[1] && words.Length > 2)
                {
                    // A value is used only for an element found by its exact name: a dropdown
                    // takes the item index as a whole number ("ui Quality 2"), and any other
                    // element is treated as a Slider and given the number as its value.
                    if (target is Dropdown dropdown)
                        EventSystem.HostChooseDropdown(dropdown, int.Parse(words[2]));
                    else
                        ((Slider)target).value = F(2);
                }
                else if (target == null || !EventSystem.HostClick(target.gameObject))
                    Console.WriteLine("no active UI element named " + words[1]);
                // The host is ticked even when nothing was found, so every ui line moves the
                // frames on.
                EngineHost.Tick();
                break;
            case "type":
                EventSystem.HostType(line.Trim().Substring(5));
                EngineHost.Tick();
                break;
            case "screen":
                Screen();
                break;
            case "quit":
                EngineHost.quitRequested = true;
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Case is ignored, so "space" and "Space" name the same key.
    /// </summary>
    static KeyCode KeyOf(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    /// <summary>
    /// Down, tick, up, tick: the scripts see the key held during the first tick and released during
    /// the second.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.HostSetKey(key, true);
        EngineHost.Tick();
        Input.HostSetKey(key, false);
        EngineHost.Tick();
    }

    // In place of pixels: the active objects with their positions, and the visible UI texts.
    static void Screen()
    {
        Console.WriteLine("--- screen (frame " + Time.frameCount + ")");
        // Starts only from root transforms; Print then walks each tree, so every object appears
        // once, indented two spaces per level under its parent.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            Print(t, 0);
        Console.WriteLine("Cursor " + (Cursor.texture != null ? Cursor.texture.name : "none"));
        foreach (string label in GUI.labels)
            Console.WriteLine("GUI label \"" + label + "\"");
        Console.WriteLine("---");
    }

    static void Print(Transform t, int depth)
    {
        // Returning here skips the whole subtree, so children of an inactive object never print.
        if (!t.gameObject.activeInHierarchy)
            return;
        var text = t.GetComponent<Text>();
        // An object with enabled, non-empty text shows that text; a UI object without it shows
        // only its name, and any other object shows its world position.
        string what = text != null && text.enabled && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\""
            : t is RectTransform ? "" : " " + t.position;
        Console.WriteLine(new string(' ', depth * 2) + t.name + what);
        foreach (Transform c in t)
            Print(c, depth + 1);
    }
}
