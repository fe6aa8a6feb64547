// Stand-in for the Unity engine (UnityEngine): the player loop and object registry that the engine
// runs natively. Not the engine; written for this project's scripts. `Engine` is stand-in-only API
// for the host and the tests: Reset, Frame/Run/RunUntil, SceneBuilder, Asset, RegisterPrefab,
// TweenStep, Quit (see the team conventions). Lifecycle messages are found by name, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // ================= host-facing API =================

        /// <summary>Raised at the end of Reset; other stand-ins clear their own state here.</summary>
        public static event Action OnReset;

        /// <summary>Called with the scene name after a scene load cleared the old objects; builds that scene's objects.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Raised each frame after coroutines, before LateUpdate: (Time.deltaTime, Time.unscaledDeltaTime).</summary>
        public static event Action<float, float> TweenStep;

        /// <summary>Stand-in only: exceptions thrown by scripts inside the player loop (logged and swallowed, as the engine does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Stand-in only: every line written by Debug.Log/LogWarning/LogError/LogException since the last Reset.</summary>
        public static readonly List<string> LogLines = new List<string>();

        /// <summary>A clean engine: every object gone (no callbacks), no scene, Time at 0, timeScale 1, PlayerPrefs
        /// cleared in memory (the file stays), prefabs and Input cleared, network reachable; then OnReset.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            s_prefabs.Clear();
            s_inFrame = false;
            s_quitDone = false;
            s_fixedAccumulator = 0.0;
            Coroutines.Clear();
            SceneManager.ResetState();
            SceneBuilder = null;
            Time.ResetState();
            PlayerPrefs.ResetState();
            Input.ResetState();
            Application.ResetState();
            Resources.ResetState();
            Physics.ResetState();
            Exceptions.Clear();
            LogLines.Clear();
            OnReset?.Invoke();
        }

        /// <summary>One player-loop frame of dt seconds (unscaled).</summary>
        public static void Frame(float dt = 0.02f)
        {
            if (s_inFrame) throw new InvalidOperationException("Engine.Frame was called from inside a frame.");
            s_inFrame = true;
            try
            {
                Time.Advance(dt);
                RunStarts();
                RunFixedSteps();
                ForEachBehaviour(Msg.Update);
                Coroutines.RunFrame();
                try { TweenStep?.Invoke(Time.deltaTime, Time.unscaledDeltaTime); }
                catch (Exception e) { ReportException(e); }
                ForEachBehaviour(Msg.LateUpdate);
                Coroutines.RunEndOfFrame();
                ProcessDestroys();
                SceneManager.ProcessPending();
            }
            finally { s_inFrame = false; }
        }

        public static void Run(float seconds, float dt = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++) Frame(dt);
        }

        /// <summary>Runs frames until done() is true (checked before the first frame and after each); false when maxSeconds passed first.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 0.02f)
        {
            if (done()) return true;
            int frames = (int)Math.Ceiling(maxSeconds / dt - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame(dt);
                if (done()) return true;
            }
            return false;
        }

        /// <summary>A GameObject that is an asset (prefab): no lifecycle messages, not found by Find/FindObjectsOfType,
        /// kept by scene loads. Children parented under it are assets too; Instantiate makes a live copy.</summary>
        public static GameObject Asset(string name) => new GameObject(name, true, false);

        /// <summary>Resources.Load(path, typeof(GameObject)) / Load&lt;GameObject&gt; answer this asset.</summary>
        public static void RegisterPrefab(string resourcePath, GameObject asset) => s_prefabs[resourcePath] = asset;

        /// <summary>What the engine does when the app quits: OnApplicationQuit to every script on an active object, then PlayerPrefs.Save().
        /// Done once until the next Reset.</summary>
        public static void Quit()
        {
            if (s_quitDone) return;
            s_quitDone = true;
            foreach (Behaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_gameObject.activeInHierarchy) Call(b, Msg.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        /// <summary>Stand-in only: the app goes to the background (true) or comes back (false): OnApplicationPause to every live script.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_gameObject.activeInHierarchy) Call(b, Msg.OnApplicationPause, new object[] { paused });
        }

        /// <summary>Stand-in only: true while Frame is running.</summary>
        public static bool InFrame => s_inFrame;

        // ================= internals =================

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static bool s_inFrame, s_quitDone;
        static double s_fixedAccumulator;

        [ThreadStatic] internal static GameObject s_constructingFor;

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static Component CreateComponent(GameObject go, Type type)
        {
            GameObject previous = s_constructingFor;
            s_constructingFor = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { s_constructingFor = previous; }
            c.m_gameObject = go;
            return c;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is Behaviour b)
            {
                s_behaviours.Add(b);
                Refresh(b);
            }
        }

        // Instantiate: the clones' behaviours join the player loop; the active ones get Awake / OnEnable.
        internal static void AddCloned(List<GameObject> clones)
        {
            foreach (GameObject go in clones)
                foreach (Component c in go.m_components)
                    if (c is Behaviour b) s_behaviours.Add(b);
            RefreshHierarchy(clones[0]);
        }

        // Replaces a GameObject's Transform with a RectTransform (AddComponent<RectTransform>), keeping its place.
        internal static RectTransform SwapToRectTransform(GameObject go)
        {
            Transform old = go.m_transform;
            var rt = (RectTransform)CreateComponent(go, typeof(RectTransform));
            rt.m_localPosition = old.m_localPosition;
            rt.m_localRotation = old.m_localRotation;
            rt.m_localScale = old.m_localScale;
            Transform p = old.m_parent;
            if (!(p is null))
            {
                int i = p.m_children.IndexOf(old);
                p.m_children[i] = rt;
                rt.m_parent = p;
            }
            foreach (Transform c in old.m_children) { c.m_parent = rt; rt.m_children.Add(c); }
            old.m_children.Clear();
            old.m_parent = null;
            old.m_destroyed = true;
            go.m_components[go.m_components.IndexOf(old)] = rt;
            go.m_transform = rt;
            return rt;
        }

        // The GameObject and all its descendants, parents before children, in sibling order.
        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.m_transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.m_destroyed && !ReferenceEquals(t, root.m_transform)) continue;
                list.Add(t.gameObject);
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
            return list;
        }

        // Live (not destroyed) scene objects in creation order; assets excluded.
        internal static List<GameObject> LiveObjects()
        {
            var list = new List<GameObject>(s_objects.Count);
            foreach (GameObject go in s_objects)
                if (!go.m_destroyed && !go.IsAsset) list.Add(go);
            return list;
        }

        internal static List<Object> FindLive(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        // ---- lifecycle ----
        internal static void Refresh(Behaviour b)
        {
            if (b.m_destroyed || b.m_gameObject is null) return;
            GameObject go = b.m_gameObject;
            if (go.activeInHierarchy && !b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, Msg.Awake, null);
                if (b.m_destroyed) return;
            }
            bool should = b.m_awoken && b.m_enabled && go.activeInHierarchy;
            if (should && !b.m_onEnabled) { b.m_onEnabled = true; Call(b, Msg.OnEnable, null); }
            else if (!should && b.m_onEnabled) { b.m_onEnabled = false; Call(b, Msg.OnDisable, null); }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            if (root is null || root.m_destroyed) return;
            foreach (GameObject go in Hierarchy(root))
                foreach (Component c in go.m_components.ToArray())
                    if (c is Behaviour b) Refresh(b);
        }

        static void RunStarts()
        {
            for (int round = 0; round < 16; round++)
            {
                bool any = false;
                foreach (Behaviour b in s_behaviours.ToArray())
                {
                    if (b.m_destroyed || b.m_started || !b.m_onEnabled) continue;
                    b.m_started = true;
                    any = true;
                    object r = Call(b, Msg.Start, null);
                    if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb && !mb.m_destroyed) mb.StartCoroutine(e);
                }
                if (!any) break;
            }
        }

        static void ForEachBehaviour(int msg)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_started && b.m_onEnabled) Call(b, msg, null);
        }

        static void RunFixedSteps()
        {
            float step = Time.fixedDeltaTime;
            s_fixedAccumulator = Math.Min(s_fixedAccumulator + Time.deltaTime, Time.maximumDeltaTime);
            while (s_fixedAccumulator >= step - 1e-6)
            {
                s_fixedAccumulator -= step;
                Time.FixedStepDone(step);
                Time.s_inFixedStep = true;
                try
                {
                    ForEachBehaviour(Msg.FixedUpdate);
                    foreach (GameObject go in LiveObjects())
                    {
                        if (!go.activeInHierarchy) continue;
                        foreach (Component c in go.m_components.ToArray())
                            if (c is Rigidbody rb && !rb.m_destroyed) rb.Step(step);
                    }
                }
                finally { Time.s_inFixedStep = false; }
                ProcessDestroys(); // delayed destroys also run at the end of each fixed step
            }
        }

        // ---- destroying ----
        internal static void ScheduleDestroy(Object obj) => s_pendingDestroy.Add(obj);

        static void ProcessDestroys()
        {
            for (int round = 0; round < 16 && s_pendingDestroy.Count > 0; round++)
            {
                Object[] due = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is Component c)
            {
                if (c is Behaviour b) EndBehaviour(b);
                c.m_gameObject.m_components.Remove(c);
                c.m_destroyed = true;
                if (c is Behaviour b2) s_behaviours.Remove(b2);
                return;
            }
            obj.m_destroyed = true;
        }

        static void EndBehaviour(Behaviour b)
        {
            if (b.m_onEnabled) { b.m_onEnabled = false; Call(b, Msg.OnDisable, null); }
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (b.m_awoken) Call(b, Msg.OnDestroy, null);
            if (b is MonoBehaviour mb2) Coroutines.StopAll(mb2);
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = Hierarchy(root);
            // Everything is marked as being destroyed first so that callbacks see a consistent state.
            foreach (GameObject go in all)
                foreach (Component c in go.m_components.ToArray())
                    if (c is Behaviour b && !b.m_destroyed && b.m_onEnabled) { b.m_onEnabled = false; Call(b, Msg.OnDisable, null); }
            foreach (GameObject go in all)
                foreach (Component c in go.m_components.ToArray())
                    if (c is Behaviour b && !b.m_destroyed) EndBehaviour(b);
            root.m_transform.m_parent?.m_children.Remove(root.m_transform);
            root.m_transform.m_parent = null;
            foreach (GameObject go in all)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                    if (c is Behaviour b) s_behaviours.Remove(b);
                }
                s_objects.Remove(go);
            }
        }

        // Scene load: every live root object not kept by DontDestroyOnLoad is destroyed now.
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent is null && !go.m_isAssetRoot && !go.m_dontDestroyOnLoad)
                    DestroyGameObject(go);
            s_pendingDestroy.RemoveAll(Object.IsNull);
        }

        // ---- messages ----
        internal static class Msg
        {
            public const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, FixedUpdate = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7,
                OnApplicationQuit = 8, OnApplicationPause = 9;
            public static readonly string[] Names = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "LateUpdate", "OnDisable", "OnDestroy",
                "OnApplicationQuit", "OnApplicationPause" };
            public static readonly int[] Params = { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 };
        }

        static readonly Dictionary<Type, MethodInfo[]> s_messageCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods declared by the script's own classes (not by the stand-in base classes of this file).
        static bool IsCoreType(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

        // All methods of that name, most derived first.
        static MethodInfo[] MethodsNamed(Type type, string name)
        {
            var key = (type, name);
            if (s_methodCache.TryGetValue(key, out MethodInfo[] ms)) return ms;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
            ms = list.ToArray();
            s_methodCache[key] = ms;
            return ms;
        }

        static MethodInfo MessageMethod(Type type, int msg)
        {
            if (!s_messageCache.TryGetValue(type, out MethodInfo[] table))
            {
                table = new MethodInfo[Msg.Names.Length];
                for (int i = 0; i < table.Length; i++)
                    foreach (MethodInfo m in MethodsNamed(type, Msg.Names[i]))
                        if (m.GetParameters().Length == Msg.Params[i]) { table[i] = m; break; }
                s_messageCache[type] = table;
            }
            return table[msg];
        }

        internal static object Call(Behaviour b, int msg, object[] args)
        {
            MethodInfo m = MessageMethod(b.GetType(), msg);
            return m == null ? null : Invoke(m, b, args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { ReportException(e); return null; }
        }

        // SendMessage: a method of that name, any visibility, with 0 or 1 parameter.
        internal static bool CallMessage(Object target, string name, object arg)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in MethodsNamed(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && zero == null) zero = m;
                else if (ps.Length == 1 && one == null && ps[0].ParameterType.IsInstanceOfType(arg)) one = m;
            }
            MethodInfo best = one ?? zero;
            if (best == null) return false;
            Invoke(best, target, best == one ? new[] { arg } : null);
            return true;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
