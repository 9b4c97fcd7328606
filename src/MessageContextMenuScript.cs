/*
 * Builds a popup context menu for one inbox message and runs the action of whichever button is
 * clicked. Initialize clears the table and then fills it with buttons chosen by report type. These
 * can include view battle, copy, links found in the body, map coordinates and an archive toggle,
 * and Initialize also collects user ids for player-card lookups. Every button stores an ItemTypes
 * value as buttonId and a string payload as buttonIdStr, and every click goes to
 * HandlebuttonClickedActionEvent, which switches on the id and reads the payload. The game
 * engine's name and player-data events are subscribed only while ids are pending; their handlers
 * add more buttons later and unsubscribe themselves. The three dictionaries keyed by user id hold
 * the targets that map and send clicks look up.
 */
using GameEngineLib;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// A popup whose buttons live as children of table; a child count of zero means the menu is empty.
/// </summary>
public class MessageContextMenuScript : Popup
{
    /// <summary>
    /// These integers are stored in each button's buttonId and matched again in the click handler's
    /// switch, so every value must stay unique and agree with that switch.
    /// </summary>
    public enum ItemTypes
    {
        AcceptInvitation = 0,
        ViewPlayerCard = 1,
        CopyMessage = 2,
        ShowOnMap = 3,
        Archive = 4,
        UnArchive = 5,
        OpenLink = 6,
        ViewBattle = 7,
        SendResources = 8,
        SendTroops = 9,
        DeleteMessageLocallyRnd = 10,
        OpenUnknownCoordinate = 11
    }

    /// <summary>
    /// Set by Initialize before any link parsing; ParseLinksFromText reads its senderId when it
    /// filters dotted words.
    /// </summary>
    private InboxMessageData currentData;

    public UITable table;
    public GameObject itemPrefab;

    private string currentReportId = null;

    /// <summary>
    /// Ids of other users whose names and data have been requested. The data handler removes each
    /// id as its reply arrives and unsubscribes once the list is empty.
    /// </summary>
    private List<uint> playerCardIds = new List<uint>();

    /// <summary>
    /// Map target per user id, read by ShowOnMap clicks. Every add is guarded by ContainsKey, so
    /// the first target stored for an id wins.
    /// </summary>
    private Dictionary<uint, Vector2> showOnMapList = new Dictionary<uint, Vector2>();
    /// <summary>
    /// Town per user id for SendResources clicks, filled only through AddCustomItem.
    /// </summary>
    private Dictionary<uint, TownInfo> sendResourcesList = new Dictionary<uint, TownInfo>();
    /// <summary>
    /// Town per user id for SendTroops clicks, filled only through AddCustomItem.
    /// </summary>
    private Dictionary<uint, TownInfo> sendTroopsMapList = new Dictionary<uint, TownInfo>();
   
    /// <summary>
    /// Zero-padded "xxx,yyy" strings that AddShowOnMapFromCoordinates has already turned into
    /// buttons. It keeps repeated town coordinates from adding duplicate buttons.
    /// </summary>
    private List<string> coordinatesInShowOnMap = new List<string>();

	// Use this for initialization
    void Awake()
    {
        // Base setup runs at creation, before Start sets the title and before callers fill the
        // menu.
        GuiCoreInit();
        Init();
    }

    void OnDestroy()
    {
        // Drops both engine subscriptions in case the popup closes while lookups are still
        // pending. Removing a handler that is not subscribed is a no-op in C#, so this is harmless
        // after the handlers have unsubscribed themselves.
        if (gameEngine != null)
        {
            gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
            gameEngine.otherPlayerDataReceivedEvent -= HandleGameEngineotherPlayerDataReceivedEvent;
        }
    }

    /// <summary>
    /// Resets all lookup state and removes every button so the menu can be refilled for another
    /// message.
    /// </summary>
    public void ClearItems()
    {
        coordinatesInShowOnMap.Clear();
        showOnMapList.Clear();
        sendResourcesList.Clear();
        sendTroopsMapList.Clear();

        for (int i = 0; i < table.transform.childCount; i++)
        {
            // Destroy only takes effect at the end of the frame, so the children are still
            // attached when the loop finishes.
            Destroy(table.transform.GetChild(i).gameObject);
        }
        // Detaching at once keeps the objects that are about to be destroyed out of Reposition and
        // out of later child scans in the click handler.
        table.transform.DetachChildren();
        table.Reposition();

        // Starts a fresh list; ids the engine is still replying to from the previous message are
        // no longer tracked.
        playerCardIds = new List<uint>();
    }

    /// <summary>
    /// Adds one button whose payload is userId. For ShowOnMap, SendResources and SendTroops it also
    /// records the target under that id so the click can find it. Example: (42, (100,200), "Go",
    /// ShowOnMap) adds the label "Go 100,200" and stores showOnMapList[42] = (100,200). A second
    /// call with the same id adds another button, but the first stored target is kept. The table is
    /// not repositioned here.
    /// </summary>
    public void AddCustomItem(uint userId, Vector2 target, string description, ItemTypes type, TownInfo targetTown = null)
	{
		GameObject menuItem = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
        menuItem.GetComponent<ButtonInitScript>().buttonId = (int)type;
        menuItem.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
        menuItem.GetComponent<ButtonInitScript>().buttonIdStr = userId.ToString();

        if (type == ItemTypes.ShowOnMap)
        { 
            menuItem.GetComponent<ButtonInitScript>().buttonLabel.text = description + " " + target.x + "," + target.y;
        }
        else
        { 
            menuItem.GetComponent<ButtonInitScript>().buttonLabel.text = description;
        }

        switch (type)
        {
            case ItemTypes.ShowOnMap:
                if (!showOnMapList.ContainsKey(userId))
                {
                    showOnMapList.Add(userId, new Vector2(target.x, target.y));
                }
                break;

            case ItemTypes.SendResources:
                if (!sendResourcesList.ContainsKey(userId))
                {
                    sendResourcesList.Add(userId, targetTown);
                }
                break;

            case ItemTypes.SendTroops:
                if (!sendTroopsMapList.ContainsKey(userId))
                {
                    sendTroopsMapList.Add(userId, targetTown);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Each reply for a requested user adds one OpenUnknownCoordinate button per town, with
    /// duplicates skipped. If the id is not in the list, Remove just returns false and the buttons
    /// are still added.
    /// </summary>
    void HandleGameEngineotherPlayerDataReceivedEvent(PlayerOthersDataGetMessage message)
    {
        LogError("MessageContextMenuScript::HandleGameEngineplayerNamesReceivedEvent, message.towns.Length: " + message.towns.Length);
        playerCardIds.Remove(message.userId);
        for (int i = 0; i < message.towns.Length; i++)
        {
            AddShowOnMapFromCoordinates(message.towns[i].townX, message.towns[i].townY);
        }
        table.Reposition();
        // Stays subscribed until every requested id has answered, so replies that arrive one at a
        // time are all handled.
        if (playerCardIds.Count == 0)
        {
            gameEngine.otherPlayerDataReceivedEvent -= HandleGameEngineotherPlayerDataReceivedEvent;
        }
    }

    /// <summary>
    /// Formats a town position as zero-padded three-digit text so it matches the coordinate format
    /// found in message bodies. Example: (7, 45) becomes "007,045", which the click handler splits
    /// and parses back to 7 and 45. Values of 1000 or more keep all their digits.
    /// </summary>
    void AddShowOnMapFromCoordinates(ushort townX, ushort townY)
    {
        string coordinateString = string.Empty;
        string xstr = townX.ToString();
        string ystr = townY.ToString();
        while (xstr.Length < 3)
        {
            xstr = "0" + xstr;
        }
        while (ystr.Length < 3)
        {
            ystr = "0" + ystr;
        }
        coordinateString = xstr + "," + ystr;
        // A coordinate that already has a button is skipped, so towns repeated across replies show
        // once.
        if (coordinatesInShowOnMap.Contains(coordinateString))
        {
            return;
        }
        GameObject menuItem = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
        menuItem.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.OpenUnknownCoordinate;
        menuItem.GetComponent<ButtonInitScript>().buttonIdStr = coordinateString;
        menuItem.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
        menuItem.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_SHOW_ON_MAP") + " " + coordinateString;
        coordinatesInShowOnMap.Add(coordinateString);
    }

    /// <summary>
    /// Adds one ViewPlayerCard button per returned name, with the user id as payload, and
    /// unsubscribes after the first reply because all ids are requested in one call.
    /// </summary>
    void HandleGameEngineplayerNamesReceivedEvent(PlayerNamesGetJSONMessage.PlayerInfo[] infos)
    {
        LogError("MessageContextMenuScript::HandleGameEngineplayerNamesReceivedEvent, length: " + infos.Length);
        for (int i = 0; i < infos.Length; i++)
        { 
            GameObject menuItem = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
            menuItem.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.ViewPlayerCard;
            menuItem.GetComponent<ButtonInitScript>().buttonIdStr = infos[i].userId.ToString();
            menuItem.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
            menuItem.GetComponent<ButtonInitScript>().buttonLabel.text = infos[i].name;
        }
        table.Reposition();
        gameEngine.playerNamesReceivedEvent -= HandleGameEngineplayerNamesReceivedEvent;
    }

    void Start()
    {
        // Runs after Awake, once the DialogCore component can be used.
        GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%TITLE_CONTEXT_MENU"));
    }

    /// <summary>
    /// Fills the menu for one message. The message must have a non-empty details.reportDBId;
    /// otherwise the context menu is removed and nothing is built. Player ids gathered on the way
    /// are filtered at the end and looked up asynchronously, and their buttons appear when the
    /// engine replies.
    /// </summary>
    public void Initialize(InboxMessageData data)
    {
        LogError("MessageContextMenuScript::Initialize" );

        if (data == null || data.details.reportDBId == null || data.details.reportDBId == string.Empty) // details.reportDBId
        {
            gameEngine.uiManager.RemoveMessageContext();
            return;
        }

        currentData = data;

        // Clears first so calling Initialize again on the same popup does not stack old buttons.
        ClearItems();

        // create items

        switch (data.reportType)
        {
            // Alliance invites and war declarations get no type-specific buttons, only the archive
            // toggle and, outside release builds, the local remove button.
            case (int)EnumReportTypes.g_REPORT_ALLIANCE_INVITE:
                break;

            case (int)EnumReportTypes.g_REPORT_ALLIANCE_WAR_DECLARED:
                break;

            case (int)EnumReportTypes.g_REPORT_BATTLE:
            case (int)EnumReportTypes.g_REPORT_BATTLE_DEFEND:
            case (int)EnumReportTypes.g_REPORT_BATTLE_ATTACK:
            case (int)EnumReportTypes.g_REPORT_BATTLE_RAID:
            case (int)EnumReportTypes.g_REPORT_BATTLE_RAID_DEFEND:
            case (int)EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK:
            case (int)EnumReportTypes.g_REPORT_TOWN_SCOUT:
            case (int)EnumReportTypes.g_REPORT_TOWN_SCOUTED:

                // Scout reports share this case with battles but take the else branch, which uses
                // the sender, receiver and scoutInfo instead of battleInfo.
                if (data.reportType != (int)EnumReportTypes.g_REPORT_TOWN_SCOUT && data.reportType != (int)EnumReportTypes.g_REPORT_TOWN_SCOUTED)
                {
                    // View battle button
                    GameObject garb = null;
                    garb = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                    garb.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.ViewBattle;
                    // The ViewBattle payload is the report id, which the click handler passes on
                    // to load the battle.
                    garb.GetComponent<ButtonInitScript>().buttonIdStr = data.reportDBId;
                    garb.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                    garb.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%BTN_VIEW_BATTLE");

                    // Because we don't know the target town (battle flag in the view battle could have been used), we need to check all attackers and defenders

                    // attackers first
                    for (int i = 0; i < data.details.battleInfo.attackerUserIds.Length; i++)
                    {
                        // Only attacker ids above 9999 are queued for a player card, and each id
                        // is queued once.
                        if (!playerCardIds.Contains(data.details.battleInfo.attackerUserIds[i]) && data.details.battleInfo.attackerUserIds[i] > 9999)
                        {
                            playerCardIds.Add(data.details.battleInfo.attackerUserIds[i]);
                        }
                    }

                    LogError("Battle report, type: " + data.reportType);
                    // Attack and raid-attack reports look only at the first defender. An id above
                    // 9999 is queued for a card; any other id gets a ShowOnMap button at the
                    // battle coordinates, keyed by that id. Example: defender 500 at (120,340)
                    // gets the label suffix "120,340" and showOnMapList[500] = (120,340).
                    if (data.reportType == (int)EnumReportTypes.g_REPORT_BATTLE_ATTACK || data.reportType == (int)EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK)
                    {
                        LogError("Attack reports, only take first defender");
                        // for attack, we only have one defender -> targeted player/town
                        if (data.details.battleInfo.defenderUserIds.Length > 0)
                        {
                            if (data.details.battleInfo.defenderUserIds[0] > 9999)
                            {
                                playerCardIds.Add(data.details.battleInfo.defenderUserIds[0]);
                            }
                            else
                            {
                                GameObject mapbutton = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                                mapbutton.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.ShowOnMap;
                                mapbutton.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                                mapbutton.GetComponent<ButtonInitScript>().buttonIdStr = data.details.battleInfo.defenderUserIds[0].ToString();
                                mapbutton.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_SHOW_ON_MAP") + " " + data.details.battleInfo.x + "," + data.details.battleInfo.y;
                                if (!showOnMapList.ContainsKey(data.details.battleInfo.defenderUserIds[0]))
                                {
                                    showOnMapList.Add(data.details.battleInfo.defenderUserIds[0], new Vector2(data.details.battleInfo.x, data.details.battleInfo.y));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other battle reports check every defender, and all of them share the
                        // single battle coordinate.
                        for (int i = 0; i < data.details.battleInfo.defenderUserIds.Length; i++)
                        {
                            // defenders then
                            if (!playerCardIds.Contains(data.details.battleInfo.defenderUserIds[i]))
                            {
                                if (data.details.battleInfo.defenderUserIds[i] > 9999)
                                {
                                    playerCardIds.Add(data.details.battleInfo.defenderUserIds[i]);
                                }
                                else
                                {
                                    GameObject mapbutton = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                                    mapbutton.GetComponent<ButtonInitScript>().buttonId = (int) ItemTypes.ShowOnMap;
                                    mapbutton.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                                    mapbutton.GetComponent<ButtonInitScript>().buttonIdStr = data.details.battleInfo.defenderUserIds[i].ToString();
                                    mapbutton.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_SHOW_ON_MAP") + " " + data.details.battleInfo.x + "," + data.details.battleInfo.y;
                                    if (!showOnMapList.ContainsKey(data.details.battleInfo.defenderUserIds[i]))
                                    {
                                        showOnMapList.Add(data.details.battleInfo.defenderUserIds[i], new Vector2(data.details.battleInfo.x, data.details.battleInfo.y));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For scouting, the sender and receiver are queued for cards when above 9999.
                    // A receiver from 1000 to 9999 gets a map button at scoutInfo instead.
                    if (!playerCardIds.Contains(data.senderId) && data.senderId > 9999)
                    {
                        playerCardIds.Add(data.senderId);
                    } 
                    if (!playerCardIds.Contains(data.receiverId) && data.receiverId > 9999)
                    {
                        playerCardIds.Add(data.receiverId);
                    } 
                    
                    // for scouting reports, we show on map the origin of the scouting troops
                    if (data.receiverId >= 1000 && data.receiverId <= 9999)
                    {
                        GameObject mapbutton = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                        mapbutton.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.ShowOnMap;
                        mapbutton.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                        mapbutton.GetComponent<ButtonInitScript>().buttonIdStr = data.receiverId.ToString();
                        mapbutton.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_SHOW_ON_MAP") + " " + data.details.scoutInfo.x + "," + data.details.scoutInfo.y;
                        if (!showOnMapList.ContainsKey(data.receiverId))
                        {
                            showOnMapList.Add(data.receiverId, new Vector2(data.details.scoutInfo.x, data.details.scoutInfo.y));
                        }
                    }
                }

                break;

            case (int)EnumReportTypes.g_REPORT_TRADE:
            case (int)EnumReportTypes.g_REPORT_MESSAGE:
            case (int)EnumReportTypes.g_REPORT_MESSAGE_ALLIANCE:
                
                // Trades and messages get a copy button. Its payload is the message body for the
                // two message types; for trades the payload is never set and msgBody stays empty.
                GameObject copyBtn = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                copyBtn.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.CopyMessage;
                copyBtn.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                copyBtn.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_COPY");
                string msgBody = string.Empty;
                if (data.reportType == (int)EnumReportTypes.g_REPORT_MESSAGE)
                { 
                    copyBtn.GetComponent<ButtonInitScript>().buttonIdStr = data.details.messageInfo.messageBody;
                    msgBody = data.details.messageInfo.messageBody;
                    // Adds OpenLink buttons for URLs found in the private message body.
                    ParseLinksFromText(data.details.messageInfo.messageBody);
                }
                else if (data.reportType == (int)EnumReportTypes.g_REPORT_MESSAGE_ALLIANCE)
                { 
                    copyBtn.GetComponent<ButtonInitScript>().buttonIdStr = data.details.coalitionMessageInfo.messageBody;
                    msgBody = data.details.coalitionMessageInfo.messageBody;
                    ParseLinksFromText(data.details.coalitionMessageInfo.messageBody);
                }
                else if (data.reportType == (int)EnumReportTypes.g_REPORT_TRADE)
                {
                    // A trade has no body to scan; its one coordinate becomes a zero-padded map
                    // button.
                    AddShowOnMapFromCoordinates(data.details.tradeInfo.x, data.details.tradeInfo.y);
                }

                // Sender and receiver are queued here without a range check; the filter loop after
                // the archive button drops ids below 1000 and the player's own id.
                if (!playerCardIds.Contains(data.senderId))
                {
                    playerCardIds.Add(data.senderId);
                }
                if (!playerCardIds.Contains(data.receiverId))
                {
                    playerCardIds.Add(data.receiverId);
                }

                // check for coordinates in messagebody
                MatchCollection matches = Regex.Matches(msgBody, @"[0-9][0-9][0-9]" + "," + "[0-9][0-9][0-9]");

                // The pattern takes exactly three digits, a comma and three digits. For example
                // "1234,5678" yields "234,567". Every match adds a button, even a repeated one,
                // and these buttons are not recorded in coordinatesInShowOnMap.
                foreach (Match match in matches)
                {
                    GameObject mapButton = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                    mapButton.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.OpenUnknownCoordinate;
                    mapButton.GetComponent<ButtonInitScript>().buttonIdStr = match.Value;
                    mapButton.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                    mapButton.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_SHOW_ON_MAP") + " " + match.Value;
                }

                break;
            default:
                break;
        }

        // create archive-unarchive button

        if (data.archived)
        {
            // The archive toggle carries the report id, and the click handler switches it between
            // Archive and UnArchive in place.
            GameObject garu = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
            garu.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.UnArchive;
            garu.GetComponent<ButtonInitScript>().buttonIdStr = data.reportDBId;
            garu.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
            garu.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_UNARCHIVE");
        }
        else
        {
            GameObject ga = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
            ga.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.Archive;
            ga.GetComponent<ButtonInitScript>().buttonIdStr = data.reportDBId;
            ga.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
            ga.GetComponent<ButtonInitScript>().buttonLabel.text = Language.Get("%%CONTEXT_MENU_ARCHIVE");
        }

        // if we have player cards handy, get their names

        for (int i = 0; i < playerCardIds.Count; i++)
        {
            // Walks back one index after each RemoveAt so the element that shifts into slot i is
            // also checked. Example: [12000, own id, 500] leaves only [12000].
            if (playerCardIds[i] == gameEngine.PlayerId())
            {
                playerCardIds.RemoveAt(i);
                i--;
            }
            else if (playerCardIds[i] < 1000)
            {
                playerCardIds.RemoveAt(i);
                i--;
            }
        }

        // Subscribes only when there is something to look up, and before sending the requests so
        // no reply arrives unheard. All names come from one request; player data is requested once
        // per id.
        if (playerCardIds.Count > 0)
        {
            LogError("MessageContextMenuScript::Initialize - playerCardIds.Count: " + playerCardIds.Count);
            gameEngine.playerNamesReceivedEvent += HandleGameEngineplayerNamesReceivedEvent;
            gameEngine.otherPlayerDataReceivedEvent += HandleGameEngineotherPlayerDataReceivedEvent;
            gameEngine.GetPlayerNames(playerCardIds.ToArray());
            for (int i = 0; i < playerCardIds.Count; i++)
            {
                gameEngine.GetOtherPlayerData(playerCardIds[i], false);
            }
        }
        // Builds that are not release builds also get a button that removes the message locally
        // through RemoveMessage.
        if (!gameEngine.IsReleaseBuild())
        {
            GameObject hackDelete = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
            hackDelete.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.DeleteMessageLocallyRnd;
            hackDelete.GetComponent<ButtonInitScript>().buttonIdStr = data.reportDBId;
            hackDelete.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
            hackDelete.GetComponent<ButtonInitScript>().buttonLabel.text = "<Remove locally>";
        }

        // One final layout pass covers every button added synchronously above; the async handlers
        // reposition on their own.
        table.Reposition();
    }

	/// <summary>
	/// id is the ItemTypes value stored on the clicked button and action is its buttonIdStr
	/// payload, whose meaning depends on id.
	/// </summary>
	void HandlebuttonClickedActionEvent (int id, string action)
	{
        LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - id: " + id + ", action string: "+action);

		switch (id)
		{
            case (int)ItemTypes.AcceptInvitation:
                // After the call, the matching button is removed. Its parent is set to null first
                // so the immediate Reposition no longer lays it out.
                gameEngine.AcceptAllianceInvitation(ushort.Parse(action), currentReportId);
                for (int i = 0; i < table.transform.childCount; i++ )
                {
                    ButtonInitScript bis = table.transform.GetChild(i).GetComponent<ButtonInitScript>();
                    if (bis.buttonId == id && bis.buttonIdStr == action)
                    {
                        bis.buttonClickedActionEvent -= HandlebuttonClickedActionEvent;
                        bis.transform.parent = null;
                        Destroy(bis.gameObject);
                        break;
                    }
                }

                table.Reposition();
                break;

            case (int)ItemTypes.Archive:
                // The button is turned into UnArchive in place with the same report id as payload,
                // so the next click reverses the change without rebuilding the menu.
                gameEngine.SetMessageArchived(action, true);
                for (int i = 0; i < table.transform.childCount; i++)
                {
                    ButtonInitScript bis = table.transform.GetChild(i).GetComponent<ButtonInitScript>();
                    if (bis.buttonId == id && bis.buttonIdStr == action)
                    {
                        bis.buttonId = (int)ItemTypes.UnArchive;
                        bis.buttonLabel.text = Language.Get("%%CONTEXT_MENU_UNARCHIVE");
                        break;
                    }
                }
                break;

            case (int)ItemTypes.UnArchive:
                // The mirror of the Archive case: the button turns back into Archive.
                gameEngine.SetMessageArchived(action, false);
                for (int i = 0; i < table.transform.childCount; i++)
                {
                    ButtonInitScript bis = table.transform.GetChild(i).GetComponent<ButtonInitScript>();
                    if (bis.buttonId == id && bis.buttonIdStr == action)
                    {
                        bis.buttonId = (int)ItemTypes.Archive;
                        bis.buttonLabel.text = Language.Get("%%CONTEXT_MENU_ARCHIVE");
                        break;
                    }
                }
                break;

            case (int)ItemTypes.CopyMessage:
                // copy text to clip board
                TextEditor te = new TextEditor();
                // A TextEditor is used here only to reach the system clipboard: load the text,
                // select all of it, then copy.
                te.content = new GUIContent(action);
                te.SelectAll();
                te.Copy();
                break;

            case (int)ItemTypes.OpenLink:
                // The payload is the link text that passed the URL pattern in ParseLinksFromText.
                Application.OpenURL(action);
                break;

            case (int)ItemTypes.ViewPlayerCard:
                gameEngine.uiManager.RemoveMessageContext();
                // The payload is a user id written as text by this class, so it parses as uint.
                gameEngine.uiManager.LaunchPlayerCard().SetValues(uint.Parse(action));
                break;

            case (int)ItemTypes.ShowOnMap:
                gameEngine.uiManager.RemoveMessageContext();
                Vector2 target = new Vector2();

                // The payload is the key into showOnMapList. An id with no stored target only
                // logs, and the menu has already been removed.
                bool found = showOnMapList.TryGetValue(uint.Parse(action), out target);

                if (found)
                {
                    gameEngine.OpenMapToLocation((ushort)target.x, (ushort)target.y, uint.Parse(action), false, false);
                }
                else
                { 
                    LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - could not find vector");
                }

                break;

            case (int)ItemTypes.ViewBattle:
                gameEngine.uiManager.ClearAllDialogs();
                gameEngine.uiManager.RemoveMessageContext();
                // From the world view the battle cannot open directly. The report id is stored
                // with a launch flag, the town coordinates are set to the player's own town, the
                // capital details are requested and the town view is loaded, and the battle then
                // opens when that load finishes. In any other view it launches at once.
                if (gUIStateManager.state == ViewStates.viewStates.worldView)
                {
                    gameEngine.launchBattleViewOnLoad = true;
                    gameEngine.battleViewReportIdToBeLoaded = action;
                    gameEngine.SetCurrentTownCoordinates(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
                    gameEngine.GetCapitalDetails();
                    gameEngine.LoadTownView();
                }
                else
                {
                    gameEngine.LaunchBattleVisualization(action);
                }

                break;

            case (int)ItemTypes.SendResources:
                gameEngine.uiManager.RemoveMessageContext();
                TownInfo ti = new TownInfo();

                // The payload is the key into sendResourcesList; the stored town becomes the
                // dialog's target.
                bool found2 = sendResourcesList.TryGetValue(uint.Parse(action), out ti);

                if (found2)
                {
                    SendResourcesScript srs = uiManager.LaunchResourceSelectorDialog();
                    srs.targetTown = ti;
                }
                else
                {
                    LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - could not find vector");
                }
                break;

            case (int)ItemTypes.SendTroops:
                gameEngine.uiManager.RemoveMessageContext();
                TownInfo ti2 = new TownInfo();

                bool found3 = sendTroopsMapList.TryGetValue(uint.Parse(action), out ti2);

                if (found3)
                {
                    // The fields are set before SetupDialogDetails so the dialog is built for a
                    // move to the stored town. The dialog's z position is then set to -10 while x
                    // and y are kept.
                    TroopSelectorScript troopSelectorScript = uiManager.LaunchTroopSelectorDialog(false);
                    troopSelectorScript.currentAction = TroopSelectorScript.Action.Move;
                    troopSelectorScript.targetDetails = ti2;
                    troopSelectorScript.launchWorldMapAfterSend = false;
                    troopSelectorScript.SetupDialogDetails();
                    troopSelectorScript.gameObject.transform.localPosition = new Vector3(troopSelectorScript.gameObject.transform.localPosition.x, troopSelectorScript.gameObject.transform.localPosition.y, -10);
                }
                else
                {
                    LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - could not find vector");
                }
                break;

            case (int)ItemTypes.DeleteMessageLocallyRnd:
                // The payload is the report id; the meaning of the second argument is not shown
                // here.
                gameEngine.RemoveMessage(action, true);
                break;

            case (int)ItemTypes.OpenUnknownCoordinate:
                LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent OpenUnknownCoordinate, action: " + action);
                Vector2 unknownTarget = new Vector2();

                // The payload is "x,y" text from a message body or a town, for example "007,045",
                // which parses to 7 and 45. The map opens only if there are exactly two parts and
                // x parses; the context menu is removed in every case.
                string[] coord = action.Split(new string[] { "," }, System.StringSplitOptions.None);

                bool targetFound = false;
                if (coord.Length == 2)
                {
                    LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - x coordinate string: " + coord[0]);
                    targetFound = float.TryParse(coord[0], out unknownTarget.x);
                    if (targetFound)
                    {
                        LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - y coordinate string: " + coord[1]);
                        float.TryParse(coord[1], out unknownTarget.y);
                    }
                }
                else
                {
                    LogError("MessageContextMenuScript::HandlebuttonClickedActionEvent - does not contain coordinates, splitted lenght: " + coord.Length);
                }

                if (targetFound)
                {
                    // These coordinates do not come from a known user, so 0 is passed where
                    // ShowOnMap passes a user id.
                    gameEngine.OpenMapToLocation((ushort)unknownTarget.x, (ushort)unknownTarget.y, 0, false, false);
                }
                gameEngine.uiManager.RemoveMessageContext();

                break;

			default:

				break;
		}
	}

    public void ParseLinksFromText(string text)
    {
        const string httpFilter = "http:";
        const string httpsFilter = "https:";
        const string wwwFilter = "www.";

        if (text == null)
        {
            return;
        }

        int maxRounds = 0;

        List<string> links = new List<string>();

        // The three prefix passes run only if at least one prefix appears. The search is on a
        // lower-cased copy, while the cut is made from the original text at the same index.
        if (text.ToLower().Contains(httpFilter.ToLower()) || text.ToLower().Contains(httpsFilter.ToLower()) || text.ToLower().Contains(wwwFilter.ToLower()))
            {
            while (text.ToLower().Contains(httpsFilter.ToLower()) && maxRounds < 50)
            {
                maxRounds++;

                int start = text.ToLower().IndexOf(httpsFilter.ToLower());
                    // A link runs from its prefix to the next space or newline, whichever comes
                    // first, or to the end of the text if neither follows.
                    int end = text.ToLower().IndexOf(" ", start + 1);

                int end2 = text.ToLower().IndexOf("\n", start + 1);
                if ((end2 < end && end2 >= 0) || end < 0)
                {
                    end = end2;
                }
                if (end < 0)
                    {
                        end = text.Length;
                    }
                    if (start < 0)
                    {
                        break;
                    }

                try
                {
                    // The link is cut out of the text so that the next round's IndexOf finds the
                    // following occurrence.
                    string link = text.Substring(start, end - start);
                        text = text.Remove(start, end - start);

                        links.Add(link);
                }
                catch (System.Exception e)
                {
                    LogError("MessageContextMenuScript::ParseLinksFromText - https parse error: " + e.Message);
                }
            }
            // The log fires whenever this pass ran exactly 50 rounds.
            if (maxRounds == 50)
            {
                LogError("MessageContectmenuScrip::ParseLinksFromText - too many links!!! _ 1");
            }

            maxRounds = 0;
            // https: was removed above, so this pass only finds plain http: links.
            while (text.ToLower().Contains(httpFilter.ToLower()) && maxRounds < 50)
            {
                maxRounds++;

                int start = text.ToLower().IndexOf(httpFilter.ToLower());
                    int end = text.ToLower().IndexOf(" ", start + 1);

                int end2 = text.ToLower().IndexOf("\n", start + 1);
                if ((end2 < end && end2 >= 0) || end < 0)
                {
                    end = end2;
                }

                    if (end < 0)
                    {
                        end = text.Length;
                    }
                    if (start < 0)
                    {
                        break;
                    }

                try
                {
                    string link = text.Substring(start, end - start);
                        text = text.Remove(start, end - start);

                        links.Add(link);
                }
                catch (System.Exception e)
                {
                    LogError("MessageContextMenuScript::ParseLinksFromText - http parse error: " + e.Message);
                }
            }
            if (maxRounds == 50)
            {
                LogError("MessageContectmenuScrip::ParseLinksFromText - too many links!!! _ 2");
            }

            maxRounds = 0;
            while (text.ToLower().Contains(wwwFilter.ToLower()) && maxRounds < 50)
            {
                maxRounds++;

                int start = text.ToLower().IndexOf(wwwFilter.ToLower());
                    int end = text.ToLower().IndexOf(" ", start + 1);

                int end2 = text.ToLower().IndexOf("\n", start + 1);
                if ((end2 < end && end2 >= 0) || end < 0)
                {
                    end = end2;
                }
                
                if (end < 0)
                    {
                        end = text.Length;
                    }
                    if (start < 0)
                    {
                        break;
                    }

                try
                {
                    string link = text.Substring(start, end - start);
                        text = text.Remove(start, end - start);

                        links.Add("http://" + link);
                }
                catch (System.Exception e)
                {
                    LogError("MessageContextMenuScript::ParseLinksFromText - www. parse error: " + e.Message);
                }
            }
            if (maxRounds == 50)
            {
                LogError("MessageContectmenuScrip::ParseLinksFromText - too many links!!! _ 3");
            }
        }

        // Any remaining word containing a dot is treated as a possible bare domain. A dot at index
        // 0, a dot after a space, and a dot at the very end all cut the text from that point, and
        // that can end the pass early.
        if (text.ToLower().Contains("."))
        {
            maxRounds = 0;
            while (text.ToLower().Contains(".") && maxRounds < 50)
            {
                maxRounds++;

                int indexOfDot = text.ToLower().IndexOf(".");

                if (indexOfDot > 0)
                {
                    if (text[indexOfDot - 1] == ' ')
                    {
                        text = text.Remove(indexOfDot);
                    }
                    else if (text.Length == indexOfDot - 1)
                    {
                        text = text.Remove(indexOfDot);
                    }
                    else if (text[indexOfDot - 1] != ' ')
                    {
                        // The word starts after the last space before the dot. If there is none,
                        // LastIndexOf gives -1 and the increment makes it 0, the start of the
                        // text.
                        int startIndex = text.LastIndexOf(" ", indexOfDot);
                        startIndex++;

                        if (startIndex < 0)
                        {
                            startIndex = 0;
                        }

                        // The word ends at the next space or newline. The cut keeps that
                        // separator, and the later Trim removes it. Example: "visit foo.com today"
                        // has its dot at 9, start 6 and end 13, so it takes "foo.com " and leaves
                        // "visit today".
                        int endIndex = text.IndexOf(" ", indexOfDot);
                        int endIndex2 = text.ToLower().IndexOf("\n", indexOfDot);
                        if ((endIndex2 < endIndex && endIndex2 >= 0) || endIndex < 0)
                        {
                            endIndex = endIndex2;
                        }

                        // With no separator after the dot, the word runs to the last character;
                        // the +1 in the cut below then reaches the end of the text.
                        if (endIndex < 0)
                        {
                            endIndex = text.Length - 1;
                        }

                        LogError("indexOfDot: " + indexOfDot + ", text lenght - 1: " + (text.Length - 1));

                        if (indexOfDot != text.Length - 1)
                        { 
                            string link = text.Substring(startIndex, endIndex - startIndex + 1);
                            text = text.Remove(startIndex, endIndex - startIndex + 1);

                            // scoutings sends messages with sentence "Hero xx,xxx." -> the scoutId and the coordinate are added as links -> remove those
                            if (link.Length > 2 && char.IsLetter(link[0]) && char.IsNumber(link[1]) && currentData.senderId > 0 && currentData.senderId < 1000)
                            {
                                // Skipped words have still been removed from the text, so the loop
                                // moves on to the next dot.
                                continue; // do not add
                            }

                            links.Add("http://" + link);
                        }
                        else
                        {
                            text = text.Remove(startIndex);
                        }
                    }
                    else
                    {
                        text = text.Remove(indexOfDot);
                    }
                }
                else
                {
                    text = text.Remove(0);
                }
            }
            if (maxRounds == 50)
            {
                LogError("MessageContectmenuScrip::ParseLinksFromText - too many links!!! _ 4");
            }
        }

        // Each collected link is trimmed. A link that ends in a dot is dropped, and the rest must
        // match an http or https URL pattern to get a button whose label and payload are the link
        // itself.
        if (links.Count > 0)
        {
            LogError("MessageContextMenuScript::ParseLinksFromText - links found, count: " + links.Count);
            for (int i = 0; i < links.Count; i++)
            {
                string link = links[i];
                link = links[i].Trim();

                if (link[link.Length - 1] != '.')
                {
                    LogError("MessageContextMenuScript::ParseLinksFromText, raw link: " + link);

                    Regex weburl = new Regex(@"http(s?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([\w\-\.\?\,\'\/\\\+&amp;%\$#=:]*)?$");
                    Match match = weburl.Match(link);

                    if (match.Success)
                    {
                        GameObject limit = NGUITools.AddChild(table.transform.gameObject, itemPrefab);
                        limit.GetComponent<ButtonInitScript>().buttonId = (int)ItemTypes.OpenLink;
                        limit.GetComponent<ButtonInitScript>().buttonIdStr = link;
                        limit.GetComponent<ButtonInitScript>().buttonClickedActionEvent += HandlebuttonClickedActionEvent;
                        limit.GetComponent<ButtonInitScript>().buttonLabel.text = link;
                    }
                    else
                    {
                        LogError("MessageContextMenuScript::ParseLinksFromText, raw link failed to pass regex: " + link);
                    }
                }
            }
        }
    }
}
