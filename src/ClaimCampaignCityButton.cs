using UnityEngine;

public class ClaimCampaignCityButton : OSD 
{
	public GameObject claimButton;
	
	void Awake()
	{
		GuiCoreInit();
		GuiTownViewInit();
		
		// The button only updates on a town change, so it keeps its prefab state until the first
		// change arrives.
		gameEngine.WorldTowns().currentTownChanged += TownChanged;
	}
	
	void TownChanged()
	{
		//check if this town is campaign town
		bool isCampaignTown = gameEngine.CapitalDetails().IsCampaignTown();
		
		//check if we own this town
		bool isMyTown = gameEngine.IsMyTown();
		
		//enable claim button, if conditions are met
		claimButton.gameObject.SetActive(isCampaignTown && isMyTown);
	}

	void OnDestroy()
	{
		gameEngine.WorldTowns().currentTownChanged -= TownChanged;
	}
	
	void ClaimCity()
	{
		LogError("ClaimCity pressed");
		
		//send request to server to claim city
		gameEngine.Server().CampaignPointsClaim(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
	}
}
