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
        static float s_deltaTime, s_unscaledDeltaTime, s_time, s_realtime, s_levelTime, s_timeScale = 1f, s_fixedTime;
        static int s_frameCount;
        internal static bool s_inFixedStep;

        /// <summary>Scaled time of this frame's start (seconds).</summary>
        public static float time => s_inFixedStep ? s_fixedTime : s_time;
        /// <summary>dt × timeScale of this frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float realtimeSinceStartup => s_realtime;
        public static float timeSinceLevelLoad => s_levelTime;
        public static float fixedDeltaTime => 0.02f;
        public static float maximumDeltaTime => 0.3333333f;
        public static int frameCount => s_frameCount;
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
            s_realtime += dt;
            s_levelTime += s_deltaTime;
        }
        internal static void FixedStepDone(float step) => s_fixedTime += step;
        internal static void LevelLoaded() => s_levelTime = 0f;

        internal static void ResetState()
        {
            s_deltaTime = s_unscaledDeltaTime = s_time = s_realtime = s_levelTime = s_fixedTime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
            s_inFixedStep = false;
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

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

        public static string version => "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Stand-in only: the URLs OpenURL was asked to open since the last Reset.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }


        internal static void ResetState()
        {
            s_persistentDataPath = null;
            s_temporaryCachePath = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            platform = RuntimePlatform.Android;
            openedURLs.Clear();
        }
    }

    public enum OperatingSystemFamily { Other = 0 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "5f1e2d3c4b5a69788796a5b4c3d2e1f0";
        public static string deviceModel => "Stand-in Phone";
        public static string deviceName => "stand-in";
        public static string operatingSystem => "Android OS 10 / API-29 (stand-in)";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static bool supportsShadows => true;
        public static int systemMemorySize => 4096;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>Fixed screen size: 1920×1080.</summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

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
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }
}
