// Stand-in for FingerGestures: TapRecognizer, sends OnTap (or OnDoubleTap when RequiredTaps is 2) after one finger presses and lifts within a short distance and time.
using System.Collections.Generic;
using UnityEngine;

public class TapRecognizer : GestureRecognizer
{
	public int RequiredTaps = 1;
	public float MaxDuration = 1f;            // seconds a press may last
	public float MoveTolerance = 0.5f;        // centimeters a finger may move
	public float MaxDelayBetweenTaps = 0.3f;  // seconds between the taps of a multi-tap

	private readonly TapGesture gesture = new TapGesture();
	private bool tracking;
	private int fingerId;
	private Vector2 startPosition;
	private float startTime;
	private int tapCount;
	private float lastTapTime;
	private Vector2 firstTapPosition;

	protected override string DefaultEventMessageName
	{
		get { return RequiredTaps == 2 ? "OnDoubleTap" : "OnTap"; }
	}

	protected override void Process(List<FingerState> fingers)
	{
		if (!tracking)
		{
			if (fingers.Count == 1 && fingers[0].down && !fingers[0].up)
			{
				tracking = true;
				fingerId = fingers[0].id;
				startPosition = fingers[0].position;
				startTime = Time.time;
			}
			return;
		}

		FingerState finger = null;
		foreach (FingerState f in fingers)
		{
			if (f.id == fingerId)
			{
				finger = f;
			}
			else if (f.down)
			{
				Cancel();
				return;
			}
		}
		if (finger == null || Vector2.Distance(finger.position, startPosition) > ToPixels(MoveTolerance) || Time.time - startTime > MaxDuration)
		{
			Cancel();
			return;
		}
		if (!finger.up)
		{
			return;
		}

		tracking = false;
		if (tapCount > 0 && (Time.time - lastTapTime > MaxDelayBetweenTaps || Vector2.Distance(finger.position, firstTapPosition) > ToPixels(MoveTolerance)))
		{
			tapCount = 0;
		}
		if (tapCount == 0)
		{
			firstTapPosition = finger.position;
		}
		tapCount++;
		lastTapTime = Time.time;
		if (tapCount >= RequiredTaps)
		{
			tapCount = 0;
			gesture.State = GestureRecognitionState.Ended;
			gesture.Position = finger.position;
			gesture.Fingers.Clear();
			gesture.Fingers.Add(new FingerGestures.Finger { Index = finger.id });
			Send(gesture);
		}
	}

	private void Cancel()
	{
		tracking = false;
		tapCount = 0;
	}
}
