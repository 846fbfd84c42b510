/*
 * Tracks per-category "new item" badges as a comma-joined list of codes stored in KeychainPrefs
 * under the key "bdg" plus the enum name. Adding appends a code, the count is the number of
 * entries, a lookup tests membership, and a reset deletes the key and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class BadgeUtility {
	public enum BadgeableItem {
		StoreItems,
		Achievement,
		CollectionItem,
	}

	private static string				badgePrefix = "bdg";

	/// <summary>
	/// Counts the split entries, so a code added twice counts twice.
	/// </summary>
	public static int GetNewItemCount(BadgeableItem badgeable) {
		if (KeychainPrefs.HasKey(badgePrefix + badgeable.ToString())) {
			string badgesDataString = KeychainPrefs.GetString(badgePrefix + badgeable.ToString());
			string[] badgesArray = badgesDataString.Split(',');
			return badgesArray.Length;
		}
		return 0;
	}

	public static void AddNewAchievement(BadgeableItem badgeable, string specificCode) {
		List<string> newItemList = new List<string>();
		if (KeychainPrefs.HasKey(badgePrefix + badgeable.ToString())) {
			string badgesDataString = KeychainPrefs.GetString(badgePrefix + badgeable.ToString());
			string[] badgesArray = badgesDataString.Split(',');
			newItemList = new List<string>(badgesArray);
		}

		// Appended without a duplicate check; a code containing a comma will later split into two
		// entries.
		newItemList.Add(specificCode);
		KeychainPrefs.SetString(badgePrefix + badgeable.ToString(), string.Join(",", newItemList.ToArray()));
	}

	public static bool IsNewAchievement(BadgeableItem badgeable, string specificItemCode) {
		if (KeychainPrefs.HasKey(badgePrefix + badgeable.ToString())) {
			string badgesDataString = KeychainPrefs.GetString(badgePrefix + badgeable.ToString());
			string[] badgesArray = badgesDataString.Split(',');
			List<string> newItemList = new List<string>(badgesArray);

			return newItemList.Contains(specificItemCode);
		}
		return false;
	}

	public static void ResetNewAchievementCount(BadgeableItem badgeable) {
		KeychainPrefs.DeleteKey(badgePrefix + badgeable.ToString());
		KeychainPrefs.Save();
	}
}
