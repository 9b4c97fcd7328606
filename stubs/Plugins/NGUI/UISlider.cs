// Replacement for NGUI 2.x's UISlider: holds its value (0 to 1, snapped to numberOfSteps when there
// are more than one). A change calls onValueChange.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public int numberOfSteps;
	public OnValueChange onValueChange;

	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (numberOfSteps > 1)
			{
				val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			if (mValue == val)
			{
				return;
			}
			mValue = val;
			if (onValueChange != null)
			{
				onValueChange(val);
			}
		}
	}
}
