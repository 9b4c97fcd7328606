/*
 * Logout button that sets its label text and shows or hides itself from the showLogoutOSD flag on
 * every view change. A click loads scene index 0.
 */
using UnityEngine;

public class LogoutOSD : OSD
{
	public UILabel labelLogout;
	
	
	void Start () {
		if (labelLogout == null) {
			Debug.LogError("labelLogout not assigned. Check the inspector!!", this);
		}
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit();
		}
		else {
			GuiTownViewInit();
		}
		gUIStateManager.GUIViewChanged += Refresh;
		labelLogout.text = "Logout";
		Refresh();
	}
	
	/// <summary>
	/// Removes the view-change handler so the state manager keeps no reference to this destroyed
	/// button.
	/// </summary>
	void OnDestroy () {
		if (gUIStateManager != null) {
			gUIStateManager.GUIViewChanged -= Refresh;
		}
	}

	void Update () {

	}

	void OnClick()
	{
		Application.LoadLevel (0);
	}

	private void Refresh () {
		if (gUIStateManager.showLogoutOSD) {
			visibility = true;
		} else {
			visibility = false;
		}
		thisObject.SetActive (visibility);
	}
}
