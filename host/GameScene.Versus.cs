// The "Game" scene, versus part: the versus screen's round rows, portraits, winner frames and buttons, and the HUD's split widget.
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	static partial void BuildVersus()
	{
		MenuManager menus = (MenuManager)Singletons[typeof(MenuManager)];
		GuiMenuVersus versus = (GuiMenuVersus)menus.versusMenu.view;

		versus.playerPortrait = Portrait(versus, "playerPortrait");
		versus.opponentPortrait = Portrait(versus, "opponentPortrait");
		versus.playerWinGroup = WinGroup(versus, "playerWinGroup");
		versus.opponentWinGroup = WinGroup(versus, "opponentWinGroup");
		// Three rounds and the total below them.
		versus.roundTimeObjects = new GameObject[4];
		string[] rows = { "round1", "round2", "round3", "total" };
		for (int i = 0; i < rows.Length; i++)
		{
			GUIRoundDescription row = Part<GUIRoundDescription>(rows[i], versus.transform);
			row.roundLabel = Child<UILabel>(row, "name");
			row.playerTimeLabel = Child<UILabel>(row, "player");
			row.opponentTimeLabel = Child<UILabel>(row, "opponent");
			row.winnerPortrait = Child<UITexture>(row, "winner");
			versus.roundTimeObjects[i] = row.gameObject;
		}

		// The play button reads PLAY, NEXT or REMATCH.
		Transform next = versus.transform.Find("OnNextClicked");
		versus.nextButtonObject = next.gameObject;
		next.gameObject.AddComponent<GUIButtonGroupData>().playButtonLabel = Child<UILabel>(next, "label");
		versus.backButton = versus.transform.Find("OnBackClicked").GetComponent<UIButton>();
		// The reset button and the daily reward popup are shown only when the screen turns them on.
		versus.resetPNPButtonObject = Add<UIWidgetHelper>("resetPNP", versus.transform);
		versus.transform.Find("OnResetPNPClicked").SetParent(versus.resetPNPButtonObject.transform, false);
		versus.dailyRewardPopup = DailyRewardPopup(versus);

		// The split against the rival's checkpoint times, shown a few seconds at each checkpoint.
		PlayerController player = (PlayerController)Singletons[typeof(PlayerController)];
		GameHud hud = (GameHud)Singletons[typeof(GameHud)];
		player.splitWidget = Add<UIWidgetHelper>("split", hud.guiHud.transform);
		player.splitLabel = Child<UILabel>(player.splitWidget, "label");
	}

	/// A results screen's daily reward popup: its title, and the close button that hides it.
	static UIWidgetHelper DailyRewardPopup(Component panel)
	{
		UIWidgetHelper popup = Add<UIWidgetHelper>("dailyReward", panel.transform);
		Child<UILabel>(popup, "title").text = "DAILY REWARD!";
		Button(popup.transform, "CloseDailyPopupClicked", panel.gameObject, "CloseDailyPopupClicked");
		return popup;
	}

	/// A portrait: the texture the versus screen loads, which a round row's winner picture copies.
	static UITextureHelper Portrait(Component panel, string name)
	{
		UITextureHelper portrait = Add<UITextureHelper>(name, panel.transform);
		portrait.gameObject.AddComponent<UITexture>();
		return portrait;
	}

	/// A winner frame around a portrait: shown by switching its children on.
	static UIWidgetHelper WinGroup(Component panel, string name)
	{
		UIWidgetHelper group = Add<UIWidgetHelper>(name, panel.transform);
		group.gameObject.AddComponent<GuiMenuVersusWinnerSprite>().winnerSprite = Child<UISprite>(group, "frame");
		return group;
	}
}
