// Stand-in for FingerGestures: the gesture objects sent with OnTap/OnDoubleTap/OnDrag/OnPinch, and their state.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState
{
	Ready,
	Started,
	InProgress,
	Ended,
}

public class Gesture
{
	public GestureRecognitionState State { get; internal set; }
	// Screen position (pixels) of the gesture's finger, or the middle of its fingers.
	public Vector2 Position { get; internal set; }
	public List<FingerGestures.Finger> Fingers { get; } = new List<FingerGestures.Finger>();
}

public class TapGesture : Gesture
{
}

public class DragGesture : Gesture
{
	// Movement in pixels since the previous drag event.
	public Vector2 DeltaMove { get; internal set; }
}

public class PinchGesture : Gesture
{
	// Change in pixels of the distance between the two fingers since the previous pinch event.
	public float Delta { get; internal set; }
}
