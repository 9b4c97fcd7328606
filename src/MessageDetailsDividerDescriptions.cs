/*
 * Fills a battle-detail divider's column header labels with localized text at start. Each label is
 * optional and is skipped when unassigned, so one script serves prefabs that show only some
 * columns.
 */
using UnityEngine;

public class MessageDetailsDividerDescriptions : MonoBehaviour {
	
	public UILabel xp;
	public UILabel hp;
	public UILabel survived;
	public UILabel wounded;
	public UILabel died;
	public UILabel soldiers;
	public UILabel heroes;
	
	void Start () {
		if(survived != null) 
			{ survived.text = Language.Get("%%HEADER_UNITS_ACTIVE"); }
		
		if(wounded != null) 
			{ wounded.text = Language.Get("%%HEADER_WOUNDED"); }
		
		if(died != null) 
			{ died.text = Language.Get("%%HEADER_DIED"); }
		
		if(xp != null) 
			{ xp.text = Language.Get("%%PREFIX_EXPERIENCE_SHORT"); }
		
		if(hp != null) 
			{ hp.text = Language.Get("%%PREFIX_HITPOINTS_HP"); }
		
		if(soldiers != null) 
			{ soldiers.text = Language.Get("%%UNIT_HEADER_SOLDIERS"); }
		
		if(heroes != null) 
			{ heroes.text = Language.Get("%%UNIT_HEADER_HEROES"); }
	}
}
