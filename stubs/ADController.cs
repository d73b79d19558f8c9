// Stand-in for the ad service: logs the interstitial and the banner hiding.
using UnityEngine;

public class ADController {
	public static void TryShowInterestitial() {
		Debug.Log("[ads] interstitial");
	}

	public static void HideBanner() {
		Debug.Log("[ads] banner hidden");
	}
}
