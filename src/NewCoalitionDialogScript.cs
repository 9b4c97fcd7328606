/*
 * Form for creating a coalition. Start fills the labels, and CreateNewCoalition reads the name and
 * description from each input's enabled UIInputExtender or, when there is none, from the UIInput.
 * An empty name is only logged. Otherwise the coalition page is switched to MyCoalition with id
 * 10000, and GameEngine.CreateNewCoalition is called only when the player's own coalition id is
 * 10000; any other id is logged and nothing is created.
 */
using UnityEngine;
using GameEngineLib;

public class NewCoalitionDialogScript : CoalitionPageBase
{
	#region classvariables

	public UILabel		coalitionNameLabel			= null; 
	public UILabel 		coalitionDescriptionLabel	= null;
	public UILabel		nameHelperLabel				= null;
	public UILabel		createBtnLabel				= null; 
	public UILabel		coaHelpTitle				= null; 
	public UILabel 		coaHelpText					= null; 
	public UIInput		nameInput					= null;
	public UIInput		descriptionInput			= null;

	#endregion

	#region mono behaviour functions

	/// <summary>
	/// Start this instance.
	/// </summary>
	
	void Start ()
	{
		LocalizeLabels();
	}

	#endregion
	#region private methods
	/// <summary>
	/// Localizes the labels.
	/// </summary>

	private void LocalizeLabels ()
	{
		coalitionNameLabel.text					= Language.Get("%%TITLE_COALITION_NAME");
		coalitionDescriptionLabel.text			= Language.Get("%%TITLE_COALITION_DESCRIPTION");
		nameHelperLabel.text					= Language.Get("%%COALITION_NAME_HELPER");
		createBtnLabel.text						= Language.Get("%%BTN_CREATE");
		coaHelpTitle.text						= Language.Get("%%COALITION_HELP_TITLE");
		// The help text is two entries joined with a line break.
		coaHelpText.text						= Language.Get("%%COALITION_HELP_DESCR_1") + "\n" + Language.Get("%%COALITION_HELP_DESCR_2");
		titlelabel.text							= Language.Get("%%TITLE_CREATE_COALITION");
	}

	/// <summary>
	/// Update this instance.
	/// </summary>

	void Update ()
	{
	}

	/// <summary>
	/// Creates the new coalition.
	/// </summary>

	void CreateNewCoalition()
	{
		LogError("NewCoalitionDialogScript::CreateNewCoalition clicked");

		UIInputExtender ext		= nameInput.gameObject.GetComponent<UIInputExtender>();
		string tempName = string.Empty;
		if(ext != null && ext.enabled)
		{
			tempName = ext.GetText();
		}
		else
		{
			tempName = nameInput.text;
		}

		string tempDescription	= string.Empty;
		ext						= descriptionInput.gameObject.GetComponent<UIInputExtender>();
		if(ext != null && ext.enabled)
		{
			tempDescription = ext.GetText();
		}
		else
		{
			tempDescription = descriptionInput.text;
		}

		// Only the name is required; an empty description is still sent with it.
		if(tempName != string.Empty)
		{
			townServer.GetComponent<TownUIManager>().LaunchCoalitionPage().SetActivePage(CoalitionPageManager.Pages.MyCoalition, 10000);
			if(GameEngine.Instance().PlayerDetails().coalitionId == 10000)
			{
				LogError("NewCoalitionDialogScript::create coalition");
				GameEngine.Instance().CreateNewCoalition(tempName, tempDescription);
			}
			else
			{
				LogError("Player already at coalition!");
			}
		}
		else
		{
			LogError("Name is empty!");
		}
	}
	#endregion
}
