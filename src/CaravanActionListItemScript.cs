/*
 * Shows one caravan-list row for a single moving army. The owning dialog fills the labels and sets
 * myArmy and gameEngine before Start runs. Start then hooks the row to the game's one-second tick.
 * Each tick refreshes the time text and re-colors the status icon when the army's state byte
 * changes. The row can also expand and collapse through a button tween.
 */
using UnityEngine;
using System;

public class CaravanActionListItemScript : GameBaseObject {
	
	private const byte ARMYSTATE_HOME = 0;
	private const byte ARMYSTATE_TRADING = 30;
	private const byte ARMYSTATE_TRADING_RET = 31;

	public UILabel targetLabel;
	public UILabel timeRemainingLabel;
	public UILabel targetOwner;
	public UILabel coordinateLabel;
	public UIGrid unitGrid;
	public UISprite statusIconBackground ;
	public UISprite statusIcon;
	public UISprite listDivider;
	public UISprite background;
	public UISprite hiddenBackground;
	public ButtonInitScript playerCardButton;
	private UIButtonTween scaler;
	private bool panelOpen = false;
	public ButtonInitScript timeToggle;
	public ArmyDetails myArmy;
	public GameEngine gameEngine;
	private bool toggleTimerRemainingTime = true;
	private byte initStatus = 0;
	private Color warningColor = new Color32 (255, 75, 75, 255);
	private Color safeColor = new Color32 (126, 185, 255, 255);
	private Color returningColor = new Color32(160, 231, 27, 255);
	
	void Start () {

		if (myArmy != null && myArmy.armyData.timeAtDestination > 0 &&
			myArmy.armyData.state != ARMYSTATE_HOME) {
			// The tick is only subscribed when the army has a destination time and isn't at home;
			// otherwise the label changes only through ToggleTimer.
			gameEngine.GameTime().OneSecChanged += new GameTime.OneSecTimerEventHandler(UpdateTimer);
		}
		if (myArmy != null) {
			initStatus = myArmy.armyData.state;
			SetStatusType(initStatus);
		}
		scaler = this.gameObject.GetComponent<UIButtonTween> ();
	}

	void OnDestroy() {
		if(gameEngine != null) {
				gameEngine.GameTime().OneSecChanged -= new GameTime.OneSecTimerEventHandler(UpdateTimer);
  		}
	}
	
	private void HideShowToggle() {
		LogError("ActionListItemScript - HideShowToggle: is visible: "+panelOpen);
		panelOpen = !panelOpen;
		if (panelOpen) {
			listDivider.enabled = false;
			hiddenBackground.color = background.color;
		}
		// The tween plays forward to open and backward to close. The divider is hidden at once on
		// open but only shown again in ScalerAnimationFinished.
		scaler.Play (panelOpen);
	}
	
	private void ScalerAnimationFinished() {
		LogError("ActionListItemScript - ScalerAnimationFinished: is visible: "+panelOpen);
		listDivider.enabled = !panelOpen;
	}


	public void UpdateTimer() {
		if(myArmy != null) {
			if(toggleTimerRemainingTime) {
				timeRemainingLabel.text = myArmy.TimeRemainingString();
			}

			// initStatus caches the last state shown, so the icon is reset only on a change, e.g.
			// from 30 to 31.
			if(initStatus != myArmy.armyData.state) {
				initStatus = myArmy.armyData.state;
				SetStatusType(initStatus);
			}
		}
	}

	public void ToggleTimer(bool showRemaining) {
		toggleTimerRemainingTime = showRemaining;

		if(!showRemaining && myArmy != null) {
			DateTime serverTime = gameEngine.GameTime().GetCurrentGameTime();
			// Absolute mode shows the current server time plus the seconds left until
			// timeAtDestination, in the localized short date-time format.
			timeRemainingLabel.text = serverTime.AddSeconds(gameEngine.RemainingTime(myArmy.armyData.timeAtDestination)).ToString(LanguageWrapper.GetShortDateTimeFormat());
		}
		else if (myArmy != null) {
			timeRemainingLabel.text = myArmy.TimeRemainingString();
		}
	}	
	
	public void SetStatusType(byte type) {
		// Only the two trading states change the icon; any other state leaves the sprite and color
		// as they are. The player's own caravans are white in state 30 and returningColor in 31;
		// other players' caravans get safeColor.
		if (type == ARMYSTATE_TRADING || type == ARMYSTATE_TRADING_RET) {
			statusIcon.spriteName = "IconUnitCaravan";
			if(myArmy.isPlayerArmy) {
				if(type == ARMYSTATE_TRADING_RET) {
					statusIcon.color = returningColor;
				}
				else {
					statusIcon.color = Color.white;
				}
			}
			else {
				statusIcon.color = safeColor;
			}
		}
	}
	
}
