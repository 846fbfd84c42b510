using System.Collections.Generic;


/// <summary>
/// Reports the friend whose score the player has just passed during a run; call CheckTombstone
/// repeatedly with the rising score.
/// </summary>
public class FBTombstoneTracker{

	private List<FBScore> scoreList;
	private long previousScore;

	public FBTombstoneTracker(List<FBScore> scoreList){
		this.scoreList = new List<FBScore>(scoreList);
		previousScore = 0;
	}

	/// <summary>
	/// Finds the first listed friend whose score lies in (previous score, score]; with previous
	/// 100, score 250 and friends at 300 and 200, the 300 entry fails and 200 is returned. At most
	/// one name is returned per call.
	/// </summary>
	public bool CheckTombstone(long score, out string name){

		FBScore foundScore = null;
		for (int i=0; i<scoreList.Count; i++) {
			FBScore currentScore = scoreList[i];
			if(currentScore.score == null)
				continue;

			long currentScoreVal = currentScore.score.Value;
			if(previousScore < currentScoreVal && currentScoreVal <= score){
				foundScore = currentScore;
				break;
			}else if(score > currentScoreVal){
				break; // since list is sorted, if the new score is > the current, stop
			}
		}

		// Updated whether or not a friend was found, so the same friend is never reported twice.
		previousScore = score; // save new score as old

		if(foundScore != null){
			name = foundScore.player.name;
			return true;
		}
		name = null;
		return false;
	}
}
