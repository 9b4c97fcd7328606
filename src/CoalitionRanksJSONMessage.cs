/*
 * Requests one page of a coalition ranking table as JSON and decodes both the caller's own
 * coalition figures and the page of ranked entries. The request carries the start index, the sort
 * order and the page size. In the reply, every own-coalition field after "cid" and every per-entry
 * field except "cid" is optional and falls back to zero, or to "?" for a name. Entries are
 * gathered as rankItem values in the untyped ranks list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CoalitionRanksJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "asg";
    public const string MessageRespIdString = "asgr";

    public string respId;
    public ushort coalitionId;
    public uint ownPopulation;
    public ushort rankPopulation;
    public long ownLoot;
    public ushort rankLoot;
    public long ownKills;
    public ushort rankKills;
    public long ownCurrentCampaignPoints;
    public ushort rankCurrentCampaign;
    public byte returnedItemCount;
    public byte sortBy;
    public ushort startIndex;
    public ushort totalRankCount;
    /// <summary>
    /// ranks holds boxed rankItem structs, so readers must cast each element back to rankItem.
    /// </summary>
    public ArrayList ranks;

    /// <summary>
    /// One row of a ranking page; every field but coalitionId may be missing from the reply and
    /// then holds its default.
    /// </summary>
    public struct rankItem
    {
        public ushort coalitionId;
        public string name;
        public uint population;
        public long loot;
        public long kills;
        public ushort currentCampaignPoints;
    }

    public CoalitionRanksJSONMessage(string gameServerCookie, 
        uint p_playerUserId, ushort p_coalitionId, ushort p_start_index,
        byte p_limit, GameEngineLib.EnumRanksSort p_sort_by)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request = request + ",\"ses\":" + gameServerSessionID;
        request = request + ",\"uid\":" + p_playerUserId;
        request = request + ",\"cid\":" + p_coalitionId;
        request = request + ",\"str\":" + p_start_index;
        // The enum is sent as its numeric byte value, not as its name.
        request = request + ",\"sor\":" + (byte)p_sort_by;
        request = request + ",\"lim\":" + p_limit;
    }

    public CoalitionRanksJSONMessage(Byte[] response)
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
        messageId = 8213;

        string resp_str = System.Text.Encoding.UTF8.GetString(resp);

        IDictionary jsonData
            = MiniJSONWarCaster.Json.Deserialize(resp_str)
            as Dictionary<String, System.Object>;

        respId = (string)jsonData["res"];
        errorId = (ushort)(long)jsonData["sta"];
        // "res", "sta" and "cid" are read without a Contains check, so the reply must carry all
        // three.
        coalitionId = (ushort)(long)jsonData["cid"];

        // Each optional field is reset to zero when its key is missing, so a second Decode on the
        // same object never keeps a value from the first.
        if (jsonData.Contains("pop"))
        {
            ownPopulation = (uint)(long)jsonData["pop"];
        }
        else
        {
            ownPopulation = 0;
        }

        if (jsonData.Contains("rpo"))
        {
            rankPopulation = (ushort)(long)jsonData["rpo"];
        }
        else
        {
            rankPopulation = 0;
        }

        if (jsonData.Contains("loo"))
        {
            // Own loot, kills and campaign points stay long, while the matching rank positions are
            // narrowed to ushort.
            ownLoot = (long)jsonData["loo"];
        }
        else
        {
            ownLoot = 0;
        }

        if (jsonData.Contains("rl"))
        {
            rankLoot = (ushort)(long)jsonData["rl"];
        }
        else
        {
            rankLoot = 0;
        }

        if (jsonData.Contains("kil"))
        {
            ownKills = (long)jsonData["kil"];
        }
        else
        {
            ownKills = 0;
        }

        if (jsonData.Contains("rk"))
        {
            rankKills = (ushort)(long)jsonData["rk"];
        }
        else
        {
            rankKills = 0;
        }

        if (jsonData.Contains("cam"))
        {
            ownCurrentCampaignPoints = (long)jsonData["cam"];
        }
        else
        {
            ownCurrentCampaignPoints = 0;
        }

        if (jsonData.Contains("rc"))
        {
            rankCurrentCampaign = (ushort)(long)jsonData["rc"];
        }
        else
        {
            rankCurrentCampaign = 0;
        }

        if (jsonData.Contains("str"))
        {
            startIndex = (ushort)(long)jsonData["str"];
        }
        else
        {
            startIndex = 0;
        }

        if (jsonData.Contains("sor"))
        {
            sortBy = (byte)(long)jsonData["sor"];
        }
        else
        {
            sortBy = 0;
        }

        if (jsonData.Contains("t_c"))
        {
            totalRankCount = (ushort)(long)jsonData["t_c"];
        }
        else
        {
            totalRankCount = 0;
        }

        // For a missing "list" key the non-generic IDictionary indexer of Dictionary returns null,
        // which is then treated as an empty page.
        IList list = (IList)jsonData["list"];

        if (list != null)
        {
            // The number of decoded rows comes from the length of the returned list, not from the
            // limit that was requested.
            returnedItemCount = (byte)list.Count;
        }
        else
        {
            returnedItemCount = 0;
        }

        ranks = new ArrayList();

        if (returnedItemCount > 0)
        {
            for (int i = 0; i < returnedItemCount; i++)
            {                
                IDictionary item
                    = (IDictionary)((List<object>)jsonData["list"])[i];

                rankItem ri = new rankItem();

                // "cid" is the one entry key read without a check, so every row must have it.
                ri.coalitionId = (ushort)(long)item["cid"];
                if (item.Contains("name"))
                {
                    ri.name = (string)item["name"];
                }
                else
                {
                    // A row without a name is shown as "?" rather than left null.
                    ri.name = "?";
                }
                if (item.Contains("pop"))
                {
                    ri.population = (uint)(long)item["pop"];
                }
                else
                {
                    ri.population = 0;
                }

                if (item.Contains("loo"))
                {
                    ri.loot = (long)item["loo"];
                }
                else
                {
                    ri.loot = 0;
                }

                if (item.Contains("kil"))
                {
                    ri.kills = (long)item["kil"];
                }
                else
                {
                    ri.kills = 0;
                }

                if (item.Contains("cam"))
                {
                    // A row's campaign points are narrowed to ushort, unlike
                    // ownCurrentCampaignPoints, which is kept as long.
                    ri.currentCampaignPoints = (ushort)(long)item["cam"];
                }
                else
                {
                    ri.currentCampaignPoints = 0;
                }

                ranks.Add(ri);
            }
        }
    }
}
