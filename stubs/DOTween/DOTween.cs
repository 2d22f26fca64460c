// Stand-in for DOTween's static DOTween class (DG.Tweening): creates tweens and runs them each frame from Engine.OnFrame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Sequence Sequence() { return new Sequence(); }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            // Idempotent, so the hook survives an Engine.Reset that clears subscribers.
            Engine.OnFrame -= Update;
            Engine.OnFrame += Update;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.sequenced) continue;
                if (t.TargetGone) { t.DoKill(); continue; }
                if (!t.playing) continue;
                t.position += dt;
                // As DOTween's safe mode: a tween whose getter or setter throws (a missing target) is killed.
                try { t.GoTo(t.position); }
                catch (System.Exception) { t.DoKill(); continue; }
                if (t.active && t.loops >= 0 && t.position >= t.FullDuration) t.Finish();
            }
        }

        // Kills (or completes) every running tween whose target is the given object; returns how many.
        internal static int ForTarget(object target, bool complete, bool kill)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !ReferenceEquals(t.target, target)) continue;
                if (kill) t.DoKill(complete); else t.Complete();
                n++;
            }
            return n;
        }
    }
}
