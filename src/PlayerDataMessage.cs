using System;
using GameEngineLib;

/// <summary>
/// The request is the header only. The reply holds the player's coalition, spell cast, gold, mana
/// and moonstones.
/// </summary>
public class PlayerDataMessage : GameEngineMsgBase
{
    public ushort coalition_id;
    public byte spellCastId;
    public uint spellCastTarget;
    public uint spellCastReady;
    public uint gold;
    public int gold_delta;
    public uint mana;
    public ushort mana_delta;
    public uint mana_max;
    public uint virtualMoney;
    public ushort moonstoneWeb;
    public ushort moonstoneAndroid;

    public PlayerDataMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_PLAYER_DATA_GET;
        InitCode(4);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// No struct gives this reply, so the layout was chosen: the fields in the order PlayerData
    /// copies them, with padding so every u32 starts on a multiple of 4. Offsets: 6 coalition_id
    /// u16, 8 spellCastId u8, 9-11 pad, 12 spellCastTarget u32, 16 spellCastReady u32, 20 gold
    /// u32, 24 gold_delta i32, 28 mana u32, 32 mana_delta u16 (mana points per hour), 34-35 pad,
    /// 36 mana_max u32, 40 virtualMoney u32, 44 moonstoneWeb u16, 46 moonstoneAndroid u16; 48 bytes.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out coalition_id);
        GetNextItem(out spellCastId);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        GetNextItem(out spellCastTarget);
        GetNextItem(out spellCastReady);
        GetNextItem(out gold);
        GetNextItem(out gold_delta);
        GetNextItem(out mana);
        GetNextItem(out mana_delta);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        GetNextItem(out mana_max);
        GetNextItem(out virtualMoney);
        GetNextItem(out moonstoneWeb);
        GetNextItem(out moonstoneAndroid);
    }
}
