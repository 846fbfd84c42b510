using System;
using UnityEngine;

/// <summary>
/// End-of-solo-run screen. MenuManager.SetSoloInfo fills the run figures the view reads, and
/// OpenSoloGameOverMenu the game-over flag and the next and back actions.
/// </summary>
public class SoloGameOverMenuHandler : MonoBehaviour, IMenuHandler {
	public SoloGameOverMenuView view;
	public bool isGameOver;
	public float distance;
	public int stumbleCount;
	public float topSpeed;
	public Action nextAction;
	public Action backAction;

	public bool ShowBanners {
		get {
			return true;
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
		nextAction();
	}

	public void BackPressed() {
		if (backAction != null) {
			backAction();
		} else {
			MenuManager.Instance.GoBack();
		}
	}
}
