using System.IO;
using System.Net;

public class Downloader
{
	public delegate void FinishedFunc(Stream stream);

	public void Start(string url, FinishedFunc finished)
	{
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
		request.Proxy = null;
		request.CookieContainer = App.online.cookieJar;
		using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
		{
			Stream responseStream = response.GetResponseStream();
			MemoryStream stream = new MemoryStream();
			byte[] buffer = new byte[8192];
			int read;
			while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				stream.Write(buffer, 0, read);
				if (response.ContentLength > 0)
				{
					GeneralUI.menuUI.pbemPanel.connectingPanel.SetProgress((int)(stream.Length * 100 / response.ContentLength));
				}
			}
			stream.Position = 0;
			finished(stream);
		}
	}
}
