// Stand-in for the game's game server (not rebuilt): the campaign. One campaign runs (chosen, as nothing
// in the client names one): a coalition gathers its points in its members' campaign towns, each a town of
// theirs other than the capital (as the client's TownDetails.IsCampaignTown has it), standing with a forge,
// where levels are claimed for resources.
using System;
using System.Linq;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		/// <summary>The campaign's id, and what a level costs of each of lumber, stone and iron and what a town may give at most (chosen: five levels a town).</summary>
		const uint CampaignId = 1;
		const uint CampaignPointCost = 100;
		const uint CampaignValuePerTown = 500;

		/// <summary>The forge a player's further towns stand with, at the level the client lets points be claimed at (ForgeBaseDialogScript), in the first slot the client keeps reserved (chosen).</summary>
		public const byte ForgeLevel = 2;
		public const byte ForgeSlot = (byte)EnumFixedBuildingSlots.g_SLOT_RESERVED1;

		/// <summary>CampaignListGetMessage's layout: the one campaign, a statue of power won by points, its points bought with resources, claimed where a forge stands.</summary>
		byte[] CampaignList()
		{
			return new ReplyWriter((ushort)EnumMessageIds.MSG_CAMPAIGN_LIST_GET_RESP, 0).Pad(1).U8(1)
				.U32(CampaignId).U32(0).U32(uint.MaxValue)
				.U32((int)EnumCampaignType.g_CAMPAIGN_TYPE_STATUE_OF_POWER).U32((int)EnumCampaignVictoryType.g_CAMPAIGN_VICTORY_POINTS).U32(0)
				.U32((int)EnumCampaignPointsType.g_CAMPAIGN_POINTS_RESOURCES_EACH).U32(CampaignPointCost).U32(CampaignValuePerTown).U32(0).Pad(8)
				.U8((int)EnumCampaignSetting.g_CAMPAIGN_SETT_ALLOW_NEVER).U8((int)EnumCampaignSetting.g_CAMPAIGN_SETT_ALLOW_IF_FORGE)
				.U8((int)EnumCampaignSetting.g_CAMPAIGN_SETT_ALLOW_NEVER).U8(0).ToArray();
		}

		/// <summary>
		/// CampaignCoalitionStatusMessage's layout: the coalition's points (its members' towns' claimed points)
		/// and its members' campaign towns, each with the levels its stores could claim now, those claimed, their
		/// points, the share of the next level its lowest store holds, and its forge's level. No coalition has none.
		/// </summary>
		byte[] CampaignStatus(ushort coalitionId)
		{
			Coalition coalition = CoalitionById(coalitionId);
			Town[] towns = coalition == null ? new Town[0] : coalition.members.SelectMany(member => member.towns).Where(town => CampaignTown(town)).ToArray();
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_CAMPAIGN_ALLIANCE_STATUS_RESP, 0).U16(coalitionId).U32(CampaignId)
				.U32(towns.Sum(town => town.campaignPoints)).Pad(2).U16(towns.Length);
			uint now = world.Ticks();
			foreach (Town town in towns)
			{
				town.SettleResources(now);
				reply.U32(town.owner.id).U16(town.x).U16(town.y).U8((int)ClaimableLevels(town)).U8(town.campaignLevels).U8((int)town.campaignPoints)
					.U8((int)(100 * (LowestStore(town) % CampaignPointCost) / CampaignPointCost)).U8(town.At(ForgeSlot).level).Pad(3);
			}
			return reply.ToArray();
		}

		/// <summary>
		/// TownCampaignPointsClaimMessage: a member of a coalition claims in a campaign town of theirs as many levels
		/// as its stores pay (a level's cost of each of lumber, stone and iron a level), up to what the town may
		/// give; claiming n levels at once gives n times n points.
		/// </summary>
		byte[] ClaimCampaignPoints(Player player, ushort x, ushort y)
		{
			Town town = world.TownAt(x, y);
			ushort error = 0;
			town?.SettleResources(world.Ticks());
			if (town == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (!CampaignTown(town) || town.At(ForgeSlot).level != ForgeLevel || CoalitionById(player.coalitionId) == null)
			{
				error = (ushort)EnumErrorIds.g_ERROR_CAMPAIGN_CLAIM_NOT_ALLOWED;
			}
			else if (town.campaignLevels >= CampaignValuePerTown / CampaignPointCost)
			{
				error = (ushort)EnumErrorIds.g_ERROR_CAMPAIGN_MAX_CLAIMS_ALREADY;
			}
			else if (ClaimableLevels(town) == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_CAMPAIGN_NOT_ENOUGH_RESOURCES;
			}
			else
			{
				uint levels = ClaimableLevels(town);
				town.lumber -= levels * CampaignPointCost;
				town.stone -= levels * CampaignPointCost;
				town.iron -= levels * CampaignPointCost;
				town.campaignLevels += (byte)levels;
				town.campaignPoints += levels * levels;
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_CAMPAIGN_POINTS_CLAIM_RESP, error).ToArray();
		}

		static bool CampaignTown(Town town)
		{
			return town != town.owner.capital && town.At(ForgeSlot)?.type == (byte)EnumBuildingIds.g_TOWN_BUILDING_CAMPAIGN_FORGE;
		}

		/// <summary>The levels a campaign town's lowest store pays for, up to those it has left to give.</summary>
		static uint ClaimableLevels(Town town)
		{
			return Math.Min(LowestStore(town) / CampaignPointCost, CampaignValuePerTown / CampaignPointCost - town.campaignLevels);
		}

		static uint LowestStore(Town town)
		{
			return (uint)Math.Min(town.lumber, Math.Min(town.stone, town.iron));
		}
	}
}
