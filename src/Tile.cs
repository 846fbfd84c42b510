using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One 10-unit piece of track. TilePoolManager hands it out and takes it back; while in use it
/// carries the accessories, pickup and ring groups placed on it, and TileGenerator switches its
/// colliders on once the rider reaches it.
/// </summary>
public class Tile : MonoBehaviour
{
	public enum TileType { Normal, StumbleCenter, StumbleSide, SlideAvoidDeath }
	public enum TileFormat { any, straight, finish }

	public TileFormat format = TileFormat.straight;
	public TileGenerator.TileSet myTileSet;
	public TileType currentType;

	public bool pathTile = true;
	public bool startTile;
	public bool obstacle;
	public bool turn;
	public bool exitForward = true;
	public bool exitLeft;
	public bool exitRight;
	public bool exitBack;

	[HideInInspector]
	public bool playerAlreadyTurned;
	[HideInInspector]
	public bool forbidPowerUp;
	/// <summary>
	/// True while the tile waits in the pool.
	/// </summary>
	[HideInInspector]
	public bool available;
	[HideInInspector]
	public int tCounter;

	public Collider slideCollider;
	[HideInInspector]
	public PowerupControl currentPowerUp;
	[HideInInspector]
	public List<TileAccessory> accessoryList = new List<TileAccessory>();
	[HideInInspector]
	public List<Rigidbody> rigidBodies;
	[HideInInspector]
	public List<Collider> colliders;

	[HideInInspector]
	public RingGroup ringGroup;
	[HideInInspector]
	public RingGroup jumpRingGroup;
	public RingGroup.RingLayout ringLayout;
	[HideInInspector]
	public int ringCounter;
	[HideInInspector]
	public int ringLength;
	/// <summary>
	/// Where a ring group sits on this tile before its lane shift.
	/// </summary>
	public Vector3 originalRingPos;

	/// <summary>
	/// Tiles ahead lie tilted back by up to this many degrees and come level during the last
	/// riseTime seconds before the rider reaches them.
	/// </summary>
	public float maxTilt = 10f;
	public float riseTime = 2f;

	void Awake()
	{
		if (colliders == null || colliders.Count == 0)
			colliders = new List<Collider>(GetComponentsInChildren<Collider>(true));
		if (rigidBodies == null || rigidBodies.Count == 0)
			rigidBodies = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>(true));
	}

	/// <summary>
	/// column is the tile's place ahead in the generator's grid (1 is the rider's tile, 10 units
	/// per column), so the tile is level by the time the rider gets there.
	/// </summary>
	public void Tilt(int column, float runSpeed)
	{
		float secondsAway = (column - 1) * 10f / Mathf.Max(runSpeed, 0.01f);
		transform.localRotation = Quaternion.Euler(-maxTilt * Mathf.Clamp01(secondsAway / riseTime), 0f, 0f);
	}

	/// <summary>
	/// Hides the rail starts on this tile and its accessories, so no rail can be climbed near the
	/// finish. TilePoolManager shows them again when the tile is pooled.
	/// </summary>
	public void DisableRailStart()
	{
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t.CompareTag("GrindStart"))
				t.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Turns the first mega coin on this tile into a mystery box; false when there is none.
	/// </summary>
	public bool AddMysteryBox()
	{
		foreach (TileAccessory accessory in accessoryList)
		{
			if (accessory.megaCoin != null && accessory.mysteryBox != null && accessory.megaCoin.activeSelf)
			{
				accessory.SwapMegaCoinForMysteryBox();
				return true;
			}
		}
		return false;
	}
}
