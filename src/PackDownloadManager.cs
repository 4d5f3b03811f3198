/*
 * Queues texture downloads for pack data and works through them in three slots, each advanced once
 * per frame. An empty slot takes the front request and drops it if its tile is no longer relevant.
 * Otherwise the request is served from the persistent cache, from a copy bundled in Resources, or
 * from the network via AssetBundleManager. Finished downloads are size-checked, written to the
 * cache, passed to the callbacks and stored on the pack data. Failed downloads are re-queued until
 * MAX_RETRIES is exceeded, and the object persists across scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class PackDownloadManager : MonoBehaviour
{
	public const int MAX_RETRIES = 3;
	/// <summary>
	/// Number of completions, counted only while the backlog is 20 or more, after which unused
	/// assets are unloaded and the GC runs.
	/// </summary>
	public const int CLEAN_MEMORY = 100;

	public List<PackDownloadManagerItem> listDownloads = new List<PackDownloadManagerItem>();

	private PackDownloadManagerItem thread1, thread2, thread3;
	/// <summary>
	/// Last item whose main texture was stored, so that texture can be released when the next one
	/// arrives.
	/// </summary>
	private PackDownloadManagerItem previousItem;

	private int cleanMemoryCounter;

	public void DownloadItem(string URL,	PackDataBase pdb, 
	                         bool isPreview, bool isFeatured, bool isRecommended, 
	                         bool isDownloadOnly, bool isDontProcess, 
	                         Action<PackDataBase> onComplete, Action onFailed = null, Action<float> onDownloadUpdate = null, Action<Texture2D> onGetTexture = null
	                        )
	{
		// Empty URLs are ignored, and a URL already in a slot or in the queue is not added again,
		// so a second caller's callbacks are not kept.
		if(string.IsNullOrEmpty(URL)) return;
		
		if( FindPackDownloadManagerItem(URL) == null )
		{
			listDownloads.Add(new PackDownloadManagerItem(URL, pdb, isPreview, isFeatured, isRecommended, isDownloadOnly, isDontProcess, onComplete, onFailed, onDownloadUpdate, onGetTexture));
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public virtual void Update()
	{
		if (listDownloads.Count > 0 || thread1 != null || thread2 != null || thread3 != null)
		{
			UpdateItem(ref thread1);
			UpdateItem(ref thread2);
			UpdateItem(ref thread3);
		}
	}

	/// <summary>
	/// The slot is passed by ref so that clearing it clears the field itself. Each call does one
	/// step: it fills an empty slot, or checks the running download for abandonment, error,
	/// completion or progress.
	/// </summary>
	private void UpdateItem(ref PackDownloadManagerItem currentItem)
	{
		try
		{
			if( currentItem == null || currentItem.wwwDownload == null)
			{
				if( listDownloads.Count > 0 )
				{
					// get the new item if not have any downloading item
					currentItem = listDownloads[0];
					listDownloads.Remove(currentItem);
					if(currentItem != null)
					{
						// download only the preview texture in view or the previewtexture of the current browsing item
						if(!currentItem.isPreview && !currentItem.isFeatured || 
						   (currentItem.isFeatured && currentItem.packDataBase.ThePackBase.gameObject.activeInHierarchy) ||
						   (currentItem.isPreview && currentItem.isDownloadOnly) || 
						   (currentItem.isPreview && currentItem.packDataBase.ThePackBase.gameObject.activeInHierarchy && SceneMain.Instance.ThePacksBehaviour.CheckLoadTexturePosition(currentItem.packDataBase.ThePackBase.trans.position)) ||
						   ((currentItem.isPreview || currentItem.isFeatured) && currentItem.packDataBase == SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem))
						{
							string thePath = GetCachedPath(currentItem.url);

							if(IsCached(thePath))
							{
								// A cached file is loaded through AssetBundleManager unless the
								// caller only wanted it on disk; in that case the request
								// completes at once without a texture.
								if( !currentItem.isDownloadOnly )
								{
									currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, false, false, true);
								}
								else
								{
									if(currentItem.onComplete != null) currentItem.onComplete(currentItem.packDataBase);
									currentItem = null;
								}
							}
							else
							{
								Texture2D texture = null;
								
								// Looks for a bundled TextAsset at the lower-cased URL path with
								// its extension removed and .jpg appended.
								TextAsset t = Resources.Load(GetResourcePath(currentItem.url) + ".jpg", typeof(TextAsset)) as TextAsset;
								if(t != null)
								{
									texture = new Texture2D(1,1,TextureFormat.RGB24,false);
									texture.LoadImage(t.bytes);
									t = null;
								}

								if(texture != null)
								{
									if(currentItem.onGetTexture != null) currentItem.onGetTexture(texture);
									
									if(!currentItem.isDownloadOnly && !currentItem.isDontProcess)
									{
										ProcessTexture(texture, currentItem);
									}
									
									// Bundled images complete in the same frame and are not
									// written to the cache.
									if(currentItem.onComplete != null) currentItem.onComplete(currentItem.packDataBase);

									currentItem = null;
								}
								else
								{
									currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, true, false, false);
								}
							}
							// Returning here skips the drop step below, which runs only for
							// requests filtered out above.
							return;
						}
					}

					// Filtered-out requests are not re-queued: the tile stops waiting and its
					// pending preview-load entry is unloaded, so the tile can request again later.
					if( currentItem != null && currentItem.packDataBase != null )
					{
						currentItem.packDataBase.ThePackBase.ResetWaiting();

						TexturePreviewLoad t = SceneMain.Instance.ThePacksBehaviour.FindTexturePreviewLoadItem(currentItem.packDataBase);
						if( t != null) SceneMain.Instance.ThePacksBehaviour.UnloadTexturePreviewLoad(t);
						t = null;
					}

					currentItem = null;
				}
			}
			else if ( !AssetBundleManager.IsAlreadyLoaded(currentItem.url) )
			{
				// If AssetBundleManager no longer holds this URL, the slot is freed with no
				// callbacks and no retry.
				currentItem.wwwDownload = null;
				currentItem = null;
				return;
			}
			else if ( !string.IsNullOrEmpty(currentItem.wwwDownload.error) )
			{
				FailedItem(ref currentItem);
			}
			else if ( currentItem.wwwDownload.isDone )
			{
				if (currentItem.onDownloadUpdate != null) currentItem.onDownloadUpdate(1f);

				Texture2D tex = null;

				// Thumbnails and flagged requests use the non-readable texture; only plain main
				// textures take the readable one.
				if (currentItem.isFeatured || currentItem.isPreview || currentItem.isRecommended || currentItem.isDownloadOnly || currentItem.isDontProcess)
				{
					tex = currentItem.wwwDownload.textureNonReadable;
				}
				else
				{
					tex = currentItem.wwwDownload.texture;
				}

				if (!CheckTexture(tex, ref currentItem))
				{
					FailedItem(ref currentItem);
					return;
				}
				
				string thePath = GetCachedPath(currentItem.url);
				
				// The raw downloaded bytes are saved under the .bin path; write errors are
				// ignored.
				if(!IsCached(thePath))
				{
					try 
					{
						Directory.CreateDirectory(Path.GetDirectoryName(thePath));
						File.WriteAllBytes(thePath, currentItem.wwwDownload.bytes);
					} 
					catch ( Exception ){}
				}
				
				// Order of delivery: raw texture callback, then storing on the pack data, then
				// unloading the bundle, then onComplete.
				if(currentItem.onGetTexture != null) currentItem.onGetTexture(tex);
				
				if (!currentItem.isDownloadOnly && !currentItem.isDontProcess)
				{
					ProcessTexture(tex, currentItem);
				}
				tex = null;
				
				AssetBundleManager.UnloadAssetBundle(currentItem.url);
				currentItem.wwwDownload = null;

				if(currentItem.onComplete != null) currentItem.onComplete(currentItem.packDataBase);

				currentItem = null;

				if(listDownloads.Count >= 20) cleanMemoryCounter++;

				// Low-memory devices clean up after every download; other devices clean up after
				// 100 completions made while 20 or more requests waited.
				if(Globals.IsLowMemoryDevice() || cleanMemoryCounter >= CLEAN_MEMORY)
				{
					Resources.UnloadUnusedAssets();
					GC.Collect();
					cleanMemoryCounter = 0;
				}
			}
			else if (currentItem.onDownloadUpdate != null && currentItem.wwwDownload.progress != currentItem.previousProgress)
			{
				currentItem.previousProgress = currentItem.wwwDownload.progress;
				currentItem.onDownloadUpdate(currentItem.previousProgress);
			}
		}
		catch( Exception )
		{
			if(currentItem != null)
			{
				AssetBundleManager.UnloadAssetBundle(currentItem.url);
				currentItem.wwwDownload = null;
				currentItem = null;
			}
		}
	}
	
	private void FailedItem(ref PackDownloadManagerItem currentItem)
	{
		AssetBundleManager.UnloadAssetBundle(currentItem.url);
		currentItem.wwwDownload = null;
		currentItem.retryCount++;
		
		// With MAX_RETRIES at 3, retryCount values 1 to 3 re-queue the request and the fourth
		// failure calls onFailed, so a URL is tried at most four times.
		if(currentItem.retryCount > MAX_RETRIES)
		{
			if(currentItem.onFailed != null) currentItem.onFailed();
		}
		else
		{
			// The request goes to the back of the queue, so other waiting requests run first.
			listDownloads.Add(currentItem);
			if( currentItem.wwwDownload != null) currentItem.wwwDownload.Dispose();
			currentItem.wwwDownload = null;
		}

		if(Globals.IsLowMemoryDevice())
		{
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		currentItem = null;
	}
	
	private bool CheckTexture(Texture2D t, ref PackDownloadManagerItem currentItem)
	{
		// Don't-process requests skip the size rules; all others must be at least 100 pixels each
		// way, and main textures must also pass CheckMainTextureSize.
		if(t == null) return false;
		if(currentItem == null) return false;
		if(currentItem.isDontProcess) return true;
		if(t.width < 100 || t.height < 100) return false;
		if(!currentItem.isFeatured && !currentItem.isPreview && !currentItem.isRecommended && !CheckMainTextureSize(t)) return false;
		return true;
	}

	public static bool CheckMainTextureSize(Texture2D t)
	{
		if(t == null) return false;
		// Accepts only 600x600 or 1200x1200; e.g. 600x1200 fails both pairs and returns false.
		if((t.width != 600 || t.height != 600) && (t.width != 1200 || t.height != 1200)) return false;
		return true;
	}
	
	private void ProcessTexture(Texture2D t, PackDownloadManagerItem currentItem)
	{
		if (t != null && currentItem.packDataBase != null)
		{
			// Flags are tested in the order featured, preview, recommended, so a request with
			// several flags set is stored under the first one.
			if (currentItem.isFeatured)
			{
				currentItem.packDataBase.TextureFeatured = t;
				currentItem.packDataBase.TextureFeatured.name = currentItem.packDataBase.ID;
				if( currentItem.packDataBase.ThePackBaseFeatured != null) 
				{
					currentItem.packDataBase.ThePackBaseFeatured.SetTexturePreview(true);
				}
			}
			else if (currentItem.isPreview)
			{
				currentItem.packDataBase.TexturePreview = t;
                currentItem.packDataBase.TexturePreview.name = currentItem.packDataBase.ID;
				if( currentItem.packDataBase.ThePackBase != null) 
				{
					currentItem.packDataBase.ThePackBase.SetTexturePreview(false);
				}
			}
			else if(currentItem.isRecommended)
			{
				currentItem.packDataBase.TextureRecommended = t;
				currentItem.packDataBase.TextureRecommended.name = currentItem.packDataBase.ID;
			}
			else
			{
				// Only one main texture is kept: the previous item's reference is cleared before
				// the new one is stored.
				if (previousItem != null && previousItem.packDataBase != null)
				{
					previousItem.packDataBase.TextureMain = null;
				}

				previousItem = currentItem;
				currentItem.packDataBase.TextureMain = t;
                currentItem.packDataBase.TextureMain.name = currentItem.packDataBase.ID;
			}
		}
	}
	
	public static string GetCachedPath(string URL)
	{
		// Strips the asset-bundle base URL and swaps image extensions for .bin under
		// persistentDataPath; e.g. base + packs/a/b.jpg becomes persistentDataPath/packs/a/b.bin.
		return Application.persistentDataPath + "/" + URL.Replace(Globals.GetAssetBundleUrlConst(),string.Empty).Replace(".jpg",".bin").Replace(".jpeg",".bin").Replace(".png",".bin");
	}
	
	public static bool IsCached(string path)
	{
		// Null or empty paths and file-system errors both count as not cached.
		if(string.IsNullOrEmpty(path)) return false;

		try
		{
			return (File.Exists(path));
		}
		catch(Exception ){}

		return false;
	}

	public static void DeleteCachedFile(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch (Exception){}
	}

	public static void DeleteCachedFolder(string path)
	{
		try
		{
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
		}
		catch (Exception){}
	}
	
	private string GetResourcePath(string URL)
	{
		// Unlike GetCachedPath, this lower-cases the URL first and drops the extension entirely.
		return URL.ToLower().Replace(Globals.GetAssetBundleUrlConst(), string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty).Replace(".png", string.Empty);
	}
	
	/// <summary>
	/// Searches the slots first, then the queue, by exact URL match.
	/// </summary>
	private PackDownloadManagerItem FindPackDownloadManagerItem(string URL)
	{
		if( thread1 != null && thread1.url == URL) return thread1;
		if( thread2 != null && thread2.url == URL) return thread2;
		if( thread3 != null && thread3.url == URL) return thread3;
		
		for(int n=0; n<listDownloads.Count; n++)
		{
			PackDownloadManagerItem d = listDownloads[n];
			if( d != null && d.url == URL) return d;
		}
		
		return null;
	}
}

/// <summary>
/// One queued or running request: its flags and callbacks, plus a retry count and the last reported
/// progress, both starting at 0.
/// </summary>
public class PackDownloadManagerItem
{
	public WWW wwwDownload;
	public string url;
	public PackDataBase packDataBase;
	public bool isPreview;
	public bool isFeatured;
	public bool isRecommended;
	public bool isDownloadOnly;
	public bool isDontProcess;
	public Action<PackDataBase> onComplete;
	public Action onFailed;
	public Action<float> onDownloadUpdate;
	public Action<Texture2D> onGetTexture;
	public int retryCount;
	public float previousProgress;
	
	public PackDownloadManagerItem(string theURL,
	                               PackDataBase pdb, 
	                               bool theIsPreview, bool theIsFeatured, bool theIsRecommended,
	                               bool theIsDownloadOnly, bool theIsDontProcess,
	                               Action<PackDataBase> theOnComplete, Action theOnFailed, Action<float> theOnDownloadUpdate, Action<Texture2D> theOnGetTexture
	                              )
	{
		url = theURL;
		packDataBase = pdb;
		isPreview = theIsPreview;
		isFeatured = theIsFeatured;
		isRecommended = theIsRecommended;
		isDownloadOnly = theIsDownloadOnly;
		isDontProcess = theIsDontProcess;
		onComplete = theOnComplete;
		onFailed = theOnFailed;
		onDownloadUpdate = theOnDownloadUpdate;
		onGetTexture = theOnGetTexture;
	}
}
