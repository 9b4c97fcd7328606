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
    public ushort startIndex;
    public ushort totalRankCount;
    public ArrayList ranks;

    /// <summary>
    /// A ranking row; the row's rank is startIndex plus its place in ranks.
    /// </summary>
    public struct rankItem
    {
        public uint userId;
        public string name;
        public uint population;
        public long loot;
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
    /// population and population rank, "str" the first row's rank, "t_c" the number of ranked
    /// players, "list" the rows, each with "uid" and optional "name", "pop" and "loo".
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

        startIndex = jsonData.Contains("str") ? (ushort)(long)jsonData["str"] : (ushort)0;
        totalRankCount = jsonData.Contains("t_c") ? (ushort)(long)jsonData["t_c"] : (ushort)0;

        IList list = jsonData.Contains("list") ? (IList)jsonData["list"] : null;
        // A byte count, as CoalitionRanksJSONMessage keeps it; a page holds at most 255 rows.
        returnedItemCount = (list != null) ? (byte)list.Count : (byte)0;

        ranks = new ArrayList();
        for (int i = 0; i < returnedItemCount; i++)
        {
            IDictionary item = (IDictionary)list[i];
            rankItem ri = new rankItem();
            ri.userId = (uint)(long)item["uid"];
            ri.name = item.Contains("name") ? (string)item["name"] : "?";
            ri.population = item.Contains("pop") ? (uint)(long)item["pop"] : 0;
            ri.loot = item.Contains("loo") ? (long)item["loo"] : 0;
            ranks.Add(ri);
        }
    }
}
