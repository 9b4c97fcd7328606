/*
 * Shows how long remains until timeToReady and the clock time when it will be reached. The text is
 * refreshed every second through the engine's OneSecChanged event, which Start subscribes to and
 * OnDestroy releases.
 */
using UnityEngine;
using System;

public class InstantDialogScript : BaseDialogElement
{
	public UILabel upgradeHeaderLabel;
	public UILabel upgradeDescriptionLabel;
	public UILabel costMoonstoneLabel;
	public UILabel timeToReadyLabel;
	/// <summary>
	/// Passed to the engine's RemainingTime. It needs to be set before Start, which formats the
	/// label right away.
	/// </summary>
	public uint timeToReady;

	private GameEngine gameEngine;
	public GameObject benefitElement;
	public GameObject instantElement;
	
	public UILabel currentBenDescr;
	public UILabel currentValue;
	public UILabel upgradeBenDescr;
	public UILabel upgradeValue;
	public UILabel upgradingBenDescr;
	public UILabel upgradingValue;
	
	void Start ()
	{
		if(upgradeHeaderLabel == null)
			LogWarning("InstantDialogScript::Start - Header label is NULL");
		if(upgradeDescriptionLabel == null)
			LogWarning("InstantDialogScript::Start - Description label is NULL");

		gameEngine = GameEngine.Instance();

		gameEngine.gameTime.OneSecChanged += SetRemainingTime;
		
		SetRemainingTime();
	}
	
	private void OnDestroy()
	{
		// Relies on Start having set gameEngine.
		gameEngine.gameTime.OneSecChanged -= SetRemainingTime;
	}

	private void SetRemainingTime()
	{
		TimeSpan buildTiemSpan = TimeSpan.FromSeconds(gameEngine.RemainingTime(timeToReady));
		// The finish time is computed before the negative span is clamped to zero, so a passed
		// deadline shows a clock time earlier than now.
		DateTime localTime = gameEngine.GameTime().GetCurrentGameTime().Add(buildTiemSpan);
		if (buildTiemSpan.TotalSeconds<0)
			buildTiemSpan = TimeSpan.FromSeconds(0);
		
		// Only hours, minutes and seconds are shown, so whole days are counted into the hours; 90000 s (1 day 1
		// h) shows as 25 h 0 m 0 s.
		string remainingTimeStr = string.Format(LanguageWrapper.GetShortTimeFormat(), ((int)buildTiemSpan.TotalHours), (buildTiemSpan.Minutes), (buildTiemSpan.Seconds));		
		timeToReadyLabel.text = remainingTimeStr + " / " + localTime.ToString("HH:mm");
	}
	
}
