// Stand-in for the Unity engine: SphereCollider (center and radius; rays do not test spheres here).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Bounds LocalBox
		{
			get { return new Bounds(center, Vector3.one * (radius * 2f)); }
		}
	}
}
