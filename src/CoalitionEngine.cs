/*
 * Holds the member list of the player's coalition. The list is rebuilt from each member-list
 * message that the game engine raises through coalitionMembersReceivedEvent, which the constructor
 * subscribes to. IsMember and LastLoggedIn scan that list by user id and stop at the first match.
 */
using UnityEngine;
using System.Collections;
using GameEngineLib;

public class CoalitionEngine :GameLogObject{
  
    public struct Member
    {
        public uint id;
        public byte lastLoggedIn;
    }
    private uint coalitionId = 10000;
    private ArrayList coalitionMemebers = null;

    private GameEngine gameEngine;
	// Use this for initialization
	public CoalitionEngine () {
        coalitionMemebers = new ArrayList();
        gameEngine = GameEngine.Instance();
        gameEngine.coalitionMembersReceivedEvent += RefreshMembers;
	}

    //called when the server sends the members of the coalition
    public void RefreshMembers(CoalitionMemberListGetMessage coaMembers)
    {
        LogError("CoalitionEngine::RefreshMembers: " + coaMembers.memberCount);
        ArrayList membersToRefresh = new ArrayList();
        // memberList and days_since_last_login are parallel arrays read at the same index. Both
        // must hold at least memberCount entries.
        for (int i = 0; i < coaMembers.memberCount; i++)
        {
            Member mem = new Member();
            mem.id = coaMembers.memberList[i];
            mem.lastLoggedIn = coaMembers.days_since_last_login[i];
            membersToRefresh.Add(mem);
        }

        //remove old members
        coalitionMemebers.Clear();
        foreach (Member member in membersToRefresh)
        {
            coalitionMemebers.Add(member);
        }
    }
    public bool IsMember(uint user_id)
    {
        bool ret = false;
        foreach (Member member in coalitionMemebers)
        {
            if (user_id == member.id)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    //return 255 if the id is not a member
    public byte LastLoggedIn(uint user_id)
    {
        // Because 255 also marks "not found", a member whose stored value is 255 looks the same as
        // a non-member.
        byte ret = 255;
        foreach (Member member in coalitionMemebers)
        {
            if (user_id == member.id)
            {
                ret = member.lastLoggedIn;
                break;
            }
        }
        return ret;
    }
}
