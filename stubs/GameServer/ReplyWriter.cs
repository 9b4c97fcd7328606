// Stand-in for the game's login server and game server (not rebuilt): the writer of the game
// server's binary replies. Every number goes out big-endian, as the client's GameEngineMsgBase reads
// it; the reply layouts themselves are in GameService, each following the client's decoder.
using System.Collections.Generic;

namespace StandIn
{
	public class ReplyWriter
	{
		readonly List<byte> bytes = new List<byte>();

		/// <summary>The header of every reply: message id, error id, and the session id, which the client never gets (0).</summary>
		public ReplyWriter(ushort messageId, ushort errorId)
		{
			U16(messageId);
			U16(errorId);
			U16(0);
		}

		public ReplyWriter U8(int value)
		{
			bytes.Add((byte)value);
			return this;
		}

		public ReplyWriter U16(int value)
		{
			bytes.Add((byte)(value >> 8));
			bytes.Add((byte)value);
			return this;
		}

		public ReplyWriter U32(long value)
		{
			bytes.Add((byte)(value >> 24));
			bytes.Add((byte)(value >> 16));
			bytes.Add((byte)(value >> 8));
			bytes.Add((byte)value);
			return this;
		}

		public ReplyWriter Pad(int count)
		{
			for (int i = 0; i < count; i++)
			{
				bytes.Add(0);
			}
			return this;
		}

		/// <summary>A whole reply inside this one, after its length as a u16 (TownAllGet's parts).</summary>
		public ReplyWriter Part(byte[] reply)
		{
			U16(reply.Length);
			bytes.AddRange(reply);
			return this;
		}

		public byte[] ToArray()
		{
			return bytes.ToArray();
		}
	}
}
