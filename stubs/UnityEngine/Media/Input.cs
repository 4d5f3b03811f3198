// Stand-in for the Unity engine: Input (mouse, touches and keys, fed between frames by the player through the stand-in-only Set*/PressKey/NextFrame).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static Vector3 mouse;
		private static readonly bool[] buttonHeld = new bool[3];
		private static readonly bool[] buttonDown = new bool[3];
		private static readonly bool[] buttonUp = new bool[3];
		private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		private static List<Touch> currentTouches = new List<Touch>();

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < 3 && buttonHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < 3 && buttonDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < 3 && buttonUp[button];
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static int touchCount
		{
			get { return currentTouches.Count; }
		}

		public static Touch[] touches
		{
			get { return currentTouches.ToArray(); }
		}

		public static Touch GetTouch(int index)
		{
			return currentTouches[index];
		}

		// Forgets this frame's presses and releases, so later readers in the frame see none.
		public static void ResetInputAxes()
		{
			for (int i = 0; i < 3; i++)
			{
				buttonDown[i] = false;
				buttonUp[i] = false;
			}
			keysHeld.Clear();
			keysDown.Clear();
			keysUp.Clear();
		}

		// Stand-in only: moves the mouse to a screen point (pixels, 0,0 bottom-left).
		public static void SetMousePosition(Vector3 screenPos)
		{
			mouse = screenPos;
		}

		// Stand-in only: presses or releases a mouse button; the change shows as Down/Up in the next frame.
		public static void SetMouseButton(int button, bool held)
		{
			if (buttonHeld[button] == held)
			{
				return;
			}
			buttonHeld[button] = held;
			if (held)
			{
				buttonDown[button] = true;
			}
			else
			{
				buttonUp[button] = true;
			}
		}

		// Stand-in only: the key is down (GetKeyDown, GetKey) in the next frame and up (GetKeyUp) in the frame after.
		public static void PressKey(KeyCode key)
		{
			keysHeld.Add(key);
			keysDown.Add(key);
		}

		// Stand-in only: the touches of the next frame.
		public static void SetTouches(params Touch[] newTouches)
		{
			currentTouches = new List<Touch>(newTouches);
		}

		// Stand-in only, called at the end of each frame: clears Down/Up, releases pressed keys, ages touches
		// (ended ones go, began and moved ones become stationary with no delta).
		public static void NextFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				buttonDown[i] = false;
				buttonUp[i] = false;
			}
			keysUp.Clear();
			foreach (KeyCode key in keysDown)
			{
				keysHeld.Remove(key);
				keysUp.Add(key);
			}
			keysDown.Clear();
			List<Touch> aged = new List<Touch>();
			foreach (Touch touch in currentTouches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					continue;
				}
				Touch next = touch;
				next.phase = TouchPhase.Stationary;
				next.deltaPosition = Vector2.zero;
				aged.Add(next);
			}
			currentTouches = aged;
		}
	}
}
