// Stand-in for the Unity engine: Instantiate's deep copy (the hierarchy and the fields Unity would serialize, references into the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const BindingFlags InstanceFields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private static readonly Assembly engine = typeof(Object).Assembly;
		private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Other assets get a shallow member copy, so reference fields such as lists or
				// arrays stay shared with the original; Unity's Instantiate copies them through
				// serialization into separate objects.
				Object asset = (Object)memberwiseClone.Invoke(original, null);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source.transform, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position ?? source.transform.position;
			copy.transform.rotation = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, map);
				}
			}
			EngineHost.ActivateTree(copy);
			return map[original];
		}

		private static GameObject CopyTree(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject src = source.gameObject;
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.SetActiveSilently(src.activeSelf);
			Transform t = go.transform;
			t.localPosition = source.localPosition;
			t.localRotation = source.localRotation;
			t.localScale = source.localScale;
			if (parent != null)
			{
				t.Link(parent);
			}
			map[src] = go;
			map[source] = t;
			foreach (Component c in src.components.ToList())
			{
				if (!(c is Transform) && !c.destroyed)
				{
					Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
					if (c is Behaviour b)
					{
						((Behaviour)nc).enabledFlag = b.enabledFlag;
					}
					go.Attach(nc);
					map[c] = nc;
				}
			}
			foreach (Transform child in source.children)
			{
				CopyTree(child, t, map);
			}
			return go;
		}

		// Serialized fields of scripts; every field of the engine's own component types (colliders, cameras...).
		private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(InstanceFields))
				{
					if (f.IsInitOnly || (!engineType && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))))
					{
						continue;
					}
					object value = f.GetValue(src);
					if (TryCopy(f.FieldType, value, map, depth, out object copied))
					{
						f.SetValue(dst, copied);
					}
					else if (engineType)
					{
						f.SetValue(dst, value);
					}
				}
			}
		}

		// Copies a value of a type Unity serializes; false for anything else (the new object keeps its own initializer).
		private static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				if (type.GetArrayRank() != 1 || !IsSerializable(e) || depth > 7)
				{
					return false;
				}
				if (value != null)
				{
					Array a = (Array)value;
					Array copy = Array.CreateInstance(e, a.Length);
					for (int i = 0; i < a.Length; i++)
					{
						TryCopy(e, a.GetValue(i), map, depth + 1, out object item);
						copy.SetValue(item, i);
					}
					result = copy;
				}
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.GetGenericArguments()[0];
				if (!IsSerializable(e) || depth > 7)
				{
					return false;
				}
				if (value != null)
				{
					IList copy = (IList)Activator.CreateInstance(type);
					foreach (object element in (IList)value)
					{
						TryCopy(e, element, map, depth + 1, out object item);
						copy.Add(item);
					}
					result = copy;
				}
				return true;
			}
			if (!IsSerializable(type))
			{
				return false;
			}
			if (value is Object o)
			{
				result = map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			else if (value != null && !type.IsValueType && type != typeof(string))
			{
				if (depth > 7)
				{
					return false;
				}
				object copy = value.GetType().GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(value.GetType()) : RuntimeHelpers.GetUninitializedObject(value.GetType());
				CopyFields(value, copy, map, depth + 1);
				result = copy;
			}
			return true;
		}

		private static bool IsSerializable(Type t)
		{
			if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string))
			{
				return true;
			}
			bool marked = (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
			if (t.IsValueType)
			{
				return t.Assembly == engine || marked;
			}
			return marked && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}
	}
}
