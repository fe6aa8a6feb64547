// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager and Scene. Not the engine;
// written for this project's scripts. Scene files are engine data and are not written: a load destroys
// every object not kept by DontDestroyOnLoad, makes the name active, then calls Engine.SceneBuilder to
// build that scene's objects. Loads complete at the end of a frame (LoadScene: the frame it is called in,
// or the next one when called between frames; LoadSceneAsync: progress 0.9 after one frame, then the
// load at the end of the first frame in which allowSceneActivation is true).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_name;
        readonly int m_handle;
        internal Scene(string name, int handle) { m_name = name; m_handle = handle; }

        public string name => m_name ?? "";
        public string path => string.IsNullOrEmpty(m_name) ? "" : "Assets/Scenes/" + m_name + ".unity";
        public int buildIndex => -1;
        public bool isLoaded => m_handle != 0;
        public int handle => m_handle;
        public bool IsValid() => m_handle != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
                if (go.transform.parent is null && !go.m_dontDestroyOnLoad) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_handle == b.m_handle;
        public static bool operator !=(Scene a, Scene b) => a.m_handle != b.m_handle;
        public override bool Equals(object o) => o is Scene s && s.m_handle == m_handle;
        public override int GetHashCode() => m_handle;
    }

    public static class SceneManager
    {
        sealed class Pending { public string name; public AsyncOperation op; }

        static readonly List<Pending> s_pending = new List<Pending>();
        static string s_active = "";
        static int s_handle;
        static int s_nextHandle = 1;

        /// <summary>Stand-in only: raised after a load, once the scene builder ran (scene name).</summary>
        public static event Action<string> StandInSceneLoaded;

        public static Scene GetActiveScene() => new Scene(s_active, s_handle);
        public static int sceneCount => s_handle != 0 ? 1 : 0;
        public static int sceneCountInBuildSettings => 0;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Additive) Debug.LogWarning("SceneManager: additive loads are loaded as single scenes by the stand-in.");
            s_pending.Add(new Pending { name = sceneName });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_pending.Add(new Pending { name = sceneName, op = op });
            return op;
        }

        // End of frame: completes the loads that are ready, in the order asked.
        internal static void ProcessPending()
        {
            // Loads asked for while these run (e.g. by a scene builder) wait for the next frame.
            int n = s_pending.Count;
            while (n-- > 0 && s_pending.Count > 0)
            {
                Pending p = s_pending[0];
                if (p.op != null)
                {
                    if (p.op.m_progress < 0.9f) { p.op.m_progress = 0.9f; return; }
                    if (!p.op.allowSceneActivation) return;
                }
                s_pending.RemoveAt(0);
                Load(p.name);
                p.op?.Complete();
            }
        }

        static void Load(string name)
        {
            Engine.DestroySceneObjects();
            s_active = name ?? "";
            s_handle = s_nextHandle++;
            Time.LevelLoaded();
            Debug.Log("Scene loaded: " + s_active);
            Action<string> builder = Engine.SceneBuilder;
            if (builder != null)
            {
                try { builder(s_active); }
                catch (Exception e) { Engine.ReportException(e); }
            }
            try { StandInSceneLoaded?.Invoke(s_active); }
            catch (Exception e) { Engine.ReportException(e); }
        }

        internal static void ResetState()
        {
            s_pending.Clear();
            s_active = "";
            s_handle = 0;
        }
    }
}
