using UnityEngine;

/// <summary>
/// One slider of the modding dialog: each change of the slider's value is passed on with the
/// feature it edits.
/// </summary>
public class ModValueSlider : MonoBehaviour
{
	public UISlider slider;
	public UILabel titleLabel;
	public CharacterModDialogScript.ModdableFeatures currentFeature;

	public delegate void ValueChanged(CharacterModDialogScript.ModdableFeatures feature, float value);
	public event ValueChanged valueChangedEvent;

	void Awake()
	{
		slider.onValueChange += OnSliderChange;
	}

	private void OnSliderChange(float val)
	{
		if (valueChangedEvent != null)
		{
			valueChangedEvent(currentFeature, val);
		}
	}
}
