/*
 * Fetches Facebook friends through a FacebookFetchFriendsService component and keeps the lists and
 * the local user for other code to read. After each successful fetch, it checks friends with the
 * app against a comma-joined id cache in KeychainPrefs and reports the first unseen one to
 * MenuManager. It then submits the cached ids to the server until a submit succeeds, and pushes
 * name or email changes to the logged-in server user. The service field stays set from
 * UpdateFriends until either callback clears it, and IsUpdating reports exactly that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FacebookFriendsManager : MonoBehaviour {
	private FacebookFetchFriendsService service;
	private List<FacebookUser> friendsWithApp;
	private List<FacebookUser> friendsWithoutApp;
	private FacebookLocalUser localUser;

	/// <summary>
	/// Keychain keys for the comma-joined cached ids, the first-launch flag (0 until the first
	/// successful fetch, then 1) and the submitted flag (1 after a server submit succeeds).
	/// </summary>
	private string FRIENDS_CACHE_KEY = "FrIndsCache";
	private string FRIENDS_CACHE_FIRST_LAUNCH_KEY = "FrndsCacheFstLaunch";
	private string FRIENDS_SUBMITTED_KEY = "FrIndsSBMted";

	public bool IsUpdating {
		get {
			return service != null;
		}
	}

	public List<FacebookUser> FriendsWithApp {
		get {
			return friendsWithApp;
		}
	}

	public List<FacebookUser> FriendsWithoutApp {
		get {
			return friendsWithoutApp;
		}
	}

	public FacebookLocalUser LocalUser {
		get {
			return localUser;
		}
	}

	public bool HasFriendsWithApp {
		get {
			return friendsWithApp != null && friendsWithApp.Count > 0;
		}
	}

	public bool HasFriendsWithoutApp {
		get {
			return friendsWithoutApp != null && friendsWithoutApp.Count > 0;
		}
	}

	/// <summary>
	/// Each call adds a new service component; IsUpdating turns false when any fetch calls back,
	/// because both callbacks null the field.
	/// </summary>
	public void UpdateFriends() {
		service = gameObject.AddComponent<FacebookFetchFriendsService>();
		service.FetchedFriends += FetchedFriendsSuccess;
		service.FailedWithError += FetchedFriendsFailure;
		service.FetchFriends();
	}

	/// <summary>
	/// After this, the Has* properties report false and UserHasApp returns false for every id.
	/// </summary>
	public void Reset() {
		friendsWithApp = null;
		friendsWithoutApp = null;
		localUser = null;
	}

	public bool UserHasApp(ulong fbId) {
		if (friendsWithApp != null) {
			FacebookUser matchingUser = friendsWithApp.Find((FacebookUser fbUser) => { return fbUser.FacebookId == fbId; });
			return matchingUser != null;
		} else {
			// Facebook friend list failed to load
			return false;
		}
	}

	/// <summary>
	/// Returns false with null users when there are no friends, or when any game is this player's
	/// turn and not over. Otherwise opponents in current games are left out, and up to three random
	/// friends with the app are returned with isInvite false. Only when none of those remain are up
	/// to three friends without the app returned with isInvite true. Example: five friends with the
	/// app, two of them current opponents, gives the other three in random order.
	/// </summary>
	public bool GetSuggestedGames(List<BSGame> currentGames, out List<FacebookUser> users, out bool isInvite) {
		if (!HasFriendsWithApp && !HasFriendsWithoutApp) {
			users = null;
			isInvite = false;
			return false;
		}
		
		List<ulong> omittedIds = new List<ulong>();
		foreach (BSGame g in currentGames) {
			if (g.IsMyTurn() && !g.IsGameOver()) {
				users = null;
				isInvite = false;
				return false;
			} else {
				if (g.OtherUserId != null)
					omittedIds.Add(g.OtherUserId.Value);
			}
		}
		
		List<FacebookUser> usersWithApp = new List<FacebookUser>();
		List<FacebookUser> usersWithoutApp = new List<FacebookUser>();
		
		if (HasFriendsWithApp) {
			foreach (FacebookUser friend in friendsWithApp) {
				if (!omittedIds.Contains(friend.FacebookId)) {
					usersWithApp.Add(friend);
				}
			}
		}
		if (HasFriendsWithoutApp) {
			foreach (FacebookUser friend in friendsWithoutApp) {
				if (!omittedIds.Contains(friend.FacebookId)) {
					usersWithoutApp.Add(friend);
				}
			}
		}
		
		if (usersWithApp.Count > 0) {
			users = GetRandomUsers(usersWithApp, 3);
			isInvite = false;
			return true;
		}
		
		if (usersWithoutApp.Count > 0) {
			users = GetRandomUsers(usersWithoutApp, 3);
			isInvite = true;
			return true;
		}
		
		users = null;
		isInvite = false;
		return false;
	}

	/// <summary>
	/// Shuffles a copy with Fisher–Yates, so the caller's list keeps its order, then drops entries
	/// from the end until at most count remain; a shorter list comes back whole.
	/// </summary>
	private List<FacebookUser> GetRandomUsers(List<FacebookUser> users, int count) {
		List<FacebookUser> randomUsers = new List<FacebookUser>(users);
		
		System.Random rng = new System.Random();
		int n = randomUsers.Count;
		while (n > 1) {
			n--;
			int k = rng.Next(n + 1);
			FacebookUser value = randomUsers[k];
			randomUsers[k] = randomUsers[n];
			randomUsers[n] = value;
		}
		
		while (randomUsers.Count > count) {
			randomUsers.RemoveAt(randomUsers.Count - 1);
		}
		return randomUsers;
	}

	/// <summary>
	/// The stored lists are the service's own instances; the new-friend check runs before service
	/// is cleared, and the profile sync runs last.
	/// </summary>
	private void FetchedFriendsSuccess(List<FacebookUser> friendsWithApp, List<FacebookUser> friendsWithoutApp, FacebookLocalUser localUser) {
		Debug.LogError("Found " + friendsWithApp.Count + " friends with app and " + friendsWithoutApp.Count + " friends without");
		this.friendsWithApp = friendsWithApp;
		this.friendsWithoutApp = friendsWithoutApp;
		this.localUser = localUser;

		FacebookUser newFriend = GetNewFoundFriend(friendsWithApp);
		if (newFriend != null) {
			MenuManager.Instance.FoundNewFriend(newFriend);
		}

		service = null;
		SyncCurrentUser();
	}

	/// <summary>
	/// Returns at most one new friend per fetch. On the first launch it caches every with-app id,
	/// sets the flag and submits. On later launches it resubmits if no submit has succeeded yet,
	/// then saves and returns the first with-app friend missing from the cache. Example: with cache
	/// "1,2" and friends 1,2,3,4 it returns 3 and saves "1,2,3"; the next fetch returns 4.
	/// </summary>
	private FacebookUser GetNewFoundFriend(List<FacebookUser> friendsWithAppList) {
		List<string> cachedFriendIdsList = new List<string>();
		bool isFirstLaunch = (KeychainPrefs.GetInt(FRIENDS_CACHE_FIRST_LAUNCH_KEY, 0) == 0);
		if (!isFirstLaunch) {
			// Implement logic for finding a new friend
			Debug.Log("FacebookFriendsManager - not first launch, look for new friend");
			string idsString = KeychainPrefs.GetString(FRIENDS_CACHE_KEY, string.Empty);
			// RemoveEmptyEntries makes an empty stored string yield an empty cache rather than one
			// blank id.
			string[] cachedIds = idsString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			cachedFriendIdsList.AddRange(cachedIds);

			bool friendsSubmitted = (KeychainPrefs.GetInt(FRIENDS_SUBMITTED_KEY, 0) == 1);
			if (!friendsSubmitted) {
				SubmitFriends(cachedFriendIdsList);
			}

			foreach (FacebookUser friend in friendsWithAppList) {
				if (!cachedFriendIdsList.Contains(friend.FacebookId.ToString())) {
					Debug.Log("FacebookFriendsManager - found a new friend to play with!");
					cachedFriendIdsList.Add(friend.FacebookId.ToString());
					KeychainPrefs.SetString(FRIENDS_CACHE_KEY, string.Join(",", cachedFriendIdsList.ToArray()));
					return friend;
				}
			} 
			Debug.Log("FacebookFriendsManager - Didn't find a new friend to play with :(");
		} else {
			Debug.Log("FacebookFriendsManager - is first launch, save all friends to cache");
			
			foreach (FacebookUser friend in friendsWithAppList) {
				cachedFriendIdsList.Add(friend.FacebookId.ToString());
			}
			
			KeychainPrefs.SetString(FRIENDS_CACHE_KEY, string.Join(",", cachedFriendIdsList.ToArray()));
			KeychainPrefs.SetInt(FRIENDS_CACHE_FIRST_LAUNCH_KEY, 1);

			// Submit friends to server
			SubmitFriends(cachedFriendIdsList);
		}

		return null;
	}

	/// <summary>
	/// With no logged-in user this schedules one delayed retry; with one, it attaches a submit
	/// service whose success sets the submitted flag.
	/// </summary>
	private void SubmitFriends(List<string> friendIds) {
		if (BSUserManager.Instance.CurrentUser == null) {
			Debug.Log("FacebookFriendsManager - can't submit friends to server, bsuser not yet logged in");
			StartCoroutine(RetrySubmit(friendIds));
		} else {
			Debug.Log("FacebookFriendsManager - attempt to submit friends to server");
			BSSubmitFriendsService submitFriends = gameObject.AddComponent<BSSubmitFriendsService>();
			submitFriends.OnNotifySubmitSuccess += FriendSubmitSucceeded;
			submitFriends.OnNotifySubmitFailure += FriendSubmitFailed;
			submitFriends.SubmitFriends(BSUserManager.Instance.CurrentUser, friendIds);
		}
	}

	/// <summary>
	/// Retries once, after five seconds, and only if a user is logged in by then; otherwise the ids
	/// wait for a later fetch to submit them.
	/// </summary>
	private System.Collections.IEnumerator RetrySubmit(List<string> friendIds) {
		yield return new WaitForSeconds(5);
		if (BSUserManager.Instance.CurrentUser != null) {
			SubmitFriends(friendIds);
		}
	}

	private void FriendSubmitSucceeded() {
		Debug.Log("FacebookFriendsManager - Succeeded submitting friends!");
		KeychainPrefs.SetInt(FRIENDS_SUBMITTED_KEY, 1);
	}

	/// <summary>
	/// Failure leaves the submitted flag at 0, so the next successful fetch submits again.
	/// </summary>
	private void FriendSubmitFailed(BSError err) {
		Debug.Log("FacebookFriendsManager - Failed to submit friends");
	}

	private void FetchedFriendsFailure(string error) {
		Debug.Log("Failed to fetch friends: " + error);
		service = null;
	}

	/*
	 * If the user's name, email, or userUniq differs from their facebook details, we should update
	 * their profile with the server.
	 */
	private void SyncCurrentUser() {
		FacebookLocalUser fbUser = localUser;
		BSUser user = BSUserManager.Instance.CurrentUser;

		if (user == null || fbUser == null) {
			return;
		}

		// Runs only when the server user's id equals the Facebook id, and newInfo gets only the
		// fields that differ.
		if (user.UserId == null || user.UserId.Value != fbUser.FacebookId) {
			return;
		}

		bool dataIsDirty = false;
		BSUserDetails newInfo = new BSUserDetails();
		if (user.Name != fbUser.FacebookName) {
			dataIsDirty = true;
			newInfo.Name = fbUser.FacebookName;
		}

		if (user.Email != fbUser.Email && !string.IsNullOrEmpty(fbUser.Email)) {
			dataIsDirty = true;
			newInfo.Email = fbUser.Email;
		}

		// The Facebook email serves as both Email and UserUniq, and an empty Facebook email never
		// overwrites either.
		if (user.UserUniq != fbUser.Email && !string.IsNullOrEmpty(fbUser.Email)) {
			dataIsDirty = true;
			newInfo.UserUniq = fbUser.Email;
		}

		if (dataIsDirty) {
			StartCoroutine(SendUserUpdate(user.Uuid, newInfo));
		}
	}

	private System.Collections.IEnumerator SendUserUpdate(string uuid, BSUserDetails details) {
		// Waits one frame before attaching the update service; success is ignored and failure is
		// only logged.
		yield return null;
		BSUpdateUserService updateUserService = gameObject.AddComponent<BSUpdateUserService>();
		updateUserService.OnUpdateUserSuccess += (BSUser updatedUser, string ignoreMe) => {
		};
		updateUserService.OnUpdateUserFailure += (BSError error) => {
			Debug.Log("Error updating user: " + error);
		};
		updateUserService.UpdateUser(uuid, details);
	}
}
