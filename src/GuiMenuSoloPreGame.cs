/*
 * Pre-game screen for a solo timed run. Show fills the title and four instruction rows from remote
 * settings, with built-in fallback text, and shows the player's name and portrait. It reveals the
 * leaderboard button only while a social connection exists. Next and Back hide the view and hand
 * control to the handler stored by SetHandler, which must be set before either is clicked.
 */
using UnityEngine;

public class GuiMenuSoloPreGame : SoloPreGameMenuView
{
	private SoloPreGameMenuHandler myHandler;

	public UITextureHelper playerPortrait;

	public UILabel playerName;

	public UILabel preGameTitleLabel;

	public UILabel preGameRow1Label;

	public UILabel preGameRow2Label;

	public UILabel preGameRow3Label;

	public UILabel preGameRow4Label;

	public UIWidgetHelper fbLeaderboardButton;

	public override void SetHandler(SoloPreGameMenuHandler handler)
	{
		this.myHandler = handler;
	}

	public override void Show()
	{
		// The leaderboard button is hidden first and re-shown below only when connected, so a
		// visible state left from an earlier Show does not carry over.
		this.fbLeaderboardButton.ControlVisible = false;
		this.fbLeaderboardButton.ActivateChildren(false);
		GUIMenuPowerUps.Instance.ClearPowerUps();
		base.Show();
		this.preGameTitleLabel.text = FetchSettings.GetInstance.GetSetting<string>("Race against the clock!", new string[]
		{
			"soloPreGameTitle"
		});
		this.preGameRow1Label.text = FetchSettings.GetInstance.GetSetting<string>("Each checkpoint gives you more time!", new string[]
		{
			"soloPreGameRow1"
		});
		this.preGameRow2Label.text = FetchSettings.GetInstance.GetSetting<string>("Grab mystery boxes to get powerups!", new string[]
		{
			"soloPreGameRow2"
		});
		this.preGameRow3Label.text = FetchSettings.GetInstance.GetSetting<string>("See how far you can get!", new string[]
		{
			"soloPreGameRow3"
		});
		this.preGameRow4Label.text = FetchSettings.GetInstance.GetSetting<string>("Good luck!", new string[]
		{
			"soloPreGameRow4"
		});
		if (SocialManager.instance.IsConnectedToFB())
		{
			this.fbLeaderboardButton.ControlVisible = true;
			this.fbLeaderboardButton.ActivateChildren(true);
		}
		if (BSUserManager.Instance.CurrentUser != null)
		{
			this.playerName.text = BSUserManager.Instance.CurrentUser.Name;
		}
		else
		{
			this.playerName.text = "Player 1";
		}
		// A web portrait is loaded only when the current user has a numeric user id; otherwise the
		// bundled default portrait resource is used.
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

	public void OnNextClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		base.Hide();
		this.myHandler.NextPressed();
	}

	public void OnBackClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		base.Hide();
		this.myHandler.BackPressed();
	}

	public void OnFBLeaderboardClicked()
	{
		// The connection is checked again at click time, so a click after disconnecting does
		// nothing and the screen stays open.
		if (SocialManager.instance.IsConnectedToFB())
		{
			GameHud.GetInstance.PlayButtonSound();
			base.Hide();
			MenuManager.Instance.OpenFBLeaderboard(true);
		}
	}
}
