// Stand-in for the Unity engine: Input. Plain implementations that let the game's scripts run here.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Exclaim = 33, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash, Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, LeftCurlyBracket, Pipe, RightCurlyBracket, Tilde,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows, RightWindows, AltGr, Help = 315, Print, SysReq, Break, Menu,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
    public class Input
    {
        // Frame state: what the game reads during a frame. Host state: what the host has set since the last frame.
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> hostHeld = new HashSet<KeyCode>(), hostPressed = new HashSet<KeyCode>(), hostReleased = new HashSet<KeyCode>();
        static Vector3 hostMouse, lastFrameMouse, mouseDelta;

        // Host hook: the frame loop calls this at the start of each frame. Edges set since the last frame become this
        // frame's Down/Up (for exactly one frame); mouse motion since the last frame becomes the axes.
        internal static void NextFrame()
        {
            Move(hostPressed, pressed);
            Move(hostReleased, released);
            held.Clear();
            held.UnionWith(hostHeld);
            mouseDelta = hostMouse - lastFrameMouse;
            lastFrameMouse = hostMouse;
        }
        static void Move(HashSet<KeyCode> from, HashSet<KeyCode> to)
        {
            to.Clear();
            to.UnionWith(from);
            from.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetKeyUp(KeyCode key) => released.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => hostMouse;
        public static bool anyKeyDown => pressed.Count > 0;
        // The axes of Unity's default input settings: mouse deltas in pixels times their sensitivity 0.1; the host has no scroll wheel.
        public static float GetAxis(string axisName) => axisName switch
        {
            "Mouse X" => mouseDelta.x * 0.1f,
            "Mouse Y" => mouseDelta.y * 0.1f,
            "Mouse ScrollWheel" => 0f,
            _ => throw new ArgumentException("Input Axis " + axisName + " is not setup.")
        };

        // Host side only (the start program and tests): the device's state, seen by the game from the next frame on.
        public static void HostSetKey(KeyCode key, bool down)
        {
            if (down && hostHeld.Add(key))
                hostPressed.Add(key);
            else if (!down && hostHeld.Remove(key))
                hostReleased.Add(key);
        }
        public static void HostSetMousePosition(Vector3 position) => hostMouse = new Vector3(position.x, position.y, 0);
    }
}
