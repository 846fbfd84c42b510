/*
 * Store item whose current level is the inventory count of upgradableType. The per-level
 * descriptions, costs and currencies are indexed by that level. At or past the length of
 * levelCosts the upgrade is maxed: it shows maxUpgradeString, costs 0 and reports Coins.
 */
using UnityEngine;

public class UpgradeItem : StoreItem
{
	public InventoryManager.UpgradeableType upgradableType;

	public float[] levelBoosts;

	public float defaultBoost;

	public int[] levelCosts;

	public InventoryManager.ComsumableType[] levelCurrency;

	public string[] levelDescriptions;

	public string maxUpgradeString;

	public StoreItem relatedStoreItem;

	private void Awake()
	{
		// Upgrades are forced non-consumable, whatever value was set in the inspector.
		this.isConsumable = false;
	}

	public int GetCurrentUpdateLevel()
	{
		return InventoryManager.instance.GetItemCount(this.upgradableType);
	}

	public override string GetDescription()
	{
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		// With levelCosts of [100, 250] and level 1, this shows description 1 and a price of 250;
		// at level 2 the upgrade is maxed.
		if (currentUpdateLevel < this.levelCosts.Length)
		{
			return this.levelDescriptions[currentUpdateLevel];
		}
		return this.maxUpgradeString;
	}

	public override int GetCurrentPrice(StoreManager storeManager)
	{
		storeManager.UpdateCloudPrices(this);
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		if (currentUpdateLevel < this.levelCosts.Length)
		{
			return this.levelCosts[currentUpdateLevel];
		}
		return 0;
	}

	public override InventoryManager.ComsumableType GetCurrencyUsed()
	{
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		if (currentUpdateLevel < this.levelCosts.Length)
		{
			return this.levelCurrency[currentUpdateLevel];
		}
		// A maxed upgrade falls back to Coins, matching its price of 0.
		return InventoryManager.ComsumableType.Coins;
	}

	public bool IsMaxed()
	{
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		return currentUpdateLevel >= this.levelCosts.Length;
	}
}
