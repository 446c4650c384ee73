// Stand-in for DOTween's DG.Tweening.TweenCallback (the tween library is not here): the callback a tween runs when it ends.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
