// Stand-in for the Unity engine: GUI (immediate-mode drawing; holds its colour, draws nothing).
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = new Color(1f, 1f, 1f, 1f);

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}
}
