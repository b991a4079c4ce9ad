// Stand-in for the Unity engine, not the engine: scene loading through EngineHost's build scenes.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>
    /// A load acts at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => EngineHost.activeScene;
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(sceneName);
    }
}
