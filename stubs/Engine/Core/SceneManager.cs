// Stand-in for UnityEngine.SceneManagement.SceneManager (headless player): scenes are builders registered with the loop.
namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        // Destroys what is not kept with DontDestroyOnLoad, then runs the scene's builder;
        // during a frame this happens at the frame's end.
        public static void LoadScene(int sceneBuildIndex)
        {
            Headless.EngineLoop.RequestScene(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Headless.EngineLoop.RequestScene(sceneName);
        }
    }
}
