using UnityEngine;

/// <summary>
/// A sprite animation driven by hand: each Step shows the next of frames on this object's UISprite,
/// wrapping round at the end.
/// </summary>
public class UIManualSpriteAnimation : MonoBehaviour
{
	public string[] frames;

	private int frame;

	public void Step()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (!sprite || frames == null || frames.Length == 0)
		{
			return;
		}
		frame = (frame + 1) % frames.Length;
		sprite.spriteName = frames[frame];
	}
}
