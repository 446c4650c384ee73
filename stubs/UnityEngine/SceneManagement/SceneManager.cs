// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (the engine is not here). Scenes are not files:
// loading one destroys what is not DontDestroyOnLoad and calls SceneBuilder (set by the host, Player) to make its objects.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Action<string> SceneBuilder;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static Scene activeScene;
        static string pending;

        public static Scene GetActiveScene() => activeScene;

        // Like Unity the switch happens at the end of the current frame; outside a frame (at the start, in a test) at once.
        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
            if (!PlayerLoop.inFrame) FinishLoad();
        }

        internal static void FinishLoad()
        {
            if (pending == null) return;
            activeScene = new Scene(pending);
            pending = null;
            foreach (var root in GameObject.sceneObjects.Where(g => g.transform.parent is null && !g.keepOnLoad).ToArray())
                root.DestroyNow();
            SceneBuilder?.Invoke(activeScene.name);
            try
            {
                sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            activeScene = default;
            pending = null;
        }
    }
}
