/*
 * Builds a JSON request that asks the game server for reports by id, and parses the server's JSON
 * reply into one struct per report. The first constructor concatenates the request text, and Code
 * turns that text into UTF-8 bytes. The byte-array constructor hands the reply to Decode. Decode
 * reads the status, fills the shared fields of each list entry, then uses the numeric report type
 * to pick one helper, which fills the matching nested struct in place inside the reports array.
 * Some battle data can arrive both as JSON lists and as base-64 binary records; the binary records
 * are decoded last and overwrite the matching values. The first report is also copied into the
 * top-level fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using MiniJSONWarCaster;

public class ReportInfoGetJSONMessage : GameEngineMsgBase
{
    /// <summary>
    /// Sent as the value of the req key in every request built by the first constructor.
    /// </summary>
    private const string MessageIdString = "rig";
    public const string MessageRespIdString = "rigr";

    /// <summary>
    /// Set from the reply's res key, or to an empty string when that key is absent.
    /// </summary>
    public string respId;
    /// <summary>
    /// Read from the reply's uid key, and only when the status is 0.
    /// </summary>
    public uint playerUserId;

    /// <summary>
    /// This field and the ones after it, down to campaignInfo, copy reports[0]. They are set only
    /// when the status is 0 and the list is not empty; otherwise they keep their default values.
    /// </summary>
    public string reportDBId;
    public string senderName;
    public uint senderId;
    public string receiverName;
    public uint receiverId;
    public uint time;
    public uint timeExpire;
    public byte read;
    public byte reportType;
    public ReportIncomingAttack incomingAttackInfo;
    public ReportBattle battleInfo;
    public ReportMessage messageInfo;
    public ReportScout scoutInfo;
    public ReportTrade tradeInfo;
    public ReportSoldiersFlee soldiersFleeInfo;
    public ReportCoalitionInvite coalitionInviteInfo;
    public ReportCoalitionWarDeclare coalitionWarDeclare;
    public ReportCoalitionMessage coalitionMessageInfo;
    public ReportMission missionInfo;
    public ReportCampaign campaignInfo;
    /// <summary>
    /// Holds one element per entry of the reply's list, in list order. It is allocated only when
    /// the status is 0, so it stays null after an error reply.
    /// </summary>
    public ReportInfo[] reports;

    /// <summary>
    /// Builds the request text by plain string concatenation. The session id is read from the
    /// static GameEngineMsgBase.gameServerSessionID at the moment the message is built. The ids and
    /// the short-mode byte are written as given, with no escaping.
    /// </summary>
    public ReportInfoGetJSONMessage(string gameServerCookie, uint p_playerUserId, string[] p_reportId, byte p_short_mode)
    {
        isBinaryMessage = false;
        request = "{\"" + "req" + "\":\"" + MessageIdString + "\"";
        request += ",\"" + "ses" + "\":" + GameEngineMsgBase.gameServerSessionID;
        request += ",\"" + "uid" + "\":" + p_playerUserId;
        // The ids go out as a JSON array of strings. For example, ids {"a","b"} give
        // "rids":["a","b"]: the opening quote is written here, a separator "," goes between ids,
        // and the closing quote and bracket are written after the loop.
        request += ",\"" + "rids" + "\":" + "[" + "\"";
        // If the array is empty the loop does not run, so the output is [""], a list holding one
        // empty string.
        for (int i = 0; i < p_reportId.Length; i++)
        {
            request += p_reportId[i];
            if (i < p_reportId.Length - 1)
            {
                request += "\",\"";
            }
        }
        request += "\"" + "]";
        // The short-mode byte is written as a bare JSON number, for example "s":1.
        request += ",\"" + "s" + "\":" + p_short_mode;
    }

    /// <summary>
    /// Used for a server reply. The whole reply is parsed at once, so every field is filled when
    /// the constructor returns.
    /// </summary>
    public ReportInfoGetJSONMessage(byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    /// <summary>
    /// Sends the request text built by the first constructor, encoded as UTF-8.
    /// </summary>
    protected override byte[] Code()
    {
        return Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// Sets errorId to the server status, or to 10 when the status is missing, and decodes the
    /// report list only when that status is 0. A report without an _id changes errorId to 11 after
    /// the list has started decoding.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        messageId = MessageIDs.ReportInfoGetJSON;
        // Get the response back in a string
        string json = Encoding.UTF8.GetString(resp);
        // MiniJSON returns whole numbers as long. For that reason every numeric read below unboxes
        // to long first and then narrows. Narrowing is unchecked, so a value out of range wraps;
        // for example, 300 cast to byte gives 44.
        IDictionary data = Json.Deserialize(json) as Dictionary<string, object>;

        if (data.Contains("res"))
        {
            respId = (string)data["res"];
        }
        else
        {
            respId = string.Empty;
        }

        if (data.Contains("sta"))
        {
            // The status is narrowed to ushort, so a status of 65536 would read as 0.
            errorId = (ushort)((long)data["sta"]);
        }
        else
        {
            // 10 marks a reply that has no sta key at all.
            errorId = 10;
        }

        // For any status other than 0, reports stays null and no field below this point is set.
        if (errorId == 0)
        {
            // uid is required when the status is 0. A missing key makes the indexer return null,
            // and the unbox then throws.
            playerUserId = (uint)((long)data["uid"]);
            IList jsonList = (IList)data["list"];
            reports = new ReportInfoGetJSONMessage.ReportInfo[jsonList.Count];

            for (int j = 0; j < jsonList.Count; j++)
            {
                IDictionary report = (IDictionary)((List<object>)data["list"])[j];
                // A missing _id sets errorId to 11 and stores an empty id, but the loop goes on
                // decoding this entry and all later ones. A caller therefore sees 11 while reports
                // is fully filled.
                if (report.Contains("_id"))
                {
                    reports[j].reportDBId = (string)report["_id"];
                }
                else
                {
                    reports[j].reportDBId = string.Empty;
                    errorId = 11;
                }
                // This field and the others down to r are optional. A missing key leaves 0 or an
                // empty string, and a type of 0 matches no helper below.
                if (report.Contains("fro"))
                {
                    reports[j].senderId = (uint)((long)report["fro"]);
                }
                else
                {
                    reports[j].senderId = 0;
                }
                if (report.Contains("fname"))
                {
                    reports[j].senderName = (string)report["fname"];
                }
                else
                {
                    reports[j].senderName = string.Empty;
                }

                if (report.Contains("to"))
                {
                    reports[j].receiverId = (uint)((long)report["to"]);
                }
                else
                {
                    reports[j].receiverId = 0;
                }
                if (report.Contains("rname"))
                {
                    reports[j].receiverName = (string)report["rname"];
                }
                else
                {
                    reports[j].receiverName = string.Empty;
                }

                if (report.Contains("tim"))
                {
                    reports[j].time = (uint)((long)report["tim"]);
                }
                else
                {
                    reports[j].time = 0;
                }

                if (report.Contains("typ"))
                {
                    reports[j].reportType = (byte)((long)report["typ"]);
                }
                else
                {
                    reports[j].reportType = 0;
                }

                if (report.Contains("ex"))
                {
                    reports[j].timeExpire = (uint)((long)report["ex"]);
                }
                else
                {
                    reports[j].timeExpire = 0;
                }

                if (report.Contains("r"))
                {
                    reports[j].read = (byte)((long)report["r"]);
                }
                else
                {
                    reports[j].read = 0;
                }

                // Picks exactly one helper from the type: 10 to 19 is an incoming attack, 1, 2, 4
                // and 5 are battles, 20 and 21 are scouting, 30 trade, 40 soldiers fleeing, 100 a
                // message, 50 a coalition invite, 60 a war declaration, 110 a coalition message,
                // 70 a mission and 80 a campaign. Any other type, such as 3, leaves every nested
                // struct at its default.
                if (reports[j].reportType >= 10 && reports[j].reportType <= 19)
                {
                    DecodeAttack(report, j);
                }
                else if (reports[j].reportType == 1 || reports[j].reportType == 2 || 
                        reports[j].reportType == 4 || reports[j].reportType == 5)
                {
                    DecodeBattle(report, j);
                }
                else if (reports[j].reportType == 20 || reports[j].reportType == 21)
                {
                    DecodeScout(report, j);
                }
                else if (reports[j].reportType == 30)
                {
                    DecodeTrade(report, j);
                }
                else if (reports[j].reportType == 40)
                {
                    DecodeSoldiersFlee(report, j);
                }
                else if (reports[j].reportType == 100)
                {
                    DecodeMessage(report, j);
                }
				else if (reports[j].reportType == 50)
				{
					DecodeCoalitionInvite(report, j);
				}
				else if (reports[j].reportType == 60)
				{
					DecodeCoalitionWarDeclare(report, j);
				}
				else if (reports[j].reportType == 110)
				{
					DecodeCoalitionMessage(report, j);
				}
                else if (reports[j].reportType == 70)
                {
                    DecodeMission(report, j);
                }
                else if (reports[j].reportType == 80)
                {
                    DecodeCampaign(report, j);
                }
            }
            // Struct assignment copies the values of reports[0]. The arrays inside battleInfo,
            // scoutInfo and missionInfo are still the same objects that reports[0] refers to.
            if (jsonList.Count > 0)
            {
                reportDBId = reports[0].reportDBId;
                senderId = reports[0].senderId;
                senderName = reports[0].senderName;
                receiverId = reports[0].receiverId;
                receiverName = reports[0].receiverName;
                time = reports[0].time;
                reportType = reports[0].reportType;
                timeExpire = reports[0].timeExpire;
                read = reports[0].read;
                incomingAttackInfo = reports[0].incomingAttackInfo;
                battleInfo = reports[0].battleInfo;
                messageInfo = reports[0].messageInfo;
                scoutInfo = reports[0].scoutInfo;
                tradeInfo = reports[0].tradeInfo;
                soldiersFleeInfo = reports[0].soldiersFleeInfo;
				coalitionInviteInfo = reports[0].coalitionInviteInfo;
                coalitionWarDeclare = reports[0].coalitionWarDeclare;
                coalitionMessageInfo = reports[0].coalitionMessageInfo;
                missionInfo = reports[0].missionInfo;
                campaignInfo = reports[0].campaignInfo;
            }
        }
    }

    /// <summary>
    /// Every key read here is required. The non-generic IDictionary indexer returns null for a
    /// missing key, so a missing number throws when it is unboxed, while a missing string is stored
    /// as null. The common fields fro and fname are read a second time into this struct.
    /// </summary>
    private void DecodeAttack(IDictionary data, int index)
    {
        reports[index].incomingAttackInfo = new ReportInfoGetJSONMessage.ReportIncomingAttack();

        reports[index].incomingAttackInfo.attackerId = (uint)((long)data["fro"]);
        reports[index].incomingAttackInfo.attackerName = (string)data["fname"];
        reports[index].incomingAttackInfo.armyId = (ushort)((long)data["aid"]);
        reports[index].incomingAttackInfo.x = (ushort)((long)data["x"]);
        reports[index].incomingAttackInfo.y = (ushort)((long)data["y"]);
        reports[index].incomingAttackInfo.start_x = (ushort)((long)data["sx"]);
        reports[index].incomingAttackInfo.start_y = (ushort)((long)data["sy"]);
        reports[index].incomingAttackInfo.townName = (string)data["tname"];
        // startOfAttack comes from the same tim key that fills the report's time. timeOfAttack
        // comes from stim.
        reports[index].incomingAttackInfo.startOfAttack = (uint)((long)data["tim"]);
        reports[index].incomingAttackInfo.timeOfAttack = (uint)((long)data["stim"]);
    }

    /// <summary>
    /// Fills battleInfo from several sources in a fixed order: scalar keys, the player id and name
    /// lists, the JSON loot lists, the lb loot records, the per-hero JSON, the hb hero records and
    /// the bd detail records. A later source overwrites the values an earlier one set. A null
    /// base-64 string ends the method early.
    /// </summary>
    private void DecodeBattle(IDictionary data, int index)
    {
        reports[index].battleInfo = new ReportInfoGetJSONMessage.ReportBattle();

        // x, y, tname and tim are required here. A missing tname is stored as null.
        reports[index].battleInfo.x = (ushort)((long)data["x"]);
        reports[index].battleInfo.y = (ushort)((long)data["y"]);
        reports[index].battleInfo.townName = (string)data["tname"];
        reports[index].battleInfo.timeOfBattle = (uint)((long)data["tim"]);
        // cap is optional; 0 is stored when it is absent.
        if (data.Contains("cap"))
        {
            reports[index].battleInfo.townCapturer = (uint)((long)data["cap"]);
        }
        else
        {
            reports[index].battleInfo.townCapturer = 0;
        }
        // win is required. A value equal to Side.BothAttackerAndDefender is stored as
        // Side.Defender, so that value never stays in winningSide.
        reports[index].battleInfo.winningSide = (byte)((long)data["win"]);
        if (reports[index].battleInfo.winningSide == (byte)Side.BothAttackerAndDefender)
        {
            reports[index].battleInfo.winningSide = (byte)Side.Defender;
        }
        if (data.Contains("mpr"))
        {
            reports[index].battleInfo.marketPlaceRaided = (byte)((long)data["mpr"]);
        }
        else
        {
            reports[index].battleInfo.marketPlaceRaided = 0;
        }

        // The null check covers a missing duids key, because the indexer returns null in that
        // case. defenderUserIds then stays null rather than becoming an empty array. The next
        // three lists follow the same rule.
        IList jsonList = (IList)data["duids"];
        if (jsonList != null)
        {
            reports[index].battleInfo.defenderUserIds = new uint[jsonList.Count];
        }
        if (jsonList != null)
        {
            for (int i = 0; i < jsonList.Count; i++)
            {
                reports[index].battleInfo.defenderUserIds[i] = (uint)((long)jsonList[i]);
            }
        }

        jsonList = (IList)data["dname"];
        if (jsonList != null)
        {
            reports[index].battleInfo.defenderPlayerNames = new string[jsonList.Count];
        }
        if (jsonList != null)
        {
            for (int i = 0; i < jsonList.Count; i++)
            {
                reports[index].battleInfo.defenderPlayerNames[i] = (string)jsonList[i];
            }
        }

        jsonList = (IList)data["auids"];
        if (jsonList != null)
        {
            reports[index].battleInfo.attackerUserIds = new uint[jsonList.Count];
        }
        if (jsonList != null)
        {
            for (int i = 0; i < jsonList.Count; i++)
            {
                reports[index].battleInfo.attackerUserIds[i] = (uint)((long)jsonList[i]);
            }
        }

        jsonList = (IList)data["aname"];
        if (jsonList != null)
        {
            reports[index].battleInfo.attackerPlayerNames = new string[jsonList.Count];
        }
        if (jsonList != null)
        {
            for (int i = 0; i < jsonList.Count; i++)
            {
                reports[index].battleInfo.attackerPlayerNames[i] = (string)jsonList[i];
            }
        }

        // The four JSON loot lists are read only when log is present. loi, lol and los are each
        // null-checked, so any of them can be absent even when log is present.
        if (data.Contains("log"))
        {
            jsonList = (IList)data["log"];
            if (jsonList != null)
            {
                reports[index].battleInfo.attackerLootsGold = new uint[jsonList.Count];
            }
            if (jsonList != null)
            {
                for (int i = 0; i < jsonList.Count; i++)
                {
                    reports[index].battleInfo.attackerLootsGold[i] = (uint)((long)jsonList[i]);
                }
            }

            jsonList = (IList)data["loi"];
            if (jsonList != null)
            {
                reports[index].battleInfo.attackerLootsIron = new uint[jsonList.Count];
            }
            if (jsonList != null)
            {
                for (int i = 0; i < jsonList.Count; i++)
                {
                    reports[index].battleInfo.attackerLootsIron[i] = (uint)((long)jsonList[i]);
                }
            }

            jsonList = (IList)data["lol"];
            if (jsonList != null)
            {
                reports[index].battleInfo.attackerLootsLumber = new uint[jsonList.Count];
            }
            if (jsonList != null)
            {
                for (int i = 0; i < jsonList.Count; i++)
                {
                    reports[index].battleInfo.attackerLootsLumber[i] = (uint)((long)jsonList[i]);
                }
            }

            jsonList = (IList)data["los"];
            if (jsonList != null)
            {
                reports[index].battleInfo.attackerLootsStone = new uint[jsonList.Count];
            }
            if (jsonList != null)
            {
                for (int i = 0; i < jsonList.Count; i++)
                {
                    reports[index].battleInfo.attackerLootsStone[i] = (uint)((long)jsonList[i]);
                }
            }
        }

        // When lb is present, its binary records replace all four loot arrays, whether or not the
        // JSON loot lists were read.
        if (data.Contains("lb"))
        {
            // loots base 64
            string loots_base_64 = (string)data["lb"];
            byte[] loots;
            try
            {
                loots = Convert.FromBase64String(loots_base_64);
            }
            catch (System.ArgumentNullException)
            {
                reports[index].battleInfo.attackerLootsGold = null;
                reports[index].battleInfo.attackerLootsIron = null;
                reports[index].battleInfo.attackerLootsLumber = null;
                reports[index].battleInfo.attackerLootsStone = null;
                Debug.LogError("Battle report loots: Base 64 string is null.");
                // something bad happened
                return;
            }
            // Each record is 16 bytes long: gold, iron, lumber and stone, as four 32-bit values.
            // For example, 32 bytes give 2 entries, and 20 bytes give 1 entry with the last 4
            // bytes ignored.
            reports[index].battleInfo.attackerLootsGold = new uint[loots.Length / 16];
            reports[index].battleInfo.attackerLootsIron = new uint[loots.Length / 16];
            reports[index].battleInfo.attackerLootsLumber = new uint[loots.Length / 16];
            reports[index].battleInfo.attackerLootsStone = new uint[loots.Length / 16];
            for (int i = 0; i < loots.Length / 16; i++)
            {
                // BitConverter reads the bytes in the machine's byte order. Entry i starts at byte
                // i*16, so the gold of entry 1 is read from bytes 16 to 19.
                reports[index].battleInfo.attackerLootsGold[i] = BitConverter.ToUInt32(loots, i * 16 + 0);
                reports[index].battleInfo.attackerLootsIron[i] = BitConverter.ToUInt32(loots, i * 16 + 4);
                reports[index].battleInfo.attackerLootsLumber[i] = BitConverter.ToUInt32(loots, i * 16 + 8);
                reports[index].battleInfo.attackerLootsStone[i] = BitConverter.ToUInt32(loots, i * 16 + 12);
            }
        }

        // her is required. The indexer returns null when the key is missing, and its Count is read
        // here with no null check.
        jsonList = (IList)data["her"];
        reports[index].battleInfo.heroReports = new ReportInfoGetJSONMessage.ReportBattleHero[jsonList.Count];
        for (int i = 0; i < jsonList.Count; i++)
        {
            IDictionary hero = (IDictionary)((List<object>)data["her"])[i];
            // A new struct array starts at all zeros, so any key missing from a hero leaves that
            // field at 0 or null. Only battleStrength is set to 0 explicitly.
            if (hero.Contains("uid"))
            {
                reports[index].battleInfo.heroReports[i].heroOwnerId = (uint)((long)hero["uid"]);
            }
            if (hero.Contains("hid"))
            {
                reports[index].battleInfo.heroReports[i].heroId = (byte)((long)hero["hid"]);
            }
            if (hero.Contains("hc"))
            {
                reports[index].battleInfo.heroReports[i].heroClass = (byte)((long)hero["hc"]);
            }
            if (hero.Contains("hname"))
            {
                reports[index].battleInfo.heroReports[i].heroName = (string)hero["hname"];
            }
            if (hero.Contains("exp"))
            {
                reports[index].battleInfo.heroReports[i].experienceGain = (ushort)((long)hero["exp"]);
            }
            if (hero.Contains("hp"))
            {
                // A JSON value outside -128 to 127 wraps when it is cast to sbyte.
                reports[index].battleInfo.heroReports[i].hitPointChangeProcent = (sbyte)((long)hero["hp"]);
            }
            if (hero.Contains("sol"))
            {
                reports[index].battleInfo.heroReports[i].soldiersRemaining = (uint)((long)hero["sol"]);
            }
            if (hero.Contains("sob"))
            {
                reports[index].battleInfo.heroReports[i].soldiersBeforeBattle = (uint)((long)hero["sob"]);
            }
            if (hero.Contains("sin"))
            {
                reports[index].battleInfo.heroReports[i].soldiersInjuredInBattle = (uint)((long)hero["sin"]);
            }
            if (hero.Contains("bs"))
            {
                reports[index].battleInfo.heroReports[i].battleStrength = (uint)((long)hero["bs"]);
            }
            else
            {
                reports[index].battleInfo.heroReports[i].battleStrength = 0;
            }
        }

        // When hb is present, its 24-byte records overwrite the JSON values of the heroes at the
        // same index. They also supply side, unitBonus, hitPointOriginal and heroLevel, which no
        // JSON key sets.
        if (data.Contains("hb"))
        {
            // heroes base 64
            string heroes_base_64 = (string)data["hb"];
            byte[] heroes;
            try
            {
                heroes = Convert.FromBase64String(heroes_base_64);
            }
            catch (System.ArgumentNullException)
            {
                // On a null string the method clears battleDetails and returns, so bd is not read.
                // heroReports keeps the values taken from the JSON.
                reports[index].battleInfo.battleDetails = null;
                Debug.LogError("Battle report unitd: Base 64 string is null.");
                // something bad happened
                return;
            }
            // The loop is bounded by both the JSON hero count and the number of whole records. For
            // example, 3 JSON heroes and 48 bytes update heroes 0 and 1 only, and hero 2 keeps its
            // JSON values. Records past the JSON count are ignored.
            for (int i = 0; i < jsonList.Count && i < heroes.Length / 24; i++)
            {
                // The record layout is: four 32-bit values at offsets 0, 4, 8 and 12, a 16-bit
                // experience value at 16, then single bytes at 18 to 23.
                reports[index].battleInfo.heroReports[i].soldiersBeforeBattle = BitConverter.ToUInt32(heroes, i * 24 + 0);
                reports[index].battleInfo.heroReports[i].soldiersRemaining = BitConverter.ToUInt32(heroes, i * 24 + 4);
                reports[index].battleInfo.heroReports[i].soldiersInjuredInBattle = BitConverter.ToUInt32(heroes, i * 24 + 8);
                reports[index].battleInfo.heroReports[i].battleStrength = BitConverter.ToUInt32(heroes, i * 24 + 12);
                reports[index].battleInfo.heroReports[i].experienceGain = BitConverter.ToUInt16(heroes, i * 24 + 16);
                reports[index].battleInfo.heroReports[i].side = heroes[i * 24 + 18];
                reports[index].battleInfo.heroReports[i].heroClass = heroes[i * 24 + 19];
                // The byte is reinterpreted as signed, so 250 becomes -6. hitPointChangeProcent at
                // offset 23 works the same way.
                reports[index].battleInfo.heroReports[i].unitBonus = (sbyte)heroes[i * 24 + 20];
                reports[index].battleInfo.heroReports[i].hitPointOriginal = heroes[i * 24 + 21];
                reports[index].battleInfo.heroReports[i].heroLevel = heroes[i * 24 + 22];
                reports[index].battleInfo.heroReports[i].hitPointChangeProcent = (sbyte)heroes[i * 24 + 23];
            }
        }

        // The battle detail records are decoded only when bd is present; otherwise battleDetails
        // stays null.
        if (data.Contains("bd"))
        {
            // battle details base 64
            string battle_details_base_64 = (string)data["bd"];
            byte[] battle_details;
            try
            {
                battle_details = Convert.FromBase64String(battle_details_base_64);
            }
            catch (System.ArgumentNullException)
            {
                reports[index].battleInfo.battleDetails = null;
                Debug.LogError("Battle report details: Base 64 string is null.");
                // something bad happened
                return;
            }
            // Each record is 8 bytes long. For example, 20 bytes give 2 entries, and the last 4
            // bytes are ignored.
            reports[index].battleInfo.battleDetails = new ReportInfoGetJSONMessage.ReportBattleDetails[battle_details.Length / 8];
            for (int i = 0; i < battle_details.Length / 8; i++)
            {
                reports[index].battleInfo.battleDetails[i].turn = battle_details[i * 8 + 0];
                reports[index].battleInfo.battleDetails[i].attackerHeroIndex = battle_details[i * 8 + 1];
                reports[index].battleInfo.battleDetails[i].targetHeroIndex = battle_details[i * 8 + 2];
                reports[index].battleInfo.battleDetails[i].targetHeroCurrentHP = battle_details[i * 8 + 3];
                // The soldiers lost are read as a signed 32-bit value at offset 4 of the record,
                // in machine byte order.
                reports[index].battleInfo.battleDetails[i].targetSoldiersLost = System.BitConverter.ToInt32(battle_details, i * 8 + 4);
            }
        }
    }

    /// <summary>
    /// A missing mes key leaves the body null, because the indexer returns null for a missing key.
    /// </summary>
    private void DecodeMessage(IDictionary data, int index)
    {
        reports[index].messageInfo = new ReportInfoGetJSONMessage.ReportMessage();
        reports[index].messageInfo.messageBody = (string)data["mes"];
    }

    /// <summary>
    /// The soldiers array always has 8 slots. sol is required and must hold at least 8 entries; any
    /// entries past 8 are ignored. All other keys are optional and default to 0 or null.
    /// </summary>
    private void DecodeScout(IDictionary data, int index)
    {
        reports[index].scoutInfo = new ReportInfoGetJSONMessage.ReportScout();
        // number of soldiers 
        reports[index].scoutInfo.soldiers = new uint[8];

        if (data.Contains("tname"))
        {
            reports[index].scoutInfo.townName = (string)data["tname"];
        }
        if (data.Contains("x"))
        {
            reports[index].scoutInfo.x = (ushort)((long)data["x"]);
        }
        if (data.Contains("y"))
        {
            reports[index].scoutInfo.y = (ushort)((long)data["y"]);
        }

        if (data.Contains("iro"))
        {
            reports[index].scoutInfo.iron = (uint)((long)data["iro"]);
        }
        if (data.Contains("lum"))
        {
            reports[index].scoutInfo.lumber = (uint)((long)data["lum"]);
        }
        if (data.Contains("sto"))
        {
            reports[index].scoutInfo.stone = (uint)((long)data["sto"]);
        }

        if (data.Contains("sth"))
        {
            reports[index].scoutInfo.stash = (uint)((long)data["sth"]);
        }

        if (data.Contains("wal"))
        {
            reports[index].scoutInfo.walls = (byte)((long)data["wal"]);
        }

        IList jsonList2 = (IList)data["sol"];
        for (int i = 0; i < 8; i++)
        {
            reports[index].scoutInfo.soldiers[i] = (uint)((long)jsonList2[i]);
        }
    }

    /// <summary>
    /// Every key is optional. A missing key leaves 0 or a null name in the new struct.
    /// </summary>
    private void DecodeTrade(IDictionary data, int index)
    {
        reports[index].tradeInfo = new ReportInfoGetJSONMessage.ReportTrade();

        if (data.Contains("tname"))
        {
            reports[index].tradeInfo.townName = (string)data["tname"];
        }
        if (data.Contains("x"))
        {
            reports[index].tradeInfo.x = (ushort)((long)data["x"]);
        }
        if (data.Contains("y"))
        {
            reports[index].tradeInfo.y = (ushort)((long)data["y"]);
        }

        if (data.Contains("ti"))
        {
            reports[index].tradeInfo.tradeItemType = (ushort)((long)data["ti"]);
        }
        if (data.Contains("tc"))
        {
            reports[index].tradeInfo.tradeItemCount = (uint)((long)data["tc"]);
        }
        if (data.Contains("tp"))
        {
            reports[index].tradeInfo.tradeItemPrice = (uint)((long)data["tp"]);
        }

        if (data.Contains("ri"))
        {
            reports[index].tradeInfo.iron = (uint)((long)data["ri"]);
        }
        if (data.Contains("rl"))
        {
            reports[index].tradeInfo.lumber = (uint)((long)data["rl"]);
        }
        if (data.Contains("rs"))
        {
            reports[index].tradeInfo.stone = (uint)((long)data["rs"]);
        }
    }

    /// <summary>
    /// aid is required and is read with no check. tname is optional.
    /// </summary>
    private void DecodeSoldiersFlee(IDictionary data, int index)
    {
        reports[index].soldiersFleeInfo = new ReportInfoGetJSONMessage.ReportSoldiersFlee();
        reports[index].soldiersFleeInfo.armyId = (ushort)((long)data["aid"]);
        if (data.Contains("tname"))
        {
            reports[index].soldiersFleeInfo.townName = (string)data["tname"];
        }
    }
	
	/// <summary>
	/// Both keys are optional; a missing key leaves a null name or a 0 id.
	/// </summary>
	private void DecodeCoalitionInvite(IDictionary data, int index)
	{
		reports[index].coalitionInviteInfo = new ReportInfoGetJSONMessage.ReportCoalitionInvite();
		if (data.Contains("cname"))
		{
			reports[index].coalitionInviteInfo.coalitionName = (string)data["cname"];
		}
		if (data.Contains("cid"))
		{
			reports[index].coalitionInviteInfo.coalitionId = (ushort)((long)data["cid"]);
		}			
	}

    /// <summary>
    /// All five keys are optional. cid is stored apart from the from and to coalition ids.
    /// </summary>
    private void DecodeCoalitionWarDeclare(IDictionary data, int index)
    {
        reports[index].coalitionWarDeclare = new ReportInfoGetJSONMessage.ReportCoalitionWarDeclare();
		if (data.Contains("cname"))
		{
			reports[index].coalitionWarDeclare.otherCoalitionName = (string)data["cname"];
		}
		if (data.Contains("sow"))
		{
			reports[index].coalitionWarDeclare.startOfWar = (uint)((long)data["sow"]);
		}
		if (data.Contains("fcid"))
		{
			reports[index].coalitionWarDeclare.fromCoalitionId = (ushort)((long)data["fcid"]);
		}		
		if (data.Contains("tcid"))
		{
			reports[index].coalitionWarDeclare.toCoalitionId = (ushort)((long)data["tcid"]);
		}	
		if (data.Contains("cid"))
		{
			reports[index].coalitionWarDeclare.coalitionId = (ushort)((long)data["cid"]);
		}					
    }	
	
	/// <summary>
	/// Both keys are optional, unlike DecodeMessage, which reads mes without a check.
	/// </summary>
	private void DecodeCoalitionMessage(IDictionary data, int index)
	{
        reports[index].coalitionMessageInfo = new ReportInfoGetJSONMessage.ReportCoalitionMessage();
		if (data.Contains("mes"))
		{
			reports[index].coalitionMessageInfo.messageBody = (string)data["mes"];
		}
		if (data.Contains("cid"))
		{
			reports[index].coalitionMessageInfo.coalitionId = (ushort)((long)data["cid"]);
		}					
	}

    /// <summary>
    /// x, y, mpa, pro and prn are optional. auids is null-checked, while her is required.
    /// </summary>
    private void DecodeMission(IDictionary data, int index)
    {
        reports[index].missionInfo = new ReportInfoGetJSONMessage.ReportMission();
        
        if (data.Contains("x"))
            reports[index].missionInfo.x = (ushort)(long)data["x"];
        if (data.Contains("y"))
            reports[index].missionInfo.y = (ushort)(long)data["y"];
        if (data.Contains("mpa"))
            reports[index].missionInfo.missionPath = (byte)(long)data["mpa"];
        if (data.Contains("pro"))
            reports[index].missionInfo.progressOld = (byte)(long)data["pro"];
        if (data.Contains("prn"))
            reports[index].missionInfo.progressNew = (byte)(long)data["prn"];

        // A missing auids leaves attackerUserIds null rather than an empty array.
        IList jsonList = (IList)data["auids"];
        if (jsonList != null)
        {
            reports[index].missionInfo.attackerUserIds = new uint[jsonList.Count];
        }
        if (jsonList != null)
        {
            for (int i = 0; i < jsonList.Count; i++)
            {
                reports[index].missionInfo.attackerUserIds[i] = (uint)((long)jsonList[i]);
            }
        }

        jsonList = (IList)data["her"];
        // her is required here as well; its Count is read with no null check. Each hero gets only
        // a hero id and an experience gain, and both are optional.
        reports[index].missionInfo.heroReports = new ReportInfoGetJSONMessage.ReportMissionHero[jsonList.Count];
        for (int i = 0; i < jsonList.Count; i++)
        {
            IDictionary hero = (IDictionary)((List<object>)data["her"])[i];
            if (hero.Contains("hid"))
                reports[index].missionInfo.heroReports[i].heroId = (byte)(long)hero["hid"];
            if (hero.Contains("exp"))
                reports[index].missionInfo.heroReports[i].experienceGain = (ushort)(long)hero["exp"];
        }
    }

    /// <summary>
    /// campaignId comes from the cad key and coalitionId from cid. Both are optional and default to
    /// 0.
    /// </summary>
    private void DecodeCampaign(IDictionary data, int index)
    {
        reports[index].campaignInfo = new ReportInfoGetJSONMessage.ReportCampaign();

        if (data.Contains("cad"))
        {
            reports[index].campaignInfo.campaignId = (uint)(long)data["cad"];
        }
        if (data.Contains("cid"))
        {
            reports[index].campaignInfo.coalitionId = (ushort)(long)data["cid"];
        }
    }

    /// <summary>
    /// One decoded report. It is a struct stored in an array, so the Decode helpers write their
    /// fields in place through reports[index]. Only the nested struct that matches reportType is
    /// filled; the others stay at their defaults.
    /// </summary>
    public struct ReportInfo
    {
        public string reportDBId;
        public string senderName;
        public uint senderId;
        public string receiverName;
        public uint receiverId;
        public uint time;
        public uint timeExpire;
        public byte read;
        public byte reportType;
        public ReportIncomingAttack incomingAttackInfo;
        public ReportBattle battleInfo;
        public ReportMessage messageInfo;
        public ReportScout scoutInfo;
        public ReportTrade tradeInfo;
        public ReportSoldiersFlee soldiersFleeInfo;
        public ReportCoalitionInvite coalitionInviteInfo;
        public ReportCoalitionWarDeclare coalitionWarDeclare;
        public ReportCoalitionMessage coalitionMessageInfo;
        public ReportMission missionInfo;
        public ReportCampaign campaignInfo;
    }


    /// <summary>
    /// Filled for report types 10 to 19.
    /// </summary>
    public struct ReportIncomingAttack
    {
        public uint attackerId;
        public string attackerName;
        public ushort armyId;
        public ushort x;
        public ushort y;
        public ushort start_x;
        public ushort start_y;
        public string townName;
        public uint startOfAttack;
        public uint timeOfAttack;
    }

    /// <summary>
    /// Filled for report types 1, 2, 4 and 5. An array field is null when its source key is
    /// missing, or when decoding returned early on a null base-64 string.
    /// </summary>
    public struct ReportBattle
    {
        public ushort x;
        public ushort y;
        public string townName;
        public uint timeOfBattle;
        public uint townCapturer;
        public byte winningSide;
        public byte marketPlaceRaided;
        public uint[] defenderUserIds;
        public string[] defenderPlayerNames;
        public uint[] attackerUserIds;
        public string[] attackerPlayerNames;
        public uint[] attackerLootsGold;
        public uint[] attackerLootsIron;
        public uint[] attackerLootsLumber;
        public uint[] attackerLootsStone;
        public ReportBattleHero[] heroReports;
        public ReportBattleDetails[] battleDetails;
    }
    /// <summary>
    /// Per-hero battle data. side, unitBonus, hitPointOriginal and heroLevel are set only from the
    /// hb records.
    /// </summary>
    public struct ReportBattleHero
    {
        public uint heroOwnerId;
        public byte heroId;
        public string heroName;
        public uint soldiersBeforeBattle;
        public uint soldiersRemaining;
        public uint soldiersInjuredInBattle;
        public uint battleStrength;
        public ushort experienceGain;
        public byte side;
        public byte heroClass;
        public sbyte unitBonus;
        public byte hitPointOriginal;
        public byte heroLevel;
        public sbyte hitPointChangeProcent;
    };
    /// <summary>
    /// One 8-byte record from bd: turn, attacker index, target index and target hit points as
    /// single bytes, followed by a signed 32-bit soldier loss.
    /// </summary>
    public struct ReportBattleDetails
    {
        public byte turn;
        public byte attackerHeroIndex;
        public byte targetHeroIndex;
        public byte targetHeroCurrentHP;
        public int targetSoldiersLost;
    };

    public struct ReportMessage
    {
        public string messageBody;
    }

    /// <summary>
    /// Filled for report types 20 and 21. soldiers always has 8 slots.
    /// </summary>
    public struct ReportScout
    {
        public string townName;
        public ushort x;
        public ushort y;
        public uint iron;
        public uint lumber;
        public uint stone;
        public uint stash;
        public byte walls;
        public uint[] soldiers;
    };

    public struct ReportTrade
    {
        public string townName;
        public ushort x;
        public ushort y;
        public ushort tradeItemType;
        public uint tradeItemCount;
        public uint tradeItemPrice;
        public uint iron;
        public uint lumber;
        public uint stone;
    };

    public struct ReportSoldiersFlee
    {
        public ushort armyId;
        public string townName;
    };

    public struct ReportCoalitionInvite
    {
        public string coalitionName;
        public ushort coalitionId;
    };

    public struct ReportCoalitionWarDeclare
    {
        public uint startOfWar;
        public string otherCoalitionName;
        public ushort fromCoalitionId;
        public ushort toCoalitionId;
        public ushort coalitionId;
    };

    public struct ReportCoalitionMessage
    {
        public string messageBody;
        public ushort coalitionId;
    }

    /// <summary>
    /// Filled for report type 70. attackerUserIds is null when auids is missing.
    /// </summary>
    public struct ReportMission
    {
        public ushort x;
        public ushort y;
        public uint[] attackerUserIds;
        public byte missionPath;
        public byte progressOld;
        public byte progressNew;
        public ReportMissionHero[] heroReports;
    }

    public struct ReportMissionHero
    {
        public byte heroId;
        public ushort experienceGain;
    }

    public struct ReportCampaign
    {
        public uint campaignId;
        public ushort coalitionId;
    }
}
