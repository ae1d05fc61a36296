// Stand-in for UnityEngine.Debug (no engine here): logs go to stdout, one line a message (an exception with its stack); warnings start "Warning: ", errors "Error: ".
using System;

namespace UnityEngine
{
	public class Debug
	{
		static string text(object message) { return message is null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.Out.WriteLine(text(message)); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + text(message)); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + text(message)); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogException(Exception exception) { LogError(exception); }
	}
}
