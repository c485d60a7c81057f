// Stand-in for the Unity engine (not the engine): input devices, read from a state that the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow,
        Keypad8,
        Keypad2,
        Keypad4,
        Keypad6,
        Minus,
        KeypadMinus,
        Equals,
        KeypadPlus,
        Escape,
    }

    public enum TouchPhase
    {
        Moved,
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysLastFrame = new HashSet<KeyCode>();
        private static readonly HashSet<int> mouseButtons = new HashSet<int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !keysLastFrame.Contains(key);

        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);

        /// <summary>
        /// An unknown axis name gives 0 here, while Unity throws an ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        public static Touch GetTouch(int index) => touches[index];

        // The host's side: what the devices hold until it sets them again.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down)
            {
                mouseButtons.Add(button);
            }
            else
            {
                mouseButtons.Remove(button);
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void SetTouches(params Touch[] value)
        {
            touches = value;
        }

        internal static void EndFrame()
        {
            keysLastFrame.Clear();
            keysLastFrame.UnionWith(keys);
        }

        internal static void Reset()
        {
            keys.Clear();
            keysLastFrame.Clear();
            mouseButtons.Clear();
            axes.Clear();
            touches = new Touch[0];
        }
    }
}
