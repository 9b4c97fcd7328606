using System;
using GameEngineLib;

/// <summary>
/// The request is the header only. The reply gives the game server's version and the oldest
/// client version it accepts.
/// </summary>
public class ServerVersionGetMessage : GameEngineMsgBase
{
    public ushort min_client_major_version;
    public ushort min_client_minor_version;
    public ushort min_client_build_version;

    private ushort major_version;
    private ushort minor_version;
    private ushort build_version;

    public ServerVersionGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_GAME_SERVER_VERSION_GET;
        InitCode(4);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 major, 8 minor, 10 build of the server, 12 major, 14 minor, 16 build
    /// of the oldest client allowed (u16 each).
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out major_version);
        GetNextItem(out minor_version);
        GetNextItem(out build_version);
        GetNextItem(out min_client_major_version);
        GetNextItem(out min_client_minor_version);
        GetNextItem(out min_client_build_version);
    }

    /// <summary>
    /// The server version, as "major.minor.build".
    /// </summary>
    public override string ToString()
    {
        return major_version + "." + minor_version + "." + build_version;
    }
}
