/*
 * Runs a character customization dialog. It spawns a palace scene and a male or female warcaster
 * model, asks the game engine for a player's card info, decodes the mod string into a dictionary
 * of per-feature byte values and applies those values to the model. Category buttons move the
 * camera, reset the idle timer and fill the control page with sliders whose starting positions are
 * read back from that dictionary. Every slider move, and Randomize, goes through
 * HandleSldScriptvalueChangedEvent, which stores the value and updates morph channels, scale,
 * textures or colors. LaunchWarcaster has to run first because it supplies the palace, camera and
 * spawn point; SavePressed serializes the dictionary back to the engine.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterModDialogScript : SubDialog
{
	#region variables
	
	/// <summary>
	/// The numeric values are the byte keys of moddingValues and of the saved JSON, so reordering
	/// or inserting members changes which stored value each feature reads. The implicit members
	/// continue from Heigth = 2, giving BodyFat 3 through ClothesOverlayIndexBuyable 24, and
	/// Randomize loops over every value below ModLast.
	/// </summary>
	public enum ModdableFeatures
	{
		None = 0,
		Width = 1,
		Heigth = 2,
		BodyFat,
		BodyMuscle,
		BodyChest,
		BodyWaist,
		BodyHips,
		FaceIndex,
		AngryExpression,
		SmileExpression,
		HeadgearIndex,			// 11
		HeadgearColorIndex,
		EyesIndex,				// 13
		SkinOverlayIndex,		// 14
		SkinColorIndex,			// 15
		ClothesOverlayIndex,	// 16
		ClothesColorIndex,		// 17
		ColorTrousersIndex,		// 18
		FacegearIndex,
		FacegearColorIndex,
		
		Gender,
		
		SkinOverlayIndexBuyable,	// 22
		EyesIndexBuyable,			// 23
		ClothesOverlayIndexBuyable,	// 24
		
		ModLast,				// last value, IMPORTANT, always keep as last one
	};
	
	/// <summary>
	/// Color tables indexed by a feature's stored index; the handlers read columns 1 to 3 of a row
	/// as red, green and blue on a 0 to 255 scale and divide by 255.
	/// </summary>
	private GameEngineLib.SharedConstantsColors colorMaps = new GameEngineLib.SharedConstantsColors();
	
	public UILabel charNameLabel;
	
	/// <summary>
	/// Spawn point for the model: this object when isControllable, otherwise the palace's
	/// warcaster_position set in LaunchWarcaster.
	/// </summary>
	private GameObject charPosition;
	
	public GameObject warcasterPrefabMale;
	public GameObject warcasterPrefabFemale;
	public GameObject sliderPrefab;
	public GameObject clickPrefab;
	
	/// <summary>
	/// Current model instance; InitWarcaster destroys and replaces it whenever the gender or the
	/// loaded data changes, and OnDestroy removes it.
	/// </summary>
	private GameObject warcaster;
	public GameObject warcaster_palacePrefab;
	
	private GameObject warcaster_palaceInstance;
	
	/// <summary>
	/// Morph component of the current model. Every slider handler writes through it, so
	/// InitWarcaster must have set it before any category button or slider fires.
	/// </summary>
	private Warcaster_morph mainMorph;
	
	public GameObject modComponentsContainer;
	public GameObject saveChangesObject;
	
	public UILabel randomizelabel;
	public UILabel sizeLabel;
	public UILabel upperBodyLabel;
	public UILabel lowerBodyLabel;
	public UILabel faceHairLabel;
	public UILabel skinLabel;
	public UILabel expressionEyesLabel;
	public UILabel faceGearLabel;
	public UILabel clothesTopLabel;
	public UILabel clothesBottomLabel;
	public UILabel saveButtonLabel;
	
	/// <summary>
	/// Bounds of the model's local x (width) and y (Heigth) scale; a slider value v from 0 to 1
	/// maps linearly to min + (max - min) * v.
	/// </summary>
	public static float scaleMinWidth = 0.47f;
	public static float scaleMaxWidth = 0.58f;
	public static float scaleMinHeigth = 0.46f;
	public static float scaleMaxHeigth = 0.55f;
	
	public UIButton maleSelect;
	public UIButton femaleSelect;
	
	public float cameraZoomTime = 0.5f;
	private Quaternion cameraOriginalRotation;
	
	private WarcasterPalaceScript palaceInstance;
	
	public ModControlsScript controlPage;
	
	/// <summary>
	/// Original button colors, read from maleSelect in Awake and used by SetGenderSelectColors to
	/// restore the button that is not selected.
	/// </summary>
	private Color origHoverColorSenders = Color.green;
	private Color origSendersSpriteColor = Color.green;
	private Color origSendersDefaultColor = Color.green;
	
	/// <summary>
	/// When true, Awake spawns the model on this object at once and Update skips the idle camera
	/// orbit and idle animation choice.
	/// </summary>
	public bool isControllable = false;
	private bool maleSelected = true;
	
	/// <summary>
	/// Seconds without interaction before the camera starts orbiting; each button and slider
	/// handler resets idleTimeRemaining to this value.
	/// </summary>
	public float idleTime = 5.0f;
	private float idleTimeRemaining;
	/// <summary>
	/// Degrees the idle orbit has turned, accumulated as a negative number so one RotateAround by
	/// this amount swings the camera back when interaction resumes.
	/// </summary>
	private float turnedAmount;
	
	/// <summary>
	/// Feature values keyed by ModdableFeatures number. Continuous features hold 0 to 100 and list
	/// features hold an index. For the skin, eyes and clothes pairs the handler keeps one of the
	/// free and Buyable entries in use and sets the other to 255.
	/// </summary>
	private Dictionary<byte, byte> moddingValues = new Dictionary<byte, byte>();
	/// <summary>
	/// JSON text last loaded from the engine or last saved; HasValuesChanged compares against it.
	/// </summary>
	private string currentModString = string.Empty;
	
	private uint currentPlayerId;
	
	/// <summary>
	/// Set only when card info for currentPlayerId arrives; SavePressed sends nothing before that.
	/// </summary>
	private bool dataReceived = false;
	
	#endregion variables
	
	void Awake()
	{
		idleTimeRemaining = idleTime;
		
		GuiCoreInit();
		
		charNameLabel.text = string.Empty;
		
		// Captured here, before SetGenderSelectColors first runs, so these are the button's
		// unaltered colors used later for the unselected state.
		origHoverColorSenders = maleSelect.hover;
		origSendersSpriteColor = maleSelect.gameObject.GetComponent<UISprite>().color;
		origSendersDefaultColor = maleSelect.defaultColor;
		
		LocalizeLabels();
		
		if( isControllable )
		{
			charPosition = this.gameObject;
			
			// InitWarcaster reads moddingValues[Gender], so the dictionary needs a Gender entry by
			// this point or the lookup throws KeyNotFoundException.
			InitWarcaster( maleSelected );
		}
		
		// Card info replies are handled for the lifetime of the dialog; OnDestroy removes this
		// subscription.
		gameEngine.playerCardInfoReceived += HandleGameEngineplayerCardInfoReceived;
	}
	
	/// <summary>
	/// Card info replies for any player arrive here, and only the one matching the id given to
	/// LaunchWarcaster is applied. It replaces the whole dictionary with the decoded mod string and
	/// respawns the model, whose gender comes from the Gender entry: 0 means male and any other
	/// value female, so the decoded data must contain that key.
	/// </summary>
	void HandleGameEngineplayerCardInfoReceived (PlayerInfosGetJSONMessage message)
	{
		LogError( "CharactermodDialogScript::HandleGameEngineplayerCardInfoReceived, player id: " + (message.playerUserId) );
		
		if( message.playerUserId == currentPlayerId )
		{
			dataReceived = true;
			
			charNameLabel.text = message.name;
			
			currentModString = message.mod;
			
			moddingValues = CommonUtils.JSonToCharacterData( message.mod );
			
			InitWarcaster( moddingValues[(byte)ModdableFeatures.Gender] == 0 );
		}
	}
	
	private void LocalizeLabels()
	{
		// Each label text is looked up by its key through Language, once during Awake.
		randomizelabel.text = Language.Get( "%%BTN_RANDOMIZE" );
		sizeLabel.text = Language.Get( "%%BTN_SIZE" );
		upperBodyLabel.text = Language.Get( "%%BTN_UPPERBODY" );
		lowerBodyLabel.text = Language.Get( "%%BTN_LOWERBODY" );
		faceHairLabel.text = Language.Get( "%%BTN_FACEANDHAIR" );
		skinLabel.text = Language.Get( "%%BTN_SKIN" );
		expressionEyesLabel.text = Language.Get( "%%BTN_EXPRESSIONEYES" );
		faceGearLabel.text = Language.Get( "%%BTN_FACEGEARS" );
		clothesTopLabel.text = Language.Get( "%%BTN_CLOTHESTOP" );
		clothesBottomLabel.text = Language.Get( "%%BTN_CLOTHESBOTTOM" );
		saveButtonLabel.text = Language.Get( "%%BTN_SAVE_CHANGES" );
	}
	
	/// <summary>
	/// The new modifier hides any inherited OnDestroy rather than overriding it. Destroys the model
	/// and palace, then detaches from the engine event so a late reply cannot reach a destroyed
	/// dialog.
	/// </summary>
	new void OnDestroy()
	{
		GameObject.DestroyImmediate( warcaster );
		
		GameObject.DestroyImmediate( warcaster_palaceInstance );
		
		if( gameEngine != null )
		{
			gameEngine.playerCardInfoReceived -= HandleGameEngineplayerCardInfoReceived;
		}
	}
	
	/// <summary>
	/// Entry point for showing a player: clears dataReceived, builds the palace that supplies
	/// camera and spawn point, and requests the card info. The model is spawned only later, when
	/// the reply reaches HandleGameEngineplayerCardInfoReceived.
	/// </summary>
	public void LaunchWarcaster( uint playerId )
	{
		dataReceived = false;
		
		currentPlayerId = playerId;
		
		// Only the local player's own character gets the modding controls; the save object starts
		// hidden in both cases.
		if( playerId == gameEngine.PlayerId() )
		{
			modComponentsContainer.SetActive( true );
			saveChangesObject.SetActive( false );
		}
		else
		{
			modComponentsContainer.SetActive( false );
			saveChangesObject.SetActive( false );
		}
		
		warcaster_palaceInstance = GameObject.Instantiate( warcaster_palacePrefab ) as GameObject;
		// In world view the palace is moved to z = 10, keeping its x and y.
		if( gUIStateManager.state == ViewStates.viewStates.worldView )
		{
			warcaster_palaceInstance.transform.position = new Vector3( warcaster_palaceInstance.transform.position.x, 
				warcaster_palaceInstance.transform.position.y, 10f );
		}
		
		palaceInstance = warcaster_palaceInstance.GetComponent<WarcasterPalaceScript>();
		
		charPosition = palaceInstance.warcaster_position;
		
		SetGenderSelectColors();
		
		gameEngine.GetPlayerCardInfo( playerId );
	}
	
	// isMale: true - male, false - female
	private void InitWarcaster( bool isMale )
	{
		// Destroys any existing model first, so at most one instance exists, then spawns the
		// prefab for the requested gender at charPosition and applies every stored value through
		// SetValues. It needs palaceInstance for the camera and a Gender key in moddingValues.
		LogError( "CharactermodDialogScript::InitWarcaster - is male: " + isMale );
		
		if( warcaster != null )
		{
			GameObject.DestroyImmediate( warcaster );
			warcaster = null;
		}
		
		if( warcaster == null )
		{
			if( isMale )
			{
				warcaster = GameObject.Instantiate( warcasterPrefabMale, 
				charPosition.transform.position, charPosition.transform.rotation ) as GameObject;
			}
			else
			{
				warcaster = GameObject.Instantiate( warcasterPrefabFemale, 
				charPosition.transform.position, charPosition.transform.rotation ) as GameObject;
			}
		
			warcaster.animation.CrossFade( "pc_idle" );
			
			mainMorph = warcaster.GetComponent<Warcaster_morph>();	
			// The new model gets the palace camera, which all later camera moves and the idle
			// orbit use.
			mainMorph.warcaster_camera = palaceInstance.cam;
			
			cameraOriginalRotation = mainMorph.warcaster_camera.transform.rotation;
			
			mainMorph.SetValues( moddingValues, false );
			
			// maleSelected is taken from the stored Gender entry rather than the argument, so the
			// button highlight follows the data.
			maleSelected = moddingValues[ (byte)ModdableFeatures.Gender ] == 0;
			SetGenderSelectColors();
		}
	}
	
	private void Randomize()
	{
		// Gives each feature below ModLast except Gender a random value from 0.00 to 0.99 in steps
		// of 0.01, since Random.Range with int bounds excludes the upper one. Each value is routed
		// through the slider handler so storage and visuals stay in step. Then it plays one of two
		// casting clips, chosen 50/50, and queues pc_idle to follow.
		Log( "CharacterModDialog::Randomize" );
		
		if( mainMorph.morph != null )
		{
			Log( "CharacterModDialog::Randomize - morpher not null, number of channels: " + mainMorph.morph.NumChannels() );
			
			// The loop starts at None, which like the Buyable members has no case of its own in
			// the handler and ends in its default branch after its value is stored.
			for (int i = (int)ModdableFeatures.None; i < (int)ModdableFeatures.ModLast; i++) 
			{
				if( i != (int)ModdableFeatures.Gender )
				{
					HandleSldScriptvalueChangedEvent( (ModdableFeatures)i, UnityEngine.Random.Range( 0, 100 ) / 100.0f );		
				}
			}
			
			int randomAnimationPicker = UnityEngine.Random.Range( 0, 100 );
			if( randomAnimationPicker < 50 )
			{
				warcaster.animation.CrossFade( "pc_casting" );	
			}
			else
			{
				warcaster.animation.CrossFade( "pc_casting2" );
			}
			
			warcaster.animation.CrossFadeQueued( "pc_idle" );
		}
	}

	void Update()
	{
		// Runs only for a non-controllable dialog that has a model and camera. While
		// idleTimeRemaining is below zero the camera orbits the model's position about the world
		// up axis at 10 degrees per second, and turnedAmount records the opposite turn.
		if( warcaster != null && isControllable == false && mainMorph != null && mainMorph.warcaster_camera != null)
		{
			idleTimeRemaining -= Time.deltaTime;
			if( idleTimeRemaining < 0 )
			{
				mainMorph.warcaster_camera.transform.RotateAround( warcaster.gameObject.transform.position, Vector3.up, 10f * Time.deltaTime );
				turnedAmount -= (10f * Time.deltaTime);
			}
			else
			{
				// Once a handler resets the timer, one rotation by turnedAmount returns the camera
				// to where the orbit began. For example, after three seconds of orbit turnedAmount
				// is -30, so the camera turns back 30 degrees in one frame and the sum is cleared.
				mainMorph.warcaster_camera.transform.RotateAround( warcaster.gameObject.transform.position, Vector3.up, turnedAmount );
				turnedAmount = 0;
			}
			
			// When the component's clip name contains idle and nothing is playing, one of four
			// idle clips is chosen; Random.Range(0, 4) yields 0 to 3, each equally likely.
			if( warcaster.animation.clip.name.Contains( "idle" ) && warcaster.animation.isPlaying == false )
			{
				int randomIdle = UnityEngine.Random.Range( 0, 4 );
				
				if( randomIdle == 0 )
				{
					warcaster.animation.CrossFade( "pc_idle" );	
				}
				else if( randomIdle == 1 )
				{
					warcaster.animation.CrossFade( "pc_idle2" );	
				}
				else if( randomIdle == 2 )
				{
					warcaster.animation.CrossFade( "pc_idle3" );	
				}
				else 
				{
					warcaster.animation.CrossFade( "pc_idle4" );	
				}
			}
		}
	}
	
	#region controlPageEvents
	
	private void MalePressed()
	{
		// Sends the camera back to its original position, sets Gender to 0 and respawns the male
		// prefab; InitWarcaster then reapplies all other stored values to the new model.
		idleTimeRemaining = idleTime;
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", this.palaceInstance.cameraOriginalPosition, "time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		maleSelected = true;
		moddingValues[ (byte)ModdableFeatures.Gender ] = (byte)0;
		InitWarcaster( true );
		SetGenderSelectColors();
	}
	
	private void FemalePressed()
	{
		// Same steps as MalePressed, but stores Gender 1 and spawns the female prefab.
		idleTimeRemaining = idleTime;
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", this.palaceInstance.cameraOriginalPosition, "time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		maleSelected = false;
		moddingValues[ (byte)ModdableFeatures.Gender ] = (byte)1;
		InitWarcaster( false );
		SetGenderSelectColors();
	}
	
	private void SetGenderSelectColors()
	{
		// The selected button takes the original hover color as its sprite and default color and
		// white as hover; the other button gets the original colors back, so one button looks
		// selected.
		maleSelect.hover = maleSelected ? Color.white : origHoverColorSenders;
		maleSelect.gameObject.GetComponent<UISprite>().color = maleSelected ? origHoverColorSenders : origSendersSpriteColor;
		maleSelect.defaultColor = maleSelected ? origHoverColorSenders : origSendersDefaultColor;
		
		femaleSelect.hover = maleSelected == false ? Color.white : origHoverColorSenders;
		femaleSelect.gameObject.GetComponent<UISprite>().color = maleSelected == false ? origHoverColorSenders : origSendersSpriteColor;
		femaleSelect.defaultColor = maleSelected == false ? origHoverColorSenders : origSendersDefaultColor;
	}
	
	// pressed when clicked on the Sizes button
	private void SizeClicked()
	{
		// Each category handler follows the same order: move the camera, reset the idle timer,
		// call controlPage.Initialize, then add one slider per placeholder, tag it with its
		// feature and subscribe the shared handler.
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", this.palaceInstance.cameraOriginalPosition, "time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		float scaleDifference = scaleMaxWidth - scaleMinWidth;
		
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_WIDTH" );
		modSlider.currentFeature = ModdableFeatures.Width;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		// Inverse of the handler's width mapping, (x - min) / (max - min). For example,
		// localScale.x 0.525 gives 1 - 0.055 / 0.11 = 0.5, and the handler maps 0.5 back to 0.47 +
		// 0.055 = 0.525.
		modSlider.slider.sliderValue = 1 - ( scaleMaxWidth - warcaster.transform.localScale.x ) / scaleDifference;
		
		scaleDifference = scaleMaxHeigth - scaleMinHeigth;
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		// Same inverse for height over the 0.46 to 0.55 range; a localScale.y of 0.505 gives 0.5.
		modSlider.slider.sliderValue = 1 - ( scaleMaxHeigth - warcaster.transform.localScale.y ) / scaleDifference; 
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_HEIGTH" );
		modSlider.currentFeature = ModdableFeatures.Heigth;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder3, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		// Continuous features store 0 to 100, so dividing by 100 gives the slider position;
		// BodyFat 50 sits at the middle, where neither fat morph is applied.
		modSlider.slider.sliderValue = moddingValues[(byte)ModdableFeatures.BodyFat] / 100.0f;
		modSlider.titleLabel.text =  Language.Get( "%%DESCR_MOD_WEIGTH" ); // "Weight";
		modSlider.currentFeature = ModdableFeatures.BodyFat;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
	}
	
	// pressed when clicked on the "Upper body" button on main page
	private void UpperBodyClicked()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", 
							mainMorph.cameraUpperBodyPosition.transform, 
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );

		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		// Both stored values are read before the sliders are added, and each slider starts at
		// value / 100.
		byte currentMuscle = moddingValues[ (byte)ModdableFeatures.BodyMuscle ];
		byte currentChest = moddingValues[ (byte)ModdableFeatures.BodyChest ];
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_MUSCLE" );
		modSlider.currentFeature = ModdableFeatures.BodyMuscle;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.sliderValue =  currentMuscle / 100.0f;
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_CHEST" );
		modSlider.currentFeature = ModdableFeatures.BodyChest;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.sliderValue = currentChest / 100.0f;
		
	}
	
	// pressed when clicked on the "Lower body" button on main page
	private void LowerBodyClicked()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", 
							mainMorph.cameraLowerBodyPosition.transform,
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );

		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		byte currentHips = moddingValues[ (byte)ModdableFeatures.BodyHips ];
		byte currentWaist = moddingValues[ (byte)ModdableFeatures.BodyWaist ];
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_HIPS" );
		modSlider.currentFeature = ModdableFeatures.BodyHips;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.sliderValue = currentHips / 100.0f;
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_WAIST" );
		modSlider.currentFeature = ModdableFeatures.BodyWaist;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.sliderValue = currentWaist / 100.0f;
	}
	
	// pressed when user toggles the skin & skincolor button on page
	private void SkinPressed()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", this.palaceInstance.cameraOriginalPosition, "time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_SKIN_COLOR" );
		modSlider.currentFeature = ModdableFeatures.SkinColorIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		// Discrete sliders get one step per entry and a position of index / (count - 1), so the
		// last entry sits at 1.0.
		modSlider.slider.numberOfSteps = colorMaps.SkinToneColors.GetLength(0);
		modSlider.slider.sliderValue = (float)moddingValues[ (byte)ModdableFeatures.SkinColorIndex ] / (float)( colorMaps.SkinToneColors.GetLength(0) - 1 );

		// Free and buyable skins share one slider, free ones first and buyable ones after. With 4
		// free and 3 buyable skins, a stored buyable index 2 becomes position 6 of 0..6, which is
		// 1.0, and free index 3 becomes 3 / 6 = 0.5.
		byte skinFree = moddingValues[ (byte)ModdableFeatures.SkinOverlayIndex ];
		byte skinBuyable = moddingValues[ (byte)ModdableFeatures.SkinOverlayIndexBuyable ];
		byte skinIndex = 0;
		
		if( skinBuyable != 255 )
		{
			skinIndex = (byte)(skinBuyable + mainMorph.skins.Length );
		}
		else
		{
			skinIndex = skinFree;
		}
		
		// Both entries being 255 means no overlay is recorded, and the slider then shows the first
		// position.
		if( skinIndex == 255 )
		{
			skinIndex = 0;
		}
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_SKIN_TEXTURE" );
		modSlider.currentFeature = ModdableFeatures.SkinOverlayIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = mainMorph.skins.Length + mainMorph.skinsBuyable.Length;
		modSlider.slider.sliderValue = (float)skinIndex / (float)( mainMorph.skins.Length + mainMorph.skinsBuyable.Length - 1 );
	}
	
	// pressed when user toggles face & hair button on page
	private void FaceAndHairPressed()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", mainMorph.cameraFacePosition.transform, 
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		string[] names = mainMorph.morph.GetChannelNames();
		List<string> faceNames = new List<string>();
		
		// Face sliders count only morph channels whose name starts with Face_; Substring(0, 5)
		// throws ArgumentOutOfRangeException for any channel name shorter than five characters.
		for (int i = 0; i < names.Length; i++) 
		{
			if( names[i].Substring( 0, 5 ) == "Face_" )
			{
				faceNames.Add( names[i] );
			}
		}
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_FACE" );
		modSlider.currentFeature = ModdableFeatures.FaceIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = faceNames.Count;
		// With 4 face channels, a stored face 2 places the slider at 2 / 3, about 0.67.
		modSlider.slider.sliderValue = (float)moddingValues[ (byte)ModdableFeatures.FaceIndex ] / (float)( faceNames.Count - 1 );
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_HEAD_GEAR" );
		modSlider.currentFeature = ModdableFeatures.HeadgearIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = mainMorph.headGears.Length;
		modSlider.slider.sliderValue = (float)moddingValues[ (byte)ModdableFeatures.HeadgearIndex ] / (float)( mainMorph.headGears.Length - 1 );
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder3, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_COLOR" ); 
		modSlider.currentFeature = ModdableFeatures.HeadgearColorIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		// Headgear color gets one step per row of the hair and headgear table, positioned at index
		// / (rows - 1).
		modSlider.slider.numberOfSteps = colorMaps.HairAndHeadgearColors.GetLength(0);
		
		modSlider.slider.sliderValue = (float)moddingValues[ (byte)ModdableFeatures.HeadgearColorIndex ] / (float)( colorMaps.HairAndHeadgearColors.GetLength(0) - 1 );
	}
	
	// pressed when user toggles the expression & eyes button on page
	private void ExpressionEyesClicked()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", mainMorph.cameraFacePosition.transform, 
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		byte currentSmile = moddingValues[ (byte)ModdableFeatures.SmileExpression ];
		byte currentAnger = moddingValues[ (byte)ModdableFeatures.AngryExpression ];
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_SMILE" );
		modSlider.currentFeature = ModdableFeatures.SmileExpression;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.sliderValue = currentSmile / 100.0f;
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_GRIN" );
		modSlider.currentFeature = ModdableFeatures.AngryExpression;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.sliderValue = currentAnger / 100.0f;
		
		// Eyes use the same free-then-buyable slider layout as skins, with 255 marking the entry
		// not in use.
		byte freeEye = moddingValues[ (byte)ModdableFeatures.EyesIndex ];
		byte buyableEye = moddingValues[ (byte)ModdableFeatures.EyesIndexBuyable ];
		byte index = 0;
		
		if( buyableEye != 255 )
		{
			index = (byte)(buyableEye + mainMorph.eyes.Length );
		}
		else
		{
			index = freeEye;
		}
		
		if( index == 255 )
		{
			index = 0;
		}
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder3, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_EYES" ); 
		modSlider.currentFeature = ModdableFeatures.EyesIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = mainMorph.eyes.Length + mainMorph.eyesBuyable.Length;
		
		modSlider.slider.sliderValue = (float)index / (float)( mainMorph.eyes.Length + mainMorph.eyesBuyable.Length - 1 );
	}
	
	private void FaceGearClicked()
	{
		// Only moves the camera to the face view; it neither resets the idle timer nor builds
		// sliders.
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", mainMorph.cameraFacePosition.transform, 
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
	}
	
	// pressed when user toggles the pants button on page
	private void BottomClothesClicked()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", mainMorph.cameraLowerBodyPosition.transform, 
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		// Trousers read their color index from the same clothes color table the top uses.
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_COLOR" );
		modSlider.currentFeature = ModdableFeatures.ColorTrousersIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = colorMaps.ClothesColors.GetLength(0);
		
		modSlider.slider.sliderValue = (float)moddingValues[ (byte)ModdableFeatures.ColorTrousersIndex ] / (float)( colorMaps.ClothesColors.GetLength(0) - 1 );
		
	}
	
	// pressed when user toggles the top clothes button on page
	private void UpperClothesClicked()
	{
		iTween.MoveTo( mainMorph.warcaster_camera.gameObject
			, iTween.Hash( "position", mainMorph.cameraUpperBodyPosition.transform, 
							"time", cameraZoomTime, "easetype", iTween.EaseType.easeInBack ) );
		
		idleTimeRemaining = idleTime;
		
		controlPage.Initialize();
		
		// Clothes patterns use the same free-then-buyable slider layout as skins and eyes.
		byte free = moddingValues[ (byte)ModdableFeatures.ClothesOverlayIndex ];
		byte buyable = moddingValues[ (byte)ModdableFeatures.ClothesOverlayIndexBuyable ];
		byte index = 0;
		
		if( buyable != 255 )
		{
			index = (byte)(buyable + mainMorph.clothes.Length );
		}
		else
		{
			index = free;
		}
		
		if( index == 255 )
		{
			index = 0;
		}
		
		GameObject newSlider = NGUITools.AddChild( controlPage.placeHolder1, sliderPrefab );
		ModValueSlider modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_CLOTH_PATTERN" ); 
		modSlider.currentFeature = ModdableFeatures.ClothesOverlayIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = mainMorph.clothes.Length + mainMorph.clothesBuyable.Length;
		modSlider.slider.sliderValue = (float)index / (float)( mainMorph.clothes.Length + mainMorph.clothesBuyable.Length - 1 );
		
		newSlider = NGUITools.AddChild( controlPage.placeHolder2, sliderPrefab );
		modSlider = newSlider.GetComponent<ModValueSlider>();
		modSlider.titleLabel.text = Language.Get( "%%DESCR_MOD_COLOR" ); 
		modSlider.currentFeature = ModdableFeatures.ClothesColorIndex;
		modSlider.valueChangedEvent += HandleSldScriptvalueChangedEvent;
		modSlider.slider.numberOfSteps = colorMaps.ClothesColors.GetLength(0);
		modSlider.slider.sliderValue = (float)moddingValues[ (byte)ModdableFeatures.ClothesColorIndex ] / (float)( colorMaps.ClothesColors.GetLength(0) - 1 );
		
	}
	
	#endregion controlPageEvents
	
	#region sliderEvents
	
	private void HandleSldScriptvalueChangedEvent(ModdableFeatures feature, float val )
	{
		// Shared handler for every slider and for Randomize. It first stores val * 100 truncated
		// to a byte, so 0.5 becomes 50, then resets the idle timer and applies the feature. The
		// cases for list features then overwrite that stored number with the chosen index.
		if( moddingValues.ContainsKey( (byte)(int)feature ) )
		{
			moddingValues[ (byte)(int)feature ] = (byte)( val * 100.0f );
		}
		else
		{
			moddingValues.Add( (byte)(int)feature, (byte)( val * 100.0f ) );
		}
		
		idleTimeRemaining = idleTime;
		
		// Channel names are fetched once; morph channels are addressed by their position in this
		// array.
		string[] names = mainMorph.morph.GetChannelNames();
		
		switch( feature )
		{
	   	case ModdableFeatures.Width: // width
		
			// Linear map onto the width range: val 0.5 gives 0.47 + 0.11 * 0.5 = 0.525. Only x
			// changes; y and z are kept.
			float newScaleDifference = scaleMaxWidth - scaleMinWidth;
			newScaleDifference *= val;
			warcaster.transform.localScale = new Vector3( scaleMinWidth + newScaleDifference, 
				warcaster.transform.localScale.y, warcaster.transform.localScale.z );
			break;
		
		case ModdableFeatures.Heigth: // heigth;
			// Linear map onto the height range: val 1.0 gives 0.55 and val 0 gives 0.46, with x
			// and z kept.
			float newScaleDifferenceHeigth = scaleMaxHeigth - scaleMinHeigth;
			newScaleDifferenceHeigth *= val;
			warcaster.transform.localScale = new Vector3( 
				warcaster.transform.localScale.x, scaleMinHeigth + newScaleDifferenceHeigth,
				warcaster.transform.localScale.z );
			break;
		
		case ModdableFeatures.BodyFat: // body fat
			// If value 0-49, use body fat decrease morph. 50 is no morph. 51 - 100 body fat increase morph
			
			float fatDecreaseVal = val;
			float fatIncreaseVal = val;
			
			// For val 0.75 the increase channel gets (0.25 / 0.5) * 100 = 50 percent and the
			// decrease channel 0. For val 0.2 the decrease channel gets (1 - 0.4) * 100 = 60
			// percent. At exactly 0.5 both are 0.
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Body_fat_increase" )
				{
					if( fatDecreaseVal >= 0.5f )
					{
						fatDecreaseVal -= 0.5f;
						mainMorph.morph.SetPercent( i, (fatDecreaseVal / 0.5f) * 100.0f );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
				else if( names[ i ] == "Body_fat_decrease" )
				{
					if( fatIncreaseVal <= 0.5f )
					{
						mainMorph.morph.SetPercent( i, (1 - (fatIncreaseVal / 0.5f)) * 100 );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
			}
			
			
			break;
			
		case ModdableFeatures.BodyChest: // chest
			
			// Same split around 0.5 as body fat, applied to the Body_chest_increase and
			// Body_chest_decrease channels.
			int valueInt = (int)(val * 100.0f);
			float decreaseVal = val;
			float increaseVal = val;
			
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Body_chest_increase" )
				{
					if( decreaseVal >= 0.5f )
					{
						decreaseVal -= 0.5f;
						mainMorph.morph.SetPercent( i, (decreaseVal / 0.5f) * 100.0f );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
				else if( names[ i ] == "Body_chest_decrease" )
				{
					if( increaseVal <= 0.5f )
					{
						mainMorph.morph.SetPercent( i, (1 - (increaseVal / 0.5f)) * 100 );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
			}
			
			break;
			
		case ModdableFeatures.BodyMuscle: // muscle
			
			// A single channel set straight to the truncated percentage, so val 0.5 gives 50.
			int valueInt2 = (int)(val * 100.0f);
			
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Body_muscle" )
				{
					mainMorph.morph.SetPercent( i, (float)valueInt2 );
				}
			}
			
			break;
			
		case ModdableFeatures.BodyWaist: // waist
			
			// Same split around 0.5 as body fat, applied to the Body_waist channels.
			int valueInt3 = (int)(val * 100.0f);
			
			float waistDecreaseVal = val;
			float waistIncreaseVal = val;
			
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Body_waist_increase" )
				{
					if( waistDecreaseVal >= 0.5f )
					{
						waistDecreaseVal -= 0.5f;
						mainMorph.morph.SetPercent( i, (waistDecreaseVal / 0.5f) * 100.0f );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
				else if( names[ i ] == "Body_waist_decrease" )
				{
					if( waistIncreaseVal <= 0.5f )
					{
						mainMorph.morph.SetPercent( i, (1 - (waistIncreaseVal / 0.5f)) * 100 );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
			}
			
			break;
			
		case ModdableFeatures.BodyHips: // hips
			
			// Same split around 0.5 as body fat, applied to the Body_hips channels.
			int valueInt4 = (int)(val * 100.0f);
			
			float hipsDecreaseVal = val;
			float hipsIncreaseVal = val;
			
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Body_hips_increase" )
				{
					if( hipsDecreaseVal >= 0.5f )
					{
						hipsDecreaseVal -= 0.5f;
						mainMorph.morph.SetPercent( i, (hipsDecreaseVal / 0.5f) * 100.0f );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
				else if( names[ i ] == "Body_hips_decrease" )
				{
					if( hipsIncreaseVal <= 0.5f )
					{
						mainMorph.morph.SetPercent( i, (1 - (hipsIncreaseVal / 0.5f)) * 100 );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
			}
			
			break;
			
		case ModdableFeatures.SkinColorIndex:
			
			// Rounds (count - 1) * val, the inverse of how SkinPressed sets the slider. For
			// example, with 10 tones, val 1.0 gives 9. val 0.46 gives 4.
			int skinColorIndex = Mathf.RoundToInt( ( colorMaps.SkinToneColors.GetLength(0) - 1 ) * val );
			
			if( skinColorIndex == colorMaps.SkinToneColors.GetLength(0) )
			{
				skinColorIndex--;
			}
			
			moddingValues[ (byte)(int)feature ] = (byte)skinColorIndex;
			
			// Reads the current skin color first so its alpha is kept, then replaces red, green
			// and blue from columns 1 to 3 of the chosen row.
			Color newSkinColor = mainMorph.shadersBody.renderer.material.GetColor( "_ColorSkin");
			newSkinColor.r = colorMaps.SkinToneColors[skinColorIndex,1] / 255.0f;
			newSkinColor.g = colorMaps.SkinToneColors[skinColorIndex,2] / 255.0f;
			newSkinColor.b = colorMaps.SkinToneColors[skinColorIndex,3] / 255.0f;
			
			mainMorph.shadersBody.renderer.material.SetColor("_ColorSkin", newSkinColor);
			
			break;
			
		case ModdableFeatures.SkinOverlayIndex:
			// Truncates over the combined free-then-buyable range. With 4 free and 3 buyable
			// skins, val 0.5 gives (int)3.0 = 3, a free skin, and val 1.0 gives 6, buyable index
			// 2.
			int index = (int)( (mainMorph.skins.Length + mainMorph.skinsBuyable.Length - 1) * val ); 
			
			LogError( "Skin overlay index changed: " + index );
			
			if( index >= mainMorph.skins.Length + mainMorph.skinsBuyable.Length)
			{
				index--;
			}
			
			LogError( "Skin overlay index changed after minus: " + index );
			
			// A buyable choice stores its index within skinsBuyable and marks the free entry 255;
			// the free branch does the reverse, so after this case only one of the pair holds a
			// real index.
			if( index >= mainMorph.skins.Length )
			{
				LogError( "Skin overlay index is byuable" );
				
				index -= mainMorph.skins.Length;
				
				LogError( "Skin overlay index is byuable, index: " + index );
				
				moddingValues[ (byte)ModdableFeatures.SkinOverlayIndexBuyable ] = (byte)index;
				moddingValues[ (byte)(int)feature ] = (byte)255;
				
				// Only the matching texture is applied, to the _OverlaySkin slot of the body
				// material.
				for (int i = 0; i < mainMorph.skinsBuyable.Length; i++)
				{
					if( i == index )
					{
						mainMorph.shadersBody.renderer.material.SetTexture( "_OverlaySkin", mainMorph.skinsBuyable[i] );	
					}
				}
			}
			else
			{
				LogError( "Skin overlay index is free" );
				moddingValues[ (byte)ModdableFeatures.SkinOverlayIndexBuyable ] = (byte)255;
				moddingValues[ (byte)(int)feature ] = (byte)index;
				
				for (int i = 0; i < mainMorph.skins.Length; i++)
				{
					if( i == index )
					{
						mainMorph.shadersBody.renderer.material.SetTexture( "_OverlaySkin", mainMorph.skins[i] );	
					}
				}
			}
			
			break;
			
		case ModdableFeatures.HeadgearIndex:
		
			// Truncates over headGears: with 5 entries, val 0.6 gives (int)2.4 = 2. The loop then
			// shows only that entry and hides the rest, skipping null slots.
			index = (int)( (mainMorph.headGears.Length - 1) * val ); 
			
			if( index > mainMorph.headGears.Length )
			{
				index--;
			}
			
			moddingValues[ (byte)(int)feature ] = (byte)index;
			
			for (int i = 0; i < mainMorph.headGears.Length; i++)
			{
				if( i == index )
				{
					if( mainMorph.headGears[i] != null )
					{
						mainMorph.headGears[i].SetActive( true );
					}
				}
				else
				{
					if( mainMorph.headGears[i] != null )
					{
						mainMorph.headGears[i].SetActive( false );
					}
				}
			}
			
			break;
			
		case ModdableFeatures.HeadgearColorIndex:
			
			// Multiplies by the row count, and the guard folds val 1.0 onto the last row. With 8
			// rows, val 0.5 gives 4, and val 1.0 gives 8, which then becomes 7.
			int headgearColorIndex = (int)(colorMaps.HairAndHeadgearColors.GetLength(0) * val);
			
			if( headgearColorIndex >= colorMaps.HairAndHeadgearColors.GetLength(0) )
			{
				headgearColorIndex--;
			}
			
			moddingValues[ (byte)(int)feature ] = (byte)headgearColorIndex;
			
			// A new color with alpha 1 goes to the _Color of every non-null headgear, so all
			// headgears share one color, hidden ones included.
			Color newHeadGearColor = new Color();
			newHeadGearColor.a = 1f;
			newHeadGearColor.r = colorMaps.HairAndHeadgearColors[headgearColorIndex,1] / 255.0f;
			newHeadGearColor.g = colorMaps.HairAndHeadgearColors[headgearColorIndex,2] / 255.0f;
			newHeadGearColor.b = colorMaps.HairAndHeadgearColors[headgearColorIndex,3] / 255.0f;
			
			for (int i = 0; i < mainMorph.headGears.Length; i++)
			{
				if( mainMorph.headGears[i] != null )
				{
					mainMorph.headGears[i].renderer.material.SetColor( "_Color", newHeadGearColor );	
				}
			}
			break;
			
		case ModdableFeatures.FaceIndex:
			
			// Rebuilds the Face_ channel list the same way FaceAndHairPressed does, so the slider
			// and this index count the same channels. With 4 face channels, val 0.5 gives index 2
			// and val 1.0 gives 4, which becomes 3.
			List<string> groupedFaceNames = new List<string>();
		
			for (int i = 0; i < names.Length; i++) 
			{
				if( names[i].Substring( 0, 5 ) == "Face_" )
				{
					groupedFaceNames.Add( names[i] );
				}
			}
			
			int faceIndex = (int)( groupedFaceNames.Count * val );
			
			if( faceIndex >= groupedFaceNames.Count )
			{
				faceIndex--;
			}
			
			moddingValues[ (byte)(int)feature ] = (byte)faceIndex;
			
			// The chosen face channel also selects the body's main texture through SetMainTexture.
			SetMainTexture( groupedFaceNames[ faceIndex ] );
			
			// Only the chosen face channel ends at 100 percent; every other Face_ channel is set
			// to 0.
			for (int i = 0; i < names.Length; i++) 
			{
				if( names[i].Substring( 0, 5 ) == "Face_" )
				{
					if( groupedFaceNames[ faceIndex ] == names[i] )
					{
						mainMorph.morph.SetPercent( i, 100 );
					}
					else
					{
						mainMorph.morph.SetPercent( i, 0 );
					}
				}
			}			
			
			break;
			
		// These features keep the val * 100 stored above but change nothing on the model.
		case ModdableFeatures.FacegearIndex:
			
			break;
			
		case ModdableFeatures.FacegearColorIndex:
	
			break;
			
		
		case ModdableFeatures.AngryExpression: // angered expression
			
			// Straight percentage on the Gesture_angry channel, so val 0.5 gives 50.
			int angeredExpression = (int)( val * 100.0f );
			
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Gesture_angry" )
				{
					mainMorph.morph.SetPercent( i, (float)angeredExpression );
				}
			}
			
			break;
			
		
		case ModdableFeatures.SmileExpression: // smileExpression
			
			// Straight percentage on the Gesture_smile channel, in the same way as the angry
			// expression.
			int smileExpression = (int)( val * 100.0f );
			
			for (int i = 0; i < names.Length; i++)
			{
				if( names[ i ] == "Gesture_smile" )
				{
					mainMorph.morph.SetPercent( i, (float)smileExpression );
				}
			}
			
			break;
				
		case ModdableFeatures.ClothesOverlayIndex:
			
			// Same free-then-buyable truncation as skin overlays, applied to clothes and
			// clothesBuyable, writing _OverlayClothes and the ClothesOverlayIndexBuyable entry.
			int clothesIndex = (int)( (mainMorph.clothes.Length + mainMorph.clothesBuyable.Length - 1) * val ); 
			if( clothesIndex > mainMorph.clothes.Length + mainMorph.clothesBuyable.Length )
			{
				clothesIndex--;
			}
			
			if( clothesIndex >= mainMorph.clothes.Length)
			{
				clothesIndex -= mainMorph.clothes.Length;
				moddingValues[ (byte)ModdableFeatures.ClothesOverlayIndexBuyable ] = (byte)clothesIndex;
				moddingValues[ (byte)(int)feature ] = (byte)255;
				
				for (int i = 0; i < mainMorph.clothesBuyable.Length; i++)
				{
					if( i == clothesIndex )
					{
						mainMorph.shadersBody.renderer.material.SetTexture( "_OverlayClothes", mainMorph.clothesBuyable[i] );	
					}
				}
			}
			else
			{
				moddingValues[ (byte)ModdableFeatures.ClothesOverlayIndexBuyable ] = (byte)255;
				moddingValues[ (byte)(int)feature ] = (byte)clothesIndex;
			
				for (int i = 0; i < mainMorph.clothes.Length; i++)
				{
					if( i == clothesIndex )
					{
						mainMorph.shadersBody.renderer.material.SetTexture( "_OverlayClothes", mainMorph.clothes[i] );	
					}
				}
			}
			
			break;
			
		case ModdableFeatures.ClothesColorIndex:
			
			// Keeps the current alpha of _ColorDress and indexes the table by val * count with the
			// last row clamped; with 10 rows, val 0.35 gives 3.
			Color newClothesColor = mainMorph.shadersBody.renderer.material.GetColor( "_ColorDress");
			int clothesColorIndex = (int)( val * colorMaps.ClothesColors.GetLength(0) ); 
			
			if( clothesColorIndex >= colorMaps.ClothesColors.GetLength(0) )
			{
				clothesColorIndex--;
			}
			
			moddingValues[ (byte)(int)feature ] = (byte)clothesColorIndex;
				
			newClothesColor.r = colorMaps.ClothesColors[clothesColorIndex,1] / 255.0f;
			newClothesColor.g = colorMaps.ClothesColors[clothesColorIndex,2] / 255.0f;
			newClothesColor.b = colorMaps.ClothesColors[clothesColorIndex,3] / 255.0f;
			
			mainMorph.shadersBody.renderer.material.SetColor("_ColorDress", newClothesColor);
			
			break;
			
		case ModdableFeatures.ColorTrousersIndex:
						
			// Same indexing as the top's color, over the same clothes table, written to
			// _ColorTrousersBoots.
			Color newClothesTrouserColor = mainMorph.shadersBody.renderer.material.GetColor( "_ColorTrousersBoots");
			int clothesTrousersColorIndex = (int)( val * colorMaps.ClothesColors.GetLength(0) ); 
			
			if( clothesTrousersColorIndex >= colorMaps.ClothesColors.GetLength(0) )
			{
				clothesTrousersColorIndex--;
			}
			
			moddingValues[ (byte)(int)feature ] = (byte)clothesTrousersColorIndex;
				
			newClothesTrouserColor.r = colorMaps.ClothesColors[clothesTrousersColorIndex,1] / 255.0f;
			newClothesTrouserColor.g = colorMaps.ClothesColors[clothesTrousersColorIndex,2] / 255.0f;
			newClothesTrouserColor.b = colorMaps.ClothesColors[clothesTrousersColorIndex,3] / 255.0f;
			
			mainMorph.shadersBody.renderer.material.SetColor("_ColorTrousersBoots", newClothesTrouserColor);
			
			break;
			
		case ModdableFeatures.EyesIndex:
			
			index = 0;
			
			LogError( "Eyes raw value: " + val );
			
			// Eyes round rather than truncate. With 3 free and 2 buyable eyes, val 0.75 gives
			// round(3.0) = 3, which is buyable index 0, and val 0.6 gives round(2.4) = 2, a free
			// eye.
			index = Mathf.RoundToInt( ( mainMorph.eyes.Length + mainMorph.eyesBuyable.Length - 1 ) * val ); 
			
			LogError( "Eyes index changed: " + index );
			
			if( index > mainMorph.eyes.Length + mainMorph.eyesBuyable.Length )
			{
				index--;
			}
			
			LogError( "Eyes index changed after minus: " + index );
			
			if( index >= mainMorph.eyes.Length)
			{
				index -= mainMorph.eyes.Length;
				
				LogError( "Eyes index, is buyable: " + index );
				
				moddingValues[ (byte)ModdableFeatures.EyesIndexBuyable ] = (byte)index;
				moddingValues[ (byte)(int)feature ] = (byte)255;
				
				for (int i = 0; i < mainMorph.eyesBuyable.Length; i++)
				{
					if( i == index )
					{
						// The chosen eye texture goes into _MainTex of the separate eyes material,
						// not the body material.
						mainMorph.shadersEyes.renderer.material.SetTexture( "_MainTex", mainMorph.eyesBuyable[i] );
					}
				}
			}
			else
			{
				moddingValues[ (byte)ModdableFeatures.EyesIndexBuyable ] = (byte)255;
				moddingValues[ (byte)(int)feature ] = (byte)index;
				
				LogError( "Eyes index, is free: " + index );
				for (int i = 0; i < mainMorph.eyes.Length; i++)
				{
					if( i == index )
					{
						mainMorph.shadersEyes.renderer.material.SetTexture( "_MainTex", mainMorph.eyes[i] );
					}
				}
			}

			break;
			
		// Gender has its own buttons; the value stored above is the only effect here.
		case ModdableFeatures.Gender:
			
			// do nothing, gender is changed via different methods
			
			break;
			
		// Reached by None and the Buyable members, which Randomize passes in; their value has
		// already been stored at the top of the handler.
		default:
			LogError( "CharacterModDialogScript::HandleSldScriptvalueChangedEvent - unknown feature: " + feature + ", did you forget to set it, did you? You did? I knew it!" );
			break;
		}
	}

	#endregion sliderEvents

	private void SetMainTexture( string name )
	{
		// Picks a body main texture by a skin-tone word: the first of white, black or asian found
		// in the face channel name is searched for in the names of mainMorph.faces, and the first
		// texture whose name contains it is applied.
		string nameKey = string.Empty;
		
		if( name.Contains( "white" ) )
		{
			nameKey = "white";
		}
		else if( name.Contains( "black" ) )
		{
			nameKey = "black";
		}
		else if( name.Contains( "asian" ) )
		{
			nameKey = "asian";
		}
		
		for (int i = 0; i < mainMorph.faces.Length; i++) 
		{
			if( mainMorph.faces[ i ].name.Contains( nameKey ) )
			{
				mainMorph.shadersBody.renderer.material.SetTexture( "_MainTex", mainMorph.faces[ i ] );	
				break;
			}
		}
	}
	
	public bool HasValuesChanged()
	{
		// Serializes the dictionary the same way SavePressed does, with double quotes turned into
		// single quotes, and reports a change when the text differs from currentModString. The
		// comparison is on text, not values, so a difference in formatting alone also counts as a
		// change.
		string json = MiniJSONWarCaster.Json.Serialize( moddingValues );
		
		json = json.Replace("\"", "'");
		
		int result = json.CompareTo( currentModString );
		
		LogError( "CharacterModDialogScript::HasValuesChanged - has changed: " + result );
		
		return result != 0;
	}
	
	public void SavePressed()
	{
		LogError( "CharacterModDialog::SavePressed - array length: " + moddingValues.Count );
		// Sends only after card info has arrived and only for the local player's own character.
		// The sent JSON becomes currentModString, so HasValuesChanged returns false until the next
		// edit.
		if( dataReceived && currentPlayerId == gameEngine.PlayerId() )
		{
			string json = MiniJSONWarCaster.Json.Serialize( moddingValues );
		
			json = json.Replace("\"", "'");
			
			currentModString = json;
			
			LogError( "CharacterModDialog::SavePressed - to json: " + json );
			
			gameEngine.SetMyModInfo( json );
		}
	}
}
