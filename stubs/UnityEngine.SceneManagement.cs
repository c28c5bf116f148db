// Stand-in for Unity's UnityEngine.SceneManagement: scenes are the project's build settings (src/Scenes),
// registered through EngineHost.RegisterBuildSettings; a load takes effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name => "Scene" + buildIndex;
        public bool isLoaded => buildIndex >= 0;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static int sceneCount => Engine.activeScene >= 0 ? 1 : 0;
        public static int sceneCountInBuildSettings => Engine.buildSettings.Count;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
    }
}
