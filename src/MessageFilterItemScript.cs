/*
 * Shows a filter's unread count with its icon and hides both at zero. Any other value, negatives
 * included, is shown.
 */
using UnityEngine;

public class MessageFilterItemScript : MonoBehaviour
{

	public UILabel unreadAmount;
	public UISprite unreadIcon;
	
	public void SetUnreadAmount(int amount)
	{
		if (amount == 0)
		{
			unreadAmount.gameObject.SetActive(false);
			unreadIcon.gameObject.SetActive(false);
		}
		else
		{
			unreadAmount.gameObject.SetActive(true);
			unreadIcon.gameObject.SetActive(true);
			unreadAmount.text = amount + "";
		}
	}
}
