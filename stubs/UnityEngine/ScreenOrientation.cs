// Stand-in for Unity's UnityEngine.ScreenOrientation (the engine is not here).
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        AutoRotation = 5
    }
}
