/*
 * Base component for every store entry. It holds display text, prices, sale state, per-platform
 * product ids, unlock requirements and price colours. Subclasses override the virtual description,
 * price and currency methods. StoreManager answers ownership, equip state and cloud price updates,
 * and InventoryManager supplies item counts. Items sort ascending by displayOrder through
 * CompareTo.
 */
using System;
using UnityEngine;

public class StoreItem : MonoBehaviour, IComparable
{
	public enum ActionType
	{
		None,
		Offers,
		FacebookConnect
	}

	public string productKey;

	public string productName;

	public string productDesc;

	public string lockedDesc;

	public string alreadyBoughtDesc;

	public GameObject buttonPrefab;

	public StoreManager.CategoryType myCategory;

	public string subCategory;

	public float displayOrder;

	public int regularPrice;

	[HideInInspector]
	public int salePrice;

	public bool isOnSale;

	public string saleDesc;

	public string priceString;

	public bool isInventoried;

	public bool isDefault;

	public bool isFeatured;

	public bool isHiddenIfOwned;

	public bool isNoAds;

	public bool isSimpleOffOn;

	public StoreItem.ActionType actionType;

	public InventoryManager.ComsumableType currencyUsed;

	public string appleProductIdFull;

	public string appleProductIdFree;

	public string googleProductId;

	public Texture2D buttonIcon;

	public Texture2D buttonIconLocked;

	public bool isConsumable;

	public float unlockedAtLevel;

	public Achievement unlockWithAchievement;

	public bool isVisible = true;

	public bool allowPriceColoring = true;

	public Color uncolouredPriceColor = Color.yellow;

	public Color affordablePriceColor = Color.green;

	public Color unaffordablePriceColor = Color.red;

	public Color featuredPriceColor = Color.blue;

	public bool usesInGameCurrency = true;

	public string appleProductId
	{
		get
		{
			// Uses the full product id only when GameConstants.app_platform is exactly
			// "iOS-Payed"; any other platform gets the free id.
			if (GameConstants.app_platform == "iOS-Payed")
			{
				return this.appleProductIdFull;
			}
			return this.appleProductIdFree;
		}
	}

	private void Start()
	{
	}

	public virtual string GetDescription()
	{
		return this.productDesc;
	}

	public virtual string GetLockedDescription()
	{
		return this.lockedDesc;
	}

	public virtual bool HasUnityIAPPriceString()
	{
		// Only null counts as missing; an empty string still reports a price string.
		return this.priceString != null;
	}

	public virtual string UnityIAPPriceString()
	{
		return this.priceString;
	}

	public virtual int GetCurrentPrice()
	{
		return this.GetCurrentPrice(StoreManager.instance);
	}

	public virtual int GetCurrentPrice(StoreManager storeManager)
	{
		// Cloud prices are refreshed on the given store manager before the sale flag and prices
		// are read.
		storeManager.UpdateCloudPrices(this);
		if (this.isOnSale)
		{
			return this.salePrice;
		}
		return this.regularPrice;
	}

	public virtual InventoryManager.ComsumableType GetCurrencyUsed()
	{
		return this.currencyUsed;
	}

	public int CompareTo(object otherObj)
	{
		// Throws InvalidCastException for a non-StoreItem; items with equal displayOrder compare
		// as 0, so their relative order is not fixed.
		StoreItem storeItem = (StoreItem)otherObj;
		if (this.displayOrder > storeItem.displayOrder)
		{
			return 1;
		}
		if (this.displayOrder < storeItem.displayOrder)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// currency of -1 (the default) skips every price check; otherwise the item must cost no more
	/// than currency.
	/// </summary>
	public bool IsBuyable(int currency = -1)
	{
		// An item that the fetched price table marks invisible is never buyable; items absent from
		// that table pass this check.
		if (FetchPrices.GetProdNameToPrice != null && FetchPrices.GetProdNameToPrice.ContainsKey(this.productKey) && !FetchPrices.GetProdNameToPrice[this.productKey].isVisible)
		{
			return false;
		}
		// With currency given, returns false when neither the active sale price nor the regular
		// price is within it; e.g. regular 100, no sale, currency 99 fails.
		if (currency > -1 && ((!this.isOnSale || this.salePrice > currency) && this.regularPrice > currency))
		{
			return false;
		}
		// Default, invisible and achievement-locked items are never buyable, whatever their price.
		if (this.isDefault || !this.isVisible || this.unlockWithAchievement != null)
		{
			return false;
		}
		// An upgrade stays buyable while its level count is below the length of levelBoosts. With
		// three boosts, level 3 fails, and with a currency cap the current level's price must also
		// fit.
		if (this is UpgradeItem)
		{
			UpgradeItem upgradeItem = (UpgradeItem)this;
			int itemCount = InventoryManager.instance.GetItemCount(upgradeItem.upgradableType);
			if (currency > -1)
			{
				return itemCount < upgradeItem.levelBoosts.Length && upgradeItem.GetCurrentPrice(StoreManager.instance) <= currency;
			}
			return itemCount < upgradeItem.levelBoosts.Length;
		}
		else
		{
			if (this is EquipableItem)
			{
				// An equipable item is buyable only while it is not already owned.
				return !StoreManager.instance.isOwned(this) && !this.isDefault;
			}
			return true;
		}
	}

	public virtual bool isEquippable()
	{
		// Equippable requires three things: no achievement lock or a completed one, being default
		// or owned, and being an EquipableItem.
		return (!this.unlockWithAchievement || this.unlockWithAchievement.IsCompleted()) && (this.isDefault || StoreManager.instance.isOwned(this)) && this is EquipableItem;
	}

	public bool isEquipped()
	{
		return StoreManager.instance.isEquipped(this);
	}

	public bool isOwned()
	{
		if (this is BoardItem)
		{
			// Board items answer ownership themselves. Otherwise, a no-ads item counts as owned
			// when GamePlatform.app_platform is "iOS-Payed", without asking StoreManager.
			return ((BoardItem)this).isBoardOwned();
		}
		return (this.isNoAds && GamePlatform.app_platform == "iOS-Payed") || StoreManager.instance.isOwned(this);
	}

	public virtual string GetInventoryText()
	{
		if (this.isInventoried)
		{
			// Only inventoried items show a count, such as "You have: 3"; all others return an
			// empty string.
			return "You have: " + InventoryManager.instance.GetItemCount(this.productKey);
		}
		return string.Empty;
	}

	public virtual string GetPriceString()
	{
		// Goes through the virtual GetCurrentPrice, so an upgrade shows its current level's price.
		return this.GetCurrentPrice().ToString();
	}
}
