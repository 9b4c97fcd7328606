using System;
using GameEngineLib;

/// <summary>
/// The request is the header only. The reply gives the server's date and time and its game time in
/// ticks (seconds).
/// </summary>
public class ServerTimeGetMessage : GameEngineMsgBase
{
    public ushort year;
    public byte month;
    public byte day;
    public byte hour;
    public byte minute;
    public byte second;
    public uint gameEngineTicks;

    public ServerTimeGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_GAME_SERVER_TIME_GET;
        InitCode(4);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 year u16, 8 month, 9 day, 10 hour, 11 minute, 12 second (u8 each),
    /// 13-15 pad, 16 gameEngineTicks u32; 20 bytes.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out year);
        GetNextItem(out month);
        GetNextItem(out day);
        GetNextItem(out hour);
        GetNextItem(out minute);
        GetNextItem(out second);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        GetNextItem(out gameEngineTicks);
    }
}
