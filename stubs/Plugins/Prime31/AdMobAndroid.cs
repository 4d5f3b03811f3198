// Stand-in for Prime31 AdMobAndroid: banner and interstitial requests, logged and answered "no fill" on the next frame.
namespace Prime31
{
	public enum AdMobAndroidAd
	{
		phone_320x50,
	}

	public enum AdMobAdPlacement
	{
		BottomCenter,
	}

	public static class AdMobAndroid
	{
		// The game never calls init, so the SDK is never initialised.
		public static bool isInitialized
		{
			get { return false; }
		}

		public static void requestInterstital(string interstitialUnitId)
		{
			EtceteraAndroid.LogCall("AdMobAndroid", "requestInterstital", interstitialUnitId);
			ServiceAnswers.Later(() => AdMob.FailInterstitial("no fill"));
		}

		public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
		{
			EtceteraAndroid.LogCall("AdMobAndroid", "createBanner", adUnitId, type, placement);
			ServiceAnswers.Later(() => AdMob.FailBanner("no fill"));
		}

		public static void hideBanner(bool shouldHide)
		{
			EtceteraAndroid.LogCall("AdMobAndroid", "hideBanner", shouldHide);
		}
	}
}
