using UnityEngine;

/// <summary>
/// Tab header of a scrolling list. The lists stretch labelBGSprite to the title width (when
/// autoResizeLabelBG is set, with margins on each side) and tabSprite down over their rows.
/// </summary>
public class GUISectionHeader : MonoBehaviour {
	public UILabel Label;
	public Transform labelBGSprite;
	public Transform tabSprite;
	public bool autoResizeLabelBG = true;
	public float margins = 10f;

	public void SetTitle(string title) {
		Label.text = title;
	}
}
