// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions (the tween library is not here): the chained settings
// the game calls on tweens.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Eases are not modelled: every tween runs linearly.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
