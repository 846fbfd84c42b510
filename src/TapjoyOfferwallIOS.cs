/*
 * iOS offerwall provider that connects through TapjoyPlugin and turns earned points into Bucks.
 * Initialize renames the GameObject and registers that name as the callback target, so the
 * plugin's messages reach the public callback methods here. CheckForNewCurrencyInternal waits for
 * a connect result, fetches the point balance, spends all of it and credits the spent amount. Each
 * plugin step is awaited by polling a nullable field that the matching callback fills in.
 */
using UnityEngine;
using System.Collections;

public class TapjoyOfferwallIOS : OfferwallProvider {

	const string GAMEOBJECT_NAME = "TapjoyOfferwallIOS";

	string APP_ID {
		get {
			if (GamePlatform.app_platform == "iOS-Payed") {
				return "YOUR_TAPJOY_PAID_APP_ID";
			}
			return "YOUR_TAPJOY_FREE_APP_ID";
		}
	}

	string APP_SECRET {
		get {
			if (GamePlatform.app_platform == "iOS-Payed") {
				return "YOUR_TAPJOY_PAID_SECRET";
			}
			return "YOUR_TAPJOY_FREE_SECRET";
		}
	}

	/// <summary>
	/// Stays null until a connect callback arrives; HasOffers treats null as false.
	/// </summary>
	bool? connected;

	/// <summary>
	/// Prevents overlapping currency checks, and every exit path of the coroutine clears it.
	/// </summary>
	bool checkingForCurrency;

	public override bool SupportsPlatform(RuntimePlatform platform) {
		return platform == RuntimePlatform.IPhonePlayer;
	}
	
	public override void Initialize() {
		// The name must match the one given to SetCallbackHandler so that callbacks find this
		// object.
		name = GAMEOBJECT_NAME;
		TapjoyPlugin.SetCallbackHandler(GAMEOBJECT_NAME);
		StartTapjoy();
	}

	public override bool HasOffers() {
		return connected ?? false;
	}

	public override void ShowOfferwall() {
		string prefix = GamePlatform.app_platform == "iOS-Payed" ? "Paid" : "Free";
		// When a "TapjoyWebURL" value exists under the Paid or Free key, it opens in the browser
		// instead of the native wall.
		string url = FetchSettings.GetInstance.GetSetting<string>(null, "TapjoyWebURL", prefix);
		if (url != null) {
			Application.OpenURL(url);
		}else {
			TapjoyPlugin.ShowOffers();
		}
	}

	public override void CheckForNewCurrency() {
		if (!checkingForCurrency) {
			StartCoroutine(CheckForNewCurrencyInternal());
		}
	}

	void StartTapjoy() {
		UtilScript.Log("Starting Tapjoy!");
		TapjoyPlugin.RequestTapjoyConnect(APP_ID, APP_SECRET);
	}

	//Callbacks

	public void TapjoyConnectSuccess(string message) {
		UtilScript.Log("Tapjoy connected: " + message);
		connected = true;
		offerwallManager.RefreshAvailability();
		CheckForNewCurrency();
	}

	public void TapjoyConnectFail(string message) {
		UtilScript.Log("Tapjoy connect failed: " + message);
		connected = false;
		offerwallManager.RefreshAvailability();
	}

	IEnumerator EchoCoroutine(string msg) {
		int i = 0;
		while (i < 10) {
			yield return null;
			i++;
		}
		UtilScript.Log(msg);
	}

	IEnumerator CheckForNewCurrencyInternal() {
		UtilScript.Log("Tapjoy -> checking for currency");
		checkingForCurrency = true;
		while (!connected.HasValue) {
			yield return null;
		}
		if (!connected.Value) {
			checkingForCurrency = false;
			UtilScript.Log("Tapjoy -> connected.Value == false");
			yield break;
		}
		// Reset before each request so that the wait below ends only on this request's callback.
		fetchedTapPoints = null;
		TapjoyPlugin.GetTapPoints();
		while (!fetchedTapPoints.HasValue) {
			yield return null;
		}
		if (fetchedTapPoints.Value <= 0) {
			checkingForCurrency = false;
			UtilScript.Log("Tapjoy -> fetchedTapPoints.Value <= 0");
			yield break;
		}
		spentTapPoints = null;
		// Spends the whole balance. TapPointsSpent then reports the fetched amount, while a spend
		// error reports 0 and nothing is credited.
		TapjoyPlugin.SpendTapPoints(fetchedTapPoints.Value);
		while (!spentTapPoints.HasValue) {
			yield return null;
		}
		if (spentTapPoints.Value > 0) {
			UtilScript.Log("Tapjoy rewarded currency: " + spentTapPoints.Value);
			offerwallManager.GotCurrency(InventoryManager.ComsumableType.Bucks, spentTapPoints.Value);
		}
		checkingForCurrency = false;
	}

	int? fetchedTapPoints;

	public void TapPointsLoaded(string message) {
		fetchedTapPoints = TapjoyPlugin.QueryTapPoints();
	}

	public void TapPointsLoadedError(string message) {
		// A load error counts as zero points, which ends the check without spending.
		fetchedTapPoints = 0;
	}

	int? spentTapPoints;



	public void TapPointsSpent(string message) {
		spentTapPoints = fetchedTapPoints.Value;
	}

	public void TapPointsSpendError(string message) {
		spentTapPoints = 0;
	}

	public void VideoAdClosed(string message) {
		CheckForNewCurrency();
	}
}
