// Stand-in for Unity's UnityEngine.SceneManagement.LoadSceneMode (the engine is not here).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}
