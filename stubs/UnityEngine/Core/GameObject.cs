// Stand-in for the Unity engine: GameObject (name, tag, layer, active state, components, messages, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		private bool selfActive = true;
		private readonly Transform trans;

		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws for a tag not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept, whereas Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			trans = new Transform();
			Attach(trans);
			EngineHost.Register(this);
		}

		public Transform transform
		{
			get { return trans; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return selfActive; }
		}

		public bool activeInHierarchy
		{
			get { return selfActive && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value != selfActive)
			{
				EngineHost.ChangeActivation(this, () => selfActive = value);
			}
		}

		// Adds a component without any life-cycle call (used by AddComponent and Instantiate).
		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				EngineHost.behaviours.Add(mb);
			}
		}

		internal void SetActiveSilently(bool value)
		{
			selfActive = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
			{
				EngineHost.Awaken(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return trans.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method (private too) on every MonoBehaviour of this object, enabled or not; inactive objects get nothing.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
				{
					if (!mb.destroyed && ScriptMethods.CallMessage(mb, methodName, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// A name, or a path such as "Parent/Child" ("/Root/Child" anchors at a root), among active objects.
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool anchored = name.StartsWith("/");
			foreach (GameObject go in EngineHost.AllGameObjects)
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = go.trans;
				int i = parts.Length - 2;
				while (i >= 0 && parts[i] != "" && t.parent != null && t.parent.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0 || (anchored && i == 0 && parts[0] == "" && t.parent == null))
				{
					return go;
				}
			}
			return null;
		}
	}
}
