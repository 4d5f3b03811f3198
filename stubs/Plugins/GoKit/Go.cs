// Stand-in for GoKit: Go, the tween runner; a hidden DontDestroyOnLoad object whose Update advances every tween by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go instance;
	private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (instance == null)
		{
			tweens.Clear();
			GameObject runner = new GameObject("GoKit");
			DontDestroyOnLoad(runner);
			instance = runner.AddComponent<Go>();
		}
		if (!tweens.Contains(tween))
		{
			tweens.Add(tween);
		}
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		tweens.Remove(tween);
	}

	private void Update()
	{
		// Tweens started by an onComplete run from the next frame on.
		AbstractGoTween[] running = tweens.ToArray();
		for (int i = 0; i < running.Length; i++)
		{
			AbstractGoTween tween = running[i];
			if (tween.state != GoTweenState.Running || !tweens.Contains(tween))
			{
				tweens.Remove(tween);
				continue;
			}
			tween.advance(Time.deltaTime);
			if (tween.state != GoTweenState.Running)
			{
				tweens.Remove(tween);
			}
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			tweens.Clear();
			instance = null;
		}
	}
}
