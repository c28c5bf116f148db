// Stand-in for Unity's UnityEngine.SceneManagement: scenes are the project's build settings (src/Scenes),
// registered through EngineHost.RegisterBuildSettings; a load takes effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.activeScene >= 0 ? 1 : 0;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
