/*
 * Holds the client-side state of one shared mission: fields copied from a server status item, plus
 * the inbox report messages gathered for it. RefreshDetails fills the fields and derives the army
 * ids that SendHeroesToMission passes to HeroEngine. The stored reports feed the experience totals
 * and LatestEvents. AcceptMission and ClaimMission send a claim request to the server, and
 * claiming also drops the stored reports.
 */
using System;
using System.Collections;
using UnityEngine;
public class SharedMissionDetails : GameLogObject
{
	/// <summary>
	/// Inbox reports for this mission, each an InboxMessageData; AddMissionMessageDetail keeps
	/// reportDBId unique and ClaimMission empties the list.
	/// </summary>
	public ArrayList missionMessages = new ArrayList();

	public uint timeOfExpire;

	public ushort x;

	public ushort y;

	public ushort rewardAmount;

	public byte rewardType;

	public byte type;

	public byte level;

	public byte duration;

	public byte progress;

	public byte contribution;

	public byte path;

	public ushort difficulty;

	public byte armyActionId;

	public byte armyStateId;

	public string missionTarget;

	private GameEngine gameEngine;

	private HeroEngine heroEngine;

	private MissionEngine missionEngine;

	private CompareEvents eventSort;

	/// <summary>
	/// Looks up the engine singleton and its HeroEngine and MissionEngine components once, so those
	/// components must already sit on the GameEngine object when a details object is built.
	/// </summary>
	public SharedMissionDetails()
	{
		gameEngine = GameEngine.Instance();
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		missionEngine = gameEngine.GetComponent<MissionEngine>();
		eventSort = new CompareEvents();
	}

	public ArrayList MissionProgressMessages()
	{
		return missionMessages;
	}

	/// <summary>
	/// Copies each field from the server item, except path, which comes from the missionPath
	/// argument. DefineEnumIds runs after path is set because it reads path; until this has run,
	/// armyActionId stays 0.
	/// </summary>
	public void RefreshDetails(PlayerMissionStatusMessage.sharedMissionItem newDetails, byte missionPath)
	{
		timeOfExpire = newDetails.timeOfExpire;
		x = newDetails.x;
		y = newDetails.y;
		rewardAmount = newDetails.rewardAmount;
		rewardType = newDetails.rewardType;
		type = newDetails.type;
		level = newDetails.level;
		duration = newDetails.duration;
		progress = newDetails.progress;
		contribution = newDetails.contribution;
		path = missionPath;
		difficulty = newDetails.difficulty;
		missionTarget = Language.Get("%%SHARED_TITLE_" + type, "Missions");
		DefineEnumIds();
		LogError("SharedMissionDetails::RefreshDetails - missionTarget: " + missionTarget + ", x: " + x + ", y: " + y + ", state: " + armyStateId);
	}

	/// <summary>
	/// Sums the hero's experienceGain over every matching entry in every report, e.g. gains 10 and
	/// 25 in two reports give 35; no match gives 0.
	/// </summary>
	public uint GetHeroExperience(byte heroId)
	{
		uint num = 0u;
		foreach (InboxMessageData missionMessage in missionMessages)
		{
			int num2 = missionMessage.details.missionInfo.heroReports.Length;
			for (int i = 0; i < num2; i++)
			{
				if (heroId == missionMessage.details.missionInfo.heroReports[i].heroId)
				{
					num += missionMessage.details.missionInfo.heroReports[i].experienceGain;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Returns the gain from the newest report naming the hero, judged by message time. The test is
	/// strict, so on equal times the earlier list entry wins, and a report with time 0 is never
	/// picked. Example: times 5 (gain 10) and 9 (gain 4) give 4.
	/// </summary>
	public uint GetLatestHeroExperience(byte heroId)
	{
		uint num = 0u;
		uint num2 = 0u;
		foreach (InboxMessageData missionMessage in missionMessages)
		{
			int num3 = missionMessage.details.missionInfo.heroReports.Length;
			for (int i = 0; i < num3; i++)
			{
				if (heroId == missionMessage.details.missionInfo.heroReports[i].heroId && missionMessage.time > num2)
				{
					num = missionMessage.details.missionInfo.heroReports[i].experienceGain;
					num2 = missionMessage.time;
				}
			}
		}
		return num;
	}

	public void AddMissionMessageDetail(InboxMessageData message)
	{
		Log("SharedMissionDetails::AddMissionMessageDetail - message: " + message.reportDBId);
		bool flag = false;
		// Linear scan by reportDBId; entries that are not InboxMessageData are skipped rather than
		// compared.
		for (int i = 0; i < missionMessages.Count; i++)
		{
			InboxMessageData inboxMessageData = missionMessages[i] as InboxMessageData;
			if (inboxMessageData != null && inboxMessageData.reportDBId == message.reportDBId)
			{
				LogError("SharedMissionDetails::AddMissionMessageDetail - DUPLICATE MISSION MESSAGE FOUND");
				flag = true;
				break;
			}
		}
		if (!flag)
		{
			missionMessages.Add(message);
		}
	}

	public bool ReadyToClaim()
	{
		return progress == 100;
	}

	/// <summary>
	/// Sorts the stored list in place with CompareEvents, then walks it from the end, returning at
	/// most the last five entries, last one first.
	/// </summary>
	public ArrayList LatestEvents()
	{
		ArrayList arrayList = new ArrayList();
		SortMissionEvents();
		int count = missionMessages.Count;
		for (int i = 0; i < count; i++)
		{
			InboxMessageData inboxMessageData = (InboxMessageData)missionMessages[count - i - 1];
			arrayList.Add(inboxMessageData);
			// The break comes after the add, so i running from 0 to 4 yields five items.
			if (i >= 4)
			{
				break;
			}
		}
		return arrayList;
	}

	public void SortMissionEvents()
	{
		LogError("MissionDetails - Sort events");
		missionMessages.Sort(eventSort);
	}

	public void SendHeroesToMission(byte[,] heroIds, uint[] soldiers)
	{
		LogError("SharedMissionDetails::Sending heroes to mission, to mission: " + missionTarget);
		// Sends from the player's current position to this mission's x, y, using the armyActionId
		// set in RefreshDetails.
		heroEngine.Mission(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), x, y, heroIds, soldiers, armyActionId);
	}

	public void AcceptMission()
	{
		Log($"SharedMissionDetails::AcceptMission {path}");
		// The last argument is 1 here and 0 in ClaimMission; that is the only difference between
		// the two requests.
		gameEngine.Server().PlayerMissionClaim((byte)path, 0, 0, 1);
		GA_WarCaster.DesignEvent("MissionAccept:Type_" + type);
	}

	public void ClaimMission()
	{
		Log($"SharedMissionDetails::AcceptMission {path}");
		gameEngine.Server().PlayerMissionClaim((byte)path, 0, 0, 0);
		GA_WarCaster.DesignEvent("MissionClaim:Type_" + type);
		// Each stored report is taken out of the engine's message cache before the list is
		// cleared.
		foreach (InboxMessageData missionMessage in missionMessages)
		{
			gameEngine.RemoveMessageFromCache(missionMessage);
		}
		missionMessages.Clear();
	}

	public string TimeRemainingString()
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(gameEngine.RemainingTime(timeOfExpire));
		// A negative remainder, for an expired mission, is shown as zero.
		if (timeSpan.TotalSeconds < 0)
		{
			timeSpan = TimeSpan.FromSeconds(0.0);
		}
		// Days fold into hours so spans over a day still fit: 1 day 3 h 5 min shows as 27 hours, 5
		// minutes, 0 seconds.
		return string.Format(LanguageWrapper.GetShortTimeFormat(), timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
	}

	public string DurationString()
	{
		// duration counts whole hours; its byte maximum of 255 shows as 255 hours, 0 minutes, 0
		// seconds.
		TimeSpan timeSpan = TimeSpan.FromHours(duration);
		return string.Format(LanguageWrapper.GetShortTimeFormat(), timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
	}

	public string MissionName()
	{
		return Language.Get("%%SHARED_TITLE_" + type, "Missions");
	}

	/// <summary>
	/// Maps path 8 to 11 onto ids 50 to 53 for both fields, e.g. path 9 gives 51 and 51; any other
	/// path gives action 54 and state 61.
	/// </summary>
	private void DefineEnumIds()
	{
		if (path == 8)
		{
			armyActionId = 50;
			armyStateId = 50;
		}
		else if (path == 9)
		{
			armyActionId = 51;
			armyStateId = 51;
		}
		else if (path == 10)
		{
			armyActionId = 52;
			armyStateId = 52;
		}
		else if (path == 11)
		{
			armyActionId = 53;
			armyStateId = 53;
		}
		else
		{
			armyActionId = 54;
			armyStateId = 61;
		}
	}
}
