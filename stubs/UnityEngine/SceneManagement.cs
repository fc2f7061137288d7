// Stand-in for the engine's scene manager: scenes are the host's builders, registered in build order.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        /// <summary>
        /// Unlike Unity, which throws an ArgumentException when the scene is not loaded, this stub
        /// returns the root objects of whatever scene data the handle holds, so an unloaded or
        /// invalid scene gives an array rather than an error.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return Host.objects.Where(o => o.sceneData == d && o.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void ClearHandlers() { sceneLoaded = null; }

        public static int sceneCount { get { return Host.loadedScenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(Host.loadedScenes[index]); }
        public static Scene GetSceneByName(string name)
        {
            return new Scene(Host.loadedScenes.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)));
        }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var index = Host.BuildIndexOf(sceneName);
            if (index < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
            Host.RequestLoad(index, mode);
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Host.RequestLoad(sceneBuildIndex, mode); }
        public static bool UnloadScene(Scene scene) { if (!scene.isLoaded) return false; Host.UnloadScene(scene.data); return true; }
    }
}
