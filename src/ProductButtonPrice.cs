using UnityEngine;

////	show the pricing of of this button's product; take care over usd, in-game currency, and no pricing display
////

public class ProductButtonPrice : ProductButtonBehavior
{
		public bool priceTextExternallyControlled = false;
		public UILabel priceText;
		public GameObject saleOverlay;

		public override void InitButtonBehavior ()
		{
				InAppPriceDisplay inAppPrice = GetComponent<InAppPriceDisplay> ();
				// Only with an in-app price component and a store id does that component own the
				// label; this behavior then leaves the text alone.
				if (inAppPrice != null && !string.IsNullOrEmpty (productButton.product.googleProductId)) {
						inAppPrice.ProductIdentifier = productButton.product.googleProductId;
						priceTextExternallyControlled = true;
				}
		}

		public override void UpdateButtonBehavior ()
		{
				if (priceTextExternallyControlled) {
						//do nothing, but be aware of its side effect
				} else if (priceText) {
						// The price is hidden when it is zero or less, when the item is owned, or
						// when it unlocks through an achievement.
						if (productButton.product.GetCurrentPrice () <= 0 || productButton.product.isOwned () || productButton.product.unlockWithAchievement != null) {
								//don't show a price for zero price tag, just hide it
								priceText.gameObject.SetActive (false);
								if (saleOverlay) {
										saleOverlay.SetActive (false);
								}
						} else {
								priceText.gameObject.SetActive (true);
				
								priceText.text = productButton.product.GetPriceString ();
				
								if (saleOverlay) {
										saleOverlay.SetActive (productButton.product.isOnSale);
								}
								// The price is green or red, measured against the general balance.
								// Featured items keep their own colour.
								if (productButton.product.allowPriceColoring && !productButton.product.isFeatured) {
										if (productButton.product.GetCurrentPrice () <= StoreManager.instance.GetCurrentBalance ()) {
												priceText.color = productButton.product.affordablePriceColor;
										} else {
												priceText.color = productButton.product.unaffordablePriceColor;
										}
								}
						}
				}
		}
}
