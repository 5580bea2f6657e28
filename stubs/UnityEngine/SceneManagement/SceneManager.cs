// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: there are no scene files here,
// so loading a scene loads nothing; it logs the name and is done at once.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			Debug.Log("SceneManager.LoadSceneAsync: " + sceneName + " (no scene files here: nothing loaded)");
			return new AsyncOperation(true);
		}
	}
}
