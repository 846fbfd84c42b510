using System;
using UnityEngine;

/// <summary>
/// Solo briefing before an avalanche run; Next opens the power-ups screen (coins shown, as
/// GUIMenuPowerUps prices solo picks), whose Play runs the action MenuManager was given.
/// </summary>
public class SoloPreGameMenuHandler : MonoBehaviour, IMenuHandler {
	public SoloPreGameMenuView view;
	public Action nextAction;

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

	public void NextPressed() {
		MenuManager.Instance.OpenPowerUpsMenu(true, nextAction);
	}

	public void BackPressed() {
		MenuManager.Instance.GoBack();
	}
}
