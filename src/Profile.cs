using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug timing: StartProfile and EndProfile bracket a named span of real time; PrintResults logs
/// the total and count of each name measured so far.
/// </summary>
public static class Profile
{
	private static Dictionary<string, float> started = new Dictionary<string, float>();
	private static Dictionary<string, float> totals = new Dictionary<string, float>();
	private static Dictionary<string, int> counts = new Dictionary<string, int>();

	public static void StartProfile(string name)
	{
		started[name] = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// A name that was not started is ignored.
	/// </summary>
	public static void EndProfile(string name)
	{
		float start;
		if (!started.TryGetValue(name, out start))
			return;
		started.Remove(name);
		float total;
		totals.TryGetValue(name, out total);
		totals[name] = total + Time.realtimeSinceStartup - start;
		int count;
		counts.TryGetValue(name, out count);
		counts[name] = count + 1;
	}

	public static void PrintResults()
	{
		foreach (KeyValuePair<string, float> entry in totals)
			UtilScript.Log("Profile " + entry.Key + ": " + entry.Value + " s in " + counts[entry.Key] + " runs");
	}
}
