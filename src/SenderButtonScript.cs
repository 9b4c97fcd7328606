/*
 * A sender list button that shows selection, unread state and presence.
 */
using UnityEngine;

public class SenderButtonScript : GameBaseObject {

	public UISprite background;
	public UILabel label;
	public UISprite unreadIcon;
	public UILabel unreadValue;
    public PresenceIconScript presence;
	
	private bool isSelected = false;
	public UISprite coaLeaderIcon;
	public UISprite coaDepIcon;

    #region Base methods
	
	private void Start()
	{
		background.color = UIFontStyle.SpriteHeaderColor;
	}
	
	#endregion
	
	#region Set methods
	
	/// <summary>
	/// Acts only when the selection changes. Selected shows the background and light text.
	/// Unselected uses useThis for admins and dark text otherwise. Changing only isAdmin or useThis
	/// does nothing.
	/// </summary>
	public void SetSelected(bool selected, Color32 useThis, bool isAdmin = false)
	{
		if (isSelected != selected)
		{
			isSelected = selected;
			background.gameObject.SetActive(isSelected);
			if (isSelected) {
				label.GetComponent<UIFontStyle>().SetColor(UIFontStyle.LightFontColor(), true);
			} else if (isAdmin)
			{
				label.GetComponent<UIFontStyle>().SetColor(useThis, true);
			}
			else
			{
				label.GetComponent<UIFontStyle>().SetColor(UIFontStyle.DarkFontColor(), true);
			}
			
		}
	}
	
	public void SetUnread(bool unread)
	{
		unreadIcon.gameObject.SetActive(unread);
	}
	
	#endregion
}
