// Stand-in for FingerGestures: GestureRecognizer, the base component that reads the fingers from UnityEngine.Input each frame and sends its gesture message to its GameObject.
using System.Collections.Generic;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
	// One finger as seen this frame.
	protected class FingerState
	{
		public int id;
		public Vector2 position;
		public bool down;   // pressed this frame
		public bool up;     // lifted this frame (position is where it was lifted)
	}

	// Name of the method called on the behaviours of this GameObject; empty: the recognizer's default.
	public string EventMessageName = string.Empty;

	private readonly Dictionary<int, Vector2> held = new Dictionary<int, Vector2>();
	private readonly List<FingerState> fingers = new List<FingerState>();

	protected abstract string DefaultEventMessageName { get; }

	// Called each frame with the fingers, the ones lifted this frame included (last).
	protected abstract void Process(List<FingerState> fingers);

	// Touches when there are any; otherwise the left mouse button as finger 0, on platforms
	// where FingerGestures reads the mouse (not on phones, where the mouse only mirrors touches).
	private void ReadFingers()
	{
		fingers.Clear();
		HashSet<int> seen = new HashSet<int>();
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				if (ended && !held.ContainsKey(touch.fingerId))
				{
					continue;
				}
				Add(seen, touch.fingerId, touch.position, ended);
			}
		}
		else if (UsesMouse() && Input.GetMouseButton(0))
		{
			Add(seen, 0, new Vector2(Input.mousePosition.x, Input.mousePosition.y), false);
		}
		foreach (KeyValuePair<int, Vector2> pair in new List<KeyValuePair<int, Vector2>>(held))
		{
			if (!seen.Contains(pair.Key))
			{
				fingers.Add(new FingerState { id = pair.Key, position = pair.Value, up = true });
				held.Remove(pair.Key);
			}
		}
	}

	private void Add(HashSet<int> seen, int id, Vector2 position, bool ended)
	{
		seen.Add(id);
		FingerState f = new FingerState { id = id, position = position, down = !held.ContainsKey(id), up = ended };
		if (ended)
		{
			held.Remove(id);
		}
		else
		{
			held[id] = position;
		}
		fingers.Add(f);
	}

	private static bool UsesMouse()
	{
		return Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;
	}

	protected void Send(Gesture gesture)
	{
		gameObject.SendMessage(string.IsNullOrEmpty(EventMessageName) ? DefaultEventMessageName : EventMessageName, gesture);
	}

	protected static float ToPixels(float centimeters)
	{
		return FingerGestures.Convert(centimeters, DistanceUnit.Centimeters, DistanceUnit.Pixels);
	}

	protected void Update()
	{
		ReadFingers();
		Process(fingers);
	}
}
