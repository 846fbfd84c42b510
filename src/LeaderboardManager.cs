using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook friends' best distances (the app's Graph scores): loaded when the player signs in to
/// Facebook and when the board opens, shown on the leaderboard screen, and used during a run to
/// name the friend whose distance was just passed.
/// </summary>
public class LeaderboardManager : MonoBehaviour, ISocialManagerObserver
{
	private static LeaderboardManager s_Instance;
	public static LeaderboardManager GetInstance
	{
		get { return s_Instance; }
	}

	public GameObject leaderboardPanel;
	public UIGrid listGrid;
	// A row carrying FBLeaderboardListItem and a UILabel.
	public GameObject listItemPrefab;

	// Lowest score first, as FBScoresParser sorts them; includes the player's own entry.
	private List<FBScore> scores = new List<FBScore>();
	private List<GameObject> listItems = new List<GameObject>();
	private float lastCheckedDistance;

	void Awake()
	{
		s_Instance = this;
	}

	void Start()
	{
		if (SocialManager.instance != null)
		{
			SocialManager.instance.AddObserver(this);
			if (SocialManager.instance.IsConnectedToFB())
			{
				LoadScores();
			}
		}
	}

	void OnDestroy()
	{
		if (SocialManager.instance != null)
		{
			SocialManager.instance.RemoveObserver(this);
		}
	}

	public void LoggedIntoFacebook()
	{
		LoadScores();
	}

	public void LoggedOutOfFacebook()
	{
		scores.Clear();
	}

	private void LoadScores()
	{
		FB.API("/app/scores", HttpMethod.GET, OnScoresLoaded);
	}

	private void OnScoresLoaded(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			UtilScript.LogError("LeaderboardManager: loading scores failed: " + result.Error);
			return;
		}
		FBScoresParser parser = new FBScoresParser();
		if (!parser.ParseScoresResponse(result.ResultDictionary))
		{
			return;
		}
		scores = parser.scoreList;
		if (leaderboardPanel.activeSelf)
		{
			ShowList();
		}
	}

	/// <summary>
	/// The friend whose distance lies between the last check and this distance (the farthest one
	/// if several), or null. A distance below the last check means a new run has started.
	/// </summary>
	public string CheckForFriendsScore(float distance)
	{
		if (distance < lastCheckedDistance)
		{
			lastCheckedDistance = 0f;
		}
		string myId = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : null;
		string passed = null;
		foreach (FBScore score in scores)
		{
			if (score.player.facebookId != myId && score.score.Value > lastCheckedDistance && score.score.Value <= distance)
			{
				passed = score.player.name;
			}
		}
		lastCheckedDistance = distance;
		return passed;
	}

	public void Activate()
	{
		NGUITools.SetActive(leaderboardPanel, true);
		ShowList();
		if (SocialManager.instance != null && SocialManager.instance.IsConnectedToFB())
		{
			LoadScores();
		}
	}

	public void Deactivate()
	{
		ClearList();
		NGUITools.SetActive(leaderboardPanel, false);
	}

	private void ShowList()
	{
		ClearList();
		for (int i = scores.Count - 1; i >= 0; i--)
		{
			GameObject item = NGUITools.AddChild(listGrid.gameObject, listItemPrefab);
			item.GetComponentInChildren<UILabel>().text = (scores.Count - i) + ". " + scores[i].player.name + "  " + scores[i].score.Value;
			listItems.Add(item);
		}
		listGrid.repositionNow = true;
	}

	private void ClearList()
	{
		foreach (GameObject item in listItems)
		{
			Destroy(item);
		}
		listItems.Clear();
	}
}
