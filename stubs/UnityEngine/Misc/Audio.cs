// Stand-in for Unity's audio (UnityEngine): clips hold no samples and sources play nothing, so they always report stopped.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal AudioClip(string name)
		{
			this.name = name;
		}

		public float length
		{
			get { return 0f; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool ignoreListenerVolume;
		public float time;

		public bool isPlaying
		{
			get { return false; }
		}

		public void Play()
		{
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void Stop()
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
