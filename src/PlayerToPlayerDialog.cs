/*
 * Dialog for composing or reading a player-to-player message. It starts in compose mode.
 * SetContent loads a received message and switches to read mode with a Reply button, and Reply
 * returns to compose mode with the sender as recipient. Sending passes the player id, recipient
 * text and body to the game server, then closes the dialog.
 */
using UnityEngine;

public class PlayerToPlayerDialog : Popup 
{
	public UILabel receiverLabelHeader;
	public UILabel subjectLabelHeader;

	public UIInput receiverValue;
	public UIInput subjectValue;
	public UIInput contentLabel;

	public ButtonInitScript sendButton;
	private bool isNewMessage = true;
	

	
	#region - Base methods -

	private void Start()
	{
        GuiCoreInit();
        if (gUIStateManager.state == ViewStates.viewStates.worldView)
        {
            GuiWorldViewInit();
        }
        else
        {
            GuiTownViewInit();
        }

		// SetupDialog reads isNewMessage here, so SetContent must run before Start for read mode
		// to take effect.
		SetupDialog();
		GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%NAME_MESSAGETITLE")); // Lang tag -> New message
	}
	
	private void OnDestroy()
	{
	}
	
	#endregion - Base methods -
	
	
	#region - Set methods -
	
	private void SetupDialog()
	{
		Log("PlayerToPlayerDialog::SetupDialog - is new: " + isNewMessage);
		
		// Each call subscribes one handler. ReplyToMessage unsubscribes itself before calling this
		// again, so the button ends up with SendMessage.
		if (isNewMessage)
		{
			sendButton.buttonLabel.text = Language.Get("%%BTN_SEND_MSG"); // Lang tag -> Send
			receiverLabelHeader.text = Language.Get("%%LBL_MSG_RECEIVER"); // Lang tag -> Receiver
			sendButton.buttonClickedEvent += SendMessage;

			contentLabel.selected = true;
		}
		else
		{
			sendButton.buttonLabel.text = Language.Get("%%BTN_REPLY_MSG"); // Lang tag -> Reply
			receiverLabelHeader.text = Language.Get("%%LBL_MSG_SENDER"); // Lang tag -> Sender
			sendButton.buttonClickedEvent += ReplyToMessage;
		}
		
		subjectLabelHeader.text = Language.Get("%%LBL_SUBJECT"); // Lang tag -> Subject:
	}
	
	public void SetContent(InboxMessageData details)
	{
		Log("PlayerToPlayerDialog::SetContent - Reading message");
		isNewMessage = false;
		
		if (details != null)
		{
			// The sender's name fills the receiver field, so a reply goes back to them.
			receiverValue.text = details.senderName;
			
			ReportInfoGetJSONMessage.ReportInfo messageData = details.details;
			contentLabel.text = messageData.messageInfo.messageBody;
		}
		else
		{
			LogError("PlayerToPlayerDialog::SetContent, message null");
		}
	}
	
	#endregion - Set methods -
	
	
	#region - Utility methods -
	
	private void ReplyToMessage(int id)
	{
		Log("PlayerToPlayerDialog::ReplyToMessage");
		isNewMessage = true;
		sendButton.buttonClickedEvent -= ReplyToMessage;
		// Adds a separator below the quoted body so the reply is typed after it.
		contentLabel.text += "\n ------------------------------------------ \n";
		SetupDialog();
	}
	
	public void SendMessage(int id)
	{
		Log("PlayerToPlayerDialog::SendMessage to " + receiverValue.text);
		// Only the receiver and body are sent. The subject field is not included.
		gameServer.P2PMessageSend(gameEngine.PlayerId(), receiverValue.text, contentLabel.text);
		gameObject.SetActive(false);
		uiManager.RemoveCurrentDialog(true);
	}
	#endregion - Utility methods -
}
