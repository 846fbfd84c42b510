using System;
using UnityEngine;

/// <summary>
/// Logging and small helpers shared by the game's scripts.
/// </summary>
public static class UtilScript
{
	// Devices with less memory than this run without the heavier effects (ChaseMeter).
	const int LOW_END_MEMORY_MB = 1024;

	public static void Log(string message) { Debug.Log(message); }

	public static void LogWarning(string message) { Debug.LogWarning(message); }

	public static void LogError(string message) { Debug.LogError(message); }

	public static bool isShittyDevice() { return SystemInfo.systemMemorySize < LOW_END_MEMORY_MB; }

	/// <summary>
	/// Two decimal places, as the stats and results screens show speeds.
	/// </summary>
	public static string FormatFloat(float value) { return value.ToString("0.00"); }

	public static double UnixTime(DateTime time)
	{
		return (time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	public static float CurrentUnixTime() { return (float)UnixTime(DateTime.UtcNow); }

	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
