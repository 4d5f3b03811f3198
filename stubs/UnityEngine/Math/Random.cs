// Stand-in for the Unity engine: Random (deterministic: a System.Random seeded with 0).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random generator = new System.Random(0);

		// In [0, 1], both ends included.
		public static float value
		{
			get { return generator.Next(0x1000001) / 16777216f; }
		}

		// max is excluded; equal bounds give min; min > max gives a value in (max, min].
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)generator.NextInt64(min, max);
			}
			if (min > max)
			{
				return (int)(min - generator.NextInt64((long)min - max));
			}
			return min;
		}

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
