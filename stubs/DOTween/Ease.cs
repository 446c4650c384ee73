// Stand-in for DOTween's DG.Tweening.Ease (the tween library is not here): the eases the game names; every tween here runs linearly.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InCubic
    }
}
