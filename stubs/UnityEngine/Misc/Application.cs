// Stand-in for Unity's Application (UnityEngine): paths from the start's data and docs folders, scenes loaded through the frame loop, a Linux player outside the editor.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static bool runInBackground;
		public static int targetFrameRate = -1;

		public static string dataPath
		{
			get { return Engine.dataPath; }
		}

		public static string persistentDataPath
		{
			get { return Engine.docsPath; }
		}

		public static string streamingAssetsPath
		{
			get { return Engine.dataPath + "/StreamingAssets"; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static void LoadLevel(string name)
		{
			Engine.LoadScene(name);
		}

		public static void Quit()
		{
			Engine.Quit();
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("[OpenURL] " + url);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}
	}
}
