// Stand-in for the maker's ad wrapper BrinerexAdsManager: prints banner changes; its interstitial is always loaded and closes as soon as it shows.
using UnityEngine;

public class BrinerexAdsManager
{
	public static readonly BrinerexAdsManager Instance = new BrinerexAdsManager();

	public bool HasInterstitial()
	{
		return true;
	}

	public void ShowInterstitial()
	{
		Debug.Log("BrinerexAds: interstitial shown");
		Debug.Log("BrinerexAds: interstitial closed");
		BrinerexInterstitialManager.instance.Dismissed();
	}

	public void ShowBanner()
	{
		Debug.Log("BrinerexAds: banner shown");
	}

	public void HideBanner()
	{
		Debug.Log("BrinerexAds: banner hidden");
	}
}
