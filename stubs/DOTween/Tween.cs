// Stand-in for DOTween's DG.Tweening.Tween (the tween library is not here): one animation running on the engine's
// virtual clock; at its end it dies and runs its OnComplete.
namespace DG.Tweening
{
    public abstract class Tween
    {
        internal readonly object target;
        internal float duration;
        internal TweenCallback onComplete;
        internal bool killed;
        float elapsed;

        protected Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal void Advance(float delta)
        {
            GotoElapsed(elapsed + delta);
        }

        internal void GotoElapsed(float time)
        {
            elapsed = time;
            Apply(time < duration ? time : duration);
            if (time >= duration && !killed)
            {
                killed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        internal abstract void Apply(float time);

        internal virtual bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return o is not null && o == null;
            }
        }
    }
}
