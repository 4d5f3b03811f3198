/*
 * Receives AppLovin's state strings as messages on this GameObject and maps three of them onto the
 * shared interstitial flow: hidden ends the flow, loaded may show, and failed moves on. Other
 * strings are only logged.
 */
using UnityEngine;


public class NorvitiaApplovinEvents : MonoBehaviour
{
	public static bool CachedInterstitial;

	public static bool ShowingInterstitial;
	public static bool CanShowInterstitial;
	public const float TIME_CHECK = 6f;
	
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
    	// Registers this GameObject by name; DontDestroyOnLoad keeps it alive across scenes, so
    	// events still arrive.
    	AppLovin.SetUnityAdListener(this.gameObject.name);
	}
	
	void onAppLovinEventReceived(string ev)
	{
		Debug.Log("State: "+ev);
		
		if (string.Equals(ev, "HIDDENINTER"))
		{
			Debug.Log("didFinishInterstitialEvent: " + ev);
			
			ShowingInterstitial = false;
			CanShowInterstitial = false;

			Globals.TheAdSystem.AfterFullscreenAd();
		}
		if (string.Equals(ev, "LOADEDINTER"))
		{
			float timingChecked = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;

			Debug.Log("didCacheInterstitialEvent: " + ev+" - "+timingChecked);
			CachedInterstitial = true;
			
			if (!Globals.TheAdSystem.showFinishedLevelAd)
			{
				if (CanShowInterstitial)
				{
					// Unlike the AdMob handler, readiness is not checked again; CachedInterstitial
					// alone guards the show.
					if (timingChecked < TIME_CHECK)
						ShowInterstitial();
					else
						Globals.TheAdSystem.AfterFullscreenAd();
				}
			}
			
			NorvitiaAdSystem.timeRequestedInterstitial = 0;
		}
		if (string.Equals(ev, "LOADFAILED"))
		{
			float timingChecked = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;

			Debug.Log("didFailToCacheInterstitialEvent, "+timingChecked+": " + ev);
			CachedInterstitial = false;
			
			if (!Globals.TheAdSystem.showFinishedLevelAd)
			{
				if (CanShowInterstitial)
				{
					if (timingChecked < TIME_CHECK)
					{
						// A failure within 6 seconds tries the entry after applovin, or after
						// random when that was the list entry; later failures end the flow.
						if (Globals.TheAdSystem.lastAdSystem == NorvitiaAdSystem.AD_SYSTEM_RANDOM)
							Globals.TheAdSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_RANDOM);
						else
							Globals.TheAdSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_APPLOVIN);
					}
					else
						Globals.TheAdSystem.AfterFullscreenAd();
				}
			}
			
			CanShowInterstitial = false;
		}
	}
	
	public static void ShowInterstitial()
	{
		if (CachedInterstitial)
			AppLovin.ShowInterstitial();
	
		CachedInterstitial = false;
		ShowingInterstitial = true;
		CanShowInterstitial = false;
	}
}
