/*
 * A ranking dialog with two views: a player list it fills itself, and a coalition list handled by
 * CoalitionsRankingScript. Each view sorts by population or loot through two sub-filter buttons
 * built in Start. Player pages are requested with gameEngine.GetPlayerRank, and results come back
 * through the engine's playerRankMessageEvent into RanksAdded. The coalition-info and
 * other-player-data events fill in coalition names on rows already shown. Paging state shared with
 * RankDialogBase is reset before each fresh request, and the ToStart, ToPrev, ToNext and ToEnd
 * methods pass control to the coalition script whenever that view is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameEngineLib;

public partial class WorldRankDialog : RankDialogBase {
    public GameObject listRowPrefab;
    public GameObject myTable;

    public RankHeaderItem listHeader;
    public PlayerRankItem playerRanking;

    private PlayerRanksJSONMessage.rankItem previousRankItem;
    private bool rankSet = false;

    private int playerIndex = 0;
    private int rankIndex = 0;

    private Dictionary<uint, int> rankDict = new Dictionary<uint, int>();

    private bool isHidden = false;
    public UILabel myPopLabel;

    // to show a Card
    private PlayerCardScript currentPlayerCard;

    public GameObject playerRanks;
    public GameObject coalitionRanks;
    public GameObject filters;

    private CoalitionsRankingScript coaRankScript;
    private ushort myRankNumber;
    private uint myRankPopulation;

    public UILabel lootHelper;

    public UITable subFilterTable;
    public GameObject filterItem;
    /// <summary>
    /// Holds coalition info responses with the newest first. HandleEngotherPlayerDataReceivedEvent
    /// searches it so a known coalition name can be shown without sending another request.
    /// </summary>
    private List<CoalitionInfosGetJSONMessage> coalInfoMessages = new List<CoalitionInfosGetJSONMessage>();
    private int lastIndex = -1;

    public UIButton coaRankButton;
    public UIButton myCoaBtn;
    private CoalitionInfosGetJSONMessage myCoalitionInfo;

    /// <summary>
    /// Taken from coaRankButton.hover in Start. CheckFilterColorsAndTitle then uses it as the
    /// highlight colour, with white as the contrast colour.
    /// </summary>
    private Color origHoverColor = Color.green;
    private bool scrollToOwnIndex = false;

    /// <summary>
    /// The component is fetched in Awake because Unity runs Awake before Start, and Start ends with
    /// PlayerRankingsClicked, which already uses coaRankScript.
    /// </summary>
    private void Awake() {
        coaRankScript = coalitionRanks.GetComponent<CoalitionsRankingScript>();
    }

    private void Start() {
        Log("WorldRankDialog::Start");

        initRanks = true;
        scrollToOwnIndex = true;

        GuiCoreInit();

        // The hover colour must be read here, before PlayerRankingsClicked calls
        // CheckFilterColorsAndTitle, which overwrites coaRankButton.hover.
        origHoverColor = coaRankButton.hover;
        if (gUIStateManager.state == ViewStates.viewStates.worldView) {
            GuiWorldViewInit();
        } else {
            GuiTownViewInit();
        }

        searchInput.text = string.Empty;
        searchInput.defaultText = Language.Get("%%BTN_SEARCH");

        GameEngine engine = GameEngine.Instance();
        engine.playerRankMessageEvent += RanksAdded;
        engine.coalitionInfoReceivedEvent += HandleEngcoalitionInfoReceivedEvent;
        engine.otherPlayerDataReceivedEvent += HandleEngotherPlayerDataReceivedEvent;

        listHeader.backgroundSprite.color = UIFontStyle.SpriteHeaderColor;
        listHeader.playerNameLabel.text = Language.Get("%%TITLE_PLAYER_NAME");
        listHeader.coalitionLabel.text = Language.Get("%%TITLE_COALITION_NAME");

        // Clicking the player's own rank row reloads the list from rank 1 through ScrollToOwn.
        playerRanking.GetComponent<ButtonInitScript>().buttonClickedEvent += ScrollToOwn;

        // Builds the two sub-filter buttons, named "0" and "1". HandleBtnInitbuttonClickedEvent
        // casts buttonId straight to EnumRanksSort, so ids 0 and 1 must match the enum's
        // population and loot values. Population starts out selected.
        GameObject obj = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
        obj.name = "0";
        SenderButtonScript child = obj.GetComponent<SenderButtonScript>();
        child.label.text = Language.Get("%%RANK_TITLE_POPULATION");
        child.SetUnread(false);
        child.SetSelected(true, new Color32(), false);
        ButtonInitScript childButton = obj.GetComponent<ButtonInitScript>();
        childButton.buttonId = 0;
        childButton.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;

        obj = NGUITools.AddChild(subFilterTable.gameObject, filterItem);
        obj.name = "1";
        child = obj.GetComponent<SenderButtonScript>();
        child.SetUnread(false);
        child.SetSelected(false, new Color32(), false);
        child.label.text = Language.Get("%%RANK_TITLE_LOOT");
        childButton = obj.GetComponent<ButtonInitScript>();
        childButton.buttonId = 1;
        childButton.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;

        PlayerRankingsClicked();
    }

    /// <summary>
    /// Stores the chosen sort and shows the loot helper text only for loot. It then updates the
    /// button highlights and either reloads the player list from the top or passes the sort to the
    /// coalition script.
    /// </summary>
    private void HandleBtnInitbuttonClickedEvent(int id) {
        LogError("WorldRankDialog::HandleBtnInitbuttonClickedEvent - id: " + id);
        waitForResponse = false;
        currentSubFilter = (GameEngineLib.EnumRanksSort)id;

        if (currentSubFilter == EnumRanksSort.g_RANKS_SORT_POP) {
            lootHelper.gameObject.SetActive(false);
        } else if (currentSubFilter == EnumRanksSort.g_RANKS_SORT_LOOT) {
            lootHelper.gameObject.SetActive(true);
            lootHelper.text = string.Format(Language.Get("%%DESCR_LOOT_HELP"), GameEngine.lootRankLimit);
        }

        // Marks as selected only the child whose buttonId equals id and clears all the others,
        // whatever the number of children.
        for (int ii = 0; ii < subFilterTable.gameObject.transform.childCount; ii++) {
            ButtonInitScript childButton = subFilterTable.gameObject.transform.GetChild(ii).GetComponent<ButtonInitScript>();
            SenderButtonScript child = subFilterTable.gameObject.transform.GetChild(ii).GetComponent<SenderButtonScript>();
            if (childButton.buttonId == id) {
                child.SetSelected(true, new Color32(), false);
            } else {
                child.SetSelected(false, new Color32(), false);
            }
        }

        if (currentFilter == RankDialogBase.SelectedFilter.PlayerRanking) {
            if (currentSubFilter == EnumRanksSort.g_RANKS_SORT_POP) {
                myPopLabel.text = "Pop.";
            } else if (currentSubFilter == EnumRanksSort.g_RANKS_SORT_LOOT) {
                myPopLabel.text = "Loot";
            }

            // Empties the table and resets the scroll bar and both stored scroll positions, so the
            // re-sorted list starts at rank 1 at the top.
            ClearAllRanks(myTable);
            currentToppesIndex = 0;
            scrollToIndexWhenAvailable = true;
            initRanks = true;

            dragPanel.verticalScrollBar.scrollValue = 0f;
            prevScrollY = 0f;
            prevScrollYScrolling = 0f;
            gameEngine.GetPlayerRank(currentSubFilter, 1, false);
        } else {
            // COALITIONS
            coaRankScript.SetSubFilter(currentSubFilter);
        }
    }


    /// <summary>
    /// Acts on the first row whose userId matches and whose coalitionId is still 10000. It stores
    /// the received coalitionId, then takes the name from coalInfoMessages if that id is cached.
    /// Otherwise it requests coalition info, unless the received id is also 10000. The method stops
    /// after that row.
    /// </summary>
    private void HandleEngotherPlayerDataReceivedEvent(PlayerOthersDataGetMessage message) {
        for (int ii = 0; ii < rankItems.Count; ii++) {
            if (rankItems[ii].userId == message.userId && rankItems[ii].coalitionId == 10000) {
                bool fetchCoa = true;
                rankItems[ii].coalitionId = message.coalitionId;

                for (int zz = 0; zz < coalInfoMessages.Count; zz++) {
                    if (coalInfoMessages[zz].coalitionId == rankItems[ii].coalitionId) {
                        fetchCoa = false;
                        rankItems[ii].rankCoalitionName.text = coalInfoMessages[zz].name;
                        break;
                    }
                }

                if (fetchCoa && rankItems[ii].coalitionId != 10000) {
                    gameEngine.GetCoalitionInfo(rankItems[ii].coalitionId);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Every response is inserted at the front, even a repeat, so lookups find the latest one
    /// first. All rows with that coalitionId get the name, and if the id equals the player's
    /// coalition, so do myCoalitionInfo and the player's own row.
    /// </summary>
    private void HandleEngcoalitionInfoReceivedEvent(CoalitionInfosGetJSONMessage infos) {
        coalInfoMessages.Insert(0, infos);

        if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId) {
            myCoalitionInfo = infos;
        }

        for (int ii = 0; ii < rankItems.Count; ii++) {
            if (rankItems[ii].coalitionId == infos.coalitionId) {
                rankItems[ii].rankCoalitionName.text = infos.name;
            }
        }

        if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId) {
            // ours over here
            playerRanking.rankCoalitionName.text = infos.name;
        }
    }

    private void OnDestroy() {
        Log("WorldRankDialog::OnDestroy");
        GameEngine engine = GameEngine.Instance();
        if (engine != null) {
            engine.playerRankMessageEvent -= RanksAdded;
            engine.coalitionInfoReceivedEvent -= HandleEngcoalitionInfoReceivedEvent;
            engine.otherPlayerDataReceivedEvent -= HandleEngotherPlayerDataReceivedEvent;
        }

        // The player card is removed only if this dialog launched one. The coalition card is
        // removed whenever uiManager exists.
        if (currentPlayerCard != null && uiManager != null) {
            uiManager.RemovePlayerCard();
        }

        if (uiManager != null) {
            uiManager.RemoveCoalitionCard();
        }
    }

    protected virtual void CloseDialog(int buttonId) {
        Log("WorldRankDialog::CloseDialog");
        UIManager uiMngr = gameEngine.uiManager;
        uiMngr.RemoveCurrentDialog(true);
    }

    /// <summary>
    /// In the coalition view this forwards to the coalition script. Otherwise it launches a player
    /// card once, reuses it on later clicks, and passes id to it as an unsigned user id.
    /// </summary>
    private void HandlePlayerClickedEvent(int id) {
        LogError("WorldRankDialog::HandlePlayerClickedEvent - player clicked: " + id);

        if (currentFilter == SelectedFilter.CoalitionRanking) {
            if (coaRankScript != null) {
                coaRankScript.OwnCoalitionClicked();
            }
        } else {
            if (currentPlayerCard == null) {
                currentPlayerCard = uiManager.LaunchPlayerCard();
            }

            currentPlayerCard.SetValues((uint)id);
        }
    }

    /// <summary>
    /// The index argument is ignored. This resets the same paging state as a sub-filter change,
    /// sets scrollToOwnIndex, and requests from rank 1.
    /// </summary>
    private void ScrollToOwn(int index) {
        LogError("WorldrankDialog::ScrollToOwn");
        ClearAllRanks(myTable);
        scrollToOwnIndex = true;
        currentToppesIndex = 0;
        scrollToIndexWhenAvailable = true;
        initRanks = true;
        gameEngine.GetPlayerRank(currentSubFilter, 1, false);
    }

    /// <summary>
    /// Removes the player-click handler from the own-rank row and hands isActive to the coalition
    /// script. It then updates colours and title and has the script load rankings for the current
    /// sort.
    /// </summary>
    private void CoalitionsRankingsClicked() {
        playerRanking.GetComponent<ButtonInitScript>().buttonClickedEvent -= HandlePlayerClickedEvent;
        waitForResponse = false;
        isActive = false;
        coaRankScript.isActive = true;
        currentFilter = SelectedFilter.CoalitionRanking;
        CheckFilterColorsAndTitle();
        currentToppesIndex = 0;
        coaRankScript.currentFilter = RankDialogBase.SelectedFilter.CoalitionRanking;
        coaRankScript.GetRanks(currentSubFilter);
    }

    /// <summary>
    /// Mirrors CoalitionsRankingsClicked. The dialog becomes the active side, the own-value label
    /// follows the sort, and the table is cleared before requesting from rank 1.
    /// </summary>
    private void PlayerRankingsClicked() {
        waitForResponse = false;
        isActive = true;
        coaRankScript.currentFilter = RankDialogBase.SelectedFilter.PlayerRanking;
        coaRankScript.isActive = false;
        currentFilter = SelectedFilter.PlayerRanking;
        CheckFilterColorsAndTitle();

        if (GameEngineLib.EnumRanksSort.g_RANKS_SORT_POP == currentSubFilter) {
            myPopLabel.text = "Pop.";
        } else if (GameEngineLib.EnumRanksSort.g_RANKS_SORT_LOOT == currentSubFilter) {
            myPopLabel.text = "Loot";
        }

        ClearAllRanks(myTable);
        currentToppesIndex = 0;
        scrollToIndexWhenAvailable = true;
        initRanks = true;
        gameEngine.GetPlayerRank(currentSubFilter, 1, true);
    }

    private void CheckVisibility() {
        coalitionRanks.SetActive(currentFilter == SelectedFilter.CoalitionRanking);
        playerRanks.SetActive(currentFilter == SelectedFilter.PlayerRanking);
    }

    private void CheckFilterColorsAndTitle() {
        // The button tied to the active filter takes origHoverColor as its sprite and default
        // colour and white on hover, and the other button takes the reverse. For example, with
        // PlayerRanking active, coaRankButton shows origHoverColor and myCoaBtn shows white.
        coaRankButton.hover = currentFilter == SelectedFilter.PlayerRanking ? Color.white : origHoverColor;
        myCoaBtn.hover = currentFilter == SelectedFilter.CoalitionRanking ? Color.white : origHoverColor;
        coaRankButton.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.PlayerRanking ? origHoverColor : Color.white;
        myCoaBtn.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.CoalitionRanking ? origHoverColor : Color.white;
        coaRankButton.defaultColor = currentFilter == SelectedFilter.PlayerRanking ? origHoverColor : Color.white;
        myCoaBtn.defaultColor = currentFilter == SelectedFilter.CoalitionRanking ? origHoverColor : Color.white;

        // Relies on the parent object having a MainLeftScrollDialogScript whose dialogHeader shows
        // the title. Any other filter value leaves the title empty.
        UILabel titleLabel = gameObject.transform.parent.GetComponent<MainLeftScrollDialogScript>().dialogHeader;
        switch (currentFilter) {
            case SelectedFilter.CoalitionRanking:
                titleLabel.text = Language.Get("%%TITLE_COALITIONS_RANK");
                break;
            case SelectedFilter.PlayerRanking:
                titleLabel.text = Language.Get("%%TITLE_PLAYERS_RANK");
                break;
            default:
                titleLabel.text = string.Empty;
                break;
        }
        // Runs last so the player and coalition panels switch to match currentFilter.
        CheckVisibility();
    }

    private void ToEnd() {
        if (currentFilter != RankDialogBase.SelectedFilter.PlayerRanking) {
            coaRankScript.ToEnd();
            return;
        }

        // isActive is cleared while the table is emptied and set again before the request is sent.
        isActive = false;

        ClearAllRanks(myTable);

        isActive = true;

        // Requests the last page and does nothing while lastRank is negative. Loot starts at
        // GameEngine.lootRankLimit minus maxItemsVisible. Population with lastRank 500 and
        // maxItemsVisible 10 starts at 490. With lastRank 6, 6 - 10 is negative, so it starts at
        // 0.
        if (lastRank >= 0) {
            if (currentSubFilter == EnumRanksSort.g_RANKS_SORT_LOOT) {
                gameEngine.GetPlayerRank(currentSubFilter, (ushort)(GameEngine.lootRankLimit - maxItemsVisible), (byte)maxItemsVisible, true);
            } else {
                if ((lastRank - maxItemsVisible) < 0) {
                    gameEngine.GetPlayerRank(currentSubFilter, 0, (byte)maxItemsVisible, true);
                } else {
                    gameEngine.GetPlayerRank(currentSubFilter, (ushort)(lastRank - maxItemsVisible), (byte)maxItemsVisible, true);
                }
            }
        }
    }

    private void ToPrev() {
        if (currentFilter != RankDialogBase.SelectedFilter.PlayerRanking) {
            coaRankScript.ToPrev();
            return;
        }

        isActive = false;

        // Turns currentToppesIndex from a rank into the list position of the row holding that
        // rank. If no row matches, the value is left unchanged.
        for (int ii = 0; ii < rankItems.Count; ii++) {
            if (rankItems[ii].currentRank == currentToppesIndex) {
                currentToppesIndex = ii;
                break;
            }
        }

        scrollToIndexWhenAvailable = true;

        isActive = true;

        // With a first shown rank of 25 and maxItemsVisible 10, this requests 10 rows from rank 15
        // and sets currentToppesIndex to 15. With rank 7, 7 - 10 is negative, so it reloads from
        // rank 1 and sets the index to 0.
        if (currentToppesIndex >= 0 && currentToppesIndex < rankItems.Count) {
            if ((rankItems[currentToppesIndex].currentRank - maxItemsVisible) < 0) {
                gameEngine.GetPlayerRank(currentSubFilter, 1, true);
                currentToppesIndex = 0;
            } else {
                gameEngine.GetPlayerRank(currentSubFilter, (rankItems[currentToppesIndex].currentRank - maxItemsVisible), (byte)maxItemsVisible, true);
                currentToppesIndex = rankItems[currentToppesIndex].currentRank - maxItemsVisible;
            }
        }
    }

    private void ToNext() {
        if (currentFilter != RankDialogBase.SelectedFilter.PlayerRanking) {
            coaRankScript.ToNext();
            return;
        }

        isActive = false;

        // Keeps the original value so it can be restored when no next page is requested.
        int tmp = currentToppesIndex;
        for (int ii = 0; ii < rankItems.Count; ii++) {
            if (rankItems[ii].currentRank == currentToppesIndex) {
                currentToppesIndex = ii;
                break;
            }
        }

        scrollToIndexWhenAvailable = true;

        isActive = true;

        // Requests the next page only when it starts below lastRank, and adds GetPlayerRank's
        // return value to the index. For example, rank 40 with 10 visible and lastRank 100
        // requests from 50. With lastRank 45, 50 is not below 45, so the saved index is restored.
        if (currentToppesIndex >= 0 && currentToppesIndex < rankItems.Count && ((rankItems[currentToppesIndex].currentRank + maxItemsVisible) < lastRank)) {
            currentToppesIndex += gameEngine.GetPlayerRank(currentSubFilter, (rankItems[currentToppesIndex].currentRank + maxItemsVisible), (byte)maxItemsVisible, true);
        } else {
            currentToppesIndex = tmp;
        }
    }

    private void ToStart() {
        if (currentFilter != RankDialogBase.SelectedFilter.PlayerRanking) {
            coaRankScript.ToStart();
            return;
        }

        isActive = false;

        // Resets to the first page and empties the table before requesting maxItemsVisible rows
        // for the current sort.
        currentToppesIndex = 0;
        scrollToIndexWhenAvailable = true;
        ClearAllRanks(myTable);

        isActive = true;
        gameEngine.GetPlayerRank(currentSubFilter, (byte)maxItemsVisible, true);
    }
}
