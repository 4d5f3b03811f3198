// Stand-in for SimpleRNG: Marsaglia's multiply-with-carry generator; "system time" is the simulated time, so runs repeat.
using UnityEngine;

public static class SimpleRNG
{
	private static uint w = 521288629;
	private static uint z = 362436069;

	public static void SetSeedFromSystemTime()
	{
		long ticks = (long)(Time.time * 1000f) + Time.frameCount;
		uint high = (uint)(ticks >> 16);
		uint low = (uint)(ticks % 4294967296L);
		// Zero seeds would make the generator stick at zero.
		w = high != 0 ? high : 521288629;
		z = low != 0 ? low : 362436069;
	}

	// A uniform number in (0, 1).
	public static double GetUniform()
	{
		z = 36969 * (z & 65535) + (z >> 16);
		w = 18000 * (w & 65535) + (w >> 16);
		uint u = (z << 16) + w;
		return (u + 1.0) * 2.328306435454494e-10;
	}
}
