/*
 * Drives in-app purchases on the Google and Amazon stores through their billing plugins. OnEnable
 * subscribes to the current platform's store events, and on Amazon it also requests prices;
 * OnDisable unsubscribes. StartPurchase sends a request only after a store callback has set
 * sdkOnline. The store's success callback leads into PurchaseSuccessful, which reports the
 * purchase with its currency contents and fires the success delegate, while failure or cancel
 * events fire the cancel delegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InAppPurchaseManager : MonoBehaviour {
	public ProductInAppPanel  inAppPanel;
	public static string 	  directOrigin;
	private bool	  		  purchaseFailed;
	private bool			  purchaseCancelled;
	private bool              productRecieved;
	public delegate void      OnPricesUpdated();
	public delegate void      OnPurchaseCancel();
	public delegate void      OnPurchaseSuccessfull();

	public float purchaseTimeOut = 25.0f;

	private OnPricesUpdated pricesUpdatedDelegate;
	private OnPurchaseSuccessfull purchaseSuccessfullDelegate;
	private OnPurchaseCancel  purchaseCanceledDelegate;
	private StoreItem currentStoreItem;
    public GenericDialog  dialog;
	
	
	/// <summary>
	/// Assigned in Awake; the last instance to awake is the one kept.
	/// </summary>
	public static InAppPurchaseManager instance;
	protected bool sdkOnline = false;
	
	/// <summary>
	/// Filled only by Amazon item-data responses, so on Google every lookup returns an empty
	/// string.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, string> productIdToPrice =  new System.Collections.Generic.Dictionary<string, string>();
	
	/// <summary>
	/// Starts from the Google sandbox constant; on Amazon, onSdkAvailableEvent overwrites it with
	/// the SDK's test-mode flag.
	/// </summary>
	protected bool isSandboxed = GameConstants.GOOGLE_STORE_IS_SANDBOXED;
	
	protected List<string> restoredPurchases = new List<string>();
	
	protected string amazonUser;
	
	void Awake() {
		instance = this;
	}
	
	void OnEnable() {
		if (GameConstants.app_platform == "Google") {
			IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
			IABAndroidManager.purchaseCancelledEvent += purchaseFailedEvent;
			IABAndroidManager.purchaseSignatureVerifiedEvent += googleVerifiedEvent;
			IABAndroidManager.purchaseSucceededEvent += googlePurchaseSuccessful;
			IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
			
			
			// sdkOnline stays false until billingSupportedEvent reports support.
			IABAndroid.init(GameConstants.googlePublicKey);
		}	else if (GameConstants.app_platform == "Amazon") {
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
			
			// Passes no callback, so the price response only refills the cache.
			RequestProductList(null);
		}
	}
	
	void OnDisable() {
		if (GameConstants.app_platform == "Google") {
			IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
			IABAndroidManager.purchaseCancelledEvent -= purchaseFailedEvent;
			IABAndroidManager.purchaseSignatureVerifiedEvent -= googleVerifiedEvent;
			IABAndroidManager.purchaseSucceededEvent -= googlePurchaseSuccessful;
			IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
		} else if (GameConstants.app_platform == "Amazon") {
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
		}
	}
	
	void OnApplicationQuit() {
		if (GameConstants.app_platform == "Google") {
			IABAndroid.stopBillingService();
		}
	}

	
	private void RequestProductList(OnPricesUpdated del){

		pricesUpdatedDelegate = del;
		
		List<string> prodIDs = new List<string>();
		
		// Only real-money items with a non-empty product id are collected from both resource
		// folders; in-game-currency items are skipped.
		UnityEngine.Object[] products = Resources.LoadAll( "Products", typeof(StoreItem) );
		foreach (UnityEngine.Object obj in products) {
			StoreItem item = (StoreItem)obj;
			if (!item.usesInGameCurrency && !string.IsNullOrEmpty( item.appleProductId )) {
				prodIDs.Add( item.appleProductId );
			}
		}
		
		UnityEngine.Object[] bundles = Resources.LoadAll( "ProductBundles", typeof(StoreItem) );
		foreach (UnityEngine.Object obj in bundles) {
			StoreItem item = (StoreItem)obj;
			if (!item.usesInGameCurrency && !string.IsNullOrEmpty( item.appleProductId )) {
				prodIDs.Add( item.appleProductId );
			}
		}
		
		if (GameConstants.app_platform == "Amazon") {
			AmazonIAP.initiateItemDataRequest( prodIDs.ToArray() );
		}
	}
	
	/// <summary>
	/// Returns the cached price string, or an empty string for an unknown id or before Amazon item
	/// data arrives.
	/// </summary>
	public string GetPriceForProductID( string prodId ){
		if (productIdToPrice.ContainsKey( prodId ))
			return productIdToPrice[prodId];		
		
		return string.Empty;
	}



	public void PurchaseSuccessful(string productIdentifier, string receipt, string signedData = null) {
		/**
		There are two place where PurchaseSuccessful may go through.  
		In CurrencyPanel, based on user initiation.
		In RestorePurchases(), based on the buy-cached value.
		The first place might never get invoked, leaving our storeItem null, and giving us a multiple purchase awarding issue.
		**/
		if ( currentStoreItem == null || currentStoreItem.appleProductId != productIdentifier) {
			UnityEngine.Debug.Log("Breaking out of PurchaseSuccessful, letting RestorePurchase handle itself");
			return;
		}

			
		// box holds the currency granted. A consumable grants numberOfConsumables of Bucks or
		// Coins, and a bundle grants both its premium and soft amounts; other item types leave box
		// null. For example, a Coins consumable of 500 gives Coins 500 only.
		FLIPCurrencyValues box = null;
		if (currentStoreItem is ConsumableItem) {
			ConsumableItem ci = (ConsumableItem)currentStoreItem;
			if (ci.consumableType == InventoryManager.ComsumableType.Bucks) {
				box = new FLIPCurrencyValues( (int)InventoryManager.CurrencyType.Bucks, ci.numberOfConsumables );
			} else if (ci.consumableType == InventoryManager.ComsumableType.Coins){
				box = new FLIPCurrencyValues( (int)InventoryManager.CurrencyType.Coins, ci.numberOfConsumables );
			}
		} else if (currentStoreItem is ProductBundle) {
			ProductBundle pb = (ProductBundle)currentStoreItem;
			
			box = new FLIPCurrencyValues();
			box.SetAmount( (int)InventoryManager.CurrencyType.Bucks, pb.premiumCurrencyAmount );
			box.SetAmount( (int)InventoryManager.CurrencyType.Coins, pb.softCurrencyAmount );
		}

		// Google reports with a fixed price string. Amazon appends USD to the cached price, so
		// 0.99 becomes 0.99USD, or just USD when no price is cached.
		if (GameConstants.app_platform == "Google") {
			FLIPHandler.ReportGoogleInappPurchase( currentStoreItem.googleProductId, signedData, receipt, box, "0.00USD", isSandboxed );
		} else if (GameConstants.app_platform == "Amazon") {
			string priceValue = GetPriceForProductID( currentStoreItem.appleProductId );
			priceValue += "USD";
			FLIPHandler.ReportAmazonInappPurchase( currentStoreItem.appleProductId, receipt, box, amazonUser, priceValue, isSandboxed );
		}

		StatsTracking.logEvent( "IAP Purchase", "productName", currentStoreItem.productName );
		StatsTracking.CommitLogTransaction();

		if (purchaseSuccessfullDelegate != null)
			purchaseSuccessfullDelegate();
	}
	
	/// <summary>
	/// Stores the item and both delegates before any check, so even a rejected call replaces the
	/// earlier purchase context. Without a success delegate or an online SDK, it logs and returns
	/// without contacting the store or calling either delegate.
	/// </summary>
	public void StartPurchase( StoreItem storeItem, OnPurchaseSuccessfull successDel, OnPurchaseCancel cancelDel, string origin = null ){
		currentStoreItem = storeItem;
		purchaseSuccessfullDelegate = successDel;
		purchaseCanceledDelegate = cancelDel;
		if ( purchaseSuccessfullDelegate == null ){
			UtilScript.LogError( "Purchase Successfull Delegate not set, can't complete purchase" );
			return;
		}

		if ( !sdkOnline ){
			UtilScript.LogError("IAP SDK reports store is offline...No purchase for you");
			return;
		}
		
		if (GameConstants.app_platform == "Google") {
			if (isSandboxed) {
				// In sandbox mode the test purchase call takes no product id.
				IABAndroid.testPurchaseProduct();
			} else {
				IABAndroid.purchaseProduct( storeItem.googleProductId );
			}
		} else if (GameConstants.app_platform == "Amazon") {
			AmazonIAP.initiatePurchaseRequest( storeItem.appleProductId );
		}
	}


	
	
	#region Amazon callbacks
	void itemDataRequestFailedEvent() 
	{
		// A failed price request empties the cache, so GetPriceForProductID returns empty strings
		// afterward.
		productIdToPrice.Clear();
	}
	
	
	void itemDataRequestFinishedEvent( List<string> unavailableSkus, List<AmazonItem> availableItems ) 
	{
		// Clearing first replaces the whole cache with this response, so Add does not collide with
		// earlier entries; unavailable SKUs stay absent.
		productIdToPrice.Clear();
		foreach (AmazonItem a in availableItems) {
			
			string price = a.price;
			productIdToPrice.Add(a.sku, price);
		}
		
		if (pricesUpdatedDelegate != null)
			pricesUpdatedDelegate();
	}
	
	
	#endregion
	
	
	#region Android Billing
	
	/// <summary>
	/// Shared handler for Google cancellations, Google failures and Amazon failures; the cancel
	/// delegate runs before the reason is logged.
	/// </summary>
	void purchaseFailedEvent(string reason)
	{
		if (purchaseCanceledDelegate != null) {
			purchaseCanceledDelegate();
		}
		UtilScript.Log("purchaseFailedEvent: "+reason);
	}
	
	
	void purchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		// The receipt token is passed on as the receipt; PurchaseSuccessful ignores it unless the
		// sku matches the current item.
		PurchaseSuccessful(receipt.sku, receipt.token);
	}
	#endregion
	
	#region Google callbacks
	
	/// <summary>
	/// The signature goes in as the receipt and the signed data as signedData, which the Google
	/// report in PurchaseSuccessful forwards.
	/// </summary>
	void googleVerifiedEvent( string signedData, string signature)
	{
		UtilScript.Log("google verified:"+signedData);
		PurchaseSuccessful(currentStoreItem.googleProductId, signature, signedData);
	}
	
	/// <summary>
	/// Only logs; granting runs through the signature-verified event instead.
	/// </summary>
	void googlePurchaseSuccessful(string googleProductId) 
	{
		UtilScript.Log("google successful:"+googleProductId);
	}
	
	#endregion
	
	#region Google SDK
	
	void billingSupportedEvent( bool supported )
	{
		// This flag is what lets StartPurchase proceed on Google.
		sdkOnline = supported;
	}
	
	#endregion Google SDK
	
	#region Amazon SDK
	void onSdkAvailableEvent( bool isTestMode )
	{
		// On Amazon the SDK counts as online once it is available; the user id request that
		// follows fills amazonUser for purchase reports.
		sdkOnline = true;
		
		UtilScript.Log("onSdkAvailableEvent. isTestMode: "+isTestMode);
		isSandboxed = isTestMode;
		AmazonIAP.initiateGetUserIdRequest();
	}
	
	void onGetUserIdResponseEvent(string userId)
	{
		UtilScript.Log("onGetUserIdResponseEvent. userId: "+userId);
		amazonUser = userId;
	}
	
	void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkuList, List<AmazonReceipt> purchaseReceiptList)
	{
		// Each successful response replaces the restored list with its own SKUs; the revoked SKU
		// list is not used.
		restoredPurchases.Clear();
		foreach (AmazonReceipt receipt in purchaseReceiptList) {
			UnityEngine.Debug.Log("purchaseUpdatesRequestSuccessfulEvent:"+receipt.sku + "");
			restoredPurchases.Add(receipt.sku);
		}
	}
	
	void purchaseUpdatesRequestFailedEvent()
	{
	}
	
	#endregion
	
	
	#region restore methods
	/// <summary>
	/// Returns the live list rather than a copy; the next purchase-updates response clears and
	/// refills it.
	/// </summary>
	public List<string> GetRestoredPurchaseList() {
		return restoredPurchases;
	}
	#endregion
	
	
	/// <summary>
	/// Shows the In app.
	/// </summary>
	public void ShowInApp(ProductPanelParent.OnReturn onReturnDel = null) {
		// Sets the panel's return callback before opening it; passing null clears any earlier
		// callback.
		inAppPanel.onReturnDelegate = onReturnDel;
		MenuManager.Instance.OpenInAppPanel();
	}

}
