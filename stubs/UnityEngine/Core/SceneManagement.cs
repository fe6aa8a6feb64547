// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager and Scene. Not the engine;
// written for this project's scripts. Scene files are engine data and are not written: a load destroys
// every object not kept by DontDestroyOnLoad, makes the name active, then calls Engine.SceneBuilder to
// build that scene's objects. Loads complete at the end of a frame (LoadScene: the frame it is called in,
// or the next one when called between frames; LoadSceneAsync: progress 0.9 after one frame, then the
// load at the end of the first frame in which allowSceneActivation is true).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_name;
        readonly int m_handle;
        internal Scene(string name, int handle) { m_name = name; m_handle = handle; }

        public string name => m_name ?? "";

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

        public static Scene GetActiveScene() => new Scene(s_active, s_handle);

        public static void LoadScene(string sceneName) => s_pending.Add(new Pending { name = sceneName });

        public static AsyncOperation LoadSceneAsync(string sceneName)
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
        }

        internal static void ResetState()
        {
            s_pending.Clear();
            s_active = "";
            s_handle = 0;
        }
    }
}
