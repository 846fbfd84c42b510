/*
 * Binds one StoreItem to a store button, fills its icon and text, and routes purchases. InitButton
 * initialises every ProductButtonBehavior under the button, then calls UpdateButtonState. That
 * refreshes cloud prices, hides a product that is not visible, updates each behavior, and hides
 * the buy buttons for owned, default or maxed items. HandleBuyClick hands off to an overriding
 * behavior, spends in-game currency, or starts a real-money purchase through Purchaser;
 * PurchaseComplete records the item through StoreManager and updates the panel.
 */
using UnityEngine;

////	class representing a button on a product panel,
////		also houses logic for how this button should behave
////

public class ProductButton : MonoBehaviour
{
		public ProductPanelParent productPanel;
		public StoreItem product;
		public UITexture productIcon;
		public UILabel nameTextOverlay;
		public UILabel descTextOverlay;
		public UILabel costTextOverlay;
		public UIButton buyButton;
		public UIButton debugBuyButton;
		public GameObject saleIcon;
	
		/// <summary>
		/// The item actually charged: the click handlers set it and the completion path reads it,
		/// and it differs from product when a board belongs to a bundle.
		/// </summary>
		StoreItem actualProductToBuy;
		public bool destroyMeAtRunTime;

		protected InventoryManager.PurchaseType currentPurchaseType;

		ProductButtonBehavior[] allButtonBehaviors;
		ProductButtonBehavior overridingBuyHandler;

		void Awake ()
		{
				// Buttons flagged this way are removed as soon as they load, before any
				// initialisation.
				if (destroyMeAtRunTime) {
						Destroy (gameObject);
				}
		}

		void OnDisable ()
		{
		}

		public void InitButton (ProductPanelParent list)
		{
				if (saleIcon) {
						saleIcon.SetActive (false);
				}

				productPanel = list;
		
				// Collects behaviors on this object and its children; by default
				// GetComponentsInChildren returns only active ones.
				allButtonBehaviors = gameObject.GetComponentsInChildren<ProductButtonBehavior> ();
			
				if (product.buttonIcon && productIcon) {
						productIcon.mainTexture = product.buttonIcon;
						productIcon.gameObject.layer = gameObject.layer;
						productIcon.uvRect = new Rect (0f, 0f, 1, 1f);
				}
		
				nameTextOverlay.text = product.productName;
				descTextOverlay.text = product.productDesc;
		
				foreach (ProductButtonBehavior behavior in allButtonBehaviors) {
						behavior.InitButton (this);
				}
				// The ProdButAppAction is added after the loop, so it is not in
				// allButtonBehaviors; its own Start sets overridesBuyAction.
				if (product is AppActionItem) {
						overridingBuyHandler = this.gameObject.AddComponent<ProdButAppAction> ();
				}
				UpdateButtonState ();
		}

		/// <summary>
		/// Unlike the other overload, this one assigns the product and also writes the cost label.
		/// </summary>
		public void InitButton (StoreItem prod, ProductPanelParent list)
		{
				if (saleIcon) {
						saleIcon.SetActive (false);
				}
		
				productPanel = list;

				product = prod;
		
				allButtonBehaviors = gameObject.GetComponentsInChildren<ProductButtonBehavior> ();
			
				if (product.buttonIcon && productIcon) {
						productIcon.mainTexture = product.buttonIcon;
						productIcon.gameObject.layer = gameObject.layer;
						productIcon.uvRect = new Rect (0f, 0f, 1, 1f);
				}
		
				nameTextOverlay.text = product.productName;
				descTextOverlay.text = product.productDesc;
				if (costTextOverlay != null) {
						if (product.unlockWithAchievement == null) {
								// A zero price leaves the cost label unchanged; on sale at 50 it
								// shows <50, and a no-ads product shows GET NOW! instead.
								if (product.isOnSale && product.salePrice > 0) {
										costTextOverlay.text = "<" + product.salePrice;
								} else if (!product.isOnSale && product.regularPrice > 0) {
										costTextOverlay.text = "<" + product.regularPrice;
								}
						} else {
								costTextOverlay.text = string.Empty;
						}
						if (product.isNoAds) {
								costTextOverlay.text = "GET\nNOW!";
						}
				}
		
				foreach (ProductButtonBehavior behavior in allButtonBehaviors) {
						behavior.InitButton (this);
				}
				
				if (product is AppActionItem) {
						overridingBuyHandler = this.gameObject.AddComponent<ProdButAppAction> ();
				}
		
				UpdateButtonState ();
		}

		public void UpdateButtonState ()
		{
				// Cloud prices are refreshed before the behaviors read the product's price.
				StoreManager.instance.UpdateCloudPrices (product);
			
				if (!product.isVisible) {
						Debug.Log ("PRODUCT " + product.productKey + " NOT VISIBLE, HIDING");
						// Hiding does not return early, so the behaviors and buy buttons are still
						// updated.
						gameObject.SetActive (false);
				}
		
				foreach (ProductButtonBehavior behavior in allButtonBehaviors) {
						behavior.UpdateButtonBehavior ();
				}
			
				if (product.isOwned () || product.isDefault || (product is UpgradeItem && ((UpgradeItem)product).IsMaxed ())) {
						// Bundles that can be bought repeatedly keep their buy button even when
						// owned.
						if (!(product is ProductBundle && ((ProductBundle)product).canBuyMultiple)) {
								if (buyButton) {
										buyButton.gameObject.SetActive (false);
								} else {
										Debug.LogWarning ("Script wants a buy button");
								}
								if (debugBuyButton) {
										debugBuyButton.gameObject.SetActive (false);
								}
						}
					
				}

				if (product.isOnSale && !product.isOwned ()) {
						if (saleIcon) {
								saleIcon.SetActive (true);
						}
				} else if (saleIcon) {
						saleIcon.SetActive (false);
				}

				//make sure button text is up-to-date
				if (!product.isDefault && product.isOwned () && descTextOverlay && product.alreadyBoughtDesc != null && product.alreadyBoughtDesc.Length > 0) {
						descTextOverlay.text = product.alreadyBoughtDesc;
				}

				UtilScript.SetLayerRecursively (gameObject, gameObject.layer);
		}

		public void HandleDebugBuyClick ()
		{
				actualProductToBuy = product;
				if (product is BoardItem && ((BoardItem)product).belongsToBundle != null) {
						actualProductToBuy = ((BoardItem)product).belongsToBundle;
				}
				// Debug purchases skip payment and complete at once, recorded as a spinner reward.
				currentPurchaseType = InventoryManager.PurchaseType.SpinnerReward;
				PurchaseComplete ();
		}
	
		public virtual void HandleBuyClick ()
		{
				UICamera.currentTouch.dragged = null;
				UICamera.currentTouch.pressed = null;
		
				actualProductToBuy = product;
				if (product is BoardItem && ((BoardItem)product).belongsToBundle != null) {
						actualProductToBuy = ((BoardItem)product).belongsToBundle;
				}

				// The override check comes first, so an overriding behavior handles the click
				// before the missing-product check.
				if (overridingBuyHandler != null && overridingBuyHandler.overridesBuyAction) {
						overridingBuyHandler.OverrideBuyClick ();
						return;
				} else if (!product) {
						GameObject dialogObj = GameObject.Find ("Dialog");
						if (dialogObj) {
								dialogObj.GetComponent<GenericDialog> ().ShowOk ("Bad stuff happened", "No product attached to this store button!", "Doh!", null);
						} else {
								Debug.LogError ("No dialog found");
						}
						return;
				}

				if (actualProductToBuy.usesInGameCurrency) {
						CompleteInGamePurchase ();
				} else {
						CompleteInAppPurchase ();
				}

				if (productPanel) {
						productPanel.UpdateButtons ();
				}
		}

		void CompleteInGamePurchase ()
		{
				UtilScript.Log ("Buy item with in game currency: " + actualProductToBuy.productName + "? Current balance is " + StoreManager.instance.GetCurrentBalance ());
				int itemCost = actualProductToBuy.GetCurrentPrice ();
				int consumableCount = InventoryManager.GetConsumableCount (actualProductToBuy.GetCurrencyUsed ());
				// Affordable when the price does not exceed the count of that currency: a price of
				// 100 with 100 units buys, while with 99 the panel's in-app store opens instead.
				if (itemCost <= consumableCount) {
						currentPurchaseType = InventoryManager.PurchaseType.InGameCurrency;
						PurchaseComplete ();
				} else {
						productPanel.mainMenuHandler.OnInAppClicked ();
				}
		}

		void CompleteInAppPurchase ()
		{
				UtilScript.Log ("Buy item with real currency: " + actualProductToBuy.productName);
				Purchaser.instance.BuyProductID (actualProductToBuy.productKey);
		}

		public virtual void PurchaseComplete ()
		{
				// The keychain key makes the first-purchase event log only once.
				if (!KeychainPrefs.HasKey ("hasPurchasedSomething")) {
						KeychainPrefs.SetInt ("hasPurchasedSomething", 1);
						StatsTracking.logEvent ("PurchasedSomething");
				}
				UtilScript.Log ("Purchase was successful, update inventory of: " + actualProductToBuy.productKey);
				GameHud.GetInstance.PlayBuySound ();
				StoreManager.instance.purchaseAndEquipItem (actualProductToBuy, currentPurchaseType);

				// Bundles run their own completion step after StoreManager records the purchase.
				if (actualProductToBuy is ProductBundle) {
						((ProductBundle)actualProductToBuy).CompletePurchase ();
				}

				productPanel.UpdateButtons ();
		}

		public void PurchaseCanceled ()
		{

		}
}
