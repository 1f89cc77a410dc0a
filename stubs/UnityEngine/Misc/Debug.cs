// Stand-in for Unity's Debug (UnityEngine): writes each message to standard output and hands it to the Application log callback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string tag, string message, string stackTrace, LogType type)
		{
			Console.WriteLine("[" + tag + "] " + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
			Application.LogCallback callback = Application.logCallback;
			if(callback != null)
				callback(message, stackTrace, type);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write("Log", Text(message), "", LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", Text(message), "", LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write("Error", Text(message), Environment.StackTrace, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? Environment.StackTrace, LogType.Exception);
		}
	}
}
