// Stand-in for UnityEngine.SceneManagement (Unity engine): scene loads take effect at the end of the frame and run
// the builder registered for the scene's name (Engine.SceneBuilders).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        /// <summary>
        /// This is always -1 here. Unity gives the scene's index in the build settings and uses -1
        /// only for scenes that are not in them.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = Engine.CurrentScene }; }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive, op);
            op.completed += o => sceneLoaded?.Invoke(new Scene { name = sceneName }, mode);
            return op;
        }
        internal static void ClearEvents() { sceneLoaded = null; }
    }
}
