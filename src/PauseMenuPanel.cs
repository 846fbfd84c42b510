using System;
using UnityEngine;

/// <summary>
/// Pause view that PauseHandler drives (one instance for the pause menu, one for the tutorial
/// pause): the pause menu group with its quit button, the HUD pause button and the countdown label.
/// Its buttons resume, quit through GameHud's confirm dialog, or open the options menu.
/// </summary>
public class PauseMenuPanel : PauseMenuView {
	public GameObject pauseMenu;
	public GameObject quitButton;
	public GameObject pauseButton;
	public UILabel countdownLabel;

	private PauseHandler pauseHandler;
	private bool pauseShowing;

	/// <summary>
	/// PauseHandler never registers itself with its views, so the view takes the singleton.
	/// </summary>
	void Start() {
		if (pauseHandler == null) {
			SetHandler(PauseHandler.GetInstance);
		}
	}

	public override void SetHandler(PauseHandler handler) {
		pauseHandler = handler;
	}

	/// <summary>
	/// A run can be paused while its pause button is up and the menu is not already showing.
	/// </summary>
	public override bool CanPause() {
		return !pauseShowing && pauseButton != null && pauseButton.activeInHierarchy;
	}

	public override void ShowCountDownText(String newText) {
		if (countdownLabel) {
			countdownLabel.text = newText;
		}
	}

	/// <summary>
	/// The quit button comes back on every show; PauseHandler hides it again outside solo games.
	/// </summary>
	public override void ShowPause() {
		pauseShowing = true;
		if (pauseMenu) {
			NGUITools.SetActive(pauseMenu, true);
		}
		if (quitButton) {
			NGUITools.SetActive(quitButton, true);
		}
	}

	public override void ShowPauseButton(bool show) {
		if (pauseButton) {
			NGUITools.SetActive(pauseButton, show);
		}
	}

	public override void HidePause() {
		pauseShowing = false;
		if (pauseMenu) {
			NGUITools.SetActive(pauseMenu, false);
		}
	}

	public override void HideQuitButton() {
		if (quitButton) {
			NGUITools.SetActive(quitButton, false);
		}
	}

	public void OnResumeClicked() {
		GameHud.GetInstance.PlayButtonSound();
		pauseHandler.UnPause();
	}

	public void OnQuitClicked() {
		GameHud.GetInstance.PlayButtonSound();
		GameHud.GetInstance.ConfirmLeaveGame("quit");
	}

	/// <summary>
	/// The run stays frozen while options is the current menu (PauseHandler.UnPause checks it).
	/// </summary>
	public void OnOptionsClicked() {
		GameHud.GetInstance.PlayButtonSound();
		MenuManager.Instance.OpenOptions();
	}
}
