using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts achievement events in KeychainPrefs, hands out the store item tied to an achievement when
/// it completes, and shows the achievements list screen.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
	private static AchievementsManager s_Instance;
	public static AchievementsManager GetInstance
	{
		get { return s_Instance; }
	}

	public GameObject achievementsPanel;
	public UIGrid listGrid;
	// A row carrying AchievementListItem and a UILabel.
	public GameObject listItemPrefab;

	private List<Achievement> achievements = new List<Achievement>();
	private List<GameObject> listItems = new List<GameObject>();

	void Awake()
	{
		s_Instance = this;
		foreach (Object o in Resources.LoadAll("Achievements", typeof(Achievement)))
		{
			achievements.Add((Achievement)o);
		}
		achievements.Sort((a, b) => string.CompareOrdinal(a.code, b.code));
	}

	public int GetProgressCount(Achievement achievement)
	{
		return Mathf.Min(KeychainPrefs.GetInt(Achievement.ProgressKey(achievement.code), 0), achievement.targetEventCount);
	}

	/// <summary>
	/// Adds count events; true only on the call that completes the achievement.
	/// </summary>
	public bool IncrementAchievementCount(string code, int count)
	{
		string key = Achievement.ProgressKey(code);
		int before = KeychainPrefs.GetInt(key, 0);
		KeychainPrefs.SetInt(key, before + count);
		KeychainPrefs.Save();

		Achievement achievement = achievements.Find(a => a.code == code);
		if (achievement == null)
		{
			UtilScript.LogWarning("AchievementsManager: no achievement asset for " + code);
			return false;
		}
		if (before >= achievement.targetEventCount || before + count < achievement.targetEventCount)
		{
			return false;
		}

		UtilScript.Log("AchievementsManager: completed " + code);
		BadgeUtility.AddNewAchievement(BadgeUtility.BadgeableItem.Achievement, code);
		StoreManager.instance.CheckForAchievementRewards(achievement);
		KeychainPrefs.Save();
		return true;
	}

	public void Activate()
	{
		NGUITools.SetActive(achievementsPanel, true);
		foreach (Achievement achievement in achievements)
		{
			GameObject item = NGUITools.AddChild(listGrid.gameObject, listItemPrefab);
			item.name = achievement.code;
			item.GetComponentInChildren<UILabel>().text = achievement.unlockButtonText + "\n" + GetProgressCount(achievement) + "/" + achievement.targetEventCount;
			listItems.Add(item);
		}
		listGrid.repositionNow = true;
		// The list has been seen, so the new-achievement badge clears.
		BadgeUtility.ResetNewAchievementCount(BadgeUtility.BadgeableItem.Achievement);
	}

	public void Deactivate()
	{
		foreach (GameObject item in listItems)
		{
			Destroy(item);
		}
		listItems.Clear();
		NGUITools.SetActive(achievementsPanel, false);
	}
}
