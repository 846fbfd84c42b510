/*
 * Credits Bucks earned through Flurry incentivized installs. RunServiceIfNeeded asks
 * FlurryRewardsService for installs newer than the timestamp kept in KeychainPrefs. It runs at
 * Start, on resume launches, and when the app returns after the offer wall was opened, unless a
 * fetched setting disables it. A positive total is added once InventoryManager exists, and the
 * newest install time is saved.
 */
using UnityEngine;
using System;
using System.Collections;

public class FlurryRewardsHandler : MonoBehaviour {
    private const string LATEST_INSTALL_TIMESTAMP_KEY = "FlurryRewardsHandlerLatestInstallTimestamp";

    private FlurryRewardsService service;
    public static bool openedOfferWall;
    private float lastServiceAttempt;

    private static FlurryRewardsHandler s_Instance = null;
    public static FlurryRewardsHandler instance {
        get { return s_Instance; }
    }

    void Awake() {
        Destroy(gameObject);
    }

    void Start() {
        service = new FlurryRewardsService();
        service.gotCrackBucksDelegate += ServiceGotBucks;
        FLIPCallbacks.ResumeLaunchDetected += SessionInit;
        RunServiceIfNeeded();
    }

    void OnDestroy() {
        FLIPCallbacks.ResumeLaunchDetected -= SessionInit;
        if (service != null) {
            service.gotCrackBucksDelegate -= ServiceGotBucks;
        }
    }

    void SessionInit() {
        RunServiceIfNeeded();
    }

    void OnApplicationPause(bool pause) {
        if (!pause && openedOfferWall) {
            RunServiceIfNeeded();
        }
    }

    /// <summary>
    /// A total of zero leaves both the inventory and the stored timestamp unchanged.
    /// </summary>
    void ServiceGotBucks(int amount, double lastInstallTimestamp) {
        if (amount > 0) {
            StartCoroutine(WhenInventoryManagerLoaded(() => {
                UtilScript.Log("**\n**\n** FLURRY GOT BUCKS: " + amount + "\n**\n**");
                InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, amount, InventoryManager.TransactionType.Earned);
                // The round-trip R format keeps the double exact. The next double.Parse therefore
                // restores the same value, and the service's strict greater-than test skips
                // installs already credited.
                KeychainPrefs.SetString(LATEST_INSTALL_TIMESTAMP_KEY, lastInstallTimestamp.ToString("R"));
                KeychainPrefs.Save();
            }));
        }
    }

    void RunServiceIfNeeded() {
        bool disabled = FetchSettings.GetInstance.GetSetting<bool>(false, new string[] { "DisableFlurryRewardsService" });
        if (disabled) return;

        // Throttle on real time: the first call always fetches and later ones only after 60
        // seconds. For example, calls at 30s, 75s and 95s fetch, skip and fetch.
        if (lastServiceAttempt == 0f || Time.realtimeSinceStartup - lastServiceAttempt > 60f) {
            lastServiceAttempt = Time.realtimeSinceStartup;

            double timestamp = 0.0;
            if (KeychainPrefs.HasKey(LATEST_INSTALL_TIMESTAMP_KEY)) {
                timestamp = double.Parse(KeychainPrefs.GetString(LATEST_INSTALL_TIMESTAMP_KEY));
            }
            service.FetchInstallsAfterTimestamp(timestamp);
        }
    }

    IEnumerator WhenInventoryManagerLoaded(Action action) {
        while (InventoryManager.instance == null) {
            yield return null;
        }
        action();
    }
}
