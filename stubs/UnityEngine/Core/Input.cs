// Stand-in for UnityEngine.Input (plain headless engine replacement): the mouse and keys are fed by
// the host's typed commands through HostInput; a desktop player, so touchCount stays 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        internal static Vector3 _mouse;
        internal static readonly bool[] _button = new bool[3], _buttonDown = new bool[3], _buttonUp = new bool[3];
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();
        internal static string _inputString = "";

        public static Vector3 mousePosition => _mouse;
        /// <summary>
        /// Always zero in this stub, and no host command feeds it; Unity reports the wheel's
        /// movement for the frame.
        /// </summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && _button[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && _buttonDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && _buttonUp[button];

        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
        public static string inputString => _inputString;

        public static int touchCount => 0;
        public static Touch[] touches => Array.Empty<Touch>();
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool multiTouchEnabled { get; set; }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) { _buttonDown[i] = false; _buttonUp[i] = false; }
            _keysDown.Clear(); _keysUp.Clear();
            _inputString = "";
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) _button[i] = false;
            _keys.Clear();
            _mouse = Vector3.zero;
        }
    }

    /// <summary>How the host (and tests) feed Input: each call takes effect for the next frame run.</summary>
    public static class HostInput
    {
        public static void MoveMouse(float x, float y) => Input._mouse = new Vector3(x, y, 0);
        public static void MouseDown(float x, float y, int button = 0)
        {
            MoveMouse(x, y);
            Input._button[button] = true; Input._buttonDown[button] = true;
        }
        public static void MouseUp(float x, float y, int button = 0)
        {
            MoveMouse(x, y);
            Input._button[button] = false; Input._buttonUp[button] = true;
        }
        public static void KeyDown(KeyCode key)
        {
            Input._keys.Add(key); Input._keysDown.Add(key);
            // Only key codes from Space up to just below Delete add text, each as its own value
            // cast to char. Letters therefore come out lower case even with Shift held, and Return
            // and Backspace add nothing. Unity's inputString holds the characters actually typed,
            // including '\n' and '\b'.
            if (key >= KeyCode.Space && key < KeyCode.Delete) Input._inputString += (char)key;
        }
        public static void KeyUp(KeyCode key) { if (Input._keys.Remove(key)) Input._keysUp.Add(key); }
    }
}
