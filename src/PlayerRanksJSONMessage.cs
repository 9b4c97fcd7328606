using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for a page of player rankings plus the asked player's own population and rank,
/// with the keys CoalitionRanksJSONMessage uses for coalitions.
/// </summary>
public class PlayerRanksJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "psg";
    public const string MessageRespIdString = "psgr";

    public uint playerUserId;
    public uint ownPopulation;
    public ushort rankPopulation;
    public byte returnedItemCount;

    /// <summary>
    /// A ranking row. Nothing reads the rows yet (WorldRankDialog.RanksAdded, which would, is
    /// missing), so they are only counted.
    /// </summary>
    public struct rankItem
    {
    }

    public PlayerRanksJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_start_index,
        byte p_limit, GameEngineLib.EnumRanksSort p_sort_by)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"str\":" + p_start_index;
        request += ",\"sor\":" + (byte)p_sort_by;
        request += ",\"lim\":" + p_limit;
    }

    public PlayerRanksJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// Keys, each read when present: "uid" the player asked about, "pop" and "rpo" that player's
    /// population and population rank, "list" the rows.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PLAYER_RANKS_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        if (jsonData.Contains("uid"))
        {
            playerUserId = (uint)(long)jsonData["uid"];
        }
        if (jsonData.Contains("pop"))
        {
            ownPopulation = (uint)(long)jsonData["pop"];
        }
        if (jsonData.Contains("rpo"))
        {
            rankPopulation = (ushort)(long)jsonData["rpo"];
        }

        IList list = jsonData.Contains("list") ? (IList)jsonData["list"] : null;
        // A byte count, as CoalitionRanksJSONMessage keeps it; a page holds at most 255 rows.
        returnedItemCount = (list != null) ? (byte)list.Count : (byte)0;
    }
}
