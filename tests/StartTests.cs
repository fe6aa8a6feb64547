/*
 * Drives the app's start from Splash to the scene it loads. A first start migrates nothing, logs
 * in and reaches SelectMode, and an earlier save is moved into per-mode and per-bus keys. A
 * started game reopens in HQ or MapFree. Other tests race the main-thread queue against a writer
 * thread and run the host Program headless. Relaunch quits so the prefs are saved, resets Kit,
 * then points persistentDataPath back at the old folder, so the next Launch reads the first run's
 * data.
 */
using System;
using System.IO;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    /// <summary>Opens Splash as the first scene and runs the start to the scene it loads.</summary>
    internal static string Launch()
    {
        // OpenSplash waits in real time for the worker-thread init. Then the engine runs until
        // another scene is current, and RunTo finishes loading that scene.
        Screens.OpenSplash();
        Engine.RunUntil(() => Kit.Scene != "Splash", 30);
        Kit.RunTo(Kit.Scene);
        return Kit.Scene;
    }

    /// <summary>The app quits (prefs saved), then starts again with the same data folder.</summary>
    static void Relaunch(string dir)
    {
        Engine.Quit();
        // Kit.Fresh gives a new data folder, as the next assertion checks, so restoring dir is the
        // only thing that carries the saved data across.
        Kit.Fresh();
        Assert.NotEqual(dir, Application.persistentDataPath);
        Application.persistentDataPath = dir;
    }

    [Fact]
    public void FirstStartMigratesNothingLogsInAndReachesSelectMode()
    {
        // A selectedBus saved without any version key is dropped rather than migrated: the key is
        // gone afterwards and the bus reads 0.
        SecuredPlayerPrefs.SetInt("selectedBus", 5);
        Common.sentButce = -1;
        Assert.Equal("SelectMode", Launch());
        // installCount is "1" on this first start. The relaunch tests expect "0".
        Assert.Equal("1", FirebaseAnalytics.UserProperties["installCount"]);
        Assert.False(SecuredPlayerPrefs.HasKey("selectedBus"));
        Assert.Equal(0, Common.selectedBus);
        Assert.Equal(1, SecuredPlayerPrefs.GetInt("version_2023_13"));
        Assert.Contains(Kit.Server.Requests, r => r.path == "login.php");
        // sentButce now comes from the login reply's send_butce, which the server answers as 0.
        Assert.Equal(0, Common.sentButce);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ActionsQueuedFromAnotherThreadWhileUpdateRunsEachRunOnce()
    {
        // The pump's Update is called directly, so the test needs no scene and no engine loop.
        DoOnMainThread pump = Kit.Make<DoOnMainThread>();
        int sent = 0, ran = 0;
        bool stop = false;
        Action action = () => ran++;
        var worker = new System.Threading.Thread(() =>
        {
            // The volatile read lets the worker see stop once it is set. The cap of 100 keeps the
            // queue from growing without bound while the main loop drains it.
            while (!System.Threading.Volatile.Read(ref stop))
                if (DoOnMainThread.ExecuteOnMainThread.Count < 100) { DoOnMainThread.ExecuteOnMainThread.Enqueue(action); sent++; }
        });
        worker.Start();
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < 500) pump.Update(); // a race: both run for half a second
        System.Threading.Volatile.Write(ref stop, true);
        worker.Join();
        // A last Update drains whatever the worker queued after the final loop pass. Only sent
        // equalling ran then shows no action was lost or run twice.
        pump.Update();
        Assert.Equal(sent, ran);
    }

    [Fact]
    public void EarlierSaveIsMigratedIntoPerModeKeys()
    {
        string dir = Application.persistentDataPath;
        // The version_2023_12 key marks this as an earlier save. Plain settings move to "_0" keys
        // for mode 0. Bus-specific data goes to "_3_0" keys, for bus 3 in mode 0, as in ownedItems
        // to ownedItems_3_0.
        var old = new (string key, object value)[] {
            ("version_2023_12", 1), ("selectedBus", 3), ("partiesWithNew", "[p]"), ("selectedColor1", 4), ("selectedColor2", 5),
            ("selectedLogo", 6), ("selectedShape", 7), ("selectedTextColor", 8), ("selectedShortName", "ABC"),
            ("selectedLongName", "A B C"), ("gameId", 42), ("selectedSkin", 2), ("selectedSong", 3), ("selectedLeader", 1),
            ("cash", 12345), ("policeEscort", 2), ("guards", 3), ("daysLeft", 17), ("daysPassed", 13),
            ("currentCity", "IZMIR"), ("ownedItems", "1,2"), ("turkiye2018", "t18"), ("turkiyeSurvey", "ts") };
        foreach ((string key, object value) in old)
            if (value is int i) SecuredPlayerPrefs.SetInt(key, i); else SecuredPlayerPrefs.SetString(key, (string)value);
        Relaunch(dir);

        Assert.Equal("SelectMode", Launch());
        Assert.Equal("0", FirebaseAnalytics.UserProperties["installCount"]);
        Assert.Equal(1, SecuredPlayerPrefs.GetInt("version_2023_13"));
        Assert.Equal(0, Common.selectedGameMode);
        Assert.Equal(3, Common.selectedBus);
        Assert.Equal("[p]", SecuredPlayerPrefs.GetString("partiesWithNew_0"));
        foreach (string k in new[] { "selectedColor1", "selectedColor2", "selectedLogo", "selectedShape", "selectedTextColor" })
            Assert.Equal((int)Array.Find(old, o => o.key == k).value, SecuredPlayerPrefs.GetInt(k + "_0"));
        Assert.Equal("ABC", SecuredPlayerPrefs.GetString("selectedShortName_0"));
        Assert.Equal("A B C", SecuredPlayerPrefs.GetString("selectedLongName_0"));
        // The expected numbers follow the same order as the Common fields listed after them.
        Assert.Equal(new[] { 42, 2, 3, 1, 12345, 2, 3, 17, 13 }, new[] { Common.gameId, Common.selectedSkin, Common.selectedSong,
            Common.selectedLeader, Common.cash, Common.policeEscort, Common.guards, Common.daysLeft, Common.daysPassed });
        Assert.Equal("IZMIR", Common.currentCity);
        Assert.Equal("1,2", SecuredPlayerPrefs.GetString("ownedItems_3_0"));
        Assert.Equal("t18", SecuredPlayerPrefs.GetString("turkiye2018_3_0"));
        Assert.Equal("ts", SecuredPlayerPrefs.GetString("turkiyeSurvey_3_0"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SecondStartAfterAGameBegunGoesToHQOrMapFree()
    {
        string dir = Application.persistentDataPath;
        Assert.Equal("SelectMode", Launch());
        // Mode 1 with hasStarted set reopens in HQ and keeps bus 10. Mode 3 reopens in MapFree.
        Common.selectedGameMode = 1;
        Common.selectedBus = 10;
        Common.hasStarted = true;
        Relaunch(dir);
        Assert.Equal("HQ", Launch());
        Assert.Equal("0", FirebaseAnalytics.UserProperties["installCount"]);
        Assert.Equal(10, Common.selectedBus);

        Common.selectedGameMode = 3;
        Relaunch(dir);
        Assert.Equal("MapFree", Launch());

        Common.selectedGameMode = 0;
        Common.selectedBus = 11;   // the custom party, its camera-made images never saved
        Relaunch(dir);
        Assert.Equal("SelectMode", Launch());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HostProgramStartsAndSavesThePrefs()
    {
        // A unique temp folder keeps runs apart. Program.Main takes the data folder and a run time
        // in seconds, and returns 0 on a normal end.
        string dir = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--data", dir, "--seconds", "15" }));
            Assert.True(File.Exists(Path.Combine(dir, "PlayerPrefs.json")));
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            // Kit.Fresh runs even on failure, so the next test doesn't inherit the host run's
            // state, and then the folder is removed.
            Kit.Fresh();
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}
