// Stand-in for the Unity engine: Renderer (holds its materials and enabled flag; nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		// No per-renderer copy is made: material is the shared one.
		public Material material
		{
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}
	}
}
