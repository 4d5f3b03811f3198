// Stand-in for the Unity engine: Physics ray casts against the BoxColliders of active objects (boxes in their transforms' space, layer mask).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
		}

		// Every enabled box on an active object in the mask that the ray enters ahead of its origin, in creation order.
		private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return hits;
			}
			foreach (GameObject go in EngineHost.AllGameObjects)
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
				{
					continue;
				}
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					float distance;
					if (box.enabled && HitBox(box, origin, dir, out distance) && distance <= maxDistance)
					{
						RaycastHit hit = new RaycastHit();
						hit.collider = box;
						hit.distance = distance;
						hit.point = origin + dir * distance;
						hits.Add(hit);
					}
				}
			}
			return hits;
		}

		// Slab test in the box's local space; a ray that starts inside the box does not hit it, as in Unity.
		private static bool HitBox(BoxCollider box, Vector3 origin, Vector3 dir, out float distance)
		{
			distance = 0f;
			Transform t = box.transform;
			Vector3 lo = t.InverseTransformPoint(origin);
			Vector3 ld = t.InverseTransformPoint(origin + dir) - lo;
			// A negative size counts as its absolute value, as in Unity.
			Vector3 half = new Vector3(Mathf.Abs(box.size.x), Mathf.Abs(box.size.y), Mathf.Abs(box.size.z)) * 0.5f;
			Vector3 lmin = box.center - half;
			Vector3 lmax = box.center + half;
			float[] o = { lo.x, lo.y, lo.z };
			float[] d = { ld.x, ld.y, ld.z };
			float[] min = { lmin.x, lmin.y, lmin.z };
			float[] max = { lmax.x, lmax.y, lmax.z };
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				if (d[axis] == 0f)
				{
					if (o[axis] < min[axis] || o[axis] > max[axis])
					{
						return false;
					}
					continue;
				}
				float t0 = (min[axis] - o[axis]) / d[axis];
				float t1 = (max[axis] - o[axis]) / d[axis];
				if (t0 > t1)
				{
					float swap = t0;
					t0 = t1;
					t1 = swap;
				}
				enter = t0 > enter ? t0 : enter;
				exit = t1 < exit ? t1 : exit;
			}
			if (enter > exit || enter < 0f)
			{
				return false;
			}
			distance = enter;
			return true;
		}
	}
}
