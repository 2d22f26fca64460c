// Stand-in for DOTween's Tween, Tweener, Ease and callback delegates (DG.Tweening): tweens that really move values over time.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, OutQuad, InCubic, OutCubic, OutCirc, InBack, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool playing = true;
        internal bool sequenced;
        internal float position;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        // True when the tween's target is a UnityEngine.Object that has been destroyed.
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // Puts the tween in the state it has at time pos (delay included).
        internal abstract void GoTo(float pos);

        // Ends the tween after it reached its end: kills it, then calls OnComplete.
        internal void Finish()
        {
            if (!active) return;
            active = false;
            DOTween.Remove(this);
            if (onComplete != null) onComplete();
        }

        internal void DoKill(bool complete = false)
        {
            if (!active) return;
            if (complete) { Complete(); return; }
            active = false;
            DOTween.Remove(this);
        }

        // Jumps to the end and calls OnComplete; infinite loops cannot complete.
        public void Complete()
        {
            if (!active || loops < 0) return;
            position = FullDuration;
            GoTo(position);
            Finish();
        }

        public Tween Play() { playing = true; return this; }
        public bool IsActive() { return active; }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const double c1 = 1.70158, c3 = c1 + 1;
            double x = t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
                case Ease.InCubic: return (float)(x * x * x);
                case Ease.OutCubic: return (float)(1 - Math.Pow(1 - x, 3));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InBack: return (float)(c3 * x * x * x - c1 * x * x);
                case Ease.OutBack: return (float)(1 + c3 * Math.Pow(x - 1, 3) + c1 * Math.Pow(x - 1, 2));
                default: return (float)(1 - (1 - x) * (1 - x)); // OutQuad, DOTween's default
            }
        }
    }

    // A tween of one value: start is read from the target when the tween starts (after its delay).
    public abstract class Tweener : Tween
    {
        internal bool started;

        internal abstract void Startup();
        internal abstract void Apply(float fraction);
        internal abstract void MakeFrom();

        internal override void GoTo(float pos)
        {
            if (pos < delay) return;
            if (!started) { started = true; Startup(); }
            float t = pos - delay;
            float frac;
            if (duration <= 0f) frac = 1f;
            else if (loops >= 0 && t >= duration * loops) frac = 1f;
            else
            {
                int loop = (int)(t / duration);
                frac = (t - loop * duration) / duration;
            }
            Apply(Evaluate(ease, frac));
        }
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        T start, end;

        internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Startup() { start = getter(); }

        internal override void Apply(float e) { setter(e == 1f ? end : e == 0f ? start : lerp(start, end, e)); }

        // From(): the value jumps to the given end and tweens back to where it was.
        internal override void MakeFrom()
        {
            T from = end;
            end = getter();
            start = from;
            started = true;
            setter(start);
        }
    }
}
