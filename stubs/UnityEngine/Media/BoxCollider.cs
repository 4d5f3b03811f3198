// Stand-in for the Unity engine: BoxCollider (a box of size around center, in its transform's space).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBox
		{
			get { return new Bounds(center, size); }
		}
	}
}
