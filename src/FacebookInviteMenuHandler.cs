/*
 * Shows the player's Facebook friends, split into those with and without the app, and lets the
 * player either invite a friend or start a game against one. Activate first shows whatever lists
 * are cached from the last fetch, then LoadUsers attaches a new fetch service whose callbacks
 * store filtered, name-sorted lists or an error message. The loadingFriends flag blocks a second
 * fetch while one is running. RefreshView pushes that flag and the error to the view after each
 * change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookInviteMenuHandler : MonoBehaviour, IMenuHandler
{
	public bool cameFromLeaderboards = false;

	public FacebookInviteMenuView view;
	public List<ulong> IgnoredFacebookIds;
	private string currentErrorMessage;
	private List<FacebookUser> friendsWithApp;
	private List<FacebookUser> friendsWithoutApp;
	private bool loadingFriends;
	private bool startingGame;

	public bool ShowBanners
	{
		get { return false; }
	}

	public bool CanUseBackButton
	{
		get { return true; }
	}

	public bool AddToMenuStack
	{
		get { return true; }
	}

	private void Awake()
	{
		view.SetHandler(this);
		gameObject.SetActive(false);
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		currentErrorMessage = null;
		startingGame = false;

		view.SetFriendsWithApp(friendsWithApp);
		view.SetFriendsWithoutApp(friendsWithoutApp);
		view.Show();

		LoadUsers();
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
		loadingFriends = false;
		startingGame = false;

		view.Hide();
	}

	public void GoBack()
	{
		MenuManager.Instance.OpenGameList();
	}

	public void LoadUsers()
	{
		// Deactivate clears this flag, so a fetch still running when the menu closes does not
		// block a new one when the menu reopens.
		if (loadingFriends)
		{
			return;
		}

		currentErrorMessage = null;

		// Each load adds a new service component to this object and learns the outcome through the
		// two events wired below.
		FacebookFetchFriendsService fetchFriendsService = gameObject.AddComponent<FacebookFetchFriendsService>();
		fetchFriendsService.FetchedFriends += FetchedFriends;
		fetchFriendsService.FailedWithError += FetchFriendsFailedWithError;

		loadingFriends = true;
		fetchFriendsService.FetchFriends();

		RefreshView();
	}

	public void SelectedUser(FacebookUser fbUser)
	{
		Debug.Log("[RONAN] Selected user: " + fbUser);

		// A friend with an invite token gets an app invite. For one without, a partial user is
		// built from the Facebook name and id, and the game is started from the power-ups menu's
		// callback.
		if (fbUser.FacebookInviteToken != null)
		{
			SocialManager.instance.DoFacebookInvite (fbUser.FacebookInviteToken);
		}
		else
		{
			BSUser user = BSUser.PartialUser(null, fbUser.FacebookName, null, fbUser.FacebookId);
			MenuManager.Instance.OpenPowerUpsMenu(true, () => {
				GameState.ResetForInvite(user);
				GameHud.GetInstance.DoPlayButtonStuff();
				MenuManager.Instance.GameStarting();
			});
		}
	}

	public void OpenFacebookInviteMenu()
	{
		SocialManager.instance.DoFacebookInvite (null);
	}

	public void OpenAllUsers()
	{
		MenuManager.Instance.OpenAllUsersInviteList();
	}

	private bool UserHasApp(FacebookUser fbUser)
	{
		if (friendsWithApp != null)
		{
			return friendsWithApp.Contains(fbUser);
		}

		return false;
	}

	private void RefreshView()
	{
		view.UpdateState(loadingFriends, currentErrorMessage);
	}

	private List<FacebookUser> FilterFriends(List<FacebookUser> friends)
	{
		// With no ignore list the input list itself is returned, not a copy. Otherwise friends
		// whose id is in IgnoredFacebookIds are dropped; for example, ignored ids [5] over friends
		// 3, 5, 7 leave 3 and 7.
		if (IgnoredFacebookIds == null)
		{
			return friends;
		}

		List<FacebookUser> result = new List<FacebookUser>();
		foreach (FacebookUser friend in friends)
		{
			if (!IgnoredFacebookIds.Contains(friend.FacebookId))
			{
				result.Add(friend);
			}
		}
		return result;
	}

	private void FetchedFriends(List<FacebookUser> withApp, List<FacebookUser> withoutApp, FacebookLocalUser localUser)
	{
		friendsWithApp = FilterFriends(withApp);
		// Only the friends with the app are filtered against the ignore list; both lists are then
		// sorted in place by name.
		friendsWithoutApp = withoutApp;

		System.Comparison<FacebookUser> sortFunc = delegate(FacebookUser x, FacebookUser y) {
			return x.FacebookName.CompareTo(y.FacebookName);
		};

		friendsWithApp.Sort(sortFunc);
		friendsWithoutApp.Sort(sortFunc);

		view.SetFriendsWithApp(friendsWithApp);
		view.SetFriendsWithoutApp(friendsWithoutApp);

		loadingFriends = false;
		RefreshView();

		Debug.LogError("Number of friends with app is " + friendsWithApp.Count);
		Debug.LogError("Number of friends without app is " + friendsWithoutApp.Count);
	}

	private void FetchFriendsFailedWithError(string error)
	{
		// The error text is logged and shown by the view.
		loadingFriends = false;
		currentErrorMessage = error;
		RefreshView();

		Debug.LogError("Failed to load friends: " + error);
	}
}
