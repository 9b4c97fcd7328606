/*
 * Hides its dialog until the engine raises currentTownOwnerChangedEvent, then shows the message
 * passed with it. Acknowledged opens the world map at the player's capital.
 */
using UnityEngine;

public class TownDestroyedDialogScript : GameBaseObject {

	public GameObject container;
	public UILabel messageContents;
	public UILabel buttonLabel;

	private bool isInitialized = false;

	void Awake() {
		LogError("TownDestroyedDialogScript - Awake");
		// The flag keeps the subscription and setup from running twice when Initialize calls
		// Awake.
		if (!isInitialized) {
			container.SetActive(false);
			GameEngine.Instance().currentTownOwnerChangedEvent += Initialize;
			buttonLabel.text = Language.Get("%%TITLE_TO_WORLD_MAP");
			isInitialized = true;
		}
	}

	void OnDestroy() {
		if (GameEngine.Instance() != null) {
			GameEngine.Instance().currentTownOwnerChangedEvent -= Initialize;
		}
	}

	void Initialize(string message) {
		LogError("TownDestroyedDialogScript::Initialize");
		if (!isInitialized) {
			Awake();
		}
		container.SetActive(true);
		messageContents.text = message;
	}

	void Acknowledged() {
		GameEngine.Instance().OpenMapToLocation(GameEngine.Instance().CapitalDetails().townX, GameEngine.Instance().CapitalDetails().townY, GameEngine.Instance().PlayerId(), true, false);
	}

}
