/*
 * A barracks popup that takes a grid of hero and unit cards from elsewhere and reparents it under
 * itself. Every method looks at the cards as the children of the grid's first child, so a grid
 * that has no child cannot be used here. Hero updates rewrite the name and status icons on
 * matching cards. An accepted confirmation renumbers all cards by position and closes the dialog.
 * Closing first lowers every card via HighightSelected(-1).
 */
using UnityEngine;
using System.Collections;

public class ClassBarrackDialogScript : Popup
{
	public GameObject heroInfoElement;
	public GameObject unitInfoElement;
	public GameObject actionGrid;

	void Awake()
	{
		GuiCoreInit();
		GuiTownViewInit();
		// The popup must be initialised before uiManager and gameEngine are used here.
		uiManager.confimationDialogAcceptedEvent += RearrangeGrid;
		gameEngine.GetComponent<HeroEngine>().heroInfoUpdated += HeroUpdated;
	}

	void OnDestroy()
	{
		uiManager.confimationDialogAcceptedEvent -= RearrangeGrid;
	}

	/// <summary>
	/// A null grid is ignored and the current actionGrid is kept.
	/// </summary>
	public void SetGrid(GameObject movedGrid)
	{
		if(movedGrid != null)
		{
			actionGrid = movedGrid;
			actionGrid.transform.parent = transform;
			actionGrid.SetActive(true);
		}
	}

	void HeroUpdated()
	{
		LogError("ClassBarrackDialogScript::Hero Status updated");
		ArrayList heroList = gameEngine.GetComponent<HeroEngine>().HeroList();
		if(actionGrid != null)
		{
			foreach(HeroDetails heroDetails in heroList)
			{
				int childCount = actionGrid.transform.GetChild(0).transform.childCount;
				for(int i=0; i<childCount; i++)
				{
					Transform child = actionGrid.transform.GetChild(0).transform.GetChild(i);
					HeroCardScript hCard = child.GetComponent<HeroCardScript>();
					// A card matches when its button id equals the hero's id; status 1 shows the
					// coma icon and status 2 the awaking icon, and any other status hides both.
					if(hCard != null && hCard.button.buttonId == heroDetails.heroData.heroId)
					{
						hCard.name.text = heroDetails.heroName;
						(hCard.iconInComa).gameObject.SetActive((heroDetails.status == 1));
						(hCard.iconAwaking).gameObject.SetActive((heroDetails.status == 2));
					}
				}
			}
		}
	}

	public void RearrangeGrid()
	{
		Log("ClassBarracksDialog::RearrangeGrid");

		int childCount = actionGrid.transform.GetChild(0).transform.childCount;
		Log("ClassBarracksDialog::RearrangeGrid - Child count is "+childCount);

		// Each card's id becomes its sibling index, so the card at index 2 gets buttonIdStr "2" if
		// it is a hero card or buttonId 2 if it is a unit card.
		for(int i=0; i<childCount; i++)
		{
			Transform child = actionGrid.transform.GetChild(0).transform.GetChild(i);
			HeroCardScript hCard = child.GetComponent<HeroCardScript>();
			if(hCard != null)
			{
				Log ("ClassBarracksDialog::RearrangeGrid - Changed hero index at "+i);
				hCard.button.buttonIdStr = ""+i;
			}
			else
			{
				Log ("ClassBarracksDialog::RearrangeGrid - Changed unit card index at "+i);
				UnitCardScript unitCard = child.GetComponent<UnitCardScript>();
				if(unitCard != null)
				{
					unitCard.button.buttonId = i;
				}
			}
		}
		CloseClassBarrackDialog();
	}

	public override void CloseDialog()
	{
		LogError("ClassBarrackDialogScript::CloseDialog");
		CloseClassBarrackDialog();
	}

	public void CloseClassBarrackDialog()
	{
		LogError("ClassBarrackDialogScript::CloseClassBarrackDialog");
		HighightSelected(-1);
		townUIManager.RemoveCurrentDialog();
	}

	/// <summary>
	/// The card at the given index slides up to local (0, 20, 0) over half a second, and all other
	/// cards slide back to zero; an index of -1 matches no card, so every card returns to rest.
	/// </summary>
	public void HighightSelected(int index)
	{
		LogError ("ClassBarrackDialogScript::HighightSelected - index: "+index);
		int childCount = actionGrid.transform.GetChild(0).transform.childCount;
		for(int i=0; i<childCount; i++)
		{
			Transform child = actionGrid.transform.GetChild(0).transform.GetChild(i);
			HeroCardScript hCard = child.GetComponent<HeroCardScript>();
			GameObject itemContainer = null;
			if(hCard != null)
			{
				itemContainer = hCard.containerItem;
			}
			else
			{
				UnitCardScript unitCard = child.GetComponent<UnitCardScript>();
				if(unitCard != null)
				{
					itemContainer = unitCard.containerItem;
				}
			}
			
			if(itemContainer != null)
			{
				if(index == i)
				{
					iTween.MoveTo(itemContainer, iTween.Hash("position", new Vector3(0f, 20f, 0f), "time", 0.5f, "islocal", true));
				}
				else
				{
					iTween.MoveTo(itemContainer, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true));
				}
			}
		}
	}
}
