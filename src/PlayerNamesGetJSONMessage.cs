using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for player names by user id; the reply gives parallel lists of ids and names, as
/// CoalitionNamesGetJSONMessage's does.
/// </summary>
public class PlayerNamesGetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "pig";
    public const string MessageRespIdString = "pigr";

    public uint playerUserId;
    public string name;
    public PlayerInfo[] playerList;

    public struct PlayerInfo
    {
        public uint userId;
        public string name;
    }

    /// <summary>
    /// The ids go in "uids" (the key HeroInfoJSONMessage uses for user ids), so [3,7] gives
    /// "uids":[3,7].
    /// </summary>
    public PlayerNamesGetJSONMessage(string gameServerCookie, uint[] p_userIds)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":0";
        request += ",\"uids\":[";
        for (int i = 0; i < p_userIds.Length; i++)
        {
            request += p_userIds[i];
            if (i < p_userIds.Length - 1)
            {
                request += ",";
            }
        }
        request += "]";
    }

    public PlayerNamesGetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// When sta is 0, "uids" and "list" (the names) are required; "list" is matched by index and
    /// must not be longer than "uids".
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PLAYER_NAMES_GET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];

        if (errorId == 0)
        {
            IList userIdList = (IList)jsonData["uids"];
            playerList = new PlayerInfo[userIdList.Count];
            for (int i = 0; i < userIdList.Count; i++)
            {
                playerList[i].userId = (uint)(long)userIdList[i];
            }

            IList nameList = (IList)jsonData["list"];
            for (int i = 0; i < nameList.Count; i++)
            {
                playerList[i].name = (string)nameList[i];
            }

            // The single-value fields copy the first entry for callers that asked about one
            // player.
            if (playerList.Length > 0)
            {
                playerUserId = playerList[0].userId;
                name = playerList[0].name;
            }
        }
    }
}
