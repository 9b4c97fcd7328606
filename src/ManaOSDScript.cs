/*
 * Shows the player's mana as a number and on a slider, refreshed on every game-time second.
 */
using UnityEngine;
public class ManaOSDScript : OSD
{
	
	public UILabel labelMana;

	public UISlider manaSlider;
	
	void Start () {
		if (labelMana == null) {
			Debug.LogError("labelMana not assigned. Check the inspector!!", this);
		}
		GuiCoreInit();
		gameEngine.gameTime.OneSecChanged += Refresh;
		Refresh();
	}
	
	void OnDestroy () {
		gameEngine.gameTime.OneSecChanged -= Refresh;
	}

	void Update () {

	}

	void SetManaText ()
	{
		labelMana.text = gameEngine.PlayerDetails().mana + string.Empty;
		manaSlider.sliderValue = CalculateSliderValue(gameEngine.PlayerDetails().mana, gameEngine.PlayerDetails().mana_max);
	}

	/// <summary>
	/// Maps current over max onto 0.25 to 0.75. For example, 30 of 120 gives 0.25 / 2 + 0.25 =
	/// 0.375. A zero current or max returns the 0.25 floor, and a current above max goes past 0.75.
	/// </summary>
	private float CalculateSliderValue(uint current, uint max)
	{
		if (current == 0 || max == 0)
		{
			return 0.25f;
		}
		
		float sliderValue = (float)current / max / 2f;
		sliderValue = sliderValue + 0.25f;

		return sliderValue;
	}
	
	private void Refresh () {
		SetManaText();
		visibility= true;
		thisObject.SetActive (visibility);
	}
}
