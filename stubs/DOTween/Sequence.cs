// Stand-in for DOTween's Sequence (DG.Tweening): tweens, intervals and callbacks played one after another.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();

        internal Sequence() { DOTween.Add(this); }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            t.sequenced = true;
            items.Add(new Item { start = duration, tween = t });
            duration += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { start = duration, callback = callback });
            return this;
        }

        /// <summary>
        /// Items run once: unlike DOTween, a Sequence given loops does not replay its items, and
        /// extra loops only lengthen FullDuration.
        /// </summary>
        internal override void GoTo(float pos)
        {
            float t = pos - delay;
            foreach (Item item in items.ToArray())
            {
                if (!active || t < item.start) break;
                if (item.done) continue;
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                    continue;
                }
                Tween child = item.tween;
                if (!child.active || child.TargetGone) { item.done = true; child.active = false; continue; }
                float local = t - item.start;
                if (local >= child.FullDuration)
                {
                    item.done = true;
                    child.GoTo(child.FullDuration);
                    child.Finish();
                }
                else child.GoTo(local);
            }
        }
    }
}
