// Stand-in for DOTween's DG.Tweening.PathType (the tween library is not here): the curve kind the game names; paths here run through their points in straight segments.
namespace DG.Tweening
{
    public enum PathType
    {
        CatmullRom
    }
}
