/*
 * Results screen for a three-round versus match, covering both online games and local
 * pass-and-play sessions. UpdateDisplay does all the work. It grants a pending daily reward and
 * resolves both players' names and portraits. It writes each round's times into the fixed
 * roundTimeObjects rows, then picks the turn or game-over text, the play button caption and the
 * leading player's frame. The money earned value on GameHud is read while building text and reset
 * to zero at the end, so it is shown only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuVersus : VersusMenuView
{
	public UIButton backButton;

	public GameObject gameMenuHandler;

	public UILabel playerLabel;

	public UITextureHelper playerPortrait;

	public UIWidgetHelper playerWinGroup;

	public UILabel opponentLable;

	public UITextureHelper opponentPortrait;

	public UIWidgetHelper opponentWinGroup;

	public GameObject ScrollListPanel;

	public GameObject TabPrefab;

	public UIWidgetHelper testWidget;

	/// <summary>
	/// Rows for rounds 1 to 3 come first and the totals row is at the last index; the round helpers
	/// index by round number minus one.
	/// </summary>
	public GameObject[] roundTimeObjects;

	public GameObject nextTurnObject;

	public GameObject nextButtonObject;

	public UIWidgetHelper resetPNPButtonObject;

	public UILabel turnLabel;

	public UILabel moneyLabel;

	public UIWidgetHelper dailyRewardPopup;

	/// <summary>
	/// Both leader flags are reset on every update and set only when the totals differ, so a tie
	/// shows neither frame.
	/// </summary>
	private bool playerWinVisible;

	private bool oppWinVisible;

	private bool openedMultiplayerMenuSinceLastPnP;

	private int rowIndex;

	private VersusMenuHandler versusHandler;

	private string playerName = string.Empty;

	private string oppName = string.Empty;

	private List<GameObject> scrollListItems = new List<GameObject>();

	private void Start()
	{
	}

	private void Update()
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void SetHandler(VersusMenuHandler handler)
	{
		this.versusHandler = handler;
	}

	public override void UpdateDisplay(BSGame game, GameState gameState, BSUser oppUser)
	{
		this.dailyRewardPopup.ControlVisible = false;
		this.dailyRewardPopup.ActivateChildren(false);
		this.resetPNPButtonObject.ControlVisible = false;
		this.resetPNPButtonObject.ActivateChildren(false);
		int earnedMoney = 0;
		if (GameHud.GetInstance != null)
		{
			earnedMoney = GameHud.GetInstance.moneyEarned;
		}
		// The reward is paid only after a race that earned money and while the dailyReward flag is
		// 1. The flag is cleared first, so the reward is paid once. The amount comes from settings
		// with 500 as the fallback and is added to both the inventory and the lifetime coins stat.
		if (earnedMoney > 0 && KeychainPrefs.GetInt("dailyReward") == 1)
		{
			KeychainPrefs.SetInt("dailyReward", 0);
			int dailyReward = FetchSettings.GetInstance.GetSetting<int>(500, new string[]
			{
				"dailyRewardVal"
			});
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, dailyReward, InventoryManager.TransactionType.Earned);
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + dailyReward);
			this.dailyRewardPopup.ControlVisible = true;
			this.dailyRewardPopup.ActivateChildren(true);
		}
		PlayerController.GetInstance.CheckForNewLevelEvent();
		// With no game state nothing below runs, so the rows, labels and earned money counter keep
		// their previous values.
		if (gameState == null)
		{
			Debug.LogError("GuiMenuVersus : gameState null!");
			return;
		}
		this.playerWinVisible = false;
		this.oppWinVisible = false;
		this.ClearRounds();
		GameState.WinState winState = GameState.WinState.Incomplete;
		bool myTurn = true;
		bool isForfeit = false;
		bool playerForfeited = false;
		if (game != null && game.IsGameOver())
		{
			// A finished game whose status contains "forfeit" in any letter case counts as
			// forfeited, which later forces the REMATCH caption.
			if (game.Status.ToLower().IndexOf("forfeit") != -1)
			{
				isForfeit = true;
			}
		}
		if (BSUserManager.Instance.CurrentUser != null)
		{
			this.playerName = BSUserManager.Instance.CurrentUser.Name;
			// Names over 10 characters are cut to 8 plus three dots, e.g. a 12-letter name shows
			// its first 8 letters and then "...".
			if (this.playerName.Length > 10)
			{
				this.playerName = this.playerName.Substring(0, 8) + "...";
			}
		}
		else
		{
			this.playerName = "Player 1";
		}
		this.playerPortrait.gameObject.SetActive(true);
		// In a local session the player side is always Player 1 with the default portrait, whoever
		// is signed in.
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
		{
			this.playerName = "Player 1";
			this.playerPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
		}
		else
		{
			if (BSUserManager.Instance.CurrentUser != null && BSUserManager.Instance.CurrentUser.UserId.HasValue)
			{
				string url = string.Format("https://graph.facebook.com/{0}/picture?type=large", BSUserManager.Instance.CurrentUser.UserId.Value);
				this.playerPortrait.LoadImageFromWeb(url);
			}
			else
			{
				this.playerPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
			}
		}
		if (this.playerLabel)
		{
			this.playerLabel.text = this.playerName;
		}
		// Opponent identity is taken, in this order, from the local session, the passed opponent
		// user, then the game record, and finally falls back to Player 2.
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
		{
			this.oppName = "Player 2";
			this.opponentPortrait.gameObject.SetActive(true);
			this.opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait_passnplay");
		}
		else if (oppUser != null)
		{
			this.oppName = oppUser.Name;
			this.opponentPortrait.gameObject.SetActive(true);
			if (oppUser.UserId.HasValue)
			{
				string url = string.Format("https://graph.facebook.com/{0}/picture?type=large", oppUser.UserId.Value);
				this.opponentPortrait.LoadImageFromWeb(url);
			}
			else
			{
				this.opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
			}
		}
		else if (game != null)
		{
			this.oppName = game.OtherName;
			this.opponentPortrait.gameObject.SetActive(true);
			if (game.OtherUserId.HasValue)
			{
				string url = string.Format("https://graph.facebook.com/{0}/picture?type=large", game.OtherUserId.Value);
				this.opponentPortrait.LoadImageFromWeb(url);
			}
			else
			{
				this.opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
			}
		}
		else
		{
			this.oppName = "Player 2";
			this.opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
		}
		if (this.oppName != null && this.oppName.Length > 10)
		{
			this.oppName = this.oppName.Substring(0, 8) + "...";
		}
		if (this.opponentLable)
		{
			// A null name, which can come from the game record, is shown as Searching...
			if (this.oppName != null)
			{
				this.opponentLable.text = this.oppName;
			}
			else
			{
				this.opponentLable.text = "Searching...";
			}
		}
		if (game != null)
		{
			float playerTotal = 0f;
			float oppTotal = 0f;
			// Which seat the current user holds decides whose run times count as the player's;
			// this branch needs a current user.
			bool isPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == game.UuidOne;
			List<float> playerRunTimes = gameState.GetRunTimes((!isPlayerOne) ? Player.Two : Player.One);
			List<float> oppRunTimes = gameState.GetRunTimes((!isPlayerOne) ? Player.One : Player.Two);
			for (int i = 0; i < 3; i++)
			{
				// A round with both times fills a full row and adds to the totals. A round with
				// only the player's time means the player is waiting, so myTurn becomes false. A
				// round with only the opponent's time leaves myTurn unchanged.
				if (playerRunTimes.Count > i && oppRunTimes.Count > i)
				{
					this.AddRound("Round " + (i + 1).ToString(), playerRunTimes[i], oppRunTimes[i], i + 1);
					playerTotal += playerRunTimes[i];
					oppTotal += oppRunTimes[i];
				}
				else if (playerRunTimes.Count > i)
				{
					this.AddRoundPlayersTurn("Round " + (i + 1).ToString(), playerRunTimes[i], i + 1);
					myTurn = false;
				}
				else if (oppRunTimes.Count > i)
				{
					this.AddRoundOppsTurn("Round " + (i + 1).ToString(), oppRunTimes[i], i + 1);
				}
			}
			this.AddRoundTotal("Total", playerTotal, oppTotal);
			winState = gameState.GetWinState((!isPlayerOne) ? Player.Two : Player.One);
			Debug.LogError("GameWinState : " + winState);
			if (this.oppName == null)
			{
				this.oppName = "your opponent";
			}
			// Over 12 characters, the label scale drops by 2 from 39 per extra character, e.g. the
			// 13-character fallback "your opponent" gives 37.
			if (this.oppName.Length > 12)
			{
				int extraChars = this.oppName.Length - 12;
				this.turnLabel.transform.localScale = new Vector3(39 - 2 * extraChars, 39 - 2 * extraChars, 1f);
			}
			else
			{
				this.turnLabel.transform.localScale = new Vector3(39f, 39f, 1f);
			}
			switch (winState)
			{
			case GameState.WinState.Lost:
			case GameState.WinState.Won:
			case GameState.WinState.Tied:
				this.AddGameOver(winState);
				break;
			case GameState.WinState.Incomplete:
			{
				string turnDescript = string.Empty;
				string moneyEarned = string.Empty;
				if (earnedMoney > 0)
				{
					moneyEarned = string.Concat(new object[]
					{
						moneyEarned,
						"[FFFFFF]<[-] + ",
						earnedMoney,
						" Coins"
					});
				}
				if (myTurn)
				{
					turnDescript += "It's your turn!";
				}
				else
				{
					turnDescript = turnDescript + "It's " + this.oppName + "'s turn!";
				}
				if (isForfeit)
				{
					if (playerForfeited)
					{
						turnDescript = "You have forfeited.";
					}
					else
					{
						turnDescript = string.Empty + this.oppName + " has forfeited.";
					}
				}
				this.AddNextTurn(turnDescript, moneyEarned);
				break;
			}
			}
			// Lower total time leads, so the player frame shows when the player's total is
			// smaller.
			if (playerTotal < oppTotal)
			{
				this.playerWinVisible = true;
				this.oppWinVisible = false;
			}
			else if (playerTotal > oppTotal)
			{
				this.playerWinVisible = false;
				this.oppWinVisible = true;
			}
		}
		else if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
		{
			this.resetPNPButtonObject.ControlVisible = true;
			this.resetPNPButtonObject.ActivateChildren(true);
			float playerOneTotal = 0f;
			float playerTwoTotal = 0f;
			List<float> playerOneTimes = gameState.GetRunTimes(Player.One);
			List<float> playerTwoTimes = gameState.GetRunTimes(Player.Two);
			if (playerOneTimes.Count > 0)
			{
				for (int j = 0; j < 3; j++)
				{
					// Here myTurn means Player 1 plays next. After a full round it is true, except
					// after round 1. So with only round 1 complete, Player 2 starts round 2.
					if (playerOneTimes.Count > j && playerTwoTimes.Count > j)
					{
						this.AddRound("Round " + (j + 1).ToString(), playerOneTimes[j], playerTwoTimes[j], j + 1);
						playerOneTotal += playerOneTimes[j];
						playerTwoTotal += playerTwoTimes[j];
						myTurn = true;
						if (j == 0)
						{
							myTurn = false;
						}
					}
					else if (playerOneTimes.Count > j)
					{
						this.AddRoundPlayersTurn("Round " + (j + 1).ToString(), playerOneTimes[j], j + 1);
						myTurn = false;
					}
					else if (playerTwoTimes.Count > j)
					{
						this.AddRoundOppsTurn("Round " + (j + 1).ToString(), playerTwoTimes[j], j + 1);
						myTurn = true;
					}
				}
				this.AddRoundTotal("Total", playerOneTotal, playerTwoTotal);
				winState = gameState.GetWinState(Player.One);
				if (winState == GameState.WinState.Incomplete)
				{
					if (myTurn)
					{
						this.AddNextTurn("It's Player 1's turn!", string.Empty);
					}
					else
					{
						this.AddNextTurn("It's Player 2's turn!", string.Empty);
					}
				}
				else
				{
					this.AddGameOver(winState);
				}
				if (playerOneTotal < playerTwoTotal)
				{
					this.playerWinVisible = true;
					this.oppWinVisible = false;
				}
				else if (playerOneTotal > playerTwoTotal)
				{
					this.playerWinVisible = false;
					this.oppWinVisible = true;
				}
			}
			else
			{
				// With no Player 1 time yet, the first row is blanked and Player 1 is asked to
				// start.
				this.AddRound("Round 1", 1);
				this.AddNextTurn("It's Player 1's turn!", string.Empty);
			}
		}
		else
		{
			// No game record and not a local session: this reads player one's first time, so that
			// list must not be empty, and it always reports the opponent's turn.
			List<float> playerTimes = gameState.GetRunTimes(Player.One);
			this.AddRoundPlayersTurn("Round 1", playerTimes[0], 1);
			string turnDescript = string.Empty;
			string moneyEarned = string.Empty;
			if (earnedMoney > 0)
			{
				moneyEarned = string.Concat(new object[]
				{
					moneyEarned,
					"[FFFFFF]<[-] + ",
					earnedMoney,
					" Coins"
				});
			}
			turnDescript = turnDescript + "It's " + this.oppName + "'s turn!";
			this.AddNextTurn(turnDescript, moneyEarned);
			myTurn = false;
		}
		// The caption depends on winState and myTurn from whichever branch ran above.
		this.AddNextButtons(winState, myTurn, isForfeit);
		string frameSpriteName = string.Empty;
		// Both sides get the same frame sprite: the leading frame while the game is incomplete,
		// the winner frame once it is decided.
		if (winState == GameState.WinState.Incomplete)
		{
			frameSpriteName = "gui_winning_frame";
		}
		else
		{
			frameSpriteName = "gui_winner_frame";
		}
		if (this.playerWinGroup)
		{
			this.playerWinGroup.ActivateChildren(this.playerWinVisible);
			this.playerWinGroup.GetComponent<GuiMenuVersusWinnerSprite>().winnerSprite.spriteName = frameSpriteName;
		}
		if (this.opponentWinGroup)
		{
			this.opponentWinGroup.ActivateChildren(this.oppWinVisible);
			this.opponentWinGroup.GetComponent<GuiMenuVersusWinnerSprite>().winnerSprite.spriteName = frameSpriteName;
		}
		// Clearing the earned money here stops later refreshes from showing it again or granting
		// the daily reward again.
		if (GameHud.GetInstance != null)
		{
			GameHud.GetInstance.moneyEarned = 0;
		}
	}

	/// <summary>
	/// AddGameOver runs before UpdateDisplay resets the earned money, so the coin line is still
	/// available here.
	/// </summary>
	private void AddGameOver(GameState.WinState winState)
	{
		string resultText = string.Empty;
		string moneyText = string.Empty;
		int earned = 0;
		if (GameHud.GetInstance != null)
		{
			earned = GameHud.GetInstance.moneyEarned;
		}
		if (earned > 0)
		{
			moneyText = string.Concat(new object[]
			{
				moneyText,
				"[FFFFFF]<[-] + ",
				earned,
				" Coins"
			});
		}
		switch (winState)
		{
		case GameState.WinState.Lost:
			resultText += "You Lost!";
			break;
		case GameState.WinState.Won:
			resultText += "You Win!";
			break;
		case GameState.WinState.Tied:
			resultText += "You Tied!";
			break;
		}
		MultiplayerSession multiplayerSession = GameState.multiplayerSession;
		bool isLocal = multiplayerSession != null && multiplayerSession.SessionState == MultiplayerSession.State.Local;
		// In local sessions the result is reworded by seat, with Won shown as Player 1 winning and
		// Lost as Player 2 winning.
		if (isLocal)
		{
			switch (winState)
			{
			case GameState.WinState.Lost:
				resultText = "Player 2 Wins!";
				break;
			case GameState.WinState.Won:
				resultText = "Player 1 Wins!";
				break;
			case GameState.WinState.Tied:
				resultText = "You Tied!";
				break;
			}
		}
		Vector3 localPosition = this.turnLabel.transform.localPosition;
		// The turn label moves up 18 units when a coin line is shown beneath it and stays at 0
		// otherwise.
		localPosition.y = ((moneyText.Length <= 0) ? 0 : 18);
		this.turnLabel.transform.localPosition = localPosition;
		this.turnLabel.text = resultText;
		this.moneyLabel.text = moneyText;
	}

	/// <summary>
	/// Each item's name gets a zero-padded running index, so items sort in insertion order, e.g.
	/// index 3 gives "00003 - name". The grid is then asked to reposition. ClearList destroys these
	/// items and resets the index.
	/// </summary>
	private GameObject AddItem(GameObject prefab)
	{
		GameObject item = NGUITools.AddChild(this.ScrollListPanel, prefab);
		item.name = string.Format("{0:00000} - {1}", this.rowIndex, item.name);
		this.rowIndex++;
		this.scrollListItems.Add(item);
		global::UIGridOffset grid = this.ScrollListPanel.gameObject.GetComponent<global::UIGridOffset>();
		grid.repositionNow = true;
		return item;
	}

	private void AddNextButtons(GameState.WinState winState, bool myTurn, bool forceRematch = false)
	{
		string playButtonText = "PLAY";
		// A decided or forfeited game shows REMATCH. Otherwise the caption is NEXT when waiting
		// for the opponent and PLAY on the player's turn. Local sessions never show NEXT.
		if (winState == GameState.WinState.Won || winState == GameState.WinState.Lost || winState == GameState.WinState.Tied || forceRematch)
		{
			playButtonText = "REMATCH";
		}
		else if (!myTurn)
		{
			playButtonText = "NEXT";
		}
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local && playButtonText != "REMATCH")
		{
			playButtonText = "PLAY";
		}
		GUIButtonGroupData buttonGroup = this.nextButtonObject.GetComponent<GUIButtonGroupData>();
		buttonGroup.SetPlayButtonText(playButtonText);
	}

	private void AddNextTurn(string turnDescript, string moneyEarned)
	{
		Vector3 localPosition = this.turnLabel.transform.localPosition;
		localPosition.y = ((moneyEarned.Length <= 0) ? 0 : 18);
		this.turnLabel.transform.localPosition = localPosition;
		this.turnLabel.text = turnDescript;
		this.moneyLabel.text = moneyEarned;
	}

	private void ClearRounds()
	{
		// Each round row is reset to zero times, with no winner and no portrait, before new
		// results are written.
		for (int i = 0; i < this.roundTimeObjects.Length - 1; i++)
		{
			GameObject roundRow = this.roundTimeObjects[i];
			GUIRoundDescription round = roundRow.GetComponent<GUIRoundDescription>();
			round.SetRound("Round " + (i + 1), 0f, 0f, GameState.WinState.Incomplete, null);
		}
		this.AddRoundTotal("Total", 0f, 0f);
	}

	private void AddRound(string roundString, int roundNum)
	{
		GameObject roundRow = this.roundTimeObjects[roundNum - 1];
		GUIRoundDescription round = roundRow.GetComponent<GUIRoundDescription>();
		round.SetRound(roundString, 0f, 0f, GameState.WinState.Incomplete, null);
	}

	private void AddRoundPlayersTurn(string roundString, float newPlayerTime, int roundNum)
	{
		GameObject roundRow = this.roundTimeObjects[roundNum - 1];
		GUIRoundDescription round = roundRow.GetComponent<GUIRoundDescription>();
		round.SetRound(roundString, newPlayerTime, 0f, GameState.WinState.Incomplete, null);
	}

	private void AddRoundOppsTurn(string roundString, float newOppTime, int roundNum)
	{
		GameObject roundRow = this.roundTimeObjects[roundNum - 1];
		GUIRoundDescription round = roundRow.GetComponent<GUIRoundDescription>();
		round.SetRound(roundString, 0f, newOppTime, GameState.WinState.Incomplete, null);
	}

	private void AddRound(string roundString, float newPlayerTime, float newOppTime, int roundNum)
	{
		GameObject roundRow = this.roundTimeObjects[roundNum - 1];
		GUIRoundDescription round = roundRow.GetComponent<GUIRoundDescription>();
		// A tie or a lower player time marks the round as won, e.g. 41.2 against 43.0; the
		// winner's portrait is passed to the row.
		if (newPlayerTime <= newOppTime)
		{
			round.SetRound(roundString, newPlayerTime, newOppTime, GameState.WinState.Won, this.playerPortrait);
		}
		else
		{
			round.SetRound(roundString, newPlayerTime, newOppTime, GameState.WinState.Lost, this.opponentPortrait);
		}
	}

	private void AddRoundTotal(string roundString, float newPlayerTime, float newOppTime)
	{
		// Totals always go to the last row, however many round rows there are.
		GameObject roundRow = this.roundTimeObjects[this.roundTimeObjects.Length - 1];
		GUIRoundDescription round = roundRow.GetComponent<GUIRoundDescription>();
		round.SetRound(roundString, newPlayerTime, newOppTime, GameState.WinState.Incomplete, null);
	}

	private void ClearList()
	{
		this.rowIndex = 0;
		foreach (GameObject item in this.scrollListItems)
		{
			UnityEngine.Object.Destroy(item);
		}
		this.scrollListItems = new List<GameObject>();
	}

	public void OnAchieveClicked()
	{
	}

	public void OnNextClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Debug.Log("closing window");
		base.Hide();
		this.versusHandler.NextPressed();
	}

	public void OnBackClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		// Unlike Next, Back does not hide the view itself before calling the handler.
		this.versusHandler.BackPressed();
	}

	public void OnResetPNPClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		this.versusHandler.ResetPNP();
	}

	public void CloseDailyPopupClicked()
	{
		this.dailyRewardPopup.ControlVisible = false;
		this.dailyRewardPopup.ActivateChildren(false);
	}
}
