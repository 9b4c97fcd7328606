/*
 * Builds a popup that lists the player's cities, one prefab row per town, and wires each row's
 * button to switch to that town. Switching closes all dialogs. In world view it also moves the
 * camera to the new town and requests the world tiles around it.
 */
using UnityEngine;
using System.Collections;

public class TownListDialogScript : Popup {
	public GameObject townListItemPrefab;
	
	public UILabel dialogTitle;
	public UITable townList;
	
	void Start() {
		GuiCoreInit();
        Init();
		dialogTitle.text = Language.Get("%%TITLE_TOWN_LIST");
		PopulateTownList();
	}
	
	void PopulateTownList() {
		ArrayList playerTowns = gameEngine.WorldTowns().PlayerCities();
		foreach (TownInfo temp in playerTowns) {
			TownListItemScript item = NGUITools.AddChild(townList.gameObject, townListItemPrefab).GetComponent<TownListItemScript>();
			item.townNameLabel.text = temp.name;
			// The button id carries the city index, so GoToTown receives it directly as townIndex.
			item.goToButton.buttonId = temp.playerCityIndex;
			item.goToButton.buttonClickedEvent += GoToTown;
			
			// Row colours alternate by city index: index 2 gets the even colour and index 3 the
			// odd one.
			if (temp.playerCityIndex % 2 == 0) {
				item.background.color = UIFontStyle.SpriteListItemEvenColor;
			}
			else {
				item.background.color = UIFontStyle.SpriteListItemOddColor;
			}
		}
	}
	
	public void GoToTown(int townIndex) {
		LogError("TownListDialogScript - Go to town");
		gameEngine.WorldTowns().SwitchCurrentTown((byte)townIndex);
		uiManager.ClearAllDialogs();
		if(gUIStateManager.state == ViewStates.viewStates.worldView) {
			WorldMapEngine worldMap = WorldMapEngine.Instance();
			if (worldMap != null) {
                worldMap.MoveCameraToLocation(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), false);
            }
			
			Vector2 vec = new Vector2(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
			gameEngine.CheckAndGetWorldTiles(vec, false);
		}
	}
}
