// The scene objects of the game's screens (scene files are engine data), for any test to reuse. Each
// BuildX registers the scene's builder (so the game can load it again) and opens it.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Screens
{
    /// <summary>A game in progress as the new-game path leaves it (mode and bus chosen, Common.resetGame,
    /// then what LeaderSelect stores). leaderName "" leaves the leader's name to ask for.</summary>
    public static void NewGame(int mode = 0, int bus = 0, int leader = 0, string leaderName = "LİDER", string city = "ANKARA")
    {
        Common.selectedGameMode = mode;
        Common.selectedBus = bus;
        Common.setPrivateTurkeyNull();
        Common.resetGame();
        Common.selectedLeader = leader;
        Common.selectedLeaderName = leaderName;
        Common.selectedLeaderCity = city;
        Common.hasStarted = true;
    }

    /// <summary>A child with a RectTransform and a T.</summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = SplashScene.Child(parent, name).gameObject;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>A row template under parent whose children 0..n-1 hold Texts (the dialogs' rowTemplate).</summary>
    public static RectTransform Row(Transform parent, int texts)
    {
        RectTransform row = SplashScene.Child(parent, "Row");
        for (int i = 0; i < texts; i++) Child<Text>(row, "Text" + i);
        return row;
    }

    // ---------------- HQ: Camera, days root, the passed-day label (child 0 a Text), flag material,
    // leader models 0/1, video/remove-ads/offer-badge objects.
    public static void HQScene(Action<HQ> fill = null)
    {
        Kit.Scenes["HQ"] = () => Kit.Make<HQ>(h =>
        {
            Child<Text>(h.passedDayPrefab, "Day");
            fill?.Invoke(h);
        });
    }

    public static HQ BuildHQ(Action<HQ> fill = null)
    {
        HQScene(fill);
        Kit.Open("HQ");
        return HQ.instance;
    }

    /// <summary>The scene's camera tagged "MainCamera" (Camera.main).</summary>
    public static Camera MainCamera()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        return cam.AddComponent<Camera>();
    }

    // ---------------- Map: a main camera (Update reads Camera.main on a press); mapRoot holds one child per
    // city of secim2018.json (named as the city, with a MeshRenderer); 12 PartiItems (percentageRect with an Image, logoImage with a child); 5 left-menu
    // items; the build-HQ button text whose parent has 4 children; MapNode prefab auto-wired.
    public static readonly string[] Cities =
        JSONObject.Create(Resources.Load<TextAsset>("secim2018").text).keys.ToArray();

    static void AddCities(Transform mapRoot)
    {
        MainCamera();
        for (int i = 0; i < Cities.Length; i++)
        {
            Transform city = new GameObject(Cities[i]).transform;
            city.SetParent(mapRoot, false);
            city.localPosition = new Vector3(i * 0.05f, 0f, i * 0.03f);
            city.gameObject.AddComponent<MeshRenderer>();
        }
    }

    static PartiItem[] PartyStats(Transform surveyRoot)
    {
        var stats = new PartiItem[12];
        for (int i = 0; i < stats.Length; i++)
        {
            stats[i] = Kit.Make<PartiItem>(p =>
            {
                p.percentageRect.gameObject.AddComponent<Image>();
                SplashScene.Child(p.logoImage.transform, "Other");
            }, "Party" + i);
            stats[i].transform.SetParent(surveyRoot, false);
        }
        return stats;
    }

    static GameObject[] Items(Transform parent, string name, int count)
    {
        var items = new GameObject[count];
        for (int i = 0; i < count; i++) items[i] = SplashScene.Child(parent, name + i).gameObject;
        return items;
    }

    public static void MapScene(Action<Map> fill = null)
    {
        Kit.Scenes["Map"] = () => Kit.Make<Map>(m =>
        {
            AddCities(m.mapRoot);
            m.partyStats = PartyStats(m.surveyRoot);
            m.leftMenuItems = Items(m.transform, "LeftMenu", 5);
            RectTransform button = SplashScene.Child(m.leftMenuItems[2].transform, "BuildHQButton");
            m.buildHQButtonText = Child<Text>(button, "Label");
            for (int i = 1; i < 4; i++) SplashScene.Child(button, "Part" + i);
            fill?.Invoke(m);
        });
    }

    public static Map BuildMap(Action<Map> fill = null)
    {
        MapScene(fill);
        Kit.Open("Map");
        return Map.instance;
    }

    /// <summary>MapFree (modes 2, 3): as Map, with 2 left-menu items and the passed-day label (child 0 a Text).</summary>
    public static void MapFreeScene(Action<MapFree> fill = null)
    {
        Kit.Scenes["MapFree"] = () => Kit.Make<MapFree>(m =>
        {
            AddCities(m.mapRoot);
            m.partyStats = PartyStats(m.surveyRoot);
            m.leftMenuItems = Items(m.transform, "LeftMenu", 2);
            Child<Text>(m.passedDayPrefab, "Day");
            fill?.Invoke(m);
        });
    }

    public static MapFree BuildMapFree(Action<MapFree> fill = null)
    {
        MapFreeScene(fill);
        Kit.Open("MapFree");
        return MapFree.instance;
    }

    /// <summary>The MapNode that Map.refreshMap put on a city (city / marker / node).</summary>
    public static MapNode Node(string city) =>
        GameObject.Find(city).transform.GetChild(0).GetChild(0).GetComponent<MapNode>();

    // ---------------- SelectBus: a main camera; SelectBusMenu with a bus prefab that has a MeshRenderer;
    // PartyCreator (RectTransform) with a live CameraSaver (3 cameras), the logo with an Image child,
    // 7 tabs with Images, and contents holding the two party-name InputFields first.
    public static void SelectBusScene(Action<SelectBusMenu> fill = null)
    {
        Kit.Scenes["SelectBus"] = () =>
        {
            MainCamera();
            PartyCreator creator = Kit.Make<PartyCreator>(p =>
            {
                p.gameObject.AddComponent<RectTransform>();
                p.cameraSaver = Kit.Make<CameraSaver>();
                Child<Image>(p.createdLogo.transform, "Icon");
                for (int i = 0; i < 7; i++) Child<Image>(p.tabsRoot, "Tab" + i);
                p.partyNameFields = new[] { Child<InputField>(p.contents, "ShortName"), Child<InputField>(p.contents, "LongName") };
            });
            Kit.Make<SelectBusMenu>(s =>
            {
                s.partyCreator = creator;
                GameObject bus = Engine.Asset("MenuBus");
                bus.AddComponent<MeshRenderer>();
                s.menuBusPrefab = bus;
                fill?.Invoke(s);
            });
        };
    }

    public static SelectBusMenu BuildSelectBus(Action<SelectBusMenu> fill = null)
    {
        SelectBusScene(fill);
        Kit.Open("SelectBus");
        return UnityEngine.Object.FindObjectOfType<SelectBusMenu>();
    }

    /// <summary>Opens the first scene. Splash.init comes from a worker thread (Firebase's task
    /// continuation) through DoOnMainThread: this waits for it in real time, not in player-loop time.</summary>
    public static Splash OpenSplash()
    {
        Splash splash = null;
        Kit.Open("Splash", () => splash = SplashScene.Build());
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (DoOnMainThread.ExecuteOnMainThread.Count == 0 && !splash.startButton.activeSelf && watch.ElapsedMilliseconds < 10000)
            System.Threading.Thread.Sleep(1);
        return splash;
    }

    /// <summary>SelectMode: every field blank-wired.</summary>
    public static void SelectModeScene() => Kit.Scenes["SelectMode"] = () => Kit.Make<SelectMode>();
}
