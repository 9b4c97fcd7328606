/*
 * Drives the coalition panel. It shows the name, description, aggression and member list of the
 * coalition last passed to AddCoalitionData, and turns member clicks into leave, remove, deputy,
 * leader, player-card and declare-war requests sent to GameEngine. Awake wires the engine and
 * button events once, and OnDestroy unhooks them. AddCoalitionData must run before
 * MemberListChanged, UserClicked or the button handlers, because they all read
 * currentCoalitionData. The player's own coalition data is cached in myCoalitionData and compared
 * with the shown coalition to decide whether war may be declared.
 */
using UnityEngine;
using GameEngineLib;
using System.Collections.Generic;

public class MyCoalitionScript : GameBaseObject
{
	public UILabel coaActionsHeader;
	public UILabel coaNameHeader;
	public UILabel coaDescriptionHeader;
	public UILabel coaMembersHeader;
	
	public UILabel coaIdLabel;
	public UILabel coaNameValue;
	public UILabel coaDescriptionValue;
	
	public UITable coaMembersTable;
	public UISprite coaMembersBg;

	public UIButton newCoaButton;
	public UIButton addMembersButton;
	
	public UILabel coaHelper;

	public UIInput descriptionInput;
	public UIInput nameInput;
	
	public UILabel aggrLabel;
	public UILabel aggrValue;

	public UILabel membValue;
	
	public ButtonInitScript leaveCoaBtn;
	public ButtonInitScript remMemebBtn;
	public ButtonInitScript addToDepBtn;
	public ButtonInitScript addToLeadBtn;
	public ButtonInitScript showPlBtn;
	public ButtonInitScript declearWarBtn;

	
	public GameObject coaMembersPrefab;
	
	/// <summary>
	/// Scale height of one member row on the background sprite. The default of 38 is replaced in
	/// Awake by the sprite's scene scale.y, and MemberListChanged multiplies it by the member
	/// count.
	/// </summary>
	private float origCoaBgHeight = 38;
	/// <summary>
	/// User id of the member row last clicked, set by UserClicked; until a row is clicked it holds
	/// 50000.
	/// </summary>
	private uint currentlyselectedPlayer = 50000;
	
	/// <summary>
	/// The coalition on display, set by AddCoalitionData. It may be a coalition the player does not
	/// belong to.
	/// </summary>
	private CoalitionDataGetMessage currentCoalitionData;
	/// <summary>
	/// The local player's own coalition, cached from a coalitionDataReceivedEvent whose id matches
	/// the player's coalitionId.
	/// </summary>
	private CoalitionDataGetMessage myCoalitionData;
	
	private PlayerCardScript pcScript;
	private GameEngine gameEngine;
	
	/// <summary>
	/// One entry per row built by MemberListChanged, in memberList order. Used to match incoming
	/// names and to count members.
	/// </summary>
	List<CoalitionMemberItem> currentMemberItems = new List<CoalitionMemberItem>();
	
	void Awake ()
	{
		// gameEngine doubles as an initialised flag. LocalizeLabels calls Awake again, and without
		// this guard every handler would be subscribed a second time and fire twice.
		if (gameEngine==null)
		{
			gameEngine = GameEngine.Instance();
			gameEngine.coalitionCreationReceivedEvent += HandleGameEnginecoalitionCreationReceivedEvent;
			gameEngine.coalitionSetResponseEvent += HandleGameEnginecoalitionSetResponseEvent;
			gameEngine.coalitionSetMemberResponse += HandleGameEnginecoalitionSetMemberResponse;
			gameEngine.playerNamesReceivedEvent += HandleGameEngineplayerNamesReceivedEvent;
			gameEngine.coalitionSetLeadersResponseEvent += HandleGameEnginecoalitionSetLeadersResponseEvent;
			gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;
			
			leaveCoaBtn.buttonClickedEvent += HandleLeaveCoaBtnbuttonClickedEvent;
			remMemebBtn.buttonClickedEvent += HandleRemMemebBtnbuttonClickedEvent;
			addToDepBtn.buttonClickedEvent += HandleAddToDepBtnbuttonClickedEvent;
			addToLeadBtn.buttonClickedEvent += HandleAddToLeadBtnbuttonClickedEvent;
			showPlBtn.buttonClickedEvent += HandleShowPlBtnbuttonClickedEvent;
			declearWarBtn.buttonClickedEvent += HandleDeclearWarBtnbuttonClickedEvent;
			
			// Starting layout: only the leave and declare-war buttons are visible until a member
			// row is clicked.
			remMemebBtn.gameObject.SetActive(false);
			leaveCoaBtn.gameObject.SetActive(true);
			addToDepBtn.gameObject.SetActive(false);
			addToLeadBtn.gameObject.SetActive(false);
			showPlBtn.gameObject.SetActive(false);
			declearWarBtn.gameObject.SetActive(true);
			// Captured before any rebuild changes the scale, so later resizes start from one row's
			// height rather than from the previous total.
			origCoaBgHeight = coaMembersBg.transform.localScale.y;
		}
	}
	
	void HandleGameEnginecoalitionDataReceivedEvent (CoalitionDataGetMessage infos)
	{
		LogError("MyCoalitionScript::HandleGameEnginecoalitionDataReceivedEvent");
		
		// Only the player's own coalition is cached; data for any other id is logged and dropped.
		if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId)
		{
			myCoalitionData = infos;
			// Leader or deputy of the own coalition, while a different coalition is displayed.
			// Example: the player is deputy2 of coalition 7 and coalition 12 is shown, so the
			// button is enabled; showing coalition 7 disables it.
			if ((infos.deputy1Id == gameEngine.PlayerId()
				|| infos.deputy2Id == gameEngine.PlayerId()
				|| infos.leaderId == gameEngine.PlayerId())
				&& currentCoalitionData.coalitionId != gameEngine.PlayerDetails().coalitionId)
			{
				//	can declear war
				declearWarBtn.GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				// This check runs again from AddCoalitionData each time a coalition is shown.
				declearWarBtn.GetComponent<UIButton>().isEnabled =false;
			}
		}
		else
		{
			LogError("MyCoalitionScript::HandleGameEnginecoalitionDataReceivedEvent - did not receive own coalition data");
		}
		
	}

	void HandleDeclearWarBtnbuttonClickedEvent (int id)
	{
		LogError("MyCoalitionScript::HandleDeclearWarBtnbuttonClickedEvent");
		// Targets the displayed coalition, not the selected member row.
		gameEngine.CoalitionDeclareWar(currentCoalitionData.coalitionId);
	}

	void HandleShowPlBtnbuttonClickedEvent (int id)
	{
		// The player card is launched once and reused for each click. OnDisable removes it and
		// clears this field, so the next click launches a new one.
		if(pcScript == null)
		{
			pcScript = gameEngine.uiManager.LaunchPlayerCard();
		}
		pcScript.SetValues(currentlyselectedPlayer);
	}

	void HandleAddToLeadBtnbuttonClickedEvent (int id)
	{
		SetToLeaderPressed((int)currentlyselectedPlayer);
	}

	void HandleAddToDepBtnbuttonClickedEvent (int id)
	{
		SetDeputyPressed((int)currentlyselectedPlayer);
	}

	void HandleRemMemebBtnbuttonClickedEvent (int id)
	{
		// Removing a member uses the same engine call as leaving, with the displayed coalition and
		// the selected user id. The outcome is reported through
		// HandleGameEnginecoalitionSetMemberResponse.
		gameEngine.LeaveCoalition(currentCoalitionData.coalitionId, currentlyselectedPlayer);
	}

	void HandleLeaveCoaBtnbuttonClickedEvent (int id)
	{
		// Leaving always uses the local player's id, never the selected row.
		LeaveCoaPressed((int)gameEngine.PlayerId());
	}

	void HandleGameEnginecoalitionSetLeadersResponseEvent (CoalitionLeaderSetMessage message)
	{
		// A zero errorId skips the switch. Otherwise the switch branches on which leader slot,
		// cast from message.index, the request targeted.
		if (message.errorId > 0)
		{
			switch ((EnumAllianceLeadersIndex)message.index)
			{
			case EnumAllianceLeadersIndex.g_ALLIANCE_INDEX_DEPUTY1:
				
				break;
			case EnumAllianceLeadersIndex.g_ALLIANCE_INDEX_DEPUTY2:
				
				break;
			case EnumAllianceLeadersIndex.g_ALLIANCE_INDEX_LEADER:

				break;
			default:
				break;
			}
		}
	}
	
	void HandleGameEngineplayerNamesReceivedEvent (PlayerNamesGetJSONMessage.PlayerInfo[] infos)
	{
		Log("MyCoalitionScript::HandleGameEngineplayerNamesReceivedEvent, infos count: " + infos.Length);
		// Names arrive after MemberListChanged requests them. Each row takes the first info with
		// the same userId, and the table is repositioned after each name is set. Rows with no
		// match keep their current label.
		for (int j = 0; j<currentMemberItems.Count;j=j+1)
		{
			for (int i = 0; i<infos.Length; i=i+1)
			{
				if (currentMemberItems[j].userId == infos[i].userId)
				{
					currentMemberItems[j].playerNameLabel.text = infos[i].name;
					coaMembersTable.Reposition();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// isAdd tells whether userId was added or removed. A successful add leaves the helper text
	/// unchanged, and any nonzero errorId is shown in the failure message in either direction.
	/// </summary>
	void HandleGameEnginecoalitionSetMemberResponse (ushort errorId, uint userId, bool isAdd)
	{
		if (errorId == 0)
		{
			//	everything ok, the member list changed event will kick in
			if (userId == gameEngine.PlayerId() && !isAdd)
			{
				//	this is me leaving the coalition
				//	next data changed event will kick in anyway
				coaHelper.text = Language.Get("%%COALITION_HELP_SELF_REMOVED");
			}
			else if (!isAdd)
			{
				coaHelper.text = Language.Get("%%COALITION_HELP_MEMBER_REMOVED");
			}
			else
			{
				
			}
		}
		else
		{
			coaHelper.text = string.Format(Language.Get("%%COALITION_HELP_MODIFY_MEMBER_FAILED"), errorId);
		}
	}
	
	void OnDestroy()
	{
		// gameEngine is only set in Awake, so a null value means nothing was subscribed.
		if (gameEngine!=null)
		{
			gameEngine.coalitionCreationReceivedEvent -= HandleGameEnginecoalitionCreationReceivedEvent;
			gameEngine.coalitionSetResponseEvent -= HandleGameEnginecoalitionSetResponseEvent;
			gameEngine.coalitionSetMemberResponse -= HandleGameEnginecoalitionSetMemberResponse;
			gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
			gameEngine.coalitionSetLeadersResponseEvent -= HandleGameEnginecoalitionSetLeadersResponseEvent;
			gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
			
			leaveCoaBtn.buttonClickedEvent -= HandleLeaveCoaBtnbuttonClickedEvent;
			remMemebBtn.buttonClickedEvent -= HandleRemMemebBtnbuttonClickedEvent;
			addToDepBtn.buttonClickedEvent -= HandleAddToDepBtnbuttonClickedEvent;
			addToLeadBtn.buttonClickedEvent -= HandleAddToLeadBtnbuttonClickedEvent;
			showPlBtn.buttonClickedEvent -= HandleShowPlBtnbuttonClickedEvent;
			declearWarBtn.buttonClickedEvent -= HandleDeclearWarBtnbuttonClickedEvent;
			
			// Also removes a player card launched from this panel that OnDisable has not already
			// cleared.
			if (pcScript!=null)
			{
				gameEngine.uiManager.RemovePlayerCard();
			}
		}
	}
	
	void HandleGameEnginecoalitionSetResponseEvent (ushort errorId,bool isname)
	{
		Log("MyCoalitionScript::HandleGameEnginecoalitionSetResponseEvent, error " + errorId + ", isName: " + isname);
		// Only failures change the helper text. isname tells whether the failed request set the
		// name or the description.
		if (errorId != 0)
		{
			if (isname)
			{
				if (errorId == 19)
				{
					//	name already exists
					coaHelper.text = Language.Get("%%COALITION_NAME_TAKEN");
				}
				else
				{
					coaHelper.text = string.Format(Language.Get("%%COALITION_NAME_SET_FAIL"), errorId);
				}
			}
			else
			{
				coaHelper.text = string.Format(Language.Get("%%COALITION_DESCR_SET_FAIL"), errorId);
			}
		}
	}
	
	void HandleGameEnginecoalitionCreationReceivedEvent (ushort errorId)
	{
		Log("MyCoalitionScript::HandleGameEnginecoalitionCreationReceivedEvent, error " + errorId);
		// The result is only reported in coaHelper; the panel contents are not refreshed here.
		if (errorId == 0)
		{
			coaHelper.text = Language.Get("%%COALITION_CREATING_SUCCESS");
		}
		else
		{
			coaHelper.text = string.Format(Language.Get("%%COALITION_CREATING_FAIL"), errorId);
		}
	}
	
	public void LocalizeLabels()
	{
		// Awake runs first so that gameEngine and the subscriptions exist even if this is called
		// before Unity wakes the object. The guard in Awake turns a second call into a no-op.
		Awake();
		
		// With coalitionId 10000, the create button and helper keep their current text. Any other
		// id relabels the button as a change button and clears the helper.
		if (gameEngine.PlayerDetails().coalitionId == 10000 )
		{
		}
		else
		{
			newCoaButton.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%BTN_CHANGE");
			coaHelper.text = string.Empty;
		}
		
		addMembersButton.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%BTN_INVITE");
		coaActionsHeader.text = Language.Get("%%TITLE_COALITION_ACTIONS");
		coaNameHeader.text = Language.Get("%%TITLE_COALITION_NAME");
		coaDescriptionHeader.text = Language.Get("%%TITLE_PLAYER_DESCRIPTION");
		coaMembersHeader.text = Language.Get("%%TITLE_COALITION_MEMBERS");
		
		aggrLabel.text = Language.Get("%%COALITION_AGGRESSION_TITLE");
		
		remMemebBtn.buttonLabel.text = Language.Get("%%BTN_REMOVE");
		leaveCoaBtn.buttonLabel.text = Language.Get("%%BTN_LEAVE_COALITION");
		addToDepBtn.buttonLabel.text = Language.Get("%%BTN_TO_DEP");
		addToLeadBtn.buttonLabel.text = Language.Get("%%BTN_TO_LEADER");
		showPlBtn.buttonLabel.text = Language.Get("%%BTN_SHOW_CARD");
		declearWarBtn.buttonLabel.text = Language.Get("%%BTN_DECLARE_WAR");
	}
	
	/// <summary>
	/// Reads the edited name and description. An enabled UIInputExtender on each input supplies the
	/// text in place of UIInput.text.
	/// </summary>
	void NewCoaPressed ()
	{
		Log("MyCoalitionScript::NewCoaPressed");
		
		//	leaving is always possible here
		string curName = nameInput.text;
		
		leaveCoaBtn.GetComponent<UIButton>().isEnabled = true;
		UIInputExtender inputExt = nameInput.gameObject.GetComponent<UIInputExtender>();
		if (inputExt!=null && inputExt.enabled)
		{
			curName = inputExt.GetText();
		}
		
		string curDesc = descriptionInput.text;
		
		inputExt = descriptionInput.gameObject.GetComponent<UIInputExtender>();
		if (inputExt!=null && inputExt.enabled)
		{
			curDesc = inputExt.GetText();
		}
		
		// With coalitionId 10000, a non-empty name creates a coalition with the description, and
		// an empty name only shows a hint. Any other id sends separate name and description
		// updates, whose failures come back through HandleGameEnginecoalitionSetResponseEvent.
		if (gameEngine.PlayerDetails().coalitionId == 10000 )
		{
			if (!string.IsNullOrEmpty(curName))
			{
				if (gameEngine.PlayerDetails().coalitionId == 10000)
				{
					
					gameEngine.CreateNewCoalition(curName,curDesc);
				}
			}
			else
			{
				coaHelper.text = Language.Get("%%COALITION_NO_NAME_HELP");
			}
		}
		else
		{
			gameEngine.SetCoalitionName(curName);
			gameEngine.SetCoalitionDescription(curDesc);
		}
	}
	
	public void SetAggressionValue (long valu)
	{
		// Shown as the plain decimal value, with no grouping or localisation.
		aggrValue.text = valu.ToString();
	}
	
	void SetToLeaderPressed (int id)
	{
		Log("MyCoalitionScript::SetToLeaderPressed");
		
		// Sent without any local check of the caller's rank.
		gameEngine.SetToLeader((uint)id);
	}
	
	void LeaveCoaPressed (int id)
	{
		Log("MyCoalitionScript::LeaveCoaPressed");
		bool allowedToLeave = true;
		// Leaving is refused while another coalition is shown. A leader with no deputies can't
		// leave while other members remain. With a single member, or with any deputy set, leaving
		// goes ahead.
		if ((id == gameEngine.PlayerId()) && ((currentCoalitionData.coalitionId != gameEngine.PlayerDetails().coalitionId) || ((currentCoalitionData.leaderId == id) && (currentCoalitionData.deputy1Id == 0) && (currentCoalitionData.deputy2Id == 0) && (currentMemberItems.Count>1))))
		{
			//	only leaves when no other member in alliance is present
			allowedToLeave = false;
		}
		
		if (!allowedToLeave)
		{
			coaHelper.text = Language.Get("%%COALITION_CANT_LEAVE");
		}
		else
		{
			// The UI is cleared at once, before any server reply: the name, the description and
			// every member row are removed.
			gameEngine.LeaveCoalition(gameEngine.PlayerDetails().coalitionId, (uint)id);
			coaNameValue.text = string.Empty;;
			nameInput.text = string.Empty;
			
			coaDescriptionValue.text = string.Empty;
			descriptionInput.text = string.Empty;
			
			currentMemberItems.Clear();
			foreach (Transform child in coaMembersTable.children)
			{
				GameObject.Destroy(child.gameObject);
			}
			
			// Unity's Destroy takes effect only at the end of the frame. The children are
			// therefore also detached and the NGUI child list emptied, so the table does not lay
			// them out again.
			coaMembersTable.transform.DetachChildren();
			coaMembersTable.children.Clear();
		}
	}
	
	void SetDeputyPressed (int id)
	{
		Log("MyCoalitionScript::SetDeputyPressed");
		
		// Deputy toggle for the selected id. An existing deputy is removed from its slot, and any
		// other non-leader member fills the first empty slot, deputy1 before deputy2. Example:
		// deputy1 is 0 and deputy2 is 42, so selecting member 17 calls AddPlayerToDeputy1(17).
		if (id == currentCoalitionData.deputy1Id)
		{
			gameEngine.RemoveFirstDeputy();
		}
		else if (id == currentCoalitionData.deputy2Id)
		{
			gameEngine.RemoveSecondsDeputy();
		}
		else if (id != currentCoalitionData.leaderId)
		{
			if (currentCoalitionData.deputy1Id == 0)
			{
				gameEngine.AddPlayerToDeputy1((uint)id);
			}
			else if (currentCoalitionData.deputy2Id == 0)
			{
				gameEngine.AddPlayerToDeputy2((uint)id);
			}
			else
			{
				coaHelper.text = Language.Get("%%COALITION_TOO_MANY_DEPUTIES");
			}
		}
		else
		{
			// When the leader is selected, a call is made only if a deputy slot is filled. It
			// targets that filled slot with the leader's own id.
			if (currentCoalitionData.deputy1Id != 0)
			{
				gameEngine.AddPlayerToDeputy1((uint)id);
			}
			else if (currentCoalitionData.deputy2Id != 0)
			{
				gameEngine.AddPlayerToDeputy2((uint)id);
			}
			else
			{
				coaHelper.text = Language.Get("%%COALITION_CANT_SELECT_SELF");
			}
		}
	}
	
	void AddMemberPressed ()
	{
		Log("MyCoalitionScript::AddMemberPressed");
	}
	
	/// <summary>
	/// Writes both the read-only label and the editable input, so whichever one SetReadOnly shows
	/// holds the current text.
	/// </summary>
	public void SetCoalitionName (string name)
	{
		coaNameValue.text = name;
		nameInput.text = name;
	}
	
	/// <summary>
	/// Same dual write as SetCoalitionName, for the description.
	/// </summary>
	public void SetCoalitionDescription (string desc)
	{
		coaDescriptionValue.text = desc;
		descriptionInput.text = desc;
	}
	
	public void SetReadOnly (bool readOnly)
	{
		LogError("MyCoalitionScript::SetReadOnly, read only: " + readOnly);
		// With coalitionId 10000, the inputs stay hidden and the labels shown whatever readOnly
		// is. The create/change button is also hidden, though left enabled.
		if (gameEngine.PlayerDetails().coalitionId != 10000 )
		{
			if (readOnly)
			{
				descriptionInput.gameObject.SetActive(false);
				nameInput.gameObject.SetActive(false);
				coaNameValue.gameObject.SetActive(true);
				coaDescriptionValue.gameObject.SetActive(true);
				
				addMembersButton.isEnabled = false;
				newCoaButton.isEnabled = false;

				newCoaButton.gameObject.SetActive(false);
			}
			else
			{
				descriptionInput.gameObject.SetActive(true);
				nameInput.gameObject.SetActive(true);
				coaNameValue.gameObject.SetActive(false);
				coaDescriptionValue.gameObject.SetActive(false);
				
				addMembersButton.isEnabled = true;
				newCoaButton.isEnabled = true;
				
				newCoaButton.gameObject.SetActive(true);
			}
		}
		else
		{
			descriptionInput.gameObject.SetActive(false);
			nameInput.gameObject.SetActive(false);
			coaNameValue.gameObject.SetActive(true);
			coaDescriptionValue.gameObject.SetActive(true);
			
			addMembersButton.isEnabled = true;
			newCoaButton.isEnabled = true;
			
			newCoaButton.gameObject.SetActive(false);
		}
	}
	
	public void MemberListChanged (CoalitionMemberListGetMessage infos)
	{
		// The id label appears only outside release builds. It reads currentCoalitionData, so
		// AddCoalitionData must have run first.
		if (gameEngine.IsReleaseBuild())
		{
			coaIdLabel.gameObject.SetActive(false);
		}
		else
		{
			coaIdLabel.gameObject.SetActive(true);
			coaIdLabel.text = "Coalition id: " + currentCoalitionData.coalitionId.ToString();
		}

		// Old rows are cleared the same way as in LeaveCoaPressed before the new list is built.
		currentMemberItems.Clear();
		foreach (Transform child in coaMembersTable.children)
		{
			GameObject.Destroy(child.gameObject);
		}
		
		coaMembersTable.transform.DetachChildren();
		coaMembersTable.children.Clear();
		coaMembersTable.Reposition();
		
		int counter = 1;
		
		// True when the local player is the leader or a deputy of the displayed coalition.
		bool isHigher =  gameEngine.PlayerId() == currentCoalitionData.leaderId
				|| gameEngine.PlayerId() == currentCoalitionData.deputy1Id
				|| gameEngine.PlayerId() == currentCoalitionData.deputy2Id;
		
		Log("MyCoalitionScript::MemberListChanged - i can modify: " + isHigher);
		
		membValue.text = infos.memberList.Length.ToString();
		
		foreach (uint item in infos.memberList)
		{
			// Each row's button id is the member's user id, so UserClicked receives that id
			// directly. Row objects are named 1, 2, 3 and so on in list order.
			CoalitionMemberItem curMemberBtn = NGUITools.AddChild(coaMembersTable.gameObject, coaMembersPrefab).GetComponent<CoalitionMemberItem>();
			currentMemberItems.Add(curMemberBtn);
			curMemberBtn.userId = item;

			curMemberBtn.gameObject.name = counter.ToString();
			curMemberBtn.GetComponent<ButtonInitScript>().buttonId = (int)curMemberBtn.userId;
			curMemberBtn.GetComponent<ButtonInitScript>().buttonClickedEvent += UserClicked;
			
			counter = counter + 1;
			
			// Rank comes from the displayed coalition's leader and deputy ids. The leader check
			// comes first, so a user held in several fields is shown as founder.
			if (currentCoalitionData.leaderId == item)
			{
				LogError("Set to founder");
				curMemberBtn.state = CoalitionMemberItem.Hierarchy.Founder;
			}
			else if (currentCoalitionData.deputy1Id == item)
			{
				curMemberBtn.state = CoalitionMemberItem.Hierarchy.Deputy1;
			}
			else if (currentCoalitionData.deputy2Id == item)
			{
				curMemberBtn.state = CoalitionMemberItem.Hierarchy.Deputy2;
			}
			else
			{
				curMemberBtn.state = CoalitionMemberItem.Hierarchy.Member;
			}
			
			if (isHigher && item == currentCoalitionData.leaderId && currentCoalitionData.deputy1Id  == 0 && currentCoalitionData.deputy1Id == 0 && gameEngine.PlayerId() == item)
			{
				//	this is the leader and self.
			}
			
			curMemberBtn.SetIcon();
		}
		
		// Names are requested here and filled in later by
		// HandleGameEngineplayerNamesReceivedEvent.
		gameEngine.GetPlayerNames(infos.memberList);
		
		// Stretches the background to one row height per member. For example, 4 members with a row
		// height of 38 give a y scale of 152, and an empty list gives 0.
		coaMembersBg.transform.localScale = new Vector3 (coaMembersBg.transform.localScale.x,origCoaBgHeight * currentMemberItems.Count,coaMembersBg.transform.localScale.z);
	}
	
	public void AddCoalitionData (CoalitionDataGetMessage infos)
	{
		Log("CoalitionsDialogScript::HandleGameEnginecoalitionDatasReceivedEvent");
		
		currentCoalitionData = infos;
		// The leave button is only ever disabled here; UserClicked re-enables it.
		if (infos.coalitionId != gameEngine.PlayerDetails().coalitionId)
		{
			leaveCoaBtn.GetComponent<UIButton>().isEnabled =false;
		}
		
		// The first call requests the player's own coalition, and the reply fills myCoalitionData.
		// Later calls reuse that cache straight away.
		if (myCoalitionData == null)
		{
			gameEngine.GetCoalitionData(gameEngine.PlayerDetails().coalitionId);
		}
		else
		{
			HandleGameEnginecoalitionDataReceivedEvent(myCoalitionData);
		}
	}
	
	private void UserClicked (int id)
	{
		currentlyselectedPlayer = (uint) id;
		
		// When the selected id already holds a deputy slot, the deputy button is relabelled as
		// remove, matching the toggle in SetDeputyPressed.
		if (id == currentCoalitionData.deputy1Id)
		{
			addToDepBtn.buttonLabel.text = Language.Get("%%BTN_TO_DEP_REMOVE");
		}
		else if (id == currentCoalitionData.deputy2Id)
		{
			addToDepBtn.buttonLabel.text = Language.Get("%%BTN_TO_DEP_REMOVE");
		}
		else
		{
			addToDepBtn.buttonLabel.text = Language.Get("%%BTN_TO_DEP");
		}
		
		//	default: selection possible, btns not;
		remMemebBtn.gameObject.SetActive(true);
		leaveCoaBtn.gameObject.SetActive(true);
		addToDepBtn.gameObject.SetActive(true);
		addToLeadBtn.gameObject.SetActive(true);
		
		// Baseline state: the row buttons are shown but only leave is enabled. The show-card
		// button is enabled and then hidden.
		remMemebBtn.GetComponent<UIButton>().isEnabled = false;
		leaveCoaBtn.GetComponent<UIButton>().isEnabled = true;
		addToDepBtn.GetComponent<UIButton>().isEnabled = false;
		addToLeadBtn.GetComponent<UIButton>().isEnabled = false;

		showPlBtn.GetComponent<UIButton>().isEnabled = true;
		showPlBtn.gameObject.SetActive(false);
		
		// Extra rights apply only inside the player's own coalition. The leader gets every button.
		// A deputy gets remove and deputy for anyone except the leader, with the deputy button off
		// when selecting themselves.
		if (gameEngine.PlayerDetails().coalitionId == currentCoalitionData.coalitionId)
		{
		    //	in my alliance
			if (currentCoalitionData.leaderId == gameEngine.PlayerId())
			{
				remMemebBtn.gameObject.SetActive(true);
				leaveCoaBtn.gameObject.SetActive(true);
				addToDepBtn.gameObject.SetActive(true);
				addToLeadBtn.gameObject.SetActive(true);

				remMemebBtn.GetComponent<UIButton>().isEnabled = true;
				leaveCoaBtn.GetComponent<UIButton>().isEnabled = true;
				addToDepBtn.GetComponent<UIButton>().isEnabled = true;
				addToLeadBtn.GetComponent<UIButton>().isEnabled = true;
			}
			else if (currentCoalitionData.deputy1Id == gameEngine.PlayerId()
				|| currentCoalitionData.deputy2Id == gameEngine.PlayerId())
			{
                //	can not set leader
				if (id != currentCoalitionData.leaderId)
				{
                    remMemebBtn.GetComponent<UIButton>().isEnabled = true;
			        leaveCoaBtn.GetComponent<UIButton>().isEnabled = true;
					
			        if (id == gameEngine.PlayerId())
			        {
			    	    addToDepBtn.GetComponent<UIButton>().isEnabled = false;
		            }
		            else
		            {
			    	    addToDepBtn.GetComponent<UIButton>().isEnabled = true;
		            }
					
					addToLeadBtn.GetComponent<UIButton>().isEnabled = false;
					
				}
			}
					
		}
		
		// Runs last, so it overrides the leader branch above.
		if (id == (int)gameEngine.PlayerId())
		{
			//	can not modify myself, exept for leaving
			remMemebBtn.GetComponent<UIButton>().isEnabled = false;
		}
	}

	void OnDisable ()
	{
		// Hiding the panel also closes its player card and forgets it, so OnDestroy does not
		// remove it a second time.
		if (gameEngine != null && pcScript!=null)
		{
			gameEngine.uiManager.RemovePlayerCard();
			pcScript = null;
			
		}
	}
}
