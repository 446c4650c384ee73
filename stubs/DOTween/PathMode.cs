// Stand-in for DOTween's DG.Tweening.PathMode (the tween library is not here): the path mode the game names; it does not change the movement here.
namespace DG.Tweening
{
    public enum PathMode
    {
        Sidescroller2D
    }
}
