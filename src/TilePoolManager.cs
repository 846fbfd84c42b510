/*
 * Keeps reusable track tiles and the objects placed on them, so building the track reuses hidden
 * copies instead of instantiating every time. InitializePools must run first, because returning a
 * tile or an object reads tileGenerator.poolPosition. GetTileFromPool picks a fitting prefab,
 * takes a parked copy of it from freeTiles (or makes one), then fills it through PlaceObject and
 * TakeObject. ResetTile undoes this: it gives back ring groups, accessories and powerups, restores
 * the prefab's type and obstacle flag, and parks the tile again. Free tiles are kept in per-name
 * lists. Placed objects stay in their list and are flagged free or in use instead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the track pieces. Tile prefabs come from Resources/Tiles and are picked by tile set,
/// format, name and flags; the objects a tile-table entry places on a tile ("Objects": name to a
/// list of [x,y,z] tile positions), the checkpoint and the ring groups come from
/// Resources/TileObjects. Pooled pieces wait, hidden, under the pool objects.
/// </summary>
public class TilePoolManager : MonoBehaviour
{
	const string TILES_PATH = "Tiles";
	const string OBJECTS_PATH = "TileObjects/";
	const string RING_GROUP_NAME = "RingGroup";
	const string CHECKPOINT_NAME = "Checkpoint";
	/// <summary>
	/// Copies made of each prefab at start, except finish tiles, which get one copy; for example 10
	/// ordinary prefabs and 1 finish prefab give 81 pooled tiles.
	/// </summary>
	const int TILES_PER_PREFAB = 8;

	private static TilePoolManager myInstance;
	public static TilePoolManager GetInstance
	{
		get
		{
			// AddComponent runs Awake at once, which stores the new component before this
			// assignment repeats it.
			if (myInstance == null)
				myInstance = new GameObject("TilePoolManager").AddComponent<TilePoolManager>();
			return myInstance;
		}
	}

	private TileGenerator tileGenerator;
	private Transform tilePool;
	private Transform objectPool;
	private List<Tile> tilePrefabs = new List<Tile>();
	/// <summary>
	/// Keyed by GameObject name, which NewTile sets to the prefab name, so each list holds copies
	/// of one prefab only.
	/// </summary>
	private Dictionary<string, List<Tile>> freeTiles = new Dictionary<string, List<Tile>>();
	/// <summary>
	/// Holds every instance ever made for an object name, in use or not; TakeObject finds a free
	/// one by its flags.
	/// </summary>
	private Dictionary<string, List<GameObject>> objects = new Dictionary<string, List<GameObject>>();
	private List<RingGroup> freeRingGroups = new List<RingGroup>();

	void Awake()
	{
		// Only the first instance registers; a later one does not replace it.
		if (myInstance == null)
			myInstance = this;
	}

	/// <summary>
	/// Loads the tile prefabs and fills the pool with copies (one of each finish tile).
	/// </summary>
	public void InitializePools(TileGenerator generator)
	{
		tileGenerator = generator;
		tilePool = generator.poolGameObject;
		// Falls back to the tile pool when ObjectFinder has no AccessoryPool entry.
		objectPool = ObjectFinder.mapping.ContainsKey(ObjectFinder.ObjectName.AccessoryPool)
			? ObjectFinder.mapping[ObjectFinder.ObjectName.AccessoryPool].transform : tilePool;
		foreach (Tile prefab in Resources.LoadAll<Tile>(TILES_PATH))
		{
			tilePrefabs.Add(prefab);
			int count = prefab.format == Tile.TileFormat.finish ? 1 : TILES_PER_PREFAB;
			for (int i = 0; i < count; i++)
				ResetTile(NewTile(prefab), generator);
		}
	}

	/// <summary>
	/// Takes a tile that fits the request (a random one when several do; any tile set when none of
	/// the asked set fits), puts it at location and places its objects. The caller activates it.
	/// </summary>
	public Tile GetTileFromPool(Vector3 location, TileGenerator.TileSet tileSet, bool prevTileWasObstacle, Tile.TileFormat format,
		string targetName, bool allowTurns, bool obstacleOnly, Dictionary<string, object> objectLocations, bool addCheckpoint)
	{
		// The first pass keeps to the asked tile set; the fallback drops only that condition, and
		// the copy is still labelled with the asked set further down.
		List<Tile> candidates = tilePrefabs.FindAll(p => p.myTileSet == tileSet && Fits(p, prevTileWasObstacle, format, targetName, allowTurns, obstacleOnly));
		if (candidates.Count == 0)
			candidates = tilePrefabs.FindAll(p => Fits(p, prevTileWasObstacle, format, targetName, allowTurns, obstacleOnly));
		// Nothing fits when, for example, obstacleOnly is set and the previous tile was an
		// obstacle, since Fits then refuses every prefab.
		if (candidates.Count == 0)
		{
			UtilScript.LogError("No pooled tile for " + tileSet + " " + format + " " + targetName);
			return null;
		}
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1.
		Tile prefab = candidates[Random.Range(0, candidates.Count)];
		List<Tile> free = FreeTiles(prefab.name);
		Tile tile;
		if (free.Count > 0)
		{
			// The most recently returned copy is reused first. When none is free the pool grows
			// with a new copy, so its size is not capped.
			tile = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
		}
		else
		{
			tile = NewTile(prefab);
		}
		// Marking it in use is what lets ResetTile process it later.
		tile.available = false;
		tile.myTileSet = tileSet;
		tile.transform.position = location;
		tile.transform.rotation = Quaternion.identity;
		if (objectLocations != null)
		{
			foreach (KeyValuePair<string, object> entry in objectLocations)
			{
				// Each value must be a List<object> of [x,y,z] lists, or the casts throw; the
				// positions become local positions on the tile.
				foreach (object position in (List<object>)entry.Value)
					PlaceObject(tile, entry.Key, ToVector(position));
			}
		}
		if (addCheckpoint)
			PlaceObject(tile, CHECKPOINT_NAME, Vector3.zero);
		return tile;
	}

	static bool Fits(Tile prefab, bool prevTileWasObstacle, Tile.TileFormat format, string targetName, bool allowTurns, bool obstacleOnly)
	{
		// Format any and an empty targetName match every prefab. An obstacle prefab is refused
		// after an obstacle tile, a turn is refused unless allowed, and obstacleOnly keeps
		// obstacle prefabs only.
		return (format == Tile.TileFormat.any || prefab.format == format)
			&& (string.IsNullOrEmpty(targetName) || prefab.name == targetName)
			&& !(prevTileWasObstacle && prefab.obstacle)
			&& (allowTurns || !prefab.turn)
			&& (!obstacleOnly || prefab.obstacle);
	}

	/// <summary>
	/// Puts the tile and everything on it back in the pools. Rings still flying to the counter are
	/// counted first.
	/// </summary>
	public void ResetTile(Tile tile, TileGenerator generator)
	{
		// A tile already parked is skipped, so resetting it twice cannot list it twice in
		// freeTiles.
		if (tile.available)
			return;
		foreach (RingGroup group in new RingGroup[] { tile.ringGroup, tile.jumpRingGroup })
		{
			if (group == null)
				continue;
			if (RingCollect.GetInstance != null)
				RingCollect.GetInstance.EarlyAbortRingGroupCollect(group);
			group.Off();
			group.transform.parent = objectPool;
			group.transform.position = generator.poolPosition;
			freeRingGroups.Add(group);
		}
		// Cleared so that a later reset cannot add the same group to freeRingGroups again.
		tile.ringGroup = null;
		tile.jumpRingGroup = null;
		foreach (TileAccessory accessory in tile.accessoryList)
		{
			// The tile drops its slide collider when that collider belongs to an accessory being
			// returned.
			if (tile.slideCollider == accessory.slideCollider)
				tile.slideCollider = null;
			ReturnObject(accessory.gameObject);
		}
		tile.accessoryList.Clear();
		// Powerups are not in accessoryList, so they are found by searching the children, inactive
		// ones included.
		foreach (PowerupControl powerup in tile.GetComponentsInChildren<PowerupControl>(true))
			ReturnObject(powerup.gameObject);
		tile.currentPowerUp = null;

		// PlaceObject may have changed type and obstacle, so both are reset from the prefab; a
		// name with no prefab gives Normal and no obstacle.
		Tile prefab = tilePrefabs.Find(p => p.name == tile.name);
		tile.currentType = prefab != null ? prefab.currentType : Tile.TileType.Normal;
		tile.obstacle = prefab != null && prefab.obstacle;
		tile.playerAlreadyTurned = false;
		tile.forbidPowerUp = false;
		tile.ringCounter = 0;
		tile.ringLength = 0;
		foreach (Collider col in tile.colliders)
			col.enabled = false;
		foreach (Rigidbody body in tile.rigidBodies)
			body.isKinematic = true;
		// Every child tagged GrindStart, inactive ones included, is switched back on for the next
		// use.
		ShowRailStarts(tile.transform);
		tile.transform.parent = tilePool;
		tile.transform.position = generator.poolPosition;
		tile.transform.rotation = Quaternion.identity;
		tile.gameObject.SetActive(false);
		// Set before the tile is listed, so any tile in a free list counts as available.
		tile.available = true;
		FreeTiles(tile.name).Add(tile);
	}

	public RingGroup GetRingGroupFromPool()
	{
		if (freeRingGroups.Count > 0)
		{
			// Reused groups come last-in first-out; a new one is loaded only when none is free.
			RingGroup group = freeRingGroups[freeRingGroups.Count - 1];
			freeRingGroups.RemoveAt(freeRingGroups.Count - 1);
			return group;
		}
		RingGroup fresh = Instantiate((RingGroup)Resources.Load(OBJECTS_PATH + RING_GROUP_NAME, typeof(RingGroup)));
		fresh.name = RING_GROUP_NAME;
		return fresh;
	}

	Tile NewTile(Tile prefab)
	{
		Tile tile = Instantiate(prefab);
		// Replaces Unity's "(Clone)" name with the prefab name, which keys freeTiles and the
		// prefab lookup in ResetTile.
		tile.name = prefab.name;
		return tile;
	}

	List<Tile> FreeTiles(string name)
	{
		List<Tile> free;
		if (!freeTiles.TryGetValue(name, out free))
		{
			free = new List<Tile>();
			freeTiles[name] = free;
		}
		return free;
	}

	/// <summary>
	/// An accessory takes over the tile's stumble type (and makes it an obstacle tile) unless it is
	/// a Normal one; its colliders stay off until TileGenerator reaches the tile.
	/// </summary>
	void PlaceObject(Tile tile, string name, Vector3 localPosition)
	{
		GameObject obj = TakeObject(name);
		// TakeObject has already logged the missing object; the tile is left without it.
		if (obj == null)
			return;
		PowerupControl powerup = obj.GetComponent<PowerupControl>();
		if (powerup != null)
		{
			// A powerup is attached through AddToScene; anything else is parented here. Both then
			// get the local position.
			powerup.AddToScene(tile, 0);
		}
		else
		{
			obj.transform.parent = tile.transform;
			obj.transform.localRotation = Quaternion.identity;
		}
		obj.transform.localPosition = localPosition;
		TileAccessory accessory = obj.GetComponent<TileAccessory>();
		if (accessory != null)
		{
			// Flagged in use so TakeObject will not hand it out again.
			accessory.SetIsInPool(false);
			foreach (Collider col in accessory.colliders)
				col.enabled = false;
			tile.accessoryList.Add(accessory);
			// Normal accessories leave the tile as it is. When several accessories are not Normal,
			// the last one placed sets the type.
			if (accessory.goesOnTileType != Tile.TileType.Normal)
			{
				tile.currentType = accessory.goesOnTileType;
				tile.obstacle = true;
			}
			if (accessory.slideCollider != null)
				tile.slideCollider = accessory.slideCollider;
		}
	}

	GameObject TakeObject(string name)
	{
		List<GameObject> pool;
		if (!objects.TryGetValue(name, out pool))
		{
			pool = new List<GameObject>();
			objects[name] = pool;
		}
		// A linear scan over every instance of this name: an accessory is free when flagged in the
		// pool, and a powerup is free when it has no tile.
		foreach (GameObject obj in pool)
		{
			TileAccessory accessory = obj.GetComponent<TileAccessory>();
			PowerupControl powerup = obj.GetComponent<PowerupControl>();
			if ((accessory != null && accessory.GetIsInPool()) || (powerup != null && powerup.tile == null))
				return obj;
		}
		GameObject prefab = Resources.Load(OBJECTS_PATH + name, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			UtilScript.LogError("No tile object " + name);
			return null;
		}
		GameObject fresh = Instantiate(prefab);
		fresh.name = name;
		TileAccessory freshAccessory = fresh.GetComponent<TileAccessory>();
		if (freshAccessory != null)
		{
			// Collider and rigidbody lists are gathered once, inactive children included.
			// PlaceObject and ReturnObject switch them through these lists.
			freshAccessory.colliders = new List<Collider>(fresh.GetComponentsInChildren<Collider>(true));
			freshAccessory.rigidBodies = new List<Rigidbody>(fresh.GetComponentsInChildren<Rigidbody>(true));
			freshAccessory.physicsObjects = freshAccessory.rigidBodies.Count > 0;
		}
		// The new object is parked through ReturnObject, which flags it free and turns off its
		// physics. It is then handed out, and PlaceObject flags it in use again.
		ReturnObject(fresh);
		pool.Add(fresh);
		return fresh;
	}

	void ReturnObject(GameObject obj)
	{
		TileAccessory accessory = obj.GetComponent<TileAccessory>();
		if (accessory != null)
		{
			accessory.SetIsInPool(true);
			foreach (Collider col in accessory.colliders)
				col.enabled = false;
			foreach (Rigidbody body in accessory.rigidBodies)
				body.isKinematic = true;
		}
		PowerupControl powerup = obj.GetComponent<PowerupControl>();
		if (powerup != null)
			powerup.RemoveFromScene(powerup.tile);
		ShowRailStarts(obj.transform);
		obj.transform.parent = objectPool;
		// Needs InitializePools to have set tileGenerator; before that this line throws.
		obj.transform.position = tileGenerator.poolPosition;
		obj.transform.rotation = Quaternion.identity;
	}

	static void ShowRailStarts(Transform root)
	{
		// Includes root itself and inactive children.
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			if (t.CompareTag("GrindStart"))
				t.gameObject.SetActive(true);
		}
	}

	static Vector3 ToVector(object value)
	{
		// The list needs at least three elements; fewer throw, and extra ones are ignored.
		List<object> xyz = (List<object>)value;
		return new Vector3((float)NumberConverter.Convert(xyz[0], typeof(float)), (float)NumberConverter.Convert(xyz[1], typeof(float)),
			(float)NumberConverter.Convert(xyz[2], typeof(float)));
	}
}
