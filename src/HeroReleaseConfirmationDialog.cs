/*
 * A confirmation dialog that reports the player's choice through the heroDisbandAccepted event.
 * Awake hooks the OK and Cancel buttons and sets their localized labels, so OK raises the event
 * with true and Cancel with false. SetTitle writes to ownTitle when it is assigned, otherwise to
 * the DialogCore on the same object.
 */
using UnityEngine;

public class HeroReleaseConfirmationDialog : MonoBehaviour 
{
    public UILabel description;
    public ButtonInitScript okButton;
    public ButtonInitScript cancelButton;
    public UILabel ownTitle;

    public delegate void HeroDisbandAccepted(bool accepted);
    public event HeroDisbandAccepted heroDisbandAccepted;

    void Start()
	{		
	}

    void Awake()
    {
        okButton.buttonClickedEvent += Accept;
        cancelButton.buttonClickedEvent += Cancel;

        okButton.buttonLabel.text = Language.Get("%%BTN_OK");
        cancelButton.buttonLabel.text = Language.Get("%%BTN_CANCEL");
    }

    void OnDestoy()
    {
        okButton.buttonClickedEvent -= Accept;
        cancelButton.buttonClickedEvent -= Cancel;
    }

    void Accept(int id)
    {
        // With no subscribers the event is null, so the check makes a click do nothing instead of
        // throwing.
        if (heroDisbandAccepted != null)
            heroDisbandAccepted(true);
    }

    void Cancel(int id)
    {
        if (heroDisbandAccepted != null)
            heroDisbandAccepted(false);
    }

    public void SetTitle(string title)
    {
        if (ownTitle != null)
        {
            ownTitle.text = title;
        }
        else
        {
            gameObject.GetComponent<DialogCore>().SetDialogTitle(title);
        }
    }

}
