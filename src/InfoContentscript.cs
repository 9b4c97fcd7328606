/*
 * Runs an info popup whose tabs are built at runtime as buttons in a table, each tab showing one
 * of three content panels. Awake subscribes to the language-change event and then localizes. Each
 * localization pass rebuilds the tab buttons, so the tabs follow the current language. The
 * selected tab id lives in currentFilter and is reapplied after each rebuild, so a language change
 * keeps the open tab. The remaining methods open localized links, the mail client or the intro
 * dialog.
 */
using System;
using UnityEngine;

public class InfoContentscript : Popup
{
	public UILabel versionLabel;
	public UILabel introductionButton;
	public UILabel warcasterWebPageLabel;
	public UILabel rulesLabel;
	public UILabel wikiLabel;
	public UILabel supportLabel;
	public UILabel creditsLabel;
	
	public UITable subFilterTable;	
	public GameObject filterItem;
	
	public GameObject infoObj;
	public GameObject inviteObj;
	public GameObject creditsObj;
	
	public GameObject guiIntroDialog;
	public GameObject introButton;
	
	/// <summary>
	/// Id of the selected tab: 0 is info, 1 is invite, 2 is credits. It starts at 0, so the info
	/// tab opens first.
	/// </summary>
	int currentFilter;

	void Awake()
	{
		LogError ("SettingsDialogScript::Awake");
		
		// Removed again in OnDestroy, so the static event does not keep calling into a destroyed
		// popup.
		LanguageWrapper.languageChangedEvent+= LocalizeLabels;	
		
		GuiCoreInit();
		
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
		{
			GuiTownViewInit();
		}
		
		LocalizeLabels();
		
		introButton.SetActive(!isWorldMap);
	}
	
	void CreateSubFilters()
	{
		// Destroy and detach children
		for (int i = 0; i < subFilterTable.transform.childCount; i++)
		{
			GameObject o = subFilterTable.transform.GetChild(i).gameObject;
			// unregister event
			o.GetComponent<ButtonInitScript>().buttonClickedEvent -= HandleBtnInitbuttonClickedEvent;
			// destroy
			Destroy(o);
		}
		// Destroy only takes effect at the end of the frame, so the children are also detached
		// here. Otherwise childCount and the table layout would still include the old buttons
		// alongside the new ones.
		subFilterTable.transform.DetachChildren();
		subFilterTable.Reposition();
		
		// Create new
		// Info tab
		GameObject item;
		item = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
		item.name = "0"; // Need to set this otherwise the buttons will be sorted wrong
		SenderButtonScript btnScript = item.GetComponent<SenderButtonScript>();
		btnScript.label.text = Language.Get ("%%SETTINGS_INFO");
		btnScript.SetUnread(false);
		btnScript.SetSelected(true,new Color32(),false);
		ButtonInitScript btnInitScript = item.GetComponent<ButtonInitScript>();
		btnInitScript.buttonId = 0;
		btnInitScript.buttonClickedEvent+=HandleBtnInitbuttonClickedEvent;
		
		// The invite tab exists only in non-release builds. In release builds only ids 0 and 2
		// remain, and the names "0" and "2" still sort in tab order.
		if(!gameEngine.IsReleaseBuild())
		{
			// Friend invite tab
			item = NGUITools.AddChild (subFilterTable.gameObject, filterItem);
			item.name = "1";
			btnScript = item.GetComponent<SenderButtonScript>();
			btnScript.SetUnread(false);
			btnScript.SetSelected(false,new Color32(),false);
			btnScript.label.text = Language.Get ("%%SETTINGS_FRIEND_INVITE");
			btnInitScript = item.GetComponent<ButtonInitScript>();
			btnInitScript.buttonId = 1;
			btnInitScript.buttonClickedEvent+=HandleBtnInitbuttonClickedEvent;
		}
		
		// Credits tab
		item = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
		item.name = "2";
		btnScript = item.GetComponent<SenderButtonScript>();
		btnScript.SetUnread(false);
		btnScript.SetSelected(false,new Color32(),false);
		btnScript.label.text = Language.Get("%%SETTINGS_CREDITS");
		btnInitScript = item.GetComponent<ButtonInitScript>();
		btnInitScript.buttonId = 2;
		btnInitScript.buttonClickedEvent+=HandleBtnInitbuttonClickedEvent;
		
		// Reapplies the saved tab to the fresh buttons; on the first build this selects the info
		// tab.
		HandleBtnInitbuttonClickedEvent(currentFilter);
	}
	
	/// <summary>
	/// Handles a tab click by selecting exactly the button whose buttonId matches, then showing the
	/// panel for that id and hiding the other two.
	/// </summary>
	void HandleBtnInitbuttonClickedEvent (int id)
	{
		currentFilter = id;

		for ( int i = 0; i < subFilterTable.gameObject.transform.childCount; i++ )
		{	
			ButtonInitScript btn = subFilterTable.gameObject.transform.GetChild(i).GetComponent<ButtonInitScript>();
			SenderButtonScript btnScript = subFilterTable.gameObject.transform.GetChild(i).GetComponent<SenderButtonScript>();
			
			if ( btn.buttonId == id )
			{
				btnScript.SetSelected(true,new Color32(),false);
			}
			else
			{
				btnScript.SetSelected(false,new Color32(),false);
			}
		}
		
		infoObj.gameObject.SetActive( id == 0 );
		inviteObj.gameObject.SetActive( id == 1 );
		creditsObj.gameObject.SetActive( id == 2 );
		
		subFilterTable.repositionNow = true;
	}
	
	void OnDestroy()
	{
		LanguageWrapper.languageChangedEvent-= LocalizeLabels;
	}
	
	void LocalizeLabels()
	{
		warcasterWebPageLabel.text = Language.Get ("%%BTN_GO_TO_WARCASTER");
		introductionButton.text = Language.Get ("%%BTN_GUI_INTRODUCTION");
		rulesLabel.text = Language.Get ("%%BTN_GAME_RULES");
		creditsLabel.text = Language.Get ("%%CREDITS_NON_LOCALIZED");
		// The collider height is the line count of the credits text, and the center is moved down
		// by half of it so the box extends downward from the label origin. For 40 lines, size is
		// (33.63, 40, 1) and center is (1, -20, -10).
		creditsLabel.gameObject.GetComponent<BoxCollider>().size = new Vector3(33.63f, creditsLabel.processedText.Split('\n').Length, 1f);
		creditsLabel.gameObject.GetComponent<BoxCollider>().center = new Vector3(1f, creditsLabel.processedText.Split('\n').Length / 2f * -1f,-10f);
		
		wikiLabel.text = Language.Get ("%%BTN_WIKI");
		supportLabel.text = Language.Get ("%%CUSTOMER_SUPPORT");
		
		// Rebuilding here puts the tab captions in the new language.
		CreateSubFilters();
	}

	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnEnable()
	{
		// The version label is optional. It is refreshed on every enable with the client version,
		// server version and server name.
		if (versionLabel != null) 
		{
			versionLabel.text = "CV: " + gameEngine.versionNumber + "| SV: " + gameEngine.serverVersion + " | " + gameEngine.currentServerName;
		}

	}
	
	public void GoToWarCasterHome()
	{
		Log ("SettingsDialog - Go to warcaster home");
		
		// The URL comes from the Links table through the language lookup, so each language can
		// point to its own page.
		Application.OpenURL(Language.Get("%%LINK_WARCASTER_HOMEPAGE", "Links"));
	}
	
	void GoToIntroduction()
	{
        UIManager manager = gameEngine.uiManager;
        manager.RemoveCurrentDialog(true);
        manager.LaunchDialogCenter(guiIntroDialog, base.name);
	}
	
	void GoToRules()
	{
		Application.OpenURL(Language.Get("%%LINK_GAME_RULES", "Links"));
	}
	
	void GoToWiki()
	{
		Application.OpenURL(Language.Get("%%LINK_WIKI", "Links"));
	}
	
	void GoToSupport()
	{
		Application.OpenURL("mailto:gamesupport@studio.example");
	}
}
