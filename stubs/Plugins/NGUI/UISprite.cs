// Replacement for NGUI 2.x's UISprite: holds the name of the atlas sprite it shows. Nothing is drawn.
public class UISprite : UIWidget
{
	public string spriteName;
}
