/*
 * Drives a settings popup where a strip of three tabs switches between the profile, game settings
 * and account panels. The panels edit the player name, town name, description, language, time
 * format and sound. Awake and OnEnable wire handlers and load current values. Initialize can run
 * repeatedly because it removes each handler it adds before adding it again. Update enables each
 * change button only while its input differs from a stored original, and server replies or player
 * card info refresh those originals. Name and town edits go to the game server, the description to
 * the game engine, and language and time format to LanguageWrapper.
 */
using UnityEngine;
using System;
using GameEngineLib;

public class SettingsContentScript : Popup {
	public ButtonInitScript changePlayerNameButton;
	public ButtonInitScript changeTownNameButton;
	public ButtonInitScript logOutButton;
	
	public UILabel townNameLabel;
	public UILabel languageLabel;
	public UILabel changeTownNameLabel;
	public UILabel changeNameLabel;
	public UILabel logoutLabel;
	public UILabel timeFormatlabel;
	
	public GameObject playerNameChangeObject;
	public UIInput playerNameInput;
	public UILabel playerNameLabel;
	public UILabel playerNameChangeInfo;
	public UILabel playerNameReadOnly;
	
	public UILabel clearCacheLabel;
	
	public UIInput townNameInput;
	public UIPopupList languagePopup;
	
	public UIButton nameButton;
	public UIButton cityNameButton;
	
	/// <summary>
	/// The name loaded at Initialize or accepted by the server; Update compares the input against
	/// it to decide whether the name button is enabled.
	/// </summary>
	private string origPlayerName;
	private string origTownName;
	/// <summary>
	/// Set from GetPlayerCurrentTown in Initialize and may be null; when it is null the town input
	/// keeps its text and the player name stays editable.
	/// </summary>
	private TownInfo myCapital;
	
	public UICheckbox tf1Check;
	public UICheckbox tf2Check;
	public UILabel tf1CheckLabel;
	public UILabel tf2CheckLabel;
	
	public UILabel descriptionLabel;
	public UIInput descriptionValue;
	public UILabel descriptionHelp;
	public UIButton descriptionButton;
	public ButtonInitScript descriptionBtn;
	
	public UITable subFilterTable;
	public GameObject filterItem;
	
	public GameObject playerProfile;
	public GameObject settings;
	public GameObject account;
	
	public UICheckbox sfxBox;
	
	public UILabel sfxLabel;
	public UILabel sfxLabelAllSounds;
	/// <summary>
	/// Stays empty until the player card arrives, so until then any typed description enables the
	/// change button.
	/// </summary>
	string origDescription = string.Empty;
	
	public UILabel accountLink;
	
	/// <summary>
	/// Index of the open tab (0 profile, 1 settings, 2 account); it is kept so that rebuilding the
	/// tabs after a language change reopens the same panel.
	/// </summary>
	int currentFilter;
	
	/// <summary>
	/// True while a name change awaits the server reply; Update then leaves the name button
	/// disabled until the reply clears the flag.
	/// </summary>
	bool playerNameRequested = false;
	
	/// <summary>
	/// OnDestroy removes the engine and language subscriptions made here. LocalizeComponents runs
	/// once now and again on every language change.
	/// </summary>
	void Awake() {
		LogError("SettingsDialogScript::Awake");
		GuiCoreInit();
		
		// World view and town view need different core setup, chosen from the current UI state.
		if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit();
		}
		else {
			GuiTownViewInit();
		}
		
		LocalizeComponents();
		LanguageWrapper.languageChangedEvent += LocalizeComponents;
		
		sfxBox.onStateChange += SfxBoxChanged;
		gameEngine.playerNameChangeResponseEvent += HandleplayerNameChangeResponseEvent;
	}
	
	/// <summary>
	/// On focus (state true), this resets the error colour and help text left by a rejected name.
	/// It refills the input with the current name, blanking it when the name still contains the
	/// NewPlayer placeholder.
	/// </summary>
	void OnPlayerNameClicked(GameObject go, bool state) {
		if (state) {
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) {
				input.label.color = new Color(25f / 255f, 23f / 255f, 21f / 255f);
				playerNameChangeInfo.text = Language.Get("%%NAME_CHANGE_INFO");
				playerNameChangeInfo.GetComponent<UIFontStyle>().DisableSetColor();
				
				input.selected = true;
				string name = origPlayerName;
				if (origPlayerName.Contains("NewPlayer")) {
					name = string.Empty;
				}
				
				input.text = name;
				
				// An enabled UIInputExtender holds its own copy of the text, so it must be set as
				// well; the same check appears wherever input text is read or written.
				UIInputExtender inputExtender = input.GetComponent<UIInputExtender>();
				if (inputExtender != null && inputExtender.enabled) {
					inputExtender.SetText(name, false);
				}
			}
		}
	}
	
	void OnTownNameClicked(GameObject go, bool state) {
		if (state) {
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) {
				input.selected = true;
				
				string name = origTownName;
				// Default village names are matched against the localized placeholder, so the
				// check follows the current language.
				if (origTownName.Contains(Language.Get("%%NAME_NEW_VILLAGE"))) {
					name = string.Empty;
				}
				
				input.text = name;
				
				UIInputExtender inputExtender = input.GetComponent<UIInputExtender>();
				if (inputExtender != null && inputExtender.enabled) {
					inputExtender.SetText(name, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Only the name-taken error is reported. Any other response counts as success, and the typed
	/// name becomes the new original.
	/// </summary>
	void HandleplayerNameChangeResponseEvent(EnumErrorIds response) {
		if (response == EnumErrorIds.g_ERROR_DB_PLAYER_NAME_NOT_FREE) {
			playerNameChangeInfo.text = Language.Get("%%LOGIN_PLAYER_NAME_TAKEN");
				playerNameChangeInfo.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColorDark(), true);
			playerNameInput.label.color = UIFontStyle.ErrorFontColorDark();
		}
		else {
			playerNameChangeInfo.text = Language.Get("%%NAME_CHANGE_INFO");
			playerNameChangeInfo.GetComponent<UIFontStyle>().DisableSetColor();
			origPlayerName = playerNameInput.text;
			// missions use current player name, so need to refresh local missions after name change
			gameEngine.MissionEngine().RefreshLocalMissions(); 
		}
		// Clearing the flag in both branches lets Update control the name button again.
		playerNameRequested = false;
	}
	
	/// <summary>
	/// Stores 1 or 0 under the sfx key and passes that same value to the audio engine as the SFX
	/// volume.
	/// </summary>
	void SfxBoxChanged(bool isChecked) {
		if (isChecked) {
			PlayerPrefs.SetInt("sfx", 1);
		}
		else {
			PlayerPrefs.SetInt("sfx", 0);
		}
		gameEngine.Audio().SetSFXVolume(PlayerPrefs.GetInt ("sfx", 1));
	}
	
	/// <summary>
	/// Marks the tab whose buttonId equals id as selected, deselects the rest, and shows only the
	/// matching panel. For example, id 1 shows settings and hides profile and account; an id
	/// outside 0-2 hides all three.
	/// </summary>
	void HandleBtnInitbuttonClickedEvent (int id) {
		
		currentFilter = id;
		
		// Every child of the table must carry both ButtonInitScript and SenderButtonScript.
		for (int i = 0; i < subFilterTable.gameObject.transform.childCount; i++) {
			ButtonInitScript tempButtonInit = subFilterTable.gameObject.transform.GetChild(i).GetComponent<ButtonInitScript>();
			SenderButtonScript sender = subFilterTable.gameObject.transform.GetChild(i).GetComponent<SenderButtonScript>();
			if (tempButtonInit.buttonId == id) {
				sender.SetSelected(true, new Color32(), false);
			}
			else {
				sender.SetSelected(false, new Color32(), false);	
			}
		}
		
		playerProfile.gameObject.SetActive(id == 0);
		settings.gameObject.SetActive(id == 1);
		account.gameObject.SetActive(id == 2);
		
		subFilterTable.repositionNow = true;
	}
	
	/// <summary>
	/// Engine events are removed only when gameEngine is set; the static language event is removed
	/// in every case.
	/// </summary>
	void OnDestroy() {
		if (gameEngine != null) {
			gameEngine.playerCardInfoReceived -= HandleGameEngineplayerCardInfoReceived;
			gameEngine.playerNameChangeResponseEvent -= HandleplayerNameChangeResponseEvent;
		}
		LanguageWrapper.languageChangedEvent -= LocalizeComponents;
	}
	
	/// <summary>
	/// Reloads values each time the popup is shown, but only once gameEngine exists.
	/// </summary>
	void OnEnable() {
		LogError("SettingsDialogScript::OnEnable");
        if (gameEngine != null) {
			Initialize();
		}
	}
	
	/// <summary>
	/// Loads current state into the controls and binds handlers. OnEnable and ClearMessageCache
	/// call it again, and handlers do not pile up because each one is removed before it is added.
	/// </summary>
	void Initialize() {
		WorldTownEngine worldTownEngine = gameEngine.GetComponent<WorldTownEngine>();
			
		myCapital = worldTownEngine.GetPlayerCurrentTown();
				
		// The name becomes read-only once the player has a current, unprotected town and a name
		// without the NewPlayer placeholder. A null town, a protected town or a placeholder name
		// keeps it editable.
		if (myCapital != null && !myCapital.isProtected && !gameEngine.PlayerDetails().playerName.Contains("NewPlayer")) {
			playerNameInput.gameObject.SetActive(false);
			playerNameReadOnly.gameObject.SetActive(true);
		}
		else {
			playerNameInput.gameObject.SetActive(true);
			playerNameReadOnly.gameObject.SetActive(false);
		}
		
		string sel = string.Empty;
		languagePopup.items.Clear();
		foreach (string lang in Language.GetLanguages()) {
			// If no language is set yet, the first listed language becomes current.
			if (LanguageWrapper.currentLanguage == string.Empty) {
				LanguageWrapper.currentLanguage = lang;	
			}
			string translatedLang = string.Empty;
			
			// These display names must match the cases in LanguageSelectionChanged exactly,
			// because the popup reports the display string; an unknown code adds an empty entry.
			switch (lang) {
				case "EN":
					translatedLang = "English";
					break;
				case "FI":
					translatedLang = "Suomi";	
					break;
				case "RU":
					translatedLang = "\u200E\u200EPусский";
					break;
				case "DE":
					translatedLang = "Deutsch";
					break;
				case "FR":
					translatedLang = "Français";
					break;
				default:
					break;
			}
			
			if (LanguageWrapper.currentLanguage == lang) {
				sel = translatedLang;
			}
			
			languagePopup.items.Add(translatedLang);
		}
		
		// sel stays empty when the current language has no display name.
		languagePopup.selection = sel;
		
		languagePopup.onSelectionChange -= LanguageSelectionChanged;
		changePlayerNameButton.buttonClickedEvent -= ChangePlayerName;
		changeTownNameButton.buttonClickedEvent -= ChangeTownName;
		descriptionBtn.buttonClickedEvent -= ChangeDescription;
		logOutButton.buttonClickedEvent -= Logout;
		
		languagePopup.onSelectionChange += LanguageSelectionChanged;
		changePlayerNameButton.buttonClickedEvent += ChangePlayerName;
		changeTownNameButton.buttonClickedEvent += ChangeTownName;
		descriptionBtn.buttonClickedEvent += ChangeDescription;
		logOutButton.buttonClickedEvent += Logout;
		
		
		playerNameInput.text = gameEngine.PlayerDetails().playerName;
		playerNameReadOnly.text = gameEngine.PlayerDetails().playerName;
		
		if (myCapital != null) {
			townNameInput.text = myCapital.name;
		}
		
		// The originals are captured after loading, so every change button starts disabled.
		origPlayerName = playerNameInput.text;
		origTownName = townNameInput.text;
		
		UIEventListener.Get(playerNameInput.gameObject).onSelect -= OnPlayerNameClicked; 
		UIEventListener.Get(townNameInput.gameObject).onSelect -= OnTownNameClicked;
		
		UIEventListener.Get(playerNameInput.gameObject).onSelect += OnPlayerNameClicked; 
		UIEventListener.Get(townNameInput.gameObject).onSelect += OnTownNameClicked;
		
		playerNameInput.onSubmit -= OnPlayerNameSubmit;
		playerNameInput.onSubmit += OnPlayerNameSubmit;
		townNameInput.onSubmit -= OnTownNameSubmit;
		townNameInput.onSubmit += OnTownNameSubmit;
		
		descriptionValue.onSubmit -= ChangeDescriptionSubmitted;
		descriptionValue.onSubmit += ChangeDescriptionSubmitted;
		
		LocalizeComponents();
		
		gameEngine.playerCardInfoReceived -= HandleGameEngineplayerCardInfoReceived;
		gameEngine.playerCardInfoReceived += HandleGameEngineplayerCardInfoReceived;
		
		// The description arrives later through HandleGameEngineplayerCardInfoReceived.
		gameEngine.GetPlayerCardInfo(gameEngine.PlayerId());
		
		// Init time format checkbox
		tf1CheckLabel.text = LanguageWrapper.GetAllTimeFormats()[0];
		// Only the first two time formats get checkboxes, so the list needs at least two entries.
		tf2CheckLabel.text = LanguageWrapper.GetAllTimeFormats()[1];
		
		// A box is checked only when its label equals the current format; if the format is
		// neither, both stay unchecked.
		tf1Check.isChecked = tf1CheckLabel.text == LanguageWrapper.currentTimeFormat;
		tf2Check.isChecked = tf2CheckLabel.text == LanguageWrapper.currentTimeFormat;
		
		tf1Check.onStateChange -= TimeFormat1Checked;
		tf2Check.onStateChange -= TimeFormat2Checked;
		
		tf1Check.onStateChange += TimeFormat1Checked;
		tf2Check.onStateChange += TimeFormat2Checked;
		
		// A missing sfx key counts as on (default 1).
		if (PlayerPrefs.GetInt("sfx", 1) == 1) {
			sfxBox.isChecked = true;
		}
		else {
			sfxBox.isChecked = false;
		}
	}
	
	/// <summary>
	/// Handlers are detached while both boxes are set, since changing isChecked can raise
	/// onStateChange and re-enter these methods. The boxes then mirror whatever format
	/// LanguageWrapper ended up with. Clicking selects this format whether isChecked is true or
	/// false.
	/// </summary>
	void TimeFormat1Checked(bool isChecked) {
		tf1Check.onStateChange -= TimeFormat1Checked;
		tf2Check.onStateChange -= TimeFormat2Checked;
		
		LanguageWrapper.SwitchTimeFormat(tf1CheckLabel.text);
		
		tf1Check.isChecked = tf1CheckLabel.text == LanguageWrapper.currentTimeFormat;
		tf2Check.isChecked = tf2CheckLabel.text == LanguageWrapper.currentTimeFormat;
		
		tf1Check.onStateChange += TimeFormat1Checked;
		tf2Check.onStateChange += TimeFormat2Checked;
	}
	
	/// <summary>
	/// Mirrors TimeFormat1Checked for the second format.
	/// </summary>
	void TimeFormat2Checked(bool isChecked) {
		tf1Check.onStateChange -= TimeFormat1Checked;
		tf2Check.onStateChange -= TimeFormat2Checked;
		
		LanguageWrapper.SwitchTimeFormat(tf2CheckLabel.text);
		
		tf1Check.isChecked = tf1CheckLabel.text == LanguageWrapper.currentTimeFormat;
		tf2Check.isChecked = tf2CheckLabel.text == LanguageWrapper.currentTimeFormat;
		
		tf1Check.onStateChange += TimeFormat1Checked;
		tf2Check.onStateChange += TimeFormat2Checked;
	}
	
	/// <summary>
	/// Cards for other players are ignored. The player's own description fills the input and
	/// becomes the original, which disables the change button.
	/// </summary>
	void HandleGameEngineplayerCardInfoReceived (PlayerInfosGetJSONMessage message) {
		LogError("SettingsDialogScript::HandleGameEngineplayerCardInfoReceived - player id: " + message.playerUserId);
		if (message.playerUserId == gameEngine.PlayerId()) {
			if (descriptionValue != null) {
                descriptionValue.text = message.describtion;
				UIInputExtender inputExtender = descriptionValue.gameObject.GetComponent<UIInputExtender>();
				if (inputExtender != null && inputExtender.enabled) {
					inputExtender.SetText(message.describtion, true);
				}
				origDescription = message.describtion;
			}
		}
	}
	
	/// <summary>
	/// Each name button is enabled only when its text differs from the original and is at least 3
	/// characters long. For example, "Al" keeps it off, while a new "Ali" turns it on. The
	/// description has no length rule, so clearing it also counts as a change.
	/// </summary>
	void Update() {
		// While a name request is pending, the button keeps the disabled state set in
		// ChangePlayerName.
		if (!playerNameRequested) {
			if (origPlayerName == playerNameInput.text || playerNameInput.text.Length < 3) {
				nameButton.isEnabled = false;
			}
			else {
				nameButton.isEnabled = true;
			}
		}
		
		if (origTownName == townNameInput.text || townNameInput.text.Length < 3) {
			cityNameButton.isEnabled = false;
		}
		else {
			cityNameButton.isEnabled = true;
		}
		
		string newDescr = descriptionValue.text;
		UIInputExtender inputExtender = descriptionValue.gameObject.GetComponent<UIInputExtender>();
		if (inputExtender != null && inputExtender.enabled) {
			newDescr = inputExtender.GetText();
		}
		if (newDescr == origDescription) {
			descriptionButton.isEnabled = false;
		}
		else {
			descriptionButton.isEnabled = true;
		}
	}
	
	void OnPlayerNameSubmit(string newName) {
		ChangePlayerName(0);
	}
	
	/// <summary>
	/// Trims the name and collapses runs of spaces, so "  Red   Fox " becomes "Red  Fox" on the
	/// first pass and "Red Fox" on the second. The cleaned text is written back, then sent only if
	/// it differs from the current name and has at least 3 characters.
	/// </summary>
	void ChangePlayerName(int b_id) {
		Log("SettingsDialogScript::ChangePlayerName");
		string input = playerNameInput.text;
		UIInputExtender inputExtender = playerNameInput.gameObject.GetComponent<UIInputExtender>();
		if (inputExtender != null && inputExtender.enabled) {
			input = inputExtender.GetText();
		}
		
		input = input.Trim();
		while (input.IndexOf("  ") >= 0) {
			input = input.Replace("  ", " ");
		}
		if (inputExtender != null && inputExtender.enabled) {
			inputExtender.SetText(input, false);
		}
		else {
			playerNameInput.text = input;
		}
		
		if (input != gameEngine.PlayerDetails().playerName && input.Length > 2) {
			gameEngine.tempName = input;
			gameServer.SetPlayerName(gameEngine.PlayerId(), input);	
			// Disabling the button and setting the flag keeps Update from re-enabling it until the
			// reply arrives.
			nameButton.isEnabled = false;
			playerNameRequested = true;
		}
	}
	
	void OnTownNameSubmit(string newName) {
		ChangeTownName(0);	
	}
	
	/// <summary>
	/// Cleans the text as ChangePlayerName does, then compares it with the name of
	/// GetPlayercapitalTown before sending it with the current own coordinates.
	/// </summary>
	void ChangeTownName(int b_id) {
		Log("SettingsDialogScript::ChangeTownName");
		string input = townNameInput.text;
		UIInputExtender inputExtender = townNameInput.GetComponent<UIInputExtender>();
		if (inputExtender != null && inputExtender.enabled) {
			input = inputExtender.GetText();
		}
		
		input = input.Trim();
		while (input.IndexOf("  ") >= 0) {
			input = input.Replace("  ", " ");
		}
		if (inputExtender != null && inputExtender.enabled) {
			inputExtender.SetText(input, false);
		}
		else {
			townNameInput.text = input;
		}
		
		if (input != gameEngine.GetComponent<WorldTownEngine>().GetPlayercapitalTown().name && input.Length > 2) {
			// The original is updated immediately, without waiting for a reply, so the button
			// disables at once.
			origTownName = input;
			gameServer.SetTownInfo(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), gameEngine.PlayerId(), input);
			gameEngine.tempName = input;
		}
	}
	
	/// <summary>
	/// Collapses repeated spaces but does not trim, then passes the text to the engine.
	/// origDescription is not updated here; it changes only when a new player card arrives.
	/// </summary>
	void ChangeDescriptionSubmitted(string input) {
		UIInputExtender inputExtender = descriptionValue.gameObject.GetComponent<UIInputExtender>();
		if (inputExtender != null && inputExtender.enabled) {
			input = inputExtender.GetText();
		}
		LogError("SettingDialogScript::ChangeDescriptionSubmitted - input: " + input);
		while (input.IndexOf("  ") >= 0) {
			input = input.Replace("  ", " ");
		}
		if (inputExtender != null && inputExtender.enabled) {
			inputExtender.SetText(input, false);
		}
		else {
			descriptionValue.text = input;
		}
		
		gameEngine.SetMyDescription(input);
	}
	
	/// <summary>
	/// Passes the raw input text; an enabled UIInputExtender replaces it inside
	/// ChangeDescriptionSubmitted.
	/// </summary>
	void ChangeDescription(int b_id) {
		ChangeDescriptionSubmitted(descriptionValue.text);
	}

	void Logout(int btn) {
		Log("SettingsDialogScript::Logout");
		gameEngine.PlayerLogout();
	}
		
	/// <summary>
	/// Maps the display name back to a language code; an unrecognised name passes an empty code to
	/// SwitchLanguage.
	/// </summary>
	void LanguageSelectionChanged(string language) {
		string lang = string.Empty;
		
		switch (language) {
			case "English":
				lang = "EN";
				break;
			case "Suomi":
				lang = "FI";	
				break;
			case "\u200E\u200EPусский":
				lang = "RU";
				break;
			case "Deutsch":
				lang = "DE";
				break;
			case "Français":
				lang = "FR";
				break;
			default:
				break;
		}
		LanguageWrapper.SwitchLanguage(lang);
	}
	
	/// <summary>
	/// Only logs whether LanguageWrapper accepted the format.
	/// </summary>
	void TimeFormatSelectionChanged(string format) {
		if (LanguageWrapper.SwitchTimeFormat(format)) {
			Log ("TimeFormatSelectionChanged changed to: " + format);
		}
		else {
			Log ("TimeFormatSelectionChanged change failed");
		}
	}
	
	/// <summary>
	/// Opens the English form when the current language contains EN, and the Finnish form for every
	/// other language.
	/// </summary>
	public void GoToBug() {
		//bug reporting link
		string bugEn = "https://bugreport.example/forms/en/viewform";
		string bugFi = "https://bugreport.example/forms/fi/viewform";
		
		if (LanguageWrapper.GetCurrentLanguage().Contains("EN")) {
			Application.OpenURL (bugEn);
		} else {
			Application.OpenURL (bugFi);
		}
	}
	
	/// <summary>
	/// Re-reads every label text and then rebuilds the tab strip, because tab captions are set only
	/// when the tabs are created.
	/// </summary>
	void LocalizeComponents() {
		townNameLabel.text = Language.Get("%%SETTINGS_TOWNNAME");
		languageLabel.text = Language.Get("%%SETTINGS_LANGUAGE");
		
		changeNameLabel.text = Language.Get("%%BTN_CHANGE");
		logoutLabel.text = Language.Get("%%BTN_LOGOUT");
		timeFormatlabel.text = Language.Get("%%SETTINGS_TIMEFORMAT");
		changeTownNameLabel.text = Language.Get("%%BTN_CHANGE");
		
		descriptionBtn.buttonLabel.text = Language.Get("%%BTN_CHANGE");
		
		playerNameLabel.text = Language.Get("%%TITLE_PLAYER_NAME");
		playerNameChangeInfo.text = Language.Get("%%NAME_CHANGE_INFO");
		descriptionLabel.text = Language.Get("%%TITLE_PLAYER_DESCRIPTION");
		descriptionHelp.text = Language.Get("%%PLAYER_DESCRIPTION_HELPER");
		
		sfxLabel.text = Language.Get("%%SETTINGS_SFX");
		sfxLabelAllSounds.text = Language.Get("%%SETTINGS_SFX_ALL_SOUNDS");
		clearCacheLabel.text = Language.Get("%%BTN_CLEAR_CACHE");
		
		CreateSubFilters();
	}
	
	/// <summary>
	/// Replaces the old tabs with three new ones (ids 0-2), then reselects currentFilter so the
	/// open panel survives a rebuild.
	/// </summary>
	void CreateSubFilters() {
        
		for (int i = 0; i < subFilterTable.transform.childCount; i++) {
			GameObject go = subFilterTable.transform.GetChild(i).gameObject;
				ButtonInitScript switcher = go.GetComponent<ButtonInitScript>();
			switcher.buttonClickedEvent -= HandleBtnInitbuttonClickedEvent;
			Destroy(go);
		}
		
		// Destroy takes effect only at the end of the frame, so detaching first keeps the old tabs
		// out of the child list used by Reposition and by the selection pass below.
		subFilterTable.transform.DetachChildren();
		subFilterTable.Reposition();
		
		
		// Tab 0 is created selected, and the final call then moves the selection to currentFilter.
		GameObject filter = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
		filter.name = "0";
		SenderButtonScript senderButton = filter.GetComponent<SenderButtonScript>();  
		senderButton.label.text = Language.Get("%%SETTINGS_PLAYER_PROFILE");
		senderButton.SetUnread(false);
		senderButton.SetSelected(true, new Color32(), false);
		ButtonInitScript tempButtonInit = filter.GetComponent<ButtonInitScript>(); 
		tempButtonInit.buttonId = 0;
		tempButtonInit.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;
		
		filter = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
		filter.name = "1";
		senderButton = filter.GetComponent<SenderButtonScript>();  
		senderButton.SetUnread(false);
		senderButton.SetSelected(false, new Color32(), false);
		senderButton.label.text = Language.Get("%%TITLE_GAME_SETTINGS");
		tempButtonInit = filter.GetComponent<ButtonInitScript>(); 
		tempButtonInit.buttonId = 1;
		tempButtonInit.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;


		filter = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
		filter.name = "2";
		senderButton = filter.GetComponent<SenderButtonScript>();  
		senderButton.SetUnread(false);
		senderButton.SetSelected(false, new Color32(), false);
		senderButton.label.text = Language.Get("%%SETTINGS_ACCOUNT");
		tempButtonInit = filter.GetComponent<ButtonInitScript>(); 
		tempButtonInit.buttonId = 2;
		tempButtonInit.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;
		
		HandleBtnInitbuttonClickedEvent(currentFilter);
	}
	
	/// <summary>
	/// The account page address is read through Language.Get with the extra Links argument.
	/// </summary>
	void GoToAccount() {
		Log("SettingsDialog - Go to warcaster home");
		Application.OpenURL(Language.Get("%%LINK_ACCOUNT_PAGE", "Links"));	
	}
	
	/// <summary>
	/// Deletes all PlayerPrefs and the engine cache, then restores the language and time format and
	/// reloads the controls. In non-release builds, holding Left Shift passes false to
	/// ClearWholeCache.
	/// </summary>
	private void ClearMessageCache() {
		bool changeLanguage = true;
		if(!gameEngine.IsReleaseBuild()){
				changeLanguage = !Input.GetKey(KeyCode.LeftShift);
		}
		PlayerPrefs.DeleteAll();
		gameEngine.ClearWholeCache(changeLanguage);
	
		// DeleteAll has just run, so this finds a value only if ClearWholeCache stored one;
		// otherwise the current language is kept. The time format resets to the first entry.
		string systemDefaultLang = PlayerPrefs.GetString("systemDefaultLang", string.Empty);
		if (systemDefaultLang == string.Empty){
			systemDefaultLang = LanguageWrapper.GetCurrentLanguage();
		}
		LanguageWrapper.currentLanguage = systemDefaultLang;
		LanguageWrapper.currentTimeFormat = LanguageWrapper.GetAllTimeFormats()[0];
		
		// With the sfx key gone, Initialize reads the default of 1 and checks the sound box again.
		Initialize();
	}
}
