// Stand-in for the Unity engine: TextureFormat (the pixel formats the game names).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}
}
