/*
 * Popup that fills a scout report's labels from an InboxMessageData. Awake runs the world or town
 * GUI init for the current view state and sets the fixed titles. SetDetails then shows each
 * resource net of the stash, adds an icon item per soldier class with a running total, and shows
 * the wall level. uint.MaxValue marks a value as unknown and is shown as "?".
 */
using UnityEngine;

public class ScoutDetails : Popup
{
	public UILabel resourcesLabel;

	public UILabel lumberLabel;

	public UILabel stoneLabel;

	public UILabel ironLabel;

	public UILabel unitsLabel;

	public UILabel totalUnitsLabel;

	public UIGrid unitsGrid;

	public GameObject armyUnitItemPrefab;

	public UILabel wallsLabel;

	public UILabel wallsValue;

	private InboxMessageData scoutData;

	private void Awake()
	{
		base.GuiCoreInit();
		if (this.gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			base.GuiWorldViewInit();
		}
		else
		{
			base.GuiTownViewInit();
		}
		this.resourcesLabel.text = Language.Get("%%TITLE_RESOURCES");
		this.unitsLabel.text = Language.Get("%%NAME_SOLDIERS");
		this.wallsValue.text = string.Empty;
	}

	public void SetDetails(InboxMessageData data)
	{
		// A null report leaves the labels as Awake set them.
		if (data == null)
		{
			return;
		}
		this.scoutData = data;
		ReportInfoGetJSONMessage.ReportScout scoutInfo = data.details.scoutInfo;
		if (scoutInfo.lumber != 4294967295u)
		{
			if (scoutInfo.stash != 4294967295u)
			{
				// The stash is subtracted and floored at zero so the uint cannot wrap: lumber 300
				// with stash 500 shows 0, and with stash 100 shows 200. An unknown stash leaves
				// the value unchanged.
				if (scoutInfo.lumber < scoutInfo.stash)
				{
					scoutInfo.lumber = 0u;
				}
				else
				{
					scoutInfo.lumber -= scoutInfo.stash;
				}
			}
			this.lumberLabel.text = scoutInfo.lumber + string.Empty;
		}
		else
		{
			this.lumberLabel.text = "?";
		}
		if (scoutInfo.stone != 4294967295u)
		{
			if (scoutInfo.stash != 4294967295u)
			{
				if (scoutInfo.stone < scoutInfo.stash)
				{
					scoutInfo.stone = 0u;
				}
				else
				{
					scoutInfo.stone -= scoutInfo.stash;
				}
			}
			this.stoneLabel.text = scoutInfo.stone + string.Empty;
		}
		else
		{
			this.stoneLabel.text = "?";
		}
		if (scoutInfo.iron != 4294967295u)
		{
			if (scoutInfo.stash != 4294967295u)
			{
				if (scoutInfo.iron < scoutInfo.stash)
				{
					scoutInfo.iron = 0u;
				}
				else
				{
					scoutInfo.iron -= scoutInfo.stash;
				}
			}
			this.ironLabel.text = scoutInfo.iron + string.Empty;
		}
		else
		{
			this.ironLabel.text = "?";
		}
		uint num = 0u;
		for (int i = 0; i < scoutInfo.soldiers.Length; i++)
		{
			// Only indices 1 through 8 get an item; index 0 and anything past 8 are skipped.
			// Unknown counts show "?" and add nothing to the total.
			if (i > 0 && i < 9)
			{
				ActionUnitItemScript component = NGUITools.AddChild(this.unitsGrid.gameObject, this.armyUnitItemPrefab).GetComponent<ActionUnitItemScript>();
				component.classIcon.spriteName = this.defs.HeroUnitIconSmallName(i);
				if (scoutInfo.soldiers[i] != 4294967295u)
				{
					component.unitCountLabel.text = scoutInfo.soldiers[i] + string.Empty;
					num += scoutInfo.soldiers[i];
				}
				else
				{
					component.unitCountLabel.text = "?";
				}
				component.heroCountLabel.text = string.Empty;
				component.heroIcon.enabled = false;
			}
		}
		this.unitsGrid.Reposition();
		this.totalUnitsLabel.text = num + string.Empty;
		// 255 marks the wall level as unknown, which shows "?" in the walls text and an empty
		// value.
		if (scoutInfo.walls != 255)
		{
			this.wallsLabel.text = LanguageWrapper.GetWallname(scoutInfo.walls);
			this.wallsValue.text = Language.Get("%%NAME_LEVEL") + ": " + scoutInfo.walls;
		}
		else
		{
			this.wallsLabel.text = string.Format(Language.Get("%%SCOUT_REPORT_WALLS"), "?");
			this.wallsValue.text = string.Empty;
		}
	}
}
