// Stand-in for the game's game server (not rebuilt): the players' missions. Each path's current mission
// and the shared missions, answered as the client's PlayerMissionStatusMessage reads them; accepting and
// claiming a shared mission, and the heroes sent on one.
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
		/// PlayerMissionClaimMessage on a shared path: accepting a mission starts its hours; claiming a completed one gives its reward to the capital (up to its storage) or
		/// the player, and a new mission takes its path.
		/// </summary>
		byte[] ClaimMission(Player player, byte path, bool accept)
		{
			SharedMission mission = player.sharedMissions.Find(each => each.path == path);
			uint now = world.Ticks();
			ushort error = 0;
			if (mission == null)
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
			return new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_MISSION_CLAIM_RESP, error).U8(path).U8(0).ToArray();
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
