/*
 * Runs the login menu, where the player registers with an email and optional name or logs in
 * through Facebook, and the view shows progress and errors. Activate subscribes to three static
 * user-manager events and Deactivate removes them, so the two calls must be paired or the handlers
 * stay attached. The loading field follows the manager's working status and blocks the back button
 * while a request runs. The last login error is kept so that later view updates go on showing it.
 */
using UnityEngine;


public abstract class LoginMenuView : UIPanelHelper {
    public abstract void SetHandler(LoginMenuHandler handler);
    public abstract void UpdateState(bool loading, string errorMessage);
    public abstract void PrefillInput(string email, string name);
}


public class LoginMenuHandler : MonoBehaviour, IMenuHandler {
    public LoginMenuView view;

    private string currentErrorMessage;

    private bool loading;




    void Awake() {
        view.SetHandler(this);
        gameObject.SetActive(false);
    }

    #region IMenuHandler

    public bool ShowBanners { get { return false; } }

    public bool CanUseBackButton { get { return !loading; } }

    public bool AddToMenuStack { get { return true; } }
    
    public void Activate() {
        currentErrorMessage = null;
        // A request may already be running from before the menu opened, so the working status is
        // read now.
        loading = BSUserManager.Instance.IsWorking;
        view.UpdateState(BSUserManager.Instance.IsWorking, null);
        view.Show();

        BSUserManager.OnCurrentUserUpdated += UserUpdated;
        BSUserManager.OnLoginError += LoginError;
        BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;

        string name, pass, email;
        // Cached email and name prefill the form; the cached password is not passed to the view.
        if (BSUserManager.Instance.TryGetCachedEmailPassword(out email, out pass, out name)) {
            view.PrefillInput(email, name);
        }
    }

    public void Deactivate() {
        view.Hide();

        BSUserManager.OnCurrentUserUpdated -= UserUpdated;
        BSUserManager.OnLoginError -= LoginError;
        BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
    }

    #endregion

    public void DoLogin(string email, string userName) {
        if( !EmailValidator.Validate( email ) ) {
            GameHud.GetInstance.dialog.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, () => {});
            return;
        }

        // An empty name is sent as null.
        if (string.IsNullOrEmpty(userName)) {
            userName = null;
        }

        // Clears the last error so a new attempt starts without the old message.
        currentErrorMessage = null;
        BSUserManager.Instance.DoRegister(email, userName);
        StatsTracking.logEvent("Email Connected");
	}

	public void DoFacebookLogin() {
		SocialManager.instance.DoFacebookLoginOrPost();
        StatsTracking.logEvent("Facebook Connected");
	}

    public void ExitForPassNPlay() {
        MenuManager.Instance.GoBack();
    }

    void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh) {
        // Only logged-out updates refresh the view here, carrying the stored error along.
        if (!isLoggedIn) {
            view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
        }
    }

    void LoginError(BSError error) {
        currentErrorMessage = error.Message;
        view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);

        // An Application error with code 400 is shown as an invalid email; other errors show the
        // server message, or a fallback text when it is null.
        if (error.Type == BSError.ErrorType.Application && error.ErrorCode == 400) {
            GameHud.GetInstance.dialog.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, () => {});
        } else {
            GameHud.GetInstance.dialog.ShowOk("Error", 
                                              error.Message ?? "An unknown error has occurred, please try again in a few minutes.",
                                              string.Empty, () => {});
        }
    }

    void WorkingStatusChanged(bool isWorking) {
        loading = isWorking;
        view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
    }
}
