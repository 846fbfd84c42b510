using UnityEngine;

/// <summary>
/// The marker beside the track that shows a name from TileGenerator.ShowTombstone (a friend's
/// score, "Last Run", "Best Run"): it is put up at the far end of the built track, and taken down
/// once the rider has passed it or the run is over.
/// </summary>
public class Tombstone : MonoBehaviour
{
	public GameObject marker;
	public UILabel nameLabel;
	/// <summary>
	/// Distance from the track centre to the side the stone stands on.
	/// </summary>
	public float sideOffset = 4f;

	private bool active;

	public bool IsActive()
	{
		return active;
	}

	void Update()
	{
		TileGenerator tileGenerator = TileGenerator.GetInstance;
		PlayerController player = PlayerController.GetInstance;
		if (player == null)
			return;
		if (!active && !string.IsNullOrEmpty(tileGenerator.tombstoneName))
		{
			nameLabel.text = tileGenerator.tombstoneName;
			tileGenerator.tombstoneName = null;
			Vector3 center = tileGenerator.currentTileCenter;
			transform.position = new Vector3(center.x + sideOffset, player.transform.position.y, center.z + 50f);
			marker.SetActive(true);
			active = true;
		}
		else if (active && (!tileGenerator.startGame || player.transform.position.z > transform.position.z + 10f))
		{
			marker.SetActive(false);
			active = false;
		}
	}
}
