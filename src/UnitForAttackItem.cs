/*
 * One row for choosing how many units of a type to send. SetValues sets the title, limit and speed
 * and must run first. The buttons step the amount by one between 0 and the limit, and the slider
 * snaps to whole units.
 */
using UnityEngine;

public class UnitForAttackItem : GameBaseObject {
	
	public ushort speed;
	public int unitType;
	public uint selectedAmount;
	private uint maxAmount;

	public UISlider slider;
	
	public UILabel titleLabel;

	float stepValue;


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetValues(int type, uint max, ushort unitSpeed) {
		titleLabel.text = GameEngine.Instance().GetComponent<Definitions>().HeroClass(type);

		selectedAmount = 0;
		slider.sliderValue = 0.0f;
		
		unitType = type;
		maxAmount = max;
		stepValue = 1.0f / (float)maxAmount;

		slider.sliderValue = 0.0f;
		
		speed = unitSpeed;
	}

	void IncreaseBtn() {

		if(selectedAmount < maxAmount)
			selectedAmount++;

		slider.sliderValue = (float)selectedAmount / (float)maxAmount;
	}

	void DecreaseBtn() {
		if(selectedAmount > 0)
			selectedAmount--;

		slider.sliderValue = (float)selectedAmount / (float)maxAmount;
	}

	/// <summary>
	/// With a limit of 4 the step is 0.25; a slider at 0.6 gives 2.4, which rounds to 2 units and
	/// snaps the slider back to 0.5.
	/// </summary>
	void SliderChanged(float val) {
		selectedAmount = (uint)Mathf.RoundToInt(slider.sliderValue / stepValue);
		
		slider.sliderValue = stepValue * (float) selectedAmount;
	}
}
