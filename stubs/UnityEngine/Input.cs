// Stand-in for Unity's Input, KeyCode, Cursor and CursorLockMode, written from the project's callers.
// No device: stand-in-only setters hold keys, buttons and mouse buttons (down only in the next frame
// run after the press) and set axes; all is cleared for a new scene.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32, A = 97, D = 100, S = 115, W = 119, F5 = 286 }

    public enum CursorLockMode { None, Locked }

    public static class Input
    {
        // Held inputs, with the frame in which each was pressed.
        private static readonly Dictionary<object, int> s_held = new Dictionary<object, int>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        /// <summary>Stand-in only: holds or releases a key.</summary>
        public static void SetKey(KeyCode key, bool held) => Set(key, held);
        /// <summary>Stand-in only: holds or releases a named button.</summary>
        public static void SetButton(string buttonName, bool held) => Set(("button", buttonName), held);
        /// <summary>Stand-in only: holds or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool held) => Set(("mouse", button), held);
        /// <summary>Stand-in only: sets an axis value such as "Mouse X".</summary>
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;

        private static void Set(object input, bool held)
        {
            if (!held) { s_held.Remove(input); }
            else if (!s_held.ContainsKey(input)) { s_held[input] = Time.frameCount + 1; }
        }

        private static bool Down(object input) => s_held.TryGetValue(input, out int frame) && frame == Time.frameCount;

        public static bool GetKey(KeyCode key) => s_held.ContainsKey(key);
        public static bool GetKeyDown(KeyCode key) => Down(key);
        public static bool GetButtonDown(string buttonName) => Down(("button", buttonName));
        public static bool GetMouseButtonDown(int button) => Down(("mouse", button));
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine()
        {
            StandInEngine.SceneReset += () =>
            {
                s_held.Clear();
                s_axes.Clear();
                Cursor.lockState = CursorLockMode.None;
            };
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }
}
