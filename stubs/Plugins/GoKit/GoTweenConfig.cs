// Stand-in for GoKit: GoTweenConfig, the fluent description of a tween (properties by name, delay, ease, iterations, onComplete).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
	internal class PropertyTarget
	{
		public string name;
		public object value;
		public bool isRelative;
	}

	internal List<PropertyTarget> properties = new List<PropertyTarget>();
	internal float delay;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal int iterations = 1;
	internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
	internal Action<AbstractGoTween> onCompleteHandler;

	private GoTweenConfig Add(string name, object value, bool isRelative)
	{
		properties.Add(new PropertyTarget { name = name, value = value, isRelative = isRelative });
		return this;
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Add("localPosition", endValue, isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Add("localScale", endValue, isRelative);
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return Add("localScale", new Vector3(endValue, endValue, endValue), isRelative);
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return Add(propertyName, endValue, isRelative);
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType ease)
	{
		easeType = ease;
		return this;
	}

	// A count of -1 loops forever.
	public GoTweenConfig setIterations(int count, GoLoopType loop)
	{
		iterations = count;
		loopType = loop;
		return this;
	}

	// Replaces any earlier handler.
	public GoTweenConfig onComplete(Action<AbstractGoTween> handler)
	{
		onCompleteHandler = handler;
		return this;
	}
}
