using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Menu navigation hub. It keeps the IMenuHandler stack: opening a menu deactivates the current
/// one and activates the new one, pushing it when it asks to be on the stack; GoBack pops back to
/// the menu below. The Open/Start/Show members fill the handler each screen reads, and the login
/// glue leaves the login screens once the user manager reports a login.
/// </summary>
public class MenuManager : MonoBehaviour, ISocialManagerObserver {
	public enum LoginType {
		None,
		Facebook,
		Email
	}

	public GameListMenuHandler gameListMenu;
	public LoadGameMenuHandler loadGameMenu;
	public FinishGameMenuHandler finishGameMenu;
	public MatchmakingMenuHandler matchmakingMenu;
	public InviteSendMenuHandler inviteSendMenu;
	public InterstitialMenuHandler interstitialMenu;
	public InviteListMenuHandler inviteListMenu;
	public FacebookInviteMenuHandler facebookInviteMenu;
	public ContactsInviteMenuHandler contactsInviteMenu;
	public FBLeaderboardHandler fbLeaderboardMenu;
	public WelcomeMenuHandler welcomeMenu;
	public LoginMenuHandler loginMenu;
	public PasswordMenuHandler passwordMenu;
	public FacebookLoginMenuHandler facebookLoginMenu;
	public VersusMenuHandler versusMenu;
	public PowerUpsMenuHandler powerUpsMenu;
	public SoloPreGameMenuHandler soloPreGameMenu;
	public SoloGameOverMenuHandler soloGameOverMenu;
	public VanillaMenuHandler optionsMenu;
	public VanillaMenuHandler storeMenu;
	public VanillaMenuHandler boardStoreMenu;
	public VanillaMenuHandler inAppMenu;
	public SpinnerManager spinner;
	public GuiMenuStats statsPanel;
	public FacebookFriendsManager fbFriendsManager;

	/// <summary>
	/// A friend who newly joined, waiting for PromptToPlayNewFriend.
	/// </summary>
	[HideInInspector]
	public FacebookUser newFriend;

	private static MenuManager s_Instance;

	private List<IMenuHandler> menuStack = new List<IMenuHandler>();
	private IMenuHandler currentHandler;
	private SpinnerMenu spinnerMenu;

	public static MenuManager Instance {
		get {
			return s_Instance;
		}
	}

	/// <summary>
	/// The menu in front: the top of the stack or an off-stack menu. Setting it opens that menu.
	/// </summary>
	public IMenuHandler currentMenu {
		get {
			return currentHandler;
		}
		set {
			Open(value);
		}
	}

	public LoginType CurrentLoginType {
		get {
			BSUserManager users = BSUserManager.Instance;
			if (users == null || !users.LoggedIn) {
				return LoginType.None;
			}
			return users.CurrentUser.IsFacebookUser() ? LoginType.Facebook : LoginType.Email;
		}
	}

	/// <summary>
	/// The user-manager hooks are set here, before BSUserManager.Start runs the cached login.
	/// </summary>
	void Awake() {
		s_Instance = this;

		BSUserManager.CanAuthenticate = CanAuthenticate;
		BSUserManager.OnRequestPassword += RequestPassword;
		BSUserManager.OnCurrentUserUpdated += CurrentUserUpdated;
	}

	void Start() {
		if (SocialManager.instance != null) {
			SocialManager.instance.AddObserver(this);
		}
		OpenGameList();
	}

	void OnDestroy() {
		BSUserManager.OnRequestPassword -= RequestPassword;
		BSUserManager.OnCurrentUserUpdated -= CurrentUserUpdated;
		if (s_Instance == this) {
			BSUserManager.CanAuthenticate = null;
			s_Instance = null;
		}
		if (SocialManager.instance != null) {
			SocialManager.instance.RemoveObserver(this);
		}
	}

	/// <summary>
	/// A resume is a new launch for the game list's pull messaging.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (!paused && gameListMenu) {
			gameListMenu.gameObject.SendMessage("OnResumeLaunch", SendMessageOptions.DontRequireReceiver);
		}
	}

	// STACK ================================================================

	/// <summary>
	/// Deactivates the menu in front and activates the new one; the menu in front opened again is
	/// only activated again. A stacked menu already on the stack is returned to, dropping the menus
	/// above it. The new menu is current before its Activate, so a menu that opens another one from
	/// Activate is left properly.
	/// </summary>
	private void Open(IMenuHandler handler) {
		if (handler == null) {
			UtilScript.LogError("MenuManager: no menu to open");
			return;
		}

		IMenuHandler previous = currentHandler;
		currentHandler = handler;
		if (previous != null && previous != handler) {
			previous.Deactivate();
		}

		if (handler.AddToMenuStack) {
			int index = menuStack.IndexOf(handler);
			if (index >= 0) {
				menuStack.RemoveRange(index, menuStack.Count - index);
			}
			menuStack.Add(handler);
		}

		handler.Activate();
		UpdateBanners();
	}

	/// <summary>
	/// Refused while the menu in front forbids it. With nothing left below, a paused run is shown
	/// again; otherwise the game list, the root menu, opens.
	/// </summary>
	public void GoBack() {
		if (currentHandler == null || !currentHandler.CanUseBackButton) {
			return;
		}

		IMenuHandler leaving = currentHandler;
		if (menuStack.Count > 0 && menuStack[menuStack.Count - 1] == leaving) {
			menuStack.RemoveAt(menuStack.Count - 1);
		}

		if (menuStack.Count == 0) {
			if (PauseHandler.GetInstance != null && PauseHandler.GetInstance.IsPaused) {
				currentHandler = null;
				leaving.Deactivate();
				UpdateBanners();
			} else {
				OpenGameList();
			}
			return;
		}

		IMenuHandler below = menuStack[menuStack.Count - 1];
		currentHandler = below;
		leaving.Deactivate();
		below.Activate();
		UpdateBanners();
	}

	/// <summary>
	/// A run is starting: every menu closes and the stack is emptied. Callers may call it again
	/// after GameHud.DoPlayButtonStuff already did; the second call finds nothing open.
	/// </summary>
	public void GameStarting() {
		IMenuHandler leaving = currentHandler;
		currentHandler = null;
		menuStack.Clear();
		if (leaving != null) {
			leaving.Deactivate();
		}
		UpdateBanners();
	}

	public void UpdateBanners() {
		bool show = currentHandler != null && currentHandler.ShowBanners
			&& !(InventoryManager.instance != null && InventoryManager.instance.IsNoAdsPurchased());
		if (show) {
			BrinerexAdsManager.Instance.ShowBanner();
		} else {
			BrinerexAdsManager.Instance.HideBanner();
		}
	}

	// MAIN MENU ============================================================

	/// <summary>
	/// The game list is the root menu, so the stack restarts from it. A Facebook user's friends are
	/// fetched again as it opens; the list waits for them (GameListMenuHandler.WaitOnFacebook).
	/// </summary>
	public void OpenGameList() {
		menuStack.Clear();
		Open(gameListMenu);
		if (CurrentLoginType == LoginType.Facebook && !fbFriendsManager.IsUpdating) {
			fbFriendsManager.UpdateFriends();
		}

		if (newFriend != null) {
			PromptToPlayNewFriend();
		}
	}

	public void ShowPullMessage(Action done) {
		if (YerdyHandler.Instance != null && YerdyHandler.Instance.ShouldRunPullMessaging()) {
			StartCoroutine(YerdyHandler.Instance.RunPullMessaging(done));
		} else {
			done();
		}
	}

	public void ShowInterstitial(Action done) {
		interstitialMenu.finishedAction = done;
		Open(interstitialMenu);
	}

	public void OpenOptions() {
		Open(optionsMenu);
	}

	/// <summary>
	/// The stats panel lies over the current menu and closes itself.
	/// </summary>
	public void OpenStats() {
		statsPanel.Show();
	}

	public void OpenSpinner() {
		if (spinnerMenu == null) {
			spinnerMenu = new SpinnerMenu(spinner);
		}
		Open(spinnerMenu);
	}

	public void OpenStorePanel() {
		Open(storeMenu);
	}

	public void OpenBoardStorePanel() {
		Open(boardStoreMenu);
	}

	public void OpenInAppPanel() {
		Open(inAppMenu);
	}

	/// <summary>
	/// The in-app panel calls onReturn when it is left.
	/// </summary>
	public void ShowInApp(ProductPanelParent.OnReturn onReturn) {
		inAppMenu.GetComponent<ProductPanelParent>().onReturnDelegate = onReturn;
		OpenInAppPanel();
	}

	/// <summary>
	/// Buys the starter bundle under its store id, the Sku of PurchaserProducts.StarterBundle.
	/// </summary>
	public void BuyBundle() {
		System.Reflection.FieldInfo field = typeof(PurchaserProducts).GetField(PurchaserProducts.StarterBundle.ToString());
		SkuAttribute sku = (SkuAttribute)Attribute.GetCustomAttribute(field, typeof(SkuAttribute));
		Purchaser.instance.BuyProductID(sku.Id);
	}

	public void OpenFBLeaderboard(bool goBackNormally) {
		fbLeaderboardMenu.goBackNormally = goBackNormally;
		// Next leaves the board the same way Back does.
		fbLeaderboardMenu.buttonAction = fbLeaderboardMenu.BackPressed;
		Open(fbLeaderboardMenu);
	}

	// PLAY =================================================================

	/// <summary>
	/// Same as the main menu's pass-and-play button: resume or start the local match.
	/// </summary>
	public void GoToPassAndPlay() {
		gameListMenu.view.GetComponent<GuiMainMenu>().OnPlayClicked();
	}

	public void OpenPowerUpsMenu(bool showCurrency, Action play, Action back = null) {
		powerUpsMenu.showCurrencyGUI = showCurrency;
		powerUpsMenu.playAction = play;
		powerUpsMenu.backAction = back;
		Open(powerUpsMenu);
	}

	public void OpenSoloPreGameMenu(Action next) {
		soloPreGameMenu.nextAction = next;
		Open(soloPreGameMenu);
	}

	/// <summary>
	/// The run's distance is also the player's Facebook score, posted when it beats the best one.
	/// </summary>
	public void SetSoloInfo(float distance, int stumbleCount, float topSpeed) {
		SocialManager.instance.scoreManager.ReportScore((long)distance);
		soloGameOverMenu.distance = distance;
		soloGameOverMenu.stumbleCount = stumbleCount;
		soloGameOverMenu.topSpeed = topSpeed;
	}

	public void OpenSoloGameOverMenu(bool isGameOver, Action next, Action back) {
		soloGameOverMenu.isGameOver = isGameOver;
		soloGameOverMenu.nextAction = next;
		soloGameOverMenu.backAction = back;
		Open(soloGameOverMenu);
	}

	public void OpenVersusMenu(BSGame game, GameState gameState, Action next) {
		OpenVersusMenu(game, gameState, next, null);
	}

	public void OpenVersusMenu(BSGame game, GameState gameState, Action next, Action back) {
		versusMenu.game = game;
		versusMenu.opponent = null;
		OpenVersus(gameState, next, back);
	}

	/// <summary>
	/// For a first turn sent as an invite: no game record yet, so the opponent is shown.
	/// </summary>
	public void OpenVersusMenu(BSUser opponent, GameState gameState, Action next, Action back) {
		versusMenu.game = null;
		versusMenu.opponent = opponent;
		OpenVersus(gameState, next, back);
	}

	private void OpenVersus(GameState gameState, Action next, Action back) {
		versusMenu.gameState = gameState;
		versusMenu.nextAction = next;
		versusMenu.backAction = back;
		Open(versusMenu);
	}

	// ONLINE GAMES =========================================================

	/// <summary>
	/// Online play needs an account; without one the login choices open instead.
	/// </summary>
	public void StartMatchmaking() {
		if (CurrentLoginType == LoginType.None) {
			OpenLoginMenu(LoginType.None);
			return;
		}
		Open(matchmakingMenu);
	}

	public void LoadGame(BSGame game) {
		loadGameMenu.selectedGame = game;
		Open(loadGameMenu);
	}

	public void FinishGame(BSGame game, GameState gameState, bool runAds, Action finished) {
		finishGameMenu.currentGame = game;
		finishGameMenu.gameState = gameState;
		finishGameMenu.runAds = runAds;
		finishGameMenu.finishedCallback = finished;
		Open(finishGameMenu);
	}

	/// <summary>
	/// Sends a turn that does not end the game: no status, and player one's time difference as the
	/// short data, as FinishGameMenuHandler formats it. The cached copy is dropped first, since the
	/// server holds the turn from now on.
	/// </summary>
	public void UpdateGame(BSGame game, GameState gameState, Action<BSGame, GameState> finished) {
		GameStateCache.Delete(game);
		GameHud.GetInstance.ShowLoadScreen();

		BSUpdateGameService service = gameObject.AddComponent<BSUpdateGameService>();
		service.OnUpdateGameSuccess += delegate(BSGame updatedGame) {
			GameHud.GetInstance.HideLoadScreen();
			finished(updatedGame ?? game, gameState);
		};
		service.OnUpdateGameFailure += delegate(BSError error) {
			UtilScript.LogError("Error updating game: " + error);
			GameHud.GetInstance.HideLoadScreen();
			GameHud.GetInstance.dialog.ShowOk("Error", error.Message ?? "Unable to send your turn, please try again in a few minutes.",
			                                  string.Empty, OpenGameList);
		};

		string diffString = FloatFormatter.FormatFloat(gameState.GetRunTimeDifference(), 7);
		byte[] data = GameStateSerializer.GetSerializer(gameState).Serialize(gameState);
		service.UpdateGame(BSUserManager.Instance.CurrentUser, game, data, null, diffString);
	}

	/// <summary>
	/// A rematch: the opponent comes from the challenged game.
	/// </summary>
	public void SendInvite(BSGame challengeGame, GameState gameState, Action<BSGame, GameState> finished) {
		inviteSendMenu.challengeGame = challengeGame;
		inviteSendMenu.opponent = null;
		OpenInviteSend(gameState, finished);
	}

	public void SendInvite(BSUser opponent, GameState gameState, Action<BSGame, GameState> finished) {
		inviteSendMenu.challengeGame = null;
		inviteSendMenu.opponent = opponent;
		OpenInviteSend(gameState, finished);
	}

	private void OpenInviteSend(GameState gameState, Action<BSGame, GameState> finished) {
		inviteSendMenu.gameState = gameState;
		inviteSendMenu.finishedCallback = finished;
		Open(inviteSendMenu);
	}

	// INVITES ==============================================================

	public void StartNewGame() {
		OpenInviteList(new List<string>(), new List<ulong>());
	}

	/// <summary>
	/// Facebook users pick among their friends, leaving out those in ignoredFacebookIds; other
	/// users challenge by email.
	/// </summary>
	public void OpenInviteList(List<string> ignoredEmails, List<ulong> ignoredFacebookIds) {
		LoginType loginType = CurrentLoginType;
		if (loginType == LoginType.None) {
			OpenLoginMenu(LoginType.None);
		} else if (loginType == LoginType.Facebook) {
			facebookInviteMenu.cameFromLeaderboards = false;
			facebookInviteMenu.IgnoredFacebookIds = ignoredFacebookIds;
			Open(facebookInviteMenu);
		} else {
			Open(inviteListMenu);
		}
	}

	public void OpenInviteListFromFBLeaderboard() {
		facebookInviteMenu.cameFromLeaderboards = true;
		facebookInviteMenu.IgnoredFacebookIds = null;
		Open(facebookInviteMenu);
	}

	public void OpenAllUsersInviteList() {
		Open(inviteListMenu);
	}

	public void OpenContactsInviteMenu() {
		Open(contactsInviteMenu);
	}

	/// <summary>
	/// A suggested friend: race one who has the app, or send an app invite to one who has not.
	/// </summary>
	public void StartInvite(FacebookUser user) {
		facebookInviteMenu.SelectedUser(user);
	}

	public void FoundNewFriend(FacebookUser friend) {
		newFriend = friend;
		if (currentHandler == (IMenuHandler)gameListMenu) {
			PromptToPlayNewFriend();
		}
	}

	public void PromptToPlayNewFriend() {
		FacebookUser friend = newFriend;
		newFriend = null;
		if (friend == null) {
			return;
		}

		GameHud.GetInstance.dialog.ShowYesNo("New Friend!", friend.FacebookName + " is playing now. Challenge them to a race?", "Yes", "No",
		                                     delegate { StartInvite(friend); }, delegate {});
	}

	// LOGIN ================================================================

	/// <summary>
	/// Facebook starts the Facebook login (the account follows in LoggedIntoFacebook), Email opens
	/// the email form, None the welcome screen with both choices.
	/// </summary>
	public void OpenLoginMenu(LoginType loginType) {
		if (loginType == LoginType.Facebook) {
			SocialManager.instance.DoFacebookLogin();
		} else if (loginType == LoginType.Email) {
			Open(loginMenu);
		} else {
			Open(welcomeMenu);
		}
	}

	public void FacebookDataRequestFailed(string message) {
		UtilScript.LogError("Facebook data request failed: " + message);
		GameHud.GetInstance.dialog.ShowOk("Error", "There was an error logging in, please try again in a few minutes.", string.Empty, delegate {
			OpenLoginMenu(LoginType.None);
		});
	}

	/// <summary>
	/// A Facebook login with no game account registers one through the Facebook login screen.
	/// </summary>
	public void LoggedIntoFacebook() {
		if (!BSUserManager.Instance.LoggedIn) {
			Open(facebookLoginMenu);
		}
	}

	public void LoggedOutOfFacebook() {
		fbFriendsManager.Reset();
	}

	/// <summary>
	/// A Facebook account logs in with the current Facebook token; so does the login after a
	/// Facebook registration (the Facebook login screen in front), which has no cached login type
	/// yet. Other accounts keep their own credentials. Without a token the Facebook account cannot
	/// log in and is logged out.
	/// </summary>
	private bool CanAuthenticate(int loginType, out BSCredentials credentials) {
		credentials = null;
		bool facebookLogin = loginType == BSUserManager.LOGIN_TYPE_USER_ID || currentHandler == (IMenuHandler)facebookLoginMenu;
		AccessToken token = AccessToken.CurrentAccessToken;
		if (facebookLogin && token != null && !string.IsNullOrEmpty(token.TokenString)) {
			credentials = new BSFacebookCredentials(token.TokenString);
		}
		return true;
	}

	private void RequestPassword(string userUniq, BSUserManager.PasswordResponseDelegate response) {
		passwordMenu.userEmail = userUniq;
		passwordMenu.passwordResponse = response;
		Open(passwordMenu);
	}

	/// <summary>
	/// After a login the login screens (or a stale game list) give way to a fresh game list, which
	/// fetches a Facebook user's friends. A background re-login changes nothing.
	/// </summary>
	private void CurrentUserUpdated(bool isLoggedIn, BSUser user, bool isRefresh) {
		if (isRefresh) {
			return;
		}

		if (!isLoggedIn) {
			fbFriendsManager.Reset();
			return;
		}

		// The main menu's invite button shows the login panel without its handler; it closes too.
		loginMenu.view.Hide();
		IMenuHandler current = currentHandler;
		if (current == (IMenuHandler)welcomeMenu || current == (IMenuHandler)loginMenu || current == (IMenuHandler)passwordMenu
		    || current == (IMenuHandler)facebookLoginMenu || current == (IMenuHandler)gameListMenu) {
			OpenGameList();
		}
	}

	/// <summary>
	/// Puts the prize spinner, which is no menu handler itself, on the menu stack.
	/// </summary>
	private class SpinnerMenu : IMenuHandler {
		private SpinnerManager spinner;

		public SpinnerMenu(SpinnerManager spinner) {
			this.spinner = spinner;
		}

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

		public void Activate() {
			spinner.Activate();
		}

		public void Deactivate() {
			spinner.Deactivate();
		}
	}
}
