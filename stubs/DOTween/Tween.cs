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
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The stand-in moves every tween linearly; the ease is ignored.
    public enum Ease { Linear, OutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCirc, OutElastic, InBack, OutBack, InBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum ScrambleMode { Numerals }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool speedBased, independentUpdate, started, active = true;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        internal abstract void Begin();          // reads the start value (speed-based: turns speed into duration)
        internal abstract void Apply(float t);   // t in 0..1 of one loop

        public void Kill()
        {
            if (active) KillNow();
        }

        void KillNow()
        {
            active = false;
            DOTween.tweens.Remove(this);
            Call(onKill);
        }

        // dt is scaled time (Time.timeScale slows or stops the tween), or unscaled time after SetUpdate(true).
        internal void Step(float dt)
        {
            if (!active) return;
            if (target is UnityEngine.Object o && o == null) { KillNow(); return; } // target destroyed
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay; delay = 0f;
            }
            if (!started)
            {
                started = true;
                Begin();
                Call(onStart);
                if (!active) return;
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                // The end of the last loop.
                Apply(1f);
                Call(onUpdate);
                Call(onComplete);
                KillNow();
                return;
            }
            int loop = (int)(elapsed / duration);
            float pos = (elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = 1f - pos;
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

    // A tween between two values of T: lerp(start, end, t) gives the value at t; distance turns a speed
    // into a duration (SetSpeedBased).
    internal sealed class ValueTween<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, float> distance;
        readonly T end;
        T start;

        internal ValueTween(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, float> distance = null)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
            this.lerp = lerp; this.distance = distance;
            DOTween.tweens.Add(this);
        }

        internal override void Begin()
        {
            start = get();
            if (speedBased) duration = distance(start, end) / duration;
        }

        internal override void Apply(float t) => set(lerp(start, end, t));
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.TweenStep += Step;
            Engine.OnReset += () => tweens.Clear();
        }

        static void Step(float dt, float unscaledDt)
        {
            // Tweens made during this step begin on the next one.
            foreach (Tween t in tweens.ToArray())
            {
                try { t.Step(t.independentUpdate ? unscaledDt : dt); }
                catch (Exception e) { Debug.LogError("DOTween: a tween failed and was killed: " + e); t.Kill(); }
            }
        }

        public static void KillAll()
        {
            foreach (Tween t in tweens.ToArray()) t.Kill();
        }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
            => new ValueTween<float>(null, () => getter(), v => setter(v), endValue, duration, Lerp.F);
        public static Tweener To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new ValueTween<Vector3>(null, () => getter(), v => setter(v), endValue, duration, Lerp.V3);
    }

    internal static class Lerp
    {
        internal static float F(float a, float b, float t) => t >= 1f ? b : a + (b - a) * t;
        internal static float DF(float a, float b) => Math.Abs(b - a);
        internal static Vector2 V2(Vector2 a, Vector2 b, float t) => t >= 1f ? b : new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        internal static Vector3 V3(Vector3 a, Vector3 b, float t) => t >= 1f ? b : new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        internal static Color C(Color a, Color b, float t) => t >= 1f ? b : new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
