// Stand-in for DOTween's shortcut and settings extension methods (DG.Tweening): DOFade, DOColor, DOScale, DOMove, DOAnchorPos..., SetEase, SetLoops, SetDelay, OnComplete, From, DOKill, DOComplete.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // As DOTween's extension: killing a missing tween does nothing.
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
    }

    /// <summary>
    /// These setters change the tween with no null check, so a null tween throws here, while
    /// DOTween's versions hand back a null or killed tween unchanged.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// Unlike DOTween, the loop count still applies after the tween has started playing; only a
        /// tween already appended to a Sequence ignores it.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.sequenced) t.loops = loops == 0 ? 1 : loops;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t.MakeFrom(); return t; }
    }

    public static class ShortcutExtensions
    {
        static readonly Func<float, float, float, float> LerpF = (a, b, t) => a + (b - a) * t;
        static readonly Func<Vector2, Vector2, float, Vector2> LerpV2 = (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        static readonly Func<Vector3, Vector3, float, Vector3> LerpV3 = (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        static readonly Func<Color, Color, float, Color> LerpC = (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        static Color WithAlpha(Color c, float a) { c.a = a; return c; }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.color.a, x => target.color = WithAlpha(target.color, x), endValue, duration, LerpF);
        }

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.color.a, x => target.color = WithAlpha(target.color, x), endValue, duration, LerpF);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.volume, x => target.volume = x, endValue, duration, LerpF);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, x => target.color = x, endValue, duration, LerpC);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, x => target.localScale = x, endValue, duration, LerpV3);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.position, x => target.position = Snap(x, snapping), endValue, duration, LerpV3);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration, LerpV3);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.anchoredPosition, x => target.anchoredPosition = snapping ? new Vector2(MathF.Round(x.x), MathF.Round(x.y)) : x, endValue, duration, LerpV2);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<float>(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? MathF.Round(y) : y), endValue, duration, LerpF);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.sizeDelta, x => target.sizeDelta = snapping ? new Vector2(MathF.Round(x.x), MathF.Round(x.y)) : x, endValue, duration, LerpV2);
        }

        // Shakes localScale around its value by punch, vibrato times, dying out and ending where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new PunchTweener(target, punch, duration, vibrato, elasticity);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.ForTarget(target, complete, true); }

        /// <summary>
        /// withCallbacks is ignored here, and each completed tween runs its OnComplete; in DOTween
        /// the flag decides whether a Sequence's internal callbacks fire as it jumps to its end.
        /// </summary>
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.ForTarget(target, false, false); }

        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v; }

        sealed class PunchTweener : Tweener
        {
            readonly Transform t;
            readonly Vector3 punch;
            readonly int vibrato;
            readonly float elasticity;
            Vector3 start;

            internal PunchTweener(Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
            {
                this.target = target;
                t = target;
                this.punch = punch;
                this.duration = duration;
                this.vibrato = vibrato;
                this.elasticity = elasticity;
                ease = Ease.Linear;
                DOTween.Add(this);
            }

            internal override void Startup() { start = t.localScale; }

            internal override void Apply(float f)
            {
                if (f >= 1f) { t.localScale = start; return; }
                float wave = MathF.Sin(f * vibrato * MathF.PI) * (1f - f);
                if (wave < 0f) wave *= elasticity;
                t.localScale = new Vector3(start.x + punch.x * wave, start.y + punch.y * wave, start.z + punch.z * wave);
            }

            internal override void MakeFrom() { }
        }
    }
}
