using UnityEngine;

/// <summary>
/// The game's own fullscreen ad view. Ads are not shown here, so it holds nothing.
/// </summary>
public class NorvitiaAdInterstitial : MonoBehaviour
{
}
