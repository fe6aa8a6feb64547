// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object.
// Not the engine; written for this project's scripts. A destroyed object compares equal to null and
// is false as a bool; Destroy takes effect at the end of the frame (or after t seconds);
// Instantiate clones a whole hierarchy (see Cloner.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId;

        string m_name = "";
        int m_instanceId = ++s_nextId;
        internal bool m_destroyed;

        public HideFlags hideFlags;

        public Object() { }

        // A component's name is its GameObject's name (Component overrides these).
        public string name
        {
            get => GetName();
            set => SetName(value ?? "");
        }
        internal virtual string GetName() => m_name ?? "";
        internal virtual void SetName(string value) => m_name = value;
        // For objects made without running their constructor (Cloner).
        internal void AssignNewId() => m_instanceId = ++s_nextId;

        public int GetInstanceID() => m_instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- null semantics: a destroyed object is null ----
        internal static bool IsNull(Object o) => o is null || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other is null) return IsNull(this);
            return other is Object o && this == o;
        }
        public override int GetHashCode() => m_instanceId;

        // ---- destroying ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            if (!(go.transform.parent is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_dontDestroyOnLoad = true;
        }

        // ---- finding ----
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            List<Object> found = Engine.FindLive(type, includeInactive);
            Array arr = Array.CreateInstance(type, found.Count);  // typed, so (AudioSource[])FindObjectsOfType(...) works
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = Engine.FindLive(typeof(T), includeInactive);
            var arr = new T[found.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)found[i];
            return arr;
        }
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = Engine.FindLive(type, includeInactive);
            return found.Count > 0 ? found[0] : null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);

        // ---- instantiating ----
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);
    }
}
