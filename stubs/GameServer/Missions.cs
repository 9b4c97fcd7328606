// Stand-in for the game's game server (not rebuilt): the players' missions. Each path's current mission
// and the shared missions, answered as the client's PlayerMissionStatusMessage reads them; claiming a
// tutorial mission done; accepting and claiming a shared mission, and the heroes sent on one.
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		/// <summary>PlayerMissionStatusMessage's layout: each path's current mission, then the shared missions, 20 bytes each.</summary>
		byte[] MissionStatus(Player player)
		{
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_MISSION_STATUS_GET_RESP, 0);
			foreach (byte mission in player.missions)
			{
				reply.U8(mission);
			}
			reply.U8(player.sharedMissions.Count).Pad(1);
			foreach (SharedMission mission in player.sharedMissions)
			{
				// The player's share of the progress is all of it: a mission is the player's own.
				reply.U32(mission.expiresAt).U16(mission.x).U16(mission.y).U16(mission.difficulty).U16(mission.rewardAmount)
					.U8(mission.type).U8(mission.level).U8(mission.duration).U8(mission.progress).U8(mission.progress).U8(mission.rewardType).Pad(2);
			}
			return reply.ToArray();
		}

		/// <summary>
		/// PlayerMissionClaimMessage: on a tutorial path, the path's current mission (its id one more than the
		/// path's place), once done, gives its reward (SharedConstantsMissionRewards) and the path goes on to
		/// the next. On a shared path, accepting a mission starts its hours; claiming a completed one gives its
		/// reward to the capital (up to its storage) or the player, and a new mission takes its path.
		/// </summary>
		byte[] ClaimMission(Player player, byte path, byte id, bool accept)
		{
			SharedMission mission = player.sharedMissions.Find(each => each.path == path);
			uint now = world.Ticks();
			ushort error = 0;
			if (path < (int)EnumMissions.g_MISSION_PATH_MAX)
			{
				if (id != player.missions[path] + 1)
				{
					error = (ushort)EnumErrorIds.g_ERROR_PLAYER_INVALID_MISSION;
				}
				else if (!TutorialDone(player, path, id))
				{
					error = (ushort)EnumErrorIds.g_ERROR_PLAYER_MISSION_CLAIM_FAILED;
				}
				else
				{
					ushort[,] rewards = new SharedConstantsMissionRewards().MissionRewards;
					for (int row = 0; row < rewards.GetLength(0); row++)
					{
						if (rewards[row, 0] == path && rewards[row, 1] == id)
						{
							Reward(player, EnumMissonsRewards.g_MISSION_REWARD_GOLD, rewards[row, 2]);
							Reward(player, EnumMissonsRewards.g_MISSION_REWARD_IRON, rewards[row, 3]);
							Reward(player, EnumMissonsRewards.g_MISSION_REWARD_LUMBER, rewards[row, 4]);
							Reward(player, EnumMissonsRewards.g_MISSION_REWARD_STONE, rewards[row, 5]);
							Reward(player, EnumMissonsRewards.g_MISSION_REWARD_VMONEY, rewards[row, 6] == 1 ? rewards[row, 7] : 0u);
						}
					}
					player.missions[path]++;
				}
			}
			else if (mission == null)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_MISSION;
			}
			else if (accept)
			{
				if (mission.expiresAt != uint.MaxValue)
				{
					error = (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_MISSION;
				}
				else
				{
					// Not divided by the time scale: the client weighs its heroes' unscaled travel time against it.
					mission.expiresAt = now + mission.duration * 3600u;
				}
			}
			else if (mission.progress < 100)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_MISSION;
			}
			else
			{
				Reward(player, (EnumMissonsRewards)mission.rewardType, mission.rewardAmount);
				player.sharedMissions[player.sharedMissions.IndexOf(mission)] = world.NewSharedMission(player, path, mission.type);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_MISSION_CLAIM_RESP, error).U8(path).U8(id).ToArray();
		}

		/// <summary>
		/// Whether the player has done a tutorial mission, by what its client class (MissionEngine's, by path
		/// and id) checks: a name of its own, buildings built (in any of the player's towns), a hero, an offer on
		/// the market, a coalition, the capital's defence limit, reports in the inbox, a shared mission
		/// accepted, swordmen, a customised caster.
		/// </summary>
		bool TutorialDone(Player player, byte path, byte id)
		{
			switch (path * 100 + id)
			{
				case 1: return !player.name.Contains("NewPlayer");
				case 2: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE);
				case 3: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_FOOD);
				case 4: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_LUMBER) && Built(player, EnumBuildingIds.g_TOWN_BUILDING_IRON) && Built(player, EnumBuildingIds.g_TOWN_BUILDING_STONE);
				case 5: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE);
				case 6: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_BARRACKS);
				case 7: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_SWORDMAN);
				case 8: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_TAVERN) && player.heroes.Count > 0;
				case 9: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE) && world.offers.Exists(offer => offer.seller == player);
				case 10: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_COALITION_HOUSE);
				case 11: return player.coalitionId != (ushort)EnumGlobalIds.g_ALLIANCE_NONE;
				case 101: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_FOOD, 1, 4);
				case 102: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_LUMBER, 3) && Built(player, EnumBuildingIds.g_TOWN_BUILDING_IRON, 3) && Built(player, EnumBuildingIds.g_TOWN_BUILDING_STONE, 3);
				case 103: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE, 5);
				case 201: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_STASH);
				case 202: return Built(player, EnumBuildingIds.g_TOWN_BUILDING_WALLS);
				case 301: return player.capital.defenceLimit == 100;
				case 302: return player.reports.Exists(report => report.type == (byte)EnumReportTypes.g_REPORT_TOWN_SCOUT && report.to.id >= 1000 && report.to.id <= 9999);
				case 303: return player.reports.Exists(report => report.type == (byte)EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK);
				case 304: return player.reports.Exists(report => report.type == (byte)EnumReportTypes.g_REPORT_TOWN_SCOUT && report.from.id > 9999);
				case 401: return player.sharedMissions.Exists(shared => shared.expiresAt != uint.MaxValue);
				case 402: return Soldiers(player, (int)EnumPersonClasses.e_spademan) >= 2;
				case 501: return player.mod != string.Empty;
				default: return false;
			}
		}

		/// <summary>Whether the player's towns hold count buildings of the type at level or above.</summary>
		static bool Built(Player player, EnumBuildingIds type, int level = 1, int count = 1)
		{
			return player.towns.Sum(town => town.buildings.Count(building => building.type == (byte)type && building.level >= level)) >= count;
		}

		/// <summary>A class's soldiers of the player: idle and injured in its towns, in training, and on their way.</summary>
		uint Soldiers(Player player, int classId)
		{
			return (uint)(player.towns.Sum(town => town.soldiers[classId] + town.injured[classId] + town.recruitments.Where(each => each.classId == classId).Sum(each => each.count))
				+ world.armies.Where(army => army.owner == player).Sum(army => army.soldiers[classId]));
		}

		void Reward(Player player, EnumMissonsRewards type, uint amount)
		{
			Town capital = player.capital;
			capital.SettleResources(world.Ticks());
			bool all = type == EnumMissonsRewards.g_MISSION_REWARD_ALL_RESOURCES;
			if (type == EnumMissonsRewards.g_MISSION_REWARD_GOLD)
			{
				player.gold += amount;
			}
			else if (type == EnumMissonsRewards.g_MISSION_REWARD_VMONEY)
			{
				player.virtualMoney += amount;
			}
			if (all || type == EnumMissonsRewards.g_MISSION_REWARD_LUMBER)
			{
				capital.lumber = Math.Min(capital.lumber + amount, capital.StorageMax());
			}
			if (all || type == EnumMissonsRewards.g_MISSION_REWARD_IRON)
			{
				capital.iron = Math.Min(capital.iron + amount, capital.StorageMax());
			}
			if (all || type == EnumMissonsRewards.g_MISSION_REWARD_STONE)
			{
				capital.stone = Math.Min(capital.stone + amount, capital.StorageMax());
			}
		}

		/// <summary>The shared mission that heroes sent in an army's mode (one a shared path from g_ARMY_STATE_MISSION_1) go on.</summary>
		static SharedMission MissionOf(Player player, byte mode)
		{
			return player.sharedMissions.Find(mission => mission.path == mode - (int)EnumArmyStateIds.g_ARMY_STATE_MISSION_1 + (int)EnumMissions.g_MISSION_PATH_SHARED_1);
		}

		/// <summary>
		/// Heroes at their mission's spot, while it runs: each of their levels takes it a share of its
		/// difficulty further (chosen), each hero gains the mission's level in experience, a mission report
		/// tells the player, and they turn home.
		/// </summary>
		void OnMission(Army army)
		{
			SharedMission mission = MissionOf(army.owner, army.mode);
			byte before = mission?.progress ?? 0;
			if (mission != null && army.arrivesAt <= mission.expiresAt)
			{
				mission.progress = (byte)Math.Min(100, mission.progress + 100 * army.heroes.Sum(hero => hero.level) / Math.Max(1, (int)mission.difficulty));
				army.heroes.ForEach(hero => hero.experience += mission.level);
			}
			Report report = world.NewReport(army.owner, EnumReportTypes.g_REPORT_MISSION, army.owner, army.owner);
			report.time = army.arrivesAt;
			report.details["x"] = army.destinationX;
			report.details["y"] = army.destinationY;
			report.details["mpa"] = mission?.path ?? 0;
			report.details["pro"] = before;
			report.details["prn"] = mission?.progress ?? 0;
			report.details["auids"] = new List<object> { army.owner.id };
			report.details["her"] = army.heroes.ConvertAll(hero => (object)new Dictionary<string, object> { { "hid", hero.id }, { "exp", mission?.level ?? 0 } });
			Push(army.owner, report);
			TurnHome(army, (byte)EnumArmyStateIds.g_ARMY_STATE_MISSION_RETURN);
		}
	}
}
