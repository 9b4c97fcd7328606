using System;
using System.Text;
using Xunit;

public class MessageCodingTests
{
	// A request/reply pair laid out as the client's binary messages are: id, session, then the body.
	class ProbeMessage : GameEngineMsgBase
	{
		public uint value;

		protected override byte[] Code()
		{
			InitCode(8);
			SetNextItem(value);
			return BinaryData();
		}

		public override void Decode(byte[] resp)
		{
			InitDecode(resp);
			GetNextItem(out value);
		}
	}

	[Fact]
	public void BinaryRequestGoesOutBigEndianInACookieEnvelopeAndAReplyDecodes()
	{
		ProbeMessage request = new ProbeMessage { messageId = 0x4801, value = 0x01020304 };
		string json = Encoding.UTF8.GetString(request.Code("abc"));
		Assert.Equal("{\"msg\":\"" + Convert.ToBase64String(new byte[] { 0x48, 0x01, 0, 0, 1, 2, 3, 4 }) + "\",\"c\":\"abc\"}", json);

		ProbeMessage reply = new ProbeMessage();
		reply.Decode(new byte[] { 0x48, 0x02, 0, 7, 0, 9, 0xA, 0xB, 0xC, 0xD });
		Assert.Equal(0x4802, reply.messageId);
		Assert.Equal(7, reply.errorId);
		Assert.Equal(9, reply.sessionId);
		Assert.Equal(0x0A0B0C0Du, reply.value);
	}
}
