/*
 * Codes requests and decodes replies with the game's message classes, comparing them with exact
 * bytes or exact JSON text. BinaryBody unwraps binary requests from their JSON envelope before the
 * comparison. Binary replies are built field by field with Reply, so each test spells out a
 * layout's order, widths and padding. JSON requests are compared as the whole text Code returns,
 * and JSON replies are fed in as UTF-8 through Text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

// Requests coded and replies decoded through the game's message classes, where a layout has rules
// of its own: counted arrays, records with padding, replies inside a reply, escaped and optional
// JSON fields, parallel JSON lists.
public class GameServerMessageTests
{
	// Builds a binary reply big-endian, as the game server sends it.
	class Reply
	{
		readonly List<byte> bytes = new List<byte>();

		public Reply(int messageId, int errorId = 0)
		{
			// Every reply starts with its message id, its error id and a zero word, six bytes
			// before its fields.
			U16(messageId).U16(errorId).U16(0);
		}

		public Reply U8(int value) { bytes.Add((byte)value); return this; }
		public Reply U16(int value) { bytes.Add((byte)(value >> 8)); bytes.Add((byte)value); return this; }
		/// <summary>
		/// Written as two 16-bit halves, high half first; a negative value comes out in two's
		/// complement, for example -20 as FF FF FF EC.
		/// </summary>
		public Reply U32(long value) { U16((int)(value >> 16)); U16((int)value); return this; }
		public Reply Bytes(byte[] value) { bytes.AddRange(value); return this; }
		// Another reply inside this one, after its length.
		public Reply Inner(Reply inner) { byte[] b = inner.ToArray(); U16(b.Length); return Bytes(b); }
		public byte[] ToArray() { return bytes.ToArray(); }
	}

	// The binary body of a request, taken out of its {"msg":<base64>,"c":<cookie>} envelope.
	static byte[] BinaryBody(GameEngineMsgBase request)
	{
		// Code takes the cookie, here k, which comes back as the envelope's c field next to the
		// Base64 body.
		var envelope = (Dictionary<string, object>)MiniJSONWarCaster.Json.Deserialize(Encoding.UTF8.GetString(request.Code("k")));
		Assert.Equal("k", envelope["c"]);
		return Convert.FromBase64String((string)envelope["msg"]);
	}

	static string JsonRequest(GameEngineMsgBase request)
	{
		return Encoding.UTF8.GetString(request.Code("k"));
	}

	static byte[] Text(string json)
	{
		return Encoding.UTF8.GetBytes(json);
	}

	[Fact]
	public void BinaryRequestsCarryCountedArraysAndPaddedFields()
	{
		byte[] scout = BinaryBody(new TownScoutMessage(0x0102, 0x0304, 3, new byte[] { 1, 0, 1 }));
		// After the two id bytes and a zero word come x 0x0102 and y 0x0304, high byte first. Then
		// come the 3 as two bytes and the array's length as two bytes, followed by the array's
		// three bytes.
		Assert.Equal(new byte[] { 0x48, 0x61, 0, 0, 1, 2, 3, 4, 0, 3, 0, 3, 1, 0, 1 }, scout);

		byte[] tiles = BinaryBody(new WorldTilesGetMessage(10, 20, 22, 1, 0x01020304));
		// The fourth and fifth arguments take one byte each, and two zero bytes pad them before
		// the 32-bit value.
		Assert.Equal(new byte[] { 0x48, 0x23, 0, 0, 0, 10, 0, 20, 22, 1, 0, 0, 1, 2, 3, 4 }, tiles);

		// Fields set after construction are coded when the request is sent.
		TownDataGetMessage town = new TownDataGetMessage();
		town.townX = 7;
		town.townY = 9;
		Assert.Equal(new byte[] { 0x48, 0x11, 0, 0, 0, 7, 0, 9 }, BinaryBody(town));
	}

	[Fact]
	public void BinaryRepliesReadRecordListsWithTheirPadding()
	{
		// A count of 2, the start x and y and a time, then two 16-byte records. Each record holds
		// a reference, x, y, four single bytes, an alliance id and a zero padding word.
		WorldTilesGetMessage tiles = new WorldTilesGetMessage(new Reply(0x4824)
			.U16(2).U16(10).U16(20).U32(5000)
			.U32(9001).U16(10).U16(20).U8(1).U8(0).U8(2).U8(3).U16(44).U16(0)
			.U32(0).U16(11).U16(20).U8(100).U8(0).U8(0).U8(0).U16(0).U16(0)
			.ToArray());
		Assert.Equal(0x4824, tiles.messageId);
		Assert.Equal(10, tiles.startX);
		Assert.Equal(20, tiles.startY);
		Assert.Equal(5000u, tiles.time);
		Assert.Equal(2, tiles.worldTiles.Length);
		Assert.Equal(9001u, tiles.worldTiles[0].reference);
		Assert.Equal(2, tiles.worldTiles[0].state);
		Assert.Equal(3, tiles.worldTiles[0].townSize);
		Assert.Equal(44, tiles.worldTiles[0].allianceId);
		Assert.Equal(11, tiles.worldTiles[1].x);
		Assert.Equal(100, tiles.worldTiles[1].type);

		// Eight mission bytes are read as they are, then two bytes and one shared-mission record.
		// The values between the checked fields all differ, so a field read at a wrong offset
		// would fail its assert.
		Reply status = new Reply(0x4838).Bytes(new byte[] { 4, 1, 0, 0, 0, 0, 2, 0 }).U8(1).U8(0);
		status.U32(86400).U16(30).U16(40).U16(2).U16(500).U8(5).U8(6).U8(7).U8(80).U8(9).U8(1).U16(0);
		PlayerMissionStatusMessage missions = new PlayerMissionStatusMessage(status.ToArray());
		Assert.Equal(new byte[] { 4, 1, 0, 0, 0, 0, 2, 0 }, missions.missions);
		Assert.Single(missions.sharedMissions);
		Assert.Equal(86400u, missions.sharedMissions[0].timeOfExpire);
		Assert.Equal(40, missions.sharedMissions[0].y);
		Assert.Equal(500, missions.sharedMissions[0].rewardAmount);
		Assert.Equal(80, missions.sharedMissions[0].progress);
		Assert.Equal(1, missions.sharedMissions[0].rewardType);
	}

	[Fact]
	public void TownAllReplyCarriesTheThreeTownRepliesEachAfterItsLength()
	{
		Reply data = new Reply(0x4812).U16(7).U16(9).U16(1).U16(1234).U16(0).U32(600).U8(2).U8(50).U8(1).U8(0);
		Reply resources = new Reply(0x4814).U16(7).U16(9).U16(0)
			.U32(100).U32(20).U32(5).U32(-20)
			.U32(300).U32(400).U32(500).U32(1000)
			.U16(-3).U16(4).U16(-5).U16(0);
		Reply buildings = new Reply(0x4816).U16(7).U16(9).U16(2)
			.U8(2).U8(10).U8(3).U8(0).U32(0)
			.U8(5).U8(11).U8(2).U8(3).U32(7200);
		TownAllGetMessage all = new TownAllGetMessage();
		// Each inner reply, with its own six-byte header, follows its 16-bit length, and each one
		// comes back decoded in its own town message.
		all.Decode(new Reply(0x4820).U16(7).U16(9).Inner(data).Inner(resources).Inner(buildings).ToArray());

		Assert.Equal(0x4820, all.messageId);
		Assert.Equal(7, all.townX);
		Assert.Equal(9, all.TownData.townY);
		Assert.Equal(1234, all.TownData.ownerPlayer);
		Assert.Equal(600u, all.TownData.timeOfChange);
		Assert.Equal(50, all.TownData.settingDefenceLimit);
		Assert.Equal(1, all.TownData.settingsAllowReinforcements);
		// The negative deltas, written in two's complement, come back signed: -20 from four bytes,
		// -3 and -5 from two.
		Assert.Equal(-20, all.TownResources.foodDelta);
		Assert.Equal(500u, all.TownResources.stone);
		Assert.Equal(1000u, all.TownResources.storageMax);
		Assert.Equal(-3, all.TownResources.ironDelta);
		Assert.Equal(-5, all.TownResources.stoneDelta);
		Assert.Equal(2, all.TownBuildings.buildings.Count);
		// Buildings are 8-byte records; the second one, in slot 5, carries status 3 and 7200 as
		// its time to ready.
		TownBuildingsGetMessage.TownBuilding queued = (TownBuildingsGetMessage.TownBuilding)all.TownBuildings.buildings[1];
		Assert.Equal(5, queued.slotIndex);
		Assert.Equal(3, queued.status);
		Assert.Equal(7200u, queued.timeToReady);
	}

	[Fact]
	public void JsonRequestsEscapeTextAndLeaveOutWhatIsNotSet()
	{
		// The quotes in the description are escaped, and the empty mod is left out of the object;
		// the next request leaves out an empty description the same way.
		Assert.Equal("{\"req\":\"pss\",\"ses\":0,\"uid\":42,\"des\":\"say \\\"hi\\\"\",\"c\":\"k\"}",
			JsonRequest(new PlayerInfosSetJSONMessage("k", 42, "say \"hi\"", string.Empty)));
		Assert.Equal("{\"req\":\"pss\",\"ses\":0,\"uid\":42,\"mod\":\"{'1':'2'}\",\"c\":\"k\"}",
			JsonRequest(new PlayerInfosSetJSONMessage("k", 42, string.Empty, "{'1':'2'}")));

		// Registration still sends an empty name as an empty string, so not every empty field is
		// dropped.
		Assert.Equal("{\"req\":\"reg\",\"ses\":0,\"id\":\"s1\",\"name\":\"\",\"typ\":1,\"c\":\"k\"}",
			JsonRequest(new PlayerRegMessage("s1", string.Empty, 1, "k")));

		PlayerRegMessage registered = new PlayerRegMessage(Text("{\"res\":\"regr\",\"sta\":0,\"c\":\"g1\",\"cvt\":30,\"uid\":10001,\"x\":5,\"y\":6}"));
		Assert.Equal(GameMessages.Messages.MSG_PLAYER_REGISTER_JSON_RESP, registered.messageId);
		Assert.Equal("g1", registered.cookie);
		Assert.Equal(30u, registered.cookieValidyTime);
		Assert.Equal(10001u, registered.playerUserId);
		Assert.Equal(6, registered.capitalY);

		// A refusal carries only the status, which becomes errorId, and its cookie decodes to an
		// empty string rather than null.
		PlayerRegMessage refused = new PlayerRegMessage(Text("{\"res\":\"regr\",\"sta\":19}"));
		Assert.Equal(19, refused.errorId);
		Assert.Equal(string.Empty, refused.cookie);
	}

	[Fact]
	public void JsonListsGoOutAndComeBackAsParallelArrays()
	{
		Assert.Equal("{\"req\":\"pig\",\"ses\":0,\"uid\":0,\"uids\":[3,7],\"c\":\"k\"}",
			JsonRequest(new PlayerNamesGetJSONMessage("k", new uint[] { 3, 7 })));

		// The reply's uids and list are paired by index into playerList, and the first pair is
		// also kept in playerUserId and name.
		PlayerNamesGetJSONMessage names = new PlayerNamesGetJSONMessage(Text("{\"res\":\"pigr\",\"sta\":0,\"uids\":[3,7],\"list\":[\"Ann\",\"Bo\"]}"));
		Assert.Equal(2, names.playerList.Length);
		Assert.Equal(7u, names.playerList[1].userId);
		Assert.Equal("Bo", names.playerList[1].name);
		Assert.Equal(3u, names.playerUserId);
		Assert.Equal("Ann", names.name);

		TownInfoJSONMessage.TownInfoRequest[] towns = new TownInfoJSONMessage.TownInfoRequest[2];
		towns[0].ownerId = 5;
		towns[0].townX = 10;
		towns[0].townY = 20;
		towns[1].ownerId = 9;
		towns[1].townX = 11;
		towns[1].townY = 21;
		// The request array is split into parallel uids, x and y lists, in that order.
		Assert.Equal("{\"req\":\"tig\",\"ses\":0,\"uid\":0,\"uids\":[5,9],\"x\":[10,11],\"y\":[20,21],\"c\":\"k\"}",
			JsonRequest(new TownInfoJSONMessage("k", towns)));

		TownInfoJSONMessage info = new TownInfoJSONMessage(Text(
			"{\"res\":\"tigr\",\"sta\":0,\"x\":[10,11],\"y\":[20,21],\"uids\":[5,9],\"name\":[\"Oak\",\"Elm\"],\"oname\":[\"Ann\",\"Bo\"]}"));
		Assert.Equal(2, info.townList.Length);
		Assert.Equal(21, info.townList[1].townY);
		Assert.Equal(9u, info.townList[1].ownerPlayerId);
		Assert.Equal("Bo", info.townList[1].ownerName);
		Assert.Equal("Oak", info.name);

		// A failed reply without lists still gives an empty townList.
		TownInfoJSONMessage failed = new TownInfoJSONMessage(Text("{\"res\":\"tigr\",\"sta\":10}"));
		Assert.Equal(10, failed.errorId);
		Assert.Empty(failed.townList);
	}
}
