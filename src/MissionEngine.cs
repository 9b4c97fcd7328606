/*
 * Holds the player's current missions, shared missions grouped by path, and mission progress
 * message headers waiting for their details. RefreshMissions rebuilds the current missions from a
 * server status message, creating one mission object per path through the MissionPath methods.
 * RefreshSharedMissions maps the positions of the shared status array to shared path constants. A
 * progress header stored by AddMissionMessage stays pending until AddMessageDetails gets the
 * report with the same reportDBId; then the header is moved into that path's SharedMissionDetails.
 * Listeners of missionRefreshed are told after each full refresh.
 */
using UnityEngine;
using System.Collections;

public class MissionEngine: GameBaseObject 
{

	public delegate void MissionRefreshEvent();
	public event MissionRefreshEvent missionRefreshed;

	ArrayList currentMissions = new ArrayList();

	/// <summary>
	/// The last status message passed to RefreshMissions. RefreshLocalMissions rebuilds the
	/// missions from it without asking the server again.
	/// </summary>
	PlayerMissionStatusMessage missionMessage;

	private ArrayList sharedMissionList = new ArrayList();
	public PlayerMissionStatusMessage.sharedMissionItem[] sharedMissions;

	public ArrayList missionProgressMessages = new ArrayList();

	/// <summary>
	/// Returns the live list, so callers see it cleared and refilled by later calls to
	/// RefreshMissions.
	/// </summary>
	public ArrayList Missions()
	{
		return currentMissions;
	}

	public ArrayList SharedMissions()
	{
		return sharedMissionList;
	}

	/// <summary>
	/// The claimed mission is matched by path and id. If no current mission matches, nothing
	/// changes.
	/// </summary>
	public void RemoveClaimedMission(PlayerMissionClaimMessage msg)
	{
		MissionBase remover = GetMissionWithId(msg.missionPath, msg.missionId);

		if(remover != null)
		{
			Log("Found claimed mission, removing it");
			currentMissions.Remove(remover);
		}
	}

	private MissionBase GetMissionWithId(ushort path, ushort id)
	{
		MissionBase mission = null;
		foreach(MissionBase _mission in currentMissions)
		{
			if(_mission.mission_id == id && _mission.mission_path == path)
			{
				mission = _mission;
				break;
			}
		}

		return mission;
	}

	public void RefreshMissionsNow()
	{
		if(missionRefreshed != null)
		{
			missionRefreshed();
		}
	}

	/// <summary>
	/// Headers are kept unique by reportDBId, so adding the same report twice leaves only the first
	/// header.
	/// </summary>
	public void AddMissionMessage(InboxMessageData messageHeader)
	{
		bool found = false;
		foreach(InboxMessageData item in missionProgressMessages)
		{
			if(item.reportDBId == messageHeader.reportDBId)
			{
				found = true;
				break;
			}
		}

		if(!found)
		{
			missionProgressMessages.Add(messageHeader);
		}
	}

	public void AddMessageDetails(ReportInfoGetJSONMessage.ReportInfo messageDetails)
	{
		InboxMessageData header = null;

		foreach(InboxMessageData item in missionProgressMessages)
		{
			if(item.reportDBId == messageDetails.reportDBId)
			{
				header = item;
				break;
			}
		}

		// Details whose header was never added are logged and dropped, and no shared mission is
		// created for them.
		if(header != null)
		{
			byte path = messageDetails.missionInfo.missionPath;
			Log("Mission patg: " + messageDetails.missionInfo.missionPath + ", path by index: " + path);
			SharedMissionDetails details = GetSharedMissionByPath(path);
			
			// Create new mission is not found, before adding new ones
			if(details == null)
			{
				details = new SharedMissionDetails();
				sharedMissionList.Add(details);
				details.path = path;
			}

			// The header leaves the pending list before its details are attached, so a second
			// report with the same id will not find it.
			missionProgressMessages.Remove(header);
			header.details = messageDetails;

			details.AddMissionMessageDetail(header);
		}
		else
		{
			LogError("Mission progress message header not found!");
		}
	}

	public void RefreshSharedMissions(PlayerMissionStatusMessage.sharedMissionItem[] sharedMissions_)
	{
		Log("MissionEngine::RefreshSharedMissions");
		// Each array position i is turned into a path. A missing SharedMissionDetails is created,
		// and RefreshDetails is given that path.
		for(int i = 0; i < sharedMissions_.Length; ++i)
		{
			byte path = GetPathByIndex(i);
			SharedMissionDetails details = GetSharedMissionByPath(path);

			if(details == null)
			{
				details = new SharedMissionDetails();
				sharedMissionList.Add(details);
			}

			details.RefreshDetails(sharedMissions_[i], path);
		}

		if(missionRefreshed != null)
		{
			missionRefreshed();
		}
	}

	/// <summary>
	/// Positions 0 to 3 map to SHARED_8 to SHARED_11. Every other position maps to SHARED_12, so
	/// positions 4 and above all refresh the same entry.
	/// </summary>
	private byte GetPathByIndex(int index)
	{
		if(index == 0) return MissionUtil.MISSION_PATH_SHARED_8;
		if(index == 1) return MissionUtil.MISSION_PATH_SHARED_9;
		if(index == 2) return MissionUtil.MISSION_PATH_SHARED_10;
		if(index == 3) return MissionUtil.MISSION_PATH_SHARED_11;
		// 12
		return MissionUtil.MISSION_PATH_SHARED_12;
	}

	public SharedMissionDetails GetSharedMissionByPath(byte path)
	{
		SharedMissionDetails mission = null;
		foreach(SharedMissionDetails _mission in sharedMissionList)
		{
			if(_mission.path == path)
			{
				mission = _mission;
				break;
			}
		}
		
		return mission;
	}

	/// <summary>
	/// Returns the first shared mission whose armyStateId equals army_status, or null if there is
	/// none.
	/// </summary>
	public SharedMissionDetails GetSharedMissionByArmyStatus(byte army_status)
	{
		SharedMissionDetails mission = null;
		foreach(SharedMissionDetails _mission in sharedMissionList)
		{
			if(_mission.armyStateId == army_status)
			{
				mission = _mission;
				break;
			}
		}
		
		return mission;
	}

	public void RefreshLocalMissions()
	{
		// An empty shared list means no status has arrived yet, so the server is asked for one.
		// Otherwise the cached message is reused, but only when IsMyTown is true.
		if(sharedMissionList.Count == 0)
		{
			// Get shared missions for the fist time
			GameEngine.Instance().Server().PlayerMissionStatusGet();
		}
		else if(missionMessage != null && GameEngine.Instance().IsMyTown())
		{
			RefreshMissions(missionMessage);
		}
	}

	public void RefreshMissions(PlayerMissionStatusMessage msg)
	{
		Log("MissionEngine::RefreshMissions");
		missionMessage = msg;

		bool stopVerifying = true;

		currentMissions.Clear();
		// Position i is the path, and the stored value plus one is the mission id on that path. A
		// stored 3 at position 1, for example, builds Mission103.
		for(int i = 0; i < msg.missions.Length; ++i)
		{
			if(GetMissionWithId((ushort)i, (ushort)(msg.missions[i] + 1)) == null)
			{
				Log("MissionEngine::RefreshMissions - Mission " + (msg.missions[i] + 1) + " at path " + i + " not found, adding it");
				// Mission not found, create new one
				switch(i)
				{
				case 0:
					// Consider path 0 to be completed, when mission is user localization mission.
					// Therefore we should prevent other paths to check for changes when this path is not yet complete.
					if(msg.missions[i] < 5)
					{
						stopVerifying = true;
					}
					else
					{
						stopVerifying = false;
					}
					MissionPath0((ushort)(msg.missions[i] + 1));
					break;
				case 1:
					MissionPath1((ushort)(msg.missions[i] + 1));
					break;
				case 2:
					MissionPath2((ushort)(msg.missions[i] + 1));
					break;
				case 3:
					MissionPath3((ushort)(msg.missions[i] + 1));
					break;
				case 4:
					MissionPath4((ushort)(msg.missions[i] + 1));
					break;
				case 5:
					MissionPath5((ushort)(msg.missions[i] + 1));
					break;
				case 6:
					MissionPath6(i, msg);
					break;
				case 7:
					MissionPath7(i, msg);
					break;
				}
			}

			// break from the loos if we cannot update any mission to prevent misscheck.
			if(stopVerifying)
			{
				break;
			}
		}

		// Update mission list UI
		RefreshMissionsNow();
	}

	public bool CanAnyMissionBeClaimed()
	{
		bool canBeClaimed = false;

		foreach(MissionBase item in currentMissions)
		{
			if(item.ReadyToClaim())
			{
				canBeClaimed = true;
				break;
			}
		}

		return canBeClaimed;
	}

	/// <summary>
	/// Counts ready missions in both the current and shared lists. CanAnyMissionBeClaimed checks
	/// only the current list.
	/// </summary>
	public int MissionsToClaim()
	{
		int count = 0;

		foreach(MissionBase item in currentMissions)
		{
			if(item.ReadyToClaim())
			{
				++count;
			}
		}

		foreach(SharedMissionDetails item in sharedMissionList)
		{
			if(item.ReadyToClaim())
			{
				++count;
			}
		}
		
		return count;
	}

	#region Mission paths
	// Mission path 0 are user location dependent missions for the end-game
	private void MissionPath0(ushort missionId)
	{
		Log("MissionEngine::MissionPath0");
		MissionBase newField = null;
		// Ids 1 to 11 are known. Any other id only logs a warning, and nothing is added for this
		// path.
		switch(missionId)
		{
		case 1:
			newField = new Mission001();
			break;
		case 2:
			newField = new Mission002();
			break;
		case 3:
			newField = new Mission003();
			break;
		case 4:
			newField = new Mission004();
			break;
		case 5:
			newField = new Mission005();
			break;
		case 6:
			newField = new Mission006();
			break;
		case 7:
			newField = new Mission007();
			break;
		case 8:
			newField = new Mission008();
			break;
		case 9:
			newField = new BuildMarketMission();
			break;
		case 10:
			newField = new BuildCoalitionHouse();
			break;
		case 11:
			newField = new JoinCoalitionMission();
			break;
		default:
			LogWarning("MissionEngine::MissionPath0 - Mission not found, mission id: " + missionId);
			break;
		}
		// A mission is listed only if CanComplete returns true for it. Otherwise the path shows
		// nothing until the next refresh.
		if(newField != null && newField.CanComplete())
		{
			currentMissions.Add(newField);
		}
	}

	// Mission path 1 are general town development missions
	private void MissionPath1(ushort missionId)
	{
		Log("MissionEngine::MissionPath1");
		MissionBase newField = null;
		switch(missionId)
		{
		case 1:
			newField = new Mission101();
			break;
		case 2:
			newField = new Mission102();
			break;
		case 3:
			newField = new Mission103();
			break;
		default:
			LogWarning("MissionEngine::MissionPath1 - Mission not found - " + missionId);
			break;
		}

		if(newField != null && newField.CanComplete())
		{
			currentMissions.Add(newField);
		}
	}

	// Mission path 2 are general PvP missions
	private void MissionPath2(ushort missionId)
	{
		Log("MissionEngine::MissionPath2");
		MissionBase newField = null;
		switch(missionId)
		{
		case 1:
			newField = new Mission201();
			break;
		case 2:
			newField = new Mission202();
			break;
		default:
			LogWarning("MissionEngine::MissionPath2 - Mission not found - " + missionId);
			break;
		}
		
		if(newField != null && newField.CanComplete())
		{
			currentMissions.Add(newField);
		}
	}

	// Mission path 3 are msg based game demo missions displayed when the messages are refreshed in the message panel
	private void MissionPath3(ushort missionId)
	{
		Log("MissionEngine::MissionPath3");
		MissionBase newField = null;
		switch(missionId)
		{
		case 1:
			newField = new ToggleEvadeMission();
			break;
		case 2:
			newField = new ScoutNPCMission();
			break;
		case 3:
			newField = new RaidNPCMission();
			break;
		case 4:
			newField = new ScoutPlayerMission();
			break;
		default:
			LogWarning("MissionEngine::MissionPath3 - Mission not found - " + missionId);
			break;
		}
		
		if(newField != null && newField.CanComplete())
		{
			currentMissions.Add(newField);
		}
	}


	// Mission path 4 are demo missions displayed in the beginning of the game
	private void MissionPath4(ushort missionId)
	{
		Log("MissionEngine::MissionPath4");
		MissionBase newField = null;
		switch(missionId)
		{
		case 1:
			newField = new IntroToMissions();
			break;
		case 2:
			newField = new RecruitSwordmenMission();
			break;
		default:
			LogWarning("MissionEngine::MissionPath4 - Mission not found - " + missionId);
			break;
		}

		if(newField != null && newField.CanComplete())
		{
			currentMissions.Add(newField);
		}
	}

	// Mission path 5 are demo missions displayed in the miliatry scren
	private void MissionPath5(ushort missionId)
	{
		Log("MissionEngine::MissionPath5");
		MissionBase newField = null;
		switch(missionId)
		{
		case 1:
			newField = new CustomizeCasterMission();
			break;
		default:
			LogWarning("MissionEngine::MissionPath5 - Mission not found - " + missionId);
			break;
		}
		
		if(newField != null && newField.CanComplete())
		{
			currentMissions.Add(newField);
		}
	}

	// Reserved id
	private void MissionPath6(int i, PlayerMissionStatusMessage msg)
	{
	}

	// Reserved id
	private void MissionPath7(int i, PlayerMissionStatusMessage msg)
	{
	}
	#endregion
}
