using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Real-money store over Unity IAP. The catalogue is the PurchaserProducts enum; a paid product is
/// credited through its StoreItem (the asset whose productKey is the SKU id), as the store buttons
/// do for in-game purchases. A restore hands each product the store gives back, by its store id, to
/// the restore events (the options panel credits it), then reports the end of the restore.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	public static Purchaser instance;

	public static event Action<string, string, int> purchaseRestoredEvent;
	public static event Action<string> restoreTransactionsFailedEvent;
	public static event Action restoreTransactionsFinishedEvent;

	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;

	// Every id a caller may pass (generic id, Google SKU, both Apple SKUs) mapped to the generic id.
	private Dictionary<string, string> skuToId = new Dictionary<string, string>();
	private Dictionary<string, string> productTitles = new Dictionary<string, string>();
	private Dictionary<string, string> productPayouts = new Dictionary<string, string>();
	private bool restoring;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		if (storeController == null)
		{
			InitializePurchasing();
		}
	}

	private void InitializePurchasing()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (FieldInfo field in typeof(PurchaserProducts).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			SkuAttribute sku = (SkuAttribute)Attribute.GetCustomAttribute(field, typeof(SkuAttribute));
			if (sku == null)
			{
				continue;
			}
			// The Apple SKU follows the build, as StoreItem.appleProductId does.
			string appleSku = GameConstants.app_platform == "iOS-Payed" ? sku.ApplePaidSku : sku.AppleFreeSku;
			builder.AddProduct(sku.Id, sku.Type, new IDs { { sku.GoogleSku, GooglePlay.Name }, { appleSku, AppleAppStore.Name } });

			skuToId[sku.Id] = sku.Id;
			skuToId[sku.GoogleSku] = sku.Id;
			skuToId[sku.AppleFreeSku] = sku.Id;
			skuToId[sku.ApplePaidSku] = sku.Id;

			ExtendedDescriptionAttribute desc = (ExtendedDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(ExtendedDescriptionAttribute));
			productTitles[sku.Id] = desc != null ? desc.Title : sku.Id;
			PayoutAttribute payout = (PayoutAttribute)Attribute.GetCustomAttribute(field, typeof(PayoutAttribute));
			if (payout != null)
			{
				productPayouts[sku.Id] = payout.Type + " " + payout.Subtype + " " + (payout.Data ?? payout.Quantity.ToString());
			}
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	private Product FindProduct(string productId)
	{
		string id;
		if (productId == null || !skuToId.TryGetValue(productId, out id))
		{
			return null;
		}
		return storeController.products.WithID(id);
	}

	/// <summary>
	/// The store's localized price, or null while the store is not ready or does not know the id.
	/// </summary>
	public string GetMetadataPrice(string productId)
	{
		if (!IsInitialized())
		{
			return null;
		}
		Product product = FindProduct(productId);
		if (product == null)
		{
			return null;
		}
		return product.metadata.localizedPriceString;
	}

	public void BuyProductID(string productId)
	{
		if (!IsInitialized())
		{
			UtilScript.LogError("Purchaser: BuyProductID " + productId + " failed, store not initialized");
			return;
		}
		Product product = FindProduct(productId);
		if (product != null && product.availableToPurchase)
		{
			UtilScript.Log("Purchaser: buying " + product.definition.id);
			storeController.InitiatePurchase(product);
		}
		else
		{
			UtilScript.LogError("Purchaser: BuyProductID " + productId + " failed, product unknown or unavailable");
		}
	}

	/// <summary>
	/// Apple stores replay owned products through ProcessPurchase; Google restores them by itself at
	/// initialization.
	/// </summary>
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			UtilScript.LogError("Purchaser: RestorePurchases failed, store not initialized");
			if (restoreTransactionsFailedEvent != null)
			{
				restoreTransactionsFailedEvent("store not initialized");
			}
			return;
		}
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer)
		{
			UtilScript.Log("Purchaser: RestorePurchases is not supported on " + Application.platform);
			return;
		}
		restoring = true;
		storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result => {
			restoring = false;
			UtilScript.Log("Purchaser: restore finished, success: " + result);
			if (result && restoreTransactionsFinishedEvent != null)
			{
				restoreTransactionsFinishedEvent();
			}
			else if (!result && restoreTransactionsFailedEvent != null)
			{
				restoreTransactionsFailedEvent("restore failed");
			}
		});
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		UtilScript.Log("Purchaser: initialized");
		storeController = controller;
		storeExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		UtilScript.LogError("Purchaser: initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		ProductDefinition definition = args.purchasedProduct.definition;
		string payout;
		productPayouts.TryGetValue(definition.id, out payout);
		if (restoring)
		{
			UtilScript.Log("Purchaser: restored " + productTitles[definition.id] + " (" + payout + ")");
			if (purchaseRestoredEvent != null)
			{
				// The store hands back the product alone, no receipt; each restored transaction is one unit.
				purchaseRestoredEvent(definition.storeSpecificId, null, 1);
			}
			return PurchaseProcessingResult.Complete;
		}

		StoreItem item = StoreManager.instance.GetProduct(definition.id);
		if (item == null)
		{
			item = StoreManager.instance.GetInAppProduct(definition.storeSpecificId);
		}
		if (item == null)
		{
			UtilScript.LogError("Purchaser: no store item for purchased product " + definition.id);
			return PurchaseProcessingResult.Complete;
		}
		UtilScript.Log("Purchaser: purchased " + productTitles[definition.id] + " (" + payout + ") as " + item.productKey);

		if (item is ProductBundle)
		{
			StoreManager.instance.GetBundleForKey(item.productKey).CompletePurchase();
		}
		else
		{
			StoreManager.instance.purchaseAndEquipItem(item, InventoryManager.PurchaseType.RealCash);
		}
		StatsTracking.logEvent("IAP Purchase", "productName", item.productName);
		StatsTracking.CommitLogTransaction();

		if (InAppPurchaseManager.instance != null && InAppPurchaseManager.instance.inAppPanel != null)
		{
			InAppPurchaseManager.instance.inAppPanel.UpdateButtons();
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		UtilScript.Log("Purchaser: purchase of " + (product != null ? product.definition.id : "unknown product") + " failed: " + failureReason);
	}
}
