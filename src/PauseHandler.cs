/*
 * Pauses and resumes gameplay by setting Time.timeScale and driving a pause menu view and a
 * tutorial view. Awake makes this the persistent singleton, and Init caches the player, tile
 * generator and HUD singletons; StopTime calls Init again if the player is still missing. Pause
 * and TutorialPause silence the player's looping sounds, show a panel and call StopTime, which
 * saves the speed to restore. UnPause hides both panels and, outside the options menu, runs a
 * real-time three-count countdown and then a gradual ramp back to the saved speed. The OS pause
 * callback funnels into the same Pause path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PauseHandler : MonoBehaviour
{
    public PauseMenuView pauseMenuView;
    public PauseMenuView tutorialMenuView;

    private static PauseHandler myInstance;

    public static PauseHandler GetInstance
    {
        get { return myInstance; }
    }

    private bool isPaused;
    public bool IsPaused
    {
        get { return isPaused; }
    }

    public delegate void PauseDelegate(bool isPaused);
    public static event PauseDelegate onPaused;

    float baseTimeScale;

    GameHud gameHud;

    TileGenerator tileGenerator;
    PlayerController player;
    public OpeningAnimation openingAnimation;
    public AudioClip countdownSound;

    /// <summary>
    /// Speed that UnPauseRoutine restores; it is written only in StopTime.
    /// </summary>
    private float timeScaleBeforePause;

    private float countdownTime = 0f;

    void Awake()
    {
        baseTimeScale = 1.5f;
        myInstance = this;
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        Init();
    }
    public void Init()
    {
        isPaused = false;
        player = PlayerController.GetInstance;
        tileGenerator = TileGenerator.GetInstance;
        gameHud = GameHud.GetInstance;
    }

    /// <summary>
    /// pause the game mid-level for tutorial mode
    /// </summary>
    public void TutorialPause()
    {
        player.PauseLoopingSounds();
        pauseMenuView.ShowPauseButton(false);
        tutorialMenuView.ShowPause();
        StopTime();
        isPaused = true;
    }

    public void Pause()
    {
        player.PauseLoopingSounds();
        pauseMenuView.ShowPauseButton(false);
        pauseMenuView.ShowPause();
        // Outside solo games the quit button is hidden on the pause panel.
        if (!gameHud.soloGame) pauseMenuView.HideQuitButton();
        StopTime();
        isPaused = true;
    }

    public void ShowPause(bool show)
    {
        if (show)
            pauseMenuView.ShowPause();
        else
            pauseMenuView.HidePause();
    }

    public void UnPause()
    {
        pauseMenuView.HidePause();
        tutorialMenuView.HidePause();
        // Time stays stopped while the options menu is current, and isPaused remains true in that
        // case.
        if (MenuManager.Instance.currentMenu != MenuManager.Instance.optionsMenu)
            StartTime();
    }

    void OnApplicationPause(bool pause)
    {
        // Without a registered TutorialTriggers object, any focus change, pausing or resuming,
        // loads the LoadGame scene; the code below still runs.
        if (!ObjectFinder.mapping.ContainsKey(ObjectFinder.ObjectName.TutorialTriggers))
            Application.LoadLevel("LoadGame");
        if(pause)
        {
            // During a death sequence the callback returns before touching sounds or time.
            if (player && player.isPlayingDeath) return;
            // A full pause needs time running, the view allowing it and no intro playing.
            // Otherwise, with time running, only the looping sounds stop.
            if (Time.timeScale != 0 && pauseMenuView.CanPause() && !openingAnimation.inIntro)
                Pause();
            else if (player && Time.timeScale != 0)
                player.PauseLoopingSounds();

        }
        else
        {
            // Still running unpaused (a pause above stops time): the loops go on.
            if (player && Time.timeScale != 0)
                player.ResumeLoopingSounds();
        }
    }
    public void StopTime(bool keepGui = false)
    {
        // The saved speed is at least 1.5: a scale of 2 is kept as 2, while 1 or 0.5 restores to
        // 1.5.
        timeScaleBeforePause = 1.5f;
        if (Time.timeScale > 1.5f) timeScaleBeforePause = Time.timeScale;
        Debug.LogError("PauseHandler.StopTime");
        Time.timeScale = 0;
        // Make sure player pausing works also in tutorial
        if (player == null) Init();
        // Before the game starts, the pause button stays hidden.
        if (!tileGenerator.startGame)
        {
            pauseMenuView.ShowPauseButton(false);
        }
    }

    public void StartTime()
    {
        // Runs on the singleton, so the coroutine lives on the persistent object.
        GetInstance.StartCoroutine(UnPauseRoutine());
    }

    public void DoCountdown(float time)
    {
        countdownTime = time;
        // Started by name so ResetCountdownText can stop it by the same name.
        StartCoroutine("DoCountdownRoutine");
    }
    /// <summary>
    /// Waits in scaled time, so each third of countdownTime stretches or stalls with
    /// Time.timeScale; e.g. 3 seconds at scale 1 shows each digit for 1 second.
    /// </summary>
    IEnumerator DoCountdownRoutine()
    {
        pauseMenuView.ShowCountDownText("3");
        yield return new WaitForSeconds(countdownTime / 3);
        pauseMenuView.ShowCountDownText("2");
        yield return new WaitForSeconds(countdownTime / 3);
        pauseMenuView.ShowCountDownText("1");
        yield return new WaitForSeconds(countdownTime / 3);
        pauseMenuView.ShowCountDownText("");
    }
    public void ResetCountdownText()
    {
        this.StopCoroutine("DoCountdownRoutine");
        pauseMenuView.ShowCountDownText("");
    }

    IEnumerator UnPauseRoutine()
    {
        // Counts 3, 2, 1 with a sound for each digit. It polls real time for 0.75 seconds per
        // digit, because scaled waits would never end while timeScale is 0.
        for (int i = 3; i > 0; i--)
        {
            SoundManager.GetInstance.PlaySoundNoSource(countdownSound, SoundManager.GetInstance.GetSoundVol(), SoundManager.SoundType.GUISounds, 1f, 0f);
            float countdownEndTime = Time.realtimeSinceStartup + 0.75f;
            while (Time.realtimeSinceStartup < countdownEndTime)
            {
                pauseMenuView.ShowCountDownText(i.ToString());
                yield return new WaitForEndOfFrame();
            }
        }
        pauseMenuView.ShowCountDownText("");
        pauseMenuView.ShowPauseButton(false);
        player.ResumeLoopingSounds();
        if (tileGenerator.startGame)
        {
            gameHud.hudScreen.SetActive(true);
            pauseMenuView.ShowPauseButton(false);
        }
        // Cleared before the speed ramp, so IsPaused reads false while time is still speeding up.
        isPaused = false;
        // Ten steps raise the scale to 10%, 20% up to 100% of the saved speed. Each wait is 0.1
        // times the current scale in scaled seconds, about 0.1 real seconds, so the ramp takes
        // about one real second. For example, with 1.5 saved, step one runs at 0.15 and waits
        // 0.015 scaled seconds.
        for (int i = 1; i < 11; i++)
        {
            Time.timeScale = timeScaleBeforePause * i / 10f;
            yield return new WaitForSeconds(0.1f * Time.timeScale);
        }
        Debug.LogError("PauseHandler.UnPauseRoutine, time set to "+ timeScaleBeforePause);
        // Sets the exact saved speed after the last step.
        Time.timeScale = timeScaleBeforePause;

        // The pause button returns only if the player is alive and not in a death sequence.
        if (!player.isPlayingDeath && !player.dead)
        {
            pauseMenuView.ShowPauseButton(true);
        }
    }
}
