// Stand-in for Unity's UnityEngine.SceneManagement.Scene (the engine is not here): names the loaded scene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }
    }
}
