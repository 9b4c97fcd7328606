using UnityEngine;
using GameEngineLib;

/// <summary>
/// Coalition page of the world ranking, paged as the player page is: WorldRankDialog hands its
/// sort and navigation on to this script while the coalition list shows. Rows come back through
/// coalitionRankResponseReceived.
/// </summary>
public class CoalitionsRankingScript : RankDialogBase {

	public GameObject myTable;
	public GameObject listRowPrefab;

	void Awake () {
		GuiCoreInit();
		Init();
		gameEngine.coalitionRankResponseReceived += RanksAdded;
	}

	void OnDestroy() {
		// Unhooks from the engine so it no longer calls into a destroyed page.
		if (gameEngine != null) {
			gameEngine.coalitionRankResponseReceived -= RanksAdded;
		}
	}

	public void SetSubFilter(EnumRanksSort s) {
		GetRanks(s);
	}

	/// <summary>
	/// Starts the list again from the first rank in the given sort.
	/// </summary>
	public void GetRanks(EnumRanksSort s) {
		currentSubFilter = s;
		waitForResponse = false;
		initRanks = false;
		ClearAllRanks(myTable);
		currentToppesIndex = 0;
		scrollToIndexWhenAvailable = true;
		RequestRanks(0);
	}

	/// <summary>
	/// Shows the page around the player's own coalition: a one-row request tells its rank, then
	/// that page is asked for.
	/// </summary>
	public void OwnCoalitionClicked() {
		waitForResponse = false;
		ClearAllRanks(myTable);
		initRanks = true;
		gameEngine.GetCoalitionRank(0, gameEngine.PlayerDetails().coalitionId, currentSubFilter, 1, true);
	}

	private void RequestRanks(int start) {
		gameEngine.GetCoalitionRank((ushort)start, gameEngine.PlayerDetails().coalitionId, currentSubFilter, (byte)maxItemsVisible, true);
	}

	/// <summary>
	/// Only replies to this page's requests count: asked about the player's coalition, in the sort
	/// shown (the campaign page asks in its own sort). Each rank gets one row; the rows stay in
	/// rank order.
	/// </summary>
	private void RanksAdded(CoalitionRanksJSONMessage message) {
		if (!isActive || message.coalitionId != gameEngine.PlayerDetails().coalitionId || message.sortBy != (byte)currentSubFilter) {
			return;
		}

		waitForResponse = false;
		lastRank = message.totalRankCount;

		if (initRanks) {
			initRanks = false;
			// Server ranks count from 1, list positions from 0; the own row is put mid-page.
			int ownRank = currentSubFilter == EnumRanksSort.g_RANKS_SORT_LOOT ? message.rankLoot : message.rankPopulation;
			currentToppesIndex = Mathf.Max(0, ownRank - 1);
			scrollToIndexWhenAvailable = true;
			RequestRanks(Mathf.Max(0, ownRank - 1 - maxItemsVisible / 2));
			return;
		}

		for (int i = 0; i < message.ranks.Count; i++) {
			CoalitionRanksJSONMessage.rankItem ri = (CoalitionRanksJSONMessage.rankItem)message.ranks[i];
			PlayerRankItem rankItem = AddRankRow(myTable, listRowPrefab, (ushort)(message.startIndex + i), ri.coalitionId, ri.name,
				currentSubFilter == EnumRanksSort.g_RANKS_SORT_LOOT ? ri.loot : ri.population);
			if (rankItem == null) {
				continue;
			}
			rankItem.coalitionId = ri.coalitionId;

			ButtonInitScript button = rankItem.GetComponent<ButtonInitScript>();
			button.buttonId = ri.coalitionId;
			button.buttonClickedEvent += HandleCoalitionClickedEvent;
		}
		rankItems.Sort((x, y) => x.currentRank.CompareTo(y.currentRank));
		myTable.GetComponent<UITable>().Reposition();

		if (scrollToIndexWhenAvailable) {
			scrollToIndexWhenAvailable = false;
			scrollToIndex(currentToppesIndex);
		} else if (message.ranks.Count > 0 && (scrollToFirst || scrollToLast)) {
			// A page asked for by dragging past an end: the view goes to where the old rows meet
			// the new ones.
			scrollToIndex(scrollToFirst ? message.startIndex : message.startIndex + message.ranks.Count - 1);
		}
		scrollToFirst = false;
		scrollToLast = false;
	}

	private void HandleCoalitionClickedEvent(int id) {
		gameEngine.uiManager.LaunchCoalitionCard().SetCoalitionValue((ushort)id);
	}

	//###  Navigation  ###//
	public void ToStart() {
		ClearAllRanks(myTable);
		currentToppesIndex = 0;
		RequestRanks(0);
	}

	public void ToEnd() {
		ClearAllRanks(myTable);
		if (lastRank >= 0) {
			currentToppesIndex = Mathf.Max(0, lastRank - maxItemsVisible);
			RequestRanks(currentToppesIndex);
		}
	}

	public void ToPrev() {
		if (rankItems.Count > 0) {
			currentToppesIndex = Mathf.Max(0, rankItems[0].currentRank - maxItemsVisible);
			scrollToIndexWhenAvailable = true;
			RequestRanks(currentToppesIndex);
		}
	}

	/// <summary>
	/// Moves forward only while more ranks lie past the last row.
	/// </summary>
	public void ToNext() {
		if (rankItems.Count > 0 && rankItems[rankItems.Count - 1].currentRank + 1 < lastRank) {
			currentToppesIndex = rankItems[rankItems.Count - 1].currentRank + 1;
			scrollToIndexWhenAvailable = true;
			RequestRanks(currentToppesIndex);
		}
	}
}
