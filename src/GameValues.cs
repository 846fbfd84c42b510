/*
 * Collects shared constants and writable static tuning values read across the game, plus a helper
 * for the current Unix time. Any writable field changed at run time affects every reader, because
 * nothing here is per instance.
 */
using System;
using UnityEngine;
public static class GameValues
{
    /// <summary>
    /// Side angles in degrees, a quarter turn apart, going from bottom to right, top and left.
    /// </summary>
    public const int tileBottom = 0;
    public const int tileRight = 90;
    public const int tileTop = 180;
    public const int tileLeft = 270;


    public enum GameOverAdsPlacement
    {
        Never,
        Before,
        After
    }

	        /// <summary>
	        /// Subtracts the Unix epoch from the current UTC time and returns the elapsed seconds
	        /// narrowed to float.
	        /// </summary>
	        public static float CurrentUnixTime(){
		DateTime time1970 = new DateTime(1970,1,1,0,0,0,0);
		return (float)((DateTime.UtcNow - time1970).TotalSeconds) ;
	}


    public static Color bronze = new Color(0.7f, 0.4f, 0.2f);
    public static Color silver = new Color(0.9f, 0.9f, 1);
    public static Color gold = new Color(1, 0.8f, 0);

    public static int BRONZE_VALUE = 1;
    public static int SILVER_VALUE = 2;
    public static int GOLD_VALUE = 3;

    public static int BONUS_RING_COUNT = 15;
    public static float VACUUM_DURATION = 10f;
    public static float TRICYCLE_DURATION = 15f;
    public static float SHADOW_DURATION = 10f;
    public static float PELICAN_DISTANCE = 150;

    public static int INITIAL_DIST_TO_DOUBLE = 1000;
    public static int INITIAL_DIST_TO_TRIPLE = 1500;
    public static int MIN_DIST_TO_DOUBLE = 1000;

    public static float roofFloor = 1.1f;
    public static float roadYardFloor = 0.1f;

    public static float timeStepMultiplier = 1f;

    public static string isHackedDeviceKey = "SXk223";
    public static bool isHackedDevice = false;

    /// <summary>
    /// Starts at Never; writable, so the placement can be changed at run time for all callers.
    /// </summary>
    public static GameOverAdsPlacement adsPlacement = GameOverAdsPlacement.Never;
}
