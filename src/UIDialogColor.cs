/*
 * Tints the sliced or plain sprite on this object with a fixed Color32 chosen by selectColor. The
 * tint is applied at Start and again whenever changeColorNow is set, and ExecuteInEditMode makes
 * this work in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIDialogColor : MonoBehaviour {

	public enum DialogBackground
	{
		SolidDark 					= 0,
		SolidMedium 				= 1,
		SolidLight 					= 2,
		TransDark 					= 3,
		TransMedium 				= 4,
		TransLight 					= 5,
		SolidDark2 					= 6,
	}
	
	public DialogBackground selectColor;
	public bool changeColorNow 	= false;
	
	private bool mStarted 		= false;

	void Start()
	{
		mStarted = true;
		ChangeBackgroundColor();
	}

	void Update() 
	{	
		// Setting the flag from the inspector or from code causes one recolor on the next Update,
		// after which the flag clears.
		if(changeColorNow == true)
		{
			changeColorNow = false;
			
			ChangeBackgroundColor();
		}
	}
	
	private void ChangeBackgroundColor()
	{
		// A call before Start only raises the flag, so Update applies the color later.
		if(mStarted == false)
		{
			changeColorNow = true;
			return;
		}
		
		// UISlicedSprite is tried first, then UISprite; if neither is present, nothing changes.
		UIWidget sprite = gameObject.GetComponent<UISlicedSprite>();
		if(sprite == null)
		{
			sprite = gameObject.GetComponent<UISprite>();
		}
		
		if(sprite != null)
		{
			sprite.color = GetColor(selectColor);
		}
	}

	/// <summary>
	/// A value outside the enum falls through to opaque white (255,255,255,255).
	/// </summary>
	private Color32 GetColor(DialogBackground color)
	{
	
		if(color == DialogBackground.SolidDark)
		{
			return new Color32(47, 69, 99, 255);
		}
		else if(color == DialogBackground.SolidMedium)
		{
			return new Color32(93, 90, 83, 255);
		}
		else if(color == DialogBackground.SolidLight)
		{
			return new Color32(62, 90, 129, 255);
		}
		else if(color == DialogBackground.TransDark)
		{
			return new Color32(8, 8, 8, 245);
		}
		else if(color == DialogBackground.TransMedium)
		{
			return new Color32(39, 32, 27, 132);
		}
		else if(color == DialogBackground.TransLight)
		{
			return new Color32(76, 73, 82, 117);
		}
		else if(color == DialogBackground.SolidDark2)
		{
			return new Color32(53, 51, 47, 255);
		}
		else
		{
			return new Color32(255, 255, 255, 255);
		}
	}



	
}
