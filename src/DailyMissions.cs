/*
 * Drives the shared-mission panel. It lists the missions from the mission engine as rows, lets the
 * player pick one, builds a hero list for that mission and sends the selected heroes to it.
 * OnEnable wires the events once, and MissionElement calls Init to build the hero list and then
 * the table. A mission refresh rebuilds the rows and reselects the row whose path is stored in
 * currentSelected, which rebuilds the hero list again. Every hero toggle or list rebuild reruns
 * CalculateArrivalTime, which updates the travel time and the send button. The detail pane, the
 * current mission and the claim button all come from the shared SharedMissionContent component.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngineLib;
using UnityEngine;

public class DailyMissions : Popup
{
	public GameObject listItemPrefab;
	public GameObject contentGameObject;

	public GameObject timeToTravelElement;
	
	public UITable myTable;

	public UILabel heroListHeader;

	public GameObject heroListItem;
	public GameObject selectAllHeroesPrefab;
	public UITable heroList;
	
	public UILabel errorLabel;

	public UILabel attackValueLabel;
	public UILabel speedValueLabel;
	public UILabel timeToDestValueLabel;
	
	public ButtonInitScript sendHeroesBtn;
	public ButtonInitScript claimButton;
	public ButtonInitScript acceptBtn;

	MissionEngine missionEngine;
	HeroEngine heroEngine;
	SharedMissionContent contentScript;

	/// <summary>
	/// Path of the selected mission row. 0 means no stored choice, so the first row gets selected.
	/// </summary>
	int currentSelected = 0;

	GameObject troopMoveList;
	/// <summary>
	/// Holds a HeroListItem for every hero in the current list, idle or not. Selection state lives
	/// on each item.
	/// </summary>
	ArrayList availableHeroes = new ArrayList();
	
	/// <summary>
	/// Mission rows in creation order, index-aligned with SharedMissions() as of the last table
	/// build.
	/// </summary>
	List<SharedMissionItem> currentMissionItems = new List<SharedMissionItem>();


	//--------------------------------------------------------------------------
	void Awake()
	{
		LogError("DailyMissions - Awake");
	}
 
 	void OnEnable()
 	{
		// The null check makes the setup below run only on the first enable; later enables only
		// reposition the table. Each handler is removed before it is added, so it is never
		// attached twice.
		if (missionEngine == null)
		{		
			GuiCoreInit();
			if (gUIStateManager.state == ViewStates.viewStates.worldView)
			{
				GuiWorldViewInit();
			}
			else
			{
				GuiTownViewInit();
			}
			contentScript = contentGameObject.GetComponent<SharedMissionContent>();
			missionEngine = gameEngine.MissionEngine();
			
			missionEngine.missionRefreshed -= PopulateMissionTable;
			missionEngine.missionRefreshed += PopulateMissionTable;
			
			gameEngine.gameTime.OneSecChanged -= CalculateTimeOfExpiration;
			gameEngine.gameTime.OneSecChanged += CalculateTimeOfExpiration;
			
			gameEngine.townStateChangedEvent -= HandleGameEnginetownStateChangedEvent;
			gameEngine.townStateChangedEvent += HandleGameEnginetownStateChangedEvent;
			
			heroEngine = gameEngine.GetComponent<HeroEngine>();
			heroEngine.heroListUpdateEvent -= InitHeroList;
			heroEngine.heroListUpdateEvent += InitHeroList;
			
			sendHeroesBtn.buttonLabel.text = Language.Get("%%BTN_SEND_SHORT");
			claimButton.buttonLabel.text = Language.Get("%%MISSION_CLAIM_BUTTON");
			acceptBtn.buttonLabel.text = Language.Get("%%BTN_ACCEPT_INVITATION");

		}
		
		if (myTable != null)
		{
			myTable.Reposition();
		}
 	}
	
	public void Init()
	{
		LogError("DailyMissions - Init");
		
		// The hero list is built before the table. PopulateMissionTable ends by reselecting a row,
		// which may rebuild the hero list again for that mission.
		InitHeroList();
		
	
		PopulateMissionTable();
	}

	void OnDestroy()
	{
		if (gameEngine != null)
		{
			gameEngine.gameTime.OneSecChanged -= CalculateTimeOfExpiration;
			gameEngine.gameTime.OneSecChanged -= RefreshArmyDetails;
			gameEngine.townStateChangedEvent -= HandleGameEnginetownStateChangedEvent;
		}
	
		if (missionEngine != null)
		{
			missionEngine.missionRefreshed -= PopulateMissionTable;
		}
		
		if (heroEngine != null)
		{
			heroEngine.heroListUpdateEvent -= InitHeroList;
		}
	}
	
	//--------------------------------------------------------------------------
	void InitHeroList()
	{
		// Destroy previously instantiated transforms
		int childrenCount = heroList.transform.childCount;
		// Destroy takes effect only at the end of the frame, so each old row is deactivated first
		// to disappear at once. The child count is read before the loop starts.
		for (int i = 0; i < childrenCount; i++)
		{
			GameObject go = heroList.transform.GetChild(i).gameObject;
			go.SetActive(false);
			Destroy(go);
		}

		availableHeroes.Clear();
		
		// Instantiate hero items
		foreach (HeroDetails hero in heroEngine.HeroList())
		{
			GameObject go = NGUITools.AddChild(heroList.gameObject, heroListItem);
			
			HeroListItem thisItem = go.GetComponent<HeroListItem>();
			
			thisItem.heroNameLabel.text = hero.heroName;
			thisItem.heroButton.buttonId = hero.heroData.heroId;

			thisItem.heroIcon.spriteName = defs.HeroUnitIconSmallName(hero.heroData.classId);
			
			// Only idle heroes get a click handler and full opacity, and only while the content
			// allows sending. The rest are drawn at half alpha with their button disabled.
			if (hero.IsHeroIdle() && contentScript.CanSendHeroes())
			{
				thisItem.heroButton.buttonClickedEvent += HeroPressed;
				thisItem.heroButton.GetComponent<UIButton>().isEnabled = true;
				thisItem.GetComponent<UIPanel>().alpha = 1.0f;
			}
			else
			{
				thisItem.GetComponent<UIPanel>().alpha = 0.5f;
				thisItem.heroButton.GetComponent<UIButton>().isEnabled = false;
			}
		    
			thisItem.heroLevelLabel.text = Language.Get("%%NAME_LEVEL")+" "+hero.heroData.level;
			
			thisItem.heroDetails = hero;			
			availableHeroes.Add(thisItem);
		}
		// The header switches on the count of all hero rows, idle or not.
		if(availableHeroes.Count>0)
			heroListHeader.text = Language.Get("%%TITLE_SELECT_HEROES");
	    else
			heroListHeader.text = Language.Get("%%TITLE_NO_IDLE_ARMIES");		

		contentScript.SetMissionDataToHeroList();
		
		heroList.Reposition();
		CalculateArrivalTime();
	}
	
	//--------------------------------------------------------------------------
	void HeroPressed(int heroId)
	{
		LogError("TroopSelector dialog - Hero pressed: " + heroId);
		
		// Toggles every row that carries this hero id, then recalculates. RefreshArmyDetails
		// itself calls CalculateArrivalTime, so the calculation runs twice.
		foreach (HeroListItem item in availableHeroes)
		{
			if (item.heroDetails.heroData.heroId == heroId)
			{
				item.SetSelected(!item.selected);
			}
		}
		
		RefreshArmyDetails();
		CalculateArrivalTime();
	}
	
	//----------------------------------------------------------------------------
	void RefreshArmyDetails()
	{
		CalculateArrivalTime();
	}
	
	//--------------------------------------------------------------------------
	public void HighlightSelected(int selected)
	{
		// 0 selects the first row, and only while this object is active; that row's path then
		// becomes currentSelected. Any other value is matched against each row's path. With no
		// match, nothing is selected and the hero list is left as it is. Example: selected 4 with
		// rows of paths 2 and 4 selects the second row.
		if (selected == 0)
		{
			if (currentMissionItems.Count > selected && gameObject.activeSelf)
			{
				SharedMissionItem mission = currentMissionItems[selected];
				mission.SelectItem();
				
				currentSelected = mission.myDetails.path;
				
				InitHeroList();
			}
		}
		else
		{
			for (int i = 0; i < currentMissionItems.Count; ++i)
			{
				SharedMissionItem mission = currentMissionItems[i];
				if (mission.myDetails.path == selected)
				{
					mission.SelectItem();
				
					currentSelected = selected;
					
					InitHeroList();
				
					break;
				}
			}
		}
	}
	

	//--------------------------------------------------------------------------
	void CalculateArrivalTime()
	{
		// 0xffff also serves as the "no hero selected" marker. Example: selected speeds 12 and 8
		// give 8, which is combined with the player's own coordinates and the mission's
		// coordinates to produce the label text. With no selection the value stays 0xffff, so the
		// travel time is hidden and the send button disabled. A selected hero whose speed is
		// itself 0xffff counts the same as no selection.
		ushort minimumSpeed = 0xffff;    // max value for travel time
		foreach(HeroListItem item in availableHeroes)
		{
			if (item.selected && (item.heroDetails.heroSpeed < minimumSpeed))
			{
				minimumSpeed = item.heroDetails.heroSpeed;
			}
		}
		
		if (minimumSpeed != 0xffff)
		{				
			timeToDestValueLabel.text = CommonUtils.TimeToDestination(minimumSpeed, new Vector2((float)gameEngine.CurrentOwnX(), (float)gameEngine.CurrentOwnY()), new Vector2((float)contentScript.currentMission.x, (float)contentScript.currentMission.y));
			timeToTravelElement.SetActive(true);
			sendHeroesBtn.GetComponent<UIButton>().isEnabled = true;
			sendHeroesBtn.buttonLabel.alpha = 1;
			
		}
		else
		{
			timeToTravelElement.SetActive(false);
			
			sendHeroesBtn.GetComponent<UIButton>().isEnabled = false;
			sendHeroesBtn.buttonLabel.alpha = 0.5f;
			timeToDestValueLabel.text = string.Empty;
		}

	}

	//--------------------------------------------------------------------------
	void CalculateArmyAttributes()
	{
		// Totals offencePower over the selected rows into a local uint.
		uint attackValue = 0;
		
		foreach(HeroListItem item in availableHeroes)
		{
			if (item.selected)
			{
				attackValue += item.heroDetails.heroData.offencePower;
			}
		}
	}

	//--------------------------------------------------------------------------
	void HandleGameEnginetownStateChangedEvent (EnumTownStateIds state)
	{
		// Any town state change rebuilds the hero list; the state value itself is not inspected.
		InitHeroList();
	}
	
	void CalculateTimeOfExpiration()
	{
		// Forwards the engine's once-per-second tick to the content pane.
		contentScript.CalculateTimeOfExpiration();
	}
	
	//--------------------------------------------------------------------------
	void PopulateMissionTable()
	{
		LogError("DailyMissions::PopulateMissionTable()");
		
		// Destroy previously instantiated transforms
		int childrenCount = myTable.transform.childCount;
		// Old rows are hidden and destroyed, then detached below. Because Destroy is deferred to
		// the end of the frame, detaching leaves no stale children for Reposition or the next
		// childCount.
		for (int i = 0; i < childrenCount; i++)
		{
			myTable.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(myTable.transform.GetChild(i).gameObject);
		}
		myTable.transform.DetachChildren();
		
		currentMissionItems.Clear();
		
		// Instantiate mission items
		for (int i = 0; i < missionEngine.SharedMissions().Count; ++i)
		{
			// Removing before adding on each pass keeps ClaimItem subscribed to the shared claim
			// button a single time, however many rows or refreshes there are.
			contentScript.claimButton.buttonClickedEventStr -= ClaimItem;
			
			GameObject go = NGUITools.AddChild(myTable.gameObject, listItemPrefab);
			go.name = (i+1).ToString();
			
			SharedMissionItem item = go.GetComponent<SharedMissionItem>();
			currentMissionItems.Add(item);
			
			item.contentGameObject = contentGameObject.transform;
			item.claimButton = contentScript.claimButton;
			
			item.thisButton.buttonClickedEvent += HighlightSelected;
			
			SharedMissionDetails details = (SharedMissionDetails)missionEngine.SharedMissions()[i];
			
			item.myDetails = details;
			
			item.missionNameLabel.text = Language.Get("%%SHARED_TITLE_" + details.type, "Missions");
			item.missionLevelLabel.text = Language.Get("%%NAME_LEVEL")+" "+details.difficulty;
			
			item.thisButton.buttonId = (int)details.path;
			
			// Incomplete rows with the all-ones timeOfExpire hide the progress bar and are named
			// "01_" plus their difficulty. All other rows are named "00_" plus timeOfExpire and
			// show progress/100 on the slider; for example, progress 40 gives 0.4.
			if (details.timeOfExpire == 0xffffffff && details.progress != 100)
			{
				item.progressSlider.gameObject.SetActive(false);
				go.name = "01_"+ details.difficulty;
			}
	 		else
	 		{
				go.name = "00_" + details.timeOfExpire;
				item.progressSlider.gameObject.SetActive(true);
				item.progressSlider.sliderValue = (float)details.progress / 100.0f;
			}
			
			contentScript.claimButton.buttonClickedEventStr += ClaimItem;
			
			
			
			// path is a byte, so currentSelected is cast before the comparison. Every row other
			// than the stored one is explicitly unselected.
			if (details.path == (byte)currentSelected)
	 		{
					item.SelectItem();
	 		}
	 		else
	 		{
					item.UnSelectItem();
	 		}
				      
		}
		
		myTable.Reposition();
		CalculateArrivalTime();
		
		// Both branches hand currentSelected on, so 0 selects the first row and any other value
		// selects the row with the matching path.
		if (currentSelected != 0)
		{
			HighlightSelected(currentSelected);
		}
		else
		{
			HighlightSelected(0);
		}
	}
	
	//--------------------------------------------------------------------------
	void ClaimItem(string ignore)
	{
		LogError("MissionListTableOSDV2::ClaimItem - Mission ID " + contentScript.currentMission.path);
		contentScript.currentMission.ClaimMission();
	}
	
	public void MissionAccept()
	{
		contentScript.currentMission.AcceptMission();
	}
	
	public void SendTroops()
	{	
		LogError("DailyMissions::TroopSelector - SendTroops");
		
		// title is always sent as eight zeros.
		uint[] title = new uint[8];
		for(int i=0;i<8;i++){title[i]=0;}
		
		// Hero id matrix
		byte[,] indivHeroes = new byte[8, 5];
		// The matrix has one row per hero classId (eight) and room for five hero ids per class.
		// Unused slots keep the fill value 50.
		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 5; ++j)
			{
				indivHeroes[i, j] = 50;
			}
		}
		
		int[] heroCount = new int[8];
		for (int i = 0; i < 8; ++i)
		{
			heroCount[i] = 0;
		}
		
		// heroCount[c] is the next free column for class c. Example: selected heroes 7 and 9 of
		// class 2 give indivHeroes[2,0]=7 and indivHeroes[2,1]=9. A classId of 8 or more, or a
		// sixth selected hero of one class, falls outside the arrays and throws.
		foreach(HeroListItem item in availableHeroes)
		{
			if (item.selected)
			{
				indivHeroes[(int)item.heroDetails.heroData.classId, heroCount[(int)item.heroDetails.heroData.classId]] = item.heroDetails.heroData.heroId;
				heroCount[(int)item.heroDetails.heroData.classId]++;
			}
		}

		contentScript.currentMission.SendHeroesToMission(indivHeroes, title);
		
		// Both engines are asked to refresh after the heroes are sent.
		heroEngine.RefreshHeroes();
		missionEngine.RefreshLocalMissions();
	}
	
	protected virtual void CloseDialog(int buttonId)
	{
		Log("MissionListTableOSDV2::CloseDialog");
		// Hides the popup and removes it from the UI manager's GUI objects.
		visibility = false;
		thisObject.SetActive(visibility);
		uiManager.RemoveGuiObject(gameObject);
	}
	
		//--------------------------------------------------------------------------
	float CalculateSliderValue (byte current, byte max)
	{
		// Maps current/max onto 0.25 to 0.75 when current does not exceed max; a zero on either
		// side returns the 0.25 floor. Example: current 5 and max 10 give 5/20 + 0.25 = 0.5. max*2
		// is computed as an int, so a max of 255 does not wrap.
		if (current == 0 || max == 0)
			return 0.25f;
		
		float value = (float)current / (float)(max * 2);
		value += 0.25f;
		return value;
	}
}
