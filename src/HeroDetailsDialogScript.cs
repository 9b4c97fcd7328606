/*
 * Detail dialog for one hero, showing stats, status, actions, a recruit slider and a 3D model.
 * InitializeDialog fills every part from a HeroDetails and is called again whenever the hero
 * engine or the hero itself reports an update. Start subscribes to the hero's own update event
 * only if InitializeDialog has already set the hero, so InitializeDialog is expected to run before
 * Start. While the hero has time left to its destination, the status text is re-read once per
 * second.
 */
using UnityEngine;

public class HeroDetailsDialogScript : Popup
{
	public UILabel heroNameLabel;
	public UILabel heroDescriptionLabel;
	public UILabel dialogHeader;
	public UILabel healthLabel;

	public UILabel xpLabel;

	public UILabel speedlabel;

	public UILabel moraleLabel;

	public UILabel opLabel;

	public UILabel dpLabel;

	public UILabel soldiersLabel;

	public UILabel injuredLabel;

	public ButtonInitScript closeCollider;

	/// <summary>
	/// Set by InitializeDialog and shared with the actions, details and slider child scripts.
	/// </summary>
	private HeroDetails myDetails;

	public HeroDetailsActions actionsScript;
	public HeroDetailsList detailsScript;
	public UnitRecruitSlider recruitSlider;
	public HeroDetailsDialogHeroMod heroModel;
	private HeroEngine heroEngine;

	// Use this for initialization
	void Start ()
    {
		if(heroNameLabel == null)
		{
			LogError("HeroDetailsDialogScript::Start - heroNameLabel is NULL!");
		}

		if(heroDescriptionLabel == null)
		{
			LogError("HeroDetailsDialogScript::Start - heroDescriptionLabel is NULL!");
		}

		GuiCoreInit();
		GuiTownViewInit();
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		heroEngine.heroInfoUpdated += RefreshHeroInfo;

		if(closeCollider != null)
		{
			// The close collider is scaled to the screen's pixel size, and a click on it closes
			// the dialog.
			closeCollider.collider.transform.localScale = new Vector3(Screen.width, Screen.height, -1);
			closeCollider.buttonClickedEvent += CloseColliderClick;
		}	

		if(myDetails != null)
		{
			myDetails.heroUpdateEvent += RefreshHeroInfo;
			// A class id of 0 means no model is created.
			if(myDetails.heroData.classId > 0)
			{
				InitHeroPrefab();
			}
		}
    }

	void OnDestroy()
	{
		heroEngine.heroInfoUpdated -= RefreshHeroInfo;
		if(myDetails != null)
		{
			myDetails.heroUpdateEvent -= RefreshHeroInfo;
		}
	}

	private void InitHeroPrefab()
	{
		// The model is only built once. Later refreshes skip it after heroInstantiated is set.
		if(!heroModel.heroInstantiated && myDetails.heroData.classId > 0)
		{
			HeroModels heroModelHandler = townGameServer.GetComponent<HeroModels>();
			heroModel.heroPrefab = heroModelHandler.GetHeroModelForDialog(myDetails.heroData.classId);
			heroModel.InitializeHero();
		}
	}

	private void RefreshHeroInfo()
	{
		InitializeDialog(myDetails);
		InitHeroPrefab();
	}

	public void InitializeDialog(HeroDetails hero)
	{
		myDetails = hero;
		actionsScript.heroDetails = myDetails;

		LocalizeComponents(hero.heroName, hero.heroData.level.ToString());
		heroDescriptionLabel.text = myDetails.HeroStatusString(true);
		actionsScript.Refresh();
		detailsScript.FillDetails(myDetails, myDetails.heroLootMax);
		recruitSlider.InitSlider(myDetails);

		// Starts the once-per-second status polling.
		Invoke ("RefreshStatus", 1);
	}

	private void RefreshStatus()
	{
		heroDescriptionLabel.text = myDetails.HeroStatusString(true);
		// Polling stops as soon as time to destination is no longer positive.
		if(myDetails.time_to_destination > 0)
		{
			Invoke ("RefreshStatus", 1);
		}
	}
	
	private void CloseColliderClick(int btn)
	{
		CloseDialog();
	}

	private void CloseDialog()
	{
		Log("NewBuildingDialogScript::CloseDialog");
		visibility = false;
		thisObject.SetActive(visibility);

		townUIManager.RemoveGuiObject();
	}

	private void LocalizeComponents(string name, string level)
	{
		// The title reads as the hero name followed by the localized level word and the number in
		// parentheses.
		GetComponent<DialogCore>().SetDialogTitle(name + " (" + Language.Get("%%NAME_LEVEL") + " " + level + ")");
		healthLabel.text = Language.Get("%%PREFIX_HITPOINTS");
		xpLabel.text = Language.Get("%%PREFIX_EXPERIENCE");
		speedlabel.text = Language.Get("%%NAME_SPEED");
		// moraleLabel is given the loot capacity text.
		moraleLabel.text = Language.Get("%%TITLE_LOOT_CAPACITY");
		opLabel.text = Language.Get("%%NAME_OFFENSEPOWER");
		dpLabel.text = Language.Get("%%NAME_DEFENSEPOWER");
		soldiersLabel.text = Language.Get("%%NAME_SOLDIERS");
		injuredLabel.text = Language.Get("%%NAME_INJURED");
	}
}
