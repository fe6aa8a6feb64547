// The engine's data for the first scene (Splash), built in code since scene and prefab files are
// engine data and are not written: the PrefabsCache prefab (with the SceneTransition prefab) and the
// Splash scene's objects. Used by the host; tests may reuse it.
using UnityEngine;
using UnityEngine.UI;

public static class SplashScene
{
    /// <summary>A blank 4x4 texture asset.</summary>
    public static Texture2D BlankTexture(string name = "blank")
    {
        var t = new Texture2D(4, 4, TextureFormat.RGB24, false);
        t.name = name;
        return t;
    }

    /// <summary>A blank sprite asset.</summary>
    public static Sprite BlankSprite(string name = "blank")
    {
        Sprite s = Sprite.Create(BlankTexture(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    static T[] Blanks<T>(int count, System.Func<string, T> make, string prefix)
    {
        var a = new T[count];
        for (int i = 0; i < count; i++) a[i] = make(prefix + i);
        return a;
    }

    /// <summary>A child GameObject with a RectTransform (parent may be an asset: the child is then an asset too).</summary>
    public static RectTransform Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        RectTransform rt = go.GetComponent<RectTransform>();
        return rt != null ? rt : go.AddComponent<RectTransform>();
    }

    /// <summary>The SceneTransition prefab: overlay image, tip image with 7 tip sprites, progress bar
    /// (inside a parent that is scaled) and the "tap" text.</summary>
    public static SceneTransition BuildSceneTransitionPrefab()
    {
        GameObject root = Engine.Asset("SceneTransition");
        root.AddComponent<Canvas>();
        SceneTransition st = root.AddComponent<SceneTransition>();
        st.bgrImage = Child(root.transform, "Bgr").gameObject.AddComponent<Image>();
        st.infoImage = Child(root.transform, "Info").gameObject.AddComponent<Image>();
        st.infoSprites = Blanks(7, BlankSprite, "info");
        st.progressRect = Child(Child(root.transform, "ProgressBar"), "Progress");
        st.tapText = Child(root.transform, "TapText").gameObject.AddComponent<Text>();
        return st;
    }

    /// <summary>The PrefabsCache prefab: 12 bus textures, 12 party logos, 12 party flags, the
    /// scene-transition prefab; the dialog prefabs stay null (the first scene opens none).</summary>
    public static PrefabsCache BuildPrefabsCachePrefab()
    {
        PrefabsCache pc = Engine.Asset("PrefabsCache").AddComponent<PrefabsCache>();
        pc.busTextures = Blanks(12, BlankTexture, "bus");
        pc.partyLogoSprites = Blanks(12, BlankSprite, "logo");
        pc.partyFlags = Blanks(12, BlankTexture, "flag");
        pc.partyCreatorIcons = Blanks(12, BlankSprite, "icon");
        pc.partyCreatorShapes = Blanks(12, BlankSprite, "shape");
        pc.sceneTransitionPrefab = BuildSceneTransitionPrefab();
        return pc;
    }

    /// <summary>Registers the prefabs the first scene's code loads (Resources "PrefabsCache").</summary>
    public static void RegisterPrefabs()
    {
        Engine.RegisterPrefab("PrefabsCache", BuildPrefabsCachePrefab().gameObject);
    }

    /// <summary>The GameObject named "Canvas" that every scene opening a dialog needs.</summary>
    public static Canvas BuildCanvas()
    {
        var go = new GameObject("Canvas");
        if (go.GetComponent<RectTransform>() == null) go.AddComponent<RectTransform>();
        return go.AddComponent<Canvas>();
    }

    /// <summary>The Splash scene's objects: Canvas with the title logo and the start button (hidden
    /// until Splash.init; its onClick calls Splash.onStartClick as wired in the editor), Splash,
    /// DoOnMainThread, the persistent music object (Sounds with an AudioSource named "music") and
    /// the push-message object (CloudMessagingUtils), the store (IAPUtils) and sharing (ShareUtil).</summary>
    public static Splash Build()
    {
        Canvas canvas = BuildCanvas();
        RectTransform logo = Child(canvas.transform, "TitleLogo");
        logo.gameObject.AddComponent<Image>();
        RectTransform button = Child(canvas.transform, "StartButton");
        button.gameObject.AddComponent<Image>();
        Button startButton = button.gameObject.AddComponent<Button>();
        button.gameObject.SetActive(false);

        Splash splash = new GameObject("Splash").AddComponent<Splash>();
        splash.titleLogo = logo;
        splash.startButton = button.gameObject;
        startButton.onClick.AddListener(splash.onStartClick);

        new GameObject("DoOnMainThread").AddComponent<DoOnMainThread>();

        var soundsGo = new GameObject("Sounds");
        Sounds sounds = soundsGo.AddComponent<Sounds>();
        var musicGo = new GameObject("music");
        musicGo.transform.SetParent(soundsGo.transform, false);
        sounds.music = musicGo.AddComponent<AudioSource>();
        sounds.defaultClip = Resources.Load<AudioClip>("songs/main");
        sounds.music.clip = sounds.defaultClip;

        new GameObject("CloudMessagingUtils").AddComponent<CloudMessagingUtils>();
        new GameObject("IAPUtils").AddComponent<IAPUtils>();
        new GameObject("ShareUtil").AddComponent<ShareUtil>();
        return splash;
    }

    /// <summary>For Engine.SceneBuilder: Splash gets its objects, every other scene a Canvas.</summary>
    public static void BuildScene(string sceneName)
    {
        if (sceneName == "Splash") Build();
        else BuildCanvas();
    }
}
