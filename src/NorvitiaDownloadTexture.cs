/*
 * Downloads an image from url and rebuilds the required tk2d sprite from it, keeping its
 * collection size and anchor. The texture is destroyed with the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteFromTexture))]
public class NorvitiaDownloadTexture : MonoBehaviour
{
	public string url = string.Empty;
	private bool _isDone;
	public bool isDone {get{ return _isDone; }}

	private Texture2D mTex;

	public void DownloadTexture()
	{
		StartCoroutine(DownloadTexture2(1));
	}

	private IEnumerator DownloadTexture2(int retryCounter)
	{
		_isDone = false;

		WWW www = new WWW(url.Trim());
		yield return www;
		
		if (www.error == null) 
		{
			mTex = www.texture;
			
			if (mTex != null)
			{
				tk2dSpriteFromTexture sprite = GetComponent<tk2dSpriteFromTexture>();
				
				sprite.Create(sprite.spriteCollectionSize, mTex, sprite.anchor);
			}
		}
		else
		{
			// Only one retry: the first call passes 1 and the retry passes 2, which stops. isDone
			// stays false after a final failure.
			if (retryCounter < 2)
			{
				Globals.Log("Retrying image download");
				yield return new WaitForSeconds(0.2f);
				
				StartCoroutine(DownloadTexture2(++retryCounter));
			}
			else
			{
				Globals.Log("Error downloading image: "+url+". Message: "+ www.error);
			}
			
			www.Dispose();
			yield break;
		}
		
		www.Dispose();
		_isDone = true;
	}

	void OnDestroy()
	{
		if (mTex != null)
			Destroy(mTex);
	}
}
