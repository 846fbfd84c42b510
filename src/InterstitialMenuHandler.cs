/*
 * Shows a loading view, decides whether to run pull messaging or an interstitial ad, and then
 * hands control back through finishedAction. Activate calls StartAds, which counts the attempt and
 * checks three gates against remote "AdProfiles" settings picked by user type: the stored launch
 * count, the time since the last dismissed ad, and the attempts made this session. If the gates
 * pass, pull messaging runs if it is due; otherwise a no-ads purchase or a missing interstitial
 * ends at once, and a shown ad ends on dismissal. Set finishedAction before Activate, because each
 * branch either calls it or passes it to pull messaging.
 */
using UnityEngine;
using System;

public class InterstitialMenuHandler : MonoBehaviour, IMenuHandler
{
    public GenericLoadingMenuView view;

    public Action finishedAction;
    /// <summary>
    /// Counts StartAds calls this run, including ones that fail the gates; with runsBeforeAds 2,
    /// the third Activate is the first that can pass.
    /// </summary>
    int attemptsThisSession = 0;
    /// <summary>
    /// Null until an interstitial is dismissed, then the realtimeSinceStartup at dismissal; only
    /// EnoughTimeBetweenAds reads it.
    /// </summary>
    float? lastAdView = null;


    #region IMenuHandler implementation

    public bool ShowBanners { get { return false; } }
    public bool CanUseBackButton { get { return false; } }
    public bool AddToMenuStack { get { return false; } }

    private const bool AdDebug = true;

    private void AdDebugMsg(string str)
    {
        Debug.Log("ADS: " + str);
    }


    void Awake()
    {
        // Starts inactive; the menu only appears through Activate.
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        view.UpdateMessage(string.Empty);

        view.Show();

        StartAds();


    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        view.Hide();
    }

    #endregion

    public bool QualifiesForAds()
    {
        // The checks short-circuit, so once one gate fails the later gates are not evaluated and
        // log nothing.
        if (!EnoughLaunchesForAds() || !EnoughTimeBetweenAds() || !EnoughSessionRunsForAds())
        {
            Debug.LogError("DON'T QUALIFY FOR ADS...");
            return false;
        }

        Debug.LogError("DOES QUALIFY FOR ADS...");

        return true;
    }

    private void StartAds()
    {
        // Incremented before the gates are checked, so attempts rejected by the gates still count
        // toward runsBeforeAds.
        attemptsThisSession++;

        if (!QualifiesForAds()){
            finishedAction();
            return;
        }


        Debug.LogError("DOES QUALIFY FOR ADS");

        if (YerdyHandler.Instance.ShouldRunPullMessaging())
        {
            Debug.Log("[InterstitialMenuHandler] - run pull messaging from InterstitialMenuHandler");
            StartCoroutine(YerdyHandler.Instance.RunPullMessaging(finishedAction));
         }
         else
         {
            Debug.Log("[InterstitialMenuHandler] - NO pull messaging from InterstitialMenuHandler, try getting interstitial");

            if (InventoryManager.instance.IsNoAdsPurchased())
            {
                Debug.Log("[InterstitialMenuHandler] - no ads is purchased ");
                finishedAction();
            }
            else if (BrinerexAdsManager.Instance.HasInterstitial())

            {
                Debug.Log("[InterstitialMenuHandler] - show interstitial ");

                // The dismissal handler is registered before the ad is shown so the dismissal is
                // caught; only this path records lastAdView.
                BrinerexInterstitialManager.instance.setDismissalDelegate(delegate()
                {
                    Debug.Log("Interstitial Dismissed...");
                    lastAdView = Time.realtimeSinceStartup;
                    finishedAction();
                });


                BrinerexAdsManager.Instance.ShowInterstitial();
            }
            else
            {
                Debug.Log("[InterstitialMenuHandler] -no interstitial available");
                finishedAction();
            }

           
        }
    
    }

    bool EnoughLaunchesForAds()
    {

        // Settings are read under "Paying" or "Regular" depending on premium status.
        var userType = (Yerdy.IsPremiumUser()) ? "Paying" : "Regular";

        // Defaults to 0 when the setting is missing, so any launch count above 0 qualifies.
        var launchesBeforeAds = FetchSettings.GetInstance.GetSetting<int>(0, "AdProfiles", userType, "launchesBeforeAds");

        var currentLaunches = KeychainPrefs.GetInt("LaunchCountForAds", 0);

        KeychainPrefs.Save();


        AdDebugMsg("currentLaunches > launchesBeforeAds -> " + (currentLaunches > launchesBeforeAds));

        // Strict comparison: with launchesBeforeAds 3, the fourth counted launch is the first to
        // qualify.
        return (currentLaunches > launchesBeforeAds);

    }

    bool EnoughTimeBetweenAds()
    {

        // No ad dismissed yet this run, so the time gate passes.
        if (!lastAdView.HasValue)
            return true;

        var userType = (Yerdy.IsPremiumUser()) ? "Paying" : "Regular";

        var timeBetweenAds = FetchSettings.GetInstance.GetSetting<float>(60f, "AdProfiles", userType, "timeBetweenAds");

        AdDebugMsg("Mathf.Abs(Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds -> " + (Mathf.Abs(Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds));


        // Example: ad dismissed at 100 s, now 170 s, default 60 s gives 70 > 60, so ads are
        // allowed.
        return (Mathf.Abs(Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds);
    }


    bool EnoughSessionRunsForAds()
    {
        var userType = (Yerdy.IsPremiumUser()) ? "Paying" : "Regular";

        var runsBeforeAds = FetchSettings.GetInstance.GetSetting<int>(0, "AdProfiles", userType, "runsBeforeAds");

        AdDebugMsg("(attemptsThisSession > runsBeforeAds) -> " + (attemptsThisSession > runsBeforeAds));
        AdDebugMsg("attemptsThisSession = " + attemptsThisSession + " runsBeforeAds = " + runsBeforeAds );

        return (attemptsThisSession > runsBeforeAds);
    }


}
