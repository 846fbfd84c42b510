// The "Game" scene, menu part: MenuManager, each menu handler with its panel, the dialogs, and the prefabs the lists use.
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	/// <summary>
	/// Root transform that Panel, Handler and the chooser are parented under; BuildMenus sets it
	/// first, so neither helper may run before it. GameScene.Spinner also parents its Payout object
	/// here.
	/// </summary>
	static Transform s_Ui;

	/// A panel: hidden until its handler or caller shows it, with a button for each of its click handlers.
	static T Panel<T>(string name, bool active = false) where T : Component
	{
		// The active flag is passed straight to Part; only the PowerUps panel passes true.
		T panel = Part<T>(name, s_Ui, active);
		// Buttons runs after Part, so components added to the panel later (such as the power-ups
		// cloud names) are not seen by it.
		Buttons(panel);
		return panel;
	}

	/// <summary>
	/// Unlike Panel, a handler gets no Buttons call and uses Part's default for active.
	/// </summary>
	static T Handler<T>(string name) where T : Component { return Part<T>(name, s_Ui); }

	static VanillaMenuHandler Vanilla(Component panel, bool canGoBack = true)
	{
		// The handler sits on the panel's own object, so the panel and its menu handler are one
		// GameObject.
		VanillaMenuHandler h = panel.gameObject.AddComponent<VanillaMenuHandler>();
		h.canUseBackButton = canGoBack;
		h.addToMenuStack = true;
		// Registered in Made, as Icon and the power-ups cloud names are, because it is added
		// directly with AddComponent and not through Part.
		Made.Add(h);
		return h;
	}

	static GameObject Prefab(string name, System.Action<GameObject> build)
	{
		// The object and everything build adds to it are made inside the scope, which the using
		// block ends on return, even if build throws.
		using (Runtime.AssetScope())
		{
			GameObject go = Obj(name);
			build(go);
			return go;
		}
	}

	/// <summary>
	/// Reads GameHud, AppStoreLinkManager and FacebookFriendsManager from Singletons, so those
	/// entries must be in place before this runs.
	/// </summary>
	static void BuildMenus()
	{
		s_Ui = Obj("UI Root").transform;
		MenuManager menus = Single<MenuManager>("MenuManager");

		GuiMenuLoading loading = Panel<GuiMenuLoading>("Loading");
		GuiMenuOKCancel dialog = Panel<GuiMenuOKCancel>("Dialog");
		// Transform.Find returns null when Buttons made no child of that name, and GetComponent on
		// it then throws, so each name here must match a click handler of the panel.
		dialog.yesButton = dialog.transform.Find("OnYesClicked").GetComponent<UIButton>();
		dialog.noButton = dialog.transform.Find("OnCancelClicked").GetComponent<UIButton>();
		dialog.okButton = dialog.transform.Find("OnOkClicked").GetComponent<UIButton>();
		Singletons[typeof(GenericDialog)] = dialog;
		// One Loading panel is entered under two keys, so lookups by GuiMenuLoading or
		// GenericLoadingMenuView return the same object.
		Singletons[typeof(GuiMenuLoading)] = loading;
		Singletons[typeof(GenericLoadingMenuView)] = loading;
		Singletons[typeof(GuiMenuOK)] = Panel<GuiMenuOK>("OK");
		Singletons[typeof(GuiMenuWaiting)] = Panel<GuiMenuWaiting>("Waiting");
		Singletons[typeof(OfferwallDialog)] = Panel<OfferwallDialog>("OfferwallDialog");
		GuiMenuNetworkFailure failure = Panel<GuiMenuNetworkFailure>("NetworkFailure");
		failure.retryButton = failure.transform.Find("OnRetryClicked").GetComponent<UIButton>();
		failure.offlineButton = failure.transform.Find("OnOfflineClicked").GetComponent<UIButton>();

		// The main menu: the game list and the buttons around it.
		GuiMainMenu main = Panel<GuiMainMenu>("MainMenu");
		menus.gameListMenu = Handler<GameListMenuHandler>("GameListMenuHandler");
		menus.gameListMenu.view = main;
		// The play buttons of the main menu send their clicks here.
		GuiMenuChooseGameType choose = Part<GuiMenuChooseGameType>("ChooseGameType", s_Ui);
		choose.gameListMenuHandler = menus.gameListMenu;
		main.multiplayerMenus = choose.gameObject;
		// The main menu and the HUD point at the same chooser object.
		Singletons[typeof(GameHud)].GetComponent<GameHud>().multiplayerMenus = choose.gameObject;
		main.ScrollListPanel = Obj("ScrollList", main.transform);
		main.ScrollListPanel.AddComponent<UIDraggablePanel>();
		main.fgPanel = main.gameObject.AddComponent<UIPanel>();
		main.PlayButtonsPrefab = Prefab("PlayButtons", go =>
		{
			// The name of each child and the function it calls are the same string, and no target
			// object is passed.
			foreach (string f in new[] { "OnSoloClicked", "OnPlayClicked", "OnRandomClicked", "OnNewGameClicked", "OnContactsInviteClicked" })
			{
				Button(go.transform, f, null, f);
			}
		});
		// Tab and Ad share the TabRow builder but are separate prefab objects; the versus and
		// social panels reuse the Tab one.
		main.TabPrefab = Prefab("Tab", TabRow);
		main.AdPrefab = Prefab("Ad", TabRow);
		main.GameButtonPrefab = Prefab("GameRow", GameRow);
		main.UserButtonPrefab = Prefab("UserRow", UserRow);
		var links = Singletons[typeof(AppStoreLinkManager)].gameObject;
		// The rate button sends to the AppStoreLinkManager's object, not to the main menu.
		main.RateUsNowPrefab = Prefab("RateUsNow", go => Button(go.transform, "OnRateUsNowClicked", links, "OnRateUsNowClicked"));
		main.MoreGamesPrefab = Prefab("MoreGames", go => { });
		// Unlike the rate button, this one targets the main menu object.
		main.PHOfferwallPrefab = Prefab("Offerwall", go => Button(go.transform, "OnPHOfferWallClicked", main.gameObject, "OnPHOfferWallClicked"));
		main.optionsPanel = Panel<GuiMenuOptions>("Options");
		main.optionsPanel.gameObject.AddComponent<UIPanel>();
		main.optionsPanel.restoreButton = main.optionsPanel.transform.Find("OnRestoreClicked").GetComponent<UIButton>();
		// Back button enabled by Vanilla's default, and the menu is put on the menu stack.
		menus.optionsMenu = Vanilla(main.optionsPanel);
		main.statsPanel = Panel<GuiMenuStats>("Stats");
		// Stored on MenuManager as well, because GameScene.Account reaches the stats panel through
		// menus.statsPanel.
		menus.statsPanel = main.statsPanel;
		main.feedbackPanel = Panel<GuiMenuFeedback>("Feedback");
		main.loginPanel = Panel<GuiMenuLogin>("Login");
		menus.loginMenu = Handler<LoginMenuHandler>("LoginMenuHandler");
		menus.loginMenu.view = main.loginPanel;
		main.gameListPanel = Panel<GuiMenuGameList>("GameList");
		main.versesPanel = Panel<GuiMenuVersus>("Versus");
		menus.versusMenu = Handler<VersusMenuHandler>("VersusMenuHandler");
		menus.versusMenu.view = main.versesPanel;
		main.versesPanel.TabPrefab = main.TabPrefab;

		// Loading screens that stand for a server request.
		menus.loadGameMenu = Handler<LoadGameMenuHandler>("LoadGameMenuHandler");
		menus.finishGameMenu = Handler<FinishGameMenuHandler>("FinishGameMenuHandler");
		menus.matchmakingMenu = Handler<MatchmakingMenuHandler>("MatchmakingMenuHandler");
		menus.inviteSendMenu = Handler<InviteSendMenuHandler>("InviteSendMenuHandler");
		menus.interstitialMenu = Handler<InterstitialMenuHandler>("InterstitialMenuHandler");
		menus.facebookLoginMenu = Handler<FacebookLoginMenuHandler>("FacebookLoginMenuHandler");

		menus.inviteListMenu = Handler<InviteListMenuHandler>("InviteListMenuHandler");
		menus.inviteListMenu.view = Panel<GuiMenuInvite>("Invite");
		menus.facebookInviteMenu = Handler<FacebookInviteMenuHandler>("FacebookInviteMenuHandler");
		menus.facebookInviteMenu.view = Panel<GuiMenuFacebookInvite>("FacebookInvite");
		menus.contactsInviteMenu = Handler<ContactsInviteMenuHandler>("ContactsInviteMenuHandler");
		menus.contactsInviteMenu.view = Panel<GuiMenuContactsInvite>("ContactsInvite");
		menus.fbLeaderboardMenu = Handler<FBLeaderboardHandler>("FBLeaderboardHandler");
		menus.fbLeaderboardMenu.view = Panel<GuiMenuFBLeaderboard>("FBLeaderboard");
		menus.welcomeMenu = Handler<WelcomeMenuHandler>("WelcomeMenuHandler");
		GuiMenuWelcome welcome = Panel<GuiMenuWelcome>("Welcome");
		welcome.mainMenuPanel = main;
		menus.welcomeMenu.view = welcome;
		menus.passwordMenu = Handler<PasswordMenuHandler>("PasswordMenuHandler");
		menus.passwordMenu.view = Panel<GuiMenuPassword>("Password");

		// Before a run and after it.
		// Awake at load (GUIMenuPowerUps.Instance is read before its first show); its handler beside it hides it.
		GUIMenuPowerUps powerUps = Panel<GUIMenuPowerUps>("PowerUps", true);
		// Added after Panel has run, so Made.Add registers it by hand.
		powerUps.gameObject.AddComponent<GuiMenuPowerUpCloudNames>();
		Made.Add(powerUps.GetComponent<GuiMenuPowerUpCloudNames>());
		menus.powerUpsMenu = Also<PowerUpsMenuHandler>(powerUps);
		menus.powerUpsMenu.view = powerUps;
		// The HUD and the power-ups handler share this one panel.
		Singletons[typeof(GameHud)].GetComponent<GameHud>().powerUpsMenu = powerUps;
		menus.soloPreGameMenu = Handler<SoloPreGameMenuHandler>("SoloPreGameMenuHandler");
		menus.soloPreGameMenu.view = Panel<GuiMenuSoloPreGame>("SoloPreGame");
		menus.soloGameOverMenu = Handler<SoloGameOverMenuHandler>("SoloGameOverMenuHandler");
		GuiMenuSoloGameOver soloGameOver = Panel<GuiMenuSoloGameOver>("SoloGameOver");
		soloGameOver.dailyRewardPopup = DailyRewardPopup(soloGameOver);
		menus.soloGameOverMenu.view = soloGameOver;

		// The store panels and the spinner.
		main.storePanel = Panel<ProductPanel>("Store");
		// Each store panel becomes its own back-enabled menu on the stack.
		menus.storeMenu = Vanilla(main.storePanel);
		main.boardsStorePanel = Panel<ProductPanel>("BoardStore");
		menus.boardStoreMenu = Vanilla(main.boardsStorePanel);
		main.inAppPanel = Panel<ProductInAppPanel>("InApp");
		menus.inAppMenu = Vanilla(main.inAppPanel);
		// Hidden like any Panel; GameScene.Spinner wires its buttons through menus.spinner.
		menus.spinner = Panel<SpinnerManager>("Spinner");
		Single<SpinnerConsumeables>("SpinnerConsumeables");
		menus.fbFriendsManager = (FacebookFriendsManager)Singletons[typeof(FacebookFriendsManager)];
	}

	static void TabRow(GameObject go)
	{
		// Used for the Tab and Ad prefabs here and for the social panels' tabs.
		GUISectionHeader header = go.AddComponent<GUISectionHeader>();
		header.Label = Child<UILabel>(go.transform, "Label");
		header.labelBGSprite = Obj("LabelBG", go.transform).transform;
		header.tabSprite = Obj("Tab", go.transform).transform;
	}

	static void GameRow(GameObject go)
	{
		GUIGameDescription row = go.AddComponent<GUIGameDescription>();
		go.AddComponent<BoxCollider>();
		// No target is set, so only the function name is fixed here.
		go.AddComponent<UIButtonMessage>().functionName = "OnRowClicked";
		foreach (string f in new[] { "nameLabel", "statusLabel", "lastUpdatedLabel", "timeDifferenceLabel" })
		{
			// Each public field is found by reflection under the same name as its child label; if
			// a field is renamed, GetField returns null and SetValue throws.
			typeof(GUIGameDescription).GetField(f).SetValue(row, Child<UILabel>(go.transform, f));
		}
		row.portrait = Child<UITextureHelper>(go.transform, "portrait");
		// Forfeit and Nudge send their messages to the row object itself.
		row.forfeitButton = Button(go.transform, "Forfeit", go, "OnForfeitClicked");
		row.notifyButton = Button(go.transform, "Nudge", go, "OnNotifyClicked");
		row.backgroundDark = Child<UISprite>(go.transform, "backgroundDark");
		row.backgroundLight = Child<UISprite>(go.transform, "backgroundLight");
	}

	static void UserRow(GameObject go)
	{
		GUIUserDescription row = go.AddComponent<GUIUserDescription>();
		go.AddComponent<BoxCollider>();
		// The message gets neither target nor function here; FriendRow in GameScene.Social fills
		// both for the friend and contact lists.
		go.AddComponent<UIButtonMessage>();
		row.userLabel = Child<UILabel>(go.transform, "userLabel");
		row.portrait = Child<UITextureHelper>(go.transform, "portrait");
		row.backgroundDark = Child<UISprite>(go.transform, "backgroundDark");
		row.backgroundLight = Child<UISprite>(go.transform, "backgroundLight");
	}
}
