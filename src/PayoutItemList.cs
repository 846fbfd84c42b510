using System.Collections;
using UnityEngine;

		public class PayoutItemList : MonoBehaviour
		{
			private bool isLoading = false;
			public UIButton backButton;
			// Load item list when screen is triggered on
			public void Start()
			{
				// Stops an earlier load before restarting. Stopping by name works because the
				// coroutine is also started by name.
				StopCoroutine("LoadListItemsAsync");
				isLoading = false;
				gameObject.SetActive(true);
				StartCoroutine("LoadListItemsAsync");
			}


			public void UnloadListItems()
			{
				gameObject.SetActive(false);
				// DetachChildren only unparents the buttons; it does not destroy them.
				gameObject.transform.DetachChildren();
			}

			// Load item list when screen is triggered on
			IEnumerator LoadListItemsAsync()
			{			
				backButton.isEnabled = false;

				// Check if loading is triggered again while it is loading:
				// --> leave the running load to finish
				if (isLoading == true)
				{
					yield break;
				}
				isLoading = true;
			
				GameObject buttonPrototype = (GameObject)Resources.Load("PayoutButton");
				
				SpinnerConsumeables sconsume = SpinnerConsumeables.GetInstance;
				
				foreach(SpinPrize sprize in sconsume.SpinPrizes)
				{
					// Prizes marked NOTHING get no button.
					if (sprize.prizeCharacteristic == SpinPrizeCharacteristic.NOTHING)
						continue;
					GameObject childObject = NGUITools.AddChild(gameObject, buttonPrototype);
					PayoutButton pb = childObject.GetComponent<PayoutButton>();
					childObject.name = sprize.name + "Button";
					pb.InitWith(sprize);
				}
				// The grid is repositioned once, after all buttons are added.
				gameObject.GetComponent<UIGridOffset>().repositionNow = true;
				backButton.isEnabled = true;
				isLoading = false;
			}
		}
