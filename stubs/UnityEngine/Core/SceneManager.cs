// Stand-in for Unity's UnityEngine.SceneManagement: SceneManager, Scene and LoadSceneMode. A scene is the
// builder the Host registered with Engine.RegisterScene; a load takes effect at the end of the current frame
// (or at the start of the next Engine.Frame when asked between frames).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; private set; }
        public string name { get; private set; }
        public bool IsValid() { return buildIndex >= 0; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> one in h.GetInvocationList())
            {
                try { one(scene, mode); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        public static Scene GetActiveScene() { return Engine._activeScene; }

        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex, null); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Engine.RequestLoad(Engine.SceneIndex(sceneName), null); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { progress = 0.9f };
            Engine.RequestLoad(sceneBuildIndex, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(Engine.SceneIndex(sceneName)); }
    }
}
