/*
 * Popup for entering a new hero name. It reports the result through heroNameAccepted as (true,
 * name) when OK is pressed, or as (false, empty) when cancel or close is pressed. The popup does
 * not close itself, so the listener is expected to close it. Each frame, OK is enabled only while
 * the typed name is at least 3 characters long.
 */
using UnityEngine;

public class HeroNameChangeDialog : Popup
{
	public ButtonInitScript changeHeroNameButton;
	public UIInput heroNameInput;
	public UIInputExtender inputExt;
	public ButtonInitScript cancelButton;
	public ButtonInitScript closeButton;
	public delegate void HeroNameAccepted(bool accepted, string name);
	public event HeroNameAccepted heroNameAccepted;

	// Use this for initialization
	void Start ()
	{
		GuiCoreInit();
		GuiTownViewInit();

		UIInputExtender inputTest = heroNameInput.GetComponent<UIInputExtender>();
		// The extender is used only when it exists and is enabled. Otherwise the plain UIInput
		// text is read.
		if(inputTest != null && inputTest.enabled)
		{
			inputExt = inputTest;
		}

		changeHeroNameButton.buttonClickedEvent += ChangeHeroName;
		cancelButton.buttonClickedEvent += CloseDialog;

		GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%HERO_CHANGE_NAME_DIALOG_TITLE"));
		changeHeroNameButton.buttonLabel.text = Language.Get("%%BTN_OK");
		cancelButton.buttonLabel.text = Language.Get("%%BTN_CANCEL");
		closeButton.buttonClickedEvent += CloseDialog;
	}

	void Update()
	{
		if(inputExt != null)
		{
			// For example, "Al" keeps OK disabled, while "Ali" enables it.
			if(inputExt.GetText().Length >= 3)
			{
				changeHeroNameButton.GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				changeHeroNameButton.GetComponent<UIButton>().isEnabled = false;
			}
		}
		else
		{
			if(heroNameInput.text.Length >= 3)
			{
				changeHeroNameButton.GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				changeHeroNameButton.GetComponent<UIButton>().isEnabled = false;
			}
		}
	}

	private void ChangeHeroName(int btn)
	{
		// With no listener subscribed, pressing OK does nothing.
		if(heroNameAccepted == null)
		{
			return;
		}

		if(inputExt != null)
		{
			heroNameAccepted(true, inputExt.GetText());
		}
		else
		{
			heroNameAccepted(true, heroNameInput.text);
		}
	}

	private void CloseDialog(int btn)
	{
		if(heroNameAccepted != null)
		{
			heroNameAccepted(false, string.Empty);
		}
	}
}
