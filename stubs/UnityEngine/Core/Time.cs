// Stand-in for the Unity engine: Time (simulated: each EngineHost.Step advances it by a fixed frame step).
namespace UnityEngine
{
	public static class Time
	{
		internal static double clock;          // scaled time since start
		internal static double realClock;      // unscaled time since start
		private static float delta;
		private static int frames;

		public static float timeScale = 1f;

		public static float time
		{
			get { return (float)clock; }
		}

		public static float deltaTime
		{
			get { return delta; }
		}

		public static int frameCount
		{
			get { return frames; }
		}

		internal static void Advance(float frameTime)
		{
			frames++;
			delta = frameTime * timeScale;
			clock += delta;
			realClock += frameTime;
		}

		internal static void Reset()
		{
			clock = 0;
			realClock = 0;
			delta = 0f;
			frames = 0;
			timeScale = 1f;
		}
	}
}
