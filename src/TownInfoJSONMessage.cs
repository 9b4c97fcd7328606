using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for town and owner names; towns are addressed by owner id and coordinates, sent as
/// parallel arrays as HeroInfoJSONMessage sends its owner and hero ids.
/// </summary>
public class TownInfoJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "tig";
    public const string MessageRespIdString = "tigr";

    public string name;
    public TownInfo[] townList;

    public struct TownInfo
    {
        public ushort townX;
        public ushort townY;
        public string name;
        public string ownerName;
        public uint ownerPlayerId;
    }

    public struct TownInfoRequest
    {
        public uint ownerId;
        public ushort townX;
        public ushort townY;
    }

    /// <summary>
    /// Chosen keys: "uids" the owners, "x" and "y" the coordinates, so {(5,10,20),(9,11,21)} gives
    /// "uids":[5,9],"x":[10,11],"y":[20,21].
    /// </summary>
    public TownInfoJSONMessage(string gameServerCookie, TownInfoRequest[] p_towns)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":0";
        string owners = string.Empty;
        string xs = string.Empty;
        string ys = string.Empty;
        for (int i = 0; i < p_towns.Length; i++)
        {
            string separator = (i < p_towns.Length - 1) ? "," : string.Empty;
            owners += p_towns[i].ownerId + separator;
            xs += p_towns[i].townX + separator;
            ys += p_towns[i].townY + separator;
        }
        request += ",\"uids\":[" + owners + "]";
        request += ",\"x\":[" + xs + "]";
        request += ",\"y\":[" + ys + "]";
    }

    public TownInfoJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// When sta is 0 these parallel arrays are required: "x", "y", "uids" (owners), "name" (town
    /// names), "oname" (owner names, the key HeroInfoJSONMessage's reply uses); the length comes
    /// from "x". townList is empty, never null, on an error.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_TOWN_INFO_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        townList = new TownInfo[0];

        if (errorId == 0)
        {
            IList xList = (IList)jsonData["x"];
            IList yList = (IList)jsonData["y"];
            IList ownerIdList = (IList)jsonData["uids"];
            IList nameList = (IList)jsonData["name"];
            IList ownerNameList = (IList)jsonData["oname"];

            townList = new TownInfo[xList.Count];
            for (int i = 0; i < townList.Length; i++)
            {
                townList[i].townX = (ushort)(long)xList[i];
                townList[i].townY = (ushort)(long)yList[i];
                townList[i].ownerPlayerId = (uint)(long)ownerIdList[i];
                townList[i].name = (string)nameList[i];
                townList[i].ownerName = (string)ownerNameList[i];
            }
            // name copies the first town's for callers that asked about one town.
            if (townList.Length > 0)
            {
                name = townList[0].name;
            }
        }
    }
}
