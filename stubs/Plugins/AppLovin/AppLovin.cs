// Stand-in for the AppLovin SDK: logs each call; an interstitial never loads ("LOADFAILED" is sent to the listener object on the next frame).
using UnityEngine;

public static class AppLovin
{
	private static string listenerName;

	public static void InitializeSdk()
	{
		Debug.Log("AppLovin.InitializeSdk");
	}

	public static void SetUnityAdListener(string gameObjectName)
	{
		Debug.Log("AppLovin.SetUnityAdListener: " + gameObjectName);
		listenerName = gameObjectName;
	}

	public static void PreloadInterstitial()
	{
		Debug.Log("AppLovin.PreloadInterstitial");
		ServiceAnswers.Later(() =>
		{
			GameObject listener = listenerName == null ? null : GameObject.Find(listenerName);
			if (listener != null)
			{
				listener.SendMessage("onAppLovinEventReceived", "LOADFAILED");
			}
		});
	}

	public static void ShowInterstitial()
	{
		Debug.Log("AppLovin.ShowInterstitial");
	}
}
