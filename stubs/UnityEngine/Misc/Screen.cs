// Stand-in for Unity's Screen and Resolution (UnityEngine): a 1024x768 screen unless SetResolution changes it.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		static int widthValue = 1024, heightValue = 768;

		public static int width
		{
			get { return widthValue; }
		}

		public static int height
		{
			get { return heightValue; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = widthValue, height = heightValue }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			widthValue = width;
			heightValue = height;
		}
	}
}
