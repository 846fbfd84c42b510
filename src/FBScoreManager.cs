/*
 * Keeps the player's best Facebook score and the friends' scores, and posts a new score only when
 * it beats the known best. RefreshScore runs on Start, on resume from pause and after connecting,
 * but only while SocialManager reports a connection and the network is reachable. It chains two
 * Graph API calls: the first gets the player's id, and the second gets the app scores, which
 * FBScoresParser reads and which are then split into the player's best and the friends' list. The
 * results are held in shared fields that the score-list and tombstone builders read, so both
 * builders return null until a refresh has finished.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;


public class FBScoreManager : MonoBehaviour
{
	const string FriendsScoresFQL = "{\"scores\" : \"SELECT user_id,value FROM score WHERE user_id IN (SELECT uid2 FROM friend WHERE uid1 = me())\", \"friends\" : \"SELECT uid, name, pic_square FROM user WHERE is_app_user AND uid IN (SELECT uid2 FROM friend WHERE uid1 = me())\",\"user\" : \"SELECT uid, name, pic_square FROM user WHERE uid = me()\"}";

	private SocialManager socialManager; // reference to the social manager
	/// <summary>
	/// This stays null until the first successful refresh, and after that it holds the last best
	/// that was loaded or posted successfully.
	/// </summary>
	private long?						currentScore = null;
	private List<FBScore>				friendsScores;
	private FBPlayer					currentPlayer;
	
	
	
	void Awake()
	{
		socialManager = GetComponent<SocialManager>();
	}
	
	
	
	// Use this for initialization
	void Start()
	{
		RefreshScore();
	}

	void OnApplicationPause(bool paused){
		if(!paused){
			RefreshScore();
		}
	}

	
	
	private bool FacebookAvailable()
	{
		return socialManager.IsConnectedToFB() && (Application.internetReachability != NetworkReachability.NotReachable);
	}
	
	
	
	public void ConnectedToFacebook()
	{
		RefreshScore();
	}

	// return true if it will report new high score
	public bool ReportScore(long score)
	{
		if(!FacebookAvailable()){
			return false;
		}
		if (currentScore == null) {
			RefreshScore(score);
		}else if (score > currentScore.Value) {
			DoReportScore(score);
			return true;
		}
		return false;
	}

	
	
	private void RefreshScore(long? scoreToReport = null)
	{
		if(!FacebookAvailable()){
			return;
		}

		// The player (the "user" query), then the scores of the player and the friends with the app.
		FB.API("me?fields=id,name", HttpMethod.GET, delegate(IGraphResult me) {
			// A failed or id-less player lookup stops the whole refresh and leaves the earlier
			// fields untouched.
			if (me.Error != null || !me.ResultDictionary.ContainsKey("id")) {
				Debug.LogError("FBScoreManager - player request failed: " + me.Error);
				return;
			}
			FBPlayer player = new FBPlayer();
			player.facebookId = (string)me.ResultDictionary["id"];
			player.name = me.ResultDictionary.ContainsKey("name") ? (string)me.ResultDictionary["name"] : null;
			// The scores request is nested inside the player callback so that the player's id is
			// known when the entries are split.
			FB.API("/app/scores", HttpMethod.GET, delegate(IGraphResult scores) {
				FBScoresParser parser = new FBScoresParser();
				if (scores.Error != null || !parser.ParseScoresResponse(scores.ResultDictionary)) {
					Debug.LogError("FBScoreManager - scores request failed: " + scores.Error);
					return;
				}
				// A player who never posted has no entry: a best of 0.
				long best = 0;
				List<FBScore> friends = new List<FBScore>();
				// The player's own entry sets the best, and every other entry goes into the
				// friends list, which keeps the parser's ascending order.
				foreach (FBScore entry in parser.scoreList) {
					if (entry.player.facebookId == player.facebookId) {
						best = entry.score.Value;
					} else {
						friends.Add(entry);
					}
				}
				currentPlayer = player;
				friendsScores = friends;
				currentScore = best;
				// A score queued by ReportScore is posted only if it is higher than the best just
				// loaded; for example, 150 against 200 is dropped.
				if (scoreToReport != null && scoreToReport.Value > best) {
					DoReportScore(scoreToReport.Value);
				}
			});
		});
	}
	
	
	
	private bool ParseScore(object response, out long value)
	{
		value = 0;
		if (response == null)
			return false;
		if (!(response is Hashtable))
			return false;
		
		Hashtable hashtableResponse = (Hashtable)response;
		
		// the results sit in an array for the "data" key
		if (!hashtableResponse.ContainsKey("data") || !(hashtableResponse["data"] is ArrayList))
			return false;
		
		// if the data array is empty, that means there was no data for this user
		if (((ArrayList)hashtableResponse["data"]).Count == 0)
			return true;
		
		Hashtable entryResponse = (Hashtable)((ArrayList)hashtableResponse["data"])[0];
		
		// score should be a key in the entry
		if (!entryResponse.ContainsKey("score"))
			return true;
		
		object scoreAsObject = NumberConverter.Convert(entryResponse["score"], typeof(Int64));
		if (scoreAsObject == null)
			return true;
		
		value = (Int64)scoreAsObject;
		return true;
	}
	
	
	
	private void DoReportScore(long score)
	{
		Dictionary<string, string> queries = new Dictionary<string, string>() {{"score", score.ToString()}};
		FB.API("/me/scores", HttpMethod.POST, delegate(IGraphResult result) {
			if (result.Error != null) {
				Debug.LogError("FBScoreManager - posting score failed: " + result.Error);
				return;
			}
			// currentScore is raised only after the post succeeds, so after a failure a later
			// ReportScore with the same score tries again.
			currentScore = score;
		}, queries);
	}

	public List<FBScore> BuildPresentableScoreList(){
		if (currentScore == null)
			return null;
		return BuildPresentableScoreList (currentScore.Value);
	}
	
	public List<FBScore> BuildPresentableScoreList(long newScore)
	{
		if(!socialManager.IsConnectedToFB() || friendsScores == null || currentPlayer == null)
			return null;
		
		// The friends list is copied so that adding the player's entry and sorting never change
		// the stored list.
		List<FBScore> scoreList = new List<FBScore>(friendsScores);
		FBScore currentPlayerEntry = new FBScore();
		currentPlayerEntry.player = currentPlayer;
		currentPlayerEntry.score = newScore;
		scoreList.Add(currentPlayerEntry);
		// This sorts highest first, and a missing score counts as 0; for example, friends at 120
		// and 300 with a new score of 200 give 300, 200, 120.
		scoreList.Sort(delegate(FBScore x, FBScore y) {
			return y.score.GetValueOrDefault().CompareTo(x.score.GetValueOrDefault());
		});
		
		return scoreList;
	}

	public FBTombstoneTracker BuildTombstoneTracker()
	{
		if(!socialManager.IsConnectedToFB() || friendsScores == null || currentPlayer == null)
			return null;

		// The tracker receives the friends' scores only, without the player, in the ascending
		// order built by the parser.
		return new FBTombstoneTracker(friendsScores);
	}
}
