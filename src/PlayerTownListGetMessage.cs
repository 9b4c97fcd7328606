using System;
using GameEngineLib;

/// <summary>
/// The request is the header only. The reply lists the coordinates of the player's towns.
/// </summary>
public class PlayerTownListGetMessage : GameEngineMsgBase
{
    public byte townCount;
    public TownListItem[] towns;

    public struct TownListItem
    {
        public ushort townX;
        public ushort townY;
    }

    public PlayerTownListGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_PLAYER_TOWN_LIST_GET;
        InitCode(4);
    }

    public PlayerTownListGetMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 townCount u8, 7 pad, then from 8 one 4-byte record per town: townX,
    /// townY (u16 each).
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out townCount);
        IgnoreNextFreeByte();

        towns = new TownListItem[townCount];
        for (int i = 0; i < townCount; i++)
        {
            GetNextItem(out towns[i].townX);
            GetNextItem(out towns[i].townY);
        }
    }
}
