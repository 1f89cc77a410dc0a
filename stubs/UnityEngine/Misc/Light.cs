// Stand-in for Unity's Light and Projector (UnityEngine): they light and project nothing, but keep their settings.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public class Projector : Behaviour
	{
		public int ignoreLayers;
		public Material material;
	}
}
