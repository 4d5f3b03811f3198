// Stand-in for the Unity engine: AsyncOperation (isDone/progress of a background operation; a coroutine can wait for it).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;

		// An operation with nothing left to do (e.g. Resources.UnloadUnusedAssets) is done at once.
		public AsyncOperation() : this(true)
		{
		}

		internal AsyncOperation(bool done)
		{
			this.done = done;
		}

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return done ? 1f : 0f; }
		}
	}
}
