/*
 * A popup holding one GameObject per coalition page and showing exactly one at a time; closing it
 * or pressing back hides the back button, if one is set, and removes the current dialog.
 */
using UnityEngine;

public class CoalitionPageManager : Popup 
{
	public enum Pages
	{
		NewColition,
		MyCoalition,
		Members,
		Diplomacy,
		OtherCoalitions,
		Map,
		Invites
	}
	
	public GameObject newCoa;
	public GameObject myCoa;
	public GameObject memb;
	public GameObject dip;
	public GameObject oth;
	public GameObject map;
	public GameObject inv;
	
	public GameObject backButtonInstance;
	
	// Use this for initialization
	void Awake () 
	{
		LogError("CoalitionPageManager::Awake");
		GuiCoreInit();		
		Init ();
	}
	
	override public void CloseDialog()
	{
		BackClicked();
	}
	
	public void BackClicked()
	{
		if(backButtonInstance != null)
		{
			backButtonInstance.SetActive(false);
		}
		
		townUIManager.RemoveCurrentDialog();
	}
	
	/// <summary>
	/// Only the My Coalition and Members pages receive the id; the default 10000 makes them keep
	/// the coalition they already show.
	/// </summary>
	public void SetActivePage(Pages page, ushort coalitionId = 10000)
	{
		newCoa.SetActive(page == Pages.NewColition);
		myCoa.SetActive(page == Pages.MyCoalition);
		memb.SetActive (page == Pages.Members);
		dip.SetActive(page == Pages.Diplomacy);
		oth.SetActive(page == Pages.OtherCoalitions);
		map.SetActive(page == Pages.Map);
		inv.SetActive(page == Pages.Invites);
		
		
		if(page == Pages.MyCoalition)
		{
			myCoa.GetComponent<CoalitionPageBase>().SetCoalitionId(coalitionId);
		}
		else if(page == Pages.Members)
		{
			memb.GetComponent<CoalitionPageBase>().SetCoalitionId (coalitionId);
		}
	}
}
