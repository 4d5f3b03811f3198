// Stand-in for this project's Keytk2dUITextInput (a tk2d text field typed through the on-screen keyboard; isKey keeps letters and digits only).
using System.Text;
using UnityEngine;

public class Keytk2dUITextInput : MonoBehaviour
{
	// Shows the text when set.
	public tk2dTextMesh inputLabel;
	public bool isKey;
	public bool isName;
	public bool isSelected;

	[SerializeField] private string text = string.Empty;
	private TouchScreenKeyboard keyboard;

	public string Text
	{
		get { return text; }
		set
		{
			text = Filter(value ?? string.Empty);
			if (inputLabel != null)
			{
				inputLabel.text = text;
				inputLabel.Commit();
			}
		}
	}

	// Selects the field and opens the keyboard on its text (an open keyboard is kept).
	public void SetFocus()
	{
		isSelected = true;
		if (keyboard == null || !keyboard.active)
		{
			keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
		}
	}

	private string Filter(string value)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in value)
		{
			if (isKey ? char.IsLetterOrDigit(c) : !char.IsControl(c))
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}

	private void Update()
	{
		if (!isSelected || keyboard == null)
		{
			return;
		}
		if (!keyboard.wasCanceled && keyboard.text != text)
		{
			Text = keyboard.text;
		}
		if (keyboard.done)
		{
			isSelected = false;
			keyboard = null;
		}
	}

	private void OnDisable()
	{
		isSelected = false;
	}
}
