using UnityEngine;

/// <summary>
/// The game's own banner view. Ads are not shown here, so a tap is only logged.
/// </summary>
public class NorvitiaAdBanner : MonoBehaviour
{
	public void ButtonClickedAd()
	{
		Globals.Log("Clicked Norvitia banner ad.");
	}
}
