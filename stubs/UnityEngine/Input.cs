// Stand-in for the Unity engine's Input, Touch, TouchPhase and KeyCode: the host sets the state for a
// frame (pointer, touches, presses), the scripts read it; presses last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static readonly HashSet<int> buttonsUp = new HashSet<int>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches { get; set; } = new Touch[0];

        public static bool multiTouchEnabled { get; set; }

        public static int touchCount => touches == null ? 0 : touches.Length;

        // GetMouseButtonDown(button) is true during the next frame.
        public static void PressMouse(int button) => buttonsDown.Add(button);

        // GetMouseButtonUp(button) is true during the next frame.
        public static void ReleaseMouse(int button) => buttonsUp.Add(button);

        // GetKeyDown(key) is true during the next frame.
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            buttonsUp.Clear();
            keysDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mousePosition = Vector3.zero;
            touches = new Touch[0];
            multiTouchEnabled = false;
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
