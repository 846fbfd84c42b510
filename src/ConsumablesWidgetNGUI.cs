/*
 * Displays the owned count of one consumable type in a label and keeps it current. Start fills the
 * label and registers it with InventoryManager, and OnEnable refreshes it on each re-activation.
 * For spins, a coroutine waits for SpinnerManager to recalculate before it rewrites the text.
 */
using UnityEngine;
using System.Collections;

public class ConsumablesWidgetNGUI : MonoBehaviour
{
		public UILabel countText;
		public InventoryManager.ComsumableType consumableType;
		public string origin;

		void Awake ()
		{

		}

		void Start ()
		{
				int numConsumables = InventoryManager.GetConsumableCount (consumableType);
		
				countText.text = numConsumables.ToString ();
		
				InventoryManager.instance.RegisterConsumableText (consumableType, countText);
		}

		void OnEnable ()
		{
				if (InventoryManager.instance != null && countText != null) {
						if (consumableType == InventoryManager.ComsumableType.Spins) {
								StartCoroutine (DelayedSpinCheck ());
						}
						countText.text = InventoryManager.GetConsumableCount (consumableType).ToString ();
				}
		}

		//used to get past any issues with cold-boot with spin info.
		IEnumerator DelayedSpinCheck ()
		{
				yield return new WaitForSeconds (0.5f);

				// Polls every half second with no limit, so until a SpinnerManager instance
				// appears the label keeps the count set in OnEnable.
				while (SpinnerManager.GetInstance == null) {
						yield return new WaitForSeconds (0.5f);
				}

				SpinnerManager.GetInstance.CalculateSpinnnerConsumeables ();
				countText.text = InventoryManager.GetConsumableCount (consumableType).ToString ();
		}

		public void OpenInAppPanel ()
		{
				// The keychain flag makes the store-visit event log only on the first call.
				if (!KeychainPrefs.HasKey ("hasVisitedIAPStore")) {
						KeychainPrefs.SetInt ("hasVisitedIAPStore", 1);
						StatsTracking.logEvent ("VisitedIAPStore");
				}

				MenuManager.Instance.OpenInAppPanel ();
		}
}
