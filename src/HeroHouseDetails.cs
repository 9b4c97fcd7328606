/*
 * Runs a hero house, which holds at most one hero. SetOccupied stores the hero's id and details;
 * from then on the dialog requests that hero's data from the server and adds a row whose button
 * opens the hero detail dialog. A heroId of -1 marks the house as empty.
 */
using UnityEngine;

public class HeroHouseDetails : BuildingDetails
{
	private const ushort heroDetailsDialogId = 10;

	public GameObject heroDetailsDialog;
	public GameObject heroDetailsButtonPrefab;
	public GameObject heroDetailsElementPrefab;

	private GameObject heroDetailsInstance;
	private HeroDetails heroDetails;
	/// <summary>
	/// -1 means empty; IsOccupied treats any value of 0 or above as occupied.
	/// </summary>
	public int heroId = -1;

	private void Awake()
	{
		this.Init();
		this.neededBuildings = new NeededBuilding[0];
		this.productions = new HeroHouseProducts();
		this.productions.Init();
	}
	
	public override bool CanDowngrade ()
	{
		bool value = base.CanDowngrade();
		return value;
	}

	public override bool LaunchDialog()
	{
		Log("HeroHouseDetails::LaunchDialog");
		base.LaunchDialog();

		if(this.heroId > -1)
		{
			// The id is cast to byte for the server request.
			GameEngine.Instance().Server().HeroDataGet((byte)this.heroId);
			Log("HeroHouseDetails::LaunchDialog - Hero house is occupied");
			this.heroDetailsInstance = baseDialogScript.AddCustomElement(this.heroDetailsElementPrefab);
			this.heroDetailsInstance.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += this.LaunchHeroDialog;
			this.heroDetailsInstance.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = Language.Get("%%BTN_SHOW_DETAILS");
			
			HeroDetailsElement details = this.heroDetailsInstance.GetComponent<HeroDetailsElement>();
			// The row shows the details stored by SetOccupied, not data from this request.
			details.myDetails = this.heroDetails;
		}
		else
		{
			Log("HeroHouseDetails::LaunchDialog - Hero house is empty");
		}
		return true;
	}

	private void LaunchHeroDialog(int btn_id)
	{
		Log("HeroHouseDetails::LaunchHeroDialog");
		// Relies on heroDetails having been set by SetOccupied.
		GameObject tmp = townServer.GetComponent<TownUIManager>().AddDialog( this.heroDetailsDialog, false );
		tmp.GetComponent<HeroDetailsDialogScript>().InitializeDialog(this.heroDetails);
		HeroDetailsList heroList = tmp.GetComponentInChildren<HeroDetailsList>();
		heroList.FillDetails(this.heroDetails, this.heroDetails.heroLootMax);
	}
	
	private GameObject LaunchCustomDialog(int dialogId)
	{
		Log("HeroHouseDetails::LaunchCustomDialog - dialogId is "+dialogId);
		GameObject tmp = null;
		switch(dialogId)
		{
		case HeroHouseDetails.heroDetailsDialogId:
			tmp = NGUITools.AddChild(this.baseDialogInstance, this.heroDetailsDialog);
			HeroDetailsDialogScript myScript = tmp.GetComponent<HeroDetailsDialogScript>();
			myScript.heroNameLabel.text = this.heroDetails.heroName;
			break;
		}
		return tmp;
	}

	public void SetOccupied(HeroDetails hero, bool newRecruit)
	{
		this.heroId = hero.heroData.heroId;
		this.heroDetails = hero;
		// A new recruit's detail dialog opens right away; otherwise it waits for the button.
		if(newRecruit)
		{
			LaunchHeroDialog(0);
		}
	}

	public bool IsOccupied()
	{
		return this.heroId >= 0;
	}

}
