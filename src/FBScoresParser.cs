/*
 * Turns a Graph API scores response into FBScore records that pair a player's id and name with a
 * score. ParseScoresResponse checks for a root dictionary with a "data" list, collects one entry
 * per player id that has both an id and a numeric score, and stores them sorted by score in
 * scoreList. The parser's state is reset on each call, so one instance can be reused and scoreList
 * always reflects only the latest response.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FBPlayer
{
    public string name;
    public string facebookId;
    public string profilePicUrl;

    public override string ToString()
    {
        return "[FBPlayer " + name + " (" + facebookId + ") - " + profilePicUrl + " ]";
    }
}

public class FBScore
{
    public FBPlayer player;
    /// <summary>
    /// The score is nullable so that ToString and the comparers can handle entries without one, and
    /// the comparers treat null as 0.
    /// </summary>
    public long? score;

    public FBScore()
    {
        // Each FBScore starts with an empty player, so player is never null unless it is later set
        // to null.
        player = new FBPlayer();
    }

    public override string ToString()
    {
        return score != null ? "[FBScore Player: " + player + " Score: " + score.Value + " points]" : "[FBScore Player: " + player + " ]";
    }
}

public class FBScoresParser
{
	private Dictionary<string, FBScore>		parsedValues;
	public List<FBScore>					scoreList;
	public FBPlayer							currentPlayer;

	public bool ParseScoresResponse(object response)
	{
        // Resetting first means that a rejected response leaves scoreList null rather than holding
        // the results of an earlier call.
        Reset();

		// responses in this class are generally dictionaries
		if (response == null || !(response is IDictionary))
		{
			Debug.LogError("FBScoresParser - response not a dictionary");
			return false;
		}
		
		IDictionary rootResponseDictionary = (IDictionary)response;
		// everything we'll be looking at is stored in the "data" key in these dictionaries
		if (!rootResponseDictionary.Contains("data"))
		{
			Debug.LogError("FBScoresParser - no data element in root");
			return false;
		}
		
		// the data element is a list of results as IDictionaries
		if (!(rootResponseDictionary["data"] is IList))
		{
			Debug.LogError("FBScoresParser - data element is not IList");
			return false;
		}
		
		ParseScores((IList)rootResponseDictionary["data"]);
		BuildScoreList();

		Debug.Log ("FBScoresParser - parsed scores, score list null? " + (scoreList == null));
		if (scoreList != null) {
			Debug.Log ("FBScoresParser - parsed scores, score list size: " + scoreList.Count);
		}
        // Once the checks above pass, scoreList has been set, so this returns true even when
        // "data" is empty and the list has no entries.
        return scoreList != null;
	}

    private void Reset()
    {
        parsedValues = new Dictionary<string, FBScore>();
        scoreList = null;
        currentPlayer = null;
    }


    /// <summary>
    /// Entries that are not dictionaries, or that lack a user id or a numeric score, are skipped
    /// without any error.
    /// </summary>
    private void ParseScores(IList scoresArray)
	{
		foreach (var currentEntry in scoresArray)
		{
			IDictionary entryDictionary = currentEntry as IDictionary;
			if (entryDictionary == null)
				continue;
			
			string playerId = null;
			string playerName = null;
			long? score = null;
			
			if(entryDictionary.Contains("user") && entryDictionary["user"] is IDictionary){
				playerId = (string)((IDictionary)entryDictionary["user"])["id"];
				playerName = (string)((IDictionary)entryDictionary["user"])["name"];
			}

			// "score" is a Number on Android and an NSNumber / __NSCFNumber on iOS. NSNumber marshals to Int64, but
			// Number marshals to int. Doing this to avoid InvalidCastException being thrown on Mono AOT.
			if (entryDictionary.Contains("score"))
			{
				object scoreAsObject = entryDictionary["score"];
				// Non-numeric score values are ignored, and numeric ones are widened to Int64
				// whatever type the platform delivered them in.
				if (NumberConverter.IsNumeric(scoreAsObject.GetType()))
				{
					scoreAsObject = NumberConverter.Convert(scoreAsObject, typeof(Int64));
					if (scoreAsObject != null)
					{
						score = (Int64)scoreAsObject;
					}
				}
			}else{
				Debug.LogError("FBScoresParser - doesn't contain 'score'");
			}
			
			// When one player id appears more than once, the first entry with a score is kept and
			// later entries are ignored.
			if (score != null && playerId != null && !parsedValues.ContainsKey(playerId))
			{
				FBPlayer player = new FBPlayer();
				player.facebookId = playerId;
				player.name = playerName;
				FBScore fbScore = new FBScore();
				fbScore.score = score;
				fbScore.player = player;
				parsedValues.Add(playerId, fbScore);
			}
		}
	}

	private List<FBScore> BuildScoreList(){
		scoreList = new List<FBScore>(parsedValues.Values);
		// This sorts in ascending order, so scores of 50, 10 and 30 come out as 10, 30, 50.
		scoreList.Sort(delegate(FBScore x, FBScore y) {
			return x.score.GetValueOrDefault().CompareTo(y.score.GetValueOrDefault());
		});
		return scoreList;
	}
}
