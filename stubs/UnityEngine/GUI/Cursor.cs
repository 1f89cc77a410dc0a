// Stand-in for Unity's Cursor (UnityEngine).
namespace UnityEngine
{
	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static bool visible = true;
		public static Texture2D texture;
		public static Vector2 hotspot;
		public static CursorMode mode;

		public static void SetCursor(Texture2D setTexture, Vector2 setHotspot, CursorMode setMode)
		{
			texture = setTexture;
			hotspot = setHotspot;
			mode = setMode;
		}
	}
}
