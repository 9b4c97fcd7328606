/*
 * Asks for the war states of one coalition in an 8-byte binary request and decodes a counted array
 * of fixed-size state records from the reply.
 */
using System;
using static GameMessages.Messages;

/// <summary>
/// Class for getting coalition war states.
/// </summary>
public class CoalitionWarStatesGetMessage : GameEngineMsgBase
{
    public struct CoalitionWarStateDataItem
    {
        public ushort coalitionId;
        public byte state;
        public uint timeOfChange;
    }

    public CoalitionWarStateDataItem[] warStates;

    public ushort coalitionId;
    public ushort stateCount;

    private ushort coalitionWarStatesMsg_id 
        = 18559;

    public CoalitionWarStatesGetMessage(ushort p_alliance_id)
    {
        messageId = coalitionWarStatesMsg_id;

        // Only the 4-byte header and the 2-byte id are written, so the last two bytes of the
        // buffer stay zero.
        InitCode(8);
        SetNextItem(p_alliance_id);
    }

    public CoalitionWarStatesGetMessage(Byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out coalitionId);
        GetNextItem(out stateCount);
        // Skipping two bytes places the first record at offset 12 (header 0–5, coalition id 6–7,
        // count 8–9).
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();

        // A stateCount of zero gives an empty array, and the loop does not run.
        warStates = new CoalitionWarStateDataItem[stateCount];
        for (int i = 0; i < stateCount; i++)
        {
            GetNextItem(out warStates[i].coalitionId);
            GetNextItem(out warStates[i].state);
            // Each record spans 8 bytes (id 2, state 1, one gap byte, time 4), so record i starts
            // at 12 + 8 * i.
            IgnoreNextFreeByte();
            GetNextItem(out warStates[i].timeOfChange);
        }
    }
}
