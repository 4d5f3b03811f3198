// Stand-in for 2D Toolkit: tk2dUIScrollbar (a 0..1 value set in code or by dragging along the bar; OnScroll event and message).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIScrollbar : MonoBehaviour
{
	public enum Axes
	{
		XAxis,
		YAxis
	}

	internal static readonly List<tk2dUIScrollbar> Enabled = new List<tk2dUIScrollbar>();

	public Axes scrollAxes = Axes.XAxis;
	// Pressing or dragging on either item puts the value at the pointer along the bar.
	public tk2dUIItem barUIItem;
	public tk2dUIItem thumbBtn;
	// The knob: moved to value * scrollBarLength along the axis (downwards for YAxis).
	public Transform thumbTransform;
	public float scrollBarLength;
	public GameObject sendMessageTarget;
	public string SendMessageOnScrollMethodName = string.Empty;
	// Added by this project: the step of one mouse-wheel notch as a fraction of the content (callers set it per list).
	public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;

	public event Action<tk2dUIScrollbar> OnScroll;

	[SerializeField] private float percent;

	// Setting it (clamped to 0..1) moves the knob and the list it scrolls, and fires OnScroll and the message.
	public float Value
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp01(value);
			if (thumbTransform != null)
			{
				Vector3 p = thumbTransform.localPosition;
				if (scrollAxes == Axes.XAxis)
				{
					p.x = percent * scrollBarLength;
				}
				else
				{
					p.y = -percent * scrollBarLength;
				}
				thumbTransform.localPosition = p;
			}
			foreach (tk2dUIScrollableArea area in tk2dUIScrollableArea.Enabled.ToArray())
			{
				if (area.scrollBar == this)
				{
					area.Value = percent;
				}
			}
			if (OnScroll != null)
			{
				OnScroll(this);
			}
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
			{
				sendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	internal void SetValueFromPoint(Vector3 world)
	{
		if (scrollBarLength <= 0f)
		{
			return;
		}
		Vector3 local = transform.InverseTransformPoint(world);
		Value = (scrollAxes == Axes.XAxis ? local.x : -local.y) / scrollBarLength;
	}

	private void OnEnable()
	{
		Enabled.Add(this);
	}

	private void OnDisable()
	{
		Enabled.Remove(this);
	}
}
