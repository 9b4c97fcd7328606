/*
 * Shows one coalition's name, description, member count, aggression and enemy count, and lets the
 * player edit it, leave it or, as leader, destroy it. SetCoalitionId fixes currentId and issues
 * five gameEngine requests. The answers arrive asynchronously through the handlers subscribed in
 * Awake, and each handler ignores messages for other coalition ids. While currentId holds 10000,
 * most handlers replace it with the id of the first message they receive. Destroying runs in
 * stages: DestroyCoalition opens the confirmation, acceptance requests the member list, and the
 * member-list handler then removes every member and closes the page.
 */
using UnityEngine;
using GameEngineLib;

public class MyCoalitionPageScript : CoalitionPageBase
{
	#region classvariables

	public UILabel		coalitionNameLabel			= null;
	public UILabel 		coalitionDescriptionLabel	= null;
	public UILabel		nameHelperLabel				= null;
	public UILabel		createBtnLabel				= null;
	public UIButton		createBtn					= null;
	public UILabel		destroyBtnLabel				= null;
	public UIButton		destroyBtn					= null;
	public UIInput		nameInput					= null;
	public UIInput		descriptionInput			= null;
	public UILabel		nameValue					= null;
	public UILabel 		descriptionValue			= null;
	public UILabel 		coalitionMembersLabel		= null;
	public UILabel 		coalitionMembersValue		= null;
	public UILabel		aggrLabel					= null;
	public UILabel 		enemiesValue				= null;
	public UILabel		aggrValue					= null;

	/// <summary>
	/// The last data message received for currentId. DestroyCoalition does nothing while this is
	/// still null.
	/// </summary>
	private CoalitionDataGetMessage currentCoaData			= null;
	private ushort		currentId						= 0;
	/// <summary>
	/// Together with currentCoaDescr, this holds the last values received from the server.
	/// ModifyCoalition sends an edit only when the input differs from them.
	/// </summary>
	private string		currentName						= null;
	private string 		currentCoaDescr					= null;
	/// <summary>
	/// A confirmed destroy arms this so the next matching member list removes all members. The
	/// member handler clears it before acting, so the removal runs once per arming.
	/// </summary>
	private bool 		memberlistForDestruction		= true;
	/// <summary>
	/// Chosen by DestroyCoalition: true when the player leads the coalition shown, so acceptance
	/// means destroy; false when it means leave.
	/// </summary>
	private bool 		isForRestroy					= false;

	public HeroReleaseConfirmationDialog releaseConfirmation            = null;

	#endregion

	#region mono behaviour functions

	/// <summary>
	/// Awake this instance.
	/// </summary>
	
	private void Awake()
	{
		// Awake can also be called from SetCoalitionId before Unity runs it, so each handler is
		// removed before being added to keep a single subscription.
		base.Awake();

		gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
		gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
		gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
		gameEngine.coalitionRankResponseReceived -= HandleGameEnginecoalitionRankResponseReceived;
		gameEngine.coalitionWarStatesReceivedEvent -= HandleGameEnginecoalitionWarStatesReceivedEvent;
		gameEngine.coalitionInfoReceivedEvent += HandleGameEnginecoalitionInfoReceivedEvent;
		gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;
		gameEngine.coalitionMembersReceivedEvent += HandleGameEnginecoalitionMembersReceivedEvent;
		gameEngine.coalitionRankResponseReceived += HandleGameEnginecoalitionRankResponseReceived;
		gameEngine.coalitionWarStatesReceivedEvent += HandleGameEnginecoalitionWarStatesReceivedEvent;

		// Cleared on every Awake run, so a destroy armed earlier no longer fires on the next
		// member list.
		memberlistForDestruction = false;	
		releaseConfirmation.heroDisbandAccepted -= HandleReleaseConfirmationheroDisbandAccepted;
		releaseConfirmation.heroDisbandAccepted += HandleReleaseConfirmationheroDisbandAccepted;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	
	void OnDestroy()
	{

		// When gameEngine is null, all unsubscription is skipped, including the confirmation
		// dialog's.
		if(gameEngine != null)
		{
			gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
			gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
			gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
			gameEngine.coalitionRankResponseReceived -= HandleGameEnginecoalitionRankResponseReceived;
			gameEngine.coalitionWarStatesReceivedEvent -= HandleGameEnginecoalitionWarStatesReceivedEvent;

			releaseConfirmation.heroDisbandAccepted -= HandleReleaseConfirmationheroDisbandAccepted;
		}
	}

	/// <summary>
	/// Handles the coalition war states received event.
	/// </summary>
	/// <param name="message">Message.</param>

	void HandleGameEnginecoalitionWarStatesReceivedEvent (CoalitionWarStatesGetMessage message)
	{
		// Counts war states in either direction, so states WARTO, WARFROM and one other give 2.
		// Unlike the other handlers this one does not adopt an id, so while currentId is 10000 it
		// ignores every message.
		if(message.coalitionId == currentId)
		{
			int counter = 0; 
			for(int i = 0; i < message.warStates.Length; i++)
			{
				if(message.warStates[i].state == (byte)EnumPlayerCoalitionWarStates.g_COALITION_STATE_WARTO || 
				   message.warStates[i].state == (byte)EnumPlayerCoalitionWarStates.g_COALITION_STATE_WARFROM)
				{
					counter++;
				}
			}

			enemiesValue.text = Language.Get("%%TITLE_COALITION_ENEMIES") + " " + counter;
		}
	}

	/// <summary>
	/// Handles the coalition rank response received event.
	/// </summary>
	/// <param name="message">Message.</param>

	void HandleGameEnginecoalitionRankResponseReceived (CoalitionRanksJSONMessage message)
	{
		// Adopts the message's id if currentId is still 10000, then shows the coalition's ownKills
		// as its aggression.
		if(currentId == 10000)
		{
			currentId = message.coalitionId;
		}
		if(message.coalitionId == currentId)
		{

			aggrValue.text = Language.Get("%%TITLE_COALITION_AGRESSIONS") + ": " + message.ownKills;
		}
	}

	/// <summary>
	/// Handles the game enginecoalition members received event.
	/// </summary>
	/// <param name="infos">Infos.</param>

	void HandleGameEnginecoalitionMembersReceivedEvent (CoalitionMemberListGetMessage infos)
	{
		if(currentId == 10000)
		{
			currentId = infos.coalitionId;
		}
		if(infos.coalitionId == currentId)
		{
			coalitionMembersValue.text = infos.memberCount.ToString();
			// Handlers are removed first so no later coalition message updates this page while it
			// is torn down. Every other member is removed before the player's own LeaveCoalition,
			// and then the page is removed.
			if(memberlistForDestruction)
			{
				memberlistForDestruction = false;
				if(gameEngine != null)
				{
					gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
					gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
					gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
					gameEngine.coalitionRankResponseReceived -= HandleGameEnginecoalitionRankResponseReceived;
					gameEngine.coalitionWarStatesReceivedEvent -= HandleGameEnginecoalitionWarStatesReceivedEvent;
					
					releaseConfirmation.heroDisbandAccepted -= HandleReleaseConfirmationheroDisbandAccepted;
				}

				for(int i = 0; i < infos.memberList.Length; i++)
				{
					if(infos.memberList[i] != gameEngine.PlayerId())
					{
						gameEngine.LeaveCoalition(currentId, infos.memberList[i]);
					}
				}

				gameEngine.LeaveCoalition(currentId, gameEngine.PlayerId());
				townServer.GetComponent<TownUIManager>().RemoveCoalitionPage();
			}
		}
	}

	/// <summary>
	/// Handles the game enginecoalition data received event.
	/// </summary>
	/// <param name="infos">Infos.</param>

	void HandleGameEnginecoalitionDataReceivedEvent(CoalitionDataGetMessage infos)
	{

		if(currentId == 10000)
		{
			currentId = infos.coalitionId;
		}
		// Stored only when the id matches; DestroyCoalition reads the leader from the last
		// data received for this coalition.
		if(infos.coalitionId == currentId)
		{
			currentCoaData = infos;
			// Viewers outside the coalition get the read-only view. Members see Destroy if they
			// lead and Leave otherwise, and only the leader and the two deputies may edit.
			if(gameEngine.PlayerDetails().coalitionId != infos.coalitionId)
			{
				SetToReadOnly(true);
			}
			else
			{
				if(infos.leaderId == gameEngine.PlayerId())
				{
					destroyBtnLabel.text = Language.Get("%%BTN_DESTROY");
				}
				else
				{	
					destroyBtnLabel.text = Language.Get("%%BTN_LEAVE_COALITION");
				}
				if(infos.leaderId == gameEngine.PlayerId() || 
				   infos.deputy1Id == gameEngine.PlayerId() || 
				   infos.deputy2Id == gameEngine.PlayerId())
				{
					SetToReadOnly(false);
				}
				else
				{
					SetToReadOnly(true);
				}
			}
		}
	}

	/// <summary>
	/// Handles the game enginecoalition info received event.
	/// </summary>
	/// <param name="infos">Infos.</param>

	void HandleGameEnginecoalitionInfoReceivedEvent (CoalitionInfosGetJSONMessage infos)
	{
		// Adopting an id here also requests that coalition's rank and enemies, so those labels
		// fill in too.
		if(currentId == 10000)
		{
			currentId = infos.coalitionId;
			gameEngine.GetCoalitionRank(0, currentId, GameEngineLib.EnumRanksSort.g_RANKS_SORT_POPULATION, 1, false);
			gameEngine.GetCoalitionEnemies(currentId);
		}


		if(infos.coalitionId == currentId)
		{
			nameValue.text = infos.name;
			descriptionValue.text = infos.describtion;
			currentCoaDescr = infos.describtion;

			nameInput.text = infos.name;
			descriptionInput.text = infos.describtion;

			// ModifyCoalition prefers an enabled extender's text over the input's, so the
			// description extender is loaded here as well.
			UIInputExtender ext = descriptionInput.GetComponent<UIInputExtender>();
			if(ext != null)
			{
				ext.SetText(infos.describtion, true);
			}
			currentName = infos.name;
		}
	}

	void Start()
	{
		LocalizeLabels();
	}

	#endregion
	#region private methods

	/// <summary>
	/// Sets to read only.
	/// </summary>
	/// <param name="readOnly">If set to <c>true</c> read only.</param>
	
	void SetToReadOnly(bool readOnly)
	{
		// Read-only mode shows the plain value labels and hides the inputs, save button and name
		// helper. The destroy/leave button stays visible in both modes.
		if(readOnly)
		{
			createBtn.gameObject.SetActive(false);
			nameInput.gameObject.SetActive(false);
			descriptionInput.gameObject.SetActive(false);
			destroyBtn.gameObject.SetActive(true);
			nameValue.gameObject.SetActive(true);
			descriptionValue.gameObject.SetActive(true);
			nameHelperLabel.gameObject.SetActive(false);
		}
		else
		{
			createBtn.gameObject.SetActive(true);
			nameInput.gameObject.SetActive(true);
			descriptionInput.gameObject.SetActive(true);
			destroyBtn.gameObject.SetActive(true);
			nameValue.gameObject.SetActive(false);
			descriptionValue.gameObject.SetActive(false);
			nameHelperLabel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Localizes the labels.
	/// </summary>

	void LocalizeLabels ()
	{
		coalitionNameLabel.text					= Language.Get("%%TITLE_COALITION_NAME");
		coalitionDescriptionLabel.text			= Language.Get("%%TITLE_COALITION_DESCRIPTION");
		nameHelperLabel.text					= Language.Get("%%COALITION_NAME_HELPER");
		createBtnLabel.text						= Language.Get("%%BTN_SAVE_CHANGES");
		titlelabel.text							= Language.Get("%%TITLE_MY_COALITION");
		coalitionMembersLabel.text				= Language.Get("%%TITLE_COALITION_MEMBERS");
		aggrLabel.text							= Language.Get("%%TITLE_COALITION_AGGRESSIVITY");
		// Starts as Destroy; the data handler switches it to Leave for members who are not the
		// leader.
		destroyBtnLabel.text					= Language.Get("%%BTN_DESTROY");
	}

	/// <summary>
	/// Modifies the coalition.
	/// </summary>
	
	void ModifyCoalition()
	{
		LogError("MyCoalitionPageScript::ModifyCoalition");
		// Text comes from an enabled UIInputExtender when the input has one, otherwise from the
		// UIInput itself.
		UIInputExtender ext = nameInput.gameObject.GetComponent<UIInputExtender>();

		string tempName = nameInput.text;
		if(ext != null && ext.enabled)
		{
			tempName = ext.GetText();
		}
		string tempDescription = descriptionInput.text;
		ext = descriptionInput.gameObject.GetComponent<UIInputExtender>();
		if(ext != null && ext.enabled)
		{
			tempDescription = ext.GetText();
		}
		
		// Blank or unchanged values send nothing. Each changed value first reopens the coalition
		// page on MyCoalition with id 10000, and the server call follows only if the player's own
		// coalition id is not 10000.
		if(tempName != string.Empty && tempName != currentName)
		{
			townServer.GetComponent<TownUIManager>().LaunchCoalitionPage().SetActivePage(CoalitionPageManager.Pages.MyCoalition, 10000);
			if(GameEngine.Instance().PlayerDetails().coalitionId != 10000)
			{
				GameEngine.Instance().SetCoalitionName(tempName);
			}
		}
		if(tempDescription != string.Empty && tempDescription != currentCoaDescr)
		{
			townServer.GetComponent<TownUIManager>().LaunchCoalitionPage().SetActivePage(CoalitionPageManager.Pages.MyCoalition, 10000);
			if(GameEngine.Instance().PlayerDetails().coalitionId != 10000)
			{
				GameEngine.Instance().SetCoalitionDescription(tempDescription);
			}
		}
	}

	/// <summary>
	/// Destroies the coalition.
	/// </summary>
	
	void DestroyCoalition()
	{
		LogError("MyCoalitionPageScript::DestroyCoalition");

		// A player who leads the coalition they belong to gets a destroy confirmation; everyone
		// else gets a leave confirmation. Both use the same dialog with the stored name filled in.
		if(currentCoaData != null)
		{
			if(gameEngine.PlayerDetails().coalitionId == currentCoaData.coalitionId && gameEngine.PlayerDetails().playerId == currentCoaData.leaderId)
			{
				isForRestroy = true;
				releaseConfirmation.gameObject.SetActive(true);
				releaseConfirmation.description.text = string.Format(Language.Get("%%COALITION_DESTROY_DESCR"), currentName);
				releaseConfirmation.SetTitle(Language.Get("%%BTN_DESTROY"));
			}
			else
			{
				isForRestroy = false;
				releaseConfirmation.gameObject.SetActive(true);
				releaseConfirmation.description.text = string.Format(Language.Get("%%COALITION_LEAVE_DESCR"), currentName);
				releaseConfirmation.SetTitle(Language.Get("%%BTN_LEAVE_COALITION"));
			}
		}
	}

	/// <summary>
	/// Handles the release confirmationhero disband accepted.
	/// </summary>
	/// <param name="accepted">If set to <c>true</c> accepted.</param>

	void HandleReleaseConfirmationheroDisbandAccepted (bool accepted)
	{
		// Accepting a destroy only requests the member list; the removal itself runs in the
		// members handler. Accepting a leave removes the player from currentId and removes the
		// page at once. Declining just hides the dialog.
		if(accepted)
		{
			if(isForRestroy)
			{
				memberlistForDestruction = true;
				gameEngine.GetCoalitionMembers(currentCoaData.coalitionId);
			}
			else
			{
				gameEngine.LeaveCoalition(currentId, gameEngine.PlayerId());
				townServer.GetComponent<TownUIManager>().RemoveCoalitionPage();
			}
		}
		else
		{
			releaseConfirmation.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// This and AggreClicked only write a log entry.
	/// </summary>
	void MembersClicked()
	{
		LogError("MyCoalitionPageScript::MembersClicked");
	}
	
	void AggreClicked()
	{
		LogError("MyCoalitionPageScript::AggreClicked");
	}

	#endregion
	#region public methods

	/// <summary>
	/// Sets the coalition identifier.
	/// </summary>
	/// <param name="id">Identifier.</param>
	
	public override void SetCoalitionId(ushort id)
	{
		LogError("MyCoalitionPageScript::SetCoalitionId, id: " + id);

		// Awake is run by hand when the base class reports the page uninitialized, so the handlers
		// exist before any request is sent.
		if(!isInitialized)
		{
			Awake();
		}

		currentId = id;
		// For id 10000 the player's own coalition id is used instead. A player in coalition 42
		// ends with currentId 42 and requests for 42. If the player's own id is also 10000,
		// nothing is requested and currentId stays 10000.
		if(currentId == 10000)
		{
			if(gameEngine.PlayerDetails().coalitionId == 10000)
			{
				return;
			}
			else
			{
				currentId = gameEngine.PlayerDetails().coalitionId;
				GetCoalitionDatas(currentId);
			}
		}
		else
		{
			GetCoalitionDatas(currentId);
		}
	}

	/// <summary>
	/// Gets the coalition datas.
	/// </summary>
	/// <param name="id">Identifier.</param>
	
	private void GetCoalitionDatas(ushort id)
	{
		// The requests use currentId rather than the parameter; the five replies come back through
		// the handlers subscribed in Awake.
		gameEngine.GetCoalitionInfo(currentId);
		gameEngine.GetCoalitionMembers(currentId);
		gameEngine.GetCoalitionRank(0, currentId, EnumRanksSort.g_RANKS_SORT_POPULATION, 1, false);
		gameEngine.GetCoalitionData(currentId);
		gameEngine.GetCoalitionEnemies(currentId);
	}
	#endregion
}
