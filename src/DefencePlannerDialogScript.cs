/*
 * Shows and edits two town defence settings through checkboxes bound to the town server: a dodge
 * flag and which reinforcements the town accepts. SetValues copies the server's townData into the
 * boxes. It runs once in Awake and again on every TownDataChanged event. The box handlers send the
 * player's choice back with SetTownDodgeStatus or SetTownReinforcementStatus. Every assignment to
 * a box's isChecked sits between DisconnectEventListeners and ConnectEventlisteners, so setting a
 * box from code does not run the handlers again. The dodge section is shown only while the current
 * own town is the player's capital.
 */
using UnityEngine;
using GameEngineLib;

public class DefencePlannerDialogScript : SubDialog
{
	public UICheckbox	dodgeBox				= null;
	public UILabel		dodgeLabel				= null;
	public UILabel		dodgeBoxLabel			= null;
	public UILabel		dodgeHelper				= null;
	public UICheckbox	acceptNoneBox			= null;
	public UICheckbox	acceptCoalitionBox		= null;
	public UICheckbox	acceptAllBox			= null;
	public UILabel		acceptNoneLabel			= null;
	public UILabel		acceptCoalitionLabel	= null;
	public UILabel		acceptAllLabel			= null;
	public UILabel		acceptReincorcementsLabel	= null;
	public UILabel		acceptReinforcementHelper	= null;
	public GameObject	dodgeContainer			= null;

	/// <summary>
	/// The header and labels are set before SetValues, which reads the town server set up by
	/// GuiTownViewInit. With no town server, SetValues does nothing, so the boxes keep their scene
	/// state and no box handlers are attached.
	/// </summary>
	private void Awake()
	{
		dialogHeader.text	= Language.Get("%%HEADER_DEFENCE_PLANNER");
		GuiCoreInit();
		GuiTownViewInit();

		if(townGameServer != null)
		{
			townGameServer.TownDataChanged += SetValues;
		}

		LocalizeLabels();
		SetValues();

		// Both coordinates must match. A town that shares only the X of the capital but has a
		// different Y hides the dodge section.
		if(gameEngine.CurrentOwnX() == gameEngine.PlayerDetails().capitalX &&
		   gameEngine.CurrentOwnY() == gameEngine.PlayerDetails().capitalY)
		{
			dodgeContainer.SetActive(true);
		}
		else
		{
			dodgeContainer.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if(townGameServer != null)
		{
			townGameServer.TownDataChanged -= SetValues;
		}
		// ConnectEventlisteners leaves the four box handlers attached, so they are removed here as
		// well as the server subscription.
		DisconnectEventListeners();
	}

	private void LocalizeLabels()
	{
		dodgeLabel.text				= Language.Get("%%DESCR_DODGE_INCOMING_ATTACKS");
		dodgeBoxLabel.text			= Language.Get("%%DESCR_DODGE");
		dodgeHelper.text			= Language.Get("%%DESCR_DODGE_HELPER");
		acceptNoneLabel.text		= Language.Get("%%DESCR_ACCEPT_NONE");
		acceptCoalitionLabel.text	= Language.Get("%%DESCR_ACCEPT_COALITION");
		acceptAllLabel.text			= Language.Get("%%DESCR_ACCEPT_ALL");
		acceptReincorcementsLabel.text	= Language.Get("%%DESCR_ACCEPT_REINFORCEMENTS");
		acceptReinforcementHelper.text	= Language.Get("%%DESCR_ACCEPT_REINFORCEMENTS_HELPER");
	}

	private void SetValues()
	{
		if(townGameServer != null)
		{
			DisconnectEventListeners();

			// Any non-zero limit shows as checked, not only the 100 that DodgeBoxChanged sends; 0
			// clears the box.
			if( townGameServer.townData.settingDefenceLimit == 0)
			{
				dodgeBox.isChecked = false;
			}	
			else
			{
				LogError("DefencePlannerDialogScript::SetValues - townGameServer.townData.settingDefenceLimit: " + townGameServer.townData.settingDefenceLimit);
				dodgeBox.isChecked = true;
			}

			// The byte setting is cast to the enum. Each known case checks exactly one of the
			// three boxes, and an unknown value falls to default and leaves all three as they
			// were.
			switch((EnumTownSettingReinforcementIds)townGameServer.townData.settingsAllowReinforcements)
			{
			case EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_NONE:
				acceptAllBox.isChecked			= false;
				acceptCoalitionBox.isChecked	= false;
				acceptNoneBox.isChecked			= true;
				break;
			case EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_ALLIANCE_ONLY:
				acceptNoneBox.isChecked 		= false;
				acceptAllBox.isChecked			= false;
				acceptCoalitionBox.isChecked	= true;
				break;
			case EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_ALL:
				acceptNoneBox.isChecked 		= false;
				acceptCoalitionBox.isChecked	= false;
				acceptAllBox.isChecked			= true;
				break;
			default:
				break;
			}

			// Reattached only after all assignments, so the boxes set above do not echo their
			// state back to the server.
			ConnectEventlisteners();
		}
	}

	private void ConnectEventlisteners()
	{
		dodgeBox.onStateChange 			+= DodgeBoxChanged;
		acceptNoneBox.onStateChange		+= AcceptNoneBoxChanged;
		acceptCoalitionBox.onStateChange	+= AcceptCoalitionBoxChanged;
		acceptAllBox.onStateChange		+= AcceptAllBoxChanged;
	}

	private void DisconnectEventListeners()
	{
		dodgeBox.onStateChange 			-= DodgeBoxChanged;
		acceptNoneBox.onStateChange		-= AcceptNoneBoxChanged;
		acceptCoalitionBox.onStateChange	-= AcceptCoalitionBoxChanged;
		acceptAllBox.onStateChange		-= AcceptAllBoxChanged;
	}

	/// <summary>
	/// Checked sends 100 and unchecked sends 0, the values SetValues later reads back from
	/// settingDefenceLimit.
	/// </summary>
	private void DodgeBoxChanged(bool selected)
	{
		LogError("DefencePlannerDialogScript::DodgeBoxChanged - selected: " + selected);

		DisconnectEventListeners();

		if(townGameServer == null)
		{
			return;
		}

		townGameServer.SetTownDodgeStatus(selected?(byte)100:(byte)0);

		ConnectEventlisteners();
	}
	
	/// <summary>
	/// The three accept boxes act as one radio group. Selecting one clears the other two while the
	/// handlers are detached, then sends its enum value. Deselecting a box sends nothing, so the
	/// server keeps the previous choice.
	/// </summary>
	private void AcceptNoneBoxChanged(bool selected)
	{

		DisconnectEventListeners();

		if(selected)
		{
			acceptCoalitionBox.isChecked 	= false;
			acceptAllBox.isChecked 			= false;

			if(townGameServer == null)
			{
				return;
			}

			townGameServer.SetTownReinforcementStatus((byte)EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_NONE);
		}

		ConnectEventlisteners();
	}
	
	/// <summary>
	/// Same radio-group rule as AcceptNoneBoxChanged, sending the alliance-only value.
	/// </summary>
	private void AcceptCoalitionBoxChanged(bool selected)
	{
		DisconnectEventListeners();
		
		if(selected)
		{
			acceptNoneBox.isChecked 	= false;
			acceptAllBox.isChecked 		= false;
			
			if(townGameServer == null)
			{
				return;
			}

			townGameServer.SetTownReinforcementStatus((byte)EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_ALLIANCE_ONLY);
		}

		ConnectEventlisteners();
	}
	
	/// <summary>
	/// Same radio-group rule as AcceptNoneBoxChanged, sending the allow-all value.
	/// </summary>
	private void AcceptAllBoxChanged(bool selected)
	{
		DisconnectEventListeners();

		if(selected)
		{
			acceptNoneBox.isChecked 		= false;
			acceptCoalitionBox.isChecked	= false;
			
			if(townGameServer == null)
			{
				return;
			}
			
			townGameServer.SetTownReinforcementStatus((byte)EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_ALL);
		}

		ConnectEventlisteners();
	}
}
