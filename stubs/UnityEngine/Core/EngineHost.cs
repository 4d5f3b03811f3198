// Stand-in for the Unity engine: EngineHost, not a Unity type: the control surface the player uses (scenes, the frame loop, settings) and the engine's state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
		public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in", "data");
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static int ScreenWidth = 1024, ScreenHeight = 768;
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
		public static float FrameTime = 1f / 60f;
		public static bool QuitRequested;
		private static bool paused;
		// What Application.internetReachability reports (the device's network).
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		internal class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
		}

		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
		internal static string pendingLevel;
		internal static AsyncOperation pendingLevelOperation;
		private static int loading;
		private static bool inEndOfFrame;

		// Live objects, active or not, in creation order.
		public static IEnumerable<GameObject> AllGameObjects
		{
			get { return objects.Where(g => !g.destroyed).ToList(); }
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// Destroys every object not kept with DontDestroyOnLoad, then builds the scene; Awake/OnEnable run once it is all built.
		public static void LoadScene(string name)
		{
			// An unregistered scene throws here, whereas Unity's level loading logs an error
			// instead and the current scene stays.
			if (!scenes.TryGetValue(name, out Action build))
			{
				throw new ArgumentException("Scene not registered: " + name);
			}
			foreach (GameObject go in AllGameObjects)
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
				{
					DestroyNow(go);
				}
			}
			Compact();
			Application.levelName = name;
			loading++;
			try
			{
				build();
			}
			finally
			{
				loading--;
			}
			foreach (GameObject go in AllGameObjects)
			{
				ActivateObject(go);
			}
		}

		// A frame. An application in the background gets none: its time passes without Update.
		public static void Step()
		{
			if (paused)
			{
				Time.realClock += FrameTime;
				return;
			}
			Time.Advance(FrameTime);
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToList())
				{
					if (!mb.started && mb.enableCalled && !mb.destroyed)
					{
						mb.started = true;
						any = true;
						ScriptMethods.CallEvent(mb, "Start");
					}
				}
			}
			// This loop never calls FixedUpdate or OnGUI, unlike Unity.
			CallRunning("Update");
			RunCoroutines(false);
			foreach (InvokeEntry e in invokes.Where(e => e.due <= Time.clock).OrderBy(e => e.due).ToList())
			{
				invokes.Remove(e);
				if (!e.owner.destroyed && !ScriptMethods.CallEvent(e.owner, e.method))
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				}
			}
			CallRunning("LateUpdate");
			// End-of-frame coroutines resume right after LateUpdate, since nothing is rendered; in
			// Unity, WaitForEndOfFrame resumes after the frame's rendering.
			RunCoroutines(true);
			for (List<(Object obj, double due)> due; (due = pendingDestroys.Where(p => p.due <= Time.clock).ToList()).Count > 0;)
			{
				pendingDestroys.RemoveAll(p => p.due <= Time.clock);
				foreach ((Object obj, double when) in due)
				{
					DestroyNow(obj);
				}
			}
			Compact();
			if (pendingLevel != null)
			{
				AsyncOperation op = pendingLevelOperation;
				string level = pendingLevel;
				pendingLevel = null;
				pendingLevelOperation = null;
				LoadScene(level);
				op.done = true;
			}
			Input.NextFrame();
		}

		public static void Advance(float seconds)
		{
			double end = Time.realClock + seconds - FrameTime * 0.001;
			while (Time.realClock < end)
			{
				Step();
			}
		}

		public static void SetPaused(bool paused)
		{
			EngineHost.paused = paused;
			SendToAll("OnApplicationPause", paused);
		}

		// Destroys every object (kept ones too) and clears the engine's state; registered scenes and settings stay.
		public static void Reset()
		{
			foreach (GameObject go in AllGameObjects)
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			pendingLevel = null;
			pendingLevelOperation = null;
			QuitRequested = false;
			paused = false;
			Application.levelName = "";
			Application.logCallback = null;
			Time.Reset();
			loading = 0;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy)
				{
					ScriptMethods.CallMessage(mb, message, arg);
				}
			}
		}

		private static void CallRunning(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				if (mb.started && mb.enableCalled && !mb.destroyed)
				{
					ScriptMethods.CallEvent(mb, method);
				}
			}
		}

		private static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(e => e.owner.destroyed);
		}

		// ---- life cycle ----

		// Awake (once) and OnEnable for a behaviour on an object active in the hierarchy; waits while a scene is being built.
		internal static void Awaken(MonoBehaviour mb)
		{
			if (loading > 0 || mb.destroyed || !mb.go.activeInHierarchy)
			{
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				ScriptMethods.CallEvent(mb, "Awake");
			}
			RefreshEnabled(mb);
		}

		// Sends OnEnable or OnDisable when the behaviour's enabled-and-active state has changed.
		internal static void RefreshEnabled(MonoBehaviour mb)
		{
			bool on = !mb.destroyed && !mb.destroying && mb.awoken && mb.enabledFlag && mb.go.activeInHierarchy;
			if (on != mb.enableCalled)
			{
				mb.enableCalled = on;
				ScriptMethods.CallEvent(mb, on ? "OnEnable" : "OnDisable");
			}
		}

		private static void ActivateObject(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				Awaken(mb);
			}
		}

		internal static void ActivateTree(GameObject root)
		{
			foreach (Transform t in root.transform.Subtree())
			{
				ActivateObject(t.gameObject);
			}
		}

		// Applies a change that may alter which objects under root are active in the hierarchy, with the calls that follow.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			List<GameObject> subtree = root.transform.Subtree().Select(t => t.gameObject).ToList();
			List<bool> before = subtree.Select(g => g.activeInHierarchy).ToList();
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject go = subtree[i];
				if (go.destroyed || go.activeInHierarchy == before[i])
				{
					continue;
				}
				if (go.activeInHierarchy)
				{
					ActivateObject(go);
					continue;
				}
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					RefreshEnabled(mb);
					StopCoroutines(mb);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add((obj, Time.clock + delay));
		}

		// OnDisable and OnDestroy for the behaviours, then the object (and all below it) is gone.
		internal static void DestroyNow(Object obj)
		{
			// A Transform is silently skipped, whereas Unity logs an error that a Transform
			// component can't be destroyed.
			if (obj.destroyed || obj.destroying || obj is Transform)
			{
				return;
			}
			List<Object> dying = new List<Object>();
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.Subtree())
				{
					dying.Add(t.gameObject);
					dying.AddRange(t.gameObject.components);
				}
			}
			else
			{
				dying.Add(obj);
			}
			dying.ForEach(o => o.destroying = true);
			foreach (MonoBehaviour mb in dying.OfType<MonoBehaviour>())
			{
				RefreshEnabled(mb);
				StopCoroutines(mb);
				if (mb.awoken)
				{
					ScriptMethods.CallEvent(mb, "OnDestroy");
				}
			}
			if (obj is GameObject root)
			{
				root.transform.Unlink();
			}
			else if (obj is Component c)
			{
				c.go.components.Remove(c);
			}
			dying.ForEach(o => o.destroyed = true);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.done = true;
		}

		private static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.owner == (object)mb)
				{
					c.done = true;
				}
			}
		}

		private static void Resume(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done)
			{
				return;
			}
			if (!more)
			{
				c.done = true;
				Coroutine parent = c.parent;
				if (parent != null && !parent.done && parent.waitFor == c)
				{
					Resume(parent);
				}
				return;
			}
			object y = c.routine.Current;
			c.waitFor = y;
			c.yieldFrame = Time.frameCount;
			c.yieldedAtEndOfFrame = inEndOfFrame;
			if (y is WaitForSeconds w)
			{
				c.resumeTime = Time.clock + w.seconds;
			}
			else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
			{
				Coroutine child = new Coroutine { owner = c.owner, routine = nested };
				coroutines.Add(child);
				c.waitFor = child;
				Resume(child);
				y = child;
			}
			if (y is Coroutine running && !running.done)
			{
				running.parent = c;
			}
		}

		private static bool Ready(Coroutine c)
		{
			switch (c.waitFor)
			{
				case WaitForSeconds w:
					return Time.clock >= c.resumeTime;
				case CustomYieldInstruction custom:
					return !custom.keepWaiting;
				case Coroutine child:
					return child.done;
				case AsyncOperation op:
					return op.isDone;
				default:
					return true;
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done)
				{
					continue;
				}
				bool eof = c.waitFor is WaitForEndOfFrame;
				if (endOfFrame ? eof && (c.yieldFrame < Time.frameCount || !c.yieldedAtEndOfFrame) : !eof && c.yieldFrame < Time.frameCount && Ready(c))
				{
					Resume(c);
				}
			}
			inEndOfFrame = false;
		}
	}
}
