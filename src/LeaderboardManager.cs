using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook friends' best distances (the app's Graph scores, as FBScoreManager last loaded them):
/// shown on the leaderboard screen, and used during a run to name the friend whose distance was
/// just passed.
/// </summary>
public class LeaderboardManager : MonoBehaviour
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

	private List<GameObject> listItems = new List<GameObject>();
	private float lastCheckedDistance;

	void Awake()
	{
		s_Instance = this;
	}

	/// <summary>
	/// Highest first, the player's own entry among them; empty until the scores are loaded.
	/// </summary>
	private List<FBScore> Scores()
	{
		List<FBScore> scores = SocialManager.instance != null ? SocialManager.instance.scoreManager.BuildPresentableScoreList() : null;
		return scores ?? new List<FBScore>();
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
		foreach (FBScore score in Scores())
		{
			if (score.player.facebookId != myId && score.score.Value > lastCheckedDistance && score.score.Value <= distance)
			{
				passed = score.player.name;
				break;
			}
		}
		lastCheckedDistance = distance;
		return passed;
	}

	public void Activate()
	{
		NGUITools.SetActive(leaderboardPanel, true);
		ShowList();
	}

	public void Deactivate()
	{
		ClearList();
		NGUITools.SetActive(leaderboardPanel, false);
	}

	private void ShowList()
	{
		ClearList();
		List<FBScore> scores = Scores();
		for (int i = 0; i < scores.Count; i++)
		{
			GameObject item = NGUITools.AddChild(listGrid.gameObject, listItemPrefab);
			item.GetComponentInChildren<UILabel>().text = (i + 1) + ". " + scores[i].player.name + "  " + scores[i].score.Value;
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
