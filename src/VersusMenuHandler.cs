using System;
using UnityEngine;

/// <summary>
/// Head-to-head results screen. MenuManager fills the game (or, before a game record exists, the
/// opponent), the state and the next and back actions; without a back action, Back returns through
/// the menu stack.
/// </summary>
public class VersusMenuHandler : MonoBehaviour, IMenuHandler {
	public VersusMenuView view;
	public BSGame game;
	public BSUser opponent;
	public GameState gameState;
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
		view.UpdateDisplay(game, gameState, opponent);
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

	/// <summary>
	/// Drops the cached pass-and-play match and shows a fresh one; the next action then plays it.
	/// </summary>
	public void ResetPNP() {
		GameStateCache.DeleteLocal();
		GameState.ResetForLocalPlay();
		game = GameState.multiplayerSession.Game;
		gameState = GameState.instance;
		view.UpdateDisplay(game, gameState, opponent);
	}
}
