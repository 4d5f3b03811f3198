// Stand-in for the Unity engine: Texture (the base of textures: size and name).
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int texWidth;
		protected int texHeight;

		public int width
		{
			get { return texWidth; }
		}

		public int height
		{
			get { return texHeight; }
		}
	}
}
