// Replacement for NGUI 2.x's UIFilledSprite (a sprite drawn partly filled): a UISprite.
public class UIFilledSprite : UISprite
{
}
