/*
 * Drives the coalition house dialog. It builds the action rows (my coalition, invites, members,
 * campaigns) and routes their clicks to either a coalition page manager or a campaigns sub-dialog.
 * The rows then follow engine events: a change of coalition id shows or hides the members and
 * campaigns rows and retitles the first row, and removed inbox messages shrink the invitation list
 * until the invites row hides. LaunchDialog must run before the event handlers can touch any row;
 * until then the row fields are null and the handlers skip them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoalitionHouseDetails : BuildingDetails
{
	/// <summary>
	/// Sentinel compared against the player's coalitionId. When they match, the members and
	/// campaigns rows are hidden and the first row opens the new-coalition page instead of
	/// my-coalition.
	/// </summary>
	private const ushort invalidCoalitionId = 10000;

	public GameObject myCoaElementPrefab;
	public GameObject membersElementPrefab;
	public GameObject diplomacyElementPrefab;
	public GameObject otherElementPrefab;
	public GameObject mapElementPrefab;
	public GameObject invitesPrefab;
	public GameObject campaignsPrefab;

	/// <summary>
	/// When false, opening campaigns snaps the action grid to the bottom at once. When true, the
	/// main elements are hidden and the snap is delayed by RepositionActionGrid.
	/// </summary>
	private bool positionOnNextUpdate = false;

	public GameObject campaignSummaryDialog;
	private SubDialog campaignsDialog;

	private CoalitionPageManager manager;
	private int previousLevel = -1;
	private GameObject backButtonInstance;

	private GameObject myCoalititionBtnInstance;
	private GameObject coalitionMembersInstance;
	private GameObject coaInvitesInstance;
	private GameObject campaignsInstance;

	/// <summary>
	/// Report ids of the invite messages found by LaunchDialog. Duplicates are skipped on insert,
	/// and the invites row is hidden once this list empties.
	/// </summary>
	private List<string> currenInvitations = new List<string>();

	private void Awake()
	{
		this.buildingType = (int)BuildingType.Coalition;
		this.Init();
		this.neededBuildings = new NeededBuilding[0];
		this.productions = new CoalitionHouseProducts();
		this.productions.Init();
		// These two subscriptions are undone in OnDestroy, so the engine stops calling into this
		// component after it is destroyed.
		gameEngine.PlayerDetails().coalitionIdChangedEvent += CoalitionIdChanged;
		gameEngine.messageRemoved += HandleGameEnginemessageRemoved;
	}

	void HandleGameEnginemessageRemoved (string id)
	{
		LogError("CoalitionHouseDetails::HandleGameEnginemessageRemoved - id: "+id);
		// Only ids that were recorded as invitations matter. The row is hidden only when the last
		// one goes, and only if it was created.
		if(currenInvitations.Contains(id))
		{
			currenInvitations.Remove(id);
			if(currenInvitations.Count == 0 && coaInvitesInstance != null)
			{
				coaInvitesInstance.gameObject.SetActive(false);
				baseDialogScript.RepositionActionGrid();
			}
		}
	}

	void OnDestroy()
	{
		// The engine may already be gone during teardown, so it is checked before unsubscribing.
		if(gameEngine != null)
		{
			gameEngine.PlayerDetails().coalitionIdChangedEvent -= CoalitionIdChanged;
			gameEngine.messageRemoved -= HandleGameEnginemessageRemoved;
		}
	}

	private void CoalitionIdChanged()
	{
		LogError("CoalitionHouseDetails::CoalitionIdChanged");

		// Each row reference is null-checked because this event can fire before LaunchDialog has
		// created the rows.
		if(gameEngine.PlayerDetails().coalitionId == invalidCoalitionId)
		{
			if(coalitionMembersInstance != null)
			{
				coalitionMembersInstance.SetActive(false);
			}
			if(campaignsInstance != null)
			{
				campaignsInstance.SetActive(false);
			}
		}
		else
		{
			if(coalitionMembersInstance != null)
			{
				coalitionMembersInstance.gameObject.SetActive(true);
			}
			if(campaignsInstance != null)
			{
				campaignsInstance.SetActive(true);
			}
		}

		if(baseDialogScript != null)
		{
			baseDialogScript.RepositionActionGrid();
		}

		if(myCoalititionBtnInstance != null)
		{
			HeroDetailsElement myDetails = myCoalititionBtnInstance.GetComponent<HeroDetailsElement>();
			if(gameEngine.PlayerDetails().coalitionId == invalidCoalitionId)
			{
				myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_CREATE_COALITION");
			}
			else
			{
				myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_MY_COALITION");
			}
		}
	}

	public override bool CanDowngrade ()
	{
		// Also blocks downgrading from level 1, on top of whatever the base class requires.
		return this.buildingLevel > 1 && base.CanDowngrade();
	}

	public override bool LaunchDialog()
	{
		Log("BuildersHouseDetails::LaunchDialog");
		base.LaunchDialog();

		// A campaign status refresh is only requested when campaigns exist and the player's
		// coalitionId is not the sentinel.
		if(gameEngine.Campaings().CampaignsList().Count > 0 && gameEngine.PlayerDetails().coalitionId != invalidCoalitionId)
		{
			LogError("Campaign found!");
			gameEngine.Campaings().RefreshCampaignStatus();
		}
		else
		{
			LogError("Campaigns not found");
		}

		//my coalilition info
		myCoalititionBtnInstance = baseDialogScript.AddCustomHeroElement(myCoaElementPrefab);
		myCoalititionBtnInstance.name = "1";
		myCoalititionBtnInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchCoalitionSummary;
		myCoalititionBtnInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
		HeroDetailsElement myDetails = myCoalititionBtnInstance.GetComponent<HeroDetailsElement>();
		if(gameEngine.PlayerDetails().coalitionId == invalidCoalitionId)
		{
			myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_CREATE_COALITION");
		}
		else
		{
			myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_MY_COALITION");
		}
		myDetails.heroDetailsDescLabel.text = string.Empty;

		//check if we need to show the Invites button
		List<InboxMessageData> reportsList = gameEngine.InboxMessages();
		// Scans the inbox for invite reports addressed to this player. Every match is recorded,
		// but the invites row is created only once, on the first match.
		for(int i=0; i<reportsList.Count;++i)
		{
			if(reportsList[i].reportType == ((int)InboxMessageData.ReportType.YOU_RECEIVED_AN_INVITE_TO_LEAVE_A_COALITION) 
				&& reportsList[i].receiverId == gameEngine.PlayerId())
			{
				if(!currenInvitations.Contains(reportsList[i].reportDBId))
				{
					currenInvitations.Add(reportsList[i].reportDBId);
				}
				
				if(coaInvitesInstance == null)
				{
					coaInvitesInstance = baseDialogScript.AddCustomHeroElement(invitesPrefab);
					coaInvitesInstance.name = "100";
					coaInvitesInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchInvitesSummary;
					coaInvitesInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
					myDetails = coaInvitesInstance.GetComponent<HeroDetailsElement>();
					myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_COALITION_INVITES");
				}
			}
		}
		
		//Coalition members
		coalitionMembersInstance = baseDialogScript.AddCustomHeroElement(membersElementPrefab);
		coalitionMembersInstance.name = "2";
		myDetails = coalitionMembersInstance.GetComponent<HeroDetailsElement>();
		coalitionMembersInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchMembers;
		coalitionMembersInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
		myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_COALITION_MEMBERS");
		myDetails.heroDetailsDescLabel.text = string.Empty;

		// The members row is always created so CoalitionIdChanged can show it later, but it starts
		// hidden for players with the sentinel id.
		if(gameEngine.PlayerDetails().coalitionId == invalidCoalitionId)
		{
			coalitionMembersInstance.gameObject.SetActive(false);
		}
		

		//Coalition campaigns
		campaignsInstance = baseDialogScript.AddCustomHeroElement(campaignsPrefab);
		campaignsInstance.name = "3";
		myDetails = campaignsInstance.GetComponent<HeroDetailsElement>();
		campaignsInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchCampaigns;
		campaignsInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
		myDetails.heroDetailsLabel.text = Language.Get("%%TITLE_CAMPAIGN_STATUS");
		myDetails.heroDetailsDescLabel.text = string.Empty;

		if(gameEngine.PlayerDetails().coalitionId == invalidCoalitionId)
		{
			campaignsInstance.gameObject.SetActive(false);
		}

		positionOnNextUpdate = false;
		return true;
	}

	private void CloseDialog()
	{
		LogError("CoalitionHouse::CloseDialog");
		// Acts only while a campaigns sub-dialog is open, and clears the reference so a second
		// call does nothing. This is why LaunchCoalitionPageManager can call it unconditionally.
		if(campaignsDialog != null)
		{
			townServer.GetComponent<TownUIManager>().RemoveCurrentDialog();
			baseDialogScript.ResetActionGridPosition();
			campaignsDialog = null;
		}
	}

	/// <summary>
	/// Called by name through Invoke in LaunchCampaigns, so renaming it breaks the delayed call
	/// without a compile error.
	/// </summary>
	private void RepositionActionGrid()
	{
		positionOnNextUpdate = false;
		baseDialogScript.SetActionGridToBottom();
	}

	public void LaunchInvitesSummary(int btn_ignore)
	{
		LaunchCoalitionPageManager(CoalitionPageManager.Pages.Invites, gameEngine.PlayerDetails().coalitionId);
	}
	
	public void LaunchCoalitionSummary(int btn_ignore)
	{
		// Sentinel id opens the new-coalition page; any other id opens the player's own coalition
		// page.
		if(gameEngine.PlayerDetails().coalitionId == invalidCoalitionId)
		{
			LaunchCoalitionPageManager(CoalitionPageManager.Pages.NewColition, gameEngine.PlayerDetails().coalitionId);
		}
		else
		{
			LaunchCoalitionPageManager(CoalitionPageManager.Pages.MyCoalition, gameEngine.PlayerDetails().coalitionId);
		}
	}
	
	public void LaunchMembers(int btn_ignore)
	{
		if(gameEngine.PlayerDetails().coalitionId != invalidCoalitionId)
		{
			LaunchCoalitionPageManager(CoalitionPageManager.Pages.Members, gameEngine.PlayerDetails().coalitionId);
		}
	}
	
	public void LaunchDiplomacy(int btn_ignore)
	{
		LaunchCoalitionPageManager(CoalitionPageManager.Pages.Diplomacy, gameEngine.PlayerDetails().coalitionId);
	}

	public void LaunchOther(int btn_ignore)
	{
		LaunchCoalitionPageManager(CoalitionPageManager.Pages.OtherCoalitions, gameEngine.PlayerDetails().coalitionId);
	}

	public void LaunchMap(int btn_ignore)
	{
		LaunchCoalitionPageManager(CoalitionPageManager.Pages.Map, gameEngine.PlayerDetails().coalitionId);
	}

	public void LaunchCampaigns(int btn_ignore)
	{

		if(manager != null)
		{
			// An open coalition page is closed first, so the page and the campaigns sub-dialog are
			// not shown at once.
			manager.BackClicked(); //close previous dialog if open
		}

		campaignsDialog = townServer.GetComponent<TownUIManager>().AddSubDialog(this.campaignSummaryDialog, false).GetComponent<SubDialog>();
		// Closing the sub-dialog runs CloseDialog, which removes it from the UI manager and
		// restores the action grid.
		campaignsDialog.dialogClosedEvent += CloseDialog;
		
		if(!positionOnNextUpdate)
		{
			baseDialogScript.SetActionGridToBottom();
		}
		else
		{
			baseDialogScript.HideMainDialogElements();
			// Unity's Invoke calls the named method on this component after 0.5 seconds.
			base.Invoke("RepositionActionGrid", 0.5f);
		}
	}
	
	private void LaunchCoalitionPageManager(CoalitionPageManager.Pages page, ushort coalitionId)
	{
		// Any open campaigns sub-dialog is closed before the page manager is launched. The manager
		// is then given the back button instance and told which page and coalition to show.
		CloseDialog();
		baseDialogScript.SetActionGridToBottom();
		manager = townServer.GetComponent<TownUIManager>().LaunchCoalitionPage();
		manager.backButtonInstance = backButtonInstance;
		manager.SetActivePage(page, coalitionId);
	}
}
