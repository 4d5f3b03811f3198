// Stand-in for the Unity engine: AssetBundle (no bundles are built here; WWW.assetBundle is always null).
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
