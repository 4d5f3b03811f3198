// Stand-in for the Unity engine: Collider (the base of colliders: enabled, world bounds).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// The local box that the collider covers, in its transform's space.
		internal virtual Bounds LocalBox
		{
			get { return new Bounds(Vector3.zero, Vector3.zero); }
		}

		// World axis-aligned box around the local box's eight corners.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox;
				Vector3 min = local.min;
				Vector3 max = local.max;
				Bounds result = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					result.Encapsulate(transform.TransformPoint(corner));
				}
				return result;
			}
		}
	}
}
