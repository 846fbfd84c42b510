/*
 * Shows a loading view while it asks the Facebook Graph API for the signed-in user's id, first and
 * last name and email, then registers that user with the game server. Activate sends the request
 * and subscribes to BSUserManager.OnLoginError, and Deactivate removes that subscription, so the
 * two calls must be paired. A failed or incomplete Graph response is passed to
 * MenuManager.FacebookDataRequestFailed. A server login error hides the view and shows a dialog
 * that returns to the login menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookLoginMenuHandler : MonoBehaviour, IMenuHandler {
    public GenericLoadingMenuView view;

    #region IMenuHandler implementation
    public bool ShowBanners {
        get {
            return true;
        }
    }
    public bool CanUseBackButton {
        get {
            return false;
        }
    }
    public bool AddToMenuStack {
        get {
            return false;
        }
    }

    /// <summary>
    /// Starts hidden, so the menu only appears through Activate.
    /// </summary>
    void Awake () {
        this.gameObject.SetActive(false);
    }
    public void Activate () {
        this.gameObject.SetActive(true);
        this.view.UpdateMessage("Connecting to Facebook...");
        this.view.Show();

        FB.API("me?fields=id,first_name,last_name,email", HttpMethod.GET, FacebookDataHandler);
        // Each Activate adds one handler; without a matching Deactivate, LoginError would run more
        // than once per error.
        BSUserManager.OnLoginError += LoginError;
    }
    public void Deactivate () {
        BSUserManager.OnLoginError -= LoginError;
        this.gameObject.SetActive(false);
        this.view.Hide();
    }
    #endregion

    private void LoginError (BSError error) {
        this.view.Hide();
        HandleError(error);
    }

    private void HandleError (BSError error) {
        GenericDialog dialog = GameHud.GetInstance.dialog;
        string message = error.Message;
        // A message containing "update" in any case gets an Update button that opens a store page.
        // The Google URL is the default and is replaced only when the platform is "Amazon". Both
        // dialogs return to the login menu with LoginType.None.
        if (!string.IsNullOrEmpty(error.Message) && error.Message.ToLower().Contains("update")) {
            dialog.ShowOk("Error!", message, "Update", delegate {
                string url = FetchSettings.GetInstance.GetSetting(GameConstants.appStore_URL_GOOGLE, "StoreURLs", "Google");
                if ("Amazon" == GamePlatform.app_platform) {
                    url = FetchSettings.GetInstance.GetSetting(GameConstants.appStore_URL_AMAZON, "StoreURLs", "Amazon");
                }
                Application.OpenURL(url);
                MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.None);
            });
        } else {
            dialog.ShowOk("Error", "There was an error logging in, please try again in a few minutes.", string.Empty, delegate {
                MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.None);
            });
        }
    }

    private void FacebookDataHandler(IResult result) {
        Debug.Log("FacebookLoginMenuHandler - FacebookDataHandler, api call came back with error: " + result.Error + ",  result " + result.RawResult);
        // A Graph error stops here, and no registration is attempted.
        if (result.Error != null) {
            MenuManager.Instance.FacebookDataRequestFailed(result.Error);
        } else {
            IDictionary<string, object> responseDict = result.ResultDictionary;
            // Id and both names are required, while email is optional and stays null when absent.
            if (responseDict.ContainsKey("id") && responseDict.ContainsKey("first_name") && responseDict.ContainsKey("last_name")) {
                // get info
                string facebookIdString = (string) responseDict["id"];
                string firstName = (string) responseDict["first_name"];
                string lastName = (string) responseDict["last_name"];
                string email = null;
                if (responseDict.ContainsKey("email")) {
                    email = (string) responseDict["email"];
                }

                ulong facebookId;
                // A non-numeric id or an empty name is rejected before anything is sent to the
                // server.
                if (!ulong.TryParse(facebookIdString, out facebookId) || string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName)) {
                    Debug.Log("FacebookLoginMenuHandler - FacebookDataHandler - failed to parse user");
                    MenuManager.Instance.FacebookDataRequestFailed("Failed to parse user info");
                    return;
                }

                // The username is the first name plus the last initial and a dot, so "Ana" and
                // "Smith" give "Ana S."; lastName[0] cannot fail because empty names were rejected
                // above.
                string username = string.Format("{0} {1}.", firstName, lastName[0]);
                
                // register with server
                BSFacebookCredentials credentials = new BSFacebookCredentials(AccessToken.CurrentAccessToken.TokenString);
                BSUserManager.Instance.DoRegister(facebookId, email, username, credentials);
            } else {
                Debug.Log("FacebookLoginMenuHandler - FacebookDataHandler - fb data didn't have fields expected");
                MenuManager.Instance.FacebookDataRequestFailed("User info request failed");
            }
        }
    }

}
