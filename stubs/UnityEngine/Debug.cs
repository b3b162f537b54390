// Stand-in for the Unity engine: Debug (logging to the console, and to EngineHost.LogHandler) and LogType.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Logs reach the console and host handler; isDebugBuild is fixed false, unlike Unity's
	/// development builds.
	/// </summary>
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		static void Write(LogType type, object message)
		{
			var text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
			EngineHost.LogHandler?.Invoke(type, text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
	}
}
