// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and AsyncOperation.
// Not the engine; written for this project's scripts. The player loop (Engine) resumes coroutines
// after Update (WaitForEndOfFrame after LateUpdate).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run inside the player loop: StartCoroutine steps a routine at once to its first
    /// yield; each frame the scheduler resumes those whose wait is over, and at the end of the
    /// frame those on WaitForEndOfFrame; the end of an awaited coroutine resumes its waiters
    /// straight away.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// In this stub, CustomYieldInstruction has only keepWaiting and does not implement
    /// IEnumerator, unlike Unity's, which is an IEnumerator whose MoveNext returns keepWaiting.
    /// Here it cannot be enumerated or nested by hand, and the scheduler polls keepWaiting instead.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        readonly float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup + 1e-5f < m_until) return true;
                m_until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>A running coroutine (what StartCoroutine returns).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_wait;            // what it waits on (after a yield)
        internal int m_resumeFrame;        // not before this frame
        internal float m_resumeTime;       // WaitForSeconds: not before this Time.time
        internal bool m_endOfFrame;        // waits for the end of frame m_resumeFrame
        internal bool m_done;
        internal Coroutine m_child;        // a nested IEnumerator run as part of this one
        internal Coroutine m_parent;
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    /// <summary>
    /// This stub has no completed event, unlike Unity's AsyncOperation, which raises completed when
    /// the operation finishes. Code here must poll isDone or yield the operation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;

        public bool isDone => m_isDone;
        public float progress => m_progress;
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            m_progress = 1f;
            m_isDone = true;
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_running = new List<Coroutine>();
        static bool s_inEndOfFrame;

        internal static void Clear() { s_running.Clear(); s_inEndOfFrame = false; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_destroyed) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine };
            s_running.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine until its next wait (or its end).
        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.m_done) return;
                bool more;
                try { more = c.m_routine.MoveNext(); }
                catch (Exception e) { Engine.ReportException(e); more = false; }
                if (c.m_done) return;   // stopped from inside
                if (!more) { Finish(c); return; }

                object y = c.m_routine.Current;
                c.m_wait = y;
                c.m_endOfFrame = false;
                c.m_resumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case WaitForEndOfFrame _:
                        c.m_endOfFrame = true;
                        c.m_resumeFrame = s_inEndOfFrame || !Engine.InFrame ? Time.frameCount + 1 : Time.frameCount;
                        return;
                    case WaitForSeconds w:
                        c.m_resumeTime = Time.time + w.m_Seconds;
                        return;
                    case Coroutine other:
                        if (other.m_done) continue;
                        other.m_waiters.Add(c);
                        return;
                    case WaitForSecondsRealtime rt:
                        try { bool _ = rt.keepWaiting; } catch (Exception e) { Engine.ReportException(e); }  // starts its clock now
                        return;
                    case CustomYieldInstruction _:
                    case AsyncOperation _:
                        return;
                    case IEnumerator nested:
                        {
                            var child = new Coroutine { m_owner = c.m_owner, m_routine = nested, m_parent = c };
                            c.m_child = child;
                            c.m_wait = child;
                            child.m_waiters.Add(c);
                            s_running.Add(child);
                            Step(child);
                            if (child.m_done) continue;   // finished at once: go on in the same step
                            return;
                        }
                    default:
                        return;                            // null or anything else: next frame
                }
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_done) return;
            c.m_done = true;
            if (c.m_parent != null && c.m_parent.m_child == c) c.m_parent.m_child = null;
            Coroutine[] waiters = c.m_waiters.ToArray();
            c.m_waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.m_done && w.m_wait == c && OwnerAlive(w)) Resume(w);
        }

        static void Resume(Coroutine w)
        {
            // A coroutine resumed by the end of the one it waited on goes on at once (as nested code would).
            w.m_wait = null;
            Step(w);
        }

        static bool OwnerAlive(Coroutine c) => !c.m_owner.m_destroyed && c.m_owner.gameObject.activeInHierarchy;

        static bool Ready(Coroutine c)
        {
            if (c.m_endOfFrame || Time.frameCount < c.m_resumeFrame) return false;
            switch (c.m_wait)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= c.m_resumeTime;
                case Coroutine other: return other.m_done;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Engine.ReportException(e); return true; }
                case AsyncOperation op:
                    try { return op.isDone; }
                    catch (Exception e) { Engine.ReportException(e); return true; }
                default: return true;
            }
        }

        internal static void RunFrame()
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_done) continue;
                if (!OwnerAlive(c)) { Kill(c); continue; }
                if (Ready(c)) Step(c);
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void RunEndOfFrame()
        {
            s_inEndOfFrame = true;
            try
            {
                foreach (Coroutine c in s_running.ToArray())
                {
                    if (c.m_done || !c.m_endOfFrame || c.m_resumeFrame > Time.frameCount) continue;
                    if (!OwnerAlive(c)) { Kill(c); continue; }
                    c.m_endOfFrame = false;
                    Step(c);
                }
            }
            finally { s_inEndOfFrame = false; }
            s_running.RemoveAll(c => c.m_done);
        }

        // Stops a coroutine and the nested ones it is running; nobody is resumed.
        static void Kill(Coroutine c)
        {
            while (c != null && !c.m_done)
            {
                c.m_done = true;
                c.m_waiters.Clear();
                Coroutine child = c.m_child;
                c.m_child = null;
                c = child;
            }
        }

        // The outermost coroutine that the given one runs inside.
        static Coroutine Top(Coroutine c) { while (c.m_parent != null && !c.m_parent.m_done) c = c.m_parent; return c; }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine.m_owner == owner) Kill(Top(routine));
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_running.ToArray())
                if (!c.m_done && ReferenceEquals(c.m_owner, owner)) Kill(c);
        }
    }
}
