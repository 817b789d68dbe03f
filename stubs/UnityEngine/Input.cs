// Stand-in for the Unity engine: input as the host sets it. A press is "down" for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { R = 114 }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> pressed = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());

        public static bool GetMouseButtonDown(int button) => pressed.Contains("mouse" + button);

        // The host's side: "Horizontal" and "Vertical" hold -1, 0 or 1 until set again; buttons
        // ("Jump", "Cancel"), keys and mouse buttons are pressed for the next frame.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static void PressButton(string buttonName) { pressed.Add(buttonName); }

        public static void PressKey(KeyCode key) { pressed.Add(key.ToString()); }

        public static void PressMouseButton(int button) { pressed.Add("mouse" + button); }

        internal static void EndFrame() { pressed.Clear(); }

        internal static void Reset()
        {
            axes.Clear();
            pressed.Clear();
            mousePosition = new Vector3();
        }
    }
}
