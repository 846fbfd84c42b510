/*
 * Routes text actions of the form key:value, arriving from the messaging callback or from reward
 * events, to handlers. The handlers grant spins or bucks, start real-money purchases of products
 * or bundles, open store panels, show offerwalls or clear saved data. Awake keeps one persistent
 * instance, and Start subscribes to the events and fills the key-to-handler table, so actions are
 * dispatched only after Start has run. For most keys the outcome is reported as success at once,
 * but the 'inapp' and 'bundle' keys report from their purchase success or cancel callbacks
 * instead. Reward events reuse the same table and pass the quantity as the value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class FLIPAppActionHandler : MonoBehaviour {
	
	/// <summary>
	/// Each handler receives the text after the first colon, or null when there is none.
	/// </summary>
	delegate void HandleActionDelegate(string val);
	Dictionary<string, HandleActionDelegate> handlers;
	
	/// <summary>
	/// Keys listed here skip the immediate success report in MessageAction, because their handlers
	/// report the outcome after the purchase completes or is cancelled.
	/// </summary>
	static List<string> handlersThatReportActionResult = new List<string>{
		"inapp",
		"bundle",
	};

	/// <summary>
	/// The first instance to wake is kept; later copies destroy their own GameObject so only one
	/// handler stays subscribed across scene loads.
	/// </summary>
	private static FLIPAppActionHandler s_Instance;

	// Use this for initialization
	void Awake () {
		if ( s_Instance != null ) {
			Destroy( gameObject );
			return;
		}
		
		DontDestroyOnLoad( gameObject );
		s_Instance = this;
	}
	
	void Start(){
		
		FLIPCallbacks.MessageAction += MessageAction;
		
		PHManager.RewardHandler			+= HandlePHReward;
        PHManager.VGPHandler			+= HandlePHVGP;
		
		// Keys are case-sensitive. An unknown key is ignored, although MessageAction has already
		// reported success for it.
		handlers = new Dictionary<string, HandleActionDelegate>();
		handlers["spins"] = HandleSpins;
		handlers["coins"] = HandleBucks;
		handlers["inapp"] = HandleInapp;
		handlers["inapp_notrack"] = HandleInappNotrack;
		handlers["store"] = HandleStore;
		handlers["clear"] = HandleClear;
		handlers["bundle"] = HandleInappBundle;
		handlers["bundle_notrack"] = HandleInappBundleNotrack;

		handlers["tapjoy"] = HandleTapjoy;
		handlers["adcolony"] = HandleAdColony;
	}
	
	void OnDestroy(){
		// Removing the handlers from the static events stops them from calling this object after
		// it is destroyed.
		FLIPCallbacks.MessageAction -= MessageAction;
		
		PHManager.RewardHandler			-= HandlePHReward;
        PHManager.VGPHandler			-= HandlePHVGP;
	}
	
	void MessageAction(string action){
		
		if (string.IsNullOrEmpty(action)) return;
		
		string key = null;
		string val = null;
		// Splits at the first colon only: 'coins:50' gives key 'coins' and value '50', and 'a:b:c'
		// gives 'a' and 'b:c'. Both 'store' and 'store:' give key 'store' with a null value, since
		// nothing follows the colon.
		int colon = action.IndexOf(':');
		if (colon < 0) {
			key = action;
		} else {
			key = action.Substring(0, colon);
			if (colon < action.Length-1){
				val = action.Substring(colon+1);
			}
		}
		
		if (!handlersThatReportActionResult.Contains(key)){
			FLIPUnityBinding.ReportMessageActionOutcome(true);
		}
		
		HandleActionDelegate handler = null;
		if (handlers.TryGetValue(key, out handler)){
			handler(val);
		}
	}
	
	/// <summary>
	/// Treats the reward name as an action key, so a reward named 'spins' with quantity 3 runs
	/// HandleSpins("3"). No outcome is reported here.
	/// </summary>
	void HandlePHReward(string name, int quantity){
		HandleActionDelegate handler = null;
		if (handlers.TryGetValue(name, out handler)){
			handler(quantity.ToString());
		}
	}
	/// <summary>
	/// Buys a product by identifier for the reward system and reports success, not-filled on
	/// cancel, or invalid item when the lookup returns null. Unlike HandleInapp, it does not skip
	/// products that are already owned.
	/// </summary>
	void HandlePHVGP(string productIdentifier){
		//this creates an objedct with all we need
		StoreItem p = StoreManager.instance.GetInAppProduct(productIdentifier);
        
        if(p != null){
			
            InAppPurchaseManager.OnPurchaseSuccessfull successBlock = delegate() {
				
				StoreManager.instance.purchaseItem(p, InventoryManager.PurchaseType.RealCash);
				
				PHManager.GetInstance.ReportVGPResult(PHManager.VGPResult.PH_VGP_RESULT_SUCCESS);
			};
			
            InAppPurchaseManager.OnPurchaseCancel cancelBlock = delegate {
				PHManager.GetInstance.ReportVGPResult(PHManager.VGPResult.PH_VGP_RESULT_NOTFILLED);
			};

			InAppPurchaseManager.instance.StartPurchase(p, successBlock, cancelBlock, "Play Haven VGP");
        }
        else {
            PHManager.GetInstance.ReportVGPResult(PHManager.VGPResult.PH_VGP_RESULT_INVALIDITEM);
        }
	}
	//	EXTERNAL ACTION HANDLERS
	void HandleSpins (string val) {
		int spins=0;
		// A null or non-numeric value leaves the count unchanged, but the badges are still
		// refreshed when a HUD exists.
		if ( int.TryParse(val, out spins) ) {
			InventoryManager.instance.AddItemCount( InventoryManager.ComsumableType.Spins, spins, InventoryManager.TransactionType.Earned );
		}
        if(GameHud.GetInstance)
            GameHud.GetInstance.UpdateBadgeCounts();
	}
	
	void HandleBucks (string val) {
		int bucks=0;
		if ( int.TryParse(val, out bucks) ) {
			InventoryManager.instance.AddItemCount( InventoryManager.ComsumableType.Bucks, bucks, InventoryManager.TransactionType.Earned );
		}
        if(GameHud.GetInstance)
        	GameHud.GetInstance.UpdateBadgeCounts();
	}
	
	bool CheckIfOwned(string productKey){
        return InventoryManager.instance.OwnsItem(productKey);
	}
	
	/// <summary>
	/// Looks up the product and, if it is not already owned, starts a purchase whose callbacks
	/// report the outcome that MessageAction held back for 'inapp'. Nothing is reported when the
	/// product is missing or already owned.
	/// </summary>
	void HandleInapp(string productIdentifier){
		//this creates an objedct with all we need
		StoreItem p = StoreManager.instance.GetInAppProduct(productIdentifier);
        
        if(p != null){
            if (CheckIfOwned(p.productKey)) return;
			
            InAppPurchaseManager.OnPurchaseSuccessfull successBlock = delegate() {
				
				StoreManager.instance.purchaseItem(p, InventoryManager.PurchaseType.RealCash);
				FLIPUnityBinding.ReportMessageActionOutcome(true);
				
			};
			
            InAppPurchaseManager.OnPurchaseCancel cancelBlock = delegate {
				FLIPUnityBinding.ReportMessageActionOutcome(false);
			};

			InAppPurchaseManager.instance.StartPurchase(p, successBlock, cancelBlock, "Pull Messaging");
        }
	}
	
	/// <summary>
	/// Follows the same flow as HandleInapp without outcome reporting, because MessageAction
	/// already reported success for this key.
	/// </summary>
	void HandleInappNotrack(string productIdentifier){
		//this creates an objedct with all we need
		StoreItem p = StoreManager.instance.GetInAppProduct(productIdentifier);
        
        if(p != null){
            if (CheckIfOwned(p.productKey)) return;
			
            InAppPurchaseManager.OnPurchaseSuccessfull successBlock = delegate() {
				
				StoreManager.instance.purchaseItem(p, InventoryManager.PurchaseType.RealCash);
				
			};
			
            InAppPurchaseManager.OnPurchaseCancel cancelBlock = delegate {
				
			};
			
			InAppPurchaseManager.instance.StartPurchase(p, successBlock, cancelBlock, "Pull Messaging");
        }
	}

	void HandleInappBundle(string productIdentifier){
		ProductBundle bundle = StoreManager.instance.GetBundleForKey(productIdentifier);
		
        
        
        if(bundle != null){
			
            // Bundles that allow repeat buying skip the ownership check, so they can be bought
            // again.
            if (!bundle.canBuyMultiple && CheckIfOwned(bundle.productKey)) return;
			
            InAppPurchaseManager.OnPurchaseSuccessfull successBlock = delegate() {
				
				bundle.CompletePurchase();
				FLIPUnityBinding.ReportMessageActionOutcome(true);
				
			};
			
            InAppPurchaseManager.OnPurchaseCancel cancelBlock = delegate {
				FLIPUnityBinding.ReportMessageActionOutcome(false);
			};

			InAppPurchaseManager.instance.StartPurchase(bundle, successBlock, cancelBlock, "Pull Messaging Bundle");
        }
	
	}
	
	
	
	/// <summary>
	/// Follows the same flow as HandleInappBundle but reports nothing, since MessageAction already
	/// reported success for this key.
	/// </summary>
	void HandleInappBundleNotrack(string productIdentifier){
		ProductBundle bundle = StoreManager.instance.GetBundleForKey(productIdentifier);
		
        if(bundle != null){
			
            if (!bundle.canBuyMultiple && CheckIfOwned(bundle.productKey)) return;
			
            InAppPurchaseManager.OnPurchaseSuccessfull successBlock = delegate() {
				
				bundle.CompletePurchase();
				
			};
			
            InAppPurchaseManager.OnPurchaseCancel cancelBlock = delegate {
				
			};
			
			InAppPurchaseManager.instance.StartPurchase(bundle, successBlock, cancelBlock, "Pull Messaging Bundle");
        }
	
	}
	
	/// <summary>
	/// 'board' and 'inapp' open specific panels; any other value, including null, opens the general
	/// store.
	/// </summary>
	void HandleStore(string type){
		
		if ( type == "board" ){
			MenuManager.Instance.OpenBoardStorePanel();
		}
		else if ( type == "inapp" ){
			MenuManager.Instance.OpenInAppPanel();
		}
		else {
			MenuManager.Instance.OpenStorePanel();
		}
	}
	
	void HandleTapjoy(string nothing){
		// The value is ignored, and nothing happens when no offerwall manager exists.
		if (OfferwallManager.Instance == null) return;
		OfferwallManager.Instance.ShowOfferwall();
	}
	
	void HandleAdColony(string nothing){
		if (OfferwallManager.Instance == null) return;
		OfferwallManager.Instance.ShowVideo();
	}
	
	/// <summary>
	/// Erases the analytics app state along with every keychain and player preference value stored
	/// on the device.
	/// </summary>
	void HandleClear(string nothing){
		FLIPAnalyticsBinding.ClearApp();
		KeychainPrefs.DeleteAll();
		PlayerPrefs.DeleteAll();
	}
}
