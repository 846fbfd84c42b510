// Stand-in for NGUI's UISprite: the sprite name state only, no atlas.
public class UISprite : UIWidget
{
	public string spriteName;
}
