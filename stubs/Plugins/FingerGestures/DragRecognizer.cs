// Stand-in for FingerGestures: DragRecognizer, sends OnDrag (Started, InProgress, Ended) while one finger moves past a small threshold.
using System.Collections.Generic;
using UnityEngine;

public class DragRecognizer : GestureRecognizer
{
	public float MoveTolerance = 0.25f;  // centimeters before a press becomes a drag

	private enum Phase { None, Pressed, Dragging, Blocked }

	private readonly DragGesture gesture = new DragGesture();
	private Phase phase;
	private int fingerId;
	private Vector2 startPosition;
	private Vector2 lastPosition;

	protected override string DefaultEventMessageName
	{
		get { return "OnDrag"; }
	}

	protected override void Process(List<FingerState> fingers)
	{
		FingerState finger = null;
		int others = 0;
		foreach (FingerState f in fingers)
		{
			if (f.id == fingerId)
			{
				finger = f;
			}
			else if (!f.up)
			{
				others++;
			}
		}

		switch (phase)
		{
			case Phase.None:
				if (fingers.Count == 1 && fingers[0].down && !fingers[0].up)
				{
					phase = Phase.Pressed;
					fingerId = fingers[0].id;
					startPosition = fingers[0].position;
				}
				break;
			case Phase.Pressed:
				if (finger == null || finger.up)
				{
					phase = others > 0 ? Phase.Blocked : Phase.None;
				}
				else if (others > 0)
				{
					phase = Phase.Blocked;
				}
				else if (Vector2.Distance(finger.position, startPosition) > ToPixels(MoveTolerance))
				{
					phase = Phase.Dragging;
					lastPosition = startPosition;
					Send(GestureRecognitionState.Started, startPosition, Vector2.zero);
					Move(finger.position);
				}
				break;
			case Phase.Dragging:
				if (finger == null || finger.up || others > 0)
				{
					Vector2 end = finger != null ? finger.position : lastPosition;
					phase = others > 0 ? Phase.Blocked : Phase.None;
					Send(GestureRecognitionState.Ended, end, end - lastPosition);
				}
				else if (finger.position != lastPosition)
				{
					Move(finger.position);
				}
				break;
			case Phase.Blocked:
				if (others == 0 && (finger == null || finger.up))
				{
					phase = Phase.None;
				}
				break;
		}
	}

	private void Move(Vector2 position)
	{
		Send(GestureRecognitionState.InProgress, position, position - lastPosition);
		lastPosition = position;
	}

	private void Send(GestureRecognitionState state, Vector2 position, Vector2 deltaMove)
	{
		gesture.State = state;
		gesture.Position = position;
		gesture.DeltaMove = deltaMove;
		gesture.Fingers.Clear();
		gesture.Fingers.Add(new FingerGestures.Finger { Index = fingerId });
		Send(gesture);
	}
}
