// The start: does the engine's part for the first scene and no more. It sets the data folder,
// points Common.SITE_ROOT at the server (the GameServer stand-in unless --server is given),
// registers the PrefabsCache prefab, loads the Splash scene (built by SplashScene), runs the player
// loop in real time until another scene is active or the time limit passes, prints the scene
// reached, then quits the way the engine does (prefs saved).
//
// Settings (command line, else environment variable, else default):
//   --data DIR      GAME_DATA      ./savedata   Application.persistentDataPath (cache in DIR/cache)
//   --server URL    GAME_SERVER    (none)       game server root; without it the stand-in is started
//   --seconds N     GAME_SECONDS   20           time limit in seconds
//   --offers FILE   GAME_OFFERS    (none)       offers the stand-in server answers (GameServer.SetOffers format)
//   --fast                                      run frames without waiting for the clock
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static string Setting(string[] args, string option, string env, string fallback)
    {
        int i = Array.IndexOf(args, option);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        string e = Environment.GetEnvironmentVariable(env);
        return string.IsNullOrEmpty(e) ? fallback : e;
    }

    public static int Main(string[] args)
    {
        string data = Path.GetFullPath(Setting(args, "--data", "GAME_DATA", "savedata"));
        string server = Setting(args, "--server", "GAME_SERVER", null);
        float seconds = float.Parse(Setting(args, "--seconds", "GAME_SECONDS", "20"), CultureInfo.InvariantCulture);
        string offers = Setting(args, "--offers", "GAME_OFFERS", null);
        bool fast = Array.IndexOf(args, "--fast") >= 0;

        Directory.CreateDirectory(Path.Combine(data, "cache"));
        Application.persistentDataPath = data;
        Application.temporaryCachePath = Path.Combine(data, "cache");

        GameServer ownServer = null;
        if (server == null)
        {
            ownServer = new GameServer(0, offers);
            server = ownServer.Url;
        }
        Common.SITE_ROOT = server.EndsWith("/") ? server : server + "/";
        Console.WriteLine("Data folder: " + data);
        Console.WriteLine("Server: " + Common.SITE_ROOT + (ownServer != null ? " (stand-in)" : ""));

        try
        {
            SplashScene.RegisterPrefabs();
            Engine.SceneBuilder = SplashScene.BuildScene;
            SceneManager.LoadScene("Splash");   // the engine's first scene (build index 0)

            const float dt = 0.02f;
            var clock = Stopwatch.StartNew();
            float time = 0f;
            do
            {
                Engine.Frame(dt);
                time += dt;
                if (!fast)
                {
                    int wait = (int)(time * 1000 - clock.ElapsedMilliseconds);
                    if (wait > 0) Thread.Sleep(wait);
                }
            } while (time < seconds && SceneManager.GetActiveScene().name == "Splash");

            string scene = SceneManager.GetActiveScene().name;
            Console.WriteLine("Scene reached: " + scene + " (after " + time.ToString("0.00", CultureInfo.InvariantCulture) + " s)");
            if (ownServer != null)
                lock (ownServer.Requests)
                    Console.WriteLine("Server requests: " + string.Join(", ", ownServer.Requests.ConvertAll(r => r.path)));
            Console.WriteLine("Analytics events: " + string.Join(", ", Firebase.Analytics.FirebaseAnalytics.Events.ConvertAll(e => e.name)));
            Console.WriteLine("Budget sent by the server at login: " + Common.sentButce);
            if (Engine.Exceptions.Count > 0) Console.WriteLine("Script exceptions: " + Engine.Exceptions.Count);
            Engine.Quit();
            return scene != "Splash" ? 0 : 1;
        }
        finally
        {
            if (ownServer != null) ownServer.Dispose();
        }
    }
}
