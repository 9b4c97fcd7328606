using UnityEngine;

public class RndErrorScreen : GameBaseObject {

	public UILabel description;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Calling this also makes the screen visible, then replaces its text.
	/// </summary>
	public void SetMessage(string text){
		Log ("RndErrorScreen::SetMessage");
		gameObject.SetActive (true);
		description.text = text;
	}

	void Close(){
		gameObject.SetActive (false);
	}
}
