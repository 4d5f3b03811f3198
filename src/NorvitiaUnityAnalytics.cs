/*
 * Starts Unity Analytics when the component starts, discarding any exception the start throws.
 */
using System;
using UnityEngine;

public class NorvitiaUnityAnalytics : MonoBehaviour 
{
	private void Start()
	{
		try
		{
			UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK( "YOUR_UNITY_ANALYTICS_PROJECT_ID" );
		}
		catch (Exception)
		{

		}
	}
}
