/*
 * Abstract singleton base for store screens that indexes every StoreItem asset by product key and
 * by equip type. It provides lookups, platform store ID matching, level and achievement rewards
 * and cloud price overrides. Subclasses supply the currency, ownership, purchase and preview
 * parts; InitStoreManager calls UpdateConsumableValues and then InitializePreview. Grants go
 * through InventoryManager.instance, which reads GetProductList to build its equipped state. Cloud
 * data from FetchPrices is re-read on each GetBundleForKey or UpdateCloudPrices call and written
 * into the item objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Long = System.Int64;
using Hooks.Applovin;


public abstract class StoreManager : MonoBehaviour
{
	/// <summary>
	/// Static and shared by all instances; LoadStoreItems clears and refills it.
	/// </summary>
	private static List<StoreItem> storeItemList = new List<StoreItem>();
	public GenericDialog dialog;

	public abstract string STORE_ROOT_PATH();
	public abstract string DLC_CLOUD_BUCKET();
	public abstract bool DLC_ENABLED();
	public abstract string CURRENCY_NAME();
	protected abstract void InitializePreview();
	public abstract void UpdateConsumableValues();
	public abstract int GetCurrentBalance();
	public abstract bool isOwned(StoreItem storeItem);
	public abstract bool canPurchase(StoreItem storeItem);
	public abstract bool isEquipped(StoreItem storeItem);
	public abstract void purchaseItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType);
	public abstract void SaveEquippedItem(StoreItem storeItem);

	public enum CategoryType
	{
		InAppCurrency = 0,
		InGameCurrency = 1,
		InAppSpins = 2,
		None = 3,
		InAppPremiumCurrency = 4,
		SubCategories = 5
	}

	public enum EquipType
	{
		Streaker = 0,
		Mount = 1,
		Upgradeable = 2,
		Currency = 3,
		Coins = 4,
		GameMode = 5,
		Fun = 6,
		Censor = 7,
		Board = 8
	}

	/// <summary>
	/// Filled only by EquipAndSaveItem and separate from InventoryManager's equipped map.
	/// </summary>
	private Dictionary<EquipType, EquipableItem> equippedItemByType = new Dictionary<EquipType, EquipableItem>();

	/*
	 * To get details of products (price, etc.) for game, you query from here.
	 */
	private Dictionary<string, StoreItem> prodKeyToStoreItem = new Dictionary<string, StoreItem>();

	/**
	 * Mapping of each equip type to all the products of that type.
	 */
	private Dictionary<EquipType, List<StoreItem>> equipToProds = new Dictionary<EquipType, List<StoreItem>>();

	/**
	 * This is a mapping of all bundle keys to their Bundle
	 */
	private Dictionary<string, ProductBundle> bundleKeyToBundle = new Dictionary<string, ProductBundle>();

	private Dictionary<string, FetchPrices.CloudProduct> priceList;

	public static StoreManager instance;

	void Awake()
	{
		if (StoreManager.instance != null) 
		{
			GameObject.Destroy (gameObject);
		} 
		else
		{
			StoreManager.instance = this;
			// A snapshot that may still be null if prices have not been fetched; later calls
			// re-read it.
			priceList = FetchPrices.GetProdNameToPrice;
			LoadStoreItems();
			LoadBundles();
		}
	}

	void LoadStoreItems()
	{
		var productList = Resources.LoadAll("Products", typeof(StoreItem));
		var productBundleList = Resources.LoadAll("ProductBundles", typeof(StoreItem));
		// Clearing keeps a reload from duplicating entries. prodKeyToStoreItem.Add throws
		// ArgumentException on a repeated key, so every asset, bundles included, needs a unique
		// productKey. equipToProds is not cleared.
		storeItemList.Clear();
		prodKeyToStoreItem.Clear();
		var masterItemList = new List<UnityEngine.Object>(productList);
		masterItemList.AddRange(productBundleList);
		foreach (var item in masterItemList)
		{
			var storeItem = (StoreItem)item;
			// A missing name is only logged; the item is still indexed.
			if (string.IsNullOrEmpty(storeItem.productName))
			{
				UtilScript.LogError("Product is missing a Product Name: " + storeItem.name);
			}
			
			storeItemList.Add(storeItem);
			prodKeyToStoreItem.Add(storeItem.productKey, storeItem);

			if (storeItem is EquipableItem)
			{
				var equipable = (EquipableItem)storeItem;
				if (!equipToProds.ContainsKey(equipable.equipType()))
				{
					equipToProds.Add(equipable.equipType(), new List<StoreItem>());
				}
				equipToProds[equipable.equipType()].Add(equipable);
			}
		}

		storeItemList.Sort();
	}

	public List<StoreItem> GetStoreItems()
	{
		return storeItemList;
	}

	void LoadBundles()
	{
		// Add throws on a repeated bundle key.
		var productBundleList = Resources.LoadAll("ProductBundles", typeof(ProductBundle));
		foreach (var item in productBundleList)
		{
			var bundle = (ProductBundle)item;
			bundleKeyToBundle.Add(bundle.productKey, bundle);
		}
	}

	/// <summary>
	/// Each call rebuilds the bundle's amounts and award arrays from the cloud entry. An entry
	/// whose awardKey has 2 keys yields 2 award slots, with each count taken from awardCount at the
	/// same index. An unknown award key is logged and leaves a null slot. Without cloud data the
	/// bundle is returned with its asset values.
	/// </summary>
	public ProductBundle GetBundleForKey(string bundleKey)
	{
		if (!bundleKeyToBundle.ContainsKey(bundleKey))
		{
			return null;
		}
		else
		{
			var bundle = bundleKeyToBundle[bundleKey];
			priceList = FetchPrices.GetProdNameToPrice;
			if (priceList != null)
			{
				if (priceList.ContainsKey(bundle.productKey))
				{
					bundle.softCurrencyAmount = priceList[bundle.productKey].gems;
					bundle.premiumCurrencyAmount = priceList[bundle.productKey].bucks;

					int i = 0;

					bundle.productAwards = new StoreItem[priceList[bundle.productKey].awardKey.Length];
					bundle.productCounts = new int[priceList[bundle.productKey].awardKey.Length];
					foreach (var awardProdKey in priceList[bundle.productKey].awardKey)
					{
						var award = GetProduct(awardProdKey);
						if (award == null)
						{
							Debug.LogError("Couldn't find bundle " + bundleKey + " product for product key: " + awardProdKey);
						}
						bundle.productAwards[i] = award;
						bundle.productCounts[i] = priceList[bundle.productKey].awardCount[i];
						i++;
					}
				}
				else
				{
					UtilScript.Log("GetBundleForKey(): price list doesn't contain bundle key: " + bundle.productKey);
				}
			}
			else
			{
				UtilScript.Log("GetBundleForKey(): price list is still null");
			}

			return bundle;
		}
	}

	public StoreItem GetProduct(string prodKey)
	{
		if (prodKeyToStoreItem.ContainsKey(prodKey))
		{
			return prodKeyToStoreItem[prodKey];
		}
		else
		{
			return null;
		}
	}

	public StoreItem GetRandomProduct(EquipType equipType)
	{
		// Uniform pick, since the int Range excludes its maximum; throws KeyNotFoundException when
		// no product has that equip type.
		return equipToProds[equipType][UnityEngine.Random.Range(0, equipToProds[equipType].Count)];
	}

	public StoreItem GetInAppProduct(string productIdentifier)
	{
		// The ID field depends on the platform value: "iOS-Payed" uses appleProductIdFull,
		// "Google" uses googleProductId and any other value uses appleProductIdFree. The first
		// match in dictionary order wins; null if none.
		if (GameConstants.app_platform == "iOS-Payed")
		{
			foreach (var entry in prodKeyToStoreItem)
			{
				var prodID = entry.Value.appleProductIdFull;
				if (prodID == productIdentifier)
				{
					return entry.Value;
				}
			}
		}
		else if (GameConstants.app_platform == "Google")
		{
			foreach (var entry in prodKeyToStoreItem)
			{
				var prodID = entry.Value.googleProductId;
				if (prodID == productIdentifier)
				{
					return entry.Value;
				}
			}
		}
		else
		{
			foreach (var entry in prodKeyToStoreItem)
			{
				var prodID = entry.Value.appleProductIdFree;
				if (prodID == productIdentifier)
				{
					return entry.Value;
				}
			}
		}
		
		return null;
	}

	public List<string> GetInAppProductIdentifiers()
	{
		var productIds = new List<string>();
		foreach (var entry in prodKeyToStoreItem)
		{
			// Reads appleProductId whatever the platform and skips null or empty IDs.
			var prodID = entry.Value.appleProductId;
			if (!string.IsNullOrEmpty(prodID))
			{
				productIds.Add(prodID);
			}
		}

		return productIds;
	}

	public Dictionary<string, StoreItem> GetProductList()
	{
		return prodKeyToStoreItem;
	}

	protected void InitStoreManager()
	{
		UpdateConsumableValues();
		InitializePreview();
	}

	public void CheckForLevelRewards(int level)
	{
		string message = "Yay! Level " + level;
		foreach (var entry in prodKeyToStoreItem)
		{
			var item = entry.Value;
			// Grants every item whose unlockedAtLevel equals the level; items with 0 or less are
			// never level rewards.
			if (item.unlockedAtLevel > 0 && item.unlockedAtLevel == level)
			{
				message += "\nYou've received: " + item.productName;
				UtilScript.Log("Awarding product " + item.productName + " at level " + level);
				InventoryManager.instance.PurchaseItem(item, InventoryManager.PurchaseType.Level);
			}
		}
	}

	public StoreItem CheckForAchievementRewards(Achievement achievement)
	{
		foreach (var entry in prodKeyToStoreItem)
		{
			var item = entry.Value;
			// Only the first matching item in dictionary order is granted and returned.
			if (item.unlockWithAchievement != null && item.unlockWithAchievement.code == achievement.code)
			{
				UtilScript.Log("Awarding product " + item.productName + " for achievement " + achievement.code);
				InventoryManager.instance.PurchaseItem(item, InventoryManager.PurchaseType.Achievement);
				return item;
			}
		}

		return null;
	}

	public void EquipAndSaveItem(StoreItem storeItem)
	{
		if (storeItem is EquipableItem)
		{
			var equipable = (EquipableItem)storeItem;
			if (equippedItemByType.ContainsKey(equipable.equipType()))
			{
				equippedItemByType.Remove(equipable.equipType());
			}
			equippedItemByType.Add(equipable.equipType(), equipable);
		}

		// Called for any item, even a non-equipable one that did not update the map above.
		SaveEquippedItem(storeItem);
	}

	public void purchaseAndEquipItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType)
	{
		// Purchase comes first, then equip, then the consumable refresh, so the shown balances
		// include the purchase.
		purchaseItem(storeItem, purchaseType);

		if (storeItem is EquipableItem)
		{
			var equipable = (EquipableItem)storeItem;
			EquipAndSaveItem(equipable);
		}

		UpdateConsumableValues();
	}

	public StoreItem GetEquippedItemOfType(EquipType type)
	{
		if (equippedItemByType.ContainsKey(type))
		{
			return equippedItemByType[type];
		}
		return null;
	}

	public void PreviewItem(StoreItem storeItem)
	{
		var preview = GetComponent<Preview>();
		if (preview != null)
		{
			preview.ItemSelected(storeItem);
		}
	}

	public void DestroyPreview()
	{
		var preview = GetComponent<Preview>();
		if (preview != null)
		{
			preview.DestroyPreview();
		}
	}

	public void ResetPreviewItems()
	{
		InitializePreview();
	}

	public void ClearPreview()
	{
		Preview pview = GetComponent<Preview>();
		if (pview != null)
		{
			pview.Clear();
		}
	}
	
	/// <summary>
	/// Fields are overridden one by one: null strings or arrays and negative numbers keep the
	/// asset's value, so a regPrice of -1 leaves regularPrice unchanged. Upgrade items take level
	/// costs from the sale or the regular price array depending on isOnSale. ConsumableItem amounts
	/// are overridden for either branch.
	/// </summary>
	public void UpdateCloudPrices(StoreItem item)
	{
		priceList = FetchPrices.GetProdNameToPrice;
		if (priceList != null && priceList.ContainsKey(item.productKey))
		{
			item.isOnSale = priceList[item.productKey].isSaleActive;
			item.saleDesc = priceList[item.productKey].saleDesc;
			item.priceString = priceList[item.productKey].priceString;

			if(priceList[item.productKey].productName != null)
			{
				item.productName = priceList[item.productKey].productName;
			}
			item.isFeatured = priceList[item.productKey].isFeatured;
			item.isVisible = priceList[item.productKey].isVisible;

			if (item is UpgradeItem)
			{
				var upgradeItem = (UpgradeItem)item;

				if(priceList[item.productKey].levelAmounts != null)
				{
					upgradeItem.levelBoosts = priceList[item.productKey].levelAmounts;
				}

				upgradeItem.defaultBoost = priceList[item.productKey].defaultAmount;

				if(priceList[item.productKey].levelDescriptions != null)
				{
					upgradeItem.levelDescriptions = priceList[item.productKey].levelDescriptions;
				}
				
				if(priceList[item.productKey].maxDescription != null)
				{
					upgradeItem.maxUpgradeString = priceList[item.productKey].maxDescription;
				}

				if(item.isOnSale && priceList[item.productKey].levelSalePrices != null)
				{
					upgradeItem.levelCosts = priceList[item.productKey].levelSalePrices;
				}
				else if(!item.isOnSale && priceList[item.productKey].levelPrices != null)
				{
					upgradeItem.levelCosts = priceList[item.productKey].levelPrices;
				}

				if(priceList[item.productKey].levelCurrencies != null)
				{
					upgradeItem.levelCurrency = priceList[item.productKey].levelCurrencies;
				}
			}
			else
			{
				if (priceList[item.productKey].regPrice >= 0)
				{
					item.regularPrice = priceList[item.productKey].regPrice;
				}
				
				if (priceList[item.productKey].salePrice >= 0)
				{
					item.salePrice = priceList[item.productKey].salePrice;
				}

				if(priceList[item.productKey].description != null)
				{
					item.productDesc = priceList[item.productKey].description;
				}

				if(priceList[item.productKey].lockedDescription != null)
				{
					item.lockedDesc = priceList[item.productKey].lockedDescription;
				}

				item.currencyUsed = priceList[item.productKey].currency;
			}
			
			if(item is ConsumableItem)
			{
				if(priceList[item.productKey].totalAmount >= 0)
				{
					(item as ConsumableItem).numberOfConsumables = priceList[item.productKey].totalAmount;
				}
			}
		}
	}

	private bool isBuyable(StoreItem item)
	{
		// Counts only items bought with in-game currency, checked against the player's balance in
		// that item's currency.
		return (item.usesInGameCurrency && item.IsBuyable(InventoryManager.GetConsumableCount(item.GetCurrencyUsed())));
	}

	public int HowManyBuyable()
	{
		int buyable = 0;
		foreach (var entry in prodKeyToStoreItem)
		{
			var item = entry.Value;
			if (isBuyable(item))
			{
				buyable++;
			}
		}

		return buyable;
	}

	public int HowManyOnSaleNotOwned()
	{
		int onSale = 0;
		foreach (var entry in prodKeyToStoreItem)
		{
			var item = entry.Value;
			if (item.isOnSale && item.IsBuyable(-1))
			{
				onSale++;
			}
		}

		return onSale;
	}

	/// <summary>
	/// Default items are never picked, and the flags can drop consumables or Bucks-priced items.
	/// Returns null when nothing qualifies, otherwise a uniform pick.
	/// </summary>
	public StoreItem GetRandomBuyable(bool excludeConsumables = false, bool excludeBucks = false)
	{
		var buyList = new List<StoreItem>();
		foreach (var entry in prodKeyToStoreItem)
		{
			var item = entry.Value;
			if (isBuyable(item) && !item.isDefault)
			{
				if (item is ConsumableItem && excludeConsumables)
				{
					continue;
				}
				if (item.GetCurrencyUsed() == InventoryManager.ComsumableType.Bucks && excludeBucks)
				{
					continue;
				}
				buyList.Add(item);
			}
		}

		if (buyList.Count == 0)
		{
			return null;
		}

		int index = UnityEngine.Random.Range(0, buyList.Count);
		return buyList[index];
	}
}
