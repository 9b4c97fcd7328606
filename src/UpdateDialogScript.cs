/*
 * Shows a localized update notice whose button handler quits the application.
 */
using UnityEngine;

public class UpdateDialogScript : Popup {
	public UILabel headerLabel;
	public UILabel updateTextLabel;
	public UILabel buttonLabel;

	// Use this for initialization
	void Start () {
		headerLabel.text = Language.Get("%%UPDATE_AVAILABLE_HEADER");
		updateTextLabel.text = Language.Get("%%UPDATE_AVAILABLE");
		buttonLabel.text = Language.Get("%%UPDATE");
	}

	/// <summary>
	/// Application.Quit does nothing inside the Unity editor.
	/// </summary>
	void ButtonClicked ()
	{
		LogError("UpdateAvailableDialog - Button clicked");
		Application.Quit();
	}
}
