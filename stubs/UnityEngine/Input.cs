// Stand-in for the engine's input and physics. Input answers what the host or a test feeds in;
// there is no physics engine, so a raycast hits nothing.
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
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) { return false; }

        public static bool GetMouseButton(int button) { return false; }

        public static bool GetMouseButtonUp(int button) { return false; }

        public static float GetAxis(string axisName) { return 0f; }

        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { return new Touch(); }

        public static bool multiTouchEnabled { get; set; }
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
