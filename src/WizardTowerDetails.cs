/*
 * Wizard tower details dialog with two extra rows: one opens the character customization
 * sub-dialog, the other starts walk mode. Walk mode is asynchronous: GoForAWalk subscribes to
 * playerCardInfoReceived, sets waitForWarcasterData and requests the player's card; the handler
 * acts only while that flag is set, and customizing or closing clears it. On the reply the handler
 * spawns a male or female walkable character at heroPosition, attaches a control UI and turns off
 * the main camera. Open customization is saved before walking, relaunching or closing.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Details shown when the wizard tower is clicked. Offers character customization and a walk
/// through the town with the player's character.
/// </summary>
public class WizardTowerDetails : BuildingDetails
{
    public GameObject modifyCharButtonPrefab;
    public GameObject walkCharButtonPrefab;
    /// <summary>
    /// Spawned when gender in the character data is 0; the female prefab is used for any other
    /// value.
    /// </summary>
    public GameObject warcater_walkablePrefab; //the character in the warcaster
    public GameObject warcater_walkableFemalePrefab;
    public GameObject warc_controlUiPrefab;

    private GameObject modifyCharInstance;
    private GameObject takeWalkInstance;

    public GameObject modificationDialog;
    private GameObject modificationDialogInstance;

    public GameObject myTestCustomDialog;
    public GameObject myTestCustomButton;
    private GameObject dialogInstance;
    /// <summary>
    /// Guards the card-info handler, so only a reply requested by GoForAWalk starts walk mode.
    /// </summary>
    private bool waitForWarcasterData;

    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new WizardTowerProducts();
        productions.Init();
    }

    private void OnDestroy()
    {
        // Detaching stops the engine from calling the handler on this destroyed component.
        if (gameEngine != null)
        {
            gameEngine.playerCardInfoReceived -= HandleGameEngineplayerCardInfoReceived;
        }
    }
    
    private void HandleGameEngineplayerCardInfoReceived(PlayerInfosGetJSONMessage message)
    {
        LogError("WizardTowerDetals::HandleGameEngineplayerCardInfoReceived");
        // Replies for other players, or arriving after the flag was cleared, are ignored.
        if (waitForWarcasterData && message.playerUserId == gameEngine.PlayerId())
        {
            //go to walk mode
            waitForWarcasterData = false;
            // Clearing the flag first means a second reply for this player does not spawn another
            // character.
            GameEngine.Instance().WarcasterControlEnabled(true); 
            CloseDialog();
            if (modificationDialogInstance != null)
            {
                //already in map, close dialog
                CloseDialog();
            }
            // The mod string decodes to a dictionary keyed by ModIds; the gender key must be
            // present or the lookups below throw.
            Dictionary<byte, byte> outDict = CommonUtils.JSonToCharacterData(message.mod);
            LogError("WizardTowerDetals::HandleGameEngineplayerCardInfoReceived: gender: "+outDict[(byte)ModIds.gender]);
                    
            GameObject warkCaster;
            if (outDict[(byte)ModIds.gender] == 0)
            {
                warkCaster = (GameObject)Instantiate(warcater_walkablePrefab, heroPosition.transform.position, heroPosition.transform.rotation);
            }
            else
            {
                warkCaster = (GameObject)Instantiate(warcater_walkableFemalePrefab, heroPosition.transform.position, heroPosition.transform.rotation);
            }
            // The control UI's background stretch is drawn with the new character's own camera,
            // and the character keeps the dialog as its controls.
            GameObject controlUi = townServer.GetComponent<TownUIManager>().AddDialog(warc_controlUiPrefab, false);
            controlUi.GetComponent<WarcasterControluiScript>().bgStretch.uiCamera = warkCaster.GetComponent<Warcaster_morph>().warcaster_camera;
            warkCaster.GetComponent<Warcaster_morph>().SetControlDialog(controlUi);
            warkCaster.GetComponent<Warcaster_morph>().SetValues(outDict, false);
            // The main camera is switched off only when it is found and has a camera component.
            GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            if (mainCamera != null && mainCamera.camera != null)
            {
                mainCamera.camera.enabled = false;
            }
        }
    }

    /// <summary>
    /// Always false, so this building offers no downgrade.
    /// </summary>
    public override bool CanDowngrade()
    {
        return false;
    }
    
    public override bool LaunchDialog()
    {
        Log("WizardTowerDetails::LaunchDialog");
        base.LaunchDialog();

        modifyCharInstance = baseDialogScript.AddCustomHeroElement(modifyCharButtonPrefab);
        modifyCharInstance.name = "1";
        // The row's button is taken from its first child, so the prefab must keep the
        // ButtonInitScript there.
        modifyCharInstance.transform.GetChild(0).GetComponent<ButtonInitScript>().buttonClickedEvent += LaunchModificationSummary;
        modifyCharInstance.transform.GetChild(0).GetComponent<ButtonInitScript>().buttonLabel.text = string.Empty;
        HeroDetailsElement heroDetailsScript = modifyCharInstance.GetComponent<HeroDetailsElement>();
        heroDetailsScript.heroDetailsLabel.text = Language.Get("%%TITLE_CUSTOMIZE_CHARACTER");
        
        takeWalkInstance = baseDialogScript.AddCustomHeroElement(walkCharButtonPrefab);
        takeWalkInstance.name = "2";
        takeWalkInstance.transform.GetChild(0).GetComponent<ButtonInitScript>().buttonClickedEvent += GoForAWalk;
        takeWalkInstance.transform.GetChild(0).GetComponent<ButtonInitScript>().buttonLabel.text = string.Empty;
        heroDetailsScript = takeWalkInstance.GetComponent<HeroDetailsElement>();
        heroDetailsScript.heroDetailsLabel.text = Language.Get("%%BTN_TAKE_WALK");

        return true;
    }

    /// <summary>
    /// Saves pending character changes and requests the player's character data to start walk mode.
    /// </summary>
    /// <param name="id"></param>
    private void GoForAWalk(int id)
    {
        LogError("WizardTowerDetais::GoForAWalk");
        if (modificationDialogInstance != null) {
            modificationDialogInstance.GetComponent<CharacterModDialogScript>().SavePressed(); //savePressed can be called in the same frame,
            //it uses GetPlayerInfo where dictionary will be changed
        }
        // Removing before adding keeps exactly one subscription when the walk button is pressed
        // more than once.
        gameEngine.playerCardInfoReceived -= HandleGameEngineplayerCardInfoReceived;
        gameEngine.playerCardInfoReceived += HandleGameEngineplayerCardInfoReceived;
        waitForWarcasterData = true;
        gameEngine.GetPlayerCardInfo(gameEngine.PlayerId());
        gameEngine.SetBoundaries(true);
    }

    private void LaunchModificationSummary(int id)
    {
        //start creating meshes for the custimization interface
        waitForWarcasterData = false;
        if (modificationDialogInstance != null)
        {
            modificationDialogInstance.GetComponent<CharacterModDialogScript>().SavePressed();
        }
        
        baseDialogScript.SetActionGridToBottom();
        modificationDialogInstance = townServer.GetComponent<TownUIManager>().AddSubDialog(modificationDialog, false);
        // Same remove-then-add pattern, so repeated launches leave one close handler per instance.
        modificationDialogInstance.GetComponent<SubDialog>().dialogClosedEvent -= CloseDialog;
        modificationDialogInstance.GetComponent<SubDialog>().dialogClosedEvent += CloseDialog;
        // Loads this player's character into the dialog; the zoom-in camera then stays disabled
        // until CloseDialog turns it back on.
        modificationDialogInstance.GetComponent<CharacterModDialogScript>().LaunchWarcaster(gameEngine.PlayerId());
        ZoomInBehaviour zoomincam = GameObject.FindGameObjectWithTag("ZoomInCamera").GetComponent<ZoomInBehaviour>();
        zoomincam.DisableCamera(true);
    }

    private void CloseDialog()
    {
        LogError("WizardTowerDetails::CloseDialog");
        // Saving before the dialog is removed keeps changes made in customization.
        waitForWarcasterData = false;
        if (modificationDialogInstance != null)
        {
            modificationDialogInstance.GetComponent<CharacterModDialogScript>().SavePressed();
        }
        GameObject zoomInCam = GameObject.FindGameObjectWithTag("ZoomInCamera");
        zoomInCam.GetComponent<ZoomInBehaviour>().DisableCamera(false);
        townServer.GetComponent<TownUIManager>().RemoveCurrentDialog();
        
        baseDialogScript.ResetActionGridPosition();
    }


    private GameObject LaunchCustomDialog(int dialogId)
    {
        Log("WizardTowerDetails::LaunchCustomDialog - dialogId is " + dialogId);
        // Adds the test dialog prefab as a child of the base dialog instance and returns the new
        // object.
        return NGUITools.AddChild(baseDialogInstance, myTestCustomDialog);
    }
}
