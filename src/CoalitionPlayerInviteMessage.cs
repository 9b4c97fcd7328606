/*
 * Encodes a 12-byte binary invite of one user to a coalition and decodes the coalition and user
 * ids from the reply.
 */
using System;
using static GameMessages.Messages;

/// <summary>
/// Class for inviting a player to a coalition.
/// </summary>
public class CoalitionPlayerInviteMessage : GameEngineMsgBase
{
    private ushort coalitionPlayerInviteMsg_id 
        = 18547;
    public ushort coalitionId;
    public uint userId;

    public CoalitionPlayerInviteMessage(ushort alliance_id, uint add_user_id)
    {
        messageId = coalitionPlayerInviteMsg_id;

        InitCode(12);
        SetNextItem(alliance_id);
        // The two zero bytes keep the 32-bit user id on a 4-byte boundary: header 0–3, coalition
        // id 4–5, padding 6–7, user id 8–11.
        SetNextItem((ushort)0); // padding
        SetNextItem(add_user_id);
    }

    public CoalitionPlayerInviteMessage(Byte[] response)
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
        // The reply needs no skip, because its 6-byte header puts the coalition id at 6–7 and the
        // user id at 8–11.
        GetNextItem(out coalitionId);
        GetNextItem(out userId);
    }
}
