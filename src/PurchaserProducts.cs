/// <summary>
/// Lists the in-app products, each member carrying its store metadata in three attributes:
/// SkuAttribute with four identifier strings and a Unity Purchasing ProductType,
/// ExtendedDescriptionAttribute with a title and a display text, and PayoutAttribute with a
/// PayoutType plus either a numeric quantity for coin currency or a string for items. The four coin
/// packs and the bundle are Consumable, so they can be bought repeatedly, while ExtraSlot, NoAds
/// and Spins are NonConsumable and owned once.
/// </summary>
public enum PurchaserProducts {
	/// <summary>
	/// The payout quantity 10000 and the display text "10,000" are separate values, so changing a
	/// pack's coin amount means editing both; the same holds for the other coin packs.
	/// </summary>
	[SkuAttribute("MegaCoins", "snowracer.hugecoins", "com.brinerex.SnowRacerFree.hugeCoins", "com.brinerex.SnowRacer.hugeCoins", UnityEngine.Purchasing.ProductType.Consumable)]
	[ExtendedDescriptionAttribute("XL Coin Pack","10,000")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Currency, "coins", 10000)]
	XtraLargeCoins, 
	
	[SkuAttribute("BigCoins", "snowracer.bigcoins", "com.brinerex.SnowRacerFree.bigCoins", "com.brinerex.SnowRacer.bigCoins" , UnityEngine.Purchasing.ProductType.Consumable )]
	[ExtendedDescriptionAttribute("Large Coin Pack","3,500")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Currency, "coins", 3500)]
	LargeCoins,
	
	[SkuAttribute("MedCoins", "snowracer.medcoins", "com.brinerex.SnowRacerFree.medCoins", "com.brinerex.SnowRacer.medCoins" , UnityEngine.Purchasing.ProductType.Consumable )]
	[ExtendedDescriptionAttribute("Medium Coin Pack","1,250")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Currency, "coins", 1250)]
	MediumCoins,
	
	[SkuAttribute("SmallCoins", "snowracer.smallcoins", "com.brinerex.SnowRacerFree.smallCoins", "com.brinerex.SnowRacer.smallCoins" , UnityEngine.Purchasing.ProductType.Consumable )]
	[ExtendedDescriptionAttribute("Small Coin Pack","500")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Currency, "coins", 500)]
	SmallCoins,
	
	/// <summary>
	/// Pays 10,000 coins like the XL pack, but its description text gives no amount.
	/// </summary>
	[SkuAttribute("BeginnerBundle", "snowracer.beginnersale", "com.brinerex.SnowRacerFree.beginnersale", "com.brinerex.SnowRacer.beginnersale", UnityEngine.Purchasing.ProductType.Consumable )]
	[ExtendedDescriptionAttribute("Beginner Bundle","Get a head start with this great deal")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Currency, "coins", 10000)]
	StarterBundle,
	
	[SkuAttribute("ExtraSlot", "snowracer.extraslot", "com.brinerex.SnowRacerFree.extraSlot", "com.brinerex.SnowRacer.extraSlot", UnityEngine.Purchasing.ProductType.NonConsumable )]
	[ExtendedDescriptionAttribute("Extra Slot","Extra powerup slot")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Item, "slot", "InAppSlotExtra")]
	ExtraSlot,
		
	[SkuAttribute("NoAds", "snowracer.noads", "com.brinerex.SnowRacerFree.noads", "com.brinerex.SnowRacer.noads" , UnityEngine.Purchasing.ProductType.NonConsumable )]
	[ExtendedDescriptionAttribute("No Ads","No more ads")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Item, "noAds", "InAppNoAds")]
	NoAds,

	[SkuAttribute("SpinsPack", "snowracer.spins", "com.brinerex.SnowRacerFree.spins", "com.brinerex.SnowRacer.spins" , UnityEngine.Purchasing.ProductType.NonConsumable )]
	[ExtendedDescriptionAttribute("More Spins", "More Spins")]
	[PayoutAttribute(UnityEngine.Purchasing.PayoutType.Item, "spins", "InAppSpins")]
	Spins
}
