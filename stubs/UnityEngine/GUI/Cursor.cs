// Stand-in for Unity's Cursor (UnityEngine).
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible = true;
	}
}
