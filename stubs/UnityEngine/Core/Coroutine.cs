// Stand-in for the Unity engine: Coroutine (a running coroutine; yielding one waits until it ends).
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitFor;        // what the routine yielded last
		internal int yieldFrame;        // Time.frameCount when it yielded
		internal bool yieldedAtEndOfFrame;
		internal double resumeTime;     // for WaitForSeconds
		internal Coroutine parent;      // a coroutine that waits for this one

		internal Coroutine()
		{
		}
	}
}
