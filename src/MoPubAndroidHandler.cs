using UnityEngine;

[RequireComponent(typeof(MoPubAndroidManager))]
public class MoPubAndroidHandler : MonoBehaviour {

    void Awake() {
        MoPubAndroidManager.onAdLoadedEvent += AdViewDidLoadAd;
    }

    void OnDestroy() {
        MoPubAndroidManager.onAdLoadedEvent -= AdViewDidLoadAd;
    }

    void AdViewDidLoadAd() {
        // If the ad successfully loads but we're supposed to not show it, hide it again
        if (!BannerAdManager.IsShowing) {
            MoPubAndroid.hideBanner(true);
        }
    }
}
