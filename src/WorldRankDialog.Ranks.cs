using UnityEngine;
using GameEngineLib;

/// <summary>
/// The player ranking's reply handler, the part of WorldRankDialog its partial declaration leaves
/// to another file.
/// </summary>
public partial class WorldRankDialog {
    /// <summary>
    /// The first reply after a reset only tells the player's own rank and the number of ranked
    /// players; it then asks for the page around the player's own row when that is wanted, else
    /// the first page. Later replies add their rows, each once, in rank order. Replies about
    /// another player (a player card asks for one) are not this list's.
    /// </summary>
    private void RanksAdded(PlayerRanksJSONMessage message) {
        if (message.playerUserId != gameEngine.PlayerId()) {
            return;
        }

        waitForResponse = false;
        lastRank = message.totalRankCount;
        myRankNumber = message.rankPopulation;
        myRankPopulation = message.ownPopulation;

        playerRanking.playerNameLabel.text = gameEngine.PlayerDetails().playerName;
        playerRanking.rankNumberLabel.text = myRankNumber.ToString();
        playerRanking.populationLabel.text = currentSubFilter == EnumRanksSort.g_RANKS_SORT_POP ? myRankPopulation.ToString() : string.Empty;

        if (!isActive) {
            return;
        }

        if (initRanks) {
            initRanks = false;
            // Server ranks count from 1, list positions from 0; the own row is put mid-page.
            int start = 0;
            if (scrollToOwnIndex && currentSubFilter == EnumRanksSort.g_RANKS_SORT_POP && myRankNumber > 0) {
                start = Mathf.Max(0, myRankNumber - 1 - maxItemsVisible / 2);
            }
            currentToppesIndex = start;
            gameEngine.GetPlayerRank(currentSubFilter, start, (byte)maxItemsVisible, true);
            return;
        }

        for (int i = 0; i < message.ranks.Count; i++) {
            PlayerRanksJSONMessage.rankItem ri = (PlayerRanksJSONMessage.rankItem)message.ranks[i];
            PlayerRankItem rankItem = AddRankRow(myTable, listRowPrefab, (ushort)(message.startIndex + i), ri.userId, ri.name,
                currentSubFilter == EnumRanksSort.g_RANKS_SORT_LOOT ? ri.loot : ri.population);
            if (rankItem == null) {
                continue;
            }

            // The coalition is not yet known; the player's data reply fills it in.
            rankItem.coalitionId = 10000;
            rankItem.rankCoalitionName.text = string.Empty;
            gameEngine.GetOtherPlayerData(ri.userId);

            ButtonInitScript button = rankItem.GetComponent<ButtonInitScript>();
            button.buttonId = (int)ri.userId;
            button.buttonClickedEvent += HandlePlayerClickedEvent;
        }
        rankItems.Sort((x, y) => x.currentRank.CompareTo(y.currentRank));
        myTable.GetComponent<UITable>().Reposition();

        if (scrollToOwnIndex) {
            scrollToOwnIndex = false;
            scrollToIndexWhenAvailable = false;
            scrollToIndex(myRankNumber - 1);
        } else if (scrollToIndexWhenAvailable) {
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
}
