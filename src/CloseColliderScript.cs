using UnityEngine;

public class CloseColliderScript : OSD 
{
	private TownUIManager townUIManager;
	
	// Use this for initialization
	void Start () 
	{
		GuiCoreInit();
		GuiTownViewInit();

		townUIManager = townGameServer.GetComponent<TownUIManager>();
		
		// Need to do the below because UIPanel scale doesn't get applied to the children in neogui
		collider.transform.localScale 
			= new Vector3(Screen.width, Screen.height, -1);
	}	
	
	public void OnClick()
	{
		Log ("CloseColliderScript::OnClick");
		townUIManager.RemoveCurrentDialog();
	}
	
}
