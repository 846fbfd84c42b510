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
		guiHud.timeLabelSolo = Add<UILabel>("timeLabelSolo", guiHud.transform);
		guiHud.timeLabelSolo.gameObject.AddComponent<UIWidgetHelper>();
		guiHud.avalancheWarning = Add<UIWidgetHelper>("avalancheWarning", guiHud.transform);
		guiHud.avalancheWarning.gameObject.AddComponent<UISprite>();
		hud.activePowerupButtons = PowerupButtons(guiHud.transform, "ActivePowerup", 3);
		hud.passivePowerupButtons = PowerupButtons(guiHud.transform, "PassivePowerup", 3);
		hud.mysteryBoxHUD = PowerupButtons(guiHud.transform, "MysteryBox", 1)[0];
		Single<GameOverScript>("GameOverScript", hud.transform);
		Single<LoadingScene>("LoadingScene");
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
