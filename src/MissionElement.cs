/*
 * Switches the mission panel between three pages and keeps badges showing how many missions can be
 * claimed. Awake caches the first button's hover color and subscribes the badge count to mission
 * refreshes. Each enable chooses the starting page and recounts the badges. Choosing a page
 * recolors the tabs, activates only that page's content and sets the parent dialog's header; the
 * second page also calls DailyMissions.Init.
 */
using UnityEngine;

public class MissionElement : GameBaseObject {
	
	public enum SelectedFilter
	{
		FirstPage,
		SecondPage,
		ThirdPage
	}
	
	public UIButton firstPageBtn;
	public UIButton secondPageBtn;
	public UIButton thirdPageBtn;
	
	public UILabel firstPageBtnLabel;
	public UILabel secondPageBtnLabel;
	public UILabel thirdPageBtnLabel;
	
	public GameObject firstPageContent;
	public GameObject secondPageContent;
	public GameObject thirdPageContent;
	
	public MissionListTableOSDV2 tutorialMissions;
	
	public GameObject filtersElement;
	
	public GameObject sharedMissionElement;
	
	public SelectedFilter currentFilter = SelectedFilter.FirstPage;
	
	public GameObject claimableTutorial;
	public GameObject claimableMission;
	
	public UILabel claimableTutorialLabel;
	public UILabel claimableMissionLabel;
	
	/// <summary>
	/// This is only a default. Awake replaces it with the first button's hover color before any
	/// use.
	/// </summary>
	Color origHoverColor = Color.green;
	
	private void Awake()
	{
		LocalizeComponents();
		
		origHoverColor = firstPageBtn.hover;
		
		GameEngine.Instance().MissionEngine().missionRefreshed += CalculateFilterAmounts;
		
		CalculateFilterAmounts();
	}
	
	void CalculateFilterAmounts()
	{
		if (tutorialMissions != null)
		{
			// The tutorial badge shows the count from the tutorial list and hides at zero.
			int count = tutorialMissions.TutorialMissionClaimableCount();
			claimableTutorialLabel.text = count.ToString();
			claimableTutorial.SetActive(count > 0);
		}
		
		if (sharedMissionElement != null && GameEngine.Instance() != null && GameEngine.Instance().MissionEngine() != null)
		{
			// Shared missions count as claimable at progress 100. Example: progresses 100, 40 and
			// 100 give a badge of 2.
			int count = 0;			
		    for (int i = 0; i < GameEngine.Instance().MissionEngine().SharedMissions().Count; ++i)
			{
				SharedMissionDetails sharedDetails = (SharedMissionDetails)GameEngine.Instance().MissionEngine().SharedMissions()[i];
				
				if (sharedDetails.progress == 100)
				{
					++count;
				}
			}
		
			claimableMissionLabel.text = count.ToString();
			claimableMission.SetActive(count > 0);
		}
	}
	
	void OnEnable()
	{		
		SetupMissions();
		CalculateFilterAmounts();
	}
	
	void OnDestroy()
	{
		if (GameEngine.Instance() != null)
		{
			GameEngine.Instance().MissionEngine().missionRefreshed -= CalculateFilterAmounts;
		}
	}
	
	void SetupMissions()
	{
		// The tutorial page opens when tutorial missions remain or the player has no heroes; with
		// no heroes the filter tabs are hidden as well. Otherwise the shared-mission page opens.
		if (tutorialMissions.HasTutorialMissions() || GameEngine.Instance().GetComponent<HeroEngine>().HeroList().Count < 1)
		{
			if (GameEngine.Instance().GetComponent<HeroEngine>().HeroList().Count < 1)
			{
				filtersElement.SetActive(false);
			}
		
			FirstPagePressed();	
		}
		else
		{
			SecondPagePressed();
		}
	}
	
	void LocalizeComponents()
	{
		
	}
	
	void FirstPagePressed()
	{
		currentFilter = SelectedFilter.FirstPage;
		CheckFilterColorsAndTitle();
		SetCorrectContent();
		// Removing first keeps SetupMissions attached to reloadMissions only once, however often
		// this page is chosen.
		tutorialMissions.reloadMissions -= SetupMissions;
		tutorialMissions.reloadMissions += SetupMissions;
	}
	
	void SecondPagePressed()
	{
		currentFilter = SelectedFilter.SecondPage;
		CheckFilterColorsAndTitle();
		SetCorrectContent();
		sharedMissionElement.GetComponent<DailyMissions>().Init();
	}
	
	void ThirdPagePressed()
	{
		currentFilter = SelectedFilter.ThirdPage;
		CheckFilterColorsAndTitle();
		SetCorrectContent();
	}
	
	void SetCorrectContent()
	{
		firstPageContent.gameObject.SetActive(currentFilter == SelectedFilter.FirstPage);
		secondPageContent.gameObject.SetActive(currentFilter == SelectedFilter.SecondPage);
		thirdPageContent.gameObject.SetActive(currentFilter == SelectedFilter.ThirdPage);
	}
	
	void CheckFilterColorsAndTitle()
	{
		// The active tab gets a white hover and the cached color as its resting color, and the
		// other tabs get the reverse.
		firstPageBtn.hover = currentFilter == SelectedFilter.FirstPage ? Color.white : origHoverColor;
		secondPageBtn.hover = currentFilter == SelectedFilter.SecondPage ? Color.white : origHoverColor;
		thirdPageBtn.hover = currentFilter == SelectedFilter.ThirdPage ? Color.white : origHoverColor;
		
		firstPageBtn.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.FirstPage ? origHoverColor : Color.white;
		secondPageBtn.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.SecondPage ? origHoverColor : Color.white;
		thirdPageBtn.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.ThirdPage ? origHoverColor : Color.white;
		
		firstPageBtn.defaultColor = currentFilter == SelectedFilter.FirstPage ? origHoverColor : Color.white;
		secondPageBtn.defaultColor = currentFilter == SelectedFilter.SecondPage ? origHoverColor : Color.white;
		thirdPageBtn.defaultColor = currentFilter == SelectedFilter.ThirdPage ? origHoverColor : Color.white;
		
		Transform parent = gameObject.transform.parent;
		
		// Without a parent the header is left unchanged, though the tab colors are already
		// updated.
		if (parent == null)
		{
			LogError("How the hell parent is still null?");
			return;
		}
		
		MainLeftScrollDialogScript mainLeftDialogScript = parent.GetComponent<MainLeftScrollDialogScript>();
		UILabel header  = mainLeftDialogScript.dialogHeader;
		
		switch (currentFilter)
		{
		case SelectedFilter.FirstPage:
			header.text = Language.Get("%%NAME_TUTORIALTITLE", "Missions");
			break;
		case SelectedFilter.SecondPage:
			header.text = Language.Get("%%NAME_MISSIONTITLE", "Missions");
			break;
		case SelectedFilter.ThirdPage:
			header.text = Language.Get("%%TITLE_SETTINGS_RD");
			break;
		default:
			header.text = Language.Get("%%NAME_MISSIONTITLE", "Missions");
			break;
		}
		
	}
}
