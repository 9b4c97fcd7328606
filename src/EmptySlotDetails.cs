/*
 * Handles an empty building slot in three steps. It opens the new-building picker for this block,
 * then a details dialog for the picked building type at level 1, and finally, on the build button,
 * closes both dialogs and asks the town server to place the building. The picker script reference
 * kept from the first step is needed to close it in the last.
 */
using UnityEngine;

public class EmptySlotDetails : BuildingDetails
{
	private NewBuildingDialogScript mainDialogScript;
	public GameObject buildingDetailsDialog;

	private void Awake()
	{
		this.Init();
		this.neededBuildings = new NeededBuilding[0];
		this.productions = new AvailableBuildingsList();
        this.productions.Init();
	}

	public override bool LaunchDialog()
	{
		Log("EmptySlotDetails::LaunchDialog");
		GameObject tmp = townServer.GetComponent<TownUIManager>().LaunchNewBuildingDialog((ushort)this.blockId);
		this.mainDialogScript = tmp.GetComponent<NewBuildingDialogScript>();
		this.mainDialogScript.buildBtnPressed += this.BuildingSelected;
		return true;
	}

	private void BuildingSelected(int selectedType)
	{
		Log("EmptySlotDetails::BuildingSelected - building type: "+selectedType);
		GameObject tmp = townServer.GetComponent<TownUIManager>().AddDialog(buildingDetailsDialog, false);
		NewBuildingDetailsDialog logic = tmp.GetComponent<NewBuildingDetailsDialog>();
		
		// Details come from the AvailableBuildingsList created in Awake, and the benefits from the
		// level-1 productions for the picked type.
		logic.SetDialogDetails(((AvailableBuildingsList)this.productions).GetBuildingDetails(selectedType));
		BuildingProductionBase production = townServer.GetBuildingProductions(selectedType, 1);		
		logic.SetDialogBenefitsDetails(production);

		ButtonInitScript currentBtn = logic.upgrButton;
		if(currentBtn != null)
		{
			currentBtn.buttonLabel.text = Language.Get("%%BTN_BUILD");
			// The button carries the building type as its id, so BuildButtonPressed receives it as
			// selectedType.
			currentBtn.buttonId = selectedType;
			currentBtn.buttonClickedEvent += this.BuildButtonPressed;
		}
		else
		{
			LogError("EmptySlotDetails::BuildingSelected - build button null, this should not happen");
		}
	}

	private void BuildButtonPressed(int selectedType)
	{
		Log("EmptySlotDetails::BuildingSelected - building type: "+selectedType);
		townServer.GetComponent<TownUIManager>().RemoveGuiObject(); //new dialog
		this.mainDialogScript.CloseDialog(); //main dialog
		// The last argument tells NewBuildingAt whether the build queue already holds entries.
		townServer.NewBuildingAt((ushort)this.blockId, (ushort)selectedType, (townServer.Queue().BuildingQueue().Count>0));
	}
}
