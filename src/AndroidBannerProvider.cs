/*
 * Banner provider backed by the MoPub Android plugin. Initialize creates a bottom-centered banner
 * and hides it at once, so it stays hidden until Show is called; Show and Hide only toggle its
 * visibility.
 */
using UnityEngine;

public class AndroidBannerProvider : IBannerProvider {
	private const string AD_UNIT_ID = "YOUR_MOPUB_AD_UNIT_ID";
	
	public void Initialize ()
	{
		MoPubAndroid.createBanner(AD_UNIT_ID, MoPubAdPlacement.MoPubAdPlacementBottomCenter);
        MoPubAndroid.hideBanner(true);
        Debug.Log("MOPUB DROID: Initialize");
	}
	
	public void Show () {
        MoPubAndroid.hideBanner(false);
        Debug.Log("MOPUB DROID: Show");
	}
	
	public void Hide () {
        MoPubAndroid.hideBanner(true);
        Debug.Log("MOPUB DROID: Hide");
	}
}
