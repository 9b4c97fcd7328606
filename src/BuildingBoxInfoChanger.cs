/*
 * A UI element shown only while the player views their own town. Start subscribes SetVisibility to
 * the town server's data-changed event and applies it once at once. OnDestroy unsubscribes if the
 * landscape still exists. Clicking it asks the engine to advance the building info status.
 */
using UnityEngine;


public class BuildingBoxInfoChanger : GameBaseObject {
    public BuildingBoxInfoChanger() {
    }
	// Use this for initialization
	void Start () {
        // register to listen to data changes of the town
        GameObject landscape = GameObject.FindGameObjectWithTag("Landscape");
        landscape.GetComponent<TownGameServer>().TownDataChanged += new 
		TownGameServer.TownDataUpdatedEventHandler(SetVisibility);
        SetVisibility();
	}

    void OnDestroy() {
        GameObject landscape = GameObject.FindGameObjectWithTag("Landscape");
        if (landscape!=null) {
            landscape.GetComponent<TownGameServer>().TownDataChanged -= new 
            TownGameServer.TownDataUpdatedEventHandler(SetVisibility);
        }
    }
	// Update is called once per frame
	void Update () {

	}
    void OnClick()
    {
        GameEngine.Instance().IncreaseBuildingInfoStatus();
    }
    void SetVisibility() {
        if (GameEngine.Instance().IsMyTown()==false) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
        }
    }
}
