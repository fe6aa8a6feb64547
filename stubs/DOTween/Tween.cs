// Stand-in for the DOTween tweening library (DG.Tweening): tweens, their settings and the DOTween
// manager. Not the library; written for this project's scripts. A tween reads its start value when it
// starts (after its delay), moves linearly to its end over its duration in the engine stand-in's
// player loop (UnityEngine.Engine.TweenStep), applies the end value, then calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // Named only in `using` by the scripts; the stand-in needs no plug-in options.
    public struct FloatOptions { }
    public struct VectorOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The stand-in moves every tween linearly; the ease is kept only as a setting.
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled = DOTween.defaultTimeScaleIndependent;
        internal bool speedBased, autoKill = true, started, playing = true, active = true, completed;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;
        public float timeScale = 1f;

        internal abstract void Begin();          // reads the start value (speed-based: turns speed into duration)
        internal abstract void Apply(float t);   // t in 0..1 of one loop

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing && !completed;
        public bool IsComplete() => completed;
        public void Pause() { playing = false; }
        public void Play() { playing = true; }
        public void Restart(bool includeDelay = true)
        {
            if (!active) return;
            if (started) Apply(0f);
            elapsed = 0f; completed = false; playing = true;
            if (includeDelay) { delayLeft = delay; }
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !completed) Finish(false);
            KillNow();
        }

        public void Complete()
        {
            if (!active || completed) return;
            Finish(true);
        }

        internal float delayLeft = -1f;

        void StartNow()
        {
            started = true;
            Begin();
            Call(onStart);
        }

        // Goes to the end of the last loop and calls OnComplete (then kills when auto-kill is on).
        void Finish(bool killAfter)
        {
            if (!started) StartNow();
            Apply(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f);
            Call(onUpdate);
            completed = true;
            Call(onComplete);
            if (killAfter && autoKill) KillNow();
        }

        void KillNow()
        {
            active = false;
            DOTween.tweens.Remove(this);
            Call(onKill);
        }

        internal void Step(float scaledDt, float unscaledDt)
        {
            if (!active || !playing || completed) return;
            if (target is UnityEngine.Object o && o == null) { KillNow(); return; } // target destroyed
            float dt = (unscaled ? unscaledDt : scaledDt) * timeScale;
            if (delayLeft < 0f) delayLeft = delay;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft; delayLeft = 0f;
            }
            if (!started) { StartNow(); if (!active) return; }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * Math.Max(loops, 1)) { Finish(true); return; }
            float pos = 1f;
            if (duration > 0f)
            {
                int loop = (int)(elapsed / duration);
                pos = (elapsed - loop * duration) / duration;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = 1f - pos;
            }
            Apply(pos);
            Call(onUpdate);
        }

        static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }
    }

    public abstract class Tweener : Tween { }

    // A tween between two values of T: lerp(start, end, t) gives the value at t; prepare may change the
    // end once the start is known (rotations); distance turns a speed into a duration (SetSpeedBased).
    internal sealed class ValueTween<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, float> distance;
        readonly Func<T, T, T> prepare;
        readonly T endArg;
        T start, end;

        internal ValueTween(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, float> distance = null, Func<T, T, T> prepare = null)
        {
            this.target = target; this.get = get; this.set = set; endArg = end; this.duration = duration;
            this.lerp = lerp; this.distance = distance; this.prepare = prepare;
            DOTween.Add(this);
        }

        internal override void Begin()
        {
            start = get();
            end = prepare != null ? prepare(start, endArg) : endArg;
            if (speedBased) duration = duration > 0f && distance != null ? distance(start, end) / duration : 0f;
        }

        internal override void Apply(float t) => set(lerp(start, end, t));
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        // The project's tween settings: tweens ignore Time.timeScale unless SetUpdate(false) says otherwise
        // (its dialogs pause the game with timeScale 0 and still animate, see SettingsDialog.hideClass).
        public static bool defaultTimeScaleIndependent = true;

        static DOTween()
        {
            Engine.TweenStep += Step;
            Engine.OnReset += () => tweens.Clear();
        }

        internal static void Add(Tween t) => tweens.Add(t);

        static void Step(float dt, float unscaledDt)
        {
            // Tweens made during this step begin on the next one.
            foreach (Tween t in tweens.ToArray())
            {
                try { t.Step(dt, unscaledDt); }
                catch (Exception e) { Debug.LogError("DOTween: a tween failed and was killed: " + e); t.Kill(); }
            }
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
            => new ValueTween<float>(null, () => getter(), v => setter(v), endValue, duration, Lerp.F, Lerp.DF);
        public static Tweener To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int endValue, float duration)
            => new ValueTween<int>(null, () => getter(), v => setter(v), endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => Math.Abs(b - a));
        public static Tweener To(Core.DOGetter<Vector2> getter, Core.DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => new ValueTween<Vector2>(null, () => getter(), v => setter(v), endValue, duration, Lerp.V2, Lerp.DV2);
        public static Tweener To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new ValueTween<Vector3>(null, () => getter(), v => setter(v), endValue, duration, Lerp.V3, Lerp.DV3);
        public static Tweener To(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, Color endValue, float duration)
            => new ValueTween<Color>(null, () => getter(), v => setter(v), endValue, duration, Lerp.C);
    }

    internal static class Lerp
    {
        internal static float F(float a, float b, float t) => t >= 1f ? b : a + (b - a) * t;
        internal static float DF(float a, float b) => Math.Abs(b - a);
        internal static Vector2 V2(Vector2 a, Vector2 b, float t) => t >= 1f ? b : new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        internal static float DV2(Vector2 a, Vector2 b) => (b - a).magnitude;
        internal static Vector3 V3(Vector3 a, Vector3 b, float t) => t >= 1f ? b : new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        internal static float DV3(Vector3 a, Vector3 b) => (b - a).magnitude;
        internal static Color C(Color a, Color b, float t) => t >= 1f ? b : new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
