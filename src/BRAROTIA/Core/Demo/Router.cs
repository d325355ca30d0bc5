using UnityEngine.SceneManagement;

namespace BRAROTIA.Core.Demo
{
    /// <summary>
    /// Navigation between the library demo screens.
    /// </summary>
    public static class Router
    {
        public const string MainDemoSceneName = "DemoMainScene";

        public static void GoToMainDemoScreen()
        {
            SceneManager.LoadSceneAsync(MainDemoSceneName);
        }
    }
}
