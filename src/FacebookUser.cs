/*
 * Holds a Facebook user's id, name and picture URL, fixed at construction, plus a settable invite
 * token, and orders users by name through IComparable. Static helpers build mock or empty lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookUser : System.IComparable {
	private ulong facebookId;
	private string facebookName;
	private string facebookProfilePicURL;
	private string inviteToken;

	public FacebookUser(ulong fbId, string fbName, string fbPicURL) {
		this.facebookId = fbId;
		this.facebookName = fbName;
		this.facebookProfilePicURL = fbPicURL;
	}

	public string FacebookInviteToken {
		get { return inviteToken; }
		set { inviteToken = value; }
	}

	public ulong FacebookId {
		get {
			return facebookId;
		}
	}

	public string FacebookName {
		get {
			return facebookName;
		}
	}

	public string FacebookProfilePicURL {
		get {
			return facebookProfilePicURL;
		}
	}

	public override string ToString() {
		return string.Format("[FacebookUser {0} - {1}, invite token:{2}]", facebookId, facebookName, inviteToken);
	}

	public static List<FacebookUser> GetMockUsers() {
		List<FacebookUser> fakeUsers = new List<FacebookUser>();
		
		// Unity's integer Range excludes the maximum, so this makes 30 to 59 mock users; they all
		// share one id and picture and differ only by a random leading letter.
		int numToGenerate = UnityEngine.Random.Range(30, 60);
		for (int i = 0; i < numToGenerate; i++) {
			fakeUsers.Add(new FacebookUser(100000001, FacebookUser.GetLetter() + "Alex Sample", "https://graph.facebook.com/100000001/picture?type=large"));
		}
		fakeUsers.Sort();
		
		return fakeUsers;
	}

	public static List<FacebookUser> GetEmptyUsers() {
		return new List<FacebookUser>();
	}

	public static char GetLetter() {
		// 97 is 'a', so a value of 0.5 gives index 12, which is 'm'.
		int letterIndex = (int) (UnityEngine.Random.value * 25);
		return (char) (97 + letterIndex);
	}

	public int CompareTo(object otherObj) {
		// An argument that is not a FacebookUser makes the cast throw, and a null argument or a
		// null own name throws on access.
		FacebookUser otherUser = (FacebookUser) otherObj;
		return facebookName.CompareTo(otherUser.facebookName);
	}
}
