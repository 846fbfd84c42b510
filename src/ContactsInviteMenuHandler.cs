/*
 * Menu handler for inviting Facebook friends. Awake registers with the view and hides the
 * GameObject, and Activate and Deactivate toggle both the GameObject and the view. LoadUsers
 * attaches a FacebookFetchFriendsService whose callbacks filter, sort and hand the view its two
 * friend lists. loadingFriends blocks a second fetch and reaches the view through RefreshView.
 * Choosing a friend opens the power-ups menu with a callback that sets up and starts the invite
 * game.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class ContactsInviteMenuHandler : MonoBehaviour, IMenuHandler {
    public ContactsInviteMenuView view;
	/// <summary>
	/// Ids removed from the with-app list before it is shown; when null, no filtering happens.
	/// </summary>
	public List<ulong> IgnoredFacebookIds;

	private string currentErrorMessage;
	private List<FacebookUser> friendsWithApp;
	private List<FacebookUser> friendsWithoutApp;
	private bool loadingFriends;
	private bool startingGame;

    public bool ShowBanners
    {
        get
        {
            return false;
        }
    }

    public bool CanUseBackButton {
		get {
			return true;
		}
	}
    
    public bool AddToMenuStack {
        get {
            return true;
        }
    }

    private void Awake ()
    {
        view.SetHandler(this);
        gameObject.SetActive(false);
    }
    
    public void Activate ()
    {
        gameObject.SetActive(true);
		currentErrorMessage = null;
		startingGame = false;
        view.Show();
    }
    
    public void Deactivate ()
    {
		gameObject.SetActive(false);
		// Clearing the flag here lets LoadUsers start a fresh fetch after the menu reopens, even
		// if an earlier fetch has not called back.
		loadingFriends = false;
		startingGame = false;
        view.Hide();
    }

	public void GoBack() {
		MenuManager.Instance.OpenGameList();
	}

	public void LoadUsers() {
		if (loadingFriends) {
			return;
		}

		currentErrorMessage = null;
		// Each call attaches another service component to this GameObject.
		FacebookFetchFriendsService service = gameObject.AddComponent<FacebookFetchFriendsService>();
		service.FetchedFriends += FetchedFriends;
		service.FailedWithError += FetchFriendsFailedWithError;
		// Set before FetchFriends so a callback that arrives during the call clears the flag
		// instead of being overwritten afterwards.
		loadingFriends = true;
		service.FetchFriends();
		RefreshView();
	}

	public void SelectedUser (FacebookUser fbUser) {
		// Create game with local
		BSUser user = BSUser.PartialUser(null, fbUser.FacebookName, null, fbUser.FacebookId);
		// The callback holds the game start: it resets GameState for an invite against this user,
		// runs the HUD play step and tells MenuManager the game is starting.
		MenuManager.Instance.OpenPowerUpsMenu (true, () => {
			GameState.ResetForInvite(user);
			GameHud.GetInstance.DoPlayButtonStuff();
			MenuManager.Instance.GameStarting();
		}, null);
	}

	public void OpenFacebookInviteMenu() {
		SocialManager.instance.DoFacebookInvite(null);
	}

	public void OpenAllUsers() {
		MenuManager.Instance.OpenAllUsersInviteList();
	}

	private bool UserHasApp(FacebookUser fbUser) {
		if (friendsWithApp != null) {
			return friendsWithApp.Contains(fbUser);
		} else {
			return false;
		}
	}

	private void RefreshView() {
		view.UpdateState(loadingFriends, currentErrorMessage);
	}

	private List<FacebookUser> FilterFriends(List<FacebookUser> friends) {
		// Returns the same list instance when nothing is ignored and a new list otherwise;
		// Contains is a linear scan for each friend.
		if (IgnoredFacebookIds == null) {
			return friends;
		}

		List<FacebookUser> filteredFriends = new List<FacebookUser>();
		foreach (FacebookUser fbUser in friends) {
			if (!IgnoredFacebookIds.Contains(fbUser.FacebookId)) {
				filteredFriends.Add(fbUser);
			}
		}
		return filteredFriends;
	}

	private void FetchedFriends(List<FacebookUser> withApp, List<FacebookUser> withoutApp, FacebookLocalUser localUser) {
		// Only the with-app list passes through the ignore filter.
		friendsWithApp = FilterFriends(withApp);
		friendsWithoutApp = withoutApp;

		// Both sorts run in place by name with culture-aware string comparison, so the without-app
		// list received from the service is itself reordered.
		friendsWithApp.Sort((FacebookUser x, FacebookUser y) => {
			return x.FacebookName.CompareTo(y.FacebookName);
		});

		friendsWithoutApp.Sort((FacebookUser x, FacebookUser y) => {
			return x.FacebookName.CompareTo(y.FacebookName);
		});

		view.SetFriendsWithApp(friendsWithApp);
		view.SetFriendsWithoutApp(friendsWithoutApp);
		loadingFriends = false;
		RefreshView();
	}

	private void FetchFriendsFailedWithError(string error) {
		loadingFriends = false;
		RefreshView();
		Debug.LogError("Failed to load friends: " + error);
	}
}
