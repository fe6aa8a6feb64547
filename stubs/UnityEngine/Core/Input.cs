// Stand-in for the Unity engine (UnityEngine): Input, Touch and TouchPhase. Not the engine; written for
// this project's scripts. There is no device: the state is what the host or a test sets (nothing pressed
// by default and after Engine.Reset). A button pressed (or released) through SetMouseButton reads as
// Down (or Up) during the one frame that follows; touches stay as set until set again.
namespace UnityEngine
{
    public enum TouchPhase { Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }

        public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
    }

    public static class Input
    {
        const int Buttons = 3;
        static readonly bool[] s_held = new bool[Buttons];
        static readonly int[] s_downFrame = new int[Buttons];
        static readonly int[] s_upFrame = new int[Buttons];

        /// <summary>Screen position in pixels from the bottom-left, as the host or a test sets it.</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>Device tilt, as the host or a test sets it.</summary>
        public static Vector3 acceleration { get; set; }

        public static bool GetMouseButton(int button) => Valid(button) && s_held[button];
        public static bool GetMouseButtonDown(int button) => Valid(button) && s_downFrame[button] == Time.frameCount && s_downFrame[button] != 0;
        public static bool GetMouseButtonUp(int button) => Valid(button) && s_upFrame[button] == Time.frameCount && s_upFrame[button] != 0;

        /// <summary>The touches the host or a test set (none by default).</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        static bool Valid(int button) => button >= 0 && button < Buttons;

        // ---- stand-in only: the state a host or test sets ----

        /// <summary>Presses (true) or releases (false) a mouse button; Down/Up read true during the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (!Valid(button) || s_held[button] == pressed) return;
            s_held[button] = pressed;
            if (pressed) s_downFrame[button] = Time.frameCount + 1;
            else s_upFrame[button] = Time.frameCount + 1;
        }

        internal static void ResetState()
        {
            for (int i = 0; i < Buttons; i++) { s_held[i] = false; s_downFrame[i] = 0; s_upFrame[i] = 0; }
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            touches = new Touch[0];
        }
    }
}
