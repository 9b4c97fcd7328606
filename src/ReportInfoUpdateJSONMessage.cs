/*
 * Builds a JSON text request carrying a player id, a list of report ids and an action byte, and
 * parses the JSON reply into this object's fields. The request constructor fills the base request
 * string, which Code turns into UTF-8 bytes. The byte-array constructor calls Decode directly.
 * Decode always reads the reply's "res" and "sta" keys, and reads "uid" and "rids" only when the
 * status equals success.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Report行为消息管理
/// </summary>
public class ReportInfoUpdateJSONMessage : GameEngineMsgBase
{        
    private const string MessageIdString = "riu";
    public const string MessageRespIdString = "riur";
    public string respId;
    public uint playerUserId;
    public string repordDbId;
    public string[] repordDbIds;
    public ReportInfoUpdateJSONMessage(string gameServerCookie,uint p_playerUserId,string[] p_reportId,byte p_action)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request = request + ",\"ses\":" + gameServerSessionID;
        request = request + ",\"uid\":" + p_playerUserId;
        // Each id is wrapped in quotes and joined with ",", so ids {"a","b"} give ["a","b"], and
        // an empty array gives [""].
        request += ",\"rids\":[\"";
        for (int i = 0; i < p_reportId.Length; i++)
        {
            request += p_reportId[i];
            if (i<p_reportId.Length-1)
            {
                request += "\",\"";
            }
        }
        request += "\"]";
        request = request + ",\"act\":" + p_action;
    }
    public ReportInfoUpdateJSONMessage(byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }
    #region implemented abstract members of GameEngineMsgBase
    protected override byte[] Code()
    {
        return Encoding.UTF8.GetBytes(request);
    }
    public override void Decode(byte[] resp)
    {
        messageId = (int)GameEngineProtoMsgType.reportInfoUpdate;
        string msgTxt = Encoding.UTF8.GetString(resp);
        // If the text is not a JSON object, the as-cast gives null and the Contains call below
        // throws.
        IDictionary jsonObject = (MiniJSONWarCaster.Json.Deserialize(msgTxt) as Dictionary<string, object>);
        if (jsonObject.Contains("res"))
        {
            respId = (string)jsonObject["res"];
        }
        else
        {
            respId = string.Empty;
        }
        if (jsonObject.Contains("sta"))
        {
            // The number is unboxed as long before it is narrowed to ushort, so the parser must
            // have produced a long.
            errorId = (ushort)(long)jsonObject["sta"];
        }
        else
        {
            // A reply without "sta" counts as dataNoFound, which skips the success branch.
            errorId = (ushort)GameEngineErrorCode.dataNoFound;
        }
        if (errorId == (ushort)GameEngineErrorCode.success)
        {
            playerUserId = (uint)(long)jsonObject["uid"];
            var reportIds = (IList)jsonObject["rids"];
            repordDbIds = new string[reportIds.Count];
            int i = 0;
           for (; i < reportIds.Count; i++)
           {
               repordDbIds[i] = (string)reportIds[i];
           }
            // After the loop, i equals the list count. The first id is copied only when at least
            // one was returned; otherwise repordDbId keeps its earlier value.
            if (i>0)
            {
                repordDbId = repordDbIds[0];
            }
        }
    }
    #endregion

}
