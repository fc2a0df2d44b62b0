// Stand-in for UnityEngine.SceneManagement (not Unity's code): scenes are build indexes the host builds through Engine.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static int activeIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };

        // Loads at the end of the frame, as Unity does.
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}
