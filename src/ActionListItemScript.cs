/*
 * A list entry that shows one moving army: its status icon, its arrival text and an expandable
 * detail panel. Start reads the army's state, sets the icon and, for an army with a positive
 * arrival time and a non-zero state, hooks UpdateTimer to the game clock's one-second tick;
 * OnDestroy removes that hook. Each tick refreshes the countdown and sets the icon again whenever
 * the state byte changes. HideShowToggle and ScalerAnimationFinished share panelOpen to keep the
 * list divider in step with the tween.
 */
using UnityEngine;
using System;

public class ActionListItemScript : GameBaseObject
{
	public UILabel armyTargetLabel;
	public UILabel armyTimeRemainingLabel;
	public UILabel armyTargetOwner;
	public UILabel battlePowerLabel;
	public UILabel lootCapacityLabel;
	public UILabel coordinateLabel;
	public UILabel injuredLabel;
	public UILabel uninjuredlabel;
	public UILabel lootLabel;
	/// <summary>
	/// When true, the label shows a countdown refreshed each second; when false, it shows a fixed
	/// clock time of arrival.
	/// </summary>
	private bool toggleTimerRemainingTime = true;
	public UIGrid armyUnitGrid;
	public UIGrid armyHealthyGrid;
	public UIGrid armyWoundedGrid;
	public UIGrid armyLootGrid;
	public GameObject armyHealthyItem;
	public GameObject armyWoundedItem;
	public GameObject armyLootItem;
	public UISprite statusIconBackground;
	public UISprite statusIcon;
	public UISprite listDivider;
	public UISprite background;
	public UISprite healthyBackground;
	public UISprite woundedBackground;
	public UISprite lootBackground;
	public UISprite hiddenBackground;

	public ButtonInitScript sendBackButton;
	public ButtonInitScript playerButton;
	private Color warningColor = new Color32(255,75,75,255);
	private Color safeColor = new Color32(126,185,255,255);
	private Color returningColor = new Color32(160,231,27,255);

	private UIButtonTween scaler;
	private bool panelOpen;
	public ButtonInitScript timeToggle;
	public ArmyDetails myArmy;
	public GameEngine gameEngine;
	/// <summary>
	/// Last state passed to SetStatusType, so UpdateTimer sets the icon again only when the army's
	/// state differs from it.
	/// </summary>
	private byte initStatus;

	// Use this for initialization
	void Start ()
	{
		if(myArmy != null && myArmy.armyData.timeAtDestination > 0 && myArmy.armyData.state != 0)
		{
			gameEngine.GameTime().OneSecChanged += UpdateTimer;
		}
		if(myArmy !=null)
		{ 
			initStatus = myArmy.armyData.state;
			SetStatusType(initStatus);
		}
		
		scaler = gameObject.GetComponent<UIButtonTween>();
	}

	void OnDestroy()
	{
		if(gameEngine != null)
		{
			gameEngine.GameTime().OneSecChanged -= UpdateTimer;
		}
	}

	/// <summary>
	/// Showing or hiding sets the row's y scale to 1 or 0, so the row collapses while x and z stay
	/// at 1.
	/// </summary>
	public void ShowHealthy(bool show)
	{
		if(show)
		{
			armyHealthyItem.transform.localScale = new Vector3(1f,1f,1f);
		}
		else
		{
			armyHealthyItem.transform.localScale = new Vector3(1f,0f,1f);
		}
	}
	
	public void ShowWounded(bool show)
	{
		if(show)
		{
			armyWoundedItem.transform.localScale = new Vector3(1f,1f,1f);
		}
		else
		{
			armyWoundedItem.transform.localScale = new Vector3(1f,0f,1f);
		}
	}
	
	public void ShowLoot(bool show)
	{
		if(show)
		{
			armyLootItem.transform.localScale = new Vector3(1f,1f,1f);
		}
		else
		{
			armyLootItem.transform.localScale = new Vector3(1f,0f,1f);
		}
	}

	public void UpdateTimer()
	{
		if(myArmy != null)
		{
			// In arrival-time mode the label is left as ToggleTimer wrote it, because that time
			// does not change from tick to tick.
			if(toggleTimerRemainingTime)
			{
				armyTimeRemainingLabel.text = myArmy.TimeRemainingString();
			}
			if(initStatus != myArmy.armyData.state)
			{
				initStatus = myArmy.armyData.state;
				SetStatusType(initStatus);
			}
		}
	}

	void HideShowToggle()
	{
		LogError("ActionListItemScript - HideShowToggle: is visible: "+panelOpen);
		// Logging happens before the flip, so it reports the state the panel is leaving.
		panelOpen = !panelOpen;
		if(panelOpen)
		{
			// The divider is hidden as soon as the panel opens; it comes back only in
			// ScalerAnimationFinished once a close has finished.
			listDivider.enabled = false;
			hiddenBackground.color = background.color;
		}
		scaler.Play(panelOpen);
	}

	public void ToggleTimer(bool showRemaining)
	{
		toggleTimerRemainingTime = showRemaining;
		if(!showRemaining && myArmy != null)
		{
			DateTime currServerTime = gameEngine.GameTime().GetCurrentGameTime();
			// Arrival time is current game time plus the remaining seconds: with 90 seconds left
			// at 14:00:00 the label reads 14:01:30, in the selected time format.
			armyTimeRemainingLabel.text = currServerTime.AddSeconds(gameEngine.RemainingTime(myArmy.armyData.timeAtDestination)).ToString(LanguageWrapper.GetSelectedTimeFormat(true));
		}
		else if(myArmy != null)
		{
			armyTimeRemainingLabel.text = myArmy.TimeRemainingString();
		}
	}

	/// <summary>
	/// Types 2, 3, 30, 31 and any type not listed read myArmy, so it must be set before calling;
	/// 10, 11 and 50 to 53 do not.
	/// </summary>
	public void SetStatusType(byte type)
	{
		string spriteName = string.Empty;
		if(type == 3)
		{
			spriteName = "RaidIcon";
			if(!myArmy.isPlayerArmy)
			{
				statusIcon.color = warningColor;
			}
			else
			{
				statusIcon.color = Color.white;
			}
		}
		else if(type == 2)
		{
			spriteName = "AttackIcon";
			if(!myArmy.isPlayerArmy)
			{
				statusIcon.color = warningColor;
			}
			else
			{
				statusIcon.color = Color.white;
			}
		}
		else if(type == 11)
		{
			spriteName = "RaidIcon";
			statusIcon.color = warningColor;
		}
		else if(type == 10)
		{
			spriteName = "AttackIcon";
			statusIcon.color = warningColor;
		}
		else if(type >= 50 && type <= 53)
		{
			spriteName = "MissionIcon";
			statusIcon.color = Color.white;
		}
		else if(type == 30 || type == 31)
		{
			spriteName = "IconUnitCaravan";
			// Example: type 31 on another player's army gets safeColor, while on the player's own
			// army it gets returningColor.
			if(!myArmy.isPlayerArmy)
			{
				statusIcon.color = safeColor;
			}
			else if(type == 31)
			{
				statusIcon.color = returningColor;
			}
			else
			{
				statusIcon.color = Color.white;
			}
		}
		else if(myArmy.isReinforcement || !myArmy.isReturning)
		{
			spriteName = "ShieldForShieldTime";
			if(myArmy.isReinforcement)
			{
				statusIcon.color = safeColor;
			}
			else
			{
				statusIcon.color = Color.white;
			}
		}
		else
		{
			spriteName = "ReturningTroopsManIcon";
			statusIcon.color = Color.white;
		}

		statusIcon.spriteName = spriteName;
	}

	void ScalerAnimationFinished()
	{
		LogError("ActionListItemScript - ScalerAnimationFinished: is visible: "+panelOpen);
		// Runs at the end of the tween in either direction, so the divider shows again only after
		// a close has finished.
		listDivider.enabled = !panelOpen;
	}
}

public class ActionUnitItemScript : GameBaseObject
{
	public UILabel unitCountLabel;
	public UILabel heroCountLabel;
	public UISprite classIcon;
	public UISprite iconBorder;
	public UISprite heroIcon;
}
