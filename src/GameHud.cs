/*
 * Runs the heads-up display and the menu flow as a single MonoBehaviour instance. It starts runs,
 * returns to the main menu, banks coins and bucks when a run ends, and refreshes speed, time and
 * distance on the HUD on a repeating timer. A run starts through DoPlayButtonStuff, BeginPlaying
 * and the StartButton coroutine. FinishStarting then sets up the HUD and the picked powerups, and
 * for solo sessions a health drain that ends in an avalanche death; GameOver and QuitGame both
 * lead back through GoToMainMenu. The powerup buttons, the mystery-box roll and DecrementPowerup
 * share the button arrays and use their label text as use counters. Many coroutines and button
 * handlers are started, stopped or wired by method name, and Time.timeScale is held near 1.5,
 * which the timers divide or multiply back out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only one instance survives: Awake stores the first one as the static instance that GetInstance
/// returns, and destroys the GameObject of any later copy. The public Renderer, AudioClip and panel
/// fields are scene references filled in the inspector.
/// </summary>
public class GameHud : MonoBehaviour
{
    /// <summary>
    /// Panel names passed to ShowPanel and HidePanel. In those methods only MenuPanel and
    /// PausePanel lead to any work; the other values fall into empty cases.
    /// </summary>
    public enum Panels
    {
        GUIPanel,
        LoadingPanel,
        MenuPanel,
        OptionsPanel,
        StatsPanel,
        OldGameOverPanel,
        PausePanel,
        ChooseMountPanel,
        ResurrectPanel
    }

    /// <summary>
    /// Chooses which face ShowMessage turns on beside the subtitle: male shows the chaser face,
    /// female the girlfriend face and gnome the gnome face.
    /// </summary>
    public enum ChaseFaceType
    {
        male,
        female,
        gnome
    }

    public Renderer blackBackground;
    private Panels lastOpen;
    public GenericDialog dialog;
    public OfferwallDialog offerwallDialog;

    public Material boltMaterial;
    public Texture2D regularBoltTexture;
    public Texture2D uberBoltTexture;

    public PowerUpButtonHookups[] activePowerupButtons;
    public PowerUpButtonHookups[] passivePowerupButtons;
    public GUIMenuPowerUps powerUpsMenu;
    public PowerUpButtonHookups mysteryBoxHUD;
    private PlayerController player;

    private TileGenerator tileGenerator;

    public OpeningAnimation openingAnimation;

    private SoundManager soundManager;

    private RingCollect ringCollect;
    private PauseHandler pauseHandler;
    private StoreManager storeManager;
    private int mostRings;
    /// <summary>
    /// True when the live ring count was last found above mostRings; UpdateRings reads it to decide
    /// which count to save.
    /// </summary>
    private bool mostRingsBool;
    /// <summary>
    /// Subtracted from the ring count before the 100-ring wrap in AddRing; Init sets it to 0.
    /// </summary>
    private float ringMeterOffset;
    /// <summary>
    /// Reset to 600 by Init and FinishStarting.
    /// </summary>
    private int bonusValue = 600;
    /// <summary>
    /// Scales every Bonus call. Init stores 10 under the "multiplier" key and reads it back, so the
    /// value is 10 after Init.
    /// </summary>
    public int multiplier;

    private int gameCount;

    public GameObject startArea;
    public float currScore;

    /// <summary>
    /// Position within the current block of 100 rings, from 0 up to just under 1, set by AddRing.
    /// </summary>
    private float ringMeterFill;
    /// <summary>
    /// Bonus score for the run, zeroed by Init and raised by Bonus by scoreToAdd times multiplier.
    /// </summary>
    private float bonus;
    private bool guiHidden;
    public AudioClip menuLoop;
    public AudioClip buttonSound;
    public AudioClip buySound;
    public Camera guiCamera;
    public AudioClip bonusSound;
    public FBLeaderboard fbLeaderboardPanel;
    public BadgeScript trophyBadge;
    public BadgeScript storeBadge;
    public BadgeScript achievementBadge;
    public GameOverScript gameOverScript;
    public GameObject collectionWonPanel;
    /// <summary>
    /// Set from the equipped game mode's GetMultiplier when FinishStarting sets up a run.
    /// </summary>
    public float modeMultiplier = 1;
    public GuiMenuLoading loadingPanel;
    private float distance;
    private float earnedRings;
    private float untilDistanceDismiss;
    private bool adsDismissToMenu;
    public Renderer adImage;
    [HideInInspector]
    public float runStartTime;						// The starting time of the current run
    private bool lastRunShown;							// Flag representing whether the last run notification has been shown during the current run
    private int lastRunDist;						// The distance of the last run
    private bool bestRunShown;							// Flag representing whether the best run notification has been shown during the current run
    private int bestRunDist;						// The best distance of all runs
    private bool ringMeterEmptying;					// Flag representing whether the ring meter is emptying and forces the player's ring count to stop incrementing
    private float ringsToAdd;						// The number of rings to add to the ring meter
    public GameObject loadIcon;
    [HideInInspector]
    public bool inMainMenu = true;
    [HideInInspector]
    public bool loadScreenIsUp = false;
    /// <summary>
    /// Lifetime count of finished games, loaded from GamesPlayedKey in Awake and written back after
    /// each increment in SaveGameQuitData.
    /// </summary>
    private int gamesPlayed = 0;

    private float lastUnpauseTime;
    [HideInInspector]
    public bool quitFromPause = false;

    public Renderer subtitleBackground;
    public Renderer subtitleWhiteBox;

    public Renderer subtitleChaserFace;
    public Renderer subtitleGirlfriendFace;
    public Renderer subtitleGnomeFace;

    public RenderTexture gameViewTexture;

    public GameObject hudScreen;

    public GuiHudHandler guiHud;

    public GameObject multiplayerMenus;


    /// <summary>
    /// Gates the loading panel calls and ShowCheckpointText; when it is false those calls are
    /// skipped.
    /// </summary>
    public bool useNGUIMenu;

    public int moneyEarned;

    /// <summary>
    /// Backing field for GetInstance, set only by the first Awake.
    /// </summary>
    static GameHud myInstance;

    public static GameHud GetInstance
    {
        get
        {
            return myInstance;
        }
    }

    /// <summary>
    /// The target string passed to ConfirmLeaveGame, stored even when no dialog is assigned.
    /// </summary>
    public string leaveGameTarget;

    int scoreUpdateCount = 0;

    public bool friendNameOnTombstone;

    List<int> achievementsCompleted;

    /// <summary>
    /// Set back to null when play starts and again at the end of StartButton.
    /// </summary>
    public MountItem mountSelected = null;
    /// <summary>
    /// True only while CloseStore's GoToMainMenu call is running.
    /// </summary>
    private bool cameFromStore = false;

    // Solo Gameplay Stuff
    public bool soloGame = false;
    /// <summary>
    /// Seconds left on the solo timer: loaded from settings by FinishStarting, raised by
    /// SoloAddTime and zeroed by SoloDeathTimer.
    /// </summary>
    private float soloTimeLeft = 0;
    /// <summary>
    /// Solo health, loaded from settings in FinishStarting and held between 0 and the
    /// distance-based maximum by SoloAddHealth.
    /// </summary>
    private float soloHealthLeft = 0;
    /// <summary>
    /// Distance over which the solo maximum health drops by 10. FinishStarting overwrites it from
    /// settings, with 500 as the default there as well.
    /// </summary>
    private float SOLO_MAX_HEALTH_DECREASE_DIST = 500;
    /// <summary>
    /// Floor for the solo maximum health, also overwritten from settings when a solo run starts.
    /// </summary>
    private float SOLO_MAX_HEALTH_MINIMUM_VAL = 10;
    public UILabel soloAddTimeLabel;


    /// <summary>
    /// Registers the singleton before any Start runs. A duplicate destroys its whole GameObject and
    /// returns, so none of the code below touches shared state. It then turns multi-touch off and
    /// loads the saved games-played count.
    /// </summary>
    private void Awake()
    {
        if (myInstance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        myInstance = this;

        
        System.Object settings = null;

        settings = Resources.Load("Prefabs/HudFull", typeof(InGameHUD));

        Input.multiTouchEnabled = false;
        gamesPlayed = KeychainPrefs.GetInt(GamesPlayedKey, 0);
        quitFromPause = true;
        moneyEarned = 0;
    }

    // Use this for initialization
    void Start()
    {
        // Stopping by name before starting keeps only one MenuTimer running. StopCoroutine with a
        // string only affects coroutines that were started with the same string, which is why
        // MenuTimer is always started by name.
        stopMenuTimer = false;
        StopCoroutine("MenuTimer");
        StartCoroutine("MenuTimer");

        // The other singletons are fetched here rather than in Awake, so their own Awake calls
        // have already run. ringCollect below comes from the player, so the player instance must
        // exist by this point.
        tileGenerator = TileGenerator.GetInstance;
        player = PlayerController.GetInstance;
        pauseHandler = PauseHandler.GetInstance;

        // The pause view and the HUD screen are switched off before the menu is shown; most of the
        // HidePanel calls here land in empty cases.
        HidePanel(Panels.MenuPanel);
        pauseHandler.ShowPause(false);
        HidePanel(Panels.GUIPanel);
        HidePanel(Panels.OptionsPanel);
        HidePanel(Panels.StatsPanel);
        HidePanel(Panels.ResurrectPanel);
        hudScreen.gameObject.SetActive(false);


        if (useNGUIMenu)
        {
            loadingPanel.Hide();
        }

        if (guiHud)
        {
            guiHud.SetTotalDistance(2060);
        }

        // Saved run count. BeginPlaying increments it and StartButton writes it back under the
        // same key.
        gameCount = KeychainPrefs.GetInt("gameCount");

        soundManager = SoundManager.GetInstance;
        ringCollect = player.ringCollector;
        storeManager = StoreManager.instance;

        ShowPanel(GameHud.Panels.MenuPanel);

        // When a start area is assigned, the run-start sequence begins right away on launch,
        // without waiting for a play button.
        if (startArea != null)
        {
            StartCoroutine("StartButton");
        }

        Init();

        // HandleLaunch runs 0.1 seconds later, after Init has reset score state and started the
        // repeating HUD refresh.
        Invoke("HandleLaunch", 0.1f);
    }

    /// <summary>
    /// Unloads the current mount after a wait of 0.1 scaled seconds.
    /// </summary>
    IEnumerator UnloadDelay()
    {
        yield return new WaitForSeconds(0.1f);
        PowerupManager.instance.UnloadMount();
    }

    /// <summary>
    /// Resets per-run HUD state and can safely be called more than once. The mystery box widget is
    /// parked hidden at (0, 70, 0) at normal scale, and CancelInvoke before InvokeRepeating keeps a
    /// single UpdateScoreText schedule instead of stacking one per call.
    /// </summary>
    public void Init()
    {
        mysteryBoxHUD.transform.localPosition = new Vector3(0f, 70f, 0f);
        mysteryBoxHUD.transform.localScale = Vector3.one;
        mysteryBoxHUD.widgetHelper.ControlVisible = false;
        mysteryBoxHUD.widgetHelper.ActivateChildren(false);

        KeychainPrefs.SetInt("multiplier", 10);
        multiplier = KeychainPrefs.GetInt("multiplier");

        // Best ring count saved by UpdateRings; AddRing compares the live count against it.
        mostRings = KeychainPrefs.GetInt("roundRings");

        pauseHandler.ShowPause(false);
        HidePanel(Panels.GUIPanel);
        hudScreen.gameObject.SetActive(false);
        HidePanel(Panels.OptionsPanel);
        HidePanel(Panels.StatsPanel);

        currScore = 0f;
        bonus = 0f;

        ringMeterOffset = 0;
        ringMeterEmptying = false;

        bonusValue = 600;

        CancelInvoke("UpdateScoreText");
        // Random.Range with floats picks one interval between 0.08 and 0.12 seconds per Init call,
        // and that interval is used for every repeat.
        InvokeRepeating("UpdateScoreText", 0f, Random.Range(0.08f, 0.12f));
    }


    /// <summary>
    /// Asks for confirmation before leaving a run. A target containing "retry" (case-sensitive)
    /// gets restart wording, and any other target gets quit wording. Both Yes buttons call QuitGame
    /// and No calls the empty CancelQuit. With no dialog assigned, nothing is shown and the run
    /// continues.
    /// </summary>
    public void ConfirmLeaveGame(string target)
    {
        Debug.Log("GameHud,ConfirmLeaveGame");
        this.leaveGameTarget = target;

        if (dialog)
        {
            string message = "Your progress will be lost! Are you sure you want to start a new game?";

            if (target.Contains("retry"))
            {
                dialog.ShowYesNo("Restart Game?", message, "Yes", "No",
                    new GenericDialog.OnYesClicked(QuitGame),
                    new GenericDialog.OnNoClicked(CancelQuit));
            }
            else
            {
                message = "Your progress will be lost! Are you sure you want to quit?";

                dialog.ShowYesNo("Quit Current Game?", message, "Yes", "No",
                    new GenericDialog.OnYesClicked(QuitGame),
                    new GenericDialog.OnNoClicked(CancelQuit));
            }
        }
    }

    /// <summary>
    /// Ends the current run from the pause flow. The solo drain is stopped by name before leaving,
    /// and earnings are banked with fromGameOver false, so coins are added. The game list opens
    /// only after GoToMainMenu has reset the camera and flags.
    /// </summary>
    public void QuitGame()
    {
        soloGame = false;
        StopCoroutine("LoseHealthOverTime");

        Camera.main.enabled = false;
        quitFromPause = true;

        ResetTutorialMessages();
        SaveGameQuitData(false);
        GoToMainMenu();

        MenuManager.Instance.OpenGameList();
    }
    /// <summary>
    /// Confirmation for leaving the application; only the Yes button has a handler.
    /// </summary>
    public void ConfirmQuitStreaker()
    {
        string message = "Are you sure you want to leave the game?";

        dialog.ShowYesNo("Quit Snow Surfers?", message, "Yes", "No",
            new GenericDialog.OnYesClicked(QuitSnowSurfers), null);
    }

    /// <summary>
    /// Application.Quit is ignored in the editor.
    /// </summary>
    static void QuitSnowSurfers()
    {
        Application.Quit();
    }

    /// <summary>
    /// Banks a run's earnings. Coins are the ring count plus a tricycle bonus, and they are added
    /// only when fromGameOver is false. Bucks are always added and are also summed into the
    /// lifetime key, and the games-played count rises on every call.
    /// </summary>
    public void SaveGameQuitData(bool fromGameOver)
    {

        float currRings = RingCollect.GetInstance.currRings;

        int tricycleBoost = 0;

        if (player.usedTricycle)
        {
            // The tricycle bonus is a percentage of the rings, truncated to int: 200 rings at an
            // upgrade value of 15 give 200 * 15 / 100 = 30 extra coins.
            tricycleBoost = (int)(currRings * InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.TricycleUpgrade) / 100.0f);

            // A zero result falls back to the store's default boost. This also happens when few
            // rings truncate to 0: 5 rings at 15 give 0.75, which the cast turns into 0. The loop
            // keeps the defaultBoost of the last matching UpgradeItem, and with no match the bonus
            // stays 0.
            if (tricycleBoost == 0)
            {
                float defaultVal = 0;

                foreach (StoreItem item in StoreManager.instance.GetProductList().Values)
                {
                    if (item.productKey.Contains("TricycleUpgrade") && item is UpgradeItem)
                    {
                        defaultVal = ((UpgradeItem)item).defaultBoost;
                    }
                }

                tricycleBoost = (int)(currRings * defaultVal / 100.0f);
            }
        }

        if (!fromGameOver)
        {
            // Coins are added only on this non-game-over path; with fromGameOver true, only bucks
            // and the counters are saved.
            InventoryManager.instance.AddItemCount(
                InventoryManager.ComsumableType.Coins,
                (int)(currRings + tricycleBoost),
                InventoryManager.TransactionType.Earned
            );
        }

        InventoryManager.instance.AddItemCount(
            InventoryManager.ComsumableType.Bucks,
            player.bucksCollected,
            InventoryManager.TransactionType.Earned
        );

        // The lifetime total grows by this run's bucks, read from the stored value and written
        // back.
        KeychainPrefs.SetInt(
            GuiMenuStats.LIFE_COINS_KEY,
            KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + player.bucksCollected
        );

        // Incremented on every call, whether or not the run ended in a game over.
        gamesPlayed++;
        KeychainPrefs.SetInt(GamesPlayedKey, gamesPlayed);
    }

    private void CancelQuit()
    {
        // nothing extraordinary
    }

    /// <summary>
    /// Records the real time of each resume; pausing itself stores nothing.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            lastUnpauseTime = Time.realtimeSinceStartup;
        }
    }

    public void SetSplitTime(float splitVal)
    {
        guiHud.SetSplit(splitVal);
    }

    /// <summary>
    /// Runs repeatedly from the InvokeRepeating set up in Init. It does nothing while the menu is
    /// up. Otherwise it pushes speed, time and distance to the HUD, using either the solo layout
    /// (health meter and avalanche particle distance) or the race layout (opponent ghost distance).
    /// </summary>
    private void UpdateScoreText()
    {
        if (inMainMenu)
        {
            return;
        }

        // A dying player shows speed 0 whatever runSpeed holds.
        if (player.dying)
        {
            guiHud.SetSpeed(0);
        }
        else
        {
            guiHud.SetSpeed(player.runSpeed);
        }

        /* If current hud is solo hud, set the solo distance and time, otherwise do default */
        if (soloGame)
        {
            if (!player.dying)
            {
                // Time.time runs on scaled time and the game keeps timeScale at 1.5, so dividing
                // by 1.5 gives real seconds: 15 scaled seconds since startTime show as 10.
                guiHud.SetTime((Time.time - player.startTime) / 1.5f);
                guiHud.SetSoloHealthMeter(soloHealthLeft);
            }
            else
            {
                guiHud.SoloDeath();
            }

            // The avalanche particles follow health on every refresh, whether or not the player is
            // dying.
            player.avalanche.SetParticleDistance(soloHealthLeft);
            guiHud.SetSoloDistance(player.Distance);
        }
        else
        {
            if (!player.dying)
            {
                guiHud.SetTime((Time.time - player.startTime) / 1.5f);
            }
            else if (player.raceTime > 0)
            {
                guiHud.SetTime(player.raceTime);
            }

            guiHud.SetDistance(player.Distance);
            guiHud.SetOpponentDistance(player.GetGhostLineDistance());
        }

    }

    /// <summary>
    /// Counts decimal digits by range: 0 to 9 gives 1, 10 to 99 gives 2, and 12345 gives 5.
    /// Negative values pass the first test and give 1, and anything above 99999999999 gives -1.
    /// </summary>
    private int Digits(float argument)
    {
        if (argument <= 9) return 1;
        if (argument <= 99) return 2;
        if (argument <= 999) return 3;
        if (argument <= 9999) return 4;
        if (argument <= 99999) return 5;
        if (argument <= 999999) return 6;
        if (argument <= 9999999) return 7;
        if (argument <= 99999999) return 8;
        if (argument <= 999999999) return 9;
        if (argument <= 9999999999) return 10;
        if (argument <= 99999999999) return 11;
        else return -1;
    }
    // Update is called once per frame
    void Update()
    {
        if (soloGame && !player.dying)
        {
        }
    }

    /// <summary>
    /// Ends a run and goes straight back to the menu. The achievements list is stored first because
    /// GameOverDelay passes that field to the game-over screen. The tile generator's startGame flag
    /// is cleared before the game-over values load and the menu is restored.
    /// </summary>
    public void GameOver(List<int> achieveCompleted)
    {
        achievementsCompleted = achieveCompleted;

        HidePanel(Panels.GUIPanel);
        pauseHandler.ShowPause(false);
        hudScreen.gameObject.SetActive(false);

        tileGenerator.startGame = false;

        GameOverDelay();

        // quit directly to main menu
        GoToMainMenu();
    }

    /// <summary>
    /// Hides only the HUD while a resurrect prompt is up. The tile generator is not touched here,
    /// and Resurrect restarts it.
    /// </summary>
    public void GameOverPromptResurrect()
    {
        HidePanel(Panels.GUIPanel);
        hudScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverses GameOverPromptResurrect: tile generation restarts, the HUD shows again and AddRing
    /// goes back to updating the meter.
    /// </summary>
    public void Resurrect()
    {
        tileGenerator.startGame = true;

        hudScreen.gameObject.SetActive(true);
        ringMeterEmptying = false;
    }

    private void SetNextAchievementText(bool gameOver)
    {

    }

    /// <summary>
    /// Updates the best-ring flag and the ring meter for each collected ring. While the meter is
    /// emptying, it only adds 0.01 to ringsToAdd. The fill is the position within the current block
    /// of 100: 250 rings with offset 0 give (250 % 100) / 100 = 0.5, and at exactly 300 the fill
    /// wraps to 0.
    /// </summary>
    public void AddRing()
    {
        if (ringMeterEmptying)
        {
            ringsToAdd += 0.01f;
            return;
        }
        // Equal counts leave mostRingsBool unchanged.
        if ((int)ringCollect.currRings > mostRings)
        {
            mostRingsBool = true;

        }
        else if ((int)ringCollect.currRings < mostRings)
        {
            mostRingsBool = false;
        }

        ringMeterFill = ((ringCollect.currRings - ringMeterOffset) % 100) / 100;
    }

    public void DisplayBucks(int bucks)
    {
    }

    public void DisplaySpins()
    {
    }

    /// <summary>
    /// Adds scoreToAdd times multiplier, so with multiplier 10, Bonus(5) adds 50. The coroutine
    /// started afterwards only waits 1.5 seconds.
    /// </summary>
    public void Bonus(int scoreToAdd)
    {
        bonus += scoreToAdd * multiplier;
        StartCoroutine(WaitForBonusSound(1.5f));
    }

    IEnumerator WaitForBonusSound(float time)
    {
        yield return new WaitForSeconds(time);
    }

    public void ShowText(string text)
    {
    }

    public IEnumerator TutorialRun()
    {
        yield return new WaitForSeconds(1f);
    }

    public IEnumerator TutorialText()
    {
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Truncates the float score toward zero.
    /// </summary>
    public long GetScore()
    {
        return (long)currScore;
    }

    /// <summary>
    /// Saves the score and then the round ring record through UpdateRings.
    /// </summary>
    public void ScoreSet()
    {
        KeychainPrefs.SetFloat("currentScore", currScore);

        UpdateRings();
    }

    /// <summary>
    /// Shows a subtitle box with one speaker face for waitTime, then hides all of it. Multiplying
    /// by Time.timeScale turns a real duration into scaled seconds: at timeScale 1.5, a waitTime of
    /// 2 waits 3 scaled seconds, which is 2 real seconds.
    /// </summary>
    public IEnumerator ShowMessage(string subText, ChaseFaceType type, float waitTime)
    {
        subtitleBackground.enabled = true;
        subtitleWhiteBox.enabled = true;

        // Each case turns one face on and the other two off, so only one face shows at a time. A
        // value outside the three cases leaves the faces as they were.
        switch (type)
        {
            case ChaseFaceType.male:
                subtitleChaserFace.enabled = true;
                subtitleGirlfriendFace.enabled = subtitleGnomeFace.enabled = false;
                break;
            case ChaseFaceType.female:
                subtitleGirlfriendFace.enabled = true;
                subtitleChaserFace.enabled = subtitleGnomeFace.enabled = false;
                break;
            case ChaseFaceType.gnome:
                subtitleGnomeFace.enabled = true;
                subtitleChaserFace.enabled = subtitleGirlfriendFace.enabled = false;
                break;
        }

        yield return new WaitForSeconds(waitTime * Time.timeScale);

        subtitleBackground.enabled = false;
        subtitleWhiteBox.enabled = false;
        subtitleChaserFace.enabled = false;
        subtitleGirlfriendFace.enabled = false;
        subtitleGnomeFace.enabled = false;
    }

    /// <summary>
    /// Acts only for MenuPanel and PausePanel. MenuPanel starts the menu loop unless
    /// playMainMenuMusic is false; PausePanel logs and calls SetNextAchievementText, which has an
    /// empty body.
    /// </summary>
    public void ShowPanel(Panels panel, List<int> achievementsCompleted = null, bool playMainMenuMusic = true)
    {
        switch (panel)
        {
            case Panels.MenuPanel:
                if (playMainMenuMusic)
                {
                    soundManager.PlayMusicLoop(menuLoop);
                }


                break;

            case Panels.PausePanel:
                Debug.Log("Showing PausePanel....");
                SetNextAchievementText(false);
                break;

            case Panels.GUIPanel:
                break;

            case Panels.StatsPanel:
                break;

            case Panels.OptionsPanel:
                break;

            case Panels.ResurrectPanel:
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Counterpart of ShowPanel. Only PausePanel does anything here, and that is a log line.
    /// </summary>
    public void HidePanel(Panels panel)
    {
        switch (panel)
        {
            case Panels.MenuPanel:

                break;

            case Panels.PausePanel:
                Debug.Log("Hiding PausePanel....");
                break;

            case Panels.GUIPanel:
                break;

            case Panels.StatsPanel:
                break;

            case Panels.OptionsPanel:
                break;

            case Panels.ResurrectPanel:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Does no waiting. It increments runsThisSession, which EnoughSessionRunsForAds compares
    /// against its threshold, marks the game-over script as about to show and starts the menu music
    /// through ShowPanel. It then loads the game-over text with the achievements stored by
    /// GameOver.
    /// </summary>
    public void GameOverDelay()
    {
        runsThisSession++;
        SetNextAchievementText(true);

        gameOverScript.aboutToShowOnGameOver = true;
        ShowPanel(Panels.MenuPanel);
        gameOverScript.LoadGameOverTextValues(true, achievementsCompleted);
    }

    public void ShowCollectionWon()
    {
        collectionWonPanel.SetActive(true);
    }

    public void KeyboardPause()
    {
    }

    /// <summary>
    /// Plays the click and returns to the menu without restarting the music.
    /// </summary>
    private void ReturnToMainMenu()
    {
        PlayButtonSound();
        GoToMainMenu(false);
    }

    /// <summary>
    /// Maps the remote "adsShownWhen" setting (default "After") onto the shared placement. "After"
    /// and "Before" map directly; any other string, including one in a different case, gives Never.
    /// </summary>
    private void UpdateAdPlacement()
    {
        string placement = FetchSettings.GetInstance.GetSetting<string>("After", new string[] { "adsShownWhen" });

        if (placement == "After")
        {
            GameValues.adsPlacement = GameValues.GameOverAdsPlacement.After;
        }
        else if (placement == "Before")
        {
            GameValues.adsPlacement = GameValues.GameOverAdsPlacement.Before;
        }
        else
        {
            GameValues.adsPlacement = GameValues.GameOverAdsPlacement.Never;
        }
    }

    /// <summary>
    /// Shared with MenuTimer. It is cleared whenever the timer restarts and set by BeginPlaying, so
    /// the running timer logs its time bucket at its next half-second check.
    /// </summary>
    private bool stopMenuTimer = false;
    /// <summary>
    /// Brings the game back to the main menu from any path. It restarts the menu timer, shows the
    /// black background, unmutes and clicks, and resets the camera arm to its menu offsets. It then
    /// hides the HUD pieces, clears the tile generator's startGame flag, sets inMainMenu and
    /// restarts the opening animation. playMusic controls both the animation restart and the menu
    /// loop, and Time.timeScale is set to 1.5 last.
    /// </summary>
    public void GoToMainMenu(bool playMusic = true)
    {
        stopMenuTimer = false;
        StopCoroutine("MenuTimer");
        StartCoroutine("MenuTimer");

        blackBackground.enabled = true;
        soundManager.UnmuteGameSound();
        PlayButtonSound();

        CameraArm.instance.ResetCamera();
        CameraArm.instance.SetCameraPositionRotation();
        CameraArm.instance.SetMainMenuOffsets();

        // hide the distance ticker, will be shown on game start
        guiHud.checkPointGroup.localPosition = new Vector3(
            guiHud.checkPointGroup.localPosition.x, -200, guiHud.checkPointGroup.localPosition.z
        );

        UtilScript.Log("Go to main menu");
        openingAnimation.BackToMenu();
        pauseHandler.ShowPause(false);
        HidePanel(Panels.OptionsPanel);
        HidePanel(Panels.StatsPanel);
        tileGenerator.startGame = false;
        inMainMenu = true;
        // The override is passed as the opposite of inMainMenu, so it is off in the menu and on
        // during a run, matching the call in StartButton.
        RenmeNixManager.Instance.SetNetworkRetryOverride(!inMainMenu);

        openingAnimation.Restart(playMusic, false);

        openingAnimation.BackToMenu();

        ShowPanel(Panels.MenuPanel, null, playMusic);

        Time.timeScale = 1.5f;
    }

    /// <summary>
    /// Resets the runs-since-store counter that CheckAndShowStoreStuffDialog reads.
    /// </summary>
    public void ResetStoreCheckCount()
    {
        PlayerPrefs.SetInt("RunsSinceStore", 0);
    }

    /// <summary>
    /// Prompts the player toward the store once. The counter only grows on calls where something
    /// can be bought; with the default threshold of 15, the 15th such call shows the dialog if the
    /// seen flag read from KeychainPrefs is not 1. Showing the dialog resets the counter and sets
    /// the seen flags, and returning true tells the caller not to show another dialog.
    /// </summary>
    public bool CheckAndShowStoreStuffDialog()
    {
        /**
         * Grab the number of store items the player can buy, note this does some reasonable calculations.
         */

        int numBuyable = StoreManager.instance.HowManyBuyable();
        int firstDialogThreshold = FetchSettings.GetInstance.GetSetting<int>(15, new string[] { "showStoreDialogFirst" });

        if (numBuyable > 0)
        {
            bool hasSeenFirstTime = KeychainPrefs.GetInt("hasSeenDailyForceToStore", 0) == 1;

            int countSince = PlayerPrefs.GetInt("RunsSinceStore", 0);
            countSince++;
            PlayerPrefs.SetInt("RunsSinceStore", countSince);

            if (!hasSeenFirstTime && countSince >= firstDialogThreshold)
            {
                dialog.ShowOk(
                    "You Can Buy Stuff!", 
                    "You have collected enough gems to buy cool stuff "
                               + "like powerups, game modes and more streakers.",
                    "Go To Store",
                    () =>
                    {
                        // The Go To Store button mutes game sound before opening the store with
                        // the game-over origin.
                        soundManager.MuteGameSound();
                        ShowStore("Game Over Dialog", false);
                    }
                );

                PlayerPrefs.SetInt("RunsSinceStore", 0);
                PlayerPrefs.SetInt("HasSeenStoreDiag", 1);
                PlayerPrefs.SetInt("hasSeenDailyForceToStore", 1);

                // tell the caller that we are done, dont' show another
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Collects every MountItem in the product list that the player owns at least one of, or whose
    /// mount upgrade is maxed even with a count of 0.
    /// </summary>
    private List<MountItem> GetMountsInInventory()
    {
        List<MountItem> mounts = new List<MountItem>();

        foreach (KeyValuePair<string, StoreItem> pair in StoreManager.instance.GetProductList())
        {
            StoreItem item = pair.Value;

            if (item is MountItem)
            {
                MountItem mount = (MountItem)item;

                if (InventoryManager.instance.GetItemCount(mount.productKey) > 0 || 
                    (mount.mountUpgrade != null && mount.mountUpgrade.IsMaxed()))
                {
                    mounts.Add((MountItem)item);
                }
            }
        }

        return mounts;
    }

    /// <summary>
    /// Turns tilt steering on and starts a run straight away.
    /// </summary>
    public void TiltOn()
    {
        player.usingTiltControls = true;
        DoPlayButtonStuff();
    }

    /// <summary>
    /// Waits until the end of the frame before showing the error; its OK button continues into the
    /// normal play start.
    /// </summary>
    IEnumerator SillyMessage()
    {
        yield return new WaitForEndOfFrame();
        dialog.ShowOk("Error", "You can't use tilt controls in the editor silly", string.Empty, DoPlayButtonStuff);
    }
    /// <summary>
    /// Same start path as TiltOn, with tilt steering off.
    /// </summary>
    public void TiltOff()
    {
        player.usingTiltControls = false;
        DoPlayButtonStuff();
    }

    /// <summary>
    /// Common entry point for starting a run from menus and retries. It clears the chosen mount,
    /// unmutes game sound and notifies the menu manager when one exists, then hands over to
    /// BeginPlaying.
    /// </summary>
    public void DoPlayButtonStuff()
    {
        PlayButtonSound();
        mountSelected = null;

        SoundManager.GetInstance.UnmuteGameSound();

        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.GameStarting();
        }

        BeginPlaying();
    }

    public void MountClicked(MountItem mountChosen)
    {

    }

    /// <summary>
    /// Setting stopMenuTimer makes MenuTimer log the time spent in menus at its next check.
    /// gameCount is incremented only here, and StartButton saves it. Tutorial runs do not count
    /// toward the session, startup or ad-startup counters.
    /// </summary>
    public void BeginPlaying()
    {
        stopMenuTimer = true;
        ++gameCount;


        if (!tileGenerator.tutorial)
        {
            StatsTracking.sessionCount++;
            KeychainPrefs.SetInt("StartupCount", KeychainPrefs.GetInt("StartupCount") + 1);
            KeychainPrefs.SetInt("AdStartupCount", KeychainPrefs.GetInt("AdStartupCount") + 1);
        }

        // Started by name; the coroutine shows the load screen and waits before the run begins.
        StartCoroutine("StartButton");
    }
    /// <summary>
    /// Returns to the menu without restarting the music, with cameFromStore reset right after the
    /// call.
    /// </summary>
    public void CloseStore(bool fromStore = true)
    {
        cameFromStore = fromStore;
        GoToMainMenu(false);
        cameFromStore = false;
    }

    /// <summary>
    /// The null checks make this a silent no-op when the sound manager or the clip is missing.
    /// </summary>
    public void PlayButtonSound()
    {
        if (soundManager != null && buttonSound != null)
        {
            soundManager.PlaySoundNoSource(buttonSound, soundManager.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1.0f, 0.0f);
        }
    }

    public void PlayBuySound()
    {
        if (soundManager != null && buySound != null)
        {
            soundManager.PlaySoundNoSource(buySound, soundManager.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1.0f, 0.0f);
        }
    }

    /// <summary>
    /// Badge numbers are new collection items, store items that can be bought now, and new
    /// achievements.
    /// </summary>
    public void UpdateBadgeCounts()
    {
        trophyBadge.SetCount(BadgeUtility.GetNewItemCount(BadgeUtility.BadgeableItem.CollectionItem));
        storeBadge.SetCount(StoreManager.instance.HowManyBuyable());
        achievementBadge.SetCount(BadgeUtility.GetNewItemCount(BadgeUtility.BadgeableItem.Achievement));
    }

    public void EquipmentMayHaveChanged(StoreItem newItem)
    {

    }

    public void ShowInAppStore(string origin, bool fromMainMenu)
    {

    }

    public void ShowStore(string origin, bool fromMainMenu)
    {
	}

    public void BringMainMenuBackIn()
    {
    }


    IEnumerator ChangeAchievementBackButtonName()
    {
        yield break;
    }

    /// <summary>
    /// Only forwarded when useNGUIMenu is set.
    /// </summary>
    public void ShowCheckpointText()
    {
        if (useNGUIMenu)
        {
            guiHud.ShowCheckpointText();
        }
    }

    /// <summary>
    /// Plays the click, then asks for the options panel, which ShowPanel treats as an empty case.
    /// </summary>
    public void ShowOptions(bool backToMain)
    {
        PlayButtonSound();
        ShowPanel(Panels.OptionsPanel);
    }

    /// <summary>
    /// Resets the pause countdown text whether or not a tile generator exists.
    /// </summary>
    public void ResetTutorialMessages()
    {
        if (tileGenerator != null && tileGenerator.tutorialTriggerArray != null)
        {
        }
        pauseHandler.ResetCountdownText();
    }


    /// <summary>
    /// Sets timeScale to 1.51 before the shared start path; StartButton and SanityCheckHideLoad
    /// later set it to 1.5.
    /// </summary>
    void DoRetry()
    {
        Time.timeScale = 1.51f;
        ResetTutorialMessages();
        DoPlayButtonStuff();
    }

    /// <summary>
    /// Returns the first MountItem whose mountType is Skateboard, in the product dictionary's
    /// enumeration order, or null when there is none. The first loop copies all mounts out before
    /// the search.
    /// </summary>
    MountItem GetSkateboard()
    {
        List<MountItem> mounts = new List<MountItem>();

        foreach (KeyValuePair<string, StoreItem> pair in StoreManager.instance.GetProductList())
        {
            StoreItem item = pair.Value;

            if (item is MountItem)
            {
                mounts.Add((MountItem)item);
            }
        }

        foreach (MountItem mount in mounts)
        {
            if (mount.mountType == PowerupManager.PowerupType.Skateboard)
            {
                return mount;
            }
        }

        return null;
    }

    /// <summary>
    /// Backstop for the load screen. It counts 1.2 seconds of real time, so it still finishes if
    /// timeScale is 0 and the scaled waits in StartButton stall; it then hides the load screen and
    /// sets timeScale to 1.5.
    /// </summary>
    IEnumerator SanityCheckHideLoad()
    {
        float start = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < start + 1.2f)
        {
            yield return null;
        }

        HideLoadScreen();

        Time.timeScale = 1.5f;
    }
    /// <summary>
    /// Main run-start sequence, started by name. It starts the load-screen backstop, clears
    /// quitFromPause, shows the black background and load screen, and waits 1 scaled second. It
    /// then frees the mount and unused assets, sets the run distance from the equipped game mode,
    /// starts the opening animation, saves gameCount and leaves menu mode. After 0.1 more seconds
    /// it hides the load screen, refreshes the ad placement and plays the intro.
    /// </summary>
    IEnumerator StartButton()
    {
        StartCoroutine(SanityCheckHideLoad());

        quitFromPause = false;
        blackBackground.enabled = true;
        ThrobbingIcon.StopAllThrobs();
        ShowLoadScreen();

        yield return new WaitForSeconds(1.00f); // wait for assets to finish loading ~ 0.3f for device, might need more
        blackBackground.enabled = false;

        PowerupManager.instance.UnloadMount();
        Resources.UnloadUnusedAssets();

        GameModeItem gameMode = (GameModeItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
        // RunDistance starts at the mode's start distance; FinishStarting sets it again together
        // with StartDistance.
        player.RunDistance = gameMode.GetStartDistance();
        openingAnimation.StartGame();

        openingAnimation.Restart(true, true);

        KeychainPrefs.SetInt("gameCount", gameCount);

        Time.timeScale = 1.5f;

        // Clearing these per-run flags lets the last-run and best-run notices show again.
        player.lastRunShown = false;
        player.bestRunShown = false;

        HidePanel(Panels.MenuPanel);
        inMainMenu = false;
        RenmeNixManager.Instance.SetNetworkRetryOverride(!inMainMenu);

        yield return new WaitForSeconds(0.1f);
        HideLoadScreen();

        UpdateAdPlacement();

        if (openingAnimation)
        {
            openingAnimation.PlayAnimation();
        }
        mountSelected = null;
        pauseHandler.pauseMenuView.ShowPauseButton(true);
    }

    /// <summary>
    /// Saves the round ring record. It stores the live ring count when AddRing last found it above
    /// mostRings, and the previous mostRings otherwise. The else-if reads the same flag, so exactly
    /// one of the two writes happens.
    /// </summary>
    public void UpdateRings()
    {
        if (mostRingsBool)
            KeychainPrefs.SetInt("roundRings", (int)ringCollect.currRings);
        else if (!mostRingsBool)
            KeychainPrefs.SetInt("roundRings", mostRings);
    }
    /* Solo Functions */
    // Add given amount to health amount, max health decreases as you go.
    public void SoloAddHealth(float healthToAdd)
    {
        // Max health drops by 10 per decrease distance from 100, down to the minimum value
        float maxHealthAmount = Mathf.Max(100-10*((int)player.Distance/SOLO_MAX_HEALTH_DECREASE_DIST),SOLO_MAX_HEALTH_MINIMUM_VAL);
        // Example with the default settings: at distance 1250, 1250 / 500 = 2.5, because the int
        // distance is divided by a float, so the drop is gradual rather than in steps. That gives
        // a maximum of 100 - 25 = 75, and from 4500 on the maximum stays at 10.
        soloHealthLeft += healthToAdd;

        // Health is clamped to the maximum after adding, so healing above the cap is lost rather
        // than stored.
        if (soloHealthLeft > maxHealthAmount)
        {
                soloHealthLeft = maxHealthAmount;
        }
        else if (soloHealthLeft <= 0){
            // Health before this call is rebuilt by subtracting the change. At 0.4 with
            // healthToAdd -1, the sum is -0.6 and 0.4 > 0 holds, so the timer starts. A second -1
            // at 0 gives -1 - (-1) = 0, which is not above 0, so the timer does not start again.
            bool wasAlive = soloHealthLeft - healthToAdd > 0;
            soloHealthLeft = 0;
            // Started by string name so SoloDeathTimer can be targeted by name; only the call that
            // takes health to 0 starts it.
            if (wasAlive)
                StartCoroutine("SoloDeathTimer");
        }

        // The meter refreshes on every call, including the clamped paths.
        guiHud.SetSoloHealthMeter(soloHealthLeft);
    }

    /// <summary>
    /// Runs once, when solo health first reaches 0. It hides the pause button, stops the health
    /// drain by name, starts the avalanche death on the player and waits 0.6 scaled seconds. It
    /// then stops the player and marks it dying, zeroes the timer, ends the HUD warning and calls
    /// the player's solo death.
    /// </summary>
    private IEnumerator SoloDeathTimer()
    {
        pauseHandler.pauseMenuView.ShowPauseButton(false);

        StopCoroutine("LoseHealthOverTime");
        player.SoloStartAvalancheDeath();

        yield return new WaitForSeconds(0.6f);

        player.runSpeed = 0;
        player.dying = true;
        player.isPlayingDeath = true;
        player.pauseShift = true;

        soloTimeLeft = 0;

        guiHud.StopAvalancheWarning();
        player.SoloDeath();
    }

    // Add time to the solo timer.
    public void SoloAddTime(float timeToAdd)
    {
        // Time is added at once; the label animation runs separately and does not change the
        // total.
        soloTimeLeft += timeToAdd;
        StartCoroutine(ShowSoloAddTime(timeToAdd));
    }

    /// <summary>
    /// Shows "+N s" in green and fades it to transparent over 2 scaled seconds; the Lerp factor is
    /// elapsed / 2, so it is 0.5 after 1 second. At the end the text is cleared and alpha is set
    /// back to 1, so the next call starts fully visible.
    /// </summary>
    private IEnumerator ShowSoloAddTime(float timeToAdd)
    {
        soloAddTimeLabel.text = "+" + timeToAdd.ToString() + " s";

        Color endColor = Color.green;
        endColor.a = 0;
        float soloAddTimeStart = Time.time;

        while (Time.time < soloAddTimeStart + 2.0f)
        {
            yield return new WaitForEndOfFrame();

            soloAddTimeLabel.color = Color.Lerp(Color.green, endColor, (Time.time - soloAddTimeStart) / 2.0f);
        }

        soloAddTimeLabel.text = string.Empty;
        endColor.a = 1;
        soloAddTimeLabel.color = endColor;
    }

    /// <summary>
    /// Solo health drain, started and stopped by name. The tick interval is the remote setting
    /// times 1.5, so at the default 0.5 it waits 0.75 scaled seconds, which is 0.5 real seconds at
    /// timeScale 1.5. Start speed and speed cap are read once, when the coroutine begins.
    /// </summary>
    private IEnumerator LoseHealthOverTime()
	{
		float LOSE_HEALTH_TIMER = FetchSettings.GetInstance.GetSetting<float>(0.5f, new string[] { "soloLoseHealthTimer" }) * 1.5f;
		float START_SPEED = player.startSpeed;
		float RUN_SPEED_CAP = player.GetRunSpeedCap();
		
		while(true)
		{
			yield return new WaitForSeconds(LOSE_HEALTH_TIMER);

			// Health drain per tick falls as speed rises: at the start speed it is 1, and it reaches 0
			// at the speed cap, so health never grows here. If the cap equals the start speed this
			// divides by zero.
			float drain = 1.0f - ((player.runSpeed - START_SPEED) / (RUN_SPEED_CAP - START_SPEED));
			// Example: with start speed 10, cap 30 and runSpeed 20, the drain is 1 - 10 / 20 = 0.5
			// per tick. Above the cap the formula goes negative and is clamped to 0 here, and
			// below the start speed the drain exceeds 1.
			if (drain<0){
				drain = 0;
			}
			// Only lowers health; at 0 SoloAddHealth starts the avalanche death.
			SoloAddHealth(-drain);
		}
	}

    /// <summary>
    /// Second half of a run start. soloGame is cleared first, so a previous solo run does not carry
    /// over. For solo sessions it loads the timer, health and max-health settings, turns the
    /// avalanche on and starts the drain. It then fills the powerup buttons, resets HUD time and
    /// split, shows the HUD, and sets distances, speed, powerups and the mode multiplier. On the
    /// very first run it also turns tilt off and schedules the tutorial pause.
    /// </summary>
    public IEnumerator FinishStarting()
    {
        soloGame = false;

        // A null session means a normal, non-solo run.
        if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Solo)
        {
            soloGame = true;

            soloTimeLeft = FetchSettings.GetInstance.GetSetting<float>(30, new string[] {"soloTimerStartAmount"});
            soloHealthLeft = FetchSettings.GetInstance.GetSetting<float>(25, new string[] { "soloHealthStartAmount" });
            SOLO_MAX_HEALTH_DECREASE_DIST = FetchSettings.GetInstance.GetSetting<float>(500, new string[] {"soloMaxHealthDecreaseDistance"});
            SOLO_MAX_HEALTH_MINIMUM_VAL = FetchSettings.GetInstance.GetSetting<float>(10, new string[] { "soloMaxHealthMinimumValue" });

            player.avalanche.Toggle(true);

            StartCoroutine("LoseHealthOverTime");
        }

        guiHud.ResetTimeLabel();

        // Turn in powerups
        SetPowerupButtons(powerUpsMenu.GetPickedPowerUps());

		// Start distance
		GameModeItem gameMode = (GameModeItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
        Time.timeScale = 1.5f;

        tileGenerator.startGame = true;

        hudScreen.gameObject.SetActive(true);
        guiHud.SetSplit(0);
		player.RunDistance = gameMode.GetStartDistance();
		player.StartDistance = gameMode.GetStartDistance();

        player.runSpeed = player.startSpeed;
        player.SetPowerups();
        modeMultiplier = gameMode.GetMultiplier();
        bonusValue = 600;

        KeychainPrefs.SetInt("currentRing", 0);

        // The prompt key is set to 1 first, so this block runs only on the first run that reaches
        // it; the tilt key is saved as 0 alongside turning tilt off.
        if (KeychainPrefs.GetInt("ShowTutorialPrompt", 0) == 0)
        {
            KeychainPrefs.SetInt("ShowTutorialPrompt", 1);

            PlayerController.GetInstance.SetTiltControls(false);

            KeychainPrefs.SetInt("TiltToggleButton.TILT_KEY_V2", 0);
            KeychainPrefs.Save();

            StartCoroutine("DelayedTutorial");
        }

        // The avalanche HUD toggle waits until the end of the frame in which the HUD object was
        // activated above.
        yield return new WaitForEndOfFrame();
        guiHud.ToggleAvalanche(soloGame);

    }

    /// <summary>
    /// The tutorial pause comes 0.1 scaled seconds after the run setup.
    /// </summary>
    private IEnumerator DelayedTutorial()
    {
        yield return new WaitForSeconds(0.1f);

        pauseHandler.TutorialPause();
    }

    public void AdDoneButton()
    {
    }

    public void AdClickedButton()
    {
    }

    /// <summary>
    /// Key for the launch count. HandleLaunch increments it through PlayerPrefs, and
    /// EnoughLaunchesForAds reads it through KeychainPrefs.
    /// </summary>
    public const string LaunchCountKey = "LaunchCountForAds";
    private const string GamesPlayedKey = "GamesPlayed";

    /// <summary>
    /// The ad profile is "Paying" when IsPremiumUser is true and "Regular" otherwise, and it
    /// chooses which remote thresholds apply. The launch count must be strictly above the
    /// threshold: with the default 3, ads are allowed from a count of 4.
    /// </summary>
    private bool EnoughLaunchesForAds()
    {
		string adProfile = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
		int numLaunches = FetchSettings.GetInstance.GetSetting<int>(3, new string[] {"AdProfiles", adProfile, "launchesBeforeAds"});
        int launchCount = KeychainPrefs.GetInt(LaunchCountKey, 0);
        KeychainPrefs.Save();
        return (launchCount > numLaunches);
    }

    /// <summary>
    /// Real time of the last ad view, set by ViewedAd. It is null until then, which lets the first
    /// ad through.
    /// </summary>
    private float? lastAdView = null;

    /// <summary>
    /// Compares the real seconds since the last view with the profile's gap, default 60: after a
    /// view at 100 s, the next one is allowed after 160 s.
    /// </summary>
    private bool EnoughTimeBetweenAds()
    {
        if (!lastAdView.HasValue)
        {
            return true;
        }

		string adProfile = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
		float timeBetweenAds = FetchSettings.GetInstance.GetSetting<float>(60.0f, new string[] {"AdProfiles", adProfile, "timeBetweenAds"});
        return (Mathf.Abs(Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds);
    }

    /// <summary>
    /// Game overs this session. GameOverDelay increments it, and HandleLaunch resets it when the
    /// launch lands in the main menu outside the intro.
    /// </summary>
    private int runsThisSession = 0;

    /// <summary>
    /// Strictly greater: with the default of 1, the second game over of a session is the first that
    /// allows an ad.
    /// </summary>
    private bool EnoughSessionRunsForAds()
    {
        string adProfile = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
        int minRuns = FetchSettings.GetInstance.GetSetting<int>(1, new string[] { "AdProfiles", adProfile, "runsBeforeAds" });

        return (runsThisSession > minRuns);
    }

    /// <summary>
    /// Returns true only when at least the profile's minimum run time, default 30 real seconds, has
    /// passed since runStartTime. A run that ended 20 seconds after it started returns false.
    /// </summary>
    private bool HasPlayedRecently()
    {
        string adProfile = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
        float timeToConsiderNewPlay = FetchSettings.GetInstance.GetSetting<float>(30f, new string[] { "AdProfiles", adProfile, "mininumRunTimeForAds" });

        if (Mathf.Abs(Time.realtimeSinceStartup - runStartTime) < timeToConsiderNewPlay) // player has not played yet
        {
            return false;
        }
        else // player has played, allow ads to continue
        {
            return true;
        }
    }

    /// <summary>
    /// Every condition must hold, including the After placement. The &amp;&amp; chain stops at the
    /// first false check, so the later settings are not read.
    /// </summary>
    public bool ShouldShowGameOverAdAfterGameOver()
    {
        return (GameValues.adsPlacement == GameValues.GameOverAdsPlacement.After &&
            EnoughTimeBetweenAds() &&
            EnoughSessionRunsForAds() &&
            EnoughLaunchesForAds() &&
            !InventoryManager.instance.IsNoAdsPurchased()) && HasPlayedRecently();
    }

    /// <summary>
    /// Logs every condition, which calls each check once more, then returns the combination of the
    /// time, session-run, launch, no-ads and played-recently checks.
    /// </summary>
    public bool ShouldShowGameOverAdBeforeGameOver()
    {
        UtilScript.Log("Should show ads after game over?");
        UtilScript.Log("  placement set to Before: " + (GameValues.adsPlacement == GameValues.GameOverAdsPlacement.Before));
        UtilScript.Log("  enough time between ads: " + EnoughTimeBetweenAds());
        UtilScript.Log("  EnoughSessionRunsForAds: " + EnoughSessionRunsForAds());
        UtilScript.Log("  EnoughLaunchesForAds: " + EnoughLaunchesForAds());
        UtilScript.Log("  !InventoryManager.instance.IsNoAdsPurchased: " + (!InventoryManager.instance.IsNoAdsPurchased()));
        UtilScript.Log("  HasPlayedRecently: " + HasPlayedRecently());

        return EnoughTimeBetweenAds() &&
            EnoughSessionRunsForAds() &&
            EnoughLaunchesForAds() &&
            !InventoryManager.instance.IsNoAdsPurchased() && HasPlayedRecently();
    }

    /// <summary>
    /// Starts the gap that EnoughTimeBetweenAds measures.
    /// </summary>
    private void ViewedAd()
    {
        lastAdView = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Starts a 15 second timeout by name before showing the panel. HideLoadScreen stops that
    /// timeout, and if nothing else hides the panel, the timeout does.
    /// </summary>
    public void ShowLoadScreen()
    {
        StartCoroutine("LoadScreenTimeout");

        loadScreenIsUp = true;
        if (useNGUIMenu)
        {
            loadingPanel.UpdateMessage(string.Empty);
            loadingPanel.Show();
        }
    }


    public void HideLoadScreen()
    {
        StopCoroutine("LoadScreenTimeout");

        if (useNGUIMenu)
        {
            loadingPanel.Hide();
        }
        loadScreenIsUp = false;
    }
    /// <summary>
    /// 15 scaled seconds, which is 10 real seconds at timeScale 1.5.
    /// </summary>
    private IEnumerator LoadScreenTimeout()
    {
        yield return new WaitForSeconds(15.0f);
        HideLoadScreen();
    }

    /// <summary>
    /// Loads a new streaker behind the load screen, then goes to the menu. timeScale is set first,
    /// so the 0.3 second wait lasts 0.2 real seconds.
    /// </summary>
    private IEnumerator LoadRandomStreakerBeforeMenu()
    {
        Time.timeScale = 1.5f;
        ShowLoadScreen();
        yield return new WaitForSeconds(0.3f);
        UtilScript.LogError("Loading random streaker from game over!!");
        player.LoadStreaker(false, true);

        HideLoadScreen();
        GoToMainMenu();
    }

    /// <summary>
    /// Invoked 0.1 seconds after Start. It counts the launch in PlayerPrefs and resets the session
    /// run count if the game is sitting in the main menu and the intro is not playing.
    /// </summary>
    private void HandleLaunch()
    {
        // treat this like a launch
        int numLaunches = UnityEngine.PlayerPrefs.GetInt(LaunchCountKey, 0);
        numLaunches += 1;
        UnityEngine.PlayerPrefs.SetInt(LaunchCountKey, numLaunches);

        if (!openingAnimation.inIntro && inMainMenu)
        {
            runsThisSession = 0;
        }
    }

    private IEnumerator GameOverInterstitialObserver()
    {
        yield break;
    }

    public void ShowLoadIcon()
    {
        if (loadIcon)
        {
            loadIcon.SetActive(true);
        }
    }

    public void HideLoadIcon()
    {
        if (loadIcon)
        {
            loadIcon.SetActive(false);
        }
    }

    /// <summary>
    /// A null score opens the plain leaderboard; a value opens a list built around that score.
    /// </summary>
    public void FBLeaderboardActivate(long? score = null)
    {
        StartCoroutine(FBLeaderboardRoutine(score));
    }

    /// <summary>
    /// The load screen covers a 0.5 scaled-second wait before the panel is activated, and is hidden
    /// afterwards.
    /// </summary>
    private IEnumerator FBLeaderboardRoutine(long? score)
    {
        ShowLoadScreen();
        yield return new WaitForSeconds(0.5f);

        if (score.HasValue)
        {
            List<FBScore> pscoreList = SocialManager.instance.scoreManager.BuildPresentableScoreList(score.Value);
            fbLeaderboardPanel.Activate(pscoreList);
        }
        else
        {
            fbLeaderboardPanel.Activate();
        }

        HideLoadScreen();
    }

    /// <summary>
    /// Fills the active and passive HUD buttons from the picked powerups. Every button is first
    /// made visible and white. SpeedBoost and BoltMagnet then take active slots, and Shield,
    /// MegaBoost and BoltBuster take passive slots, in that order, with duplicates stacking onto
    /// one button whose label is the use count. Buttons are laid out for the counts used, and the
    /// leftover slots are hidden and emptied.
    /// </summary>
    public void SetPowerupButtons(PowerUps[] powerupArray)
    {   
	   numShields = 0;
	   boltBuster = false;
	   megaBoost = false;

        // powerupCount counts every entry other than None, including copies beyond the third that
        // get no button.
        PlayerController.GetInstance.powerupCount = 0;
        List<PowerUps> powerups = new List<PowerUps>();
        if (powerupArray != null)
        {
            foreach (PowerUps p in powerupArray)
            {
                powerups.Add(p);
                if (p != PowerUps.None)
                {
                    ++PlayerController.GetInstance.powerupCount;
                }
            }
        }

        // Next free slot in each array; each one ends up as the number of slots used.
        int activeCount = 0;
        int passiveCount = 0;

        for (int i = activeCount; i < activePowerupButtons.Length; i++)
        {
            activePowerupButtons[i].widgetHelper.ControlVisible = true;
            activePowerupButtons[i].widgetHelper.ActivateChildren(true);
            activePowerupButtons[i].iconHelper.icon.color = Color.white;
            activePowerupButtons[i].iconHelper.frame.color = Color.white;
        }
        for (int i = passiveCount; i < passivePowerupButtons.Length; i++)
        {
            passivePowerupButtons[i].widgetHelper.ControlVisible = true;
            passivePowerupButtons[i].widgetHelper.ActivateChildren(true);
            passivePowerupButtons[i].iconHelper.icon.color = Color.white;
            passivePowerupButtons[i].iconHelper.frame.color = Color.white;
        }

        // Up to three copies stack: the first takes a slot labelled "1", and each further copy
        // overwrites that slot's label, so three SpeedBoosts leave one button labelled "3" with
        // activeCount 1. functionName holds the handler as a string, so renaming UseSpeedBoost
        // means changing this string too.
        if (powerups.Contains(PowerUps.SpeedBoost))
        {
            activePowerupButtons[activeCount].iconHelper.SetIcon(PowerUps.SpeedBoost);
            activePowerupButtons[activeCount].buttonControl.target = this.gameObject;
            activePowerupButtons[activeCount].buttonControl.functionName = "UseSpeedBoost";
            activePowerupButtons[activeCount].label.text = "1";
            activePowerupButtons[activeCount].SetType(PowerUps.SpeedBoost);
            activeCount++;
            //deal with next speed boosts :(
            powerups.Remove(PowerUps.SpeedBoost);
        }
        if (powerups.Contains(PowerUps.SpeedBoost))
        {
            activePowerupButtons[activeCount - 1].label.text = "2";
            powerups.Remove(PowerUps.SpeedBoost);
        }
        if (powerups.Contains(PowerUps.SpeedBoost))
        {
            activePowerupButtons[activeCount - 1].label.text = "3";
            powerups.Remove(PowerUps.SpeedBoost);
        }

        //for the magnet
        if (powerups.Contains(PowerUps.BoltMagnet))
        {
            // Same stacking as SpeedBoost, in the next active slot.
            activePowerupButtons[activeCount].iconHelper.SetIcon(PowerUps.BoltMagnet);
            activePowerupButtons[activeCount].buttonControl.target = this.gameObject;
            activePowerupButtons[activeCount].buttonControl.functionName = "UseMagnet";
            activePowerupButtons[activeCount].label.text = "1";
            activePowerupButtons[activeCount].SetType(PowerUps.BoltMagnet);
            activeCount++;
            powerups.Remove(PowerUps.BoltMagnet);
        }
        if (powerups.Contains(PowerUps.BoltMagnet))
        {
            activePowerupButtons[activeCount - 1].label.text = "2";
            powerups.Remove(PowerUps.BoltMagnet);
        }
        if (powerups.Contains(PowerUps.BoltMagnet))
        {
            activePowerupButtons[activeCount - 1].label.text = "3";
            powerups.Remove(PowerUps.BoltMagnet);
        }

        // Shields also count into numShields, so two picked shields give the label "2" and
        // numShields 2.
        if (powerups.Contains(PowerUps.Shield))
        {
            passivePowerupButtons[passiveCount].iconHelper.SetIcon(PowerUps.Shield);
            passivePowerupButtons[passiveCount].buttonControl.target = this.gameObject;
            passivePowerupButtons[passiveCount].buttonControl.functionName = "";
            passivePowerupButtons[passiveCount].label.text = "1";
            passivePowerupButtons[passiveCount].SetType(PowerUps.Shield);
            passiveCount++;
            numShields++;
            powerups.Remove(PowerUps.Shield);
        }
        if (powerups.Contains(PowerUps.Shield))
        {
            numShields++;
            passivePowerupButtons[passiveCount - 1].label.text = "2";
            powerups.Remove(PowerUps.Shield);
        }
        if (powerups.Contains(PowerUps.Shield))
        {
            numShields++;
            passivePowerupButtons[passiveCount - 1].label.text = "3";
            powerups.Remove(PowerUps.Shield);
        }

        // MegaBoost and BoltBuster do not stack. Each gets one passive slot with no label and no
        // badge, plus the flag that CheckStartBoost or CheckBoltBoost reports.
        if (powerups.Contains(PowerUps.MegaBoost))
        {
            megaBoost = true;
            passivePowerupButtons[passiveCount].iconHelper.SetIcon(PowerUps.MegaBoost);
            passivePowerupButtons[passiveCount].buttonControl.target = this.gameObject;
            passivePowerupButtons[passiveCount].buttonControl.functionName = "";
            passivePowerupButtons[passiveCount].label.text = "";
            passivePowerupButtons[passiveCount].badgeWidgetHelper.ControlVisible = false;
            passivePowerupButtons[passiveCount].SetType(PowerUps.MegaBoost);
            passiveCount++;
            powerups.Remove(PowerUps.MegaBoost);
        }
        if (powerups.Contains(PowerUps.BoltBuster))
        {
            boltBuster = true;
            passivePowerupButtons[passiveCount].iconHelper.SetIcon(PowerUps.BoltBuster);
            passivePowerupButtons[passiveCount].buttonControl.target = this.gameObject;
            passivePowerupButtons[passiveCount].buttonControl.functionName = "";
            passivePowerupButtons[passiveCount].label.text = "";
            passivePowerupButtons[passiveCount].badgeWidgetHelper.ControlVisible = false;
            passivePowerupButtons[passiveCount].SetType(PowerUps.BoltBuster);
            passiveCount++;
            powerups.Remove(PowerUps.BoltBuster);
        }

        // Layout only runs when at least one slot of that kind is used.
        if (activeCount > 0)
        {
            SetActivePowerupButtonPosition(activeCount);
        }
        if (passiveCount > 0)
        {
            SetPassivePowerupButtonPosition(passiveCount);
        }

        // Leftover slots are hidden, and their label and function name are cleared.
        for (int i = passiveCount; i < passivePowerupButtons.Length; i++)
        {
            passivePowerupButtons[i].label.text = string.Empty;
            passivePowerupButtons[i].badgeWidgetHelper.ControlVisible = false;
            passivePowerupButtons[i].widgetHelper.ControlVisible = false;
            passivePowerupButtons[i].widgetHelper.ActivateChildren(false);
            passivePowerupButtons[i].buttonControl.functionName = string.Empty;
        }
        for (int i = activeCount; i < activePowerupButtons.Length; i++)
        {
            activePowerupButtons[i].label.text = string.Empty;
            activePowerupButtons[i].badgeWidgetHelper.ControlVisible = false;
            activePowerupButtons[i].widgetHelper.ControlVisible = false;
            activePowerupButtons[i].widgetHelper.ActivateChildren(false);
            activePowerupButtons[i].buttonControl.functionName = string.Empty;
        }
    }

    /// <summary>
    /// Stacks active buttons at x -60, 120 apart and centred on y 0. Three go to -120, 0 and 120,
    /// and two go to -60 and 60. With one, button 0 sits at 0 and buttons 1 and 2 are parked at
    /// -120 and 120. Any other count leaves the positions as they are.
    /// </summary>
    private void SetActivePowerupButtonPosition(int numSelected)
    {
        if (numSelected == 3)
        {
            activePowerupButtons[0].transform.localPosition = new Vector3(-60, -120, 0);
            activePowerupButtons[1].transform.localPosition = new Vector3(-60, 0, 0);
            activePowerupButtons[2].transform.localPosition = new Vector3(-60, 120, 0);
        }
        else if (numSelected == 2)
        {
            activePowerupButtons[0].transform.localPosition = new Vector3(-60, -60, 0);
            activePowerupButtons[1].transform.localPosition = new Vector3(-60, 60, 0);
        }
        else if (numSelected == 1)
        {
            activePowerupButtons[0].transform.localPosition = new Vector3(-60, 0, 0);
            activePowerupButtons[1].transform.localPosition = new Vector3(-60, -120, 0);
            activePowerupButtons[2].transform.localPosition = new Vector3(-60, 120, 0);
        }
    }

    /// <summary>
    /// Passive buttons sit in a row at y -170, 50 apart. Three go to x -130, -80 and -30; with two,
    /// button 0 is at -30 and button 1 at -80; with one, button 0 is at -30. Any other count leaves
    /// the positions unchanged.
    /// </summary>
    private void SetPassivePowerupButtonPosition(int numSelected)
    {
        if (numSelected == 3)
        {
            passivePowerupButtons[0].transform.localPosition = new Vector3(-130f, -170f, 0);
            passivePowerupButtons[1].transform.localPosition = new Vector3(-80f, -170f, 0);
            passivePowerupButtons[2].transform.localPosition = new Vector3(-30f, -170f, 0);
        }
        else if (numSelected == 2)
        {
            passivePowerupButtons[0].transform.localPosition = new Vector3(-30f, -170f, 0);
            passivePowerupButtons[1].transform.localPosition = new Vector3(-80f, -170f, 0);
        }
        else if (numSelected == 1)
        {
            passivePowerupButtons[0].transform.localPosition = new Vector3(-30f, -170f, 0);
        }
    }

    /// <summary>
    /// Flag set by SetPowerupButtons when BoltBuster was picked.
    /// </summary>
    public bool CheckBoltBoost()
    {
        return boltBuster;
    }

    /// <summary>
    /// Flag set by SetPowerupButtons when MegaBoost was picked.
    /// </summary>
    public bool CheckStartBoost()
    {
        return megaBoost;
    }

    /// <summary>
    /// Shield count from picks and mystery boxes; SetNumShields lets other code overwrite it.
    /// </summary>
    public int GetNumShields()
    {
        return numShields;
    }

    public void SetNumShields(int shields)
    {
        numShields = shields;
    }

    /// <summary>
    /// Handler named by string in SetPowerupButtons and MoveMysteryBoxToSlot: it triggers the
    /// boost, then lowers the count on its button.
    /// </summary>
    public void UseSpeedBoost()
    {
        player.UseInGameBoost();
        DecrementPowerup(PowerUps.SpeedBoost);
    }

    /// <summary>
    /// Handler named "UseMagnet" on magnet slots; it uses the magnet, then lowers the count.
    /// </summary>
    public void UseMagnet()
    {
        player.UseMagnet();
        DecrementPowerup(PowerUps.BoltMagnet);
    }

    /// <summary>
    /// Handler name that only MoveMysteryBoxToSlot assigns, for a BoltBuster slot.
    /// </summary>
    public void SoloUseBoltBuster()
    {
        player.UseBoltBuster();
        DecrementPowerup(PowerUps.BoltBuster);
    }

    /// <summary>
    /// Lowers the use count on every active and passive button whose GetType() matches. The count
    /// comes from the label: "3" becomes "2". A label of "1", an empty label or any text that
    /// doesn't parse counts as the last use, which greys the icon and frame, hides the badge and
    /// clears the function name. In solo games the button's children are also turned off.
    /// </summary>
    public void DecrementPowerup(PowerUps type)
    {

        foreach (PowerUpButtonHookups powerup in activePowerupButtons)
        {
            if (powerup.GetType() == type)
            {
                int usesLeft = 0;
                // TryParse leaves usesLeft at 0 on failure, which takes the greying branch.
                int.TryParse(powerup.label.text, out usesLeft);
                if (usesLeft > 1)
                    powerup.label.text = (usesLeft - 1).ToString();
                else
                {
                    powerup.iconHelper.icon.color = Color.grey;
                    powerup.iconHelper.frame.color = Color.grey;
                    powerup.label.text = string.Empty;
                    powerup.badgeWidgetHelper.ControlVisible = false;
                    powerup.buttonControl.functionName = string.Empty;

                    if (soloGame)
                    {
                        powerup.widgetHelper.ActivateChildren(false);
                    }
                }
            }
        }

        foreach (PowerUpButtonHookups powerup in passivePowerupButtons)
        {
            if (powerup.GetType() == type)
            {
                int usesLeft = 0;
                int.TryParse(powerup.label.text, out usesLeft);
                if (usesLeft > 1)
                    powerup.label.text = (usesLeft - 1).ToString();
                else
                {
                    powerup.iconHelper.icon.color = Color.grey;
                    powerup.iconHelper.frame.color = Color.grey;
                    powerup.label.text = string.Empty;
                    powerup.badgeWidgetHelper.ControlVisible = false;
                    powerup.buttonControl.functionName = string.Empty;

                    if (soloGame)
                    {
                        powerup.widgetHelper.ActivateChildren(false);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Shows the mystery box at (-60, 0, 0), starts the looping roll sound and keeps its
    /// AudioSource for MysteryBoxRoutine to stop, then starts the roll by name.
    /// </summary>
    public void DoMysteryBox()
    {
        mysteryBoxHUD.transform.localPosition = new Vector3(-60f, 0, 0);
        mysteryBoxHUD.widgetHelper.ControlVisible = true;
        mysteryBoxHUD.widgetHelper.ActivateChildren(true);
        mysteryBoxLoop = soundManager.PlayLoopingSoundFromResources("Sounds/SndGame_SlotRoll", SoundManager.SoundType.GUISounds);
        StartCoroutine("MysteryBoxRoutine");
    }

    /// <summary>
    /// Looping roll sound from DoMysteryBox; MysteryBoxRoutine stops it and sets it to null.
    /// </summary>
    private AudioSource mysteryBoxLoop;
    /// <summary>
    /// Shield count shared by SetPowerupButtons, MoveMysteryBoxToSlot and the shield accessors.
    /// </summary>
    private int numShields;
    private bool boltBuster;
    private bool megaBoost;

    /// <summary>
    /// Cycles the icon through five powerups every 0.05 scaled seconds and lands on one.
    /// Random.Range(20, 30) with ints returns 20 to 29, and the loop runs from 0 to numFrames
    /// inclusive, so the result is numFrames % 5: 23 gives 3, which is Shield. Each of the five
    /// results comes from two of the ten values, so all five are equally likely.
    /// </summary>
    private IEnumerator MysteryBoxRoutine()
    {
        int numFrames = Random.Range(20, 30);
        PowerUps mysteryPowerup = PowerUps.None;

        for (int i = 0; i <= numFrames; ++i)
        {
            if (i % 5 == 0)
            {
                mysteryPowerup = PowerUps.BoltBuster;
            }
            else if (i % 5 == 1)
            {
                mysteryPowerup = PowerUps.BoltMagnet;
            }
            else if (i % 5 == 2)
            {
                mysteryPowerup = PowerUps.MegaBoost;
            }
            else if (i % 5 == 3)
            {
                mysteryPowerup = PowerUps.Shield;
            }
            else if (i % 5 == 4)
            {
                mysteryPowerup = PowerUps.SpeedBoost;
            }
            mysteryBoxHUD.iconHelper.SetIcon(mysteryPowerup);
            yield return new WaitForSeconds(0.05f);
        }
        // Stops the loop started in DoMysteryBox and drops the reference before playing the stop
        // sound.
        mysteryBoxLoop.Stop();
        mysteryBoxLoop = null;
        soundManager.PlaySoundFromResources("Sounds/SndGame_SlotStop", SoundManager.SoundType.GUISounds);

		yield return new WaitForSeconds(1.5f);
        // Only a Shield flies to a button, into passive slot 0. Every other result hides the box
        // and is used on the player at once, after the 1.5 second pause.
        if (mysteryPowerup == PowerUps.Shield)
        {
            StartCoroutine(MoveMysteryBoxToSlot(true, 0, mysteryPowerup));
        }
        else
        {
            mysteryBoxHUD.widgetHelper.ControlVisible = false;
            mysteryBoxHUD.widgetHelper.ActivateChildren(false);

            if (mysteryPowerup == PowerUps.MegaBoost)
            {
                player.UseStartGameBoost();
            }
            else if (mysteryPowerup == PowerUps.BoltBuster)
            {
                player.UseBoltBuster();
            }
            else if (mysteryPowerup == PowerUps.BoltMagnet)
            {
                player.UseMagnet();
            }
            else if (mysteryPowerup == PowerUps.SpeedBoost)
            {
                player.UseInGameBoost();
            }
        }
    }

    /// <summary>
    /// Flies the mystery box to a slot over 1 scaled second, shrinking it to 0.4 for passive
    /// targets, then resets the box and fills the slot for the given powerup. The Lerp factor is
    /// the elapsed time itself, so after 0.25 seconds the box is a quarter of the way.
    /// </summary>
    private IEnumerator MoveMysteryBoxToSlot(bool isPassive, int slot, PowerUps powerupType)
    {
        float startMoveTime = Time.time;
        Vector3 startLoc = mysteryBoxHUD.transform.position;
        Vector3 startSize = Vector3.one;
        Vector3 targetLoc = isPassive ? passivePowerupButtons[slot].transform.position : activePowerupButtons[slot].transform.position;
        Vector3 targetSize = isPassive ? new Vector3(0.4f, 0.4f, 0.4f) : Vector3.one;

        while (Time.time < startMoveTime + 1.0f)
        {
            mysteryBoxHUD.transform.position = Vector3.Lerp(startLoc, targetLoc, Time.time - startMoveTime);
            mysteryBoxHUD.transform.localScale = Vector3.Lerp(startSize, targetSize, Time.time - startMoveTime);
            yield return new WaitForEndOfFrame();
        }

        mysteryBoxHUD.widgetHelper.ControlVisible = false;
        mysteryBoxHUD.widgetHelper.ActivateChildren(false);
        mysteryBoxHUD.transform.position = startLoc;
        mysteryBoxHUD.transform.localScale = Vector3.one;

        // TurnOnShield is called only when going from no shields to one. Each shield raises
        // numShields, passes the count to the player and shows it on the slot label.
        if (powerupType == PowerUps.Shield)
        {
            if (numShields < 1)
            {
                player.TurnOnShield();
            }
            numShields++;
            player.SetNumShields(numShields);
            passivePowerupButtons[slot].widgetHelper.ActivateChildren(true);
            passivePowerupButtons[slot].iconHelper.SetIcon(PowerUps.Shield);
            passivePowerupButtons[slot].iconHelper.icon.color = Color.white;
            passivePowerupButtons[slot].iconHelper.frame.color = Color.white;
            passivePowerupButtons[slot].label.text = numShields.ToString();
            passivePowerupButtons[slot].badgeWidgetHelper.ControlVisible = true;
            passivePowerupButtons[slot].buttonControl.target = this.gameObject;
			passivePowerupButtons[slot].buttonControl.functionName = string.Empty;
            passivePowerupButtons[slot].SetType(PowerUps.Shield);

        }

        // MegaBoost fills a passive slot without a count and fires the start boost at once.
        if (powerupType == PowerUps.MegaBoost)
        {
            passivePowerupButtons[slot].widgetHelper.ActivateChildren(true);
            passivePowerupButtons[slot].iconHelper.SetIcon(PowerUps.MegaBoost);
            passivePowerupButtons[slot].iconHelper.icon.color = Color.white;
            passivePowerupButtons[slot].iconHelper.frame.color = Color.white;
            passivePowerupButtons[slot].label.text = string.Empty;
            passivePowerupButtons[slot].badgeWidgetHelper.ControlVisible = false;
            passivePowerupButtons[slot].buttonControl.target = this.gameObject;
			passivePowerupButtons[slot].buttonControl.functionName = string.Empty;
            passivePowerupButtons[slot].SetType(PowerUps.MegaBoost);
            player.UseStartGameBoost();
        }


        // The active-slot cases add one to a numeric label or start at "1", so a slot showing "2"
        // then shows "3". The function name wires the tap to the matching handler method.
        if (powerupType == PowerUps.BoltMagnet)
        {
            activePowerupButtons[slot].widgetHelper.ActivateChildren(true);
            activePowerupButtons[slot].iconHelper.SetIcon(PowerUps.BoltMagnet);
            activePowerupButtons[slot].iconHelper.icon.color = Color.white;
            activePowerupButtons[slot].iconHelper.frame.color = Color.white;
            int count = 0;
            if (int.TryParse(activePowerupButtons[slot].label.text, out count))
                activePowerupButtons[slot].label.text = (count + 1).ToString();
            else
                activePowerupButtons[slot].label.text = "1";
            activePowerupButtons[slot].badgeWidgetHelper.ControlVisible = true;
            activePowerupButtons[slot].buttonControl.target = this.gameObject;
            activePowerupButtons[slot].buttonControl.functionName = "UseMagnet";
            activePowerupButtons[slot].SetType(PowerUps.BoltMagnet);
        }

        if (powerupType == PowerUps.SpeedBoost)
        {
            activePowerupButtons[slot].widgetHelper.ActivateChildren(true);
            activePowerupButtons[slot].iconHelper.SetIcon(PowerUps.SpeedBoost);
            activePowerupButtons[slot].iconHelper.icon.color = Color.white;
            activePowerupButtons[slot].iconHelper.frame.color = Color.white;
            int count = 0;
            if (int.TryParse(activePowerupButtons[slot].label.text, out count))
                activePowerupButtons[slot].label.text = (count + 1).ToString();
            else
                activePowerupButtons[slot].label.text = "1";
            activePowerupButtons[slot].badgeWidgetHelper.ControlVisible = true;
            activePowerupButtons[slot].buttonControl.target = this.gameObject;
            activePowerupButtons[slot].buttonControl.functionName = "UseSpeedBoost";
            activePowerupButtons[slot].SetType(PowerUps.SpeedBoost);
        }

        if (powerupType == PowerUps.BoltBuster)
        {
            activePowerupButtons[slot].widgetHelper.ActivateChildren(true);
            activePowerupButtons[slot].iconHelper.SetIcon(PowerUps.BoltBuster);
            activePowerupButtons[slot].iconHelper.icon.color = Color.white;
            activePowerupButtons[slot].iconHelper.frame.color = Color.white;
            int count = 0;
            if (int.TryParse(activePowerupButtons[slot].label.text, out count))
                activePowerupButtons[slot].label.text = (count + 1).ToString();
            else
                activePowerupButtons[slot].label.text = "1";
            activePowerupButtons[slot].badgeWidgetHelper.ControlVisible = true;
            activePowerupButtons[slot].buttonControl.target = this.gameObject;
            activePowerupButtons[slot].buttonControl.functionName = "SoloUseBoltBuster";
            activePowerupButtons[slot].SetType(PowerUps.BoltBuster);
        }
    }

    /// <summary>
    /// Logs the time spent in menus as one event bucket. It checks stopMenuTimer every 0.5 scaled
    /// seconds for up to 180 scaled seconds, which is 120 real seconds at timeScale 1.5. Elapsed
    /// time is divided by 1.5 to get real seconds, so stopping after 45 scaled seconds gives 30 and
    /// logs "30-40".
    /// </summary>
    private IEnumerator MenuTimer()
    {
        float startTime = Time.time;
        while (Time.time < startTime + 180)
        {
            yield return new WaitForSeconds(0.5f);
            if (stopMenuTimer)
            {
                float totalTime = (Time.time - startTime) / 1.5f;
                if (totalTime < 10)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "0-10");
                }
                else if (totalTime < 20)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "10-20");
                }
                else if (totalTime < 30)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "20-30");
                }
                else if (totalTime < 40)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "30-40");
                }
                else if (totalTime < 50)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "40-50");
                }
                else if (totalTime < 60)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "50-60");
                }
                else if (totalTime < 90)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "60-90");
                }
                else if (totalTime < 120)
                {
                    StatsTracking.logEvent("TimeSpentInMenus", "seconds", "90-120");
                }
                break;
            }
        }
        // Reached when the loop runs out without the stop flag, after more than 180 scaled seconds
        // in menus; a stopped timer skips this.
        if (!stopMenuTimer)
        {
            StatsTracking.logEvent("TimeSpentInMenus", "seconds", "120+");
        }
    }
}
