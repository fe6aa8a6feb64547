// Stand-in for the Unity engine (UnityEngine): GameObject. Not the engine; written for this
// project's scripts. Holds its components (the Transform first), active state, tag and layer;
// AddComponent and SetActive drive the lifecycle messages through Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAssetRoot;          // made by Engine.Asset: the whole hierarchy is an asset
        internal bool m_dontDestroyOnLoad;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            m_isAssetRoot = asset;
            m_transform = (Transform)Engine.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;

        public string tag
        {
            get => m_tag;
            // Any string is stored as the tag, and null or empty becomes "Untagged"; Unity instead
            // throws when the tag is not defined in the project's tag list.
            set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }
        public bool CompareTag(string tag) => m_tag == tag;

        // ---- activity ----
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) return false;
                Transform p = m_transform.m_parent;
                if (p is null) return !m_isAssetRoot;
                return p.gameObject.activeInHierarchy;
            }
        }
        internal bool IsAsset
        {
            get
            {
                Transform t = m_transform;
                while (!(t.m_parent is null)) t = t.m_parent;
                return t.gameObject.m_isAssetRoot;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.RefreshHierarchy(this);
        }

        // ---- components ----
        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: " + componentType + " is not a component type that can be added.");
            if (m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (componentType == typeof(Transform)) return m_transform;
            if (componentType == typeof(RectTransform))
            {
                if (m_transform is RectTransform existing) return existing;
                return Engine.SwapToRectTransform(this);
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) is null) AddComponent(req.m_Type0);
            Component c = Engine.CreateComponent(this, componentType);
            m_components.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in Engine.Hierarchy(this))
            {
                if (!go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.Hierarchy(this))
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed && Engine.CallMessage(mb, methodName, value)) received = true;
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding (active scene objects only; never assets) ----
        public static GameObject Find(string name)
        {
            // This stub matches only an exact name on an active scene object, with the first match
            // in live-object order winning. Unity's GameObject.Find also reads a name containing
            // '/' as a path through the hierarchy.
            foreach (GameObject go in Engine.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
