// Stand-in for Unity's engine: UnityEngine.SceneManagement, handing on to the scenes the host registered.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
	}
}
