/*
 * Subscribes to Chartboost plugin events while enabled. Cache results drive the shared
 * interstitial flow as in the AdMob and AppLovin handlers, the finish event closes the flow, and
 * the more-apps events are only logged. Caches and shows use the location last given to
 * NorvitiaAdSystem.ShowFullscreenAd.
 */
using UnityEngine;
using Prime31;


/// <summary>
/// Relays Chartboost interstitial results to the ad system; the static flags are shared with
/// NorvitiaAdSystem.
/// </summary>
public class NorvitiaChartboostEvents : MonoBehaviour
{
	public static bool CachedInterstitial;

	public static bool ShowingInterstitial;
	public static bool CanShowInterstitial;
	/// <summary>
	/// Seconds from request to cache within which the ad is still shown. After the reset to 0
	/// below, later caches measure against full game time and so stay cached.
	/// </summary>
	public const float TIME_CHECK = 6f;


	void OnEnable()
	{
		Chartboost.didCacheInterstitialEvent += didCacheInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent += didFailToCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent += didFinishInterstitialEvent;
		Chartboost.didCacheMoreAppsEvent += didCacheMoreAppsEvent;
		Chartboost.didFailToCacheMoreAppsEvent += didFailToCacheMoreAppsEvent;
		Chartboost.didFinishMoreAppsEvent += didFinishMoreAppsEvent;
	}
	
	
	void OnDisable()
	{
		Chartboost.didCacheInterstitialEvent -= didCacheInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent -= didFailToCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent -= didFinishInterstitialEvent;
		Chartboost.didCacheMoreAppsEvent -= didCacheMoreAppsEvent;
		Chartboost.didFailToCacheMoreAppsEvent -= didFailToCacheMoreAppsEvent;
		Chartboost.didFinishMoreAppsEvent -= didFinishMoreAppsEvent;
	}

	void didCacheInterstitialEvent( string location )
	{
		// Requested at 20 and cached at 25 gives 5, under the limit, so the ad shows if a show is
		// pending and caching mode is off.
		float timingChecked = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
	
		Debug.Log("didCacheInterstitialEvent - "+location+" - "+timingChecked);
		CachedInterstitial = true;

		if (!Globals.TheAdSystem.showFinishedLevelAd)
		{
			if (CanShowInterstitial)
			{
				if (timingChecked < TIME_CHECK)
					ShowInterstitial();
				else
					Globals.TheAdSystem.AfterFullscreenAd();
			}
		}
		
		NorvitiaAdSystem.timeRequestedInterstitial = 0;
	}
	
	void didFailToCacheInterstitialEvent( string location, string error )
	{
		float timingChecked = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
		
		Debug.Log("didFailToCacheInterstitialEvent, "+timingChecked+": " + location + ", " + error);
		CachedInterstitial = false;
		
		if (!Globals.TheAdSystem.showFinishedLevelAd)
		{
			if (CanShowInterstitial)
			{
				// A failure in time continues after chartboost in the list, or after random when
				// lastAdSystem holds it; otherwise the flow ends.
				if (timingChecked < TIME_CHECK)
				{
					if (Globals.TheAdSystem.lastAdSystem == NorvitiaAdSystem.AD_SYSTEM_RANDOM)
						Globals.TheAdSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_RANDOM);
					else
						Globals.TheAdSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_CHARTBOOST);
				}
				else
					Globals.TheAdSystem.AfterFullscreenAd();
			}
		}
		
		// Cleared even on late failures, so a later cache is kept but not shown.
		CanShowInterstitial = false;
	}
	
	public static void ShowInterstitial()
	{
		if (CachedInterstitial)
			Chartboost.showInterstitial(Globals.TheAdSystem.lastAdLocation);
	
		// Reset even when nothing was cached, so a later request must cache again.
		CachedInterstitial = false;
		ShowingInterstitial = true;
		CanShowInterstitial = false;
	}
	
	void didFinishInterstitialEvent( string location, string reason )
	{
		Debug.Log("didFinishInterstitialEvent: " + reason);
		
		// A closed ad ends the flow, whatever the reason.
		ShowingInterstitial = false;
		CanShowInterstitial = false;
		
		Globals.TheAdSystem.AfterFullscreenAd();
	}

	void didCacheMoreAppsEvent( string location )
	{
		Debug.Log( "didCacheMoreAppsEvent" );
	}
	
	
	void didFailToCacheMoreAppsEvent( string location, string error )
	{
		Debug.Log( "didFailToCacheMoreAppsEvent: " + error );
	}
	
	
	void didFinishMoreAppsEvent( string location, string reason )
	{
		Debug.Log( "didFinishMoreAppsEvent: " + reason );
	}
}
