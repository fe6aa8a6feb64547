// Stand-in for the Unity engine (UnityEngine): Rigidbody, colliders, Collision, Physics.Raycast,
// RaycastHit and LayerMask. Not the engine; written for this project's scripts. There is no physics
// scene: a non-kinematic Rigidbody's velocity moves its transform in each fixed step (no gravity, no
// contacts, no rotation); collisions and triggers are delivered by the host or a test with
// SendMessage("OnCollisionEnter", new Collision(other)) / SendMessage("OnTriggerEnter", collider);
// Physics.Raycast finds nothing unless a test sets Physics.RaycastHandler.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool freezeRotation;

        public Vector3 position => transform.position;

        public void MovePosition(Vector3 position) => transform.position = position;

        /// <summary>Nothing: rotation is not simulated.</summary>
        public void AddTorque(float x, float y, float z) { }

        // One fixed step (Engine): the velocity moves the transform.
        internal void Step(float dt)
        {
            Vector3 v = velocity;
            if (v.sqrMagnitude > 0f) transform.position += v * dt;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    /// <summary>What OnCollisionEnter receives; the host or a test makes one for the other object.</summary>
    public class Collision
    {
        readonly GameObject m_gameObject;

        public Collision(GameObject other) { m_gameObject = other; }

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject != null ? m_gameObject.transform : null;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        /// <summary>Stand-in only: answers a ray cast (ray, max distance, layer mask); none by default: nothing is hit.</summary>
        public delegate bool RaycastDelegate(Ray ray, float maxDistance, int layerMask, out RaycastHit hit);
        public static RaycastDelegate RaycastHandler;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            RaycastDelegate h = RaycastHandler;
            return h != null && h(ray, maxDistance, layerMask, out hitInfo);
        }

        internal static void ResetState() => RaycastHandler = null;
    }

    public struct LayerMask
    {
        // Built-in layers, then the project's layers by name, numbered from 8 in the order first asked.
        static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_names.Count >= 32) return -1;
            s_names.Add(layerName);
            return s_names.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
