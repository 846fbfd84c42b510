/*
 * Wraps the Tapjoy featured-app ad on Android. FetchAd asks the Tapjoy connect instance for an ad
 * through a Java observer built with this GameObject's name and the Response method. ShowAd shows
 * only an available ad and then starts the next fetch.
 */
using UnityEngine;
using System;

public class TapjoyAndroidAdListener : MonoBehaviour {
    private AndroidJavaObject javaObject;

    /// <summary>
    /// Null until a response arrives; FetchAd resets it and sets false at once when no connect
    /// instance is returned.
    /// </summary>
    private bool? adResult = null;

    public bool ReceivedResponse {
        get { return adResult.HasValue; }
    }

    public bool HasAd {
        get { return adResult.HasValue ? adResult.Value : false; }
    }

    public Action<bool> RequestFinished = (a) => { };

    public void FetchAd() {
        adResult = null;

        var connect = GetTapjoyConnect();
        if(connect != null) {
            connect.Call("getFeaturedApp", GetJavaObject());
        }
        else {
            adResult = false;
        }
    }

    public bool ShowAd() {
        bool success = false;
        if(adResult.HasValue && adResult.Value) {
            var connect = GetTapjoyConnect();
            connect.Call("showFeaturedAppFullScreenAd");

            success = true;

            FetchAd();
        }

        adResult = null;
        return success;
    }

    AndroidJavaObject GetJavaObject() {
        if(javaObject == null) {
            // The observer is built with this GameObject name and the method name Response.
            name = "TapjoyAndroidAdListener";
            javaObject = new AndroidJavaObject("com.brinerex.unityplugin.TapjoyFeaturedAppObserver", name, "Response");
        }

        return javaObject;
    }

    AndroidJavaObject GetTapjoyConnect() {
        var cls = new AndroidJavaClass("com.tapjoy.TapjoyConnect");
        return cls.CallStatic<AndroidJavaObject>("getTapjoyConnectInstance");
    }

    // The response from the request
    void Response(string result) {
        Debug.Log("Response: " + result);

        // Any reply other than exactly "true" counts as no ad.
        var hasAd = (result == "true");
        adResult = hasAd;

        RequestFinished(hasAd);
    }
}
