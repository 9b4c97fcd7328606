/*
 * Shows a popup of the player's idle heroes as buttons and passes the chosen hero id to
 * subscribers of armySelectedEvent. Start builds the buttons from HeroEngine's hero list and wires
 * each one to ButtonClicked. ButtonClicked closes the popup before raising the event, and
 * DestroySelf hides the object and hands it to the UI manager for removal.
 */
using UnityEngine;

public class ArmyListSelectorOSD : Popup {
	
	public delegate void ArmySelected(int id);                   //	Delegate for mainlefthand scroller
	public event ArmySelected armySelectedEvent;
	
	public GameObject armyButtonPrefab;
	public UILabel myLabel;
	public UILabel myLabelArmy;
	public GameObject myButtonGrid;
	
    private HeroEngine heroEngine;
	private UITable myGrid;
	
	void Start () {
		GuiCoreInit();
		GuiWorldViewInit();
		myGrid = myButtonGrid.GetComponent<UITable>();
		GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%TITLE_SELECT_ARMY"));
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		
		var h = heroEngine.HeroList();
		
		// Each idle hero gets a button carrying its hero id; the no-idle-armies label shows when
		// none is idle.
		int cntAvailSelect =0;
		
        if (h.Count > 0)
        {
			foreach (HeroDetails hd in h)
			{
				if (hd.IsHeroIdle())
				{
					ButtonInitScript button = NGUITools.AddChild(myButtonGrid, armyButtonPrefab).GetComponent<ButtonInitScript>();
					button.buttonId = hd.heroData.heroId;
					button.buttonLabel.text = hd.heroName;
					button.buttonClickedEvent += ButtonClicked;
					cntAvailSelect++;
				}
			}
			// Lays out the buttons added above; it runs even when none were added.
			myGrid.Reposition();
			if (cntAvailSelect < 1)
			{
				myLabelArmy.text = Language.Get("%%TITLE_NO_IDLE_ARMIES");
				myLabelArmy.enabled = true;
			}
			else
			{
				myLabelArmy.enabled = false;
			}
        }
        else
        {
			Log("ArmyListSelectorOSD::Start - No armies found, destroying dialog");
			// With an empty hero list the popup removes itself at once, so the grid and label are
			// never filled.
			DestroySelf();
        }
		
	}
	
	void ButtonClicked (int id)
	{
		Log("ArmyListSelectorOSD::ButtonClicked - " + id);
		// The popup leaves the UI manager's list before the event fires, so any dialog a listener
		// opens is stacked without this one.
		DestroySelf();
		if (armySelectedEvent != null)
		{
			armySelectedEvent(id);
		}
	}
	
	void DestroySelf ()
	{
		Log("ArmyListSelectorOSD::DestroySelf - ");
		visibility = false;
		thisObject.SetActive(visibility);
		
		uiManager.RemoveGuiObject(gameObject);
	}
}
