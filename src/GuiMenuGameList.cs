/*
 * Builds the scrollable main-menu list of games and suggested users from the state a
 * GameListMenuHandler pushes in, and routes row clicks back to that handler. When UpdateState is
 * not loading and has a list, it rebuilds from scratch. ClearList destroys the old rows, then
 * sections are added in a fixed order: your-turn games (or else suggestions), then their-turn
 * games, then finished games. Each row passes through AddItem, which numbers it, records it for
 * clearing and asks the grid to reposition. Rows carry button messages aimed at this object, and
 * the click handlers call the stored handler directly, so SetHandler must run before any click.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuGameList : GameListMenuView 
{
    public GameObject ScrollListPanel;
    public GameObject GameButtonPrefab;
    public GameObject UserButtonPrefab;
    public GameObject TabPrefab;

    private GameListMenuHandler.GameList currentGameList;
    private GameListMenuHandler gameListMenuHandler;
    private string errorMessage = string.Empty;

    private bool loading;

    /// <summary>
    /// Every row added since the last clear, headers included, kept so ClearList can destroy them.
    /// </summary>
    private List<GameObject> scrollListItems = new List<GameObject>();
    /// <summary>
    /// Running row number used as a zero-padded name prefix, so rows sort by name in the order they
    /// were added.
    /// </summary>
    private int rowIndex;
    private int portraitsDrawn;
    /// <summary>
    /// Cap on rows that may draw portraits per rebuild; portraitsDrawn counts toward it and
    /// ClearList resets it.
    /// </summary>
    private int maxPortraits = 15;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void SetHandler(GameListMenuHandler handler)
    {
        gameListMenuHandler = handler;
    }

    public override void UpdateState(bool newLoading, bool isLoggedIn, string newErrorMessage, GameListMenuHandler.GameList gameList)
    {
        // Updates that arrive while the main menu is not up are dropped entirely, including the
        // loading flag and the list.
        if(!GameHud.GetInstance.inMainMenu)
            return;
        // The event is logged once: the stored key then blocks later calls from logging it again.
        if(SocialManager.instance.IsConnectedToFB() && !KeychainPrefs.HasKey("connectedToFB"))
        {
            KeychainPrefs.SetInt("connectedToFB", 1);
            StatsTracking.logEvent("ConnectedToFacebook");
        }

        this.errorMessage = newErrorMessage ?? string.Empty;

        this.loading = newLoading;
        this.currentGameList = gameList;

        // While loading, or with no list, the rows already on screen stay untouched.
        if (!loading && currentGameList != null)
        {
            ClearList();

            // Suggestions appear only when there are no your-turn games. A NewGame type gets the
            // suggested-games header and any other non-None type gets the invite header.
            if(currentGameList.YourTurnGames.Count > 0)
            {
                AddTab("Your Turn");
                foreach (var game in currentGameList.YourTurnGames)
                {
                    AddGame(game);
                }
            }
            else if (currentGameList.SuggestedUsersType != GameListMenuHandler.SuggestedUsersType.None)
            {
                if (currentGameList.SuggestedUsersType == GameListMenuHandler.SuggestedUsersType.NewGame)
                {
                    AddTab("Suggested Games");
                }
                else
                {
                    AddTab("Invite Friends");
                }
                foreach (var user in currentGameList.SuggestedUsers)
                {
                    AddUser(user);
                }
            }

            if(currentGameList.TheirTurnGames.Count > 0)
            {
                AddTab("Their Turn");
                foreach (var game in currentGameList.TheirTurnGames)
                {
                    AddGame(game);
                }
            }

            if(currentGameList.GameOverGames.Count > 0)
            {
                AddTab("Finished Games");
                foreach (var game in currentGameList.GameOverGames)
                {
                    AddGame(game);
                }
            }
        }
    }

    private GameObject AddItem(GameObject prefab)
    {
        GameObject retval = NGUITools.AddChild(ScrollListPanel, prefab);
        // Example: with rowIndex 3, the row's name gets the prefix "00003 - ".
        retval.name = string.Format("{0:00000} - {1}", rowIndex, retval.name);
        rowIndex++;

        scrollListItems.Add(retval);
        // Assumes the panel carries a UIGridOffset; setting repositionNow makes it lay out the new
        // row.
        UIGridOffset gridOffset = ScrollListPanel.gameObject.GetComponent<UIGridOffset>();
        gridOffset.repositionNow = true;
        return retval;
    }

    private void AddTab(string title)
    {
        GameObject newLabel = AddItem(TabPrefab);
        GUISectionHeader tab = newLabel.GetComponent<GUISectionHeader>();
        tab.SetTitle(title);

        // The header background is stretched to the label's rendered width (relative size times
        // scale) plus a margin on each side, keeping its height and depth. Example: relative width
        // 2 at scale 40 with margins of 10 gives a width of 100.
        float width = tab.Label.relativeSize.x * tab.Label.transform.localScale.x;
        float height = tab.labelBGSprite.localScale.y;
        float depth = tab.labelBGSprite.localScale.z;

        if(tab.autoResizeLabelBG)
        {
            tab.labelBGSprite.localScale = new Vector3(width + tab.margins * 2, height, depth);
        }
    }

    private void AddGame(BSGame game)
    {
        GameObject newGameButton = AddItem(GameButtonPrefab);
        UIButtonMessage ubm = newGameButton.GetComponent<UIButtonMessage>();
        ubm.target = this.gameObject;
        ubm.functionName = "OnGameClicked";
        GUIGameDescription c = newGameButton.GetComponent<GUIGameDescription>();
        // InitData is told whether portrait slots remain, and its returned number is added to
        // portraitsDrawn toward the cap.
        portraitsDrawn += c.InitData(game, portraitsDrawn < maxPortraits );
        // The forfeit button on each game row also reports back to this object.
        UIButtonMessage ubmForfeit = c.forfeitButton.GetComponent<UIButtonMessage>();
        ubmForfeit.target = this.gameObject;
        ubmForfeit.functionName = "OnForfeitClicked";
    }

    private void AddUser(FacebookUser user)
    {
        GameObject newUserButton = AddItem(UserButtonPrefab);
        UIButtonMessage ubm = newUserButton.GetComponent<UIButtonMessage>();
        ubm.target = this.gameObject;
        ubm.functionName = "OnUserClicked";
        GUIUserDescription c = newUserButton.GetComponent<GUIUserDescription>();
		c.InitData(user, portraitsDrawn < maxPortraits);
        // A user row uses at most one portrait slot, and the count stops at the cap.
        if(portraitsDrawn < maxPortraits) portraitsDrawn++;
    }

    void ClearList()
    {
        // Restart row naming at zero so the new rows sort from the top, with a full portrait
        // allowance.
        rowIndex = 0;
        portraitsDrawn = 0;
        foreach (var goInScrollList in scrollListItems)
        {
            Destroy(goInScrollList);
        }
        scrollListItems = new List<GameObject>();
    }

    public override void ToggleNotConnectedMessage(bool toggle)
    {
    }

    public void OnCloseClicked()
    {
        Debug.Log("closing window");
        this.Hide();
    }
    public void OnGameClicked(GameObject buttonClicked)
    {
        GUIGameDescription c = buttonClicked.GetComponent<GUIGameDescription>();
        // Buttons without a game description component are ignored.
        if(c)
        {
            gameListMenuHandler.GameSelected(c.game);
        }
    }
    public void OnForfeitClicked(GameObject buttonClicked)
    {
    }
    public void OnUserClicked(GameObject buttonClicked)
    {
        Debug.Log("Pressed user: "+buttonClicked);
        GUIUserDescription c = buttonClicked.GetComponent<GUIUserDescription>();
        if (c != null && c.fbUser != null)
        {
            gameListMenuHandler.UserSelected(c.fbUser);
        }
    }
    public void OnLogoutClicked()
    {
        this.gameListMenuHandler.Logout();

        this.Hide();
    }
    public void OnNewGameClicked()
    {
        Debug.Log("OnNewGameClicked");
        this.gameListMenuHandler.NewGame();
    }
    public void OnRefreshClicked()
    {
        Debug.Log("OnRefreshClicked");
        this.gameListMenuHandler.UserRequestedRefresh();
    }
}
