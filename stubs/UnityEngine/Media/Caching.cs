// Stand-in for the Unity engine: Caching (WWW keeps no bundle cache here, so there is nothing to clean).
namespace UnityEngine
{
	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
