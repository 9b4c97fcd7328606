/*
 * Builds a JSON request for the names of a set of coalitions and parses the reply into id and name
 * pairs. The constructor leaves the JSON object open, and GameEngineMsgBase.Code(string) later
 * appends the cookie field and the closing brace before Code() encodes it as UTF-8. Decode fills
 * coalitionList from two parallel reply arrays and copies the first entry into coalitionId and
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CoalitionNamesGetJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "ang";
    public const string MessageRespIdString = "angr";

    public string respId;
    public string name;
    public ushort coalitionId;

    public CoalitionInfo[] coalitionList;

    public struct CoalitionInfo
    {
        public ushort coalitionId;
        public string name;
    }

    public CoalitionNamesGetJSONMessage(string gameServerCookie, ushort[] p_coalitionIds)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\": 0";
        // Ids are joined with commas and no trailing comma: {5, 9} gives "cids":[5,9], and an
        // empty array gives "cids":[].
        request += ",\"cids\":[";
        for (int i = 0; i < p_coalitionIds.Length; i++)
        {
            request += p_coalitionIds[i];
            if (i < p_coalitionIds.Length - 1)
            {
                request += ",";
            }
        }
        request += "]";
    }

    public CoalitionNamesGetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    public override void Decode(Byte[] resp)
    {
        // The message id is set to a constant because the JSON reply is not parsed for one.
        messageId = 8199;

        string resp_str = System.Text.Encoding.UTF8.GetString(resp);

        IDictionary jsonData
            = MiniJSONWarCaster.Json.Deserialize(resp_str)
            as Dictionary<String, System.Object>;

        respId = (string)jsonData["res"];
        errorId = (ushort)(long)jsonData["sta"];

        // Names are matched to ids by position, so "list"[i] belongs to "cids"[i]; a nonzero
        // status leaves coalitionList unset.
        if (errorId == 0)
        {
            IList allianceIdList = (IList)jsonData["cids"];
            coalitionList = new CoalitionInfo[allianceIdList.Count];
            int i = 0;
            for (; i < allianceIdList.Count; i++)
            {
                coalitionList[i].coalitionId = (ushort)(long)allianceIdList[i];
            }
            // After the loop i equals the id count, so the single-value fields are set only when
            // at least one id came back.
            if (i > 0)
            {
                coalitionId = coalitionList[0].coalitionId;
            }

            IList nameList = (IList)jsonData["list"];
            for (i = 0; i < nameList.Count; i++)
            {
                coalitionList[i].name = (string)nameList[i];
            }
            if (i > 0)
            {
                name = coalitionList[0].name;
            }
        }
    }
}
