/*
 * Static gate for the single banner ad. Show and Hide record the wanted state, DisableOverride
 * suppresses the banner whatever that state is, and Refresh calls the provider only when the
 * wanted state differs from isBannerVisible. The provider is chosen once by platform and
 * initialized lazily on first display.
 */
using UnityEngine;

public static class BannerAdManager {
	private static IBannerProvider provider;
	private static bool isInitialized;
	private static bool isBannerVisible, isShowing, disableOverride;

	static BannerAdManager() {
		if (GameConstants.app_platform == "Google") {
			provider = new AndroidBannerProvider();
		} else {
			provider = new EmptyBannerProvider();
		}
		
		isBannerVisible = false;
		isShowing = false;
	}

	public static bool IsShowing
	{
		get { return isShowing && !disableOverride; }
	}

    public static bool DisableOverride
    {
        get { return disableOverride; }
        set
        {
            disableOverride = value;
            Refresh();
        }
    }

	private static void TryInitialize() {
		if (isInitialized) return;
		
		provider.Initialize();
		isInitialized = true;
	}
	
	public static void Show() {
		isShowing = true;
		Refresh();
	}
	
	public static void Hide() {
		isShowing = false;
		Refresh();
	}
	
	/// <summary>
	/// Example: Show() while DisableOverride is true leaves the banner hidden; setting the override
	/// back to false then shows it.
	/// </summary>
	private static void Refresh() {
		if (IsShowing && !isBannerVisible) {
			TryInitialize();
			provider.Show();
			isBannerVisible = true;
		} else if (!IsShowing && isBannerVisible) {
			provider.Hide();
			isBannerVisible = false;
		}
	}
}
