/*
 * Shows a campaign ranking of coalitions, paged around the player's own coalition. Initialize asks
 * the engine for one row, and the reply handler uses the rank in that reply to request a page
 * centred on the coalition. Later replies add rows, which are sorted by rank and scrolled into
 * view once. The navigation methods request pages before, after, at the start or at the end of the
 * ranks shown. Shared state from the base class (initRanks, lastRank, currentToppesIndex,
 * rankItems) links the requests to the replies.
 */
using UnityEngine;

public class CampaignInfoRank : RankDialogBase {
	
	
	public GameObject myTable;
	public GameObject listRowPrefab;
	public PlayerRankItem playerRanking;
	public RankHeaderItem header;

	
	// Use this for initialization
	void Awake () {
		GuiCoreInit();
		Init();
		// The handler is added here and removed in OnDestroy, so a destroyed list stops receiving
		// rank replies.
		gameEngine.coalitionRankResponseReceived += HandleGameEngineplayerRankMessageEvent;
		
		header.coalitionLabel.text = Language.Get("%%TITLE_COALITION");
		header.populationLabel.text = Language.Get("%%CAMPAIGN_TITLE_POINTS");
	}

	void OnDestroy() {
		// Unsubscribes only when gameEngine is not null.
		if (gameEngine != null) {
			gameEngine.coalitionRankResponseReceived -= HandleGameEngineplayerRankMessageEvent;
		}
	}

	void HandlePlayerClickedEvent(int id)
	{
		// The row's button id is the coalition id, narrowed to ushort for the coalition card.
		gameEngine.uiManager.LaunchCoalitionCard().SetCoalitionValue((ushort)id);
	}
	
	/// <summary>
	/// Takes only campaign-sorted replies about the player's coalition. The first reply after
	/// Initialize gives the coalition's own rank and points and asks for the page around it; later
	/// replies add their rows, one per rank, in rank order.
	/// </summary>
	void HandleGameEngineplayerRankMessageEvent(CoalitionRanksJSONMessage message)
	{
		if (message.sortBy != (byte)GameEngineLib.EnumRanksSort.g_RANKS_SORT_CAMPAIGN || message.coalitionId != gameEngine.PlayerDetails().coalitionId) {
			return;
		}
		// Every accepted reply, including the first one, updates the total rank count and the
		// coalition's own rank and points labels.
		waitForResponse = false;
		lastRank = message.totalRankCount;
		playerRanking.rankNumberLabel.text = message.rankCurrentCampaign.ToString();
		playerRanking.populationLabel.text = message.ownCurrentCampaignPoints.ToString();
		
		if (initRanks) {
			initRanks = false;
			// Server ranks count from 1, list positions from 0; the own row is put mid-page.
			currentToppesIndex = Mathf.Max(0, message.rankCurrentCampaign - 1);
			scrollToIndexWhenAvailable = true;
			gameEngine.GetCoalitionRank((ushort)Mathf.Max(0, message.rankCurrentCampaign - 1 - maxItemsVisible / 2), message.coalitionId, GameEngineLib.EnumRanksSort.g_RANKS_SORT_CAMPAIGN, (byte)maxItemsVisible, false);
			return;
		}
		
		for (int i=0;i<message.ranks.Count;i++) {
			CoalitionRanksJSONMessage.rankItem ri = (CoalitionRanksJSONMessage.rankItem)message.ranks[i];
			// The row's rank is the reply's startIndex plus the row's position in it. A null row
			// gets no click wiring.
			PlayerRankItem rankItem = AddRankRow(myTable, listRowPrefab, (ushort)(message.startIndex + i), ri.coalitionId, ri.name, ri.currentCampaignPoints);
			if (rankItem == null) {
				continue;
			}
			rankItem.coalitionId = ri.coalitionId;
			rankItem.GetComponent<ButtonInitScript>().buttonId = ri.coalitionId;
			rankItem.GetComponent<ButtonInitScript>().buttonClickedEvent += HandlePlayerClickedEvent;
		}
		// Rows from several replies pile up in rankItems, so they are sorted by rank before the
		// table is laid out.
		rankItems.Sort((x, y) => x.currentRank.CompareTo(y.currentRank));
		myTable.GetComponent<UITable>().Reposition();
		
		// The flag is cleared first, so the list scrolls only once per request that set it.
		if (scrollToIndexWhenAvailable) {
			scrollToIndexWhenAvailable = false;
			scrollToIndex(currentToppesIndex);
		}
	}
	
	/// <summary>
	/// Clears all rows and sets initRanks, then asks for a single row starting at rank 0. The reply
	/// handler reads the coalition's own rank from that first reply and requests the real page.
	/// </summary>
	public void Initialize() {
		LogError("CampaignInfoRank::Initialize");
		for (int i=0;i<rankItems.Count;i++) {
			// Object.Destroy takes effect later in the frame, so the rows are unparented first to
			// keep the Reposition below from laying them out.
			rankItems[i].transform.parent = null;
			Object.Destroy(rankItems[i].gameObject);
		}
		rankItems.Clear();
		myTable.GetComponent<UITable>().Reposition();
		initRanks = true;
		gameEngine.GetCoalitionRank(0, gameEngine.PlayerDetails().coalitionId, GameEngineLib.EnumRanksSort.g_RANKS_SORT_CAMPAIGN, 1, false);
	}
	
	//###  Navigation  ###//
	public void ToEnd() {		
		for (int i=0;i<rankItems.Count;i++) {
			rankItems[i].transform.parent = null;
			Object.Destroy(rankItems[i].gameObject);
		}
		rankItems.Clear();
		myTable.GetComponent<UITable>().Reposition();
		if (lastRank >= 0) {		
			if (lastRank-maxItemsVisible < 0) {
				gameEngine.GetCoalitionRank(0, gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, false);
			} else {
				gameEngine.GetCoalitionRank((ushort)(lastRank-maxItemsVisible), gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, false);
			}
		}
	}
	
	/// <summary>
	/// Looks for a row whose rank equals currentToppesIndex and, if one is found, stores that row's
	/// list position instead. It then requests the page maxItemsVisible ranks earlier and clamps at
	/// 0. Example: a row at rank 30 with 10 visible requests from rank 20 and sets
	/// currentToppesIndex to 20. Existing rows are kept, and the reply's rows are added beside
	/// them.
	/// </summary>
	public void ToPrev() {
		for (int i=0;i<rankItems.Count;i++) {
			if (rankItems[i].currentRank == currentToppesIndex) {
				currentToppesIndex = i;
				break;
			}
		}
		scrollToIndexWhenAvailable = true;
		if (currentToppesIndex >= 0 && currentToppesIndex < rankItems.Count) {
			if (rankItems[currentToppesIndex].currentRank-maxItemsVisible < 0) {
				gameEngine.GetCoalitionRank(0, gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, false);
				currentToppesIndex = 0;
			} else {
				gameEngine.GetCoalitionRank((ushort)(rankItems[currentToppesIndex].currentRank-maxItemsVisible), gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, false);
			currentToppesIndex = rankItems[currentToppesIndex].currentRank-maxItemsVisible;
			}
		}
	}
	
	/// <summary>
	/// Works like ToPrev but moves forward. It requests a page only while the row's rank plus
	/// maxItemsVisible is still below lastRank, so there is no request past the end.
	/// </summary>
	public void ToNext() {
		for (int i=0;i<rankItems.Count;i++) {
			if (rankItems[i].currentRank == currentToppesIndex) {
				currentToppesIndex = i;
				break;
			}
		}
		scrollToIndexWhenAvailable = true;
		if (currentToppesIndex >= 0 && currentToppesIndex < rankItems.Count && rankItems[currentToppesIndex].currentRank+maxItemsVisible < lastRank) {
			gameEngine.GetCoalitionRank((ushort)(rankItems[currentToppesIndex].currentRank+maxItemsVisible), gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, false);
			currentToppesIndex = rankItems[currentToppesIndex].currentRank+maxItemsVisible;
		}
	}
	
	/// <summary>
	/// Clears the rows and requests the first page, starting at rank 0.
	/// </summary>
	public void ToStart() {	
		for (int i=0;i<rankItems.Count;i++) {
			rankItems[i].transform.parent = null;
			Object.Destroy(rankItems[i].gameObject);
		}
		rankItems.Clear();
		gameEngine.GetCoalitionRank(0, gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, false);
	}
}
