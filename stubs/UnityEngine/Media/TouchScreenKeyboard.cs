// Stand-in for the Unity engine: TouchScreenKeyboard (an on-screen keyboard the player types into through the stand-in-only Current and SimulateType).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}

	public class TouchScreenKeyboard
	{
		public string text;
		public bool active;
		public bool done;
		public bool wasCanceled;

		// Stand-in only: the keyboard opened last (null before any).
		public static TouchScreenKeyboard Current;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			Debug.Log("TouchScreenKeyboard.Open(\"" + text + "\")");
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
			keyboard.text = text ?? string.Empty;
			keyboard.active = true;
			Current = keyboard;
			return keyboard;
		}

		// Stand-in only: sets the text of the open keyboard; done closes it (canceled: closed by back).
		// False when no keyboard is open.
		public static bool SimulateType(string text, bool done, bool canceled = false)
		{
			if (Current == null || !Current.active)
			{
				return false;
			}
			Current.text = text;
			if (done || canceled)
			{
				Current.done = true;
				Current.wasCanceled = canceled;
				Current.active = false;
			}
			return true;
		}
	}
}
