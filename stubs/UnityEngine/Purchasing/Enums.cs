// Stand-in for Unity IAP's enums (product types, payouts, purchase and initialization outcomes).
namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum PayoutType { Currency, Item }

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { ProductUnavailable, UserCancelled }

	public enum InitializationFailureReason { NoProductsAvailable }
}
