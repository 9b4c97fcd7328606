using System;
using GameEngineLib;
using static GameMessages.Messages;

/// <summary>
/// The request asks for a rectangle of world map tiles changed since timeStamp (0 for all). The
/// reply gives the tiles and the server time to ask from next.
/// </summary>
public class WorldTilesGetMessage : GameEngineMsgBase
{
    public ushort startX;
    public ushort startY;
    public uint time;
    public WorldTile[] worldTiles;

    public WorldTilesGetMessage(ushort p_startX, ushort p_startY, byte p_countX, byte p_countY, uint p_timeStamp)
    {
        messageId = (ushort)EnumMessageIds.MSG_WORLD_DYNAMIC_MAP_GET;
        // Laid out as the WorldTiles struct (header, start_x, start_y, count_x, count_y), which has
        // no time stamp; it was added after a pad u16, at 12, for 16 bytes.
        InitCode(16);
        SetNextItem(p_startX);
        SetNextItem(p_startY);
        SetNextItem(p_countX);
        SetNextItem(p_countY);
        SetNextItem((ushort)0); //pad
        SetNextItem(p_timeStamp);
    }

    public WorldTilesGetMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Starts as the WorldTilesResp struct: off 6 count u16. The struct has no start or time, so
    /// they were added: 8 startX, 10 startY (u16 each), 12 time u32. From 16 come count WorldTile
    /// records of 16 bytes, as the struct lies in memory: reference u32, x, y (u16 each), type,
    /// extra_info, state, townSize (u8 each), allianceId u16, 2 pad.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        ushort count;

        InitDecode(resp);
        GetNextItem(out count);
        GetNextItem(out startX);
        GetNextItem(out startY);
        GetNextItem(out time);

        worldTiles = new WorldTile[count];
        for (int i = 0; i < count; i++)
        {
            GetNextItem(out worldTiles[i].reference);
            GetNextItem(out worldTiles[i].x);
            GetNextItem(out worldTiles[i].y);
            GetNextItem(out worldTiles[i].type);
            GetNextItem(out worldTiles[i].extra_info);
            GetNextItem(out worldTiles[i].state);
            GetNextItem(out worldTiles[i].townSize);
            GetNextItem(out worldTiles[i].allianceId);
            IgnoreNextFreeByte();
            IgnoreNextFreeByte();
        }
    }
}
