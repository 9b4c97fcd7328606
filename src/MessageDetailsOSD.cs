/*
 * Shows a battle report popup. For report types 1 and 2, SetContent fills in the location,
 * localized side headers, the battle time and the first player name on each side. It also sorts
 * one hero row per reported hero into the attacker or defender grid. Awake picks world or town
 * view setup, and Start sets the title and wires a close collider that removes the dialog.
 */
using UnityEngine;

public class MessageDetailsOSD : Popup
{
	
	#region Variables
	
	public UILabel targetLocationLabel;
	public UILabel timeOfBattleLabel;
	
	public UILabel attackerHeaderLabel;
	public UILabel defenderHeaderLabel;
	
	public UILabel attackerNameLabel;
	public UIGrid attackerHeroesGrid;
	
	public UILabel defenderNameLabel;
	public UIGrid defenderHeroesGrid;
	
	public UIButton myCloseButton;
	
	public ButtonInitScript closeCollider;
	
	public GameObject playerLootPrefab;
	public GameObject playerHeroListItemPrefab;
    
	/// <summary>
	/// Kept so IsAttackerHero can read the attacker ids while SetContent runs.
	/// </summary>
	private InboxMessageData myMessageData;
	private PlayerLootElementScript attackerLootScript;
	private PlayerLootElementScript defenderLootScript;
	
    #endregion
	
	
	#region Base methods

    private void Awake()
    {
        GuiCoreInit();
        // The GUI init variant follows the current view state.
        if (gUIStateManager.state == ViewStates.viewStates.worldView)
        {
            GuiWorldViewInit();
        }
        else
        {
            GuiTownViewInit();
        }
    }
    
    private void Start()
	{
		GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%TITLE_BATTLEREPORT")); // Lang tag -> "Battle Report"
		if (closeCollider != null)
		{
            // The collider's transform is scaled to the screen's pixel size, and any click on it
            // closes the dialog through CloseClicked.
            closeCollider.collider.transform.localScale = new Vector3(Screen.width, Screen.height, -1);
			closeCollider.buttonClickedEvent += CloseClicked;
		}
	}

	private void OnDestroy()
	{
	}

	#endregion
	
	#region Setup methods
	
	public void SetContent(InboxMessageData messageData)
	{
		// Stored before the null check, so a null message replaces the previous one and leaves the
		// labels unchanged.
		myMessageData = messageData;
		
		if (messageData == null)
		{
			return;
		}
		
		if (messageData.reportType == 1 || 
			messageData.reportType == 2)
		{
			// Fill header label
			targetLocationLabel.text = myMessageData.details.battleInfo.townName;
			attackerHeaderLabel.text = Language.Get("%%NAME_ATTACKER_SIDE"); // Lang tag -> "Attacker"
			defenderHeaderLabel.text = Language.Get("%%NAME_DEFENDER_SIDE"); // Lang tag -> "Defender"
			
            // Battle time is the current game time plus the remaining seconds. For example, 300
            // shows a time five minutes ahead.
            int remaininTime = GameEngine.Instance().RemainingTime(myMessageData.details.battleInfo.timeOfBattle);
			System.DateTime timeOfBattleGMT = GameEngine.Instance().GameTime().GetCurrentGameTime().AddSeconds(remaininTime);
			
			timeOfBattleLabel.text = " " + timeOfBattleGMT.ToString();
			
			// Setup player information
			if (myMessageData.details.battleInfo.attackerPlayerNames.Length > 0)
			{
				attackerNameLabel.text = myMessageData.details.battleInfo.attackerPlayerNames[0];
			}
			
			if (myMessageData.details.battleInfo.defenderPlayerNames.Length > 0)
			{
				defenderNameLabel.text = myMessageData.details.battleInfo.defenderPlayerNames[0];
			}
			else
			{
				defenderNameLabel.text = Language.Get("%%MSG_PLAYER_NAME_NONE"); // Lang tag -> "No player name"
			}
                		
			// Setup player loot
			attackerLootScript = NGUITools.AddChild(gameObject, playerLootPrefab).GetComponent<PlayerLootElementScript>();
			
			// Setup player heroes information
            int heroesInBattle = myMessageData.details.battleInfo.heroReports.Length;
			Log("MessageDetailsOSD::SetContent - Heroes in battle: " + heroesInBattle);
			for(int i=0; i < heroesInBattle; i++)
			{
				ReportInfoGetJSONMessage.ReportBattleHero hero = myMessageData.details.battleInfo.heroReports[i];
				
				// The side is decided by matching the hero's owner id against attacker user ids.
				if(IsAttackerHero(hero.heroOwnerId))
				{
					Log("MessageDetailsOSD::SetContent - Adding hero " + hero.heroName + " [" + hero.heroId + "] to Attackers side");
					GameObject heroElement = NGUITools.AddChild(attackerHeroesGrid.gameObject, playerHeroListItemPrefab);
					BattleHeroDetailsScript script = heroElement.GetComponent<BattleHeroDetailsScript>();
					SetHeroDetails(script, hero);
				}
				else
				{
					Log("MessageDetailsOSD::SetContent - Adding hero " + hero.heroName + " [" + hero.heroId + "] to Defenders side");
					GameObject heroElement = NGUITools.AddChild(defenderHeroesGrid.gameObject, playerHeroListItemPrefab);
					BattleHeroDetailsScript script = heroElement.GetComponent<BattleHeroDetailsScript>();
					SetHeroDetails(script, hero);
				}
			}
			
			// Update loot element with Loot and hero info
			attackerLootScript.UpdateLootElements();

			// Reposition grids
			attackerHeroesGrid.Reposition();
			defenderHeroesGrid.Reposition();
		}
	}
	
	private void SetHeroDetails(BattleHeroDetailsScript script, ReportInfoGetJSONMessage.ReportBattleHero hero)
	{
		Log("MessageDetailsOSD::SetHeroDetails - Hero Class: " + hero.heroClass);
        script.heroNameLabel.text = hero.heroName + " - " + defs.HeroClass(hero.heroClass);
		
		// Positive gains get a '+' sign, so 40 shows '+40'. Zero or negative values print as they
		// are.
		if (hero.experienceGain > 0)
		{
			script.expValueLabel.text = "+" + hero.experienceGain;
		}
		else
		{
			script.expValueLabel.text = "" + hero.experienceGain;
		}
		
		// A positive hit point change gets a minus sign, so 15 shows '-15%'. Zero or negative
		// values print unchanged.
		if (hero.hitPointChangeProcent > 0)
		{
			script.hpValueLabel.text = "-" + hero.hitPointChangeProcent + "%";
		}
		else
		{
			script.hpValueLabel.text = hero.hitPointChangeProcent + "%";
		}
		
		script.moraleValueLabel.text = "";
		
		// Soldiers read before/injured/remaining, for example '100/20/70'.
		script.soldiersValueLabel.text = hero.soldiersBeforeBattle + "/" + hero.soldiersInjuredInBattle + "/" + hero.soldiersRemaining;
	}
	
	#endregion
	
	
	#region Utility methods
	
	/// <summary>
	/// Linear search of the attacker user ids. An empty list returns false, sending every hero to
	/// the defender grid.
	/// </summary>
	private bool IsAttackerHero(uint heroId)
	{
		for(int i=0; i < myMessageData.details.battleInfo.attackerUserIds.Length; i++)
		{
			if (heroId == myMessageData.details.battleInfo.attackerUserIds[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	#endregion
	
	
	#region Event handling methods
	
	private void CloseClicked(int button)
	{
		uiManager.RemoveCurrentDialog(true);
	}
	
	#endregion
}
