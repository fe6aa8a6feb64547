// Stand-in for the DOTween tweening library (DG.Tweening): the DOxxx shortcut tweens the scripts call
// on Transform, RectTransform, Camera, Rigidbody, UI Graphic/Text and SpriteRenderer. Not the library;
// written for this project's scripts. Punch and shake end where they began.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcut tweens built as linear value tweens over getter and setter pairs; several arguments
    /// that DOTween honours are ignored in this stub.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- helpers ----
        internal static Tweener F(object target, Func<float> get, Action<float> set, float end, float d)
            => new ValueTween<float>(target, get, set, end, d, Lerp.F, Lerp.DF);
        /// <summary>
        /// No distance is given, so vector tweens here cannot be made speed-based, unlike in
        /// DOTween.
        /// </summary>
        internal static Tweener V2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float d)
            => new ValueTween<Vector2>(target, get, set, end, d, Lerp.V2);
        internal static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d)
            => new ValueTween<Vector3>(target, get, set, end, d, Lerp.V3);

        static Tweener Rotate(Transform tr, bool local, Vector3 end, float d, RotateMode mode)
        {
            Func<Quaternion> getQ = local ? () => tr.localRotation : () => tr.rotation;
            Action<Quaternion> setQ = local ? q => tr.localRotation = q : q => tr.rotation = q;
            if (mode == RotateMode.Fast) // shortest way to the end rotation
                return new ValueTween<Quaternion>(tr, getQ, setQ, Quaternion.Euler(end), d,
                    (a, b, t) => t >= 1f ? b : Quaternion.Slerp(a, b, t));
            // FastBeyond360 turns through the euler values as given (0 -> 1800 spins five times).
            return new ValueTween<Vector3>(tr, () => getQ().eulerAngles, e => setQ(Quaternion.Euler(e)), end, d, Lerp.V3);
        }

        // An offset that swings vibrato times and dies out by the end, so the value ends where it began.
        static float Swing(float t, int vibrato) => (float)(Math.Sin(t * Math.PI * vibrato) * (1f - t));

        // ---- Transform ----
        public static Tweener DOMove(this Transform tr, Vector3 end, float d)
            => V3(tr, () => tr.position, v => tr.position = v, end, d);
        public static Tweener DOMoveY(this Transform tr, float end, float d)
            => F(tr, () => tr.position.y, v => { Vector3 p = tr.position; p.y = v; tr.position = p; }, end, d);
        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float d)
            => V3(tr, () => tr.localPosition, v => tr.localPosition = v, end, d);
        public static Tweener DOLocalMoveX(this Transform tr, float end, float d)
            => F(tr, () => tr.localPosition.x, v => { Vector3 p = tr.localPosition; p.x = v; tr.localPosition = p; }, end, d);
        /// <summary>
        /// The snapping argument is ignored in this stub; in DOTween, true rounds the tweened value
        /// to whole numbers.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform tr, float end, float d, bool snapping = false)
            => F(tr, () => tr.localPosition.y, v => { Vector3 p = tr.localPosition; p.y = v; tr.localPosition = p; }, end, d);
        public static Tweener DOLocalMoveZ(this Transform tr, float end, float d, bool snapping = false)
            => F(tr, () => tr.localPosition.z, v => { Vector3 p = tr.localPosition; p.z = v; tr.localPosition = p; }, end, d);
        public static Tweener DORotate(this Transform tr, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
            => Rotate(tr, false, end, d, mode);
        public static Tweener DOLocalRotate(this Transform tr, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
            => Rotate(tr, true, end, d, mode);
        public static Tweener DOScale(this Transform tr, Vector3 end, float d)
            => V3(tr, () => tr.localScale, v => tr.localScale = v, end, d);
        public static Tweener DOScale(this Transform tr, float end, float d)
            => DOScale(tr, new Vector3(end, end, end), d);
        /// <summary>
        /// Elasticity is ignored here; in DOTween it sets how far the punch overshoots past the
        /// start when swinging back.
        /// </summary>
        public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float d, int vibrato, float elasticity)
            => new ValueTween<Vector3>(tr, () => tr.localScale, v => tr.localScale = v, Vector3.zero, d,
                (s, _, t) => t >= 1f ? s : s + punch * Swing(t, vibrato));
        public static Tweener DOPunchRotation(this Transform tr, Vector3 punch, float d, int vibrato, float elasticity)
        {
            Quaternion start = Quaternion.identity; // the tween moves an euler offset from the start rotation
            return new ValueTween<Vector3>(tr, () => { start = tr.localRotation; return Vector3.zero; },
                v => tr.localRotation = start * Quaternion.Euler(v), Vector3.zero, d,
                (s, _, t) => t >= 1f ? Vector3.zero : punch * Swing(t, vibrato));
        }

        // ---- Camera ----
        public static Tweener DOFieldOfView(this Camera cam, float end, float d)
            => F(cam, () => cam.fieldOfView, v => cam.fieldOfView = v, end, d);
        // Swings the local position vibrato times, dying out by the end.
        public static Tweener DOShakePosition(this Camera cam, float d, float strength, int vibrato, float randomness, bool fadeOut)
            => new ValueTween<Vector3>(cam, () => cam.transform.localPosition, v => cam.transform.localPosition = v, Vector3.zero, d, (s, _, t) =>
            {
                // Randomness and fadeOut are ignored: this stub follows a fixed sine path in x and
                // y, while DOTween shakes in random directions.
                if (t >= 1f) return s;
                double w = t * Math.PI * 2 * vibrato;
                float k = strength * (1f - t);
                return s + new Vector3((float)Math.Sin(w) * k, (float)Math.Cos(w * 0.7) * k, 0f);
            });

        // ---- Rigidbody (moves its transform: physics is not simulated) ----
        public static Tweener DOMoveX(this Rigidbody rb, float end, float d)
            => F(rb, () => rb.transform.position.x, v => { Vector3 p = rb.transform.position; p.x = v; rb.transform.position = p; }, end, d);

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform rt, Vector2 end, float d)
            => V2(rt, () => rt.anchoredPosition, v => rt.anchoredPosition = v, end, d);
        public static Tweener DOAnchorPosX(this RectTransform rt, float end, float d)
            => F(rt, () => rt.anchoredPosition.x, v => { Vector2 p = rt.anchoredPosition; p.x = v; rt.anchoredPosition = p; }, end, d);
        public static Tweener DOAnchorPosY(this RectTransform rt, float end, float d)
            => F(rt, () => rt.anchoredPosition.y, v => { Vector2 p = rt.anchoredPosition; p.y = v; rt.anchoredPosition = p; }, end, d);
        public static Tweener DOSizeDelta(this RectTransform rt, Vector2 end, float d)
            => V2(rt, () => rt.sizeDelta, v => rt.sizeDelta = v, end, d);

        // ---- UI Graphic (Image, Text, RawImage) ----
        public static Tweener DOColor(this Graphic g, Color end, float d)
            => new ValueTween<Color>(g, () => g.color, c => g.color = c, end, d, Lerp.C);
        public static Tweener DOFade(this Graphic g, float end, float d)
            => F(g, () => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, end, d);
        // Writes the end text in from the left over the old one (no scrambling).
        public static Tweener DOText(this Text text, string end, float d, bool richTextEnabled, ScrambleMode scrambleMode)
            => new ValueTween<string>(text, () => text.text, s => text.text = s, end, d, (s, e, t) =>
            {
                if (t >= 1f) return e;
                // Rich text and the scramble mode are ignored here; in DOTween a scramble mode
                // fills the unwritten part with random characters.
                int n = (int)(e.Length * t);
                return e.Substring(0, n) + (s.Length > n ? s.Substring(n) : "");
            });

        // ---- SpriteRenderer ----
        public static Tweener DOFade(this SpriteRenderer r, float end, float d)
            => F(r, () => r.color.a, a => { Color c = r.color; c.a = a; r.color = c; }, end, d);
    }
}
