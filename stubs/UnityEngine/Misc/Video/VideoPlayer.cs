// Stand-in for Unity's VideoPlayer (UnityEngine.Video): its clip is blank and ends on the frame after it starts.
using UnityEngine.StandIn;

namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		public bool playOnAwake = true;
		int startFrame = Engine.frameCount;
		bool stopped;

		public bool isPlaying
		{
			get { return playOnAwake && !stopped && Engine.frameCount <= startFrame + 1; }
		}

		public void Stop()
		{
			stopped = true;
		}
	}
}
