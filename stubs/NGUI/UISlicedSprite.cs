// Stand-in for NGUI's UISlicedSprite: a nine-sliced UISprite. Slicing only changes how it would be
// drawn, so here it is a UISprite.
public class UISlicedSprite : UISprite
{
}
