/*
 * Runs the move from the main menu into a run. BackToMenu places the player and any mount at their
 * menu spots. PlayAnimation starts a coroutine that hides the player, plays a skippable yeti
 * cutscene in solo sessions, and scripts camera moves and time-scale changes around the player's
 * intro animation. It then hands control to the camera arm, HUD and player. DoYetiIntro and
 * CheckForSkipYetiIntro race each other and share doingYetiIntro, startPos and startRot; whichever
 * ends first restores the camera and clears the flag that the main routine polls. Restart
 * re-initialises the shared singletons before a new run.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using BSStatsTracking;

public class OpeningAnimation : MonoBehaviour {
    public Vector3 originalPosition = new Vector3(-6.740494f, 6.15772f, 3.342785f);
    Quaternion originalRotation = Quaternion.Euler(new Vector3(20,150,0));
    /// <summary>
    /// The player stands at streakerMenuPosition on the menu and is moved six units back along z,
    /// to streakerStartPosition, when a run starts.
    /// </summary>
    Vector3 streakerMenuPosition = new Vector3(0, -1.4f, 1);
    Vector3 streakerStartPosition = new Vector3(0, -1.4f, -5);

    public string[] snowMusicPaths;
    public string snowMusicRoot;

    PlayerController playerScript;
    TileGenerator tileGeneratorScript;
    public GameHud gameHud;
    RingCollect ringCollect;
    PauseHandler pauseHandler;


    Transform player;
    CameraArm camArm;
    public Transform mainCam;
    public Transform mainCamPos;
    public CameraArm cameraArm;
    SoundManager soundManager;
    /// <summary>
    /// True only while the intro runs past its cutscene; while it is set, Update keeps the blob
    /// shadow under the player's master joint.
    /// </summary>
    bool playing;
    public bool atMenu = true;
    public bool inIntro;
    public Animation introYeti;
    bool thirdPerson;
    AudioSource windLoop;

    /// <summary>
    /// Set when the yeti cutscene starts and cleared by whichever of DoYetiIntro or
    /// CheckForSkipYetiIntro ends it; PlayAnimationRoutine waits on it each frame.
    /// </summary>
    bool doingYetiIntro;
    /// <summary>
    /// Camera pose saved one frame into the cutscene, so both ending paths can put the camera back.
    /// </summary>
    Quaternion startRot;
    Vector3 startPos;

    /// <summary>
    /// Game time when the cutscene began, used by both ending paths to log how long it was watched.
    /// </summary>
    float timeYetiIntroStarted;

    /// <summary>
    /// BackToMenu runs before these cached references are filled, so it reaches the player and tile
    /// generator through their GetInstance accessors rather than the fields.
    /// </summary>
    public void Start() {
        BackToMenu();

        playerScript = PlayerController.GetInstance;
        tileGeneratorScript = TileGenerator.GetInstance;
        ringCollect = RingCollect.GetInstance;
        player = playerScript.gameObject.transform;
        soundManager = SoundManager.GetInstance;
        pauseHandler = PauseHandler.GetInstance;
        camArm = FindObjectOfType(typeof(CameraArm)) as CameraArm;
    }

    /// <summary>
    /// Detaches the camera and shows the player running at the menu spot. An equipped mount is
    /// shown twelve units ahead along z of the second tile, at tile height for a Pogo and one unit
    /// above for any other mount.
    /// </summary>
    public void BackToMenu() {
        atMenu = true;
        mainCam.parent = null;
        PlayerController.GetInstance.PlayRunAnimation();
        PlayerController.GetInstance.Renderers(true);
        PlayerController.GetInstance.transform.position = streakerMenuPosition;
        PowerupControl mount = PowerupManager.instance.GetCurrentMount();
        if (mount != null) {
            mount.Renderers(true);
            float height =  mount.powerupType == PowerupManager.PowerupType.Pogo ? 0 : 1;
            mount.transform.position = TileGenerator.GetInstance.secondTileLocation.position 
                + new Vector3(0, height, 12);
        }

    }

    /// <summary>
    /// Hides the player and moves it back to the start spot, so it stays out of view until the
    /// intro animation shows it again.
    /// </summary>
    public void StartGame() {
        atMenu = false;
        cameraArm.SetCameraPositionRotation();

        PlayerController.GetInstance.Renderers(false);
        PlayerController.GetInstance.transform.position = streakerStartPosition;
    }

    /// <summary>
    /// Falls back to Camera.main when no camera was assigned, and resets the arm's rotation;
    /// Restart calls this.
    /// </summary>
    public void Init() {
        if (mainCam == null) {
            mainCam = Camera.main.transform;
        }
        cameraArm.transform.rotation = Quaternion.identity;
    }

    public void PlayAnimation() {
        StartCoroutine(PlayAnimationRoutine());
    }

    IEnumerator PlayAnimationRoutine() {
        BrinerexAdsManager.Instance.HideBanner();

        // The wind loop handle is kept so the loop can be stopped once the intro finishes.
        windLoop = soundManager.PlayLoopingSoundFromResources(
            "Sounds/Game/SndGame_Wind_winter", SoundManager.SoundType.Environment);

        BendShaderManager.instance.Start();
        mainCam.GetComponent<Camera>().fieldOfView = 90;
        inIntro = true;
        gameHud.inMainMenu = false;
        RenmeNixManager.Instance.SetNetworkRetryOverride(!gameHud.inMainMenu);
        mainCam.parent = null;

        StartGame();

        PowerupManager.instance.InitMountAndPowerups(false);
        PlayerController playerScript = player.GetComponent<PlayerController>();
        playerScript.playingOpenAnim = true;
        playerScript.BeforeIntro();

        // The cutscene plays only when a session object exists and is in Solo state. The skip
        // watcher starts only if the seenYetiIntro key is stored, which DoYetiIntro does at its
        // natural end, so the first viewing cannot be skipped.
        if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Solo) {
            doingYetiIntro = true;
            StartCoroutine("DoYetiIntro");

            if (KeychainPrefs.HasKey("seenYetiIntro")) {
                StartCoroutine("CheckForSkipYetiIntro");
            }

            while (doingYetiIntro) {
                yield return new WaitForEndOfFrame();
            }
        }
        BrinerexAdsManager.Instance.HideBanner();
        soundManager.StopMusic();

        // Joins snowMusicRoot to a random entry of snowMusicPaths, so that array must hold at
        // least one path.
        soundManager.PlayMusicLoopFromResource(snowMusicRoot + snowMusicPaths[Random.Range(0, snowMusicPaths.Length)]);

        thirdPerson = playerScript.isThirdPerson;
        if (mainCam == null) {
            mainCam = Camera.main.transform;

        }

        if (!thirdPerson) {
            playerScript.SetCamView();
            mainCam.LookAt(player);
        }
        // In third person, waits fifty 0.02 s steps, about one second of scaled time, before the
        // intro starts.
        if (thirdPerson)
            for (int i = 0; i < 50; i++) {
                yield return new WaitForSeconds(.02f);
            }

        playing = true;


        // IntroAnimation returns the intro's length, which sets how long each camera phase below
        // lasts.
        float timeToWait = playerScript.IntroAnimation();
        playerScript.Renderers(true);
       
        playerScript.Renderers(true);

        if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Solo) {
            StartCoroutine("DelayedStartFollow");
        }

        // First person: the camera looks 40 units ahead of the player for 0.1 s, snaps back onto
        // the player, then time is nearly frozen for two real seconds.
        if (!thirdPerson) {
            playerScript.ToggleIdleSound(false);

            float startTime = Time.time;
            while (Time.time < startTime + .1f) {
                yield return new WaitForEndOfFrame();
                mainCam.LookAt(player.position + new Vector3(0, 0, 40));
            }
            mainCam.LookAt(player);

            // At a timeScale of 0.00001, Time.time barely moves, so this wait must use
            // realtimeSinceStartup or it would last for a very long time.
            Time.timeScale = .00001f;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < 2f) {
                yield return new WaitForEndOfFrame();
            }
            Time.timeScale = 1.5f;
           

            playerScript.ToggleIdleSound(true);

            startTime = Time.time;
            while (Time.time < startTime + .7f) {
                yield return new WaitForEndOfFrame();
                mainCam.LookAt(player.position + new Vector3(0, 0, 40));
            }

            playerScript.ToggleIdleSound(false);

            soundManager.PlaySoundNoSource(playerScript.skateboardPickupSound, soundManager.GetSoundVol(), 
                SoundManager.SoundType.GameSounds, Random.Range(.9f, 1.1f), 0);
            startTime = Time.time;
            // Looks ahead and slightly down until timeToWait minus 0.9 s has passed since this
            // phase began; with timeToWait under 0.9 the loop is skipped.
            while (Time.time < startTime + timeToWait - .9f) {
                yield return new WaitForEndOfFrame();
                mainCam.LookAt(player.position + new Vector3(0, -5.0f, 40));
            }
        } else {
            // Phases are fractions of timeToWait measured from startTime: pickup sound at 30%,
            // head tracking from 40%, slow motion at 45%, then speeding up and pulling behind the
            // player from 50% until 0.15 s before the end. With timeToWait 2, the sound plays at
            // 0.6 s and slow motion starts at 0.9 s.
            float startTime = Time.time;
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            while (Time.time - startTime < timeToWait * .3f) {
                yield return new WaitForEndOfFrame();
            }
            playerScript.ToggleIdleSound(false);
            soundManager.PlaySoundNoSource(playerScript.skateboardPickupSound, soundManager.GetSoundVol(), 
                SoundManager.SoundType.GameSounds, Random.Range(.9f, 1.1f), 0);
            while (Time.time - startTime < timeToWait * .4f) {
                yield return new WaitForEndOfFrame();
            }
            bool didSlowDown = false;
            while (Time.time - startTime < timeToWait - .15f) {
                mainCam.LookAt(playerScript.GetHeadTransform());

                // didSlowDown makes the drop to 0.15 happen once; without it the scale would be
                // reset on every later frame and the ramp-up below could never climb.
                if (Time.time - startTime > timeToWait * .45f && !didSlowDown) {
                    didSlowDown = true;
                    Time.timeScale = .15f;
                }
                if (Time.time - startTime > timeToWait * .5f) {
                    // Adds 0.05 per frame, so going from 0.15 to 1.5 takes about 27 frames. The
                    // step toward the offset behind the player scales with timeScale/1.5, so the
                    // camera moves slower while time is slowed.
                    if (Time.timeScale < 1.5f) {
                        Time.timeScale += .05f;
                    }
                    mainCam.position = Vector3.MoveTowards(mainCam.position, 
                        player.position + new Vector3(0, 2.935f, -1.917f), (.12f)*(Time.timeScale/1.5f));
                }
                else if (Time.time - startTime > timeToWait * .45f) {
                    // Between 45% and 50% the camera closes in on the head; the timeScale/0.15
                    // factor gives a 0.04 step per frame at the slowed speed.
                    mainCam.position = Vector3.MoveTowards(mainCam.position, 
                        playerScript.GetHeadTransform().position, (.04f) * (Time.timeScale/.15f)); 
                }
                yield return new WaitForEndOfFrame();
            }
        }

       
        BrinerexAdsManager.Instance.HideBanner();
        playerScript.RunAfterIntro();

        playerScript.avalanche.introParticles.Stop(true);

        // Final phase: 160 iterations each move the player 0.09 units forward, 14.4 units in all.
        // In third person, each iteration also pulls the camera to the offset and blends its
        // rotation toward a 35 degree pitch.
        Quaternion origRot = mainCam.rotation;
        Quaternion targetRot = Quaternion.identity;
        targetRot.eulerAngles = new Vector3(35, 0, 0);

        float originalTime = Time.timeScale;
        for (int i = 0; i < 160; i++) {
       
            // During the first 61 iterations, timeScale ramps from half of originalTime up to
            // originalTime (i=60 gives 0.5+0.5); later iterations leave it there.
            if (i < 61) {
                Time.timeScale = originalTime / 2.0f + (i / 120.0f) * originalTime;
            }
            if (thirdPerson) {
                mainCam.position = Vector3.MoveTowards(mainCam.position, player.position + new Vector3(0, 2.935f, -1.917f), .127f);
                Quaternion temp = Quaternion.Lerp(origRot, targetRot, i / 160.0f);
                mainCam.rotation = temp;
            }
            player.Translate(0, 0, .09f);
            // Yields only on even iterations, so the loop waits 80 times for 0.01 scaled seconds
            // and each odd iteration runs in the same frame as the one before it.
            if (i % 2 == 0)
                yield return new WaitForSeconds(.01f);
        }
        // The third-person camera snaps to the mainCamPos anchor and is parented under the arm, so
        // it follows the arm from now on.
        if (thirdPerson) {
            mainCam.position = mainCamPos.position;
            mainCam.rotation = mainCamPos.rotation;
            mainCam.parent = cameraArm.transform;
        }
        // Centres the arm over the player on x and z while keeping its own height.
        cameraArm.transform.position = new Vector3(player.position.x, cameraArm.transform.position.y, player.position.z);
        playerScript.SetStartVars();

        // Hands control to gameplay: restores 1.5x time, clears dead, starts the HUD's finish
        // routine, resets the tutorial checkpoint and ring count, and records the run start in
        // real time.
        Time.timeScale = 1.5f;
        playerScript.dead = false;
        StartCoroutine(gameHud.FinishStarting());
        playing = false;

        playerScript.playingOpenAnim = false;
        playerScript.lastTutorialPosition = new Vector3(0, -1.5f, 20);
        playerScript.lastTutorialState = 1;

        playerScript.SetCamView();
        // Cancels input made during the intro so it does not carry into the run.
        player.GetComponent<InputHandler>().CancelInputFromIntro();
        gameHud.runStartTime = Time.realtimeSinceStartup;
        ringCollect.currRings = 0;
        inIntro = false;
        cameraArm.SetInitialCameraPos();

        windLoop.Stop();

        BrinerexAdsManager.Instance.HideBanner();
    }

    /// <summary>
    /// While playing, the shadow sits at height -1.0 when the joint's z is below -6.4 and at -1.45
    /// otherwise.
    /// </summary>
    void Update() {
        if (playing) {
            float height = playerScript.masterJoint.position.z < -6.4f ? -1.0f : -1.45f;
            playerScript.blobShadowProjector.position = new Vector3(playerScript.masterJoint.position.x, height, playerScript.masterJoint.position.z);
            playerScript.blobShadowProjector.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Over 100 steps of 0.02 s, moves the camera forward 1/60 unit per step in third person, about
    /// 1.67 units in all; in first person it only waits.
    /// </summary>
    IEnumerator FinishCameraZoom() {
        for (int i = 0; i < 100; i++) {
            if (thirdPerson)
                mainCam.Translate(Vector3.forward / 60);
            yield return new WaitForSeconds(.02f);
        }
    }

    /// <summary>
    /// Plays the rockslide sound, then waits three frames before the avalanche starts following the
    /// player's master joint.
    /// </summary>
    IEnumerator DelayedStartFollow() {
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_Avalanche_rockslide", SoundManager.SoundType.Environment);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        playerScript.avalanche.StartFollow(playerScript.masterJoint);

    }

    /// <summary>
    /// Shows and plays the yeti animation, then moves the camera to a fixed viewpoint. The sound
    /// cues are spaced by fractions of the clip length that add up to 1.1, so a 10 s clip runs
    /// about 11 s before the four closing frames.
    /// </summary>
    IEnumerator DoYetiIntro() {
        timeYetiIntroStarted = Time.time;
        introYeti.gameObject.SetActive(true);
        introYeti.Play();

        yield return new WaitForEndOfFrame();

        // Saved only after a frame has passed; this is the pose that both ending paths restore.
        startRot = mainCam.localRotation;
        startPos = mainCam.position;

        Quaternion newRot = Quaternion.identity;
        newRot.eulerAngles = new Vector3(10, 160, 0);
        mainCam.localRotation = newRot;
        mainCam.position = new Vector3(-30, -2.38f, -15.2f);

        yield return new WaitForSeconds(introYeti.clip.length * .05f);
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_Footstep_snow1", SoundManager.SoundType.GameSounds);

        yield return new WaitForSeconds(introYeti.clip.length * .1f);
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_Footstep_snow2", SoundManager.SoundType.GameSounds);

        yield return new WaitForSeconds(introYeti.clip.length * .05f);
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_Footstep_snow3", SoundManager.SoundType.GameSounds);

        yield return new WaitForSeconds(introYeti.clip.length * .2f);
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_TNT_hit_handle", SoundManager.SoundType.GameSounds);

        yield return new WaitForSeconds(introYeti.clip.length * .1f);
        soundManager.PlaySoundFromResources("Sounds/VO/Player/Yeti/SndVO_YetiPlayer_hmm", SoundManager.SoundType.GameSounds);

        yield return new WaitForSeconds(introYeti.clip.length * .2f);
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_TNT_plunger", SoundManager.SoundType.GameSounds);
        soundManager.PlaySoundFromResources("Sounds/VO/Player/Yeti/SndVO_YetiPlayer_ha", SoundManager.SoundType.GameSounds);
        

        yield return new WaitForSeconds(introYeti.clip.length * .05f);

        yield return new WaitForSeconds(introYeti.clip.length * .05f);
        soundManager.PlaySoundFromResources("Sounds/Game/SndGame_TNT_explosion", SoundManager.SoundType.GameSounds);
        cameraArm.ScreenShake(true);

        yield return new WaitForSeconds(introYeti.clip.length * .1f);
        cameraArm.ScreenShake(true);
        soundManager.PlaySoundFromResources("Sounds/VO/Player/Yeti/SndVO_YetiPlayer_uh_oh", SoundManager.SoundType.GameSounds);
        

        yield return new WaitForSeconds(introYeti.clip.length * .1f);
        cameraArm.ScreenShake(true);

        yield return new WaitForSeconds(introYeti.clip.length * .1f);
        cameraArm.StopShaking();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Marks the intro as seen, so later runs start the skip watcher, and stops the current
        // watcher so it cannot restore the camera a second time.
        KeychainPrefs.SetInt("seenYetiIntro", 1);
        StopCoroutine("CheckForSkipYetiIntro");
        mainCam.localRotation = startRot;
        mainCam.position = startPos;
        introYeti.gameObject.SetActive(false);
        doingYetiIntro = false;

        // Elapsed game time is divided by 1.5 before it is logged, so 9 s is logged as 6.
        int timeWatched = (int)((Time.time - timeYetiIntroStarted) / 1.5f);      
        StatsTracking.logEvent("yetiIntroWatched", "SecondsWatched", timeWatched.ToString());
    }

    IEnumerator CheckForSkipYetiIntro() {
        // The four-frame delay makes sure DoYetiIntro has already saved startPos and startRot,
        // which this routine restores.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        while (true) {
            // Holding mouse button 0 or any touch ends the wait.
            if (Input.GetMouseButton(0) || Input.touchCount > 0) {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        int timeWatched = (int)((Time.time - timeYetiIntroStarted) / 1.5f);
        StatsTracking.logEvent("yetiIntroWatched", "SecondsWatched", timeWatched.ToString());
        // Stopping by name works because DoYetiIntro was started by name; the camera is restored
        // four frames later.
        StopCoroutine("DoYetiIntro");
        cameraArm.StopShaking();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        mainCam.localRotation = startRot;
        mainCam.position = startPos;
        introYeti.gameObject.SetActive(false);
        doingYetiIntro = false;      
    }

    /// <summary>
    /// Re-initialises the tile generator, player, HUD, ring collector, this component and the pause
    /// handler in that order. Then it optionally clears all sound sources and hides the blob shadow
    /// that Update enables.
    /// </summary>
    public void Restart(bool cleanSounds = true, bool resetCam = true) {
        camArm.StopShaking();
        tileGeneratorScript.Init();
        playerScript.Init();
        gameHud.Init();
        playerScript.ringCollector.Init();
        Init();
        pauseHandler.Init();
        if (cleanSounds)
            soundManager.CleanAllSources();

        playerScript.blobShadowProjector.GetComponent<Renderer>().enabled = false;
    }
}
