/*
 * Shows a coalition's members and, to its leader or deputies, its pending invites, and lets the
 * leader pick a new leader or new deputies. SetCoalitionId requests coalition data, and its
 * handler stores the data, updates the buttons, fetches invite messages for the leader or
 * deputies, then requests the member list. The member handler builds a row per new member and
 * requests names, whose handler requests each member's town data, whose handler fills in
 * population and re-sorts. Both row lists sort by GameObject name, which the handlers rewrite as
 * sort keys, and the state field switches between viewing and the deputy or leader editing modes
 * that SavePressed commits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CoalitionMembersDialogScript : CoalitionPageBase
{
	public UIButton changeLeaderBtn;
	public UIButton changeDeputyBtn;
	public UIButton saveBtn;
	public UILabel changeLeaderBtnLabel;
	public UILabel changeDepBtnLabel;	
	public UILabel saveBtnLabel;
	public UITable memberTable;
	public UILabel noInvitesLabel;
	public UILabel invitesCountLabel;
	public UILabel inviteHelpLabel;
	public GameObject invitesObject;
	public UILabel playerNameLabel;

	public GameObject coalitionMemberPrefab;
	public UITable invitesTable;
	public GameObject coalitionInvitedPrefab;
	private GameObject dividerInstance;

	/// <summary>
	/// Rows for members, in the order SetListColors alternates their backgrounds; SortMembersTable
	/// reorders this list by GameObject name.
	/// </summary>
	private List<CoalitionMemberItem> memberItems = new List<CoalitionMemberItem>();
	private List<CoalitionInviteItem> inviteItems = new List<CoalitionInviteItem>();
	/// <summary>
	/// Coalition shown; set only by SetCoalitionId and compared with the id carried by incoming
	/// coalition and member replies.
	/// </summary>
	private ushort currentId;
	/// <summary>
	/// Latest data for currentId; null until the first reply arrives, and member rows, name
	/// handling and button states wait on it.
	/// </summary>
	private CoalitionDataGetMessage currentCoalitionData;
	/// <summary>
	/// None is plain viewing; Deputy and Leader are editing modes in which checkboxes appear and
	/// SavePressed commits the choice.
	/// </summary>
	private SaveState state;
	private int currentlySelectedPlayers;
	/// <summary>
	/// Player card opened lazily from a row click and then reused; its removal event is subscribed
	/// once and dropped in OnDestroy.
	/// </summary>
	private PlayerCardScript plScript;
	public enum SaveState
	{
		None,
		Deputy,
		Leader
	}
	public UISprite listHeader;
	
	/// <summary>
	/// Member picked in leader mode, held until the confirmation dialog answers.
	/// </summary>
	private uint tempCoalitionLeaderUid;
	public HeroReleaseConfirmationDialog changeLeaderConfirmationDialog;
	
	
	//filter selection
	public enum SelectedFilter
	{
		Invites,
		Members	
	}
	
	private SelectedFilter currentFilter = SelectedFilter.Members;
	public GameObject playerRanks;
	public GameObject coalitionRanks;
	
	public GameObject filters;
	public GameObject membersContent;
	public GameObject invitesContent;
	public UIButton coaRankButton;
	public UIButton myCoaBtn;
	/// <summary>
	/// Replaced in Awake by coaRankButton's own hover colour, which then marks the selected filter
	/// tab.
	/// </summary>
	private Color origHoverColor = Color.green;

	// Use this for initialization
	private void Awake () 
	{
		// SetCoalitionId may run this before Unity does; base.Awake sets isInitialized, so a
		// second call returns before subscribing the events twice.
		if (isInitialized)
			return;
		base.Awake();
		changeLeaderConfirmationDialog.gameObject.SetActive(false);
		changeLeaderConfirmationDialog.heroDisbandAccepted += HandleheroDisbandAccepted;
		LocalizeLabels();
		
		// Must be read before CheckFilterColorsAndTitle, which overwrites this button's hover
		// colour.
		origHoverColor = coaRankButton.hover;
		
		gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;
		gameEngine.coalitionMembersReceivedEvent += HandleGameEnginecoalitionMembersReceivedEvent;
		gameEngine.playerNamesReceivedEvent += HandleGameEngineplayerNamesReceivedEvent;
		gameEngine.coalitionMessagesReceivedEvent += HandleGameEnginecoalitionMessagesReceivedEvent;
		gameEngine.messageRemoved += HandleGameEnginemessageRemoved;
		gameEngine.otherPlayerDataReceivedEvent += HandleGameEngineotherPlayerDataReceivedEvent;
		
		CheckFilterColorsAndTitle();
		
		filters.SetActive(false);
		invitesObject.SetActive(false);
		invitesCountLabel.text = string.Empty;
		
		listHeader.color = UIFontStyle.SpriteHeaderColor;
	}
	
	
	/// <summary>
	/// Only an accepted answer sends the leader change; either way the rows are rebuilt from the
	/// server and the dialog leaves editing mode.
	/// </summary>
	private void HandleheroDisbandAccepted (bool accepted)
	{	
		LogError("CoalitionMembersDialogScript::HandleheroDisbandAcceptedted");
		if (accepted)
		{			
			gameEngine.SetToLeader(tempCoalitionLeaderUid);
		}
		memberTable.Reposition();
		RefreshMemberData();
		state = SaveState.None;
		SetButtonStates();
		changeLeaderConfirmationDialog.gameObject.SetActive(false);
	}
	
	private void OnDestroy()
	{
		// The handlers were attached in Awake; removing them stops the engine from calling into a
		// destroyed dialog.
		if (gameEngine != null) 
		{
			gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;	
			gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
			gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
			gameEngine.coalitionMessagesReceivedEvent -= HandleGameEnginecoalitionMessagesReceivedEvent;
			gameEngine.messageRemoved -= HandleGameEnginemessageRemoved;
			gameEngine.otherPlayerDataReceivedEvent -= HandleGameEngineotherPlayerDataReceivedEvent;
		}
		memberItems.Clear();
		
		if(plScript != null)
			plScript.playerRemovedFromCoalitionEvent -= HandlePlayerRemovedFromCoalitionEvent;
	}
	
	private void InvitesClicked()
	{
		currentFilter = SelectedFilter.Invites;
		CheckFilterColorsAndTitle();
	}
	
	private void MembersClicked()
	{
		currentFilter = SelectedFilter.Members;
		CheckFilterColorsAndTitle();	
	}
	
	
	/// <summary>
	/// The selected tab gets origHoverColor as its resting colour and white on hover, the other tab
	/// the reverse, and the title follows the filter.
	/// </summary>
	private void CheckFilterColorsAndTitle()
	{
		membersContent.SetActive(currentFilter == SelectedFilter.Members);
		invitesContent.SetActive(currentFilter == SelectedFilter.Invites);
		
		coaRankButton.hover = (currentFilter == SelectedFilter.Members ? Color.white : origHoverColor); 
		myCoaBtn.hover = (currentFilter == SelectedFilter.Invites ? Color.white : origHoverColor); 
		
		coaRankButton.tweenTarget.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.Members ? origHoverColor : Color.white); 
		myCoaBtn.tweenTarget.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.Invites ? origHoverColor : Color.white); 
		
		coaRankButton.defaultColor = (currentFilter == SelectedFilter.Members ? origHoverColor : Color.white); 
		myCoaBtn.defaultColor = (currentFilter == SelectedFilter.Invites ? origHoverColor : Color.white); 
		
		switch(currentFilter)
		{
			case(SelectedFilter.Invites):
				titlelabel.text = Language.Get("%%TITLE_COALITION_INVITES"); 
				break;
			case(SelectedFilter.Members):
				titlelabel.text = Language.Get("%%TITLE_COALITION_MEMBERS");
				break;
		}
	}
	
	
	/// <summary>
	/// Takes the population of the member's first town, or 0 if there is none. The row's name
	/// becomes 65535 minus the population, so 300 gives "65235" and 1000 gives "64535", and the
	/// string sort in SortMembersTable puts 1000 ahead of 300.
	/// </summary>
	private void HandleGameEngineotherPlayerDataReceivedEvent (PlayerOthersDataGetMessage message)
	{		
		for(int i = 0; i < memberItems.Count; i++)
		{
			if(memberItems[i].userId == message.userId)
			{
				ushort townPop = 0;
				if(message.towns.Length > 0)
					townPop = message.towns[0].population;
				
				memberItems[i].popLabel.text = townPop.ToString();
				memberItems[i].popValue = townPop;
				memberItems[i].gameObject.name = (65535-townPop).ToString();
				break;
			}
		}
		memberTable.Reposition();
		SortMembersTable();
		SetListColors();
		
		// Scrolls the list back to its start after the rows have moved.
		memberTable.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	/// <summary>
	/// Drops the invite row whose report id matches the removed message, then updates the empty
	/// label and the counter.
	/// </summary>
	private void HandleGameEnginemessageRemoved (string id)
	{
		LogError("CoalitionMembersDialogScript::HandleGameEnginemessageRemoved - id: " + id);
		
		for(int i = 0; i < inviteItems.Count; i++)
		{
			if(inviteItems[i].inviteReportId == id)
			{
				// Destroy only takes effect at the end of the frame; detaching first keeps the
				// Reposition below from laying out the dying row.
				inviteItems[i].gameObject.transform.parent = null;
				Destroy(inviteItems[i].gameObject);
				inviteItems.RemoveAt(i);
				break;
			}
		}
		
		invitesTable.Reposition();
		
		if(inviteItems.Count == 0)
		{
			noInvitesLabel.gameObject.SetActive(true);
			invitesObject.gameObject.SetActive(false);
			invitesCountLabel.gameObject.SetActive(false);
		}
		else
		{
			noInvitesLabel.gameObject.SetActive(false);
			invitesObject.gameObject.SetActive(true);
			invitesCountLabel.gameObject.SetActive(true);
		}
		
		SetListColors();		
		invitesCountLabel.text = inviteItems.Count.ToString();
	}
	
	/// <summary>
	/// Backgrounds alternate over active rows only, because count advances just for active ones:
	/// with A active, B hidden and C active, A gets the even colour and C the transparent one. Each
	/// row is also reparented under memberTable.
	/// </summary>
	private void SetListColors()
	{
		int count = 0;
		for(int i = 0; i < memberItems.Count; i++)
		{
			memberItems[i].gameObject.transform.parent = memberTable.gameObject.transform;
			if(count % 2 == 0)
			{
				if(memberItems[i].gameObject.activeSelf)
				{
					count++;
					memberItems[i].backgroundSprite.color = UIFontStyle.SpriteListItemEvenColor;
					memberItems[i].gameObject.GetComponent<UIButton>().defaultColor = UIFontStyle.SpriteListItemEvenColor;
				}
			}	
			else
			{
				if(memberItems[i].gameObject.activeSelf)
				{
					count++;
					memberItems[i].backgroundSprite.alpha = 0;
					Color color = memberItems[i].backgroundSprite.color;
					color.a = 0;
					memberItems[i].gameObject.GetComponent<UIButton>().defaultColor = color;
				}
			}
		}
	}
	
	/// <summary>
	/// Same alternation as SetListColors, for invite rows, without reparenting or button colours.
	/// </summary>
	private void SetInvitesListColors()
	{
		int count = 0;
		for(int i = 0; i < inviteItems.Count; i++)
		{
			if(count % 2 == 0)
			{
				if(inviteItems[i].gameObject.activeSelf)
				{
					count++;
					inviteItems[i].backgroundSprite.color = UIFontStyle.SpriteListItemEvenColor;
				}
			}	
			else
			{
				if(inviteItems[i].gameObject.activeSelf)
				{
					count++;
					inviteItems[i].backgroundSprite.alpha = 0;
				}
			}
		}
	}
	/// <summary>
	/// Adds a row for each leader-sent coalition invite not yet listed, matched by report id, so a
	/// repeated delivery adds no second row.
	/// </summary>
	private void HandleGameEnginecoalitionMessagesReceivedEvent (InboxMessageData[] data)
	{		
		foreach(InboxMessageData message in data)
		{
			if(message.reportType == GenericReport.ReportType.CoalitionInvitedByLeader)
			{
				int inviteIndex = inviteItems.FindIndex(obj => obj.inviteReportId.Equals(message.reportDBId));
				if(inviteIndex < 0 )
				{
					GameObject child = NGUITools.AddChild(invitesTable.gameObject, coalitionInvitedPrefab);
					// uint.MaxValue minus the time gives later invites smaller numbers, so among
					// names of equal length SortInvitesTable lists the later invite first.
					child.name = ((uint.MaxValue - message.time)).ToString();
					child.GetComponent<CoalitionInviteItem>().isInvited = true;
					child.GetComponent<CoalitionInviteItem>().userId = message.receiverId;
					// The shown date is the current game time plus the seconds RemainingTime
					// returns for this invite.
					int time = GameEngine.Instance().RemainingTime(message.time);
					DateTime date = GameEngine.Instance().GameTime().GetCurrentGameTime().AddSeconds(time);
					child.GetComponent<CoalitionInviteItem>().playerNameLabel.text = message.receiverName + ", " + date.ToString(LanguageWrapper.GetSelectedTimeFormat());
					child.GetComponent<CoalitionInviteItem>().inviteReportId = message.reportDBId;
					// The remove button carries the report id, which
					// HandlebuttonClickedActionEvent passes on as the message to delete; the row
					// goes when messageRemoved fires.
					child.GetComponent<CoalitionInviteItem>().removeBtn.buttonIdStr = message.reportDBId;
					child.GetComponent<CoalitionInviteItem>().removeBtn.buttonClickedActionEvent += HandlebuttonClickedActionEvent;
					
					inviteItems.Add(child.GetComponent<CoalitionInviteItem>());
				}
			}
		}
		
		invitesTable.Reposition();
		if(inviteItems.Count == 0)
		{
			noInvitesLabel.gameObject.SetActive(true);
			invitesObject.gameObject.SetActive(false);
			invitesCountLabel.gameObject.SetActive(false);
		}
		else
		{
			noInvitesLabel.gameObject.SetActive(false);
			invitesObject.gameObject.SetActive(true);
			invitesCountLabel.gameObject.SetActive(true);
		}
		SortInvitesTable();
		invitesCountLabel.text = inviteItems.Count.ToString();
		SetInvitesListColors();
	}
	
	private void HandlebuttonClickedActionEvent (int id, string action)
	{
		gameEngine.RemoveCoalitionMessage(action);
	}
	
	/// <summary>
	/// Checkbox callback from a member row. In leader mode a new tick clears every other row, so
	/// one candidate stays ticked; otherwise a tick beyond the CanCheck limit is undone on that row
	/// alone.
	/// </summary>
	public void MemberBoxChanged(uint id, bool isChecked)
	{
		LogError("CoalitionMembersDialogScript::MemberBoxChanged - id: " + id + ", isChecked: " + isChecked); 
		if(isChecked && state == SaveState.Leader)
		{
			for(int i = 0; i < memberItems.Count; i++)
			{
				if(id != memberItems[i].userId)
				{
					memberItems[i].checkBox.isChecked = false;
					continue;
				}
			}
		}
		else if(isChecked && !CanCheck())
		{
			LogError("CoalitionMembersDialogScript::MemberBoxChanged - cannot set checked");
			for(int i = 0; i < memberItems.Count; i++)
			{
				if(memberItems[i].userId == id)
				{
					memberItems[i].checkBox.isChecked = false;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Counts ticked boxes across all rows: deputy mode allows up to two, any other state up to
	/// one.
	/// </summary>
	public bool CanCheck()
	{
		int count = 0;
		for(int i = 0; i < memberItems.Count; i++)
		{
			if(memberItems[i].checkBox.isChecked)
				count++;
		}
		
		if(state == SaveState.Deputy)
		{
			if(count > 2)
				return false;
			else 
				return true;
		}
		else
		{
			if(count > 1)
				return false;
			else
				return true;
		}
	}
	
	
	private void LocalizeLabels()
	{
		changeLeaderBtnLabel.text = Language.Get("%%BTN_CHANGE_LEADER");
		changeDepBtnLabel.text = Language.Get("%%BTN_CHANGE_DEPUTY");
		titlelabel.text = Language.Get("%%TITLE_COALITION_MEMBERS");
		saveBtnLabel.text = Language.Get("%%BTN_SAVE_CHANGES");
		noInvitesLabel.text = Language.Get("%%DESCR_NO_INVITES");
		playerNameLabel.text = Language.Get("%%TITLE_PLAYER_NAME");
		inviteHelpLabel.text = Language.Get("%%COALITION_INVITE_HELP");
		SetButtonStates();
	}
	
	/// <summary>
	/// Names only rows not marked as invited; "0" plus the name becomes the row's sort key until
	/// population data arrives, and each named member's town data is then requested.
	/// </summary>
	private void HandleGameEngineplayerNamesReceivedEvent (PlayerNamesGetJSONMessage.PlayerInfo[] infos)
	{
		LogError("CoalitionMembersDialogScript::HandleGameEngineplayerNamesReceivedEvent, count: " + infos.Length + ", member items count: " + memberItems.Count);
		if(currentCoalitionData != null)
		{	
			foreach(PlayerNamesGetJSONMessage.PlayerInfo info in infos)
			{
				for(int i = 0; i < memberItems.Count; i++)
				{
					if(info.userId == memberItems[i].userId )
					{
						if(!memberItems[i].isInvited)
						{
							memberItems[i].playerNameLabel.text = info.name;
							memberItems[i].gameObject.name = "0" + info.name;
							gameEngine.GetOtherPlayerData(info.userId);
							break;
						}
					}
				}	
			}
		}
		else
		{
			LogError("CoalitionMembersDialogScript::HandleGameEngineplayerNamesReceivedEvent current coalition data null, NOK");
		}
	}
	
	private void SortMembersTable()
	{
		memberItems.Sort(delegate(CoalitionMemberItem x, CoalitionMemberItem y) {
			return x.gameObject.name.CompareTo(y.gameObject.name);
		});
	}
	
	private void SortInvitesTable()
	{
		inviteItems.Sort(delegate(CoalitionInviteItem x, CoalitionInviteItem y) {
			return x.gameObject.name.CompareTo(y.gameObject.name);
		});
	}
	
	/// <summary>
	/// Ignores replies for another coalition or ones arriving before coalition data, which supplies
	/// the leader and deputy ids that set each row's rank.
	/// </summary>
	private void HandleGameEnginecoalitionMembersReceivedEvent(CoalitionMemberListGetMessage infos) 
	{
		LogError("CoalitionMembersDialogScript::HandleGameEnginecoalitionMembersReceivedEvent");
		if (infos.coalitionId == currentId && currentCoalitionData != null) 
		{				
			List<uint> requestIds = new List<uint>();
			// Advances once per row created here and picks that row's days since last login; a row
			// past the end of the array gets presence 100.
			int i=0;
			
			foreach(uint id in infos.memberList)
			{
				int index = memberItems.FindIndex(obj => obj.userId.Equals(id));
				if(index < 0 )
				{
					GameObject child = NGUITools.AddChild(memberTable.gameObject, coalitionMemberPrefab);
					CoalitionMemberItem item = child.GetComponent<CoalitionMemberItem>();
					item.userId = id;
					
					if (i < infos.days_since_last_login.Length)
					{
						item.presence.SetPresence(infos.days_since_last_login[i]);
					}
					else
					{
						item.presence.SetPresence(100);
					}
					i++;
					
					
					item.coalitionMemberItemCheckboxChangedEvent += MemberBoxChanged;
				
					// Either deputy slot is shown as Deputy1.
					if(id == currentCoalitionData.leaderId)
					{
						item.state = CoalitionMemberItem.Hierarchy.Founder;
					}
					else if(id == currentCoalitionData.deputy1Id || id == currentCoalitionData.deputy2Id)
					{
						item.state = CoalitionMemberItem.Hierarchy.Deputy1;
					}
					else
					{
						item.state = CoalitionMemberItem.Hierarchy.Member;
					}
					item.SetIcon();						
									
					// A row click comes back to HandlebuttonClickedEvent with the member id.
					child.GetComponent<ButtonInitScript>().buttonId = (int)id;
					child.GetComponent<ButtonInitScript>().buttonClickedEvent += HandlebuttonClickedEvent;	
					memberItems.Add(item);
					
					requestIds.Add(item.userId);
				}
			}				
			// One batched name request covers every row created by this reply; rows that already
			// existed are left as they are.
			if(requestIds.Count > 0)
			{
				gameEngine.GetPlayerNames(requestIds.ToArray());
				requestIds.Clear();
			}
		}
		else
		{
			LogError("CoalitionMembersDialogScript::HandleGameEnginecoalitionMembersReceivedEvent - current coa data null or not currn id");
		}
	}
	
	private void HandlePlayerRemovedFromCoalitionEvent ()
	{	
		LogError("CoalitionMembersDialogScript::HandlePlayerRemovedFromCoalitionEvent");
		RefreshMemberData();
	}
	
	
	
	
	/// <summary>
	/// Opens the player card on first use and reuses it; each click loads the given member together
	/// with the current coalition id.
	/// </summary>
	private void HandlebuttonClickedEvent (int id)
	{
		if(plScript == null)
		{
			plScript = gameEngine.uiManager.LaunchPlayerCard();
			plScript.playerRemovedFromCoalitionEvent += HandlePlayerRemovedFromCoalitionEvent;
		}

		plScript.SetValues((uint)id, 0, 0, currentId, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty, null );
	}
	
	
	/// <summary>
	/// Like HandlebuttonClickedEvent, but first gives the card every invite report id held by
	/// invited rows for this player.
	/// </summary>
	private void HandleInvitedbuttonClickedEvent (int id, string reportId)
	{	
		if(plScript == null)
		{
			plScript = gameEngine.uiManager.LaunchPlayerCard();
			plScript.playerRemovedFromCoalitionEvent += HandlePlayerRemovedFromCoalitionEvent;
		}
		
		List<string> reportIds = new List<string>();
		for(int i = 0; i < memberItems.Count; i++)
		{
			if(memberItems[i].isInvited && id == (int)memberItems[i].userId)
			{
				reportIds.Add(memberItems[i].inviteReportId);
			}
		}
		plScript.IsInvitedToCoalition(true, reportIds);
		plScript.SetValues((uint)id, 0, 0, currentId, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty, null );
	}
	/// <summary>
	/// Stores data only for the coalition shown. The leader and deputies get the filter tabs and
	/// the invite messages; the member list is requested only after the data is stored, since its
	/// handler needs it.
	/// </summary>
	private void HandleGameEnginecoalitionDataReceivedEvent(CoalitionDataGetMessage infos) 
	{		
		if (infos.coalitionId == currentId) 
		{
			currentCoalitionData = infos;	
			SetButtonStates();	
			if(currentCoalitionData.leaderId == gameEngine.PlayerId() ||
				currentCoalitionData.deputy1Id == gameEngine.PlayerId() ||
				currentCoalitionData.deputy2Id == gameEngine.PlayerId())
			{
				filters.SetActive(true);
				invitesObject.gameObject.SetActive(false);
				gameEngine.GetAllCoalitionMessages();
			}
			else
				filters.SetActive(false);
			
			gameEngine.GetCoalitionMembers(currentId);			
		}
	}
	
	/// <summary>
	/// 10000 is SetActivePage's default and leaves the current coalition as it is. Awake is forced
	/// first because this can be called before Unity has run it.
	/// </summary>
	public override void SetCoalitionId (ushort id)
	{
		if (isInitialized == false)
		{
			Awake ();
		}
		if(id != 10000)
		{
			currentId = id;
			gameEngine.GetCoalitionData (currentId);
		}
	}
	
	private void CoalitionLeaderClicked()
	{
		HandlebuttonClickedEvent ((int)currentCoalitionData.leaderId);		
	}
	/// <summary>
	/// A deputy id of 0 marks an empty slot, so no card opens.
	/// </summary>
	private void Dep1Clicked()
	{
		if(currentCoalitionData.deputy1Id != 0)
			HandlebuttonClickedEvent ((int)currentCoalitionData.deputy1Id);	
	}
	private void Dep2Clicked()
	{
		if(currentCoalitionData.deputy2Id != 0)
			HandlebuttonClickedEvent ((int)currentCoalitionData.deputy2Id);	
	}
	/// <summary>
	/// Enters leader-pick mode; SetButtonStates shows radio checkboxes with the current leader
	/// pre-ticked.
	/// </summary>
	private void ChangeLeaderPressed()
	{
		LogError("CoalitionMembersDialogScript::ChangeLeaderPressed");
		state = SaveState.Leader;
		SetButtonStates();
	}
	private void ChangeDepPressed()
	{
		LogError("CoalitionMembersDialogScript::ChangeDepPressed");
		state = SaveState.Deputy;	
		SetButtonStates();
	}
	/// <summary>
	/// In deputy mode the first ticked row becomes deputy 1 and is unticked, so the second pass
	/// takes the next ticked row as deputy 2: with A and C ticked, A becomes deputy 1 and C deputy
	/// 2, and a slot with nothing ticked is sent as 0.
	/// </summary>
	private void SavePressed()
	{
		if(state == SaveState.Deputy)
		{
			// Becomes false when the current deputy 1's row is left unticked, which clears that
			// slot with 0 before the new id is sent.
			bool empty = true;
			uint newDep1 = 0;
			for(int i = 0; i < memberItems.Count; i++)
			{			
				if(memberItems[i].checkBox.isChecked && newDep1 == 0)
				{
					memberItems[i].checkBox.isChecked = false;
					newDep1 = memberItems[i].userId;	
					continue;
				}
				else
				{				
					if(memberItems[i].userId == currentCoalitionData.deputy1Id)
					{
						empty = memberItems[i].checkBox.isChecked;
					}
				}
			}
			if(!empty)
				gameEngine.AddPlayerToDeputy1(0);
			
			gameEngine.AddPlayerToDeputy1(newDep1);
			
			bool empty2 = false;
			uint newDep2 = 0;
			for(int i = 0; i < memberItems.Count; i++)
			{
				if(memberItems[i].checkBox.isChecked && newDep2 == 0)
				{
					memberItems[i].checkBox.isChecked = false;
					newDep2 = memberItems[i].userId;	
					continue;
				}
				else
				{				
					if(memberItems[i].userId == currentCoalitionData.deputy2Id)
					{
						empty = memberItems[i].checkBox.isChecked;
					}
				}
			}
			if(!empty)
				gameEngine.AddPlayerToDeputy2(0);
			
			gameEngine.AddPlayerToDeputy2(newDep2);
			
			
			memberTable.Reposition();
			RefreshMemberData();
			state = SaveState.None;
			SetButtonStates();
		}
		else//new leader
		{
			// Leader mode takes only the first ticked row; the change itself waits for
			// HandleheroDisbandAccepted.
			for(int i = 0; i < memberItems.Count; i++)
			{
				if(memberItems[i].checkBox.isChecked)
				{
					memberItems[i].checkBox.isChecked = false;
					tempCoalitionLeaderUid = memberItems[i].userId;
					changeLeaderConfirmationDialog.gameObject.SetActive(true);
					
					changeLeaderConfirmationDialog.okButton.buttonLabel.text = Language.Get("%%BTN_OK");
					changeLeaderConfirmationDialog.cancelButton.buttonLabel.text = Language.Get("%%BTN_CANCEL");			
					changeLeaderConfirmationDialog.SetTitle(Language.Get("%%BTN_CHANGE_LEADER"));
					changeLeaderConfirmationDialog.description.text = string.Format(Language.Get("%%DESCR_CONFIRM_LEADER_CHANGE"), memberItems[i].playerNameLabel.text);					
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Throws away all member rows and asks for data and members again, which rebuilds them through
	/// the usual handler chain.
	/// </summary>
	private void RefreshMemberData()
	{
		memberItems.Clear();
		for(int i = 0; i < memberTable.children.Count; i++)
		{
			Destroy (memberTable.children[i].gameObject);
		}
		// Destroyed objects linger until the frame ends; detaching empties the table now, so the
		// new rows do not mix with them.
		memberTable.transform.DetachChildren();	
		gameEngine.GetCoalitionData (currentId);
		gameEngine.GetCoalitionMembers(currentId);
	}
	
	/// <summary>
	/// Change buttons show only for the leader outside editing, save only while editing, and the
	/// title names the editing mode or the current filter.
	/// </summary>
	private void SetButtonStates()
	{
		LogError("CoalitionMembersDialogScript::SetButtonStates");
		if(currentCoalitionData != null)
		{
			changeLeaderBtn.gameObject.SetActive(state == SaveState.None && currentCoalitionData.leaderId == gameEngine.PlayerId() );
			changeDeputyBtn.gameObject.SetActive(state == SaveState.None && currentCoalitionData.leaderId == gameEngine.PlayerId() );
			saveBtn.gameObject.SetActive(state != SaveState.None);
			
			if(state == SaveState.Deputy)
				titlelabel.text = Language.Get("%%TITLE_SET_DEPUTIES");
			else if(state == SaveState.Leader)
				titlelabel.text = Language.Get("%%TITLE_SET_LEADER");
			else
			{
				switch(currentFilter)
				{
					case(SelectedFilter.Invites):
						titlelabel.text = Language.Get("%%TITLE_COALITION_INVITES"); 
						break;
					case(SelectedFilter.Members):
						titlelabel.text = Language.Get("%%TITLE_COALITION_MEMBERS");
						break;
				}
			}
				
			

			// Each checkbox is reset and shown only while editing, with a plus sprite for deputies
			// and a radio ball otherwise; the leader or deputies start ticked in their own mode,
			// and the leader's row is hidden while deputies are picked.
			for(int i = 0; i < memberItems.Count; i++)
			{
				memberItems[i].checkBox.gameObject.SetActive(state != SaveState.None);
				memberItems[i].checkBox.isChecked = false;
				memberItems[i].checkBox.checkSprite.spriteName = (state == SaveState.Deputy ? "PlusSymbol" : "RadioBall");
				memberItems[i].hierarchyIconDeputy1.gameObject.SetActive(false);					
				memberItems[i].hierarchyIconFounder.gameObject.SetActive(false);						
						
				if(state != SaveState.None && memberItems[i].isInvited)
				{
					memberItems[i].gameObject.SetActive(false);
				}
				else
				{	
					memberItems[i].gameObject.SetActive(true);
				}
				
				if(memberItems[i].userId == currentCoalitionData.leaderId  &&  state == SaveState.Leader)
				{
					memberItems[i].checkBox.isChecked = true;
				}
				
				if(memberItems[i].userId == currentCoalitionData.deputy1Id || memberItems[i].userId == currentCoalitionData.deputy2Id )
				{
					if(state == SaveState.Deputy)
					{
						memberItems[i].checkBox.isChecked = true;
						memberItems[i].hierarchyIconDeputy1.gameObject.SetActive(false);	
					}					
				}
				
				if(memberItems[i].userId == currentCoalitionData.leaderId && state == SaveState.Deputy )
				{
					memberItems[i].gameObject.SetActive(false);	
				}
				else
				{
					memberItems[i].gameObject.SetActive(true);
				}
				
				
				// The rank icons were hidden above; outside editing SetIcon restores them and
				// presence shows again.
				if(state == SaveState.None)
				{
					memberItems[i].presence.gameObject.SetActive(true);
					memberItems[i].SetIcon();
				}
				else
				{
					memberItems[i].presence.gameObject.SetActive(false);		
				}
				
			}
		}
	}
}
