// Stand-in for the Unity engine (UnityEngine): Input, Touch and TouchPhase. Not the engine; written for
// this project's scripts. There is no device: the state is what the host or a test sets (nothing pressed
// by default and after Engine.Reset). A button pressed (or released) through SetMouseButton reads as
// Down (or Up) during the one frame that follows; touches stay as set until set again.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public TouchType type { get; set; }

        /// <summary>Stand-in convenience: a touch of that finger at a screen position (pixels) in a phase.</summary>
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            rawPosition = position;
            this.phase = phase;
            tapCount = 1;
            pressure = 1f;
        }
    }

    public static class Input
    {
        const int Buttons = 3;
        static readonly bool[] s_held = new bool[Buttons];
        static readonly int[] s_downFrame = new int[Buttons];
        static readonly int[] s_upFrame = new int[Buttons];
        static Touch[] s_touches = new Touch[0];

        /// <summary>Screen position in pixels from the bottom-left (settable: stand-in).</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>Device tilt (settable: stand-in); zero by default.</summary>
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static bool mousePresent => false;

        public static bool GetMouseButton(int button) => Valid(button) && s_held[button];
        public static bool GetMouseButtonDown(int button) => Valid(button) && s_downFrame[button] == Time.frameCount && s_downFrame[button] != 0;
        public static bool GetMouseButtonUp(int button) => Valid(button) && s_upFrame[button] == Time.frameCount && s_upFrame[button] != 0;
        public static bool anyKey => s_held[0] || s_held[1] || s_held[2] || s_touches.Length > 0;

        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_touches[index];
        }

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

        /// <summary>Moves the mouse and presses or releases button 0.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            SetMouseButton(0, pressed);
        }

        /// <summary>The touches the game sees from now on (none: no touch).</summary>
        public static void SetTouches(params Touch[] touches) => s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();

        internal static void ResetState()
        {
            for (int i = 0; i < Buttons; i++) { s_held[i] = false; s_downFrame[i] = 0; s_upFrame[i] = 0; }
            s_touches = new Touch[0];
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }
}
