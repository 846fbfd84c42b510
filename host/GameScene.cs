// The "Game" scene: the objects, singletons and panels the game's code expects, with their inspector fields wired.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	/// The scene's singletons by type, handed to fields of that type that are still empty.
	static readonly Dictionary<Type, Component> Singletons = new Dictionary<Type, Component>();

	/// Every component the scene made, for the final fill.
	static readonly List<Component> Made = new List<Component>();

	static T Single<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		T c = Add<T>(name, parent, active);
		Singletons[typeof(T)] = c;
		Made.Add(c);
		return c;
	}

	static T Also<T>(Component on) where T : Component
	{
		T c = on.gameObject.AddComponent<T>();
		Singletons[typeof(T)] = c;
		Made.Add(c);
		return c;
	}

	static T Part<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		T c = Add<T>(name, parent, active);
		Made.Add(c);
		return c;
	}

	public static void Build()
	{
		Singletons.Clear();
		Made.Clear();
		BuildServices();
		BuildTrack();
		BuildPlayer();
		BuildHud();
		BuildMenus();
		BuildRunMenus();
		BuildStore();
		BuildSpinner();
		BuildAccount();
		BuildVersus();
		BuildSocial();
		BuildOptions();
		foreach (Component c in Made.ToList()) Fill(c, Singletons, KeepNull(c));
	}

	// Each job's own objects and wiring, in its own file.
	static partial void BuildStore();
	static partial void BuildSpinner();
	static partial void BuildAccount();
	static partial void BuildVersus();
	static partial void BuildSocial();
	static partial void BuildOptions();

	/// Fields the code needs empty (it tests them for null, or fills them itself at run time).
	static string[] KeepNull(Component c)
	{
		switch (c)
		{
			case GameHud _: return new[] { "startArea", "mountSelected", "gameViewTexture" };
			case PlayerController _: return new[] { "currMount", "currPowerup", "myFaceGroup", "gameMode", "lastTripTile", "skateboardControl" };
			case TileGenerator _: return new[] { "currentTile", "nextTile" };
			default: return new string[0];
		}
	}

	/// Managers that have no look of their own.
	static void BuildServices()
	{
		Transform services = Obj("Services").transform;
		Single<SoundManager>("SoundManager", services);
		Single<FetchSettings>("FetchSettings", services);
		Single<FetchPrices>("FetchPrices", services);
		Single<FetchPrizes>("FetchPrizes", services);
		Single<FetchTiles>("FetchTiles", services);
		Single<FetchTileWeights>("FetchTileWeights", services);
		Single<FetchTime>("FetchTime", services);
		Single<ServiceGameObject>("ServiceGameObject", services);
		Single<LocalNotificationsManager>("LocalNotificationsManager", services);
		Single<BSUserManager>("BSUserManager", services);
		Single<RenmeNixManager>("RenmeNixManager", services);
		// It adds its FBScoreManager itself.
		Single<SocialManager>("SocialManager", services);
		Single<StatsTracking>("StatsTracking", services);
		Single<InventoryManager>("InventoryManager", services);
		Single<VersusStoreManager>("StoreManager", services);
		Single<Purchaser>("Purchaser", services);
		Single<InAppPurchaseManager>("InAppPurchaseManager", services);
		Single<AchievementsManager>("AchievementsManager", services);
		Single<LeaderboardManager>("LeaderboardManager", services);
		Single<FLIPHandler>("FLIPHandler", services);
		Single<FLIPAppActionHandler>("FLIPAppActionHandler", services);
		Single<StarterBundleTimeTracker>("StarterBundleTimeTracker", services);
		Single<LaunchRewards>("LaunchRewards", services);
		Single<AppStoreLinkManager>("AppStoreLinkManager", services);
		Single<OfferwallManager>("OfferwallManager", services);
		Single<FacebookFriendsManager>("FacebookFriendsManager", services);
		Single<PowerupManager>("PowerupManager", services);
		Single<BendShaderManager>("BendShaderManager", services);
		Single<GemParticleManager>("GemParticleManager", services);
	}
}
