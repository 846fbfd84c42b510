/*
 * Stats panel that refreshes on each enable. Win and loss totals come from a server request; the
 * remaining labels come from values kept in KeychainPrefs under the static keys declared here. The
 * request runs through a BSGetUserService component added to this object. Its success and failure
 * callbacks fill or blank the server-backed labels, and both close the load screen that OnEnable
 * opens. OnDisable unsubscribes and cancels the request, so a reply after the panel closes is not
 * handled here.
 */
using UnityEngine;

public class GuiMenuStats : UIPanelHelper
{
	/// <summary>
	/// These keys are shared with other menus; for example, the versus menu adds the daily reward
	/// to the lifetime coins key.
	/// </summary>
	public static string LIFE_VICTORIES_KEY = "lifeWins";

	public static string LIFE_LOSSES_KEY = "lifeLosses";

	public static string LIFE_SPEED_KEY = "lifeSpeed";

	public static string LIFE_COUNT_KEY = "lifeCount";

	public static string LIFE_COINS_KEY = "lifeCoinsEarned";

	public static string LAST_COINS_KEY = "lastCoins";

	public static string LAST_SPEED_KEY = "lastSpeed";

	public static string LAST_OUTCOME_KEY = "wonLAst";

	public static string LONGEST_SOLO_KEY = "longestSolo";

	public UILabel victories;

	public UILabel losses;

	public UILabel fastestSpeed;

	public UILabel friendRaced;

	public UILabel longestSoloLabel;

	public UILabel lastRaceOutcome;

	public UILabel lastRaceCoins;

	public UILabel lastRaceMaxSpeed;

	private BSGetUserService getUserService;

	public UIWidgetHelper fbLeaderboardButton;

	private void Start()
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.fbLeaderboardButton.ControlVisible = false;
		this.fbLeaderboardButton.ActivateChildren(false);
		if (SocialManager.instance.IsConnectedToFB())
		{
			this.fbLeaderboardButton.ControlVisible = true;
			this.fbLeaderboardButton.ActivateChildren(true);
		}
		GameHud.GetInstance.ShowLoadScreen();
		// OnDisable cancels this component and clears the reference.
		this.getUserService = base.gameObject.AddComponent<BSGetUserService>();
		this.getUserService.overrideRetry = true;
		this.getUserService.OnGetUserSuccess += new BSGetUserService.GetUserSuccess(this.OnGetUserSuccess);
		this.getUserService.OnGetUserFailure += new BSGetUserService.GetUserFailure(this.OnGetUserFailure);
		// Without a logged-in user no request is made, so the load screen is hidden at once and
		// the server-backed labels are left empty.
		if (BSUserManager.Instance != null && BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser != null)
		{
			this.getUserService.GetUserByUuid(BSUserManager.Instance.CurrentUser.Uuid);
		}
		else
		{
			this.victories.text = string.Empty;
			this.losses.text = string.Empty;
			this.friendRaced.text = string.Empty;
			Debug.LogError("Ruh roh");
			GameHud.GetInstance.HideLoadScreen();
		}
		if (this.fastestSpeed)
		{
			// The stored speed is multiplied by 2.237 and shown with two decimals, e.g. a stored
			// 10 shows as 22.37.
			this.fastestSpeed.text = (KeychainPrefs.GetFloat(GuiMenuStats.LIFE_SPEED_KEY, 0f) * 2.237f).ToString("0.00");
		}
		if (this.longestSoloLabel)
		{
			this.longestSoloLabel.text = KeychainPrefs.GetInt(GuiMenuStats.LONGEST_SOLO_KEY, 0).ToString() + " m";
		}
		// A stored outcome of 1 shows WON and any other stored value shows LOST; a missing key
		// shows NO RACE YET.
		if (this.lastRaceOutcome && KeychainPrefs.HasKey(GuiMenuStats.LAST_OUTCOME_KEY))
		{
			if (KeychainPrefs.GetInt(GuiMenuStats.LAST_OUTCOME_KEY) == 1)
			{
				this.lastRaceOutcome.text = "WON";
			}
			else
			{
				this.lastRaceOutcome.text = "LOST";
			}
		}
		else if (this.lastRaceOutcome)
		{
			this.lastRaceOutcome.text = "NO RACE YET";
		}
		if (this.lastRaceCoins)
		{
			this.lastRaceCoins.text = KeychainPrefs.GetInt(GuiMenuStats.LAST_COINS_KEY, 0).ToString();
		}
		if (this.lastRaceMaxSpeed)
		{
			this.lastRaceMaxSpeed.text = UtilScript.FormatFloat(KeychainPrefs.GetFloat(GuiMenuStats.LAST_SPEED_KEY, 0f) * 2.237f);
		}
	}

	private void OnDisable()
	{
		if (this.getUserService != null)
		{
			this.getUserService.OnGetUserFailure -= new BSGetUserService.GetUserFailure(this.OnGetUserFailure);
			this.getUserService.OnGetUserSuccess -= new BSGetUserService.GetUserSuccess(this.OnGetUserSuccess);
			this.getUserService.Cancel();
			this.getUserService = null;
		}
	}

	private void OnGetUserSuccess(BSUser user)
	{
		GameHud.GetInstance.HideLoadScreen();
		this.victories.text = user.Wins.ToString();
		this.losses.text = user.Losses.ToString();
		// Races against friends are shown as wins plus losses, e.g. 3 wins and 2 losses show 5.
		this.friendRaced.text = (user.Wins + user.Losses).ToString();
	}

	private void OnGetUserFailure(BSError error)
	{
		GameHud.GetInstance.HideLoadScreen();
		GameHud.GetInstance.dialog.ShowOk("Network Error", "Unable to retrieve stats from server at this time", "Yes", null);
		this.victories.text = string.Empty;
		this.losses.text = string.Empty;
		this.friendRaced.text = string.Empty;
	}

	public void OnCloseClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		this.Hide();
	}

	public void OnFBLeaderboardClicked()
	{
		if (SocialManager.instance.IsConnectedToFB())
		{
			// The preference flag makes the analytics event fire only on the first leaderboard
			// visit from this panel.
			if (!KeychainPrefs.HasKey("FBLeaderboardsFromStats"))
			{
				KeychainPrefs.SetInt("FBLeaderboardsFromStats", 1);
				StatsTracking.logEvent("VisitedFBLeaderboardsFromStats");
			}
			GameHud.GetInstance.PlayButtonSound();
			this.Hide();
			MenuManager.Instance.OpenFBLeaderboard(true);
		}
	}
}
