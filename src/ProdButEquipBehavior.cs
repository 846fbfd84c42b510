/*
 * Toggles a product button's equipped and unequipped visuals from StoreManager's equip state, and
 * equips on click. UpdateButtonBehavior picks one of three states: equipped, equippable but not
 * equipped, or not equippable. HandleEquipClicked equips through StoreManager and then asks the
 * panel to update its buttons.
 */
using UnityEngine;

////	equip and unequip this product button based on what's in StoreManager
////

public class ProdButEquipBehavior : ProductButtonBehavior
{
		public GameObject equipMarkerSprite;
		public UISprite equipedBGSprite;
		public UISprite unequippedBGSprite;
		public UIButton equipButton;
		public override void InitButtonBehavior ()
		{
		}

		public override void UpdateButtonBehavior ()
		{

				if (productButton.product.isEquippable ()) {
						if (StoreManager.instance.isEquipped (productButton.product)) {
								if (equipedBGSprite) {
										equipedBGSprite.gameObject.SetActive (true);
								}
								if (unequippedBGSprite) {
										unequippedBGSprite.gameObject.SetActive (false);
								}

								if (equipButton) {
										equipButton.gameObject.SetActive (false);
								} else {
										Debug.LogWarning ("Hmm, this script really wants an equip button");
								}
									
								equipMarkerSprite.gameObject.SetActive (true);
						} else {
								if (equipedBGSprite) {
										equipedBGSprite.gameObject.SetActive (false);
								}
								if (unequippedBGSprite) {
										unequippedBGSprite.gameObject.SetActive (true);
								}

								// The equip button is shown only for owned or default items;
								// otherwise it keeps whatever active state it had.
								if (productButton.product.isOwned () || productButton.product.isDefault) {
										if (equipButton) {
												equipButton.gameObject.SetActive (true);
										} else {
												Debug.LogWarning ("Hmm, this script really wants an equip button");
										}
								}
								equipMarkerSprite.gameObject.SetActive (false);
						}
				} else {
						if (equipedBGSprite) {
								equipedBGSprite.gameObject.SetActive (false);
						}
						if (unequippedBGSprite) {
								unequippedBGSprite.gameObject.SetActive (true);
						}

						if (equipButton) {
								equipButton.gameObject.SetActive (false);
								// The marker is hidden here only when an equip button is assigned.
								equipMarkerSprite.gameObject.SetActive (false);
						} else {
								Debug.LogWarning ("Hmm, this script really wants an equip button");
						}
				}
		}

		public void HandleEquipClicked ()
		{
				UICamera.currentTouch.dragged = null;
				UICamera.currentTouch.pressed = null;
				GameHud.GetInstance.PlayButtonSound ();

				// A missing button or product shows an error dialog through the object named
				// Dialog, or only logs an error if no such object exists.
				if (!productButton || !productButton.product) {
						GameObject dialogObj = GameObject.Find ("Dialog");
						if (dialogObj) {
								dialogObj.GetComponent<GenericDialog> ().ShowOk ("Bad stuff happened", "No product attached to this store button!", "Doh!", null);
						} else {
								Debug.LogError ("No dialog found");
						}

				} else {
						// Products that cannot be equipped skip equipping but still trigger a
						// panel update.
						if (productButton.product.isEquippable ()) {
								StoreManager.instance.EquipAndSaveItem (productButton.product);
						}
						productButton.productPanel.UpdateButtons ();
				}
		}
}
