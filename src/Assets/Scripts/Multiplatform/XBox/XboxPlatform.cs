/*
 * A singleton component that destroys every GameObject except one named XBoxPlatform, then loads
 * the XboxInit scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class XboxPlatform : SingletonComponent<XboxPlatform>
{			
	public void ClearAllGame()
	{
		GameObject[] array = FindObjectsOfType<GameObject>();
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			// The null check skips objects that Unity already destroyed earlier in this loop as
			// children of a destroyed parent.
			if (gameObject != null && gameObject.name != "XBoxPlatform")
			{
				DestroyImmediate(gameObject);
			}
		}
		Debug.LogError("Started loading XboxInit...");
		SceneManager.LoadScene("XboxInit");
	}
}
