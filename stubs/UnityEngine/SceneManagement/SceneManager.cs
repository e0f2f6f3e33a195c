// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (Unity is not here): a scene is a blank
// placeholder carrying the script named after it (Placeholders); the old scene's roots go when it loads.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scenes in build order, for the build-index overload.</summary>
        public static string[] BuildScenes { get; set; } = { "SceneMain", "SceneStructure", "SceneGameplay" };

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            operation.completing = () =>
            {
                EngineHost.UnloadScene();
                Placeholders.Create(sceneName, null, false);
            };
            return operation;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(BuildScenes[sceneBuildIndex]);
        }
    }
}
