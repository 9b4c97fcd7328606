/*
 * Dialog that hosts the army summary and a grid of actions. While a grid is shown here, its
 * GridPanelDynamicExtender uses this dialog's background, and the grid's previous background is
 * remembered so it can be restored. SetGrid swaps in a grid moved from elsewhere, handing the
 * background back to the old grid first. Closing removes the dialog and refreshes local missions.
 */
using UnityEngine;

public class GarrisonDialogScript : Popup
{
	public GameObject armySummaryElement;
	public GameObject actionsSummaryElement;
	public GameObject actionGrid;
	public GameObject background;
	public GameObject actionSummaryDialog;

	/// <summary>
	/// Background the current grid used before it was pointed at this dialog. OnDestroy and SetGrid
	/// put it back.
	/// </summary>
	private Transform actiongridOriginalBackground;

	// Use this for initialization
	void Awake() 
	{
		GuiCoreInit();
		GuiTownViewInit();
	}
	
	// Use this for initialization
	void Start () 
	{
		if(actionGrid != null)
		{
			// The previous background is only saved when the grid does not already point here, so
			// the saved value never becomes this dialog's own background.
			if(actionGrid.GetComponent<GridPanelDynamicExtender>().background != background.transform)
			{
				actiongridOriginalBackground = actionGrid.GetComponent<GridPanelDynamicExtender>().background;
				actionGrid.GetComponent<GridPanelDynamicExtender>().background = background.transform;
			}
		}
	}

	void OnDestroy()
	{
		if(actionGrid != null)
		{
			actionGrid.GetComponent<GridPanelDynamicExtender>().background = actiongridOriginalBackground;
		}
	}

	public void ShowSummaryDialog()
	{
		// Hides the action grid so the army summary is the only content shown.
		actionGrid.SetActive(false);
		armySummaryElement.SetActive(true);
	}

	public void ShowActionsDialog()
	{
		uiManager.AddDialog(actionSummaryDialog);
	}

	public void SetGrid(GameObject movedGrid)
	{
		if(movedGrid != null)
		{
			// The old grid is handed back its saved background only if it still points at this
			// dialog and is a different grid from the incoming one.
			if(actionGrid != null && actionGrid != movedGrid && actionGrid.GetComponent<GridPanelDynamicExtender>().background == background.transform)
			{
				actionGrid.GetComponent<GridPanelDynamicExtender>().background = actiongridOriginalBackground;
			}

			actionGrid = movedGrid;
			// Reparents the incoming grid under this dialog and shows it before taking over its
			// background.
			actionGrid.transform.parent = this.transform;
			actionGrid.SetActive(true);

			if(actionGrid != null && actionGrid.GetComponent<GridPanelDynamicExtender>().background != background.transform)
			{
				actiongridOriginalBackground = actionGrid.GetComponent<GridPanelDynamicExtender>().background;
				actionGrid.GetComponent<GridPanelDynamicExtender>().background = background.transform;
			}
		}
	}

	public void CloseGarrisonDialog()
	{
		if(townUIManager != null)
		{
			HighightSelected(-1);
			townUIManager.RemoveCurrentDialog();
			// Local missions are refreshed only when the dialog was actually removed.
			gameEngine.MissionEngine().RefreshLocalMissions();
		}
		else
		{
			LogError("GarrisonDialogScript::CloseGarrisonDialog - townUIManager was null");
		}
	}

	public void HighightSelected(int index)
	{
	}
}
