// Replacement for NGUI 2.x's UICheckbox: it starts as startsChecked says, and a click toggles it. A change of state shows or hides
// checkSprite, calls onStateChange and sends functionName to eventReceiver with the new state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public UISprite checkSprite;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	public bool startsChecked = true;

	bool mChecked = true;
	bool mStarted;

	void Start()
	{
		mStarted = true;
		mChecked = startsChecked;
	}

	// Before Start a change only sets the state it starts with, without events, as in NGUI.
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!mStarted)
			{
				mChecked = startsChecked = value;
				return;
			}
			if (mChecked == value)
			{
				return;
			}
			mChecked = value;
			if (checkSprite != null)
			{
				checkSprite.alpha = value ? 1f : 0f;
			}
			if (onStateChange != null)
			{
				onStateChange(value);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}
}
