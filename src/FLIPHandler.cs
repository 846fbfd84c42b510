/*
 * Sets up the analytics and messaging service settings, keeps one persistent instance, and reacts
 * to the service callbacks for A/B tag changes, launch completion, push token availability and
 * restored purchases. Awake writes the settings before the duplicate check. Start subscribes to
 * the callbacks and then starts the binding. Restored currency is credited and shown in a dialog
 * once the inventory and HUD exist. Local notifications are set up automatically only the first
 * time token availability arrives. Static report methods forward purchases to analytics only while
 * an instance exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public enum AdStatus {
    Running = 0,
	Success = 1,
	Failed = 2
}

 

public interface IBannerProvider {
    void Initialize();
    void Show();
    void Hide();
}

public class FLIPHandler : MonoBehaviour {
	
	const string TRIED_RESTORING_PURCHASES = "FLIPHandlerTriedRestoring";
	const string REGISTERED_LAUNCH_KEY = "FLIPHandlerRegisteredLaunch";
	/// <summary>
	/// This keychain flag is set once local notifications have been configured, either by the user
	/// or by the first token change, so the automatic setup in TokenAvailableChange runs at most
	/// once.
	/// </summary>
	const string LOCAL_NOTIFICATIONS_SET_KEY = "FLIPHandlerSetLocalNotifications";
	
	private static FLIPHandler s_Instance = null;
	
	
	void Awake() {
		
		FLIPAppSettings.Instance.AccountName = "FLIP_ANALYTICS";
		FLIPAppSettings.Instance.AccessGroup = "TEAMID0000.com.brinerex.SnowRacerShared";
		FLIPAppSettings.Instance.CurrencyCount = 2;
		FLIPAppSettings.Instance.HandlesAppActionReporting = true;
		FLIPAppSettings.Instance.AppID = GameConstants.appId;
		FLIPAppSettings.Instance.BuildPlatform = GameConstants.app_platform;
		FLIPAppSettings.Instance.TestMessages = false;
		//	this is necessay to make sure we still there on store return
		if ( s_Instance != null ) {
			Destroy( gameObject );
			return;
		}
		
		s_Instance = this;
		DontDestroyOnLoad( gameObject );
		// Only the surviving instance checks the tag. Trainer builds erase all keychain values,
		// including the notification flag, instead of reading a tag.
		CheckABTag();
	}
	
	/// <summary>
	/// Marks notifications as configured so a later TokenAvailableChange will not override the
	/// user's choice. The flag is written only the first time.
	/// </summary>
	public static void SetUserToggledLocalNotifications() {

		if (!KeychainPrefs.HasKey(LOCAL_NOTIFICATIONS_SET_KEY)) {
			KeychainPrefs.SetInt(LOCAL_NOTIFICATIONS_SET_KEY, 1);
			KeychainPrefs.Save();
		}
	}
	
	void Start() {
		
		FLIPCallbacks.ABTagUpdated += ABTagUpdated;
		FLIPCallbacks.LaunchServiceFinished += LaunchServiceFinished;
		FLIPCallbacks.TokenAvailableChange += TokenAvailableChange;
		FLIPCallbacks.RestorePurchases += PurchasesRestored;
		FLIPUnityBinding.Start ();
	}
	
	void OnDestroy() {
		
		FLIPCallbacks.ABTagUpdated -= ABTagUpdated;
		FLIPCallbacks.RestorePurchases -= PurchasesRestored;
		FLIPCallbacks.LaunchServiceFinished -= LaunchServiceFinished;
		FLIPCallbacks.TokenAvailableChange -= TokenAvailableChange;
	}
	
	void OnApplicationPause(bool paused) {
		
	}
	
	void CheckABTag() {

		if ( GameConstants.IS_TRAINER() ){

			KeychainPrefs.DeleteAll();
			
		}
		else if ( FLIPUnityBinding.InABTest() ) {
			GameConstants.AB_TAG = FLIPUnityBinding.GetABTag();
		}
		
	}
	
	void ABTagUpdated(bool isNew, string tag) {
		
		// An empty tag is compared as 'default'. With AB_TAG set to 'default', a non-new empty tag
		// fires nothing, while a non-new tag 'B' fires the event.
		if (string.IsNullOrEmpty(tag)) tag = "default";
		
		if (isNew || GameConstants.AB_TAG != tag) {
			NativeEventDispatcher.FireNewABTag();
		}
		
	}
	
	void LaunchServiceFinished(bool success) {
		
		// A message fetch follows every launch completion, whether or not the launch succeeded.
		FLIPUnityBinding.FetchMessage();
		
	}
	
	void PurchasesRestored (bool success, FLIPCurrencyValues currencyValues){
		
		// Restored currency is credited and shown only when the restore succeeded and bucks or
		// coins is positive.
		if (!success) return;
        
        if (currencyValues.AmountAtIndex((int)InventoryManager.CurrencyType.Bucks) > 0 ||
            currencyValues.AmountAtIndex((int)InventoryManager.CurrencyType.Coins) > 0) {
            StartCoroutine(PurchasesRestoredDisplay(currencyValues));
        }
	}
	
	void TokenAvailableChange(bool available) {

		if ( !KeychainPrefs.HasKey( LOCAL_NOTIFICATIONS_SET_KEY ) ) {
			KeychainPrefs.SetInt( LOCAL_NOTIFICATIONS_SET_KEY, 1 );
			KeychainPrefs.Save();
			// This runs only while the keychain flag is absent, so later token changes leave the
			// user's setting alone.
			StartCoroutine( SetLocalNotificationsEnabledDelayed( available ));
		}
	}
	
	public static void ReportVirtualItemPurchase(string itemName, FLIPCurrencyValues price){
		// Reports are dropped until an instance has woken.
		if ( s_Instance == null ) return;
		FLIPAnalyticsBinding.ItemPurchased();
		FLIPAnalyticsBinding.ReportVirtualPurchase( itemName, price );

	}
	
	public static void ReportIOSInappPurchase(string productIdentifier, string base64Receipt, FLIPCurrencyValues currencyValues){
		if ( s_Instance == null ) return;

		if (currencyValues == null) currencyValues = new FLIPCurrencyValues(); //fix an issue where currencyValues can be null
	
	}
	

	public static void ReportAmazonInappPurchase(string productIdentifier, string base64Receipt, FLIPCurrencyValues currencyValues, string user, string productValue, bool isSandboxed){
		if ( s_Instance == null ) return;
		//fully hacked for Amazon
		if (currencyValues == null) currencyValues = new FLIPCurrencyValues(); //fix an issue where currencyValues can be null
		// The report is sent only when the platform string contains 'Amazon'.
		if (GameConstants.app_platform.Contains("Amazon"))FLIPAnalyticsBinding.ReportAmazonPurchase(currencyValues, productIdentifier, productValue, base64Receipt, user, isSandboxed);
	}
	
	public static void ReportGoogleInappPurchase(string productIdentifier, string signedData, string signature, FLIPCurrencyValues currencyValues, string productValue, bool isSandboxed){
		if ( s_Instance == null ) return;
		
		if (currencyValues == null) currencyValues = new FLIPCurrencyValues(); //fix an issue where currencyValues can be null
		// The report is sent only when the platform string is exactly 'Google'.
		if ("Google" == GameConstants.app_platform)FLIPAnalyticsBinding.ReportGooglePurchase( currencyValues, productIdentifier, productValue, signedData, signature, isSandboxed);
	}

	IEnumerator PurchasesRestoredDisplay(FLIPCurrencyValues currencyValues){
		// Waits a frame at a time until the inventory exists, then credits coins and bucks as IAP
		// transactions before waiting for the HUD dialog.
		while ( InventoryManager.instance == null ){
			yield return null;
		}

        //Bucks are used for premium currency in SnowRacer,
        //while Coins are used for standard currency.
		int coins = currencyValues.AmountAtIndex( (int)InventoryManager.CurrencyType.Coins );
		InventoryManager.instance.AddItemCount( (InventoryManager.ComsumableType)InventoryManager.CurrencyType.Coins, coins, InventoryManager.TransactionType.IAP );
        
		int bucks = currencyValues.AmountAtIndex( (int)InventoryManager.CurrencyType.Bucks );
		InventoryManager.instance.AddItemCount( (InventoryManager.ComsumableType)InventoryManager.CurrencyType.Bucks, bucks, InventoryManager.TransactionType.IAP );
		
		while ( InventoryManager.instance == null || GameHud.GetInstance == null || GameHud.GetInstance.dialog == null ){
			yield return null;
		}
        
        // The message lists bucks only when they are positive; for example, 5 bucks gives the text
        // '5 <'.
        var restoredCurrencyStrings = new List<String>();
        if (bucks > 0) {
            restoredCurrencyStrings.Add(bucks.ToString() + " <"); 
        }
        
        string restoredCurrencyStr = String.Join(" and ", restoredCurrencyStrings.ToArray());
        
        GameHud.GetInstance.dialog.ShowOk("Purchases Restored", "Your previous purchases of " + restoredCurrencyStr + "  have been restored.", "OK", (GenericDialog.OnYesClicked)delegate {
            
        });
	}
	
	IEnumerator SetLocalNotificationsEnabledDelayed(bool available){
		// Polls each frame until the notifications manager exists, then uses the token
		// availability as the enabled state.
		while (LocalNotificationsManager.Instance == null) {
			yield return null;
		}
		
		LocalNotificationsManager.Instance.SetLocalNotificationsEnabled( available );
	}
}
