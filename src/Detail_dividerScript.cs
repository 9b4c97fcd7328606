using UnityEngine;

/// <summary>
/// Holds references to a title label and a top divider sprite; it has no behaviour of its own.
/// </summary>
public class Detail_dividerScript : MonoBehaviour {
    public UILabel title;
    public UISprite topDivider;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
