/*
 * Holds two string constants and one writable static platform label shared across the code.
 */
using UnityEngine;

public class GamePlatform : MonoBehaviour
{
	public const string playhaven_app = "";
	public const string playhaven_secret = "";

	public static string app_platform = "Google";
}
