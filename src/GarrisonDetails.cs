/*
 * Runs the garrison dialog. Each time it opens, it refreshes town armies and heroes, puts the
 * current attack and defence power into the benefit rows, and adds three action rows: troop
 * summary, actions summary and defence planner. Each row opens a sub-dialog whose closing restores
 * the action grid. Setting launchUnitSummary or launchActionsSummary before LaunchDialog opens
 * that sub-dialog straight away, with a delayed grid reposition. Hero helpers open the player
 * hero's or a chosen hero's detail dialog.
 */
using UnityEngine;
using System.Collections;

public class GarrisonDetails : BuildingDetails
{
	public GameObject summaryElementPrefab;
	private GameObject summaryElementInstance;
	public GameObject actionsElementPrefab;
	private GameObject actionsElementInstance;
	public GameObject defenceElementPrefab;

	public GameObject heroRecruitDialog;
	public GameObject heroDetailsDialog;

	public GameObject actionSummaryDialog;
	public GameObject armySummaryDialog;

	public GameObject defencePlanDialog;

	private GarrisonDialogScript garrisonDialog;

	/// <summary>
	/// One-shot requests read by the next LaunchDialog and cleared there. If both are set, only the
	/// unit summary opens and launchActionsSummary stays set.
	/// </summary>
	public bool launchUnitSummary = false;
	public bool launchActionsSummary = false;
	/// <summary>
	/// Filter handed to the actions summary sub-dialog when it opens.
	/// </summary>
	public ActionsSummaryScript.ListFilter currentActionList;

    /// <summary>
    /// True only while LaunchDialog auto-opens a sub-dialog. In that case the main elements are
    /// hidden and the grid snap waits 0.5 seconds instead of happening at once.
    /// </summary>
    private bool positionOnNextUpdate = false;
		
	private void Awake()
	{
		this.Init();
		
		this.neededBuildings = new NeededBuilding[0];
		this.productions = new GarrisonProducts();
		this.productions.Init();
	}

	public override bool LaunchDialog()
	{
		LogError("GarrisonDetails::LaunchDialog");
		base.LaunchDialog();

		//every opening refresh data
		HeroEngine engine = GameEngine.Instance().GetComponent<HeroEngine>();
		// Armies and heroes are refreshed before the powers are computed, so the benefit rows
		// reflect current data on every opening.
		engine.RefreshTownArmies();
		engine.RefreshHeroesAndSoldiers();
		CalculateCurrentPowers();

		GameObject summaryInstance = baseDialogScript.AddCustomHeroElement(this.summaryElementPrefab);
		HeroDetailsElement details = summaryInstance.GetComponent<HeroDetailsElement>();
		summaryInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchUnitSummaryDialog;
		summaryInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
		details.heroDetailsLabel.text = Language.Get("%%HEADER_TROOPS_SUMMARY");
		details.heroDetailsDescLabel.text = string.Empty;

		GameObject actionsInstance = baseDialogScript.AddCustomHeroElement(this.actionsElementPrefab);
		HeroDetailsElement details2 = actionsInstance.GetComponent<HeroDetailsElement>();
		actionsInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchUnitActionsDialog;
		actionsInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
		details2.heroDetailsLabel.text = Language.Get("%%HEADER_ACTIONS_SUMMARY");
		details2.heroDetailsDescLabel.text = string.Empty;

		GameObject defenceInstance = baseDialogScript.AddCustomHeroElement(this.defenceElementPrefab);
		HeroDetailsElement details3 = defenceInstance.GetComponent<HeroDetailsElement>();
		defenceInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchDefencePlanDialog;
		defenceInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
		details3.heroDetailsLabel.text = Language.Get("%%HEADER_DEFENCE_PLANNER");
		details3.heroDetailsDescLabel.text = string.Empty;

		// Reset first, so a manual click on a row later snaps the grid immediately.
		positionOnNextUpdate = false;
		if(launchUnitSummary)
		{
            positionOnNextUpdate = true;
			LaunchUnitSummaryDialog(0);
			launchUnitSummary = false;
		}
		else if(launchActionsSummary)
		{
            positionOnNextUpdate = true;
			LaunchUnitActionsDialog(0);
			launchActionsSummary = false;
		}

		return true;
	}

    private void RepositionActionGrid()
    {
        // Invoked by name after 0.5 seconds from the launch methods, so its name must match those
        // strings.
        positionOnNextUpdate = false;
        baseDialogScript.SetActionGridToBottom();
    }

	private void CalculateCurrentPowers()
	{
		HeroEngine heroEngine = gameEngine.GetComponent<HeroEngine>();
		uint attackPowe = 0;
		uint defencePower = 0;
		
		// The last argument is passed as true; the engine fills both powers through the ref
		// parameters.
		heroEngine.GetCurrentArmyPowers(ref attackPowe, ref defencePower, true);
		
		// The production benefits are replaced with exactly two rows whose text is the raw power
		// number, for example 1500 becomes "1500". Their level and benefitValue stay at their
		// defaults.
		this.productions.benefitList = new BuildingProductionBase.BuildingBenefit[2];
		
		BuildingProductionBase.BuildingBenefit attack = new BuildingProductionBase.BuildingBenefit();
		attack.valueDescription = attackPowe+string.Empty;
		attack.description = Language.Get("%%NAME_OFFENSEPOWER");
		this.productions.benefitList[0] = attack;
		
		BuildingProductionBase.BuildingBenefit defence = new BuildingProductionBase.BuildingBenefit();
		defence.valueDescription = defencePower+string.Empty;
		defence.description = Language.Get("%%NAME_DEFENSEPOWER");
		this.productions.benefitList[1] = defence;
	}

	private void CloseDialog()
	{
		LogError("GarrisonDetails::CloseDialog");
		// Shared close handler for all three sub-dialogs: it removes the current dialog and puts
		// the action grid back in its normal position.
		townServer.GetComponent<TownUIManager>().RemoveCurrentDialog();
		baseDialogScript.ResetActionGridPosition();
	}

	public void LaunchUnitSummaryDialog(int btn_ignore)
	{
		LogError("GarrisonDetails::LaunchUnitSummaryDialog");
		SubDialog subDialog = townServer.GetComponent<TownUIManager>().AddSubDialog(this.armySummaryDialog, false).GetComponent<SubDialog>();
		subDialog.dialogClosedEvent += this.CloseDialog;
		
        if(!positionOnNextUpdate)
        {
            baseDialogScript.SetActionGridToBottom();
        }
        else
        {
            baseDialogScript.HideMainDialogElements();
            base.Invoke("RepositionActionGrid", 0.5f);
        }
	}

	public void LaunchUnitActionsDialog(int btn_ignore)
	{
		SubDialog subDialog = townServer.GetComponent<TownUIManager>().AddSubDialog(this.actionSummaryDialog, false).GetComponent<SubDialog>();
		// The filter is set right after the sub-dialog is created, from currentActionList.
		subDialog.gameObject.GetComponent<ActionsSummaryScript>().currentFilter = currentActionList;
		subDialog.dialogClosedEvent += this.CloseDialog;

        if (!positionOnNextUpdate)
        {
            baseDialogScript.SetActionGridToBottom();
        }
        else
        {
            baseDialogScript.HideMainDialogElements();
            base.Invoke("RepositionActionGrid", 0.5f);
        }
	}

	private void LaunchDefencePlanDialog(int btn)
	{
		SubDialog subDialog = townServer.GetComponent<TownUIManager>().AddSubDialog(this.defencePlanDialog, false).GetComponent<SubDialog>();		
		subDialog.dialogClosedEvent += this.CloseDialog;
        if (!positionOnNextUpdate)
        {
            baseDialogScript.SetActionGridToBottom();
        }
        else
        {
            baseDialogScript.HideMainDialogElements();
            base.Invoke("RepositionActionGrid", 0.5f);
        }
	}

	private void LaunchHeroListDialog(int btn)
	{
		ArrayList heroList = gameEngine.GetComponent<HeroEngine>().HeroList();
		HeroDetails playerHero = null;
		// Takes the first hero flagged isPlayerHero. If there is none, only an error is logged.
		foreach(HeroDetails hero in heroList)
		{
			if(hero.isPlayerHero)
			{
				playerHero = hero;
				break;
			}
		}
		
		if(playerHero != null)
		{
			// The camera object is looked up by its "ZoomInCamera" tag, and its rotation is
			// stopped before the hero detail dialog opens. The hero's level is passed as text.
			ZoomInBehaviour zib = (GameObject.FindGameObjectWithTag("ZoomInCamera")).GetComponent<ZoomInBehaviour>();
			zib.StopRotateAndZoomMore( true );
			
			townServer.GetComponent<TownUIManager>().LaunchHeroDetailDialog( false, playerHero.heroData.heroId, 
			                                                                (playerHero.heroData.level).ToString() , null );
		}
		else
		{
			LogError("GarrisonDetails::LaunchHeroListDialog - No heroes available");
		}
	}

	private GameObject LaunchCustomDialog(int dialogId)
	{
		Log("GarrisonDetails::LaunchCustomDialog - dialogId is "+dialogId);
		GameObject tmp = null;
		return tmp;
	}

	private void LaunchHeroSelector()
	{
	}
	
	private void HeroSelected(int heroId)
	{
		Log("GarrisonDetails::HeroSelected - "+heroId);
		HeroEngine heroEngine = gameEngine.GetComponent<HeroEngine>();
		// The int id is cast to ushort for the lookup, and the returned hero fills both the dialog
		// header and its detail list, the list using heroLootMax.
		HeroDetails newHero = heroEngine.GetHeroDataById((ushort)heroId);
		
		GameObject newHeroDetails = townServer.GetComponent<TownUIManager>().AddDialog(this.heroDetailsDialog, false);
		newHeroDetails.GetComponent<HeroDetailsDialogScript>().InitializeDialog(newHero);
		HeroDetailsList newHeroList = newHeroDetails.GetComponentInChildren<HeroDetailsList>();
		newHeroList.FillDetails(newHero, newHero.heroLootMax);
	}
}
