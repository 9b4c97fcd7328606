/*
 * Keeps the report-bug button's label in the current language and relabels it on each language
 * change. Pressing the button opens the localized community link.
 */
using UnityEngine;

public class BugButtonScript : MonoBehaviour 
{
	public UILabel buttonLabel;
	
	void Awake()
	{
		LanguageWrapper.languageChangedEvent += new LanguageChanged(LocalizeLabel);
		
		LocalizeLabel();
	}
		
	void OnDestroy()
	{
		LanguageWrapper.languageChangedEvent -= new LanguageChanged(LocalizeLabel);
	}
	
	void LocalizeLabel()
	{
		buttonLabel.text = Language.Get("%%BTN_REPORT_BUG");
	}
	
	public void GoToBug()
	{
		string bugReportString = Language.Get("%%LINK_COMMUNITY", "Links");
		Application.OpenURL(bugReportString);
	}
}
