// Stand-in for the Unity engine: Debug (log lines to the console, passed on to Application's log callback).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		private static bool inCallback;

		/// <summary>
		/// Log and LogError pass an empty stack trace, and context, which Unity's editor uses to
		/// highlight an object, is ignored.
		/// </summary>
		public static void Log(object message, Object context = null)
		{
			Write(LogType.Log, Convert.ToString(message), "");
		}

		public static void LogError(object message, Object context = null)
		{
			Write(LogType.Error, Convert.ToString(message), "");
		}

		public static void LogException(Exception exception, Object context = null)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		private static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			string line = prefix + message + (stackTrace.Length > 0 ? " at " + stackTrace.Trim() : "");
			Console.WriteLine(line.Replace("\r", "").Replace("\n", " | "));
			Application.LogCallback callback = Application.logCallback;
			if (callback != null && !inCallback)
			{
				inCallback = true;
				try
				{
					callback(message, stackTrace, type);
				}
				finally
				{
					inCallback = false;
				}
			}
		}
	}
}
