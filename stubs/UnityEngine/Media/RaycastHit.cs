// Stand-in for the Unity engine: RaycastHit (what a ray struck, where and how far along).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}
}
