// Test helper: a clean engine and game for each test, the game-server stand-in, and the objects a
// scene or prefab would hold (built in code: scene and prefab files are engine data).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public abstract class GameTest
{
    /// <summary>Each test starts from a clean engine, cleared prefs, fresh game statics and the same random numbers.</summary>
    protected GameTest() { Kit.Fresh(); }
}

public static class Kit
{
    static GameServer server;
    public static GameServer Server => server ?? (server = new GameServer());

    /// <summary>Builders of the scenes a test opens or the game loads (every scene also gets a "Canvas").</summary>
    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

    public static PrefabsCache Prefabs;

    public static void Fresh()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        ResetStatics(typeof(Common).Assembly);
        Common.SITE_ROOT = Server.Url;
        lock (Server.Scores) Server.Scores.Clear();
        lock (Server.Requests) Server.Requests.Clear();
        Server.SetOffers("[]");
        Server.validatePurchase = false;
        Scenes.Clear();
        Engine.SceneBuilder = name =>
        {
            SplashScene.BuildCanvas();
            if (Scenes.TryGetValue(name, out Action build)) build();
        };
        Prefabs = SplashScene.BuildPrefabsCachePrefab();
        foreach (FieldInfo f in typeof(PrefabsCache).GetFields())
            if (f.GetValue(Prefabs) == null && typeof(MonoBehaviour).IsAssignableFrom(f.FieldType))
                f.SetValue(Prefabs, Prefab(f.FieldType));
        Engine.RegisterPrefab("PrefabsCache", Prefabs.gameObject);
    }

    /// <summary>Static state of the game's classes back to its first value (the engine keeps it for the
    /// whole run; tests run one at a time): plain values as first initialized, collections emptied.</summary>
    static List<(FieldInfo field, object first)> statics;

    static void ResetStatics(Assembly game)
    {
        if (statics == null)
        {
            statics = new List<(FieldInfo, object)>();
            foreach (Type t in game.GetTypes())
            {
                if (t.IsGenericTypeDefinition || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral) statics.Add((f, f.GetValue(null)));
            }
        }
        foreach ((FieldInfo f, object first) in statics)
        {
            if (!f.IsInitOnly) f.SetValue(null, first);
            MethodInfo clear = first is ICollection && !(first is Array) ? first.GetType().GetMethod("Clear", Type.EmptyTypes) : null;
            clear?.Invoke(first, null);
        }
    }

    /// <summary>Opens a scene as the engine loads it: old objects go, the Canvas and the registered
    /// builder run, Awake/Start follow in the first frame.</summary>
    public static void Open(string scene, Action build = null)
    {
        if (build != null) Scenes[scene] = build;
        SceneManager.LoadScene(scene);
        Engine.Frame();
        Engine.Frame();
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Runs the player loop until the scene is active and its loading overlay is gone (tapping
    /// when the overlay asks for a tap).</summary>
    public static bool RunTo(string scene, float maxSeconds = 30f)
    {
        bool reached = Engine.RunUntil(() => Scene == scene, maxSeconds);
        for (int i = 0; i < 400 && Object.FindObjectOfType<SceneTransition>() != null; i++)
        {
            Input.SetMouseButton(0, i % 2 == 0);
            Engine.Frame();
        }
        Input.SetMouseButton(0, false);
        return reached;
    }

    /// <summary>A live scene object with T whose empty fields hold blank children; Awake runs once
    /// `fill` has set what the test needs.</summary>
    public static T Make<T>(Action<T> fill = null, string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        Wire(c, 1);
        fill?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>A prefab (asset) with a component of the type, its empty fields wired with blank children.</summary>
    public static Component Prefab(Type type, int depth = 1)
    {
        GameObject go = Engine.Asset(type.Name);
        Component c = go.GetComponent(type) ?? go.AddComponent(type);
        Wire(c, depth);
        return c;
    }

    public static T Prefab<T>(Action<T> fill = null) where T : Component
    {
        var c = (T)Prefab(typeof(T));
        fill?.Invoke(c);
        return c;
    }

    /// <summary>Fills every empty serialized field of a component: a child object for a GameObject or an
    /// engine component, a blank texture, sprite, material or clip, arrays of those, an empty list, a
    /// fresh event; a field of one of the game's own behaviours gets a wired prefab.</summary>
    public static void Wire(Component c, int depth = 1)
    {
        for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                Type ft = f.FieldType;
                object v;
                if (ft.IsArray)
                {
                    Type et = ft.GetElementType();
                    bool asset = typeof(Texture).IsAssignableFrom(et) || et == typeof(Sprite) || et == typeof(Material) || et == typeof(AudioClip);
                    Array a = Array.CreateInstance(et, asset ? 12 : 4);
                    for (int i = 0; i < a.Length; i++) a.SetValue(Blank(et, c.transform, f.Name + i, depth), i);
                    v = a;
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (typeof(UnityEvent).IsAssignableFrom(ft)) v = Activator.CreateInstance(ft);
                else v = Blank(ft, c.transform, f.Name, depth);
                if (v != null) f.SetValue(c, v);
            }
    }

    static object Blank(Type t, Transform parent, string name, int depth)
    {
        if (typeof(Texture).IsAssignableFrom(t)) return SplashScene.BlankTexture(name);
        if (t == typeof(Sprite)) return SplashScene.BlankSprite(name);
        if (t == typeof(Material)) return new Material { name = name };
        if (t == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
        bool engineType = t.Assembly == typeof(Object).Assembly;
        if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform) || (engineType && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
        {
            RectTransform child = SplashScene.Child(parent, name);
            if (t == typeof(GameObject)) return child.gameObject;
            if (t == typeof(Transform) || t == typeof(RectTransform)) return child;
            return child.gameObject.GetComponent(t) ?? child.gameObject.AddComponent(t);
        }
        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && depth > 0) return Prefab(t, depth - 1);
        return null;
    }

    /// <summary>The dialog of type T open under the Canvas, or null.</summary>
    public static T Open<T>() where T : Component => Object.FindObjectOfType<T>();

    /// <summary>The text of the open MessageDialog, or null.</summary>
    public static string Shown() => Object.FindObjectOfType<MessageDialog>()?.messageText.text;

    /// <summary>A message as the MessageDialog shows it ("/n" as a newline), formatted with args if given.</summary>
    public static string Msg(string key, params object[] args)
    {
        string text = Data.getMsg(key).Replace("/n", "\n");
        return args.Length == 0 ? text : string.Format(text, args);
    }

    /// <summary>Presses OK (or cancel) on the open MessageDialog and lets it close.</summary>
    public static void Answer(bool ok = true)
    {
        MessageDialog d = Object.FindObjectOfType<MessageDialog>();
        if (ok) d.oOkClick(); else d.onCancelClick();
        Engine.Run(0.5f);
    }

    /// <summary>Presses settle on the open EventsDialog and lets it close; returns the success its caller
    /// got. Perfect seeds the random numbers so that the settle draws 100.</summary>
    public static float Settle(bool perfect = false)
    {
        for (int seed = 1; perfect; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (UnityEngine.Random.Range(0, 101) != 100) continue;
            UnityEngine.Random.InitState(seed);
            break;
        }
        EventsDialog d = Object.FindObjectOfType<EventsDialog>();
        EventsDialog.ResultAction caller = d.resultAction;
        float drawn = -1f;
        d.resultAction = (result, success) => caller(result, drawn = success);
        d.onSettleClick();
        Engine.Run(0.5f);
        return drawn;
    }
}
