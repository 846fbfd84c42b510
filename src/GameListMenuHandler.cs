/*
 * Drives the main list of multiplayer games. Activate either shows a not-connected message, runs
 * pull messaging (whose callback reopens the list), or loads games. LoadGames subscribes to the
 * static get-games events and asks the game manager to fetch; for Facebook users it also waits up
 * to two seconds for the friends manager to finish updating. Results are split into your-turn,
 * their-turn and game-over lists plus suggested friends, and every state change goes through
 * RefreshView. Games with a negative turn are hidden and deleted one by one in the background, and
 * Deactivate unsubscribes, stops this object's coroutines and blanks the view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class GameListMenuView : UIPanelHelper
{
	public abstract void SetHandler(GameListMenuHandler handler);

	public abstract void UpdateState(bool loading, bool loggedIn, string errorMessage,
	                                 GameListMenuHandler.GameList gameList);

	public abstract void ToggleNotConnectedMessage(bool toggle);
}

public class GameListMenuHandler : MonoBehaviour, IMenuHandler
{
	public GameListMenuView view;

	private string currentErrorMessage;
	private List<BSGame> currentGames;

	private const float FACEBOOK_TIMEOUT = 2.0f; // Give up on Facebook after 2 seconds

	/// <summary>
	/// While this is true, BuildGameList returns an empty list and RefreshView reports loading.
	/// </summary>
	private bool waitingOnFacebook;
	private bool currentlyShowing;
	private bool runPullMessageNextActivate;
	/// <summary>
	/// Starts false and becomes true either 15 seconds after an activation or at once on
	/// Deactivate; nothing here sets it back to false, and ShowBanners reads it.
	/// </summary>
	private bool bannersEnabled;
	/// <summary>
	/// Set when an activation found no network; the next connected activation clears the get-games
	/// service before loading.
	/// </summary>
	private bool networkWasUnreachable;

	public bool ShowBanners
	{
		get { return bannersEnabled; }
	}

	public bool CanUseBackButton
	{
		get { return false; }
	}

	public bool AddToMenuStack
	{
		get { return true; }
	}

	private void Awake()
	{
		view.SetHandler(this);
		gameObject.SetActive(false);
		// Pull messaging runs on the first activation; after that it runs again only when
		// OnResumeLaunch requests it.
		runPullMessageNextActivate = true;
	}

	private IEnumerator EnableAdsAfterDelay()
	{
		// Deactivate's StopAllCoroutines cancels this wait, but Deactivate also turns banners on
		// itself.
		yield return new WaitForSeconds(15);

		bannersEnabled = true;
		MenuManager.Instance.UpdateBanners();
	}

	private IEnumerator OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			if (currentlyShowing)
			{
				// Because of Facebook's platform, when we log in, the app gets paused and
				// resumed during the login process. This means that if we reload the games
				// here then we will be double-loading if we log in. So instead, we just wait
				//  a couple frames (to allow login to happen if needed) and then reload:
				for (int i = 0; i < 3; i += 1)
				{
					yield return null;
				}

				// In case something else got them back to the login menu in the meantime:
				if (currentlyShowing && gameObject.activeSelf)
				{
					if (!paused) { // just in case someone logged out at the last second
						LoadGames(false);
					}
				}
			}
		}
	}

	private void OnDestroy()
	{
	}

	private void OnResumeLaunch()
	{
		// If we're showing the list then just pull messaging straight
		// away:
		if (currentlyShowing)
		{
			RunPullMessaging();
		}
		else
		{
			// When the list is hidden, this flag makes the next Activate run pull messaging
			// instead of loading games.
			runPullMessageNextActivate = true;
		}
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		currentlyShowing = true;
		currentGames = null;
		currentErrorMessage = null;

		view.Show();

		// With no network, the not-connected message is shown, the scroll panel is reset and the
		// load screen hidden; no load is started.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			networkWasUnreachable = true;
			view.ToggleNotConnectedMessage(true);
			view.GetComponent<GuiMainMenu>().ScrollListPanel.GetComponent<UIDraggablePanel>().ResetPosition();
			GameHud.GetInstance.HideLoadScreen();
		}
		else 
		{
			if (networkWasUnreachable)
			{
				RenmeNixManager.Instance.ClearGetGamesService();
			}

			view.ToggleNotConnectedMessage(false);

			// Pull messaging takes the place of a load here; its callback reopens the game list,
			// and the flag is already cleared by then.
			if (runPullMessageNextActivate)
			{
				RunPullMessaging();
			}
			else
			{
				// Load games:
				LoadGames(false);
			}

			networkWasUnreachable = false;
		}

		if (!bannersEnabled)
		{
			StartCoroutine(EnableAdsAfterDelay());
		}
	}

	public void Deactivate()
	{
		// Banners are switched on when leaving, so later activations skip the 15-second delay.
		bannersEnabled = true;

		gameObject.SetActive(false);
		currentlyShowing = false;
		// Unsubscribing and stopping coroutines before the view is blanked keeps a late get-games
		// result or the Facebook wait from repainting the hidden list.
		UnobserveGetGamesService();
		waitingOnFacebook = false;
		StopAllCoroutines();
		UpdateViewOnDeactive();
		view.Hide();
	}

	private void RunPullMessaging()
	{
		runPullMessageNextActivate = false;
		MenuManager.Instance.ShowPullMessage(delegate {
			MenuManager.Instance.OpenGameList();
		});
	}

	public void UserRequestedRefresh()
	{
		LoadGames(true);
	}

	private void LoadGames(bool userRequested)
	{
		// Without a user manager nothing happens; when logged out, the view is set to not loading,
		// not logged in and no games.
		if (BSUserManager.Instance == null)
		{
			return;
		}

		if (!BSUserManager.Instance.LoggedIn)
		{
			view.UpdateState(false, false, null, null);
			return;
		}

		currentErrorMessage = null;
		currentGames = null;

		BSUser user = BSUserManager.Instance.CurrentUser;
		// Subscribing happens before the fetch, and Observe unsubscribes first, so repeated loads
		// leave one handler per event.
		ObserveGetGamesService();
		RenmeNixManager.Instance.GetGames(userRequested);
		// This reset is undone at once for Facebook users: StartCoroutine runs WaitOnFacebook up
		// to its first yield, which sets the flag, so RefreshView below already reports loading.
		waitingOnFacebook = false;
		if (user.IsFacebookUser())
		{
			StartCoroutine(WaitOnFacebook());
		}
		RefreshView();
	}

	public void Logout()
	{
		BSUserManager.Instance.Logout();
	}

	public void NewGame()
	{
		MenuManager.Instance.OpenInviteList(new List<String>(), new List<UInt64>());
	}

	public void GameSelected(BSGame game)
	{
		LaunchGame(game);
	}

	public void NotifyGame(BSGame game)
	{
		BSNotifyGameService service = gameObject.AddComponent<BSNotifyGameService>();
		service.NotifyGame(BSUserManager.Instance.CurrentUser, game);
	}

	public void DeleteGame(BSGame game)
	{
		string title = "Confirm";
		string message = null;

		if (game.IsGameOver())
		{
			message = "Are you sure you wish to remove this game?";
		}
		else
		{
			message = "Are you sure you wish to forfeit this game?";
		}

		// On yes, the game is finished through the menu manager and the list is reopened; on no,
		// nothing happens.
		GameHud.GetInstance.dialog.ShowYesNo(title, message, string.Empty, string.Empty, delegate {
			MenuManager.Instance.FinishGame(game, null, false, delegate {
				MenuManager.Instance.OpenGameList();
			});
		}, delegate {});
	}

	public void UserSelected(FacebookUser user)
	{
		MenuManager.Instance.StartInvite(user);
	}

	private void LaunchGame(BSGame game)
	{
		MenuManager.Instance.LoadGame(game);
	}

	/// <summary>
	/// Matches by FacebookId, and returns false whenever the friends manager has no friends with
	/// the app.
	/// </summary>
	private bool FacebookFriendHasApp(FacebookUser user)
	{
		FacebookFriendsManager friendsManager = MenuManager.Instance.fbFriendsManager;
		if (friendsManager.HasFriendsWithApp)
		{
			FacebookUser app_friend = friendsManager.FriendsWithApp.Find(delegate (FacebookUser friend) {
				return user.FacebookId == friend.FacebookId;
			});
			if (app_friend != null)
			{
				return true;
			}
		}

		return false;
	}

	public enum SuggestedUsersType
	{
		None = 0,
		NewGame = 1,
		Invite = 2
	}

	private GameList BuildGameList()
	{
		// While the games are unloaded or the Facebook wait runs, an empty list is shown instead
		// of a partial one.
		if (currentGames == null ||
		    waitingOnFacebook)
		{
			return new GameList();
		}

		var yourTurnGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.YourTurn);
		var theirTurnGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.TheirTurn);
		var gameOverGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.GameOver);

		yourTurnGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
		theirTurnGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
		gameOverGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);

		List<FacebookUser> suggestedUsers = null;
		SuggestedUsersType suggestedUserType = SuggestedUsersType.None;
		
		bool foundSuggestedUsers = false;
		// Suggestions come only for Facebook logins. A true favorFriendsWithApp maps to Invite,
		// and otherwise to NewGame.
		if (MenuManager.Instance.CurrentLoginType == MenuManager.LoginType.Facebook)
		{
			FacebookFriendsManager friendsManager = MenuManager.Instance.fbFriendsManager;
				
			bool favorFriendsWithApp = false;
			foundSuggestedUsers = friendsManager.GetSuggestedGames(currentGames, out suggestedUsers, out favorFriendsWithApp);
			if (foundSuggestedUsers)
			{
				suggestedUserType = favorFriendsWithApp ? SuggestedUsersType.Invite : SuggestedUsersType.NewGame;
			}
		}
		
		// Without suggestions the list is empty, not null, so the view and ToString can iterate
		// it.
		if (!foundSuggestedUsers)
		{
			suggestedUsers = new List<FacebookUser>();
			suggestedUserType = SuggestedUsersType.None;
		}

		return new GameList(yourTurnGames, theirTurnGames, gameOverGames, suggestedUsers, suggestedUserType);
	}

	/// <summary>
	/// A snapshot handed to the view. The parameterless constructor gives all-empty lists with type
	/// None, which is used while loading and on deactivate.
	/// </summary>
	public class GameList
	{
		private List<BSGame> yourTurnGames;
		private List<BSGame> theirTurnGames;
		private List<BSGame> gameOverGames;
		private List<FacebookUser> suggestedUsers;
		private SuggestedUsersType suggestedUsersType;

		public GameList()
		{
			yourTurnGames = new List<BSGame>();
			theirTurnGames = new List<BSGame>();
			gameOverGames = new List<BSGame>();
			suggestedUsers = new List<FacebookUser>();
			suggestedUsersType = SuggestedUsersType.None;
		}

		public GameList(List<BSGame> yourTurnGames, List<BSGame> theirTurnGames, List<BSGame> gameOverGames,
		                List<FacebookUser> suggestedUsers, SuggestedUsersType suggestedUsersType)
		{
			this.yourTurnGames = yourTurnGames;
			this.theirTurnGames = theirTurnGames;
			this.gameOverGames = gameOverGames;
			this.suggestedUsers = suggestedUsers;
			this.suggestedUsersType = suggestedUsersType;
		}

		public List<BSGame> YourTurnGames
		{
			get { return yourTurnGames; }
		}

		public List<BSGame> TheirTurnGames
		{
			get { return theirTurnGames; }
		}

		public List<BSGame> GameOverGames
		{
			get { return gameOverGames; }
		}

		public List<FacebookUser> SuggestedUsers
		{
			get { return suggestedUsers; }
		}

		public SuggestedUsersType SuggestedUsersType
		{
			get { return suggestedUsersType; }
		}

		public override string ToString ()
		{
			string result = "";
			result += "[GameListMenuHandler.GameList: \n";

			result += "yourTurnGames:\n";
			foreach (BSGame game in yourTurnGames)
			{
				result += "    " + game.ToString() + "\n";
			}

			result += "theirTurnGames:\n";
			foreach (BSGame game in theirTurnGames)
			{
				result += "    " + game.ToString() + "\n";
			}

			result += "suggestedUsers (" + suggestedUsersType + ":\n";
			foreach (FacebookUser user in suggestedUsers)
			{
				result += "    " + user.ToString() + "\n";
			}

			result += "]";

			return result;
		}
	}

	private void RefreshView()
	{
		// Loading shows while the game manager is loading or the Facebook wait is running.
		view.UpdateState(RenmeNixManager.Instance.IsLoading || waitingOnFacebook,
		                 BSUserManager.Instance.LoggedIn,
		                 currentErrorMessage,
		                 BuildGameList());
	}

	private void UpdateViewOnDeactive()
	{
		view.UpdateState(false, BSUserManager.Instance.LoggedIn, null, new GameList());
	}

	private IEnumerator WaitOnFacebook()
	{
		waitingOnFacebook = true;

		FacebookFriendsManager fbFriendsManager = MenuManager.Instance.fbFriendsManager;
		float startTime = Time.realtimeSinceStartup;
		// Checks once per frame until the friends manager stops updating or two real-time seconds
		// pass, whichever comes first; the list is then rebuilt with suggestions.
		while (Time.realtimeSinceStartup - startTime < FACEBOOK_TIMEOUT && fbFriendsManager.IsUpdating)
		{
			yield return null;
		}
		
		waitingOnFacebook = false;

		RefreshView();
	}

	private void ObserveGetGamesService()
	{
		UnobserveGetGamesService();
		RenmeNixManager.OnGetGamesSuccess += GetGamesSuccess;
		RenmeNixManager.OnGetGamesFailure += GetGamesFailure;
	}

	private void UnobserveGetGamesService()
	{
		RenmeNixManager.OnGetGamesSuccess -= GetGamesSuccess;
		RenmeNixManager.OnGetGamesFailure -= GetGamesFailure;
	}

	private void GetGamesSuccess(List<BSGame> games)
	{
		if (games != null)
		{
			// Games with a negative Turn are dropped from the shown list and deleted in the
			// background; for example, turns 3, -1, 0 keep 3 and 0 and delete the -1 game. The
			// deletion runs on ServiceGameObject's script, so this handler's StopAllCoroutines
			// does not stop it.
			var removeGames = games.FindAll(game => game.Turn < 0);
			ServiceGameObject.Script.StartCoroutine(RemoveGamesLoop(removeGames));
			
			games = games.FindAll(game => game.Turn >= 0);
		}

		// A null result leaves currentGames null, so the list stays empty.
		currentGames = games;
		RefreshView();
	}
	
	static IEnumerator RemoveGamesLoop(List<BSGame> games)
	{
		// Deletes one game at a time, waiting for each service's success or failure event, and
		// stops at the first failure or once no user is logged in.
		foreach (BSGame g in games)
		{
			if (BSUserManager.Instance.CurrentUser == null)
			{
				break;
			}
			
			var deleteGameService = ServiceGameObject.GameObject.AddComponent<BSDeleteGameService>();
			
			// Null means the deletion is still pending; true or false records which event fired.
			bool? finished = null;
			deleteGameService.OnDeleteGameSuccess += uuid => finished = true;
			deleteGameService.OnDeleteGameFailure += error => finished = false;
			deleteGameService.DeleteGame(BSUserManager.Instance.CurrentUser, g);
			
			while (!finished.HasValue)
			{
				yield return null;
			}

			if (!finished.Value)
			{
				break;
			}
		}
	}

	private void GetGamesFailure(BSError error)
	{
		Debug.Log("Unable to load games: " + error);
		// The error message goes to the view for every failure; code 500 also shows a generic
		// dialog.
		currentErrorMessage = error.Message;
		currentGames = null;

		if (error.ErrorCode == 500) {
			GameHud.GetInstance.dialog.ShowOk ("Oops", "There was an unknown error. Please try again in a few moments.", string.Empty, delegate {
			});
		}

		RefreshView();
	}
}
