/*
 * Forwards a button press to MenuManager's shared instance, which performs the back navigation.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
	public void GoBack() {
		MenuManager.Instance.GoBack();
	}
}
