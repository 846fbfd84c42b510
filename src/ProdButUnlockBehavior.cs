/*
 * Shows a product as locked while its unlock achievement is incomplete: it swaps in the locked
 * icon, shows the lock overlay and hides the buy button. It also writes the achievement's unlock
 * text with progress, and ownership removes the overlay regardless of achievement state.
 */
using UnityEngine;

////	handles lock-status display and logic for product button
////

public class ProdButUnlockBehavior : ProductButtonBehavior
{
		public GameObject lockedSprite;
		public UITexture productIconSprite;
		public UIButton buyButton;
		public UILabel unlockLabel;

		public override void InitButtonBehavior ()
		{
		}

		public override void UpdateButtonBehavior ()
		{
				//do we have to replace the button icon with the locked icon?
				if (productButton.product.unlockWithAchievement != null &&
						!productButton.product.unlockWithAchievement.IsCompleted ()) {
						if (productButton.product.buttonIconLocked != null && productIconSprite) {
								productIconSprite.mainTexture = productButton.product.buttonIconLocked;
						}
						if (lockedSprite) {
								lockedSprite.gameObject.SetActive (true);
						}
						if (buyButton) {
								buyButton.gameObject.SetActive (false);
						} else {
								Debug.LogWarning ("Hmm, this script really wants a buy button");
						}
				} else if (lockedSprite) {
						lockedSprite.gameObject.SetActive (false);
				}
        
				if (productButton.product.unlockWithAchievement != null) {
						int curCount = AchievementsManager.GetInstance.GetProgressCount (productButton.product.unlockWithAchievement);
						// For example, progress 3 toward a target of 10 gives the unlock text
						// followed by a line reading 3/10.
						string countString = curCount + "/" + productButton.product.unlockWithAchievement.targetEventCount;
						unlockLabel.text = productButton.product.unlockWithAchievement.unlockButtonText + "\n" + countString;
				}

				if (productButton.product.isOwned ()) {
						//get rid of the "locked" overlay
						lockedSprite.gameObject.SetActive (false);
				}
		}

		public void HandleLockClicked ()
		{
		}
}
