/*
 * A building card that shows a building's name, description, requirement and costs, and reports
 * whether it can be built. Start turns the card's labels on and then hides the requirement label
 * again. Callers set the five isEnough/isRequirementsMet flags and then call CheckLabelColors and
 * CanBuild; both read only those flags.
 */
using UnityEngine;

public class BuildingCardScript : GameBaseObject
{
	public UILabel buildingNameLabel;
	public UILabel descrLabel;
	public UILabel requirementLabel;
	public UILabel costLumber;
	public UILabel costStone;
	public UILabel costIron;
	public UILabel costUpkeep;
	public UILabel costTime;
	public GameObject containerObject;

	public int buildingType;
	public UISlicedSprite buildingIcon;
	
	public ushort neededBuildingType;
	public ushort neededBuildingLevel;
	public ConstructionCosts.BuildingCost buildingCost;
	
	private bool objectsActivated;
	
	/// <summary>
	/// Every flag starts true, so a card counts as buildable until a caller clears at least one
	/// flag.
	/// </summary>
	public bool isEnoughLumber = true;
	public bool isEnoughStone = true;
	public bool isEnoughIron = true;
	public bool isEnoughUpkeep = true;
	public bool isRequirementsMet = true;
	

	// Use this for initialization
	void Start ()
	{
		objectsActivated = true;

		buildingNameLabel.gameObject.SetActive(true);
		descrLabel.gameObject.SetActive(true);
		requirementLabel.gameObject.SetActive(true);
		costIron.gameObject.SetActive(true);
		costLumber.gameObject.SetActive(true);
		costStone.gameObject.SetActive(true);
		costUpkeep.gameObject.SetActive(true);

		// The requirement label is switched on with the others above and then switched off, so it
		// is inactive once Start ends.
		requirementLabel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only ever sets the error color. A flag that later turns true again does not restore its
	/// label's color here.
	/// </summary>
	public void CheckLabelColors()
	{
		if(!isEnoughIron)
		{
			costIron.color = UIFontStyle.ErrorFontColor();
		}
		if(!isEnoughLumber)
		{
			costLumber.color = UIFontStyle.ErrorFontColor();
		}
		if(!isEnoughStone)
		{
			costStone.color = UIFontStyle.ErrorFontColor();
		}
		if(!isEnoughUpkeep)
		{
			costUpkeep.color = UIFontStyle.ErrorFontColor();
		}
		if(!isRequirementsMet)
		{
			buildingNameLabel.color = UIFontStyle.ErrorFontColor();
		}
	}
	
	/// <summary>
	/// True only when all five flags are true.
	/// </summary>
	public bool CanBuild()
	{
		return isEnoughIron && isEnoughLumber && isEnoughStone && isEnoughUpkeep && isRequirementsMet;
	}	
}
