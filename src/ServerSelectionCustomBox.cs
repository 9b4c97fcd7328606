/*
 * Keeps a custom server address checkbox in step with saved preferences and an address input
 * field. Start loads the stored custom URL into IPAddress and checks the box when it is also the
 * last saved server address; the input field is shown only while the box is checked. OnClick makes
 * IPAddress the engine's server and saves it under the same "ServerAddress" key that
 * ServerSelectionBox uses, while OnSubmit takes the typed text and saves it as the custom URL.
 */
using UnityEngine;

/// <summary>
/// Server selection box with a custom address.
/// This script is attached to the custom server checkbox to store the address typed by the player.
/// </summary>
public class ServerSelectionCustomBox : GUICore
{
    /// <summary>
    /// The assigned checkbox that selects the custom server.
    /// </summary>
    public UICheckbox uiCheckBox;

    public string IPAddress;
    protected ServerConnector gameServer;

    public GameObject URLInput;
    protected UIInput uiInput;

    
    private void Start() {
        GuiCoreInit();

        gameServer = gameEngine.GetComponent<ServerConnector>();
        uiInput = URLInput.GetComponent<UIInput>();

        if (gameServer == null) {
            Debug.LogError("ServerConnector not found. Check the code!!", this);
        }

        if (uiCheckBox == null) {
            Debug.LogError("UICheckbox not found. Check the inspector!!", this);
        }

        if (IPAddress == string.Empty) {
            Debug.LogError("IPAddress not set. Check the inspector!!", this);
        }

        if (uiInput == null) {
            Debug.LogError("UIInput not set. Check the code!!", this);
        }

        string ipAddress = PlayerPrefs.GetString("ServerAddress");

        string customIP = PlayerPrefs.GetString("CustomURL");
        // The inspector value is replaced here by the stored custom URL, which is an empty string
        // when none has been saved.
        IPAddress = customIP;

        // An empty custom URL never checks the box, even when the saved server address is also
        // empty.
        if (!string.IsNullOrEmpty(customIP) && ipAddress == customIP) {
            uiCheckBox.isChecked = true;
        }

        if (uiCheckBox.isChecked) {

            URLInput.SetActive(true);

            // The chained assignment puts the address both into the input field and into the
            // engine's serverName.
            uiInput.text = gameEngine.serverName = IPAddress;
            Debug.Log("Setting IP Address: " + IPAddress);
        } else {
            URLInput.SetActive(false);
        }
    }
	
	private void Update () {
		
	}
	
	private void OnClick()
    {
        Debug.Log("Setting IP Address: " + IPAddress);

        if (uiCheckBox.isChecked) {

            URLInput.SetActive(true);

            uiInput.text = gameEngine.serverName = IPAddress;
            PlayerPrefs.SetString("ServerAddress", IPAddress);
        } else {
            URLInput.SetActive(false);
        }
    }

    /// <summary>
    /// Only "CustomURL" is written here, so a typed address becomes the saved "ServerAddress" on a
    /// later OnClick while the box is checked.
    /// </summary>
    private void OnSubmit(string input)
    {
        Debug.Log("Setting IP Address: " + input);

        if (uiCheckBox.isChecked) {

            URLInput.SetActive(true);

            gameEngine.serverName = IPAddress = input;
            PlayerPrefs.SetString("CustomURL", IPAddress);
        } else {
            URLInput.SetActive(false);
        }
    }
}
