/*
 * Builds and runs the main menu's scrolling list of games, suggested users and promo sections, and
 * routes its button clicks to the game-list handler and the menu manager. UpdateState is the entry
 * point: it resets the list with ClearList, then adds each section through AddTab, AddGame,
 * AddUser and the other helpers. All of these go through AddItem, which stacks rows downward by
 * moving a shared yOffset. ClearList resets yOffset, rowIndex and the portrait budget, so every
 * rebuild must begin with it, or new rows land below the old ones. SetHandler must run before any
 * click that forwards to gameListMenuHandler.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiMainMenu : GameListMenuView
{
    public UIButton bundleButton;
    public GameObject AdPrefab;
    public int coinCount;
    public UILabel CoinCountLable;
    public float tabSpace = 16;
    public GameObject gameMenuHandler;
    public GuiMenuFeedback feedbackPanel;
    public GuiMenuGameList gameListPanel;
    public GameObject GameButtonPrefab;
    public ProductInAppPanel inAppPanel;
    public ProductPanel storePanel;
    public ProductPanel boardsStorePanel;
    public GuiMenuStats statsPanel;
    public GameObject RateUsNowPrefab;
    public GameObject MoreGamesPrefab;
    public GameObject PHOfferwallPrefab;
    public GameObject debugClearButton;
    public float lastScore;
    public UILabel lastScoreLable;
    public float lastTopSpeed;
    public UILabel lastTopSpeedLable;
    public GuiMenuLogin loginPanel;
    public GuiMenuOptions optionsPanel;
    public GuiMenuWaiting waitingPanel;
    public GameObject PlayButtonsPrefab;
    public GameObject ScrollListPanel;
    public GameObject TabPrefab;
    public GameObject UserButtonPrefab;
    public GuiMenuVersus versesPanel;
    public GameOverScript gameOverScript;
    public GameObject multiplayerMenus;
    public UILabel notConnectedMessage;
    /// <summary>
    /// Number of user portraits loaded during the current build of the list. It is capped by
    /// maxPortraits and reset to zero by ClearList.
    /// </summary>
    private int portraitsDrawn = 0;
    private int maxPortraits = 12;
    private string errorMessage = string.Empty;
    private GameListMenuHandler.GameList currentGameList;
    private GameListMenuHandler gameListMenuHandler;
    private bool loading = false;
    private bool openedMultiplayerMenuSinceLastPnP =  false;
    private int rowIndex = 0;
    /// <summary>
    /// Every row created by AddItem, kept so that ClearList can destroy them all before the next
    /// rebuild.
    /// </summary>
    private List<GameObject> scrollListItems = new List<GameObject>();//linked List Of items
    /// <summary>
    /// Local y offset for the next row. RepositionOnList lowers it by each row's height, and
    /// ClearList puts it back to initYOffset.
    /// </summary>
    private float yOffset = 350f;
    private float initYOffset = 350f;
    private GameObject _spacer;
    public UIPanel fgPanel;

    // Use this for initialization
    void Start()
    {
        // The debug clear button is shown only in development builds.
        if ( Debug.isDebugBuild )
        {
            debugClearButton.SetActive( true );
        }
        else
        {
            debugClearButton.SetActive( false );
        }
		if(gameOverScript) gameOverScript.InitGameOverScript();

        openedMultiplayerMenuSinceLastPnP = true;
        AddressBundles();
        
        notConnectedMessage.text = FetchSettings.GetInstance.GetSetting<string>( "Unable to connect to server, please check your connection and try again.", "ServerMessage");
        notConnectedMessage.gameObject.SetActive( false );


        
        // The first refresh is requested half a second after Start, through Invoke by method name,
        // instead of being called directly.
        Invoke( "OnRefreshClicked", .5f );
        ScrollListPanel.GetComponent<UIDraggablePanel>().ResetPosition();
    }
    /// <summary>
    /// Creates one empty object on first use and returns it from then on. AddItem copies it each
    /// time, so each spacer row is an empty gap of tabSpace height.
    /// </summary>
    GameObject getSpacer()
    {
        if ( _spacer == null )
        {
            _spacer = new GameObject( "ListSpacerPrefab" );
        }
        return _spacer;
    }
    void RefreshPanel()
    {

       

        // The offline message is shown only when the device has no network reachability at all.
        ToggleNotConnectedMessage( Application.internetReachability == NetworkReachability.NotReachable );
        fgPanel.Refresh();
        if ( MenuManager.Instance.newFriend != null )
            MenuManager.Instance.PromptToPlayNewFriend();
    }

    /// <summary>
    /// Removes the bundle button when there is no bundle time tracker or when the tracker says not
    /// to display it. When it does display, one platform value moves the button to x = -160 and
    /// another destroys it. The field is nulled after each destroy so later calls from OnEnable
    /// skip it.
    /// </summary>
    protected void AddressBundles()
    {
        if ( !StarterBundleTimeTracker.GetInstance )
        {
            if ( bundleButton != null )
            {
                NGUITools.SetActive( bundleButton.gameObject, false );
                DestroyObject( bundleButton.gameObject );
                bundleButton = null;
            }
        }
        else
        {

            if ( !StarterBundleTimeTracker.GetInstance.ShouldDisplay() )
            {
                if ( bundleButton != null )
                {
                    NGUITools.SetActive( bundleButton.gameObject, false );
                    DestroyObject( bundleButton.gameObject );
                    bundleButton = null;
                }
            }
            else
            {
                if ( bundleButton != null )
                {
                    if ( "Amazon".Equals( GameConstants.app_platform ) )
                    {
                        Vector3 pos = bundleButton.gameObject.transform.localPosition;
                        bundleButton.gameObject.transform.localPosition = new Vector3( -160, pos.y, pos.z );
                    }
                    else if ( "Google".Equals( GameConstants.app_platform ) )
                    {
                        NGUITools.Destroy( bundleButton.gameObject );
                        bundleButton = null;
                    }
                }
            }
        }
    }

    public void DebugClear()
    {
        Debug.Log( "Debug Clear - clearing player prefs and unibiller transaction history!" );
        // Clears the keychain store and player prefs, then quits the application without going on
        // with the state already in memory.
        KeychainPrefs.DeleteAll();
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The coin label is refreshed from inventory each time the menu is enabled, so purchases
        // made in other panels show up.
        SetCoins( InventoryManager.instance.GetItemCount( InventoryManager.ComsumableType.Bucks ) );
        AddressBundles();
    }

    public void SetCoins(int newCoins)
    {
        coinCount = newCoins;
        if ( CoinCountLable )
            CoinCountLable.text = string.Empty + newCoins;
    }

    public override void SetHandler(GameListMenuHandler handler )
    {
        gameListMenuHandler = handler;
    }

    public override void UpdateState( bool newLoading, bool isLoggedIn, string newErrorMessage, GameListMenuHandler.GameList gameList )
    {
        SetCoins( InventoryManager.instance.GetItemCount( InventoryManager.ComsumableType.Bucks ) );
        // A null error message is stored as an empty string.
        this.errorMessage = newErrorMessage ?? string.Empty;
        this.loading = newLoading;
        this.currentGameList = gameList;

        if ( loading )
        {
            GameHud.GetInstance.ShowLoadScreen();
        }
        else
        {
            GameHud.GetInstance.HideLoadScreen();
        }
        int items = 0;
        // The list is rebuilt only when loading has finished and a game list exists. If not logged
        // in, only the play buttons are shown. In any other case the rows already on screen are
        // kept.
        if ( !loading && currentGameList != null )
        {
            ClearList();
            // Layout trace from yOffset 350: the play buttons (180) go at +350, and yOffset
            // becomes 170. A tab (108) goes at +170, leaving 62. The first game (120) goes at +62,
            // leaving -58.
            AddPlayButtons();
            //what is to be seen in the first row
            if ( currentGameList.YourTurnGames.Count > 0 )
            {
                GameObject tab = AddTab( "Your Turn" );
                int rowWrapTest = 0;
                // Every second row swaps the depths of its dark and light backgrounds, which
                // changes which one draws on top and stripes the list.
                foreach ( BSGame game in currentGameList.YourTurnGames )
                {
                    GUIGameDescription sectionDescription = AddGame( game, tab );
                    items++;
                    rowWrapTest++;

                    if ( rowWrapTest % 2 == 0 )
                    {
                        int depth = sectionDescription.backgroundDark.depth;
                        sectionDescription.backgroundDark.depth = sectionDescription.backgroundLight.depth;
                        sectionDescription.backgroundLight.depth = depth;
                    }
                }
                Debug.Log( "Add Item A" );
                AddItem( getSpacer(), this.tabSpace );
                //Show more games if there's a connection
                if ( Application.internetReachability != NetworkReachability.NotReachable )
                {
                    AddMoreGames();
                }

            }
            else if ( currentGameList.SuggestedUsersType != GameListMenuHandler.SuggestedUsersType.None )
            {
                GameObject tab;
                if ( currentGameList.SuggestedUsersType == GameListMenuHandler.SuggestedUsersType.NewGame )
                {
                    tab = AddTab( "Suggested Games" );
                }
                else
                {
                    tab = AddTab( "Invite Friends" );
                }
                int rowWrapTest = 0;

                foreach ( FacebookUser user in currentGameList.SuggestedUsers )
                {
                    GUIUserDescription button = AddUser( user, tab );
                    items++;

                    rowWrapTest++;

                    if ( rowWrapTest % 2 == 0 )
                    {
                        int depth = button.backgroundDark.depth;
                        button.backgroundDark.depth = button.backgroundLight.depth;
                        button.backgroundLight.depth = depth;
                    }
                }
                Debug.Log( "Add Item B" );
                AddItem( getSpacer(), this.tabSpace );
                //Show more games if there's a connection
                if ( Application.internetReachability != NetworkReachability.NotReachable )
                {
                    AddMoreGames();
                }

            }

            //What is to be seen in second row
            if ( currentGameList.TheirTurnGames.Count > 0 )
            {
                GameObject tab = AddTab( "Their Turn" );
                int rowWrapTest = 0;

                foreach ( BSGame game in currentGameList.TheirTurnGames )
                {
                    GUIGameDescription sectionDescription = AddGame( game, tab );
                    items++;
                    rowWrapTest++;

                    if ( rowWrapTest % 2 == 0 )
                    {
                        int depth = sectionDescription.backgroundDark.depth;
                        sectionDescription.backgroundDark.depth = sectionDescription.backgroundLight.depth;
                        sectionDescription.backgroundLight.depth = depth;
                    }
                }
                Debug.Log( "Add Item C" );

                AddItem( getSpacer(), this.tabSpace );
                Debug.Log( "Add Item D" );
                AddItem( RateUsNowPrefab, 180 );
            }

            //What is to be seen in a third row

            //Only show 20 most recent games
            if ( currentGameList.GameOverGames.Count > 0 )
            {
                GameObject tab = AddTab( "Finished Games" );
                int num_games = 0;
                int rowWrapTest = 0;

                foreach ( BSGame game in currentGameList.GameOverGames )
                {
                    GUIGameDescription sectionDescription = AddGame( game, tab );
                    items++;
                    rowWrapTest++;
                    num_games++;

                    if ( rowWrapTest % 2 == 0 )
                    {
                        int depth = sectionDescription.backgroundDark.depth;
                        sectionDescription.backgroundDark.depth = sectionDescription.backgroundLight.depth;
                        sectionDescription.backgroundLight.depth = depth;
                    }
                    // num_games is increased before this check, so the loop stops right after the
                    // 20th finished game.
                    if ( num_games > 19 )
                    {
                        break;
                    }
                }
                Debug.Log( "Add Item E" );
                AddItem( getSpacer(), this.tabSpace );
            }


            // With more than four rows of games or users, a spacer and a second set of play
            // buttons are added at the bottom as well.
            if ( items > 4 )
            {
                Debug.Log( "Add Item G" );
                //There are these spacers because the play buttons get to be too close to the scroll list when there are many games, so just adding two more divs 

                AddItem( getSpacer(), this.tabSpace );
                AddPlayButtons();
            }
            //There are these spacers because the play buttons get to be too close to the scroll list when there are many games, so just adding two more divs 
            Debug.Log( "Add Item H" );
            AddItem( getSpacer(), this.tabSpace );
            Debug.Log( "Add Item I" );
            AddItem( getSpacer(), this.tabSpace );
            Debug.Log( "Add Item J" );
            AddItem( getSpacer(), this.tabSpace );
        }

        else if ( !isLoggedIn )
        {
            ClearList();
            AddPlayButtons();
        }
        // The scroll position is reset on every call, even when the list was not rebuilt.
        ScrollListPanel.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    /// <summary>
    /// Adds the current yOffset to the prefab's own local y, then lowers yOffset by height.
    /// </summary>
    private void RepositionOnList(GameObject go, float height)
    {

        // The row's position comes from the prefab's own local y plus the current offset. The x
        // and z values are kept as they are.
        go.transform.localPosition = new Vector3( go.transform.localPosition.x, go.transform.localPosition.y + yOffset, go.transform.localPosition.z );
        yOffset -= height;
    }

    private void AddAd(string title)
    {
        // An ad section is 110 high, and its title is set through the section header on the
        // prefab.
        GameObject AdSection = AddItem( AdPrefab, 110 );
        GUISectionHeader SectionHeader = AdSection.GetComponent<GUISectionHeader>();
        SectionHeader.SetTitle( title );
    }

    private void AddMoreGames()
    {
        GameObject MoreGamesSection = AddItem( MoreGamesPrefab, 128 );
        // The new more-games row is passed to the link manager, which fills it in.
        AppStoreLinkManager.GetInstance.prepareMoreGamesContainer( MoreGamesSection );
    }

    private GUIGameDescription AddGame(BSGame game, GameObject tab)
    {


        // Each game row is 120 high. The tab's sprite grows by the same 120 in y, so the tab
        // stretches down along its rows.
        GameObject GameSection = AddItem( GameButtonPrefab, 120 );
        GUISectionHeader SectionHeader = tab.GetComponent<GUISectionHeader>();

        if ( SectionHeader != null )
        {
            SectionHeader.tabSprite.localScale = SectionHeader.tabSprite.localScale + new Vector3( 0, 120, 0 );
        }
        GUIGameDescription SectionDescription = GameSection.GetComponent<GUIGameDescription>();
        SectionDescription.targetGameObject = this.gameObject;
        // InitData is told whether the portrait budget has room. Its return value is added to
        // portraitsDrawn, so the count rises only by what InitData reports.
        portraitsDrawn += SectionDescription.InitData( game, ( portraitsDrawn < maxPortraits ) );
        return SectionDescription;
    }

    private GameObject AddItem(GameObject prefab, float height)
    {
        GameObject go = NGUITools.AddChild( ScrollListPanel, prefab );

        RepositionOnList( go, height );

        // The zero-padded row index in front of the name, as in "00003 - ", makes the child names
        // sort in the order the rows were added.
        go.name = string.Format( "{0:00000} - {1}", this.rowIndex, go.name );
        rowIndex ++;

        scrollListItems.Add( go );

        return go;
    }

    private void AddPlayButtons()
    {
        GameObject PlaySection = AddItem( PlayButtonsPrefab, 180 );
        // Every button message inside the play buttons block is sent to multiplayerMenus instead
        // of its prefab target.
        UIButtonMessage[] msgs = PlaySection.transform.GetComponentsInChildren<UIButtonMessage>();
        foreach ( UIButtonMessage msg in msgs )
        {
            msg.target = multiplayerMenus;
        }
    }
    private GameObject AddTab(string title)
    {
        GameObject tab = AddItem( TabPrefab, 108 );
        GUISectionHeader SectionHeader = tab.GetComponent<GUISectionHeader>();
        SectionHeader.SetTitle( title );
        // Label width is its relative size times its x scale. With autoResizeLabelBG set, the
        // background becomes that width plus the margin on each side, and its height and z scale
        // stay the same.
        float width = SectionHeader.Label.relativeSize.x * SectionHeader.Label.transform.localScale.x;

        float height = SectionHeader.labelBGSprite.localScale.y;
        float depth = SectionHeader.labelBGSprite.localScale.z;

        if ( SectionHeader.autoResizeLabelBG )
        {
            SectionHeader.labelBGSprite.localScale = new Vector3( width + SectionHeader.margins * 2, height, depth );
        }
        return tab;
    }

    /// <summary>
    /// Builds a 120-high suggested-user row, grows the tab the same way AddGame does, and makes the
    /// row's click call OnUserClicked on this menu.
    /// </summary>
    private GUIUserDescription AddUser(FacebookUser user, GameObject tab)
    {
        GameObject UserSection = AddItem( UserButtonPrefab, 120 );

        GUISectionHeader SectionHeader = tab.GetComponent<GUISectionHeader>();
        if ( SectionHeader != null )
        {
            SectionHeader.tabSprite.localScale = SectionHeader.tabSprite.localScale + new Vector3( 0, 120, 0 );
        }

        UIButtonMessage buttonMessage = UserSection.GetComponent<UIButtonMessage>();
        buttonMessage.target = this.gameObject;
        buttonMessage.functionName = "OnUserClicked";

        GUIUserDescription SectionDescription = UserSection.GetComponent<GUIUserDescription>();

        SectionDescription.InitData( user, ( portraitsDrawn < maxPortraits ) );

        // Unlike AddGame, one slot is used per row while the budget has room, whatever InitData
        // does.
        if ( portraitsDrawn < maxPortraits )
            portraitsDrawn++;


        // When the collider is a box, its center is set to z = -2. Colliders of any other type are
        // left as they are.
        BoxCollider mBox = UserSection.GetComponent<Collider>() as BoxCollider;
        if ( mBox != null )
        {
            Vector3 boxCenter = mBox.center;
            boxCenter.z = -2f;
            mBox.center = boxCenter;
        }

        return SectionDescription;
    }

    /// <summary>
    /// Resets the portrait count, row index and y offset before destroying the rows. Any build that
    /// skips this call would start from stale positions and names.
    /// </summary>
    private void  ClearList()
    {
        portraitsDrawn = 0;
        rowIndex = 0;
        yOffset = initYOffset;

        foreach ( GameObject go in scrollListItems )
        {
            Object.Destroy( go );
        }
        scrollListItems = new List<GameObject>();
    }

    public override void ToggleNotConnectedMessage( bool toggle )
    {
        notConnectedMessage.gameObject.SetActive( toggle );
        // Dragging is turned off while the offline message is shown. Turning the message on also
        // clears the list and leaves only the play buttons.
        ScrollListPanel.GetComponent<UIDraggablePanel>().enabled = !toggle;

        if ( toggle )
        {
            ClearList();
            AddPlayButtons();
        }
    }
    public void OnAchieveClicked()
    {
    }

    public void OnCloseClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log( "closing window" );
        gameMenuHandler.gameObject.SetActive( true );
        Hide();
    }
    public void OnFeedbackClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        if (feedbackPanel) feedbackPanel.Show();
    }
    public void OnSpinnerClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.OpenSpinner();
    }
    public void OnGameClicked(BSGame game)
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.GameSelected( game );
    }
    public void OnGameForfeitClicked(BSGame game)
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.DeleteGame( game );
    }
    public void OnGameNotifyClicked(BSGame game)
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.NotifyGame( game );
    }
    public void OnInviteClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        if(loginPanel) loginPanel.Show();
    }
    public void OnNewGameClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.NewGame();
    }
    public void OnPHOfferWallClicked()
    {
        OfferwallManager.Instance.ShowOfferwall();
    }
    public void OnLogoutClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        // The list is reduced to the play buttons before the handler is told to log out.
        ClearList();
        AddPlayButtons();
        gameListMenuHandler.Logout();
    }
	
    public void OnOptionsClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.OpenOptions();
        optionsPanel.refreshPreferences();
    }
    public void OnPlayClicked()
    {
        GameHud.GetInstance.PlayButtonSound();

		// With no locally cached game, fresh local play is set up. Otherwise the cached game is
		// restored, and its run info is reset when both players have run-time lists of the same
		// length.
		GameState cachedGame = GameStateCache.ReadLocal();
		if (cachedGame == null)
		{
			GameState.ResetForLocalPlay();
		}
		else
		{
			GameState.ResetCachedLocalGame(cachedGame);
			if (cachedGame.GetRunTimes(Player.One) != null && cachedGame.GetRunTimes(Player.Two) != null && cachedGame.GetRunTimes(Player.One).Count == cachedGame.GetRunTimes(Player.Two).Count)
				cachedGame.ResetRunInfo();
		}
		
        // When a HUD exists, the menu hides and three steps are chained through callbacks: the
        // versus menu, then the power-ups menu, and then the HUD's play action.
        if ( GameHud.GetInstance )
        {
            gameMenuHandler.gameObject.SetActive( true );
            Hide();
            MenuManager.Instance.OpenVersusMenu(GameState.multiplayerSession.Game, GameState.instance, delegate 
                    {						
                        MenuManager.Instance.OpenPowerUpsMenu(false, delegate
                        {
                            GameHud.GetInstance.DoPlayButtonStuff();
                        }, null);
                    }
            );
        }
    }
    public void OnRandomClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.StartMatchmaking();
    }
    
    public void OnRefreshClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.UserRequestedRefresh();
    }
    public void OnStatsClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log("OnStatsClicked");
        MenuManager.Instance.OpenStats();
    }
    public void BuyBundle()
    {
        MenuManager.Instance.BuyBundle();
    }
    public void OnStoreClicked()
    {
        MenuManager.Instance.OpenStorePanel();
    }
    public void OnBoardStoreClicked()
    {
        MenuManager.Instance.OpenBoardStorePanel();
    }

    public void OnInAppClicked()
    {
        Debug.LogError("Open In App Clicked()");
        MenuManager.Instance.OpenInAppPanel();
    }
    /// <summary>
    /// Called through the button message set up in AddUser. Clicks on objects with no user
    /// description, or with no user attached, are ignored after the sound plays.
    /// </summary>
    public void OnUserClicked(GameObject buttonClicked) {
        GameHud.GetInstance.PlayButtonSound();
        GUIUserDescription guiUserDescription = buttonClicked.GetComponent<GUIUserDescription>();
        if(guiUserDescription != null && guiUserDescription.fbUser != null) {
            gameListMenuHandler.UserSelected( guiUserDescription.fbUser );
        }
    }
}
