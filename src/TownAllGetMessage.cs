using System;
using GameEngineLib;

/// <summary>
/// The request holds the town coordinates, set on townX and townY before sending. The reply
/// carries what the three single town requests would answer, in one message.
/// </summary>
public class TownAllGetMessage : GameEngineMsgBase
{
    public ushort townX;
    public ushort townY;
    public TownDataGetMessage TownData;
    public TownResourcesGetMessage TownResources;
    public TownBuildingsGetMessage TownBuildings;

    public TownAllGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_ALL_GET;
    }

    protected override Byte[] Code()
    {
        InitCode(8);
        SetNextItem(townX);
        SetNextItem(townY);
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 townX, 8 townY, then the whole replies to TownDataGet, TownResourcesGet
    /// and TownBuildingsGet (each with its own header) in that order, each one preceded by its
    /// length in bytes as a u16.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        ushort index = 10;

        InitDecode(resp);
        GetNextItem(out townX);
        GetNextItem(out townY);

        TownData = new TownDataGetMessage();
        TownData.Decode(NextReply(resp, ref index));
        TownResources = new TownResourcesGetMessage();
        TownResources.Decode(NextReply(resp, ref index));
        TownBuildings = new TownBuildingsGetMessage();
        TownBuildings.Decode(NextReply(resp, ref index));
    }

    /// <summary>
    /// Copies out the reply whose length stands at index and moves index past it.
    /// </summary>
    private byte[] NextReply(byte[] resp, ref ushort index)
    {
        ushort length = Read_Uint16_From_BE(resp, index);
        byte[] reply = new byte[length];
        Array.Copy(resp, index + 2, reply, 0, length);
        index = (ushort)(index + 2 + length);
        return reply;
    }
}
