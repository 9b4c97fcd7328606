using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CreateGroupDialogScript : Popup 
{
	public ButtonInitScript formGroupButton;
	public UILabel dialogHeaderLabel;
	
	// statistics section

	public UILabel powerValueLabel;
	public UILabel speedValueLabel;
	public UILabel timeToFormValueLabel;
	
	//Player heroes
	public ArrayList playerHeroes;
	
	/// <summary>
	/// Five slots, indexed 0 to 4 by buttonId.
	/// </summary>
	public ButtonInitScript[] groupSlotButtons = new ButtonInitScript[5];
	
	/// <summary>
	/// What slot are we selecting the hero for - 0-4
	/// </summary>
	private int currentSelection = -1;
	
	private HeroDetails[] groupHeroes = new HeroDetails[5];
	
	public delegate void LaunchHeroSelector();
	public event LaunchHeroSelector heroSelectorEvent;

	// Use this for initialization
	void Start () 
	{
	}

	private void SetupHeroButton(ButtonInitScript script, byte bId, bool enable)
	{
		script.buttonId = bId;
		script.buttonClickedEvent += SelectHeroDialog;
		script.enabled = enable;
	}
	
	private void EnableSlotButtons()
	{
		// Starts at 1, so slot 0 is never enabled here.
		for(int i=1; i<groupSlotButtons.Length; i++)
		{
			groupSlotButtons[i].enabled = true;
		}
	}
	
	/// <summary>
	/// Shows select hero dialog
	/// </summary>
	/// <param name="buttonId">
	/// A <see cref="System.Int32"/> - button id, will be stored as currentSelection, this is then use to
	/// identify the slot for which we select the hero
	/// </param>
	private void SelectHeroDialog(int buttonId)
	{
		Log("CreateGroupDialogScript::SelectHeroDialog - slot "+buttonId);
		currentSelection = buttonId;
		// Hides this dialog while the hero selector is open.
		this.visibility = false;
		this.thisObject.SetActive(this.visibility);
		
		if(heroSelectorEvent!=null)
			heroSelectorEvent.Invoke();
	}
	
	/// <summary>
	/// Responds to hero selection
	/// </summary>
	/// <param name="heroID">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void HeroSelected(int heroID)
	{
		Log("CreateGroupDialogScript::HeroSelected - ID "+heroID);
		// A hero already in the slot goes back to the unselected list after the new one is placed.
		HeroDetails previousHero = groupHeroes[currentSelection]; //selected hero goes to "unselected", if there is any in selected group
		groupHeroes[currentSelection] = MoveHeroToSelected(heroID);
		if(previousHero!=null)
			playerHeroes.Add(previousHero);
		
		RefreshDialog();
	}
	
	/// <summary>
	/// Moves the hero to selected array and removes it from unselected array
	/// </summary>
	/// <returns>
	/// The hero to selected.
	/// </returns>
	/// <param name='heroId'>
	/// Hero identifier.
	/// </param>
	private HeroDetails MoveHeroToSelected(int heroId)
	{
		// Returns null if the id is not in playerHeroes, leaving that slot empty.
		HeroDetails foundHero = null;
		foreach(HeroDetails hero in playerHeroes)
		{
			if(hero.heroData.heroId == heroId)
			{
				foundHero = hero;
				break;
			}
		}
		playerHeroes.Remove(foundHero);
		
		return foundHero;
	}

	private void RefreshDialog()
	{
		Log("CreateGroupDialogScript::RefreshDialog");
	}

	void FormGroup(int btnId)
	{
		Log("CreateGroupDialogScript::FormGroup");
		
		this.ClearAndClose();
	}
	
	private void ClearAndClose()
	{
		// groupHeroes is replaced with an empty array, so the dialog can be reused.
		groupHeroes = new HeroDetails[groupSlotButtons.Length];
		playerHeroes.Clear();
		visibility = false;
		this.thisObject.SetActive(visibility);
	}
}
