// Stand-in for DOTween's DG.Tweening.Tweener (the tween library is not here): moves one value from where it is when
// the tween starts to its end value, linearly over the duration.
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup;
        Action<float> setter;

        // startup reads the start value and returns the setter for a fraction 0..1 of the way.
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration)
        {
            this.startup = startup;
        }

        internal override void Apply(float time)
        {
            if (setter == null)
            {
                setter = startup();
            }
            setter(duration > 0 ? time / duration : 1f);
        }
    }
}
