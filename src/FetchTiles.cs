using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that loads the tiles file: the "Random" and "Forced" tile tables and the "Tags"
/// numbering that TileGenerator builds the track from.
/// </summary>
public class FetchTiles : FetchService
{
	private static FetchTiles myInstance;

	public Dictionary<string, object> tilesJson;

	public static FetchTiles GetInstance
	{
		get { return myInstance; }
	}

	protected override string BaseKeyString() { return "FetchTiles"; }
	protected override string RemoteFile() { return "tiles.txt"; }
	protected override string LocalCacheFile() { return "tiles.txt"; }
	protected override string ResourcesPath() { return "JSON/tiles"; }

	/// <summary>
	/// Only the first instance survives scene loads; later copies destroy their GameObject.
	/// </summary>
	protected override void Awake()
	{
		if (myInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A file that does not parse leaves the previous table in place.
	/// </summary>
	protected override void Parse(string contents)
	{
		Dictionary<string, object> json = FLIP.MiniJSON.Json.Deserialize(contents) as Dictionary<string, object>;
		if (json == null)
		{
			UtilScript.LogError("Error parsing tiles file");
			return;
		}
		tilesJson = json;
	}
}
