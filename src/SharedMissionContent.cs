/*
 * UI panel for one shared mission. SetMissionDetails stores the mission and derives a
 * MissionStatus from its expiry and progress. It then lets SetMissionStatus toggle the widgets,
 * fills the labels, rebuilds the recent events list and marks hero rows with the experience they
 * earned. CalculateTimeOfExpiration shows either the remaining time or the absolute expiry moment;
 * the toggle button switches between them through showRemaining. CanSendHeroes allows heroes to be
 * sent only when the mission is in progress, the town is not under attack and foot travel fits in
 * the remaining time, and it writes the reason into errorLabel when it refuses.
 */
using UnityEngine;
using System.Collections;

public class SharedMissionContent : GameBaseObject 
{
	/// <summary>
	/// None means not accepted (expiry is uint.MaxValue); ReadyToClaim means progress is 100;
	/// ReadyFailed means expired below 100; InProgress is everything else.
	/// </summary>
	public enum MissionStatus
	{
		None,
		InProgress,
		ReadyToClaim,
		ReadyFailed,
	}
	
	
	#region attributes
	/// <summary>
	/// When true the expiry label shows the time left; when false it shows the local date and time
	/// of expiry.
	/// </summary>
	private bool showRemaining = true;
	
	public ButtonInitScript claimButton;
	public MissionRewards rewardsElement;
	
	public UILabel longLabel;
	public UILabel progressLabel;
	public UILabel progressTextLabel;
	public UISlider progressSlider;
	public UILabel expirationLabel;
	public UILabel targetCoordinatesLabel;
	public UIButton acceptBtn;
	public UILabel expirationTextLabel;
	public UILabel errorLabel;
	public UILabel missionLevelLabel;
	public UILabel missionTitleLabel;
	public UILabel missionDescriptionLabel;
	public UILabel missionTargetLocationLabel;
	public UILabel timeToTravel;
	public ButtonInitScript sendHeroesBtn;
	public GameObject heroTimeToTravelElement;
	
	public UILabel recentEventsLabel;
	public UITable recentEventsList;
	public GameObject recentEventListItem;
	public GameObject recentEventsElement;
	
	public UITable heroList;
	
	public GameObject heroesElement;
	
	public  SharedMissionDetails currentMission;
	public  MissionStatus currentStatus;
	public ButtonInitScript toggleButton;
	
	#endregion
	
	void Start(){
		toggleButton.buttonClickedEvent += TimeTogglePressed;
	}

	void TimeTogglePressed (int id){		
		LogError("Current Mission - TimeTogglePressed");
		showRemaining = !showRemaining;
		CalculateTimeOfExpiration();
	}
		
	public void CalculateTimeOfExpiration()
	{
		// Returns early without a mission or label; the ReadyToClaim and ReadyFailed states leave
		// the time labels untouched.
		if(currentMission == null || expirationLabel == null)
			return;
		
		if ( currentStatus ==  MissionStatus.InProgress) {
			if(showRemaining) {
				expirationTextLabel.text  = Language.Get("%%MISSION_EXPIRE_TIME");
				expirationLabel.text = currentMission.TimeRemainingString();
			} else 	{				
				expirationTextLabel.text = Language.Get("%%MISSION_TIME_EXPIRES");
				// Adds the remaining seconds to the local clock; with 3600 seconds left at 14:00,
				// the label shows 15:00 in the short date-time format.
				expirationLabel.text = System.DateTime.Now.AddSeconds(
					GameEngine.Instance().RemainingTime( currentMission.timeOfExpire)).ToString(LanguageWrapper.GetShortDateTimeFormat ());
			}
		} else if(currentStatus == MissionStatus.None) {
			expirationLabel.text = currentMission.DurationString();
			expirationTextLabel.text = Language.Get("%%MISSION_DURATION_TIME");
		}
	}
	
	public void ShowDefaultContent() {
		LogError ("SharedMissionContent::ShowDefaultContent");
		claimButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Sets a base visibility for every widget first; the two branches below then override parts of
	/// it, so their SetActive calls must come last.
	/// </summary>
	private void SetMissionStatus(MissionStatus newStatus)
	{
		currentStatus = newStatus;
		acceptBtn.gameObject.SetActive(currentStatus == MissionStatus.None);
		expirationLabel.transform.parent.gameObject.SetActive(currentStatus != MissionStatus.ReadyToClaim );
		targetCoordinatesLabel.gameObject.SetActive(currentStatus != MissionStatus.ReadyToClaim );
		missionTargetLocationLabel.gameObject.SetActive(currentStatus != MissionStatus.ReadyToClaim);
		rewardsElement.gameObject.SetActive(currentStatus == MissionStatus.ReadyToClaim);
		heroesElement.SetActive(currentStatus == MissionStatus.InProgress);
		recentEventsElement.SetActive(currentStatus == MissionStatus.InProgress);
		claimButton.gameObject.SetActive(false);
		sendHeroesBtn.gameObject.SetActive(true);
		heroTimeToTravelElement.SetActive(true);
		
		// A claimable mission shows rewards, heroes and the claim button, and hides the send and
		// travel-time controls.
		if(currentStatus ==  MissionStatus.ReadyToClaim) {
			rewardsElement.rewardsHeader.text = Language.Get("%%MISSION_REWARDS");
			SetMissionRewards();
			heroesElement.SetActive(true);
			claimButton.gameObject.SetActive(true);
			claimButton.buttonLabel.text = Language.Get("%%MISSION_CLAIM_BUTTON");
			sendHeroesBtn.gameObject.SetActive(false);
			heroTimeToTravelElement.SetActive(false);
		} else if(currentStatus ==  MissionStatus.ReadyFailed) {
			
			// A failed mission reuses the claim button with the failure label and hides the
			// location and expiry widgets.
			LogError ("MissionContent - Mission failed status");
			heroesElement.SetActive(true);
			targetCoordinatesLabel.gameObject.SetActive(false);
			missionTargetLocationLabel.gameObject.SetActive(false);
			expirationLabel.transform.parent.gameObject.SetActive(false);
			
			claimButton.gameObject.SetActive(true);
			claimButton.buttonLabel.text = Language.Get("%%MISSION_FAILED_BUTTON");
			
			sendHeroesBtn.gameObject.SetActive(false);
			heroTimeToTravelElement.SetActive(false);
		}	// status ready fail
	}
	
	
	private void SetMissionRewards()
	{
		Log ("MissionContent - SetMissionRewards");
		// Hiding all reward widgets first leaves only the one matching the type visible.
		rewardsElement.InactivateAll();
		
		if(currentMission.rewardType ==  (int)GameEngineLib.EnumMissonsRewards.g_MISSION_REWARD_GOLD) {
			rewardsElement.goldReward.transform.gameObject.SetActive(true);
			rewardsElement.goldReward.amount.text = currentMission.rewardAmount.ToString();
		}
		else if(currentMission.rewardType ==  (int)GameEngineLib.EnumMissonsRewards.g_MISSION_REWARD_IRON) {
			rewardsElement.ironReward.gameObject.SetActive(true);
			rewardsElement.ironReward.amount.text = currentMission.rewardAmount.ToString();
		}
		else if(currentMission.rewardType ==  (int)GameEngineLib.EnumMissonsRewards.g_MISSION_REWARD_LUMBER) {
			rewardsElement.woodReward.gameObject.SetActive(true);
			rewardsElement.woodReward.amount.text = currentMission.rewardAmount.ToString();
		}
		else if(currentMission.rewardType ==  (int)GameEngineLib.EnumMissonsRewards.g_MISSION_REWARD_STONE) {
			rewardsElement.stoneReward.gameObject.SetActive(true);
			rewardsElement.stoneReward.amount.text = currentMission.rewardAmount.ToString();
		}
		else if( (int)GameEngineLib.EnumMissonsRewards.g_MISSION_REWARD_VMONEY == currentMission.rewardType ) {
			rewardsElement.virtualReward.gameObject.SetActive(true);
			rewardsElement.virtualReward.amount.text = currentMission.rewardAmount.ToString();
		}
		else if((int)GameEngineLib.EnumMissonsRewards.g_MISSION_REWARD_ALL_RESOURCES == currentMission.rewardType ) {
			// The all-resources type shows the same amount on iron, wood and stone, e.g. 50 on
			// each of the three.
			rewardsElement.ironReward.gameObject.SetActive(true);
			rewardsElement.ironReward.amount.text = currentMission.rewardAmount.ToString();
			rewardsElement.woodReward.gameObject.SetActive(true);
			rewardsElement.woodReward.amount.text = currentMission.rewardAmount.ToString();
			rewardsElement.stoneReward.gameObject.SetActive(true);
			rewardsElement.stoneReward.amount.text = currentMission.rewardAmount.ToString();
		}		
		else 
		{
			// An unknown reward type shows no amounts and switches the header to the no-rewards
			// text.
			rewardsElement.rewardsHeader.text = Language.Get("%%MISSION_NO_REWARDS");
		}
		
		rewardsElement.rewardsGrid.Reposition();
	}
	
	public bool CanSendHeroes()
	{
		// Starts as true only for InProgress; the checks below can only turn it false.
		bool returnValue = (currentStatus == MissionStatus.InProgress);
		
		// The attack state refuses and writes its message whatever the mission's status is.
		if(GameEngine.Instance().currentState == GameEngineLib.EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK){
			returnValue = false;
			errorLabel.text = Language.Get("%%TOWN_STATE_UNDER_ATTACK");
		}
		else if(currentMission != null && currentStatus == MissionStatus.InProgress )
		{
			GameEngine engine = GameEngine.Instance();

			// Foot-speed travel time from the player's own position to the mission tile; if travel
			// takes 900 and 600 seconds remain, sending is refused.
			int travelTime = (int)CommonUtils.TravelTime( (byte) GameEngineLib.EnumPersonMovementTypes.g_movementSpeedFoot, 
				new Vector2(engine.CurrentOwnX(), engine.CurrentOwnY()), 
				new Vector2(currentMission.x, currentMission.y));
				
			int remainingTime = engine.RemainingTime(currentMission.timeOfExpire);
			
			if( travelTime > remainingTime)
			{
				returnValue = false;
				errorLabel.text = Language.Get("%%MISSION_NOT_ENOUGH_TIME");
			}	
		}
		
		return returnValue;	
	}
	
	public void SetMissionDetails(SharedMissionDetails missionDetails)
	{
		// The status checks run in order: expiry uint.MaxValue below 100% gives None; 100% gives
		// ReadyToClaim regardless of expiry; negative remaining time gives ReadyFailed; anything
		// else is InProgress. For example, 40% progress with -5 seconds left gives ReadyFailed.
		LogError("SharedMissionContent - SetMissionDetails - Time remaining: " + GameEngine.Instance().RemainingTime(missionDetails.timeOfExpire));
		currentMission = missionDetails;
		
		if(missionDetails.timeOfExpire == uint.MaxValue && currentMission.progress != 100) {
			SetMissionStatus(MissionStatus.None);
		}
		else if(currentMission.progress == 100) {
			SetMissionStatus(MissionStatus.ReadyToClaim);
		}
		else if(GameEngine.Instance().RemainingTime(missionDetails.timeOfExpire) < 0 && currentMission.progress != 100) {
			SetMissionStatus(MissionStatus.ReadyFailed);
		}
		else {
			SetMissionStatus(MissionStatus.InProgress);
		}
		
		timeToTravel.text = Language.Get("%%DESCR_TRAVEL_TIME");
		progressLabel.text = missionDetails.progress.ToString() + "%";
		
		progressTextLabel.text = Language.Get("%%MISSION_OVERALL_PROGRESS") + ": ";
		
		// Text keys append the mission type, e.g. type 3 reads "%%SHARED_TITLE_3".
		missionTitleLabel.text = Language.Get("%%SHARED_TITLE_" + currentMission.type, "Missions");
		
		if(currentStatus == MissionStatus.ReadyToClaim) {
			missionDescriptionLabel.text = Language.Get("%%SHARED_DESCRIPTION_DONE_" + currentMission.type, "Missions");
		} else if(currentStatus == MissionStatus.ReadyFailed) {
			missionDescriptionLabel.text = Language.Get("%%SHARED_DESCRIPTION_FAIL_" + currentMission.type, "Missions");	
		} else {
			missionDescriptionLabel.text = Language.Get("%%SHARED_DESCRIPTION_" + currentMission.type, "Missions");
		}
		
		missionLevelLabel.text = Language.Get("%%NAME_LEVEL") + ": " + currentMission.difficulty;
		
		missionTargetLocationLabel.text = Language.Get("%%MISSION_DISTANCE");
		
		targetCoordinatesLabel.text = 
			string.Format(Language.Get("%%MISSION_DISTANCE_TILES"), 
				CommonUtils.Distance(
					new Vector2(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()),
					new Vector2(currentMission.x, currentMission.y)).ToString());
			
		// Clears any earlier refusal message left by CanSendHeroes.
		errorLabel.text = string.Empty;
		CalculateTimeOfExpiration();
		
		// Mission progress message list
		ClearEventsList();
		
		// Events are listed only while in progress, and they are sorted before LatestEvents picks
		// the rows.
		if(missionDetails.MissionProgressMessages().Count > 0 && currentStatus == MissionStatus.InProgress ){
			// We have mission events
			missionDetails.SortMissionEvents();
			
			int count=0;
			
			recentEventsElement.SetActive(true);
			
			LogError("Mission event count is " + missionDetails.MissionProgressMessages().Count);
			ArrayList events = missionDetails.LatestEvents();
			
			foreach( InboxMessageData data in events ) {
				// Set data to table row
				MissionMessageListItemScript  listItemScript =  NGUITools.AddChild( recentEventsList.gameObject, recentEventListItem ).
					GetComponent<MissionMessageListItemScript>();
			
				// Row names fall as time rises: time 10 gives 4294967285, time 20 gives
				// 4294967275.
				listItemScript.name = (uint.MaxValue-data.time) + string.Empty;
				listItemScript.SetUpListItem(data);
				count++;
			}	
			
			recentEventsLabel.text = Language.Get("%%MISSION_RECENT_EVENTS");
			
			recentEventsList.Reposition();
		}	else {
			recentEventsElement.SetActive(false); // no mission events 
		}
		
		SetMissionDataToHeroList();
	}
	
	
	/// <summary>
	/// Every child of heroList must carry a HeroListItem; rows with zero mission experience get an
	/// empty label, the others read label plus "+N".
	/// </summary>
	public void SetMissionDataToHeroList(){
		
		LogError ("MissionContent - SetMissionDataToHeroList");
		
		if(currentMission != null) {
			
			int children = heroList.transform.childCount;
			
			for(int i=0; i<children; i++) {
				HeroListItem listItem = heroList.transform.GetChild(i).gameObject.GetComponent<HeroListItem>();
				
				uint missionExp = 0;
				string label = string.Empty;
			
				missionExp = currentMission.GetHeroExperience(listItem.heroDetails.heroData.heroId);
				label = Language.Get("%%MISSION_LIST_TOTAL_EXP");
			
				if(missionExp == 0){
					listItem.heroClassLabel.text =  string.Empty;
				}else {
					listItem.heroClassLabel.text =  label + " +" + missionExp;
				}
			} // list children for
		}
	} // SetMissionDataToHeroList()
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the child count stays steady during the
	/// loop, and deactivating hides each row at once.
	/// </summary>
	private void ClearEventsList() {
	
		int children = recentEventsList.transform.childCount;
		
		for(int i=0; i<children; i++) {
			GameObject obj = recentEventsList.transform.GetChild(i).gameObject;
			obj.SetActive(false);
			Destroy(obj);
		}
	}

	
	
	/// <summary>
	/// Maps the ratio into the range 0.25 to 0.75: a zero value gives 0.25, 3 of 6 gives 0.25 +
	/// 0.25 = 0.5, and a full bar gives 0.75.
	/// </summary>
	private float CalculateSliderValue(byte current, byte max)  {
			
		// avoid division by zero and minimize the size
		if(current == 0 || max == 0) 
			return 0.25f;
		
		float retValue = (float)current / (float)max / 2;
		
		// always add a quarter to keep it above zero
		retValue += 0.25f;
		
		return retValue;
	}
}
