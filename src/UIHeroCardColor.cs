/*
 * Sets the hero card background color of the HeroItemScript on the same object, both in play and
 * in edit mode; setting changeColorNow reapplies the color on the next Update.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(HeroItemScript))]
public class UIHeroCardColor : GameBaseObject
{
	public bool 			changeColorNow = false;
	bool					mStarted = false;
	
	
	Color32[] cardColors = {new Color32(0x1D, 0x1C, 0x20, 0xFF ), // Brass
		new Color32(0x80, 0x16, 0x16, 0xFF ), // Red
		new Color32(0x0B, 0x52, 0x06, 0xFF ), // DkGreen
		new Color32(0xD0, 0xD5, 0xD1, 0xFF ), // Silver
		new Color32(0x98, 0x7E, 0x2C, 0xFF ), // Gold
		new Color32(0x1D, 0x2B, 0x67, 0xFF ), // Blue
		new Color32(0x1D, 0x2B, 0x67, 0xFF ), // Default
		new Color32(0x1D, 0x2B, 0x67, 0xFF )  // Default
	};

	// Use this for initialization
	void Start ()
	{
		mStarted = true;
		ChangeCardColors();	
	}
	
	void Update()
	{
		if (changeColorNow)
		{
			changeColorNow = false;
			ChangeCardColors();
		}
	}

	void ChangeCardColors()
	{
		// A call made before Start is deferred by raising changeColorNow, which Update handles
		// once started.
		if (mStarted == false)
		{
			changeColorNow = true;
			return;
		}
		
		
		
		
		HeroItemScript item = gameObject.GetComponent<HeroItemScript>();
		
		// Applies the first entry of cardColors.
		item.heroCardBackground.color = cardColors [0];	

		return;
	}
}
