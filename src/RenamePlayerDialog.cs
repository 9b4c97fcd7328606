/*
 * Lets the player choose a new name and submits it to the game server. Update enables the OK
 * button only when the text differs from the last accepted name, has at least three characters and
 * no request is pending. ChangePlayerName cleans up the name and sends it. The engine's response
 * either shows a "name taken" error or refreshes missions and closes the dialog.
 */
using System;
using UnityEngine;
using GameEngineLib;

public class RenamePlayerDialog: Popup
{
	public UILabel title;
	public UILabel description;
	public UILabel errorInfo;
	public UIInput nameInput;
	public UILabel okLabel;
	public UILabel cancelLabel;
	
	public UIButton okButton;
	
	string origName = string.Empty;

	//--------------------------------------------------------------------------
	void Awake()
	{
		LogError("RenamePlayerDialog::Awake");
		
		GuiCoreInit();
		Init();
		
		okLabel.text = Language.Get("%%BTN_OK");
		cancelLabel.text = Language.Get("%%BTN_CANCEL");
		title.text = Language.Get("%%TITLE_NEW_PLAYER_NAME");
		description.text = Language.Get("%%DESCR_ENTER_NAME");
		
		errorInfo.text = string.Empty;
		nameInput.text = string.Empty;
		
		
		origName = nameInput.text;         
		
		UIEventListener.Get(nameInput.gameObject).onSelect += OnPlayerNameClicked;
		
		gameEngine.playerNameChangeResponseEvent += HandleplayerNameChangeResponseEvent;
	}

	//--------------------------------------------------------------------------
	bool playerNameRequested=false;
	void HandleplayerNameChangeResponseEvent(EnumErrorIds response)
	{
		// Only the name-not-free error keeps the dialog open; any other response is handled as
		// success. The pending flag is cleared in both cases, so Update takes over the OK button
		// again.
		if (response == EnumErrorIds.g_ERROR_DB_PLAYER_NAME_NOT_FREE)
		{
			errorInfo.text = Language.Get("%%LOGIN_PLAYER_NAME_TAKEN");
		}
		else
		{			
			errorInfo.text = string.Empty;
			origName = nameInput.text;

			gameEngine.MissionEngine().RefreshLocalMissions();
			
			CloseDialog();
		}
		playerNameRequested=false;
	}
	
	// Click handler for player name button
	//--------------------------------------------------------------------------
	void OnPlayerNameClicked(GameObject go, bool state)
	{
		if(state == true)
		{
				UIInput input = go.GetComponent<UIInput>();
				if(input != null)
				{
					
					input.label.color =  new Color(25.0f / 255f, 23.0f / 255f, 21.0f / 255f);
					
					input.selected = true;	
					string displayName = origName;
					// A name containing "NewPlayer" is not offered for editing, so the field
					// starts blank instead.
					if (origName.Contains("NewPlayer"))
					{
						displayName = string.Empty;
					}
					
					input.text = displayName;
					
					UIInputExtender extendedInput = input.GetComponent<UIInputExtender>();
					if(extendedInput != null && extendedInput.enabled == true)
					{
						extendedInput.SetText(displayName, false);
					}
				}
		}
	}

	//--------------------------------------------------------------------------
	void OnDestroy()
	{
		if (gameEngine != null)
		{
			gameEngine.playerNameChangeResponseEvent -= HandleplayerNameChangeResponseEvent;
		}
	}
	
	//--------------------------------------------------------------------------
	void Update()
	{
		if(!playerNameRequested){
		   if (origName == nameInput.text || nameInput.text.Length < 3)
				okButton.isEnabled = false;
		    else
				okButton.isEnabled = true;
		 }
	}

	//--------------------------------------------------------------------------
	void OnPlayerNameSubmit(string newName)
	{
		ChangePlayerName();
	}

	
	// Ok button handler for rename dialog
	//--------------------------------------------------------------------------
	void ChangePlayerName()
	{
		Log("RenamePlayerDialog::ChangePlayerName");

		string newName = nameInput.text;
		
		UIInputExtender extended = nameInput.gameObject.GetComponent<UIInputExtender>();
		if(extended != null && extended.enabled == true)
		{
			newName = extended.GetText();
		}
		
		newName = newName.Trim();
		
		// A single Replace pass can leave doubles, since three spaces become two, so the loop runs
		// until none remain. Example: "  Bob   Smith " trims to "Bob   Smith" and ends as "Bob
		// Smith".
		while(newName.IndexOf("  ") >= 0)
			newName = newName.Replace("  ", " ");
		
		// The cleaned name is written back to the same source it was read from, the extender when
		// it is enabled or the plain input otherwise.
		if(extended != null && extended.enabled == true)
		{
			extended.SetText(newName, false);
		}
		else
		{
			nameInput.text = newName;
		}
			
		// The name is sent only when it differs from the current player name and has at least
		// three characters. The OK button stays locked until the response handler clears the
		// pending flag.
		if (newName != gameEngine.PlayerDetails().playerName && newName.Length > 2)
		{
			gameEngine.tempName = newName;
			gameServer.SetPlayerName(gameEngine.PlayerId(), newName);
			okButton.isEnabled = false;
			playerNameRequested=true;
		}
	}
}
