/*
 * Grants a store bundle in a fixed order. It credits both currencies, then the bundle's listed
 * store items, then the bundle itself. It routes every grant through InventoryManager, marked as
 * an in-app purchase or a bundle purchase, and plays a purchase sound when a SoundManager exists.
 */
using UnityEngine;

public class ProductBundle : StoreItem
{
	public int softCurrencyAmount;

	public int premiumCurrencyAmount;

	public StoreItem[] productAwards;

	public int[] productCounts;

	public bool canBuyMultiple;

	public void CompletePurchase()
	{
		Debug.Log(string.Concat(new object[]
		{
			"ProductBundle.CompletePurchase() Purchasing ProductBundle ",
			base.name,
			", curr1: ",
			this.softCurrencyAmount,
			", curr2: ",
			this.premiumCurrencyAmount
		}));
		// Coins receive the soft amount and Bucks the premium amount, both tagged as IAP
		// transactions; a zero amount is still passed through.
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, this.softCurrencyAmount, InventoryManager.TransactionType.IAP);
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, this.premiumCurrencyAmount, InventoryManager.TransactionType.IAP);
		StoreItem[] awards = this.productAwards;
		for (int i = 0; i < awards.Length; i++)
		{
			StoreItem storeItem = awards[i];
			// A null entry in productAwards is logged and skipped, so the remaining awards are
			// still granted.
			if (storeItem == null)
			{
				Debug.LogError("Why the fuck is a prod null?");
			}
			else
			{
				Debug.Log("ProductBundle.CompletePurchase() Adding product: " + storeItem.productKey);
				InventoryManager.instance.PurchaseItem(storeItem, InventoryManager.PurchaseType.Bundle);
			}
		}
		// The bundle itself is recorded as purchased only after all of its contents have been
		// added.
		InventoryManager.instance.PurchaseItem(this, InventoryManager.PurchaseType.Bundle);
		// The sound is skipped when no SoundManager instance is available, so the purchase does
		// not depend on audio.
		if (SoundManager.GetInstance)
		{
			SoundManager.GetInstance.PlaySoundFromResources("Sounds/GUI/SndGUI_StoreBuy", SoundManager.SoundType.GUISounds);
		}
	}
}
