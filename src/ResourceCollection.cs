/*
 * Groups the label, sliders and sprites of one resource display, set in the editor. It has no
 * behavior of its own.
 */
using UnityEngine;

public class ResourceCollection : MonoBehaviour 
{
	
	public UILabel label;
	public UISlider slider;
	public UISlider sliderStash;
	public UISprite background;
	public UISprite icon;
	public UIFilledSprite foreground;
	
}
