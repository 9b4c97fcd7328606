using UnityEngine;

/// <summary>
/// Clearing checkBoxer unloads unused assets once, then it resets itself.
/// </summary>
public class RemoveExcess : MonoBehaviour {

	public bool checkBoxer = true;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(!checkBoxer)
		{
			Resources.UnloadUnusedAssets();
			checkBoxer = true;
		}
		
	}


}
