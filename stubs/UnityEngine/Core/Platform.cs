// Stand-in for the Unity engine (UnityEngine): Time, Application, SystemInfo, Screen, Debug and their
// enums. Not the engine; written for this project's scripts. Time advances only through Engine.Frame
// (simulated, not the wall clock); Application's paths, platform and reachability are settable by the
// host and the tests; Debug writes one line per call to standard output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_deltaTime, s_unscaledDeltaTime, s_time, s_unscaledTime, s_realtime, s_levelTime, s_timeScale = 1f, s_fixedTime;
        static int s_frameCount;
        internal static bool s_inFixedStep;

        /// <summary>Scaled time of this frame's start (seconds).</summary>
        public static float time => s_inFixedStep ? s_fixedTime : s_time;
        /// <summary>dt × timeScale of this frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float unscaledTime => s_unscaledTime;
        public static float realtimeSinceStartup => s_realtime;
        public static float timeSinceLevelLoad => s_levelTime;
        public static float fixedTime => s_fixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float smoothDeltaTime => s_deltaTime;
        public static int frameCount => s_frameCount;
        public static bool inFixedTimeStep => s_inFixedStep;
        public static float timeScale
        {
            get => s_timeScale;
            set
            {
                if (value < 0f || float.IsNaN(value)) throw new ArgumentException("Time.timeScale must be 0 or more.");
                s_timeScale = value;
            }
        }

        internal static void Advance(float dt)
        {
            s_frameCount++;
            s_unscaledDeltaTime = dt;
            s_deltaTime = dt * s_timeScale;
            s_time += s_deltaTime;
            s_unscaledTime += dt;
            s_realtime += dt;
            s_levelTime += s_deltaTime;
        }
        internal static void FixedStepDone(float step) => s_fixedTime += step;
        internal static void LevelLoaded() => s_levelTime = 0f;

        internal static void ResetState()
        {
            s_deltaTime = s_unscaledDeltaTime = s_time = s_unscaledTime = s_realtime = s_levelTime = s_fixedTime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
            s_inFixedStep = false;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { English = 10, Turkish = 37, Unknown = 42 }

    public static class Application
    {
        internal static string s_persistentDataPath;
        static string s_temporaryCachePath;
        static int s_tempCounter;

        /// <summary>Settable (stand-in). By default, and again after Engine.Reset, a new empty folder under the system temp folder.</summary>
        public static string persistentDataPath
        {
            get { if (s_persistentDataPath == null) s_persistentDataPath = NewTempFolder("persistent"); Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; }
            set => s_persistentDataPath = value;
        }
        /// <summary>Settable (stand-in). By default, and again after Engine.Reset, a new empty folder under the system temp folder.</summary>
        public static string temporaryCachePath
        {
            get { if (s_temporaryCachePath == null) s_temporaryCachePath = NewTempFolder("cache"); Directory.CreateDirectory(s_temporaryCachePath); return s_temporaryCachePath; }
            set => s_temporaryCachePath = value;
        }
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        // Default folders live under one folder per process, removed when the process exits.
        static string s_tempRoot;
        static string NewTempFolder(string kind)
        {
            if (s_tempRoot == null)
            {
                s_tempRoot = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
                AppDomain.CurrentDomain.ProcessExit += (_, __) =>
                {
                    try { if (Directory.Exists(s_tempRoot)) Directory.Delete(s_tempRoot, true); } catch (Exception) { }
                };
            }
            return Path.Combine(s_tempRoot, kind + "-" + (++s_tempCounter));
        }

        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2019.4.0f1 (stand-in)";
        public static string identifier { get; set; } = "com.standin.game";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Stand-in";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool isFocused { get; set; } = true;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Turkish;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>Stand-in only: the URLs OpenURL was asked to open since the last Reset.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>Stand-in only: whether Quit was called since the last Reset.</summary>
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Logged and recorded; the engine's quit work (OnApplicationQuit, PlayerPrefs.Save) runs at once. The host ends the program.</summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
            Engine.Quit();
        }
        public static void Quit(int exitCode) => Quit();

        internal static void ResetState()
        {
            s_persistentDataPath = null;
            s_temporaryCachePath = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            platform = RuntimePlatform.Android;
            isFocused = true;
            openedURLs.Clear();
            quitRequested = false;
        }
    }

    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "5f1e2d3c4b5a69788796a5b4c3d2e1f0";
        public static string deviceModel { get; set; } = "Stand-in Phone";
        public static string deviceName { get; set; } = "stand-in";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29 (stand-in)";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "Stand-in CPU";
        public static bool supportsShadows => true;
        public static int systemMemorySize => 4096;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public const int DefaultWidth = 1920, DefaultHeight = 1080;
        /// <summary>Fixed screen size (settable by the host or a test; back to 1920×1080 on Engine.Reset).</summary>
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        public static float dpi => 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;

        internal static void ResetState()
        {
            width = DefaultWidth;
            height = DefaultHeight;
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_lock = new object();

        static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            lock (s_lock)
            {
                Engine.LogLines.Add(line);
                Console.WriteLine(line);
            }
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
        public static void Assert(bool condition) { if (!condition) Write("Assert: ", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert: ", message); }
        public static bool isDebugBuild => true;
    }
}
