// Stand-in for the Unity engine: Material (holds its shader, main texture and colour; nothing is drawn).
namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = new Color(1f, 1f, 1f, 1f);

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			color = source.color;
			name = source.name;
		}
	}
}
