/*
 * Game-over ad provider that runs Tapjoy featured-app ads on the Google platform. RunAd creates a
 * child TapjoyAndroidAdListener on first use, sets status Running and restarts the WaitOnAds
 * coroutine. WaitOnAds shows an already fetched ad, or fetches one and waits up to TIMEOUT
 * seconds, and it ends in Success or Failed.
 */
using UnityEngine;
using System.Collections;

public class TapjoyAndroidAdProvider : GameOverAdProvider {

    /// <summary>
    /// Real-time seconds to wait for a fetch response.
    /// </summary>
    private const float TIMEOUT = 100f;

    private TapjoyAndroidAdListener adListener;
    private bool? hasAd = null;
    private AdStatus adStatus = AdStatus.Failed;

    public override string GetAdTag() {
        return "TapjoyAndroid";
    }

    public override bool RunAd() {
        adStatus = AdStatus.Failed;
        // Outside Google it starts nothing and leaves the status Failed.
        if (GameConstants.app_platform != "Google") return false;

        StartAdRequest();
        return true;
    }

    public override AdStatus GetAdStatus() {
        return adStatus;
    }


    private void StartAdRequest() {
        if(adListener == null) {
            var go = new GameObject();
            go.transform.parent = gameObject.transform;
            adListener = go.AddComponent<TapjoyAndroidAdListener>();
        }

        // Stopping by name first keeps two waits from running at once when RunAd is called again.
        StopCoroutine("WaitOnAds");
        adStatus = AdStatus.Running;
        StartCoroutine("WaitOnAds");
    }

    IEnumerator WaitOnAds() {
        yield return null;

        // We haven't done this yet. wait for a response.
        if(!adListener.ReceivedResponse || (adListener.ReceivedResponse && !adListener.HasAd)) {
            // A previous "no ad" answer is fetched again rather than reused.
            adListener.FetchAd();

            var startTime = Time.realtimeSinceStartup;
            // Checks once per frame; if TIMEOUT passes without a response, the branch below sets
            // Failed.
            while(Time.realtimeSinceStartup - startTime < TIMEOUT) {
                if(adListener.ReceivedResponse)
                    break;
                yield return null;
            }

            if(adListener.ReceivedResponse && adListener.HasAd) {
                adStatus = adListener.ShowAd() ? AdStatus.Success : AdStatus.Failed;
            }
            else {
                adStatus = AdStatus.Failed;
            }
        }
        // We already have an ad.
        else {
            adStatus = adListener.ShowAd() ? AdStatus.Success : AdStatus.Failed;
            yield break;
        }
    }
}
