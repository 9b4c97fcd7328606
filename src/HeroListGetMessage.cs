/*
 * Sends a header-only request for the player's heroes and decodes a counted list of fixed-size
 * hero records from the reply.
 */
using System;
using static GameMessages.Messages;

public class HeroListGetMessage : GameEngineMsgBase
{
    private const ushort HeroListGetMessageId = 18567;

    public byte heroCount;
    public HeroDataItem[] heroList;

    public struct HeroDataItem
    {
        public ushort homeTownX;
        public ushort homeTownY;
        public byte heroId;
        public byte state;
        public ushort armyId;
    }

    public HeroListGetMessage()
    {
        messageId = HeroListGetMessageId;
        InitCode(4);
    }

    public HeroListGetMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    public override void Decode(byte[] resp)
    {
        byte pad = 0;

        InitDecode(resp);
        GetNextItem(out heroCount);
        // The pad byte places the first record at offset 8 (header 0–5, count 6, pad 7).
        GetNextItem(out pad);

        heroList = new HeroDataItem[heroCount];

        // Each record spans 8 bytes (two coordinates, hero id, state, army id), so record i starts
        // at 8 + 8 * i; a heroCount of 0 gives an empty array.
        for (int i = 0; i < heroCount; i++)
        {
            GetNextItem(out heroList[i].homeTownX);
            GetNextItem(out heroList[i].homeTownY);
            GetNextItem(out heroList[i].heroId);
            GetNextItem(out heroList[i].state);
            GetNextItem(out heroList[i].armyId);
        }
    }
}
