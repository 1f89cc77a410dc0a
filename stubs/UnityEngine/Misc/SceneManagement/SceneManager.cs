// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): loads scenes through the frame loop.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName);
		}
	}
}
