using UnityEngine;

/// <summary>
/// On the group of six start tiles the track begins with. Once the rider is a tile past the last
/// of them the group is switched off; TileGenerator.Init switches it on for the next run.
/// </summary>
public class DisableStart : MonoBehaviour
{
	public static DisableStart instance;

	public Transform secondTile;
	public Tile[] startPathTiles;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		PlayerController player = PlayerController.GetInstance;
		if (player == null || !TileGenerator.GetInstance.startGame)
			return;
		if (player.transform.position.z > startPathTiles[startPathTiles.Length - 1].transform.position.z + 10f)
			gameObject.SetActive(false);
	}
}
