/*
 * Welcome screen offering email login, social login or a pass-and-play exit, each passed to the
 * handler from SetHandler. UpdateState turns handler state into UI: an error opens the OK panel,
 * and the load screen is shown or hidden as the loading flag changes.
 */
using System;
using UnityEngine;

public class GuiMenuWelcome : WelcomeMenuView
{
	public GuiMainMenu mainMenuPanel;

	public GuiMenuOK okPanel;

	public GuiMenuWaiting waitingPanel;

	public GameObject EZGUIcamera;

	private WelcomeMenuHandler welcomeMenuHandler;

	private string errorMessage;

	private bool loading;

	private GameHud gameHud;

	private void Start()
	{
		// The click handlers use this cached HUD, so they rely on Start having run.
		if (!this.gameHud)
		{
			this.gameHud = GameHud.GetInstance;
		}
	}

	private void Update()
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public void Show()
	{
		Debug.Log("Showing GuiMenuLogin");
		base.Show();
	}

	public override void SetHandler(WelcomeMenuHandler handler)
	{
		this.welcomeMenuHandler = handler;
	}

	public override void UpdateState(bool newLoading, string newErrorMessage)
	{
		this.errorMessage = (newErrorMessage ?? string.Empty);
		Debug.Log("GuiMenuLogin :UpdateState [" + this.errorMessage + "]");
		if (this.errorMessage != string.Empty)
		{
			// Errors mentioning "update" in any case get an Update button that opens a store URL
			// from settings, chosen by app platform; other errors get a plain dialog.
			if (this.errorMessage.ToLower().Contains("update"))
			{
				this.okPanel.ShowOk("Error!", this.errorMessage, "Update", delegate
				{
					string setting = FetchSettings.GetInstance.GetSetting<string>(GameConstants.appStore_URL_GOOGLE, new string[]
					{
						"StoreURLs",
						"Google"
					});
					if ("Amazon" == GamePlatform.app_platform)
					{
						setting = FetchSettings.GetInstance.GetSetting<string>(GameConstants.appStore_URL_AMAZON, new string[]
						{
							"StoreURLs",
							"Amazon"
						});
					}
					Application.OpenURL(setting);
				});
			}
			else
			{
				this.okPanel.Show("Error!", this.errorMessage);
			}
		}
		else if (newLoading || this.loading)
		{
			// The load screen is hidden when loading goes from true to false and is shown whenever
			// the new value is true. An error skips this step, leaving loading unchanged.
			if (this.loading && !newLoading)
			{
				GameHud.GetInstance.HideLoadScreen();
			}
			if (newLoading)
			{
				GameHud.GetInstance.ShowLoadScreen();
			}
			this.loading = newLoading;
		}
	}

	public void OnEmailClicked()
	{
		this.gameHud.PlayButtonSound();
		this.welcomeMenuHandler.DoEmailLogin();
	}

	public void OnFacebookClicked()
	{
		this.gameHud.PlayButtonSound();
		this.welcomeMenuHandler.DoFacebookLogin();
	}

	public void OnCloseClicked()
	{
		this.gameHud.PlayButtonSound();
		this.welcomeMenuHandler.ExitForPassNPlay();
	}
}
