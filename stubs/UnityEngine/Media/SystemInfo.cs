// Stand-in for the Unity engine: SystemInfo (plain values of an Android phone).
namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class SystemInfo
	{
		public static string operatingSystem = "Android OS 4.4.2 / API-19";
		public static string deviceModel = "Stand-in Phone";
		public static DeviceType deviceType = DeviceType.Handheld;
		public static int systemMemorySize = 2048;
		public static int maxTextureSize = 4096;
	}
}
