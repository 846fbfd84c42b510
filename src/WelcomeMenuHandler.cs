using UnityEngine;

/// <summary>
/// Welcome screen: choose email or Facebook login, or leave for pass-and-play. It follows the user
/// manager's busy state and login errors while shown.
/// </summary>
public class WelcomeMenuHandler : MonoBehaviour, IMenuHandler {
	public WelcomeMenuView view;
	private bool loading;

	public bool ShowBanners {
		get {
			return false;
		}
	}

	/// <summary>
	/// Back is blocked while a login runs so the user cannot leave mid-request.
	/// </summary>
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

	/// <summary>
	/// Starts hidden; the menu system activates it.
	/// </summary>
	void Awake() {
		view.SetHandler(this);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The static events are removed first, so activating it again while shown adds them once.
	/// </summary>
	public void Activate() {
		loading = BSUserManager.Instance.IsWorking;
		view.UpdateState(loading, null);
		view.Show();

		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
		BSUserManager.OnLoginError += LoginError;
		BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;
	}

	public void Deactivate() {
		view.Hide();

		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
	}

	public void DoEmailLogin() {
		MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.Email);
	}

	public void DoFacebookLogin() {
		MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.Facebook);
		StatsTracking.logEvent("Facebook Connected");
	}

	public void ExitForPassNPlay() {
		MenuManager.Instance.GoBack();
	}

	void LoginError(BSError error) {
		view.UpdateState(loading, error.Message ?? "An unknown error has occurred, please try again in a few minutes.");
	}

	/// <summary>
	/// Only the busy state is passed on, so an error already shown is not shown again.
	/// </summary>
	void WorkingStatusChanged(bool isWorking) {
		loading = isWorking;
		view.UpdateState(loading, null);
	}
}
