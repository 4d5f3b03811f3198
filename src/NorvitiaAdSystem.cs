/*
 * Decides when fullscreen and banner ads may appear, and sends each interstitial request through a
 * remotely ordered list of providers. Every entry point first runs the same gates (Android 2.x,
 * the KulKar and KulFyr options, a promo code, no network) and stops if any applies; the
 * interstitial paths also call AfterFullscreenAd. ShowFullscreenAd records the request time and
 * starts at the head of OnlineOptions.interstitialsetup2. Each provider's event class calls
 * CallNextAdSystem again with its own name when a load fails, so the list advances one provider
 * per failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NorvitiaAdSystem
{

//		AD Locations
	public const string AD_INTERSTITIAL_ALL				= "Startup";
	public const string AD_INTERSTITIAL_STARTUP			= "Startup";
	public const string AD_INTERSTITIAL_RESUME			= "Pause";
	public const string AD_INTERSTITIAL_FINISHEDPUZZLE	= "LevelComplete";

	public const string AD_SYSTEM_ADMOB = "admob";
	public const string AD_SYSTEM_CHARTBOOST = "chartboost";
	public const string AD_SYSTEM_APPLOVIN = "applovin";
	public const string AD_SYSTEM_RANDOM = "random";

	/// <summary>
	/// Time.time of the latest interstitial request. The provider event classes measure against it
	/// with a 6 second limit and reset it to 0 after a load.
	/// </summary>
	public static float timeRequestedInterstitial = 0;

	public bool hasRunBannerInit;
	public bool createdBannerAd;
	public bool isShowingBannerAd;
	/// <summary>
	/// While true, provider calls and load events only cache interstitials and never display them.
	/// </summary>
	public bool showFinishedLevelAd;
	/// <summary>
	/// Keeps the list entry, so it stays "random" rather than the provider that entry resolved to,
	/// and a failure continues after the random entry.
	/// </summary>
	public string lastAdSystem;
	public DateTime lastSessionTime = DateTime.Now;
	public string lastAdLocation = "None";
	static Dictionary<string,int> bi;

	public void Init()
	{

		CreateBannerAd();

		ShowStartupFullscreenAd();
	}


	public bool IsNotSupported()
	{
		// Matches Unity's OS string for any Android 2.x release, which gets no ads at all.
		if (SystemInfo.operatingSystem.Contains("Android OS 2."))
			return true;

		return false;
	}


	public string GetSupportedSystems()
	{
		string systems = AD_SYSTEM_ADMOB+","+AD_SYSTEM_CHARTBOOST+","+AD_SYSTEM_APPLOVIN+","+AD_SYSTEM_RANDOM;

		// Yields "admob,chartboost,applovin,random"; list entries are tested against this string
		// with Contains.
		return systems.Trim().ToLower();
	}


	public string GetNextAdSystem(string current)
	{
		string systems = GetSupportedSystems();
		// The remote order, comma separated, lowercased and with empty entries dropped.
		string[] listedSystems = OnlineOptions.interstitialsetup2.Trim().ToLower().Split(new string[]{","},  StringSplitOptions.RemoveEmptyEntries);

		if (string.IsNullOrEmpty(current))
		{
			foreach (string quickAdSystem in listedSystems)
			{
				if (systems.Contains(quickAdSystem))
				{
					return quickAdSystem; // start with the first available
				}
			}
		}
		else
		{
			// Example: with the list "chartboost,admob,random" and current "chartboost" this
			// returns "admob". With current "random", or a name not in the list, it reaches the
			// end and returns empty.
			bool found = false;

			foreach (string quickAdSystem in listedSystems)
			{
				if (found)
				{
					if (systems.Contains(quickAdSystem))
					{
						return quickAdSystem; // continue to the next available
					}
				}
				else if (quickAdSystem == current)
				{
					found = true; // continue to the first available
				}
			}
		}

		return string.Empty;
	}


	/// <summary>
	/// Tries up to 30 random picks and never returns "random" itself; an empty remote list makes
	/// listedSystems empty and Range(0, 0) returns 0, so indexing listedSystems throws.
	/// </summary>
	public string GetRandomAdSystem()
	{
		string systems = GetSupportedSystems();
		string[] listedSystems = OnlineOptions.interstitialsetup2.Trim().ToLower().Split(new string[]{","},  StringSplitOptions.RemoveEmptyEntries);

		for (int a = 0; a < 30; ++a)
		{
			string quickAdSystem = listedSystems[UnityEngine.Random.Range(0, listedSystems.GetUpperBound(0) + 1)];
			if (systems.Contains(quickAdSystem))
			{
				if (quickAdSystem != AD_SYSTEM_RANDOM)
					return quickAdSystem;
			}
		}

		return string.Empty;
	}


	public void CallNextAdSystem(string current)
	{
		string nextAdSystem = GetNextAdSystem(current);
		// An empty result means the list is used up, so the ad flow ends here.
		if (string.IsNullOrEmpty(nextAdSystem))
		{
			AfterFullscreenAd();
			return;
		}

		lastAdSystem = nextAdSystem;

		// The resolved provider is not stored, so lastAdSystem keeps "random" for the failure
		// handlers.
		if (nextAdSystem == AD_SYSTEM_RANDOM)
			nextAdSystem = GetRandomAdSystem();

		switch (nextAdSystem)
		{
			// An empty string from GetRandomAdSystem, or any unknown name, falls to the default
			// and tries AdMob.
			case AD_SYSTEM_ADMOB:	default:
				ShowFullscreenAdAdmob();
				break;
			
			case AD_SYSTEM_CHARTBOOST:
					ShowFullscreenAdChartboost(lastAdLocation);
				break;
			
			case AD_SYSTEM_APPLOVIN:
				ShowFullscreenAdApplovin();
				break;
		}
	}
   
	
	public void PrepareFinishedLevelAd()
	{
		if (IsNotSupported())
			return;

		if (Globals.TheOptions.KulKar)
			return;
		if (Globals.TheOptions.KulFyr)
			return;
		
		if (Globals.HasPromoCode())
			return;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;

		if (showFinishedLevelAd) // we already there
			return;

		// Set before the request so later calls return early. isCaching skips the three minute
		// throttle, and the providers only preload.
		showFinishedLevelAd = true;

		ShowFullscreenAd(AD_INTERSTITIAL_STARTUP, true);
	}


	void ShowStartupFullscreenAd()
	{
		if (Globals.TheOptions.KulKar)
		{
			AfterFullscreenAd();
			return;
		}
		if (Globals.TheOptions.KulFyr)
		{
			AfterFullscreenAd();
			return;
		}

		if (IsNotSupported())
		{
			AfterFullscreenAd();
			return;
		}
		
		if (Globals.HasPromoCode())
		{
			AfterFullscreenAd();
			return;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			AfterFullscreenAd();
			return;
		}
		
		// Never shown on the first launch; afterwards only when the remote showad1 is 1.
		if (!Globals.TheOptions.FirstLaunch)
		{
			if (OnlineOptions.showad1 == 1)
			{
				ShowFullscreenAd(AD_INTERSTITIAL_STARTUP, false);
			}
			else
				AfterFullscreenAd();
		}
		else
			AfterFullscreenAd();
	}
	
	public void AfterFullscreenAd()
	{
	}
	
	public void ShowFullscreenAd(string adLocation, bool isCaching = false)
	{
		// Stored before the gates; the Chartboost cache and show calls read it as their location.
		lastAdLocation = adLocation;
	
		if (IsNotSupported())
		{
			AfterFullscreenAd();
			return;
		}
		
		if (Globals.TheOptions.KulKar)
		{
			AfterFullscreenAd();
			return;
		}
		if (Globals.TheOptions.KulFyr)
		{
			AfterFullscreenAd();
			return;
		}
		
		if (Globals.HasPromoCode())
		{
			AfterFullscreenAd();
			return;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			AfterFullscreenAd();
			return;
		}
		
		if (!isCaching)
		{
			// Limits real shows to one per three minutes: with LastShownFullscreenAd 100 and now
			// 102 the gap is 2, so no ad. The stamp is taken at request time, before any provider
			// has loaded.
			if (Globals.GetDateTimeNowAsMinutes() - Globals.TheOptions.LastShownFullscreenAd < 3f)
			{
				AfterFullscreenAd();
				return;
			}
			
			Globals.TheOptions.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes();
		}
	
		timeRequestedInterstitial = Time.time; // used to check is ad lies around too long
		CallNextAdSystem(string.Empty);
	}

	public void ShowFullscreenAdApplovin()
	{
		// Marks a pending show, so the load event displays the ad if it arrives within the time
		// limit.
		NorvitiaApplovinEvents.CanShowInterstitial = true;

		// If an ad is already cached, it shows at once unless caching mode is on. If nothing is
		// cached, a load starts and its event decides. A cached ad in caching mode is left for
		// later.
		if (NorvitiaApplovinEvents.CachedInterstitial && !showFinishedLevelAd)
			NorvitiaApplovinEvents.ShowInterstitial();
		else if (!NorvitiaApplovinEvents.CachedInterstitial)
			AppLovin.PreloadInterstitial();
	}
	
	public void ShowFullscreenAdAdmob()
	{
		if (!Prime31.AdMobAndroid.isInitialized)
		{
			// An uninitialised AdMob counts as a failure and moves on to the entry after admob.
			CallNextAdSystem(AD_SYSTEM_ADMOB);
			return;
		}

		NorvitiaAdmobEvents.CanShowInterstitial = true;

		if (NorvitiaAdmobEvents.CachedInterstitial && !showFinishedLevelAd)
			NorvitiaAdmobEvents.ShowInterstitial();
		else if (!NorvitiaAdmobEvents.CachedInterstitial)
			LoadFullscreenAdAdmob();
	}

	public void LoadFullscreenAdAdmob()
	{
		// Other platform types request nothing, so no load event follows.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
		{
			Prime31.AdMobAndroid.requestInterstital("ADMOB_INTERSTITIAL_ID_GOOGLEPLAY");
		}
		else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung)
		{
			Prime31.AdMobAndroid.requestInterstital("ADMOB_INTERSTITIAL_ID_SAMSUNG");
		}
		else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
		{
			Prime31.AdMobAndroid.requestInterstital("ADMOB_INTERSTITIAL_ID_AMAZON");
		}
	}

	public void ShowFullscreenAdChartboost(string adLocation)
	{
		NorvitiaChartboostEvents.CanShowInterstitial = true;
		
		if (NorvitiaChartboostEvents.CachedInterstitial && !showFinishedLevelAd)
			NorvitiaChartboostEvents.ShowInterstitial();
		else if (!NorvitiaChartboostEvents.CachedInterstitial)
			Prime31.Chartboost.cacheInterstitial(adLocation);
	}

	public void CreateBannerAd()
	{
		if (IsNotSupported())
			return;

		if (Globals.TheOptions.KulKar)
			return;
		if (Globals.TheOptions.KulFyr)
			return;
		
		if (Globals.HasPromoCode())
			return;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		hasRunBannerInit = true;
	}
	
	public void ShowBannerAd()
	{
		if (IsNotSupported())
			return;

		if (isShowingBannerAd)
			return;

		if (Globals.TheOptions.KulKar)
			return;
		if (Globals.TheOptions.KulFyr)
			return;
		
		if (Globals.HasPromoCode())
			return;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;

		// Banners also need the remote showad3 to be 1.
		if (OnlineOptions.showad3 != 1)
			return;

		if (!hasRunBannerInit)
			CreateBannerAd();

		// The first show creates the banner at bottom center; later shows only unhide it. The flag
		// is set even if creation throws, so creation is not retried.
		if (!createdBannerAd)
		{
			string androidId = "ADMOB_BANNER_ID_GOOGLEPLAY";
			if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
				androidId = "ADMOB_BANNER_ID_AMAZON";
			else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung)
				androidId = "ADMOB_BANNER_ID_SAMSUNG";

			try
			{
				Prime31.AdMobAndroid.createBanner(androidId, Prime31.AdMobAndroidAd.phone_320x50, Prime31.AdMobAdPlacement.BottomCenter);
			}
			catch (Exception)
			{
				
			}

			createdBannerAd = true;
		}
		else
		{
			// resume the ads
			try
			{
				Prime31.AdMobAndroid.hideBanner(false);
			}
			catch (Exception)
			{
				
			}
		}

		isShowingBannerAd = true;
	}
	
	public void HideBannerAd()
	{
		// Only hides a banner this class marked as shown; the flag is cleared even if the call
		// throws.
		if (!isShowingBannerAd)
			return;
		
		try
		{
			Prime31.AdMobAndroid.hideBanner(true);
		}
		catch (Exception)
		{
			
		}

		isShowingBannerAd = false;
	}
}
