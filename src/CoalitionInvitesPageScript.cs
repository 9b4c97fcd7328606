/*
 * Lists coalition invitations from the inbox, one row per coalition, each with a sender, a
 * coalition name and accept and reject buttons. Start builds rows from cached inbox data of report
 * type 50 and fetches the rest. New headers of that type trigger further fetches, and the data
 * handler stores the messages in currentMessages and adds or updates rows. Accepting or rejecting
 * removes the row and deletes every stored message from that coalition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CoalitionInvitesPageScript : CoalitionPageBase {

	public GameObject invitePrafab;
	public UITable table;
	public UILabel senderLabel;
	public UILabel coalitionNameLabel;
	public UILabel noInvitesLabel;

	/// <summary>
	/// Rows are keyed by coalition id, so two invites from one coalition share a row.
	/// </summary>
	List<CoalitionInviteItemScript> currentInvites = new List<CoalitionInviteItemScript>();
	/// <summary>
	/// Holds only messages received by the data handler, not cached ones found in Start. Only these
	/// are deleted as duplicates, and the list is emptied after each accept or reject.
	/// </summary>
	private List<InboxMessageData> currentMessages = new List<InboxMessageData>();

	void Start () 
	{
		if(gameEngine == null)
		{
			Awake();
		}


		gameEngine.messageHeaderReceived += HandleGameEnginemessageHeaderReceived;
		gameEngine.messageDataReceived += HandleGameEnginemessageDataReceived;

		titlelabel.text = Language.Get("%%TITLE_COALITION_INVITES");
		noInvitesLabel.text = Language.Get("%%DESCR_NO_INVITES");
		senderLabel.text = Language.Get("%%TITLE_SENDER_NAME");
		coalitionNameLabel.text = Language.Get("%%TITLE_COALITION_NAME");

		List<InboxMessageData> messages = gameEngine.InboxMessages();
		List<string> missingIds = new List<string>();
		for (int i = 0; i < messages.Count; i++) {
			// Only report type 50 messages become invite rows. Cached ones are shown at once, and
			// the others are fetched in one batch.
			if(messages[i].reportType == 50)
			{
				InboxMessageData data = gameEngine.GetInboxDataById(messages[i].reportDBId, false);
				if(data != null)
				{
					AddOrUpdateItem(data);
				}
				else
					missingIds.Add(messages[i].reportDBId);
			}
		}

		gameEngine.FetchMultipleInboxDataFromServer( missingIds.ToArray() );
	}

	void OnDestroy()
	{
		if(gameEngine != null)
		{
			gameEngine.messageHeaderReceived -= HandleGameEnginemessageHeaderReceived;
			gameEngine.messageDataReceived -= HandleGameEnginemessageDataReceived;
		}
	}

	void HandleGameEnginemessageDataReceived(InboxMessageData[] data)
	{
		currentMessages.AddRange(data);
		foreach (InboxMessageData mdata in data) {
			AddOrUpdateItem( mdata );
		}
	}

	void HandleGameEnginemessageHeaderReceived (InboxMessageData[] data)
	{
		List<string> missingIds = new List<string>();
		foreach (InboxMessageData mdata in data) {
			if(mdata.reportType == 50)
			{
				missingIds.Add(mdata.reportDBId);
			}
		}
		gameEngine.FetchMultipleInboxDataFromServer(missingIds.ToArray());
	}

	void AddOrUpdateItem(InboxMessageData data)
	{
		// Because rows are matched by coalition id, a second invite from the same coalition only
		// updates the existing row's labels.
		int i = currentInvites.FindIndex(obj => obj.coalitionId.Equals(data.details.coalitionInviteInfo.coalitionId));
		if(i < 0)
		{
			GameObject item = NGUITools.AddChild(table.gameObject, invitePrafab);
			// Newer invites get smaller names; for example, a time of 100 gives 4294967195.
			item.name = (uint.MaxValue - data.time).ToString();
			CoalitionInviteItemScript scr = item.GetComponent<CoalitionInviteItemScript>();
			scr.coalitionId = data.details.coalitionInviteInfo.coalitionId;
			scr.reportId = data.reportDBId;
			scr.senderButton.buttonId = (int)data.senderId;
			scr.senderButton.buttonClickedEvent += SenderClicked;
			scr.coalitionButton.buttonId = data.details.coalitionInviteInfo.coalitionId;
			scr.coalitionButton.buttonClickedEvent += CoalitionClicked;
			scr.acceptBtn.buttonId = data.details.coalitionInviteInfo.coalitionId;
			scr.acceptBtn.buttonClickedEvent += AcceptClicked;
			scr.rejectBtn.buttonId = data.details.coalitionInviteInfo.coalitionId;
			// The reject button keeps the report id of the invite that created the row.
			scr.rejectBtn.buttonIdStr = data.reportDBId;
			scr.rejectBtn.buttonClickedActionEvent += RejectClicked;

			scr.acceptBtn.buttonLabel.text = Language.Get("%%BTN_ACCEPT_INVITATION");
			// Accept is enabled only while the player's coalition id equals 10000. The check runs
			// again on every update.
			if (gameEngine.PlayerDetails().coalitionId != 10000)
				scr.acceptButton.isEnabled = false;
			else 
				scr.acceptButton.isEnabled = true;

			scr.rejectBtn.buttonLabel.text = Language.Get("%%BTN_REJECT_INVITATION");

			currentInvites.Add(scr);
			i = currentInvites.Count - 1;
			table.Reposition();
		}

		currentInvites[i].senderButton.buttonLabel.text = data.senderName;
		currentInvites[i].coalitionButton.buttonLabel.text = data.details.coalitionInviteInfo.coalitionName;
		if (gameEngine.PlayerDetails().coalitionId != 10000)
			currentInvites[i].acceptButton.isEnabled = false;
		else 
			currentInvites[i].acceptButton.isEnabled = true;

		// Restripes all rows by index after each add or update.
		for (int j = 0; j < currentInvites.Count; j++) {
			if(j % 2 == 0)
			{
				currentInvites[j].background.color = (Color)UIFontStyle.SpriteListItemEvenColor;
			}
			else
			{
				currentInvites[j].background.alpha = 0;
			}
		}

		
	}
	
	void SenderClicked(int id)
	{
		gameEngine.uiManager.LaunchPlayerCard().SetValues( (uint)id );
	}

	void CoalitionClicked(int id)
	{
		gameEngine.uiManager.LaunchCoalitionCard().SetCoalitionValue((ushort)id );
	}

	void AcceptClicked(int id)
	{
		LogError("CoalitionInvitesPageScript::AcceptClicked - id: " + id.ToString());
		int i = currentInvites.FindIndex(obj => obj.coalitionId.Equals((ushort)id));
		if(i >= 0)
		{
			// Accepts using the row's report id, then drops that message from currentMessages
			// before the coalition-wide cleanup.
			gameEngine.AcceptAllianceInvitation( (ushort)id, currentInvites[i].reportId );
			
			for (int j = 0; j < currentMessages.Count; j++) {
				if(currentInvites[i].reportId == currentMessages[j].reportDBId)
				{
					currentMessages.RemoveAt(j);
					break;
				}
			}

			// Unparenting takes the row out of the table at once, since Unity defers Destroy.
			currentInvites[i].transform.parent = null;
			Destroy(currentInvites[i].gameObject);
			currentInvites.RemoveAt(i);

			RemoveAllDuplicateInvites(id);
		}
		else
		{
			LogError("CoalitionInvitesPageScript::AcceptClicked - id was not found, this shuld never happen!!!");
		}

		// Shows the empty-list text once the last row is gone.
		if(currentInvites.Count == 0)
			noInvitesLabel.gameObject.SetActive(true);
	}

	void RejectClicked(int id, string reportId)
	{
		LogError("CoalitionInvitesPageScript::RejectClicked - id: " + id.ToString() + ", report id: " + reportId);
		int i = currentInvites.FindIndex(obj => obj.coalitionId.Equals((ushort)id));
		if(i >= 0)
		{
			currentInvites[i].transform.parent = null;
			Destroy(currentInvites[i].gameObject);
			currentInvites.RemoveAt(i);
			// Deletes the message whose id the reject button carries.
			gameEngine.RemoveMessage(reportId, false);

			for (int j = 0; j < currentMessages.Count; j++) {
				if(reportId == currentMessages[j].reportDBId)
				{
					currentMessages.RemoveAt(j);
					break;
				}
			}

			RemoveAllDuplicateInvites(id);
		}
		else
		{
			LogError("CoalitionInvitesPageScript::RejectClicked - id was not found, this shuld never happen!!!");
		}

		if(currentInvites.Count == 0)
			noInvitesLabel.gameObject.SetActive(true);
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Deletes every stored message from this coalition, then empties currentMessages entirely,
	/// including entries for other coalitions.
	/// </summary>
	void RemoveAllDuplicateInvites(int coalitionId) {
		LogError("CoalitionInvitesPagesScript::RemoveAllDuplicateInvites - id: " + coalitionId.ToString());
		for(int i = 0; i < currentMessages.Count; i++) {
			if((ushort)coalitionId == currentMessages[i].details.coalitionInviteInfo.coalitionId)
				gameEngine.RemoveMessage(currentMessages[i].reportDBId, false);
		}
		currentMessages.Clear();
	}
}
