/*
 * A debug panel that shows frame rate, average latency and the engine's error messages. It has two
 * filter buttons that switch between the error list and the statistics view. Update averages
 * per-frame rates and writes the frame rate every half second. CalculateValues reads latency
 * samples and error messages from the engine when called. LocalizeLabels runs at Start and on
 * every language change. It resets the titles and rebuilds the filter buttons, which in turn
 * reapplies the selected filter.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugContentScript : GameBaseObject
{
	//TEXTS
	public UILabel fpsLabel;
	public UILabel latencylabel;
	//LABELS
	public UILabel errorMsglabel;

	//helper text, how to go to error in the bug report
	public UILabel goToBuglabel;
	
	//VALUES
	public UILabel fpsValue;
	public UILabel lantecyValue;
	public UILabel errorMsgValue;
	public UILabel errorMsgHelper;
	
	//BTN VIEW ALL
	public UILabel setAllUnreadLabel;
	
	//COUNTERS - for FPS
	float updateInterval = 0.5f;
	/// <summary>
	/// Sum of per-frame rates; divided by frames when each interval ends.
	/// </summary>
	float accum = 0.0f; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	/// <summary>
	/// Starts at 0, so the first Update already writes a value based on a single frame.
	/// </summary>
	float timeleft;
	
	//GAME ENGINE
	private GameEngine gameEng;
	
	public UITable subFilterTable;
	public GameObject filterItem;
	public GameObject errorMessages;
	public GameObject statistics;
	
	/// <summary>
	/// Kept across rebuilds of the filter buttons, so a language change leaves the same view
	/// selected.
	/// </summary>
	int currentFilter = 0; //default is ERRORS
	
	// Use this for initialization
	void Start () 
	{
		gameEng = GameEngine.Instance();
		LocalizeLabels();
		
		LanguageWrapper.languageChangedEvent += LocalizeLabels;
	}
	
	/// <summary>
	/// Unhooks and destroys the existing buttons, then adds button 0 (error messages) and button 1
	/// (statistics), each wired to the same click handler.
	/// </summary>
	void CreateSubFilters()
	{
		for(int i=0; i< subFilterTable.transform.childCount; i++)
		{
			GameObject obj = subFilterTable.transform.GetChild(i).gameObject;
			obj.GetComponent<ButtonInitScript>().buttonClickedEvent -= HandleBtnInitbuttonClickedEvent;
			Destroy(obj);
		}
		// Destroy is deferred to the end of the frame. Detaching drops the old buttons now, so the
		// selection loop and Reposition see only the new ones.
		subFilterTable.transform.DetachChildren();
		subFilterTable.Reposition();

		GameObject childObj = NGUITools.AddChild(subFilterTable.gameObject, this.filterItem);
		childObj.name = 0+"";
		SenderButtonScript filter = childObj.GetComponent<SenderButtonScript>();
		filter.label.text = Language.Get("%%SETTINGS_ERROR_MESSAGES");
		filter.SetUnread(false);
		filter.SetSelected(true, new Color32(), false);

		ButtonInitScript submit = childObj.GetComponent<ButtonInitScript>();	
		submit.buttonId = 0;
		submit.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;
		
		
		childObj = NGUITools.AddChild(subFilterTable.gameObject, this.filterItem);
		childObj.name = 1+"";
		filter = childObj.GetComponent<SenderButtonScript>();	
		filter.SetUnread(false);
		filter.SetSelected(false, new Color32(), false);
		filter.label.text = Language.Get("%%SETTINGS_RD_DATA");
		
		submit = childObj.GetComponent<ButtonInitScript>();	
		submit.buttonId = 1;
		submit.buttonClickedEvent += HandleBtnInitbuttonClickedEvent;
		
		// Reapplies the stored filter, which overrides the selection states set above.
		HandleBtnInitbuttonClickedEvent(currentFilter);
	}

	/// <summary>
	/// Marks only the button whose buttonId equals id as selected. Ids other than 0 and 1 change
	/// the selection but leave both views as they are.
	/// </summary>
	void HandleBtnInitbuttonClickedEvent (int id)
	{
		currentFilter = id;
		
		for(int i=0; i<subFilterTable.gameObject.transform.childCount; i++)
		{
			ButtonInitScript script =  subFilterTable.gameObject.transform.GetChild(i).GetComponent<ButtonInitScript>();	
			SenderButtonScript message = subFilterTable.gameObject.transform.GetChild(i).GetComponent<SenderButtonScript>();	
			if(script.buttonId == id)
			{
				message.SetSelected(true, new Color32(), false);
			}
			else
			{
				message.SetSelected(false, new Color32(), false);
			}
		}
		
		switch(id)
		{
		case 0:
			errorMessages.gameObject.SetActive(true);
			statistics.gameObject.SetActive(false);
			break;
		case 1:
			errorMessages.gameObject.SetActive(false);
			statistics.gameObject.SetActive(true);
			break;
		default:
			break;
		}
		
		// Asks the table to lay out its children again on its next update.
		subFilterTable.repositionNow = true;
	}
	
	private void OnDestroy() 
	{			
		LanguageWrapper.languageChangedEvent -= LocalizeLabels;
	}
	
	public void LocalizeLabels()
	{
		//TEXTS
		fpsLabel.text = Language.Get("%%TITLE_FPS");
		latencylabel.text = Language.Get("%%TITLE_LATENCY");
		errorMsglabel.text = Language.Get("%%TITLE_ERROR_MESSAGES");
		errorMsgHelper.text = Language.Get("%%TITLE_ERROR_MSG_HELPER");
		setAllUnreadLabel.text = Language.Get("%%BTN_SET_ALL_UNRREAD");

		CreateSubFilters();
	}
	
	public void CalculateValues()
	{
		if(gameEng == null)
			gameEng = GameEngine.Instance();
		
		float avg = 0;
		for(int i=0; i<gameEng.lastTenTimes.Count; i++)
		{
			avg += gameEng.lastTenTimes[i].Milliseconds + (gameEng.lastTenTimes[i].Seconds);	
		}
		// With no samples the float division is 0/0, so the label shows NaN.
		lantecyValue.text = (avg/gameEng.lastTenTimes.Count).ToString()+"ms";
		
		// With no errors, a localized "no errors" text is shown. Otherwise each message is listed
		// on its own line.
		if(gameEng.errorMessages.Count==0)
		{
			errorMsgValue.text = Language.Get("%%TITLE_ERROR_MSG_NO_ERRORS");
		}
		else
		{
			errorMsgValue.text = string.Empty;
		}
		for(int i=0; i < gameEng.errorMessages.Count; i++)
		{
			errorMsgValue.text += gameEng.errorMessages[i]+"\n";
		}
	}
	
	void Update() 
	{
		timeleft -= Time.deltaTime;
		// Frame rate of this frame scaled by timeScale. For example, 30 frames at deltaTime 1/60
		// with timeScale 1 each add 60, so the average is 60.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			// F0 rounds to a whole number with no decimals.
			string format = string.Format("{0:F0}",fps);
			fpsValue.text = format;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
	
	void CopyToClicboard()
	{
		LogError("DebugContentScript - CopyToClicboard");
		
		// TextEditor select-all and copy put the whole error text on the system clipboard.
		TextEditor te = new TextEditor();
		te.content = new GUIContent(errorMsgValue.text);
		te.SelectAll();
		te.Copy();
	}
	
	void SetAllToUnread()
	{
		// Calls SetMessageRead with false for each inbox message whose read field is 0 and skips
		// the others.
		List<InboxMessageData> inbox = gameEng.InboxMessages();
		for(int i=0; i<inbox.Count; i++)
		{
			if(inbox[i].read == 0)
			{
				gameEng.SetMessageRead(inbox[i].reportDBId, false);
			}
		}
	}
}
