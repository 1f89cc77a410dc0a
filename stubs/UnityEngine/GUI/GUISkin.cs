// Stand-in for Unity's GUISkin and GUISettings (UnityEngine): the styles GUI.skin hands out.
namespace UnityEngine
{
	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle();
		public GUIStyle horizontalScrollbarThumb = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUISettings settings = new GUISettings();
	}

	public class GUISettings
	{
		public Color cursorColor = Color.white;
		public float cursorFlashSpeed = -1f;
		public Color selectionColor = new Color(0.5f, 0.5f, 1f);
	}
}
