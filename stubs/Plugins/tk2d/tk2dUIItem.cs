// Stand-in for 2D Toolkit: tk2dUIItem (a pressable UI item: events and SendMessage calls on down, up, click and release).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = string.Empty;
	public string SendMessageOnUpMethodName = string.Empty;
	public string SendMessageOnClickMethodName = string.Empty;
	public string SendMessageOnReleaseMethodName = string.Empty;
	// Used by the editor's collider fitting: transforms left out of, and added to, the item's bounds.
	public Transform[] editorIgnoreBounds = new Transform[0];
	public Transform[] editorExtraBounds = new Transform[0];

	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	private bool isPressed;

	public bool IsPressed
	{
		get { return isPressed; }
	}

	// Stand-in only: what a touch that goes down and up on the item does (down, up, click, release).
	// False, and nothing happens, when the item is disabled or its object inactive.
	public bool SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return false;
		}
		Press();
		Release(true);
		return true;
	}

	internal void Press()
	{
		isPressed = true;
		if (OnDownUIItem != null)
		{
			OnDownUIItem(this);
		}
		Send(SendMessageOnDownMethodName);
	}

	// The pointer left the item while pressed: it goes up without a click.
	internal void Exit()
	{
		if (isPressed)
		{
			isPressed = false;
			Send(SendMessageOnUpMethodName);
		}
	}

	internal void Release(bool overItem)
	{
		if (isPressed)
		{
			isPressed = false;
			Send(SendMessageOnUpMethodName);
			if (overItem)
			{
				if (OnClickUIItem != null)
				{
					OnClickUIItem(this);
				}
				tk2dUIToggleControl.ItemClicked(this);
				Send(SendMessageOnClickMethodName);
			}
		}
		if (OnReleaseUIItem != null)
		{
			OnReleaseUIItem(this);
		}
		Send(SendMessageOnReleaseMethodName);
	}

	private void Send(string methodName)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
		{
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Awake()
	{
		// The manager that feeds items their touches exists as soon as there is an item.
		tk2dUIManager manager = tk2dUIManager.Instance;
	}

	private void OnDisable()
	{
		isPressed = false;
	}
}
