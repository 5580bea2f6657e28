// Stand-in for Unity's Debug: the log goes to standard output with its level.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Fixed at false in this stub; Unity gives true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		private static void vWrite(string level, object message)
		{
			Console.Out.WriteLine("[" + level + "] " + (message != null ? message.ToString() : "Null"));
		}

		public static void Log(object message) { vWrite("Log", message); }
		public static void Log(object message, Object context) { vWrite("Log", message); }
		public static void LogWarning(object message) { vWrite("Warning", message); }
		public static void LogWarning(object message, Object context) { vWrite("Warning", message); }
		public static void LogError(object message) { vWrite("Error", message); }
		public static void LogError(object message, Object context) { vWrite("Error", message); }
		public static void LogException(Exception exception) { vWrite("Exception", exception); }
	}
}
