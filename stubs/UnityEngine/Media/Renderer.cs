// Stand-in for the Unity engine: Renderer (holds its materials, a copy of its own on asking for material, and its enabled flag; nothing is drawn).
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

		private bool ownsMaterial;

		// The renderer's own copy of its material, made the first time it is asked for.
		public Material material
		{
			get
			{
				if (!ownsMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					ownsMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownsMaterial = false;
			}
		}
	}
}
