// What the scenes need beyond the generic rule, set by hand: the gesture recognizers that send their
// messages to SceneMain, and the lists that a job needs non-empty.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Hand
{
	public static void Set(List<Component> scene)
	{
		SceneMain main = scene.OfType<SceneMain>().FirstOrDefault();
		if (main == null)
		{
			return;
		}
		UnityEngine.Object.Destroy(main.FingerGesturesDragRecognizer.gameObject);
		main.FingerGesturesDragRecognizer = main.gameObject.AddComponent<DragRecognizer>();
		main.gameObject.AddComponent<TapRecognizer>();
		main.gameObject.AddComponent<TapRecognizer>().RequiredTaps = 2;
		main.gameObject.AddComponent<PinchRecognizer>();
	}
}
