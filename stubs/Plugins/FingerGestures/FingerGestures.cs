// Stand-in for FingerGestures: the static FingerGestures class (screen DPI, unit conversion, the Finger type).
using UnityEngine;

public enum DistanceUnit
{
	Pixels,
	Inches,
	Centimeters,
}

public static class FingerGestures
{
	public class Finger
	{
		public int Index { get; internal set; }
	}

	// Dots per inch of the simulated screen (Android's baseline density).
	public static float ScreenDPI = 160f;

	public static float Convert(float distance, DistanceUnit fromUnit, DistanceUnit toUnit)
	{
		float inches = fromUnit == DistanceUnit.Pixels ? distance / ScreenDPI
			: fromUnit == DistanceUnit.Centimeters ? distance / 2.54f : distance;
		return toUnit == DistanceUnit.Pixels ? inches * ScreenDPI
			: toUnit == DistanceUnit.Centimeters ? inches * 2.54f : inches;
	}
}
