// Stand-in for GoKit: GoTween, a tween of named properties (Vector3, Color or float) of one target through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTween : AbstractGoTween
{
	private class Property
	{
		public GoTweenConfig.PropertyTarget spec;
		public PropertyInfo propertyInfo;
		public FieldInfo fieldInfo;
		public object start;
		public object end;
	}

	public object target { get; private set; }
	public float duration { get; private set; }

	private readonly List<Property> properties = new List<Property>();
	private readonly float delay;
	private readonly GoEaseType easeType;
	private readonly int iterations;
	private readonly GoLoopType loopType;
	private float delayElapsed;
	private float elapsed;
	private bool started;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		delay = Mathf.Max(0f, config.delay);
		easeType = config.easeType;
		iterations = config.iterations;
		loopType = config.loopType;
		onCompleteHandler = config.onCompleteHandler;
		state = GoTweenState.Running;

		Type type = target.GetType();
		foreach (GoTweenConfig.PropertyTarget spec in config.properties)
		{
			Property p = new Property { spec = spec };
			p.propertyInfo = type.GetProperty(spec.name, BindingFlags.Public | BindingFlags.Instance);
			if (p.propertyInfo == null)
			{
				p.fieldInfo = type.GetField(spec.name, BindingFlags.Public | BindingFlags.Instance);
				if (p.fieldInfo == null)
				{
					throw new ArgumentException("GoTween: " + type.Name + " has no property '" + spec.name + "'");
				}
			}
			properties.Add(p);
		}
	}

	internal bool IsTargetGone()
	{
		UnityEngine.Object unityTarget = target as UnityEngine.Object;
		return target is UnityEngine.Object && unityTarget == null;
	}

	private object GetValue(Property p)
	{
		return p.propertyInfo != null ? p.propertyInfo.GetValue(target, null) : p.fieldInfo.GetValue(target);
	}

	private void SetValue(Property p, object value)
	{
		if (p.propertyInfo != null)
		{
			p.propertyInfo.SetValue(target, value, null);
		}
		else
		{
			p.fieldInfo.SetValue(target, value);
		}
	}

	// Start values are read when the tween begins (after its delay).
	private void Begin()
	{
		started = true;
		foreach (Property p in properties)
		{
			p.start = GetValue(p);
			p.end = p.spec.isRelative ? Add(p.start, p.spec.value) : p.spec.value;
		}
	}

	private static object Add(object a, object b)
	{
		if (a is Vector3)
		{
			Vector3 x = (Vector3)a, y = (Vector3)b;
			return new Vector3(x.x + y.x, x.y + y.y, x.z + y.z);
		}
		if (a is Color)
		{
			Color x = (Color)a, y = (Color)b;
			return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		}
		return Convert.ToSingle(a) + Convert.ToSingle(b);
	}

	private static object Lerp(object a, object b, float t)
	{
		if (a is Vector3)
		{
			Vector3 x = (Vector3)a, y = (Vector3)b;
			return new Vector3(x.x + (y.x - x.x) * t, x.y + (y.y - x.y) * t, x.z + (y.z - x.z) * t);
		}
		if (a is Color)
		{
			Color x = (Color)a, y = (Color)b;
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		float fa = Convert.ToSingle(a), fb = Convert.ToSingle(b);
		return fa + (fb - fa) * t;
	}

	// Sets every property to the value at linear progress t (0..1) of one iteration.
	private void Apply(float t)
	{
		float eased = GoEasing.Apply(easeType, t);
		foreach (Property p in properties)
		{
			SetValue(p, t >= 1f ? p.end : (t <= 0f ? p.start : Lerp(p.start, p.end, eased)));
		}
	}

	// Where the last iteration ends: a ping-pong with an even count ends back at the start.
	private float FinalProgress()
	{
		return (loopType == GoLoopType.PingPong && iterations > 0 && iterations % 2 == 0) ? 0f : 1f;
	}

	protected override void jumpToEnd()
	{
		if (IsTargetGone())
		{
			return;
		}
		if (!started)
		{
			Begin();
		}
		Apply(FinalProgress());
	}

	internal override float advance(float dt)
	{
		if (state != GoTweenState.Running)
		{
			return 0f;
		}
		if (IsTargetGone())
		{
			state = GoTweenState.Destroyed;
			return 0f;
		}
		if (delayElapsed < delay)
		{
			delayElapsed += dt;
			if (delayElapsed < delay)
			{
				return -1f;
			}
			dt = delayElapsed - delay;
		}
		if (!started)
		{
			Begin();
		}
		elapsed += dt;

		float total = iterations < 0 ? float.PositiveInfinity : duration * iterations;
		if (duration <= 0f || elapsed >= total)
		{
			float leftover = duration <= 0f ? elapsed : elapsed - total;
			Apply(FinalProgress());
			finish();
			return Mathf.Max(0f, leftover);
		}

		int iteration = (int)(elapsed / duration);
		float t = (elapsed - iteration * duration) / duration;
		if (loopType == GoLoopType.PingPong && iteration % 2 == 1)
		{
			t = 1f - t;
		}
		Apply(t);
		return -1f;
	}
}
