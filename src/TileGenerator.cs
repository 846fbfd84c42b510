/*
 * Builds the track ahead of the player as a 7x7 grid of pooled tiles. Update watches how far the
 * player has moved from the current tile's center and calls GenerateTileMap. That method shifts
 * the grid back one column, finds the path end in column 5 and asks BuildTile for a new tile in
 * column 6 plus any sideways tiles. BuildTile picks each tile by one of three routes: solo play
 * with weighted random picks, replay of a stored list of tile tags, or a normal run with weighted
 * picks, forced follow-up chains and a finish tile near the track's end. The weighted picks use
 * cumulative ranges that SortTiles builds from the fetched tile JSON, and the tags of tiles picked
 * in solo and normal play are stored when the finish is built. Start allocates the map and calls
 * Init, which resets the per-run counters, the weight tables and the seeded map.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only one instance is kept through myInstance; any later copy destroys its own GameObject in
/// Awake.
/// </summary>
public class TileGenerator : MonoBehaviour
{
    [HideInInspector]
    public int tileCount;
    /// <summary>
    /// While this is false outside the main menu, Update does no generation and ShiftTileMap
    /// ignores shift requests.
    /// </summary>
    public bool startGame = false;
    private PlayerController player;
    /// <summary>
    /// Refreshed in Init and in every Update, because the player's position can change between
    /// runs.
    /// </summary>
    private Transform playerTransform;

    [HideInInspector]
    public Tile currentTile;
    [HideInInspector]
    public Tile nextTile;

    [HideInInspector]
    public Vector3 currentTileCenter;
    private TilePoolManager poolMgr;
    public TileWeightManager tileWeightMgr;
    private PowerupManager powerupMgr;
	private GameHud gameHud;

    //containers
    public Transform poolGameObject;
    public Tombstone tombstone;
    public string tombstoneName;
    public Transform startTileGroup;
    public Transform tiles;

    //tile map
    private Tile[,] tileMap;
    private int[] tileArray = { 1, 2, 3, 4, 5 };
    private int straightCounter = 8;
    /// <summary>
    /// Update returns at once while this is false; Init turns it back on.
    /// </summary>
    public bool tileGeneratorOn = true;

    //for tutorial
    [HideInInspector]
    public bool tutorial = false;
    public Transform tutorialTriggers;
    /// <summary>
    /// Filled from the children of tutorialTriggers in Init when it is left null.
    /// </summary>
    public TutorialTriggerMessage[] tutorialTriggerArray;

    //tutorial state, changed by touch screens and tutorial triggers
    public int tutorialState = 0;

    //stores the last distance a new track was generated at
    private int lastDistanceMilestone = 0;

    /// <summary>
    /// Passed to the pool with every tile request. Awake and Init both reset it to Road.
    /// </summary>
    public TileSet currentTileSet = TileSet.Road;
    public enum TileSet { Road, Roof, Yard, RoadTerrain, RoofTerrain, YardTerrain };
    /// <summary>
    /// Headings returned by GetCurrentDirection from the player's yaw.
    /// </summary>
    public enum Direction { F, L, R, B };

    private static TileGenerator myInstance;
    /// <summary>
    /// Returns the existing instance, or creates an unnamed GameObject with a new TileGenerator.
    /// That component's Awake runs inside AddComponent, sees myInstance still null and claims it.
    /// </summary>
    public static TileGenerator GetInstance
    {
        get
        {
            if (myInstance == null)
            {
                GameObject newObj = new GameObject(string.Empty);
                myInstance = newObj.AddComponent<TileGenerator>();
            }
            return myInstance;
        }
    }

    private int tilesSinceLastTurn = 0;
    public int powerupCounter = 0;
    [HideInInspector]
    public Vector3 poolPosition = new Vector3(0f, -100f, 0f);
    private int pitLength = 0;

    private int roofCounter = -1;
    private int yardCounter = -1;
    public int roadCounter = -1;
    private int roofTilesBeforeExit = 30;
    private int yardTilesBeforeExit = 20;

    private int mountCounter;
    private bool nextTileChange;
    [HideInInspector]
    public Transform secondTileLocation;

    //Is 0 if we shouldn't force straights.
    [HideInInspector]
    public float forceStraights;

    private GameModeItem gameMode;
    private WeightingProfiler weightingProfiler;

    /// <summary>
    /// access this to change powerup that's to be placed in the next tile
    /// </summary>
    private PowerupControl powerupToAdd = null;

    ///<summary>
    /// used to prevent more than 1 truck from spawning at a time 
    /// since you need to go through a dead end before you need another truck, set this to true after spawning a truck
    /// and check in the tile generator / powerup manager if it's true, don't spawn a truck if so
    /// </summary>
    [HideInInspector]
    public bool preventTruck = false;

    /// <summary>
    /// 789678 - Convert dollar milestones to buckets
    /// </summary>
    private List<int> bucksMilestones;

    /// <summary>
    /// Restored from the KeychainPrefs key currentBucksMilestone in Init, and 0 when the key is
    /// absent.
    /// </summary>
    private int currentBucksMilestone;

    /// <summary>
    /// Read in Init, with a default of 10.
    /// </summary>
    private int bucketsPerThousand;

    /// <summary>
    /// List of spins milestones for this trip
    /// </summary>
    private List<int> spinsMilestones;

    /// <summary>
    /// 789678 - Convert dollar milestones to buckets
    /// </summary>
    private int currentSpinsMilestone;

    private int powerupBuffer;

    /// <summary>
    /// Counts down the tiles left before a mystery box is tried. BuildTile lowers it only on the
    /// solo route and restarts it after a box has been added.
    /// </summary>
    private int soloPowerupCounter = 0;

    /// <summary>
    /// Maps each tile name to its settings dictionary from the JSON's Random section; these are the
    /// candidates for weighted picks.
    /// </summary>
    private Dictionary<string, object> randomTiles;
    /// <summary>
    /// Tiles that are built only by name, through a ForceNextTile chain or a replayed tag.
    /// </summary>
    private Dictionary<string, object> forcedTiles;
    /// <summary>
    /// Set when a pick or a chain ends. The next normal or solo build is then a plain straight,
    /// recorded as tag 0.
    /// </summary>
    private bool needSpacer = false;
    private string tileToForce;
    /// <summary>
    /// Builds left in the current forced chain. While it is above 0, BuildTile skips random
    /// picking.
    /// </summary>
    private int numTilesToForce = 0;
    /// <summary>
    /// Looked up in two ways: by tile name to get an integer tag, and by the string form of a tag
    /// to get a tile name back during replay.
    /// </summary>
    private Dictionary<string,object> tileTags;
    //789500 - Keep a list of tiles for store to A/B test fillquotes
    private List<int> tileList;
    [HideInInspector]
    public bool readTilesFromList = false;

    /// <summary>
    /// Next index into tilesToRead during replay. It moves forward on every replayed tile, whatever
    /// the tag.
    /// </summary>
    private int currTileToRead = 0;

    /// <summary>
    /// Tags loaded from GameState by LoadTiles and read in order while readTilesFromList is set.
    /// </summary>
    private int[] tilesToRead = null;

    /// <summary>
    /// One tile's half-open cumulative range [weightRangeLow, weightRangeHigh). A roll r selects
    /// the tile when low &lt;= r &lt; high.
    /// </summary>
    public struct TileWeight
    {
        public string name;
        public int weightRangeLow;
        public int weightRangeHigh;
    }
    /// <summary>
    /// Ranges built from Weight. The list below uses WeightSecondHalf where an entry gives one.
    /// </summary>
    List<TileWeight> tileWeights;
    List<TileWeight> tileWeightsSecondHalf;
    private int totalWeight = 0;
    /// <summary>
    /// End of the EnterLeftOnly block. The center block runs from here to rightCenterWeightBound,
    /// and the right-only block from there to totalWeight.
    /// </summary>
    private int leftCenterWeightBound = 0;
    private int rightCenterWeightBound = 0;
    private int totalWeightSecondHalf = 0;
    private int leftCenterWeightBoundSecondHalf = 0;
    private int rightCenterWeightBoundSecondHalf = 0;
    private Queue<Tile> turnSectionQueue;

    /// <summary>
    /// 215089 - when true, this overrides anything in the tile generator's queries for passedHalf. results are used in GetRandomWeightVal to compare to PlayerController.trackLength to determine which weighting to use
    /// </summary>
    private bool ignoreSecondHalfWeights = false;

    /// <summary>
    /// Set once in BuildTile when the distance passes half of trackLength; cleared by Init.
    /// </summary>
    private bool passedHalf = false;
    /// <summary>
    /// Set when the finish tile is built, after which Update stops calling GenerateTileMap.
    /// </summary>
    private bool doneFinish = false;

    /// <summary>
    /// Starts at 1 and rises with each checkpoint granted. GetTileFromPool compares it with
    /// (distance + 60) / 500.
    /// </summary>
    private int checkpointNumber;

    /// <summary>
    /// Exit codes from the MyExits list of the last tile that ended a pick or a chain.
    /// GetRandomWeightVal narrows its roll by them, and the list is empty after Init.
    /// </summary>
    private List<int> currentExits = new List<int>();

    /// <summary>
    /// Keeps the first instance. A later copy destroys its whole GameObject and returns before it
    /// can change any shared state.
    /// </summary>
    private void Awake()
    {
        if (myInstance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            myInstance = this;
        }

        // Initial current terrain set
        currentTileSet = TileSet.Road;

    }

    /// <summary>
    /// Allocates the map before Init runs, because Init's InitializeTileMap writes into it.
    /// Afterwards the pool manager sets up its pools against this generator.
    /// </summary>
    void Start()
    {
		if (secondTileLocation == null) secondTileLocation = DisableStart.instance.secondTile;

		if (gameHud == null) gameHud = GameHud.GetInstance;
        
        // Indexed [row, column]. The first index is the lateral slot 0..6, with 3 as the player's
        // line and an x offset of (row - 3) * 10. The second is depth 0..6, where column 1 holds
        // the current tile and column 6 the farthest tile built.
        tileMap = new Tile[7, 7];
        //main start calls Init
        Init();
        poolMgr = TilePoolManager.GetInstance;
        poolMgr.InitializePools(this);
    }

    /// <summary>
    /// Resets all per-run state: settings-driven counters, milestone lists, cached scene
    /// references, pooled tiles left under tiles, the weight tables and the seeded map. Start calls
    /// it, and it is public so a later run can call it again.
    /// </summary>
    public void Init()
    {
        // Random.Range on ints excludes its maximum, so with the default settings the first solo
        // mystery box comes after 50 to 99 tiles.
        soloPowerupCounter = UnityEngine.Random.Range(FetchSettings.GetInstance.GetSetting<int>(50, "soloMinNumTilesPowerup"), FetchSettings.GetInstance.GetSetting<int>(100, "soloMaxNumTilesPowerup"));

        // While the stored LIFE_COUNT_KEY value is below this setting (default 15), the first-half
        // weights stay in use after the halfway point.
        ignoreSecondHalfWeights = (KeychainPrefs.GetInt(GuiMenuStats.LIFE_COUNT_KEY, 0) < FetchSettings.GetInstance.GetSetting<int>(
            15, "numRacesToIgnoreSecondHalfWeights"));

        passedHalf = false;
        checkpointNumber = 1;
        numTilesToForce = 0;
        needSpacer = false;
        // tileList restarts empty, so the list stored at the finish holds only this run's tags.
        tileList = new List<int>();
        currentExits = new List<int>();
        currTileToRead = 0;
        doneFinish = false;

        //789678 - Convert driving milestones to currencies
        //789732 - Use List with Remote Settings
        bucksMilestones = FetchSettings.GetInstance.GetListSetting<int>(new List<int>(), "BucksMilestones");

        //789678 - Convert driving milestones to currencies
        //789732 - Use List with Remote Settings
        spinsMilestones = FetchSettings.GetInstance.GetListSetting<int>(new List<int>(), "SpinsMilestones");

        //789678 - Convert driving milestones to currencies
        bucketsPerThousand = FetchSettings.GetInstance.GetSetting<int>(10, "BucketsPerThousand");

        //789678 - Convert driving milestones to currencies
        //Cannot continue if milestones list has no entries
        if (bucksMilestones.Count == 0)
        {
            // Fallback values keep both milestone lists non-empty when the setting is missing or
            // empty.
            UtilScript.Log("Fetching Bucks Milestones failed, setting to 1000, 2000, 3000");
            bucksMilestones.Add(1000);
            bucksMilestones.Add(2000);
            bucksMilestones.Add(3000);
        }

        //If spins milestone list is empty, we can't continue the game.
        if (spinsMilestones.Count == 0)
        {
            UtilScript.Log("Fetching Spins Milestones failed, setting to 500, 3500, 10000");
            spinsMilestones.Add(500);
            spinsMilestones.Add(3500);
            spinsMilestones.Add(10000);
        }

        //789678 - Convert driving milestones to currencies
        if (KeychainPrefs.HasKey("currentBucksMilestone"))
        {
            currentBucksMilestone = KeychainPrefs.GetInt("currentBucksMilestone");
        }
        else
        {
            currentBucksMilestone = 0;
        }

        //789678 - Convert driving milestones to currencies
        if (KeychainPrefs.HasKey("currentSpinsMilestone"))
        {
            currentSpinsMilestone = KeychainPrefs.GetInt("currentSpinsMilestone");
        }
        else
        {
            currentSpinsMilestone = 0;
        }

        // Manager references are cached only once; later calls to Init reuse them.
        if (player == null)
        {
            player = PlayerController.GetInstance;
            playerTransform = player.transform;
            powerupMgr = PowerupManager.instance;
            weightingProfiler = WeightingProfiler.instance;
        }
        // Scene objects left unset in the inspector are found through DisableStart and
        // ObjectFinder.
        if (!startTileGroup)
            startTileGroup = DisableStart.instance.gameObject.transform;
        if (!poolGameObject)
            poolGameObject = ObjectFinder.mapping[ObjectFinder.ObjectName.Pool].transform;
        if (!tiles)
            tiles = ObjectFinder.mapping[ObjectFinder.ObjectName.Tiles].transform;
        if (!tutorialTriggers)
            tutorialTriggers = ObjectFinder.mapping[ObjectFinder.ObjectName.TutorialTriggers].transform;
        if (tutorialTriggerArray == null)
        {
            tutorialTriggerArray = tutorialTriggers.GetComponentsInChildren<TutorialTriggerMessage>();
        }

        // Reactivates the start group, whose DisableStart component supplies the six seed tiles
        // for InitializeTileMap.
        startTileGroup.gameObject.SetActive(true);

        //save player transform reference, player transform values are accessed twice because player's position might
        //have shifted on hardspawn since last call to Init
        playerTransform = player.transform;
        currentTileCenter = playerTransform.position;

        // Every Tile still parented under tiles from a previous run is handed back to the pool.
        // This local array hides the tileArray field of the same name.
        Tile[] tileArray = tiles.GetComponentsInChildren<Tile>();
        foreach (Tile t in tileArray)
        {
            poolMgr.ResetTile(t.GetComponent<Tile>(), this);
        }

        currentTileSet = TileSet.Road;

        // The weight tables are rebuilt only when a FetchTiles instance exists; otherwise the
        // previous tables stay in place.
        if (FetchTiles.GetInstance)
            SortTiles(FetchTiles.GetInstance.tilesJson);

        tutorialState = 0;

        lastDistanceMilestone = 0;
        tilesSinceLastTurn = 0;
        powerupCounter = 0;
        mountCounter = 100;
        straightCounter = 0;
        roofCounter = 0;
        yardCounter = 0;
        roadCounter = 0;
        forceStraights = 0f;
        TileWeightManager.currentDictionary = -1;

        tileGeneratorOn = true;
	    powerupToAdd = null;

        // Seeds lane 3 with the start tiles and points currentTile, nextTile and currentTileCenter
        // at them.
        InitializeTileMap();

        gameMode = (GameModeItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);

    }

    /// <summary>
    /// Sets up dictionaries for our tile randomization based on a json dictionary from the FetchTiles
    /// script. Sets up weight values for each tile.
    /// </summary>
    /// <param name="tileJson">Tile json.</param>
    void SortTiles(Dictionary<string, object> tileJson)
    {
        // A null JSON leaves the old tables untouched.
        if (tileJson == null)
            return;
        // The Random and Forced sections are required, since the indexer throws
        // KeyNotFoundException for a missing key. Tags is optional.
        randomTiles = (Dictionary<string, object>)tileJson["Random"];
        forcedTiles = (Dictionary<string, object>)tileJson["Forced"];
        if (tileJson.ContainsKey("Tags"))
            tileTags = (Dictionary<string, object>)tileJson["Tags"];
        // Totals restart at 0 so the rebuilt ranges begin at 0. Worked example for the three
        // passes: a left-only A with weight 10, a center B with 20 and a right-only C with 5 give
        // A [0,10), B [10,30) and C [30,35), with leftCenterWeightBound 10, rightCenterWeightBound
        // 30 and totalWeight 35.
        totalWeight = 0;
        leftCenterWeightBound = 0;
        rightCenterWeightBound = 0;
        totalWeightSecondHalf = 0;
        leftCenterWeightBoundSecondHalf = 0;
        rightCenterWeightBoundSecondHalf = 0;
        tileWeights = new List<TileWeight>();
        tileWeightsSecondHalf = new List<TileWeight>();

        //GET TILES FOR ENTER LEFT ONLY
        foreach(string key in randomTiles.Keys)
        {
            Dictionary<string, object> value = (Dictionary<string, object>)(randomTiles[key]);
            // Every entry must carry EnterLeftOnly and EnterRightOnly booleans for these casts.
            if (!(bool)(value["EnterLeftOnly"]))
                continue;
            int weight = (int)NumberConverter.Convert(value["Weight"], typeof(int));
            TileWeight newTileWeight = new TileWeight();
            newTileWeight.name = key;
            newTileWeight.weightRangeLow = totalWeight;
            totalWeight += weight;
            newTileWeight.weightRangeHigh = totalWeight;
            tileWeights.Add(newTileWeight);
            // Without WeightSecondHalf, the same weight is reused for the second-half table.
            if (value.ContainsKey("WeightSecondHalf"))
            {
                weight = (int)NumberConverter.Convert(value["WeightSecondHalf"], typeof(int));
            }
            newTileWeight = new TileWeight();
            newTileWeight.name = key;
            newTileWeight.weightRangeLow = totalWeightSecondHalf;
            totalWeightSecondHalf += weight;
            newTileWeight.weightRangeHigh = totalWeightSecondHalf;
            tileWeightsSecondHalf.Add(newTileWeight);
        }
        // Rolls below this value select EnterLeftOnly tiles.
        leftCenterWeightBound = totalWeight;
        leftCenterWeightBoundSecondHalf = totalWeightSecondHalf;
        //GET TILES THAT ARE NOT LEFT OR RIGHT
        foreach(string key in randomTiles.Keys)
        {
            Dictionary<string, object> value = (Dictionary<string, object>)(randomTiles[key]);
            // Entries flagged EnterLeftOnly or EnterRightOnly are left out of the center block. An
            // entry with both flags set gets a range in both the left and the right block.
            if ((bool)(value["EnterLeftOnly"]) || (bool)(value["EnterRightOnly"]))
                continue;
            int weight = (int)NumberConverter.Convert(value["Weight"], typeof(int));
            TileWeight newTileWeight = new TileWeight();
            newTileWeight.name = key;
            newTileWeight.weightRangeLow = totalWeight;
            totalWeight += weight;
            newTileWeight.weightRangeHigh = totalWeight;
            tileWeights.Add(newTileWeight);
            if (value.ContainsKey("WeightSecondHalf"))
            {
                weight = (int)NumberConverter.Convert(value["WeightSecondHalf"], typeof(int));
            }
            newTileWeight = new TileWeight();
            newTileWeight.name = key;
            newTileWeight.weightRangeLow = totalWeightSecondHalf;
            totalWeightSecondHalf += weight;
            newTileWeight.weightRangeHigh = totalWeightSecondHalf;
            tileWeightsSecondHalf.Add(newTileWeight);
        }
        // Rolls from here up to totalWeight select EnterRightOnly tiles.
        rightCenterWeightBound = totalWeight;
        rightCenterWeightBoundSecondHalf = totalWeightSecondHalf;
        //GET TILES FOR ENTER RIGHT ONLY
        foreach(string key in randomTiles.Keys)
        {
            Dictionary<string, object> value = (Dictionary<string, object>)(randomTiles[key]);
            if (!(bool)(value["EnterRightOnly"]))
                continue;
            int weight = (int)NumberConverter.Convert(value["Weight"], typeof(int));
            TileWeight newTileWeight = new TileWeight();
            newTileWeight.name = key;
            newTileWeight.weightRangeLow = totalWeight;
            totalWeight += weight;
            newTileWeight.weightRangeHigh = totalWeight;
            tileWeights.Add(newTileWeight);
            if (value.ContainsKey("WeightSecondHalf"))
            {
                weight = (int)NumberConverter.Convert(value["WeightSecondHalf"], typeof(int));
            }
            newTileWeight = new TileWeight();
            newTileWeight.name = key;
            newTileWeight.weightRangeLow = totalWeightSecondHalf;
            totalWeightSecondHalf += weight;
            newTileWeight.weightRangeHigh = totalWeightSecondHalf;
            tileWeightsSecondHalf.Add(newTileWeight);
        }
    }

    /// <summary>
    /// 789500 - Clears the list of a previous run. tileList tracks all the tiles for each run.
    /// </summary>
    public void ResetTileList()
    {
        Debug.LogError("TileGenerator.ResetTileList()");
        // Turns replay off so BuildTile returns to picking tiles, and starts an empty tag list.
        readTilesFromList = false;
        tileList = new List<int>();
    }

    /// <summary>
    /// 789500 - Clears the tile list from previous runs. tileMap stores tiles and ensures they connect correctly. 
    /// </summary>
    public void ResetTileMap()
    {
        Debug.LogError("TileGenerator.ResetTileMap()");
        // Replaces the map with a fresh 7x7 array, so no cells from a previous run remain, then
        // reseeds it.
        tileMap = new Tile[7, 7];
        InitializeTileMap();
    }

    /// <summary>
    /// Runs every frame. It refreshes cached references and dictionaries, and advances the map
    /// whenever the player is more than half a tile from currentTileCenter. A broken path under or
    /// ahead of the player ends the run here.
    /// </summary>
    void Update()
    {

        if (tileGeneratorOn == false) return;

        tilesSinceLastTurn = 0;
        roadCounter = 100;
        if (player == null)
        {
            player = PlayerController.GetInstance;
            playerTransform = player.transform;
            powerupMgr = PowerupManager.instance;
        }
        // In the main menu, generation continues without startGame or a living player, with
        // forceStraights set to 2. Outside it, a dead player or a game not yet started ends the
        // frame here.
        if (gameHud.inMainMenu)
        {
            forceStraights = 2;
        }
        else if (player.dead || !startGame) return;
        UpdateTileProbabilities();

        playerTransform = player.transform;
        // Tutorial runs skip SetDictionaries.
        if (!tutorial)
            tileWeightMgr.SetDictionaries();
        // Tiles are 10 units apart, so 5 units is the midpoint to the next cell. The z check below
        // uses the center the x branch may just have moved, so both fire in one frame only if the
        // player is still more than 5 units away on z.
        if (Mathf.Abs(playerTransform.position.x - currentTileCenter.x) > 5f)
        {
            if (!doneFinish)
                GenerateTileMap();
            // Cleared on every crossing, even after the finish when nothing is generated.
            player.lastTripTile = null;
        }
        if (Mathf.Abs(playerTransform.position.z - currentTileCenter.z) > 5f)
        {
            if (!doneFinish)
                GenerateTileMap();
            player.lastTripTile = null;
        }

        // The same path check as in GenerateTileMap, but here a break calls GameOver(false).
        if (currentTile == null || nextTile == null || !currentTile.pathTile)
        {
            UtilScript.Log(Environment.StackTrace);
            UtilScript.Log("Game over 1: in update function");
            UtilScript.Log("tile map:\n " + PrintTileMap());
            UtilScript.Log("Current tile " + (currentTile != null ? currentTile.name + " of type " + currentTile.currentType : "none") + " at position " + currentTileCenter + " and player is at " + playerTransform.position);
            if (player != null)
            {
                UtilScript.Log("Last 3 player movements: " + player.lastMovement1 + ", " + player.lastMovement2 + ", " + player.lastMovement3);
                player.GameOver(false);
            }
        }
    }

    private void UpdateTileProbabilities()
    {
        var distance = player.Distance;
        if (distance < 500)
        {
            if (lastDistanceMilestone != 500)
            {
                lastDistanceMilestone = 500;
            }

        }
    }

	/// <summary>
	/// Loads the tiles.
	/// </summary>
	public void LoadTiles() {
		// Switches BuildTile to replay only when GameState holds a stored tag list; otherwise the
		// current mode stays.
		if (GameState.instance.GetTileList () != null) {
			readTilesFromList = true;
			tilesToRead = GameState.instance.GetTileList ();
		}
	}

    /// <summary>
    /// This function zero's the tile matrix and places the 6 pre-set tiles in the center
    /// of the tiles array
    /// </summary>
    void InitializeTileMap()
    {
        // DisableStart must supply at least six tiles. They fill lane 3, columns 1 to 6, so the
        // player starts on [3,1] with five tiles queued ahead.
        Tile[] tileScript = startTileGroup.GetComponent<DisableStart>().startPathTiles;
        for (int i = 0; i < 6; i++)
        {
            tileMap[3, i + 1] = tileScript[i];
        }
        currentTileCenter = tileMap[3, 1].transform.position;
        currentTile = tileMap[3, 1];
        nextTile = tileMap[3, 2];

    }

    Direction GetCurrentDirection()
    {
        // Sorts the yaw into 90-degree sectors centred on 0, 90, 180 and 270. For example, 100
        // degrees lies in [45,135) and gives R.
        float yRotation = playerTransform.rotation.eulerAngles.y % 360;
        if ((yRotation < 45) || (yRotation >= 315))
        {
            return Direction.F;
        }
        else if ((yRotation < 135) && (yRotation >= 45))
        {
            return Direction.R;
        }
        else if ((yRotation < 225) && (yRotation >= 135))
        {
            return Direction.B;
        }
        else if ((yRotation < 315) && (yRotation >= 225))
        {
            return Direction.L;
        }
        // Reached only when the yaw fits no sector, for example NaN, because every comparison with
        // NaN is false.
        UtilScript.Log("Something odd happened in Get Current Direction");
        return Direction.B;
    }
    /// <summary>
    /// This function handles the creation of new tiles, it keeps track of the current track
    /// its forcing and moves the track ahead per the forcing method
    /// </summary>
    public void GenerateTileMap()
    {

        //double breaks prevention
        if (nextTile == null)
        {
            return;
        }
        Tile createdTile = null;
        // The per-step counters move once per generation, before the shift.
        powerupCounter++;
        mountCounter++;
        roadCounter--;
        tilesSinceLastTurn++;
        straightCounter++;
        // The shift moves the old column 6 into column 5, where the path end is searched, and
        // leaves column 6 empty.
        ShiftTileMap();

        //Look for a path tile end
        int i = 0;
        // Finds the lowest lane whose column-5 tile is a path tile with a forward exit. If there
        // is none, i ends at 7.
        for (i = 0; i <= 6; i++)
        {
            if (tileMap[i, 5] != null && (tileMap[i, 5].exitForward && tileMap[i, 5].pathTile))
                break;
        }

        // i <= 6 is tested first, so lane 7 is never indexed.
        if (i <= 6 && tileMap[i, 5].exitForward)
        {
            int pathRow = i;
            // The new tile sits in the same lane, 50 units ahead (five 10-unit columns past the
            // current center), at x offset (i - 3) * 10. For i = 4 that is x +10.
            tileMap[pathRow, 6] = BuildTile(((float)i - 3f) * 10f, 0f, 50f, tileMap[pathRow, 5], 0);

	        createdTile = tileMap[pathRow, 6];
            // Walks right toward lane 5. Wherever the tile in the current lane has a right exit,
            // the next lane gets a tile entered at 90 degrees, so a run of right exits grows a row
            // of side tiles.
            while (pathRow != 5)
            {
                if (tileMap[pathRow, 6] != null && tileMap[pathRow, 6].exitRight && tileMap[pathRow, 6].pathTile)
                {
                    pathRow++;
                    tileMap[pathRow, 6] = BuildTile(((float)pathRow - 3f) * 10f, 0f, 50f, tileMap[pathRow - 1, 6], 90);
                }
                else
                {
                    pathRow++;
                }

            }
            pathRow = i;
            // Then walks left toward lane 1 in the same way, entering each new tile at 270
            // degrees.
            while (pathRow != 1)
            {
                if (tileMap[pathRow, 6] != null && tileMap[pathRow, 6].exitLeft && tileMap[pathRow, 6].pathTile)
                {
                    pathRow--;
                    tileMap[pathRow, 6] = BuildTile(((float)pathRow - 3f) * 10f, 0f, 50f, tileMap[pathRow + 1, 6], 270);
                }
                else
                {
                    pathRow--;
                }
            }
        }

        // After the shift, the player's tile is [3,2]'s former neighbour [3,1] and the next tile
        // is [3,2].
        nextTile = tileMap[3, 2];
        currentTile = tileMap[3, 1];
        // A current tile whose tCounter is 0 or below lifts the one-truck limit.
        if (currentTile != null && currentTile.tCounter <= 0)
        {
            preventTruck = false;
        }

        //If there is a single break in the tile path, Game.Over()
        if (currentTile == null || nextTile == null || !currentTile.pathTile)
        {
            // A broken path logs the map and freezes time with timeScale 0. Update keeps running,
            // and its matching check then leads to GameOver.
            UtilScript.Log(Environment.StackTrace);
            UtilScript.Log("Game over 2: in GenerateTileMap function");
            UtilScript.Log("tile map:\n " + PrintTileMap());
            UtilScript.Log("Current tile " + (currentTile != null ? currentTile.name + " of type " + currentTile.currentType : "none") + " at position " + currentTileCenter + " and player is at " + playerTransform.position);
            UtilScript.Log("Last 3 player movements: " + player.lastMovement1 + ", " + player.lastMovement2 + ", " + player.lastMovement3);
            Time.timeScale = 0;
        }

        // The tile the player now stands on gets live physics and enabled colliders.
        ActivatePhysicOnsTile(currentTile);

        //this should help when the player is still moving forward, but potentially before the next tile is finished
        if (nextTileChange)
        {
            //stop the player from faling off of the tile before it's finished
	        player.floor = GameValues.roofFloor;
	        player.ramp = false;

            //reset nextTileChange
            nextTileChange = false;
        }

        //this makes the accessory bodies kinematic and enables their colliders
        foreach (TileAccessory accessory in currentTile.accessoryList)
        {
            foreach (Rigidbody body in accessory.rigidBodies)
            {
                body.isKinematic = true;
            }
            foreach (Collider col in accessory.colliders)
            {
                //308468 - moved this up here, because AccessoryHolder.On() calls RampScript.On() before this. And the ramp script was turning the ramp back off
                col.enabled = true;
            }
        }

        //389580 - Fix for tiles falling on you
        for (int row = 2; row < 5; row++)
        {
            for (int column = 1; column < 7; column++)
            {
                // Covers rows 2 to 4 (the player's lane and its two neighbours) and columns 1 to
                // 6. Each tile receives its depth column and the run speed.
                if (tileMap[row, column])
                {
                    tileMap[row, column].Tilt(column, player.runSpeed);
                }
            }
        }
    }

    public void RotateTile(Tile tile, Direction direction)
    {
    }



    private bool ScanForExit()
    {
        nextTile = tileMap[3, 2];
        ShiftTileMap();
        //Look for a path tile end
        int i = 0;
        for (i = 0; i <= 6; i++)
        {
            if (tileMap[i, 5] != null && (tileMap[i, 5].exitForward))
                break;
        }
        nextTile = tileMap[3, 2];
        return true;
    }

    /// <summary>
    /// This method is used to turn on physics and colliders on a tile
    /// </summary>
    /// <param name="target">Tile whose physics are to be activated</param>
    private void ActivatePhysicOnsTile(Tile target)
    {
        // Rigidbodies are made non-kinematic so the physics engine moves them.
        if (target.rigidBodies.Count > 0)
        {
            foreach (Rigidbody body in target.rigidBodies)
            {
                body.isKinematic = false;
            }
        }
        if (target.colliders.Count > 0)
        {
            foreach (Collider col in target.colliders)
            {
                // Colliders named Ring, or with ShortFence in their name, are left as they are.
                if (col.name != "Ring" && !col.name.Contains("ShortFence"))
                {
                    col.enabled = true;
                }
            }
        }

        foreach (TileAccessory accessory in target.accessoryList)
        {
            // Null accessories are skipped.
            if (accessory != null && accessory.colliders.Count > 0)
            {
                foreach (Collider col in accessory.colliders)
                {
                    col.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// This function moves the matrix forward by removing tiles that are behind the player
    /// and adding in new tiles in front if the player
    /// </summary>
    private void ShiftTileMap()
    {
        // Outside the main menu, nothing shifts until startGame is set.
        if (!startGame && !gameHud.inMainMenu)
            return;

        // Returns the column-0 tiles to the pool, except start tiles, and also the side tiles at
        // [2,1] and [4,1]. Start tiles are not pooled; the shift below only drops them from the
        // map.
        for (int i = 0; i <= 6; i++)
        {
            for (int j = 0; j < 1; j++)
            {
                if (tileMap[i, j] != null && !tileMap[i, j].startTile)
                {
                    poolMgr.ResetTile(tileMap[i, j], this);
                    tileMap[i, j] = null;
                }
            }
            if (tileMap[2, 1] != null)
            {
                poolMgr.ResetTile(tileMap[2, 1], this);
                tileMap[2, 1] = null;
            }
            if (tileMap[4, 1] != null)
            {
                poolMgr.ResetTile(tileMap[4, 1], this);
                tileMap[4, 1] = null;
            }

        }

        // Every lane moves one column toward the player: column c takes column c + 1. The old
        // column 0 drops out and the old current tile moves to column 0.
        for (int i = 0; i < 6; i++)
        {
            tileMap[0, i] = tileMap[0, i + 1];
            tileMap[1, i] = tileMap[1, i + 1];
            tileMap[2, i] = tileMap[2, i + 1];
            tileMap[3, i] = tileMap[3, i + 1];
            tileMap[4, i] = tileMap[4, i + 1];
            tileMap[5, i] = tileMap[5, i + 1];
            tileMap[6, i] = tileMap[6, i + 1];
        }

        // Column 6 is cleared for GenerateTileMap to fill.
        for (int i = 0; i <= 6; i++)
        {
            tileMap[i, 6] = null;
        }

        // The center follows the new current tile, so [3,1] must hold a tile after the shift.
        currentTileCenter = tileMap[3, 1].transform.position;
    }

    /// <summary>
    /// 783830 - Find a tile from the pool with optional parameters
    /// </summary>
    /// <param name="targetName">Target name of the tile if looking for a specific one</param>
    private Tile GetTileFromPool(Vector3 newLocation, Tile.TileFormat type = Tile.TileFormat.any, string targetName = "", 
                                bool allowTurns = true, bool prevTileWasObstacle = false, Dictionary<string, object> objectLocations = null, bool addCheckpoint = false)
    {
        
        
        // Outside the menu and solo play, a straight request earns a checkpoint whenever (distance
        // + 60) / 500 exceeds checkpointNumber, even if the caller passed false. Example:
        // checkpointNumber 1 at distance 450 gives 1.02, so a checkpoint is added and the next one
        // waits for a distance above 940.
        if (!gameHud.inMainMenu && type == Tile.TileFormat.straight && ((player.Distance + 60.0f) / 500.0f) > checkpointNumber && !gameHud.soloGame)
        {
            checkpointNumber++;
            addCheckpoint = true;
        }
        // Every other choice, including the current tile set, passes through to the pool manager.
        return poolMgr.GetTileFromPool(newLocation, currentTileSet, prevTileWasObstacle, type, targetName, allowTurns, false, 
            objectLocations,addCheckpoint);
    }
    /// <summary>
    /// This function generates the obstacle sections for the track
    /// </summary>
    /// <param name="xOffset">the amount on the x axis to offset backwards</param>
    /// <param name="yOffset">the amount on the y axis to offset backwards</param>
    /// <param name="zOffset">the amount on the z axis to offset forwards</param>
    /// <returns>a the next tile in the section</returns>
    private Tile BuildTile(float xOffset, float yOffset, float zOffset, Tile prevTile, int entrance = -1)
    {
        // passedHalf stays set once the distance passes half of the track length. From then on,
        // weighted picks use the second-half table unless ignoreSecondHalfWeights is set.
        if (!passedHalf && player.Distance > player.trackLength * 0.5f)
        {
            passedHalf = true;
        }

        // Offsets are relative to the current tile's center, so callers pass lane and depth
        // offsets in world units.
        Vector3 buildLocation = new Vector3(currentTileCenter.x + xOffset,
                                 currentTileCenter.y + yOffset,
                                 currentTileCenter.z + zOffset);
        Tile createdTile = null;
        Dictionary<string, object> tileToSpawn = null;
        //If solo, we need to build a dynamic track
        if (gameHud.soloGame)
        {
            // The solo route has no finish tile and no end-of-track straights; only the
            // mystery-box countdown moves here.
            soloPowerupCounter--;
            //Normal building
            if (numTilesToForce <= 0)
            {
                //Check for spacer tile
                if (needSpacer)
                {
                    // Tag 0 marks a plain straight in tileList, and replay turns a 0 back into
                    // one.
                    tileList.Add(0);
                    createdTile = GetTileFromPool(buildLocation,
                                               Tile.TileFormat.straight,
                                               allowTurns: false,
                                               prevTileWasObstacle: true);
                    needSpacer = false;
                }
                else
                {
                    numTilesToForce = 0;
                    bool forceSecondHalfWeights = false;
                    // Solo picks flip a coin between the first-half and second-half tables instead
                    // of following the distance.
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        forceSecondHalfWeights = true;
                    }
                    int tileChoice = GetRandomWeightVal(forceSecondHalfWeights);
                    // Checks each Random entry against the roll by finding its range by name, and
                    // builds the one whose [low, high) holds the roll. An entry with no listed
                    // range keeps 0..0 and can never match.
                    foreach (string key in randomTiles.Keys)
                    {
                        tileToSpawn = (Dictionary<string, object>)(randomTiles[key]);
                        TileWeight lowAndHigh = new TileWeight();
                        lowAndHigh.weightRangeLow = 0;
                        lowAndHigh.weightRangeHigh = 0;
                        if (forceSecondHalfWeights)
                        {
                            foreach (TileWeight tw in tileWeightsSecondHalf)
                            {
                                if(tw.name == key)
                                {
                                    lowAndHigh = tw;
                                }
                            }
                        }
                        else
                        {
                            foreach(TileWeight tw in tileWeights)
                            {
                                if (tw.name == key)
                                {
                                    lowAndHigh = tw;
                                }
                            }
                        }

                        if (tileChoice >= lowAndHigh.weightRangeLow && tileChoice < lowAndHigh.weightRangeHigh)
                        {
                            //Found tile 
                            tileList.Add((int)NumberConverter.Convert(tileTags[key], typeof(int)));
                            // The picked name must have a tag in tileTags and an Objects
                            // dictionary. The tag is recorded so the run can be replayed.
                            createdTile = GetTileFromPool(buildLocation,
                                                       Tile.TileFormat.straight,
                                                       allowTurns: false,
                                                       prevTileWasObstacle: true,
                                                       objectLocations: (Dictionary<string,object>)(tileToSpawn["Objects"]),
                                                       addCheckpoint: false);
                            // ForceNextTile starts a chain: the named forced tile is built on the
                            // next NumTilesToForce builds (default 1), and no spacer is queued
                            // yet.
                            if (tileToSpawn.ContainsKey("ForceNextTile"))
                            {
                                tileToForce = (string)(tileToSpawn["ForceNextTile"]);
                                numTilesToForce = 1;
                                if (tileToSpawn.ContainsKey("NumTilesToForce"))
                                {
                                    object temp = NumberConverter.Convert(tileToSpawn["NumTilesToForce"], typeof(int));
                                    numTilesToForce = (int)temp;
                                }
                            }
                            else
                            {

                                // When a pick ends without a chain, its MyExits replace
                                // currentExits for the next roll, and a spacer straight is queued.
                                if (tileToSpawn.ContainsKey("MyExits"))
                                {
                                    currentExits = new List<int>();
                                    foreach (object exit in(tileToSpawn["MyExits"] as List<object>))
                                    {
                                        object o = NumberConverter.Convert(exit, typeof(int));
                                        if (o != null)
                                        {
                                            currentExits.Add((int)o);
                                        }
                                    }
                                }
                                needSpacer = true;
                            }
                            // Stops scanning once a tile has been built.
                            break;
                        }
                    }
                }
            }
            //Forced
            else
            {
                // Example: with NumTilesToForce 3, the forced tile is built on this call and the
                // next two. On the third call the count reaches 0, and the forced tile's own
                // ForceNextTile, if it has one, continues the chain.
                numTilesToForce--;
                if (forcedTiles.ContainsKey(tileToForce))
                {
                    tileToSpawn = (Dictionary<string, object>)(forcedTiles[tileToForce]);
                    tileList.Add((int)NumberConverter.Convert(tileTags[tileToForce], typeof(int)));
                    createdTile = GetTileFromPool(buildLocation,
                                               Tile.TileFormat.straight,
                                               allowTurns: false,
                                               prevTileWasObstacle: true,
                                               objectLocations: (Dictionary<string, object>)(tileToSpawn["Objects"]),
                                               addCheckpoint: false);

                    if (numTilesToForce <= 0)
                    {
                        if (tileToSpawn.ContainsKey("ForceNextTile"))
                        {
                            tileToForce = (string)(tileToSpawn["ForceNextTile"]);
                            numTilesToForce = 1;
                            if (tileToSpawn.ContainsKey("NumTilesToForce"))
                            {
                                object temp = NumberConverter.Convert(tileToSpawn["NumTilesToForce"], typeof(int));
                                numTilesToForce = (int)temp;
                            }
                        }
                        else
                        {

                            if (tileToSpawn.ContainsKey("MyExits"))
                            {
                                currentExits = new List<int>();
                                foreach (object exit in (tileToSpawn["MyExits"] as List<object>))
                                {
                                    object o = NumberConverter.Convert(exit, typeof(int));
                                    if (o != null)
                                    {
                                        currentExits.Add((int)o);
                                    }
                                }
                            }
                            needSpacer = true;
                        }
                    }
                }
                else
                {
                    // A forced name missing from forcedTiles gives a plain straight, and the count
                    // still runs down.
                    tileList.Add(0);
                    createdTile = GetTileFromPool(buildLocation,
                                               Tile.TileFormat.straight,
                                               allowTurns: false,
                                               prevTileWasObstacle: true);
                }
            }

            //This is a catch to make sure something is always added to the track
            if (createdTile == null)
            {
                // Clears tileToSpawn so the ring setup below does not act on the last entry the
                // scan visited.
                tileToSpawn = null;
                tileList.Add(0);
                createdTile = GetTileFromPool(buildLocation,
                                   allowTurns: false,
                                   type: Tile.TileFormat.straight,
                                   prevTileWasObstacle: true);
            }
        }
        else if (readTilesFromList)
        {
			// Replay route. Spacers and chains are not worked out again, because they were
			// recorded as tags and come back in order. Menu tiles copy the previous tile's
			// obstacle flag, and the finish comes at the same distance as in normal play.
			if (gameHud.inMainMenu)
            {
                createdTile = GetTileFromPool(buildLocation,
                                   Tile.TileFormat.straight,
                                   allowTurns: false,
                                   prevTileWasObstacle: prevTile.obstacle);
			}
            else if ((player.Distance > player.trackLength - 60f) && !doneFinish)
            {
                // Finish colliders are enabled at once, as soon as the tile is built.
                doneFinish = true;
                createdTile = GetTileFromPool(buildLocation,
                                   Tile.TileFormat.finish,
                                   allowTurns: false,
                                   prevTileWasObstacle: true);
                foreach(Collider col in createdTile.colliders)
                {
                    col.enabled = true;
                }
            }
			else if (currTileToRead >= tilesToRead.Length)
			{
				// When the stored tags run out, the array is dumped and the run ends with
				// GameOver(true); no tile is built.
				PrintTileArrayDebugInfo ();
				player.GameOver (true);
			}
			else
			{
				//Find the contents of tile at 0
				if (tilesToRead [currTileToRead] == 0)
				{
					// Tag 0 and unknown tags both give a plain straight. Every replay branch moves
					// the index on by one.
					currTileToRead++;
					createdTile = GetTileFromPool(buildLocation,
									   Tile.TileFormat.straight,
									   allowTurns: false,
									   prevTileWasObstacle: true);
				}
				else if(!tileTags.ContainsKey(tilesToRead[currTileToRead].ToString()))
				{
					currTileToRead++;
					createdTile = GetTileFromPool(buildLocation,
									   Tile.TileFormat.straight,
									   allowTurns: false,
									   prevTileWasObstacle: true);
				}
				else
				{
					// The tag is looked up by its string form. The resulting name is sought first
					// among Random entries, then among Forced entries.
					string tileName = tileTags[tilesToRead[currTileToRead].ToString()].ToString();
			        if (randomTiles.ContainsKey(tileName))
			        {
						currTileToRead++;
				        tileToSpawn = (Dictionary<string, object>)(randomTiles[tileName]);
					    createdTile = GetTileFromPool(buildLocation,
										   Tile.TileFormat.straight,
										   allowTurns: false,
										   prevTileWasObstacle: true,
										   objectLocations: (Dictionary<string, object>)(tileToSpawn["Objects"]),
                                           addCheckpoint: false);
					}
					else if (forcedTiles.ContainsKey(tileName))
					{
						currTileToRead++;
						tileToSpawn = (Dictionary<string, object>)(forcedTiles[tileName]);
	                    createdTile = GetTileFromPool(buildLocation,
							                          Tile.TileFormat.straight,
	                                                  allowTurns: false,
							                          prevTileWasObstacle: true,
	                                                  objectLocations: (Dictionary<string, object>)(tileToSpawn["Objects"]),
                                                      addCheckpoint: false);
					}
					else
					{
						currTileToRead++;
	                    createdTile = GetTileFromPool(buildLocation,
							                          Tile.TileFormat.straight,
							                          allowTurns: false,
							                          prevTileWasObstacle: true);
					}
				}
			}
        }
        else
        {
            // Normal route, checked in this order: menu straight, finish once the distance passes
            // trackLength - 60, plain straights from trackLength - 90, then forced chains or
            // weighted picks. Example with trackLength 1000: distance 920 gives a straight and 950
            // gives the finish.
            if (gameHud.inMainMenu)
            {
                createdTile = GetTileFromPool(buildLocation,
                                   Tile.TileFormat.straight,
                                   allowTurns: false,
                                   prevTileWasObstacle: prevTile.obstacle);
            }
            else if ((player.Distance > player.trackLength - 60f) && !doneFinish)
            {
                doneFinish = true;
                createdTile = GetTileFromPool(buildLocation,
                                   Tile.TileFormat.finish,
                                   allowTurns: false,
                                   prevTileWasObstacle: true);
                // This run's tags are stored together with the finish, so LoadTiles can replay
                // them later.
                GameState.instance.StoreTileList(tileList);
                foreach (Collider col in createdTile.colliders)
                {
                    col.enabled = true;
                }
            }
            else if (player.Distance > player.trackLength - 90f)
            {
                //Bring it down 30 so there's time for the finish line to spawn
                tileList.Add(0);
                createdTile = GetTileFromPool(buildLocation,
                                   Tile.TileFormat.straight,
                                   allowTurns: false,
                                   prevTileWasObstacle: true);
            }
            else if (numTilesToForce <= 0)
            {
                //Check for spacer tile
                if (needSpacer)
                {
                    tileList.Add(0);
                    createdTile = GetTileFromPool(buildLocation,
                                               Tile.TileFormat.straight,
                                               allowTurns: false,
                                               prevTileWasObstacle: true);
                    needSpacer = false;
                }
                else
                {
                    numTilesToForce = 0;
                    // The roll is narrowed by currentExits. After Init the list is empty, so the
                    // first roll covers only the center and right-only blocks.
                    int tileChoice = GetRandomWeightVal();
                    foreach (string key in randomTiles.Keys)
                    {
                        tileToSpawn = (Dictionary<string, object>)(randomTiles[key]);
                        TileWeight lowAndHigh = new TileWeight();
                        lowAndHigh.weightRangeLow = 0;
                        lowAndHigh.weightRangeHigh = 0;
                        // The second-half table is used only when passedHalf holds and
                        // ignoreSecondHalfWeights does not, matching the range GetRandomWeightVal
                        // rolled in.
                        if (passedHalf && !ignoreSecondHalfWeights)
                        {
                            foreach (TileWeight tw in tileWeightsSecondHalf)
                            {
                                if (tw.name == key)
                                {
                                    lowAndHigh = tw;
                                }
                            }
                        }
                        else
                        {
                            foreach (TileWeight tw in tileWeights)
                            {
                                if (tw.name == key)
                                {
                                    lowAndHigh = tw;
                                }
                            }
                        }

                        if (tileChoice >= lowAndHigh.weightRangeLow && tileChoice < lowAndHigh.weightRangeHigh)
                        {
                            //Found tile 
                            tileList.Add((int)NumberConverter.Convert(tileTags[key], typeof(int)));
                            createdTile = GetTileFromPool(buildLocation,
                                                       Tile.TileFormat.straight,
                                                       allowTurns: false,
                                                       prevTileWasObstacle: true,
                                                       objectLocations: (Dictionary<string, object>)(tileToSpawn["Objects"]),
                                                       addCheckpoint: false);

                            if (tileToSpawn.ContainsKey("ForceNextTile"))
                            {
                                tileToForce = (string)(tileToSpawn["ForceNextTile"]);
                                numTilesToForce = 1;
                                if (tileToSpawn.ContainsKey("NumTilesToForce"))
                                {
                                    object temp = NumberConverter.Convert(tileToSpawn["NumTilesToForce"], typeof(int));
                                    numTilesToForce = (int)temp;
                                }
                            }
                            else
                            {

                                if (tileToSpawn.ContainsKey("MyExits"))
                                {
                                    currentExits = new List<int>();
                                    foreach (object exit in (tileToSpawn["MyExits"] as List<object>))
                                    {
                                        object o = NumberConverter.Convert(exit, typeof(int));
                                        if (o != null)
                                        {
                                            currentExits.Add((int)o);
                                        }
                                    }
                                }
                                needSpacer = true;
                            }
                            break;
                        }
                    }
                }
            }
            //Forced
            else
            {
                // Same chain handling as on the solo route: count down, build the forced tile, and
                // at 0 either chain on or take the tile's exits and queue a spacer.
                numTilesToForce--;
                if (forcedTiles.ContainsKey(tileToForce))
                {
                    tileToSpawn = (Dictionary<string, object>)(forcedTiles[tileToForce]);
                    tileList.Add((int)NumberConverter.Convert(tileTags[tileToForce], typeof(int)));
                    createdTile = GetTileFromPool(buildLocation,
                                               Tile.TileFormat.straight,
                                               allowTurns: false,
                                               prevTileWasObstacle: true,
                                               objectLocations: (Dictionary<string, object>)(tileToSpawn["Objects"]),
                                               addCheckpoint: false);

                    if (numTilesToForce <= 0)
                    {
                        if (tileToSpawn.ContainsKey("ForceNextTile"))
                        {
                            tileToForce = (string)(tileToSpawn["ForceNextTile"]);
                            numTilesToForce = 1;
                            if (tileToSpawn.ContainsKey("NumTilesToForce"))
                            {
                                object temp = NumberConverter.Convert(tileToSpawn["NumTilesToForce"], typeof(int));
                                numTilesToForce = (int)temp;
                            }
                        }
                        else
                        {

                            if (tileToSpawn.ContainsKey("MyExits"))
                            {
                                currentExits = new List<int>();
                                foreach (object exit in (tileToSpawn["MyExits"] as List<object>))
                                {
                                    object o = NumberConverter.Convert(exit, typeof(int));
                                    if (o != null)
                                    {
                                        currentExits.Add((int)o);
                                    }
                                }
                            }
                            needSpacer = true;
                        }
                    }
                }
                else
                {
                    tileList.Add(0);
                    createdTile = GetTileFromPool(buildLocation,
                                               Tile.TileFormat.straight,
                                               allowTurns: false,
                                               prevTileWasObstacle: true);
                }
            }

            //This is a catch to make sure something is always added to the track
            if (createdTile == null)
            {
                tileToSpawn = null;
                tileList.Add(0);
                createdTile = GetTileFromPool(buildLocation,
                                   allowTurns: false,
                                   type: Tile.TileFormat.straight,
                                   prevTileWasObstacle: true);
            }
        }

        // In non-solo runs within 100 units of the end, each new tile gets DisableRailStart and
        // live physics straight away.
        if (player.Distance > player.trackLength - 100 && !gameHud.soloGame)
        {
            createdTile.DisableRailStart();
            ActivatePhysicOnsTile(createdTile);
        }

        // Only the solo route lowers this counter. If AddMysteryBox returns false, the counter
        // stays negative and the next tile tries again; on success it restarts at 50 to 99 with
        // the default settings.
        if (soloPowerupCounter < 0)
        {
            if (createdTile.AddMysteryBox())
            {
                soloPowerupCounter = UnityEngine.Random.Range(
                    FetchSettings.GetInstance.GetSetting<int>(50, "soloMinNumTilesPowerup"),
                    FetchSettings.GetInstance.GetSetting<int>(100, "soloMaxNumTilesPowerup"));
            }
        }

        // The tile is activated and parented under tiles, which Init later scans to return
        // leftover tiles to the pool.
        createdTile.gameObject.SetActive(true);
        createdTile.transform.parent = tiles;

        // Menu tiles skip wax rings and queued powerups.
        if (gameHud.inMainMenu)
        {
            return createdTile;
        }

        // Entries built by name must hold WaxActive. When it is true they also need WaxArc,
        // WaxHigh (unless WaxArc is true) and WaxShift. Rings come from the pool, sit at the
        // tile's originalRingPos turned 90 degrees about y, and get OnlyJump, High or their
        // default layout before the shift is applied.
        if (tileToSpawn != null && (bool)(tileToSpawn["WaxActive"]))
        {
            RingGroup rings = poolMgr.GetRingGroupFromPool();
            createdTile.ringGroup = rings;
            rings.transform.parent = createdTile.transform;
            rings.transform.localPosition = createdTile.originalRingPos;
            Quaternion rotAny = Quaternion.identity;
            rotAny.eulerAngles = new Vector3(0, 90, 0);
            rings.transform.localRotation = rotAny;
            rings.On();
            if ((bool)(tileToSpawn["WaxArc"]))
                rings.ApplyLayout(RingGroup.RingLayout.OnlyJump);
            else if((bool)(tileToSpawn["WaxHigh"]))
                rings.ApplyLayout(RingGroup.RingLayout.High);
            object shift = NumberConverter.Convert(tileToSpawn["WaxShift"], typeof(int));
            createdTile.ringGroup.ApplyShift(createdTile, (int)shift);
        }

        // A queued powerup goes onto this tile with the entrance angle the caller passed. The slot
        // is then cleared, so the powerup is placed only once.
        if (powerupToAdd != null)
        {
            powerupToAdd.AddToScene(createdTile, entrance);
            powerupToAdd = null;
        }

        return createdTile;
    }

    //random weightval will be from 0 to (see if) or (see else) depending on what exits the previous tile has
    //so if the previous tile has exits -2 and 2, the val will be between leftCenterWeightBound and rightCenterWeightBound,
    //which will avoid returning tiles that are left only or right only
    private int GetRandomWeightVal(bool forceSecondHalfWeights = false)
    {
        int weightVal = 0;

        // An exit 0 opens the full range. With the SortTiles example (bounds 10 and 30, total 35):
        // exits {-2, 2} roll in [10,30), center only; {-2} rolls in [0,30), left-only or center;
        // any other list, including an empty one, rolls in [10,35). Random.Range on ints excludes
        // its maximum, which matches the half-open ranges.
        if (currentExits.Contains(0))
        {
			// Second-half bounds apply after the halfway point unless they are being ignored, or
			// whenever the solo route forces them.
			if ((passedHalf && !ignoreSecondHalfWeights) || forceSecondHalfWeights)
				weightVal = UnityEngine.Random.Range(0, totalWeightSecondHalf);
			else
                weightVal = UnityEngine.Random.Range(0, totalWeight);
        }
        else if (currentExits.Contains(-2) && currentExits.Contains(2))
        {
            if ((passedHalf && !ignoreSecondHalfWeights) || forceSecondHalfWeights)
                weightVal = UnityEngine.Random.Range(leftCenterWeightBoundSecondHalf, rightCenterWeightBoundSecondHalf);
            else
                weightVal = UnityEngine.Random.Range(leftCenterWeightBound, rightCenterWeightBound);
        }
        else if (currentExits.Contains(-2))
        {
            if ((passedHalf && !ignoreSecondHalfWeights) || forceSecondHalfWeights)
                weightVal = UnityEngine.Random.Range(0, rightCenterWeightBoundSecondHalf);
            else
                weightVal = UnityEngine.Random.Range(0, rightCenterWeightBound);
        }
        else
        {
            if ((passedHalf && !ignoreSecondHalfWeights) || forceSecondHalfWeights)
                weightVal = UnityEngine.Random.Range(leftCenterWeightBoundSecondHalf, totalWeightSecondHalf);
            else
                weightVal = UnityEngine.Random.Range(leftCenterWeightBound, totalWeight);
        }
        return weightVal;
    }

    public bool ShowTombstone(string friendName)
    {

        // Outside the menu, the name is stored and true is returned; in the menu the request is
        // refused.
        if (!gameHud.inMainMenu)
        {
            tombstoneName = friendName;
            return true;
        }
        return false;
    }

    public bool TombstonePending()
    {
        // A tombstone counts as pending while a name is waiting or the tombstone object is active.
        if ((tombstoneName != null && tombstoneName.Length > 0) || (tombstone && tombstone.IsActive()))
            return true;
        return false;
    }

    /// <summary>
    /// Gets the floor height for the player to land on a tile
    /// </summary>
    /// <returns>The floor for tile.</returns>
    /// <param name="aTile">A tile.</param>
    public float GetFloorForTile(Tile aTile)
    {
        // Road and Yard share roadYardFloor. Roof and every Terrain set use roofFloor.
        if (aTile.myTileSet == TileSet.Road || aTile.myTileSet == TileSet.Yard)
        {
            return GameValues.roadYardFloor;
        }
        else
        {
            return GameValues.roofFloor;
        }
    }

    /// <summary>
    /// This method returns an enum that describes what layout of rings to apply to the created tile
    /// </summary>
    /// <param name="createdTile">The Tile that will get added rings</param>
    /// <param name="prevTile">The Last Tile before created tile</param>
    RingGroup.RingLayout GetRingLayoutToAdd(Tile createdTile, Tile prevTile)
    {
        //jump, high, flat, and slideovergap will need rings on their tile choice
        bool addRings = (createdTile.ringLayout != RingGroup.RingLayout.NoRings);

        // A tile with no ring layout that is not a path tile returns at once and leaves the
        // counters alone.
        if (!addRings && !createdTile.pathTile)
            return RingGroup.RingLayout.NoRings;

        //we will force some spacer into the track if there hasn't been a spacer in a while.
        //Same thing if there are too many rings in a row already.
        createdTile.ringCounter = prevTile.ringCounter;
        // ringLength counts ringed tiles in a row and ringCounter counts ringless ones; both are
        // carried over from prevTile.
        createdTile.ringLength = prevTile.ringLength;

        bool wasForced = false;
        // After more than four ringed tiles in a row, this tile is forced to be ringless.
        if (addRings && createdTile.ringLength > 4)
        {
            createdTile.ringLength = 0;
            addRings = false;
            wasForced = true;
        }

        //389580 - Fix for tiles falling on you
        //If a ringgroup is already on both, no (FlatAndJump) rings
        bool forcedRingsFromRingGroup = false;
        // An active ring group or jump-ring group on prevTile bypasses the spacing rule below.
        if(prevTile)
        {
            if (prevTile.ringGroup && prevTile.ringGroup.on)
            {
                forcedRingsFromRingGroup = true;
            }
            if (prevTile.jumpRingGroup && prevTile.jumpRingGroup.on)
            {
                forcedRingsFromRingGroup = true;
            }
        }
        if (prevTile && !forcedRingsFromRingGroup)
        {
            // While the number of ringless tiles since the last ringed one is below
            // tileWeightMgr.noRings, this tile stays ringless.
            if (createdTile.ringCounter < tileWeightMgr.noRings)
            {
                createdTile.ringLength = 0;
                addRings = false;
            }
            else if (createdTile.ringLayout != RingGroup.RingLayout.NoRings)
            {
                addRings = true;
            }
        }
        else if (!wasForced && (createdTile.ringLayout != RingGroup.RingLayout.NoRings))
        {
            addRings = true;
        }

		//Don't add rings on a road tile if the prev tile was a roof tile
		if (prevTile && prevTile.myTileSet == TileGenerator.TileSet.Roof && createdTile.myTileSet == TileGenerator.TileSet.Road)
		{
			// A step from Roof to Road also forbids a powerup on the new tile.
			addRings = false;
			createdTile.forbidPowerUp = true;
		}

		//Rings are on
		RingGroup.RingLayout ret = createdTile.ringLayout;
        if (!addRings)
        {
            ret = RingGroup.RingLayout.NoRings;
        }

        //Only allow jump rings if it's a Slide Under Death type or on a Yard_Pit with stumble right
        //Don't let jump rings unless accessories won't block them
        bool addJump = (createdTile.currentType == Tile.TileType.SlideAvoidDeath);
        // SlideAvoidDeath tiles and Yard StumbleCenter tiles cannot carry jump rings: FlatAndJump
        // drops to OnlyFlat, and OnlyJump drops to no rings.
        bool stumble1 = (createdTile.myTileSet == TileGenerator.TileSet.Yard && createdTile.currentType == Tile.TileType.StumbleCenter);
		if (addJump || stumble1)
        {
            if (RingGroup.RingLayoutIncludesJump(ret))
            {
                //Add only flat rings
                if (ret == RingGroup.RingLayout.FlatAndJump)
                {
                    ret = RingGroup.RingLayout.OnlyFlat;
                }
                else if (ret == RingGroup.RingLayout.OnlyJump)
                {
                    addRings = false;
                    ret = RingGroup.RingLayout.NoRings;
                }
            }
        }

        // Tiles with accessories keep only the jump rings of a FlatAndJump layout.
        if (createdTile.accessoryList.Count > 0 && ret == RingGroup.RingLayout.FlatAndJump)
        {
            //Add only jump rings
            ret = RingGroup.RingLayout.OnlyJump;
        }

        // Example: three ringed tiles followed by this ringed one give ringLength 4 and
        // ringCounter 0. A ringless tile resets ringLength to 0 and adds one to ringCounter.
        if (addRings)
        {
            createdTile.ringLength++;
            createdTile.ringCounter = 0;
        }
        else
        {
            createdTile.ringLength = 0;
            createdTile.ringCounter++;
        }

        return ret;
    }

    /// <summary>
    /// Builds a text view of the tile map for debugging
    /// </summary>
    public string PrintTileMap()
    {
        string tileMapString = string.Empty;
        // Prints depth 6 first, so the farthest column is the top line, and each line lists lanes
        // 0 to 6. X is an empty cell, S a straight path tile and O an obstacle; non-path tiles and
        // turns both print as T.
        for (int i = 6; i >= 0; i--)
        {
            for (int j = 0; j <= 6; j++)
            {
                if (tileMap[j, i] != null)
                {
                    if (!tileMap[j, i].pathTile)
                    {
                        tileMapString += "T";
                    }
                    else
                    {
                        if (tileMap[j, i].obstacle)
                        {
                            tileMapString += "O";
                        }
                        else if (tileMap[j, i].turn)
                        {
                            tileMapString += "T";
                        }
                        else
                        {
                            tileMapString += "S";
                        }
                    }
                }
                else
                {
                    tileMapString += "X";
                }
            }
            tileMapString += '\n';
        }
        return tileMapString;
    }

    void PrintTileNames()
    {
        string tileMapString = string.Empty;
        // Same layout as PrintTileMap, but with tab-separated tile names and NULL for empty cells.
        for (int i = 6; i >= 0; i--)
        {
            for (int j = 0; j <= 6; j++)
            {
                if (tileMap[j, i] != null)
                {
                    tileMapString += tileMap[j, i].name + "  \t";
                }
                else
                {
                    tileMapString += "NULL  \t";
                }
            }
            tileMapString += '\n';
        }

        //Make it work in all builds!
        UtilScript.Log(tileMapString);
    }

    private int CountExits(Tile tile)
    {
        // Returns 0 to 4, one for each open side.
        int exitCount = 0;

        if (tile.exitBack)
            exitCount++;
        if (tile.exitLeft)
            exitCount++;
        if (tile.exitForward)
            exitCount++;
        if (tile.exitRight)
            exitCount++;

        return exitCount;
    }

    void PrintTileArrayDebugInfo()
    {
        // Dumps the track length, the read index and every stored tag when a replay has run out of
        // tags.
        String DebugMessage = "=======TILE ARRAY DEBUG INFO=========";
        DebugMessage += "\ntrack length is " + player.trackLength;
        DebugMessage += "\ncurrTileToRead value is " + currTileToRead;
        DebugMessage += "\ntile array length is " + tilesToRead.Length;
        //Write tilesToRead
        DebugMessage += "\n[";
        foreach (int tileVal in tilesToRead)
        {
            DebugMessage += (tileVal + ", ");
        }
        DebugMessage += "]\n";
        DebugMessage += "=======END TILE ARRAY DEBUG INFO=======";
        UnityEngine.Debug.Log(DebugMessage);
    }

    
}
