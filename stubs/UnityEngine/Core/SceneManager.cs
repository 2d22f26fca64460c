// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): a load destroys the roots not kept and runs the host's builder (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the current frame, or at once outside a frame (after pending destroys).</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
            return new AsyncOperation { isDone = true };
        }
    }
}
