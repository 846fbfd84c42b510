using UnityEngine;

////	this button doesn't actually use the StoreManager for purchases,
////		it simply opens an external app/website with a click
////

public class ProdButAppAction : ProductButtonBehavior
{

		void Start()
		{
				// Set here, so HandleBuyClick sends the buy through this class.
				overridesBuyAction = true;
				if (productButton != null && productButton.costTextOverlay != null &&
						productButton.product != null)
				{
						productButton.costTextOverlay.text = productButton.product.priceString;
				}
		}

		public override void InitButtonBehavior ()
		{
		}

		public override void UpdateButtonBehavior ()
		{

		}

		/// <summary>
		/// Assumes the button's product is an AppActionItem; any other type throws at the cast.
		/// </summary>
		public override void OverrideBuyClick ()
		{

				ProductButton prodButton = base.gameObject.GetComponent<ProductButton> ();
				AppActionItem item = (AppActionItem)prodButton.product;
				Application.OpenURL (item.appActionURL);
		}
}
