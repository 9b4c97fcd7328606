// Stand-in for the game's game server (not rebuilt): the town's soldiers and the player's heroes.
// Recruiting soldiers and heroes, the hero list and data, releasing and waking heroes, and their
// names, each answered from the state as the client's message classes read it; the rules take the
// client's SharedConstantsUnitAttributes and SharedConstantsSpellAttributes tables.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text.Json;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		/// <summary>Heroes a player may have, as the client's recruit dialog counts them.</summary>
		const int HeroesMax = (int)EnumGlobalIds.g_TOWN_HERO_MAX;

		/// <summary>How long the awake spell takes for each level of the hero (chosen: the client's tables give none).</summary>
		const uint AwakeSecondsPerLevel = 600;

		static readonly short[,] Units = new SharedConstantsUnitAttributes().UnitAttributes;

		byte[] Army(EnumMessageIds id, Player player, byte[] body)
		{
			switch (id)
			{
				case EnumMessageIds.MSG_TOWN_BARRACK_STATUS_GET:
					return body.Length < 8 ? Error(InvalidRequest) : BarracksStatus(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)), BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)));
				case EnumMessageIds.MSG_TOWN_BARRACK_RECRUIT:
					return body.Length < 16 ? Error(InvalidRequest) : RecruitSoldiers(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)),
						BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)), body[8], body[9], BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(12)));
				case EnumMessageIds.MSG_HERO_LIST_GET:
					return HeroList(player);
				case EnumMessageIds.MSG_HERO_DATA_GET:
					return body.Length < 5 ? Error(InvalidRequest) : HeroData(player, body[4]);
				case EnumMessageIds.MSG_HERO_RECRUIT:
					return body.Length < 10 ? Error(InvalidRequest) : RecruitHero(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)),
						BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)), body[8], body[9]);
				case EnumMessageIds.MSG_HERO_RELEASE:
					return body.Length < 5 ? Error(InvalidRequest) : ReleaseHero(player, body[4]);
				default:
					return body.Length < 6 ? Error(InvalidRequest) : WakeHero(player, body[4], body[5]);
			}
		}

		/// <summary>TownBarracksStatusMessage: by class, the idle soldiers, the injured, and the training with its next and last ready ticks.</summary>
		byte[] BarracksStatus(Player player, ushort x, ushort y)
		{
			Town town = world.TownAt(x, y);
			ushort error = town == null ? NoTown : town.owner != player ? (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER : (ushort)0;
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_BARRACK_STATUS_GET_RESP, error).Pad(2);
			int classes = (int)EnumCharacterClassIds.g_TYPE_COUNT;
			if (error != 0)
			{
				return reply.Pad(classes * 20).ToArray();
			}
			town.Settle(world.Ticks());
			for (int i = 0; i < classes; i++)
			{
				reply.U32(town.soldiers[i]);
			}
			for (int i = 0; i < classes; i++)
			{
				reply.U32(town.injured[i]);
			}
			for (int i = 0; i < classes; i++)
			{
				Recruitment training = town.recruitments.Find(recruitment => recruitment.classId == i);
				reply.U32(training == null ? 0 : training.count).U32(training == null ? 0 : training.ReadyAt(1))
					.U32(training == null ? 0 : training.ReadyAt(training.count));
			}
			return reply.ToArray();
		}

		/// <summary>
		/// TownBarrackRecruitMessage: soldiers of a class, trained by its barracks (types 17-23, class =
		/// type - 16, as the client pairs them), for the iron, lumber and stone of columns 12-14 and the
		/// food of column 10 each, one after another in column 15's seconds less 3 per cent a barracks
		/// level, as the client's recruit slider shows. More of a class in training wait behind them.
		/// No screen of the client asks for soldiers at once (instant): the stand-in refuses it.
		/// </summary>
		byte[] RecruitSoldiers(Player player, ushort x, ushort y, byte classId, byte instant, uint count)
		{
			Town town = world.TownAt(x, y);
			uint now = world.Ticks();
			ushort error = 0;
			Recruitment training = null;
			if (town == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (classId == 0 || classId >= (int)EnumCharacterClassIds.g_TYPE_COUNT)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_RECRUIT_INVALID_SOL_TYPE;
			}
			else if (instant != 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_INSTANT_NOT_ALLOWED;
			}
			else if (count == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_RECRUIT_NO_SOLDIERS;
			}
			else if (town.Level((EnumBuildingIds)(classId + (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_FREE)) == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_RECRUIT_NO_BARRACK;
			}
			else
			{
				town.Settle(now);
				town.SettleResources(now);
				if (Units[classId, 12] * count > town.iron || Units[classId, 13] * count > town.lumber || Units[classId, 14] * count > town.stone)
				{
					error = (ushort)EnumErrorIds.g_ERROR_TOWN_NO_RESOURCES;
				}
				else if (Units[classId, 10] * count > town.FoodLeft())
				{
					error = (ushort)EnumErrorIds.g_ERROR_TOWN_NO_FOOD;
				}
				else
				{
					town.iron -= Units[classId, 12] * count;
					town.lumber -= Units[classId, 13] * count;
					town.stone -= Units[classId, 14] * count;
					uint perSoldier = (uint)Math.Round(Units[classId, 15] * (100 - 3 * town.Level((EnumBuildingIds)(classId + (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_FREE))) / 100.0);
					training = town.recruitments.Find(recruitment => recruitment.classId == classId);
					if (training == null)
					{
						training = new Recruitment { classId = classId, perSoldier = Math.Max(1, perSoldier / world.timeScale), startAt = now };
						town.recruitments.Add(training);
					}
					training.count += count;
				}
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_BARRACK_RECRUIT_RESP, error).U8(classId).Pad(1).U32(error == 0 ? count : 0)
				.U32(training == null ? 0 : training.ReadyAt(1)).U32(training == null ? 0 : training.ReadyAt(training.count)).ToArray();
		}

		/// <summary>HeroListGetMessage: each hero's home, id, state and army.</summary>
		byte[] HeroList(Player player)
		{
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_HERO_LIST_GET_RESP, 0).U8(player.heroes.Count).Pad(1);
			foreach (Hero hero in player.heroes)
			{
				reply.U16(hero.home.x).U16(hero.home.y).U8(hero.id).U8(hero.state).U16(hero.armyId);
			}
			return reply.ToArray();
		}

		/// <summary>HeroDataGetMessage's layout; the powers as the client's CommonUtils.GetHeroPower reckons them from the class's attack and defence.</summary>
		byte[] HeroData(Player player, byte heroId)
		{
			Hero hero = player.heroes.Find(each => each.id == heroId);
			if (hero == null)
			{
				return new ReplyWriter((ushort)EnumMessageIds.MSG_HERO_DATA_GET_RESP, (ushort)EnumErrorIds.g_ERROR_HERO_INVALID_ID).Pad(46).ToArray();
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_HERO_DATA_GET_RESP, 0).U16(hero.home.x).U16(hero.home.y)
				.U16(hero.experience)
				.U16(CommonUtils.GetHeroPower(hero.hitPoints, Units[hero.classId, 1])).U16(CommonUtils.GetHeroPower(hero.hitPoints, Units[hero.classId, 2]))
				// Skills and equipment: none (equipping is not offered by the client).
				.Pad(16)
				.U8(hero.id).U8(hero.classId).U8(hero.level).U8(hero.state).U8(hero.hitPoints).U8(hero.hitPointsMax).U8(0).Pad(1)
				.U16(hero.armyId).Pad(2).ToArray();
		}

		/// <summary>
		/// HeroRecruitMessage: a hero of the class and level the tavern offers, as the client's recruit
		/// dialog checks it: the class's barracks in the town, at most HeroesMax heroes, column 7's gold
		/// times the level, and column 8's food. Hit points 6 + 2 a level, as the tavern shows them; the
		/// hero takes the lowest free id.
		/// </summary>
		byte[] RecruitHero(Player player, ushort x, ushort y, byte classId, byte level)
		{
			Town town = world.TownAt(x, y);
			ushort error = 0;
			Hero hero = null;
			if (town == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (classId == 0 || classId >= (int)EnumCharacterClassIds.g_TYPE_COUNT || level == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_HERO_INVALID_HERO_CLASS;
			}
			else if (town.Level((EnumBuildingIds)(classId + (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_FREE)) == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_HERO_NO_BARRACK;
			}
			else if (player.heroes.Count >= HeroesMax)
			{
				error = (ushort)EnumErrorIds.g_ERROR_HERO_MAX_COUNT;
			}
			else if (Units[classId, 7] * level > player.gold)
			{
				error = (ushort)EnumErrorIds.g_ERROR_PLAYER_NOT_ENOUGH_GOLD;
			}
			else if (Units[classId, 8] > town.FoodLeft())
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_NO_FOOD;
			}
			else
			{
				player.gold -= (uint)(Units[classId, 7] * level);
				hero = new Hero { classId = classId, level = level, home = town, hitPointsMax = (byte)(6 + 2 * level) };
				hero.hitPoints = hero.hitPointsMax;
				while (player.heroes.Exists(each => each.id == hero.id))
				{
					hero.id++;
				}
				player.heroes.Add(hero);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_HERO_RECRUIT_RESP, error).U16(x).U16(y).U8(classId).U8(level)
				.U8(hero == null ? 0 : hero.id).Pad(1).ToArray();
		}

		/// <summary>HeroReleaseMessage: an idle hero at home leaves the player.</summary>
		byte[] ReleaseHero(Player player, byte heroId)
		{
			Hero hero = player.heroes.Find(each => each.id == heroId);
			ushort error = hero == null ? (ushort)EnumErrorIds.g_ERROR_HERO_INVALID_ID
				: hero.armyId != (ushort)EnumGlobalIds.g_PLAYER_ARMY_NONE ? (ushort)EnumErrorIds.g_ERROR_HERO_NOT_IDLE : (ushort)0;
			if (error == 0)
			{
				player.heroes.Remove(hero);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_HERO_RELEASE_RESP, error).ToArray();
		}

		/// <summary>
		/// HeroAwakeMessage: an injured hero is woken by the player's awake spell, for the mana the
		/// client shows (SharedConstantsSpellAttributes' cost times the level), one spell at a time; it
		/// takes AwakeSecondsPerLevel a level. A hero waking is woken at once (instant) for the moonstones
		/// of CommonUtils.CalculateInstaBuildCost of the spell's time left, as the client prices it.
		/// </summary>
		byte[] WakeHero(Player player, byte heroId, byte instant)
		{
			Hero hero = player.heroes.Find(each => each.id == heroId);
			uint now = world.Ticks();
			ushort error = 0;
			if (hero == null)
			{
				error = (ushort)EnumErrorIds.g_ERROR_HERO_INVALID_ID;
			}
			else if (instant == 0)
			{
				uint mana = (uint)new SharedConstantsSpellAttributes().SpellAttributes[(int)EnumSpellIds.g_SPELL_HERO_AWAKE, 1] * hero.level;
				if (hero.state != (byte)EnumHeroStateIds.g_HERO_STATE_INJURED)
				{
					error = (ushort)EnumErrorIds.g_ERROR_HERO_NOT_IDLE;
				}
				else if (player.spell != (byte)EnumSpellIds.g_SPELL_NONE)
				{
					error = (ushort)EnumErrorIds.g_ERROR_PLAYER_ALREADY_CASTING_SPELL;
				}
				else if (mana > world.Mana(player))
				{
					error = (ushort)EnumErrorIds.g_ERROR_PLAYER_NOT_ENOUGH_MANA;
				}
				else
				{
					player.mana = world.Mana(player) - mana;
					player.manaAt = now;
					hero.state = (byte)EnumHeroStateIds.g_HERO_STATE_AWAKING;
					player.spell = (byte)EnumSpellIds.g_SPELL_HERO_AWAKE;
					player.spellTarget = hero.id;
					player.spellReadyAt = now + Math.Max(1, AwakeSecondsPerLevel * hero.level / world.timeScale);
				}
			}
			else
			{
				uint price = CommonUtils.CalculateInstaBuildCost((int)(player.spellReadyAt - now));
				if (hero.state != (byte)EnumHeroStateIds.g_HERO_STATE_AWAKING || player.spellTarget != hero.id)
				{
					error = (ushort)EnumErrorIds.g_ERROR_HERO_NOT_IDLE;
				}
				else if (price > player.virtualMoney)
				{
					error = (ushort)EnumErrorIds.g_ERROR_NO_VIRTUAL_MONEY;
				}
				else
				{
					player.virtualMoney -= price;
					player.spellReadyAt = now;
					SettleSpell(player);
				}
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_HERO_AWAKE_RESP, error).U8(heroId).U8(instant)
				.U32(error == 0 && instant == 0 ? player.spellReadyAt : 0).ToArray();
		}

		/// <summary>Ends the player's awake spell when its time has come: the hero is well again.</summary>
		void SettleSpell(Player player)
		{
			if (player.spell == (byte)EnumSpellIds.g_SPELL_HERO_AWAKE && player.spellReadyAt <= world.Ticks())
			{
				Hero hero = player.heroes.Find(each => each.id == player.spellTarget);
				if (hero != null)
				{
					hero.state = (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL;
					hero.hitPoints = hero.hitPointsMax;
				}
				player.spell = (byte)EnumSpellIds.g_SPELL_NONE;
				player.spellTarget = 0;
				player.spellReadyAt = 0;
			}
		}

		/// <summary>HeroInfoJSONMessage: the name and owner's name of each hero asked for by owner and hero id, in parallel arrays.</summary>
		void HeroInfos(JsonElement root, Dictionary<string, object> reply)
		{
			List<long> owners = Numbers(root, "uids");
			List<long> heroIds = Numbers(root, "hid");
			List<object> foundOwners = new List<object>();
			List<object> foundIds = new List<object>();
			List<object> ownerNames = new List<object>();
			List<object> names = new List<object>();
			for (int i = 0; i < owners.Count && i < heroIds.Count; i++)
			{
				Player owner;
				Hero hero = owners[i] >= 0 && owners[i] <= uint.MaxValue && world.players.TryGetValue((uint)owners[i], out owner)
					? owner.heroes.Find(each => each.id == heroIds[i]) : null;
				if (hero != null)
				{
					foundOwners.Add(owners[i]);
					foundIds.Add(hero.id);
					ownerNames.Add(hero.home.owner.name);
					names.Add(hero.name);
				}
			}
			reply["uids"] = foundOwners;
			reply["hid"] = foundIds;
			reply["oname"] = ownerNames;
			reply["name"] = names;
		}

		/// <summary>HeroInfoSetJSONMessage: names one of the player's heroes.</summary>
		void HeroName(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			Hero hero = player.heroes.Find(each => each.id == Number(root, "hid"));
			string name = Text(root, "name");
			if (hero == null)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_HERO_INVALID_ID;
			}
			else if (string.IsNullOrEmpty(name))
			{
				reply["sta"] = InvalidRequest;
			}
			else
			{
				hero.name = name;
			}
		}
	}
}
