/*
 * Mission list row. Start finds its parent UITable, the panel above that table, and the row's own
 * index among the table's children. ResizeCollider enlarges the row's collider for the expanded
 * view and springs the panel so the row is in view. ResizeCollider2 shrinks the collider back and
 * springs the panel to the top.
 */
using UnityEngine;
using System.Collections;

public class MissionListItemScript : MonoBehaviour {

	public ButtonInitScript claimButton;
	public UILabel shortLabel;
	public UILabel longLabel;
	public UILabel summaryLabel;
	public UITable listTable;
	public Transform listPanel;
	public int result;
	public UILabel rewardLabel;
	
	// Rewards
	public UILabel rewIron;
	public UILabel rewMana;
	public UILabel rewMoney;
	public UILabel rewMoonstone;
	public UILabel rewStone;
	public UILabel rewWheat;
	public UILabel rewWood;
	public UILabel rewSpecial;
	
	// Source of the information
	private ArrayList myMissions;
	private MissionEngine missionEngine;
	

// Use this for initialization
	void Start () {
		listTable = transform.parent.GetComponent<UITable>();
		listPanel = listTable.transform.parent.GetComponent<Transform>();
		// FindIndex gives -1 if the row is not among the children; the index drives the scroll
		// offset in ResizeCollider.
		result = listTable.children.FindIndex(
    		delegate(Transform listItem){ return listItem == this.transform; }
		);
	}
	
	public void ResizeCollider(){
		BoxCollider boxCollider = transform.GetComponent<BoxCollider>();
		
		boxCollider.size = new Vector3(750,375,1);
		boxCollider.center = new Vector3(0,-165,0);
		
		// Offsets are 60 per row. For row 5 of 10 the panel moves to 60*(5-1)=240; for the last
		// row, index 9, it moves one row less, to 420; rows 0 and 1 stay at 0.
		if(result == listTable.children.Count - 1 && result > 1)
			SpringPanel.Begin(listPanel.gameObject, new Vector3(0, (60) * (result - 2), 0), 4);
		else if(result > 1)
			SpringPanel.Begin(listPanel.gameObject, new Vector3(0, (60) * (result - 1), 0), 4);
		else
			SpringPanel.Begin(listPanel.gameObject, new Vector3(0, 0, 0), 4);
	}
	public void ResizeCollider2(){
		BoxCollider boxCollider = transform.GetComponent<BoxCollider>();
		
		// Restores the collapsed row size, centered on the row.
		boxCollider.size = new Vector3(750,50,1);
		boxCollider.center = new Vector3(0,0,0);
		
		SpringPanel.Begin(listPanel.gameObject, new Vector3(0, 0, 0), 4);
	}
}
