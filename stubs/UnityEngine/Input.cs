// Stand-in for the engine's input and physics. Input answers what the host or a test feeds in;
// there is no physics engine, so a raycast hits nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }

        public Vector2 position { get; set; }
    }

    public class Input
    {
        static readonly bool[] s_Buttons = new bool[3];
        static readonly int[] s_ButtonFrames = new int[3];
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly List<Touch> s_Touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// The host or a test presses or releases a mouse button; the press or release is seen in
        /// the next frame.
        /// </summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_Buttons[button] == pressed) return;
            s_Buttons[button] = pressed;
            s_ButtonFrames[button] = Time.frameCount + 1;
        }

        public static bool GetMouseButtonDown(int button) { return s_Buttons[button] && s_ButtonFrames[button] == Time.frameCount; }

        public static bool GetMouseButton(int button) { return s_Buttons[button]; }

        public static bool GetMouseButtonUp(int button) { return !s_Buttons[button] && s_ButtonFrames[button] == Time.frameCount; }

        /// <summary>
        /// The host or a test sets an axis (e.g. "Mouse ScrollWheel"); it keeps its value until set
        /// again.
        /// </summary>
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// The host or a test sets the fingers on the screen, with their phases.
        /// </summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches.Clear();
            s_Touches.AddRange(touches);
        }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool multiTouchEnabled { get; set; }

        internal static void Reset()
        {
            System.Array.Clear(s_Buttons, 0, s_Buttons.Length);
            System.Array.Clear(s_ButtonFrames, 0, s_ButtonFrames.Length);
            s_Axes.Clear();
            s_Touches.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
    }
}
