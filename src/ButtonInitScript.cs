/*
 * Relays a click on this button to three optional events, in fixed order: the action event gets
 * both buttonId and buttonIdStr, then the int event gets buttonId, then the string event gets
 * buttonIdStr. An event with no subscribers is skipped.
 */
using UnityEngine;

public class ButtonInitScript : GameBaseObject {

    public int buttonId;
    /// <summary>
    /// Starts empty, so listeners on the action or string events receive an empty string unless a
    /// value is set in the inspector.
    /// </summary>
    public string buttonIdStr = string.Empty;
    public UILabel buttonLabel;
    public UILabel secondaryLabel;
    public Transform buttonBackground;

    public delegate void ButtonClicked(int id);
    public event ButtonClicked buttonClickedEvent;
    
    public delegate void ButtonClickedAction(int id, string action);
    public event ButtonClickedAction buttonClickedActionEvent;

    public delegate void ButtonClickedStr(string id);
    public event ButtonClickedStr buttonClickedEventStr;

    public void OnClick()
    {
        Log("ButtonInitScript::OnClick - " + buttonId);

        if (buttonClickedActionEvent != null)
        {
            buttonClickedActionEvent(buttonId, buttonIdStr);
        }

        if (buttonClickedEvent != null)
        {
            buttonClickedEvent(buttonId);
        }
        
        if (buttonClickedEventStr != null)
        {
            buttonClickedEventStr(buttonIdStr);
        }
    }
}
