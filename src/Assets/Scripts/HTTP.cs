using UnityEngine;
using System;
using System.IO;
using System.Net;
using LitJson;

public static class HTTP
{
	public const int timeout = 10000;

	public static Stream Get(string url)
	{
		return Get(url, true, true, timeout);
	}

	public static Stream Get(string url, int timeout)
	{
		return Get(url, true, true, timeout);
	}

	public static Stream Get(string url, bool setError)
	{
		return Get(url, setError, true, timeout);
	}

	public static Stream Get(string url, bool setError, bool cookies, int timeout)
	{
		return Request(url, null, setError, cookies, timeout);
	}

	public static Stream Post(string url, byte[] bytes)
	{
		return Request(url, bytes, true, true, timeout);
	}

	static Stream Request(string url, byte[] bytes, bool setError, bool cookies, int timeout)
	{
		try
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Proxy = null;
			request.Timeout = timeout;
			if (cookies)
			{
				request.CookieContainer = App.online.cookieJar;
			}
			if (bytes != null)
			{
				request.Method = "POST";
				request.ContentType = "application/octet-stream";
				request.ContentLength = bytes.Length;
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				MemoryStream stream = new MemoryStream();
				response.GetResponseStream().CopyTo(stream);
				stream.Position = 0;
				return stream;
			}
		}
		catch (Exception e)
		{
			Debug.Log("HTTP request failed: " + url + " " + e.Message);
			if (setError)
			{
				Online.SetError("pbem_error_connection");
			}
			return null;
		}
	}

	public static JsonData StreamToJson(Stream stream)
	{
		if (stream == null)
		{
			return null;
		}
		using (StreamReader reader = new StreamReader(stream))
		{
			return JsonMapper.ToObject(reader.ReadToEnd());
		}
	}
}
