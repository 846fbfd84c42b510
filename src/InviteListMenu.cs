/*
 * Runs a menu where the player names an opponent by email to start an invite game, starts random
 * matchmaking, or opens a mail client to invite someone. Awake hands the handler to the abstract
 * view, and Activate and Deactivate show or hide it. A valid email other than the player's own
 * goes to the power-ups menu, whose callback resets the game state for the invite and starts play.
 * A user-lookup service, while held, reports back through success and failure callbacks; both drop
 * the reference and refresh the view's loading state, and an unknown-user failure offers a mail
 * invite to currentEmail.
 */
using UnityEngine;


public abstract class InviteListMenuView : UIPanelHelper {
    public abstract void SetHandler(InviteListMenuHandler handler);
    public abstract void UpdateState(bool loading);
}

public class InviteListMenuHandler : MonoBehaviour, IMenuHandler {
    public InviteListMenuView view;

    private BSGetUserService getUserService;
    private string currentEmail;


    /// <summary>
    /// Registers with the view and then hides its own object, so the menu stays inactive until
    /// Activate runs.
    /// </summary>
    void Awake() {
        view.SetHandler(this);
        gameObject.SetActive(false);
    }

    #region IMenuHandler

    public bool ShowBanners { get { return false; } }

    public bool CanUseBackButton { get { return true; } }

    public bool AddToMenuStack { get { return true; } }

    public void Activate() {
        currentEmail = null;
        gameObject.SetActive(true);
        view.UpdateState(false);
        view.Show();
    }

    public void Deactivate() {
        currentEmail = null;
        gameObject.SetActive(false);

        // Callbacks are unhooked before the service is destroyed so that a late result cannot
        // reach this handler after the menu has closed.
        if (getUserService != null) {
            UnobserveGetUserService();
            Destroy(getUserService);
            getUserService = null;
        }

        view.Hide();
    }

    #endregion

    /// <summary>
    /// Invalid emails and the player's own address each get an OK dialog and stop here; the
    /// comparison with the current user's UserUniq is plain string equality.
    /// </summary>
    public void StartGame(string userEmail) {
        currentEmail = null;
        
        if( !EmailValidator.Validate( userEmail ) ) {
            GameHud.GetInstance.dialog.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, () => {});
            return;
        }

        var myEmail = BSUserManager.Instance.CurrentUser.UserUniq;

        if( myEmail == userEmail ) {
            GameHud.GetInstance.dialog.ShowOk("Sorry", "Sorry, you cannot challenge yourself.", string.Empty, () => {});
            return;
        }

        // The opponent is built from the email alone, with the other two fields null.
        var user = BSUser.PartialUser(null, null, userEmail);

        MenuManager.Instance.OpenPowerUpsMenu(true, () => {
            GameState.ResetForInvite(user);
            GameHud.GetInstance.DoPlayButtonStuff();
            MenuManager.Instance.GameStarting();
        }, null);
    }

    public void StartRandom() {
        MenuManager.Instance.StartMatchmaking();
    }

    public void GoBack() {
        MenuManager.Instance.OpenGameList();
    }

    public void SendEmailInvite(string email) {
        var escapedEmail = email != null ? WWW.EscapeURL(email).Replace("+", "%20") : string.Empty;
        var escapedSubject = WWW.EscapeURL("Snow Surfers Beta Invite").Replace("+", "%20");
        var escapedBody = WWW.EscapeURL("Check out the Snow Surfer's beta! Android download link: http://download.example/android").Replace("+", "%20");
        
        var emailUrl = string.Format("mailto:{0}?subject={1}&body={2}",
                                     escapedEmail, escapedSubject, escapedBody);
        
        Application.OpenURL(emailUrl);
    }

    #region Detail Events

    void RefreshView() {
        // The view counts as loading exactly while a lookup service is held.
        view.UpdateState(getUserService != null);
    }

    void ObserveGetUserService() {
        if (!getUserService) {
            return;
        }

        // Plain assignment replaces any handlers already on the service, and the guard skips this
        // when no service is held.
        getUserService.OnGetUserSuccess = GetUserSuccess;
        getUserService.OnGetUserFailure = GetUserFailure;
    }

    void UnobserveGetUserService() {
        if (!getUserService) {
            return;
        }

        getUserService.OnGetUserSuccess -= GetUserSuccess;
        getUserService.OnGetUserFailure -= GetUserFailure;
    }

    /// <summary>
    /// Clears the service before refreshing so the view leaves its loading state, then opens the
    /// power-ups menu with the returned user, as StartGame does.
    /// </summary>
    void GetUserSuccess(BSUser user) {
        getUserService = null;
        RefreshView();

        MenuManager.Instance.OpenPowerUpsMenu(true, () => {
            GameState.ResetForInvite(user);
            GameHud.GetInstance.DoPlayButtonStuff();
            MenuManager.Instance.GameStarting();
        }, null);
    }

    void GetUserFailure(BSError error) {
        // For an unknown user, Yes opens a mail invite to currentEmail and No does nothing; any
        // other error gets a single OK dialog.
        if (IsUnknownUserError(error)) {
            GameHud.GetInstance.dialog.ShowYesNo("User Not Found", 
                                                 GetErrorMessage(error), 
                                                 string.Empty, string.Empty,
                                                 () => SendEmailInvite(currentEmail),
                                                 () => {});
        } else {
            GameHud.GetInstance.dialog.ShowOk("Error", 
                                              GetErrorMessage(error), 
                                              string.Empty, () => {});
        }
        
        getUserService = null;
        RefreshView();
    }

    /// <summary>
    /// An Application error with code 400 returns true; a Connection error with code 400 returns
    /// false.
    /// </summary>
    bool IsUnknownUserError(BSError error) {
        return error.Type == BSError.ErrorType.Application && error.ErrorCode == 400;
    }

    string GetErrorMessage(BSError error) {
        // Connection errors are checked first, so they always get the connection message whatever
        // their code.
        if (error.Type == BSError.ErrorType.Connection) {
            return "Unable to connect to server, please check your connection and try again.";
        }

        if (IsUnknownUserError(error)) {
            return "User not found, would you like to email them an invite?";
        }

        return "An unknown error has occurred, please try again in a few minutes.";
    }

    #endregion
}
