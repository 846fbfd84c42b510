using UnityEngine;

/// <summary>
/// Button group of the versus screen; the screen sets the play button to PLAY, NEXT or REMATCH.
/// </summary>
public class GUIButtonGroupData : MonoBehaviour {
	public UILabel playButtonLabel;

	public void SetPlayButtonText(string text) {
		playButtonLabel.text = text;
	}
}
