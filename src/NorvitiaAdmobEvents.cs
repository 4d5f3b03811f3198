/*
 * Listens to AdMob plugin events while enabled. Each interstitial load result becomes a show, a
 * move to the next provider, or the end of the ad flow; banner events are only logged.
 */
using Prime31;
using UnityEngine;


/// <summary>
/// Relays AdMob interstitial results to the ad system; the static flags are shared with
/// NorvitiaAdSystem.
/// </summary>
public class NorvitiaAdmobEvents : MonoBehaviour
{
	public static bool CachedInterstitial;
	
	public static bool ShowingInterstitial;
	public static bool CanShowInterstitial;
	/// <summary>
	/// Seconds after the request within which a loaded ad may still be shown; a later ad is only
	/// kept cached.
	/// </summary>
	public const float TIME_CHECK = 6f;
	
	
	void OnEnable()
	{
		AdMob.receivedAdEvent += receivedAdEvent;
		AdMob.failedToReceiveAdEvent += failedToReceiveAdEvent;
		AdMob.interstitialReceivedAdEvent	+= interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent	+= interstitialFailedToReceiveAdEvent;
	}


	void OnDisable()
	{
		AdMob.receivedAdEvent -= receivedAdEvent;
		AdMob.failedToReceiveAdEvent -= failedToReceiveAdEvent;
		AdMob.interstitialReceivedAdEvent	-= interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent	-= interstitialFailedToReceiveAdEvent;
	}

	void receivedAdEvent()
	{
		Debug.Log( "receivedAdEvent" );
	}
	
	
	void failedToReceiveAdEvent( string error )
	{
		Debug.Log( "failedToReceiveAdEvent: " + error );
	}
	
	void interstitialReceivedAdEvent()
	{
		// Requested at Time.time 10 and loaded at 14 gives 4, so the ad is shown; loaded at 17
		// gives 7, and the flow ends instead. After the reset below, a later event measures from
		// 0, so it nearly always exceeds the limit.
		float timingChecked = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
	
		Debug.Log("interstitialReceivedAdEvent - "+timingChecked);
		CachedInterstitial = true;
		
		if (!Globals.TheAdSystem.showFinishedLevelAd)
		{
			if (CanShowInterstitial)
			{
				if (Prime31.AdMob.isInterstitalReady() && timingChecked < TIME_CHECK)
					ShowInterstitial();
				else
					Globals.TheAdSystem.AfterFullscreenAd();
			}
		}
		
		NorvitiaAdSystem.timeRequestedInterstitial = 0;
	}

	void interstitialFailedToReceiveAdEvent( string error )
	{
		float timingChecked = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
		
		Debug.Log("interstitialFailedToReceiveAdEvent, "+timingChecked+": " + error);
		CachedInterstitial = false;
		
		if (!Globals.TheAdSystem.showFinishedLevelAd)
		{
			if (CanShowInterstitial)
			{
				if (timingChecked < TIME_CHECK)
				{
					// A failure within the limit continues the list after admob, or after the
					// random entry when that entry picked this provider.
					if (Globals.TheAdSystem.lastAdSystem == NorvitiaAdSystem.AD_SYSTEM_RANDOM)
						Globals.TheAdSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_RANDOM);
					else
						Globals.TheAdSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_ADMOB);
				}
				else
					Globals.TheAdSystem.AfterFullscreenAd();
			}
		}
		
		CanShowInterstitial = false;
	}
	
	
	public static void ShowInterstitial()
	{
		// The flags are cleared even when no ad is ready, so a new request must go through
		// NorvitiaAdSystem again.
		if (AdMob.isInterstitalReady())
			AdMob.displayInterstital();
	
		CachedInterstitial = false;
		ShowingInterstitial = true;
		CanShowInterstitial = false;
	}
	
	public static void ClosedInterstitial()
	{
		ShowingInterstitial = false;
		CanShowInterstitial = false;
		
		Globals.TheAdSystem.AfterFullscreenAd();
	}
}
