using UnityEngine;

/// <summary>
/// One row of the versus results: the round name, both times (0 means not run yet) and the round
/// winner's portrait, copied from the portrait passed in; no portrait hides it.
/// </summary>
public class GUIRoundDescription : MonoBehaviour {
	public UILabel roundLabel;
	public UILabel playerTimeLabel;
	public UILabel opponentTimeLabel;
	public UITexture winnerPortrait;

	private const string NO_TIME = "--";

	public void SetRound(string roundName, float playerTime, float opponentTime, GameState.WinState winState, UITextureHelper winner) {
		roundLabel.text = roundName;
		playerTimeLabel.text = FormatRoundTime(playerTime);
		opponentTimeLabel.text = FormatRoundTime(opponentTime);

		if (winnerPortrait != null) {
			UITexture winnerTexture = winner != null ? winner.GetComponent<UITexture>() : null;
			bool showWinner = winnerTexture != null && winState != GameState.WinState.Incomplete;
			if (showWinner) {
				winnerPortrait.mainTexture = winnerTexture.mainTexture;
			}
			NGUITools.SetActive(winnerPortrait.gameObject, showWinner);
		}
	}

	private string FormatRoundTime(float time) {
		return time > 0f ? FloatFormatter.FormatTime(time) : NO_TIME;
	}
}
