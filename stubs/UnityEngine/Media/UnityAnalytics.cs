// Stand-in for the Unity engine: UnityEngine.Cloud.Analytics (UnityAnalytics calls are logged and answer Ok; nothing is sent).
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public static class UnityAnalytics
	{
		public static AnalyticsResult StartSDK(string appId)
		{
			Debug.Log("UnityAnalytics.StartSDK(" + appId + ")");
			return AnalyticsResult.Ok;
		}

		/// <summary>
		/// Item count and size are never checked, so TooManyItems and SizeLimitReached never come
		/// back, unlike Unity.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> parts = new List<string>();
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					parts.Add(pair.Key + "=" + pair.Value);
				}
			}
			Debug.Log("UnityAnalytics.CustomEvent(" + customEventName + ", {" + string.Join(", ", parts) + "})");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Debug.Log("UnityAnalytics.Transaction(" + productId + ", " + amount + " " + currency + ")");
			return AnalyticsResult.Ok;
		}
	}
}
