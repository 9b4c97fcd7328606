/*
 * Shows a hero's name and status text. It refreshes on the hero's update event and re-reads itself
 * every second while the hero is traveling.
 */
using UnityEngine;

public class HeroDetailsElement : BaseDialogElement
{
	public HeroDetails myDetails;
	public UILabel heroDetailsLabel;
	public UILabel heroDetailsDescLabel;

	void Start()
	{
		if(myDetails != null)
		{
			myDetails.heroUpdateEvent += Refresh;
		}
	
		Refresh();
	}

	void OnDestroy()
	{
		if(myDetails != null)
		{
			myDetails.heroUpdateEvent -= Refresh;
		}
	}

	private void Refresh()
	{
		if(myDetails != null)
		{
			// Schedules another call one second later while time to destination is positive, which
			// keeps the status text current.
			if(myDetails.time_to_destination > 0)
			{
				Invoke("Refresh", 1);
			}

			heroDetailsDescLabel.text = myDetails.HeroStatusString(true);
			heroDetailsLabel.text = myDetails.heroName;
		}
	}
}
