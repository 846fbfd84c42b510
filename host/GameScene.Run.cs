// The "Game" scene, run part: the track, the rider, the camera and the in-run HUD.
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	static ObjectFinder Finder(string name, ObjectFinder.ObjectName key, Transform parent = null)
	{
		ObjectFinder f = Add<ObjectFinder>(name, parent);
		f.myKey = key;
		return f;
	}

	static void BuildTrack()
	{
		Transform world = Obj("World").transform;
		Finder("Tiles", ObjectFinder.ObjectName.Tiles, world);
		Finder("Pool", ObjectFinder.ObjectName.Pool, world);
		Finder("TutorialTriggers", ObjectFinder.ObjectName.TutorialTriggers, world);
		Finder("RingDestination", ObjectFinder.ObjectName.RingDestination, world);

		TileGenerator generator = Single<TileGenerator>("TileGenerator", world);
		generator.tileWeightMgr = Also<TileWeightManager>(generator);
		Also<WeightingProfiler>(generator);
		Tombstone tombstone = Part<Tombstone>("Tombstone", world);
		tombstone.marker = Obj("marker", tombstone.transform, false);
		tombstone.nameLabel = Add<UILabel>("name", tombstone.marker.transform);
		generator.tombstone = tombstone;

		// The six start tiles the track begins with, 10 apart.
		DisableStart start = Single<DisableStart>("StartTiles", world);
		var tile = Resources.Load<GameObject>("Tiles/Straight");
		start.startPathTiles = new Tile[6];
		for (int i = 0; i < 6; i++)
		{
			GameObject t = Object.Instantiate(tile, start.transform);
			t.name = "StartTile" + i;
			t.transform.localPosition = new Vector3(0f, 0f, 10f * i);
			start.startPathTiles[i] = t.GetComponent<Tile>();
			start.startPathTiles[i].startTile = true;
		}
		start.secondTile = start.startPathTiles[1].transform;
		generator.startTileGroup = start.transform;
		generator.secondTileLocation = start.secondTile;
	}

	static void BuildPlayer()
	{
		PlayerController player = Single<PlayerController>("Player");
		player.gameObject.AddComponent<BoxCollider>();
		player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Also<InputHandler>(player);
		player.jumpSpeed = 6f;

		RingCollect rings = Single<RingCollect>("RingCollect", player.transform);
		rings.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		// A body of its own, so what its trigger meets reaches the ring collector alone and not the rider a second time.
		rings.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		player.ringCollector = rings;

		Avalanche avalanche = Single<Avalanche>("Avalanche");
		player.avalanche = avalanche;
		GameObject ghost;
		using (Runtime.AssetScope())
		{
			ghost = Obj("GhostLine");
			ghost.AddComponent<GhostLine>();
		}
		player.ghostLine = ghost.transform;
		player.magnetParticles = Children<ParticleSystem>(player, "magnetParticles", 2);
		player.fenceImpact = new[] { new AudioClip { name = "fenceImpact0" }, new AudioClip { name = "fenceImpact1" } };
		player.treeHitSounds = new[] { new AudioClip { name = "treeHit" } };
		player.iceHitSounds = new[] { new AudioClip { name = "iceHit" } };
		player.snowHitSounds = new[] { new AudioClip { name = "snowHit" } };
		player.boostSpeedGlow = Part<SpeedGlow>("boostSpeedGlow", player.transform);

		CameraArm arm = Single<CameraArm>("CameraArm");
		GameObject cam = Obj("MainCamera", arm.transform);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		arm.myCamera = cam.transform;
		player.ghostCam = Add<Camera>("GhostCam");

		OpeningAnimation intro = Single<OpeningAnimation>("OpeningAnimation");
		intro.mainCam = cam.transform;
		intro.mainCamPos = Obj("MainCamPos").transform;
		intro.snowMusicRoot = "Sounds/Music/";
		intro.snowMusicPaths = new[] { "SnowRun1" };
		// The solo cut-scene: its waits are fractions of the clip's length.
		intro.introYeti = Anim("IntroYeti", null, "yetiIntro", 4f);
		intro.introYeti.gameObject.SetActive(false);
		Single<PauseHandler>("PauseHandler");
	}

	static void BuildHud()
	{
		GameHud hud = Single<GameHud>("GameHud");
		hud.useNGUIMenu = true;
		GuiHudHandler guiHud = Part<GuiHudHandler>("GuiHud", hud.transform);
		hud.guiHud = guiHud;
		hud.hudScreen = guiHud.gameObject;
		Buttons(guiHud);
		// The speedometer: a needle pose sampled from one clip, and a glow played when the avalanche HUD comes on.
		guiHud.animNeedle = Anim("animNeedle", guiHud.transform, "NeedleRange", 1f);
		Anim("NeedleGlow", guiHud.animNeedle.transform, "glow", 0.5f);
		guiHud.timeLabelSolo = Add<UILabel>("timeLabelSolo", guiHud.transform);
		guiHud.timeLabelSolo.gameObject.AddComponent<UIWidgetHelper>();
		guiHud.avalancheWarning = Add<UIWidgetHelper>("avalancheWarning", guiHud.transform);
		guiHud.avalancheWarning.gameObject.AddComponent<UISprite>();
		guiHud.distMeterAvalanche = Add<UIWidgetHelper>("distMeterAvalanche", guiHud.transform).transform;
		hud.activePowerupButtons = PowerupButtons(guiHud.transform, "ActivePowerup", 3);
		hud.passivePowerupButtons = PowerupButtons(guiHud.transform, "PassivePowerup", 3);
		hud.mysteryBoxHUD = PowerupButtons(guiHud.transform, "MysteryBox", 1)[0];
		PauseHandler pauseHandler = (PauseHandler)Singletons[typeof(PauseHandler)];
		pauseHandler.pauseMenuView = PauseView(hud, "PauseMenu", guiHud, "OnResumeClicked", "OnQuitClicked", "OnOptionsClicked");
		pauseHandler.tutorialMenuView = PauseView(hud, "TutorialPause", guiHud, "OnResumeClicked");
		GameOverScript gameOver = Single<GameOverScript>("GameOverScript", hud.transform);
		// Rings up the bolts of a run into coins; its counter belongs to the old game-over panel, which is not shown.
		gameOver.ringer = Part<ConsumableRinger>("Ringer", gameOver.transform);
		gameOver.ringer.labelToUpdate = Add<UILabel>("coins", gameOver.ringer.transform, false);
		Single<LoadingScene>("LoadingScene");
	}

	/// The run's part of the menu panels: the power-ups screen's icons and extra-slot control.
	static void BuildRunMenus()
	{
		var powerUps = (GUIMenuPowerUps)((MenuManager)Singletons[typeof(MenuManager)]).powerUpsMenu.view;
		// Its buy-slot button stands for the extra-slot control (GUIMenuPowerUps.Awake reads its UIWidgetHelper).
		Transform buySlot = powerUps.transform.Find("OnBuySlotClicked");
		powerUps.buySlotButton = buySlot.GetComponent<UIButton>();
		buySlot.gameObject.AddComponent<UIWidgetHelper>();
		powerUps.earnSlotAchievement = Resources.Load<Achievement>("Achievements/Complete100Races");
		powerUps.boltButton = Icon(powerUps, "OnBoltClicked");
		powerUps.jumpStartButton = Icon(powerUps, "OnMegaBoostClicked");
		powerUps.powerUp1Icon = Icon(powerUps, "OnPowerUp1Clicked");
		powerUps.powerUp2Icon = Icon(powerUps, "OnPowerUp2Clicked");
		powerUps.powerUp3Icon = Icon(powerUps, "OnPowerUp3Clicked");
	}

	/// The icon (with its frame) on a panel's button.
	static GUIIconHelper Icon(Component panel, string button)
	{
		GUIIconHelper icon = panel.transform.Find(button).gameObject.AddComponent<GUIIconHelper>();
		Made.Add(icon);
		return icon;
	}

	/// A pause view: its menu group of buttons (hidden until shown), the HUD's pause button and a countdown label.
	static PauseMenuPanel PauseView(GameHud hud, string name, GuiHudHandler guiHud, params string[] buttons)
	{
		PauseMenuPanel view = Part<PauseMenuPanel>(name, hud.transform);
		view.pauseMenu = Obj("Menu", view.transform, false);
		foreach (string b in buttons) Button(view.pauseMenu.transform, b, view.gameObject, b);
		view.quitButton = view.pauseMenu.transform.Find("OnQuitClicked")?.gameObject;
		view.pauseButton = guiHud.transform.Find("OnPauseClicked").gameObject;
		view.countdownLabel = Child<UILabel>(view, "countdown");
		return view;
	}

	/// An Animation whose first clip is its default one.
	static Animation Anim(string name, Transform parent, string clip, float length)
	{
		Animation anim = Add<Animation>(name, parent);
		anim.clip = new AnimationClip { name = clip, length = length };
		anim.clips.Add(anim.clip);
		return anim;
	}

	/// The HUD power-up slots: an icon with its frame, a count and a button message GameHud points at itself.
	static PowerUpButtonHookups[] PowerupButtons(Transform parent, string name, int count)
	{
		var slots = new PowerUpButtonHookups[count];
		for (int i = 0; i < count; i++)
		{
			PowerUpButtonHookups slot = Part<PowerUpButtonHookups>(name + i, parent);
			slot.widgetHelper = slot.gameObject.AddComponent<UIWidgetHelper>();
			slot.gameObject.AddComponent<BoxCollider>();
			slot.buttonControl = slot.gameObject.AddComponent<UIButtonMessage>();
			slot.iconHelper = Part<GUIIconHelper>("icon", slot.transform);
			slot.badgeWidgetHelper = Add<UIWidgetHelper>("badge", slot.transform);
			slot.label = Child<UILabel>(slot.badgeWidgetHelper, "count");
			slots[i] = slot;
		}
		return slots;
	}
}
