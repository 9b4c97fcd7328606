/*
 * Keeps the client's copy of campaign data sent by the server: the campaign list, the coalition's
 * campaign towns and the current campaign points. A campaign list message replaces the list and at
 * once requests the coalition's campaign status. The status reply then replaces the town list,
 * attaches town info to each town and stores the points. Lookups read these lists by index or by
 * coordinates and return null when nothing matches.
 */
using UnityEngine;
using System;
using System.Collections;
using GameEngineLib;

public class CampaignEngine :GameLogObject{
    
    private ArrayList campaignsList = new ArrayList();
    private ArrayList campaignTowns = new ArrayList() ;
    public uint currentCampaignPoints = 0;

    public ArrayList CampaignsList()
    {
        return campaignsList;
    }
    public ArrayList CampaignTowns()
    {
        return campaignTowns;
    }
    public void RefreshCampaignStatus()
    {
        // Only sends the request. campaignTowns and currentCampaignPoints change later, when a
        // status message reaches HandleCampaignStatusMessage.
        GameEngine.Instance().Server().CampaignCoalitionStatusGet(GameEngine.Instance().PlayerDetails().coalitionId);
    }

    public void HandleCampaignListMessage(CampaignListGetMessage msg)
    {
        LogError("CampaignEngine::HandleCampaignListMessage - Got campaigns: " + msg.count);
        // Clearing first makes the list mirror the latest message instead of accumulating entries
        // across messages.
        campaignsList.Clear();
        foreach (CampaignData campaign in msg.campaignList)
        {
            campaignsList.Add(campaign);
        }
        RefreshCampaignStatus();
    }

    public void HandleCampaignStatusMessage(CampaignCoalitionStatusMessage msg)
    {
        LogError("CampaignEngine::HandleCampaignStatusMessage - Got campaign locations: " + msg.count);
        campaignTowns.Clear();
        // The loop is bounded by msg.count, not by the list's length, so the count must not exceed
        // the number of entries in campaignTownList.
        for (int i=0; i< msg.count; i++)
        {
            CampaignTownData campaignTown = msg.campaignTownList[i];
            // Fetch towninfo from server
            campaignTown.townInfo = GameEngine.Instance().WorldTowns().GetOrFetchTownInfo(campaignTown.townX, campaignTown.townY, campaignTown.userId);
            campaignTown.townInfo.TownNameUpdated += campaignTown.TownUpdated;
            // townIndex equals the town's position in campaignTowns, which is what
            // CampaignTownByIndex expects; for example, the third town in the message gets index
            // 2.
            campaignTown.townIndex = (ushort)i;
            campaignTowns.Add(campaignTown);
        }
        currentCampaignPoints = msg.points;
    }

    // Used for displaying map and any other information about the current campaign.
    // Campaign without a forge would not usually be in the list, but if the campaign
    // has been defeated while this user was live it might still be in the list..
    public CampaignData CurrentCampaign()
    {
        // Only the first entry is treated as the current campaign. With an empty list the caller
        // gets null.
        if (campaignsList.Count > 0)
        {
            return (CampaignData)campaignsList[0];
        }
        return null;
    }

    public CampaignTownData CampaignTownByIndex(int index)
    {
        CampaignTownData campaignTown = null;
        // Negative or too-large indexes return null instead of throwing.
        if (index >= 0 && index < campaignTowns.Count)
        {
            campaignTown = (CampaignTownData)campaignTowns[index];
        }
        return campaignTown;
    }
    // Return campaign town data with given coordinates
    public CampaignTownData CampaignTownByCoordinates(ushort x, ushort y)
    {
        CampaignTownData campaignTown = null;
        // Linear scan where the first town with both coordinates equal wins. With no match, null
        // is returned.
        for (int i = 0; i < campaignTowns.Count; i++)
        {
            CampaignTownData candidate= (CampaignTownData)campaignTowns[i];
            if (x == candidate.townX && y == candidate.townY)
            {
                campaignTown = candidate;
                break;
            }
        }
        return campaignTown;
    }
}
