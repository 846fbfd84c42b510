using UnityEngine;

/// <summary>
/// Scene singleton kept for the tile weighting; TileGenerator only looks up its instance.
/// </summary>
public class WeightingProfiler : MonoBehaviour
{
	public static WeightingProfiler instance;

	void Awake()
	{
		instance = this;
	}
}
