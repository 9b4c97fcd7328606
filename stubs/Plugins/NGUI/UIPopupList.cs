// Replacement for NGUI 2.x's UIPopupList: holds its items and the selected one. Picking an item
// (setting selection) calls onSelectionChange and sends functionName to eventReceiver with the item;
// at Start the first item, or the one already selected, is picked so, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;

	string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
			{
				return;
			}
			mSelectedItem = value;
			if (onSelectionChange != null)
			{
				onSelectionChange(value);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem))
		{
			if (items.Count > 0)
			{
				selection = items[0];
			}
		}
		else
		{
			string selected = mSelectedItem;
			mSelectedItem = null;
			selection = selected;
		}
	}
}
