/*
 * Looks up the names and owner names for a batch of heroes, each named by owner id and hero id,
 * over JSON. The request sends the owner ids and the hero ids as two parallel arrays. Decode zips
 * the four parallel reply arrays by index into heroList and copies the first entry into the
 * single-value fields. As with the other JSON messages, the object is left open for Code(string)
 * to add the cookie and close it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroInfoJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "hig";
    public const string MessageRespIdString = "higr";

    public string respId;
    public string name;
    public string ownerName;
    public byte heroId;
    public uint ownerPlayerId;

    public HeroInfo[] heroList;

    public struct HeroInfo
    {
        public string name;
        public string ownerName;
        public uint ownerPlayerId;
        public byte heroId;
    }

    /// <summary>
    /// One hero key: the owner id and the hero id are sent together for each hero.
    /// </summary>
    public struct HeroInfoRequest
    {
        public uint ownerId;
        public byte heroId;
    }

    public HeroInfoJSONMessage(string gameServerCookie, HeroInfoRequest[] heros)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":0";
        request += ",\"uids\":[";
        // Two passes keep the arrays parallel: the requests (7,1) and (9,2) give "uids":[7,9] and
        // "hid":[1,2], and an empty request gives two empty arrays.
        for (int i = 0; i < heros.Length; i++)
        {
            request += heros[i].ownerId;
            if (i < heros.Length - 1)
            {
                request += ",";
            }
        }
        request += "]";
        request += ",\"hid\":[";
        for (int i = 0; i < heros.Length; i++)
        {
            request += heros[i].heroId;
            if (i < heros.Length - 1)
            {
                request += ",";
            }
        }
        request += "]";
    }

    public HeroInfoJSONMessage(Byte[] response)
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
        messageId = 8241;

        string resp_str = System.Text.Encoding.UTF8.GetString(resp);

        IDictionary jsonData
            = MiniJSONWarCaster.Json.Deserialize(resp_str)
            as Dictionary<String, System.Object>;

        respId = (string)jsonData["res"];
        errorId = (ushort)(long)jsonData["sta"];

        // Only a zero status fills heroList; on any other status it stays null on a fresh
        // instance.
        if (errorId == 0)
        {
            IList ownerIdList = (IList)jsonData["uids"];
            // "uids" decides the array length, and the later lists fill the same slots by index,
            // so they are expected to be no longer than it.
            heroList = new HeroInfo[ownerIdList.Count];
            int i = 0;
            for (; i < ownerIdList.Count; i++)
            {
                heroList[i].ownerPlayerId = (uint)(long)ownerIdList[i];
            }
            if (i > 0)
            {
                ownerPlayerId = heroList[0].ownerPlayerId;
            }

            IList heroIdList = (IList)jsonData["hid"];
            for (i = 0; i < heroIdList.Count; i++)
            {
                // Hero ids are narrowed to byte, matching HeroInfoRequest.heroId.
                heroList[i].heroId = (byte)(long)heroIdList[i];
            }
            // i is above zero only when the list had entries, so an empty reply leaves the
            // single-value fields at their defaults.
            if (i > 0)
            {
                heroId = heroList[0].heroId;
            }

            IList ownerNameList = (IList)jsonData["oname"];
            for (i = 0; i < ownerNameList.Count; i++)
            {
                heroList[i].ownerName = (string)ownerNameList[i];
            }
            if (i > 0)
            {
                ownerName = heroList[0].ownerName;
            }

            IList nameList = (IList)jsonData["name"];
            for (i = 0; i < nameList.Count; i++)
            {
                heroList[i].name = (string)nameList[i];
            }
            if (i > 0)
            {
                name = heroList[0].name;
            }
        }
    }
}
