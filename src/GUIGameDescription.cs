using UnityEngine;

/// <summary>
/// One game row of the main menu list: opponent, status, last move, time gap and portrait. Its
/// buttons send OnGameClicked, OnGameForfeitClicked or OnGameNotifyClicked with the game to
/// targetGameObject.
/// </summary>
public class GUIGameDescription : MonoBehaviour {
	public BSGame game;
	public GameObject targetGameObject;
	public UILabel nameLabel;
	public UILabel statusLabel;
	public UILabel lastUpdatedLabel;
	public UILabel timeDifferenceLabel;
	public UITextureHelper portrait;
	public GameObject forfeitButton;
	public GameObject notifyButton;
	public UIWidget backgroundDark;
	public UIWidget backgroundLight;

	private const string DEFAULT_PORTRAIT = "gui_sprite_defaultportrait";

	/// <summary>
	/// Returns the number of portraits fetched from the web: 1 for a Facebook opponent when loading
	/// is allowed, else 0.
	/// </summary>
	public int InitData(BSGame newGame, bool loadPortrait) {
		game = newGame;

		// A game with no opponent matched yet has no name.
		nameLabel.text = game.OtherName ?? "Searching...";
		statusLabel.text = game.GetUIStatusString();
		if (lastUpdatedLabel) {
			lastUpdatedLabel.text = game.GetLastUpdatedString();
		}
		if (timeDifferenceLabel) {
			timeDifferenceLabel.text = game.GetTimeDifferenceString() ?? string.Empty;
		}

		// A nudge only makes sense while a matched opponent has the move.
		if (notifyButton) {
			NGUITools.SetActive(notifyButton, game.GetSublist() == BSGameExtensions.Sublist.TheirTurn && game.OtherUuid != null);
		}

		if (!portrait) {
			return 0;
		}
		if (loadPortrait && game.OtherUserId.HasValue) {
			portrait.LoadImageFromWeb(string.Format("https://graph.facebook.com/{0}/picture?type=large", game.OtherUserId.Value));
			return 1;
		}
		portrait.LoadImageFromResources(DEFAULT_PORTRAIT);
		return 0;
	}

	public void OnRowClicked() {
		SendToTarget("OnGameClicked");
	}

	public void OnForfeitClicked() {
		SendToTarget("OnGameForfeitClicked");
	}

	public void OnNotifyClicked() {
		SendToTarget("OnGameNotifyClicked");
	}

	private void SendToTarget(string message) {
		if (targetGameObject) {
			targetGameObject.SendMessage(message, game, SendMessageOptions.DontRequireReceiver);
		}
	}
}
