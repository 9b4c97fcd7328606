/*
 * Shows one coalition's card: its description, leader and deputies, member count, and a member
 * list sorted by total town population. SetCoalitionValue starts it all. It clears the old rows,
 * subscribes to the game engine once, and sends requests whose replies come back through the event
 * handlers; each handler ignores replies for other coalition ids. The data reply stores the leader
 * and deputy ids, and the members reply sets the count; both then request player names. The names
 * handler builds rows and asks for each player's data, and the player-data handler sums towns and
 * re-sorts the rows.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CoalitionCardScript : GameBaseObject
{
	public UILabel membLabel;
	public UILabel membValue;
	public UILabel descriptionValue;
	public UILabel leaderLabel;
	public UILabel leaderValue;
	public UILabel dep1Label;
	public UILabel dep1Value;
	public UILabel dep2Value;
	public UILabel highlightLabel;
	public UITable memberListTable;
	public UILabel memberlistNameLabel;
	public UILabel memberlistPopLabel;
	public GameObject coalitionMemberItemPrefab;

	/// <summary>
	/// Every coalition-level reply is compared to this id, so replies for a coalition shown earlier
	/// are dropped.
	/// </summary>
	private ushort currentCoaId;
	/// <summary>
	/// Set only by the coalition data reply. The names handler does nothing until it is set, and
	/// the leader and deputy buttons read it.
	/// </summary>
	private CoalitionDataGetMessage currentCoaData;
	public UISprite backgroundSprite;
	private GameEngine gameEngine;
	/// <summary>
	/// One entry per member row, kept in population order after each player-data reply so that list
	/// index matches sibling order.
	/// </summary>
	private List<CoalitionMemberItem> memberItems = new List<CoalitionMemberItem>();
	bool descriptionExpanded = false;
	public UILabel expandDescriptionLabel;
	public GameObject highlightButton;
	public GameObject membersContainer;

	bool membersExpanded = false;
	public UILabel membersExpandLabel;
	/// <summary>
	/// True when this coalition is not the player's own. ExpandMembers uses it to hide the
	/// highlight button while the member list is open and to show it again when the list closes.
	/// </summary>
	bool shouldHighlightButtonBeVisible = false;


	void Awake()
	{
		// Because of the null check, repeated calls from SetCoalitionValue subscribe only once, so
		// no handler runs twice for one event.
		if(gameEngine == null) 
		{
			gameEngine = GameEngine.Instance();

			gameEngine.coalitionInfoReceivedEvent += HandleGameEnginecoalitionInfoReceivedEvent;
			gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;
			gameEngine.coalitionMembersReceivedEvent += HandleGameEnginecoalitionMembersReceivedEvent;
			gameEngine.playerNamesReceivedEvent += HandleGameEngineplayerNamesReceivedEvent;
			gameEngine.coalitionRankResponseReceived += HandleGameEnginecoalitionRankResponseReceived;
			gameEngine.otherPlayerDataReceivedEvent += HandleGameEngineotherPlayerDataReceivedEvent;

			backgroundSprite.color = (Color)UIFontStyle.SpriteHeaderColor;
			membersContainer.SetActive(false);
			LocalizeLabels();
		}
	}

	void HandleGameEngineotherPlayerDataReceivedEvent (PlayerOthersDataGetMessage message)
	{
		// Replies for players without a row on this card are ignored.
		int index = memberItems.FindIndex(obj => obj.userId.Equals(message.userId));
		if (index >= 0) {
			int pop = 0;
			// Sums the population of all the player's towns; for example, towns of 1200 and 800
			// give 2000.
			foreach (PlayerOthersDataGetMessage.TownDataItem town in message.towns)
				pop += town.population;

			// The stored value is cast to ushort. A sum of 70000 is kept as 4464 for sorting,
			// while the label still shows 70000.
			memberItems [index].popValue = (ushort)pop;
			memberItems [index].popLabel.text = pop.ToString ();
			// Sorts by population, highest first, then re-parents each row and sets its sibling
			// index to its list position so the table shows that order.
			memberItems.Sort((x,y) => y.popValue.CompareTo(x.popValue));
			for (int i = 0; i < memberItems.Count; i++) {
				memberItems[i].gameObject.transform.parent = memberListTable.gameObject.transform;
				memberItems[i].gameObject.transform.SetSiblingIndex(i);
				// Even positions get the stripe color. Odd positions are made transparent on both
				// the sprite and the button's default color, so the stripes follow the new order.
				if(i % 2 == 0)
				{
					memberItems[i].backgroundSprite.color = (Color)UIFontStyle.SpriteListItemEvenColor;
					memberItems[i].gameObject.GetComponent<UIButton>().defaultColor = (Color)UIFontStyle.SpriteListItemEvenColor;
				}
				else
				{
					memberItems[i].backgroundSprite.alpha = 0;

					Color color = memberItems[i].backgroundSprite.color;
					color.a = 0;
					memberItems[i].gameObject.GetComponent<UIButton>().defaultColor = color;
				}
			}
			memberListTable.Reposition();
		}
	}

	void LocalizeLabels()
	{
		membLabel.text = Language.Get("%%TITLE_MEMBERS_GENERAL") + " ";
		leaderLabel.text = Language.Get("%%COALITION_TITLE_LEADER") + ": ";
		dep1Label.text = Language.Get("%%COALITION_TITLE_DEPUTIES") + ": ";
		GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%TITLE_COALITION_CARD"));

		memberlistNameLabel.text = Language.Get("%%TITLE_PLAYER_NAME");
		memberlistPopLabel.text = "Pop.";
	}

	void HandleGameEnginecoalitionRankResponseReceived(CoalitionRanksJSONMessage message)
	{
		if (message.coalitionId == currentCoaId) {		
		}
	}

	void OnDestroy()
	{
		if(gameEngine != null) 
		{
			gameEngine = GameEngine.Instance();
			
			gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
			gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
			gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
			gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
			gameEngine.coalitionRankResponseReceived -= HandleGameEnginecoalitionRankResponseReceived;
			gameEngine.otherPlayerDataReceivedEvent -= HandleGameEngineotherPlayerDataReceivedEvent;
		}
	}

	void HandleGameEngineplayerNamesReceivedEvent (PlayerNamesGetJSONMessage.PlayerInfo[] infos)
	{
		// Names can arrive before the coalition data reply, and in that case they are dropped.
		if(currentCoaData != null)
		{
			List<uint> userIds = new List<uint>();
			foreach (PlayerNamesGetJSONMessage.PlayerInfo info in infos) {
				// Zero ids, such as an empty deputy slot sent by the data handler, are skipped, so
				// no row or label is made for them.
				if(info.userId == 0)
					continue;
				userIds.Add(info.userId);
				if(info.userId == currentCoaData.leaderId)
				{
					leaderValue.text = info.name;
				}
				
				if(info.userId == currentCoaData.deputy1Id)
				{
					// A name of "#" is shown as the no-deputy text.
					dep1Value.text = info.name == "#" ? Language.Get("%%COALITION_NO_DEPUTY") : info.name;
				}
				
				if (info.userId == currentCoaData.deputy2Id) 
				{
					dep2Value.text = info.name == "#" ? Language.Get("%%COALITION_NO_DEPUTY") : info.name;
				}

				// Every id not yet in the list gets a row, including the leader and deputies from
				// the data request, so repeated name replies do not duplicate rows.
				int index = memberItems.FindIndex(obj => obj.userId.Equals(info.userId));
				if(index < 0)
				{
					GameObject item = NGUITools.AddChild(memberListTable.gameObject, coalitionMemberItemPrefab);
					CoalitionMemberItem scr = item.GetComponent<CoalitionMemberItem>();
					scr.userId = info.userId;
					scr.playerNameLabel.text = info.name;
					// The leader becomes Founder, either deputy becomes Deputy1, and everyone else
					// becomes Member.
					if (info.userId == currentCoaData.leaderId) {
						scr.state = CoalitionMemberItem.Hierarchy.Founder;
					} else if (info.userId == currentCoaData.deputy1Id || info.userId == currentCoaData.deputy2Id) {
						scr.state = CoalitionMemberItem.Hierarchy.Deputy1;
					}else {
						scr.state = CoalitionMemberItem.Hierarchy.Member;
					}


					scr.SetIcon();
					// Clicking a row passes the user id to HandlebuttonClickedEvent.
					item.GetComponent<ButtonInitScript>().buttonId = (int)info.userId;
					item.GetComponent<ButtonInitScript>().buttonClickedEvent += HandlebuttonClickedEvent;
					memberItems.Add(scr);

				}
			}
			memberListTable.Reposition();

			// Requests each named player's data. The replies fill the population column and
			// re-sort the list.
			for (int i = 0; i < userIds.Count; i++) {
				gameEngine.GetOtherPlayerData(userIds[i], false);
			}
		}
	}

	void HandleGameEnginecoalitionMembersReceivedEvent (CoalitionMemberListGetMessage infos)
	{
		if(infos.coalitionId == currentCoaId)
		{
			membValue.text = infos.memberCount.ToString();
			// The names reply goes to HandleGameEngineplayerNamesReceivedEvent, which builds the
			// rows.
			gameEngine.GetPlayerNames(infos.memberList);
		}
	}

	void HandlebuttonClickedEvent(int id)
	{
		LogError("CoalitionCardScript::HandlebuttonClickedEvent - id: " + id.ToString());
		// Opens the clicked member's player card, then closes this card.
		gameEngine.uiManager.LaunchPlayerCard().SetValues((uint)id);
		gameEngine.uiManager.RemoveCoalitionCard();
	}

	void HandleGameEnginecoalitionDataReceivedEvent (CoalitionDataGetMessage infos)
	{
		if(infos.coalitionId == currentCoaId)
		{
			currentCoaData = infos;

			// The leader and both deputy ids go into one names request. Zero deputies are skipped
			// by the names handler, so their labels are cleared here instead.
			uint[] ids = new uint[3] {infos.leaderId, infos.deputy1Id, infos.deputy2Id}; 
			
			if(infos.deputy1Id == 0)
				dep1Value.text = string.Empty;

			if(infos.deputy2Id == 0)
				dep2Value.text = string.Empty;

			gameEngine.GetPlayerNames( ids );
		}
	}

	void HandleGameEnginecoalitionInfoReceivedEvent (CoalitionInfosGetJSONMessage infos)
	{
		if(infos.coalitionId == currentCoaId)
		{
			descriptionValue.text = infos.describtion;
			// Counts rendered lines by splitting processedText on newlines; for example, "a\nb"
			// gives 2.
			int lines = descriptionValue.processedText.Split(new char[] {'\n'}).Length;

			bool addedlines = false;
			// Pads a short description with newlines until it has four lines, so "a\nb" gets two
			// appended. Padding sets addedlines, which keeps the expand link hidden.
			while(lines < 4)
			{
				LogError("CoalitionCardScript::HandleGameEnginecoalitionInfoReceivedEvent - not enough lines in description, add");
				descriptionValue.text = descriptionValue.processedText + "\n";	
				lines = descriptionValue.processedText.Split(new char[] {'\n'}).Length;
				addedlines = true;
			}
			LogError("CoalitionCardScript::HandleGameEnginecoalitionInfoReceivedEvent - descLineCount: " + lines.ToString());
			// Only a description that already had four or more lines shows the expand link.
			if(lines >= 4 && addedlines == false)
			{
				expandDescriptionLabel.gameObject.SetActive(true);
				expandDescriptionLabel.gameObject.GetComponent<Linkyfier>().linkInstance.SetActive(true);
			}
			else
			{
				expandDescriptionLabel.gameObject.GetComponent<Linkyfier>().linkInstance.SetActive(false);
				expandDescriptionLabel.gameObject.SetActive(false);
			}

			// Replaces the generic title set in LocalizeLabels with the coalition's name.
			GetComponent<DialogCore>().SetDialogTitle(infos.name);
		}
	}

	public void SetCoalitionValue(ushort id)
	{
		// Removes the previous coalition's rows. Unparenting takes them out of the table before
		// Reposition, because Unity defers Destroy until the end of the frame.
		highlightButton.gameObject.SetActive(false);
		for (int i = 0; i < memberItems.Count; i++) {
			memberItems[i].gameObject.transform.parent = null;
			Destroy(memberItems[i].gameObject);
		}
		memberItems.Clear();
		memberListTable.Reposition();

		// These calls flip state, so calling them while a section is open closes it for the new
		// coalition.
		if (membersExpanded)
			ExpandMembers ();
		if (descriptionExpanded)
			ExpandDescription();

		currentCoaId = id;
		// Subscribes to engine events if that has not happened yet. It must run before the
		// requests below so their replies are caught.
		Awake();

		// Reads the stored highlighted coalition id. The button offers to clear the highlight when
		// the ids match and to highlight otherwise; it is hidden for the player's own coalition.
		ushort highlightId = (ushort)PlayerPrefs.GetInt("coalitionHightlightId");
		if(highlightId == id && id != gameEngine.PlayerDetails().coalitionId)
		{
			highlightButton.gameObject.SetActive(true);
			shouldHighlightButtonBeVisible = true;
			highlightLabel.text = Language.Get("%%TITLE_CLEAR_HIGHLIGHT_COALITION");
		}else if(id != gameEngine.PlayerDetails().coalitionId)
		{
			highlightButton.gameObject.SetActive(true);
			shouldHighlightButtonBeVisible = true;
			highlightLabel.text = Language.Get("%%TITLE_HIGHLIGHT_COALITION");
		}
		else
		{
			shouldHighlightButtonBeVisible = false;
			highlightButton.gameObject.SetActive(false);
		}
		
		// Replies arrive through the info, rank, data and members handlers.
		gameEngine.GetCoalitionInfo(id);
		gameEngine.GetCoalitionRank (0, id, GameEngineLib.EnumRanksSort.g_RANKS_SORT_POPULATION, 1, false);

		gameEngine.GetCoalitionData(id);
		gameEngine.GetCoalitionMembers(id);
	}
	
	void LeaderPressed()
	{
		// currentCoaData must have been set by the data reply before this runs.
		gameEngine.uiManager.LaunchPlayerCard().SetValues( currentCoaData.leaderId );
	}

	void Dep1Pressed()
	{
		// Zero means no deputy, so nothing opens.
		if(currentCoaData.deputy1Id != 0)
			gameEngine.uiManager.LaunchPlayerCard().SetValues( currentCoaData.deputy1Id );
	}

	void Dep2Pressed()
	{
		if(currentCoaData.deputy2Id != 0)
			gameEngine.uiManager.LaunchPlayerCard().SetValues( currentCoaData.deputy2Id );
	}
	
	void ToggleHighlight()
	{
		// The label reflects the stored id before SetCoalitionHighlightId is called, and then the
		// card closes.
		ushort highlightId = (ushort)PlayerPrefs.GetInt("coalitionHightlightId");
		if(highlightId == currentCoaId)
		{
			highlightLabel.text = Language.Get("%%TITLE_CLEAR_HIGHLIGHT_COALITION");
		}
		else
		{
			highlightLabel.text = Language.Get("%%TITLE_HIGHLIGHT_COALITION");
		}	
		
		gameEngine.SetCoalitionHighlightId( currentCoaId );
		gameEngine.uiManager.RemoveCoalitionCard();
	}

	void ExpandDescription() {
		LogError ("CoalitionCardScript::ExpandDescription");
		descriptionExpanded = !descriptionExpanded;
		// A limit of 4 keeps the collapsed description to four lines, and 0 lifts the NGUI line
		// limit.
		descriptionValue.maxLineCount = descriptionExpanded ? 0 : 4;
		expandDescriptionLabel.text = descriptionExpanded ? "<<<" : ">>>";
	}

	void ExpandMembers() {
		membersExpanded = !membersExpanded;
		membersExpandLabel.text = membersExpanded ? "<<<" : ">>>";
		membersContainer.SetActive (membersExpanded);

		// While this coalition can be highlighted, the highlight button is hidden when the member
		// list opens and shown again when it closes.
		if(shouldHighlightButtonBeVisible)
			highlightButton.SetActive(!membersExpanded);

		// Repositions only on opening, so rows added while the container was inactive get laid
		// out.
		if(membersExpanded)
			memberListTable.Reposition();
		}
}
