/*
 * Drives the inbox popup: a table of conversation partners built from the game engine's inbox
 * headers, a table of message rows for the chosen partner, and a reply input. Filter buttons set
 * currentFilter, which TypeFitsToFilter applies whenever senders or messages are admitted.
 * SenderClicked gathers one partner's messages into currentlyOpenMessages. Update then renders
 * them into rows one per frame, and pages them in blocks of maxCurrentMessages as the user drags
 * past either end of the scroll. Engine events for headers, report data, removals, read state,
 * coalition data and player names keep senders, rows and unread counters current, and unsent text
 * is kept per conversation id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngineLib;

/// <summary>
/// Control for inbox message panel.
/// </summary>
public class InboxHeaderListOSD : Popup
{
    /// <summary>
    /// filter types
    /// </summary>
    public enum SelectedFilter {
        None = 0,
        Favorites = 1,
        BattleReports = 2,
        PrivateMessages = 3,
        Trades = 4,
        Coalitions = 5,
    }

    /// <summary>
    /// The list row prefab.
    /// </summary>
    public GameObject listRowPrefab;
    
    /// <summary>
    /// The input frame sprite.
    /// </summary>
    public UISprite inputFrameSprite;

    /// <summary>
    /// The table holding the list of senders.
    /// </summary>
    public GameObject myTable;
    /// <summary>
    /// The title label of the list.
    /// </summary>
    public UILabel titleLabel;
    
    /// <summary>
    /// The no messages label.
    /// </summary>
    public UILabel noMessagesLabel;
    
    /// <summary>
    /// The messages panel.
    /// </summary>
    public UIDraggablePanel messagesPanel;
    
    /// <summary>
    /// UIPanel of messagesPanel, fetched in Start. Update shrinks its clip range and moves it down
    /// as the input frame sprite grows, so the message list does not sit under a taller input box.
    /// </summary>
    private UIPanel messagesClipPanel;

    /// <summary>
    /// The messages table.
    /// </summary>
    public GameObject messagesTable;
    /// <summary>
    /// The messages row prefab.
    /// </summary>
    public GameObject messagesRowPrefab;

    /// <summary>
    /// Id of the open conversation. Positive values are player or NPC ids, with 20 standing for the
    /// local player after AddIfNewer remaps the player's own id. The negated coalition id selects
    /// coalition chat, which is why checks of currentlyOpenId &lt;= 0 mean coalition chat is open.
    /// The same id keys unsentContent and decides which incoming headers and report data belong to
    /// the visible thread.
    /// </summary>
    private int currentlyOpenId;

    /// <summary>
    /// The send button.
    /// </summary>
    public ButtonInitScript sendButton;
    /// <summary>
    /// The send input.
    /// </summary>
    public UIInput sendInput;
    /// <summary>
    /// The send input extender.
    /// </summary>
    public UIInputExtender sendInputExtender;

    /// <summary>
    /// Data of each message in the open conversation that passed the filter, kept sorted newest
    /// first by time. Update renders it by position through itemCount, so replacing this list in
    /// SenderClicked has to go together with ParseCurrentlyOpenMessages resetting that cursor.
    /// </summary>
    private List<InboxMessageData> currentlyOpenMessages = new List<InboxMessageData>();

    /// <summary>
    /// Rendered rows of the open conversation. Each row's time is uint.MaxValue minus the message
    /// time, so the ascending sort in ParseCurrentIndex puts the newest message first, and
    /// ordinalIndex is renumbered to match the row's position. Paging in Update and
    /// SetMessagesVisibleByIndex indexes this list by page times maxCurrentMessages.
    /// </summary>
    List<MessageDetails> currentMessageDetails = new List<MessageDetails>();

    private string previousString = string.Empty;

    /// <summary>
    /// One entry per conversation partner; NPC ids in the grouped ranges share a single entry.
    /// Paths that build buttons sort it by latestMessage descending first, which is why made-up
    /// dates such as uint.MaxValue for coalition chat decide where a row appears.
    /// </summary>
    List<Senders> senders = new List<Senders>();

    /// <summary>
    /// Snapshot of gameEngine.InboxMessages(), fetched again in Start, PopulateSendersList and
    /// SenderClicked before being walked.
    /// </summary>
    List<InboxMessageData> myMessages;

    /// <summary>
    /// currentFilter is the filter TypeFitsToFilter applies right now. currentMainFilter remembers
    /// the last category button chosen, so HandleAllSendersBtnClicked can put it back after the
    /// coalition member view switched currentFilter to Coalitions.
    /// </summary>
    private SelectedFilter currentFilter = SelectedFilter.PrivateMessages;
    private SelectedFilter currentMainFilter = SelectedFilter.PrivateMessages;
    private bool targetToMessages;

    /// <summary>
    /// Button colors read from the scene in Start, before any selection styling is applied.
    /// CheckFilterColorsAndTitle and CheckSenderFilterColors swap between these and white to mark
    /// the selected button; the green values only hold until Start runs.
    /// </summary>
    private Color origHoverColor = Color.green;
    private Color origHoverColorSenders = Color.green;
    private Color origSendersSpriteColor = Color.green;
    private Color origSendersDefaultColor = Color.green;

    /// <summary>
    /// Name of the open partner, set in SenderClicked and used in the raid-defend defeat title when
    /// another player was the first defender.
    /// </summary>
    private string selectedSenderName = string.Empty;

    /// <summary>
    /// Set at the end of Start. Until then SetNewReceiver only parks its arguments in
    /// tempSenderName and tempSenderId, and Update replays them once this is true.
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// Receiver parked by a SetNewReceiver call made before Start finished; an empty name means
    /// nothing is parked.
    /// </summary>
    uint tempSenderId;
    string tempSenderName = string.Empty;

    /// <summary>
    /// The max current messages.
    /// </summary>
    public int maxCurrentMessages = 30;

    /// <summary>
    /// Index into currentlyOpenMessages of the next message Update renders.
    /// ParseCurrentlyOpenMessages resets it to 0 after SenderClicked rebuilds the list, and Update
    /// advances it by one per frame.
    /// </summary>
    private int itemCount;
    private int currentIndexOfItem;
    /// <summary>
    /// Guard for the per-frame rendering in Update. SenderClicked sets it while it rebuilds the
    /// open conversation and clears it once the messages are gathered, so Update does not render
    /// from a list that is being replaced.
    /// </summary>
    private bool isParsing;

    /// <summary>
    /// Accent color used for sender names with ids from 1 to 999 and passed to SetSelected for the
    /// highlighted row.
    /// </summary>
    private Color32 gameAdminAccentColor = UIFontStyle.ErrorFontColorDark();

    /// <summary>
    /// NPC id bounds. IsNpcId and the Senders constructor treat minNpcId up to 2999 as the grouped
    /// NPC range. The Senders constructor flags 3000 up to maxNpcId, excluded, as the campaign
    /// group, while AddIfNewer groups campaign ids with the literal bounds 3000 and 9999.
    /// </summary>
    static public int minNpcId = 1000;
    static public int maxNpcId = 9999;

    /// <summary>
    /// Report ids still unread, one list for all types and one per category.
    /// HandleFilterUnreadNumbers keeps each free of duplicates, and SetUnreadAmounts shows their
    /// counts on the filter items.
    /// </summary>
    private List<string> allMessagesUnread = new List<string>();
    private List<string> messagesUnread = new List<string>();
    private List<string> brUnread = new List<string>();
    private List<string> tradesUnread = new List<string>();
    GameObject fetchMore;

    /// <summary>
    /// Messages whose rows need rendering again after new data arrived, sorted newest first. Update
    /// renders the head once per frame, and ClearMessagesTable empties it when the conversation
    /// changes.
    /// </summary>
    private List<InboxMessageData> reParseList = new List<InboxMessageData>();

    /// <summary>
    /// The all selected button.
    /// </summary>
    public ButtonInitScript allSelectedBtn;
    /// <summary>
    /// The favorites selected button.
    /// </summary>
    public ButtonInitScript favoritesSelectedBtn;
    /// <summary>
    /// The unread messages selected button.
    /// </summary>
    public ButtonInitScript unreadMessagesSelectedBtn;
    /// <summary>
    /// The battle reports selected button.
    /// </summary>
    public ButtonInitScript battleReportsSelectedBtn;
    /// <summary>
    /// The trade messages selected button.
    /// </summary>
    public ButtonInitScript tradeMessagesSelectedBtn;
    /// <summary>
    /// The coa reports selected button.
    /// </summary>
    public ButtonInitScript coaReportsSelectedBtn;
    /// <summary>
    /// The all players selected button.
    /// </summary>
    public ButtonInitScript allPlayersSelectedBtn;

    /// <summary>
    /// The all unread item.
    /// </summary>
    public MessageFilterItemScript allUnreadItem;
    /// <summary>
    /// The messages unread item.
    /// </summary>
    public MessageFilterItemScript messagesUnreadItem;
    /// <summary>
    /// The br unread item.
    /// </summary>
    public MessageFilterItemScript brUnreadItem;
    /// <summary>
    /// The trades unread item.
    /// </summary>
    public MessageFilterItemScript tradesUnreadItem;

    /// <summary>
    /// The sender selection filter.
    /// </summary>
    public GameObject senderSelection;

    /// <summary>
    /// Member ids of the player's coalition, appended each time a member list for it arrives. In
    /// the Coalitions filter a plain private message is admitted when its sender is in this list.
    /// </summary>
    private List<uint> myCoalitionMembers = new List<uint>();
    /// <summary>
    /// Empty until coalition info arrives. While empty, the coalition chat row has no title and the
    /// views that need it request the info again; once set, SetCoalitionChatButton can label the
    /// row directly.
    /// </summary>
    private string myCoalitionName = string.Empty;

    /// <summary>
    /// True for the normal partner list, false while the coalition member view is shown. It decides
    /// whether coalition replies fetch member names, whether presence markers appear, and whether
    /// send-to-all is offered.
    /// </summary>
    private bool allSendersSelected = true;

    /// <summary>
    /// The messages content panel.
    /// </summary>
    public UIDraggablePanel messagesContentPanel;
    /// <summary>
    /// Page of rows shown, each page holding maxCurrentMessages rows; SenderClicked resets it to 0.
    /// </summary>
    private int currentPageIndex;

    /// <summary>
    /// Header title to put back when the coalition member view is left.
    /// </summary>
    private string prevHeaderText = string.Empty;

    /// <summary>
    /// Panel geometry captured in Start before Update first changes it. Update computes from these,
    /// not from the current values, so repeated changes of the input size do not add up.
    /// </summary>
    private float originalMessagesPanelY;
    private float originalMessagesPanelYPos;
    private float originalMessagesPanelHeight;
    private float previousFrameSpriteScaleY;
    /// <summary>
    /// The use enter for send label.
    /// </summary>
    public UILabel useEnterForSendLabel;
    private bool inputsPreviousState;
    /// <summary>
    /// The use enter for send box.
    /// </summary>
    public UICheckbox useEnterForSendBox;

    /// <summary>
    /// The send to all container.
    /// </summary>
    public GameObject sendToAllContainer;
    /// <summary>
    /// The send to all box.
    /// </summary>
    public UICheckbox sendToAllBox;
    /// <summary>
    /// The send to all label.
    /// </summary>
    public UILabel sendToAllLabel;

    /// <summary>
    /// Input frame sprite's y scale at Start; the difference between it and the current scale is
    /// how far the message panel is moved.
    /// </summary>
    float originalInputBgHeigth;

    /// <summary>
    /// Asks Update to reposition the sender table once more on the next frame, after Destroy has
    /// removed the old rows.
    /// </summary>
    private bool delayedSenderListReposition;

    private float coaResendRemaining = 5;
    private string coaText = string.Empty;

    /// <summary>
    /// Latest data and member list of the player's coalition. Until currentCoaData arrives, leader
    /// and deputy icons, presence markers and send-to-all stay off, and member lists are dropped.
    /// </summary>
    CoalitionDataGetMessage currentCoaData;
    CoalitionMemberListGetMessage currentCoaMembers;
    /// <summary>
    /// Set by the send button so InputSubmitted sends even when the checked useEnterForSendBox
    /// turns an Enter submit into a newline; InputSubmitted clears it.
    /// </summary>
    private bool skipEnterCheck;
    /// <summary>
    /// Makes Update select the input again on the next frame after Enter inserted a newline.
    /// </summary>
    private bool selectInputAgain;
    /// <summary>
    /// Mouse y from the last frame the button was held, reset to NaN when it is released. Update
    /// compares it with the current y to tell the drag direction at the scroll ends.
    /// </summary>
    private float prevMouseYPos = float.NaN;
    /// <summary>
    /// Unread report ids in the open conversation whose read marking SetMessageRead deferred
    /// because the view was away from the newest rows; Update marks them read when the user drags
    /// at the top of the first page.
    /// </summary>
    private List<string> unreadMessageInOpenMessages = new List<string>();
    /// <summary>
    /// Names from the player name replies, used to address each member when a message is sent to
    /// the whole coalition.
    /// </summary>
    private List<PlayerNamesGetJSONMessage.PlayerInfo> playerInfoCache = new List<PlayerNamesGetJSONMessage.PlayerInfo>();

    /// <summary>
    /// Unsent draft text keyed by conversation id, written by StoreUnfinishedConversationInput and
    /// read by GetStoredInput.
    /// </summary>
    private Dictionary<int, string> unsentContent = new Dictionary<int, string>();
    /// <summary>
    /// When true, the next coalition data reply skips requesting names and members and resets this
    /// flag.
    /// </summary>
    private bool dontGetCoalitionMembers;
    private int coaCount;
    /// <summary>
    /// Report ids of visible rows still waiting for data. ParseCurrentIndex adds to it,
    /// GetRemainingData fetches them in one batch, and arriving data or removals take ids out.
    /// </summary>
    List<string> pendingData = new List<string>();


    /// <summary>
    /// Detaches the engine and button handlers when the popup is destroyed, so the engine stops
    /// calling into this object.
    /// </summary>
    private void OnDestroy()
    {
        // gameEngine is assigned in Start, so this check covers a popup destroyed before Start
        // ran.
        if (gameEngine != null)
        {
            gameEngine.messageDataReceived -= MessageDataReceived;
            gameEngine.messageHeaderReceived -= MessageHeaderReceived;
            gameEngine.messageRemoved -= MessageRemoved;
            gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
            gameEngine.messageSetToReadEvent -= HandlemessageSetToReadEvent;
            gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
            gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
            gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
            // Both player name handlers are removed, the cache-only one and the one that adds
            // member rows, since either may still be attached.
            gameEngine.playerNamesReceivedEvent -= HandleGetPlayerNames;
            gameEngine.inboxMessageReportIdChangedEvent -= HandleGameEngineinboxMessageReportIdChangedEvent;
        }

        allSelectedBtn.buttonClickedEvent -= HandleAllSelectedBtnbuttonClickedEvent;
        favoritesSelectedBtn.buttonClickedEvent -= HandleFavoritesSelectedBtnbuttonClickedEvent;
        sendInput.onSubmit -= NGuiInputSubmit;

    }

    /// <summary>
    /// Setup order matters. Panel geometry is read before Update changes it, button colors are
    /// cached before the first selection styling, and isInitialized is set only after the default
    /// view is built, so a SetNewReceiver issued earlier is parked and replayed by Update.
    /// </summary>
    void Start()
    {
        gameEngine = GameEngine.Instance();

        noMessagesLabel.text = Language.Get("%%DESCR_NO_MESSAGES");

        // Coalition handlers are attached before the default view is built, because the view below
        // may request coalition info and its reply must find them.
        gameEngine.inboxMessageReportIdChangedEvent += HandleGameEngineinboxMessageReportIdChangedEvent;
        gameEngine.coalitionMembersReceivedEvent += HandleGameEnginecoalitionMembersReceivedEvent;
        gameEngine.coalitionInfoReceivedEvent += HandleGameEnginecoalitionInfoReceivedEvent;

        // Clip range, panel position and input frame height are captured here as the base for the
        // resizing done in Update.
        messagesClipPanel = messagesPanel.GetComponent<UIPanel>();
        originalMessagesPanelY = messagesClipPanel.clipRange.y;
        originalMessagesPanelYPos = messagesClipPanel.gameObject.transform.localPosition.y;

        originalMessagesPanelY = messagesClipPanel.clipRange.y;
        originalMessagesPanelYPos = messagesClipPanel.gameObject.transform.localPosition.y;
        originalInputBgHeigth = inputFrameSprite.transform.localScale.y;
        originalMessagesPanelHeight = messagesClipPanel.clipRange.w;

        // The extender is used for text access only when it exists on the input and is enabled;
        // otherwise sendInputExtender keeps whatever the scene assigned.
        UIInputExtender inputEx = sendInput.gameObject.GetComponent<UIInputExtender>();
        if (inputEx != null && inputEx.enabled)
        {
            sendInputExtender = inputEx;
        }


        currentPageIndex = 0;
        // Shared Popup setup, then the world or town variant picked by the current view state.
        GuiCoreInit();

        targetToMessages = false;

        if (gUIStateManager.state == ViewStates.viewStates.worldView)
        {
            GuiWorldViewInit();
        }
        else
        {
            GuiTownViewInit();
        }

        // Message events are attached before the first population, so headers and data arriving
        // afterwards reach this list.
        gameEngine.messageDataReceived += MessageDataReceived;
        gameEngine.messageHeaderReceived += MessageHeaderReceived;
        gameEngine.messageRemoved += MessageRemoved;
        gameEngine.messageSetToReadEvent += HandlemessageSetToReadEvent;

        myMessages = gameEngine.InboxMessages();

        sendButton.buttonClickedEvent += SubmitCliked;
        sendButton.buttonLabel.text = Language.Get("%%BTN_SEND_SHORT");
        sendInput.onSubmit += NGuiInputSubmit;
        useEnterForSendLabel.text = Language.Get("%%TITLE_USE_ENTER_TO_SEND");
        sendToAllLabel.text = Language.Get("%%TITLE_SEND_ALL");
        allSelectedBtn.buttonClickedEvent += HandleAllSelectedBtnbuttonClickedEvent;
        favoritesSelectedBtn.buttonClickedEvent += HandleFavoritesSelectedBtnbuttonClickedEvent;
        unreadMessagesSelectedBtn.buttonClickedEvent += HandleMessagesSelectedBtnbuttonClickedEvent;
        battleReportsSelectedBtn.buttonClickedEvent += HandleBattleReportsSelectedBtnbuttonClickedEvent;
        tradeMessagesSelectedBtn.buttonClickedEvent += HandleTradeMessagesSelectedBtnbuttonClickedEvent;
        coaReportsSelectedBtn.buttonClickedEvent += HandleCoaReportsSelectedBtnbuttonClickedEvent;
        allPlayersSelectedBtn.buttonClickedEvent += HandleAllSendersBtnClicked;

        // Cached here, before HandleMessagesSelectedBtnbuttonClickedEvent below restyles the
        // buttons, so the cached values are the scene's own colors.
        origHoverColor = unreadMessagesSelectedBtn.gameObject.GetComponent<UIButton>().hover;
        origHoverColorSenders = coaReportsSelectedBtn.gameObject.GetComponent<UIButton>().hover;
        origSendersSpriteColor = coaReportsSelectedBtn.gameObject.GetComponent<UISprite>().color;
        origSendersDefaultColor = coaReportsSelectedBtn.gameObject.GetComponent<UIButton>().defaultColor;

        // Send-to-all stays hidden until coalition data shows the player is leader or deputy.
        sendToAllContainer.gameObject.SetActive(false);
        // Opens the private messages category as the default view; the id argument is not used by
        // that handler.
        HandleMessagesSelectedBtnbuttonClickedEvent(0);

        isInitialized = true;
        // The useEnterForSendBox starts unchecked and is hidden on mobile builds.
        useEnterForSendBox.isChecked = false;
        useEnterForSendBox.gameObject.SetActive(!gameEngine.IsMobileBuild());

        // Pushes the unread counts to the filter items when the default view produced no senders.
        if (senders.Count == 0)
        {
            SetUnreadAmounts();
        }
    }

    /// <summary>
    /// Counts unread totals again when the engine marks a message read.
    /// </summary>
    void HandlemessageSetToReadEvent(InboxMessageData data)
    {
        Log("InboxHeaderListOSD::HandlemessageSetToReadEvent");

        HandleFilterUnreadNumbers(data);
    }

    /// <summary>
    /// When the engine replaces a report id, open message data and rendered rows carrying the old
    /// id take the new one, so later removals, reparses and fetches by id still find them.
    /// </summary>
    private void HandleGameEngineinboxMessageReportIdChangedEvent(string old_id, string new_id)
    {
        // loop current open messages
        for (int i = 0; i < currentlyOpenMessages.Count; i++)
        {
            if (currentlyOpenMessages[i].reportDBId == old_id)
            {
                currentlyOpenMessages[i].reportDBId = new_id;
            }
        }

        // loop current open messages detail objects
        for (int i = 0; i < currentMessageDetails.Count; i++)
        {
            if (currentMessageDetails[i].reportDbId == old_id)
            {
                currentMessageDetails[i].reportDbId = new_id;

                // The description label's UIFontStyle is told to stop applying its set color;
                // ParseCurrentIndex set the error color on rows whose id contains the dummy id.
                currentMessageDetails[i].descriptionLabel.GetComponent<UIFontStyle>().DisableSetColor();
            }
        }
    }

    /// <summary>
    /// Handles coalition data for the player's coalition only. It detaches itself, so each request
    /// made with the handler attached is answered here once; replies for other coalitions leave it
    /// attached.
    /// </summary>
    void HandleGameEnginecoalitionDataReceivedEvent(CoalitionDataGetMessage infos)
    {
        if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId)
        {
            LogError("InboxHeaderListOSD::HandleGameEnginecoalitionDataReceivedEvent");
            gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDataReceivedEvent;
            currentCoaData = infos;

            // Leader plus any non-zero deputy ids, so their names are fetched together.
            List<uint> leaders = new List<uint>();
            leaders.Add(infos.leaderId);

            if (infos.deputy1Id != 0)
            {
                leaders.Add(infos.deputy1Id);
            }
            if (infos.deputy2Id != 0)
            {
                leaders.Add(infos.deputy2Id);
            }

            // In the coalition member view this starts the chain that fills the list: the leaders'
            // names now, then the member list, whose handler fetches the other names. Detaching
            // before attaching keeps the names handler attached once.
            if (!dontGetCoalitionMembers && !allSendersSelected)
            {
                gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
                gameEngine.playerNamesReceivedEvent += HandleGameEngineplayerNamesReceivedEvent;

                gameEngine.GetPlayerNames(leaders.ToArray());
                gameEngine.GetCoalitionMembers(gameEngine.PlayerDetails().coalitionId);
            }
            else
            {
                // A suppressed reply, or one outside the member view, only clears the suppression
                // flag.
                dontGetCoalitionMembers = false;
            }

            // Send-to-all is offered only with coalition chat open, inside the member view, and
            // when the player is leader or a deputy.
            if (currentlyOpenId <= 0 && !allSendersSelected)
            {
                if (currentCoaData != null)
                {
                    if (IsOnCoalitionLead(gameEngine.PlayerId()))
                    {
                        sendToAllContainer.gameObject.SetActive(true);
                    }
                    else
                    {
                        sendToAllContainer.gameObject.SetActive(false);
                    }
                }
                else
                {
                    sendToAllContainer.gameObject.SetActive(false);
                }
            }
            else
            {
                sendToAllContainer.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Cache-only names handler used when the full member list is fetched outside the member view;
    /// the names serve send-to-all.
    /// </summary>
    void HandleGetPlayerNames(PlayerNamesGetJSONMessage.PlayerInfo[] infos)
    {
        playerInfoCache.AddRange(infos);
    }

    /// <summary>
    /// Names handler for the coalition member view. Each name except the player's becomes a sender
    /// with a made-up date of uint.MaxValue minus the current sender count, so names keep their
    /// arrival order below the coalition row: with 2 senders, a new first name gets uint.MaxValue -
    /// 2 and a new second one uint.MaxValue - 3. Afterwards it rebuilds the table, reopens the
    /// current conversation and detaches itself, so another reply needs a fresh subscription.
    /// </summary>
    void HandleGameEngineplayerNamesReceivedEvent(PlayerNamesGetJSONMessage.PlayerInfo[] infos)
    {
        LogError("InboxHeaderListOSD::HandleGameEngineplayerNamesReceivedEvent, infos length: " + infos.Length);

        playerInfoCache.AddRange(infos);

        for (int i = 0; i < infos.Length; i++)
        {
            if (infos[i].userId != gameEngine.PlayerId())
            {
                // skipFilter is true so member rows appear under any filter; isRead 1 keeps them
                // from showing as unread, and ids in the NPC ranges are merged into group entries
                // instead.
                int ind = AddIfNewer((int)infos[i].userId, (uint)(uint.MaxValue - senders.Count), infos[i].name, 1, 100, false, false, true);
                Log("InboxHeaderListOSD::HandleGameEngineplayerNamesReceivedEvent, adding player : " + infos[i].name + ", id: " + infos[i].userId + ", to index: " + ind);
            }
        }

        senders.Sort(delegate(Senders x, Senders y)
        {
            return y.latestMessage.CompareTo(x.latestMessage);
        });

        ReBuildSendersTable();
        SenderClicked(currentlyOpenId);
        myTable.GetComponent<UITable>().Reposition();

        delayedSenderListReposition = true;
        gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
    }

    /// <summary>
    /// Replaces every button of the sender table with new ones built from senders, including
    /// leader, deputy and presence markers. Callers sort senders before calling.
    /// </summary>
    private void ReBuildSendersTable()
    {
        for (int i = 0; i < myTable.transform.childCount; i++)
        {
            myTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonClickedEvent -= SenderClicked;
            // Destroy takes effect at the end of the frame, so children keep their indices during
            // the loop, and DetachChildren then empties the table at once for the rows added
            // below.
            Destroy(myTable.transform.GetChild(i).gameObject);
        }
        myTable.transform.DetachChildren();

        myTable.GetComponent<UITable>().Reposition();
        foreach (var sender in senders)
        {
            if (sender.senderId != gameEngine.PlayerId())
            {
                GameObject msgOption = NGUITools.AddChild(myTable, listRowPrefab);
                ButtonInitScript buttonScript = msgOption.GetComponent<ButtonInitScript>();
                // Ids 1 to 999 are drawn in the accent color.
                if (sender.senderId > 0 && sender.senderId < 1000)
                {
                    buttonScript.buttonLabel.GetComponent<UIFontStyle>().SetColor(gameAdminAccentColor);
                }
                buttonScript.buttonLabel.text = sender.senderName;
                buttonScript.buttonId = sender.senderId;
                buttonScript.GetComponent<SenderButtonScript>().SetUnread((sender.isRead == 0));

                // A leaderId of 0 is excluded so a sender with id 0 is not marked as leader.
                if (currentCoaData != null && sender.senderId == (int)currentCoaData.leaderId && currentCoaData.leaderId != 0)
                {
                    buttonScript.GetComponent<SenderButtonScript>().coaLeaderIcon.gameObject.SetActive(true);
                }

                // Presence markers appear only for coalition members while the member view is
                // shown.
                if (currentCoaData != null && gameEngine.CoaEngine().IsMember((uint)sender.senderId) && !allSendersSelected)
                {
                    byte lastloggedIn = gameEngine.CoaEngine().LastLoggedIn((uint)sender.senderId);
                    buttonScript.GetComponent<SenderButtonScript>().presence.gameObject.SetActive(true);
                    buttonScript.GetComponent<SenderButtonScript>().presence.SetPresence(lastloggedIn);
                }

                // is coa dep
                if (currentCoaData != null)
                {
                    // Either deputy id marks the row with the deputy icon; sender id 0 is excluded
                    // as for the leader.
                    if ((uint)sender.senderId == currentCoaData.deputy1Id || (uint)sender.senderId == currentCoaData.deputy2Id)
                    {
                        if (sender.senderId > 0)
                        {
                            buttonScript.GetComponent<SenderButtonScript>().coaDepIcon.gameObject.SetActive(true);
                        }
                        if (sender.senderId > 0)
                        {
                            buttonScript.GetComponent<SenderButtonScript>().coaDepIcon.gameObject.SetActive(true);
                        }
                    }
                }

                buttonScript.buttonClickedEvent += SenderClicked;
            }
        }
    }


    /// <summary>
    /// Handles a coalition member list. It needs currentCoaData first, since IsOnCoalitionLead
    /// reads it, so a list arriving before the data is dropped; lists for other coalitions are only
    /// logged.
    /// </summary>
    void HandleGameEnginecoalitionMembersReceivedEvent(CoalitionMemberListGetMessage infos)
    {
        LogError("InboxHeaderListOSD::HandleGameEnginecoalitionMembersReceivedEvent, count: " + infos.memberList.Length);

        if (currentCoaData == null)
        {
            LogError("InboxHeaderListOSD::HandleGameEnginecoalitionMembersReceivedEvent, current coa data null");
            return;
        }

        if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId)
        {
            // Appended to what earlier replies added; the list is only read with Contains.
            myCoalitionMembers.AddRange(infos.memberList);

            currentCoaMembers = infos;

            // In the member view, names of non-leaders go to the row-adding handler, since leaders
            // were requested by the data handler; otherwise every member's name goes to the
            // cache-only handler for send-to-all.
            if (!allSendersSelected)
            {
                List<uint> ids = new List<uint>();

                for (int i = 0; i < infos.memberList.Length; i++)
                {
                    if (!IsOnCoalitionLead(infos.memberList[i]))
                    {
                        ids.Add(infos.memberList[i]);
                    }
                }

                gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
                gameEngine.playerNamesReceivedEvent += HandleGameEngineplayerNamesReceivedEvent;

                LogError("InboxHeaderListOSD::HandleGameEnginecoalitionMembersReceivedEvent - get names: " + ids.Count);

                gameEngine.GetPlayerNames(ids.ToArray());
            }
            else
            {
                gameEngine.playerNamesReceivedEvent -= HandleGetPlayerNames;
                gameEngine.playerNamesReceivedEvent += HandleGetPlayerNames;
                gameEngine.GetPlayerNames(infos.memberList);
            }
        }
        else
        {
            LogError("InboxHeaderListOSD::HandleGameEnginecoalitionMembersReceivedEvent - not my coalition");
        }
    }

    /// <summary>
    /// Handles coalition info. For the player's coalition it stores the name and, when the name is
    /// not empty, creates or relabels the coalition chat row.
    /// </summary>
    void HandleGameEnginecoalitionInfoReceivedEvent(CoalitionInfosGetJSONMessage infos)
    {
        LogError("InboxHeaderListOSD::HandleGameEnginecoalitionInfoReceivedEvent");

        if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId)
        {
            myCoalitionName = infos.name;
        }

        if (infos.coalitionId == gameEngine.PlayerDetails().coalitionId && myCoalitionName != string.Empty)
        {
            SetCoalitionChatButton(infos.name);
        }
    }

    /// <summary>
    /// Makes sure a coalition chat row exists, with id equal to the negated coalition id, labels it
    /// with the formatted coalition name and reopens the current conversation. Example: coalition
    /// 42 gets row id -42 and the date uint.MaxValue, so the row sorts above any real message date.
    /// </summary>
    void SetCoalitionChatButton(string name)
    {
        // AddIfNewer returns -1 here only when it appended a new entry, because skipFilter is set
        // and negative ids miss the NPC branches; an existing entry returns its index and is
        // renamed because isAlliance is true.
        int ind = AddIfNewer(-1 * gameEngine.PlayerDetails().coalitionId, uint.MaxValue, string.Format(Language.Get("%%TITLE_COALITION_NAME_CHAT"), name), 1, 110, false, true, true);

        if (ind == -1)
        {
            
            // The new entry is the last in senders; a button is created for it, then the list is
            // sorted and the table rebuilt.
            Senders last = senders[senders.Count - 1];
            GameObject msgOption = NGUITools.AddChild(myTable, listRowPrefab);
            ButtonInitScript buttonScript = msgOption.GetComponent<ButtonInitScript>();
            buttonScript.buttonLabel.text = last.senderName;
            buttonScript.buttonId = last.senderId;
            buttonScript.buttonClickedEvent += SenderClicked;
            buttonScript.GetComponent<SenderButtonScript>().SetUnread((last.isRead == 0));
            buttonScript.GetComponent<SenderButtonScript>().coaLeaderIcon.gameObject.SetActive(false);
            buttonScript.GetComponent<SenderButtonScript>().coaDepIcon.gameObject.SetActive(false);
            if (buttonScript.buttonId == currentlyOpenId)
            {
                buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(true, gameAdminAccentColor);
            }
            else
            {
                buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(false, gameAdminAccentColor);
            }

            senders.Sort(delegate(Senders x, Senders y)
            {
                return y.latestMessage.CompareTo(x.latestMessage);
            });

            ReBuildSendersTable();
            myTable.GetComponent<UITable>().Reposition();
        }

        // Relabels the coalition row, which covers a row that existed with an empty title before
        // the name was known.
        for (int i = 0; i < myTable.transform.childCount; i++ )
        {
            ButtonInitScript buttonScript = myTable.transform.GetChild(i).GetComponent<ButtonInitScript>();
            if (buttonScript.buttonId == -1 * gameEngine.PlayerDetails().coalitionId)
            {
                buttonScript.buttonLabel.text = string.Format(Language.Get("%%TITLE_COALITION_NAME_CHAT"), myCoalitionName);
                break;
            }
        }

        myTable.GetComponent<UITable>().Reposition();

        delayedSenderListReposition = true;

        // Reopening reloads the thread, so coalition messages appear when the coalition row is the
        // open one.
        SenderClicked(currentlyOpenId);
    }

    /// <summary>
    /// Per-frame driver: replays a parked receiver, renders one open message and one reparse entry,
    /// pages rows when the user drags at the scroll ends, resizes the message panel to the input
    /// box, and applies the delayed reposition and input focus.
    /// </summary>
    void Update()
    {
        if (tempSenderName != string.Empty && isInitialized)
        {
            SetNewReceiver(tempSenderName, tempSenderId);
        }

        bool skipScrollCheck = false;

        // Rendering one message per frame spreads the cost over time: 45 open messages take 45
        // frames after SenderClicked resets itemCount to 0.
        if (itemCount >= 0 && itemCount < currentlyOpenMessages.Count)
        {
            if (!isParsing)
            {
                isParsing = true;

                ParseCurrentIndex(currentlyOpenMessages[itemCount]);

                itemCount++;

                isParsing = false;
            }
        }

        // Handle no messages available
        if (currentMessageDetails.Count == 0)
        {
            noMessagesLabel.gameObject.SetActive(true);
        }
        else
        {
            noMessagesLabel.gameObject.SetActive(false);
        }



        // Also one per frame, from the head of the queue, which holds the newest entry.
        if (reParseList.Count > 0)
        {
            if (!isParsing)
            {
                isParsing = true;

                ParseCurrentIndex(reParseList[0]);

                isParsing = false;

                reParseList.RemoveAt(0);
            }
        }

        // Releasing the button drops the drag reference.
        if (!Input.GetMouseButton(0))
        {
            prevMouseYPos = float.NaN;
        }

        if (!skipScrollCheck)
        {
            if (prevMouseYPos == float.NaN)
            {
                prevMouseYPos = Input.mousePosition.y;
            }
            else
            {
                // At the bottom of the scroll (value 1), dragging with the mouse y rising moves to
                // the next page if one exists. Example with 30 per page: on page 0 with 45 child
                // rows, 30 < 45 allows page 1; on page 1, 60 < 45 fails, so paging stops there.
                if (messagesContentPanel.verticalScrollBar.scrollValue == 1)
                {
                    // scroll further
                    if (
                        (prevMouseYPos - Input.mousePosition.y) < 0 &&
                        (currentPageIndex + 1) * maxCurrentMessages < messagesTable.transform.childCount &&
                        Input.GetMouseButton(0)
                        )
                    {
                        currentPageIndex++;

                        SetMessagesVisibleByIndex(true);
                    }
                }

                // At the top of the scroll (value 0), dragging with the mouse y falling goes back
                // one page while the page is above 0.
                if (messagesContentPanel.verticalScrollBar.scrollValue == 0)
                {
                    if ((prevMouseYPos - Input.mousePosition.y) > 0)
                    {
                        if (currentPageIndex > 0 &&
                        Input.GetMouseButton(0))
                        {
                            // scroll back a bit
                            currentPageIndex--;

                            SetMessagesVisibleByIndex(false);
                        }
                        else
                        {
                            // On the first page the same drag reports each deferred unread message
                            // read to the engine, removes it from the local unread lists and
                            // updates the counts, then clears the unread dot on the open partner's
                            // row.
                            if (unreadMessageInOpenMessages.Count > 0)
                            {
                                for (int i = 0; i < unreadMessageInOpenMessages.Count; i++)
                                {
                                    gameEngine.SetMessageRead(unreadMessageInOpenMessages[i]);

                                    // clear for local data
                                    messagesUnread.Remove(unreadMessageInOpenMessages[i]);
                                    brUnread.Remove(unreadMessageInOpenMessages[i]);
                                    tradesUnread.Remove(unreadMessageInOpenMessages[i]);
                                    allMessagesUnread.Remove(unreadMessageInOpenMessages[i]);

                                    SetUnreadAmounts();
                                }

                                for (int i = 0; i < myTable.transform.childCount; i++)
                                {
                                    ButtonInitScript buttonScript = myTable.transform.GetChild(i).GetComponent<ButtonInitScript>();
                                    if (buttonScript != null)
                                    {
                                        if (buttonScript.buttonId == currentlyOpenId)
                                        {
                                            buttonScript.gameObject.GetComponent<SenderButtonScript>().SetUnread(false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (messagesContentPanel.verticalScrollBar.scrollValue == 0 &&
                            Input.GetMouseButton(0))
                        {
                            if (prevMouseYPos == float.NaN)
                            {
                                prevMouseYPos = Input.mousePosition.y;
                            }
                            else if ((prevMouseYPos - Input.mousePosition.y) > 0 && currentPageIndex > 0 && Input.GetMouseButton(0))
                            {
                                currentPageIndex--;

                                SetMessagesVisibleByIndex(false);
                            }
                        }
                    }
                }
            }
        }

        // Stored after the checks, so the next frame compares against this frame's position.
        if (Input.GetMouseButton(0))
        {
            prevMouseYPos = Input.mousePosition.y;
        }
        
        // Runs when the input frame's y scale differs from the scale at the last run; the cached
        // value starts at 0, so it also runs on the first frame.
        if (previousFrameSpriteScaleY != inputFrameSprite.transform.localScale.y)
        {
            if (messagesClipPanel != null)
            {
                previousFrameSpriteScaleY = inputFrameSprite.transform.localScale.y;

                // Clip center y and clip height both shrink by the growth of the input frame, and
                // the panel moves down by the same amount. Example: a scale of 40 at Start and 70
                // now gives an offset of 30, so clip y, clip height and panel y each lose 30.
                messagesClipPanel.clipRange = new Vector4(messagesClipPanel.clipRange.x, originalMessagesPanelY - (inputFrameSprite.transform.localScale.y - originalInputBgHeigth), messagesClipPanel.clipRange.z, originalMessagesPanelHeight - (inputFrameSprite.transform.localScale.y - originalInputBgHeigth));

                messagesContentPanel.ResetPosition();

                messagesClipPanel.gameObject.transform.localPosition = new Vector3(messagesClipPanel.gameObject.transform.localPosition.x,
                    originalMessagesPanelYPos - (inputFrameSprite.transform.localScale.y - originalInputBgHeigth),
                    messagesClipPanel.gameObject.transform.localPosition.z);
            }
        }

        inputsPreviousState = sendInput.selected;
        // The extra reposition happens one frame after a rebuild, once the destroyed rows are
        // gone.
        if (delayedSenderListReposition)
        {
            delayedSenderListReposition = false;
            myTable.GetComponent<UITable>().Reposition();
        }

        // Selecting one frame after InputSubmitted keeps focus in the input after a newline was
        // added.
        if (selectInputAgain)
        {
            sendInput.selected = true;
            selectInputAgain = false;
        }

        
    }

    /// <summary>
    /// Shows the rows of currentPageIndex and hides the pages on either side. Example with 30 per
    /// page on page 1: rows 30 to 59 are shown and fetched if their report is not loaded, rows 0 to
    /// 29 and 60 to 89 are hidden. Returns whether any row was shown.
    /// </summary>
    private bool SetMessagesVisibleByIndex(bool scroolTpUp)
    {
        Log("InboxHeaderListOSD::SetMessagesVisibleByIndex, scroll to up: " + scroolTpUp);

        bool hasMore = false;
        List<string> missingIds = new List<string>();

        // show next ones
        for (int i = (currentPageIndex * maxCurrentMessages); i < currentMessageDetails.Count &&
            i < (currentPageIndex + 1) * maxCurrentMessages; i++)
        {
            currentMessageDetails[i].gameObject.SetActive(true);

            // Check if report has content, if not get it
            InboxMessageData gettingdata = gameEngine.GetInboxDataById(currentMessageDetails[i].reportDbId);
            // A row whose report the engine has no data for is queued for the single batch fetch
            // below.
            if (gettingdata == null)
            {
                missingIds.Add(currentMessageDetails[i].reportDbId);
            }

            hasMore = true;
        }

        if (currentPageIndex > 0)
        {
            // hide old ones
            for (int i = ((currentPageIndex - 1) * maxCurrentMessages); i < currentMessageDetails.Count &&
                i < (currentPageIndex) * maxCurrentMessages; i++)
            {
                currentMessageDetails[i].gameObject.gameObject.SetActive(false);
            }
        }

        // after
        for (int i = ((currentPageIndex + 1) * maxCurrentMessages); i < currentMessageDetails.Count &&
            i < (currentPageIndex + 2) * maxCurrentMessages; i++)
        {
            currentMessageDetails[i].gameObject.SetActive(false);
        }

        if (hasMore)
        {
            // Reposition order
            messagesTable.transform.GetComponent<UITable>().Reposition();

            // Forward paging sets 0.001 and backward paging 0.999, values next to but not equal to
            // the exact 0 and 1 that Update tests, so the page change does not repeat on the next
            // frame while the drag goes on.
            if (scroolTpUp)
            {
                messagesContentPanel.verticalScrollBar.scrollValue = 0.001f;
            }
            else
            {
                messagesContentPanel.verticalScrollBar.scrollValue = 0.999f;
            }
        }

        // Get missing reports for server
        if (hasMore && missingIds.Count > 0)
        {
            LogError("InboxHeaderListOSD::SetMessagesVisibleByIndex - get data, count: " + missingIds.Count);
            gameEngine.FetchMultipleInboxDataFromServer(missingIds.ToArray());
        }

        if (hasMore)
        {
            messagesContentPanel.ResetPosition();
        }

        if (hasMore && scroolTpUp)
        {
            LogError("InboxHeaderListOSD::SetMessagesVisibleByIndex - scroll down");
            // scroll down slowly
            messagesContentPanel.scrollWheelFactor = 1;
            messagesContentPanel.Scroll(0.99f);
        }


        // Layout and scroll value are applied again after ResetPosition and Scroll, which can move
        // them.
        if (hasMore)
        {
            messagesTable.transform.GetComponent<UITable>().Reposition();

            if (scroolTpUp)
            {
                messagesContentPanel.verticalScrollBar.scrollValue = 0.001f;
            }
            else
            {
                messagesContentPanel.verticalScrollBar.scrollValue = 0.999f;
            }
        }

        return hasMore;

    }

    /// <summary>
    /// Opens a conversation with a named player, adding a sender entry if needed. Called before
    /// Start has finished, it only parks the arguments for Update to replay.
    /// </summary>
    public void SetNewReceiver(string receiver, uint id)
    {
        LogError("InboxHeaderListOSD::SetNewReceiver - , receiver: " + receiver + ", id: " + id);

        if (receiver != string.Empty)
        {
            if (isInitialized)
            {
                // Switches to the private messages category first; that rebuilds senders from the
                // inbox, so the receiver is added to the fresh list.
                HandleMessagesSelectedBtnbuttonClickedEvent(0);

                // Clearing the parked values stops Update from replaying this call again.
                tempSenderId = 0;
                tempSenderName = string.Empty;

                // The current server ticks as date sort the receiver above rows with older dates,
                // while the coalition row's uint.MaxValue stays higher.
                AddIfNewer((int)id, gameEngine.gameTime.GetServerTicks(), receiver, 1, 100, false);

                senders.Sort(delegate(Senders x, Senders y)
                {
                    return y.latestMessage.CompareTo(x.latestMessage);
                });


                // Same teardown and rebuild as ReBuildSendersTable, without coalition icons or
                // presence.
                for (int i = 0; i < myTable.transform.childCount; i++)
                {
                    myTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonClickedEvent -= SenderClicked;
                    Destroy(myTable.transform.GetChild(i).gameObject);
                }
                myTable.transform.DetachChildren();

                myTable.GetComponent<UITable>().Reposition();
                foreach (var sender in senders)
                {
                    if (sender.senderId != gameEngine.PlayerId())
                    {
                        GameObject msgOption = NGUITools.AddChild(myTable, listRowPrefab);
                        ButtonInitScript buttonScript = msgOption.GetComponent<ButtonInitScript>();

                        if (sender.senderId > 0 && sender.senderId < 1000)
                        {
                            buttonScript.buttonLabel.GetComponent<UIFontStyle>().SetColor(gameAdminAccentColor);
                        }

                        buttonScript.buttonLabel.text = sender.senderName;
                        buttonScript.buttonId = sender.senderId;
                        buttonScript.buttonClickedEvent += SenderClicked;
                        buttonScript.GetComponent<SenderButtonScript>().SetUnread((sender.isRead == 0));
                    }
                }

                myTable.GetComponent<UITable>().Reposition();

                // Focuses the input and opens the receiver; SenderClicked falls back to the first
                // row if no row carries this id.
                sendInput.selected = true;
                SenderClicked((int)id);
            }
            else
            {
                tempSenderId = id;
                tempSenderName = receiver;
            }
        }
    }

    /// <summary>
    /// Rebuilds senders and the sender table from the engine's inbox under currentFilter, updating
    /// the unread counters for the messages it walks.
    /// </summary>
    private void PopulateSendersList(bool checkForCoalition)
    {
        LogError("InboxHeaderListOSD::PopulateSendersList");

        bool isCoalitionMessages = false;
        // Children are destroyed from the last index down; DetachChildren then removes them from
        // the table at once, since Destroy takes effect at the end of the frame.
        for (int i = myTable.transform.childCount; i > 0; --i)
        {
            myTable.transform.GetChild(i - 1).GetComponent<ButtonInitScript>().buttonClickedEvent -= SenderClicked;
            Destroy(myTable.transform.GetChild(i - 1).gameObject);
        }

        myTable.transform.DetachChildren();

        bool coaAdded = false;

        myTable.GetComponent<UITable>().Reposition();
        senders = new List<Senders>();


        myMessages = gameEngine.InboxMessages();

        foreach (var message in myMessages)
        {
            // Unread messages whose id contains the dummy id are marked read locally, so they add
            // no unread count.
            if (message.read == 0)
            {
                // Handle dummy messages
                if (message.reportDBId.Contains(GameEngine.dummyMsgId))
                {
                    message.read = 1;
                }
            }

            // Messages, scouts and trades map to the other party, with the receiver as partner
            // when the player sent it; sender id 1 is skipped.
            if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE)
            {
                Log("Add private message: id: " + message.reportDBId);

                if (message.senderId == 1)
                {
                    continue;
                }

                uint senderId = 0;
                string senderName = string.Empty;

                if (message.senderId == gameEngine.PlayerId())
                {
                    senderId = message.receiverId;
                    senderName = message.receiverName;
                }
                else
                {
                    senderId = message.senderId;
                    senderName = message.senderName;
                }

                AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived);
            }
            else if (IsBattleReport(message))
            {
                // Reinforcement reports use the other party unless that is the player; other
                // battle reports derive the opponent from the fighter lists.
                if (IsReinforcement(message))
                {
                    uint senderId = 0;
                    string senderName = string.Empty;

                    if (message.senderId == gameEngine.PlayerId())
                    {
                        senderId = message.receiverId;
                        senderName = message.receiverName;
                    }
                    else
                    {
                        senderId = message.senderId;
                        senderName = message.senderName;
                    }

                    if (senderId != gameEngine.PlayerId())
                    {
                        AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived);
                    }
                }
                else
                {
                    // Find id and name for the other attacker / defender
                    ParseNamesFromBattleReport(message);
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE)
            {
                uint senderId = 0;
                string senderName = string.Empty;

                if (message.senderId == gameEngine.PlayerId())
                {
                    senderId = message.receiverId;
                    senderName = message.receiverName;
                }
                else
                {
                    senderId = message.senderId;
                    senderName = message.senderName;
                }

                // Disable coalition chat if the player is not a part of coalition
                if (gameEngine.PlayerDetails().coalitionId != 10000)
                {
                    // Coalition messages collapse into one entry keyed by the negated coalition
                    // id, dated uint.MaxValue so it tops the list; its title stays empty until the
                    // coalition name is known.
                    isCoalitionMessages = true;
                    string name = string.Empty;
                    if (myCoalitionName != string.Empty)
                    {
                        name = string.Format(Language.Get("%%TITLE_COALITION_NAME_CHAT"), myCoalitionName);
                    }
                    AddIfNewer(-1 * gameEngine.PlayerDetails().coalitionId, uint.MaxValue, name, message.read, message.reportType, message.archived, true);

                    // Coalition info and data are requested at most once per rebuild while the
                    // name is unknown, with the data handler attached for that reply.
                    if (myCoalitionName == string.Empty && !coaAdded)
                    {
                        coaAdded = true;
                        gameEngine.GetCoalitionInfo(gameEngine.PlayerDetails().coalitionId);

                        gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;
                        // Cleared so the data reply fetches names and members if the member view
                        // is active.
                        dontGetCoalitionMembers = false;
                        gameEngine.GetCoalitionData(gameEngine.PlayerDetails().coalitionId);
                    }
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE)
            {
                uint senderId = 0;
                string senderName = string.Empty;

                if (message.senderId == gameEngine.PlayerId())
                {
                    senderId = message.receiverId;
                    senderName = message.receiverName;
                }
                else
                {
                    senderId = message.senderId;
                    senderName = message.senderName;
                }

                AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived);

            }

            // Reached by each walked message except skipped sender-1 messages, so unread counters
            // also cover types that add no row.
            HandleFilterUnreadNumbers(message);
        }

        senders.Sort(delegate(Senders x, Senders y)
        {
            return y.latestMessage.CompareTo(x.latestMessage);
        });


        foreach (var sender in senders)
        {
            if (sender.senderId != gameEngine.PlayerId())
            {
                GameObject msgOption = NGUITools.AddChild(myTable, listRowPrefab);
                ButtonInitScript buttonScript = msgOption.GetComponent<ButtonInitScript>();

                // In this rebuild ids 1 to 19 get the accent color.
                if (sender.senderId > 0 && sender.senderId < 20)
                {
                    buttonScript.buttonLabel.GetComponent<UIFontStyle>().SetColor(gameAdminAccentColor);
                }

                buttonScript.buttonLabel.text = sender.senderName;
                buttonScript.buttonId = sender.senderId;
                buttonScript.GetComponent<SenderButtonScript>().SetUnread((sender.isRead == 0));
                buttonScript.buttonClickedEvent += SenderClicked;
            }
        }

        myTable.GetComponent<UITable>().Reposition();
        delayedSenderListReposition = true;

    }

    /// <summary>
    /// Finds the opponent of a battle report and adds or updates that sender, returning
    /// AddIfNewer's index. When the other party id is 0, attack types take the first defender;
    /// defend types take the first defender, or the first attacker when that defender is the player
    /// or there are no defenders. Example: a defend report with defenders [player] and attackers
    /// [1500] yields 1500, named with the NPC title.
    /// </summary>
    private int ParseNamesFromBattleReport(InboxMessageData message)
    {
        uint senderId = int.MaxValue;
        string senderName = string.Empty;

        // Get the other person's name (not us)
        if (message.senderId == gameEngine.PlayerId())
        {
            senderId = message.receiverId;
            senderName = message.receiverName;
        }
        else
        {
            senderId = message.senderId;
            senderName = message.senderName;
        }

        // IF battle had random npc, need to do some more parseing
        if (senderId == 0)
        {
            if (message.defenderUserIds.Length > 0)
            {
                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK)
                {
                    senderId = message.defenderUserIds[0];

                    // Ids 1000 to 9999 get the NPC title instead of a player name.
                    if (senderId >= 1000 && senderId <= 9999)
                    {
                        senderName = Language.Get("%%TITLE_NPCS");
                    }
                    else
                    {
                        senderName = message.defenderPlayerNames[0];
                    }
                }
            }

            if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND)
            {
                if (message.defenderUserIds.Length > 0)
                {
                    // Work around, defender id may be 0
                    if (message.defenderUserIds[0] == gameEngine.PlayerId() && message.attackerUserIds.Length > 0)
                    {
                        senderId = message.attackerUserIds[0];
                        senderName = message.attackerPlayerNames[0];
                    }
                    else
                    {
                        senderId = message.defenderUserIds[0];
                        senderName = message.defenderPlayerNames[0];
                    }
                }
                else if(message.attackerUserIds.Length > 0)
                {
                    senderId = message.attackerUserIds[0];
                    senderName = message.attackerPlayerNames[0];
                }
                if (senderId >= 1000 && senderId <= 9999)
                {
                    senderName = Language.Get("%%TITLE_NPCS");
                }
            }
        }

        return AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived);
    }

    /// <summary>
    /// Report types treated as battle reports: battles, NPC scan results and the four reinforcement
    /// types. Scout reports are not part of this set, although the BattleReports filter admits
    /// them.
    /// </summary>
    public bool IsBattleReport(InboxMessageData message)
    {
        return message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_NPC_SCAN_RESULT ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_LEAVING_REINFORCEMENTS ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_RETURNED_REINFORCEMENTS ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_SOLDIERS_FLEE;
    }

    /// <summary>
    /// The subset of battle reports handled by sender and receiver ids rather than by the fighter
    /// lists.
    /// </summary>
    public bool IsReinforcement(InboxMessageData message)
    {
        return message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_LEAVING_REINFORCEMENTS ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_RETURNED_REINFORCEMENTS ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_SOLDIERS_FLEE;
    }

    /// <summary>
    /// Shows or hides the coalition and all-players selector, forcing it hidden when the player's
    /// coalition id is 10000.
    /// </summary>
    void SetSendersSelectionActive(bool active)
    {
        senderSelection.gameObject.SetActive(active);

        if (gameEngine.PlayerDetails().coalitionId == 10000)
        {
            senderSelection.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves the coalition member view: restores the main filter and header, rebuilds the list and
    /// opens a conversation. With a coalition id other than 10000 it opens coalition chat, at once
    /// or when the coalition name arrives; otherwise the given id, the first sender, or the fixed
    /// id 50001, which SenderClicked swaps for the first row when no row has it.
    /// </summary>
    void HandleAllSendersBtnClicked(int id = 0)
    {
        sendToAllContainer.gameObject.SetActive(false);
        currentFilter = currentMainFilter;

        // The header label belongs to the parent dialog, so the popup has to sit under an object
        // carrying MainLeftScrollDialogScript.
        UILabel headerLabel = gameObject.transform.parent.GetComponent<MainLeftScrollDialogScript>().dialogHeader;
        headerLabel.text = prevHeaderText;

        allSendersSelected = true;
        CheckSenderFilterColors();
        PopulateSendersList(false);

        if (gameEngine.PlayerDetails().coalitionId != 10000)
        {
            currentlyOpenId = gameEngine.PlayerDetails().coalitionId * -1;
            if (myCoalitionName == string.Empty)
            {
                gameEngine.GetCoalitionInfo(gameEngine.PlayerDetails().coalitionId);
            }
            else
            {
                SetCoalitionChatButton(myCoalitionName);
            }
        }
        else if (id > 0)
        {
            SenderClicked(id);
        }
        else if (senders.Count > 0)
        {
            SenderClicked(senders[0].senderId);
        }
        else
        {
            SenderClicked(50001);
        }
    }

    /// <summary>
    /// Enters the coalition member view: clears the partner list, sets the coalition title and
    /// starts the chain that fills the list. That chain runs from the coalition chat row (or an
    /// info request) to the coalition data, leader names, the member list and member names, each
    /// handler requesting the next.
    /// </summary>
    void HandleCoaReportsSelectedBtnbuttonClickedEvent(int id)
    {
        LogError("InboxHeaderListOSD::HandleCoaReportsSelectedBtnbuttonClickedEvent");
        // The draft of the open conversation is saved before the list is torn down.
        StoreUnfinishedConversationInput();

        allSendersSelected = false;

        currentFilter = SelectedFilter.Coalitions;

        for (int i = 0; i < myTable.transform.childCount; i++)
        {
            myTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonClickedEvent -= SenderClicked;
            Destroy(myTable.transform.GetChild(i).gameObject);
        }
        myTable.transform.DetachChildren();
        
        myTable.GetComponent<UITable>().Reposition();
        senders = new List<Senders>();

        // Set header label
        UILabel headerLabel = gameObject.transform.parent.GetComponent<MainLeftScrollDialogScript>().dialogHeader;
        prevHeaderText = headerLabel.text;

        CheckSenderFilterColors();
        CheckFilterColorsAndTitle();

        headerLabel.text = Language.Get("%%TITLE_MESSAGES_COALITION");

        if (myCoalitionName == string.Empty)
        {
            gameEngine.GetCoalitionInfo(gameEngine.PlayerDetails().coalitionId);

        }
        else
        {
            SetCoalitionChatButton(myCoalitionName);
        }

        // The data handler detaches itself on reply, so it is attached again for each request.
        gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDataReceivedEvent;
        gameEngine.GetCoalitionData(gameEngine.PlayerDetails().coalitionId);
    }

    /// <summary>
    /// Battle reports category. currentMainFilter is set before HandleAllSendersBtnClicked because
    /// that method copies it into currentFilter; the list is then rebuilt again and the newest
    /// sender opened, or 50001 when there is none.
    /// </summary>
    void HandleBattleReportsSelectedBtnbuttonClickedEvent(int id)
    {
        StoreUnfinishedConversationInput();
        allSendersSelected = true;
        currentFilter = SelectedFilter.BattleReports;
        currentMainFilter = SelectedFilter.BattleReports;
        HandleAllSendersBtnClicked();
        SetSendersSelectionActive(true);
        PopulateSendersList(false);

        CheckFilterColorsAndTitle();

        if (senders.Count > 0)
        {
            SenderClicked(senders[0].senderId);
        }
        else
        {
            SenderClicked(50001);
        }
    }

    /// <summary>
    /// Trades category. It sets the filter without calling HandleAllSendersBtnClicked, and
    /// CheckFilterColorsAndTitle hides the reply controls for it.
    /// </summary>
    void HandleTradeMessagesSelectedBtnbuttonClickedEvent(int id)
    {
        StoreUnfinishedConversationInput();
        allSendersSelected = true;
        SetSendersSelectionActive(true);
        currentFilter = SelectedFilter.Trades;
        currentMainFilter = SelectedFilter.Trades;
        PopulateSendersList(false);

        CheckFilterColorsAndTitle();

        if (senders.Count > 0)
        {
            SenderClicked(senders[0].senderId);
        }
        else
        {
            SenderClicked(50001);
        }
    }

    /// <summary>
    /// Private messages category, the default view opened by Start. A player in a coalition lands
    /// on coalition chat; otherwise the newest sender is opened, or 50001 when the list is empty.
    /// </summary>
    void HandleMessagesSelectedBtnbuttonClickedEvent(int id)
    {
        StoreUnfinishedConversationInput();
        
        allSendersSelected = true;
        SetSendersSelectionActive(true);
        CheckSenderFilterColors();


        currentFilter = SelectedFilter.PrivateMessages;
        currentMainFilter = SelectedFilter.PrivateMessages;

        CheckFilterColorsAndTitle();

        PopulateSendersList(true);

        if (gameEngine.PlayerDetails().coalitionId != 10000)
        {
            currentlyOpenId = gameEngine.PlayerDetails().coalitionId * -1;
            if (myCoalitionName == string.Empty)
            {
                gameEngine.GetCoalitionInfo(gameEngine.PlayerDetails().coalitionId);
            }
            else
            {
                SetCoalitionChatButton(myCoalitionName);
            }
        }
        else if (senders.Count > 0)
        {
            SenderClicked(senders[0].senderId);
        }
        else
        {
            SenderClicked(50001);
        }
    }

    /// <summary>
    /// Marks the active one of the coalition and all-players buttons. The active one gets a white
    /// hover and the cached hover color as sprite and default color; the inactive one gets its
    /// cached colors back.
    /// </summary>
    void CheckSenderFilterColors()
    {
        coaReportsSelectedBtn.gameObject.GetComponent<UIButton>().hover = !allSendersSelected ? Color.white : origHoverColorSenders;
        coaReportsSelectedBtn.gameObject.GetComponent<UISprite>().color = !allSendersSelected ? origHoverColorSenders : origSendersSpriteColor;
        coaReportsSelectedBtn.gameObject.GetComponent<UIButton>().defaultColor = !allSendersSelected ? origHoverColorSenders : origSendersDefaultColor;

        allPlayersSelectedBtn.gameObject.GetComponent<UIButton>().hover = allSendersSelected ? Color.white : origHoverColorSenders;
        allPlayersSelectedBtn.gameObject.GetComponent<UISprite>().color = allSendersSelected ? origHoverColorSenders : origSendersSpriteColor;
        allPlayersSelectedBtn.gameObject.GetComponent<UIButton>().defaultColor = allSendersSelected ? origHoverColorSenders : origSendersDefaultColor;
    }

    /// <summary>
    /// Styles the category buttons the same way, with PrivateMessages and Coalitions sharing the
    /// messages button, shows the reply controls except for battle reports and trades, sets the
    /// header title for the filter and keeps it in prevHeaderText.
    /// </summary>
    void CheckFilterColorsAndTitle()
    {
        allSelectedBtn.gameObject.GetComponent<UIButton>().hover = (currentFilter == SelectedFilter.None) ? Color.white : origHoverColor;
        unreadMessagesSelectedBtn.gameObject.GetComponent<UIButton>().hover = ((currentFilter == SelectedFilter.PrivateMessages) || (currentFilter == SelectedFilter.Coalitions)) ? Color.white : origHoverColor;
        tradeMessagesSelectedBtn.gameObject.GetComponent<UIButton>().hover = (currentFilter == SelectedFilter.Trades) ? Color.white : origHoverColor;
        battleReportsSelectedBtn.gameObject.GetComponent<UIButton>().hover = (currentFilter == SelectedFilter.BattleReports) ? Color.white : origHoverColor;

        unreadMessagesSelectedBtn.gameObject.GetComponent<UISprite>().color = ((currentFilter == SelectedFilter.PrivateMessages) || (currentFilter == SelectedFilter.Coalitions)) ? origHoverColor : Color.white;
        tradeMessagesSelectedBtn.gameObject.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.Trades) ? origHoverColor : Color.white;
        battleReportsSelectedBtn.gameObject.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.BattleReports) ? origHoverColor : Color.white;

        unreadMessagesSelectedBtn.gameObject.GetComponent<UIButton>().defaultColor = ((currentFilter == SelectedFilter.PrivateMessages) || (currentFilter == SelectedFilter.Coalitions)) ? origHoverColor : Color.white;
        tradeMessagesSelectedBtn.gameObject.GetComponent<UIButton>().defaultColor = (currentFilter == SelectedFilter.Trades) ? origHoverColor : Color.white;
        battleReportsSelectedBtn.gameObject.GetComponent<UIButton>().defaultColor = (currentFilter == SelectedFilter.BattleReports) ? origHoverColor : Color.white;

        UILabel headerLabel = gameObject.transform.parent.GetComponent<MainLeftScrollDialogScript>().dialogHeader;

        sendInput.gameObject.SetActive(true);
        sendButton.gameObject.SetActive(true);
        // The useEnterForSendBox is shown here outside mobile builds before the switch may hide it
        // again.
        useEnterForSendBox.gameObject.SetActive(!gameEngine.IsMobileBuild());

        switch (currentFilter)
        {
            case SelectedFilter.BattleReports:
                useEnterForSendBox.gameObject.SetActive(false);
                sendInput.gameObject.SetActive(false);
                sendButton.gameObject.SetActive(false);
                headerLabel.text = Language.Get("%%TITLE_MESSAGES_BATTLE");

                break;
            case SelectedFilter.Favorites:
                headerLabel.text = Language.Get("%%TITLE_MESSAGES_ARCHIVED");
                break;
            case SelectedFilter.PrivateMessages:
                if (allSendersSelected)
                {
                    headerLabel.text = Language.Get("%%TITLE_MESSAGES_UNREAD");
                }
                else
                {
                    headerLabel.text = Language.Get("%%TITLE_MESSAGES_COALITION");
                }
                break;
            case SelectedFilter.Trades:
                useEnterForSendBox.gameObject.SetActive(false);
                sendInput.gameObject.SetActive(false);
                sendButton.gameObject.SetActive(false);
                headerLabel.text = Language.Get("%%TITLE_MESSAGES_TRADES");
                break;
            case SelectedFilter.Coalitions:
                headerLabel.text = Language.Get("%%TITLE_MESSAGES_COALITION");
                break;
            default:
                headerLabel.text = Language.Get("%%TITLE_MESSAGES_ALL");
                break;
        }

        prevHeaderText = headerLabel.text;
    }

    /// <summary>
    /// Favorites admits messages by archived flag only. It does not restyle the buttons or change
    /// the title, and it reopens the current conversation under the new filter.
    /// </summary>
    void HandleFavoritesSelectedBtnbuttonClickedEvent(int id)
    {
        StoreUnfinishedConversationInput();
        currentFilter = SelectedFilter.Favorites;
        currentMainFilter = SelectedFilter.Favorites;
        PopulateSendersList(false);

        SenderClicked(currentlyOpenId);
    }

    /// <summary>
    /// All messages category. HandleAllSendersBtnClicked runs before the filter becomes None, so
    /// that call opens a conversation under the previous main filter; the list is then rebuilt
    /// under None and the newest sender, or 50001, is opened.
    /// </summary>
    void HandleAllSelectedBtnbuttonClickedEvent(int id)
    {
        StoreUnfinishedConversationInput();
        allSendersSelected = true;
        SetSendersSelectionActive(true);

        HandleAllSendersBtnClicked();

        currentFilter = SelectedFilter.None;
        currentMainFilter = SelectedFilter.None;
        PopulateSendersList(true);

        CheckFilterColorsAndTitle();

        if (senders.Count > 0)
        {
            SenderClicked(senders[0].senderId);
        }
        else
        {
            SenderClicked(50001);
        }
    }

    /// <summary>
    /// Decides whether a newly arrived unread message can be marked read. When the view is away
    /// from the newest rows, meaning a page above 0 or a scroll value above 0.01, the id is
    /// deferred for Update and 0 is returned; otherwise the deferred list is dropped, the engine is
    /// told and 1 is returned. Callers store the result in message.read, so at scroll value 0.5 the
    /// message stays unread.
    /// </summary>
    byte SetMessageRead(InboxMessageData message)
    {
        if (currentPageIndex > 0 || messagesContentPanel.verticalScrollBar.scrollValue > 0.01f)
        {
            if (!unreadMessageInOpenMessages.Contains(message.reportDBId))
            {
                unreadMessageInOpenMessages.Add(message.reportDBId);
            }

            Log("InboxHeaderListOSD::SetMessageRead - scroll value: " + messagesContentPanel.verticalScrollBar.scrollValue);
            return 0;
        }
        else
        {
            unreadMessageInOpenMessages = new List<string>();
            gameEngine.SetMessageRead(message.reportDBId);
            message.read = 1;
            return 1;
        }
    }

    /// <summary>
    /// Handles new inbox headers: updates senders and unread counts, marks messages of the open
    /// conversation read where SetMessageRead allows, collects their ids for one data fetch, then
    /// rebuilds the sender table with icons, presence and selection state.
    /// </summary>
    void MessageHeaderReceived(InboxMessageData[] data)
    {
        Log("MessageHeaderReceived: count: " + data.Length);

        List<string> currentMessages = new List<string>();

        foreach (var message in data)
        {
            if (IsBattleReport(message))
            {
                Log("MessageHeaderReceived: header was battle report");
                if (IsReinforcement(message))
                {
                    uint senderId = 0;
                    string senderName = string.Empty;

                    if (message.senderId == gameEngine.PlayerId())
                    {
                        senderId = message.receiverId;
                        senderName = message.receiverName;
                    }
                    else
                    {
                        senderId = message.senderId;
                        senderName = message.senderName;
                    }

                    bool readState = false;

                    // A reinforcement involving the open partner is added to the open list and the
                    // reparse queue at once instead of being fetched.
                    if (currentlyOpenId > 0)
                    {
                        if (currentlyOpenId == message.senderId || currentlyOpenId == message.receiverId)
                        {
                            readState = true;

                            Log("InboxHeaderListOSD::MessageHeaderReceived - reinforcement message, add to current messages");

                            if (!IsReinforcement(message))
                            {
                                currentMessages.Add(message.reportDBId);
                            }
                            else
                            {
                                AddToCurrentlyOpenMessages(message, true);
                            }
                        }
                    }

                    if (readState && message.read == 0)
                    {
                        message.read = SetMessageRead(message);
                    }

                    int ind = AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived);
                    Log("InboxHeaderListOSD::MessageHeaderReceived - reinforcement message, added to index: " + ind);
                }
                else
                {
                    int index = ParseNamesFromBattleReport(message);
                    Log("Added to index: " + index);

                    // index is a real row index only when the sender already existed; -1 for a new
                    // entry and -2 for a filtered or NPC-grouped one skip the fetch.
                    if (index >= 0 && senders[index].senderId == currentlyOpenId)
                    {
                        Log("Was currently open, add to messages");

                        currentMessages.Add(message.reportDBId);
                    }
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE)
            {

                Log("MessageHeaderReceived: header was message");

                if (message.senderId == 1)
                {
                    continue;
                }

                // Plain messages sent by the player count as read.
                if (message.senderId == gameEngine.PlayerId() && message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE)
                {
                    message.read = 1;
                }

                uint senderId = 0;
                string senderName = string.Empty;

                if (message.senderId == gameEngine.PlayerId())
                {
                    senderId = message.receiverId;
                    senderName = message.receiverName;
                }
                else
                {
                    senderId = message.senderId;
                    senderName = message.senderName;
                }

                bool readState = false;

                if (currentlyOpenId > 0)
                {
                    if (currentlyOpenId == message.senderId || currentlyOpenId == message.receiverId)
                    {
                        readState = true;
                        currentMessages.Add(message.reportDBId);
                    }
                }

                if (readState && message.read == 0)
                {
                    message.read = SetMessageRead(message);
                }

                if (currentFilter == SelectedFilter.Coalitions)
                {
                    bool isSenderAlredyInList = false;
                    // dont add new seender if filter is coalition messages, only count unread messages if the currently open message originates from current sender
                    for (int i = 0; i < senders.Count; i++)
                    {
                        if (senders[i].senderId == (int)senderId)
                        {
                            isSenderAlredyInList = true;
                            break;
                        }
                    }

                    if (isSenderAlredyInList)
                    {
                        int ind = AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived, false, true);

                        if (ind >= 0 && message.read == 0 && ind < senders.Count)
                        {
                            senders[ind].isRead = 0;
                        }
                    }
                }
                else
                {
                    AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived);
                }
            }
            else if (
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_JOIN_REQUEST ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE
                )
            {
                Log("InboxHeaderListOSD::MessageHeaderReceived - alliance message");

                if (message.senderId == gameEngine.PlayerId())
                {
                    message.read = 1;
                }

                uint senderId = 0;
                string senderName = string.Empty;

                if (message.senderId == gameEngine.PlayerId())
                {
                    senderId = message.receiverId;
                    senderName = message.receiverName;
                }
                else
                {
                    senderId = message.senderId ;
                    senderName = message.senderName;
                }

                bool readState = false;

                // Coalition messages match whenever coalition chat is open; the casts to long
                // compare the signed open id with the unsigned header ids without wrapping.
                if (
                    currentlyOpenId == (long)message.senderId ||
                    currentlyOpenId == (long)message.receiverId ||
                    (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE && currentlyOpenId <= 0)
                    )
                {
                    readState = true;
                    currentMessages.Add(message.reportDBId);
                }

                if (readState && message.senderId != gameEngine.PlayerId() && message.read == 0)
                {
                    message.read = SetMessageRead(message);
                }

                // Invites make an entry for the other party; join requests and coalition messages
                // refresh the coalition chat entry dated uint.MaxValue.
                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE)
                {
                    AddIfNewer((int)senderId, message.time, senderName, message.read, message.reportType, message.archived, true);
                }
                else
                {
                    AddIfNewer(-1 * gameEngine.PlayerDetails().coalitionId, uint.MaxValue, string.Format(Language.Get("%%TITLE_COALITION_NAME_CHAT"), myCoalitionName), message.read, message.reportType, message.archived, true);
                }

            }
            HandleFilterUnreadNumbers(message);
        }

        senders.Sort(delegate(Senders x, Senders y)
        {
            return y.latestMessage.CompareTo(x.latestMessage);
        });
        ClearSendersTable();
        foreach (var sender in senders)
        {
            if (sender.senderId != gameEngine.PlayerId())
            {
                GameObject msgOption = NGUITools.AddChild(myTable, listRowPrefab);
                ButtonInitScript buttonScript = msgOption.GetComponent<ButtonInitScript>();

                if (sender.senderId > 0 && sender.senderId < 1000)
                {
                    buttonScript.buttonLabel.GetComponent<UIFontStyle>().SetColor(gameAdminAccentColor);
                }

                buttonScript.buttonLabel.text = sender.senderName;
                buttonScript.buttonId = sender.senderId;
                buttonScript.buttonClickedEvent += SenderClicked;
                buttonScript.GetComponent<SenderButtonScript>().SetUnread((sender.isRead == 0));

                if (currentCoaData != null && gameEngine.CoaEngine().IsMember((uint)sender.senderId) && !allSendersSelected)
                {
                    byte lastloggedIn = gameEngine.CoaEngine().LastLoggedIn((uint)sender.senderId);
                    // A last-login value of 0xff leaves the presence marker hidden.
                    if (lastloggedIn != 0xff)
                    {
                        buttonScript.GetComponent<SenderButtonScript>().presence.gameObject.SetActive(true);
                        buttonScript.GetComponent<SenderButtonScript>().presence.SetPresence(lastloggedIn);
                    }
                }

                if (currentCoaData != null && sender.senderId == (int)currentCoaData.leaderId && sender.senderId > 0)
                {
                    buttonScript.GetComponent<SenderButtonScript>().coaLeaderIcon.gameObject.SetActive(true);
                }

                if (currentCoaData != null)
                {
                    if (sender.senderId == (int)currentCoaData.deputy1Id || sender.senderId == (int)currentCoaData.deputy2Id)
                    {
                        // is koa dep
                        if (sender.senderId > 0)
                        {
                            buttonScript.GetComponent<SenderButtonScript>().coaDepIcon.gameObject.SetActive(true);
                        }
                    }
                }

                // The open conversation's row is highlighted; other rows with ids 1 to 999 get the
                // extra flag that SenderClicked also passes for them.
                if (buttonScript.buttonId == currentlyOpenId)
                {
                    buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(true, gameAdminAccentColor);
                }
                else
                {
                    if (buttonScript.buttonId > 0 && buttonScript.buttonId < 1000)
                    {
                        buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(false, gameAdminAccentColor, true);
                    }
                    else
                    {
                        buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(false, gameAdminAccentColor);
                    }
                }

                if (currentFilter == SelectedFilter.Coalitions)
                {
                    buttonScript.gameObject.GetComponent<SenderButtonScript>().SetUnread((sender.isRead == 0));
                }
            }
        }
        myTable.GetComponent<UITable>().Reposition();
        // One request for the data of all matching headers; MessageDataReceived handles the reply.
        gameEngine.FetchMultipleInboxDataFromServer(currentMessages.ToArray());
    }

    /// <summary>
    /// Handles full report data. Messages, scouts, reinforcements and trades involving the open
    /// partner go into the open list and reparse queue; battle reports match through their fighter
    /// lists; coalition types match when coalition chat is open. AddToCurrentlyOpenMessages applies
    /// the filter, and unread counts are updated per item.
    /// </summary>
    void MessageDataReceived(InboxMessageData[] data)
    {
        Log("MessageDataReceived::Currently open id: " + currentlyOpenId + ", data count: " + data.Length);
        bool reOrderNeeded = false;

        foreach (var message in data)
        {

            // The report no longer waits for a fetch.
            pendingData.Remove(message.reportDBId);

            bool messageIsAdded = false;
            bool addAsNpc = false;

            // A scout report targeting an NPC while an NPC conversation is open joins it, because
            // NPC ids share one grouped entry.
            if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT)
            {
                addAsNpc = IsNpcId(currentlyOpenId) && IsNpcId((int)message.receiverId);
            }

            if (message.senderId == currentlyOpenId || message.receiverId == currentlyOpenId || addAsNpc)
            {
                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_LEAVING_REINFORCEMENTS ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_RETURNED_REINFORCEMENTS ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_SOLDIERS_FLEE ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE)
                {

                    if (message.senderId == 1)
                    {
                        continue;
                    }

                    AddToCurrentlyOpenMessages(message, true);
                    Log("InboxHeaderListOSD::MessageDataReceived - Add to currentlyOpenMessages");
                    messageIsAdded = true;
                    reOrderNeeded = true;
                    HandleFilterUnreadNumbers(message);
                    // continue skips the unread update at the bottom, which has just been done.
                    continue;
                }
            }

            if (IsBattleReport(message))
            {
                if (message.attackerUserIds != null)
                {
                    foreach (var id in message.attackerUserIds)
                    {
                        // IsSelf with an empty id string holds when this fighter is the player and
                        // the player's own conversation is open.
                        if (id == currentlyOpenId || (IsNpcId(currentlyOpenId) && IsNpcId((int)id) || IsSelf(id, gameEngine.PlayerId(), string.Empty)))
                        {
                            messageIsAdded = AddToCurrentlyOpenMessages(message, true);
                            reOrderNeeded = messageIsAdded;
                            break;
                        }
                    }
                }

                if (!messageIsAdded)
                {
                    if (message.defenderUserIds != null)
                    {
                        foreach (var id in message.defenderUserIds)
                        {
                            if (id == currentlyOpenId || (IsNpcId(currentlyOpenId) && IsNpcId((int)id) || IsSelf(id, gameEngine.PlayerId(), string.Empty)))
                            {
                                messageIsAdded = AddToCurrentlyOpenMessages(message, true);
                                reOrderNeeded = messageIsAdded;
                                break;
                            }
                        }
                    }
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_JOIN_REQUEST ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE)
            {
                Log("InboxHeaderListOSD::MessageDataReceived - g_REPORT_ALLIANCE_INVITE");

                Log("Sender id: " + message.senderId + ", receiver id: " + message.receiverId);
                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE &&
                    (message.senderId == currentlyOpenId || message.receiverId == currentlyOpenId))
                {
                    // Invites need the open partner; any coalition type is shown when coalition
                    // chat is open.
                    reOrderNeeded = AddToCurrentlyOpenMessages(message, true);
                }
                else if (currentlyOpenId <= 0)
                {
                    reOrderNeeded = AddToCurrentlyOpenMessages(message, true);
                }
            }
            else
            {
                LogError("InboxHeaderListOSD::MessageDataReceived - unknown mesage type: " + message.reportType);
            }

            HandleFilterUnreadNumbers(message);
        }
    }
    /// <summary>
    /// Drops a deleted report from the pending fetches, open data, reparse queue and rendered rows;
    /// each list loses at most its first matching entry.
    /// </summary>
    void MessageRemoved(string id)
    {
        LogError("InboxHeaderListOSD::MessageRemoved - id: " + id);

        pendingData.Remove(id);

        for (int i = 0; i < currentlyOpenMessages.Count; i++)
        {
            if (currentlyOpenMessages[i].reportDBId == id)
            {
                currentlyOpenMessages.RemoveAt(i);
                break;
            }
        }

        for (int i = 0; i < reParseList.Count; i++)
        {
            if (reParseList[i].reportDBId == id)
            {
                reParseList.RemoveAt(i);
                break;
            }
        }

        for (int i = 0; i < currentMessageDetails.Count; i++)
        {
            if (currentMessageDetails[i].reportDbId == id)
            {
                // The row is unparented before Destroy, which takes effect at the end of the
                // frame, so the Reposition below already lays out the table without it.
                currentMessageDetails[i].gameObject.transform.parent = null;
                Destroy(currentMessageDetails[i].gameObject);
                currentMessageDetails.RemoveAt(i);
                break;
            }
        }

        messagesTable.GetComponent<UITable>().Reposition();

        // Handle no messages available
        if (currentMessageDetails.Count == 0)
        {
            noMessagesLabel.gameObject.SetActive(true);
        }
        else
        {
            noMessagesLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the unread id lists in step with one message's read flag: read 0 adds the id, read 1
    /// removes it, other values change nothing. Sender id 1 is ignored. Scout reports count under
    /// battle reports here, while coalition messages and join requests only appear in the all list.
    /// </summary>
    private void HandleFilterUnreadNumbers(InboxMessageData message)
    {
        if (message.senderId == 1)
        {
            return;
        }

        if (message.read == 0 && !allMessagesUnread.Contains(message.reportDBId))
        {
            allMessagesUnread.Add(message.reportDBId);
        }
        else if (message.read == 1)
        {
            if (allMessagesUnread.Contains(message.reportDBId))
            {
                allMessagesUnread.RemoveAt(allMessagesUnread.IndexOf(message.reportDBId));
            }
        }

        switch (message.reportType)
        {
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE:
                if (!messagesUnread.Contains(message.reportDBId) && message.read == 0)
                {
                    messagesUnread.Add(message.reportDBId);
                }

                if (messagesUnread.Contains(message.reportDBId))
                {
                    if (message.read == 1)
                    {
                        messagesUnread.RemoveAt(messagesUnread.IndexOf(message.reportDBId));
                    }
                }

                break;
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE:
                if (!messagesUnread.Contains(message.reportDBId) && message.read == 0)
                {
                    messagesUnread.Add(message.reportDBId);
                }

                if (messagesUnread.Contains(message.reportDBId))
                {
                    if (message.read == 1)
                    {
                        messagesUnread.RemoveAt(messagesUnread.IndexOf(message.reportDBId));
                    }
                }
                break;
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_LEAVING_REINFORCEMENTS:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_RETURNED_REINFORCEMENTS:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED:
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_SOLDIERS_FLEE:

                if (!brUnread.Contains(message.reportDBId) && message.read == 0)
                {
                    brUnread.Add(message.reportDBId);
                }

                if (brUnread.Contains(message.reportDBId))
                {
                    if (message.read == 1)
                    {
                        brUnread.RemoveAt(brUnread.IndexOf(message.reportDBId));
                    }
                }
                break;
            case (int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE:

                if (!tradesUnread.Contains(message.reportDBId) && message.read == 0)
                {
                    tradesUnread.Add(message.reportDBId);
                }

                if (tradesUnread.Contains(message.reportDBId))
                {
                    if (message.read == 1)
                    {
                        tradesUnread.RemoveAt(tradesUnread.IndexOf(message.reportDBId));
                    }
                }
                break;
            default:
                break;
        }

        SetUnreadAmounts();
    }

    /// <summary>
    /// Pushes the four list sizes to the filter items.
    /// </summary>
    private void SetUnreadAmounts()
    {
        messagesUnreadItem.SetUnreadAmount(messagesUnread.Count);
        brUnreadItem.SetUnreadAmount(brUnread.Count);
        tradesUnreadItem.SetUnreadAmount(tradesUnread.Count);
        allUnreadItem.SetUnreadAmount(allMessagesUnread.Count);
    }

    /// <summary>
    /// Adds or refreshes one message in the open conversation if it passes the current filter. A
    /// new message is inserted and the list sorted newest first again, and with addToreparse it is
    /// also queued for rendering. An existing id, matched ordinally, has its data replaced and is
    /// queued whatever addToreparse says, so its row shows the new content. Returns true whenever
    /// the message passed the filter.
    /// </summary>
    private bool AddToCurrentlyOpenMessages(InboxMessageData message, bool addToreparse = false)
    {
        bool addedToMessages = false;
        if (TypeFitsToFilter(message.reportType, message.read, message.archived, message.senderId))
        {
            int fndIndex = currentlyOpenMessages.FindIndex(msg => msg.reportDBId.Equals(message.reportDBId, StringComparison.Ordinal));
            if (fndIndex < 0)
            {
                currentlyOpenMessages.Add(message);
                currentlyOpenMessages.Sort(delegate(InboxMessageData x, InboxMessageData y)
                    {
                        return y.time.CompareTo(x.time);
                    });
                addedToMessages = true;

                if (addToreparse)
                {
                    reParseList.Add(message);
                    reParseList.Sort(delegate(InboxMessageData x, InboxMessageData y)
                        {
                            return y.time.CompareTo(x.time);
                        });
                }
            }
            else
            {
                Log("InboxHeaderListOSD::AddToCurrentlyOpenMessages - found from messages, add to reparse");
                // update new data
                addedToMessages = true;
                currentlyOpenMessages[fndIndex] = message;

                reParseList.Add(message);
                reParseList.Sort(delegate(InboxMessageData x, InboxMessageData y)
                    {
                        return y.time.CompareTo(x.time);
                    });
            }
        }

        return addedToMessages;
    }

    /// <summary>
    /// Decides whether a report type belongs to currentFilter, using the archived flag for
    /// Favorites and the sender for the Coalitions case.
    /// </summary>
    private bool TypeFitsToFilter(byte reportType, byte isRead, bool isFavorite, uint senderId)
    {
        bool fits = false;

        switch (currentFilter)
        {
            // Private messages include coalition messages and invites, so coalition chat content
            // passes this filter too.
            case SelectedFilter.PrivateMessages: 
                fits = reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE) || 
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE);
                break;
            case SelectedFilter.BattleReports:
                fits = reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_LEAVING_REINFORCEMENTS) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_RETURNED_REINFORCEMENTS) ||
                reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_SOLDIERS_FLEE);
                break;
            case SelectedFilter.Favorites:
                fits = isFavorite;
                break;
            case SelectedFilter.Trades:
                fits = reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE);

                break;
            // None excludes coalition join requests and coalition messages; join requests are only
            // admitted by the Coalitions filter.
            case SelectedFilter.None:
                fits = reportType != ((int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_JOIN_REQUEST)
                    && reportType != ((int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE);
                break;
            case SelectedFilter.Coalitions:
                fits = reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_JOIN_REQUEST) ||
                    reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE) ||
                    reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE);

                // Under Coalitions a plain message is also admitted when a player conversation is
                // open and its sender is a known coalition member.
                if (reportType == ((int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE))
                {
                    if (currentlyOpenId > 0)
                    {
                        if (myCoalitionMembers.Contains(senderId))
                        {
                            fits = true;
                        }
                    }
                }

                break;
            default:
                LogError("InboxHeaderlistOSD::TypeFitsToFilter - Unknown currentFilter type: " + currentFilter);
                fits = true; // Just show something
                break;
        }

        return fits;
    }

    /// <summary>
    /// Adds a sender entry or updates the existing one, returning the index FindIndex gave before
    /// any append: an existing index, -1 when a new entry was appended, or -2 when the filter
    /// rejected it or the id went into an NPC group entry. The player's own id becomes 20 and takes
    /// the player's name, and ids 3000 to 9999 take a localized NPC name.
    /// </summary>
    private int AddIfNewer(int id, uint date, string name, byte isRead, byte reportType, bool isFavorite, bool isAlliance = false, bool skipFilter = false)
    {
        if (id == 0 && reportType != (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE)
        {
            LogError("InboxHeaderListOSD::AddIfNewer - added 0 id item that is not alliance message");
        }

        if (id == gameEngine.PlayerId())
        {
            id = 20;
        }

        if (id == 20)
        {
            Log("InboxHeaderlistOSD::AddIfNewer - id was self id: " + id);
            name = gameEngine.PlayerDetails().playerName;
        }

        if (id >= 3000 && id <= 9999)
        {
            name = LanguageWrapper.GetNPCPlayerName((uint)id);
        }

        // skipFilter lets the coalition chat entry and member entries bypass the category filter.
        if (!skipFilter && !TypeFitsToFilter(reportType, isRead, isFavorite, (uint)id))
        {
            return -2;
        }

        int index = senders.FindIndex(x => x.senderId == id);

        bool npcAlreadyInList = false;

        // Campaign NPC ids, 3000 to 9999, share the first entry flagged isNpcCampaign, and ids
        // from IsNpcId share the first flagged isNpc. Example: id 1500 dated 150 with an isNpc
        // entry dated 100 raises that entry to 150, records 1500 in its npcList, and marks it
        // unread when isRead is 0.
        if (id <= 9999 && id >= 3000 && !isAlliance)
        {
            // index2 stops at the matching entry when one is found; when none is found a new entry
            // is appended instead, so its final value is not read.
            int index2 = -1;
            foreach (var inboxHeader in senders)
            {
                index2++;
                if (inboxHeader.isNpcCampaign)
                {
                    npcAlreadyInList = true;
                    break;
                }
            }

            if (!npcAlreadyInList)
            {
                senders.Add(new Senders(id, date, name, isRead, isAlliance));
            }
            else
            {
                senders[index2].AddNpc(id, date);
                if (isRead == 0)
                {
                    senders[index2].isRead = isRead;
                }
            }

            return -2;
        }
        
        if (IsNpcId(id) && !isAlliance)
        {
            int index2 = -1;
            foreach (var inboxHeader in senders)
            {
                index2++;
                if (inboxHeader.isNpc)
                {
                    npcAlreadyInList = true;
                    break;
                }
            }

            if (!npcAlreadyInList)
            {
                senders.Add(new Senders(id, date, name, isRead, isAlliance));
            }
            else
            {
                senders[index2].AddNpc(id, date);
                if (isRead == 0)
                {
                    senders[index2].isRead = isRead;
                }
            }

            return -2;
        }

        // A newer date updates date and name, alliance calls rename in any case, and an unread
        // message marks the whole entry unread; read messages do not clear it here, SenderClicked
        // does when the row is opened.
        if (index >= 0)
        {
            if (senders[index].latestMessage < date)
            {
                senders[index].latestMessage = date;
                senders[index].senderName = name;
            }

            if (isAlliance)
            {
                senders[index].senderName = name;
            }

            if (isRead == 0 && id != gameEngine.PlayerId())
            {
                senders[index].isRead = isRead;
            }
        }
        else
        {
            senders.Add(new Senders(id, date, name, isRead, isAlliance));
        }

        return index;
    }

    /// <summary>
    /// True when sender and receiver are both the player and the open conversation is the player's
    /// id or 20; the id argument only goes into the log.
    /// </summary>
    public bool IsSelf(uint sender, uint receiver, string id)
    {
        if (sender == gameEngine.PlayerId() && receiver == gameEngine.PlayerId() && currentlyOpenId == (int)gameEngine.PlayerId())
        {
            LogError("InboxHeaderListOSD::IsSelf - sender: " + sender + ", receiver: " + receiver + ", id: " + id);
        }
        return (sender == gameEngine.PlayerId() && receiver == gameEngine.PlayerId() && (currentlyOpenId == (int)gameEngine.PlayerId() || currentlyOpenId == 20));
    }

    /// <summary>
    /// Opens a conversation: saves the previous draft, switches currentlyOpenId and restores that
    /// id's draft, highlights its row, clears the rendered rows, and gathers each matching message
    /// under the current filter. It then requests data for up to maxCurrentMessages + 1 unloaded
    /// ones, reports the unread ones read and resets the render cursor.
    /// </summary>
    private void SenderClicked(int id)
    {
        Log("InboxHeaderListOSD::Sender clicked: " + id);

        // Blocks Update's rendering until the new message list is complete.
        isParsing = true;
        currentPageIndex = 0;
        gameEngine.uiManager.RemoveMessageContext();

        // Runs before currentlyOpenId changes, since the draft is stored under the old id.
        StoreUnfinishedConversationInput();

        currentlyOpenId = id;

        GetStoredInput();

        if (currentlyOpenId <= 0 && !allSendersSelected)
        {
            if (currentCoaData != null)
            {
                if (IsOnCoalitionLead(gameEngine.PlayerId()))
                {
                    sendToAllContainer.gameObject.SetActive(true);
                }
                else
                {
                    sendToAllContainer.gameObject.SetActive(false);
                }
            }
            else
            {
                sendToAllContainer.gameObject.SetActive(false);
            }
        }
        else
        {
            sendToAllContainer.gameObject.SetActive(false);
        }


        myMessages = gameEngine.InboxMessages();

        targetToMessages = true;

        currentlyOpenMessages = new List<InboxMessageData>();

        bool selectedIdFound = false;

        // Rows with ids 1 to 999 are deselected with an extra flag passed to SetSelected.
        for (int i = 0; i < myTable.transform.childCount; i++)
        {
            ButtonInitScript buttonScript = myTable.transform.GetChild(i).GetComponent<ButtonInitScript>();

            if (buttonScript != null && buttonScript.buttonId == id)
            {
                selectedIdFound = true;
                buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(true, gameAdminAccentColor);
                buttonScript.gameObject.GetComponent<SenderButtonScript>().SetUnread(false);
            }
            else
            {
                if (buttonScript != null)
                {
                    if (buttonScript.buttonId > 0 && buttonScript.buttonId < 1000)
                    {
                        buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(false, gameAdminAccentColor, true);
                    }
                    else
                    {
                        buttonScript.gameObject.GetComponent<SenderButtonScript>().SetSelected(false, gameAdminAccentColor);
                    }
                }
            }
        }

        // Old rows and pending reparse entries of the previous conversation are dropped before the
        // new ones are gathered.
        ClearMessagesTable();

        bool isNPC = false;

        if (IsNpcId(currentlyOpenId))
        {
            isNPC = true;
        }

        List<string> getUnscheduled = new List<string>();

        // If no row has the requested id, the first child row of the table is opened instead; with
        // no senders the id becomes 53000, selectedIdFound stays false and nothing is gathered.
        if (!selectedIdFound)
        {
            if (senders.Count > 0)
            {
                selectedIdFound = true;
                ButtonInitScript obj = myTable.transform.GetChild(0).GetComponent<ButtonInitScript>();

                if (obj != null)
                {
                    // Use this id to set the others unselected properly
                    id = obj.buttonId;
                    currentlyOpenId = id;

                    obj.gameObject.GetComponent<SenderButtonScript>().SetSelected(true, gameAdminAccentColor);
                }
            }
            else
            {
                id = 53000;
                currentlyOpenId = id;
            }
        }

        // Opening a sender marks its entry read and remembers its name for battle titles.
        foreach (var sender in senders)
        {
            if (sender.senderId == currentlyOpenId)
            {
                selectedSenderName = sender.senderName;
                sender.isRead = 1;
                break;
            }
        }

        List<string> unreadMessages = new List<string>();

        if (selectedIdFound)
        {
            foreach (var message in myMessages)
            {
                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE || 
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED ||
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE)
                {
                    if (message.senderId == 1)
                    {
                        continue;
                    }

                    bool replace = false;

                    // NPC scout reports match any open NPC conversation, as NPC ids share one
                    // entry.
                    if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT)
                    {
                        replace = IsNpcId(currentlyOpenId) && IsNpcId((int)message.receiverId);
                    }

                    if (message.senderId == id || message.receiverId == id || replace)
                    {
                        InboxMessageData gottenData = gameEngine.GetInboxDataById(message.reportDBId);

                        // Full engine data is preferred. With only the header, the message is
                        // still listed and queued for a fetch while the open list, this message
                        // included, holds fewer than 30 entries; the ids queued are the first met
                        // in the engine's order, which is not sorted by time here.
                        if (gottenData != null)
                        {
                            if (AddToCurrentlyOpenMessages(gottenData))
                            {
                                if (gottenData.read == 0)
                                {
                                    if (!unreadMessages.Contains(message.reportDBId))
                                    {
                                        unreadMessages.Add(message.reportDBId);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A header-only message is put on the unread list regardless of its
                            // read flag, so the engine is told it was read below.
                            if (AddToCurrentlyOpenMessages(message))
                            {
                                if (!unreadMessages.Contains(message.reportDBId))
                                {
                                    unreadMessages.Add(message.reportDBId);
                                }

                                if (currentlyOpenMessages.Count < 30)
                                {
                                    getUnscheduled.Add(message.reportDBId);
                                }
                            }
                        }
                    }
                }
                else if (IsBattleReport(message))
                {
                    if (IsReinforcement(message))
                    {
                        if (message.senderId == id || message.receiverId == id || IsSelf(message.senderId, message.receiverId, message.reportDBId))
                        {
                            InboxMessageData gottenData = gameEngine.GetInboxDataById(message.reportDBId);

                            if (gottenData != null)
                            {
                                if (AddToCurrentlyOpenMessages(gottenData))
                                {
                                    if (gottenData.read == 0)
                                    {
                                        if (!unreadMessages.Contains(message.reportDBId))
                                        {
                                            unreadMessages.Add(message.reportDBId);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (AddToCurrentlyOpenMessages(message))
                                {
                                    if (!unreadMessages.Contains(message.reportDBId))
                                    {
                                        unreadMessages.Add(message.reportDBId);
                                    }

                                    if (currentlyOpenMessages.Count < 30)
                                    {
                                        getUnscheduled.Add(message.reportDBId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        bool nickMatch = false;
                        bool attackReceived = false;

                        // For attack types osallisId is the first defender and defensesalliId the
                        // player; for other types osallisId is the player and defensesalliId the
                        // opponent, picked as in ParseNamesFromBattleReport.
                        uint osallisId = 0;
                        uint defensesalliId = 0;

                        if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK ||
                            message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK)
                        {
                            defensesalliId = gameEngine.PlayerId();
                            if (message.defenderUserIds.Length > 0)
                            {
                                osallisId = message.defenderUserIds[0];
                            }
                        }
                        else
                        {
                            osallisId = gameEngine.PlayerId();
                            if (message.defenderUserIds.Length > 0)
                            {
                                // If the defence lost is 0, defence id seems to be 0
                                if (message.defenderUserIds[0] == gameEngine.PlayerId() && message.attackerUserIds.Length > 0)
                                {
                                    defensesalliId = message.attackerUserIds[0];
                                }
                                else
                                {
                                    defensesalliId = message.defenderUserIds[0];
                                }
                            }
                            else if (message.attackerUserIds.Length > 0)
                            {
                                defensesalliId = message.attackerUserIds[0];
                            }
                        }

                        // Matches the open id against either side, lets any NPC conversation take
                        // battles with NPCs, and lets the player's own conversation take reports
                        // where both ids are the player.
                        if (osallisId == id ||
                            defensesalliId == id ||
                           (IsNpcId(id) && (IsNpcId((int)osallisId) || IsNpcId((int)defensesalliId))) ||
                           IsSelf(defensesalliId, osallisId, message.reportDBId))
                        {
                            InboxMessageData gottenData = gameEngine.GetInboxDataById(message.reportDBId);

                            if (gottenData != null)
                            {
                                if (AddToCurrentlyOpenMessages(gottenData))
                                {
                                    if (gottenData.read == 0)
                                    {
                                        if (!unreadMessages.Contains(message.reportDBId))
                                        {
                                            unreadMessages.Add(message.reportDBId);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (AddToCurrentlyOpenMessages(message))
                                {
                                    if (!unreadMessages.Contains(message.reportDBId))
                                    {
                                        unreadMessages.Add(message.reportDBId);
                                    }

                                    if (currentlyOpenMessages.Count < 30)
                                    {
                                        getUnscheduled.Add(message.reportDBId);
                                    }
                                }
                            }                      
                        }
                    }
                }
                else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE || 
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_JOIN_REQUEST || 
                    message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE)
                {
                    InboxMessageData gottenData = gameEngine.GetInboxDataById(message.reportDBId);
                    if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE)
                    {
                        if (message.senderId == id || message.receiverId == id)
                        {
                            if (gottenData != null)
                            {
                                if (AddToCurrentlyOpenMessages(gottenData))
                                {
                                    if (gottenData.read == 0)
                                    {
                                        if (!unreadMessages.Contains(message.reportDBId))
                                        {
                                            unreadMessages.Add(message.reportDBId);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (AddToCurrentlyOpenMessages(message))
                                {
                                    if (!unreadMessages.Contains(message.reportDBId))
                                    {
                                        unreadMessages.Add(message.reportDBId);
                                    }

                                    if (currentlyOpenMessages.Count < 30)
                                    {
                                        getUnscheduled.Add(message.reportDBId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Coalition messages and join requests belong to coalition chat only,
                        // which is opened with a non-positive id.
                        if (id <= 0)
                        {
                            if (gottenData != null)
                            {
                                Log("InboxHeaderListOSD::SenderClicked - coalition message data not null");
                                if (AddToCurrentlyOpenMessages(gottenData))
                                {
                                    if (gottenData.read == 0)
                                    {
                                        unreadMessages.Add(gottenData.reportDBId);

                                        if (!unreadMessages.Contains(message.reportDBId))
                                        {
                                            unreadMessages.Add(message.reportDBId);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                Log("InboxHeaderListOSD::SenderClicked - coalition message data null");

                                if (AddToCurrentlyOpenMessages(message))
                                {
                                    Log("InboxHeaderListOSD::SenderClicked - coalition message added to currently open messages");

                                    if (!unreadMessages.Contains(message.reportDBId))
                                    {
                                        unreadMessages.Add(message.reportDBId);
                                    }

                                    Log("InboxHeaderListOSD::SenderClicked - currentlyOpenMessages.Count: " + currentlyOpenMessages.Count);

                                    if (currentlyOpenMessages.Count < 30)
                                    {
                                        getUnscheduled.Add(message.reportDBId);
                                    }
                                }
                            }
                        }

                    }
                }



                // Each walked message except skipped sender-1 messages updates the unread
                // counters, shown or not.
                HandleFilterUnreadNumbers(message);
            }

            currentlyOpenMessages.Sort(delegate(InboxMessageData x, InboxMessageData y)
            {
                return y.time.CompareTo(x.time);
            });


            
            // Resets the render cursor so Update draws the new list from index 0.
            ParseCurrentlyOpenMessages();           

            if (getUnscheduled.Count > 0)
            {
                LogError("InboxHeaderListOSD::SenderClicked - Gettin multiple reports: count " + getUnscheduled.Count);
                // Trims the batch from the end to maxCurrentMessages + 1 ids; with the default 30,
                // at most 31 ids are requested.
                while (getUnscheduled.Count > (maxCurrentMessages + 1))
                {
                    LogError("InboxHeaderListOSD::SenderClicked - Gettin multiple reports, TOO MANY REPORTS, REMOVE ONE");
                    getUnscheduled.RemoveAt(getUnscheduled.Count - 1);
                }

                gameEngine.FetchMultipleInboxDataFromServer(getUnscheduled.ToArray());
            }

            Log("InboxHeaderListOSD::SenderClicked: setToUnreadList count: " + unreadMessages.Count);
            // Each unread message gathered is reported read to the engine as the conversation
            // opens.
            for (int i = 0; i < unreadMessages.Count; i++)
            {
                gameEngine.SetMessageRead(unreadMessages[i]);
            }

            isParsing = false;
        }
    }

    /// <summary>
    /// Resets the cursor Update uses to render currentlyOpenMessages, so rendering starts again at
    /// the newest message.
    /// </summary>
    private void ParseCurrentlyOpenMessages()
    {
        LogError("InboxHeaderListOSD::ParseCurrentlyOpenMessages");

        fetchMore = null;
        itemCount = 0;
        currentIndexOfItem = 0;
    }

    /// <summary>
    /// Creates or updates the row for one message: finds the row by report id or adds one in time
    /// order, fills labels per report type, shows a waiting text when details are not loaded, and
    /// hides the row when it lies outside the current page. Messages from sender id 1 get no row.
    /// </summary>
    private void ParseCurrentIndex(InboxMessageData dta)
    {
        if (dta.senderId == 1)
        {
            return; // Do not show crazed monkeys
        }

        MessageDetails msgRow = null;

        int existingMsgDetails = currentMessageDetails.FindIndex(obj => obj.reportDbId.Equals(dta.reportDBId));

        // The engine parses the message again; the steps below take content from this result and
        // use the argument only for the id lookup and the time key.
        InboxMessageData message = gameEngine.ReParseMessageInfo(dta);

        if (existingMsgDetails < 0)
        {
            GameObject msgRow2 = NGUITools.AddChild(messagesTable, messagesRowPrefab);
            // The key uint.MaxValue minus time makes the ascending sort newest first: times 1000
            // and 2000 give keys 4294966295 and 4294965295, so the message at 2000 comes first.
            msgRow2.name = "" + (uint.MaxValue - dta.time);
            msgRow = msgRow2.gameObject.GetComponent<MessageDetails>();
            msgRow.time = uint.MaxValue - dta.time;
            msgRow.ordinalIndex = itemCount;
            currentMessageDetails.Add(msgRow);

            currentMessageDetails.Sort(delegate(MessageDetails x, MessageDetails y)
            {
                return x.time.CompareTo(y.time);
            });

            // ordinalIndex is renumbered after each insert, so paging and the visibility check
            // below use current positions.
            for (int i = 0; i < currentMessageDetails.Count; i++)
            {
                currentMessageDetails[i].ordinalIndex = i;
            }
        }
        else
        {
            msgRow = currentMessageDetails[existingMsgDetails];
        }

        msgRow.IsArchived(message.archived);

        // Detaching before attaching keeps a single subscription when an existing row is updated.
        msgRow.setMessageArchivedEvent -= HandleRowItemsetMessageArchivedEvent;
        msgRow.setMessageArchivedEvent += HandleRowItemsetMessageArchivedEvent;

        // Display time is the game's current time plus the engine's remaining seconds for the
        // message time. If reading the game time throws, this call returns before filling the row,
        // so a row created above stays empty.
        DateTime dayTime = System.DateTime.Now;
        int remainingSecs = GameEngine.Instance().RemainingTime(message.time);
        try
        {
            DateTime currentTime = GameEngine.Instance().GameTime().GetCurrentGameTime();
            dayTime = currentTime.AddSeconds(remainingSecs);
        }
        catch (Exception)
        {
            Debug.LogError("InboxHeaderListOSD::ParseCurrentIndex - gameTime exception, if this happens a lot / causes noticable, investigate more!!!");
            return;
        }

        if (msgRow != null)
        {
            msgRow.waitingForData = false;
            msgRow.messageData = message;

            msgRow.reportDbId = message.reportDBId;
            msgRow.ResetLists();
            msgRow.tradeContainer.SetActive(false);
            msgRow.resourceContainer.SetActive(false);

            msgRow.timeLabel.text = dayTime.ToString(LanguageWrapper.GetSelectedTimeFormat(false));
 
            if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_MESSAGE)
            {
                msgRow.IsExpandable(false);

                msgRow.senderlabel.text = message.senderName;

                msgRow.receiverName = message.receiverName;
                msgRow.receivedId = message.receiverId;

                // Details with a non-empty report id mean the body is loaded; otherwise the row
                // waits and, if visible, is queued in pendingData further down.
                if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                {
                    msgRow.descriptionLabel.text = message.details.messageInfo.messageBody;

                    // if message is dummy message, disable
                    if (message.reportDBId.Contains(GameEngine.dummyMsgId))
                    {
                        msgRow.descriptionLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor());
                    }
                }
                else
                {
                    msgRow.waitingForData = true;
                    msgRow.senderlabel.text += " " + Language.Get("%%TITLE_GATHERING_INFO");
                }

            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TRADE)
            {
                msgRow.IsExpandable(false);

                if (message.senderId == gameEngine.PlayerId())
                {
                    msgRow.senderlabel.text = Language.Get("%%TITLE_TRADE_COMPLETED_YOU");
                }
                else
                {
                    msgRow.senderlabel.text = Language.Get("%%TITLE_TRADE_COMPLETED_OTHER");
                }

                msgRow.receiverName = message.receiverName;
                msgRow.receivedId = message.receiverId;

                // Loaded trade details fill the row's trade view.
                if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                {
                    msgRow.InitTradeItem(message);
                }
                else
                {
                    msgRow.waitingForData = true;
                    msgRow.senderlabel.text += " " + Language.Get("%%TITLE_GATHERING_INFO");
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT ||
                message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED)
            {
                msgRow.IsExpandable(false);

                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED)
                {
                    msgRow.senderlabel.text = message.senderName;
                    msgRow.descriptionLabel.text = string.Format(Language.Get("%%HEADER_SCOUTED"), message.senderName);
                    
                }
                else
                {
                    msgRow.senderlabel.text = message.senderName;
                    msgRow.descriptionLabel.text = Language.Get("%%HEADER_SCOUT_REPORT");
                }

                msgRow.receiverName = message.receiverName;
                msgRow.receivedId = message.receiverId;

                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT || message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED)
                {
                    if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                    {
                        // The town name falls back to the new-village label when empty or "?", and
                        // outgoing scout titles include the coordinates.
                        ReportInfoGetJSONMessage.ReportScout scoutInfo = message.details.scoutInfo;

                        string scoutedTown = scoutInfo.townName;
                        if (scoutedTown == string.Empty || scoutedTown == "?")
                        {
                            scoutedTown = Language.Get("%%NAME_NEW_VILLAGE");
                        }
                        if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUT && message.details.reportDBId != string.Empty)
                        {
                            msgRow.senderlabel.text = Language.Get("%%HEADER_SCOUT_REPORT") + ", " + scoutedTown + " (" + message.details.scoutInfo.x + "," + message.details.scoutInfo.y + ")";
                        }
                        else
                        {
                            msgRow.senderlabel.text = string.Format(Language.Get("%%HEADER_SCOUTED"), message.senderName);
                        }

                        uint soldiersTotal = 0;
                        bool hasSoldiers = false;
                        string soldiersList = string.Empty;

                        // Soldier indices 1 to 8 are listed with their class name; a count of
                        // uint.MaxValue is shown as "?" and left out of the total.
                        for (int i = 0; i < scoutInfo.soldiers.Length; i++)
                        {
                            if (i > 0 && i < 9)
                            {
                                soldiersList += defs.HeroClass(i) + ": ";
                                if (scoutInfo.soldiers[i] != uint.MaxValue)
                                {
                                    soldiersTotal += scoutInfo.soldiers[i];
                                    soldiersList += scoutInfo.soldiers[i] + "\n";
                                    hasSoldiers = true;
                                }
                                else
                                {
                                    soldiersList += "? \n";
                                }
                            }
                        }

                        bool hasResources = false;
                        msgRow.descriptionLabel.text = string.Empty;
                        // Resources are shown when any of them is known. When the stash is known
                        // it is taken off each one, with a floor of 0: lumber 500 with stash 200
                        // shows 300, lumber 100 with the same stash shows 0.
                        if (scoutInfo.lumber != uint.MaxValue || scoutInfo.stone != uint.MaxValue || scoutInfo.iron != uint.MaxValue)
                        {
                            if (scoutInfo.stash != uint.MaxValue)
                            {
                                if (scoutInfo.lumber < scoutInfo.stash)
                                {
                                    scoutInfo.lumber = 0;
                                }
                                else
                                {
                                    scoutInfo.lumber -= scoutInfo.stash;
                                }

                                if (scoutInfo.stone < scoutInfo.stash)
                                {
                                    scoutInfo.stone = 0;
                                }
                                else
                                {
                                    scoutInfo.stone -= scoutInfo.stash;
                                }

                                if (scoutInfo.iron < scoutInfo.stash)
                                {
                                    scoutInfo.iron = 0;
                                }
                                else
                                {
                                    scoutInfo.iron -= scoutInfo.stash;
                                }
                            }

                            msgRow.descriptionLabel.text += string.Format(Language.Get("%%SCOUT_REPORT_RESOURCES"), scoutInfo.lumber, scoutInfo.stone, scoutInfo.iron);
                            msgRow.descriptionLabel.text += "\n";
                            hasResources = true;
                        }

                        // Walls equal to byte.MaxValue are unknown and left out.
                        if (scoutInfo.walls != byte.MaxValue)
                        {
                            msgRow.descriptionLabel.text += string.Format(Language.Get("%%SCOUT_REPORT_WALLS"), scoutInfo.walls);
                            msgRow.descriptionLabel.text += "\n";
                            hasResources = true;
                        }

                        if (hasSoldiers)
                        {
                            msgRow.descriptionLabel.text += "\n";
                            msgRow.descriptionLabel.text += soldiersList + "\n";
                            msgRow.descriptionLabel.text += string.Format(Language.Get("%%SCOUT_REPORT_SOLDIERS"), soldiersTotal);
                            hasResources = true;
                        }

                        // With no resources, walls or soldiers known, the failed scout text
                        // replaces the description.
                        if (!hasResources)
                        {
                            msgRow.descriptionLabel.text = Language.Get("%%DESCRIPTION_SCOUT_FAILED");
                        }
                    }
                }

                // Outgoing scouts without details show the waiting title instead.
                if (message.reportType != (int)GameEngineLib.EnumReportTypes.g_REPORT_TOWN_SCOUTED)
                {
                    if (message.details.reportDBId == null || message.details.reportDBId == string.Empty)
                    {
                        msgRow.waitingForData = true;
                        msgRow.senderlabel.text = Language.Get("%%HEADER_SCOUT_REPORT") + " " +  Language.Get("%%TITLE_GATHERING_INFO");
                    }
                }
            }
            else if (IsBattleReport(message))
            {
                // Battle rows expand to show hero details; reinforcement rows turn expansion off
                // again.
                msgRow.IsExpandable(true);
                msgRow.senderlabel.text = string.Empty;

                if (message.details.reportDBId == null || message.details.reportDBId == string.Empty || IsReinforcement(message))
                {
                    if (IsReinforcement(message))
                    {
                        msgRow.IsExpandable(false);

                        string nick = message.senderName;
                        if (message.senderId == 20) // Self
                        {
                            nick = gameEngine.PlayerDetails().playerName;
                        }

                        if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED)
                        {
                            msgRow.senderlabel.text = Language.Get("%%TITLE_REINFORCEMENTS_SENT");
                            msgRow.descriptionLabel.text = string.Format(Language.Get("%%DESCR_REINFORCEMENTS_SENT"), nick);
                        }
                        else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_LEAVING_REINFORCEMENTS)
                        {
                            msgRow.senderlabel.text = Language.Get("%%TITLE_REINFORCEMENTS_LEAVING");
                            msgRow.descriptionLabel.text = string.Format(Language.Get("%%DESCR_REINFORCEMENTS_LEAVING"), nick);
                        }
                        else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_RETURNED_REINFORCEMENTS)
                        {
                            msgRow.senderlabel.text = Language.Get("%%TITLE_REINFORCEMENTS_RETURNED");
                            msgRow.descriptionLabel.text = string.Format(Language.Get("%%DESCR_REINFORCEMENTS_RETURNED"), nick);
                        }
                        else
                        {
                            msgRow.senderlabel.text = Language.Get("%%TITLE_REINFORCEMENTS_FLEEING");
                            msgRow.descriptionLabel.text = string.Format(Language.Get("%%DESCR_REINFORCEMENTS_FLEEING"), message.details.soldiersFleeInfo.townName, nick);
                        }
                    }
                    else
                    {
                        msgRow.waitingForData = true;
                        msgRow.senderlabel.text += Language.Get("%%TITLE_GATHERING_INFO");
                    }
                }
                else
                {
                    // winningSide 1 is a win for attack reports and 0 a win for defend reports;
                    // any other value reads as unresolved.
                    if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK)
                    {
                        if (message.details.battleInfo.winningSide == 1)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_VICTORY");
                        }
                        else if (message.details.battleInfo.winningSide == 0)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_DEFEAT");
                        }
                        else
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_UNRESOLVED");
                        }
                    }
                    else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND)
                    {
                        // Case to handle revers battle report case caused by the random parser upper
                        if (message.defenderUserIds.Length > 0 &&
                            message.defenderUserIds[0] != gameEngine.PlayerId() &&
                            message.attackerPlayerNames.Length > 0)
                        {
                            msgRow.senderlabel.text = string.Empty;
                        }

                        if (message.details.battleInfo.winningSide == 0)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_VICTORY");
                        }
                        else if (message.details.battleInfo.winningSide == 1)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_DEFEAT");
                        }
                        else
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_UNRESOLVED");
                        }
                    }
                    else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK)
                    {
                        if (message.details.battleInfo.winningSide == 1)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_VICTORY_RAID");
                        }
                        else if (message.details.battleInfo.winningSide == 0)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_DEFEAT_RAID");
                        }
                        else
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_UNRESOLVED_RAID");
                        }
                    }
                    else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND)
                    {
                        // Case to handle revers battle report case caused by the random parser upper
                        if (message.defenderUserIds.Length > 0 &&
                            message.defenderUserIds[0] != gameEngine.PlayerId() &&
                            message.attackerPlayerNames.Length > 0)
                        {
                            msgRow.senderlabel.text = string.Empty;
                        }

                        if (message.details.battleInfo.winningSide == 0)
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_VICTORY_RAID_DEFEND");
                        }
                        else if (message.details.battleInfo.winningSide == 1)
                        {
                            // A loss where someone else was the first defender names the open
                            // partner in the title.
                            if (message.defenderUserIds.Length > 0 && message.defenderUserIds[0] != gameEngine.PlayerId())
                            {
                                msgRow.senderlabel.text += string.Format(Language.Get("%%TITLE_BATTLEREPORT_DEFEAT_RAID_DEFEND_OTHER"), selectedSenderName);
                            }
                            else
                            {
                                msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_DEFEAT_RAID_DEFEND");
                            }
                        }
                        else
                        {
                            msgRow.senderlabel.text += Language.Get("%%TITLE_BATTLEREPORT_UNRESOLVED_RAID_DEFEND");
                        }

                    }

                    if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                    {
                        // Attacker names are joined as "A, B and C": each name before the last two
                        // is followed by a comma, and the second to last by the localized "and".
                        string attackerNames = string.Empty;
                        if (message.attackerPlayerNames.Length == 1)
                        {
                            attackerNames += message.attackerPlayerNames[0];
                        }
                        else
                        {
                            for (uint i = 0; i < message.attackerPlayerNames.Length; i++)
                            {
                                attackerNames += message.attackerPlayerNames[i];

                                if (i == (message.attackerPlayerNames.Length - 2))
                                {
                                    attackerNames += " " + Language.Get("%%REPORT_AND") + " ";
                                }
                                else if (i != (message.attackerPlayerNames.Length - 1))
                                {
                                    attackerNames += ", ";
                                }
                            }
                        }


                        // The short description depends on the attacker count and includes town
                        // name and coordinates.
                        if (message.attackerUserIds.Length > 0)
                        {
                            if (message.attackerUserIds.Length == 1)
                            {
                                if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK)
                                {
                                    msgRow.descriptionLabel.text = string.Format(
                                    Language.Get("%%BATTLEREPORT_SHORT_DESCRIPTION_RAID"),
                                    attackerNames,
                                    message.details.battleInfo.townName + " (" + message.details.battleInfo.x + ", " + message.details.battleInfo.y + ")"
                                    );
                                }
                                else
                                {
                                    msgRow.descriptionLabel.text = string.Format(
                                    Language.Get("%%BATTLEREPORT_SHORT_DESCRIPTION"),
                                    attackerNames,
                                    message.details.battleInfo.townName + " (" + message.details.battleInfo.x + ", " + message.details.battleInfo.y + ")"
                                    );
                                }
                            }
                            else
                            {
                                msgRow.descriptionLabel.text = string.Format(
                                    Language.Get("%%BATTLEREPORT_SHORT_DESCRIPTION_MANY"),
                                    attackerNames,
                                    message.details.battleInfo.townName + " (" + message.details.battleInfo.x + ", " + message.details.battleInfo.y + ")"
                                    );
                            }
                        }

                        msgRow.descriptionLabel.text += ". ";

                        // A report without defenders reads as an empty village.
                        if (message.defenderUserIds.Length == 0)
                        {
                            msgRow.descriptionLabel.text += Language.Get("%%REPORT_RESULT_EMPTY_VILLAGE");
                        }

                        

                        if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_ATTACK ||
                            message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND)
                        {
                            // A captured town names the capturer: the player, or the attacker
                            // whose id matches.
                            if (message.townCaptured)
                            {
                                if (message.details.battleInfo.townCapturer == gameEngine.PlayerId())
                                {
                                    msgRow.descriptionLabel.text += Language.Get("%%DESCR_TOWN_CAPTURED_YOU");
                                }
                                else
                                {
                                    string attacker = string.Empty;
                                    for (int i = 0; i < message.attackerUserIds.Length; i++)
                                    {
                                        if (message.attackerUserIds[i] == message.details.battleInfo.townCapturer)
                                        {
                                            attacker = message.attackerPlayerNames[i];
                                            break;
                                        }
                                    }

                                    msgRow.descriptionLabel.text += string.Format(Language.Get("%%DESCR_TOWN_CAPTURED_OTHER"), attacker);
                                }
                            }
                        }

                        if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND ||
                            message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND)
                        {
                            if (message.details.battleInfo.marketPlaceRaided == 1)
                            {
                                msgRow.descriptionLabel.text += Language.Get("%%DESCR_MARKETPLACE_RAIDED");
                            }
                        }

                        uint goldTotal = 0;
                        uint foodTotal = 0;
                        uint ironTotal = 0;
                        uint compPloss = 0;

                        uint totalLoot = 0;
                        uint goldAmount = 0;
                        int compAmount = 0;
                        uint totalCarryAmount = 0;

                        // True for defend and raid-defend reports; it flips which hero side is
                        // listed as the player's and which as the other party's.
                        bool reportMatchesScan = (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_DEFEND || 
                            message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND);

                        SharedConstantsUnitAttributes baseUnitStats = new SharedConstantsUnitAttributes();

                        List<ReportInfoGetJSONMessage.ReportBattleHero> heroesForDefenderBox = new List<ReportInfoGetJSONMessage.ReportBattleHero>();
                        List<ReportInfoGetJSONMessage.ReportBattleHero> heroesForAttackerBox = new List<ReportInfoGetJSONMessage.ReportBattleHero>();

                        // Splits heroes into side 0 and side 1 lists. For the player's heroes it
                        // sums carry capacity, the hero's loot maximum plus remaining soldiers
                        // times the class carry value, and counts heroes at -100 percent hit point
                        // change. Example: a loot maximum of 100 and 20 soldiers carrying 5 each
                        // give 200.
                        foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in message.details.battleInfo.heroReports)
                        {
                            if (hero.side == 0)
                            {
                                heroesForAttackerBox.Add(hero);
                            }

                            if (hero.side == 1)
                            {
                                heroesForDefenderBox.Add(hero);
                            }

                            if (hero.heroOwnerId == gameEngine.PlayerId())
                            {
                                HeroDetails heroDta = gameEngine.GetHeroDetails(hero.heroId);
                                if (heroDta != null)
                                {
                                    totalCarryAmount += heroDta.heroLootMax;
                                }

                                totalCarryAmount += hero.soldiersRemaining * (uint)baseUnitStats.UnitAttributes[(int)hero.heroClass, (int)GameDefinesUnitAttributes.g_UNIT_ATTRIBUTES_CARRY_CAPACITY];

                                if (hero.hitPointChangeProcent == -100)
                                {
                                    compAmount++;
                                }
                            }
                        }


                        // The player's loot comes from the battle arrays at the player's index; on
                        // defend types other attackers' loot is added as enemy loot.
                        for (int i = 0; i < message.details.battleInfo.attackerUserIds.Length; i++)
                        {
                            if (message.details.battleInfo.attackerUserIds[i] == gameEngine.PlayerId() && message.details.battleInfo.attackerLootsGold != null)
                            {
                                goldAmount = message.details.battleInfo.attackerLootsGold[i];
                                totalLoot = message.details.battleInfo.attackerLootsIron[i] + message.details.battleInfo.attackerLootsLumber[i] + message.details.battleInfo.attackerLootsStone[i];

                                msgRow.AddOwnPlayerTotalLoot(message.details.battleInfo.attackerLootsLumber[i], message.details.battleInfo.attackerLootsStone[i],
                                    message.details.battleInfo.attackerLootsIron[i], message.details.battleInfo.attackerLootsGold[i]);
                            }
                            else if (reportMatchesScan && message.details.battleInfo.attackerUserIds[i] != gameEngine.PlayerId() && message.details.battleInfo.attackerLootsGold != null)
                            {
                                msgRow.AddEnemyPlayerTotalLoot(message.details.battleInfo.attackerLootsLumber[i], message.details.battleInfo.attackerLootsStone[i],
                                    message.details.battleInfo.attackerLootsIron[i], message.details.battleInfo.attackerLootsGold[i]);
                            }
                        }

                        // The player's summary uses loot and gold. The enemy summary below is
                        // built with zero loot, so only a count of other players' heroes at -100
                        // percent can produce text, and only on defend types.
                        FillMessageDetail(msgRow, (int)totalLoot, compAmount, (int)goldAmount, totalCarryAmount, true);
                        totalLoot = 0;
                        compAmount = 0;
                        goldAmount = 0;

                        if (reportMatchesScan)
                        {
                            foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in message.details.battleInfo.heroReports)
                            {
                                if (hero.heroOwnerId != gameEngine.PlayerId())
                                {
                                    if (hero.hitPointChangeProcent == -100)
                                    {
                                        compAmount++;
                                    }
                                }
                            }
                        }

                        FillMessageDetail(msgRow, (int)totalLoot, compAmount, (int)goldAmount, 0, false);

                        // PARSE FOR HEROES AND ADD THEM TO MESSAGE DETAILS
                        uint totalBattleStrenght = 0;
                        List<ReportInfoGetJSONMessage.ReportBattleHero> matchingList = new List<ReportInfoGetJSONMessage.ReportBattleHero>();

                        // The player's heroes are listed under one divider with summed battle
                        // strength and carry capacity: side 0 titled defense on defend types, side
                        // 1 titled offense otherwise.
                        foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in message.details.battleInfo.heroReports)
                        {
                            if (hero.heroOwnerId == gameEngine.PlayerId())
                            {
                                if (reportMatchesScan && hero.side == 0)
                                {
                                    matchingList.Add(hero);
                                    totalBattleStrenght += hero.battleStrength;
                                }
                                else if (!reportMatchesScan && hero.side == 1)
                                {
                                    matchingList.Add(hero);
                                    totalBattleStrenght += hero.battleStrength;
                                }
                            }
                        }

                        if (matchingList.Count > 0)
                        {
                            if (!reportMatchesScan)
                            {
                                msgRow.AddDivider(Language.Get("%%TITLE_OFFENSE"), (int)totalBattleStrenght, (int)totalCarryAmount, gameEngine.PlayerDetails().playerName);
                            }
                            else
                            {
                                msgRow.AddDivider(Language.Get("%%TITLE_DEFENSE"), (int)totalBattleStrenght, (int)totalCarryAmount, gameEngine.PlayerDetails().playerName);
                            }

                            foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in matchingList)
                            {
                                msgRow.AddHeroDetail(hero);
                            }
                        }

                        totalBattleStrenght = 0;
                        Dictionary<uint, int> battleStrenghts = new Dictionary<uint, int>();

                        List<ReportInfoGetJSONMessage.ReportBattleHero> otherUsersBoxAdd = new List<ReportInfoGetJSONMessage.ReportBattleHero>();
                        List<ReportInfoGetJSONMessage.ReportBattleHero> otherUsers = new List<ReportInfoGetJSONMessage.ReportBattleHero>();
                        // On defend types otherUsers is the side 0 list and otherUsersBoxAdd the
                        // side 1 list, otherwise the reverse. Each owner in otherUsers other than
                        // the player gets a divider with their summed strength, followed by their
                        // heroes.
                        if (reportMatchesScan)
                        {
                            otherUsers = heroesForAttackerBox;
                            otherUsersBoxAdd = heroesForDefenderBox;
                        }
                        else
                        {
                            otherUsers = heroesForDefenderBox;
                            otherUsersBoxAdd = heroesForAttackerBox;
                        }

                        List<uint> additionalUserIds = new List<uint>();
                        // Other users
                        foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in otherUsers)
                        {
                            if (hero.heroOwnerId != gameEngine.PlayerId())
                            {
                                if (!additionalUserIds.Contains(hero.heroOwnerId))
                                {
                                    additionalUserIds.Add(hero.heroOwnerId);
                                }

                                if (battleStrenghts.ContainsKey(hero.heroOwnerId))
                                {
                                    battleStrenghts[hero.heroOwnerId] += (int)hero.battleStrength;
                                }
                                else
                                {
                                    battleStrenghts.Add(hero.heroOwnerId, (int)hero.battleStrength);
                                }
                            }
                        }

                        if (additionalUserIds.Count > 0)
                        {
                            foreach (uint id in additionalUserIds)
                            {
                                if (battleStrenghts.ContainsKey(id))
                                {
                                    if (id != gameEngine.PlayerId())
                                    {
                                        string otherPlayerName = string.Empty;

                                        // Names come from the attacker arrays on non-defend types
                                        // and the defender arrays on defend types; an id not found
                                        // leaves the name empty.
                                        if (!reportMatchesScan)
                                        {
                                            for (int i = 0; i < message.attackerUserIds.Length; i++)
                                            {
                                                if (message.attackerUserIds[i] == id)
                                                {
                                                    otherPlayerName = message.attackerPlayerNames[i];
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int i = 0; i < message.defenderUserIds.Length; i++)
                                            {
                                                if (message.defenderUserIds[i] == id)
                                                {
                                                    otherPlayerName = message.defenderPlayerNames[i];
                                                    break;
                                                }
                                            }
                                        }

                                        int battleStr = 0;
                                        battleStr = battleStrenghts[id];
                                        msgRow.AddDivider(string.Empty, battleStr, 0, otherPlayerName);

                                        foreach (ReportInfoGetJSONMessage.ReportBattleHero additionalHero in otherUsers)
                                        {
                                            if (id == additionalHero.heroOwnerId)
                                            {
                                                msgRow.AddHeroDetail(additionalHero);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        totalBattleStrenght = 0;
                        string nick2 = string.Empty;
                        List<uint> matchingUsers = new List<uint>();

                        foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in otherUsersBoxAdd)
                        {
                            if (!matchingUsers.Contains(hero.heroOwnerId))
                            {
                                matchingUsers.Add(hero.heroOwnerId);
                            }

                            totalBattleStrenght += hero.battleStrength;
                        }

                        // The other list: on non-defend types one defense divider named after the
                        // town, holding all its heroes and their total strength; on defend types
                        // one offense divider per owner, each showing the total strength of the
                        // whole list.
                        if (matchingUsers.Count > 0)
                        {
                            if (!reportMatchesScan)
                            {
                                string townName = message.details.battleInfo.townName;
                                
                                msgRow.AddDivider(Language.Get("%%TITLE_DEFENSE"), (int)totalBattleStrenght, 0, townName);

                                foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in otherUsersBoxAdd)
                                {
                                    msgRow.AddHeroDetail(hero);
                                }
                            }
                            else
                            {
                                foreach (uint id in matchingUsers)
                                {
                                    string otherPlayerName = string.Empty;

                                    if (reportMatchesScan)
                                    {
                                        for (int i = 0; i < message.attackerUserIds.Length; i++)
                                        {
                                            if (message.attackerUserIds[i] == id)
                                            {
                                                otherPlayerName = message.attackerPlayerNames[i];
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < message.defenderUserIds.Length; i++)
                                        {
                                            if (message.defenderUserIds[i] == id)
                                            {
                                                otherPlayerName = message.defenderPlayerNames[i];
                                                break;
                                            }
                                        }
                                    }

                                    // Without a name in the attacker list, the label is chosen by
                                    // whether the first hero's owner id is even or odd.
                                    if (otherPlayerName == string.Empty)
                                    {
                                        otherPlayerName = otherUsersBoxAdd[0].heroOwnerId % 2 == 0 ? Language.Get("%%NAME_BANDIT_VILLAGE") : Language.Get("%%NAME_WITCH_HUT");
                                    }

                                    if (!reportMatchesScan)
                                    {
                                        msgRow.AddDivider(Language.Get("%%TITLE_DEFENSE"), (int)totalBattleStrenght, 0, otherPlayerName);
                                    }
                                    else
                                    {
                                        msgRow.AddDivider(Language.Get("%%TITLE_OFFENSE"), (int)totalBattleStrenght, 0, otherPlayerName);
                                    }

                                    foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in otherUsersBoxAdd)
                                    {
                                        if (id == hero.heroOwnerId)
                                        {
                                            msgRow.AddHeroDetail(hero);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_ALLIANCE_INVITE)
            {
                // Received invites show the invite text; when the player's coalition id is 10000
                // the row also stores the inviting coalition's id and adds the extra info text.
                // Invites the player sent show who was invited.
                msgRow.isAllianceInvite = true;

                msgRow.IsExpandable(false);

                msgRow.senderlabel.text = message.senderName;

                msgRow.receiverName = message.receiverName;
                msgRow.receivedId = message.receiverId;

                if (message.details.reportDBId != null && message.details.reportDBId != string.Empty && message.senderId != gameEngine.PlayerId())
                {
                    msgRow.descriptionLabel.text = string.Format(Language.Get("%%COALITION_INVITE_MESSAGE"), message.senderName, message.details.coalitionInviteInfo.coalitionName) + " ";

                    if (gameEngine.PlayerDetails().coalitionId == 10000)
                    {
                        msgRow.allianceId = message.details.coalitionInviteInfo.coalitionId;
                        msgRow.descriptionLabel.text += Language.Get("%%COALITION_INVITE_MESSAGE_EXTRA_INFO");
                    }
                    else
                    {
                        msgRow.descriptionLabel.text += Language.Get("%%COALITION_INVITE_ALREADY_ALLIED");
                    }

                }
                else if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                {
                    msgRow.descriptionLabel.text = string.Format(Language.Get("%%COALITION_YOU_INVITED"), message.receiverName);
                }
                else
                {
                    msgRow.waitingForData = true;
                    msgRow.descriptionLabel.text = Language.Get("%%TITLE_GATHERING_INFO");
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_MESSAGE)
            {
                msgRow.IsExpandable(false);

                msgRow.senderlabel.text = message.senderName;

                msgRow.receiverName = message.receiverName;
                msgRow.receivedId = message.receiverId;

                // Coalition messages show their body once loaded, tinted with the error color when
                // the id contains the dummy id.
                if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                {
                    msgRow.descriptionLabel.text = message.details.coalitionMessageInfo.messageBody;
                    // if message is dummy message, disable
                    if (message.reportDBId.Contains(GameEngine.dummyMsgId))
                    {
                        msgRow.descriptionLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor());
                    }
                }
                else
                {
                    msgRow.waitingForData = true;
                    msgRow.descriptionLabel.text = Language.Get("%%TITLE_GATHERING_INFO");
                }
            }
            else if (message.reportType == (int)GameEngineLib.EnumReportTypes.g_REPORT_COALITION_JOIN_REQUEST)
            {
                msgRow.IsExpandable(false);

                msgRow.senderlabel.text = message.senderName;

                msgRow.receiverName = message.receiverName;
                msgRow.receivedId = message.receiverId;

                // Join requests show a fixed text once details exist, and get no waiting state
                // otherwise.
                if (message.details.reportDBId != null && message.details.reportDBId != string.Empty)
                {
                    msgRow.descriptionLabel.text = "<Coalition war declaration>";

                    if (message.reportDBId.Contains(GameEngine.dummyMsgId))
                    {
                        msgRow.descriptionLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor());
                    }
                }
            }

            msgRow.SetLayouts();

            // The visible range runs from maxCurrentMessages times the page up to that plus
            // maxCurrentMessages, both ends included: page 0 with 30 per page shows indices 0 to
            // 30.
            if (msgRow.ordinalIndex < (maxCurrentMessages * currentPageIndex) ||
                    msgRow.ordinalIndex > ((maxCurrentMessages * (currentPageIndex + 1))))
            {
                msgRow.gameObject.SetActive(false);
            }
            else
            {
                msgRow.gameObject.SetActive(true);
                // Visible rows without data are queued, and the batch fetch is pushed back to 0.5
                // seconds after the latest queued row.
                if (msgRow.waitingForData)
                {
                    pendingData.Add(msgRow.reportDbId);
                    CancelInvoke("GetRemainingData");
                    Invoke("GetRemainingData", 0.5f);
                }
            }

            // Builds that are not release builds append the report id to the description.
            if (!gameEngine.IsReleaseBuild())
            {
                msgRow.descriptionLabel.text += " REPORT ID: " + message.reportDBId;
            }
        }

        messagesTable.GetComponent<UITable>().Reposition();

        // The first row resets the panel to its start.
        if (currentMessageDetails.Count == 1)
        {
            messagesPanel.ResetPosition();
        }
    }

    /// <summary>
    /// Fetches all queued report ids in one request and empties the queue.
    /// </summary>
    void GetRemainingData()
    {
        LogError("InboxHeaderListOSD::GetRemainingData");
        gameEngine.FetchMultipleInboxDataFromServer(pendingData.ToArray());
        pendingData.Clear();
    }

    /// <summary>
    /// Passes a row's archive toggle on to the engine.
    /// </summary>
    void HandleRowItemsetMessageArchivedEvent(string reportId, bool archived)
    {
        gameEngine.SetMessageArchived(reportId, archived);
    }

    /// <summary>
    /// Appends at most one summary sentence, with loot and gold taking precedence over the count of
    /// heroes at -100 percent. Example: isYours with totalLoot 0 and comaAmount 2 appends the
    /// player's count text with 2.
    /// </summary>
    void FillMessageDetail(MessageDetails rowItem, int totalLoot, int comaAmount, int goldAmount, uint totalCarryAmount, bool isYours)
    {
        if (isYours && totalLoot > 0)
        {
            rowItem.descriptionLabel.text += string.Format(Language.Get("%%REPORT_SUMMARY_TOTAL_RESOURCES_YOURS"), totalLoot, goldAmount) + " ";
        }
        else if (isYours && comaAmount > 0)
        {
            rowItem.descriptionLabel.text += string.Format(Language.Get("%%REPORT_SUMMARY_COMA_AMOUNT_YOURS"), comaAmount) + " ";
        }
        else if (!isYours && totalLoot > 0)
        {
            rowItem.descriptionLabel.text += string.Format(Language.Get("%%REPORT_SUMMARY_TOTAL_RESOURCES_ENEMY"), totalLoot, goldAmount) + " ";
        }
        else if (!isYours && comaAmount > 0)
        {
            rowItem.descriptionLabel.text += string.Format(Language.Get("%%REPORT_SUMMARY_COMA_AMOUNT_ENEMY"), comaAmount) + " ";
        }

    }

    /// <summary>
    /// Send button path: submits whatever the input currently holds.
    /// </summary>
    private void SubmitCliked(int id)
    {
        skipEnterCheck = true;
        InputSubmitted(sendInput.text);

    }

    /// <summary>
    /// Enter key path raised by UIInput.
    /// </summary>
    private void NGuiInputSubmit(string input)
    {
        InputSubmitted(input);
    }

    /// <summary>
    /// Sends the typed text to the open conversation: a private message to a player id, a coalition
    /// message when coalition chat is open, or one private message per coalition member when a
    /// leader or deputy checked send-to-all. The input is cleared afterwards.
    /// </summary>
    private void InputSubmitted(string input)
    {
        UIInputExtender inputEx = sendInput.gameObject.GetComponent<UIInputExtender>();
        // With useEnterForSendBox checked, an Enter submit inserts a newline and keeps focus
        // instead of sending; the send button bypasses this through skipEnterCheck.
        if (useEnterForSendBox.isChecked && !skipEnterCheck)
        {
            selectInputAgain = true;
            if (inputEx != null)
            {
                inputEx.AddNewLine();
            }
            else
            {
                sendInput.text += "\n";
            }

            sendInput.selected = true;
            return;
        }

        skipEnterCheck = false;
        // An enabled extender holds the real text, taken from its focused editor or from its
        // unfocused copy.
        if (inputEx != null && inputEx.enabled)
        {
            if (inputEx.actuallyHasFocus)
            {
                input = inputEx.GetText();
            }
            else
            {
                input = inputEx.unfocusedText;
            }
        }

        // Text for the player's own id, or empty text, is not sent.
        if (currentlyOpenId != gameEngine.PlayerId() && input != string.Empty)
        {
            string senderName = string.Empty;
            int senderId = 0;
            // The open id needs an entry in senders, which also supplies the name; the coalition
            // chat entry qualifies once its title is set.
            foreach (Senders sender in senders)
            {
                if (sender.senderId == currentlyOpenId)
                {
                    senderName = sender.senderName;
                    senderId = sender.senderId;
                    break;
                }
            }

            if (senderName != string.Empty)
            {
                // Send-to-all needs coalition data and members, coalition chat open, the box
                // checked and the player leading; the box is unchecked once used.
                if (currentCoaMembers != null && currentlyOpenId <= 0 && currentCoaData != null && sendToAllBox.isChecked && IsOnCoalitionLead(gameEngine.PlayerId()))
                {
                    LogError("InboxHeaderListOSD::InputSubmitted - Send to all, members count: " + currentCoaMembers.memberList.Length);

                    sendToAllBox.isChecked = false;
                    for (int i = 0; i < currentCoaMembers.memberList.Length; i++)
                    {
                        if (currentCoaMembers.memberList[i] != gameEngine.PlayerId())
                        {
                            Log("InboxHeaderListOSD::InputSubmitted - Send to all, send to id: " + currentCoaMembers.memberList[i]);
                            string senderName2 = string.Empty;
                            Log("InboxHeaderListOSD::InputSubmitted - Send to all, cache lenght: " + playerInfoCache.Count);
                            // Member names come from playerInfoCache; a member without a cached
                            // name is sent an empty name.
                            foreach (PlayerNamesGetJSONMessage.PlayerInfo player in playerInfoCache)
                            {
                                if (player.userId == currentCoaMembers.memberList[i])
                                {
                                    senderName2 = player.name;
                                    Log("InboxHeaderListOSD::InputSubmitted - Send to all, player name found from cache");
                                    break;
                                }
                            }

                            gameEngine.SendPrivateMessage(senderName2, currentCoaMembers.memberList[i], input, GameEngine.dummyMsgId);
                        }

                    }
                }
                else if (currentlyOpenId > 0)
                {
                    LogError("Send  p2p: " + currentlyOpenId);
                    gameEngine.SendPrivateMessage(senderName, (uint)currentlyOpenId, input, GameEngine.dummyMsgId);
                }
                else if (gameEngine.PlayerDetails().coalitionId != 10000)
                {

                    // coaText keeps the last coalition text sent.
                    gameEngine.SendCoalitionMessage(myCoalitionName, input, GameEngine.dummyMsgId);
                    coaText = input;
                }
                else
                {
                    LogError("InboxHeaderListOSD::InputSubmitted - can't send message to non-coalition");
                }
            }
            else
            {
                LogError("InboxHeaderListOSD::InputSubmitted could not send message, sender name not found!");
            }
        }
        else
        {
            if (currentlyOpenId == gameEngine.PlayerId())
            {
                LogError("InboxHeaderListOSD::InputSubmitted could not send message, can't send to self!");
            }
            if (input == string.Empty)
            {
                LogError("InboxHeaderListOSD::InputSubmitted could not send message, empty message!");
            }
        }
        ClearInputText();
        StoreUnfinishedConversationInput();
    }

    /// <summary>
    /// True when id is the leader or either deputy in currentCoaData; false while no data has
    /// arrived.
    /// </summary>
    bool IsOnCoalitionLead(uint id)
    {
        if (currentCoaData == null)
        {
            LogError("InboxHeaderListOSD::IsOnCoalitionLead - currentCoaData == null");
            return false;
        }

        return (currentCoaData.leaderId == id) || (currentCoaData.deputy1Id == id) || (currentCoaData.deputy2Id == id);
    }

    /// <summary>
    /// NPC ids for the grouped NPC entry: minNpcId up to 2999, which is 1000 to 2999 with the
    /// default.
    /// </summary>
    bool IsNpcId(int id)
    {
        if (id >= minNpcId && id < 3000)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Also clears UITable's children list, so Reposition does not lay out rows waiting for
    /// destruction.
    /// </summary>
    private void ClearSendersTable()
    {
        for (int i = 0; i < myTable.transform.childCount; i++)
        {
            myTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonClickedEvent -= SenderClicked;
            Destroy(myTable.transform.GetChild(i).gameObject);
        }
        myTable.transform.DetachChildren();

        myTable.GetComponent<UITable>().children.Clear();
        myTable.GetComponent<UITable>().Reposition();
    }
    
    /// <summary>
    /// Destroys each rendered row of the open conversation, detaching its archive event, and drops
    /// pending reparses, since those belong to the conversation being left.
    /// </summary>
    private void ClearMessagesTable()
    {
        for (int i = 0; i < currentMessageDetails.Count; i++)
        {
            currentMessageDetails[i].setMessageArchivedEvent -= HandleRowItemsetMessageArchivedEvent;
            currentMessageDetails[i].gameObject.transform.parent = null;
            Destroy(currentMessageDetails[i].gameObject);
        }
        reParseList.Clear();
        currentMessageDetails.Clear();
        currentMessageDetails = new List<MessageDetails>();
        messagesTable.transform.DetachChildren();

        messagesTable.GetComponent<UITable>().children.Clear();
        messagesTable.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Saves the input's text under currentlyOpenId and clears the input, but only while the input
    /// is visible. Empty text leaves any stored draft for that id as it was.
    /// </summary>
    void StoreUnfinishedConversationInput()
    {
        if (sendInput.gameObject.activeSelf)
        {
            string currentInput = string.Empty;

            if (sendInputExtender)
            {
                if (sendInputExtender.actuallyHasFocus)
                {
                    currentInput = sendInputExtender.GetText();
                    ClearInputText();
                }
                else
                {
                    currentInput = sendInputExtender.unfocusedText;
                    ClearInputText();
                }
            }
            else
            {
                currentInput = sendInput.text;
                ClearInputText();
            }

            if (currentInput != string.Empty)
            {
                if (!unsentContent.ContainsKey(currentlyOpenId))
                {
                    LogError("InboxHeaderListOSD::StoreUnfinishedConversationInput - add new entry, id: " + currentlyOpenId + ", text: " + currentInput);
                    unsentContent.Add(currentlyOpenId, currentInput);
                }
                else
                {
                    unsentContent[currentlyOpenId] = currentInput;
                }
            }
        }
    }

    /// <summary>
    /// Loads the stored draft of currentlyOpenId into the input, or empties the input when there is
    /// none.
    /// </summary>
    void GetStoredInput()
    {
        if (unsentContent.ContainsKey(currentlyOpenId))
        {
            LogError("InboxHeaderListOSD::GetStoredInput - user found, set input string to: " + unsentContent[currentlyOpenId]);
            if (sendInputExtender != null)
            {
                sendInputExtender.SetText(unsentContent[currentlyOpenId], true);
            }
            else
            {
                sendInput.text = unsentContent[currentlyOpenId];
            }
        }
        else
        {
            if (sendInputExtender != null)
            {
                sendInput.text = string.Empty;
                sendInputExtender.SetText(string.Empty);
            }
            else
            {
                sendInput.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Clears the input and both texts held by the extender.
    /// </summary>
    void ClearInputText()
    {
        sendInput.text = string.Empty;
        if (sendInputExtender != null)
        {
            sendInputExtender.SetText(string.Empty);
            sendInputExtender.unfocusedText = string.Empty;
        }
    }

    /// <summary>
    /// One entry of the partner table. senderId may be a player id, 20 for the player, an NPC id or
    /// a negated coalition id; latestMessage orders the table and may be a made-up value such as
    /// uint.MaxValue; isRead is 0 once anything unread was added.
    /// </summary>
    public class Senders
    {
        public int senderId;
        public uint latestMessage;
        public string senderName;
        /// <summary>
        /// Ids merged into an NPC group entry by AddNpc.
        /// </summary>
        public ArrayList npcList = new ArrayList();
        public bool isNpc;
        public bool isNpcCampaign;
        public bool isCoalitionMessage;
        public int isRead = 1;
        public Senders(int id, uint date, string name, byte read, bool isAlliance)
        {
            this.senderId = id;
            this.latestMessage = date;
            this.senderName = name;
            this.isRead = read;
            this.isCoalitionMessage = isAlliance;

            // Ids from minNpcId to 2999 become the NPC group entry with the NPC title; 3000 up to
            // maxNpcId, excluded, are flagged as the campaign group and keep their name.
            if (id >= minNpcId && id < 3000)
            {
                isNpc = true;
                senderName = Language.Get("%%TITLE_NPCS");
            }
            else if (id >= 3000 && id < maxNpcId)
            {
                isNpcCampaign = true;
            }
        }

        /// <summary>
        /// Merges another NPC id into a group entry: keeps the newer of the two dates and records
        /// the id once.
        /// </summary>
        public void AddNpc(int id, uint date)
        {
            bool idAlreadyInList = false;
            foreach (int i in npcList)
            {
                if (i == id)
                {
                    idAlreadyInList = true;
                    break;
                }
            }

            if (latestMessage < date)
            {
                latestMessage = date;
            }


            if (!idAlreadyInList)
            {
                npcList.Add(id);
            }
        }
    }
}
