using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Kinds of input that can be queued or remembered. UpdateCurrentSpeed acts on Jump and Slide
	/// in queuedAction, and the turn values are kept in lastTurn for about one second.
	/// </summary>
	public enum Action
	{
		TurnLeft,
		TurnRight,
		Jump,
		Slide,
		None
	}

	public Transform ghostLine;
	public GameObject skybox;
	/// <summary>
	/// The singleton that Awake sets. GetInstance returns it, and any later PlayerController
	/// destroys its own GameObject instead of replacing it.
	/// </summary>
	public static PlayerController myInstance;
	public UIWidgetHelper splitWidget;
	public UILabel splitLabel;
	/// <summary>
	/// Solo-mode and powerup tunables. GetGameSettings replaces all of them in Start. Its fallbacks
	/// for the two solo stumble values are 60 and 35, not the 75 and 100 written here.
	/// </summary>
	private float SOLO_BIG_STUMBLE = 75f;
	private float SOLO_SMALL_STUMBLE = 100f;
	private float SOLO_HEALTH_PER_BOLT_MOD = 10f;
	private float POWERUP_BOLT_BOOST_VALUE = 1.25f;
	private float POWERUP_MAGNET_LENGTH = 10f;
	private float POWERUP_START_BOOST = 5f;
	private float POWERUP_INGAME_BOOST_VALUE = 5f;
	private float POWERUP_INGAME_BOOST_LENGTH = 5f;
	/// <summary>
	/// Local pose of the trail relative to boardTransform. StartNewTrail applies it after parenting
	/// the new trail to the board.
	/// </summary>
	private Vector3 trailStartPos = new Vector3(0.7f, 0f, 0f);
	private Quaternion trailStartRot = new Quaternion(0.5f, -0.5f, -0.5f, -0.5f);
	/// <summary>
	/// Bounds and step for the track length that GetRandomTrackLength draws. GetGameSettings can
	/// override all three.
	/// </summary>
	private float MIN_TRACK_LENGTH = 1200f;
	private float MAX_TRACK_LENGTH = 2200f;
	private float TRACK_LENGTH_INCREMENT = 100f;
	private GameObject playerModel;
	private PlayerModelHooks playerModelHooks;
	private Transform headTransform;
	public Transform trailPrefab;
	/// <summary>
	/// The live trail instance, parented to the board. LoseTrail detaches it so it stays in the
	/// world, then destroys it 1.5 s later.
	/// </summary>
	private Transform trailObject;

	[HideInInspector]
	public Transform boardTransform;

	public float startSpeed;

	[HideInInspector]
	public float startTime;

	[HideInInspector]
	public float raceTime;

	/// <summary>
	/// Length of the current race, set in SetStartVars. Outside solo games it caps runDistance, and
	/// it sets the 10% and 90% points where the skybox is switched off and on.
	/// </summary>
	public float trackLength;

	public PowerupControl skateboardControl;

	/// <summary>
	/// When true, GradualShift stops moving the rider sideways. Finish-line and end-of-run code
	/// sets it so the rider is not pulled back to a lane during the end animation.
	/// </summary>
	public bool pauseShift;

	public string currStreaker;

	private string currBoard;

	private TileGenerator tileGenerator;

	private ChaseMeter chaseMeter;

	private GameHud gameHud;

	private InputHandler inputHandler;

	private SoundManager soundManager;

	private PauseHandler pauseHandler;

	private CameraArm myCam;

	[HideInInspector]
	public int slideCount;

	[HideInInspector]
	public bool dead;

	private bool turningLeft;

	private bool turningRight;

	[HideInInspector]
	public bool tripping;

	private bool grinding;

	[HideInInspector]
	public bool restarting;

	private bool doingCarStumble;

	/// <summary>
	/// True while a mega coin boost is active. It halves stumble speed loss, and it keeps runSpeed
	/// at no less than startSpeed plus MEGA_COIN_BOOST_VALUE after a stumble.
	/// </summary>
	private bool megaCoinBoost;

	private float megaCoinStartTime;
	
	[HideInInspector]
	public bool anyPowerUpActive;

	[HideInInspector]
	public bool boosting;

	public ParticleEmitter boostFlames;

	public Transform modelOffset;

	private Animation _animation;

	/// <summary>
	/// Number of clips named "trick…" and "tumble…", counted in InitPOVAndControls.
	/// SetAnimationSpeeds and IsPlayingTumble index them as "trick1".."trickN" and
	/// "tumble1".."tumbleN", so the names must be numbered from 1 with no gaps.
	/// </summary>
	private int numTrickAnimations;

	private int numTumbleAnimations;

	private float topSpeed;

	[HideInInspector]
	public float originalPosition;

	private float originalHeight;

	private float runSpeedIncrease;

	/// <summary>
	/// Speed-growth tunables used by IncreaseSpeed. Below RUN_SPEED_CAP the gain shrinks with the
	/// square of runSpeed/startSpeed, and the rubber-band factor applies while the ghost is more
	/// than DISTANCE_TO_RUBBER_BAND ahead.
	/// </summary>
	private float RUN_SPEED_INCREASE = 0.2f;

	private float RUN_SPEED_CAP = 30.2f;

	private float RUBBER_BAND_INCREASE = 1.5f;

	private float DISTANCE_TO_RUBBER_BAND = 25f;

	private float verticalSpeed;

	/// <summary>
	/// Smoothed tilt carried from one CheckTilt call to the next, so each step can lerp from it
	/// toward the new reading.
	/// </summary>
	private float prevAccel;

	private float sumAccel;

	/// <summary>
	/// Declared but never read or written in this class.
	/// </summary>
	private Queue<float> slidingAverage = new Queue<float>();

	/// <summary>
	/// Sideways target in world units, kept between -2 and 2. Swipes snap it to -2, 0 or 2 (left,
	/// centre, right), and tilt control sets it to any value in that range.
	/// </summary>
	public float targetShift;

	/// <summary>
	/// Velocity state that Vector3.SmoothDamp carries between frames in the tilt branch of
	/// GradualShift.
	/// </summary>
	private Vector3 tiltVelocity;

	[HideInInspector]
	public int sliding;

	public SpeedGlow boostSpeedGlow;

	public float boostCamDistance;

	public ParticleSystem shieldParticles;

	public ParticleSystem speedBoostParticles;

	public ParticleSystem megaBoostParticles;

	public ParticleSystem[] magnetParticles;

	public ParticleSystem boltBusterParticles;

	public ParticleSystem megaCoinParticles;

	public ParticleSystem topSpeedParticles;

	public ParticleSystem boostParticles;

	public ParticleSystem snowConstantParticles;

	public ParticleSystem snowLandParticles;

	public ParticleSystem snowboardCarveParticles;

	public ParticleSystem dustParticle;

	public ParticleSystem starParticle;

	public ParticleSystem leaveParticle;

	public ParticleSystem runSmoke;

	public ParticleSystem coinParticle;

	public ParticleSystem waterParticle;

	public ParticleSystem woodParticle;

	public ParticleSystem envelopeParticle;

	public ParticleSystem mowerSparks1Particle;

	public ParticleSystem mowerSparks2Particle;

	[HideInInspector]
	public Vector3 moveDirection = Vector3.zero;

	/// <summary>
	/// Per-axis cap on a single step's movement while the current or next tile is a turn tile.
	/// FixedUpdate applies it with Vector3.Min.
	/// </summary>
	private Vector3 maxMovement = new Vector3(2.5f, 2.5f, 2.5f);

	private float envelopeTimer;

	private bool playEnvelope;

	/// <summary>
	/// Position and state to return to when TutorialReset restarts a failed tutorial section.
	/// </summary>
	public Vector3 lastTutorialPosition = new Vector3(0f, -1.5f, 20f);

	public int lastTutorialState = 1;

	[HideInInspector]
	public float lookBackTimer;

	private int slideTimer;

	private Vector3 originalPos;

	[HideInInspector]
	public int vacuumMultiplier = 1;

	public RingCollect ringCollector;

	[HideInInspector]
	public float lastFloorTouched = GameValues.roadYardFloor;

	[HideInInspector]
	public float floor = GameValues.roadYardFloor;

	private bool censorOn;

	/// <summary>
	/// Cash pickup values. Index 0 is added for a wad and index 1 for a bucket, and Init falls back
	/// to 10 and 100 when the setting comes back empty.
	/// </summary>
	private List<int> buckValues = new List<int>();

	private Vector3 beforeReset = Vector3.zero;

	private Material origMaterial;

	public Material alphaMaterial;

	private int best;

	/// <summary>
	/// Tombstone bookkeeping. The *Shown flags stop FixedUpdate from placing the "Last Run" or
	/// "Best Run" marker twice in one run.
	/// </summary>
	[HideInInspector]
	public int bestDist;

	[HideInInspector]
	public int totalDist;

	[HideInInspector]
	public bool lastRunShown;

	[HideInInspector]
	public int lastRunDist;

	[HideInInspector]
	public bool bestRunShown;

	[HideInInspector]
	public int bestRunDist;

	private float highScore;

	private int stumbleCount;

	private int boostCount;

	public int powerupCount;

	public int bucksCollected;

	public int spinsCollected;

	public bool won;

	public bool lost;

	/// <summary>
	/// Distance is runDistance minus startDistance. runDistance grows each physics step by the
	/// distance moved along the heading.
	/// </summary>
	private float startDistance;

	private float runDistance;

	/// <summary>
	/// The Distance that must be passed before the next 10-unit daily tally counts. FixedUpdate
	/// moves it to Distance + 1 after each tally so the same multiple of ten is not counted twice.
	/// </summary>
	private float dailyDistanceTracker;

	[HideInInspector]
	public bool connectedToNTP;

	private float dailyDistance;

	[HideInInspector]
	public bool showFreeSpins;

	private float dailyDistanceSpins;

	private float dailyDistanceTotal;

	/// <summary>
	/// The pending jump or slide. QueueAction holds it for 0.5 s after the latest input, and
	/// numActionsQueued counts the QueueAction coroutines still waiting, so only the last one to
	/// finish clears it.
	/// </summary>
	[HideInInspector]
	public PlayerController.Action queuedAction;

	[HideInInspector]
	public PlayerController.Action lastTurn;

	private int numActionsQueued;

	private Vector3 prevPosition;

	[HideInInspector]
	public int tutorialFails;

	[HideInInspector]
	public Transform masterJoint;

	public Transform blobShadowProjector;

	private Transform myTransform;

	private Transform lastHit;

	/// <summary>
	/// The movement vectors of the last three physics steps, newest first, shifted along in
	/// FixedUpdate.
	/// </summary>
	public Vector3 lastMovement1;

	public Vector3 lastMovement2;

	public Vector3 lastMovement3;

	public AudioClip[] treeHitSounds;

	public AudioClip[] iceHitSounds;

	public AudioClip[] snowHitSounds;

	public AudioClip garbage1;

	public AudioClip garbage2;

	public AudioClip garbage3;

	public AudioClip cardboard1;

	public AudioClip cardboard2;

	public AudioClip cardboard3;

	public AudioClip gameOverSound;

	public AudioClip winRoundSound;

	public AudioClip loseRoundSound;

	public AudioClip endRunSound;

	public AudioClip endFallSound;

	public AudioClip landSound;

	public AudioClip airSound;

	public AudioClip skateboardPickupSound;

	public AudioClip skateboardLoopSound;

	public AudioClip airLoopSound;

	public AudioClip grindLoopSound;

	public AudioClip[] fenceImpact;

	public AudioClip bucksSound;

	public AudioClip bucketOfBucksSound;

	public AudioClip freeSpinSound;

	public AudioClip megaCoinSound;

	public AudioClip checkpointSound;
	
	public AudioClip megaBoostSound;

	public AudioClip speedBoostSound;

	public AudioClip boostLoopSound;

	public AudioClip boltMagnetOnSound;

	public AudioClip boltMagnetOffSound;

	public AudioClip boltMagnetLoopSound;

	public AudioClip shieldOnSound;

	public AudioClip shieldOffSound;

	public AudioClip shieldLoopSound;

	public AudioClip regularBoltSound;

	public AudioClip uberBoltSound;

	private AudioSource skateboardLoop;

	private AudioSource airLoop;

	private List<AudioClip> damageVO;

	private List<AudioClip> jumpVO;

	private List<AudioClip> runAwayVO;

	/// <summary>
	/// Index of the clip last played from each voice list, used as the notThisOne argument to
	/// GetRandomVO so the same line is not picked twice in a row.
	/// </summary>
	private int lastRunAwayVO;

	private List<AudioClip> endSlideVO;
		
	private int lastSlideVO;

	private List<AudioClip> pelicanGrabVO;

	private int lastPelicanVO;

	private List<AudioClip> shadowGrabVO;

	private int lastShadowVO;

	private List<AudioClip> vacuumGrabVO;

	private int lastVacuumVO;

	private AudioClip bananaVO;

	private AudioClip manholeVO;

	private AudioClip cheerVO;

	private AudioClip groanVO;

	public PowerupControl currMount;

	public PowerupControl currPowerup;

	[HideInInspector]
	public bool tricycling;

	[HideInInspector]
	public bool usedTricycle;

	[HideInInspector]
	public bool mowing;

	[HideInInspector]
	public bool skateboarding;

	[HideInInspector]
	public bool usedSkateboard;

	private float skateboardStepTimer;

	[HideInInspector]
	public bool pogoing;

	[HideInInspector]
	public bool usedPogo;

	[HideInInspector]
	public bool vacuuming;

	[HideInInspector]
	public bool shadowing;

	[HideInInspector]
	public bool showShadowBridge;

	[HideInInspector]
	public bool jumping;

	[HideInInspector]
	public bool ramp;

	[HideInInspector]
	public bool isPlayingDeath;

	[HideInInspector]
	public bool dying;

	[HideInInspector]
	public bool grounded = true;

	[HideInInspector]
	public bool playingOpenAnim;

	/// <summary>
	/// Guard held true for the whole of a stumble or shield hit. StumbleAnimation returns early
	/// while it is set, so overlapping hits do not stack speed loss.
	/// </summary>
	private bool alreadySlowed;

	private int hitBanana;

	private int hitBeehive;

	[HideInInspector]
	public int hitGnomes;

	private int hitHydrant;

	private int resurrectionsUsed;

	/// <summary>
	/// Per-run achievement flags. FixedUpdate raises the run*No* flags once the distance is reached
	/// with no gems collected, or with tripped still false.
	/// </summary>
	private bool tripped;

	private bool run2500NoTrip;

	private bool run5000NoTrip;

	private bool usedPowerup;

	private bool run500NoGems;

	private bool run1000NoGems;

	private FBTombstoneTracker fbTombstoneTracker;

	/// <summary>
	/// Mega coin tunables: the speed added, the boost length (scaled by 1.5 when MegaCoinRoutine
	/// uses it), and the factor applied to stumble speed loss.
	/// </summary>
	private float MEGA_COIN_BOOST_VALUE = 2.5f;

	private float MEGA_COIN_BOOST_LENGTH = 3f;

	private float MEGA_COIN_STUMBLE_REDUCTION = 0.5f;

	private bool resurrecting;

	private Vector3 turnTileTracker = Vector3.zero;

	[HideInInspector]
	public ChaseMeterFaceGroup myFaceGroup;

	[HideInInspector]
	public GameOverScript.DeathType currentDeathType;

	public float gravity = 12f;

	public float jumpSpeed = 1f;

	[HideInInspector]
	public float runSpeed = 12.8f;

	[HideInInspector]
	public float tiltRate = 4f;

	[HideInInspector]
	public float maxSpeed = 25f;

	private bool targetShiftRoutineBool;

	private float distanceUpdateCount;

	private Animation currentMountAnimations;

	private string currentMountType;

	private float turnDirection;

	private bool movedTowardsGround;

	public GameModeItem gameMode;

	private bool maxSpeedReported;

	private float LARGE_STUMBLE_SPEED_REDUCTION = 0.5f;

	private float SMALL_STUMBLE_SPEED_REDUCTION = 0.25f;

	private float STUMBLE_FORMULA_EXPONENT = 4f;

	private bool skyboxActive = true;

	[HideInInspector]
	public Tile lastTripTile;

	public Avalanche avalanche;

	private bool needCamReset;

	public bool isThirdPerson = true;

	private bool playingIntro;

	private Transform ghostLineObj;

	public Camera ghostCam;

	private List<float> playerData;

	private List<float> playerStumbleData;

	private float playerDataTracker;

	private GameObject toDelete;

	/// <summary>
	/// Tilt input tuning. tiltJumpThreshold is the frame-to-frame rise in y acceleration that
	/// counts as a jump. In CheckTilt, readings are scaled by tiltAccelScale, the first maxScale of
	/// them is treated as a dead zone, and tiltFilter sets the smoothing rate.
	/// </summary>
	private float tiltJumpThreshold = 0.25f;

	private float lastYAccel;

	[HideInInspector]
	public bool usingTiltControls;

	private float tiltFilter = 5f;

	private float tiltAccelScale = 15f;

	private float maxScale = 1.8f;

	private int framesToWaitBeforeJump = 5;

	/// <summary>
	/// True while TransitionToRail is still raising the rider. A swipe or a rail contact during
	/// that time stops the coroutine and flattens vertical speed.
	/// </summary>
	private bool transitioningToRail;

	private AudioSource grindLoop;

	/// <summary>
	/// Index of the next checkpoint. HitCheckpoint uses it to pick the recorded split time and the
	/// time award, then increments it.
	/// </summary>
	private int checkpointNum;

	[HideInInspector]
	public bool realGameOver;

	[HideInInspector]
	public bool isPlayerOne;

	private string introAnimationName = string.Empty;

	/// <summary>
	/// Which looping sources PauseLoopingSounds actually paused, so ResumeLoopingSounds restarts
	/// only those.
	/// </summary>
	private bool skateboardLoopPaused;

	private bool airLoopPaused;

	private bool grindLoopPaused;

	private bool magnetLoopPaused;

	private bool boostLoopPaused;

	private bool shieldLoopPaused;

	private bool atTopSpeed;

	/// <summary>
	/// Shields left in this run. A hit while it is above zero spends a shield instead of slowing
	/// the rider.
	/// </summary>
	private int remainingShields;

	private bool inGameBoost;

	/// <summary>
	/// While true, IncreaseSpeed multiplies every gain by POWERUP_BOLT_BOOST_VALUE, and the ring
	/// sounds and bolt texture switch to their "uber" versions.
	/// </summary>
	private bool boltBoost;

	private AudioSource shieldLoop;

	private AudioSource boostLoop;

	private AudioSource magnetLoop;

	public bool startedDeathAvalanche;

	/// <summary>
	/// Runs once on creation. Settings load first because LoadStreaker and Init read startSpeed and
	/// the tunables. The singletons are cached before Init uses them, and the model must be loaded
	/// before Init because Init reads playerModel and _animation.
	/// </summary>
	private void Start()
	{
		GetGameSettings();
		currentDeathType = GameOverScript.DeathType.None;
		myTransform = transform;
		originalHeight = myTransform.position.y;
		inputHandler = InputHandler.instance;
		soundManager = SoundManager.GetInstance;
		pauseHandler = PauseHandler.GetInstance;
		tileGenerator = TileGenerator.GetInstance;
		chaseMeter = ChaseMeter.GetInstance;
		gameHud = GameHud.GetInstance;
		myCam = CameraArm.instance;
		LoadStreaker(false, true);
		LoadOptionalAnimations();
		Init();
		// Disables the gameplay camera after 0.5 s. BeforeIntro turns it back on when a race
		// begins.
		StartCoroutine("DelayedDisableCamera");
	}

	public float GetTopSpeed()
	{
		return topSpeed;
	}

	public float GetVerticalSpeed()
	{
		return verticalSpeed;
	}

	public int GetStumbleCount()
	{
		return stumbleCount;
	}

	/// <summary>
	/// Distance covered in this run. For example, runDistance 1250 with startDistance 50 reads
	/// 1200. The setter stores the value as it is into runDistance, so reading back gives that
	/// value minus startDistance.
	/// </summary>
	public float Distance
	{
		get
		{
			return runDistance - startDistance;
		}
		set
		{
			runDistance = value;
		}
	}

	public float StartDistance
	{
		get
		{
			return startDistance;
		}
		set
		{
			startDistance = value;
		}
	}
	public float RunDistance
	{
		get
		{
			return runDistance;
		}
		set
		{
			runDistance = value;
		}
	}

	public float DailyDistanceBux
	{
		get
		{
			return dailyDistance;
		}
		set
		{
			dailyDistance = value;
		}
	}

	public float DailyDistanceSpins
	{
		get
		{
			return dailyDistanceSpins;
		}
		set
		{
			dailyDistanceSpins = value;
		}
	}

	public float DailyDistanceTotal
	{
		get
		{
			return dailyDistanceTotal;
		}
		set
		{
			dailyDistanceTotal = value;
		}
	}

	public static PlayerController GetInstance
	{
		get
		{
			return myInstance;
		}
	}

	public Transform GetHeadTransform()
	{
		return headTransform;
	}

	/// <summary>
	/// Keeps one instance: a second PlayerController destroys its GameObject and returns before it
	/// can overwrite myInstance. The frame rate is also capped at 60 here.
	/// </summary>
	private void Awake()
	{
		if (myInstance != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		Application.targetFrameRate = 60;
		myInstance = this;
	}

	private void LoadOptionalAnimations()
	{
	}

	/// <summary>
	/// Removes the clips of the previously loaded mount set from the rider's Animation. A null
	/// currentMountType means no mount set was ever loaded, so there is nothing to remove.
	/// </summary>
	public void UnoadMountAnimations()
	{
		if (currentMountType != null)
		{
			UtilScript.Log("Unloading animations for " + currentMountType);
			foreach (AnimationState state in currentMountAnimations)
			{
				if (_animation.GetClip(state.clip.name))
				{
					_animation.RemoveClip(state.clip);
				}
			}
		}
	}

	/// <summary>
	/// Loads the Animation prefab for a mount type from Resources and adds each of its clips to the
	/// rider under the state's name. Types other than the four listed load nothing, but their name
	/// is still recorded in currentMountType.
	/// </summary>
	public void LoadMountAnimations(PowerupManager.PowerupType mountType)
	{
		Animation animation = null;
		switch (mountType)
		{
		case PowerupManager.PowerupType.Mower:
			animation = (Animation)Resources.Load("Animations/Mower", typeof(Animation));
			break;
		case PowerupManager.PowerupType.Pogo:
			animation = (Animation)Resources.Load("Animations/Pogo", typeof(Animation));
			break;
		case PowerupManager.PowerupType.Skateboard:
			animation = (Animation)Resources.Load("Animations/Skateboard", typeof(Animation));
			break;
		case PowerupManager.PowerupType.Tricycle:
			animation = (Animation)Resources.Load("Animations/Tricycle", typeof(Animation));
			break;
		}
		if (animation != null)
		{
			UtilScript.Log("Loading animations for " + mountType);
			foreach (AnimationState state in animation)
			{
				_animation.AddClip(state.clip, state.name);
			}
			currentMountAnimations = animation;
		}
		currentMountType = mountType.ToString();
	}

	private IEnumerator DelayedDisableCamera()
	{
		yield return new WaitForSeconds(0.5f);
		myCam.myCamera.GetComponent<Camera>().enabled = false;
	}

	/// <summary>
	/// Builds the rider's clip set from three sources, first match wins: clips already on the
	/// model, then the shared "AllAnimations" set, then the per-rider "&lt;name&gt;Animations" set,
	/// because a clip is only added when GetClip finds no existing one with that name.
	/// </summary>
	private void InitializeAnimations()
	{
		UnityEngine.Debug.Log("Initializing animations for racer: " + currStreaker);
		_animation = playerModel.GetComponent<Animation>();
		Animation animation = (Animation)Resources.Load("Animations/AllAnimations", typeof(Animation));
		foreach (AnimationState state in animation)
		{
			if (_animation.GetClip(state.name) == null)
			{
				_animation.AddClip(state.clip, state.name);
			}
		}
		animation = (Animation)Resources.Load("Animations/" + currStreaker + "Animations", typeof(Animation));
		foreach (AnimationState state in animation)
		{
			if (_animation.GetClip(state.name) == null)
			{
				_animation.AddClip(state.clip, state.name);
			}
		}
		// Slows every clip to about two-thirds speed and remembers the state whose name contains
		// "intro". If several match, the last one enumerated wins.
		foreach (AnimationState state in _animation)
		{
			state.speed = 0.666666f;
			if (state.name.Contains("intro"))
			{
				introAnimationName = state.name;
			}
		}
		// These four clips play at normal speed, overriding the blanket 0.666666 set just above.
		_animation["stumbleLeft"].speed = 1f;
		_animation["stumbleRight"].speed = 1f;
		_animation["carveLeft"].speed = 1f;
		_animation["carveRight"].speed = 1f;
		// If no intro state was found, introAnimationName stays empty and the lookup returns null,
		// so no landing-sound event is added.
		if (_animation[introAnimationName])
		{
			if (playerModel.GetComponent<PlayerAnimationEvents>() == null)
			{
				PlayerAnimationEvents playerAnimationEvents = playerModel.AddComponent<PlayerAnimationEvents>();
				playerAnimationEvents.landSound = (AudioClip)Resources.Load("Sounds/Game/SndGame_Landing", typeof(AudioClip));
			}
			AnimationEvent animationEvent = new AnimationEvent();
			// The landing sound fires at 75% of the intro clip. For example, a 2 s intro calls
			// IntroLandSound on PlayerAnimationEvents 1.5 s in.
			animationEvent.time = 0.75f * _animation[introAnimationName].length;
			animationEvent.functionName = "IntroLandSound";
			_animation[introAnimationName].clip.AddEvent(animationEvent);
		}
	}

	/// <summary>
	/// Replaces the rider model: it destroys the old one, picks the rider name, instantiates
	/// "SnowSurfers/&lt;name&gt;" under this transform at zero local pose, then takes the board,
	/// joint and head hooks from PlayerModelHooks. After that it applies the equipped board's
	/// material and reloads the clips and voice lists.
	/// </summary>
	public void LoadStreaker(bool forActualGame, bool useRandom)
	{
		if (playerModel)
		{
			UnityEngine.Object.Destroy(playerModel);
		}
		InitStreaker(useRandom);
		UnityEngine.Debug.Log("Loading surfer: " + currStreaker);
		GameObject original = (GameObject)Resources.Load("SnowSurfers/" + currStreaker);
		playerModel = UnityEngine.Object.Instantiate(original);
		playerModel.transform.parent = transform;
		playerModel.transform.localPosition = Vector3.zero;
		playerModel.transform.localRotation = Quaternion.identity;
		playerModelHooks = playerModel.GetComponent<PlayerModelHooks>();
		boardTransform = playerModelHooks.boardTransform;
		masterJoint = playerModelHooks.masterJoint;
		headTransform = playerModelHooks.head;
		BoardItem boardItem = (BoardItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Board);
		currBoard = boardItem.productName;
		Material material = (Material)Resources.Load("SnowBoards/" + boardItem.boardName + "Material", typeof(Material));
		playerModelHooks.boardMesh.GetComponent<Renderer>().sharedMaterial = material;
		InitializeAnimations();
		modelOffset = playerModel.transform;
		LoadVO();
		modelOffset.localPosition = Vector3.zero;
	}

	public void UnloadHeadModes()
	{
	}

	public void PlayRunAnimation()
	{
		_animation.CrossFade("idle");
	}

	/// <summary>
	/// Chooses a voice folder from the rider name and loads each voice category as a list of clips.
	/// Contains is case-sensitive, so "FemaleA" does not match "Male" (its letters are "male") and
	/// reaches the "Female" test; any name with neither word uses "Yeti".
	/// </summary>
	public void LoadVO()
	{
		damageVO = new List<AudioClip>();
		endSlideVO = new List<AudioClip>();
		jumpVO = new List<AudioClip>();
		pelicanGrabVO = new List<AudioClip>();
		runAwayVO = new List<AudioClip>();
		shadowGrabVO = new List<AudioClip>();
		vacuumGrabVO = new List<AudioClip>();
		string voiceFolder = string.Empty;
		if (currStreaker.Contains("Male"))
		{
			voiceFolder = "Male";
		}
		else if (currStreaker.Contains("Female"))
		{
			voiceFolder = "Female";
		}
		else
		{
			voiceFolder = "Yeti";
		}
		UnityEngine.Object[] clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/Damage", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			damageVO.Add((AudioClip)clips[i]);
		}
		clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/EndSlide", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			endSlideVO.Add((AudioClip)clips[i]);
		}
		clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/Jump", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			jumpVO.Add((AudioClip)clips[i]);
		}
		clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/PelicanGrab", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			pelicanGrabVO.Add((AudioClip)clips[i]);
		}
		clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/RunAway", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			runAwayVO.Add((AudioClip)clips[i]);
		}
		clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/ShadowGrab", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			shadowGrabVO.Add((AudioClip)clips[i]);
		}
		clips = Resources.LoadAll("Sounds/VO/Player/" + voiceFolder + "/VacuumGrab", typeof(AudioClip));
		for (int i = 0; i < clips.Length; i++)
		{
			vacuumGrabVO.Add((AudioClip)clips[i]);
		}
		bananaVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + voiceFolder + "/Banana", typeof(AudioClip));
		manholeVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + voiceFolder + "/Manhole", typeof(AudioClip));
		cheerVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + voiceFolder + "/Cheer", typeof(AudioClip));
		groanVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + voiceFolder + "/Groan", typeof(AudioClip));
	}

	/// <summary>
	/// Resets every per-run field to the start-of-run state: flags, speeds, distances, tombstone
	/// data, daily totals, pickup values and the collider size. It stops all coroutines, so it must
	/// restart GradualShift at the end, or the rider would never move sideways.
	/// </summary>
	public void Init()
	{
		startedDeathAvalanche = false;
		avalanche.Toggle(false);
		splitWidget.ActivateChildren(false);
		InitPOVAndControls();
		boostParticles.Stop();
		boostSpeedGlow.ToggleGlow(false);
		boostCamDistance = 0f;
		skyboxActive = true;
		skybox.gameObject.SetActive(true);
		realGameOver = false;
		isPlayerOne = true;
		checkpointNum = 0;
		megaCoinBoost = false;
		atTopSpeed = false;
		inGameBoost = false;
		showFreeSpins = true;
		dailyDistanceTracker = 1f;
		// Must run before any distance is tallied. It decides from network time whether today's
		// saved daily totals carry over or restart at zero.
		GetDailyDistance();
		buckValues = FetchSettings.GetInstance.GetListSetting(new List<int>(), "BucksValues");
		if (buckValues.Count == 0)
		{
			UtilScript.LogError("Error fetching buck values, loading default values of 10 and 100");
			buckValues.Add(10);
			buckValues.Add(100);
		}
		spinsCollected = 0;
		lastRunDist = KeychainPrefs.GetInt("lastrundistance");
		bestRunDist = KeychainPrefs.GetInt("bestDistance");
		highScore = (int)KeychainPrefs.GetFloat("bestScore");
		BoxCollider boxCollider = myTransform.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(0.6f, 1.54f, 0.76f);
		doingCarStumble = false;
		gameMode = (GameModeItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
		runSpeedIncrease = 0.0005f;
		lookBackTimer = 0f;
		maxSpeedReported = false;
		pauseShift = false;
		modelOffset.localPosition = Vector3.zero;
		modelOffset.localRotation = Quaternion.identity;
		blobShadowProjector.GetComponent<Renderer>().enabled = false;
		hitBanana = 0;
		hitBeehive = 0;
		hitGnomes = 0;
		hitHydrant = 0;
		tripped = false;
		run500NoGems = false;
		run2500NoTrip = false;
		run5000NoTrip = false;
		run1000NoGems = false;
		usedPowerup = false;
		resurrectionsUsed = 0;
		// Nulls the skateboard, air and grind sources, so IntroAnimation, SetStartVars and
		// OnCollisionStay create fresh ones on first use.
		ResetLoopingSounds();
		StopAllCoroutines();
		numActionsQueued = 0;
		HideParticles();
		bestDist = KeychainPrefs.GetInt("bestDistance");
		totalDist = KeychainPrefs.GetInt("totalDistance");
		KeychainPrefs.SetFloat("currentScore", 0f);
		KeychainPrefs.SetInt("currentRing", 0);
		myTransform = transform;
		originalPosition = playerModel.transform.position.z;
		if (_animation)
		{
			_animation.Stop();
		}
		myTransform.rotation = Quaternion.identity;
		// With the rotation reset to identity, this gives the world forward axis (0, 0, 1), the
		// heading every run starts with.
		moveDirection = transform.TransformDirection(Vector3.forward);
		GetComponent<Collider>().enabled = true;
		tileGenerator.startGame = false;
		tripping = false;
		boosting = false;
		shadowing = false;
		showShadowBridge = false;
		vacuuming = false;
		anyPowerUpActive = false;
		tricycling = false;
		mowing = false;
		// The skateboard is the default ride. Every other mount flag and every used* flag starts
		// false.
		skateboarding = true;
		pogoing = false;
		usedTricycle = false;
		usedPogo = false;
		usedSkateboard = false;
		if (chaseMeter)
		{
			chaseMeter.gameOver = false;
		}
		grounded = true;
		grinding = false;
		dying = false;
		ramp = false;
		isPlayingDeath = false;
		alreadySlowed = false;
		dead = false;
		queuedAction = PlayerController.Action.None;
		lastTurn = PlayerController.Action.None;
		lastHit = null;
		tiltVelocity = Vector3.zero;
		targetShift = 0f;
		// Each run starts at startSpeed. maxSpeed comes from the equipped game mode.
		runSpeed = startSpeed;
		maxSpeed = gameMode.GetSpeedMax();
		verticalSpeed = 0f;
		runDistance = 0f;
		sliding = 0;
		slideCount = 0;
		floor = GameValues.roadYardFloor;
		lost = false;
		won = false;
		StatsTracking.GetInstance.StartPlaySession();
		lastFloorTouched = GameValues.roadYardFloor;
		StopCoroutine("GradualShift");
		StartCoroutine("GradualShift");
		if (SocialManager.instance != null)
		{
			fbTombstoneTracker = SocialManager.instance.scoreManager.BuildTombstoneTracker();
		}
		else
		{
			fbTombstoneTracker = null;
		}
	}

	/// <summary>
	/// Switches camera view at once, and sets needCamReset so the camera is placed again on the
	/// next landing or after the next stumble.
	/// </summary>
	public void SetFirstPersonView(bool enabled)
	{
		needCamReset = true;
		isThirdPerson = !enabled;
		SetCamView();
		SetAnimationSpeeds();
	}

	public void SetTiltControls(bool enabled)
	{
		usingTiltControls = enabled;
	}

	/// <summary>
	/// Reads the saved tilt and view preferences, where stored 1 means tilt on or first person on.
	/// Of the two fog assignments, only the second stays in effect: 16 in third person, 21 in first
	/// person. It then counts trick and tumble clips and sets their speeds.
	/// </summary>
	public void InitPOVAndControls()
	{
		usingTiltControls = KeychainPrefs.GetInt("TiltToggleButton.TILT_KEY_V2", 0) == 1;
		isThirdPerson = KeychainPrefs.GetInt("ViewToggleButton.VIEW_KEY_V2", 0) != 1;
		RenderSettings.fogStartDistance = (isThirdPerson ? 16 : 26);
		RenderSettings.fogStartDistance = (isThirdPerson ? 16 : 21);
		numTrickAnimations = 0;
		numTumbleAnimations = 0;
		foreach (AnimationState state in _animation)
		{
			if (state.name.StartsWith("trick"))
			{
				numTrickAnimations++;
			}
			if (state.name.StartsWith("tumble"))
			{
				numTumbleAnimations++;
			}
		}
		SetAnimationSpeeds();
	}

	/// <summary>
	/// Third person plays tricks at two-thirds speed and tumbles at 0.75. First person plays tricks
	/// at 1.5 and the landing at 1.2, and leaves tumble speeds as they were.
	/// </summary>
	private void SetAnimationSpeeds()
	{
		if (isThirdPerson)
		{
			for (int i = 1; i <= numTrickAnimations; i++)
			{
				_animation["trick" + i.ToString()].speed = 0.666666f;
			}
			for (int i = 1; i <= numTumbleAnimations; i++)
			{
				_animation["tumble" + i.ToString()].speed = 0.75f;
			}
			_animation["jumpLand"].speed = 0.66666f;
		}
		else
		{
			for (int i = 1; i <= numTrickAnimations; i++)
			{
				_animation["trick" + i.ToString()].speed = 1.5f;
			}
			_animation["jumpLand"].speed = 1.2f;
		}
	}

	/// <summary>
	/// Prepares a new race. It re-enables the camera and destroys any leftover ghost line, reloads
	/// the equipped rider (no random pick), and recounts its clips. Culling by clip bounds stays on
	/// until ChangeCullingType switches back 0.5 s after the intro starts.
	/// </summary>
	public void BeforeIntro()
	{
		myCam.myCamera.GetComponent<Camera>().enabled = true;
		if (ghostLineObj != null)
		{
			UnityEngine.Object.Destroy(ghostLineObj.gameObject);
			ghostLineObj = null;
		}
		_animation.cullingType = AnimationCullingType.BasedOnClipBounds;
		bucksCollected = 0;
		playingIntro = true;
		LoadStreaker(true, false);
		InitPOVAndControls();
	}

	/// <summary>
	/// The equipped rider always wins. With nothing equipped, Random.Range(0, 5) picks an index
	/// 0..4 from the five names, since the upper bound is exclusive.
	/// </summary>
	private void InitStreaker(bool useRandom)
	{
		StreakerItem streakerItem = (StreakerItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Streaker);
		if (streakerItem != null)
		{
			currStreaker = streakerItem.streakerName;
			return;
		}
		string[] streakerNames = new string[5] { "FemaleA", "FemaleB", "MaleA", "MaleB", "Yeti" };
		currStreaker = streakerNames[UnityEngine.Random.Range(0, streakerNames.Length)];
	}

	public void Renderers(bool turnOn)
	{
		playerModelHooks.Renderers(turnOn, isThirdPerson);
	}

	public void SetCamView()
	{
		myCam.SetLocalCameraPos(isThirdPerson);
		playerModelHooks.HeadRenderer(true, isThirdPerson);
	}

	/// <summary>
	/// Starts the intro clip and returns how long it plays in seconds, length divided by speed. For
	/// example, a 3 s clip at 0.666666 returns 4.5.
	/// </summary>
	public float IntroAnimation()
	{
		// The skateboard loop source is created only once. After that it is only restarted.
		if (skateboardLoop == null)
		{
			skateboardLoop = soundManager.PlaySoundLoopingNoSource(skateboardLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		else
		{
			ToggleIdleSound(true);
		}
		modelOffset.localRotation = Quaternion.Euler(0f, 90f, 0f);
		LoseTrail();
		_animation[introAnimationName].speed = 0.666666f;
		_animation.CrossFade(introAnimationName);
		slideTimer = 0;
		StartCoroutine(ChangeCullingType());
		return _animation[introAnimationName].length / _animation[introAnimationName].speed;
	}

	private IEnumerator ChangeCullingType()
	{
		yield return new WaitForSeconds(0.5f);
		_animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

	/// <summary>
	/// Called after the intro: it ends intro mode, runs the idle clip at normal speed and starts a
	/// fresh trail.
	/// </summary>
	public void RunAfterIntro()
	{
		ToggleIdleSound(true);
		playingIntro = false;
		_animation["idle"].speed = 1f;
		Running(true);
		StartNewTrail();
	}

	public void ToggleIdleSound(bool enabled)
	{
		if (skateboardLoop != null)
		{
			if (enabled)
			{
				skateboardLoop.Play();
			}
			else
			{
				skateboardLoop.Stop();
			}
		}
	}

	/// <summary>
	/// Returns a race standing that mixes distance with the z gap to the ghost line, or -1 with no
	/// ghost. The gap is weighted by its own size, capped at 4 when ahead and fixed at 20 when more
	/// than 20 behind. For example, ghost 10 ahead gives Distance+40, 2 ahead gives +4, 5 behind
	/// gives -25, and 30 behind gives -600.
	/// </summary>
	public float GetGhostLineDistance()
	{
		if (ghostLineObj != null)
		{
			float gapWeight = 10f;
			float gap = ghostLineObj.position.z - myTransform.position.z;
			if (gap > 4f)
			{
				gapWeight = 4f;
			}
			else if (gap < -20f)
			{
				gapWeight = 20f;
			}
			else
			{
				gapWeight = Mathf.Abs(gap);
			}
			return Distance + gap * gapWeight;
		}
		return -1f;
	}

	/// <summary>
	/// Detaches the trail so it stays where it was drawn, then destroys it after 1.5 s.
	/// </summary>
	private void LoseTrail()
	{
		if (trailObject != null)
		{
			trailObject.parent = null;
			toDelete = trailObject.gameObject;
			UnityEngine.Object.Destroy(toDelete, 1.5f);
		}
	}

	/// <summary>
	/// Drops any current trail before creating a new one on the board, so only one trail is
	/// attached at a time.
	/// </summary>
	private void StartNewTrail()
	{
		LoseTrail();
		if (trailPrefab != null)
		{
			trailObject = UnityEngine.Object.Instantiate(trailPrefab, boardTransform.position + trailStartPos, Quaternion.identity);
			trailObject.parent = boardTransform;
			trailObject.localPosition = trailStartPos;
			trailObject.localRotation = trailStartRot;
		}
	}

	/// <summary>
	/// Sets up timing and race data at the start of a run. When tiles are replayed from a list, the
	/// track length and a ghost line come from GameState. Otherwise a random length is drawn and no
	/// ghost is made. The HUD total is shown as trackLength plus 60.
	/// </summary>
	public void SetStartVars()
	{
		_animation["idle"].speed = 1.25f;
		startTime = Time.time;
		topSpeed = startSpeed;
		tileGenerator.LoadTiles();
		if (tileGenerator.readTilesFromList)
		{
			trackLength = GameState.instance.GetTrackLength();
		}
		else
		{
			trackLength = GetRandomTrackLength();
		}
		if (gameHud.guiHud)
		{
			gameHud.guiHud.SetTotalDistance(trackLength + 60f);
		}
		ghostCam.gameObject.SetActive(true);
		ghostCam.enabled = true;
		if (tileGenerator.readTilesFromList)
		{
			ghostLineObj = UnityEngine.Object.Instantiate(ghostLine, myTransform.position, Quaternion.identity);
			ghostLineObj.GetComponent<GhostLine>().StartLine(startTime);
		}
		// Fresh lists for this run's timing samples and stumble times. GameOverForReals hands them
		// to GameState when the run was not a replay.
		playerData = new List<float>();
		playerStumbleData = new List<float>();
		playerDataTracker = 1f;
		// Creates the air loop if needed and stops it at once, so the landing and jump code can
		// call Stop and Play on it without null checks.
		if (airLoop == null)
		{
			airLoop = soundManager.PlaySoundLoopingNoSource(airLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		airLoop.Stop();
		if (avalanche.gameObject.activeInHierarchy)
		{
			avalanche.StopFollow();
		}
	}

	/// <summary>
	/// Draws a track length in whole increments. With the defaults, steps = (int)(1001/100) = 10,
	/// and Random.Range(0, 11) gives 0..10, so the result is 1200, 1300, … 2200.
	/// </summary>
	private float GetRandomTrackLength()
	{
		int steps = (int)((MAX_TRACK_LENGTH - MIN_TRACK_LENGTH + 1f) / TRACK_LENGTH_INCREMENT);
		return MIN_TRACK_LENGTH + TRACK_LENGTH_INCREMENT * UnityEngine.Random.Range(0, steps + 1);
	}

	/// <summary>
	/// Per-step ground check, called from FixedUpdate. It clears turn flags away from turn tiles,
	/// restarts the idle clip if nothing is playing, and decides whether the rider has landed or is
	/// airborne.
	/// </summary>
	private void FormerlyKnownAsUpdate()
	{
		if (tileGenerator.nextTile != null && !tileGenerator.currentTile.turn && !tileGenerator.nextTile.turn)
		{
			// This runs before the pause and dying check, so the turn flags are cleared even while
			// paused.
			turningLeft = (turningRight = false);
		}
		if (pauseHandler.IsPaused || dying)
		{
			return;
		}
		if (tileGenerator == null)
		{
			tileGenerator = TileGenerator.GetInstance;
		}
		if (tileGenerator.currentTile == null)
		{
			UtilScript.Log("Current tile is null\n" + tileGenerator.PrintTileMap());
		}
		if (!_animation.isPlaying && tileGenerator.startGame && !isPlayingDeath)
		{
			Running(true);
		}
		// Compares heights in tenths of a unit so tiny float differences still count as touching.
		// For example, with a floor of 0 the threshold is -15, and y = -1.46 rounds to -15 and
		// lands.
		if (Mathf.RoundToInt(myTransform.position.y * 10f) <= (GetCurrentFloor() - 1.5f) * 10f)
		{
			// Only a falling rider lands. A rising rider at floor height keeps its upward speed.
			if (verticalSpeed < 0f)
			{
				airLoop.Stop();
				verticalSpeed = 0f;
				jumping = false;
				lastFloorTouched = GetCurrentFloor();
				// Snaps the rider exactly to rest height, floor minus 1.5, to undo any overshoot
				// from the step.
				myTransform.position = new Vector3(myTransform.position.x, -1.5f + GetCurrentFloor(), myTransform.position.z);
				grounded = true;
				if (Distance > 1f && !grinding && !isThirdPerson)
				{
					myCam.SetLocalCameraPos(isThirdPerson);
				}
				StartNewTrail();
				// Landing sound, particles and the landing clip play only on the road floor, not
				// when settling onto a rail.
				if (GetCurrentFloor() == GameValues.roadYardFloor)
				{
					skateboardLoop.Play();
					soundManager.PlaySoundNoSource(landSound, soundManager.GetSoundVol() * 0.5f, SoundManager.SoundType.GameSounds, 1f, 0f);
					if (isThirdPerson)
					{
						snowLandParticles.Play();
						snowConstantParticles.Play();
					}
					// The landing clip is skipped while a tumble or grind is playing, or in first
					// person, and the idle clip crossfades in instead.
					if (!IsPlayingTumble() && !_animation.IsPlaying("grind") && isThirdPerson)
					{
						_animation.Play("jumpLand");
					}
					else
					{
						_animation.CrossFade("idle");
					}
					if (needCamReset)
					{
						SetCamView();
						needCamReset = false;
					}
				}
			}
		}
		else
		{
			grounded = false;
		}
	}

	/// <summary>
	/// Reads input once per frame. Movement itself happens in FixedUpdate.
	/// </summary>
	private void Update()
	{
		if (!playingOpenAnim && tileGenerator.startGame && !pauseHandler.IsPaused && !dying)
		{
			UpdateSmoothedMovementDirection();
		}
	}

	/// <summary>
	/// Moves the rider straight ahead along moveDirection, with no collision or floor logic.
	/// GameOverTimeOut calls it to carry the rider past the finish while dying has stopped
	/// FixedUpdate.
	/// </summary>
	private void LoopingUpdate()
	{
		if (!gameHud.inMainMenu)
		{
			myTransform.rotation = Quaternion.LookRotation(moveDirection);
			Vector3 movement = new Vector3(0f, verticalSpeed, runSpeed);
			movement *= Time.deltaTime;
			myTransform.Translate(movement);
		}
	}

	private void LateUpdate()
	{
	}

	/// <summary>
	/// Main physics step. The main-menu path only calls LoopingUpdate. In a race it returns early
	/// while the intro plays, before the game starts, while paused or while dying, and otherwise
	/// runs ground checks, tallies, tombstones, gravity, movement and distance.
	/// </summary>
	private void FixedUpdate()
	{
		if (gameHud && gameHud.inMainMenu)
		{
			LoopingUpdate();
		}
		else
		{
			if (playingOpenAnim || !tileGenerator.startGame || pauseHandler.IsPaused || dying)
			{
				return;
			}
			// When playEnvelope is set, plays the envelope particles at random intervals of 5 to
			// 15 s.
			if (Time.time > envelopeTimer && playEnvelope)
			{
				StartCoroutine(PlayParticleAndDie(envelopeParticle));
				envelopeTimer = Time.time + UnityEngine.Random.Range(5f, 15f);
			}
			FormerlyKnownAsUpdate();
			// Adds 10 to the daily totals at each multiple of ten passed. For example, at Distance
			// 30.2, (int)30 % 10 == 0, and if the tracker is below 30.2 the tally counts and the
			// tracker moves to 31.2. bonusPercent is 0, so each tally adds exactly 10.
			if ((int)Distance % 10 == 0 && Distance > dailyDistanceTracker && !tileGenerator.tutorial)
			{
				dailyDistanceTracker = Distance + 1f;
				float bonusPercent = 0f;
				DailyDistanceTotal += 10f;
				DailyDistanceBux += 10f + 10f * (bonusPercent / 100f);
				if (showFreeSpins)
				{
					DailyDistanceSpins += 10f + 10f * (bonusPercent / 100f);
				}
			}
			// Every 25 units, records the elapsed time divided by 1.5, the same scale used for
			// raceTime, stumble data and checkpoint splits.
			if ((int)Distance % 25 == 0 && Distance > playerDataTracker)
			{
				playerDataTracker = Distance + 1f;
				playerData.Add((Time.time - startTime) / 1.5f);
			}
			if (isThirdPerson)
			{
				// Third person only: the skybox is hidden between 10% and 90% of the track. For
				// example, on a 1500 track it turns off after 150 and back on after 1350.
				if (Distance > trackLength * 0.9f)
				{
					if (!skyboxActive)
					{
						skybox.SetActive(true);
						skyboxActive = true;
					}
				}
				else if (Distance > trackLength * 0.1f && skyboxActive)
				{
					skybox.SetActive(false);
					skyboxActive = false;
				}
			}
			if (!isPlayingDeath)
			{
				CheckTilt();
			}
			// The post-increment compares the old value, so this fires once every 46 steps.
			// Tombstone sources are tried in order: the tombstone tracker's score check, a
			// friend's leaderboard score, then the last run and best run.
			if (distanceUpdateCount++ >= 45f)
			{
				gameHud.friendNameOnTombstone = false;
				distanceUpdateCount = 0f;
				if (!tileGenerator.TombstonePending())
				{
					string characterName;
					if (fbTombstoneTracker != null && fbTombstoneTracker.CheckTombstone((long)gameHud.currScore, out characterName))
					{
						gameHud.friendNameOnTombstone = true;
						tileGenerator.ShowTombstone(characterName);
					}
					else if (LeaderboardManager.GetInstance != null && (characterName = LeaderboardManager.GetInstance.CheckForFriendsScore(Distance)) != null)
					{
						gameHud.friendNameOnTombstone = true;
						tileGenerator.ShowTombstone(characterName);
					}
					else if (!lastRunShown && Distance > lastRunDist && lastRunDist > 50 && lastRunDist != bestRunDist)
					{
						if (tileGenerator.ShowTombstone("Last Run"))
						{
							lastRunShown = true;
						}
					}
					else if (!bestRunShown && Distance > bestDist && bestRunDist > 50 && tileGenerator.ShowTombstone("Best Run"))
					{
						bestRunShown = true;
					}
				}
			}
			// Achievement flags. Once raised, they stay set until the next Init.
			if (!tileGenerator.tutorial && Distance >= 500f && ringCollector.currRings == 0f)
			{
				run500NoGems = true;
			}
			if (!tileGenerator.tutorial && Distance >= 1000f && ringCollector.currRings == 0f)
			{
				run1000NoGems = true;
			}
			if (!tileGenerator.tutorial && Distance >= 2500f && !tripped)
			{
				run2500NoTrip = true;
			}
			if (!tileGenerator.tutorial && Distance >= 5000f && !tripped)
			{
				run5000NoTrip = true;
			}
			// The position before the move, used below to measure how far this step went.
			prevPosition = myTransform.position;
			ApplyGravity();
			if (myTransform.rotation != Quaternion.LookRotation(moveDirection))
			{
				myTransform.rotation = Quaternion.LookRotation(moveDirection);
			}
			Vector3 movement = new Vector3(0f, verticalSpeed, runSpeed);
			if (ramp)
			{
				// On a ramp, the rider also gains upward speed in proportion to runSpeed.
				movement += new Vector3(0f, runSpeed * Mathf.Tan(32.2f), 0f);
			}
			movement *= Time.deltaTime;
			// Near turns, each axis of the step is capped at 2.5. For example, at runSpeed 30 and
			// a 0.02 s step the forward move is 0.6, so the cap only matters when a step's
			// deltaTime is large.
			if (tileGenerator.currentTile.turn || (tileGenerator.nextTile != null && tileGenerator.nextTile.turn))
			{
				movement = Vector3.Min(movement, maxMovement);
			}
			lastMovement3 = lastMovement2;
			lastMovement2 = lastMovement1;
			lastMovement1 = movement;
			if (!dying && !pauseHandler.IsPaused)
			{
				myTransform.Translate(movement);
			}
			float distanceMoved;
			// Distance counts only along the axis of travel: x when heading along ±x, otherwise z.
			// Sideways lane shifts add nothing.
			if (Mathf.Abs(moveDirection.x) == 1f)
			{
				distanceMoved = Mathf.Abs(myTransform.position.x - prevPosition.x);
			}
			else
			{
				distanceMoved = Mathf.Abs(myTransform.position.z - prevPosition.z);
			}
			if (!gameHud.inMainMenu)
			{
				runDistance += distanceMoved;
			}
			// Outside solo games, distance stops at the track length.
			if (runDistance > trackLength && !gameHud.soloGame)
			{
				runDistance = trackLength;
			}
			// Keeps the rider from sinking below rest height, except while resurrecting. While
			// boosting, this also counts as a landing on the raised floor.
			if (myTransform.position.y < -1.5 + GetCurrentFloor() && !resurrecting)
			{
				myTransform.position = new Vector3(myTransform.position.x, -1.5f + GetCurrentFloor(), myTransform.position.z);
				if (boosting)
				{
					lastFloorTouched = GetCurrentFloor();
					verticalSpeed = 0f;
				}
			}
			// A non-mount powerup on the current tile drifts forward at 35% of run speed, measured
			// along the rider's own axes.
			PowerupControl currentPowerUp = tileGenerator.currentTile.currentPowerUp;
			if (currentPowerUp != null && !currentPowerUp.isMount)
			{
				currentPowerUp.transform.Translate(new Vector3(0f, 0f, runSpeed * 0.35f * Time.deltaTime), myTransform);
			}
		}
	}

	/// <summary>
	/// Swipes are ignored while boosting, and all input is ignored during the death animation.
	/// </summary>
	private void UpdateSmoothedMovementDirection()
	{
		InputHandler.InputEvent inputEvent = inputHandler.GetInputEvent();
		if ((inputEvent == InputHandler.InputEvent.SwipeLeft || inputEvent == InputHandler.InputEvent.SwipeRight) && boosting)
		{
			return;
		}
		if (isPlayingDeath)
		{
			return;
		}
		UpdateCurrentSpeed(inputEvent);
	}

	/// <summary>
	/// Turns the heading 90 degrees: direction 1 turns right and any other value turns left, by
	/// scaling the rider's right vector. For example, heading +z has right = +x, so direction -1
	/// gives a new heading of -x. It also marks the turn tile as already turned.
	/// </summary>
	private void TurnStreaker(float direction)
	{
		if (isPlayingDeath)
		{
			UtilScript.LogError("HERP DERP BUG");
			return;
		}
		turnDirection = direction;
		myCam.Turn(direction);
		if (turnDirection == 1f)
		{
			turningRight = false;
			StartCoroutine(LastTurn(PlayerController.Action.TurnRight));
		}
		else
		{
			turningLeft = false;
			StartCoroutine(LastTurn(PlayerController.Action.TurnLeft));
		}
		if (tileGenerator.currentTile.turn)
		{
			tileGenerator.currentTile.playerAlreadyTurned = true;
		}
		Vector3 newHeading = turnDirection * myTransform.right;
		if (newHeading != Vector3.zero)
		{
			moveDirection = newHeading.normalized;
		}
	}

	/// <summary>
	/// Applies one frame of input. Swipes move targetShift a lane at a time, and jumps and slides
	/// queued by QueueAction run only when the rider is on the ground or on a ramp.
	/// </summary>
	private void UpdateCurrentSpeed(InputHandler.InputEvent inputEvent)
	{
		if (inputEvent == InputHandler.InputEvent.SwipeUp && !boosting)
		{
			StartCoroutine(QueueAction(PlayerController.Action.Jump));
		}
		// Tilt jump: a rise in y acceleration above 0.25 between two frames. The first frame is
		// skipped because lastYAccel starts at 0.
		if (usingTiltControls && lastYAccel != 0f && Input.acceleration.y - lastYAccel > tiltJumpThreshold)
		{
			StartCoroutine(QueueAction(PlayerController.Action.Jump));
		}
		lastYAccel = Input.acceleration.y;
		if (inputEvent == InputHandler.InputEvent.SwipeLeft && !tripping && !dying && !usingTiltControls)
		{
			lastTurn = PlayerController.Action.TurnLeft;
			if (grounded && targetShift > -1.99f)
			{
				PlayCarveAnimation(true);
			}
			// From the right lane a left swipe goes to centre, and from centre it goes to -2.
			// Already at -2 it stumbles into the side. For example: 2 becomes 0, 0 becomes -2, and
			// at -2 the rider stumbles.
			if (targetShift > 0.1f)
			{
				targetShift = 0f;
			}
			else if (targetShift > -1.99f)
			{
				targetShift = -2f;
			}
			else
			{
				StartCoroutine(StumbleAnimation(false, "stumbleLeft", "hitSide"));
			}
			// A swipe during the rise to a rail cancels it and returns the rider to road height.
			if (transitioningToRail)
			{
				StopCoroutine("TransitionToRail");
				verticalSpeed = 0f;
				floor = GameValues.roadYardFloor;
			}
			if (targetShift < -2f)
			{
				targetShift = -2f;
			}
			if (targetShift > 2f)
			{
				targetShift = 2f;
			}
		}
		if (inputEvent == InputHandler.InputEvent.SwipeRight && !tripping && !dying && !usingTiltControls)
		{
			lastTurn = PlayerController.Action.TurnRight;
			if (grounded && targetShift < 1.99f)
			{
				PlayCarveAnimation(false);
			}
			// Mirror of the left-swipe steps: -2 becomes 0, 0 becomes 2, and at 2 the rider
			// stumbles.
			if (targetShift < -0.1f)
			{
				targetShift = 0f;
			}
			else if (targetShift < 1.99f)
			{
				targetShift = 2f;
			}
			else
			{
				StartCoroutine(StumbleAnimation(false, "stumbleRight", "hitSide"));
			}
			if (transitioningToRail)
			{
				StopCoroutine("TransitionToRail");
				verticalSpeed = 0f;
				floor = GameValues.roadYardFloor;
			}
			if (targetShift < -2f)
			{
				targetShift = -2f;
			}
			if (targetShift > 2f)
			{
				targetShift = 2f;
			}
		}
		// Jumps and slides need the rider grounded and at or below floor height, unless on a ramp.
		if ((!grounded || !(myTransform.position.y <= floor)) && !ramp)
		{
			return;
		}
		// Starts a jump. It swaps the ground loop for the air loop, sets the upward speed, plays
		// the jump clip unless a tumble is running, drops the trail, and clears the queue so the
		// same input cannot jump twice.
		if (queuedAction == PlayerController.Action.Jump)
		{
			jumping = true;
			skateboardLoop.Stop();
			airLoop.Play();
			snowConstantParticles.Stop();
			verticalSpeed = jumpSpeed;
			if (!IsPlayingTumble())
			{
				GetCurrentJumpAnim(true, false);
			}
			LoseTrail();
			slideTimer = 0;
			queuedAction = PlayerController.Action.None;
			// A jump cancels any slide in progress.
			if (sliding > 0)
			{
				StopCoroutine("SkateboardStepAnimation");
				StopCoroutine("Slide");
				sliding = 0;
			}
			slideCount = 0;
			soundManager.PlaySoundNoSource(skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(0.9f, 1.1f), 0f);
			soundManager.PlaySoundNoSource(jumpVO[UnityEngine.Random.Range(0, jumpVO.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, UnityEngine.Random.Range(0.9f, 1.1f), 0f);
		}
		else if (queuedAction == PlayerController.Action.Slide)
		{
			// A queued slide is used up even while boosting, but only starts when not boosting.
			if (!boosting)
			{
				slideCount++;
				StopCoroutine("SkateboardStepAnimation");
				StartCoroutine("Slide");
			}
			queuedAction = PlayerController.Action.None;
		}
	}

	/// <summary>
	/// Holds an action for 0.5 s after the most recent request. For example, jumps at t=0 and
	/// t=0.3: at 0.5 the first coroutine sees a count of 2 and leaves the action in place, and at
	/// 0.8 the second sees 1 and clears it.
	/// </summary>
	private IEnumerator QueueAction(PlayerController.Action actionToQueue)
	{
		numActionsQueued++;
		queuedAction = actionToQueue;
		yield return new WaitForSeconds(0.5f);
		if (numActionsQueued == 1)
		{
			queuedAction = PlayerController.Action.None;
		}
		numActionsQueued--;
	}

	/// <summary>
	/// Remembers the latest turn for one second. RailTrip uses it to pick which way to stumble.
	/// </summary>
	private IEnumerator LastTurn(PlayerController.Action action)
	{
		lastTurn = action;
		yield return new WaitForSeconds(1f);
		lastTurn = PlayerController.Action.None;
	}

	private IEnumerator StartRunningAgain()
	{
		yield break;
	}

	private IEnumerator Slide()
	{
		if (sliding > 0)
		{
			yield break;
		}
	}

	/// <summary>
	/// While boosting, the rider rides 0.65 above the normal floor.
	/// </summary>
	public float GetCurrentFloor()
	{
		if (boosting)
		{
			return floor + 0.65f;
		}
		return floor;
	}

	/// <summary>
	/// Pulls vertical speed down by gravity times the step while airborne or rising. For example,
	/// gravity 12 at a 0.02 s step removes 0.24 per step.
	/// </summary>
	private void ApplyGravity()
	{
		if (!grounded || verticalSpeed > 0f)
		{
			verticalSpeed -= gravity * Time.deltaTime;
		}
		if (boosting)
		{
			jumping = true;
		}
	}

	/// <summary>
	/// Turns sideways device tilt into targetShift. The x acceleration is flipped outside portrait,
	/// scaled by 15, and a dead zone of ±1.8 is taken off. For example, 0.2 gives 3.0 and then 1.2,
	/// while 0.1 gives 1.5 and then 0. The result is eased toward with Lerp at 5×deltaTime and
	/// clamped to ±2.
	/// </summary>
	private void CheckTilt()
	{
		if (tripping || dying || !usingTiltControls)
		{
			return;
		}
		float tilt = Input.acceleration.x * ((Screen.orientation == ScreenOrientation.Portrait) ? 1 : (-1));
		tilt *= tiltAccelScale;
		if (tilt > maxScale)
		{
			tilt -= maxScale;
		}
		else if (tilt < 0f - maxScale)
		{
			tilt += maxScale;
		}
		else
		{
			tilt = 0f;
		}
		float smoothedTilt = Mathf.Lerp(prevAccel, tilt, tiltFilter * Time.deltaTime);
		targetShift = smoothedTilt;
		prevAccel = smoothedTilt;
		targetShift = Mathf.Clamp(targetShift, -2f, 2f);
	}

	/// <summary>
	/// Runs for the whole run, once per frame, moving the rider toward targetShift unless
	/// pauseShift is set. Init and TutorialReset must restart it after stopping coroutines.
	/// </summary>
	private IEnumerator GradualShift()
	{
		float myTargetShift = 0f;
		float startTime = 0f;
		float startPos = 0f;
		while (true)
		{
			if (!pauseShift)
			{
				if (usingTiltControls)
				{
					// Tilt path: it SmoothDamps the lateral axis toward the tile centre plus the
					// shift. The smoothing time is (startSpeed/runSpeed)×deltaTime, so a faster
					// rider settles quicker.
					float smoothTime = 1f * startSpeed / runSpeed;
					if (Mathf.Abs(moveDirection.x) == 1f)
					{
						myTransform.position = Vector3.SmoothDamp(myTransform.position, new Vector3(myTransform.position.x, myTransform.position.y, tileGenerator.currentTileCenter.z + targetShift * -1f * moveDirection.x), ref tiltVelocity, smoothTime * Time.deltaTime);
					}
					else
					{
						myTransform.position = Vector3.SmoothDamp(myTransform.position, new Vector3(tileGenerator.currentTileCenter.x + targetShift * moveDirection.z, myTransform.position.y, myTransform.position.z), ref tiltVelocity, smoothTime * Time.deltaTime);
					}
				}
				else
				{
					// Swipe path: a new target restarts the lerp from the current x. Progress is
					// elapsed/1.5 × (runSpeed/startSpeed) × 5, so at startSpeed it reaches the
					// lane in 0.3 s and at twice startSpeed in 0.15 s. This path always writes
					// world x.
					if (myTargetShift != targetShift)
					{
						myTargetShift = targetShift;
						startTime = Time.time;
						startPos = myTransform.position.x;
					}
					Vector3 position = myTransform.position;
					position.x = Mathf.Lerp(startPos, targetShift, (Time.time - startTime) / 1.5f * (runSpeed / startSpeed) * 5f);
					myTransform.position = position;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Plays a pickup effect at the model's position plus offset. It unparents the effect so it can
	/// be placed in world space every frame and turned to face back along the rider's rotation.
	/// When it stops, the effect goes back under its original parent and is deactivated.
	/// </summary>
	private IEnumerator PlayParticlesFollowingStreaker(ParticleSystem particles, Transform parent, Vector3 offset, bool followJump)
	{
		if (particles != null)
		{
			Vector3 newPos = modelOffset.transform.position;
			newPos.x += offset.x;
			newPos.y += offset.y;
			newPos.z += offset.z;
			particles.transform.position = newPos;
			particles.transform.parent = null;
			particles.gameObject.SetActive(true);
			particles.Play();
			while (particles.isPlaying)
			{
				newPos.y = modelOffset.transform.position.y + offset.y;
				newPos.x = modelOffset.transform.position.x + offset.x;
				newPos.z = modelOffset.transform.position.z + offset.z;
				if (followJump)
				{
					// With followJump, the height follows the root transform instead of the model.
					newPos.y = myTransform.position.y + offset.y;
				}
				particles.transform.position = newPos;
				particles.transform.rotation = myTransform.transform.rotation * Quaternion.Euler(0f, 180f, 0f);
				yield return null;
			}
			particles.transform.parent = parent;
			particles.transform.localPosition = Vector3.zero;
			particles.gameObject.SetActive(false);
			yield break;
		}
		UtilScript.LogError("No particle effect, was expecting one");
	}

	/// <summary>
	/// Skips when already slowed, or when mowing with a mower upgrade of 2 or more. Otherwise it
	/// only marks the run as tripped.
	/// </summary>
	private IEnumerator Trip(bool leftTrip, bool ignoreTripCoroutine = false)
	{
		if (alreadySlowed)
		{
			yield break;
		}
		if (mowing && InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.MowerUpgrade) >= 2f)
		{
			yield break;
		}
		tripped = true;
		alreadySlowed = true;
		alreadySlowed = false;
	}

	private IEnumerator WaitForTripping()
	{
		yield return new WaitForSeconds(0.4f);
		tripping = false;
	}

	/// <summary>
	/// Applies a hit. A mower upgrade of 1 or more ignores small hits and 2 or more ignores large
	/// ones. With shields left, one shield is spent; otherwise the rider loses speed, plays a clip
	/// and blinks. alreadySlowed stays true until the end, so overlapping hits return early.
	/// </summary>
	private IEnumerator StumbleAnimation(bool largeStumble, string animationToPlay, string objectHit)
	{
		if (mowing && !largeStumble && InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.MowerUpgrade) >= 1f)
		{
			yield break;
		}
		if (mowing && largeStumble && InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.MowerUpgrade) >= 2f)
		{
			yield break;
		}
		StopCoroutine("StartRunningAgain");
		StopCoroutine("Slide");
		sliding = 0;
		if (alreadySlowed)
		{
			yield break;
		}
		skateboardLoop.Stop();
		if (isThirdPerson)
		{
			myCam.ScreenShake(largeStumble);
		}
		else
		{
			myCam.ScreenShake(false);
		}
		if (remainingShields <= 0)
		{
			if (gameHud.soloGame)
			{
				StatsTracking.logEvent("SoloGameObstacleHit", "ObstacleName", objectHit);
			}
			else
			{
				StatsTracking.logEvent("MultiplayerObstacleHit", "ObstacleName", objectHit);
			}
			// An empty clip name means a random tumble: Random.Range(1, N+1) picks from
			// "tumble1".."tumbleN".
			if (animationToPlay.Length < 2)
			{
				int tumbleNumber = UnityEngine.Random.Range(1, numTumbleAnimations + 1);
				animationToPlay = "tumble" + tumbleNumber.ToString();
			}
			playerStumbleData.Add((Time.time - startTime) / 1.5f);
			float speedLoss = 0f;
			if (largeStumble)
			{
				// Speed loss grows with the fourth power of the speed ratio. For example,
				// startSpeed 15 and runSpeed 22.5 give a ratio of 1.5 and 1.5⁴ ≈ 5.06, so a large
				// hit costs 0.5×5.06 ≈ 2.53 and a small one ≈ 1.27. Solo games also lose health
				// after 100 units.
				speedLoss = LARGE_STUMBLE_SPEED_REDUCTION * Mathf.Pow(runSpeed / startSpeed, STUMBLE_FORMULA_EXPONENT);
				if (Distance > 100f && gameHud.soloGame)
				{
					gameHud.SoloAddHealth(SOLO_BIG_STUMBLE * -1f);
				}
			}
			else
			{
				speedLoss = SMALL_STUMBLE_SPEED_REDUCTION * Mathf.Pow(runSpeed / startSpeed, STUMBLE_FORMULA_EXPONENT);
				if (Distance > 100f && gameHud.soloGame)
				{
					gameHud.SoloAddHealth(SOLO_SMALL_STUMBLE * -1f);
				}
			}
			if (megaCoinBoost)
			{
				speedLoss *= MEGA_COIN_STUMBLE_REDUCTION;
			}
			runSpeed -= speedLoss;
			StopTopSpeed();
			// Speed never drops below startSpeed, or below startSpeed plus the mega coin value
			// while that boost is active.
			if (runSpeed < startSpeed)
			{
				runSpeed = startSpeed;
			}
			if (megaCoinBoost && runSpeed < startSpeed + MEGA_COIN_BOOST_VALUE)
			{
				runSpeed = startSpeed + MEGA_COIN_BOOST_VALUE;
			}
			soundManager.PlaySoundNoSource(damageVO[UnityEngine.Random.Range(0, damageVO.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, UnityEngine.Random.Range(0.9f, 1.1f), 0f);
			if (largeStumble)
			{
				StartCoroutine(Trip(false));
			}
			alreadySlowed = true;
			tripped = true;
			stumbleCount++;
			if (isThirdPerson)
			{
				_animation.CrossFade(animationToPlay);
			}
			if (sliding > 0)
			{
				StopCoroutine("Slide");
				sliding = 0;
			}
			LoseTrail();
			// Waits for the clip's playback time, length divided by speed, before starting a new
			// trail.
			yield return new WaitForSeconds(_animation[animationToPlay].length / _animation[animationToPlay].speed);
			StartNewTrail();
		}
		else
		{
			alreadySlowed = true;
			UseShield();
			yield return new WaitForSeconds(1f);
		}
		if (needCamReset)
		{
			SetCamView();
			needCamReset = false;
		}
		// Blinks the rider for 2 s: ten 0.2 s steps, visible on odd steps, then turns it back on.
		for (int i = 0; i < 10; i++)
		{
			Renderers(i % 2 != 0);
			yield return new WaitForSeconds(0.2f);
		}
		Renderers(true);
		if (isPlayingDeath)
		{
			playerModelHooks.headRenderer.enabled = true;
		}
		alreadySlowed = false;
	}

	private string GetCurrentRunAnim()
	{
		return "idle";
	}

	/// <summary>
	/// Starting the run clip needs zero vertical speed, so it never interrupts a jump.
	/// </summary>
	private void Running(bool start)
	{
		if (start && !isPlayingDeath && verticalSpeed == 0f)
		{
			if (skateboardLoop != null && !skateboardLoop.isPlaying)
			{
				skateboardLoop.Play();
			}
			_animation.CrossFade(GetCurrentRunAnim());
		}
		else if (!start)
		{
			_animation.Stop(GetCurrentRunAnim());
		}
	}

	private string GetCurrentStumbleAnim(bool large)
	{
		if (large)
		{
			return "largeStumble";
		}
		return "smallStumble";
	}

	/// <summary>
	/// Plays a carve on a swipe, only in third person, on the ground, not sliding and not
	/// mid-stumble. The same carve is not restarted in its first half. For example, with a 0.8 s
	/// clip, a second swipe within 0.4 s does nothing.
	/// </summary>
	private void PlayCarveAnimation(bool left)
	{
		string carveAnimation = ((!left) ? "carveRight" : "carveLeft");
		if (!jumping && sliding == 0 && !alreadySlowed && isThirdPerson)
		{
			if (_animation.IsPlaying(carveAnimation) && _animation[carveAnimation].time < _animation[carveAnimation].length * 0.5f)
			{
				return;
			}
			if (!grinding)
			{
				soundManager.PlaySoundNoSource(skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(0.9f, 1.1f), 0f);
			}
			snowboardCarveParticles.Play();
			if (isThirdPerson)
			{
				_animation.CrossFade(carveAnimation);
			}
		}
	}

	/// <summary>
	/// Returns the jump clip name and optionally plays it. With allowTrick in third person it picks
	/// a random "trick1".."trickN". Boosting suppresses playback but still returns the name.
	/// </summary>
	private string GetCurrentJumpAnim(bool playAnimation, bool allowTrick = false)
	{
		string jumpAnimation = "jump";
		if (allowTrick && isThirdPerson)
		{
			int trickNumber = UnityEngine.Random.Range(1, numTrickAnimations + 1);
			if (!isThirdPerson)
			{
				trickNumber = UnityEngine.Random.Range(1, 4);
				trickNumber = Mathf.Clamp(trickNumber, 1, numTrickAnimations + 1);
			}
			jumpAnimation = "trick" + trickNumber.ToString();
		}
		if (playAnimation && !boosting)
		{
			_animation.CrossFade(jumpAnimation);
		}
		return jumpAnimation;
	}

	/// <summary>
	/// Waits until the rider has risen above roof height minus 1.5 (compared in tenths). Then it
	/// stops the rise and sets the floor to roof height if grinding started, or back to road height
	/// if not.
	/// </summary>
	private IEnumerator TransitionToRail()
	{
		skateboardLoop.Stop();
		snowConstantParticles.Stop();
		transitioningToRail = true;
		while (Mathf.RoundToInt(myTransform.position.y * 10f) <= (GameValues.roofFloor - 1.5f) * 10f)
		{
			yield return new WaitForEndOfFrame();
		}
		transitioningToRail = false;
		verticalSpeed = 0f;
		if (grinding)
		{
			floor = GameValues.roofFloor;
		}
		else
		{
			floor = GameValues.roadYardFloor;
		}
	}

	/// <summary>
	/// After a ramp lift reaches roof height, a queued or ongoing jump turns into a trick jump with
	/// fresh upward speed. Otherwise vertical speed is flattened.
	/// </summary>
	private IEnumerator RampTakeoff()
	{
		skateboardLoop.Stop();
		while (Mathf.RoundToInt(myTransform.position.y * 10f) <= (GameValues.roofFloor - 1.5f) * 10f)
		{
			yield return new WaitForEndOfFrame();
		}
		if (queuedAction == PlayerController.Action.Jump || jumping)
		{
			StopCoroutine("StartRunningAgain");
			GetCurrentJumpAnim(true, true);
			soundManager.PlaySoundNoSource(skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(0.9f, 1.1f), 0f);
			if (!jumping)
			{
				soundManager.PlaySoundNoSource(jumpVO[UnityEngine.Random.Range(0, jumpVO.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, UnityEngine.Random.Range(0.9f, 1.1f), 0f);
			}
			verticalSpeed = Mathf.Tan(32.2f) * (startSpeed * 0.45f);
			airLoop.Play();
			snowConstantParticles.Stop();
		}
		else
		{
			verticalSpeed = 0f;
		}
	}

	/// <summary>
	/// Sets tripping for the given time, which blocks swipes and tilt input.
	/// </summary>
	private IEnumerator BlockShift(float time)
	{
		tripping = true;
		yield return new WaitForSeconds(time);
		tripping = false;
	}

	/// <summary>
	/// Knocks the rider off a rail: from a side lane to centre, or from centre outward to the side
	/// the rider is already on. It stumbles toward the last turn direction and blocks input for 0.4
	/// s.
	/// </summary>
	private void RailTrip()
	{
		if (targetShift != 0f)
		{
			targetShift = 0f;
		}
		else if (myTransform.position.x < 0f)
		{
			targetShift = -2f;
		}
		else
		{
			targetShift = 2f;
		}
		if (lastTurn == PlayerController.Action.TurnLeft)
		{
			StartCoroutine(StumbleAnimation(false, "stumbleLeft", "hitRail"));
		}
		else
		{
			StartCoroutine(StumbleAnimation(false, "stumbleRight", "hitRail"));
		}
		StartCoroutine(BlockShift(0.4f));
	}

	/// <summary>
	/// Leaving any collider returns the rider to road height and ends grinding. Only leaving a
	/// "Ramp" clears the ramp flag.
	/// </summary>
	private void OnCollisionExit(Collision hit)
	{
		if (hit.collider && hit.collider.CompareTag("Ramp"))
		{
			ramp = false;
		}
		floor = GameValues.roadYardFloor;
		grinding = false;
		if (grindLoop != null)
		{
			grindLoop.Pause();
		}
	}

	/// <summary>
	/// Keeps the rider grinding while touching a rail. Contact near rest height (within 0.1 of road
	/// height minus 1.5, in tenths) counts as hitting the rail's side and trips instead. A first
	/// contact from above starts the grind sound and clip and raises the floor to roof height.
	/// </summary>
	private void OnCollisionStay(Collision hit)
	{
		if (hit.gameObject.CompareTag("GrindRail") && !tripping)
		{
			if (transitioningToRail)
			{
				StopCoroutine("TransitionToRail");
				verticalSpeed = 0f;
				transitioningToRail = false;
			}
			if (!grinding)
			{
				if (Mathf.RoundToInt(myTransform.position.y * 10f) <= (GameValues.roadYardFloor - 1.4f) * 10f)
				{
					RailTrip();
					return;
				}
				if (grindLoop == null)
				{
					grindLoop = soundManager.PlaySoundLoopingNoSource(grindLoopSound, SoundManager.SoundType.GameSounds, false);
				}
				else if (!grindLoop.isPlaying)
				{
					grindLoop.Play();
				}
				if (isThirdPerson)
				{
					_animation.CrossFade("grind");
				}
				LoseTrail();
			}
			floor = GameValues.roofFloor;
			grinding = true;
			if (!isThirdPerson)
			{
				// In first person, the camera looks ahead and below the rider while grinding.
				myCam.myCamera.LookAt(myTransform.position + new Vector3(0f, -5f, 40f));
			}
		}
	}

	/// <summary>
	/// Shows the split against the recorded time for this checkpoint when replaying, plays
	/// feedback, and in solo games adds time. The award list defaults to 20, 15, 10, and
	/// checkpoints past its end reuse the last entry. For example, index 3 gets 10, and never less
	/// than the minimum setting (default 10).
	/// </summary>
	private IEnumerator HitCheckpoint()
	{
		if (tileGenerator.readTilesFromList)
		{
			SetSplitTime(GameState.instance.GetCheckpointTime(checkpointNum) - (Time.time - startTime) / 1.5f);
		}
		soundManager.PlaySoundNoSource(checkpointSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		gameHud.ShowCheckpointText();
		if (gameHud.soloGame)
		{
			float timeAwarded = 0f;
			List<float> listSetting = FetchSettings.GetInstance.GetListSetting(new List<float>(), "checkpointTimeAwardedArray");
			if (listSetting.Count == 0)
			{
				UtilScript.Log("Couldn't get checkpoint time awarded array");
				listSetting.Add(20f);
				listSetting.Add(15f);
				listSetting.Add(10f);
			}
			if (checkpointNum < listSetting.Count)
			{
				timeAwarded = listSetting[checkpointNum];
			}
			else
			{
				timeAwarded = listSetting[listSetting.Count - 1];
			}
			gameHud.SoloAddTime(Mathf.Max(timeAwarded, FetchSettings.GetInstance.GetSetting(10f, "checkpointTimeAwardedMinimum")));
			if (startedDeathAvalanche)
			{
				SoloCancelAvalanchDeath();
			}
		}
		checkpointNum++;
		yield break;
	}

	/// <summary>
	/// Adds the speed only if no mega coin boost is already running, so restarting this coroutine
	/// on a new coin does not stack it, and the one subtraction at the end removes it. The boost
	/// lasts MEGA_COIN_BOOST_LENGTH×1.5 from the latest pickup, 4.5 s by default.
	/// </summary>
	private IEnumerator MegaCoinRoutine()
	{
		if (!megaCoinBoost)
		{
			runSpeed += MEGA_COIN_BOOST_VALUE;
		}
		megaCoinStartTime = Time.time;
		megaCoinBoost = true;
		StopCoroutine("PushCamForward");
		StartCoroutine("PullCamBack");
		snowConstantParticles.Stop();
		boostParticles.Play();
		soundManager.PlaySoundNoSource(speedBoostSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		yield return new WaitForSeconds(speedBoostSound.length * 1.5f);
		if (boostLoop == null)
		{
			boostLoop = soundManager.PlaySoundLoopingNoSource(boostLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		boostLoop.Play();
		while (Time.time < megaCoinStartTime + MEGA_COIN_BOOST_LENGTH * 1.5f)
		{
			yield return new WaitForEndOfFrame();
		}
		boostLoop.Stop();
		boostParticles.Stop();
		if (!inGameBoost)
		{
			StartCoroutine("PushCamForward");
			snowConstantParticles.Play();
		}
		runSpeed -= MEGA_COIN_BOOST_VALUE;
		megaCoinBoost = false;
	}

	/// <summary>
	/// Eases the boost camera offset from 0 to 1 in steps of 1/40 every 0.025 s, about one second
	/// in all. PushCamForward does the reverse.
	/// </summary>
	private IEnumerator PullCamBack()
	{
		while (boostCamDistance < 1f)
		{
			boostCamDistance += 1f / 40f;
			yield return new WaitForSeconds(0.025f);
		}
		boostCamDistance = 1f;
	}

	private IEnumerator PushCamForward()
	{
		while (boostCamDistance > 0f)
		{
			boostCamDistance -= 1f / 40f;
			yield return new WaitForSeconds(0.025f);
		}
		boostCamDistance = 0f;
	}

	/// <summary>
	/// A mega coin hides its renderer and restarts MegaCoinRoutine, so its timer counts from the
	/// latest coin.
	/// </summary>
	private void OnTriggerEnter(Collider hit)
	{
		if (hit.CompareTag("Checkpoint"))
		{
			StartCoroutine("HitCheckpoint");
		}
		if (hit.CompareTag("MegaCoin"))
		{
			soundManager.PlaySoundNoSource(megaCoinSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
			megaCoinParticles.Play();
			hit.GetComponent<Renderer>().enabled = false;
			StopCoroutine("MegaCoinRoutine");
			StartCoroutine("MegaCoinRoutine");
			boostCount++;
		}
	}

	/// <summary>
	/// Handles physical hits. Once dead, or in the death animation, everything is ignored, and
	/// while dying only "StumbleCar" is handled. Ramps, pickups and the finish line come first,
	/// then obstacles, which are skipped once the finish has set isPlayingDeath.
	/// </summary>
	private void OnCollisionEnter(Collision hit)
	{
		Tile tile = tileGenerator.currentTile;
		GameObject hitObject = hit.gameObject;
		if (isPlayingDeath || dead || (dying && !hitObject.CompareTag("StumbleCar")))
		{
			return;
		}
		// Touching a tunnel top at height 1.2 or more gives a small upward push.
		if (hitObject.CompareTag("SnowTunnelTop") && Mathf.RoundToInt(myTransform.position.y * 10f) >= 12)
		{
			verticalSpeed = 2f;
		}
		// A rail start lifts the rider at half run speed and starts TransitionToRail, unless
		// already jumping.
		if (hitObject.CompareTag("GrindStart") && !jumping)
		{
			verticalSpeed = runSpeed * 0.5f;
			grounded = false;
			LoseTrail();
			StartCoroutine("TransitionToRail");
		}
		// Ends the race and records raceTime. When replaying, the rival's latest time (or player
		// one's score if none) decides the clip: victory if the rival took longer, otherwise
		// defeat. The wait is max(game over sound, end clip)×1.5 + 0.25, which GameOverTimeOut
		// then scales again.
		if (hitObject.CompareTag("FinishLine"))
		{
			isPlayingDeath = true;
			pauseShift = true;
			dying = true;
			raceTime = (Time.time - startTime) / 1.5f;
			string endAnimation = "finish";
			if (tileGenerator.readTilesFromList)
			{
				float rivalTime = 0f;
				Player rival = ((GameState.instance.GetTurn() == 0) ? Player.Two : Player.One);
				List<float> runTimes = GameState.instance.GetRunTimes(rival);
				if (runTimes.Count > 0)
				{
					rivalTime = runTimes[runTimes.Count - 1];
				}
				else
				{
					rivalTime = gameHud.gameOverScript.playerOneScore;
				}
				if (rivalTime > raceTime)
				{
					endAnimation = "victory";
				}
				else
				{
					endAnimation = "defeat";
				}
			}
			StartCoroutine(GameOverTimeOut(Mathf.Max(gameOverSound.length, _animation[endAnimation].length) * 1.5f + 0.25f, endAnimation, true));
		}
		// A ramp sets upward speed from runSpeed, queues a jump if not already jumping, and hands
		// over to RampTakeoff.
		if (hitObject.CompareTag("Ramp"))
		{
			verticalSpeed = Mathf.Tan(32.2f) * (runSpeed * 0.4f);
			if (!jumping)
			{
				StartCoroutine(QueueAction(PlayerController.Action.Jump));
			}
			LoseTrail();
			StartCoroutine(RampTakeoff());
		}
		else if (hitObject.CompareTag("Powerup"))
		{
			PowerupControl powerup = hitObject.GetComponent<PowerupControl>();
			// Bucket and wad pickups add buckValues[1] and buckValues[0] to this run and to the
			// saved all-time total. A free spin adds one spin to the inventory.
			if (powerup.powerupType == PowerupManager.PowerupType.BucketOCash)
			{
				powerup.RemoveFromScene(tileGenerator.currentTile);
				bucksCollected += buckValues[1];
				soundManager.PlaySoundNoSource(bucketOfBucksSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
				KeychainPrefs.SetInt("totalBucksCollected", KeychainPrefs.GetInt("totalBucksCollected", 0) + buckValues[1]);
				StartCoroutine(PlayParticlesFollowingStreaker(powerup.particleOnActivate, powerup.gameObject.transform, powerup.activatedParticleOffset, powerup.particlesFollowJump));
			}
			else if (powerup.powerupType == PowerupManager.PowerupType.WadOCash)
			{
				powerup.RemoveFromScene(tileGenerator.currentTile);
				bucksCollected += buckValues[0];
				soundManager.PlaySoundNoSource(bucksSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
				KeychainPrefs.SetInt("totalBucksCollected", KeychainPrefs.GetInt("totalBucksCollected", 0) + buckValues[0]);
				StartCoroutine(PlayParticlesFollowingStreaker(powerup.particleOnActivate, powerup.gameObject.transform, powerup.activatedParticleOffset, powerup.particlesFollowJump));
			}
			else if (powerup.powerupType == PowerupManager.PowerupType.FreeSpin)
			{
				powerup.RemoveFromScene(tileGenerator.currentTile);
				spinsCollected++;
				soundManager.PlaySoundNoSource(freeSpinSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Spins, 1, InventoryManager.TransactionType.Earned);
				KeychainPrefs.SetInt("totalSpinsCollected", KeychainPrefs.GetInt("totalSpinsCollected", 0) + 1);
				StartCoroutine(PlayParticlesFollowingStreaker(powerup.particleOnActivate, powerup.gameObject.transform, powerup.activatedParticleOffset, powerup.particlesFollowJump));
			}
		}
		else if (hitObject.CompareTag("MysteryBox"))
		{
			soundManager.PlaySoundFromResources("Sounds/Game/SndGame_MysteryBox", SoundManager.SoundType.GameSounds);
			gameHud.DoMysteryBox();
		}
		if (isPlayingDeath)
		{
			return;
		}
		// Moveable and barricade hits count as large, except on StumbleCenter tiles where they are
		// small. The stat label comes from the parent's name, and a parent name containing none of
		// Rock, Orange or Log causes no stumble.
		if (hitObject.CompareTag("Moveable") || hitObject.CompareTag("Barricade"))
		{
			lastHit = hit.transform;
			if (tile.currentType != Tile.TileType.StumbleCenter)
			{
				if (hitObject.transform.parent.name.Contains("Rock"))
				{
					StartCoroutine(StumbleAnimation(true, string.Empty, "Rock"));
				}
				else if (hitObject.transform.parent.name.Contains("Orange"))
				{
					StartCoroutine(StumbleAnimation(true, string.Empty, "OrangeFence"));
				}
				else if (hitObject.transform.parent.name.Contains("Log"))
				{
					StartCoroutine(StumbleAnimation(true, string.Empty, "Log"));
				}
			}
			else if (hitObject.transform.parent.name.Contains("Rock"))
			{
				StartCoroutine(StumbleAnimation(false, string.Empty, "Rock"));
			}
			else if (hitObject.transform.parent.name.Contains("Orange"))
			{
				StartCoroutine(StumbleAnimation(false, string.Empty, "OrangeFence"));
			}
			else if (hitObject.transform.parent.name.Contains("Log"))
			{
				StartCoroutine(StumbleAnimation(false, string.Empty, "Log"));
			}
			if (hitObject.CompareTag("Barricade"))
			{
				// A fence sound plays, picked 50/50, only if neither fence clip is already
				// playing.
				if (!soundManager.IsPlaying(fenceImpact[0]) && !soundManager.IsPlaying(fenceImpact[1]))
				{
					float value = UnityEngine.Random.value;
					if (value < 0.5f)
					{
						soundManager.PlaySoundNoSource(fenceImpact[0], soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
					}
					else
					{
						soundManager.PlaySoundNoSource(fenceImpact[1], soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
					}
				}
			}
		}
		if (hitObject.CompareTag("StumbleBox") || hitObject.CompareTag("Tree") || hitObject.CompareTag("Snow") || hitObject.CompareTag("Ice") || hitObject.CompareTag("Slalom"))
		{
			// While sliding on a tile that has a slide collider, the obstacle's collider is
			// switched off and the hit ignored.
			if (tile.slideCollider != null && sliding > 0)
			{
				hit.collider.enabled = false;
				return;
			}
			if (hitObject.CompareTag("StumbleBox") || hitObject.CompareTag("Slalom"))
			{
				if (hitObject.CompareTag("Slalom"))
				{
					StartCoroutine(StumbleAnimation(false, string.Empty, "Slalom"));
				}
				else if (tile.currentType == Tile.TileType.StumbleSide)
				{
					if (hitObject.transform.parent.name.Contains("Rock"))
					{
						StartCoroutine(StumbleAnimation(false, string.Empty, "Rock"));
					}
					else if (hitObject.transform.parent.name.Contains("Orange"))
					{
						StartCoroutine(StumbleAnimation(false, string.Empty, "OrangeFence"));
					}
					else if (hitObject.transform.parent.name.Contains("Log"))
					{
						StartCoroutine(StumbleAnimation(false, string.Empty, "Log"));
					}
				}
				else if (hitObject.transform.parent.name.Contains("Rock"))
				{
					StartCoroutine(StumbleAnimation(true, string.Empty, "Rock"));
				}
				else if (hitObject.transform.parent.name.Contains("Orange"))
				{
					StartCoroutine(StumbleAnimation(true, string.Empty, "OrangeFence"));
				}
				else if (hitObject.transform.parent.name.Contains("Log"))
				{
					StartCoroutine(StumbleAnimation(true, string.Empty, "Log"));
				}
				// A cardboard sound plays, picked by thirds, only if none of the three is already
				// playing.
				if (!soundManager.IsPlaying(cardboard1) && !soundManager.IsPlaying(cardboard2) && !soundManager.IsPlaying(cardboard3))
				{
					float value = UnityEngine.Random.value;
					if (value < 0.33f)
					{
						soundManager.PlaySoundNoSource(cardboard1, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
					}
					else if (value < 0.67f)
					{
						soundManager.PlaySoundNoSource(cardboard2, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
					}
					else
					{
						soundManager.PlaySoundNoSource(cardboard3, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
					}
				}
			}
			else if (hitObject.CompareTag("Tree"))
			{
				StartCoroutine(StumbleAnimation(true, string.Empty, "Tree"));
				soundManager.PlaySoundNoSource(treeHitSounds[UnityEngine.Random.Range(0, treeHitSounds.Length)], soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
			}
			else if (hitObject.CompareTag("Ice"))
			{
				StartCoroutine(StumbleAnimation(true, string.Empty, "Ice"));
				soundManager.PlaySoundNoSource(iceHitSounds[UnityEngine.Random.Range(0, iceHitSounds.Length)], soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
			}
			else if (hitObject.CompareTag("Snow"))
			{
				StartCoroutine(StumbleAnimation(false, string.Empty, "Snowman"));
				soundManager.PlaySoundNoSource(snowHitSounds[UnityEngine.Random.Range(0, snowHitSounds.Length)], soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
			}
			else
			{
				StartCoroutine(StumbleAnimation(false, string.Empty, "Unknown"));
			}
		}
	}

	private IEnumerator RampDisable()
	{
		yield return new WaitForSeconds(0.8f);
	}

	/// <summary>
	/// Puts the rider back at the saved tutorial position facing +z. It reads and discards one
	/// input event so a stale swipe does not act, and restarts GradualShift. TutorialDelay clears
	/// the death state 0.2 s later.
	/// </summary>
	public void TutorialReset()
	{
		tutorialFails++;
		pauseHandler.ResetCountdownText();
		verticalSpeed = 0f;
		ringCollector.currRings = 0f;
		queuedAction = PlayerController.Action.None;
		HideParticles();
		ResetLoopingSounds();
		modelOffset.localPosition = Vector3.zero;
		pauseShift = false;
		targetShift = 0f;
		inputHandler.GetInputEvent();
		_animation.Stop();
		Running(true);
		tileGenerator.startGame = true;
		myTransform.position = lastTutorialPosition;
		moveDirection = new Vector3(0f, 0f, 1f);
		myCam.transform.rotation = Quaternion.identity;
		StopCoroutine("GradualShift");
		StartCoroutine("GradualShift");
		StartCoroutine(TutorialDelay());
	}

	/// <summary>
	/// After the delay it clears death flags, sets runSpeed to 12.8, and sets runDistance to
	/// startDistance so Distance reads 0 again.
	/// </summary>
	private IEnumerator TutorialDelay()
	{
		yield return new WaitForSeconds(0.2f);
		runSpeed = 12.8f;
		dead = false;
		dying = false;
		isPlayingDeath = false;
		tripping = false;
		alreadySlowed = false;
		targetShift = 0f;
		runDistance = startDistance;
		sliding = 0;
		Running(true);
		soundManager.SkipToMusicLoop();
		targetShift = 0f;
		queuedAction = PlayerController.Action.None;
		StartCoroutine(gameHud.TutorialText());
	}

	/// <summary>
	/// Runs once per run: dead stays true until Init. Stopping all coroutines also ends
	/// GradualShift and any pending QueueAction, so the queue counter is zeroed here to match.
	/// </summary>
	public void GameOver(bool showRezPanel = true)
	{
		if (dead)
		{
			return;
		}
		shadowing = false;
		boosting = false;
		vacuuming = false;
		tricycling = false;
		mowing = false;
		skateboarding = false;
		pogoing = false;
		anyPowerUpActive = false;
		boostFlames.emit = false;
		isPlayingDeath = false;
		dead = true;
		pauseShift = false;
		jumping = false;
		StopAllCoroutines();
		numActionsQueued = 0;
		modelOffset.transform.localPosition = Vector3.zero;
		myCam.StopShaking();
		GameOverForReals();
	}

	public int GetDistance()
	{
		return (int)Distance;
	}

	/// <summary>
	/// Reports each coin level reached, once. It walks the bucket list, stops at the first level
	/// above the player's bucket, and for each level not yet marked under "HitCoinBucket"+level
	/// logs an event and sets the mark.
	/// </summary>
	public void CheckForNewLevelEvent()
	{
		int lifeCoins = KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY);
		int numericRangeBottom = StatsTracking.ToNumericRangeBottom(lifeCoins, StatsTracking.coinLevelBuckets);
		string minutesBucketAndStopPlaying = StatsTracking.GetInstance.GetMinutesBucketAndStopPlaying();
		string keyUser = "HitCoinBucket";
		foreach (int coinLevel in StatsTracking.coinLevelBuckets)
		{
			if (coinLevel > numericRangeBottom)
			{
				break;
			}
			if (KeychainPrefs.GetInt(keyUser + coinLevel) != 1)
			{
				UtilScript.Log("Reached next gem range, report stat: " + coinLevel);
				KeychainPrefs.SetInt(keyUser + coinLevel, 1);
				StatsTracking.logEvent("Coin Level: " + coinLevel, "Total Time", minutesBucketAndStopPlaying);
			}
		}
	}

	/// <summary>
	/// Final end-of-run work. It parks powerup particles on the rider and removes the ghost line. A
	/// replay resets the tile list; otherwise this run's timing and stumble samples go to
	/// GameState. It then saves distances, updates the HUD, and logs run stats.
	/// </summary>
	public void GameOverForReals()
	{
		if (!InventoryManager.instance.IsNoAdsPurchased())
		{
			BrinerexAdsManager.Instance.ShowBanner();
		}
		for (int i = 0; i < 2; i++)
		{
			magnetParticles[i].Stop();
			magnetParticles[i].transform.parent = myTransform;
		}
		shieldParticles.transform.parent = myTransform;
		myCam.myCamera.GetComponent<Camera>().enabled = false;
		Profile.EndProfile("GhostLine StartLine");
		Profile.PrintResults();
		if (ghostLineObj != null)
		{
			UnityEngine.Object.Destroy(ghostLineObj.gameObject);
			ghostLineObj = null;
		}
		ghostCam.enabled = false;
		ghostCam.gameObject.SetActive(false);
		realGameOver = true;
		// A run counts as player one's only when it was not a replay of a recorded tile list.
		isPlayerOne = !tileGenerator.readTilesFromList;
		if (tileGenerator.readTilesFromList)
		{
			tileGenerator.ResetTileList();
		}
		else
		{
			GameState.instance.StorePlayerData(playerData);
			GameState.instance.StorePlayerStumbleData(playerStumbleData);
		}
		tileGenerator.ResetTileMap();
		KeychainPrefs.SetInt("totalDistance", totalDist + (int)Distance);
		KeychainPrefs.SetInt("runDistance", (int)Distance);
		List<int> achievementsCompleted = new List<int>();
		SetDistance();
		Tile tile = tileGenerator.currentTile;
		PowerupManager.instance.ToggleAllParticles(false);
		GemParticleManager.instance.Reset();
		gameHud.ScoreSet();
		gameHud.GameOver(achievementsCompleted);
		if (lastHit)
		{
			lastHit.name = tile.name;
		}
		else
		{
			lastHit = tile.transform;
		}
		if (soundManager.GetMusicOn() && soundManager.GetMusicVol() > 0f)
		{
			soundManager.PlaySoundLoopingNoSource(gameHud.menuLoop, SoundManager.SoundType.Music, true);
		}
		// Average speed is the lastRunDist field loaded in Init divided by raceTime. For example,
		// 1500 over 100 gives 15, and the level value divides that again by 2.237, giving about
		// 6.7.
		int averageSpeed = (int)(lastRunDist / raceTime);
		float averageSpeedLevel = lastRunDist / raceTime / 2.237f;
		if (BSUserManager.Instance != null && BSUserManager.Instance.LoggedIn)
		{
			BSUserManager.Instance.RecordRating(averageSpeed);
		}
		StatsTracking.LogSingleRunStats(stumbleCount, boostCount, powerupCount, averageSpeed, averageSpeedLevel, usingTiltControls, !isThirdPerson, currBoard, currStreaker);
		stumbleCount = 0;
		boostCount = 0;
	}

	/// <summary>
	/// Saves the last-run distance. With network time, the daily totals are written when a daily
	/// timer exists, and zeroed along with the daily prompt flags when none exists.
	/// </summary>
	private void SetDistance()
	{
		KeychainPrefs.SetInt("lastrundistance", (int)Distance);
		// Without network time the daily totals are not saved.
		DateTime dateTime = FetchTime.GetInstance().GetNtpTime();
		if (dateTime != DateTime.MinValue)
		{
			if (KeychainPrefs.HasKey("bucksTimer"))
			{
				KeychainPrefs.SetFloat("dailyRuns", DailyDistanceBux);
				KeychainPrefs.SetFloat("dailyRunsSpins", DailyDistanceSpins);
				KeychainPrefs.SetFloat("dailyRunsTotal", DailyDistanceTotal);
			}
			else
			{
				DailyDistanceTotal = 0f;
				KeychainPrefs.SetFloat("dailyRuns", 0f);
				KeychainPrefs.SetFloat("dailyRunsSpins", 0f);
				KeychainPrefs.SetInt("hasSeenDailyForceToSpin", 0);
				KeychainPrefs.SetInt("hasSeenDailyForceToStore", 0);
			}
		}
		else
		{
			UtilScript.Log("NTP Server unavailable, not incrementing distance.");
		}
	}

	/// <summary>
	/// Loads or restarts the daily totals from network time. More than 24 hours after the stored
	/// timer, the totals reset, the timer moves to now and the daily reward is flagged. For
	/// example, 25 hours later it resets and 23 hours later it loads the saved totals. With no
	/// timer yet, one is started.
	/// </summary>
	private void GetDailyDistance()
	{
		DateTime ntpTime = FetchTime.GetInstance().GetNtpTime();
		if (ntpTime != DateTime.MinValue)
		{
			connectedToNTP = true;
			if (KeychainPrefs.HasKey("bucksTimer"))
			{
				string bucksTimer = KeychainPrefs.GetString("bucksTimer");
				TimeSpan oneDay = new TimeSpan(24, 0, 0);
				if (ntpTime.CompareTo(DateTime.Parse(bucksTimer).Add(oneDay)) > 0)
				{
					KeychainPrefs.SetInt("dailyReward", 1);
					KeychainPrefs.SetString("bucksTimer", ntpTime.ToString());
					KeychainPrefs.SetFloat("dailyRuns", 0f);
					KeychainPrefs.SetFloat("dailyRunsSpins", 0f);
					DailyDistanceBux = 0f;
					DailyDistanceSpins = 0f;
					DailyDistanceTotal = 0f;
					KeychainPrefs.SetInt("currentBucksMilestone", 0);
				}
				else
				{
					DailyDistanceBux = KeychainPrefs.GetFloat("dailyRuns");
					DailyDistanceSpins = KeychainPrefs.GetFloat("dailyRunsSpins");
					DailyDistanceTotal = KeychainPrefs.GetFloat("dailyRunsTotal");
				}
			}
			else
			{
				KeychainPrefs.SetString("bucksTimer", ntpTime.ToString());
				KeychainPrefs.SetInt("dailyReward", 1);
				DailyDistanceBux = 0f;
				DailyDistanceSpins = 0f;
				DailyDistanceTotal = 0f;
				KeychainPrefs.SetInt("currentBucksMilestone", 0);
			}
		}
		else
		{
			connectedToNTP = false;
			UtilScript.Log("NTP Server unavailable, not grabbing distance.");
		}
	}

	/// <summary>
	/// Stops boosts, shields, top speed and magnet effects before the end clip. It sets dying last,
	/// which stops FixedUpdate and input from then on.
	/// </summary>
	private void GameOverCleanupBeforeAnimation(bool disableShadow)
	{
		StopCoroutine("Slide");
		sliding = 0;
		blobShadowProjector.GetComponent<Renderer>().enabled = !disableShadow;
		boostParticles.Stop();
		boostCamDistance = 0f;
		boostSpeedGlow.ToggleGlow(false);
		if (remainingShields > 0)
		{
			remainingShields = 0;
			TurnOffShield();
		}
		StopTopSpeed();
		speedBoostParticles.Stop();
		foreach (ParticleSystem particleSystem in magnetParticles)
		{
			particleSystem.Stop();
		}
		boltBusterParticles.Stop();
		dying = true;
	}

	/// <summary>
	/// Plays the end sequence and then ends the run. The given length is scaled by 1.7 for "finish"
	/// and 1.2 otherwise, so SoloDeath's 7 s becomes 8.4 s. The trail is released at the halfway
	/// point, and GameOver is called at the end.
	/// </summary>
	public IEnumerator GameOverTimeOut(float length, string endAnimation, bool disableShadow = false)
	{
		Running(false);
		if (airLoop != null)
		{
			airLoop.Stop();
		}
		if (myTransform.position.y > GameValues.roadYardFloor - 1.5f)
		{
			StartNewTrail();
		}
		if (gameHud.soloGame && myTransform.position.y > GameValues.roadYardFloor - 1.5f)
		{
			LoseTrail();
		}
		if (endAnimation == "finish")
		{
			length *= 1.7f;
		}
		else
		{
			length *= 1.2f;
		}
		GameOverCleanupBeforeAnimation(disableShadow);
		StartCoroutine(PlayEndSounds(endAnimation));
		playerModelHooks.headRenderer.enabled = true;
		if (!gameHud.soloGame)
		{
			myCam.FinishLineCameraFinish();
		}
		floor = GameValues.roadYardFloor;
		float startEndAnimationDistance = myTransform.position.z;
		float endGameHeight = myTransform.position.y;
		Vector3 temp = Vector3.zero;
		// Outside solo games, the rider glides 5 units forward with LoopingUpdate while its height
		// lerps from where it was down to floor minus 1.4.
		if (!gameHud.soloGame)
		{
			while (myTransform.position.z < startEndAnimationDistance + 5f)
			{
				LoopingUpdate();
				temp = myTransform.position;
				temp.y = Mathf.Lerp(endGameHeight, GetCurrentFloor() - 1.4f, (myTransform.position.z - startEndAnimationDistance) / 5f);
				myTransform.position = temp;
				yield return new WaitForEndOfFrame();
			}
		}
		_animation.CrossFade(endAnimation);
		yield return new WaitForSeconds(length * 0.5f);
		if (trailObject != null)
		{
			trailObject.parent = null;
		}
		yield return new WaitForSeconds(length * 0.5f);
		pauseShift = false;
		LoseTrail();
		GameOver();
		gameHud.soloGame = false;
	}

	/// <summary>
	/// Plays the end-of-run sound, waits for it, then plays the outcome stinger. The win or loss is
	/// chosen from the clip name, and won or lost is set for other code to read.
	/// </summary>
	private IEnumerator PlayEndSounds(string endAnimation)
	{
		ResetLoopingSounds();
		soundManager.PlaySoundNoSource(endRunSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music, 1f, 0f);
		yield return new WaitForSeconds(endRunSound.length * 1.5f + 0.5f);
		soundManager.PauseMusic();
		if (endAnimation.Contains("defeat"))
		{
			lost = true;
			soundManager.PlaySoundNoSource(groanVO, soundManager.GetSoundVol(), SoundManager.SoundType.VO, 1f, 0f);
			soundManager.PlaySoundNoSource(loseRoundSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music, 1f, 0f);
		}
		else if (endAnimation.Contains("victory"))
		{
			won = true;
			soundManager.PlaySoundNoSource(cheerVO, soundManager.GetSoundVol(), SoundManager.SoundType.VO, 1f, 0f);
			soundManager.PlaySoundNoSource(winRoundSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music, 1f, 0f);
		}
		else
		{
			soundManager.PlaySoundNoSource(gameOverSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music, 1f, 0f);
		}
		yield return new WaitForSeconds(3.8f);
		if (endAnimation.Contains("defeat"))
		{
			soundManager.PlaySoundNoSource(endFallSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		}
	}

	private IEnumerator PlaySoundDelayed(AudioClip sound, float timeToWait, SoundManager.SoundType soundType)
	{
		yield return new WaitForSeconds(timeToWait);
		soundManager.PlaySoundNoSource(sound, soundManager.GetSoundVol(), soundType, 1f, 0f);
	}

	/// <summary>
	/// Whether the rider is right of the tile centre for the current heading. It compares z when
	/// heading along ±x and x otherwise. Any heading that is not exactly +x, -x or +z falls to the
	/// last branch.
	/// </summary>
	private bool OnRightSide()
	{
		bool onRightSide = false;
		if (moveDirection.x == 1f)
		{
			onRightSide = myTransform.position.z < tileGenerator.currentTileCenter.z;
		}
		else if (moveDirection.x == -1f)
		{
			onRightSide = myTransform.position.z > tileGenerator.currentTileCenter.z;
		}
		else if (moveDirection.z == 1f)
		{
			onRightSide = myTransform.position.x > tileGenerator.currentTileCenter.x;
		}
		else
		{
			onRightSide = myTransform.position.x < tileGenerator.currentTileCenter.x;
		}
		return onRightSide;
	}

	/// <summary>
	/// Stops and forgets the skateboard, air and grind sources so later code creates new ones. The
	/// magnet, boost and shield sources are kept.
	/// </summary>
	private void ResetLoopingSounds()
	{
		if (skateboardLoop)
		{
			skateboardLoop.Stop();
		}
		skateboardLoop = null;
		if (airLoop)
		{
			airLoop.Stop();
		}
		airLoop = null;
		if (grindLoop)
		{
			grindLoop.Stop();
		}
		grindLoop = null;
	}

	/// <summary>
	/// Pauses each looping source that is playing and records which ones were paused, so
	/// ResumeLoopingSounds restarts only those.
	/// </summary>
	public void PauseLoopingSounds()
	{
		if (skateboardLoop && skateboardLoop.isPlaying)
		{
			skateboardLoop.Pause();
			skateboardLoopPaused = true;
		}
		else
		{
			skateboardLoopPaused = false;
		}
		if (airLoop && airLoop.isPlaying)
		{
			airLoop.Pause();
			airLoopPaused = true;
		}
		else
		{
			airLoopPaused = false;
		}
		if (grindLoop && grindLoop.isPlaying)
		{
			grindLoop.Pause();
			grindLoopPaused = true;
		}
		else
		{
			grindLoopPaused = false;
		}
		if (magnetLoop && magnetLoop.isPlaying)
		{
			magnetLoop.Pause();
			magnetLoopPaused = true;
		}
		else
		{
			magnetLoopPaused = false;
		}
		if (boostLoop && boostLoop.isPlaying)
		{
			boostLoop.Pause();
			boostLoopPaused = true;
		}
		else
		{
			boostLoopPaused = false;
		}
		if (shieldLoop && shieldLoop.isPlaying)
		{
			shieldLoop.Pause();
			shieldLoopPaused = true;
		}
		else
		{
			shieldLoopPaused = false;
		}
	}

	public void ResumeLoopingSounds()
	{
		if (skateboardLoopPaused)
		{
			skateboardLoop.Play();
		}
		if (airLoopPaused)
		{
			airLoop.Play();
		}
		if (grindLoopPaused)
		{
			grindLoop.Play();
		}
		if (magnetLoopPaused)
		{
			magnetLoop.Play();
		}
		if (boostLoopPaused)
		{
			boostLoop.Play();
		}
		if (shieldLoopPaused)
		{
			shieldLoop.Play();
		}
	}

	private IEnumerator HideParticleEmitters()
	{
		yield break;
	}

	public void HideParticles()
	{
		StartCoroutine(HideParticleEmitters());
		dustParticle.gameObject.SetActive(false);
		starParticle.gameObject.SetActive(false);
		leaveParticle.gameObject.SetActive(false);
		coinParticle.gameObject.SetActive(false);
		waterParticle.gameObject.SetActive(false);
		woodParticle.gameObject.SetActive(false);
		runSmoke.gameObject.SetActive(false);
		envelopeParticle.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the system, waits its configured start delay itself (setting the system's own delay to
	/// 0), plays it for one duration, then hides it.
	/// </summary>
	private IEnumerator PlayParticleAndDie(ParticleSystem pSystem)
	{
		float delay = pSystem.startDelay;
		pSystem.startDelay = 0f;
		pSystem.gameObject.SetActive(true);
		yield return new WaitForSeconds(delay);
		pSystem.Play();
		yield return new WaitForSeconds(pSystem.main.duration);
		pSystem.gameObject.SetActive(false);
	}

	/// <summary>
	/// Emits a fixed burst and checks every 0.2 s until the system stops, then hides it.
	/// </summary>
	public IEnumerator PlayParticleAndDie(ParticleSystem pSystem, int emitCount)
	{
		pSystem.gameObject.SetActive(true);
		pSystem.Emit(emitCount);
		while (pSystem.isPlaying)
		{
			yield return new WaitForSeconds(0.2f);
		}
		pSystem.gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks a random index different from notThisOne by drawing again until it differs. For
	/// example, with length 3 and notThisOne 1 it returns 0 or 2. A single-entry list always
	/// returns 0.
	/// </summary>
	public int GetRandomVO(int arrayLength, int notThisOne)
	{
		if (arrayLength == 1)
		{
			return 0;
		}
		int index = UnityEngine.Random.Range(0, arrayLength);
		while (index == notThisOne)
		{
			index = UnityEngine.Random.Range(0, arrayLength);
		}
		return index;
	}

	/// <summary>
	/// Adds one step of speed. Below the cap the gain is 0.2×(startSpeed/runSpeed)². For example,
	/// start 15 and run 20 give 0.2×0.5625 = 0.1125. Above the cap it is a flat 0.005, and
	/// top-speed effects start once.
	/// </summary>
	public void IncreaseSpeed()
	{
		float speedGain = 0f;
		if (runSpeed > RUN_SPEED_CAP)
		{
			speedGain = 0.005f;
			if (!atTopSpeed)
			{
				HitTopSpeed();
			}
		}
		else
		{
			speedGain = RUN_SPEED_INCREASE * Mathf.Pow(startSpeed / runSpeed, 2f);
		}
		if (ghostLineObj != null)
		{
			// Rubber band: with the ghost more than 25 units ahead (the default setting of 100 ×
			// 0.25), the gain is multiplied by 1.5.
			if (ghostLineObj.position.z - myTransform.position.z > DISTANCE_TO_RUBBER_BAND)
			{
				speedGain *= RUBBER_BAND_INCREASE;
			}
		}
		if (boltBoost)
		{
			speedGain *= POWERUP_BOLT_BOOST_VALUE;
		}
		runSpeed += speedGain;
		if (runSpeed > topSpeed)
		{
			topSpeed = runSpeed;
		}
		// Solo games add health of at least 0.5 per step. For example, a gain of 0.1125 × 10 gives
		// 1.125.
		if (gameHud.soloGame)
		{
			gameHud.SoloAddHealth(Mathf.Max(0.5f, speedGain * SOLO_HEALTH_PER_BOLT_MOD));
		}
	}

	/// <summary>
	/// Reads every tunable from remote settings, each with the fallback given as the first
	/// argument. The magnet and in-game boost lengths are multiplied by 1.5, and the rubber-band
	/// distance by 0.25, as they are read.
	/// </summary>
	private void GetGameSettings()
	{
		FetchSettings settings = FetchSettings.GetInstance;
		startSpeed = settings.GetSetting(15f, "startSpeed");
		MIN_TRACK_LENGTH = settings.GetSetting(1200f, "minTrackLength");
		MAX_TRACK_LENGTH = settings.GetSetting(2200f, "maxTrackLength");
		TRACK_LENGTH_INCREMENT = settings.GetSetting(100f, "trackLengthIncrement");
		LARGE_STUMBLE_SPEED_REDUCTION = settings.GetSetting(0.5f, "largeStumbleVal");
		SMALL_STUMBLE_SPEED_REDUCTION = settings.GetSetting(0.25f, "smallStumbleVal");
		STUMBLE_FORMULA_EXPONENT = settings.GetSetting(4f, "stumbleFormulaExponent");
		RUN_SPEED_INCREASE = settings.GetSetting(0.2f, "runSpeedIncrease");
		RUN_SPEED_CAP = settings.GetSetting(30.2f, "runSpeedCap");
		RUBBER_BAND_INCREASE = settings.GetSetting(1.5f, "rubberBandIncrease");
		DISTANCE_TO_RUBBER_BAND = settings.GetSetting(100f, "rubberBandDistance") * 0.25f;
		MEGA_COIN_BOOST_VALUE = settings.GetSetting(2.5f, "megaCoinBoostVal");
		MEGA_COIN_BOOST_LENGTH = settings.GetSetting(3f, "megaCoinBoostTime");
		MEGA_COIN_STUMBLE_REDUCTION = settings.GetSetting(0.5f, "megaCoinStumbleReduction");
		POWERUP_MAGNET_LENGTH = settings.GetSetting(10f, "powerupMagnetLength") * 1.5f;
		POWERUP_START_BOOST = settings.GetSetting(5f, "powerupStartBoostValue");
		POWERUP_INGAME_BOOST_LENGTH = settings.GetSetting(5f, "powerupIngameBoostLength") * 1.5f;
		POWERUP_INGAME_BOOST_VALUE = settings.GetSetting(5f, "powerupIngameBoostValue");
		POWERUP_BOLT_BOOST_VALUE = settings.GetSetting(1.25f, "powerupBoltBoostValue");
		SOLO_BIG_STUMBLE = settings.GetSetting(60f, "soloBigStumble");
		SOLO_SMALL_STUMBLE = settings.GetSetting(35f, "soloSmallStumble");
		SOLO_HEALTH_PER_BOLT_MOD = settings.GetSetting(10f, "soloHealthPerBoltMod");
	}

	private bool IsPlayingTumble()
	{
		for (int i = 1; i <= numTumbleAnimations; i++)
		{
			if (_animation.IsPlaying("tumble" + i.ToString()))
			{
				return true;
			}
		}
		return false;
	}

	private void HitTopSpeed()
	{
		atTopSpeed = true;
		topSpeedParticles.Play();
	}

	private void StopTopSpeed()
	{
		atTopSpeed = false;
		topSpeedParticles.Stop();
	}

	/// <summary>
	/// Sets up powerups at the start of a run: it stops leftover effects, applies the bolt boost
	/// choice to the bolt texture and ring sounds, turns on shields if any are owned, and applies
	/// the start boost if chosen.
	/// </summary>
	public void SetPowerups()
	{
		boltBusterParticles.Stop();
		foreach (ParticleSystem particleSystem in magnetParticles)
		{
			particleSystem.Stop();
		}
		speedBoostParticles.Stop();
		megaBoostParticles.Stop();
		shieldParticles.Stop();
		boltBoost = gameHud.CheckBoltBoost();
		gameHud.boltMaterial.mainTexture = ((!boltBoost) ? gameHud.regularBoltTexture : gameHud.uberBoltTexture);
		AudioClip clip = ((!boltBoost) ? regularBoltSound : uberBoltSound);
		foreach (AudioSource ringAudioSource in soundManager.ringAudioSources)
		{
			ringAudioSource.clip = clip;
		}
		remainingShields = gameHud.GetNumShields();
		if (remainingShields > 0)
		{
			TurnOnShield();
		}
		if (gameHud.CheckStartBoost())
		{
			UseStartGameBoost();
		}
	}

	/// <summary>
	/// Plays the shield-on sound, then starts or restarts the shield loop once that sound's length
	/// ×1.5 has passed.
	/// </summary>
	private IEnumerator PlayShieldOnSounds()
	{
		soundManager.PlaySoundNoSource(shieldOnSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		yield return new WaitForSeconds(shieldOnSound.length * 1.5f);
		if (shieldLoop == null)
		{
			shieldLoop = soundManager.PlaySoundLoopingNoSource(shieldLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		shieldLoop.Play();
	}

	public void UseStartGameBoost()
	{
		runSpeed += POWERUP_START_BOOST;
		StartCoroutine("MegaBoostParticles");
	}

	/// <summary>
	/// Shows the start-boost effects and pulls the camera back. After the sound and 2.5 s of loop
	/// it restores the snow effects and camera, unless another boost is still running, and uses up
	/// one mega boost.
	/// </summary>
	private IEnumerator MegaBoostParticles()
	{
		StopCoroutine("PushCamForward");
		StartCoroutine("PullCamBack");
		snowConstantParticles.Stop();
		megaBoostParticles.Play();
		soundManager.PlaySoundNoSource(megaBoostSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		yield return new WaitForSeconds(megaBoostSound.length * 1.5f);
		if (boostLoop == null)
		{
			boostLoop = soundManager.PlaySoundLoopingNoSource(boostLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		boostLoop.Play();
		yield return new WaitForSeconds(2.5f);
		boostLoop.Stop();
		megaBoostParticles.Stop();
		if (!megaCoinBoost && !inGameBoost)
		{
			StartCoroutine("PushCamForward");
			snowConstantParticles.Play();
		}
		gameHud.DecrementPowerup(PowerUps.MegaBoost);
	}

	public void UseInGameBoost()
	{
		StopCoroutine("InGameBoost");
		StartCoroutine("InGameBoost");
	}

	/// <summary>
	/// Adds the boost speed only if not already boosting, so a restart through UseInGameBoost
	/// extends the boost without stacking speed. The whole boost lasts POWERUP_INGAME_BOOST_LENGTH,
	/// 7.5 s with defaults, with the loop filling the time after the start sound.
	/// </summary>
	private IEnumerator InGameBoost()
	{
		if (!inGameBoost)
		{
			runSpeed += POWERUP_INGAME_BOOST_VALUE;
		}
		inGameBoost = true;
		StopCoroutine("PushCamForward");
		StartCoroutine("PullCamBack");
		speedBoostParticles.Play();
		snowConstantParticles.Stop();
		soundManager.PlaySoundNoSource(speedBoostSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		yield return new WaitForSeconds(speedBoostSound.length * 1.5f);
		if (boostLoop == null)
		{
			boostLoop = soundManager.PlaySoundLoopingNoSource(boostLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		boostLoop.Play();
		yield return new WaitForSeconds(POWERUP_INGAME_BOOST_LENGTH - speedBoostSound.length * 1.5f);
		boostLoop.Stop();
		runSpeed -= POWERUP_INGAME_BOOST_VALUE;
		inGameBoost = false;
		speedBoostParticles.Stop();
		if (!megaCoinBoost)
		{
			StartCoroutine("PushCamForward");
			snowConstantParticles.Play();
		}
	}

	public void UseShield()
	{
		StartCoroutine("UseShieldRoutine");
	}

	/// <summary>
	/// Spends one shield and updates the HUD. If shields remain, it re-arms after the off sound has
	/// played.
	/// </summary>
	private IEnumerator UseShieldRoutine()
	{
		gameHud.DecrementPowerup(PowerUps.Shield);
		remainingShields--;
		gameHud.SetNumShields(remainingShields);
		TurnOffShield();
		yield return new WaitForSeconds(shieldOffSound.length * 1.5f);
		if (remainingShields > 0)
		{
			TurnOnShield();
		}
	}

	public void SetNumShields(int numShields)
	{
		remainingShields = numShields;
	}

	public void TurnOnShield()
	{
		// The shield effect rides on the master joint so it follows the body.
		shieldParticles.transform.parent = masterJoint;
		shieldParticles.transform.localPosition = new Vector3(-0.2f, 0f, 0f);
		shieldParticles.transform.localRotation = Quaternion.identity;
		shieldParticles.Play();
		StartCoroutine("PlayShieldOnSounds");
	}

	private void TurnOffShield()
	{
		shieldParticles.Stop();
		shieldParticles.transform.parent = myTransform;
		// An unused shield effect is parked 100 units to the side under the rider.
		shieldParticles.transform.localPosition = new Vector3(100f, 0f, 0f);
		if (shieldLoop != null)
		{
			shieldLoop.Stop();
		}
		soundManager.PlaySoundNoSource(shieldOffSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
	}

	public void UseMagnet()
	{
		StopCoroutine("ActivateMagnet");
		StartCoroutine("ActivateMagnet");
	}

	/// <summary>
	/// Attaches a magnet effect to each hand and sets vacuuming for POWERUP_MAGNET_LENGTH in total,
	/// 15 s with defaults. Restarting through UseMagnet starts the full time again.
	/// </summary>
	private IEnumerator ActivateMagnet()
	{
		vacuuming = true;
		for (int i = 0; i < 2; i++)
		{
			magnetParticles[i].transform.parent = playerModelHooks.hands[i];
			magnetParticles[i].transform.localPosition = Vector3.zero;
			magnetParticles[i].transform.localRotation = Quaternion.identity;
			magnetParticles[i].Play();
		}
		soundManager.PlaySoundNoSource(boltMagnetOnSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		yield return new WaitForSeconds(boltMagnetOnSound.length * 1.5f);
		if (magnetLoop == null)
		{
			magnetLoop = soundManager.PlaySoundLoopingNoSource(boltMagnetLoopSound, SoundManager.SoundType.GameSounds, false);
		}
		magnetLoop.Play();
		yield return new WaitForSeconds(POWERUP_MAGNET_LENGTH - boltMagnetOnSound.length * 1.5f);
		soundManager.PlaySoundNoSource(boltMagnetOffSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0f);
		magnetLoop.Stop();
		for (int i = 0; i < 2; i++)
		{
			magnetParticles[i].Stop();
			magnetParticles[i].transform.parent = myTransform;
		}
		vacuuming = false;
	}

	public void UseBoltBuster()
	{
		StopCoroutine("ActivateBoltBuster");
		StartCoroutine("ActivateBoltBuster");
	}

	/// <summary>
	/// Turns on bolt boost with its texture and ring sounds for the "soloBoltBusterLength" setting
	/// (default 15 s), then switches both back.
	/// </summary>
	private IEnumerator ActivateBoltBuster()
	{
		boltBoost = true;
		gameHud.boltMaterial.mainTexture = ((!boltBoost) ? gameHud.regularBoltTexture : gameHud.uberBoltTexture);
		AudioClip boltSound = ((!boltBoost) ? regularBoltSound : uberBoltSound);
		foreach (AudioSource ringAudioSource in soundManager.ringAudioSources)
		{
			ringAudioSource.clip = boltSound;
		}
		yield return new WaitForSeconds(FetchSettings.GetInstance.GetSetting(15f, "soloBoltBusterLength"));
		boltBoost = false;
		gameHud.boltMaterial.mainTexture = ((!boltBoost) ? gameHud.regularBoltTexture : gameHud.uberBoltTexture);
		boltSound = ((!boltBoost) ? regularBoltSound : uberBoltSound);
		foreach (AudioSource ringAudioSource in soundManager.ringAudioSources)
		{
			ringAudioSource.clip = boltSound;
		}
	}

	/// <summary>
	/// Shows the checkpoint split. A positive split means ahead: 0.5 shows "- 0.500 s" in green,
	/// and -2.25 shows "+ 2.250 s" in red.
	/// </summary>
	private void SetSplitTime(float curSplit)
	{
		string splitText = Mathf.Abs(curSplit).ToString("0.000");
		if (curSplit < 0f)
		{
			splitText = "+ " + splitText + " s";
			splitLabel.color = Color.red;
		}
		else
		{
			splitText = "- " + splitText + " s";
			splitLabel.color = Color.green;
		}
		if (splitLabel)
		{
			splitLabel.text = splitText;
		}
		StartCoroutine("ActivateSplitWidget");
	}

	/// <summary>
	/// Shows the split for 3 s, fades its alpha out over 1.5 s, then hides it and restores full
	/// alpha for the next time.
	/// </summary>
	private IEnumerator ActivateSplitWidget()
	{
		splitWidget.ActivateChildren(true);
		yield return new WaitForSeconds(3f);
		float timeStart = Time.time;
		Color targetColor = splitLabel.color;
		targetColor.a = 0f;
		while (Time.time < timeStart + 1.5f)
		{
			yield return new WaitForEndOfFrame();
			splitLabel.color = Color.Lerp(splitLabel.color, targetColor, (Time.time - timeStart) / 1.5f);
		}
		splitWidget.ActivateChildren(false);
		targetColor.a = 1f;
		splitLabel.color = targetColor;
	}

	/// <summary>
	/// Logs distance in 1000 m buckets (first bucket 1-500 and 500-1000, then "15000+"), then ends
	/// the run with the avalanche clip. The run's time ends here, as at a finish line.
	/// </summary>
	public void SoloDeath()
	{
		raceTime = (Time.time - startTime) / 1.5f;
		if (Distance < 500f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "1-500");
		}
		else if (Distance < 1000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "500-1000");
		}
		else if (Distance < 2000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "1000-2000");
		}
		else if (Distance < 3000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "2000-3000");
		}
		else if (Distance < 4000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "3000-4000");
		}
		else if (Distance < 5000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "4000-5000");
		}
		else if (Distance < 6000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "5000-6000");
		}
		else if (Distance < 7000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "6000-7000");
		}
		else if (Distance < 8000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "7000-8000");
		}
		else if (Distance < 9000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "8000-9000");
		}
		else if (Distance < 10000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "9000-10000");
		}
		else if (Distance < 11000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "10000-11000");
		}
		else if (Distance < 12000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "11000-12000");
		}
		else if (Distance < 13000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "12000-13000");
		}
		else if (Distance < 14000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "13000-14000");
		}
		else if (Distance < 15000f)
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "14000-15000");
		}
		else
		{
			StatsTracking.logEvent("singlePlayerDistance", "Distance", "15000+");
		}
		// Uses the avalanche death clip. GameOverTimeOut turns the 7 s into 8.4 s.
		StartCoroutine(GameOverTimeOut(7f, "avalancheDeath"));
	}

	/// <summary>
	/// Starts the avalanche catching the rider in a solo game. Reaching a checkpoint calls
	/// SoloCancelAvalanchDeath to stop it.
	/// </summary>
	public void SoloStartAvalancheDeath()
	{
		startedDeathAvalanche = true;
		avalanche.Death();
	}

	private void SoloCancelAvalanchDeath()
	{
		startedDeathAvalanche = false;
		avalanche.CancelDeath();
	}

	public float GetRunSpeedCap()
	{
		return RUN_SPEED_CAP;
	}
}
