// Stand-in for the Unity engine: finds and calls a script's methods by name (life cycle, messages, Invoke), cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class ScriptMethods
	{
		private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The method of that name and parameter count on the type or a base class below MonoBehaviour, private too.
		internal static MethodInfo Find(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			if (!cache.TryGetValue(key, out MethodInfo found))
			{
				const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount);
				}
				cache[key] = found;
			}
			return found;
		}

		// Calls the method with the argument (a one-parameter method preferred when the argument is not null) and returns its result.
		internal static object Call(MonoBehaviour mb, string name, object arg, out bool found)
		{
			Type type = mb.GetType();
			MethodInfo method = arg != null ? Find(type, name, 1) ?? Find(type, name, 0) : Find(type, name, 0) ?? Find(type, name, 1);
			found = method != null;
			return found ? Run(mb, method, arg) : null;
		}

		private static object Run(MonoBehaviour mb, MethodInfo method, object arg)
		{
			try
			{
				return method.Invoke(mb, method.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				return null;
			}
		}

		// A message (SendMessage, OnApplicationPause...): a method that returns an IEnumerator runs as a coroutine.
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
		{
			object result = Call(mb, name, arg, out bool found);
			if (result is IEnumerator routine)
			{
				mb.StartCoroutine(routine);
			}
			return found;
		}

		// A parameterless life-cycle method or Invoke target; an IEnumerator Start runs as a coroutine.
		internal static bool CallEvent(MonoBehaviour mb, string name)
		{
			MethodInfo method = Find(mb.GetType(), name, 0);
			if (method != null && Run(mb, method, null) is IEnumerator routine)
			{
				mb.StartCoroutine(routine);
			}
			return method != null;
		}
	}
}
