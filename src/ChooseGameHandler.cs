/*
 * Menu handler for a game-choice panel: Awake gives the view this handler and hides the
 * GameObject, Activate clears the error and shows the view, and back is refused while loading is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseGameHandler : MonoBehaviour, IMenuHandler {
	public ChooseGameView view;
	private string currentErrorMessage;
	private bool loading;
	
	public bool ShowBanners {
		get {
			return false;
		}
	}

	public bool CanUseBackButton {
		get {
			return !loading;
		}
	}

	public bool AddToMenuStack {
		get {
			return true;
		}
	}

	void Awake() {
		view.SetHandler(this);
		gameObject.SetActive(false);
	}

	public void Activate() {
		currentErrorMessage = null;
		view.Show();
	}

	public void Deactivate() {
		view.Hide();
	}
}
