// Stand-in for Unity's Debug: each message is one line on standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild = false;

		/// Where the lines go; the host may point it elsewhere.
		public static Action<string> Output = line =>
		{
			lock (Console.Out) Console.WriteLine(line);
		};

		static void Write(string prefix, object message)
		{
			// Line breaks become " | " here, while Unity keeps a message's line breaks; the
			// context overloads drop their object.
			Output(prefix + (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " | "));
		}

		public static void Log(object message) { Write("", message); }

		public static void Log(object message, Object context) { Write("", message); }

		public static void LogWarning(object message) { Write("Warning: ", message); }

		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }

		public static void LogError(object message) { Write("Error: ", message); }

		public static void LogError(object message, Object context) { Write("Error: ", message); }

		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace ?? "";
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + " " + trace.Replace("   at ", "at "));
		}
	}
}
