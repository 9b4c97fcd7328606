/*
 * Decodes a generic error reply by marshaling its leading bytes into the
 * GameMessages.Messages.ErrorMessageResp struct and converting the message, player and error ids
 * to host byte order, with the player id stored in sessionId; Code() returns an empty array.
 */
using System;

using static GameMessages.Messages;

public class ErrorMessageResp : GameEngineMsgBase
{
    public ErrorMessageResp()
    {
    }

    protected override Byte[] Code()
    {
        return new Byte[0];
    }

    public override void Decode(byte[] resp)
    {
        GameMessages.Messages.ErrorMessageResp error = new GameMessages.Messages.ErrorMessageResp();
        error = (GameMessages.Messages.ErrorMessageResp)CopyToStruct(error, resp);

        messageId = toHostEndian(error.message_id);
        sessionId = toHostEndian(error.player_id);
        errorId = toHostEndian(error.error_id);
    }
}
