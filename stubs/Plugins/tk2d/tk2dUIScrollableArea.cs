// Stand-in for 2D Toolkit: tk2dUIScrollableArea (a list whose content container slides along one axis by Value, by its scrollbar or by a swipe).
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes
	{
		XAxis,
		YAxis
	}

	// A swipe that moves this far (local units) along the axis, more than across it, scrolls the list.
	private const float SwipeThreshold = 10f;

	internal static readonly List<tk2dUIScrollableArea> Enabled = new List<tk2dUIScrollableArea>();

	// Added by this project: the list being swiped by the current touch (cleared when the touch ends).
	public static tk2dUIScrollableArea ActiveSwipeList;

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	public tk2dUIScrollbar scrollBar;
	// Presses on it (as on any item inside the area) can start a swipe.
	public tk2dUIItem backgroundUIItem;
	public GameObject sendMessageTarget;
	public string SendMessageOnScrollMethodName = string.Empty;
	// Added by this project: active children of the content container in scroll order (SortChildrenList fills it).
	public List<Transform> SortedChildren = new List<Transform>();

	[SerializeField] private float contentLength;
	[SerializeField] private float visibleAreaLength = 1f;
	[SerializeField] private float percent;
	private bool tracking;
	private bool swiping;
	private Vector3 pressLocal;
	private float valueAtClaim;
	private float alongAtClaim;

	public float ContentLength
	{
		get { return contentLength; }
		set
		{
			contentLength = value;
			LengthsChanged();
		}
	}

	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set
		{
			visibleAreaLength = value;
			LengthsChanged();
		}
	}

	// 0 shows the start of the content, 1 its end.
	public float Value
	{
		get { return percent; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == percent)
			{
				return;
			}
			percent = v;
			PlaceContent();
			if (scrollBar != null && scrollBar.Value != percent)
			{
				scrollBar.Value = percent;
			}
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
			{
				sendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// Added by this project: ends the current swipe; the list stays where it is.
	public void StopScrolling()
	{
		tracking = false;
		swiping = false;
		if (ActiveSwipeList == this)
		{
			ActiveSwipeList = null;
		}
	}

	// Added by this project: brings the scrollbar to the list's value and shows it only when the content is longer than the view.
	public void UpdateScrollbarPosition()
	{
		UpdateScrollbarActiveState();
		if (scrollBar != null && scrollBar.Value != percent)
		{
			scrollBar.Value = percent;
		}
	}

	// Added by this project: lists the content container's active children, first in scroll order first.
	public void SortChildrenList()
	{
		SortedChildren.Clear();
		if (contentContainer == null)
		{
			return;
		}
		Transform content = contentContainer.transform;
		for (int i = 0; i < content.childCount; i++)
		{
			Transform child = content.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				SortedChildren.Add(child);
			}
		}
		SortedChildren.Sort((a, b) => Offset(a).CompareTo(Offset(b)));
	}

	// Added by this project: scrolls so the item (an index into SortedChildren) starts at the start of the view, as far as the content allows.
	public void SnapScrollToItem(int index)
	{
		if (index < 0 || index >= SortedChildren.Count)
		{
			return;
		}
		float range = contentLength - visibleAreaLength;
		Value = range > 0f ? Offset(SortedChildren[index]) / range : 0f;
	}

	public void SnapScrollToFirstItem()
	{
		SnapScrollToItem(0);
	}

	// Distance of a content child from the content's start along the scroll direction.
	private float Offset(Transform child)
	{
		return scrollAxes == Axes.XAxis ? child.localPosition.x : -child.localPosition.y;
	}

	private void LengthsChanged()
	{
		PlaceContent();
		UpdateScrollbarActiveState();
	}

	private void UpdateScrollbarActiveState()
	{
		bool needed = contentLength > visibleAreaLength;
		if (scrollBar != null && scrollBar.gameObject.activeSelf != needed)
		{
			scrollBar.gameObject.SetActive(needed);
		}
	}

	private void PlaceContent()
	{
		if (contentContainer == null)
		{
			return;
		}
		float offset = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
		Transform content = contentContainer.transform;
		Vector3 p = content.localPosition;
		if (scrollAxes == Axes.XAxis)
		{
			p.x = -offset;
		}
		else
		{
			p.y = offset;
		}
		content.localPosition = p;
	}

	internal bool Holds(Transform t)
	{
		if (backgroundUIItem != null && t == backgroundUIItem.transform)
		{
			return true;
		}
		for (Transform p = t; p != null; p = p.parent)
		{
			if (p == transform)
			{
				return true;
			}
		}
		return false;
	}

	internal void BeginPress(Vector3 world)
	{
		tracking = true;
		swiping = false;
		pressLocal = transform.InverseTransformPoint(world);
	}

	// The content follows the pointer once this area has claimed the swipe.
	internal void Drag(Vector3 world)
	{
		if (!tracking)
		{
			return;
		}
		Vector3 d = transform.InverseTransformPoint(world) - pressLocal;
		float along = scrollAxes == Axes.XAxis ? d.x : d.y;
		float across = scrollAxes == Axes.XAxis ? d.y : d.x;
		if (!swiping)
		{
			if (ActiveSwipeList != null || Mathf.Abs(along) < SwipeThreshold || Mathf.Abs(along) < Mathf.Abs(across))
			{
				return;
			}
			swiping = true;
			ActiveSwipeList = this;
			valueAtClaim = percent;
			alongAtClaim = along;
		}
		float range = contentLength - visibleAreaLength;
		if (range <= 0f)
		{
			return;
		}
		float moved = (along - alongAtClaim) / range;
		Value = valueAtClaim + (scrollAxes == Axes.XAxis ? -moved : moved);
	}

	internal void EndPress()
	{
		tracking = false;
		swiping = false;
	}

	// A list enabled again takes the value its scrollbar got meanwhile.
	private void OnEnable()
	{
		Enabled.Add(this);
		if (scrollBar != null)
		{
			percent = scrollBar.Value;
		}
		PlaceContent();
	}

	private void OnDisable()
	{
		Enabled.Remove(this);
		StopScrolling();
	}
}
