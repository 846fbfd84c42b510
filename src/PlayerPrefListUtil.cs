/*
 * Treats a KeychainPrefs string as a comma-separated set: it checks membership, appends a missing
 * entry and removes an entry, ignoring empty pieces when splitting.
 */
using UnityEngine;
using System.Collections.Generic;

public  class PlayerPrefListUtil {
	static public bool PrefContainsString(string key, string s)
	{
		string prefListStr = KeychainPrefs.GetString(key, string.Empty);
		string[] prefList = prefListStr.Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
		foreach(string str in prefList)
		{
			if(s == str)
			{
				return true;	
			}
		}
		return false;
	}
	
	static public void AddStringToPref(string key, string s)
	{		
		string prefListStr = KeychainPrefs.GetString(key, string.Empty);
		string[] prefList = prefListStr.Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
		bool alreadyContainString = false;
		foreach(string str in prefList)
		{
			if(s == str)
				alreadyContainString = true;
		}

		//"insert string into pref"
		if(alreadyContainString == false)
		{
			// For an empty list the leading comma gives ",a", and that empty piece is dropped on
			// later splits.
			prefListStr += ","+s;
			KeychainPrefs.SetString(key, prefListStr);
		}				
	}
	
	static public void RemoveStringToPref(string key, string s)
	{		
		string prefListStr = KeychainPrefs.GetString(key, string.Empty);
		string[] prefList = prefListStr.Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
		List<string> prefListNew = new List<string>(prefList);
		if(prefListNew.Contains(s))
		{
			// Remove drops only the first match, and the pref is rewritten only when s was
			// present, which also strips empty pieces.
			prefListNew.Remove(s);
			KeychainPrefs.SetString(key, string.Join(",", prefListNew.ToArray()));
		}
	}	
}
