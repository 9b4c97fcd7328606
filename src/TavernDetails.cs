/*
 * Tavern details dialog: Awake loads the recruitable heroes through TavernProducts, and the
 * recruit dialog is opened with a fixed id and told whether a heroes' house exists. RecruitHero
 * turns a list index into a HeroEngine recruit request, and BlockIdUpdated moves the zoom-in
 * camera's hero position when that camera is zoomed on this block.
 */
#region

using UnityEngine;

#endregion

/// <summary>
/// Once dialog that is launched when the town tavern is clicked
/// </summary>
public class TavernDetails : BuildingDetails
{
    /// <summary>
    /// The only id LaunchCustomDialog answers; LaunchHeroRecruitDialog passes it regardless of the
    /// button id it got.
    /// </summary>
    private const ushort heroRecruitDialogId = 10;
    public GameObject heroRecruitDialog;
    public GameObject recruitButtonPrefab; //prefab of the button displayed on the map for recruitment
    public GameObject recruitHeroElement;

    private GameObject recruitHeroInstance; //instance of the button displayed on the map for recruitment
    private GameObject currentDialogInstance;

    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //populate productions list -> manually, since we don't use de definition
        //of units like barracs or archery range
        productions = new TavernProducts();
        productions.Init();
    }

    public override void BlockIdUpdated()
    {
        GameObject cameraobj = GameObject.FindGameObjectWithTag("ZoomInCamera");
        ZoomInBehaviour zoomInCamera = null;
        if (cameraobj != null) {
            zoomInCamera = GameObject.FindGameObjectWithTag("ZoomInCamera").GetComponent<ZoomInBehaviour>();
        }
        // Acts only when the camera exists, is zoomed in and shows this block; otherwise nothing
        // moves.
        if (zoomInCamera != null
            && zoomInCamera.currentState == ZoomInBehaviour.CameraState.ZOOMED
            && zoomInCamera.currentBlockId == blockId
            )
        {
            zoomInCamera.SetHeroPosition(heroPosition.transform.position);
        }
    }

    public override bool LaunchDialog()
    {
        Log("TavernDetails::LaunchDialog");

        base.LaunchDialog();

        return true;
    }

    private void LaunchHeroRecruitDialog(int btn_id)
    {
        Log("TavernDetails::LaunchHeroRecruitDialog - dialogId is " + btn_id);
        currentDialogInstance = LaunchCustomDialog(heroRecruitDialogId);
    }

    private GameObject LaunchCustomDialog(int dialogId)
    {
        Log("TavernDetails::LaunchCustomDialog - dialogId is " + dialogId);
        GameObject result = null;
        // Any other id returns null, which then lands in currentDialogInstance.
        if (dialogId == heroRecruitDialogId) // Hero List
        {
            bool isAwailableHerohouses = IsFreeHeroHouse();
            result = townServer.GetComponent<TownUIManager>().AddDialog(heroRecruitDialog, false);
            HeroRecruitDialogScript heroRecruitDialogScript = result.GetComponent<HeroRecruitDialogScript>();
            heroRecruitDialogScript.isAwailableHerohouses = isAwailableHerohouses;
        }
        return result;
    }

    private void RecruitHero(int heroId)
    {
        Log("TavernDetails::RecruitHero - ID: " + heroId);
        // Accepts only indexes 0 to heroList.Length - 1, so -1 or an index past the list does
        // nothing; the cast holds because Awake stored a TavernProducts.
        if (heroId > -1 && heroId < ((TavernProducts) productions).heroList.Length)
        {
            HeroDetails currentHeroDetails = ((TavernProducts) productions).heroList[heroId];
            // Class, level and name come from the prebuilt list, so each recruit starts at the
            // level TavernProducts set, which is 1.
            gameEngine.GetComponent<HeroEngine>().RecruitNewHero(currentHeroDetails.heroData.classId, currentHeroDetails.heroData.level, currentHeroDetails.heroName);
            townServer.GetComponent<TownUIManager>().RemoveCurrentDialog();
        }
    }

    private bool IsFreeHeroHouse()
    {
        // Asks for a heroes' house at level 1; the answer becomes isAwailableHerohouses on the
        // recruit dialog.
        return townServer.HasBuildingAtLevel((byte)Buildings.HEROESHOUSE, (byte)1);
    }
}
