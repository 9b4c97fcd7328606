// Replacement for NGUI 2.x's UIInput: holds the typed text and shows it on its label (or the label's
// first text as a hint while the input is empty and not selected). Submit is the Enter key: it calls
// onSubmit, sends functionName to eventReceiver (its own object when none is set) and gives up the
// selection. Setting text is typing; maxChars caps it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public UILabel label;
	public int maxChars;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";
	string mDefaultText = "";
	bool mDoInit = true;

	public string text
	{
		get
		{
			Init();
			return mText;
		}
		set
		{
			Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars)
			{
				mText = mText.Substring(0, maxChars);
			}
			UpdateLabel(selected);
		}
	}

	public string defaultText
	{
		get
		{
			Init();
			return mDefaultText;
		}
		set
		{
			Init();
			mDefaultText = value ?? "";
			UpdateLabel(selected);
		}
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value)
			{
				UICamera.selectedObject = gameObject;
			}
			else if (selected)
			{
				UICamera.selectedObject = null;
			}
		}
	}

	public void Submit()
	{
		if (onSubmit != null)
		{
			onSubmit(mText);
		}
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		selected = false;
	}

	void OnSelect(bool isSelected)
	{
		UpdateLabel(isSelected);
	}

	void Init()
	{
		if (!mDoInit)
		{
			return;
		}
		mDoInit = false;
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (label != null)
		{
			mDefaultText = label.text;
		}
	}

	void UpdateLabel(bool isSelected)
	{
		if (label != null)
		{
			label.text = mText.Length == 0 && !isSelected ? mDefaultText : mText;
		}
	}
}
