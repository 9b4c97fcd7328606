// Stand-in for the game's game server (not rebuilt): the battle an attack or a raid fights on its
// arrival, and its report to both sides, laid out as the client's ReportInfoGetJSONMessage reads a
// battle report (the fighting groups, their blob, the strikes the replay plays, the loot).
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		/// <summary>One fighting group of a battle report: a hero with the soldiers of its class, or soldiers without a hero.</summary>
		class Fighter
		{
			public Player owner;
			/// <summary>Where its soldiers stand: an army's or the town's.</summary>
			public uint[] source;
			public Hero hero;
			public int classId;
			public uint before;
			public uint after;
			public bool attacker;
			public uint strength;
			public byte hitPointsBefore;
			public ushort experience;
		}

		/// <summary>The groups of one side's troops: per class, its first hero with the soldiers, any other hero alone, or the soldiers alone.</summary>
		static IEnumerable<Fighter> Fighters(Player owner, uint[] soldiers, List<Hero> heroes, bool attacker)
		{
			int column = attacker ? 1 : 2;
			for (int classId = 0; classId < soldiers.Length; classId++)
			{
				List<Hero> ofClass = heroes.FindAll(hero => hero.classId == classId);
				if (ofClass.Count == 0 && soldiers[classId] > 0)
				{
					ofClass.Add(null);
				}
				for (int i = 0; i < ofClass.Count; i++)
				{
					uint count = i == 0 ? soldiers[classId] : 0;
					Hero hero = ofClass[i];
					yield return new Fighter { owner = owner, source = soldiers, hero = hero, classId = classId, before = count, attacker = attacker,
						strength = Power(ClassOnly(classId, count), hero == null ? new Hero[0] : new[] { hero }, column),
						hitPointsBefore = hero?.hitPoints ?? 0 };
				}
			}
		}

		static uint[] ClassOnly(int classId, uint count)
		{
			uint[] soldiers = new uint[(int)EnumCharacterClassIds.g_TYPE_COUNT];
			soldiers[classId] = count;
			return soldiers;
		}

		/// <summary>
		/// An attack or a raid on its arrival, decided by the plainest rule the client's tables allow
		/// (chosen): the side with the greater Power (the attackers by column 1; the town's idle soldiers,
		/// its heroes at home and the reinforcements standing there by column 2) wins, the defender on a
		/// tie. The loser's soldiers all fall and its heroes are left in a coma (injured, no hit points);
		/// the winner loses of each class the share that the loser's power is of its own, rounded down,
		/// and its heroes share the fallen enemy soldiers as experience. A won raid carries off, up to what
		/// its heroes (column 6) and soldiers (column 9) carry, a third of that of each of iron, lumber and
		/// stone above the town's stash. The attacker's survivors turn home; the attacker and each player on
		/// the defending side get the battle report.
		/// </summary>
		void Battle(Army army, Town target)
		{
			bool raid = army.mode == (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID;
			uint at = army.arrivesAt;
			target.Settle(at);
			List<Hero> homeHeroes = target.owner.heroes.FindAll(hero => hero.home == target && hero.armyId == NoArmy
				&& hero.state == (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL);
			List<Army> helpers = world.armies.FindAll(each => each.state == (byte)EnumArmyStateIds.g_ARMY_STATE_IDLE
				&& each.destinationX == target.x && each.destinationY == target.y);
			List<Fighter> attackers = Fighters(army.owner, army.soldiers, army.heroes, true).ToList();
			List<Fighter> defenders = Fighters(target.owner, target.soldiers, homeHeroes, false)
				.Concat(helpers.SelectMany(helper => Fighters(helper.owner, helper.soldiers, helper.heroes, false))).ToList();
			uint attack = Power(army.soldiers, army.heroes, 1);
			uint defence = Power(target.soldiers, homeHeroes, 2) + (uint)helpers.Sum(helper => Power(helper.soldiers, helper.heroes, 2));
			bool won = attack > defence;
			double share = Math.Min(won ? attack : defence, won ? defence : attack) / (double)Math.Max(Math.Max(attack, defence), 1);

			uint fallen = 0;
			uint fallenAttackers = 0;
			foreach (Fighter fighter in attackers.Concat(defenders))
			{
				bool winner = fighter.attacker == won;
				fighter.after = winner ? fighter.before - (uint)Math.Floor(fighter.before * share) : 0;
				fallen += fighter.before - fighter.after;
				fallenAttackers += fighter.attacker ? fighter.before - fighter.after : 0;
				if (fighter.hero != null && !winner)
				{
					fighter.hero.state = (byte)EnumHeroStateIds.g_HERO_STATE_INJURED;
					fighter.hero.hitPoints = 0;
				}
			}
			foreach (Fighter fighter in attackers.Concat(defenders))
			{
				fighter.source[fighter.classId] = 0;
			}
			foreach (Fighter fighter in attackers.Concat(defenders))
			{
				fighter.source[fighter.classId] += fighter.after;
			}
			List<Fighter> winners = won ? attackers : defenders;
			List<Fighter> winnersHeroes = winners.FindAll(fighter => fighter.hero != null);
			foreach (Fighter fighter in winnersHeroes)
			{
				fighter.experience = (ushort)((won ? fallen - fallenAttackers : fallenAttackers) / winnersHeroes.Count);
				fighter.hero.experience += fighter.experience;
			}
			if (raid && won)
			{
				Loot(army, target, at);
			}
			// The rankings' counts (chosen): the attacker's loot and the defenders it felled, the town owner's the attackers it felled.
			army.owner.loot += army.gold + army.iron + army.lumber + army.stone;
			army.owner.kills += fallen - fallenAttackers;
			target.owner.kills += fallenAttackers;
			helpers.FindAll(helper => helper.heroes.Count == 0 && helper.soldiers.All(count => count == 0)).ForEach(helper => world.armies.Remove(helper));

			List<Player> defending = new[] { target.owner }.Concat(helpers.Select(helper => helper.owner)).Distinct().ToList();
			foreach (Player inbox in new[] { army.owner }.Concat(defending).Where(player => player.id > (uint)EnumGlobalIds.g_NPC_UID_LAST).Distinct())
			{
				EnumReportTypes type = inbox == army.owner ? (raid ? EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK : EnumReportTypes.g_REPORT_BATTLE_ATTACK)
					: (raid ? EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND : EnumReportTypes.g_REPORT_BATTLE_DEFEND);
				Report report = world.NewReport(inbox, type, army.owner, target.owner);
				report.time = at;
				BattleDetails(report, army, target, defending, attackers.Concat(defenders).ToList(), won);
				Push(inbox, report);
			}
			if (army.heroes.Count == 0 && army.soldiers.All(count => count == 0))
			{
				world.armies.Remove(army);
			}
			else
			{
				TurnHome(army, (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING);
			}
		}

		/// <summary>A won raid's loot: a third of what the army carries of each of iron, lumber and stone, above the town's stash.</summary>
		static void Loot(Army army, Town target, uint at)
		{
			long carry = army.heroes.Sum(hero => (long)Units[hero.classId, 6]);
			for (int classId = 0; classId < army.soldiers.Length; classId++)
			{
				carry += army.soldiers[classId] * Units[classId, (int)GameDefinesUnitAttributes.g_UNIT_ATTRIBUTES_CARRY_CAPACITY];
			}
			target.SettleResources(at);
			double stash = target.StashCapacity();
			uint Take(ref double stored)
			{
				uint taken = (uint)Math.Max(0, Math.Min(carry / 3, stored - stash));
				stored -= taken;
				return taken;
			}
			army.iron = Take(ref target.iron);
			army.lumber = Take(ref target.lumber);
			army.stone = Take(ref target.stone);
		}

		/// <summary>The battle report's keys: both sides, the result, the groups (and their blob, as the client reads the sides from it), one turn of strikes for the replay, the loot.</summary>
		static void BattleDetails(Report report, Army army, Town target, List<Player> defending, List<Fighter> fighters, bool won)
		{
			report.details["duids"] = defending.ConvertAll(player => (object)player.id);
			report.details["dname"] = defending.ConvertAll(player => (object)player.name);
			report.details["auids"] = new List<object> { army.owner.id };
			report.details["aname"] = new List<object> { army.owner.name };
			report.details["win"] = won ? (int)EnumBattleSides.g_SIDE_OFFENCE : (int)EnumBattleSides.g_SIDE_DEFENCE;
			report.details["x"] = target.x;
			report.details["y"] = target.y;
			report.details["tname"] = target.name;
			report.details["tim"] = report.time;
			List<byte> groups = new List<byte>();
			List<object> her = new List<object>();
			foreach (Fighter fighter in fighters)
			{
				sbyte hitPointsChange = (sbyte)(fighter.hero == null || fighter.hitPointsBefore == 0 ? 0 : (fighter.hero.hitPoints - fighter.hitPointsBefore) * 100 / fighter.hitPointsBefore);
				her.Add(new Dictionary<string, object>
				{
					{ "uid", fighter.owner.id }, { "hid", fighter.hero?.id ?? GameEngine.HERO_CARRIER_EMPTY }, { "hc", fighter.classId },
					{ "hname", fighter.hero?.name ?? string.Empty }, { "exp", fighter.experience }, { "hp", hitPointsChange },
					{ "sob", fighter.before }, { "sol", fighter.after }, { "sin", 0 }, { "bs", fighter.strength }
				});
				groups.AddRange(BitConverter.GetBytes(fighter.before));
				groups.AddRange(BitConverter.GetBytes(fighter.after));
				groups.AddRange(BitConverter.GetBytes(0u));
				groups.AddRange(BitConverter.GetBytes(fighter.strength));
				groups.AddRange(BitConverter.GetBytes(fighter.experience));
				groups.Add((byte)(fighter.attacker ? 1 : 0));
				groups.Add((byte)fighter.classId);
				groups.Add(0);
				groups.Add(fighter.hitPointsBefore);
				groups.Add(fighter.hero?.level ?? 0);
				groups.Add((byte)hitPointsChange);
			}
			report.details["her"] = her;
			report.details["hb"] = Convert.ToBase64String(groups.ToArray());
			// The replay's one turn: the winners' first group strikes each losing group, and the losers' first group each winning one, for what it lost.
			List<byte> strikes = new List<byte>();
			foreach (Fighter struck in fighters.Where(fighter => fighter.before > fighter.after || fighter.hero != null))
			{
				int striker = fighters.FindIndex(fighter => fighter.attacker != struck.attacker);
				if (striker >= 0)
				{
					strikes.Add(1);
					strikes.Add((byte)striker);
					strikes.Add((byte)fighters.IndexOf(struck));
					strikes.Add(struck.hero?.hitPoints ?? 0);
					strikes.AddRange(BitConverter.GetBytes((int)(struck.before - struck.after)));
				}
			}
			report.details["bd"] = Convert.ToBase64String(strikes.ToArray());
			report.details["log"] = new List<object> { army.gold };
			report.details["loi"] = new List<object> { army.iron };
			report.details["lol"] = new List<object> { army.lumber };
			report.details["los"] = new List<object> { army.stone };
		}
	}
}
