// Stand-in for 2D Toolkit: tk2dUIToggleControl (an on/off switch flipped by a click on its item; shows the on or off object and sends a message).
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIToggleControl : MonoBehaviour
{
	private static readonly List<tk2dUIToggleControl> Enabled = new List<tk2dUIToggleControl>();

	// The item whose click flips the switch; this object's item when unset.
	public tk2dUIItem uiItem;
	public GameObject onStateGO;
	public GameObject offStateGO;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = string.Empty;

	[SerializeField] private bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			isOn = value;
			ShowState();
		}
	}

	// Called by a clicked item: flips the switches it drives and sends their messages.
	internal static void ItemClicked(tk2dUIItem item)
	{
		foreach (tk2dUIToggleControl toggle in Enabled.ToArray())
		{
			tk2dUIItem own = toggle.uiItem != null ? toggle.uiItem : toggle.GetComponent<tk2dUIItem>();
			if (own == item)
			{
				toggle.IsOn = !toggle.IsOn;
				if (toggle.sendMessageTarget != null && !string.IsNullOrEmpty(toggle.SendMessageOnToggleMethodName))
				{
					toggle.sendMessageTarget.SendMessage(toggle.SendMessageOnToggleMethodName, toggle, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	private void ShowState()
	{
		if (onStateGO != null)
		{
			onStateGO.SetActive(isOn);
		}
		if (offStateGO != null)
		{
			offStateGO.SetActive(!isOn);
		}
	}

	private void OnEnable()
	{
		Enabled.Add(this);
		ShowState();
	}

	private void OnDisable()
	{
		Enabled.Remove(this);
	}
}
