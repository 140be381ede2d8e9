// Stand-in for the Unity engine: Input. Plain implementations that let the game's scripts run here.
using System; using System.Collections; using System.Collections.Generic;
namespace UnityEngine {
  public enum KeyCode { None=0, Backspace=8, Delete=127, Tab=9, Clear=12, Return=13, Pause=19, Escape=27, Space=32, Keypad0=256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
    UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
    Alpha0=48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Exclaim=33, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash, Colon=58, Semicolon, Less, Equals, Greater, Question, At,
    LeftBracket=91, Backslash, RightBracket, Caret, Underscore, BackQuote, A=97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, LeftCurlyBracket, Pipe, RightCurlyBracket, Tilde,
    Numlock=300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand=309, RightApple=309, LeftCommand=310, LeftApple=310, LeftWindows, RightWindows, AltGr, Help=315, Print, SysReq, Break, Menu,
    Mouse0=323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6 }
  public class Input {
    // Host hook: the frame loop calls this at the start of each frame (keys pressed last frame stop being "down").
    internal static void NextFrame() { }
    public static bool GetKey(KeyCode k)=>false; public static bool GetKey(string k)=>false; public static bool GetKeyDown(KeyCode k)=>false; public static bool GetKeyDown(string k)=>false; public static bool GetKeyUp(KeyCode k)=>false; public static bool GetKeyUp(string k)=>false;
    public static bool GetMouseButton(int b)=>false; public static bool GetMouseButtonDown(int b)=>false; public static bool GetMouseButtonUp(int b)=>false; public static Vector3 mousePosition=>default; public static Vector2 mouseScrollDelta=>default;
    public static float GetAxis(string a)=>0; public static float GetAxisRaw(string a)=>0; public static bool GetButton(string b)=>false; public static bool GetButtonDown(string b)=>false; public static bool GetButtonUp(string b)=>false;
    public static bool anyKey=>false; public static bool anyKeyDown=>false; public static string inputString=>null; public static int touchCount=>0; public static bool mousePresent=>false; public static string compositionString=>null; public static IMECompositionMode imeCompositionMode {get;set;}
  }
  public enum IMECompositionMode { Auto, On, Off }
}
