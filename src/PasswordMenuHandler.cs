using UnityEngine;

/// <summary>
/// Password screen for an account that already exists. MenuManager opens it when the user manager
/// asks for a password, with the account's email and the delegate that continues the login.
/// </summary>
public class PasswordMenuHandler : MonoBehaviour, IMenuHandler {
	public PasswordMenuView view;
	public string userEmail;
	public BSUserManager.PasswordResponseDelegate passwordResponse;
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
		view.UpdateState(userEmail, loading, null);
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

	/// <summary>
	/// The user manager hashes the raw password; after a refused password the user can try again
	/// through the same delegate.
	/// </summary>
	public void DoLogin(string password) {
		passwordResponse(password);
	}

	public void Cancel() {
		MenuManager.Instance.GoBack();
	}

	/// <summary>
	/// The game server has no password reset, so the user is told so and sent back to choose
	/// another way in.
	/// </summary>
	public void ForgotPassword() {
		GameHud.GetInstance.dialog.ShowOk("Forgot Password",
		                                  "Passwords cannot be reset from the game. Log in with Facebook or use another email address.",
		                                  string.Empty, Cancel);
	}

	void LoginError(BSError error) {
		view.UpdateState(userEmail, loading, error.Message ?? "An unknown error has occurred, please try again in a few minutes.");
	}

	/// <summary>
	/// Only the busy state is passed on, so an error already shown is not shown again.
	/// </summary>
	void WorkingStatusChanged(bool isWorking) {
		loading = isWorking;
		view.UpdateState(userEmail, loading, null);
	}
}
