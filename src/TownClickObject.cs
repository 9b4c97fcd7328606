/*
 * Runs the click start, main and end steps only when the Landscape object's TownGameServer reports
 * a player-owned town, looking the server up on first click if Init did not.
 */
using UnityEngine;

public class TownClickObject : ClickObject {

	protected TownGameServer townServer;

	protected void Init () {
		townServer = GameObject.FindGameObjectWithTag ("Landscape").GetComponent<TownGameServer>();
		Log("Town server is " + townServer);
	}

	public override void OnObjectClicked(){
		if( townServer == null ){
			townServer = GameObject.FindGameObjectWithTag ("Landscape").GetComponent<TownGameServer>();
		}
		Log("Town server is " + townServer);
		if( townServer.playerOwnedTown ){
			ObjectClickedStart();
			ObjectClicked();
			ObjectClickedEnd();
		}
	}
}
