// Stand-in for Prime31 AdMob: the ad events and interstitial calls; a service that never has an ad to show.
using System;

namespace Prime31
{
	public static class AdMob
	{
		public static event Action receivedAdEvent;
		public static event Action<string> failedToReceiveAdEvent;
		public static event Action interstitialReceivedAdEvent;
		public static event Action<string> interstitialFailedToReceiveAdEvent;

		public static bool isInterstitalReady()
		{
			EtceteraAndroid.LogCall("AdMob", "isInterstitalReady", false);
			return false;
		}

		public static void displayInterstital()
		{
			EtceteraAndroid.LogCall("AdMob", "displayInterstital");
		}

		internal static void FailBanner(string error)
		{
			if (failedToReceiveAdEvent != null)
			{
				failedToReceiveAdEvent(error);
			}
		}

		internal static void FailInterstitial(string error)
		{
			if (interstitialFailedToReceiveAdEvent != null)
			{
				interstitialFailedToReceiveAdEvent(error);
			}
		}
	}
}
