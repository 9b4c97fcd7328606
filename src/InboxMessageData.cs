/*
 * Unity-serializable record of one inbox report: sender, receiver, time, read and archive state,
 * both sides' players, the winner and whether a town was captured. details is NonSerialized, so it
 * is not saved with the rest.
 */
using UnityEngine;

[System.Serializable]
public class InboxMessageData
{
	public enum ReportType
	{
		YOU_RECEIVED_AN_INVITE_TO_LEAVE_A_COALITION = GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE,
	}

	[SerializeField]
	public string reportDBId;
	[SerializeField]
	public string senderName, receiverName;
	[SerializeField] 
	public uint senderId, receiverId;
	[SerializeField]
	public uint time;
	[SerializeField]
	public byte read;
	[SerializeField]
	public bool archived;
	[SerializeField]
	public uint expires;
	[SerializeField]
	public uint[] defenderUserIds;
	[SerializeField]
	public string[] defenderPlayerNames;
	[SerializeField]
	public uint[] attackerUserIds;
	[SerializeField]
	public string[] attackerPlayerNames;
	[SerializeField]
	public byte winningSide,reportType;
	[SerializeField]
	public bool townCaptured;
	
	[System.NonSerialized]
	public ReportInfoGetJSONMessage.ReportInfo details;
}
