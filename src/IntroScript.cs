/*
 * Runs the intro sequence while the village scene loads in the background with its activation held
 * back. LateUpdate waits for the header time and starts the intro animation once. When the header
 * has faded out it moves to the text state. When the animation raises its end event, IntroEnded
 * switches to Finished. Once the end panel is fully opaque a timer runs down and then lets the
 * loaded scene activate, except in the RnD build.
 */
using UnityEngine;
using System.Collections;

public class IntroScript : MonoBehaviour {
	private enum IntroState { StartIntro, Presents, GameName, FirstText, SecondText, ThirdText, Finished };

	public bool RnDVersion = false;

	public IntroBlast introAnimation;
	public UIPanel introHeader;
	public UIPanel introPanel;
	public UIPanel endPanel;
	public UILabel introText;
	public GameObject introBaseContainer;
	/// <summary>
	/// This time is also the wait in seconds before the intro animation starts, because Start
	/// copies it into textTimerSeconds.
	/// </summary>
	public float introHeaderTime = 3f;

	public float timeToShowText = 5f;

	private SimplePanelAlphaFader introPanelFader;
	private SimplePanelAlphaFader introTextFader;
	private SimplePanelAlphaFader entroPanelFader;
	private IntroState currentState = IntroState.StartIntro;
	
	private float textTimerSeconds = 5f;

	private bool villageLoaded = false;
	private bool fadingOut = false;

	private AsyncOperation villageLoader;
	private bool villageCanBeActivated = false;

	void Awake() {
		// Outside the RnD build, a scene with no object tagged GameEngine sends the player to
		// scene 0.
		if (!RnDVersion && GameObject.FindGameObjectWithTag("GameEngine") == null) {
			//We only start game if we are not in RnD version and if we are in correct scene//
			Application.LoadLevel(0);
		}
	}
	// Use this for initialization
	void Start () {
		introAnimation.introEnd += IntroEnded;
		introPanelFader = introHeader.GetComponent<SimplePanelAlphaFader>();
		introTextFader = introPanel.GetComponent<SimplePanelAlphaFader>();
		entroPanelFader = endPanel.GetComponent<SimplePanelAlphaFader>();

		textTimerSeconds = introHeaderTime;
		StartCoroutine(LoadVillageScene());
		
	}

	IEnumerator LoadVillageScene() {
		// Scene 3 loads asynchronously. With allowSceneActivation false, loading stops short of
		// switching scenes until LateUpdate allows it.
		villageLoader = Application.LoadLevelAsync(3);
		villageLoader.allowSceneActivation = false;
		yield return villageLoader;
	}

	void LateUpdate() {
		if (!villageLoaded) {
			if (currentState == IntroState.StartIntro) {
				textTimerSeconds -= Time.deltaTime;
				// The startBool check makes the header fader and the animation start only once,
				// even though the timer keeps falling below zero.
				if (textTimerSeconds <= 0f && !introAnimation.startBool) {
					introPanelFader.enabled = true;
					introAnimation.gameObject.SetActive(true);
					introAnimation.startBool = true;
				}
				
				// Once the header panel has faded out, it is hidden and the state jumps to
				// FirstText.
				if (introHeader.alpha <= 0f) {
					introHeader.gameObject.SetActive(false);
					currentState = IntroState.FirstText;
				}
			} else if (currentState == IntroState.Finished) {
				// The timer runs only while the end panel is fully opaque, and its fader is
				// stopped so the panel stays visible.
				if (endPanel.alpha == 1f) {
					textTimerSeconds -= Time.deltaTime;
					entroPanelFader.enabled = false;
				}
				if (textTimerSeconds <= 0f) {
					// The timer is reset to 10 seconds before activation is allowed. In the RnD
					// build activation stays false, so the intro scene remains.
					textTimerSeconds = 10f;
					villageLoader.allowSceneActivation = !RnDVersion;
				}
			}
		}
	}

	/// <summary>
	/// Each call resets the text timer, fades the text panel in and moves one state forward with
	/// its text. A call in the Finished state only restarts the fade.
	/// </summary>
	void ChangeState() {
		textTimerSeconds = timeToShowText;
		introTextFader.isReverse = false;
		introTextFader.enabled = true;

		if (currentState == IntroState.StartIntro) {
			currentState = IntroState.Presents;
			introText.text = "Ixmetro Games Presents";
		} else if (currentState == IntroState.Presents) {
			currentState = IntroState.GameName;
			introText.text = "Magic";
		} else if (currentState == IntroState.GameName) {
			currentState = IntroState.FirstText;
			introText.text = "Ain't";
		} else if (currentState == IntroState.FirstText) {
			currentState = IntroState.SecondText;
			introText.text = "What it";
		} else if (currentState == IntroState.SecondText) {
			currentState = IntroState.ThirdText;
			introText.text = "Used to be!";
		} else if (currentState == IntroState.ThirdText) {
			currentState = IntroState.Finished;
			introText.text = "This is your story... Shows until village is loaded";
		}
	}

	/// <summary>
	/// The handler unsubscribes itself, so it runs at most once. It then starts the end panel fade,
	/// and LateUpdate begins the 1 second countdown once that panel is fully opaque.
	/// </summary>
	void IntroEnded() {
		introAnimation.introEnd -= IntroEnded;
		currentState = IntroState.Finished;
		textTimerSeconds = 1f;
		entroPanelFader.enabled = true;
	}
}
