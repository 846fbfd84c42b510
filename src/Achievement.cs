using UnityEngine;

/// <summary>
/// One achievement asset (Resources/Achievements). Its progress is a count kept in KeychainPrefs
/// under the code, so every copy of the asset shares it.
/// </summary>
public class Achievement : MonoBehaviour
{
	public string code;
	public int targetEventCount = 1;
	public string unlockButtonText;

	public static string ProgressKey(string code)
	{
		return "Achievement." + code;
	}

	public bool IsCompleted()
	{
		return KeychainPrefs.GetInt(ProgressKey(code), 0) >= targetEventCount;
	}
}
