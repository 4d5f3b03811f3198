// Stand-in for the Unity engine: Mesh (vertices and their local bounds).
namespace UnityEngine
{
	/// <summary>
	/// Unity's Mesh also keeps triangles, normals and UVs; this one keeps only vertices.
	/// </summary>
	public class Mesh : Object
	{
		private Vector3[] meshVertices = new Vector3[0];
		public Bounds bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set
			{
				meshVertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public void RecalculateBounds()
		{
			if (meshVertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = meshVertices[0];
			Vector3 max = meshVertices[0];
			foreach (Vector3 v in meshVertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
