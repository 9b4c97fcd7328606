using System;
using GameEngineLib;

/// <summary>
/// The request changes one setting of a town: setting 0 is the defence limit, 1 allows
/// reinforcements.
/// </summary>
public class TownSettingSetMessage : GameEngineMsgBase
{
    public byte settingsId;
    public byte settingValue;

    public TownSettingSetMessage(ushort p_town_x, ushort p_town_y, byte p_settingId, byte p_settingValue)
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_SETTING_SET;
        // 10 bytes: 4 header, town x, town y, setting id, value.
        InitCode(10);
        SetNextItem(p_town_x);
        SetNextItem(p_town_y);
        SetNextItem(p_settingId);
        SetNextItem(p_settingValue);
    }

    public TownSettingSetMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 settingsId u8, 7 settingValue u8, as they were sent.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out settingsId);
        GetNextItem(out settingValue);
    }
}
