// The "Game" scene, social part: the Facebook SDK's init object, and the Facebook invite, contacts invite and friends' board panels.
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	static partial void BuildSocial()
	{
		MenuManager menus = (MenuManager)Singletons[typeof(MenuManager)];
		// It inits the SDK in Awake, so the saved Facebook session is back before the cached login starts.
		Part<FBInitScript>("FBInitScript", Singletons[typeof(SocialManager)].transform.parent);

		// Friends with the app to race, a search among the others to invite.
		GuiMenuFacebookInvite invite = (GuiMenuFacebookInvite)menus.facebookInviteMenu.view;
		invite.PlayerPrefab = Prefab("FriendRow", go => FriendRow(go, invite.gameObject));
		invite.TabPrefab = Prefab("Tab", TabRow);
		invite.ScrollListPanel = Add<UIDraggablePanel>("ScrollList", invite.transform);
		invite.PlayButton = invite.transform.Find("OnPlayClicked").GetComponent<UIButton>();
		invite.InviteButton = invite.transform.Find("OnInviteClicked").GetComponent<UIButton>();
		invite.searchGroup = Obj("Search", invite.transform);
		invite.searchInput = SearchInput(invite.searchGroup, invite.gameObject);
		invite.errorLabel = Add<UILabel>("errorLabel", invite.searchGroup.transform);

		GuiMenuContactsInvite contacts = (GuiMenuContactsInvite)menus.contactsInviteMenu.view;
		contacts.PlayerPrefab = Prefab("ContactRow", go => FriendRow(go, contacts.gameObject));
		contacts.TabPrefab = invite.TabPrefab;
		contacts.ScrollListPanel = Add<UIDraggablePanel>("ScrollList", contacts.transform);
		contacts.PlayButton = contacts.transform.Find("OnPlayClicked").GetComponent<UIButton>();
		contacts.InviteButton = contacts.transform.Find("OnInviteClicked").GetComponent<UIButton>();
		contacts.searchGroup = Obj("Search", contacts.transform);
		contacts.searchInput = SearchInput(contacts.searchGroup, contacts.gameObject);
		contacts.errorLabel = Add<UILabel>("errorLabel", contacts.searchGroup.transform);
		contacts.dialog = (GuiMenuOKCancel)Singletons[typeof(GenericDialog)];

		// The friends' high scores; the invite prompt shows when the player is alone on the board.
		GuiMenuFBLeaderboard board = (GuiMenuFBLeaderboard)menus.fbLeaderboardMenu.view;
		board.PlayerPrefab = Prefab("ScoreRow", ScoreRow);
		board.TabPrefab = invite.TabPrefab;
		board.ScrollListPanel = Add<UIDraggablePanel>("ScrollList", board.transform);
		board.inviteButton = Add<UIWidgetHelper>("Invite", board.transform);
		board.transform.Find("OnInviteClicked").SetParent(board.inviteButton.transform, false);
		board.inviteMessage = Add<UILabel>("inviteMessage", board.inviteButton.transform);
		board.errorMessage = Add<UIWidgetHelper>("Error", board.transform);
		Add<UILabel>("errorLabel", board.errorMessage.transform).text = "Your friends' scores could not be loaded.";
	}

	/// A friend row: tapping it sends OnPlayerClicked(row) to the list.
	static void FriendRow(GameObject go, GameObject list)
	{
		UserRow(go);
		UIButtonMessage message = go.GetComponent<UIButtonMessage>();
		message.target = list;
		message.functionName = "OnPlayerClicked";
	}

	static void ScoreRow(GameObject go)
	{
		GUIUserDescription row = go.AddComponent<GUIUserDescription>();
		row.userLabel = Child<UILabel>(go.transform, "userLabel");
		row.scoreLabel = Child<UILabel>(go.transform, "scoreLabel");
		row.portrait = Child<UITextureHelper>(go.transform, "portrait");
		row.backgroundDark = Child<UISprite>(go.transform, "backgroundDark");
		row.backgroundLight = Child<UISprite>(go.transform, "backgroundLight");
	}

	/// The search box: its submit runs the list's onAF.
	static UIInput SearchInput(GameObject group, GameObject list)
	{
		UIInput input = Add<UIInput>("searchInput", group.transform);
		input.label = Child<UILabel>(input, "Label");
		input.eventReceiver = list;
		input.functionName = "onAF";
		return input;
	}
}
