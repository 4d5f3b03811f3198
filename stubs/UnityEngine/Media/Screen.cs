// Stand-in for the Unity engine: Screen (size from EngineHost; SetResolution changes it; dpi and fullScreen are plain values).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static float dpi = 160f;
		public static bool fullScreen = true;

		public static int width
		{
			get { return EngineHost.ScreenWidth; }
		}

		public static int height
		{
			get { return EngineHost.ScreenHeight; }
		}

		// The one mode the display has: its current size.
		public static Resolution[] resolutions
		{
			get { return new Resolution[] { new Resolution { width = width, height = height, refreshRate = 60 } }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			EngineHost.ScreenWidth = width;
			EngineHost.ScreenHeight = height;
			fullScreen = fullscreen;
		}
	}
}
