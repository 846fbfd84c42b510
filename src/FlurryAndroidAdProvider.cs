/*
 * Game-over ad provider tagged FlurryAndroid whose RunAd sets its status to Failed and returns
 * false. SetupAppCircle separately enables the Flurry AppCircle with a fixed intent string.
 */
using UnityEngine;

public class FlurryAndroidAdProvider : GameOverAdProvider {
    private const string Intent = "com.brinerex.Streaker.BrinerexAppCircle";
    private const string HookName = "INTERSTITIAL";

    public FlurryAndroidDialog dialog;
    private AdStatus adStatus = AdStatus.Failed;

    public static void SetupAppCircle() {
        FlurryAndroid.enableAppCircle(Intent);
    }

    public override string GetAdTag() {
        return "FlurryAndroid";
    }

    public override bool RunAd() {
        adStatus = AdStatus.Failed;
        return false;
    }

    public override AdStatus GetAdStatus() {
        return adStatus;
    }
}
