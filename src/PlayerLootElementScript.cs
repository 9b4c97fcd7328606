/*
 * Displays one player's loot totals, with a localized title saying whether they are the enemy's or
 * the player's own. AddLoot adds to the stored counts and refreshes the labels, so repeated calls
 * accumulate. The enemy flag follows the latest call.
 */
using UnityEngine;

public class PlayerLootElementScript : GameBaseObject {

	public UILabel goldLabel;
	public UILabel woodLabel;
	public UILabel stoneLabel;
	public UILabel ironLabel;
	public UILabel description;
	
	private uint foodCount;
	private uint woodCount;
	private uint stoneCount;
	private uint ironCount;
	private uint goldCount;
	private bool enemy;
	
	private void Awake() {
	}
	
	public void AddLoot(uint wood, uint stone, uint iron, uint gold, bool isEnemy) {
		Log("PlayerLootElementScript::AddLoot - Adding wood: " + wood + ", stone: " + stone + ", iron " + iron + ", gold " + gold);
		enemy = isEnemy;
		woodCount += wood;
		stoneCount += stone;
		ironCount += iron;
		goldCount += gold;
		
		UpdateLootElements();
	}
	
	/// <summary>
	/// Rewrites all four labels and the title from stored state, so it can be called at any time.
	/// </summary>
	public void UpdateLootElements()
	{
		Log("PlayerLootElementScript::UpdateLootElements Wood: " + woodCount + ", Stone: " + stoneCount + ", Iron: " + ironCount + ", Gold: " + goldCount);
		goldLabel.text = goldCount + "";
		woodLabel.text = woodCount + "";
		stoneLabel.text = stoneCount + "";
		ironLabel.text = ironCount + "";
		if (enemy) {
			description.text = Language.Get("%%TITLE_ENEMY_LOOT");
		} else {
			description.text = Language.Get("%%TITLE_YOUR_LOOT");
		}
	}
}
