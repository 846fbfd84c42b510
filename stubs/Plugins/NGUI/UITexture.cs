// Stand-in for NGUI's UITexture: texture and UV rectangle state only.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
