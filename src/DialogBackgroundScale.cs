/*
 * At start, scales the background sprite to the screen's width and height in pixels, with Z scale
 * zero.
 */
using UnityEngine;

public class DialogBackgroundScale : GameBaseObject
{
	public UISlicedSprite background;
		
	void Start ()
	{
		float newWidth = Screen.width;
		float newHeight = Screen.height;
		background.transform.localScale = new Vector3(newWidth, newHeight, 0);
	}	
}
