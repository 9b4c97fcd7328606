/*
 * Runs the forge building in the town. It shows the spikes model only above level 1, opens a
 * custom forge dialog for the town at the player's current coordinates, and destroys that dialog
 * if the building object is destroyed. A level-1 wasteland falls back to the base building dialog.
 */
using UnityEngine;

public class ForgeDetails : BuildingDetails
{

	public GameObject forgeSpikes;
	
	public GameObject forgeDialog;
	private GameObject forgeDialogInstace;

	private void Awake()
	{
		this.Init();		
		this.neededBuildings = new NeededBuilding[0];
		this.productions = new ForgeProducts();
		this.productions.Init();
		
		this.buildingType = (int)BuildingType.Forge;
	}

	public override void BuildingLevelChanged(int level)
	{
		LogError("ForgeDetails::BuildingLevelChanged - level: "+level);
		// Level 1 or below hides the spikes; for example, level 2 shows them.
		if(level <= 1)
		{
			this.forgeSpikes.SetActive(false);
		}
		else
		{
			this.forgeSpikes.SetActive(true);
		}
	}

	void OnDestroy()
	{
		if(this.forgeDialogInstace != null)
		{
			// The dialog instance would otherwise outlive the building that launched it.
			Destroy(this.forgeDialogInstace);
		}
	}

	public override bool LaunchDialog()
	{
		// The custom dialog opens unless the forge is both at level 1 or below and in wasteland
		// status.
		if(this.buildingLevel > 1 || this.buildingStatus != (int)BuildingData.Status.WASTELAND)
		{
			//launch new dialog with custom layout and logic
			this.forgeDialogInstace = townServer.GetComponent<TownUIManager>().LaunchBuildingDialog(this.forgeDialog, false);
			
			//sets dialog selected button listeners
			ForgeBaseDialogScript forgeDialogScript = this.forgeDialogInstace.GetComponent<ForgeBaseDialogScript>();
			forgeDialogScript.exitPressed += ExitPressed;
			forgeDialogScript.SetDialogDetails(gameEngine.Campaings().CampaignTownByCoordinates(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY()));
			return true;
		}

		return base.LaunchDialog();
	}

	private void ExitPressed()
	{
		townServer.GetComponent<TownUIManager>().RemoveGuiObject();
	}
}
