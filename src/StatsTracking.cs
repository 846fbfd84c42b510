/*
 * Collects gameplay analytics as dictionaries in a shared static batch, and turns raw counts,
 * speeds and times into range labels before logging them. A single instance survives scene loads.
 * Start calls initSession, which creates the batch once, and the logEvent overloads funnel through
 * the dictionary version that appends to it. Play time is added to a total in KeychainPrefs
 * between StartPlaySession and either a pause or GetMinutesBucketAndStopPlaying. A pause also logs
 * per-session counts, ends running timed events and commits the batch. LogSingleRunStats runs per
 * race: it adds match start or end events and race summaries, then commits.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StatsTracking : MonoBehaviour {

	/// <summary>
	/// True between StartPlaySession and GetMinutesBucketAndStopPlaying; decides whether a pause
	/// banks elapsed time and whether resuming restarts the clock.
	/// </summary>
	private bool playing;
	/// <summary>
	/// Time.time when the current play stretch began; reset on every StartPlaySession, including on
	/// unpause.
	/// </summary>
	private float sessionStart;

	/// <summary>
	/// Games and currency for the current foreground session, reported bucketed by
	/// RecordSessionStats and zeroed on unpause.
	/// </summary>
	public static  int sessionCount = 0;
	public static  int coinCount = 0;
	public static  float totalSessionTime = 0;

	/// <summary>
	/// LogSingleRunStats subtracts this from DateTime.Now to get whole minutes of the match.
	/// </summary>
	public  static DateTime firstTurnRegistered;

	//session buckets
	public static int[] coinLevelBuckets = new int[]{ 50, 100, 150, 200, 250, 500, 1000, 1500, 2000, 2500, 3000, 4000, 5000, 7500, 10000, 15000, 20000 };
	/// <summary>
	/// Each int bucket array holds ascending lower bounds for ToRange, e.g. 7 minutes of play lies
	/// between 6 and 8 and is labelled "6-7".
	/// </summary>
	public static int[] playTimeMinuteBuckets = new int[]{ 0, 1, 2, 3, 4, 6, 8, 10, 15, 20, 25, 30, 40, 50, 60, 90, 120, 180, 240, 300, 360, 480, 600 };
	public static int[] gamesPlayedBuckets = new int[]{ 0, 1, 2, 3, 4, 5, 6, 11, 16, 21, 31 };
	public static int[] totalCoinsBuckets = new int[]{ 15, 30, 45, 60, 75, 90, 105, 120, 135, 150, 165, 180, 195, 210, 225, 240 };
	
	//custom data buckets
	//infographic
	public static int[] matchesBucket = new int[]{1, 2, 3, 4, 5, 6, 11, 21, 31, 41, 51, 101, 501};
	/// <summary>
	/// Float delimiters go through the float ToRange, whose labels end at the next delimiter
	/// itself, e.g. 12.2 gives "12-12.5".
	/// </summary>
	public static float[] speedBucket = new float[]{10, 10.5f, 11, 11.5f, 12, 12.5f, 13, 13.5f, 14, 14.5f, 15, 15.5f, 16, 16.5f, 17, 17.5f, 18, 18.5f, 20};
	/// <summary>
	/// Split seconds are floored first, so 3.7 becomes 3; the span 3 to 4 holds one value and is
	/// labelled just "3".
	/// </summary>
	public static int[] splitTimesBucket = new int[]{0, 1, 3, 4, 5, 10, 15, 20, 25, 30};
	/// <summary>
	/// Minutes of a whole match, e.g. 45 minutes gives "31-60".
	/// </summary>
	public static int[] completeTimesBucket = new int[]{0, 11, 21, 31, 61, 121, 181, 241, 361, 721, 1081, 1441, 2881, 4321, 5761, 7201, 8641, 10081, 20161};
	public static float[] infographicTimeBucket = new float[]{0f, .5f, 1f, 2f, 4f, 6f, 10f};

	/// <summary>
	/// Guards initSession so the batch list is created once per process, even if Start runs on more
	/// than one instance.
	/// </summary>
	private static bool startedFlurry = false;
	/// <summary>
	/// Pending event dictionaries awaiting CommitLogTransaction; null until initSession runs.
	/// </summary>
	private static List<object> androidEventBatch;
	private static StatsTracking myInstance;

	/// <summary>
	/// Names of timed events started and not yet ended; on pause each is passed to
	/// endTimedEventConcurrent and the list is cleared.
	/// </summary>
	private List<string> runningEvents = new List<string>();

	public static StatsTracking GetInstance {
		get {
			return myInstance;
		}
	}

	/// <summary>
	/// Keeps the first instance as the singleton and destroys the GameObjects of later duplicates.
	/// </summary>
	void Awake () {
		if (myInstance != null) {
			Destroy (gameObject);
		} else {
			myInstance = this;
			DontDestroyOnLoad (gameObject);
		}
	}


	// Use this for initialization
	void Start () {
		myInstance = this;
		initSession ();
	}

	void OnApplicationPause(bool isPaused)
	{
		// On pause, banks the running stretch into the persisted total, logs the session summary,
		// closes timed events and commits. On resume, restarts the clock if a stretch was active
		// and zeroes the session counters.
		if(isPaused)
		{
			// pausing
			if(playing)
			{
				float sessionTime = Time.time - sessionStart;
				// This local hides the static field; the persisted value is the running total
				// across sessions.
				float totalSessionTime = KeychainPrefs.GetFloat("totalSessionTime", 0);
				totalSessionTime += sessionTime;
				KeychainPrefs.SetFloat("totalSessionTime", totalSessionTime);
			}
			RecordSessionStats();
			
			foreach (string eventName in runningEvents) {
				endTimedEventConcurrent(eventName);
			}
			// Cleared after the loop because a List cannot be changed while it is being
			// enumerated.
			runningEvents.Clear();
			CommitLogTransaction();
		}
		else
		{
			// unpausing
			if(playing) 
			{
				// Restarts rather than resumes the clock, so time in the background is not
				// counted; the part before the pause was already saved.
				StartPlaySession ();
			}
			sessionCount = 0;
			coinCount = 0;
			

		}
	}

	public void StartPlaySession()
	{
		sessionStart = Time.time;
		playing = true;
	}

	/// <summary>
	/// Adds the current stretch to the persisted total, stops playing and returns the total as
	/// whole minutes bucketed. For example, 500 stored seconds plus 100 now gives 600 s, which is
	/// 10 minutes and "10-14".
	/// </summary>
	public string GetMinutesBucketAndStopPlaying()
	{
		float currentTime = Time.time;
		float sessionTime = (currentTime - sessionStart);
		float totalSessionTime = KeychainPrefs.GetFloat("totalSessionTime", 0);
		totalSessionTime += sessionTime;
		KeychainPrefs.SetFloat("totalSessionTime", totalSessionTime);
		playing = false;
		return ToRange((int)(totalSessionTime / 60.0f), playTimeMinuteBuckets);
	}

	/// <summary>
	/// Logs games played and currency as bucket labels and commits at once; e.g. a coinCount of 0
	/// is below 15 and gives "0-14".
	/// </summary>
	public void RecordSessionStats()
	{
		logEvent("Session Ended - v2", new string[]{"Games Played", "Currency Generated"}, new string[]{
			ToRange(sessionCount, gamesPlayedBuckets),
			ToRange(coinCount, totalCoinsBuckets)});
		CommitLogTransaction();
	}

	public void initSession()
	{
		if(startedFlurry == false)
		{
			startedFlurry = true;
			androidEventBatch = new List<object>();
		}
	}

	/// <summary>
	/// Unlike the other overloads, this one silently ignores calls made before initSession and does
	/// not check GameValues.isHackedDevice.
	/// </summary>
	public static void logEvent (string eventName) {
		if( androidEventBatch == null )
		{
			return;
		}
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("eventName", eventName);
		data.Add("isTimed", false);
		androidEventBatch.Add(data);
	}

	/// <summary>
	/// Core overload the others call. It appends a non-timed event and attaches parameters only
	/// when there are any. It needs initSession to have run and a non-null dictionary.
	/// </summary>
	public static void logEvent (string eventName, Dictionary<string, string> parameters) {
		if(GameValues.isHackedDevice) return;
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("eventName", eventName);
		data.Add("isTimed", false);
		if ( parameters.Count > 0 ) {
			data.Add("parameters", parameters);
		}
		androidEventBatch.Add( data );
	}

	public static void CommitLogTransaction()
	{
		// Needs initSession to have run so the batch exists.
		if( androidEventBatch.Count == 0 )
		{
			return;
		}

		// Builds a JSON array by serializing each event with MiniJSON and joining them with
		// commas, e.g. two events give "[{...},{...}]".
		string payload = "[";
		int idx = 0;
		foreach (object loggedEvent in androidEventBatch) {
			if( idx != 0 ) payload += ",";
			payload += FLIP.MiniJSON.Json.Serialize(loggedEvent);
			++idx;
		}
		payload += "]";

		// A fresh list replaces the batch so later events start a new transaction.
		androidEventBatch = new List<object>();
	}

	public static void logEvent (string eventName, string parameterName, string parameterValue) {
		if(GameValues.isHackedDevice) return;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// A null name logs the event with no parameters.
		if (parameterName != null) {
			parameters.Add(parameterName, parameterValue);
		}
		
		logEvent (eventName, parameters);
	}

	public static void logEvent (string eventName, string[] parameterNames, string[] parameterValues) {
		if(GameValues.isHackedDevice) return;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Pairs names and values by position, so parameterValues must be at least as long as
		// parameterNames; a repeated name makes Dictionary.Add throw.
		if (parameterNames != null) {
			int i = 0;
			foreach (string name in parameterNames) {
				parameters.Add(name, parameterValues[i++]);
			}
		}

		logEvent (eventName, parameters);
	}

	public static void startTimedEvent (string eventName) {
		Debug.Log("startTimedEvent(" + eventName + ")");
		
		if(GameValues.isHackedDevice) return;
		
		// Tracked so a pause can end it; this needs the singleton to exist.
		myInstance.runningEvents.Add(eventName);
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("eventName", eventName);
		data.Add("isTimed", true);
		androidEventBatch.Add(data);
	}

	public static void endTimedEvent (string eventName) {
		Debug.Log("endTimedEvent(" + eventName + ")");
		
		if(GameValues.isHackedDevice) return;
		
		// List.Remove drops only the first matching name, so an event started twice stays tracked
		// once.
		myInstance.runningEvents.Remove(eventName);
	}

	public static void endTimedEventConcurrent (string eventName) {
		if(GameValues.isHackedDevice) return;
	}

	public static void LogSingleRunStats (int stumbles, int boosts, int powerups, int averageSpeed, float avgSpeedMachineLvl, bool usingTilt, bool using1stPerson, string board, string racer)
	{
		string requestType;
		MultiplayerSession session = GameState.multiplayerSession;
		// Matchmaking is checked first and wins over any session state; anything neither local nor
		// solo is labelled Friend.
		if( session.IsMatchmaking ) {
			requestType = "Random";
		} else if( session.SessionState == MultiplayerSession.State.Local ) {
			requestType = "PassNPlay";
		} else if( session.SessionState == MultiplayerSession.State.Solo ) {
			requestType = "Avalanche";
		} else {
			requestType = "Friend";
		}
		
		// The first run of round one, with one time for player one and none for player two, counts
		// as the match start. Otherwise a finished match logs its end with the absolute final
		// split.
		if (GameState.instance.GetCurrentRound().Equals(1) && GameState.instance.GetRunTimes (Player.One).Count.Equals(1) && GameState.instance.GetRunTimes (Player.Two).Count.Equals(0))
		{
			LogStartMatch(requestType);
		}
		else
		{
			float splitTime;
			if (GameState.instance.IsFinished(out splitTime)) 
			{
				var elapsed = DateTime.Now - firstTurnRegistered;
				int completeMinutes = (int)elapsed.TotalMinutes;
				LogEndMatch(requestType, completeMinutes, Mathf.Abs(splitTime));
			}
		}
		
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		// Stumbles and boosts are capped at 10, so 14 is reported as "10".
		parameters.Add ("stumbles", (stumbles > 10 ? 10 : stumbles).ToString ());
		parameters.Add ("boosts", (boosts > 10 ? 10 : boosts).ToString ());
		// Expects at least two picked power-ups, and a third when the extra slot is owned.
		PowerUps[] powerUps = GUIMenuPowerUps.Instance.GetPickedPowerUps ();
		parameters.Add ("powerup1", powerUps[0].ToString());
		parameters.Add ("powerup2", powerUps[1].ToString());
		
		if( session.SessionState != MultiplayerSession.State.Solo ) {
			// Solo can be more varied so it doesnt count as much
			logEvent("Powerups Used", "powerup", powerUps[0].ToString());
			logEvent("Powerups Used", "powerup", powerUps[1].ToString());
		}
		
		bool hasSlot3 = InventoryManager.instance.IsPurchased("ExtraSlot");
		if (hasSlot3) 
		{
			parameters.Add ("powerup3", powerUps[2].ToString());
			logEvent("Powerups Used", "powerup", powerUps[2].ToString());
		}

		parameters.Add ("average speed", averageSpeed.ToString ());
		// Machine-level speed uses the float buckets, e.g. 17.9 gives "17.5-18".
		parameters.Add ("avg speed in code", ToRange(avgSpeedMachineLvl, speedBucket));
		parameters.Add ("sessionType", requestType);
		logEvent ("Race Completed A", parameters);

		Dictionary<string, string> setupParameters = new Dictionary<string, string> ();
		setupParameters.Add ("character", racer);
		setupParameters.Add ("board", board);
		setupParameters.Add ("usingTilt", usingTilt.ToString ());
		setupParameters.Add ("using1stPerson", using1stPerson.ToString ());
		logEvent ("Race Completed B", setupParameters);

		// Sends this run's events in one commit, along with any match start or end logged above.
		CommitLogTransaction();
	}
	
	protected static void LogStartMatch(string sessionType)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		// Per-type counter kept in PlayerPrefs, incremented and saved for each start.
		int started = PlayerPrefs.GetInt("StatsTracking.matchesStarted" + sessionType, 0) + 1;
		PlayerPrefs.SetInt("StatsTracking.matchesStarted" + sessionType, started);
		parameters["matches started"] = ToRange(started, matchesBucket);
		// Reported as the count including this match, without being stored here; LogEndMatch
		// stores it.
		int finished = PlayerPrefs.GetInt("StatsTracking.matchesFinished" + sessionType, 0) + 1;
		parameters["matches finished"] = ToRange(finished, matchesBucket);
		logEvent (sessionType + " Match Started", parameters);
	}
	
	protected static void LogEndMatch(string sessionType, int completeMinutes, float splitTime)
	{
		// Key includes the session type, e.g. "StatsTracking.matchesFinishedRandom", so each type
		// counts on its own.
		int finished = PlayerPrefs.GetInt("StatsTracking.matchesFinished" + sessionType, 0) + 1;	
		PlayerPrefs.SetInt("StatsTracking.matchesFinished" + sessionType, finished);
		
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		// complete minutes of match
		parameters["elapsed time"] = ToRange(completeMinutes, completeTimesBucket);
		// seconds of final split
		parameters["split time"] = ToRange((int)Math.Floor(splitTime), splitTimesBucket);			
		logEvent (sessionType + " Match Completed", parameters);		
	}
	
	/// <summary>
	/// Walks the delimiters in order and labels i by the first one that exceeds it, so the array
	/// must be ascending. A value below the first gives "0-(first-1)", or "0" when the first is 1.
	/// A value at or above the last gives "&gt;last". Otherwise the label is "floor-(next-1)", or
	/// just the floor for one-value spans, e.g. 8 with gamesPlayedBuckets gives "6-10". An empty
	/// array yields an empty string.
	/// </summary>
	public static string ToRange(int i, int[] rangeDelimits)
	{
		for( int j = 0; j < rangeDelimits.Length; ++j )
		{
			if( i < rangeDelimits[j] && j == 0 )
			{
				int preCeiling = rangeDelimits[j] - 1;
				if (preCeiling == 0) return "0";
				
				return "0-" + preCeiling;
			}
			if( j == rangeDelimits.Length - 1 && i >= rangeDelimits[j] )
			{	
				return ">" + rangeDelimits[rangeDelimits.Length - 1];
			}
			if( i < rangeDelimits[j] )
			{
				int floor = rangeDelimits[j - 1];
				int preCeiling = rangeDelimits[j] - 1;
				if( preCeiling == floor ) {
					return floor.ToString();
				}
				return floor + "-" + preCeiling;
			}
		}
		return string.Empty;
	}
	
	// Does same as ToRange but instead of returning a string it just returns the lower bucket limit which is more
	// suitable for graphing.
	public static int ToNumericRangeBottom(int i, int[] rangeDelimits)
	{
		// Same walk as ToRange, e.g. 8 with gamesPlayedBuckets gives 6, and anything below the
		// first delimiter gives 0.
		for( int j = 0; j < rangeDelimits.Length; ++j )
		{
			if( i < rangeDelimits[j] && j == 0 ) {
				return 0;
			}
			if( j == rangeDelimits.Length - 1 && i >= rangeDelimits[j] )
			{	
				return rangeDelimits[rangeDelimits.Length - 1];
			}
			if( i < rangeDelimits[j] )
			{
				return rangeDelimits[j - 1];
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Double counterpart of the float overload below.
	/// </summary>
	private static string ToRange(double i, double[] rangeDelimits)
	{
		for( int j = 0; j < rangeDelimits.Length; ++j )
		{
			if( i < rangeDelimits[j] && j == 0 )
			{
				return "0-" + rangeDelimits[j];
			}
			if( j == rangeDelimits.Length - 1 && i >= rangeDelimits[j] )
			{	
				return ">" + rangeDelimits[rangeDelimits.Length - 1];
			}
			if( i < rangeDelimits[j] )
			{
				return rangeDelimits[j - 1] + "-" + rangeDelimits[j];
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Unlike the int version, labels show the upper delimiter itself, and values below the first
	/// give "0-first", e.g. 9 with speedBucket gives "0-10".
	/// </summary>
	public static string ToRange(float i, float[] rangeDelimits)
	{
		for( int j = 0; j < rangeDelimits.Length; ++j )
		{
			if( i < rangeDelimits[j] && j == 0 )
			{
				return "0-" + rangeDelimits[j];
			}
			if( j == rangeDelimits.Length - 1 && i >= rangeDelimits[j] )
			{	
				return ">" + rangeDelimits[rangeDelimits.Length - 1];
			}
			if( i < rangeDelimits[j] )
			{
				return rangeDelimits[j - 1] + "-" + rangeDelimits[j];
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Joins the numbers with commas, e.g. {1,2,3} gives "1,2,3".
	/// </summary>
	private static string IntArrayToString(int[] ints)
	{
		string[] strings = new string[ints.Length];
		
		for( int i = 0; i < ints.Length; ++i )
		{
			strings[i] = ints[i].ToString();
		}
		
		return string.Join(",", strings);
	}

	/// <summary>
	/// Maps stumbles, boosts and average speed to fixed text bands through if-chains, e.g. 20
	/// stumbles is "11-20" and 21 is "20+". A negative value adds no entry for that field.
	/// </summary>
	private static void FLAPStats(int stumbles, int boosts, float avgSpeed)
	{ 
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		if (stumbles > 20) 
		{
			parameters.Add ("Stumbles", "20+");
		} 
		else if (stumbles >= 11) 
		{
			parameters.Add ("Stumbles", "11-20");
		} 
		else if (stumbles >= 7) 
		{
			parameters.Add ("Stumbles", "7-10");
		} 
		else if (stumbles >= 4) 
		{
			parameters.Add ("Stumbles", "4-6");
		} 
		else if (stumbles >= 2) 
		{
			parameters.Add ("Stumbles", "2-3");
		} 
		else if (stumbles >= 0) 
		{
			parameters.Add ("Stumbles", "0-1");
		}

		if (boosts > 20) 
		{
			parameters.Add ("Boosts", "20+");
		} 
		else if (boosts >= 11) 
		{
			parameters.Add ("Boosts", "11-20");
		} 
		else if (boosts >= 7) 
		{
			parameters.Add ("Boosts", "7-10");
		} 
		else if (boosts >= 4) 
		{
			parameters.Add ("Boosts", "4-6");
		} 
		else if (boosts >= 2) 
		{
			parameters.Add ("Boosts", "2-3");
		} 
		else if (boosts >= 0) 
		{
			parameters.Add ("Boosts", "0-1");
		}
		
		if (avgSpeed > 30) 
		{
			parameters.Add ("AvgSpeed", "30+");
		} 
		else if (avgSpeed >= 25) 
		{
			parameters.Add ("AvgSpeed", "25-30");
		} 
		else if (avgSpeed >= 23) 
		{
			parameters.Add ("AvgSpeed", "23-25");
		} 
		else if (avgSpeed >= 22) 
		{
			parameters.Add ("AvgSpeed", "22-23");
		} 
		else if (avgSpeed >= 21) 
		{
			parameters.Add ("AvgSpeed", "21-22");
		} 
		else if (avgSpeed >= 20) 
		{
			parameters.Add ("AvgSpeed", "20-21");
		} 
		else if (avgSpeed >= 19) 
		{
			parameters.Add ("AvgSpeed", "19-20");
		} 
		else if (avgSpeed >= 18) 
		{
			parameters.Add ("AvgSpeed", "18-19");
		} 
		else if (avgSpeed >= 17) 
		{
			parameters.Add ("AvgSpeed", "17-18");
		} 
		else if (avgSpeed >= 15) 
		{
			parameters.Add ("AvgSpeed", "15-17");
		} 
		else if (avgSpeed >= 10) 
		{
			parameters.Add ("AvgSpeed", "10-15");
		} 
		else if (avgSpeed >= 0) 
		{
			parameters.Add ("AvgSpeed", "0-10");
		}
	}
}
