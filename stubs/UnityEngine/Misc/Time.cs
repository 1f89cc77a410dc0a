// Stand-in for Unity's Time (UnityEngine): the frame loop's clock.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float time
		{
			get { return Engine.time; }
		}

		public static float deltaTime
		{
			get { return Engine.deltaTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return Engine.realtimeSinceStartup; }
		}
	}
}
