// Stand-in for the DOTween tweening library (DG.Tweening): the chained settings and callbacks of a
// tween (SetEase, SetDelay, SetLoops, SetSpeedBased, SetUpdate, OnComplete, ...). Not the library;
// written for this project's scripts.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // The stand-in moves every tween linearly.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        // loops -1: forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        // The duration becomes a speed (units per second).
        public static T SetSpeedBased<T>(this T t) where T : Tween { t.speedBased = true; return t; }
        // true: the tween runs in unscaled time, so Time.timeScale does not slow or stop it.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }
}
