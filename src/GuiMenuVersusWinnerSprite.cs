/*
 * Exposes the frame sprite that the versus menu renames to show who is leading or has won.
 */
using UnityEngine;

public class GuiMenuVersusWinnerSprite : MonoBehaviour
{
	public UISprite winnerSprite;
}
