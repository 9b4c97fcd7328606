/*
 * Colors a presence sprite by how many hours have passed since the player was present, in five
 * bands: zero, under 24, under 72, under 240, and 240 or more.
 */
using UnityEngine;

public class PresenceIconScript : MonoBehaviour 
{
	public void SetPresence(byte hours)
	{
		UISprite sprite = GetComponent<UISprite>();
		
		// A byte tops out at 255, so the last band covers 240 to 255.
		if(hours == 0)
		{			
			sprite.color = new Color32(0x72, 0xc3, 0x3e,0xff);
		}
	 	else if (hours < 24)
	    {
			sprite.color = new Color32(0x4d, 0x7f, 0xe1,0xff);
		}	
		else if (hours < 72)
		{
			sprite.color = new Color32(0xf3, 0xff, 0x26,0xff);
		}
		else if (hours < 240)
		{
			sprite.color = new Color32(0xa7, 0xa2, 0x9c,0xff);
		}
		else
		{
			sprite.color = new Color32(0xd8, 0x42, 0x1b,0xff);
		}
			
		sprite.alpha = 1.0f;
	}
}
