/*
 * Sets the attached UILabel's font, color and effect from the preset in selectLabel, and also
 * offers shared Color32 values and helpers to other UI code. Start sets mStarted and applies the
 * preset. Later reapplies happen when changeColorNow is raised, and Update consumes the flag once.
 * SetColor stores an override color that replaces the preset color on every apply until
 * DisableSetColor clears it. ChangeToOriginalColor writes back the label color captured at
 * SetColor. Fonts come from GameEngine's FontManager.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UIFontStyle : GameBaseObject {

	/// <summary>
	/// The numbers are fixed explicitly, and Unity serializes enum fields as integers, so
	/// renumbering would change presets already chosen on scene objects.
	/// </summary>
	public enum LabelDetails
	{
		ParagDark 						= 0,
		ParagLight 						= 1,
		ParagLightOutline 				= 2,
		ParagLight18Shadow 				= 3,
		ParagLightTightShadow 			= 4,
		ParagItalicLightTight 			= 5,
		ParagAccent 					= 6,
		Header2Dark						= 7,
		Header2Light					= 8,
		Header3Dark						= 9,
		Header3Light					= 10,
		Header3AccentShadow				= 11,
		ParagAccentShadow				= 12,
		Header3LightShadow				= 13,
		ParagLightThin					= 14,
		Header3FancyFontAccent			= 15,
		Header3FancyFontDark			= 16,
		Header3FancyFontLight			= 17,
		ButtonFont						= 18,
		Header2AccentShadow				= 19,
		ParagItalicDarkTight			= 20,
		ParagBrown						= 21,
		ParagBrownItalic				= 22,
		ParagItalicBeige				= 23,
		ParagBeige						= 24,
		ParagLight18BoldShadow			= 25,
		ParagBeige18BoldShadow			= 26,
		Header2LightShadow				= 27,
		ParagDarkTightShadow			= 28,
		ParagDarkInputField				= 29,
		Header3FancyFontAccentShadow	= 30,
		Header2LightShadow20			= 31,
	}
	
	public LabelDetails selectLabel;
	/// <summary>
	/// Besides callers, SetColor, DisableSetColor and pre-Start calls also raise this to request a
	/// reapply.
	/// </summary>
	public bool changeColorNow 	= false;
	
	private bool mStarted 		= false;
	
	/// <summary>
	/// True from SetColor until DisableSetColor. While it is true, each apply uses overrideColor
	/// instead of the preset color.
	/// </summary>
	private bool overrideColorSet;

	/// <summary>
	/// The label color as read by the last SetColor call that passed its check;
	/// ChangeToOriginalColor restores this value.
	/// </summary>
	private Color	originalColor;

	/// <summary>
	/// Color.black converts to Color32 (0,0,0,255). The value only matters while overrideColorSet
	/// is true.
	/// </summary>
	private Color32 overrideColor = Color.black;

	public static Color32 NotEnoughResources 
		= new Color32(233, 102, 60, 255);
	public static Color32 EnoughResources 
		= new Color32(79, 218, 53, 255);
	public static Color32 BuildingAtMax 
		= new Color32(209, 71, 253, 255);			//purple
	public static Color32 BuildingInProgress 
		= new Color32(0, 255, 255, 255);			//cyan
	public static Color32 BuildingInQueue 
		= new Color32(109, 117, 255, 255);			//blue
	
	public static Color32 ErrorFontColor()
	{
		return new Color32(233, 100, 64, 255);
	}
	
	public static Color32 ErrorFontColorDark()
	{
		return new Color32(180, 38, 0, 255);
	}
	
	public static Color32 GreenFontColor()
	{									
		return new Color32(145, 211, 80, 255);
	}
	
	public static float 	SpriteAlphaValue 	= 0.4f;
	/// <summary>
	/// Must stay above SpriteSelectedColor, because static fields initialize in textual order; if
	/// moved below, SpriteSelectedColor would read an alpha of 0.
	/// </summary>
	private static byte 	sprite_alpha 		= 90; 
	public static Color32 	SpriteSelectedColor = new Color32(196, 175, 133, sprite_alpha);
	public static Color32 	SpriteHeaderColor	= new Color32(108, 91,	72,	165);
	
	public static Color32 	SpriteHighlightColor= new Color32(255, 255, 255, 127);  //Semi Transparent White

	public static Color32 	SpriteListItemEvenColor= new Color32(243, 239, 230, 64);  //Semi Transparent Almost White beige
	public static Color32 	SpriteListItemOddColor= new Color32(255, 242, 219, 127);  //Semi Transparent Brown

	public static Color32 	SpriteListItemRedColor= new Color32(197, 28, 28, 90);  //Semi Transparent Red

	/// <summary>
	/// The preset colors are static fields read at each apply, so reassigning one at runtime
	/// changes every label applied afterward. DarkFontColor and LightFontColor return copies of
	/// DarkColor and LightColor, since Color32 is a struct.
	/// </summary>
	public static Color32 	LightColor			= new Color32(243, 239, 230, 255);
	public static Color32 	DarkColor			= new Color32(25, 23, 21, 255);
	private static Color32 	DarkBrown			= new Color32(39, 32, 27, 255);
	public static Color32 	AccentColor			= new Color32(255, 191, 29, 255);
	public static Color32 	LightBrown 			= new Color32(91, 75, 59, 255);

	public static Color32 DarkFontColor()
	{
		return new Color32(DarkColor.r, DarkColor.g, DarkColor.b, DarkColor.a);
	}
	
	public static Color32 LightFontColor()
	{
		return new Color32(LightColor.r, LightColor.g, LightColor.b, LightColor.a);
	}

	public static Color32 BeigeColor		 = new Color32(237, 222, 191, 255);

	private static Color32 ButtonColor		 = new Color32(68, 56, 45, 255);
	/// <summary>
	/// These feed the ButtonFont preset: ButtonShadowColor becomes the label's effect color and
	/// ButtonHoverColor becomes the parent button's hover color.
	/// </summary>
	private static Color32 ButtonShadowColor = new Color32(223, 203, 153, 255);
	private static Color32 ButtonHoverColor	 = new Color32(197, 197, 197, 255);

	/// <summary>
	/// newColor is compared with originalColor through the implicit Color32-to-Color conversion,
	/// and changeNow forces the update even when they are equal. originalColor is re-read from the
	/// label on each accepted call. For example, SetColor(A), an Update, then SetColor(B) leaves
	/// originalColor at A, because the label already shows A.
	/// </summary>
	public void SetColor(Color32 newColor, bool changeNow = false)
	{
		if(newColor != originalColor || changeNow == true)
		{
			originalColor = this.gameObject.GetComponent<UILabel>().color;
			
			overrideColor = newColor;
			
			overrideColorSet = true;
			
			changeColorNow = true;
		}
	}
	
	/// <summary>
	/// This does not clear the override, so the next reapply puts overrideColor back on the label.
	/// </summary>
	public void ChangeToOriginalColor()
	{
		if(overrideColorSet == true)
		{
			this.gameObject.GetComponent<UILabel>().color = originalColor;
		}
	}
	
	/// <summary>
	/// On the next Update the preset color returns, because overrideColorSet is now false.
	/// </summary>
	public void DisableSetColor()
	{
		overrideColor = Color.black;
		overrideColorSet = false;
		
		changeColorNow = true;
	}

	void Start()
	{
		mStarted = true;

		ChangeFontDetails();
	}
	
	void Update() 
	{	
		if(changeColorNow == true)
		{
			changeColorNow = false;

			ChangeFontDetails();
		}
	}
	
	/// <summary>
	/// Before Start this only raises changeColorNow; Start applies the preset anyway.
	/// </summary>
	private void ChangeFontDetails()
	{
		if(mStarted == false)
		{
			changeColorNow = true;
			return;
		}

		ChangeLabelDetails(gameObject.GetComponent<UILabel>());
	}

	private void ChangeLabelDetails(UILabel label)
	{
		// Without an engine the method returns quietly. Update has already cleared changeColorNow,
		// so nothing retries until the flag is raised again.
		if(GameEngine.Instance() == null) return;

		// This is the fallback color when no case matches; in that case the label's font is left
		// as it was.
		Color32 color = DarkColor;

		FontManager fontManager = GameEngine.Instance().fontManager;

		// Each case picks the color and font for its preset, and some cases also set effectStyle;
		// the check after the switch decides whether that effect survives.
		switch(selectLabel)
		{
			case LabelDetails.ParagDark:
				color = DarkColor;
			
				label.font 			= fontManager.openSans18Semibold;
				break;
			
			case LabelDetails.ParagLight:
				color = LightColor;

				label.font 			= fontManager.openSans18Semibold;
				break;

			case LabelDetails.ParagBrown:
				color = LightBrown;
				
				label.font 			= fontManager.openSans18Semibold;
				break;

			case LabelDetails.ParagBrownItalic:
				color = LightBrown;
				
				label.font 			= fontManager.openSans18Italic;
				break;

			case LabelDetails.ParagLightThin:
				color = LightColor;
				
				label.font 			= fontManager.openSans18Semibold;
				break;

			case LabelDetails.ParagLightOutline:
				color 				= LightColor;

				label.font 			= fontManager.openSans18Semibold;
				label.effectStyle 	= UILabel.Effect.Outline;
				break;
			
			case LabelDetails.ParagLight18Shadow:
				color 				= LightColor;
				
				label.font 			= fontManager.openSans18Semibold;
				label.effectStyle 	= UILabel.Effect.Shadow;
				break;
				
			case LabelDetails.ParagLightTightShadow:
				color 				= LightColor;
				
				label.font 			= fontManager.openSans18Regular;
				label.effectStyle 	= UILabel.Effect.Shadow;
				break;
			
			case LabelDetails.ParagItalicLightTight:
				color 				= LightColor;
				
				label.font 			= fontManager.openSans18Italic;
				break;

			case LabelDetails.ParagAccent:
				color 				= AccentColor;
				
				label.font 			= fontManager.openSans18Semibold;
				break;

			case LabelDetails.ParagAccentShadow:
				color				= AccentColor;
				
				label.font			= fontManager.openSans18Semibold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;
				
			case LabelDetails.Header2Dark:
				color				= DarkColor;
				
				label.font			= fontManager.openSans24Bold;
				break;
				
			case LabelDetails.Header2Light:
				color				= LightColor;
				
				label.font			= fontManager.openSans24Bold;
				break;
				
			case LabelDetails.Header3Dark:
				color				= DarkColor;
				
				label.font			= fontManager.openSans22Bold;
				break;
			
			case LabelDetails.Header3Light:
				color				= LightColor;
				
				label.font			= fontManager.openSans22Bold;
				break;
			
			case LabelDetails.Header3LightShadow:
				color				= LightColor;
				
				label.font			= fontManager.openSans22Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;

			case LabelDetails.Header3AccentShadow:
				color				= AccentColor;
				
				label.font			= fontManager.openSans22Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;

			case LabelDetails.Header3FancyFontLight:
				color				= LightColor;
				
				label.font			= fontManager.fancyFont30Italic;
				break;

			case LabelDetails.Header3FancyFontDark:
				color				= DarkBrown;
				
				label.font			= fontManager.fancyFont30Italic;
				break;

			case LabelDetails.Header3FancyFontAccent:
				color				= AccentColor;
				
				label.font			= fontManager.fancyFont30Italic;
				break;

			case LabelDetails.Header3FancyFontAccentShadow:
				color				= AccentColor;
				
				label.font			= fontManager.fancyFont30Italic;
				label.effectStyle 	= UILabel.Effect.Shadow;
				break;
		
			case LabelDetails.ButtonFont:
				color				= DarkColor;

				label.font			= fontManager.openSans18Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				label.effectColor	= ButtonShadowColor;

				// The ButtonFont preset expects the label to have a parent transform, which may
				// carry the UIButton; the hover color is set only when it does.
				UIButton button		= label.transform.parent.GetComponent<UIButton>();
				if(button != null)
				{
					button.hover	= ButtonHoverColor;
				}
				break;

			case LabelDetails.Header2AccentShadow:
				color				= AccentColor;
				
				label.font			= fontManager.openSans24Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;

			case LabelDetails.ParagItalicDarkTight:
				color				= DarkColor;
				
				label.font			= fontManager.openSans18Italic;
				break;

			case LabelDetails.ParagItalicBeige:
				color				= BeigeColor;
				
				label.font			= fontManager.openSans18Italic;
				break;

			case LabelDetails.ParagBeige:
				color				= BeigeColor;
				
				label.font			= fontManager.openSans18Regular;
				break;

			case LabelDetails.ParagLight18BoldShadow:
				color				= LightColor;

				label.font			= fontManager.openSans18Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;

			case LabelDetails.ParagBeige18BoldShadow:
				color				= BeigeColor;
				
				label.font			= fontManager.openSans18Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;

			case LabelDetails.Header2LightShadow:
				color				= LightColor;
				
				label.font			= fontManager.openSans24Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;

			case LabelDetails.ParagDarkTightShadow:
				color				= DarkColor;

				label.font			= fontManager.openSans18Regular;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;
			
			case LabelDetails.ParagDarkInputField:
				color				= DarkColor;

				label.font			= fontManager.openSans18Regular;
				break;

			case LabelDetails.Header2LightShadow20:
				color				= LightColor;
				
				label.font			= fontManager.openSans24Bold;
				label.effectStyle	= UILabel.Effect.Shadow;
				break;
		}
		
		// Presets not in this list end with effectStyle None, whatever their case set. This also
		// clears an effect left over from a previously applied preset.
		if(selectLabel != LabelDetails.ParagLightOutline
		   && selectLabel != LabelDetails.ParagLight18Shadow
		   && selectLabel != LabelDetails.ParagAccentShadow
		   && selectLabel != LabelDetails.Header3LightShadow
		   && selectLabel != LabelDetails.ParagLightTightShadow
		   && selectLabel != LabelDetails.Header3AccentShadow
		   && selectLabel != LabelDetails.ButtonFont
		    && selectLabel != LabelDetails.Header2AccentShadow
			&& selectLabel != LabelDetails.ParagLight18BoldShadow
			&& selectLabel != LabelDetails.ParagBeige18BoldShadow
			&& selectLabel != LabelDetails.Header2LightShadow
			&& selectLabel != LabelDetails.Header3FancyFontAccentShadow )
		{
			label.effectStyle 	= UILabel.Effect.None;
		}

		// The override replaces only the color; font and effect still follow selectLabel.
		if(overrideColorSet == true)
		{
			label.color = overrideColor;
		}
		else
		{
			label.color = color;
		}
		
		//bring labels a bit forwards to avoid collision with sprites
		label.transform.localPosition = new Vector3(label.transform.localPosition.x, 
		                                            				label.transform.localPosition.y, -4f);

		// This runs after the font and position are set, so it works from the new font.
		label.MakePixelPerfect();

		// This scale is set after MakePixelPerfect and replaces whatever scale that call produced,
		// fixing it at 20 by 20.
		if(selectLabel == LabelDetails.Header2LightShadow20)
		{
			label.transform.localScale = new Vector3(20f, 20f, 1f);
		}
	}
}
