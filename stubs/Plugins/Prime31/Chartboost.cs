// Stand-in for Prime31 Chartboost: init, interstitial caching and showing, logged; caching fails on the next frame (no ad).
using System;

namespace Prime31
{
	public static class Chartboost
	{
		public static event Action<string> didCacheInterstitialEvent;
		public static event Action<string, string> didFailToCacheInterstitialEvent;
		public static event Action<string, string> didFinishInterstitialEvent;
		public static event Action<string> didCacheMoreAppsEvent;
		public static event Action<string, string> didFailToCacheMoreAppsEvent;
		public static event Action<string, string> didFinishMoreAppsEvent;

		public static void init(string appId, string appSignature, string gameObjectName, string extra, bool shouldRequestInterstitialsInFirstSession)
		{
			EtceteraAndroid.LogCall("Chartboost", "init", appId, appSignature, gameObjectName, extra, shouldRequestInterstitialsInFirstSession);
		}

		public static void cacheInterstitial(string location)
		{
			EtceteraAndroid.LogCall("Chartboost", "cacheInterstitial", location);
			ServiceAnswers.Later(() =>
			{
				if (didFailToCacheInterstitialEvent != null)
				{
					didFailToCacheInterstitialEvent(location, "no ad");
				}
			});
		}

		public static void showInterstitial(string location)
		{
			EtceteraAndroid.LogCall("Chartboost", "showInterstitial", location);
		}
	}
}
