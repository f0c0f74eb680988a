// Stand-in for Unity's Debug: Log prints to standard output, LogWarning and LogError to standard error.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, LogType lacks Assert, log events carry an empty stack trace, and a warning's
	/// context is ignored.
	/// </summary>
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string text = message?.ToString() ?? "Null";
			if (type == LogType.Log)
				Console.Out.WriteLine(text);
			else
				Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + text);
			Application.RaiseLog(text, string.Empty, type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
	}
}
