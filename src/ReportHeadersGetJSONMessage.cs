/*
 * Builds the text-mode "rhg" request for a page of a player's report headers and parses its JSON
 * reply. The request constructor writes the session ID, user ID, start index and timestamp into a
 * JSON-style string, which Code turns into UTF-8 bytes. The byte constructor hands the reply to
 * Decode, which fills the public fields and builds one InboxMessageData per entry of "list". A
 * missing key falls back to a default, and headers are read only when the status is zero.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;

public class ReportHeadersGetJSONMessage : GameEngineMsgBase
{
	private const string MessageIdString = "rhg";
	public const string MessageRespIdString = "rhgr";

	public string respId;
	public uint playerUserId;
	public byte totalReportCount; // Total number of report headers available for this user
	public byte returnedItemCount; // Count of items actually returned
	public ushort startIndex; // the first index in the actual array
	public uint timeStamp; // time of the latest report that is available in the database (ignore time based pruning)
	public byte pushMessage;

	public ArrayList reportHeaders; // ArrayList of InboxMessageData

	public ReportHeadersGetJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_startIndex, uint timestamp)
	{
		// isBinaryMessage = false => "Text""
		isBinaryMessage = false;
		request = "{\"req\":\"rhg\"";
		// The session ID is read from static state on GameEngineMsgBase, not from a parameter, so
		// it must be set before this constructor runs.
		request += ",\"ses\":" + GameEngineMsgBase.gameServerSessionID;
		request += ",\"uid\":" + p_playerUserId;
		request += ",\"ind\":" + p_startIndex;
		request += ",\"tim\":" + timestamp;
	}

	public ReportHeadersGetJSONMessage(byte[] response)
	{
		// isBinaryMessage = false => "Text""
		isBinaryMessage = false;
		Decode(response);
	}

	override protected byte[] Code()
	{
		return Encoding.UTF8.GetBytes(request);
	}

	public override void Decode(byte[] resp)
	{
		// The message ID is set to the same value on every decode, whatever the reply holds.
		messageId = 8225;
		string str = Encoding.UTF8.GetString(resp);

		// Integers are unboxed as long before narrowing below, so the JSON numbers must
		// deserialize as long; unboxing any other boxed type to long throws InvalidCastException.
		IDictionary respJson = Json.Deserialize(str) as Dictionary<string, object>;
		IDictionary itemsJson;

		/* Response JSON format = 
		response = {"sta", "ses", "res", "uid", "t_c", "ind", "list"} */
		if (respJson.Contains("res"))
			respId = (string) respJson["res"];
		else
			respId = string.Empty;
		// A missing "sta" gives errorId 10, which skips all header parsing at the errorId == 0
		// check.
		if (respJson.Contains("sta"))
			errorId = (ushort) (long) respJson["sta"];
		else
			errorId = 10;
		// pushMessage is read even when the status is an error.
		if (respJson.Contains("p"))
			pushMessage = (byte) (long) respJson["p"];
		else
			pushMessage = 0;

		// A fresh empty list is made on every decode, so an error reply leaves reportHeaders empty
		// rather than null.
		reportHeaders = new ArrayList();

		if (errorId == 0)
		{
			if (respJson.Contains("uid"))
				playerUserId = (uint) (long) respJson["uid"];
			else
				playerUserId = 0;
			if (respJson.Contains("t_c"))
				totalReportCount = (byte) (long) respJson["t_c"];
			else
				totalReportCount = 0;
			if (respJson.Contains("ind"))
				startIndex = (byte) (long) respJson["ind"];
			else
				startIndex = 0;
			if (respJson.Contains("tim"))
				timeStamp = (uint) (long) respJson["tim"];
			else
				timeStamp = 0;


			IList dataItems = null;
			if (respJson.Contains("list"))
				dataItems = (IList) respJson["list"];
			// The count is narrowed to byte, so only count mod 256 entries are read; for example,
			// 300 entries give 44.
			returnedItemCount = (dataItems != null) ? (byte) dataItems.Count : (byte) 0;
			for (int i = 0; i < returnedItemCount; i++)
			{
				// This re-reads "list" as List<object> on each pass instead of using dataItems, so
				// the list must deserialize as that type.
				itemsJson = (IDictionary) ((List<object>) respJson["list"])[i];
				InboxMessageData reportHeaderData = new InboxMessageData();

				if (itemsJson.Contains("_id"))
					reportHeaderData.reportDBId = (string) itemsJson["_id"];
				else
					reportHeaderData.reportDBId = string.Empty;
				if (itemsJson.Contains("fname"))
					reportHeaderData.senderName = (string) itemsJson["fname"];
				else
					reportHeaderData.senderName = string.Empty;
				if (itemsJson.Contains("fro"))
					reportHeaderData.senderId = (uint) (long) itemsJson["fro"];
				else
					reportHeaderData.senderId = 0;
				if (itemsJson.Contains("rname"))
					reportHeaderData.receiverName = (string) itemsJson["rname"];
				else
					reportHeaderData.receiverName = string.Empty;
				if (itemsJson.Contains("to"))
					reportHeaderData.receiverId = (uint) (long) itemsJson["to"];
				else
					reportHeaderData.receiverId = 0;
				if (itemsJson.Contains("tim"))
					reportHeaderData.time = (uint) (long) itemsJson["tim"];
				else
					reportHeaderData.time = 0;
				if (itemsJson.Contains("r"))
					reportHeaderData.read = (byte) (long) itemsJson["r"];
				else
					reportHeaderData.read = 0;
				// With no "ex" key, expires and archived are not set here. An expiry of
				// uint.MaxValue (4294967295) marks the report as archived.
				if (itemsJson.Contains("ex"))
				{
					uint tempEx = (uint) (long) itemsJson["ex"];
					reportHeaderData.expires = tempEx;
					if (tempEx == uint.MaxValue)
						reportHeaderData.archived = true;
					else
						reportHeaderData.archived = false;
				}
				if (itemsJson.Contains("typ"))
					reportHeaderData.reportType = (byte) (long) itemsJson["typ"];
				else
					reportHeaderData.reportType = 0;
				// Each of these four arrays is allocated only when its key is present. An empty
				// JSON array gives an array of length zero.
				if (itemsJson.Contains("duids"))
				{
					IList defenderUserIds = (IList) itemsJson["duids"];
					reportHeaderData.defenderUserIds = new uint[defenderUserIds.Count];
					for (int j = 0; j < defenderUserIds.Count; j++)
						reportHeaderData.defenderUserIds[j] = (uint) (long) defenderUserIds[j];
				}
				if (itemsJson.Contains("dname"))
				{
					IList defenderPlayerNames = (IList) itemsJson["dname"];
					reportHeaderData.defenderPlayerNames = new string[defenderPlayerNames.Count];
					for (int j = 0; j < defenderPlayerNames.Count; j++)
						reportHeaderData.defenderPlayerNames[j] = (string) defenderPlayerNames[j];
				}
				if (itemsJson.Contains("auids"))
				{
					IList attackerUserIds = (IList) itemsJson["auids"];
					reportHeaderData.attackerUserIds = new uint[attackerUserIds.Count];
					for (int j = 0; j < attackerUserIds.Count; j++)
						reportHeaderData.attackerUserIds[j] = (uint) (long) attackerUserIds[j];
				}
				if (itemsJson.Contains("aname"))
				{
					IList attackerPlayerNames = (IList) itemsJson["aname"];
					reportHeaderData.attackerPlayerNames = new string[attackerPlayerNames.Count];
					for (int j = 0; j < attackerPlayerNames.Count; j++)
						reportHeaderData.attackerPlayerNames[j] = (string) attackerPlayerNames[j];
				}
				// Side 3 is folded into side 1 and sets townCaptured. For example, "win":3 gives
				// winningSide 1 and townCaptured true. Any other value is kept as sent, and a
				// missing key gives 2.
				if (itemsJson.Contains("win"))
				{
					reportHeaderData.winningSide = (byte) (long) itemsJson["win"];
					// Duplicate Code: Change this if you change the IDL
					const byte ProtocolWinningSideCapturedResult = 1;
					const byte ProtocolWinningSideDefenderCaptured = 3; // Defender captured
					if (reportHeaderData.winningSide == ProtocolWinningSideDefenderCaptured)
					{
						reportHeaderData.winningSide = ProtocolWinningSideCapturedResult;
						reportHeaderData.townCaptured = true;
					}
				}
				else
					reportHeaderData.winningSide = 2;
					
				// Headers are added in the order of "list", so index i here matches entry i of the
				// reply.
				reportHeaders.Add(reportHeaderData);
			}
		}
	}
}
