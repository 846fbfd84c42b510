/*
 * Runs the end-of-run bookkeeping and hands off to the next menu. Start calls InitGameOverScript
 * once, which caches singletons and calls LoadGameOverTextValues(false, null); that call only
 * refreshes store promotions and restores the high-score flag from prefs. A real game over calls
 * LoadGameOverTextValues(true, ...), which sends distance milestones, computes rings plus any
 * tricycle bonus, credits coins through the ringer and then runs DoThisRightAsGameOverDisplays.
 * That method brings in the panels, saves last-run and lifetime stats in TextUpdate, and on a real
 * game over dispatches to the solo, local or online handler by session state. The ring, bonus,
 * distance and score fields are filled in LoadGameOverTextValues and read later by TextUpdate and
 * the close callbacks, so the credit and display steps must follow that call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameOverScript : MonoBehaviour {

	
	public enum DeathType
	{
		None,
		Caught,
		Fence,
		Car,
		Flatbed,
		Hedge,
		KoiPond,
		Pool,
		Powerline,
		FallOffRoof,
		TreeBranch,
		Manhole,
		MovingTruck,
		Pit,
		SlideIntoWall,
		ToRoofSplat,
		SlideIntoTrench,
		ClothesLine,
		GnomeInvasion
	}
	
	private float distance;
	
	private float earnedRings;

	/// <summary>
	/// Play-count milestones. A progression event is sent only when the incremented solo counter
	/// equals an entry. The first entry starts the progression and later entries log to it. Counts
	/// past 100 still increment but send nothing.
	/// </summary>
	static int[] soloCounts = {1,2,3,4,5,6,7,8,9,10,15,20,25,30,35,40,50,60,70,80,100};
	/// <summary>
	/// Milestones for random online games, matched by exact equality in the same way as soloCounts.
	/// </summary>
	static int[] rndCounts = {1,2,3,4,5,10,15,20,30,40,50};
	static int[] friendCounts = {1,2,3,4,5,10,15,20,30,40,50};

	/// <summary>
	/// Extra coins added on top of the truncated earnedRings when the run used the tricycle. It is
	/// recomputed on every real game over.
	/// </summary>
	private int tricycleBonus;

	/// <summary>
	/// Read from KeychainPrefs in LoadGameOverTextValues and compared in TextUpdate to decide the
	/// high-score flag.
	/// </summary>
	private float roundScore;
	private float bestScore;
	
	/// <summary>
	/// Running sum and count of per-run FPS averages from HUDFPS, kept across game overs. A NaN
	/// average is left out of both.
	/// </summary>
	private float fpsTotal;
	private float fpsCounts;
	
	
	
	public string caught;
	public string hedge;
	public string constructionPit;
	public string movingTruck;
	public string car;
	public string flatbed;

	private PlayerController player;

	public BadgeScript storeBadge;
	
	private StoreManager storeManager;
	private RingCollect ringCollect;
	public ConsumableRinger ringer;

	public GameObject saleIcon;
	public Renderer buySomethingProdImg;
	private StoreItem buySomethingProd;
	
	public CollectionWonScript collectionWonPanel;

	private bool hasBeenStarted = false;

	/// <summary>
	/// PlayerPrefs key holding 1 when the last run beat the best score. TextUpdate writes it, and
	/// StampNewHSIfNecessary and LoadGameOverTextValuesFromPrefs read it.
	/// </summary>
	private static string LAST_WAS_HS_KEY = "lastHSGO";
	private static string LAST_DISTANCE_KEY = "lastDistGO";
	private static string LAST_GEMS_KEY = "lastGemsGO";
	private static string LAST_BONUS_GEMS_KEY = "lastBoGemsGO";
	private static string LAST_BUCKS_KEY = "lastBucksGO";
	private static string LAST_MULTI_KEY = "lastMultiGO";
	private static string LAST_SCORE_KEY = "lastScoreGO";
	
	private Vector3 centeredUpsellPosition;

	/// <summary>
	/// Singleton reference set by the first Awake. A later copy destroys its whole GameObject.
	/// </summary>
	public static GameOverScript instance;
	
	public ThrobbingIcon throbbableStartButton;
	
	public PanelTransitionUtil gameOverScoreTextPanel;
	public PanelTransitionUtil gameOverStatsTextPanel;
	
	public AudioClip stampSound;
	
	private SoundManager soundManager;
	
	/// <summary>
	/// When true, a non-game-over LoadGameOverTextValues call skips the prefs restore.
	/// ThrobStartButton clears it once the stats panel has come in.
	/// </summary>
	public bool aboutToShowOnGameOver = false;
	
	/// <summary>
	/// The first instance claims the singleton. A duplicate destroys its GameObject and returns
	/// before the text colours are set.
	/// </summary>
	private void Awake(){
		if(instance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}
		gemTextColor = new Color(49f/255f, 168f/255f, 255f/255f);
		buckTextColor = new Color(170f/255f, 255f/255f, 85f/255f, 12f);
	}
	
	// Use this for initialization
	public void Start () {
		InitGameOverScript();
	}
	private Color gemTextColor;
	private Color buckTextColor;
	
	private bool initialized = false;
	/// <summary>
	/// Guarded by initialized, so Start and outside callers run the body once. hasBeenStarted is
	/// set before LoadGameOverTextValues; without that, UpdateGameOverStuff inside it would return
	/// at once.
	/// </summary>
	public void InitGameOverScript(){
		if (initialized) return;
		initialized = true;
		soundManager = SoundManager.GetInstance;
		hasBeenStarted = true;
		
		GetStoreManager();
		
		player = PlayerController.GetInstance;

		ringCollect = RingCollect.GetInstance;

		LoadGameOverTextValues(false, null);
	}

	private void UpdateGemCount ()
	{
	}
	
	/// <summary>
	/// Lazily caches StoreManager.instance. If that is still null, the next call tries again.
	/// </summary>
	private StoreManager GetStoreManager()
	{
		if (storeManager == null){
			storeManager = StoreManager.instance;
		}
		return storeManager;
	}
	
	private void OnDisable(){
	}
	
	private void OnEnable(){
	}
	
	/// <summary>
	/// Counts finishes, refreshes consumables and picks a product to promote or advances the no-ads
	/// counter. A quit from pause still increments FinishCount and refreshes consumables, but it
	/// returns before product choice, the tutorial reset and UnloadHeadModes.
	/// </summary>
	public void UpdateGameOverStuff(){
		if (!hasBeenStarted)
			return;
		
		PlayerPrefs.SetInt("FinishCount", PlayerPrefs.GetInt("FinishCount", 0) + 1);
		
		UpdateGemCount();

		StoreManager.instance.UpdateConsumableValues();
		
		player = PlayerController.GetInstance;
		int availableProductCount = GetStoreManager().HowManyBuyable();
		// The remote setting showNoAds must equal 1. Its default of 0 means the no-ads offer is
		// off.
		bool noAdsShown = (FetchSettings.GetInstance.GetSetting<int>(0, new string[]{"showNoAds"}) == 1);
		if (GameHud.GetInstance.quitFromPause) {
			return;
		}
		buySomethingProd = null;
		bool noAdsPurchased = InventoryManager.instance.IsNoAdsPurchased();
		
		// When buyable products exist, GamesSinceNoAds rises each game. When the no-ads offer is
		// on, unpurchased and the count reaches noAdsButtonFreq (default 5), the counter resets
		// and buySomethingProd stays null. Otherwise a random buyable is chosen and the sale icon
		// shows its isOnSale. For example, with a frequency of 5, games 1 to 4 pick a product and
		// game 5 resets the counter.
		if (availableProductCount > 0) {
			int buyButtonFreq = FetchSettings.GetInstance.GetSetting<int>(5, new string[]{"noAdsButtonFreq"});
			if (saleIcon) saleIcon.SetActive(false);
			// Seeds 0 so the following read-plus-one yields 1 on the first game.
			if(!KeychainPrefs.HasKey("GamesSinceNoAds")) {
				KeychainPrefs.SetInt("GamesSinceNoAds", 0);
			}
			KeychainPrefs.SetInt("GamesSinceNoAds",KeychainPrefs.GetInt("GamesSinceNoAds") + 1);
			if (noAdsShown && KeychainPrefs.GetInt("GamesSinceNoAds") >= buyButtonFreq && !noAdsPurchased) {
				KeychainPrefs.SetInt("GamesSinceNoAds", 0);
			} else {
				StoreItem product = StoreManager.instance.GetRandomBuyable(true, true);
				if (product != null)
				{
					if(product.isOnSale){
						if (saleIcon) saleIcon.SetActive(true);
					}else {
						if(saleIcon) saleIcon.SetActive(false);
					}
					buySomethingProd = product;
				}
			}
		}
		else
		{
			// With nothing buyable, the counter advances only while the no-ads offer is on and
			// unpurchased. Reaching the frequency hides the sale icon and resets the counter.
			if(!noAdsPurchased && noAdsShown)
			{
				int buyButtonFreq = FetchSettings.GetInstance.GetSetting<int>(5, new string[]{"noAdsButtonFreq"});
				if(!KeychainPrefs.HasKey("GamesSinceNoAds")) KeychainPrefs.SetInt("GamesSinceNoAds", 0);
				KeychainPrefs.SetInt("GamesSinceNoAds",KeychainPrefs.GetInt("GamesSinceNoAds") + 1);
				if (noAdsShown && KeychainPrefs.GetInt("GamesSinceNoAds") >= buyButtonFreq && !noAdsPurchased) {
					if (saleIcon) saleIcon.SetActive(false);
					KeychainPrefs.SetInt("GamesSinceNoAds", 0);
				}
			}
			
		}
		
		GameHud.GetInstance.ResetTutorialMessages();
		player.UnloadHeadModes();
	}
	
	/// <summary>
	/// Waits 0.2 seconds before asking the player to load a streaker.
	/// </summary>
	private IEnumerator LoadRandomStreaker(){
		yield return new WaitForSeconds(0.2f);
		player.LoadStreaker(false, true);
	}
	
	/// <summary>
	/// newItem is not read. The streaker is reloaded and mounts and powerups are re-initialised
	/// from current inventory.
	/// </summary>
	public void EquipmentMayHaveChanged(StoreItem newItem)
	{
		player.LoadStreaker(true, false);
		PowerupManager.instance.InitMountAndPowerups(false);
	}
	
	/// <summary>
	/// Credits the truncated rings plus tricycleBonus only when a ringer is assigned and the
	/// truncated rings are nonzero, for example 12.7 rings and a bonus of 3 gives 15. The display
	/// step runs in both branches.
	/// </summary>
	public void OnCollectionWonClosed() {
		if (ringer && (int)earnedRings != 0) {
			ringer.RingUpConsumable((int)earnedRings + tricycleBonus,InventoryManager.ComsumableType.Coins, null);
			DoThisRightAsGameOverDisplays();
		} else {
			DoThisRightAsGameOverDisplays();
		}
	}

	/// <summary>
	/// Returning false makes LoadGameOverTextValues credit coins and show the display directly
	/// rather than waiting on a collection panel.
	/// </summary>
	private bool ShowCollectable()
	{
		return false;
	}

	/// <summary>
	/// Returns early when the high-score flag has never been written.
	/// </summary>
	public void LoadGameOverTextValuesFromPrefs()
	{
		if (!PlayerPrefs.HasKey(LAST_WAS_HS_KEY))
			return;

		if (PlayerPrefs.GetInt(LAST_WAS_HS_KEY, 0) == 1) {
		} else {
		}
	}
	
	/// <summary>
	/// Assigned as the stats panel's onBroughtIn callback in DoThisRightAsGameOverDisplays.
	/// </summary>
	private void ThrobStartButton(){
		if(throbbableStartButton){
		}
		aboutToShowOnGameOver = false;
	}

	private List<int> achievementsCompleted;
	
	[HideInInspector]
	public float playerOneScore = 0f;

	/// <summary>
	/// KeychainPrefs counter incremented by IncrementCrossAppEvent.
	/// </summary>
	private const string Round3CompleteCountKey = "CrossAppEvent_Round3CompleteCount";
	private const int Round3sRequired = 5;

	/// <summary>
	/// PlayerPrefs list to which the UUID of each random online game is appended.
	/// </summary>
	private const string RND_GAMES_KEY = "RndGmsKEys";
	private const string SOLOPLAYCOUNTER_NAME = "SoloPlayCounter";
	private const string RNDPLAYCOUNTER_NAME = "RndPlayCounter";
	private const string FRIENDPLAYCOUNTER_NAME = "FriendPlayCounter";

	/// <summary>
	/// Entry point for both start-up and game over. UpdateGameOverStuff always runs first. With
	/// calledOnGameOver false, the method restores prefs, unless a game-over display is about to
	/// show, and returns before touching run results.
	/// </summary>
	public void LoadGameOverTextValues(bool calledOnGameOver, List<int> achievementsCompleted) {

		UpdateGameOverStuff();


		if (!calledOnGameOver){
			if (!aboutToShowOnGameOver) LoadGameOverTextValuesFromPrefs();
			return;
		}

		Debug.Log("Yerdy - Previous bestDist was " + player.bestDist);
		Debug.Log("Yerdy - This distance was " + player.Distance);

		// Runs only on a new best distance, and each threshold crossed for the first time sends
		// one event. For example, with a best of 800 and a run of 2100, events for 1000 and 2000
		// are logged, and a first crossing of 500 starts the progression. The new best is then
		// stored.
		if ((int)player.Distance > player.bestDist)
		{
			Debug.Log("User got a better score");
			string progressionString = "Longest Solo Run";
			if((int)player.Distance >= 500 && player.bestDist < 500)
			{
				Yerdy.StartPlayerProgression(progressionString, "500");
			}
			if((int)player.Distance >= 1000 && player.bestDist < 1000)
			{
				Yerdy.LogPlayerProgression(progressionString, "1000");
			}
			if((int)player.Distance >= 2000 && player.bestDist < 2000)
			{
				Yerdy.LogPlayerProgression(progressionString, "2000");
			}
			if((int)player.Distance >= 3000 && player.bestDist < 3000)
			{
				Yerdy.LogPlayerProgression(progressionString, "3000");
			}
			if((int)player.Distance >= 4000 && player.bestDist < 4000)
			{
				Yerdy.LogPlayerProgression(progressionString, "4000");
			}
			if((int)player.Distance >= 5000 && player.bestDist < 5000)
			{
				Yerdy.LogPlayerProgression(progressionString, "5000");
			}
			if((int)player.Distance >= 10000 && player.bestDist < 10000)
			{
				Yerdy.LogPlayerProgression(progressionString, "10000");
			}
			if((int)player.Distance >= 50000 && player.bestDist < 50000)
			{
				Yerdy.LogPlayerProgression(progressionString, "50000");
			}
			if((int)player.Distance >= 100000 && player.bestDist < 100000)
			{
				Yerdy.LogPlayerProgression(progressionString, "100000");
			}
			KeychainPrefs.SetInt("bestDistance", (int)player.Distance);
		}
		this.achievementsCompleted = achievementsCompleted;

		// Distance is read from the stored runDistance rather than player.Distance. TextUpdate
		// clamps a negative value to 0.
		distance = KeychainPrefs.GetInt("runDistance");

		earnedRings = ringCollect.currRings;
		tricycleBonus = 0;

		// The bonus is the upgrade value taken as a percentage of rings, truncated; for example 40
		// rings at 25 gives 10. If that yields 0, the defaultBoost of an UpgradeItem whose key
		// contains TricycleUpgrade is used, the last match winning. The result can still truncate
		// to 0.
		if (player.usedTricycle) {
			tricycleBonus = (int)(earnedRings * InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.TricycleUpgrade)/100f);
			if (tricycleBonus == 0) {
				float defaultTricyleBoost = 0;
				foreach (var product in StoreManager.instance.GetProductList().Values)
				{
					if (product.productKey.Contains("TricycleUpgrade")){
						if (product is UpgradeItem)
						{
							defaultTricyleBoost = ((UpgradeItem)product).defaultBoost;
						}
					}
				}
				tricycleBonus = (int) (earnedRings * defaultTricyleBoost / 100f);
			}
		}
		roundScore = KeychainPrefs.GetFloat("currentScore");
		bestScore = KeychainPrefs.GetFloat("bestScore", 0);
		
		// Quit data is saved before coins are credited and menus open.
		GameHud.GetInstance.SaveGameQuitData(true);

		// ShowCollectable returns false, so this branch always credits and displays here.
		if (!ShowCollectable()) {
			if (ringer && (int)earnedRings != 0) {
				ringer.RingUpConsumable((int)earnedRings + tricycleBonus,InventoryManager.ComsumableType.Coins, null);
			}
			DoThisRightAsGameOverDisplays();
		}
	}

	/// <summary>
	/// Applies the same crediting rule as OnCollectionWonClosed, then shows the display.
	/// </summary>
	private void OnCloseAchievements() {
		if (ringer && (int)earnedRings != 0) {
			ringer.RingUpConsumable((int)earnedRings + tricycleBonus,InventoryManager.ComsumableType.Coins, null);
		}
		DoThisRightAsGameOverDisplays();
	}
	
	private string FormatTime (float newTime)
	{
		return FloatFormatter.FormatTime(newTime);
	}
	
	/// <summary>
	/// Restores the system sleep timeout. When NGUI menus are off, the callbacks are wired before
	/// BringIn so they fire on arrival, and each panel is dismissed immediately so it animates in
	/// from off screen every time. TextUpdate saves stats before any handler runs. Any session
	/// state other than Local or Solo, including Inviting, goes to the online handler.
	/// </summary>
	private void DoThisRightAsGameOverDisplays(){
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		if (!GameHud.GetInstance.useNGUIMenu) {
			gameOverStatsTextPanel.onBroughtIn = new PanelTransitionUtil.AfterBringInDelegate(ThrobStartButton);
			gameOverScoreTextPanel.onBroughtIn = new PanelTransitionUtil.AfterBringInDelegate(StampNewHSIfNecessary);

			gameOverScoreTextPanel.DismissRightDownImmediate();
			gameOverStatsTextPanel.DismissRightDownImmediate();

			gameOverScoreTextPanel.BringIn();
			gameOverStatsTextPanel.BringIn();
		}

		TextUpdate();
		
		if(player.realGameOver)
		{	
			if (GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
			{ 
				HandleLocalGameOver();
			}
			else if (GameState.multiplayerSession.SessionState == MultiplayerSession.State.Solo)
			{
				HandleSoloGameOver();
			}
			else
			{
				HandleMultiplayerGameOver();
			}
		} 
	}
	
	/// <summary>
	/// Hands distance, stumble count and top speed to the solo menu. Both close callbacks show an
	/// interstitial and then the game list.
	/// </summary>
	private void HandleSoloGameOver() {
		MenuManager.Instance.SetSoloInfo(player.Distance, player.GetStumbleCount(), player.GetTopSpeed());
		MenuManager.Instance.OpenSoloGameOverMenu(true, () => {
				MenuManager.Instance.ShowInterstitial(() => {
						MenuManager.Instance.OpenGameList();
				});
		}, () => {
				MenuManager.Instance.ShowInterstitial(() => {
						MenuManager.Instance.OpenGameList();
				});	
		});
		
		int soloPlays = PlayerPrefs.GetInt(SOLOPLAYCOUNTER_NAME, 0) + 1;
		
		// Only exact equality sends an event, so each milestone fires once as the counter passes
		// it.
		foreach(int key in soloCounts)
		{
			if(soloPlays == key)
			{
				if(key == soloCounts[0])
				{
					Yerdy.StartPlayerProgression("Single Player Games Played", key.ToString());
				}
				else
				{
					Yerdy.LogPlayerProgression("Single Player Games Played", key.ToString());
				}
				Debug.Log("Yerdy solo count sent");
			}
		}
		
		PlayerPrefs.SetInt(SOLOPLAYCOUNTER_NAME, soloPlays);
		
		
	}
	
	/// <summary>
	/// Local games pay nothing because moneyEarned is zeroed. Player one's run is filed under
	/// Player.Two in round 2 and under Player.One otherwise; the other branch uses the reverse
	/// mapping. Before round 3 the state is cached and the next run is set up. From round 3 on, the
	/// cache is deleted, results are shown, and local play is reset into a fresh versus menu.
	/// </summary>
	private void HandleLocalGameOver() {
		GameHud.GetInstance.moneyEarned = 0;
		GameState gs = GameState.instance;
		if (player.isPlayerOne)
		{
			if (gs.GetCurrentRound() == 1)
			{
				// The first-turn time is recorded at the start of round 1.
				StatsTracking.firstTurnRegistered = DateTime.Now;
			}
			gs.AddRunTime(gs.GetCurrentRound() == 2 ? Player.Two : Player.One, player.raceTime);
			GameStateCache.WriteLocal (gs);
			MenuManager.Instance.OpenVersusMenu (GameState.multiplayerSession.Game, gs, () => {
				MenuManager.Instance.OpenPowerUpsMenu(false, () => {
					GameHud.GetInstance.DoPlayButtonStuff();					
				});
			});
		} else if (gs.GetCurrentRound() < 3) {
			gs.AddRunTime(gs.GetCurrentRound() == 2 ? Player.One : Player.Two, player.raceTime);
			GameStateCache.WriteLocal (gs);
			MenuManager.Instance.OpenVersusMenu (GameState.multiplayerSession.Game, gs, () => {
				gs.ResetRunInfo();
				MenuManager.Instance.OpenPowerUpsMenu(false, () => {
					GameHud.GetInstance.DoPlayButtonStuff();					
				});
			});
		} else {
			GameStateCache.DeleteLocal();
			gs.AddRunTime(gs.GetCurrentRound() == 2 ? Player.One : Player.Two, player.raceTime);
			MenuManager.Instance.OpenVersusMenu (GameState.multiplayerSession.Game, gs, () => {
				GameState.ResetForLocalPlay ();
				MenuManager.Instance.OpenVersusMenu (GameState.multiplayerSession.Game, GameState.instance, () => {
					GameState.instance.ResetRunInfo();
					MenuManager.Instance.OpenPowerUpsMenu(false,  () => {
						GameHud.GetInstance.DoPlayButtonStuff();					
					});
				});
			});
		}
	}
	
	private void HandleMultiplayerGameOver() {
		// Logs FinishedMultiplayerGame the first time an online game ends. The key is set at that
		// point, so later games skip the event.
		if(!KeychainPrefs.HasKey("finishedMultiplayerGame") && KeychainPrefs.GetInt("finishedMultiplayerGame") != 1) {
			KeychainPrefs.SetInt("finishedMultiplayerGame", 1);		
			StatsTracking.logEvent("FinishedMultiplayerGame");
		}

		int currentRound = GameState.instance.GetCurrentRound();

		// Round rewards come from remote settings with defaults of 15, 15 and 50 for rounds 1, 2
		// and 3 or later. They are credited as Bucks and added to the lifetime coins total.
		if (currentRound == 1)
		{
			GameHud.GetInstance.moneyEarned = FetchSettings.GetInstance.GetSetting<int>(15, new string[]{"round1Reward"});
		}
		else if (currentRound == 2)
		{
			GameHud.GetInstance.moneyEarned = FetchSettings.GetInstance.GetSetting<int>(15, new string[]{"round2Reward"});
		}
		else
		{
			GameHud.GetInstance.moneyEarned = FetchSettings.GetInstance.GetSetting<int>(50, new string[]{"round3Reward"});
		}

		InventoryManager.instance.AddItemCount(
			InventoryManager.ComsumableType.Bucks, GameHud.GetInstance.moneyEarned, InventoryManager.TransactionType.Earned);
		KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + GameHud.GetInstance.moneyEarned);

		// The unlock dialog appears only when the increment call returns true.
		if(AchievementsManager.GetInstance.IncrementAchievementCount("snowracer.complete25runs", 1))
		{
			GameHud.GetInstance.dialog.ShowOk("Snow Racer Unlocked", "You have unlocked Ruby, the fiery redhead!", "OK", () => {});
		}

		if(GameState.multiplayerSession.Game != null) {
			StatsTracking.firstTurnRegistered = GameState.multiplayerSession.Game.FirstTurnAt;

			if(GameState.multiplayerSession.Game.isRandomGame) {
				Debug.Log ("Is marked as random game, add to player prefs as such");
				PlayerPrefListUtil.AddStringToPref(RND_GAMES_KEY, GameState.multiplayerSession.Game.Uuid);
			}
		}

		//is a new game's first turn (invite, rematch or matchmaking)
		if(GameState.multiplayerSession.SessionState == MultiplayerSession.State.Inviting) {
			// add run time
			GameState.instance.AddRunTime(Player.One, player.raceTime);
			
			// A matchmade first turn is sent with UpdateGame. Otherwise the run goes out as an
			// invite, either to the challenge game or to the chosen opponent.
			if(GameState.multiplayerSession.IsMatchmaking)	{
				//which is the same as a bot game
				MenuManager.Instance.UpdateGame(GameState.multiplayerSession.Game, GameState.instance, (BSGame game, GameState gameState) => {
					// For a matchmade first turn, the versus menu opens after the server update.
					// Both of its close paths show an interstitial and then the game list.
					MenuManager.Instance.OpenVersusMenu (game, gameState, () => {
						MenuManager.Instance.ShowInterstitial(() => {
							MenuManager.Instance.OpenGameList();
						});
					}, () => {
						MenuManager.Instance.ShowInterstitial(() => {
							MenuManager.Instance.OpenGameList();
						});
					});
				});
			
			} else {
				//otp - single race
				Action<BSGame, GameState> completionAction = (BSGame game, GameState gameState) => {
					// The versus menu is opened against the other user. Both close paths show an
					// interstitial only when finishGameMenu.runAds is set, otherwise they go
					// straight to the game list.
					MenuManager.Instance.OpenVersusMenu(game.OtherUser, gameState, () => {
						if(MenuManager.Instance.finishGameMenu.runAds) {
							MenuManager.Instance.ShowInterstitial(() => {
								MenuManager.Instance.OpenGameList();
							});
						} else {
							MenuManager.Instance.OpenGameList();
						}
					}, () => {
						if(MenuManager.Instance.finishGameMenu.runAds) {
							MenuManager.Instance.ShowInterstitial(() => {
								MenuManager.Instance.OpenGameList();
							});
						} else {
							MenuManager.Instance.OpenGameList();
						}
					});
				};
				
				if(GameState.multiplayerSession.ChallengeGame != null) {
					MenuManager.Instance.SendInvite(GameState.multiplayerSession.ChallengeGame, GameState.instance, completionAction);					
				} else {
					UnityEngine.Debug.Log("[MARTEN] GameOverScript.HandleMultiplayerOver - sent invite with opponent: "+GameState.multiplayerSession.Opponent);
					MenuManager.Instance.SendInvite(GameState.multiplayerSession.Opponent, GameState.instance, completionAction);
				}
			}
		} else { // A turn in a game already on the server
			// The player slot is chosen by comparing the signed-in user's UUID with the game's
			// first UUID.
			BSGame currentGame = GameState.multiplayerSession.Game;
			string uuid = BSUserManager.Instance.CurrentUser.Uuid;
			bool currentPlayerIsPlayerOne = currentGame.UuidOne == uuid;
			GameState.instance.AddRunTime(currentPlayerIsPlayerOne ? Player.One : Player.Two, player.raceTime);
			
			//is not a first turn
			float timeDelta;
			// On a finished game, the cross-app counter is bumped and, on the Google platform
			// only, the race achievement is incremented. FinishGame then opens a versus menu whose
			// first path resets for a rechallenge and starts play after the powerups menu.
			bool finished = GameState.instance.IsFinished(out timeDelta);
			if(finished)	{
				IncrementCrossAppEvent();

				if("Google".Equals(GameConstants.app_platform) && AchievementsManager.GetInstance.IncrementAchievementCount("snowracer.complete100races", 1))
				{
					GameHud.GetInstance.dialog.ShowOk("Powerup Slot Unlocked", "You have unlocked the Third Powerup Slot!", "OK", () => {});
				}
				
				MenuManager.Instance.FinishGame(GameState.multiplayerSession.Game, GameState.instance, true, () => {
					MenuManager.Instance.OpenVersusMenu (GameState.multiplayerSession.Game, GameState.instance, () => {
						MenuManager.Instance.OpenPowerUpsMenu(true, () => {
							
							GameState.ResetForRechallenge(GameState.multiplayerSession.Game);
							
							GameHud.GetInstance.DoPlayButtonStuff();
							MenuManager.Instance.GameStarting();
						});
					}, () => {
						MenuManager.Instance.ShowInterstitial(() => {
							MenuManager.Instance.OpenGameList();
						});
					});				
				});
			} else {
				// If the turn is still this player's, the state is cached locally and the next run
				// starts with no server update. Otherwise the turn is sent with UpdateGame.
				Player whosTurn = GameState.instance.GetTurn();
				
				if((currentPlayerIsPlayerOne && whosTurn == Player.One) ||
				   (!currentPlayerIsPlayerOne && whosTurn == Player.Two)) {
					//skip updating type set to save
					GameStateCache.Write(GameState.multiplayerSession.Game, GameState.instance);
					
					MenuManager.Instance.OpenVersusMenu (GameState.multiplayerSession.Game, GameState.instance, () => {
						GameState.instance.ResetRunInfo();
						MenuManager.Instance.OpenPowerUpsMenu(true, () => {
							GameHud.GetInstance.DoPlayButtonStuff();
						});
					});
				} else {
					Player currentPlayer = currentPlayerIsPlayerOne ? Player.One : Player.Two;
					// A null list counts as empty. Three or more runs by this player bumps the
					// cross-app counter.
					List<float> runTimes = GameState.instance.GetRunTimes(currentPlayer) ?? new List<float>();
					if(runTimes.Count >= 3) {
						IncrementCrossAppEvent();
					}
					MenuManager.Instance.UpdateGame(GameState.multiplayerSession.Game, GameState.instance, (BSGame game, GameState gameState) => {
						MenuManager.Instance.OpenVersusMenu(game, gameState, () => {
							MenuManager.Instance.ShowInterstitial(() => {
								MenuManager.Instance.OpenGameList();
							});
						}, () => {
							MenuManager.Instance.ShowInterstitial(() => {
								MenuManager.Instance.OpenGameList();
							});
						});	
					});
				}
			}
		}

		// Any online game without a random-game record counts as a friends game, including an
		// invite whose Game is null.
		if(GameState.multiplayerSession.Game != null && GameState.multiplayerSession.Game.isRandomGame) {
			// The random-game counter uses the same exact-match milestone rule as the solo
			// counter.
			int rndPlays = PlayerPrefs.GetInt(RNDPLAYCOUNTER_NAME, 0) + 1;

			foreach(int key in rndCounts)
			{
				if(rndPlays == key)
				{
					if(key == rndCounts[0])
					{
						Yerdy.StartPlayerProgression("Random Games Played", key.ToString());
					}
					else
					{
						Yerdy.LogPlayerProgression("Random Games Played", key.ToString());
					}
					Debug.Log("Yerdy random game count sent");
				}
			}

			PlayerPrefs.SetInt(RNDPLAYCOUNTER_NAME, rndPlays);
		}
		else
		{
			// All other online games advance the friends counter, milestones up to 50.
			int friendPlays = PlayerPrefs.GetInt(FRIENDPLAYCOUNTER_NAME, 0) + 1;

			foreach(int key in friendCounts)
			{
				if(friendPlays == key)
				{
					if(key == friendCounts[0])
					{
						Yerdy.StartPlayerProgression("Friends Games Played", key.ToString());
					}
					else
					{
						Yerdy.LogPlayerProgression("Friends Games Played", key.ToString());
					}
					Debug.Log("Yerdy friend game count sent");
				}
			}
			
			PlayerPrefs.SetInt(FRIENDPLAYCOUNTER_NAME, friendPlays);
		}
	}

	/// <summary>
	/// Reads the counter with a default of 0, adds one and writes it back.
	/// </summary>
	private void IncrementCrossAppEvent() {
		var round3CompleteCount = KeychainPrefs.GetInt(Round3CompleteCountKey, 0) + 1;
		KeychainPrefs.SetInt(Round3CompleteCountKey, round3CompleteCount);
	}
	
	/// <summary>
	/// Used as the score panel's onBroughtIn callback. It reads the flag TextUpdate wrote earlier
	/// in the same display.
	/// </summary>
	private void StampNewHSIfNecessary(){
		if (PlayerPrefs.GetInt(LAST_WAS_HS_KEY, 0) == 1){ // hasn't been set already.
			StartCoroutine(PlayStamp());
		}
	}
	
	/// <summary>
	/// Waits 0.4 seconds.
	/// </summary>
	private IEnumerator PlayStamp(){
		yield return new WaitForSeconds(0.4f);
	}
	
	/// <summary>
	/// Plays at the GUI volume, and does nothing if the sound manager or clip is missing.
	/// </summary>
	private void PlayThudSound(){
		if(soundManager != null && stampSound != null){
			soundManager.PlaySoundNoSource(stampSound, soundManager.GetGuiSoundVol());
		}
	}
	
	/// <summary>
	/// Saves last-run and lifetime stats. Speed milestones need a strictly greater speed; for
	/// example, a best of 8 and a top speed of 23 logs 10 and 20. The lifetime run count always
	/// rises by one.
	/// </summary>
	private void TextUpdate()
	{
		KeychainPrefs.SetFloat(GuiMenuStats.LAST_SPEED_KEY, player.GetTopSpeed());

		string topSpeedProgressionString = "Fastest Speed";
		if (KeychainPrefs.GetFloat(GuiMenuStats.LIFE_SPEED_KEY, 0)
				< player.GetTopSpeed()) {

			float bestTopSpeedProgression = KeychainPrefs.GetFloat(GuiMenuStats.LIFE_SPEED_KEY, 0);
			if(player.GetTopSpeed() > 5 && bestTopSpeedProgression < 5)
			{
				Yerdy.StartPlayerProgression(topSpeedProgressionString, "5");
			}
			if(player.GetTopSpeed() > 10 && bestTopSpeedProgression < 10)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "10");
			}
			if(player.GetTopSpeed() > 20 && bestTopSpeedProgression < 20)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "20");
			}
			if(player.GetTopSpeed() > 30 && bestTopSpeedProgression < 30)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "30");
			}
			if(player.GetTopSpeed() > 40 && bestTopSpeedProgression < 40)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "40");
			}
			if(player.GetTopSpeed() > 50 && bestTopSpeedProgression < 50)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "50");
			}
			if(player.GetTopSpeed() > 60 && bestTopSpeedProgression < 60)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "60");
			}
			if(player.GetTopSpeed() > 70 && bestTopSpeedProgression < 70)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "70");
			}
			if(player.GetTopSpeed() > 80 && bestTopSpeedProgression < 80)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "80");
			}
			if(player.GetTopSpeed() > 90 && bestTopSpeedProgression < 90)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "90");
			}
			if(player.GetTopSpeed() > 100 && bestTopSpeedProgression < 100)
			{
				Yerdy.LogPlayerProgression(topSpeedProgressionString, "100");
			}
			KeychainPrefs.SetFloat(GuiMenuStats.LIFE_SPEED_KEY, player.GetTopSpeed());
		}

		KeychainPrefs.SetInt(GuiMenuStats.LIFE_COUNT_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COUNT_KEY, 0) + 1);
		KeychainPrefs.SetInt(GuiMenuStats.LAST_COINS_KEY, (int)earnedRings);
		// If both won and lost are set, the lost branch runs second and leaves the last outcome at
		// 0. If neither is set, the previous outcome stays.
		if(player.won) {
			KeychainPrefs.SetInt(GuiMenuStats.LAST_OUTCOME_KEY, 1);
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_VICTORIES_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_VICTORIES_KEY, 0) + 1);
		}
		if(player.lost) {
			KeychainPrefs.SetInt(GuiMenuStats.LAST_OUTCOME_KEY, 0);
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_LOSSES_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_LOSSES_KEY, 0) + 1);
		}
		if (distance < 0)
			distance = 0;

		// A zero tricycle bonus clears the bonus-gems entry.
		if (tricycleBonus > 0) {
		} else {
			PlayerPrefs.SetString(LAST_BONUS_GEMS_KEY, string.Empty);
		}
		
		// The comparison is strict, so a tie writes flag 0 and keeps the stored best.
		if (roundScore > bestScore)
		{
			KeychainPrefs.SetFloat("bestScore",roundScore);
			PlayerPrefs.SetInt(LAST_WAS_HS_KEY, 1);
		}
		else
		{
			PlayerPrefs.SetInt(LAST_WAS_HS_KEY, 0);
		}
		
		player.bucksCollected = 0;

		if (HUDFPS.instance != null) {

			float FPSval = HUDFPS.instance.StopAndGetAverage();
			// A NaN average is skipped so the running total stays a number.
			if (! float.IsNaN(FPSval)) {
				fpsTotal = fpsTotal + FPSval;
				fpsCounts = fpsCounts + 1;
			} 

		}
		
	}
	
	private void TweetPosted(){
		
	}
	
	private void FbPosted(){
		
	}
}
