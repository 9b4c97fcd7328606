using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Card for one player, filled in by async engine events as CoalitionCardScript fills its
/// coalition; each handler ignores replies for another player than the one set by SetValues. A
/// leader or deputy also gets one coalition action on the card: invite the player, remove the
/// member, or withdraw a pending invitation.
/// </summary>
public class PlayerCardScript : GameBaseObject
{
	public UILabel nameValue;
	public UILabel descriptionValue;
	public UILabel coalitionValue;
	public UILabel townValue;
	public UILabel popValue;
	public UILabel rankValue;
	public ButtonInitScript coalitionButton;

	/// <summary>
	/// The player shown.
	/// </summary>
	public uint playedId;

	public delegate void PlayerRemovedFromCoalition();
	/// <summary>
	/// Raised when the card removed the player from the coalition or withdrew the invitation.
	/// </summary>
	public event PlayerRemovedFromCoalition playerRemovedFromCoalitionEvent;

	private enum CoalitionAction
	{
		None,
		Invite,
		Remove,
		WithdrawInvite
	}

	private GameEngine gameEngine;
	/// <summary>
	/// 0 until the player's data tells; 10000 is no coalition.
	/// </summary>
	private ushort coalitionId;
	private CoalitionDataGetMessage myCoalitionData;
	private CoalitionAction coalitionAction;

	/// <summary>
	/// Set by IsInvitedToCoalition for the SetValues call that follows it.
	/// </summary>
	private bool invitePending;
	private bool invited;
	private List<string> inviteReportIds = new List<string>();

	void Awake()
	{
		// Guarded so the explicit call from SetValues subscribes only once.
		if(gameEngine == null)
		{
			gameEngine = GameEngine.Instance();

			gameEngine.playerCardInfoReceived += HandleGameEngineplayerCardInfoReceived;
			gameEngine.otherPlayerDataReceivedEvent += HandleGameEngineotherPlayerDataReceivedEvent;
			gameEngine.playerRankMessageEvent += HandleGameEngineplayerRankMessageEvent;
			gameEngine.coalitionInfoReceivedEvent += HandleGameEnginecoalitionInfoReceivedEvent;
			gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;

			coalitionButton.buttonClickedEvent += HandleCoalitionButtonClicked;
		}
	}

	void OnDestroy()
	{
		if(gameEngine != null)
		{
			gameEngine.playerCardInfoReceived -= HandleGameEngineplayerCardInfoReceived;
			gameEngine.otherPlayerDataReceivedEvent -= HandleGameEngineotherPlayerDataReceivedEvent;
			gameEngine.playerRankMessageEvent -= HandleGameEngineplayerRankMessageEvent;
			gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
			gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
		}
	}

	/// <summary>
	/// The next SetValues shows the player as invited to the coalition, by the given invitation
	/// reports.
	/// </summary>
	public void IsInvitedToCoalition(bool isInvited, List<string> reportIds)
	{
		invitePending = isInvited;
		inviteReportIds = reportIds;
	}

	public void SetValues(uint id)
	{
		SetValues(id, 0, 0, 0, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty, null);
	}

	/// <summary>
	/// Shows what the caller already knows and asks the engine for the rest. Zero and empty values
	/// are not known yet; otherData, when given, stands for the player's data reply.
	/// </summary>
	public void SetValues(uint id, int townX, int townY, int coalitionId, string name, string coalitionName,
		int population, int rank, string description, string townName, PlayerOthersDataGetMessage otherData)
	{
		// Makes sure the engine subscriptions exist when this is called before Unity has run Awake.
		Awake();

		playedId = id;
		this.coalitionId = (ushort)coalitionId;
		invited = invitePending;
		invitePending = false;
		myCoalitionData = null;

		nameValue.text = name;
		descriptionValue.text = description;
		coalitionValue.text = coalitionName;
		townValue.text = townX > 0 || townY > 0 ? TownText(townName, townX, townY) : townName;
		popValue.text = population > 0 ? population.ToString() : string.Empty;
		rankValue.text = rank > 0 ? rank.ToString() : string.Empty;

		gameEngine.GetPlayerCardInfo(id);
		if(population == 0 || rank == 0)
		{
			gameEngine.GetPlayerRank(id, GameEngineLib.EnumRanksSort.g_RANKS_SORT_POPULATION, 1);
		}
		if(otherData != null)
		{
			HandleGameEngineotherPlayerDataReceivedEvent(otherData);
		}
		else
		{
			gameEngine.GetOtherPlayerData(id);
		}
		if(coalitionName == string.Empty && coalitionId != 0 && coalitionId != 10000)
		{
			gameEngine.GetCoalitionInfo(this.coalitionId);
		}

		// The actions depend on the viewer's own rank in their coalition.
		ushort myCoalitionId = gameEngine.PlayerDetails().coalitionId;
		if(myCoalitionId != 10000)
		{
			gameEngine.GetCoalitionData(myCoalitionId);
		}
		SetCoalitionButton();
	}

	private static string TownText(string townName, int x, int y)
	{
		string coordinates = "x: " + x + " y: " + y;
		return townName == string.Empty ? coordinates : townName + ", " + coordinates;
	}

	void HandleGameEngineplayerCardInfoReceived(PlayerInfosGetJSONMessage message)
	{
		if(message.playerUserId == playedId)
		{
			nameValue.text = message.name;
			descriptionValue.text = message.describtion;
		}
	}

	/// <summary>
	/// Population is the sum over the player's towns; the first town is shown as the player's
	/// town.
	/// </summary>
	void HandleGameEngineotherPlayerDataReceivedEvent(PlayerOthersDataGetMessage message)
	{
		if(message.userId != playedId)
		{
			return;
		}

		int pop = 0;
		foreach(PlayerOthersDataGetMessage.TownDataItem town in message.towns)
		{
			pop += town.population;
		}
		popValue.text = pop.ToString();
		if(message.towns.Length > 0 && townValue.text == string.Empty)
		{
			townValue.text = TownText(string.Empty, message.towns[0].townX, message.towns[0].townY);
		}

		if(message.coalitionId != coalitionId)
		{
			coalitionId = message.coalitionId;
			if(coalitionId == 10000)
			{
				coalitionValue.text = string.Empty;
			}
			else
			{
				gameEngine.GetCoalitionInfo(coalitionId);
			}
		}
		SetCoalitionButton();
	}

	void HandleGameEngineplayerRankMessageEvent(PlayerRanksJSONMessage message)
	{
		if(message.playerUserId == playedId)
		{
			popValue.text = message.ownPopulation.ToString();
			rankValue.text = message.rankPopulation.ToString();
		}
	}

	void HandleGameEnginecoalitionInfoReceivedEvent(CoalitionInfosGetJSONMessage infos)
	{
		if(infos.coalitionId == coalitionId)
		{
			coalitionValue.text = infos.name;
		}
	}

	void HandleGameEnginecoalitionDataReceivedEvent(CoalitionDataGetMessage infos)
	{
		if(infos.coalitionId == gameEngine.PlayerDetails().coalitionId)
		{
			myCoalitionData = infos;
			SetCoalitionButton();
		}
	}

	/// <summary>
	/// Only the viewer's coalition leader or deputies get an action, and never on their own card:
	/// withdraw a pending invitation, remove a member, or invite a player who has no coalition.
	/// </summary>
	private void SetCoalitionButton()
	{
		uint me = gameEngine.PlayerId();
		coalitionAction = CoalitionAction.None;
		if(myCoalitionData != null && playedId != me &&
			(myCoalitionData.leaderId == me || myCoalitionData.deputy1Id == me || myCoalitionData.deputy2Id == me))
		{
			if(invited)
			{
				coalitionAction = CoalitionAction.WithdrawInvite;
				coalitionButton.buttonLabel.text = Language.Get("%%BTN_REMOVE");
			}
			else if(coalitionId == myCoalitionData.coalitionId)
			{
				coalitionAction = CoalitionAction.Remove;
				coalitionButton.buttonLabel.text = Language.Get("%%BTN_REMOVE");
			}
			else if(coalitionId == 10000)
			{
				coalitionAction = CoalitionAction.Invite;
				coalitionButton.buttonLabel.text = Language.Get("%%BTN_INVITE");
			}
		}
		coalitionButton.gameObject.SetActive(coalitionAction != CoalitionAction.None);
	}

	void HandleCoalitionButtonClicked(int ignore)
	{
		LogError("PlayerCardScript::HandleCoalitionButtonClicked - action: " + coalitionAction + ", player: " + playedId);
		CoalitionAction action = coalitionAction;
		// Each action is done once; the button comes back with the next SetValues.
		coalitionAction = CoalitionAction.None;
		coalitionButton.gameObject.SetActive(false);

		if(action == CoalitionAction.Invite)
		{
			gameEngine.ModifyAllianceMembers(playedId, true);
			return;
		}
		if(action == CoalitionAction.Remove)
		{
			gameEngine.ModifyAllianceMembers(playedId, false);
		}
		else if(action == CoalitionAction.WithdrawInvite)
		{
			foreach(string reportId in inviteReportIds)
			{
				gameEngine.RemoveCoalitionMessage(myCoalitionData.coalitionId, reportId);
			}
			invited = false;
		}
		else
		{
			return;
		}

		if(playerRemovedFromCoalitionEvent != null)
		{
			playerRemovedFromCoalitionEvent();
		}
	}
}
