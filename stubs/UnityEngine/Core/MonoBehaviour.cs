// Stand-in for the Unity engine: MonoBehaviour (life-cycle state, Invoke, coroutines; the engine loop in EngineHost calls it).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;

		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.InvokeEntry { owner = this, method = methodName, due = Time.clock + time });
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = ScriptMethods.Call(this, methodName, value, out bool found) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		// Stops the coroutines that StartCoroutine(methodName) started on this behaviour.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToList())
			{
				EngineHost.StopCoroutine(c);
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost.coroutines.Where(c => c.owner == this && c.routine == routine).ToList())
			{
				EngineHost.StopCoroutine(c);
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
			{
				EngineHost.StopCoroutine(routine);
			}
		}
	}
}
