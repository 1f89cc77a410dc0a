// Stand-in for Unity's WWW (UnityEngine): fetches file:// and http(s) URLs synchronously in the constructor; audio and movies come back as blank, stopped clips.
using System;
using System.IO;
using System.Net;

namespace UnityEngine
{
	public class WWW
	{
		readonly string url;
		readonly byte[] data = new byte[0];

		public string error { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					data = File.ReadAllBytes(LocalPath(url));
				else
					using(WebClient client = new WebClient())
						data = client.DownloadData(url);
			}
			catch(Exception e)
			{
				error = e.Message;
			}
		}

		static string LocalPath(string url)
		{
			string path = Uri.UnescapeDataString(url.Substring("file://".Length));
			if(path.Length > 3 && path[0] == '/' && path[2] == ':')
				return path.Substring(1);
			return path.StartsWith("//", StringComparison.Ordinal) ? "/" + path.TrimStart('/') : path;
		}

		public bool isDone
		{
			get { return true; }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		string Name
		{
			get { return Path.GetFileNameWithoutExtension(url.Split('?')[0]); }
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return error == null ? new AudioClip(Name) : null;
		}

		public MovieTexture GetMovieTexture()
		{
			return error == null ? new MovieTexture(Name) : null;
		}
	}
}
