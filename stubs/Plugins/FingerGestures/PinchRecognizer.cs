// Stand-in for FingerGestures: PinchRecognizer, sends OnPinch (Started, InProgress, Ended) while two fingers change their distance.
using System.Collections.Generic;
using UnityEngine;

public class PinchRecognizer : GestureRecognizer
{
	public float MinDistance = 0.25f;  // centimeters the gap must change before a pinch starts

	private enum Phase { None, Pressed, Pinching }

	private readonly PinchGesture gesture = new PinchGesture();
	private Phase phase;
	private int firstId;
	private int secondId;
	private float startGap;
	private float lastGap;

	protected override string DefaultEventMessageName
	{
		get { return "OnPinch"; }
	}

	protected override void Process(List<FingerState> fingers)
	{
		if (phase == Phase.None)
		{
			List<FingerState> active = fingers.FindAll(f => !f.up);
			if (active.Count >= 2)
			{
				phase = Phase.Pressed;
				firstId = active[0].id;
				secondId = active[1].id;
				startGap = Vector2.Distance(active[0].position, active[1].position);
			}
			return;
		}

		FingerState a = fingers.Find(f => f.id == firstId);
		FingerState b = fingers.Find(f => f.id == secondId);
		bool lifted = a == null || b == null || a.up || b.up;
		if (phase == Phase.Pressed)
		{
			if (lifted)
			{
				phase = Phase.None;
				return;
			}
			float gap = Vector2.Distance(a.position, b.position);
			if (Mathf.Abs(gap - startGap) > ToPixels(MinDistance))
			{
				phase = Phase.Pinching;
				lastGap = startGap;
				Send(GestureRecognitionState.Started, a, b, 0f);
				Send(GestureRecognitionState.InProgress, a, b, gap - lastGap);
				lastGap = gap;
			}
			return;
		}

		if (lifted)
		{
			phase = Phase.None;
			Send(GestureRecognitionState.Ended, a, b, 0f);
			return;
		}
		float current = Vector2.Distance(a.position, b.position);
		if (current != lastGap)
		{
			Send(GestureRecognitionState.InProgress, a, b, current - lastGap);
			lastGap = current;
		}
	}

	private void Send(GestureRecognitionState state, FingerState a, FingerState b, float delta)
	{
		gesture.State = state;
		if (a != null && b != null)
		{
			gesture.Position = (a.position + b.position) * 0.5f;
		}
		gesture.Delta = delta;
		gesture.Fingers.Clear();
		gesture.Fingers.Add(new FingerGestures.Finger { Index = firstId });
		gesture.Fingers.Add(new FingerGestures.Finger { Index = secondId });
		Send(gesture);
	}
}
