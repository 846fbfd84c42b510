using System;
using UnityEngine;

/// <summary>
/// Power-up picker before a run. MenuManager fills showCurrencyGUI and the play and back actions
/// before activating it; without a back action, Back returns through the menu stack.
/// </summary>
public class PowerUpsMenuHandler : MonoBehaviour, IMenuHandler {
	public PowerUpMenuView view;
	public bool showCurrencyGUI;
	public Action playAction;
	public Action backAction;

	public bool ShowBanners {
		get {
			return false;
		}
	}

	public bool CanUseBackButton {
		get {
			return true;
		}
	}

	public bool AddToMenuStack {
		get {
			return true;
		}
	}

	/// <summary>
	/// Starts hidden; the menu system activates it.
	/// </summary>
	void Awake() {
		view.SetHandler(this);
		gameObject.SetActive(false);
	}

	public void Activate() {
		view.Show();
	}

	public void Deactivate() {
		view.Hide();
	}

	public void PlayPressed() {
		playAction();
	}

	public void BackPressed() {
		if (backAction != null) {
			backAction();
		} else {
			MenuManager.Instance.GoBack();
		}
	}
}
