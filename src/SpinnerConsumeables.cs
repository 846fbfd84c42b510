/*
 * Keeps the player's spin and free-spin counts in KeychainPrefs, grants timed free-spin bonuses
 * measured against network time, and builds the Android local notifications that announce upcoming
 * bonuses. Awake registers the first instance, loads the prize assets, subscribes to the
 * notification scheduling event and calls Connect. Connect hands ParsePrizes to FetchPrizes and
 * runs CalculateConsumables. ParsePrizes overwrites rates, awards, messages and prize fields from
 * server JSON, then runs CalculateConsumables again. The time stored under LAST_REWARDED_KEY is
 * the shared state: RewardFreeSpin and UseUpASpin write it, CalculateConsumables reads it, and
 * UpdateNotifications schedules each tier's notification from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class SpinnerConsumeables : MonoBehaviour
{
    private static string SPIN_COUNT_KEY = InventoryManager.ComsumableType.Spins.ToString();
    private static string CURRENCY_COUNT_KEY = InventoryManager.ComsumableType.Bucks.ToString();
    private const string FREE_SPIN_KEY = "SpinnerManager.freeSpinCount";
    public const string LAST_REWARDED_KEY = "SpinnerManager.lastRewarded";
    private const string CONSECUTIVE_DAYS_KEY = "SpinnerManager.consecutiveDays";

    /// <summary>
    /// Bonuses come in three tiers, each an interval in hours paired with an amount: 24 hours gives
    /// 1 spin, 120 hours gives 3 and 336 hours gives 5, until ParsePrizes replaces these values.
    /// </summary>
    int _freeSpinAwarded = 1;

    int _freeSpinRate2 = 120;
    int _freeSpinAwarded2 = 3;
    string notifyMessage2 = "You've earned three free spins";

    int _freeSpinRate3 = 336;
    int _freeSpinAwarded3 = 5;
    string notifyMessage3 = "You've earned five free spins";

    int spinlessPlays = 3;
    string notifyMessage = "You've earned a Free Spin";
    /// <summary>
    /// No grant happens while the free-spin count is at or above this cap. A grant still adds its
    /// whole amount, so with 0 free spins and a cap of 1, a tier-3 grant leaves 5.
    /// </summary>
    int maxFreeSpinsAwarded = 1;

    int _freeSpinRate = 24;
    string _maxPrizeDesc = "350 <";
    int _spinPrice = 15;
    double _trialProb = 1d;

    /// <summary>
    /// Free spins are counted inside _spinCount as well, because grants add to both counts and
    /// spending removes from both.
    /// </summary>
    int _freeSpinCount;

    /// <summary>
    /// Only the time of day of these two values is used; UpdateNotifications moves them onto each
    /// reward's date.
    /// </summary>
    DateTime dndStart;
    DateTime dndEnd;

    [HideInInspector]
    public int totalSpins = 0;

    /// <summary>
    /// Holds the three notifications built by UpdateNotifications; null means ScheduleNotifications
    /// has nothing to add.
    /// </summary>
    List<AndroidNotification> localSpinNotifications;
    List<SpinPrize> _spinPrizes = new List<SpinPrize>();

    public delegate void FreeSpinEarnedDelegate();
    FreeSpinEarnedDelegate freeSpinEarnedDelegate;

    void Awake()
    {

        // Only the first instance is kept across scene loads, but every instance still loads
        // prizes and subscribes below.
        if (myInstance == null)
        {
            myInstance = this;
            DontDestroyOnLoad(gameObject);
        }

        UnityEngine.Object[] allPrizes = Resources.LoadAll("Prizes", typeof(SpinPrize));

        foreach (UnityEngine.Object o in allPrizes)
        {
            SpinPrize p = (SpinPrize)o;
            p.Start();
            _spinPrizes.Add(p);

            // totalSpins is the sum of the counts stored under each prize's PrefsKey, read after
            // that prize's Start has run.
            totalSpins += KeychainPrefs.GetInt(p.PrefsKey(), 0);
        }

        _spinPrizes.Sort();

        LocalNotificationsManager.ScheduleNotificationEvent += ScheduleNotifications;

        Connect();
    }

    void OnDestroy()
    {
        // Removes the handler so the static event no longer calls a destroyed object.
        LocalNotificationsManager.ScheduleNotificationEvent -= ScheduleNotifications; 
    }

    public void Connect()
    {
        FetchPrizes.GetInstance.SetPrizeDataDelegate(ParsePrizes);
        CalculateConsumables();
    }

    /// <summary>
    /// Returns true when network time is unavailable; in that case it grants nothing and leaves the
    /// notification list unchanged.
    /// </summary>
    public bool CalculateConsumables()
    {
        bool offlineMode = false;
        GetSpinCount();

        DateTime today = FetchTime.GetInstance().GetNtpTime();

        if (DateTime.MinValue != today)
        {
            // A new DateTime equals DateTime.MinValue, so a missing key counts as never rewarded
            // and grants the tier-1 amount.
            DateTime lastRewarded = new DateTime();

            if (KeychainPrefs.HasKey(LAST_REWARDED_KEY))
            {
                lastRewarded = DateTime.Parse(KeychainPrefs.GetString(LAST_REWARDED_KEY));
            }

            if (DateTime.MinValue == lastRewarded)
            {
                RewardFreeSpin(today, _freeSpinAwarded);
            } 
            else
            {
                // Tiers are checked from the longest interval to the shortest. Example: last
                // reward 130 hours ago, cap 1, no free spins. The 336-hour tier has not elapsed;
                // the 120-hour tier grants 3. The 24-hour check still compares against the old
                // local lastRewarded and passes, but RewardFreeSpin returns because 3 is at least
                // the cap.
                int[] rates = { _freeSpinRate3, _freeSpinRate2, _freeSpinRate};
                int[] awards = { _freeSpinAwarded3, _freeSpinAwarded2, _freeSpinAwarded };

                for (int i = 0; i < 3; i++)
                {
                	TimeSpan rewardInterval = new TimeSpan(rates[i], 0, 0);
                	// If today minus the interval is not earlier than lastRewarded, at least
                	// rates[i] hours have passed.
                	DateTime nextBonusRewardTime = today.Subtract(rewardInterval);

	                if( DateTime.Compare(nextBonusRewardTime, lastRewarded) >= 0)
	                {
						RewardFreeSpin(today, awards[i]);	                	
	                }
                }
            }

            // Cleared so that nothing stale is scheduled if the list is not rebuilt below.
            localSpinNotifications = null;
			
			// Notifications are built only while below the cap, because no grant can happen
			// otherwise.
			if(notifyMessage != null && _freeSpinCount < maxFreeSpinsAwarded)
			{
            	// From the reward time stored last, which a grant above may just have moved.
            	UpdateNotifications(DateTime.Parse(KeychainPrefs.GetString(LAST_REWARDED_KEY)));
            }

            if(null != LocalNotificationsManager.Instance){
				LocalNotificationsManager.Instance.ForceReschedule(); 
            }
        } else
        {
			offlineMode = true;
        }
        // Reloads the fields so they reflect whatever the grants saved.
        GetSpinCount();

        return offlineMode; 
    }

    public void SetSpinEarnedDelegate(FreeSpinEarnedDelegate del)
    {
        // The delegate is multicast, so adding the same handler twice makes it fire twice.
        freeSpinEarnedDelegate += del;
    }

    public void UnsetSpinEarnedDelegate(FreeSpinEarnedDelegate del)
    {
        freeSpinEarnedDelegate -= del;
    }

    void RewardFreeSpin(DateTime today, int amount)
    {
        GetSpinCount();

        if(_freeSpinCount >= maxFreeSpinsAwarded)
        {
            return;
        }

        _spinCount += amount;
        _freeSpinCount += amount;


        // The time is stored as UTC in the "u" sortable format, the string that
        // CalculateConsumables parses back.
        KeychainPrefs.SetString(LAST_REWARDED_KEY, today.ToUniversalTime().ToString("u"));
        KeychainPrefs.SetInt(SPIN_COUNT_KEY, _spinCount);
        KeychainPrefs.SetInt(FREE_SPIN_KEY, _freeSpinCount);
        KeychainPrefs.Save();

        if (freeSpinEarnedDelegate != null)
        {
            freeSpinEarnedDelegate();
        }
    }

    public int GetSpinlessPlays()
    {
        return spinlessPlays;
    }

    public bool HasFreeSpins()
    {
        return _freeSpinCount > 0;
    }

    /// <summary>
    /// Reads prefs directly, so it works without an instance; HasFreeSpins uses the cached field,
    /// which is only as fresh as the last GetSpinCount.
    /// </summary>
    public static bool HasFreeSpinsStatic()
    {
        return KeychainPrefs.GetInt(FREE_SPIN_KEY, 0) > 0; 
    }

    public int GetSpinCount()
    {
        _spinCount = KeychainPrefs.GetInt(SPIN_COUNT_KEY, 0);
        _freeSpinCount = KeychainPrefs.GetInt(FREE_SPIN_KEY, 0);
        _currencyCount = KeychainPrefs.GetInt(CURRENCY_COUNT_KEY, 0);

        return _spinCount;
    }

    int _spinCount;

    int _currencyCount;
    public int FreeSpinRate { get { return _freeSpinRate; } }
    public string MaxPrizeDesc { get { return _maxPrizeDesc; } }
    public int SpinPrice { get { return _spinPrice; } }
    public int SpinCount { get { return _spinCount; } }
    public int CurrencyCount { get { return _currencyCount; } }
    public double TrialProb { get { return _trialProb; } }

    public List<SpinPrize> SpinPrizes { get { return _spinPrizes; } }

    void ParsePrizes(string dataString)
    {
        if (string.IsNullOrEmpty(dataString))
        {
            UtilScript.LogError("unable to extract prizing data from network");
            return;
        }

        Dictionary<string, object> data = Json.Deserialize(dataString) as Dictionary<string, object>;

        if (data == null)
        {
            UtilScript.LogError("Network prizes parsing error");
            return;
        }

        // The language name comes from Unity's SystemLanguage enum, for example "English". Each
        // localized dictionary below falls back to its "default" entry.
        string language = Application.systemLanguage.ToString();

        // The meta keys used here without a ContainsKey check are required, and a missing one
        // throws and ends parsing. The spinPrice, maxFreeSpinsAwarded and maxPrizeDesc keys are
        // optional and otherwise keep their current values.
        Dictionary<string, object> meta = data["meta"] as Dictionary<string, object>;
        _trialProb = Convert.ToDouble(meta["trialProb"]);
        _freeSpinRate = Convert.ToInt32(meta["freeSpinRate"]);
        _freeSpinAwarded = Convert.ToInt32(meta["freeSpinAwarded"]);

        _freeSpinRate2 = Convert.ToInt32(meta["freeSpinRate2"]);
        _freeSpinAwarded2 = Convert.ToInt32(meta["freeSpinAwarded2"]);

        _freeSpinRate3 = Convert.ToInt32(meta["freeSpinRate3"]);
        _freeSpinAwarded3 = Convert.ToInt32(meta["freeSpinAwarded3"]);

        if (meta.ContainsKey("spinPrice")){
            _spinPrice = Convert.ToInt32(meta["spinPrice"]);
        } 

        if (meta.ContainsKey("maxFreeSpinsAwarded")){
            maxFreeSpinsAwarded = Convert.ToInt32(meta["maxFreeSpinsAwarded"]);
        } 

        dndStart = DateTime.Parse( (string)meta["dndStart"]);
        dndEnd = DateTime.Parse( (string)meta["dndEnd"]);

        if (meta.ContainsKey("maxPrizeDesc")){
            _maxPrizeDesc = Convert.ToString(meta["maxPrizeDesc"]);       
        } 

        Dictionary<string, object> notifyMessages = meta["notifyMessage"] as Dictionary<string, object>;
        if(notifyMessages.ContainsKey(language))
        {
            notifyMessage = (string)notifyMessages[language];
        } 
        else{
            notifyMessage = (string)notifyMessages["default"];
        }

        Dictionary<string, object> notifyMessages2 = meta["notifyMessage2"] as Dictionary<string, object>;
        if(notifyMessages2.ContainsKey(language))
        {
            notifyMessage2 = (string)notifyMessages2[language];
        } 
        else{
            notifyMessage2 = (string)notifyMessages2["default"];
        }

        Dictionary<string, object> notifyMessages3 = meta["notifyMessage3"] as Dictionary<string, object>;
        if(notifyMessages3.ContainsKey(language))
        {
            notifyMessage3 = (string)notifyMessages3[language];
        } 
        else{
            notifyMessage3 = (string)notifyMessages3["default"];
        }

        spinlessPlays = Convert.ToInt32(meta["spinlessPlays"]);

        // Prizes
        foreach (SpinPrize p in _spinPrizes)
        {
            // A prize with no entry keeps the values from its asset.
            if (!data.ContainsKey(p.prizeTag))
            {
                UtilScript.LogError("Network prizes missing entry for " + p.prizeTag);
                continue;
            }

            Dictionary<string, object> prizeData = data[p.prizeTag] as Dictionary<string, object>;

            if (prizeData.ContainsKey("available"))
            {
                p.available = (bool)prizeData["available"];
            }

            if (prizeData.ContainsKey("featured"))
            {
                p.featured = (bool)prizeData["featured"];
            }

            if (prizeData.ContainsKey("weight"))
            {
                p.weight = Convert.ToInt32(prizeData["weight"]);
            }

            // An "amount" entry requires the prize to be a SpinPrizeConsumable; any other prize
            // type fails the cast.
            if(prizeData.ContainsKey("amount"))
            {
                ((SpinPrizeConsumable)p).consumableCount = Convert.ToInt32(prizeData["amount"]);
            }

            // Every prize listed in the data must have a descriptions map.
            Dictionary<string, object> descriptions = prizeData["descriptions"] as Dictionary<string, object>;
            if (descriptions.ContainsKey(language))
            {
                p.description = (string)descriptions[language];
            } 
            else{
                p.description = (string)descriptions["default"];
            }
        }

        // Runs the reward check again so the new rates, amounts and cap apply at once.
        CalculateConsumables();
    }

    /// <summary>
    /// Always takes one spin off the total, and one free spin when any remain. With network time
    /// known and the count now below the cap, the last-rewarded time is reset to now, so the next
    /// bonus countdown starts from this spin. Example: using the only free spin at 10:00 with a cap
    /// of 1 makes the 24-hour grant due at 10:00 the next day.
    /// </summary>
    public void UseUpASpin()
    {
        _spinCount--;

        if( HasFreeSpins() )
        {
			_freeSpinCount--;
            DateTime now = FetchTime.GetInstance().GetNtpTime();
            localSpinNotifications = null;

            if(DateTime.MinValue != now && notifyMessage != null && _freeSpinCount < maxFreeSpinsAwarded)
            {
                KeychainPrefs.SetString(LAST_REWARDED_KEY, now.ToUniversalTime().ToString("u"));
            	UpdateNotifications(now);	
            }

            if(null != LocalNotificationsManager.Instance){
            	LocalNotificationsManager.Instance.ForceReschedule(); 
            }
        }
        
        KeychainPrefs.SetInt(SPIN_COUNT_KEY, _spinCount);
        KeychainPrefs.SetInt(FREE_SPIN_KEY, _freeSpinCount);
        KeychainPrefs.Save();
    }

    private void UpdateNotifications(DateTime lastRewarded)
    {
        localSpinNotifications = new List<AndroidNotification>();
        string[] notifications = {notifyMessage, notifyMessage2, notifyMessage3};
        int[] rates = { _freeSpinRate, _freeSpinRate2, _freeSpinRate3};
        int[] awards = { _freeSpinAwarded, _freeSpinAwarded2, _freeSpinAwarded3 };

        for (int i = 0; i < 3; i++)
        {
            // Tier i is due rates[i] hours after lastRewarded and is then moved out of the quiet
            // window on its own date.
            DateTime reward = lastRewarded.AddHours(rates[i]);

            dndStart = new DateTime(reward.Year, reward.Month, reward.Day, dndStart.Hour, dndStart.Minute, dndStart.Second);
            dndEnd = new DateTime(reward.Year, reward.Month, reward.Day, dndEnd.Hour, dndEnd.Minute, dndEnd.Second);

            // Example with quiet hours from 22:00 to 09:00: a reward due at 06:00 moves to 09:00
            // the same day, and one due at 23:30 moves to 09:00 the next day.
            if(DateTime.Compare(reward, dndEnd) < 0)
            {
                UtilScript.Log("notification before dndEnd " + dndEnd);
                reward = dndEnd;
            } 
            else if(DateTime.Compare(reward, dndStart) > 0)
            {
                UtilScript.Log("notification after dndStart " + dndEnd);
                reward = dndEnd.AddDays(1);
            }

            // In debug builds the notifications fire 0, 1 and 2 minutes after lastRewarded,
            // ignoring quiet hours.
            if (UnityEngine.Debug.isDebugBuild)
            {
                reward = lastRewarded.AddMinutes(i);
            }

            reward = reward.ToUniversalTime();

            AndroidNotification n = new AndroidNotification();

            n.notificationId = 1;
            n.title = "Snow Surfers!";
            n.tickerText = notifications[i];
            // Converted to milliseconds since the Unix epoch.
            n.notifyTime = (long)UtilScript.UnixTime(reward) * 1000;
            n.alertBody = notifications[i];

            localSpinNotifications.Add(n);
        }
    }

    /// <summary>
    /// Handler for LocalNotificationsManager's scheduling event. It commits the three built
    /// notifications only when network time is available and the free-spin count is below the cap.
    /// </summary>
    void ScheduleNotifications()
    {
        bool haveTime = DateTime.MinValue != FetchTime.GetInstance().GetNtpTime();

        if(localSpinNotifications != null && haveTime && _freeSpinCount < maxFreeSpinsAwarded)
        {
            // UpdateNotifications always fills the list with exactly three entries, so indexes 0
            // to 2 exist whenever it is non-null.
            for (int i = 0; i < 3; i++)
            {
                AndroidNotification n = localSpinNotifications[i];
                AndroidNotificationBinding.AddNotification(n);
            }

            AndroidNotificationBinding.CommitNotifications();
        }
    }

    private static SpinnerConsumeables myInstance;

    /// <summary>
    /// Returns the first instance registered in Awake, or null before any Awake has run.
    /// </summary>
    public static SpinnerConsumeables GetInstance
    {
        get
        {
            return myInstance;
        }
    }
}
