// Stand-in for Unity's QualitySettings and Graphics (UnityEngine): a quality level kept as a number; drawing does nothing.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static int level;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			level = index;
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
		{
		}
	}
}
