/*
 * Clickable hero that turns its camera on when clicked, shrinks itself, and turns the camera off
 * when the optional exit button fires.
 */
using UnityEngine;

public class HeroController : ClickObject
{
	public Camera heroCamera;

	public ButtonInitScript exitButton;

	private void Start()
	{
		if (this.exitButton != null)
		{
			// Without an exit button assigned, nothing in this class turns the camera off again.
			this.exitButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.ExitControllerMode);
		}
	}

	private void ExitControllerMode(int btn)
	{
		this.Log("Hero :: Exit Controller Mode");
		this.heroCamera.enabled = false;
	}

	protected override void ObjectClicked()
	{
		this.Log("HeroClicked");
		this.heroCamera.enabled = true;
		base.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
	}
}
