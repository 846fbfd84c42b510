/*
 * Keeps one persistent login manager that caches who logged in, and how, in PlayerPrefs, and
 * reports results through static delegates. At start it replays the cached uuid through DoLogin.
 * DoLogin may consult CanAuthenticate, reuse a cached email password or raise OnRequestPassword
 * before it hands credentials to a BSUpdateUserService, whose success and failure handlers update
 * the cache, the current user and listeners. Registration runs through a BSCreateUserService and
 * continues into DoLogin on success or on a user-exists failure. Each service field stays set
 * while its request runs, which drives IsWorking.
 */
using System.Collections;
using UnityEngine;

public class BSUserManager : MonoBehaviour
{
    public delegate void PasswordResponseDelegate(string enteredPassword);
    public delegate void PasswordRequestDelegate(string userUniq, PasswordResponseDelegate responseDelegate);
    /// <summary>
    /// Each static event starts as an empty delegate so it can be invoked without a null check, and
    /// listeners add themselves with +=. A password listener must call the supplied response
    /// delegate with the raw password; DoLogin then hashes it and retries.
    /// </summary>
    public static PasswordRequestDelegate OnRequestPassword = delegate(string a, PasswordResponseDelegate b) {};

    public delegate void CurrentUserUpdated(bool isLoggedIn, BSUser newUser, bool isRefresh);
    public static CurrentUserUpdated OnCurrentUserUpdated = delegate(bool a, BSUser b, bool c) { };

    public delegate void LoginError(BSError error);
    public static LoginError OnLoginError = delegate(BSError a) { };

    public delegate void WorkingStatusChanged(bool isWorking);
    public static WorkingStatusChanged OnWorkingStatusChanged = delegate(bool a) { };

    private const string USER_PLAYER_PREFS_KEY = "BSCurrentUserUuid";
    private const string PASSWORD_PREFS_KEY = "BSCurrentPassword";
    private const string TOKEN_PLAYER_PREFS_KEY = "BSLastKnownToken";

    /// <summary>
    /// Holds the last email login that succeeded with a password. It is kept apart from the uuid
    /// keys, so it survives Logout and can be retried during registration.
    /// </summary>
    private const string LAST_EMAIL_KEY = "BSLastEmail";
    private const string LAST_EMAIL_PASSWORD_KEY = "BSLastEmailPassword";
    private const string LAST_EMAIL_NAME_KEY = "BSLastEmailName";

    /// <summary>
    /// Holds a running average of recorded ratings and how many were averaged; these are sent with
    /// the next login and then cleared.
    /// </summary>
    private const string USER_RATING_AVERAGE_KEY = "BSUserRatingAverage";
    private const string USER_RATING_COUNT_KEY = "BSUserRatingCount";

    private const string LOGIN_TYPE_PLAYER_PREFS_KEY = "BSLoginType";

    public const int LOGIN_TYPE_NONE = 0;
    public const int LOGIN_TYPE_USER_UNIQ = 1;
    public const int LOGIN_TYPE_USER_ID = 2;

    /// <summary>
    /// Optional hook asked before every login with the chosen login type. Returning false stops the
    /// login without any callback, and a non-null out credential replaces whatever credentials were
    /// passed in.
    /// </summary>
    public delegate bool CanAuthenticateDelegate(int loginType, out BSCredentials credentials);
    public static CanAuthenticateDelegate CanAuthenticate;

    public static BSUserManager Instance {
        get {
            return s_Instance;
        }
    }

    public BSUser CurrentUser {
        get { return _CurrentUser; }
    }

    public string CurrentUserSecret {
        get { return _CurrentUserSecret; }
    }

    public bool LoggedIn {
        get { return _CurrentUser != null; }
    }

    /// <summary>
    /// True while a create or login request is in flight; each service field is cleared in its own
    /// success and failure handlers.
    /// </summary>
    public bool IsWorking {
        get { return _CreateUserService != null || _UpdateUserService != null; }
    }

    private BSUser _CurrentUser;
    private string _CurrentUserSecret;
    /// <summary>
    /// Holds the details of the latest register attempt. LoginSuccessful and SyncUserName read it,
    /// and it is cleared after each login outcome or after a register failure that is not a
    /// user-exists error.
    /// </summary>
    private BSUserDetails _LastAttemptedRegisterUserDetails;
    private string _LastAttemptedPassword;
    private bool _LastLoginIsRefresh;
    /// <summary>
    /// Limits the cached email password to one attempt per registration; only DoRegister resets it.
    /// </summary>
    private bool _RegisterTriedCachedPassword = false;

    private static BSUserManager s_Instance = null;

    private BSCreateUserService _CreateUserService;
    private BSUpdateUserService _UpdateUserService;

    void Awake()
    {
        // A second instance destroys its own GameObject, so the first one, kept across scene
        // loads, stays the only Instance.
        if (s_Instance != null) {
            Destroy(this.gameObject);

            return;
        }

        DontDestroyOnLoad(this.gameObject);

        s_Instance = this;
    }

    void Start() {
        DoCachedLogin(false);
        UpdateToken();
    }

    // SERVICE HELPERS =====================================================

    private T CreateService<T>() where T : BSBaseService {
        // Cancels an existing service of the same type before adding a new component, so a fresh
        // request supersedes the running one. Only the first component GetComponent finds is
        // cancelled.
        T oldService = GetComponent<T>();
        if (oldService != null) {
            oldService.Cancel();
        }

        return gameObject.AddComponent<T>();
    }

    // notifications
    private void NotifyWorkingStatusChange() {
        OnWorkingStatusChanged(IsWorking);
    }

    // CACHED UUID =============================================================
    private void WriteCachedUuid(string uuid, int loginType, string cachedPassword = null) {
        
        // A null uuid clears the uuid, login type and password together. Otherwise a missing
        // password deletes the stored one, so a new uuid is never paired with an older password.
        if (uuid != null) {
            PlayerPrefs.SetString(USER_PLAYER_PREFS_KEY, uuid);
            PlayerPrefs.SetInt(LOGIN_TYPE_PLAYER_PREFS_KEY, loginType);
            if (cachedPassword != null) {
                PlayerPrefs.SetString(PASSWORD_PREFS_KEY, cachedPassword);
            } else {
                PlayerPrefs.DeleteKey(PASSWORD_PREFS_KEY);
            }
        } else {
            PlayerPrefs.DeleteKey(USER_PLAYER_PREFS_KEY);
            PlayerPrefs.DeleteKey(LOGIN_TYPE_PLAYER_PREFS_KEY);
            PlayerPrefs.DeleteKey(PASSWORD_PREFS_KEY);
        }

        PlayerPrefs.Save();
    }

    // CACHED EMAIL ============================================================
    private void WriteCachedEmailPassword(string email, string password, string name) {
        // Clearing happens when either the email or the password is null. When saving, a missing
        // name is written as empty.
        if (email == null || password == null) {
            PlayerPrefs.DeleteKey(LAST_EMAIL_KEY);
            PlayerPrefs.DeleteKey(LAST_EMAIL_PASSWORD_KEY);
        } else {
            PlayerPrefs.SetString(LAST_EMAIL_KEY, email);
            PlayerPrefs.SetString(LAST_EMAIL_PASSWORD_KEY, password);
            PlayerPrefs.SetString(LAST_EMAIL_NAME_KEY, name != null ? name : string.Empty);
        }
    }

    public bool TryGetCachedEmailPassword(out string email, out string password, out string name) {
        email = null;
        password = null;
        name = null;

        // Both the email and password keys must exist; a missing name comes back as an empty
        // string.
        if (!PlayerPrefs.HasKey(LAST_EMAIL_KEY) || !PlayerPrefs.HasKey(LAST_EMAIL_PASSWORD_KEY)) {
            return false;
        }

        email = PlayerPrefs.GetString(LAST_EMAIL_KEY);
        password = PlayerPrefs.GetString(LAST_EMAIL_PASSWORD_KEY);
        name = PlayerPrefs.GetString(LAST_EMAIL_NAME_KEY, string.Empty);
        return true;
    }

    // get the cached uuid from player prefs and start the login process
    public void DoCachedLogin(bool isRefresh) {
        Debug.Log("BSUserManager - DoCachedLogin...");

        if (PlayerPrefs.HasKey(USER_PLAYER_PREFS_KEY)) {
            Debug.Log("BSUserManager - cached creds found...");

            // The cached password is already hashed, so it is wrapped as is. When there is none,
            // credentials stay null, and DoLogin without details then reports a logged-out state
            // unless CanAuthenticate supplies credentials.
            string cachedPassword = PlayerPrefs.GetString(PASSWORD_PREFS_KEY, null);
            BSCredentials credentials = null;

            if (!string.IsNullOrEmpty(cachedPassword)) {
                credentials = new BSPasswordCredentials(cachedPassword);
            }

            // Set before DoLogin so that the later success or failure callback reports whether
            // this was a refresh.
            _LastLoginIsRefresh = isRefresh;
            DoLogin(PlayerPrefs.GetString(USER_PLAYER_PREFS_KEY), null, credentials);
        } else {
            Debug.Log("BSUserManager - no cached creds found...");
        }
    }

    // may prompt for a password, eventually delegates to user details and creds login
    public void DoLogin(string userUuid, BSUserDetails userDetails = null, BSCredentials credentials = null) {

        if (CanAuthenticate != null) {
            // The login type comes from the details when given, with UserId taking priority over
            // UserUniq. Otherwise it is the type cached at the last success, or LOGIN_TYPE_NONE.
            int cachedLoginType = PlayerPrefs.GetInt(LOGIN_TYPE_PLAYER_PREFS_KEY, LOGIN_TYPE_NONE);
            if (userDetails != null) {
                if (userDetails.UserId != null) {
                    cachedLoginType = LOGIN_TYPE_USER_ID;
                } else if (userDetails.UserUniq != null) {
                    cachedLoginType = LOGIN_TYPE_USER_UNIQ;
                }
            }

            BSCredentials authCredentials;
            bool canAuth = CanAuthenticate(cachedLoginType, out authCredentials);
            if (!canAuth) {
                return;
            }

            if (authCredentials != null) {
                credentials = authCredentials;
            }
        }

        // Without credentials, only a login by UserUniq can continue; with no UserUniq the user is
        // reported as logged out.
        if (credentials == null) {
            string userUniq = userDetails != null ? userDetails.UserUniq : null;
            if (string.IsNullOrEmpty(userUniq)) {
                OnCurrentUserUpdated(false, null, _LastLoginIsRefresh);
                return;
            }

            string email, cachedPassword, name;
            if (!_RegisterTriedCachedPassword && TryGetCachedEmailPassword(out email, out cachedPassword, out name) && email.ToLower() == userUniq.ToLower()) {
                _RegisterTriedCachedPassword = true;
                DoLogin(userUuid, userDetails, new BSPasswordCredentials(cachedPassword));
            } else {
                // The prompt's answer is raw text, so it is hashed here and the whole DoLogin is
                // rerun with it.
                OnRequestPassword(userUniq, (password) => {
                    DoLogin(userUuid, userDetails, BSPasswordCredentials.CreateFromRawPassword(password));
                });
            }

            return;
        }

        // Only a password login leaves a value here, which LoginSuccessful then caches; any other
        // credential type clears the stored password on success.
        _LastAttemptedPassword = null;
        if (credentials is BSPasswordCredentials) {
            _LastAttemptedPassword = ((BSPasswordCredentials)credentials).HashedPassword;
        }

        _UpdateUserService = CreateService<BSUpdateUserService>();
        _UpdateUserService.OnUpdateUserSuccess += LoginSuccessful;
        _UpdateUserService.OnUpdateUserFailure += LoginFailed;

        string cachedToken = null;
        if (PlayerPrefs.HasKey(TOKEN_PLAYER_PREFS_KEY)) {
            cachedToken = PlayerPrefs.GetString(TOKEN_PLAYER_PREFS_KEY);
        }

        // On the Google platform, the token from AndroidUtils overrides the one in PlayerPrefs.
        if ("Google" == GameConstants.app_platform) {
            cachedToken = AndroidUtils.GetCGMToken();
        }

        _UpdateUserService.LoginUser(userUuid, userDetails, cachedToken, credentials, GetRating());

        NotifyWorkingStatusChange();
    }

    private void LoginSuccessful(BSUser user, string secret) {
        Debug.Log("BSUserManager - Login Successful...");

        // A user with a UserId is cached as an id login and any other user as a uniq login;
        // DoLogin reads this type back next time.
        int loginType = (user.UserId != null ? LOGIN_TYPE_USER_ID : LOGIN_TYPE_USER_UNIQ);
        WriteCachedUuid(user.Uuid, loginType, _LastAttemptedPassword);

        // The email and password are remembered only for password logins to accounts that have a
        // UserUniq. The name prefers the one typed at registration, then the server's, and is
        // otherwise empty.
        if (_LastAttemptedPassword != null && user.UserUniq != null) {
            string name = string.Empty;
            if (_LastAttemptedRegisterUserDetails != null && !string.IsNullOrEmpty(_LastAttemptedRegisterUserDetails.Name))
            {
              name = _LastAttemptedRegisterUserDetails.Name;
            }
            else if ( !string.IsNullOrEmpty(user.Name) )
            {
              name = user.Name;
            }

            WriteCachedEmailPassword(user.UserUniq, _LastAttemptedPassword, name);
        }

        _CurrentUser = user;
        _CurrentUserSecret = secret;
        _UpdateUserService = null;

        NotifyWorkingStatusChange();
        OnCurrentUserUpdated(true, user, _LastLoginIsRefresh);

        // Must run before the register details are cleared below, because it reads them to decide
        // whether to send a name change.
        SyncUserName(user);

        _LastLoginIsRefresh = false;
        _LastAttemptedRegisterUserDetails = null;
        // The rating was sent with this login, so the running average starts over.
        ResetRating();
    }

    private void LoginFailed(BSError error) {
        Debug.LogError("BSUserManager - Login failed: "+error);

        _CurrentUser = null;
        _CurrentUserSecret = null;
        _UpdateUserService = null;

        NotifyWorkingStatusChange();
        OnCurrentUserUpdated(false, null, _LastLoginIsRefresh);

        _LastLoginIsRefresh = false;
        _LastAttemptedRegisterUserDetails = null;

        // A 401 or 403 code drops the remembered email password so it is not retried; the cached
        // uuid is kept.
        if (error.ErrorCode == 401
        || error.ErrorCode == 403) {
            WriteCachedEmailPassword(null, null, null);
        }

        OnLoginError(error);
    }

    public void UserInfoUpdated(BSUser newUser) {
        if (newUser == null)
        {
            return;
        }

        // Replaces the current user only when the uuid matches, so an update for another account
        // is ignored.
        if (CurrentUser != null && CurrentUser.Uuid == newUser.Uuid)
        {
            _CurrentUser = newUser;
        }
    }

    private void SyncUserName(BSUser user) {
        if (_LastAttemptedRegisterUserDetails == null) {
            return;
        }

        // A name is sent only for an email registration without a UserId. The registered UserUniq
        // must equal the logged-in user's exactly (case-sensitive), and the typed name must be
        // non-empty and differ from the server's.
        bool isUserUniqLogin = user.UserUniq != null && _LastAttemptedRegisterUserDetails.UserUniq != null;
        bool isUidLogin = _LastAttemptedRegisterUserDetails.UserId != null;
        if (!isUserUniqLogin || isUidLogin) {
            return;
        }

        if (user.UserUniq != _LastAttemptedRegisterUserDetails.UserUniq) {
            return;
        }

        bool hasNameToSend = !string.IsNullOrEmpty(_LastAttemptedRegisterUserDetails.Name);
        if (!hasNameToSend) {
            return;
        }

        if (_LastAttemptedRegisterUserDetails.Name == user.Name) {
            return;
        }

        StartCoroutine(SubmitUserNameChange(user.Uuid, _LastAttemptedRegisterUserDetails.Name));
    }

    private IEnumerator SubmitUserNameChange(string uuid, string name) {
        // Waits one frame, then adds its own update service instead of calling CreateService, so
        // the login service is not cancelled and IsWorking is unaffected.
        yield return null;

        BSUpdateUserService updateUserService = gameObject.AddComponent<BSUpdateUserService>();
        updateUserService.OnUpdateUserSuccess += delegate(BSUser updatedUser, string ignoreMe) {
            UserInfoUpdated(updatedUser);
        };
        updateUserService.OnUpdateUserFailure += delegate(BSError error) {
            Debug.Log("Error updating user: " + error);
        };

        BSUserDetails newDetails = new BSUserDetails();
        newDetails.Name = name;

        updateUserService.UpdateUser(uuid, newDetails);
    }

    // LOGOUT ===============================================================
    public void Logout() {
        // Clears the cached uuid, login type and password, but leaves the last email password in
        // place.
        WriteCachedUuid(null, LOGIN_TYPE_NONE, null);

        ResetRating();
        _CurrentUser = null;
        _CurrentUserSecret = null;
        _LastLoginIsRefresh = false;

        OnCurrentUserUpdated(false, null, _LastLoginIsRefresh);
    }

    // REGISTER =============================================================
    public void DoRegister(string email, string name, BSCredentials credentials = null) {
        // Resetting the flag lets the next login without credentials retry the cached email
        // password once.
        _LastAttemptedRegisterUserDetails = null;
        _LastLoginIsRefresh = false;
        _RegisterTriedCachedPassword = false;

        _CreateUserService = CreateService<BSCreateUserService>();
        _CreateUserService.OnCreateUserSuccess += RegisterSuccessful;
        _CreateUserService.OnCreateUserFailure += RegisterFailed;

        BSUserDetails details = new BSUserDetails();
        details.Name = name;
        details.Email = email;
        // The email doubles as the UserUniq, which DoLogin needs if the account already exists and
        // a password must be found.
        details.UserUniq = email;

        _LastAttemptedRegisterUserDetails = details;
        _CreateUserService.CreateUser(details, credentials, false);

        NotifyWorkingStatusChange();
    }

    /// <summary>
    /// Follows the same flow as the email overload but with a UserId, which makes a later DoLogin
    /// with these details pick the id login type. Unlike that overload, it leaves
    /// _LastLoginIsRefresh as it is.
    /// </summary>
    public void DoRegister(ulong userId, string email, string name, BSCredentials credentials = null) {
        _CreateUserService = CreateService<BSCreateUserService>();
        _CreateUserService.OnCreateUserSuccess += RegisterSuccessful;
        _CreateUserService.OnCreateUserFailure += RegisterFailed;

        BSUserDetails details = new BSUserDetails();
        details.UserId = userId;
        details.UserUniq = email;
        details.Email = email;
        details.Name = name;

        _LastAttemptedRegisterUserDetails = details;
        _RegisterTriedCachedPassword = false;
        _CreateUserService.CreateUser(details, credentials, false);

        NotifyWorkingStatusChange();
    }

    private void RegisterSuccessful(BSUser user, string hashedPassword) {
        Debug.LogError("Succeeded registering user: " + user.Name);

        _CreateUserService = null;
        NotifyWorkingStatusChange();

        // A returned hash logs in by password. Without it, DoLogin gets no details and no
        // credentials, so only CanAuthenticate can supply them.
        BSCredentials credentials = (hashedPassword != null) ? new BSPasswordCredentials(hashedPassword) : null;
        DoLogin(user.Uuid, null, credentials);
    }

    private void RegisterFailed(BSError error) {
        Debug.LogError("Failed registering user: " + error);

        _CreateUserService = null;
        NotifyWorkingStatusChange();

        bool userExists = IsUserExistsError(error);
        // An existing-account error turns into a login with the typed details one frame later. The
        // details are kept so that the login can sync the name.
        if (_LastAttemptedRegisterUserDetails != null && userExists) {
            StartCoroutine(LoginAfterFailedRegister(null, _LastAttemptedRegisterUserDetails));
        } else {
            _LastAttemptedRegisterUserDetails = null;
            OnLoginError(error);
        }
    }

    private IEnumerator LoginAfterFailedRegister(string uuid, BSUserDetails details) {
        yield return null;

        Debug.LogError("Try login after failed register of user: " + details.Name);

        DoLogin(uuid, details, null);
    }


    /// <summary>
    /// True only for an application error with code 400 whose message contains both "user" and
    /// "exists" in any case. For example, "User already exists" gives true and "Bad request" gives
    /// false.
    /// </summary>
    private bool IsUserExistsError(BSError error) {
        bool returnVal = false;

        // Check this a response error
        returnVal = error.Type == BSError.ErrorType.Application && error.ErrorCode == 400;
        if (!returnVal) return returnVal;

        // Check has a meaningful message
        if (string.IsNullOrEmpty(error.Message)) return false;

        // Check message for relevant parts
        string lowerMessage = error.Message.ToLower();
        if (lowerMessage.IndexOf("user") >= 0 && lowerMessage.IndexOf("exists") >= 0) return true;

        return false;
    }

    // RATING ==============================================================
    public void RecordRating(float rating) {
        if (!LoggedIn) return;

        // The first rating, or a case where only one of the two keys exists, starts a fresh
        // average with a count of 1.
        if (!PlayerPrefs.HasKey(USER_RATING_COUNT_KEY) || !PlayerPrefs.HasKey(USER_RATING_AVERAGE_KEY)) {
            PlayerPrefs.SetFloat(USER_RATING_AVERAGE_KEY, rating);
            PlayerPrefs.SetInt(USER_RATING_COUNT_KEY, 1);
        } else {
            float currentAvg = PlayerPrefs.GetFloat(USER_RATING_AVERAGE_KEY);
            int currentCount = PlayerPrefs.GetInt(USER_RATING_COUNT_KEY);

            // Rebuilds the total from the stored average. For example, an average of 4.0 over 2
            // ratings plus a new 1.0 gives a total of 9.0, a count of 3 and an average of 3.0.
            float newTotal = (currentAvg * currentCount) + rating;
            int newCount = currentCount + 1;
            float newAvg = (newTotal / newCount);

            PlayerPrefs.SetFloat(USER_RATING_AVERAGE_KEY, newAvg);
            PlayerPrefs.SetInt(USER_RATING_COUNT_KEY, newCount);
        }
    }

    private void ResetRating() {
        PlayerPrefs.DeleteKey(USER_RATING_AVERAGE_KEY);
        PlayerPrefs.DeleteKey(USER_RATING_COUNT_KEY);
    }

    private float? GetRating () {
        if (PlayerPrefs.HasKey(USER_RATING_COUNT_KEY) && PlayerPrefs.HasKey(USER_RATING_AVERAGE_KEY)) {
            return PlayerPrefs.GetFloat(USER_RATING_AVERAGE_KEY);
        }

        return null;
    }

    // TOKEN ================================================================
    private void UpdateToken() {

    }
}
