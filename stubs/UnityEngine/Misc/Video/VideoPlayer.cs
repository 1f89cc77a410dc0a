// Stand-in for Unity's VideoPlayer (UnityEngine.Video): plays nothing and always reports stopped.
namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		public bool isPlaying
		{
			get { return false; }
		}

		public void Stop()
		{
		}
	}
}
