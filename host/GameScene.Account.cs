// The "Game" scene, account part: the wiring of the login, stats and feedback panels beyond GameScene.Menus.cs.
using UnityEngine;

public static partial class GameScene
{
	static partial void BuildAccount()
	{
		MenuManager menus = (MenuManager)Singletons[typeof(MenuManager)];
		// The stats panel shows its leaderboard button only to a Facebook user.
		GuiMenuStats stats = menus.statsPanel;
		stats.fbLeaderboardButton = stats.transform.Find("OnFBLeaderboardClicked").gameObject.AddComponent<UIWidgetHelper>();
	}
}
