// Stand-in for Unity's ParticleSystem (UnityEngine): keeps its start settings and emits nothing, so it never holds particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startSpeed = 5f;
		public Color startColor = Color.white;
		public float startRotation;
		public float emissionRate = 10f;
		public bool enableEmission = true;

		public int particleCount
		{
			get { return 0; }
		}
	}
}
