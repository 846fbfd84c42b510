using UnityEngine;

/// <summary>
/// Scene singleton for the tile-weight download; only its instance is looked up (VersionNo).
/// </summary>
public class FetchTileWeights : MonoBehaviour
{
	private static FetchTileWeights s_Instance = null;

	public static FetchTileWeights GetInstance {
		get { return s_Instance; }
	}

	void Awake()
	{
		s_Instance = this;
	}
}
