// Stand-in for the Unity engine: Application (level loading, paths, platform and network reachability from EngineHost, OpenURL/Quit, log callback).
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;
		internal static string levelName = "";

		public static string loadedLevelName
		{
			get { return levelName; }
		}

		// The level is loaded at the end of the frame (EngineHost.Step); the operation is done then.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation(false);
			EngineHost.pendingLevel = levelName;
			EngineHost.pendingLevelOperation = op;
			return op;
		}

		public static string persistentDataPath
		{
			get { return Folder(EngineHost.PersistentDataPath); }
		}

		public static string dataPath
		{
			get { return Folder(EngineHost.DataPath); }
		}

		private static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		public static RuntimePlatform platform
		{
			get { return EngineHost.Platform; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static NetworkReachability internetReachability
		{
			get { return EngineHost.Reachability; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static string unityVersion
		{
			get { return "4.6.9f1"; }
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
		}

		public static void ExternalEval(string script)
		{
			Debug.Log("Application.ExternalEval: " + script);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		// Sends OnApplicationQuit to the behaviours, then tells the host to stop.
		public static void Quit()
		{
			EngineHost.SendToAll("OnApplicationQuit", null);
			EngineHost.QuitRequested = true;
		}
	}
}
