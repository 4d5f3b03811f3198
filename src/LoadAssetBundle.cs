/*
 * Starts a WWW request on its host GameObject, either through Unity's cache or as a plain
 * download, and returns that request to AssetBundleManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LoadAssetBundle : MonoBehaviour
{    
    public WWW download;
    public string thePath = string.Empty;
    public bool checkCache = true;
    
	public WWW GetWww(string path, bool cache)
    {
        thePath = path;
		checkCache = cache;
        // StartCoroutine runs WwwLoad up to its first yield at once, so download is already
        // assigned when it is returned.
        StartCoroutine(WwwLoad());
        
        return download;
    }
    
    
    
    IEnumerator WwwLoad()
    {
		if (checkCache) // download from cache
		{
			download = WWW.LoadFromCacheOrDownload(thePath, 1);
		}
		else // direct download
		{												
			download = new WWW(thePath);
		}
        yield return download; 
    }   
}
