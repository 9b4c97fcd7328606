// Replacement for NGUI 2.x's UISlicedSprite (a sprite drawn in nine slices): a UISprite.
public class UISlicedSprite : UISprite
{
}
