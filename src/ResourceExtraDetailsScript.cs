/*
 * The details panel for one resource in the town view. SetDetailsTarget switches the shown
 * resource. When a building list is open and the resource changes or overrideCurrent is set, it
 * empties both tables. When the resource changes to food, it shows the town's food delta.
 * PopulateBuildingsDialogConsuming fills the building table for food, one row per building of
 * types 1 to 25. Each row shows the food summed over the building's levels, a show button that
 * raises hideEvent and zooms to the block, and an upgrade or instant button.
 */
using UnityEngine;
using System.Collections;

public class ResourceExtraDetailsScript : OSD 
{
	public delegate void Hide();
	private enum DialogStatus
	{
		AllHidden,
		BuildingsProducingOpened,
		BuildingsConsumingOpened,
		BenefitsOpened
	}
	
	private ResourcesOSDScript.ResourceDetails currentDetails;
	
	public UITable buildingDetailTable;
	public UITable benefitDetailTable;
	
	public GameObject buildingRowPrefab;
	public GameObject benefitRowPrefab;
	
	public ButtonInitScript toggleButton;
	public GameObject buildingGrid;
	public GameObject resourceDetailParent;
	
	
	public float moveDistance = 2.0f;
	public float moveTime = 0.5f;
	
	public ButtonInitScript benefitsButton;
	private Vector3 origPosBuildings;
	private Vector3 origPosBenefits;

	public ButtonInitScript buildingsButton;
	public ButtonInitScript troopsButton;
	public ButtonInitScript buildingsConsumingButton;
	public GameObject heroDialog;
	private Definitions definitions;
	

	private DialogStatus status = DialogStatus.AllHidden;
	public event Hide hideEvent;
	public UILabel productionSliderInfo;
	public UILabel consumptingBuildingsCount;
	// Use this for initialization
	void Start () 
	{
		// Both init calls come first because Definitions is fetched from gameEngine right after.
		GuiCoreInit();
		GuiTownViewInit();
		
		definitions = gameEngine.GetComponent<Definitions>();
		
		LocalizeLabels();
	}
	
	private void LocalizeLabels()
	{
		productionSliderInfo.text = Language.Get("%%DETAILS_PRODUCTION_SLIDER");
	}
	
	public void SetDetailsTarget(ResourcesOSDScript.ResourceDetails details, bool overrideCurrent=false)
	{
		ResourcesOSDScript.ResourceDetails old = currentDetails;
		currentDetails = details;
		// With overrideCurrent set, the tables are rebuilt even when the resource has not changed.
		if ((status == DialogStatus.BuildingsProducingOpened && old != details) ||
			(status == DialogStatus.BuildingsProducingOpened && overrideCurrent))
		{
			ClearDialogs();
			
			buildingDetailTable.Reposition();
		}
		
		if ((status == DialogStatus.BuildingsConsumingOpened && old != details) ||
			(status == DialogStatus.BuildingsConsumingOpened && overrideCurrent))
		{
			ClearDialogs();
			
			benefitDetailTable.Reposition();
		}
		
		// The count and the food line update only when the resource changes. A repeated call with
		// the same resource leaves them as they are.
		if (details != old)
		{
			SetBuildingsCount(details);
			if (currentDetails == ResourcesOSDScript.ResourceDetails.Food)
			{
				consumptingBuildingsCount.text = string.Format(Language.Get("%%DESCR_FOOD_LEFT"), townGameServer.townData.food_delta);
				consumptingBuildingsCount.gameObject.SetActive(true);
			}
			else
			{
				consumptingBuildingsCount.gameObject.SetActive(false);
			}
		}
	}
	
	private void PopulateBuildingsDialogConsuming()
	{
		// Only food has a consuming list. For any other resource the table is left untouched.
		if (currentDetails == ResourcesOSDScript.ResourceDetails.Food)
		{
			//find all food comsuming buildings
			for (int i=1; i<26; i++)
			{
				ArrayList buildingsWithFood = townGameServer.FindBuildings(i);
				foreach(BuildingBehavior building in buildingsWithFood)
				{
					ResourceOverviewScript row = NGUITools.AddChild(buildingDetailTable.gameObject, buildingRowPrefab).GetComponent<ResourceOverviewScript>();
							
					// Both buttons carry the building's block id, which ShowPressed and
					// UpgradeOrInstaPressed receive.
					row.upgradeBtnClick.buttonId = building.blockIdNumber;
					row.showBtnClick.buttonId = building.blockIdNumber;
					row.showBtnClick.buttonLabel.text = Language.Get ("%%BTN_SHOW_DETAILS");
					
					//calculate how much food it needs
					int foodNeeded = 0;
					for (int j=1; j<=building.BuildingLevel();j++)
					{
						foodNeeded +=(int) townGameServer.GetBuildingCosts((ushort)building.BuildingType(), (ushort)j).cost_food;
					}
					row.description.text = string.Format( Language.Get("%%DETAILS_CONSUMPTION_AMOUNT"),
					                                      definitions.BuildingName(building.BuildingType()),
					                                      building.BuildingLevel(),
					                                      foodNeeded
					                                     );
					// The show button's label gets the same consumption text, replacing the text
					// set a few lines above.
					row.showBtnClick.buttonLabel.text = string.Format( Language.Get("%%DETAILS_CONSUMPTION_AMOUNT"),
					                                      definitions.BuildingName(building.BuildingType()),
					                                      building.BuildingLevel(),
					                                      foodNeeded
					                                     );
					
					// A built building with status 0 gets the upgrade action, and any other status
					// gets the instant action. A level 0 building gets the construction text and
					// the instant action.
					if (building.BuildingLevel() > 0)
					{
						if (building.Status() == 0)
						{
				        	// Looks up the cost of the next level, BuildingLevel() + 1.
				        	ConstructionCosts.BuildingCost cost = townGameServer.GetBuildingCosts((ushort) building.BuildingType(), (ushort)(building.BuildingLevel()+1));
							row.upgradeBtnClick.buttonLabel.text = Language.Get ("%%BUTTON_UPGRADE");
							row.upgradeBtnClick.buttonIdStr = "upgrade";
							
							if (cost != null)
							{
								if (townGameServer.IsEnoughResources(cost))
								{
									row.upgradeBtnClick.gameObject.SetActive(false);
								}
								else 
								{
									row.upgradeBtnClick.gameObject.SetActive(false);
								}
							}
							else
							{
								row.upgradeBtnClick.gameObject.SetActive(false);
							}
								
						}
						else 
						{
							row.upgradeBtnClick.buttonLabel.text = Language.Get ("%%BTN_INSTANT");
							row.upgradeBtnClick.buttonIdStr = "instabuild";
							
							row.upgradeBtnClick.gameObject.SetActive(false);
						}

						row.upgradeBtnClick.buttonClickedActionEvent += UpgradeOrInstaPressed;
					}
					else 
					{
						// This replaces the consumption description set above.
						row.description.text = Language.Get("%%NAME_CONSTRUCTING");
						row.upgradeBtnClick.buttonIdStr = "instabuild";
						row.upgradeBtnClick.buttonClickedActionEvent += UpgradeOrInstaPressed;
						row.upgradeBtnClick.buttonLabel.text = Language.Get ("%%BTN_INSTANT");
						row.upgradeBtnClick.gameObject.SetActive(false);
					}
					row.showBtnClick.buttonClickedEvent += ShowPressed;
				}
    		}
		}
	}
	
	/// <summary>
	/// Switches on currentDetails, which SetDetailsTarget has already set to details. It maps iron
	/// to type 12, lumber to 11, stone to 13 and food to 10. Any other resource leaves the list
	/// empty.
	/// </summary>
	private void SetBuildingsCount(ResourcesOSDScript.ResourceDetails details)
	{
		ArrayList buildings = new ArrayList();
		
		switch (currentDetails)
		{
			case ResourcesOSDScript.ResourceDetails.Iron:
				buildings = townGameServer.FindBuildings(12);
				break;
			case ResourcesOSDScript.ResourceDetails.Lumber:
				buildings = townGameServer.FindBuildings(11);
				break;
			case ResourcesOSDScript.ResourceDetails.Stone:
				buildings = townGameServer.FindBuildings(13);
				break;
			case ResourcesOSDScript.ResourceDetails.Food:
				buildings = townGameServer.FindBuildings(10);
				break;
		}
	}
	
	/// <summary>
	/// Destroy takes effect only at the end of the frame, so children are also detached and the
	/// table's child list is cleared. That way a Reposition call made right after sees an empty
	/// table.
	/// </summary>
	private void ClearDialogs()
	{
		if (buildingDetailTable != null)
		{
			//cleanup
			foreach (Transform child in buildingDetailTable.children)
			{
				Destroy (child.gameObject);
			}
			buildingDetailTable.transform.DetachChildren();
			buildingDetailTable.children.Clear();
		}
		
		if (benefitDetailTable != null)
		{
			//cleanup
			foreach (Transform child in benefitDetailTable.children)
			{
				Destroy (child.gameObject);
			}
			benefitDetailTable.transform.DetachChildren();
			benefitDetailTable.children.Clear();
		}
	}
	
	/// <summary>
	/// Only logs the id and the action string, which is "upgrade" or "instabuild" as set on the
	/// row.
	/// </summary>
	private void UpgradeOrInstaPressed(int id, string action)
	{
		LogError ("Action receiveid, id: "+id+", action: " +action);
	}
	
	/// <summary>
	/// The zoom happens only when something is subscribed to hideEvent, and only after that event
	/// has been raised.
	/// </summary>
	private void ShowPressed(int id)
	{
		LogError ("Show pressed, id: "+id);
		if (hideEvent != null)
		{
			hideEvent();
			gameEngine.ZoomToBlock(id);
		}
	}
}
