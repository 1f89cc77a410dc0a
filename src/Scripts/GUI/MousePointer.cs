using UnityEngine;

public class MousePointer : MonoBehaviour
{
	public enum states { normal, drag, combat }

	public static bool setBackToDefault;

	private static Texture2D[] cursors;
	private static int current = -1;
	private static MousePointer instance;

	public static void Init()
	{
		if (instance != null)
		{
			return;
		}
		string[] names = System.Enum.GetNames(typeof(states));
		cursors = new Texture2D[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			cursors[i] = LoadAsset.ModLoadTexture("Graphics/UI/Cursors/cursor_" + names[i] + ".png", false, false);
		}
		GameObject obj = new GameObject("MousePointer");
		DontDestroyOnLoad(obj);
		instance = obj.AddComponent<MousePointer>();
		Set((int)states.normal);
	}

	public static void Set(int state)
	{
		setBackToDefault = false;
		if (state == current || cursors == null)
		{
			return;
		}
		current = state;
		Cursor.SetCursor(cursors[state], state == (int)states.normal ? Vector2.zero : new Vector2(cursors[state].width / 2, cursors[state].height / 2), Settings.hardwareCursor ? CursorMode.Auto : CursorMode.ForceSoftware);
	}

	void LateUpdate()
	{
		if (setBackToDefault)
		{
			Set((int)states.normal);
		}
		setBackToDefault = true;
	}
}
