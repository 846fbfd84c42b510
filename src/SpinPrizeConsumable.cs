using UnityEngine;

/// <summary>
/// A spinner prize that pays a number of a consumable (Bucks, Coins, Spins...); the count comes
/// from the asset or from the prizes JSON "amount". A count of 0 makes it unavailable.
/// </summary>
public class SpinPrizeConsumable : SpinPrize
{
	public InventoryManager.ComsumableType consumableType;
	public int consumableCount;

	public override bool Unavailable()
	{
		return base.Unavailable() || consumableCount <= 0;
	}

	protected override void Grant()
	{
		InventoryManager.instance.AddItemCount(consumableType, consumableCount, InventoryManager.TransactionType.Earned);
		if (consumableType == InventoryManager.ComsumableType.Bucks)
		{
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + consumableCount);
		}
		KeychainPrefs.Save();
	}
}
