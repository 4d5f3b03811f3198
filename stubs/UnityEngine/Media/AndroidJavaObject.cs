// Stand-in for the Unity engine: AndroidJavaObject (no Java here: each call is logged and answers default; a Java object answer is another logging stand-in).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string javaName;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaName = className;
			Debug.Log("AndroidJavaObject: new " + className + Arguments(args));
		}

		// A Java object that a call handed back.
		protected AndroidJavaObject(string name, bool quiet)
		{
			javaName = name;
		}

		protected static string Arguments(object[] args)
		{
			return "(" + (args == null ? string.Empty : string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString()))) + ")";
		}

		protected T Answer<T>(string what)
		{
			Debug.Log("AndroidJavaObject: " + what);
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(what, true);
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>(javaName + "." + methodName + Arguments(args));
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(javaName + "." + methodName + Arguments(args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer<object>(javaName + "." + methodName + Arguments(args));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(javaName + "." + methodName + Arguments(args));
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(javaName + "." + fieldName);
		}

		public void Dispose()
		{
		}
	}
}
