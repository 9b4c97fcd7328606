/*
 * Popup for a town picked on the world map. Awake wires button clicks and engine events to
 * handlers. InitializeDialog, which calls Awake if gameEngine is still null, works out whether the
 * town is the player's own or an NPC's, chooses the visible buttons and their ids, and requests
 * the coalition name and the owner's data. The replies fill labels later. CheckCurrentStates
 * decides which buttons can be clicked from protection, town state, running spells and mana, and
 * runs again whenever those change. ButtonClicked dispatches by id to scouting, resources,
 * messaging or hero selection, and OnDestroy removes the subscriptions.
 */
using System;
using GameEngineLib;
using UnityEngine;


public class TownDialog : WorldDialogBase
{
	// Ids for buttons
	private const int scoutButtonId		= 1;
	private const int sendResButtonId	= 2;
	private const int moveButtonId		= 3;
	private const int messageButtonId   = 4;
	private const int robButtonId       = 5;
	private const int attackButtonId    = 6;


	public UILabel townNameLabel;
	public UILabel townXLabel;
	public UILabel townYLabel;
	public UILabel ownerLabel;
	public UILabel ownerCoalitionLabel;
	public UILabel townStatuslabel;
	public UILabel townPopulationLabel;
	public UILabel spellStatuslabel;
	public UILabel scoutManaCostlabel;
    

	/// <summary>
	/// Only scoutButton, reinforceButton and attackButton get ids in Awake; the others get theirs
	/// in InitializeDialog, so clicks on them route correctly only after InitializeDialog has run.
	/// </summary>
	public ButtonInitScript scoutButton;
	public ButtonInitScript robButton;
	public ButtonInitScript sendResourcesButton;
	public ButtonInitScript messageButton;
	public ButtonInitScript reinforceButton;
	public ButtonInitScript attackButton;

	public UITable buttonTable;

	HeroRecruitDialogScript heroSelectorDialog;

	/// <summary>
	/// Player and coalition cards opened from the name labels; each is created once, then reused,
	/// and both are removed through uiManager in OnDestroy.
	/// </summary>
	PlayerCardScript pcScript = null;
	CoalitionCardScript ccScript = null;

	/// <summary>
	/// Set by ButtonClicked before the hero selector opens; ArmySelectedForAttack reads it to
	/// choose between attacking and robbing.
	/// </summary>
	bool isAttack;

	public TownInfo targetDetails;

	// Added for ODIN-107 - coalition town UI changes
	private bool isFriendlyTown = false;
	/// <summary>
	/// Recomputed by InitializeDialog for each town, then reused by CheckCurrentStates and
	/// HandleTownNameUpdated.
	/// </summary>
	private bool isNpc          = false;
    private PlayerOthersDataGetMessage ownerPlayerData;
	private CoalitionWarStatesGetMessage myAllianceStates;

	/// <summary>
	/// Start times of the owner-data and coalition-name requests, used only to log how long each
	/// reply took.
	/// </summary>
	private DateTime responseStartedTime		= DateTime.Now;
	private DateTime coalitionNameStartedTime	= DateTime.Now;
	
	public TownDialog() {
	}

	/// <summary>
	/// Most subscriptions are removed before being added, so a second call, as from
	/// InitializeDialog when gameEngine is still null, does not register those handlers twice.
	/// </summary>
	void Awake() {
		
		// Must run before gameEngine is used below; InitializeDialog treats a null gameEngine as a
		// sign that it has not run yet.
		InitWorldDialog();
		
		scoutButton.buttonId = scoutButtonId;
		
		scoutButton.buttonClickedEvent -= ButtonClicked;
		scoutButton.buttonClickedEvent += ButtonClicked;
		
		messageButton.buttonClickedEvent -= ButtonClicked;
		messageButton.buttonClickedEvent += ButtonClicked;

		gameEngine.townStateChangedEvent -= HandleGameEnginetownStateChangedEvent;
		gameEngine.townStateChangedEvent += HandleGameEnginetownStateChangedEvent;

		robButton.buttonClickedEvent -= ButtonClicked;
		robButton.buttonClickedEvent += ButtonClicked;
		
		sendResourcesButton.buttonClickedEvent -= ButtonClicked;
		sendResourcesButton.buttonClickedEvent += ButtonClicked;
		
		reinforceButton.buttonId = moveButtonId;
		reinforceButton.buttonClickedEvent -= ButtonClicked;
		reinforceButton.buttonClickedEvent += ButtonClicked;
		
		attackButton.buttonId = attackButtonId;
		attackButton.buttonClickedEvent -= ButtonClicked;
		attackButton.buttonClickedEvent += ButtonClicked;
		
		gameEngine.playerRankMessageEvent += HandleGameEngineplayerRankMessageEvent;
		// add handler for received coalition war state.
		gameEngine.coalitionWarStatesReceivedEvent += HandlecoalitionWarStatesReceivedEvent;


		// Added for getting the coalition name
		gameEngine.coalitionNamesReceivedEvent	-=	HandleGameEnginecoalitionNamesReceivedEvent;
		gameEngine.coalitionNamesReceivedEvent	+=	HandleGameEnginecoalitionNamesReceivedEvent;



		gameEngine.PlayerDetails().manaChangedEvent -= CheckCurrentStates;
		gameEngine.PlayerDetails().manaChangedEvent += CheckCurrentStates;

		// Reads the scouting entry at column 1 of the shared spell attribute table as the scout
		// cost; CheckCurrentStates reads the same entry to compare it with mana.
		GameEngineLib.SharedConstantsSpellAttributes spellAttributes = new SharedConstantsSpellAttributes();
		ushort scoutManaCost = spellAttributes.SpellAttributes[ (int)GameEngineLib.EnumSpellGroups.Scouting ,1];
		scoutManaCostlabel.text = scoutManaCost.ToString();
	}

	// Added for ODIN-92 - handle coalition names
	void	HandleGameEnginecoalitionNamesReceivedEvent(CoalitionNamesGetJSONMessage.CoalitionInfo[] infos)
	{
		LogError("TownDialog::HandleGameEnginecoalitionNamesReceivedEvent, count: " + infos.Length);
		// A reply may hold several coalitions; only the one matching the shown town's coalition
		// updates the label, and the loop stops at the first match.
		foreach(CoalitionNamesGetJSONMessage.CoalitionInfo info in infos)
		{
			Log("TownDialog::HandleGameEnginecoalitionNamesReceivedEvent - Coalition id: " + info.coalitionId + ", name: " + info.name);
			if(info.coalitionId == targetDetails.coalitionId)
			{
				LogError("TownDialog::HandleGameEnginecoalitionNamesReceivedEvent - time that took: " + DateTime.Now.Subtract(coalitionNameStartedTime).TotalMilliseconds + "ms");
				ownerCoalitionLabel.text = info.name;
				break;
			}
		}
	}

	// added handler for received coalition war state.
	void HandlecoalitionWarStatesReceivedEvent (CoalitionWarStatesGetMessage message)
	{
		Log("TownDialog - HandlecoalitionWarStatesReceivedEvent, error: " + message.errorId);
		Log("TownDialog - HandlecoalitionWarStatesReceivedEvent, count: " + message.stateCount);

		// since our coalition id could change (quit coalition)
		// we need to check that the message is for our coalition.
		if(message.errorId == 0 &&
		   message.coalitionId == gameEngine.PlayerDetails().coalitionId)
		{
			// Kept only when the request succeeded with errorId 0.
			myAllianceStates = message;
		}
	}


	void HandleGameEngineplayerRankMessageEvent (PlayerRanksJSONMessage message)
	{
		Log("TownDialog::HandleGameEngineplayerRankMessageEvent");
		// Rank replies are ignored unless the player card is open and shows this reply's user.
		if(pcScript != null && message.playerUserId == pcScript.playedId)
		{
			// when player rank data is loaded send the info to playercardscript
			pcScript.popValue.text = message.ownPopulation.ToString();
			pcScript.rankValue.text = message.rankPopulation.ToString();
		}
	}
	
	/// <summary>
	/// Expects targetDetails to be set first; the steps after the button setup read its
	/// coordinates, owner and ids.
	/// </summary>
	public void InitializeDialog() {
		
		if(gameEngine == null)
			Awake();
		
		// Replaces any indicator left from an earlier call, then places a new one at the
		// uiManager's current tile coordinates.
		if(selectedIndicatorInstance != null)
			UnityEngine.Object.Destroy(selectedIndicatorInstance);
		
		selectedIndicatorInstance = UnityEngine.Object.Instantiate(
			selectedIndicatorPrefab, 
			new Vector2(
			uiManager._current_x, 
			uiManager._current_y), 
			Quaternion.identity) as GameObject;

		// added for ODIN-107 - coalition town UI changes
		// reset states
		isFriendlyTown	= false;
		isNpc			= false;


		// Removing before adding keeps a single handler even when the same TownInfo is shown
		// again.
		if(targetDetails != null)
		{
			targetDetails.TownNameUpdated	-=	HandleTownNameUpdated;
			targetDetails.TownNameUpdated	+=	HandleTownNameUpdated;
		}

		if(targetDetails != null)
		{

			LogError("Target details owner: " + targetDetails.ownerPlayerId);

			// Added for ODIN-107 - coalition town ui changes
			isFriendlyTown	= targetDetails.ownerPlayerId == gameEngine.PlayerId();
			// Owner ids 1000 to 9999 count as NPC; for example owner 1500 gives isNpc true and
			// owner 12000 gives false.
			isNpc			= targetDetails.ownerPlayerId >= 1000 && targetDetails.ownerPlayerId <= 9999;

			LogError("TownDialog::Start - town owner is " + targetDetails.ownerPlayerId + ", player id is " + gameEngine.PlayerId() + ", isNpc: " + isNpc + ", coalition id: " + targetDetails.coalitionId);

			// Added for ODIN-96 (this one) and ODIN-92
			ownerCoalitionLabel.text = string.Empty;
			
			// A coalition id of 10000 skips the name request; otherwise the name arrives later
			// through HandleGameEnginecoalitionNamesReceivedEvent.
			if(targetDetails.coalitionId != 10000)
			{
				coalitionNameStartedTime	= DateTime.Now;
				gameEngine.GetCoalitionName(targetDetails.coalitionId, true);
			}
			else
			{
				ownerCoalitionLabel.text	= string.Empty;
			}


			// NPC towns outside the campaign get a localised name from the owner id. It is written
			// back into targetDetails so later headers, such as the raid title, use it too.
			if(isNpc && !targetDetails.isCampaignTown)
			{
				LogError("TownDialog::InitializeDialog - set npc names");

				townNameLabel.text	= LanguageWrapper.GetNPCTownName(targetDetails.ownerPlayerId);
				targetDetails.name	= townNameLabel.text;
			}
			else
			{
				LogError("TownDialog::InitializeDialog - set non-npc names");

				townNameLabel.text = targetDetails.name;
			}
		}
		else
			LogError("TownDialog::InitializeDialog - target details null");

		// For the player's own town the message button becomes a show-village button. It takes
		// scoutButtonId, so ButtonClicked sends it down the scout branch, and it copies the scout
		// button's sprite and scale.
		if(isFriendlyTown)
		{
			messageButton.buttonLabel.text = Language.Get("%%MENUITEM_SHOW_VILLAGE");
			messageButton.buttonId = scoutButtonId;
			
			UISprite ssprite = scoutButton.buttonBackground.GetComponent<UISprite>();
			UISprite msprite = messageButton.buttonBackground.GetComponent<UISprite>();
			
			msprite.spriteName = ssprite.spriteName;
			msprite.transform.localScale = ssprite.transform.localScale;
			
		
			messageButton.gameObject.SetActive(true);

			// When the town's coordinates equal the engine's CurrentOwnX/Y, all action buttons are
			// hidden and only show-village remains.
			if(!(targetDetails.townX == gameEngine.CurrentOwnX() && 
			   targetDetails.townY == gameEngine.CurrentOwnY()))
			{
				reinforceButton.gameObject.SetActive(true);

				reinforceButton.buttonLabel.text = Language.Get("%%MENUITEM_REINFORCE_VILLAGE");

				// Scout is hidden because the message button already serves as show-village here.
				scoutButton.gameObject.SetActive(false);
				
				sendResourcesButton.buttonId = sendResButtonId;
				sendResourcesButton.buttonLabel.text = Language.Get("%%MENUITEM_SEND_RESOURCES");
				
				robButton.gameObject.SetActive(true);
				robButton.buttonLabel.text = Language.Get("%%MENUITEM_ROB_VILLAGE");
				robButton.buttonId = robButtonId;
				
				attackButton.buttonLabel.text = Language.Get("%%MENUITEM_ATTACK_VILLAGE");
				attackButton.gameObject.SetActive(true);
			}
			else
			{
				robButton.gameObject.SetActive(false);
				reinforceButton.gameObject.SetActive(false);
				scoutButton.gameObject.SetActive(false);
				sendResourcesButton.gameObject.SetActive(false);
				attackButton.gameObject.SetActive(false);
			}
				
		}
		else
		{
			reinforceButton.gameObject.SetActive(true);
			reinforceButton.buttonLabel.text = Language.Get("%%MENUITEM_REINFORCE_VILLAGE");

			scoutButton.gameObject.SetActive(true);
			
			scoutButton.buttonLabel.text = Language.Get("%%MENUITEM_SCOUT_VILLAGE");
			
			sendResourcesButton.gameObject.SetActive(true);
			sendResourcesButton.buttonId = sendResButtonId;
			sendResourcesButton.buttonLabel.text = Language.Get("%%MENUITEM_SEND_RESOURCES");
			
			robButton.gameObject.SetActive(true);
			robButton.buttonLabel.text = Language.Get("%%MENUITEM_ROB_VILLAGE");
			robButton.buttonId = robButtonId;
			
			attackButton.buttonLabel.text = Language.Get("%%MENUITEM_ATTACK_VILLAGE");
			attackButton.gameObject.SetActive(true);

			if(isNpc)
			{
				messageButton.gameObject.SetActive(false);
			}
			else
			{
				messageButton.buttonId = messageButtonId;
				messageButton.gameObject.SetActive(true);
			}
		}
		
		townXLabel.text = string.Empty + targetDetails.townX;
		townYLabel.text = string.Empty + targetDetails.townY;
		ownerLabel.text = targetDetails.owner_name;

		// Visibility is settled first; CheckCurrentStates then only decides which buttons can be
		// clicked.
		CheckCurrentStates();

		// Owner data is requested on every call; the reply fills the population label through
		// HandleGameEngineotherPlayerDataReceivedEvent.
		gameEngine.otherPlayerDataReceivedEvent	-=	HandleGameEngineotherPlayerDataReceivedEvent;
		gameEngine.otherPlayerDataReceivedEvent	+=	HandleGameEngineotherPlayerDataReceivedEvent;

		responseStartedTime	= DateTime.Now;
		gameEngine.GetOtherPlayerData(targetDetails.ownerPlayerId, true);

		// NPC towns never keep the send-resources button, even though the non-friendly branch
		// above showed it.
		if(isNpc)
		{
			sendResourcesButton.gameObject.SetActive(false);
		}


		if(gameEngine.PlayerDetails().coalitionId != 10000)
		{
			// Get our coalitions enemies - this should be updated on login and everytime a coalition war state is changed (declare, revoke, declined)
			gameEngine.GetCoalitionEnemies(gameEngine.PlayerDetails().coalitionId);
		}

	}

	/// <summary>
	/// Matches by coordinates rather than by reference, adopts the updated TownInfo and redraws the
	/// name, coordinates and owner; isNpc still comes from the last InitializeDialog.
	/// </summary>
	void HandleTownNameUpdated(TownInfo info)
	{
		if(targetDetails != null && targetDetails.townX == info.townX && targetDetails.townY == info.townY)
		{
			LogError("TownDialog::HandleTownNameUpdated");

			targetDetails = info;
			townXLabel.text = string.Empty + targetDetails.townX;
			townYLabel.text = string.Empty + targetDetails.townY;
			ownerLabel.text = targetDetails.owner_name;

			if(isNpc && !targetDetails.isCampaignTown)
			{
				LogError("TownDialog::HandleTownNameUpdated - set npc names");
				
				townNameLabel.text	= LanguageWrapper.GetNPCTownName(targetDetails.ownerPlayerId);
				targetDetails.name	= townNameLabel.text;
			}
			else
			{
				LogError("TownDialog::HandleTownNameUpdated - set non-npc names");
				
				townNameLabel.text = targetDetails.name;
			}
		}
	}

	void HandleGameEngineotherPlayerDataReceivedEvent(PlayerOthersDataGetMessage message)
	{
		// Replies for any other user are ignored.
		if(message.userId == targetDetails.ownerPlayerId)
		{
			LogError("TownDialog::HandleGameEngineotherPlayerDataReceivedEvent - time that took: " + DateTime.Now.Subtract(responseStartedTime).TotalMilliseconds + "ms");

			ownerPlayerData	= message;

			// Handle population as well
			// Loop towns to count population
			ushort population = 0;
			// Sums the population of the owner's towns at the target coordinates; with one
			// matching town the label shows that town's value, and with none it shows 0.
			for(int i = 0; i < message.towns.Length; ++i)
			{
				if(message.towns[i].townX == targetDetails.townX && message.towns[i].townY == targetDetails.townY)
				{
					population += message.towns[i].population;
				}
			}
		
			townPopulationLabel.text = population.ToString();
		}
	}

	/// <summary>
	/// Used while the send-resources dialog is open; EnableButtons undoes it.
	/// </summary>
	private void DisableButtons()
	{
		attackButton.gameObject.GetComponent<UIButton>().isEnabled		= false;
		scoutButton.GetComponent<UIButton>().isEnabled					= false;
		robButton.GetComponent<UIButton>().isEnabled					= false;
		sendResourcesButton.GetComponent<UIButton>().isEnabled 			= false;
		messageButton.GetComponent<UIButton>().isEnabled				= false;
		reinforceButton.GetComponent<UIButton>().isEnabled				= false;
	}

	private void EnableButtons()
	{
		// Reapplies the same rules as on opening instead of enabling everything, so protection and
		// running spells still block their buttons.
		CheckCurrentStates();
	}

	/// <summary>
	/// Starts with rob, scout and attack enabled, and each later check can only disable. The status
	/// label keeps the text of the last check that matched, and the mana text replaces any spell
	/// text. Runs on opening, on mana changes, when a spell cast ends and when the resource dialog
	/// closes.
	/// </summary>
	private void CheckCurrentStates()
	{
		townStatuslabel.text = string.Empty;

		robButton.gameObject.GetComponent<UIButton>().isEnabled = true;
		scoutButton.gameObject.GetComponent<UIButton>().isEnabled = true;
		attackButton.gameObject.GetComponent<UIButton>().isEnabled = true;

		var mCurrentOwn_X	= gameEngine.CurrentOwnX();
		var mCurrentOwn_Y	= gameEngine.CurrentOwnY();

		// Send and reinforce are only re-enabled when the target is not the player's current own
		// town; otherwise they keep their earlier state.
		if(!(targetDetails.townX == mCurrentOwn_X && 
		targetDetails.townY == mCurrentOwn_Y))
		{
			sendResourcesButton.GetComponent<UIButton>().isEnabled = true;
			reinforceButton.GetComponent<UIButton>().isEnabled = true;
		}

		// The target's protection blocks rob, attack and scout only for towns the player does not
		// own.
		if(targetDetails != null && targetDetails.isProtected &&
		   !(targetDetails.ownerPlayerId == gameEngine.PlayerId()))
		{
			Log("TownDialog::Start - target town is protected");

			townStatuslabel.text = Language.Get("%%TITLE_TOWN_PROTECTED");
			robButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			attackButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			scoutButton.gameObject.GetComponent<UIButton>().isEnabled = false;
		}

		// This check and the next look at the engine's current town state, not the target's; under
		// attack, rob, attack, send and reinforce are all disabled.
		if(gameEngine.currentState == EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK)
		{
			Log("TownDialog::Start - your town under attack");

			townStatuslabel.text = Language.Get("%%TOWN_STATE_UNDER_ATTACK");
			robButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			attackButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			sendResourcesButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			reinforceButton.GetComponent<UIButton>().isEnabled = false;
		}
		
		// This protected state blocks rob and attack, except against NPC towns.
		if(gameEngine.currentState == EnumTownStateIds.g_TOWN_STATE_PROTECTED && !isNpc)
		{
			Log("TownDialog::Start - your town under protected");
			townStatuslabel.text = Language.Get("%%TITLE_TOWN_PROTECTED");
			robButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			attackButton.gameObject.GetComponent<UIButton>().isEnabled = false;
		}

		spellStatuslabel.gameObject.SetActive(false);

		// A cast counts as running while time remains and spellCastReadyAt is below uint.MaxValue.
		// A spellCastId of 1 picks the scouting text and any other id the generic text. Both cases
		// disable scouting and recheck when the cast ends.
		if((gameEngine.PlayerDetails().spellCastId == 1) &&
			 gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt) > 0 &&
			 gameEngine.PlayerDetails().spellCastReadyAt < uint.MaxValue)
		{
			scoutButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			spellStatuslabel.text = Language.Get("%%TITLE_SCOUTING_ALREADY_RUNNING");

			gameEngine.PlayerDetails().currentSpellCastFinishedEvent -= HandleSpellCastFinished;
			gameEngine.PlayerDetails().currentSpellCastFinishedEvent += HandleSpellCastFinished;

			spellStatuslabel.gameObject.SetActive(true);
		}
		else if(gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt) > 0 &&
				gameEngine.PlayerDetails().spellCastReadyAt < uint.MaxValue &&
				gameEngine.PlayerDetails().spellCastId != 1)
		{
			scoutButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			spellStatuslabel.text = Language.Get("%%TITLE_ALREADY_CASTING");

			gameEngine.PlayerDetails().currentSpellCastFinishedEvent -= HandleSpellCastFinished;
			gameEngine.PlayerDetails().currentSpellCastFinishedEvent += HandleSpellCastFinished;

			spellStatuslabel.gameObject.SetActive(true);
		}

		// Same cost lookup as in Awake; for example, mana 4 against a cost of 5 disables scouting
		// and shows the mana text.
		GameEngineLib.SharedConstantsSpellAttributes spellAttributes = new SharedConstantsSpellAttributes();
		ushort scoutManaCost = spellAttributes.SpellAttributes[ (int)GameEngineLib.EnumSpellGroups.Scouting ,1];


		// Insufficent mana
		if(gameEngine.PlayerDetails().mana < scoutManaCost)
		{
			spellStatuslabel.text = Language.Get("%%DESCRIPTION_INSUFFICENT_MANA");
			spellStatuslabel.gameObject.SetActive(true);
			
			scoutButton.gameObject.GetComponent<UIButton>().isEnabled = false;
		}
	}

	private void HandleSpellCastFinished()
	{
		CheckCurrentStates();
	}
	
	/// <summary>
	/// base.OnDestroy only logs. Handlers are removed while gameEngine is still present, the
	/// indicator is destroyed at once, and the name-update subscription is dropped from whichever
	/// TownInfo is current.
	/// </summary>
	void OnDestroy() {
		base.OnDestroy();
		
		if(gameEngine != null)
		{
			gameEngine.uiManager.RemovePlayerCard();
			gameEngine.uiManager.RemoveCoalitionCard();

			gameEngine.coalitionNamesReceivedEvent -= HandleGameEnginecoalitionNamesReceivedEvent;
			gameEngine.townStateChangedEvent -= HandleGameEnginetownStateChangedEvent;
			gameEngine.PlayerDetails().currentSpellCastFinishedEvent -= HandleSpellCastFinished;
			gameEngine.otherPlayerDataReceivedEvent -= HandleGameEngineotherPlayerDataReceivedEvent;

			gameEngine.PlayerDetails().manaChangedEvent -= CheckCurrentStates;
		}

		if(selectedIndicatorInstance != null) {
			GameObject.DestroyImmediate(selectedIndicatorInstance);
		}

		if(targetDetails != null)
		{
			targetDetails.TownNameUpdated	-=	HandleTownNameUpdated;
		}
	}
	
	/// <summary>
	/// The first branch checks the engine's current state, and the second checks the new state
	/// passed in. Rob and attack return only when neither the target nor the new state is
	/// protected, or when the owner id lies in the NPC range 1000 to 9999.
	/// </summary>
	void HandleGameEnginetownStateChangedEvent (EnumTownStateIds state)
	{
		Log("TownDialog::HandleGameEnginetownStateChangedEvent - state changed to: " + state);
		
		if(gameEngine.currentState == EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK)
		{
			Log("TownDialog::HandleGameEnginetownStateChangedEvent - your town under attack");
			
			townStatuslabel.text = Language.Get("%%TOWN_STATE_UNDER_ATTACK");
			robButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			attackButton.gameObject.GetComponent<UIButton>().isEnabled = false;
		}
		else if((!targetDetails.isProtected && state != EnumTownStateIds.g_TOWN_STATE_PROTECTED) ||
		        (targetDetails.ownerPlayerId > 999 && targetDetails.ownerPlayerId < 10000))
		{
			townStatuslabel.text = string.Empty;
			robButton.gameObject.GetComponent<UIButton>().isEnabled = true;
			attackButton.gameObject.GetComponent<UIButton>().isEnabled = true;
		}
	}
	
	
	
	/// <summary>
	/// Dispatches on buttonId rather than on the button object, so the relabelled show-village
	/// button lands in the scout branch. All branches except send resources and message end with
	/// DestroySelf.
	/// </summary>
	void ButtonClicked(int buttonId) {

		Log("TownDialog::ButtonClicked - " + buttonId);

		bool distroyOnButtonClick = true;

		if(buttonId == scoutButtonId)
		{
			DestroySelf();

			gameEngine.Audio().ManaUsed();

			// Added for ODIN-59 - Visit button should not show the town in default view
			if(targetDetails != null && !targetDetails.isNpc && targetDetails.ownerPlayerId > 9999)
			{
				// Player towns with owner ids above 9999 that are not NPC open in the town view
				// after a fade; any other town gets a server scout request at its coordinates.
				gameEngine.currentTransitionChanger.fadeOutCompletedEvent	+=	HandleFadeoutCompletedScout;
				gameEngine.RequestTransition(true);
			}
			else
			{
				gameEngine.Server().TownScout(targetDetails.townX, targetDetails.townY, 4, new byte[0]);
			}
		}
		else if(buttonId == sendResButtonId)
		{
			// The dialog stays open, with its buttons disabled, while resources are chosen.
			distroyOnButtonClick = false;

			SendResourcesDialog();
		}
		else if(buttonId == moveButtonId)
		{
			// Hidden before the selector opens; the dialog is removed at the end of the method.
			visibility = false;
			base.gameObject.SetActive(visibility);

			LaunchHeroSelector(TroopSelectorScript.Action.Move);
		}
		else if(buttonId == messageButtonId)
		{
			uiManager.LaunchInboxDialog(targetDetails.owner_name, targetDetails.ownerPlayerId);
			distroyOnButtonClick = false;
		}
		else if(buttonId == robButtonId)
		{
			visibility = false;
			base.gameObject.SetActive(visibility);

			isAttack = false;
			LaunchHeroSelector(TroopSelectorScript.Action.Rob);

			if(heroSelectorDialog != null)
			{
				heroSelectorDialog.SetDialogHeaders(Language.Get("%%TITLE_SELECT_HEROES"), Language.Get("%%TITLE_HEROES_FOR_RAID") + " " + targetDetails.name);
			}

		}
		else if(buttonId == attackButtonId)
		{
			isAttack = true;
			LaunchHeroSelector(TroopSelectorScript.Action.Attack);

			if(heroSelectorDialog != null)
			{
				heroSelectorDialog.SetDialogHeaders(Language.Get("%%TITLE_SELECT_HEROES"), Language.Get("%%TITLE_HEROES_FOR_ATTACK") + " " + targetDetails.name);
			}
		}

		if(distroyOnButtonClick)
			DestroySelf();
	}

	/// <summary>
	/// Unsubscribes first so it runs once per click; the coordinates are set before the details
	/// request and the town view load.
	/// </summary>
	void HandleFadeoutCompletedScout ()
	{
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent -= HandleFadeoutCompletedScout;

		gameEngine.SetCurrentTownCoordinates(targetDetails.townX, targetDetails.townY);
		gameEngine.GetTownDetails(targetDetails.townX, targetDetails.townY, true);
		gameEngine.LoadTownView();
	}

	/// <summary>
	/// Uses the same army and target for both outcomes; only isAttack differs.
	/// </summary>
	void ArmySelectedForAttack (byte[,] heroIds, uint[] soldiers)
	{
		LogError("ArmySelectedForAttack, ");

		if(isAttack)
			worldMapEngine.AttackToCity(heroIds, soldiers, targetDetails.townX, targetDetails.townY);
		else
			worldMapEngine.RobCity(heroIds, soldiers, targetDetails.townX, targetDetails.townY);
	}

	void ArmySelectedForMove (byte[,] heroIds, uint[] soldiers)
	{
		worldMapEngine.MoveHero(heroIds, soldiers, targetDetails.townX, targetDetails.townY);
	}

	/// <summary>
	/// Hides the dialog and hands its GameObject to uiManager for removal.
	/// </summary>
	void DestroySelf() {
		visibility = false;
		base.gameObject.SetActive(visibility);
		uiManager.RemoveGuiObject(this.gameObject);
	}
	
	/// <summary>
	/// Action and target are set before SetupDialogDetails so the selector is built for that order
	/// and town.
	/// </summary>
	void LaunchHeroSelector(TroopSelectorScript.Action action) {
		
		TroopSelectorScript troopDialog = uiManager.LaunchTroopSelectorDialog(true);
		troopDialog.currentAction = action;
		troopDialog.targetDetails = targetDetails;
		troopDialog.SetupDialogDetails();

	}



	/// <summary>
	/// Buttons are disabled once the selector is open; closing it raises dialogClosed, which calls
	/// EnableButtons.
	/// </summary>
	void SendResourcesDialog() {

		LogError("TownDialog - SendResourcesDialog open");

		SendResourcesScript scpript = uiManager.LaunchResourceSelectorDialog();
		scpript.targetTown = targetDetails;
		
		DisableButtons();

		scpript.dialogClosed += EnableButtons;
	}
	
	/// <summary>
	/// Turns the dialog into an empty-tile view: hides every action button except reinforce and
	/// replaces the title.
	/// </summary>
	public void TileWasEmpty() {
		Log("TownDialog::TileWasEmpty updated");
		
		scoutButton.gameObject.SetActive(false);
		robButton.gameObject.SetActive(false);
		attackButton.gameObject.SetActive(false);
		sendResourcesButton.gameObject.SetActive(false);
		messageButton.gameObject.SetActive(false);
		
		townNameLabel.text = Language.Get("%%TITLE_EMPTY_TILE");
	}


	/// <summary>
	/// Owner ids above 9999 open a player card, created once, reused, and moved one unit along
	/// negative z; NPC owners open nothing.
	/// </summary>
	void PlayerNameClicked()
	{
		if(targetDetails.ownerPlayerId > 9999) // Not npc, open player card
		{
			if(pcScript == null) {
				pcScript = gameEngine.uiManager.LaunchPlayerCard();
				pcScript.gameObject.transform.position = new Vector3(pcScript.gameObject.transform.position.x, pcScript.gameObject.transform.position.y, pcScript.gameObject.transform.position.z - 1.0f);
			}
			
			pcScript.SetValues(targetDetails.ownerPlayerId, targetDetails.townX, targetDetails.townY, 0, targetDetails.owner_name, string.Empty, 0, 0, string.Empty, string.Empty, null);
		}
		else
		{
			LogError("TownDialog::PlayerNameClicked - npc clicked, don't open anything");
		}
	}

	/// <summary>
	/// Coalition id 10000 opens nothing; otherwise a single coalition card is created, reused and
	/// pointed at the town's coalition.
	/// </summary>
	void CoalitionNameClicked()
	{
		if(targetDetails.coalitionId != 10000)
		{
			if(ccScript == null) {
				ccScript = gameEngine.uiManager.LaunchCoalitionCard();
				ccScript.gameObject.transform.position = new Vector3(ccScript.gameObject.transform.position.x, ccScript.gameObject.transform.position.y, ccScript.gameObject.transform.position.z - 1.0f);
			}

			ccScript.SetCoalitionValue(targetDetails.coalitionId);
		}
		else
		{
			LogError("TownDialog::CoalitionNameClicked - other thanvalid coalition clicked");
		}
	}
	
	/// <summary>
	/// Clears every dialog through uiManager, not just this one.
	/// </summary>
	void CloseDialog() {
		uiManager.ClearAllDialogs();
	}
}
