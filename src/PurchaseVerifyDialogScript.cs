/*
 * Verify dialog whose waiting label grows by one dot each second of the game clock. On the first
 * ticks it shows one dot, then two, up to ten, and the eleventh tick resets it to one dot.
 */
using UnityEngine;

public class PurchaseVerifyDialogScript : Popup
{
    public UILabel descriptionLabel;
    public UILabel productLabel;
    public UILabel titleLabel;
    public UILabel waitingLabel;

    private int dotCounter = 1;
    
    void Start() {
        GameEngine.Instance().GameTime().OneSecChanged += MoveDots;
        waitingLabel.text = string.Empty;
    }

    /// <summary>
    /// Unsubscribing here stops the game clock from calling into a removed dialog.
    /// </summary>
    private void OnDestroy()
    {
        GameEngine.Instance().GameTime().OneSecChanged -= MoveDots;
    }

    private void MoveDots() {
        if (dotCounter > 10) {
            dotCounter = 1;
        }
        waitingLabel.text = string.Empty;
        for (int i = 0; i < dotCounter; i++) {
            waitingLabel.text += ".";
        }
        dotCounter += 1;
    }
}
