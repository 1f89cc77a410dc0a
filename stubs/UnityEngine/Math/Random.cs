// Stand-in for Unity's Random (UnityEngine): Xorshift128 seeded like Unity's InitState; fixed seed 0 at start so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;
		static int s_Seed;

		static Random() { InitState(0); }

		static void InitState(int seed)
		{
			s_Seed = seed;
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		public static int seed { get { return s_Seed; } set { InitState(value); } }

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
			return (int)(min - (long)(Next() % (ulong)((long)min - max)));
		}
	}
}
