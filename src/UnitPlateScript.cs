/*
 * Holds one unit type's plate in the troop selection: its labels, troop counts and unit stats,
 * plus a hero shield and a hidden statistics panel. TroopSliderScript reads idleTroops and
 * selectedTroops from it and writes the selection back.
 */
using UnityEngine;
public class UnitPlateScript : GameBaseObject {
	public ButtonInitScript plateButton;
	public UILabel unitsLabel;
	public UILabel availableTextLabel;
	public UILabel availableCountLabel;
	public GameObject heroShield;
	public UILabel heroCountLabel;

	public int unitType;
	public uint selectedTroops;
	public uint idleTroops;
	
	public short speed;
	public short loot;
	public short attackPower;
	public string className;

	public GameObject troopAmountContainer;
	public GameObject troopStatisticsPrefab;
	public TroopStatisticsScript troopStatisticsContainer;
	
	short heroCount;
	
	void Awake () {
		// Each plate creates its own statistics panel as a child and hides it.
		troopStatisticsContainer = NGUITools.AddChild(gameObject, troopStatisticsPrefab).GetComponent<TroopStatisticsScript>();
		troopStatisticsContainer.gameObject.SetActive(false);
	}

	// Use this for initialization
	public void Start () {
		heroCountLabel.text = string.Empty;
		heroShield.SetActive(false);
	}
	public void AddHero() {
		heroCount++;
		UpdateHeroCount();
	}
	
	public void RemoveHero() {
		heroCount--;
		UpdateHeroCount();
	}
	
	/// <summary>
	/// Negative counts are reset to 0. The shield and the count label show only while at least one
	/// hero is assigned.
	/// </summary>
	void UpdateHeroCount() {
		if (heroCount <= 0) {
			heroCount = 0;
			heroShield.SetActive(false);
			heroCountLabel.text = string.Empty;
		} else {
			heroShield.SetActive(true);
			heroCountLabel.text = string.Empty + heroCount;
		}
	}

	/// <summary>
	/// Selects every idle troop, so the available label is set straight to 0.
	/// </summary>
	public void SelectAll() {
		selectedTroops = idleTroops;
		unitsLabel.text = selectedTroops+string.Empty;
		availableCountLabel.text = "0";
	}
}
