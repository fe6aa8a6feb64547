// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object.
// Not the engine; written for this project's scripts. A destroyed object compares equal to null and
// is false as a bool; Destroy takes effect at the end of the fixed step or the frame;
// Instantiate clones a whole hierarchy (see Cloner.cs).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        // A component's name is its GameObject's name (Component overrides these).
        public string name
        {
            get => GetName();
            set => SetName(value ?? "");
        }
        internal virtual string GetName() => m_name ?? "";
        internal virtual void SetName(string value) => m_name = value;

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
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        // ---- destroying ----
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj);
        }
        public static void DestroyImmediate(Object obj)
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
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindLive(type);
            Array arr = Array.CreateInstance(type, found.Count);  // typed, so (AudioSource[])FindObjectsOfType(...) works
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindLive(typeof(T));
            var arr = new T[found.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)found[i];
            return arr;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindLive(typeof(T));
            return found.Count > 0 ? (T)found[0] : null;
        }

        // ---- instantiating ----
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);
    }
}
