// Stand-in for UnityEngine.SceneManagement: LoadScene defers to the end of the frame and builds the scene through the builder the host registered.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
    }
}
