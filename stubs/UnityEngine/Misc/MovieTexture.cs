// Stand-in for Unity's MovieTexture (UnityEngine): a blank texture that plays nothing and always reports stopped.
namespace UnityEngine
{
	public class MovieTexture : Texture
	{
		public bool loop;

		internal MovieTexture(string name)
		{
			this.name = name;
		}

		public void Play()
		{
		}

		public void Pause()
		{
		}

		public void Stop()
		{
		}
	}
}
