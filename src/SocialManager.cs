/*
 * Single scene-wide manager for the Facebook SDK: initialisation, login, logout, app invites and
 * share text. The first instance to wake becomes the static instance and owns the observer set and
 * a score manager. Login waits on the shared FBInitScript.isInited flag, polling every two seconds
 * until it is set. Once login succeeds, it notifies the single connect delegate and then every
 * observer. It also pays a one-time connect reward, fetches graph data after a delay and informs
 * the score manager. Logout follows the same pattern through the logout delegate and the
 * observers.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
	public delegate void FbConnectSuccess();

	public delegate void FbLogoutSuccess();

	public delegate void TweetSuccess();

	public FBConnectScreen fbConnectScreen;

	public static SocialManager instance;

	/// <summary>
	/// Created only on the surviving instance in Awake; because it is a HashSet, an observer added
	/// twice is still notified once per event.
	/// </summary>
	private HashSet<ISocialManagerObserver> observers;

	/// <summary>
	/// Single delegate slot: PromptFbConnect replaces it rather than combining with it, and it
	/// fires on login success, on an already-logged-in login call and on facebookDialogCompleted.
	/// </summary>
	public SocialManager.FbConnectSuccess onFbConnect;

	public SocialManager.FbLogoutSuccess onFbLogout;

	public SocialManager.TweetSuccess onTweet;

	[HideInInspector]
	public FBScoreManager scoreManager;

	/// <summary>
	/// Looks up GameHud on every access, so the dialog reflects whichever HUD is current.
	/// </summary>
	private GenericDialog dialog
	{
		get
		{
			return GameHud.GetInstance.dialog;
		}
	}

	private void Awake()
	{
		// A later duplicate destroys its whole GameObject, so it never gets a score manager or
		// observer set.
		if (SocialManager.instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			SocialManager.instance = this;
			this.scoreManager = base.gameObject.AddComponent<FBScoreManager>();
			this.observers = new HashSet<ISocialManagerObserver>();
		}
	}

	private void InitFinished()
	{
		Debug.Log("[SocialManager] - InitFinished");
		// Sets the shared flag that gates InitFB, IsConnectedToFB and DoFacebookLogin.
		FBInitScript.isInited = true;
	}

	private void Start()
	{
		this.InitFB();
	}

	private void InitFB()
	{
		// Skips FB.Init once the shared init flag is set, so the SDK is initialised at most once
		// through this path.
		if (FBInitScript.isInited)
		{
			return;
		}
		Debug.Log("SocialManager.InitFB()");
		FB.Init(null, null, null);
	}

	public void AddObserver(ISocialManagerObserver observer)
	{
		this.observers.Add(observer);
	}

	public void RemoveObserver(ISocialManagerObserver observer)
	{
		this.observers.Remove(observer);
	}

	public int GetFbReward()
	{
		// Reads socialDetails/facebookReward, with 50 as the fallback passed to GetSetting.
		return FetchSettings.GetInstance.GetSetting<int>(50, new string[]
		{
			"socialDetails",
			"facebookReward"
		});
	}

	public bool EverConnectedToFB()
	{
		// Both the key's presence and a non-zero value are required; onLoginAttempt writes 1 after
		// paying the first connect reward.
		return KeychainPrefs.HasKey(GameConstants.EVER_FB_CONNECT_PARAM) && KeychainPrefs.GetInt(GameConstants.EVER_FB_CONNECT_PARAM) != 0;
	}

	public bool IsConnectedToFB()
	{
		// Before initialisation it reports false without consulting FB.IsLoggedIn.
		if (!FBInitScript.isInited)
		{
			Debug.Log("[SocialManager] - not inited, so can't be connected");
			return false;
		}
		return FB.IsLoggedIn;
	}

	public AccessToken GetFBAccessToken()
	{
		return AccessToken.CurrentAccessToken;
	}

	private IEnumerator GetGraphData()
	{
		// Waits two seconds, then requests the user's id and first name plus up to 100 friends;
		// the result only gets logged by fetchFbDataHandler.
		yield return new WaitForSeconds(2f);
		UtilScript.Log("Performing facebook graph request...");
		FB.API("/me?fields=id,first_name,friends.limit(100).fields(first_name,id)", HttpMethod.GET, this.fetchFbDataHandler, null);
		yield break;
	}

	private void loggedOutEvent()
	{
		if (this.onFbLogout != null)
		{
			this.onFbLogout();
		}
		// Observers are notified after the delegate, in set enumeration order.
		foreach (ISocialManagerObserver observer in this.observers)
		{
			observer.LoggedOutOfFacebook();
		}
	}

	private void fetchFbDataHandler(IGraphResult result)
	{
		UtilScript.Log("Facebook graph request came back");
		if (result.Error != null)
		{
			Debug.LogError("SocialManager.fetchFbDataHandler - bailing because of error: " + result.Error);
			return;
		}
		ResultLogger.logObject(result.RawResult);
	}

	private void facebookDialogCompleted(string url)
	{
		UtilScript.Log("facebokDialogCompleted");
		if (this.onFbConnect != null)
		{
			this.onFbConnect();
		}
	}

	private void facebookDialogDidntComplete(string error)
	{
		Debug.Log("facebookDialogDidntComplete");
	}

	private void facebookDialogCompletedWithUrl(string url)
	{
		Debug.Log("facebookDialogCompletedWithUrl: " + url);
	}

	private void facebookDialogFailed(string error)
	{
		Debug.Log("facebookDialogFailed: " + error);
	}

	private void loginFailedEvent(string error)
	{
		UtilScript.Log("Facebook login failed: " + error);
		this.dialog.ShowOk("Unavailable", "Could not reach facebook at this time, please try again later", "Ok", null);
	}

	private string GetPostMessage()
	{
		string url;
		string postMessage = this.GetPostMessage(out url);
		return string.Concat(new string[]
		{
			postMessage,
			" Check it out at ",
			url
		});
	}

	private string GetPostMessage(out string url)
	{
		FetchSettings settings = FetchSettings.GetInstance;
		// The URL comes from socialDetails/streakerUrl, falling back to
		// GameConstants.STREAKER_URL.
		url = settings.GetSetting<string>(GameConstants.STREAKER_URL, new string[]
		{
			"socialDetails",
			"streakerUrl"
		});
		string lastScore = PlayerPrefs.GetString("lastScoreGO");
		// A missing or empty last score is shown as "0".
		if (string.IsNullOrEmpty(lastScore))
		{
			lastScore = "0";
		}
		return "I got " + lastScore + " points while streaking in Streaker!";
	}

	private string GetPostImageUrl()
	{
		FetchSettings settings = FetchSettings.GetInstance;
		return settings.GetSetting<string>(GameConstants.STREAKER_FB_ICON_URL, new string[]
		{
			"socialDetails",
			"streakerFbIconUrl"
		});
	}

	private string GetURLSuffix()
	{
		return string.Empty;
	}

	public void DoFacebookLoginOrPost()
	{
		// Only acts when not connected; when already connected it neither logs in nor posts.
		if (!this.IsConnectedToFB())
		{
			Debug.Log("[SocialManager] - DoFacebookLoginOrPost Facebook session not valid, prompt login with permissions");
			this.DoFacebookLogin();
		}
	}

	public void DoFacebookInvite(string inviteToken = null)
	{
		if (!this.IsConnectedToFB())
		{
			Debug.LogError("Trying to invite on FB without logging in!");
			return;
		}
		string defaultMessage = "You've been challenged to a race in Word Meister Friends!";
		// The invite text comes from the InviteMessage setting, with the hardcoded line as its
		// fallback.
		string message = FetchSettings.GetInstance.GetSetting<string>(defaultMessage, new string[]
		{
			"InviteMessage"
		});
		List<object> filters = new List<object>();
		filters.Add("app_non_users");
		// The call passes inviteToken as the only recipient entry, filters to app_non_users,
		// excludes no ids and allows at most one recipient, with empty data and the title "Invite
		// Friends".
		FB.AppRequest(message, new string[]
		{
			inviteToken
		}, filters, new string[0], 1, string.Empty, "Invite Friends", this.OnAppRequest);
	}

	private void OnAppRequest(IResult response)
	{
		// A null response is logged as not sent; otherwise the outcome depends only on whether
		// Error is set.
		if (response == null)
		{
			Debug.Log("Request not sent");
		}
		else if (response.Error != null)
		{
			Debug.LogError("Error sending app request: " + response);
		}
		else
		{
			Debug.Log("Sending app request: " + response.RawResult);
		}
	}

	private void RetryLogin()
	{
		this.DoFacebookLogin();
	}

	public void DoFacebookLogin()
	{
		// Already logged in: listeners fire immediately, with no SDK login call.
		if (FB.IsLoggedIn)
		{
			Debug.Log("[SocialManager] - already logged in, just call listeners/delegates");
			if (this.onFbConnect != null)
			{
				this.onFbConnect();
			}
			foreach (ISocialManagerObserver observer in this.observers)
			{
				observer.LoggedIntoFacebook();
			}
		}
		else
		{
			Debug.Log("[SocialManager] - not yet logged in, fb init done? " + FBInitScript.isInited);
			if (!FBInitScript.isInited)
			{
				// Until init finishes, RetryLogin calls back into this method every two seconds,
				// repeating for as long as the flag stays false.
				base.Invoke("RetryLogin", 2f);
			}
			else
			{
				// Frees unused assets and forces a garbage collection before the SDK login UI
				// opens.
				Resources.UnloadUnusedAssets();
				GC.Collect();
				List<string> permissions = new List<string>();
				permissions.Add("user_friends");
				// Requests only the user_friends read permission; the outcome arrives in
				// onLoginAttempt.
				FB.LogInWithReadPermissions(permissions, this.onLoginAttempt);
			}
		}
	}

	private void onLoginAttempt(ILoginResult result)
	{
		// An error or a cancellation only hides the load screen; no dialog is shown and no
		// listener is called.
		if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
		{
			Debug.Log("Facebook login failed, post message = " + result.Error);
			GameHud.GetInstance.HideLoadScreen();
		}
		else
		{
			Debug.Log("Facebook login succeeded");
			if (this.onFbConnect != null)
			{
				this.onFbConnect();
			}
			foreach (ISocialManagerObserver observer in this.observers)
			{
				observer.LoggedIntoFacebook();
			}
			// First-ever connect only: Bucks go up by the reward and LIFE_COINS_KEY by the same
			// amount (reward 50 on a lifetime 300 gives 350). The flag and save then stop any
			// repeat.
			if (!this.EverConnectedToFB())
			{
				UtilScript.Log("Fb connected, awarding: " + this.GetFbReward());
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, this.GetFbReward(), InventoryManager.TransactionType.Earned);
				KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + this.GetFbReward());
				KeychainPrefs.SetInt(GameConstants.EVER_FB_CONNECT_PARAM, 1);
				KeychainPrefs.Save();
			}
			UtilScript.Log("Got token, wait to call graph");
			// The graph request starts two seconds later, while the score manager is told at once.
			base.StartCoroutine(this.GetGraphData());
			this.scoreManager.ConnectedToFacebook();
		}
	}

	public void DoFacebookLogout(SocialManager.FbLogoutSuccess logoutDel = null)
	{
		FB.LogOut();
		// The logout delegate and observers fire 0.05 seconds after FB.LogOut, through
		// loggedOutEvent.
		base.Invoke("loggedOutEvent", 0.05f);
	}

	public void PromptFbConnect(SocialManager.FbConnectSuccess del)
	{
		this.onFbConnect = del;
	}

	public bool FacebookRewardEnabled()
	{
		// Enabled only when the setting equals exactly 1; a missing setting falls back to 0, which
		// means disabled.
		return FetchSettings.GetInstance.GetSetting<int>(0, new string[]
		{
			"socialDetails",
			"facebookRewardEnabled"
		}) == 1;
	}
}
