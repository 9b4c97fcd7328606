using UnityEngine;

/// <summary>
/// Server selection box.
/// This script is attached to a server selection checkbox to store the chosen server address.
/// </summary>
public class ServerSelectionBox : GUICore
{
    /// <summary>
    /// The assigned checkbox that selects this server.
    /// </summary>
    public UICheckbox uiCheckBox;

    public string IPAddress;
    protected ServerConnector gameServer;

    
    /// <summary>
    /// PlayerPrefs "ServerAddress" holds the last chosen server. A box whose IPAddress matches it
    /// starts checked.
    /// </summary>
    private void Start() {
        GuiCoreInit();

        gameServer = gameEngine.GetComponent<ServerConnector>();

        if (gameServer == null) {
            Debug.LogError("ServerConnector not found. Check the code!!", this);
        }

        if (uiCheckBox == null) {
            Debug.LogError("UICheckbox not found. Check the inspector!!", this);
        }

        if (IPAddress == string.Empty) {
            Debug.LogError("IPAddress not set. Check the inspector!!", this);
        }

        // GetString returns an empty string when the key is absent, so on first run no box is
        // checked from prefs.
        string ipAddress = PlayerPrefs.GetString("ServerAddress");

        if (ipAddress == IPAddress) {
            uiCheckBox.isChecked = true;
        }

        // A box already checked in the inspector also sets the server, even if prefs hold another
        // address.
        if (uiCheckBox.isChecked) {
            gameEngine.serverName = IPAddress;
            Debug.Log("Setting IP Address: " + IPAddress);
        }
    }
	
	private void Update () {
		
	}
	
	private void OnClick()
    {
        Debug.Log("Setting IP Address: " + IPAddress);

        // The address is stored only when the click leaves the box checked, so unchecking keeps
        // the earlier choice.
        if (uiCheckBox.isChecked) {
            gameEngine.serverName = IPAddress;
            PlayerPrefs.SetString("ServerAddress", IPAddress);
        }
    }
}
