// Stand-in for the engine's Input and Cursor: key, mouse button and pointer states set by the stand-in's input device; downs and ups last one frame; the cursor keeps the texture it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        internal static Texture2D texture;
        /// <summary>
        /// Only the texture is kept; Unity also uses the hotspot as the cursor's click point.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Vector2 mouseDelta;
        internal static string typed = "";

        public static Vector3 mousePosition { get; internal set; }
        public static string inputString { get { return typed; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(ToKeyCode(name)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>The engine's key names: "a", "1", "f1", "escape", "left shift", "space" ...</summary>
        static KeyCode ToKeyCode(string name)
        {
            // Only enum names with spaces removed match, so Unity's names such as "up", "left" or
            // "left ctrl" throw here, unlike Unity, which accepts them.
            string n = name.Replace(" ", "").ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (k.ToString().ToLowerInvariant() == n) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        internal static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }

        internal static void EndFrame() { down.Clear(); up.Clear(); mouseDelta = Vector2.zero; typed = ""; }

        internal static void Clear() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
