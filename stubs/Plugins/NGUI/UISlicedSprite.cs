// Stand-in for NGUI's UISlicedSprite: a UISprite (nine-slicing is drawing only).
public class UISlicedSprite : UISprite
{
}
