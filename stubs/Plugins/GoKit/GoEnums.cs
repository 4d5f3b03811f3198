// Stand-in for GoKit: the ease, loop and state enums (the members the game uses) and the easing curves.
using UnityEngine;

public enum GoEaseType
{
	Linear,
	QuadIn,
	SineOut,
	SineInOut,
	ExpoIn,
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong,
}

public enum GoTweenState
{
	Running,
	Complete,
	Destroyed,
}

internal static class GoEasing
{
	// Maps linear progress t (0..1) to eased progress (0 at t = 0, 1 at t = 1).
	public static float Apply(GoEaseType ease, float t)
	{
		switch (ease)
		{
			case GoEaseType.QuadIn:
				return t * t;
			case GoEaseType.SineOut:
				return Mathf.Sin(t * Mathf.PI * 0.5f);
			case GoEaseType.SineInOut:
				return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case GoEaseType.ExpoIn:
				return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			default:
				return t;
		}
	}
}
