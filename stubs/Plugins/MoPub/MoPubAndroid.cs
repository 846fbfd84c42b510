// Stand-in for the MoPub Android plugin: prints banner changes; a created banner reports itself loaded at once.
using UnityEngine;

public enum MoPubAdPlacement { MoPubAdPlacementBottomCenter }

public static class MoPubAndroid
{
	public static void createBanner(string adUnitId, MoPubAdPlacement placement)
	{
		Debug.Log("MoPub: banner " + adUnitId + " created at " + placement);
		MoPubAndroidManager.RaiseAdLoaded();
	}

	public static void hideBanner(bool shouldHide)
	{
		Debug.Log("MoPub: banner " + (shouldHide ? "hidden" : "shown"));
	}
}
