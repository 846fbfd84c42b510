/*
 * Android offerwall provider that works through Java classes via AndroidJavaObject. Initialize
 * creates a currency manager bound to the current activity and names this GameObject and its
 * BalanceCallback method as the target for balance updates. ShowOfferwall hands the comma-joined
 * wall order, the device id and reward amounts to a wall manager object. BalanceCallback consumes
 * the reported balance and credits it to the offerwall manager as Bucks.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiWallAndroid : OfferwallProvider {

	const string GAMEOBJECT_NAME = "MultiWallAndroid";
	const string GAMEOBJECT_METHOD = "BalanceCallback";
	const string SPONSORPAY_SECRET = "YOUR_SPONSORPAY_SECRET";
	const string AARKI_APP = "YOUR_AARKI_APP_ID";
	const string AARKI_SECRET = "YOUR_AARKI_SECRET";
	const string TAPJOY_APP = "YOUR_TAPJOY_APP_ID";
	const string TAPJOY_SECRET = "YOUR_TAPJOY_SECRET";

	/// <summary>
	/// Names in the configured order that are outside this set are dropped by GetOrder.
	/// </summary>
	static readonly HashSet<string> ValidOfferwallNames = new HashSet<string>{
		"sponsorpay",
		"tapjoy",
		"aarki",
		"flurry"
	};

	static readonly List<string> DefaultOrder = new List<string>{
		"flurry",
		"tapjoy",
		"sponsorpay",
		"aarki"
	};

	AndroidJavaClass unityPlayerClass;
	AndroidJavaObject currentActivity;
	AndroidJavaObject currencyManager;

	public override bool SupportsPlatform(RuntimePlatform platform) {
		// Decides by the app platform string, not by the platform argument.
		return GameConstants.app_platform == "Google";
	}

	public override void Initialize() {
		unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// The argument order must match the Java constructor: context, callback object and method,
		// four enable flags, then the keys.
		currencyManager = 
			new AndroidJavaObject("com.brinerex.currency.CurrencyManager",
         	// Selects context
			currentActivity,
			// Object name, method to fire
			GAMEOBJECT_NAME, GAMEOBJECT_METHOD,
			// Sponsorpay
			true,
			// Aarki
			true,
			// Tapjoy
			true,
			// Flurry
			true,
			// The rest of the keys
			SPONSORPAY_SECRET, GameConstants.FLURRY_ANDROID_KEY(), 
			AARKI_APP, AARKI_SECRET, 
			TAPJOY_APP, TAPJOY_SECRET);
	}

	public override bool HasOffers() {
		return GetOrder().Count > 0;
	}
	public override void ShowOfferwall() {
		List<string> order = GetOrder();
		// For example, the default order is sent as "flurry,tapjoy,sponsorpay,aarki".
		string prefString = string.Join(",", order.ToArray());
		string udid = AndroidUtils.GetUDID();
		FetchSettings fs = FetchSettings.GetInstance;
		// Reward amounts are read from the AndroidAds settings, falling back to 5 and 10, and are
		// passed as strings.
		string freeRewardString = fs.GetSetting<int>(5, "AndroidAds", "FlurryOfferRewardFree").ToString();
		string paidRewardString = fs.GetSetting<int>(10, "AndroidAds", "FlurryOfferRewardPaid").ToString();
		AndroidJavaObject wallManager = new AndroidJavaObject("com.brinerex.unityplugin.multiwall.WallManager",
			prefString, udid,
			currentActivity,
			freeRewardString,
			paidRewardString,
			"Bucks",
			GameConstants.FLURRY_ANDROID_KEY(),
			AARKI_APP,
			TAPJOY_APP);
	}

	public override void CheckForNewCurrency() {
		Debug.Log("CHECKING FOR CURRENCY");
		currencyManager.Call("startCheckingForBalanceUpdate");
	}

	public void BalanceCallback() {
		float currency = currencyManager.Call<float>("requestCurrentBalance");
		// Currency is credited only when the Java side reports it consumed. RoundToInt rounds
		// halves to even, so a balance of 2.5 credits 2.
		bool consumed = currencyManager.Call<bool>("consumeCurrency", currency);
		if (consumed) {
			int roundedCurrency = Mathf.RoundToInt(currency);
			offerwallManager.GotCurrency(InventoryManager.ComsumableType.Bucks, roundedCurrency);
		}
	}

	List<string> GetOrder() {
		List<string> order = FetchSettings.GetInstance.GetListSetting<string>(DefaultOrder, 
			"AndroidAds", "OfferwallOrder");
		// An empty list is returned as it is; otherwise unknown names are filtered out, so
		// ["flurry","foo"] gives ["flurry"].
		if (order.Count == 0) {
			return order;
		}
		return order.FindAll(x => ValidOfferwallNames.Contains(x));
	}
}
