// Stand-in for DOTween's DG.Tweening.Sequence (the tween library is not here): tweens and pauses played one after
// another; an appended tween stops running by itself and is driven by the sequence.
using System.Collections.Generic;

namespace DG.Tweening
{
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() : base(null, 0f)
        {
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            items.Add(new KeyValuePair<float, Tween>(duration, tween));
            duration += tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Apply(float time)
        {
            foreach (KeyValuePair<float, Tween> item in items)
            {
                if (time >= item.Key && !item.Value.killed)
                {
                    item.Value.GotoElapsed(time - item.Key);
                }
            }
        }

        internal override bool TargetDestroyed
        {
            get { return items.Exists(item => item.Value.TargetDestroyed); }
        }
    }
}
