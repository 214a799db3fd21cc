// Stand-in for the engine's SceneManager: a scene is a builder registered with the stand-in under the scene's name.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }

        public static void LoadScene(string sceneName)
        {
            if (!Engine.HasScene(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return; }
            // Outside a frame this loads the scene at once, unlike Unity, which finishes the load
            // in the next frame.
            Engine.RequestLoad(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.HasScene(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return null; }
            var op = new AsyncOperation();
            Engine.RequestLoad(sceneName, op);
            return op;
        }
    }
}
