// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does natively. Not the engine;
// written for this project's scripts. A GameObject (or a component's GameObject) is cloned with its whole
// hierarchy: for the game's (and tests') types every serialized field (public or [SerializeField], of a
// type the engine serializes) is copied; for stand-in types of this assembly every instance field except
// delegates. References to objects inside the original hierarchy are pointed at their clones; arrays,
// List<T> and plain [Serializable] objects are deep-copied; other engine objects (assets) are shared.
// Any other Object (a Material, a Texture2D, ...) is cloned member by member. The clone is "<name>(Clone)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly StubAssembly = typeof(Object).Assembly;
        static readonly Assembly CoreLib = typeof(object).Assembly;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new RefEq());
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot is null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), typeof(Object), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            // 1. The objects and their components, without any lifecycle yet.
            List<GameObject> src = Engine.Hierarchy(srcRoot);
            var clones = new List<GameObject>(src.Count);
            foreach (GameObject g in src)
            {
                GameObject c = new GameObject(g.name, false, g.m_transform is RectTransform);   // bare: no lifecycle yet
                c.m_activeSelf = g.m_activeSelf;
                c.tag = g.tag;
                map[g] = c;
                map[g.m_transform] = c.m_transform;
                foreach (Component comp in g.m_components)
                {
                    if (comp is Transform || comp.m_destroyed) continue;
                    Component cc = Engine.CreateComponent(c, comp.GetType());
                    c.m_components.Add(cc);
                    map[comp] = cc;
                }
                clones.Add(c);
            }

            // 2. The hierarchy below the root, in sibling order, with the local values.
            for (int i = 0; i < src.Count; i++)
            {
                Transform st = src[i].m_transform, ct = clones[i].m_transform;
                if (i > 0) ct.Attach((Transform)map[st.m_parent], -1);
                ct.m_localPosition = st.m_localPosition;
                ct.m_localRotation = st.m_localRotation;
                ct.m_localScale = st.m_localScale;
                if (st is RectTransform sr && ct is RectTransform cr) cr.m_sizeDelta = sr.m_sizeDelta;
            }

            // 3. The fields of every component.
            for (int i = 0; i < src.Count; i++)
                foreach (Component comp in src[i].m_components)
                {
                    if (comp is Transform || comp.m_destroyed) continue;
                    var cc = (Component)map[comp];
                    if (comp is Behaviour b) ((Behaviour)cc).m_enabled = b.m_enabled;
                    CopyFields(comp, cc, comp.GetType(), StopType(comp), map);
                }

            // 4. The root: its name and place.
            GameObject root = clones[0];
            root.name = srcRoot.name + "(Clone)";
            Transform rt = root.m_transform, srt = srcRoot.m_transform;
            if (parent is null && !(srt.m_parent is null))
            {
                Vector3 wp = srt.position; Quaternion wr = srt.rotation; Vector3 ws = srt.lossyScale;
                rt.Attach(parent, -1);
                rt.position = wp;
                rt.rotation = wr;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                rt.m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            else rt.Attach(parent, -1);

            // 5. Now the engine sees them: Awake / OnEnable for the active ones.
            Engine.AddCloned(clones);
            return original is GameObject ? root : (Object)map[original];
        }

        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? 0f : a / b;

        // The stand-in base classes keep engine bookkeeping that is handled above, not copied.
        static Type StopType(Component c) => c is MonoBehaviour ? typeof(MonoBehaviour) : c is Behaviour ? typeof(Behaviour) : typeof(Component);

        static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                try { return Activator.CreateInstance(t, true); }
                catch (Exception) { }
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Copies the fields declared by type and its bases, stopping before stopAt.
        static void CopyFields(object from, object to, Type type, Type stopAt, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == StubAssembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral) continue;
                    if (stub) { if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue; }
                    else if (!IsSerializedField(f)) continue;
                    object v = f.GetValue(from);
                    object cv = CloneValue(v, stub, map, out bool copy);
                    if (copy) f.SetValue(to, cv);
                }
            }
        }

        // What the engine serializes on a script: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType, true);
        }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsPointer) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.Assembly == CoreLib) return false;
            if (t.IsValueType && t.Assembly == StubAssembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // The value for the clone; copy=false leaves the clone's own value (for what the engine would not copy).
        static object CloneValue(object v, bool stubRule, Dictionary<object, object> map, out bool copy)
        {
            copy = true;
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate || v is Type || v is MemberInfo) return v;
            if (map.TryGetValue(v, out object done)) return done;

            if (v is Array arr)
            {
                Type et = t.GetElementType();
                Array na = Array.CreateInstance(et, arr.Length);
                map[v] = na;
                if (arr.Rank == 1)
                    for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), stubRule, map, out _), i);
                else Array.Copy(arr, na, arr.Length);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = nl;
                foreach (object e in src) nl.Add(CloneValue(e, stubRule, map, out _));
                return nl;
            }
            if (t.Assembly == CoreLib || t.Namespace != null && t.Namespace.StartsWith("System")) return v;   // shared
            if (!stubRule && !t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != StubAssembly)
            {
                copy = false;
                return null;
            }

            object n = NewInstance(t);
            map[v] = n;
            CopyFields(v, n, t, typeof(object), map);
            return n;
        }
    }
}
