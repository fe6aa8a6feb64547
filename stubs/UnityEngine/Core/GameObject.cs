// Stand-in for the Unity engine (UnityEngine): GameObject. Not the engine; written for this
// project's scripts. Holds its components (the Transform first), active state, tag and layer;
// AddComponent and SetActive drive the lifecycle messages through Engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAssetRoot;          // made by Engine.Asset: the whole hierarchy is an asset
        internal bool m_dontDestroyOnLoad;
        string m_tag = "Untagged";
        int m_layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] components)
        {
            this.name = name;
            m_isAssetRoot = asset;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = (Transform)Engine.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            m_components.Add(m_transform);
            Engine.Register(this);
            if (components != null)
                foreach (Type t in components)
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        // Used by Cloner: a bare object with a transform of the given type and no lifecycle yet.
        internal static GameObject CreateBare(string name, Type transformType)
        {
            var go = new GameObject(name, false, transformType == typeof(RectTransform) ? new[] { typeof(RectTransform) } : null);
            return go;
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;

        public string tag
        {
            get => m_tag;
            set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }
        public bool CompareTag(string tag) => m_tag == tag;

        public int layer
        {
            get => m_layer;
            set
            {
                if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                m_layer = value;
            }
        }

        public bool isStatic { get; set; }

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
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) is null) AddComponent(t);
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
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Engine.Hierarchy(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                Component c = go.GetComponent(type);
                if (!(c is null)) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Engine.Hierarchy(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (GameObject go in Engine.Hierarchy(this))
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents(type));
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.Hierarchy(this))
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_transform; !(t is null); t = t.m_parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (!(c is null)) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_transform; !(t is null); t = t.m_parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_transform; !(t is null); t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed && Engine.CallMessage(mb, methodName, value, true)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in Engine.Hierarchy(this))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed && Engine.CallMessage(mb, methodName, parameter, true)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- finding (active scene objects only; never assets) ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.name != parts[0] || !go.activeInHierarchy) continue;
                    if (rooted && !(go.transform.m_parent is null)) continue;
                    Transform t = go.transform;
                    for (int i = 1; i < parts.Length && !(t is null); i++) t = t.FindDirectChild(parts[i]);
                    if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects())
                if (go.m_tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
                if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
