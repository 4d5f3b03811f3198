/*
 * Keeps one WWW request per asset bundle in a static dictionary keyed by the lowered key.
 * GetAssetBundle returns an existing entry or starts a request through a LoadAssetBundle component
 * on a GameObject named "Loading - " plus the key. UnloadAssetBundle finds that object by the same
 * name, destroys it, unloads the bundle and removes the entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleManager
{    
    public static Dictionary<string, WWW> AssetBundleWwws = new Dictionary<string, WWW>();

    public static WWW GetAssetBundle(string key, bool isOnline, bool checkCache, bool isLocalFile)
    {
        // Lowering makes "Level1" and "level1" share one entry, but the URL below still uses the
        // original casing.
        string assetBundleNameKey = key.ToLower();
        
        if (IsAlreadyLoaded(assetBundleNameKey) == true)
        {
			return AssetBundleWwws[assetBundleNameKey];
        }
        else
        {
            // When online, GetPath returns an empty string, so the key itself must be the full
            // URL.
            string url = isLocalFile ? GetLocalPathPrefix() + PackDownloadManager.GetCachedPath(key) : GetPath(isOnline) + key;

            GameObject gameObject = new GameObject();
            gameObject.name = "Loading - " + assetBundleNameKey;
            LoadAssetBundle downloadingUtility = ((LoadAssetBundle)gameObject.AddComponent(typeof(LoadAssetBundle)));
            
			WWW www = downloadingUtility.GetWww(url, checkCache);
			// The request is stored before the download finishes, so a repeat call gets the same
			// in-flight request. Add cannot meet a duplicate here because the check above already
			// returned for existing keys.
			AssetBundleWwws.Add(assetBundleNameKey, www);
			
			return www;
        }
    }   
    
    public static bool IsAlreadyLoaded(string key)
    {
		return AssetBundleWwws.ContainsKey(key.ToLower());
    }
    
    public static void UnloadAssetBundle(string theKey)
    {
		string key = theKey.ToLower();
		
        if (AssetBundleWwws.ContainsKey(key))
        {
            GameObject gameObject = GameObject.Find("Loading - " + key);
            if (gameObject != null)
            {
                Object.Destroy(gameObject);
            }
            
			WWW www = AssetBundleWwws[key];
			
			if (www != null)
            {
				if (string.IsNullOrEmpty(www.error))
				{
					if (www.assetBundle != null)
					{
						www.assetBundle.Unload(false);
					}
				}
	            www.Dispose();
	            www = null;
			}
			
			AssetBundleWwws.Remove(key);
        }
    }
    

    public static string GetLocalPathPrefix()
    {
		return "file://";
    }
    
        
    public static string GetPath(bool isOnline)
    {            
		string path = isOnline ? string.Empty : "file://" + Application.dataPath + "/StreamingAssets/"; // WIN Universal

		if (Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			path = isOnline ? string.Empty : "file://" + Application.dataPath + "/Data/StreamingAssets/";
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{
			path = isOnline ? string.Empty : "jar:file://" + Application.dataPath + "!/assets/";
		}            

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{            
			path = isOnline ? string.Empty : "file://" + Application.dataPath + "/Raw/";
		}

        return path;
    }
}
