// Stand-in for the Unity engine's Input: keys, virtual buttons and axes are whatever the host sets;
// a pressed name is down for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3,
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> releaseAfterFrame = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joysticks = Array.Empty<string>();

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool anyKeyDown => down.Count > 0;
        public static string[] GetJoystickNames() => (string[])joysticks.Clone();

        // ---- the host's side ----

        /// <summary>A key (a KeyCode name) or virtual button goes down for the next frame only.</summary>
        public static void Press(string name) { Hold(name); releaseAfterFrame.Add(name); }
        /// <summary>A key or virtual button goes down and stays held.</summary>
        public static void Hold(string name) { if (held.Add(name)) down.Add(name); releaseAfterFrame.Remove(name); }
        public static void Release(string name) { held.Remove(name); releaseAfterFrame.Remove(name); }
        public static void SetAxis(string name, float value) => axes[name] = value;
        /// <summary>A joystick connected (its name listed) or not.</summary>
        public static void SetController(bool connected) => joysticks = connected ? new[] { "Controller" } : Array.Empty<string>();

        internal static void EndFrame()
        {
            down.Clear();
            foreach (string n in releaseAfterFrame) held.Remove(n);
            releaseAfterFrame.Clear();
        }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); releaseAfterFrame.Clear(); axes.Clear();
            joysticks = Array.Empty<string>();
        }
    }
}
