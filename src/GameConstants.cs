/*
 * Holds game-wide settings: platform names, starting amounts, social and analytics keys, store
 * data, the A/B tag, bomb regeneration timings and messages, timesteps and a shared asset bundle
 * table. Only the five platform and tag strings at the top are const. The rest are static fields
 * that other code can reassign at runtime. Two methods derive values from app_platform and AB_TAG.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameConstants 
{
	public const string PLATFORM_GOOGLE = "Google";
	public const string PLATFORM_AMAZON = "Amazon";
	public const string PLATFORM_IOS_FREE = "iOS-Free"; 
	public const string PLATFORM_IOS_PAYED = "iOS-Payed";

	public const string AB_TAG_DEFAULT = "default";

	/// <summary>
	/// Only an exact match with PLATFORM_GOOGLE gives the Google key. Any other platform value, the
	/// iOS ones included, returns the Amazon key.
	/// </summary>
	public static string FLURRY_ANDROID_KEY()
	{
		if (app_platform == PLATFORM_GOOGLE) {
			return "YOUR_FLURRY_GOOGLE_KEY";
		} else {
			return "YOUR_FLURRY_AMAZON_KEY";
		}
	}
	
	// -------------------------------------------------------------
	// Game Customizable Values
	public static int NUMBER_OF_THROWS			= 3;
	public static int START_COINS_AMOUNT		= 0; 
	public static int START_SPINS_AMOUNT		= 0; 
	public static int START_BUCKS_FREE_AMOUNT   = 500; 
	public static int START_BUCKS_PAYED_AMOUNT  = 1000;
	public static string DEFAULT_GAME_MODE = "dflt";
	/// <summary>
	/// True only when AB_TAG is exactly "trainer". With AB_TAG at its initial "default", it returns
	/// false.
	/// </summary>
	public static bool IS_TRAINER()
	{
		return AB_TAG == "trainer";
	}
	
	// SOCIAL 
    public static string TWITTER_KEY            = "YOUR_TWITTER_KEY";
    public static string TWITTER_SECRET         = "YOUR_TWITTER_SECRET";
    public static string FB_KEY                 = "YOUR_FB_APP_ID";
	public static string FB_SECRET				= "YOUR_FB_SECRET";
    public static string STREAKER_URL           = "https://www.facebook.com/pages/ExamplePage/000000000000000";
	public static string STREAKER_FB_URL        = "https://www.facebook.com/pages/ExamplePage/000000000000000";
	public static string STREAKER_FB_ICON_URL   = "http://images.example/play/facebook-icon-snowracer-main.jpg";
	public static bool VERBOSE_DEBUGGING		= false;

    // FLURRY
    public static string      FLURRY_KEY_FULL               = "YOUR_FLURRY_KEY_FULL";
    public static string FLURRY_KEY_FREE = "YOUR_FLURRY_KEY_FREE";
    
    // EVER
    public static string EVER_FB_CONNECT_PARAM              = "EverFbConnected";
	public static string appStore_URL_AMAZON = string.Empty;
	public static string appStore_URL_GOOGLE = string.Empty;   
    // DO NOT  MODIFY ----------------------------------------
    // -------------------------------------------------------
    public static string app_platform          = GamePlatform.app_platform;
	public static string app_platform_path = GamePlatform.app_platform;
    public static string versionNumber         = "1.1";
    
    public static bool GOOGLE_STORE_IS_SANDBOXED = false;

	public static string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	//  SkillzStats API
	public static string SkillzStats_KEY	= "YOUR_SKILLZSTATS_KEY";
	public static int SkillzStats_AppID		= 0;

	// MARKET SPECIFIC DATA --------------------------------
	public static string appId 			= "com.brinerex.SnowRacer";
	public static string bucketFolder 	= "SnowRacer";
	public static bool downloadContentEnabled = false;
	
	// --------------------------------------------------------------
	// AB TESTING
	public static string AB_TAG = "default";
	
	
	// --------------------------------------------------------------
	// CONSUMABLES : REGEN
	public static int CONSUMABLE_REGEN_MAX 	= 100;
	
	public static float REGEN_TIME_PLAYING		= 30; 
	public static float REGEN_TIME_OFFLINE      = 300;
	
	public static int bombsForComingBack = 5;
    public static float daysTillComebackBombs1 = 5;
    public static float daysTillComebackBombs2 = 10;

    public static string bombRegenLastTimePlayed = "BombRegenLastLaunch";
    public static string bombRegenSecondsTillNext = "BombRegenSecondsTillNext";
	/// <summary>
	/// The trailing and leading spaces leave room for a count between the first part and either
	/// ending. For example, "You earned " + "3" + " bombs while you were away." gives a complete
	/// sentence.
	/// </summary>
	public static string 	BOMB_EARNED_MESSAGE_1 			= "You earned ";
	public static string 	BOMB_EARNED_MESSAGE_2_SINGLE 	= " bomb while you were away.";
	public static string 	BOMB_EARNED_MESSAGE_2_MULTIPLE 	= " bombs while you were away.";

	public enum ConsumableLocalPushMode { PerBomb, Once, Disabled }
	/// <summary>
	/// Starts at PerBomb. As a static field, it can be switched to Once or Disabled at runtime.
	/// </summary>
	public static ConsumableLocalPushMode localPushMode = ConsumableLocalPushMode.PerBomb;

	// Timestep
	public static float normalTimeStep		= 0.01F;
	public static float crappyTimeStep		= 0.02F;
	public static float superCrappyTimeStep = 0.1F;

	/// <summary>
	/// A single table shared by all code and created empty during type initialization. It maps
	/// string keys to loaded asset bundles.
	/// </summary>
	public static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
}
