// Stand-in for 2D Toolkit: tk2dUIManager (each frame reads the mouse or first touch, ray casts through the UI camera and drives items, scroll areas and scrollbars).
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	private static tk2dUIManager instance;

	// The camera touches are cast through; when unset (or gone) the first tk2dCamera's camera, else Camera.main.
	public Camera UICamera;

	private tk2dUIItem pressedItem;
	private Vector3 lastPointer;

	// Created on first use as a kept (DontDestroyOnLoad) object when the scene has none.
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (tk2dUIManager)FindObjectOfType(typeof(tk2dUIManager));
				if (instance == null)
				{
					GameObject go = new GameObject("tk2dUIManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<tk2dUIManager>();
				}
			}
			return instance;
		}
	}

	// Added by this project: called when a scene starts; makes sure the manager exists and takes the
	// new scene's camera when the kept one is gone or inactive.
	public static void KxCheckForModification()
	{
		Instance.CurrentCamera();
	}

	private Camera CurrentCamera()
	{
		if (UICamera == null || !UICamera.gameObject.activeInHierarchy)
		{
			tk2dCamera tk2dCam = (tk2dCamera)FindObjectOfType(typeof(tk2dCamera));
			UICamera = tk2dCam != null ? tk2dCam.ScreenCamera : Camera.main;
		}
		return UICamera;
	}

	// The item whose collider is nearest along the ray through the screen point (null when the nearest collider is not an item).
	private tk2dUIItem HitTest(Camera cam, Vector3 screenPos)
	{
		Ray ray = cam.ScreenPointToRay(screenPos);
		RaycastHit[] hits = Physics.RaycastAll(ray.origin - ray.direction * 100000f, ray.direction);
		Collider nearest = null;
		float best = float.MaxValue;
		foreach (RaycastHit hit in hits)
		{
			if (hit.distance < best)
			{
				best = hit.distance;
				nearest = hit.collider;
			}
		}
		if (nearest == null)
		{
			return null;
		}
		tk2dUIItem item = nearest.GetComponent<tk2dUIItem>();
		return item != null && item.enabled ? item : null;
	}

	private void Update()
	{
		Vector3 pos;
		bool down;
		bool up;
		bool held;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			pos = new Vector3(touch.position.x, touch.position.y, 0f);
			down = touch.phase == TouchPhase.Began;
			up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			held = !up;
		}
		else
		{
			pos = Input.mousePosition;
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0);
			held = Input.GetMouseButton(0);
		}
		Camera cam = CurrentCamera();
		if (cam == null)
		{
			return;
		}
		Vector3 world = cam.ScreenToWorldPoint(pos);
		if (down)
		{
			Press(cam, pos, world);
		}
		if (pressedItem != null && (held || up) && (down || pos != lastPointer))
		{
			Drag(cam, pos, world);
		}
		if (pressedItem != null && (up || !held))
		{
			Release(cam, pos);
		}
		lastPointer = pos;
	}

	private void Press(Camera cam, Vector3 pos, Vector3 world)
	{
		if (pressedItem != null)
		{
			Release(cam, pos);
		}
		pressedItem = HitTest(cam, pos);
		if (pressedItem == null)
		{
			return;
		}
		pressedItem.Press();
		foreach (tk2dUIScrollableArea area in AreasHolding(pressedItem))
		{
			area.BeginPress(world);
		}
	}

	private void Drag(Camera cam, Vector3 pos, Vector3 world)
	{
		foreach (tk2dUIScrollableArea area in AreasHolding(pressedItem))
		{
			area.Drag(world);
		}
		foreach (tk2dUIScrollbar bar in tk2dUIScrollbar.Enabled.ToArray())
		{
			if (bar.barUIItem == pressedItem || bar.thumbBtn == pressedItem)
			{
				bar.SetValueFromPoint(world);
			}
		}
		if (pressedItem.IsPressed && HitTest(cam, pos) != pressedItem)
		{
			pressedItem.Exit();
		}
	}

	private void Release(Camera cam, Vector3 pos)
	{
		tk2dUIItem item = pressedItem;
		pressedItem = null;
		if (item != null && item.gameObject.activeInHierarchy)
		{
			item.Release(HitTest(cam, pos) == item);
		}
		foreach (tk2dUIScrollableArea area in tk2dUIScrollableArea.Enabled.ToArray())
		{
			area.EndPress();
		}
		tk2dUIScrollableArea.ActiveSwipeList = null;
	}

	// Enabled scroll areas that contain the item, innermost first.
	private static List<tk2dUIScrollableArea> AreasHolding(tk2dUIItem item)
	{
		List<tk2dUIScrollableArea> areas = new List<tk2dUIScrollableArea>();
		foreach (tk2dUIScrollableArea area in tk2dUIScrollableArea.Enabled)
		{
			if (area.Holds(item.transform))
			{
				areas.Add(area);
			}
		}
		areas.Sort((a, b) => Depth(b.transform).CompareTo(Depth(a.transform)));
		return areas;
	}

	private static int Depth(Transform t)
	{
		int depth = 0;
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			depth++;
		}
		return depth;
	}
}
