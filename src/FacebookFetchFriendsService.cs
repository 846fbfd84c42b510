/*
 * Fetches the signed-in Facebook user's friends who use the app, their invitable friends and the
 * user's own profile through three Graph API GET calls, then passes the parsed results to
 * FetchedFriends. FetchFriends resets a shared counter and three response fields, then starts all
 * three requests. Each callback stores its dictionary, checks its shape, increments
 * requestsCompleted and calls CheckFetchCompleted. Responses may arrive in any order, and
 * ProcessResponses parses them together only once the counter reaches three. An error or a bad
 * shape calls FailedWithError instead and leaves the counter short, so FetchedFriends is not
 * raised for that fetch.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookFetchFriendsService : MonoBehaviour {

	/// <summary>
	/// Both callbacks start as empty delegates, so they can be invoked without a null check when no
	/// listener is attached.
	/// </summary>
	public FetchedFriendsDelegate FetchedFriends = delegate(List<FacebookUser> friendsWithApp, List<FacebookUser> friendsWithoutApp, FacebookLocalUser localUser) { };
	public Action<string> FailedWithError = delegate(string error) { };

	// query string for fql request
	const string FQLQuery = "{ " +
                    // first query - custom name 'with_app'
							"\"with_app\" : " + "\"" +
                    // it's the 'with_app' query string, this retrieves all user friends who have app
                    "SELECT uid, first_name, last_name, pic_big " +
                    "FROM user " +
                    "WHERE is_app_user AND uid IN (SELECT uid2 FROM friend WHERE uid1 = me())" +
							"\"" + "," +
                    // second query - custom name 'without_app'
							"\"without_app\" : " + "\"" +
                    // it's the 'without_app' query string, this retrieves all user friends who don't have app
                    "SELECT uid, first_name, last_name, pic_big " +
                    "FROM user " +
                    "WHERE NOT is_app_user AND uid IN (SELECT uid2 FROM friend WHERE uid1 = me())" +
							"\"" + "," +
                    // third query - gets info about me
							"\"me\" : " + "\"" +
                    // it gets the details of the user
                    "SELECT uid, first_name, last_name, pic_big, email " +
                    "FROM user " +
                    "WHERE uid = me()" +
							// close the json brace
							"\" " + 
						"}";

    public void FetchFriends() {
		// The counter and stored responses are reset so each call to FetchFriends starts counting
		// from zero.
		this.requestsCompleted = 0;
		this.meObject = null;
		this.withObject = null;
		this.withoutObject = null;
		Debug.Log("FacebookFetchFriendsService - FetchFriends - call api to get friends with app");
		// Friends who use the app; limit=50 caps this single response, and only its data array is
		// read later.
		FB.API("me/friends?limit=50&fields=id,picture.width(100),name", HttpMethod.GET, delegate(IGraphResult r) {
				Debug.Log("FacebookFetchFriendsService - FetchFriends - with app request came back: " + r.RawResult);
				if (r.Error == null) {
					this.withObject = r.ResultDictionary;
					if (!this.ProcessFriends(this.withObject)) {
						FailedWithError("Failed to parse response");
					}else{
						this.requestsCompleted ++;
						CheckFetchCompleted();
					}
					
				}else{
					FailedWithError(r.Error);
				}
			}
		);
		Debug.Log("FacebookFetchFriendsService - FetchFriends - call api to get friends without app");
		// Friends who can be invited; these entries become the friendsWithoutApp list.
		FB.API("me/invitable_friends?limit=100&fields=id,picture.width(100),name", HttpMethod.GET, delegate(IGraphResult r) {
				Debug.Log("FacebookFetchFriendsService - FetchFriends - without app request came back: " + r.RawResult);
				if (r.Error == null) {
					this.withoutObject = r.ResultDictionary;
					if (!this.ProcessInvitableFriends(this.withoutObject)) {
						FailedWithError("Failed to parse fb invitable_friends response");
						Debug.Log("[FacebookFetchFriendsService] - failed to parse fb invitable_friends response");
					}else{
						this.requestsCompleted ++;
						CheckFetchCompleted();
					}
					
				}else{
					Debug.Log("[FacebookFetchFriendsService] - fb invitable_friends failed with error: " + r.Error);
					FailedWithError(r.Error);
				}
			}
		);
		Debug.Log("FacebookFetchFriendsService - FetchFriends - call api to get my details");
		// The user's own profile; email is requested because ParseLocalUser needs it to build a
		// local user.
		FB.API("me?fields=id,name,email,picture.width(100)", HttpMethod.GET, delegate(IGraphResult r) {
				Debug.Log("FacebookFetchFriendsService - FetchFriends - me request came back: " + r.RawResult);
				if (r.Error == null) {
					this.meObject = r.ResultDictionary;
					if (!this.ProcessMe(this.meObject)) {
						FailedWithError("Failed to parse fb me response");
						Debug.Log("[FacebookFetchFriendsService] - failed to parse fb me response");
					}else{
						this.requestsCompleted ++;
						CheckFetchCompleted();
					}
					
				}else{
					Debug.Log("[FacebookFetchFriendsService] - fb me failed with error: " + r.Error);
					FailedWithError(r.Error);
				}
			}
		);
    }
	
	/// <summary>
	/// Number of the three requests that returned a dictionary; FetchFriends resets it.
	/// </summary>
	int requestsCompleted;
	
	public void CheckFetchCompleted() {
		// Three matches the number of requests FetchFriends starts, and each successful callback
		// adds one.
		if (this.requestsCompleted >= 3) {
			UnityEngine.Debug.LogError("Checking friends request completed - FINISHED");
			this.ProcessResponses(meObject, withObject, withoutObject);
		}else{
			UnityEngine.Debug.LogError("Checking friends requests - incomplete " + this.requestsCompleted + "/" + 3);
		}
	}
	
	/// <summary>
	/// Raw ResultDictionary values, kept until all three responses have arrived.
	/// </summary>
	object meObject;
	object withObject;
	object withoutObject;

	bool ProcessMe(object response) {
		// Only the shape is checked here; the contents are parsed later in ProcessResponses.
		if (response == null || !(response is IDictionary)) {
			Debug.Log("Failed parsing ProcessMe FB me request -> response == null || !(response is IDictionary)");
            return false;
		}
		
		return true;
	}

	bool ProcessFriends(object response) {
		if (response == null || !(response is IDictionary)) {
			Debug.Log("Failed parsing FB friends list -> response == null || !(response is IDictionary)");
            return false;
		}
		
		return true;
		
	}

	bool ProcessInvitableFriends(object response) {
		if (response == null || !(response is IDictionary)) {
			Debug.Log("Failed parsing FB friends list -> response == null || !(response is IDictionary)");
            return false;
		}
		
		return true;
	}
	
	void ProcessResponses(object meResponse, object withResponse, object withoutResponse) {
		IDictionary meResponseDict = (IDictionary)meResponse;
		IDictionary withResponseDict = (IDictionary)withResponse;
		IDictionary withoutResponseDict = (IDictionary)withoutResponse;
		
		FacebookLocalUser localUser = this.ParseLocalUser(meResponseDict);

		// Each list response keeps its entries under "data"; if that value is missing or is not a
		// list, parsing fails with an exception.
		List<FacebookUser> friendsWithoutApp =
            this.ParseUsers((IList)withoutResponseDict["data"], "without app");

		List<FacebookUser> friendsWithApp =
            this.ParseUsers((IList)withResponseDict["data"], "with app");

		FetchedFriends(friendsWithApp, friendsWithoutApp, localUser);
	}
	
	List<FacebookUser> ParseUsers(IList rawUsers, string type) {
		List<FacebookUser> users = new List<FacebookUser>();
        foreach (object rawUser in rawUsers)
        {
            // Entries that are not dictionaries, or that ParseUser rejects, are skipped instead of
            // failing the whole list.
            if (rawUser is IDictionary)
            {
                FacebookUser user = this.ParseUser((IDictionary)rawUser);
                if (user != null) {
                    users.Add(user);
                }
            }
        }
		
		return users;
	}

	FacebookUser ParseUser(IDictionary userHashtable)
    {
		// All three keys are required, and a user missing any of them is dropped.
		if (!userHashtable.Contains("id") || !userHashtable.Contains("name") || !userHashtable.Contains("picture")) {
			return null;
		}
		long id = 0;
		string inviteToken = null;
		string name = null;
		object rawId = userHashtable["id"];
		// A numeric id is converted to long, and a failed conversion drops the user.
		if (NumberConverter.IsNumeric(rawId.GetType()))
		{
			object convertedId = NumberConverter.Convert(rawId, typeof(long));
			if (convertedId != null)
			{
				id = (long)convertedId;
			}
			else
			{
				return null;
			}
		}
		else if (rawId is string)
		{
			inviteToken = (string)rawId;

			long parsedId = 0;
			// A string id that parses as a number becomes the id, so "12345" gives id 12345 and no
			// token. Any other string is kept as the invite token with id left at 0, and an id of
			// any other type also leaves id at 0 with no token.
			if (long.TryParse(inviteToken, out parsedId)) {
				id = parsedId;
				inviteToken = null;
			}
		}
		
        object rawName = userHashtable["name"];
        if (rawName is string) {
			name = (string)rawName;
		}else{
			return null;
		}
		
		string pictureUrl = null;
		object rawPicture = userHashtable["picture"];
		if (rawPicture is IDictionary)
		{
			IDictionary rawPictureDictionary =  (IDictionary)rawPicture;
			// Expects picture.data.url; these casts throw if data is missing or is not a
			// dictionary.
			IDictionary rawPictureData = (IDictionary)rawPictureDictionary["data"];
			pictureUrl = (string)rawPictureData["url"];
		}
		else
		{
			return null;
		}
		
		// The long id is reinterpreted as unsigned for FacebookUser.
		return new FacebookUser((ulong)id, name, pictureUrl)
        {
            FacebookInviteToken = inviteToken
        };
    }

	FacebookLocalUser ParseLocalUser(IDictionary rawData)
    {
        // An empty me response yields no local user.
        if (rawData.Count == 0)
        {
            return null;
        }
        
		FacebookUser user = this.ParseUser(rawData);
		if (user == null)
		{
			return null;
		}
		
        // A local user is built only when email is present as a string; otherwise null is passed
        // on to FetchedFriends.
        if (rawData.Contains("email")) {
			object rawEmail = rawData["email"];
			if (rawEmail is string)
			{
				return new FacebookLocalUser(user, (string)rawEmail);
			}
		}
		
		return null;
    }

    public delegate void FetchedFriendsDelegate(List<FacebookUser> friendsWithApp,
        List<FacebookUser> friendsWithoutApp, FacebookLocalUser localUser);
}
