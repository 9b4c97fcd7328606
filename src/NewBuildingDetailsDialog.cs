/*
 * Shows the details of a building that can be built: its name, description, a 3D model, the
 * resource cost and build time, and a build button that is shown only when every requirement is
 * met. SetDialogDetails fills the view from a BuildingProduct and calls InstantiateBuilding to
 * place the model. When the town's building queue is not empty, InitInstantOtherElement swaps the
 * cost panel for the instant-build panel. It then listens to TownDataChanged and calls
 * SetDialogDetails again once the queue empties. The close collider and CloseDialog hide the
 * dialog and remove it from the TownUIManager.
 */
using UnityEngine;
using System.Collections;
using System;

public class NewBuildingDetailsDialog : Popup
{
    public UILabel					dialogTitle = null;
    public UILabel					descriptionLabel = null;
    public UILabel					extraInfoLabel = null;
    public UITable					infoTable = null;
    public GameObject				buildingObjectPlaceholder = null;
    public GameObject				buildingCostElement = null;
    public ButtonInitScript         closeCollider = null;
    public GameObject				instantOtherElement = null;
    public GameObject				buildingInfoElement = null;
    public GameObject               benefitItem = null;
    
    
    Definitions            			definitions = null;
    /// <summary>
    /// Kept so that InitInstantOtherElement can rebuild the dialog for the same product when the
    /// queue empties.
    /// </summary>
    BuildingProductionBase.BuildingProduct      buildingProduct;

    /// <summary>
    /// Non-null only while the dialog is subscribed to TownDataChanged, so the subscription is
    /// added at most once and can be removed later.
    /// </summary>
    TownGameServer.TownDataUpdatedEventHandler townDataChangedEvent = null;
    /// <summary>
    /// The model placed under buildingObjectPlaceholder, kept so the next InstantiateBuilding call
    /// can destroy it.
    /// </summary>
    Transform buildingInstance = null;

    public ButtonInitScript         upgrButton = null;

    void Awake()
    {
        GuiCoreInit();
        GuiTownViewInit();
    
        townUIManager = townGameServer.GetComponent<TownUIManager>();
        definitions = gameEngine.GetComponent<Definitions>();
        
        if (closeCollider != null)
        {
            // Scales the collider to the screen's width and height so it covers the whole view,
            // and a click anywhere on it closes the dialog.
            closeCollider.collider.transform.localScale = new Vector3(Screen.width, Screen.height, -1.0f);
            closeCollider.buttonClickedEvent += CloseDialog;
        }
    }

    public void SetDialogDetails(BuildingProductionBase.BuildingProduct bp)
    {
        buildingProduct = bp;
        GetComponent<DialogCore>().SetDialogTitle(defs.BuildingName(buildingProduct.type));
        descriptionLabel.text = defs.BuildingLongDescription(buildingProduct.type);
        
		// Every call replaces the building instance under the placeholder with a new one.
		InstantiateBuilding(buildingProduct.type);

        UpgradeDialogScript uds = buildingCostElement.GetComponent<UpgradeDialogScript>();        

        BuildingDetails bd = townGameServer.GetBuildingDetails(2);
        uint upgradeTime = 0;
    
        if (bd != null)
        {
            // Scales the build time by (100 - 2 × level) / 100. At level 5, a time of 1000 becomes
            // 1000 × 0.9 = 900. At level 50 the factor is 0, and above that Convert.ToUInt32 gets
            // a negative value and throws OverflowException. If no details are found, upgradeTime
            // stays 0.
            float time = buildingProduct.neededResources.time_to_ready;
            float percentBuildFactority = ((100.0f - ((float)bd.buildingLevel * 2)) /100);
            time *= percentBuildFactority;
			upgradeTime = Convert.ToUInt32(time);
		}
        uds.InitUpgradeDialog(buildingProduct.neededResources, true, upgradeTime);
        
        uds.upgradeDescriptionLabel.text = defs.BuildingUpgradeDescription(buildingProduct.type) + "\n";
        
        instantOtherElement.gameObject.SetActive(false);
        buildingInfoElement.gameObject.SetActive(true);

        // The button is looked up and its click handler attached only on the first call, so
        // repeated calls do not stack handlers.
        if (upgrButton == null)
        {
            upgrButton = buildingCostElement.GetComponentInChildren<ButtonInitScript>();
            upgrButton.buttonLabel.text = Language.Get("%%BTN_BUILD");
            upgrButton.buttonClickedEvent += BuildButtonPressed;
        }
        upgrButton.gameObject.SetActive(true);

        // Each failed check below clears this flag and, where it is a cost, colours that cost
        // label with the error colour, so several shortfalls can be shown at once.
        bool okToUpgrade = true;

        if (buildingProduct.neededResources.cost_lumber > townGameServer.townData.lumber)
        {
            uds.costWoodLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            okToUpgrade = false;            
        }
        
        if (buildingProduct.neededResources.cost_stone > townGameServer.townData.stone)
        {
            uds.costStoneLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            okToUpgrade = false;
        }
        
        if (buildingProduct.neededResources.cost_iron > townGameServer.townData.iron)
        {
            uds.costIronLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            okToUpgrade = false;            
        }
        
        // Food is compared against food_delta rather than a stock, and the check is skipped for
        // type 10.
        if (buildingProduct.neededResources.cost_food > townGameServer.townData.food_delta && buildingProduct.type != 10)
        {
            uds.costFoodLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            okToUpgrade = false;            
        }
        
		if (!townGameServer.OkToBuild())
		{
			okToUpgrade = false;
		}

        // Only the first entry of neededBuildings is checked; any later entries are ignored.
        if (buildingProduct.neededBuildings.Length > 0)
        {
			if (!townGameServer.HasBuildingAtLevel((ushort)buildingProduct.neededBuildings[0].buildingType,
				(ushort)buildingProduct.neededBuildings[0].minLevel))
			{
				okToUpgrade = false;
				string reqBuilding = definitions.BuildingName(buildingProduct.neededBuildings[0].buildingType);
				string reqLevel = buildingProduct.neededBuildings[0].minLevel.ToString();

				string buildingReqText = Language.Get("%%CONSTUCTION_REQUIREMENT");

				//Trim off extraneous digiti
				if (buildingReqText.IndexOf(".1") == buildingReqText.Length-2)
				{
					buildingReqText = buildingReqText.Remove(buildingReqText.Length-1, 1);
				}

                // The format string receives the building name as {0} and the minimum level as
                // {1}.
                extraInfoLabel.text = string.Format(buildingReqText, reqBuilding, reqLevel);
            }
        }
        
        benefitItem.SetActive(false);
        upgrButton.gameObject.SetActive(okToUpgrade);

        // A non-empty building queue replaces the cost panel with the instant-build panel.
        if (townGameServer.Queue().BuildingQueue().Count > 0)
        {
            instantOtherElement.gameObject.SetActive(true);        
            buildingInfoElement.gameObject.SetActive(false);
            InitInstantOtherElement();
        }
        
        // Runs last so the table lays out again after its children were shown or hidden.
        infoTable.Reposition();
    }
    
    /// <summary>
    /// Called directly from SetDialogDetails and later as the TownDataChanged handler. While the
    /// queue is non-empty and already subscribed, a call does nothing. Once the queue is empty, it
    /// unsubscribes and rebuilds the whole dialog.
    /// </summary>
    void InitInstantOtherElement()
    {
        Log("NewBuildingDetailsDialog::InitUpgradeElements");
        int queueNum = townGameServer.Queue().BuildingQueue().Count;
        BuildingDetails buildingDetails = null;
        if (queueNum > 0)
        {
            ConstructQueue.BuildingQueueItem buildingItem = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[0];
            buildingDetails = townGameServer.GetBuildingDetails((ushort)buildingItem.blockIdNumber);
        }
        // When the first queued item's building is type 25, the instant panel is hidden and no
        // subscription is made.
        if (buildingDetails != null && buildingDetails.buildingType == 25)
        {
            instantOtherElement.gameObject.SetActive(false);
        } else if (queueNum > 0) {
            if (townDataChangedEvent == null)
            {
                townDataChangedEvent = new TownGameServer.TownDataUpdatedEventHandler(InitInstantOtherElement);
                townGameServer.TownDataChanged += townDataChangedEvent;
                instantOtherElement.GetComponent<NewBuildingInstant>().InitInstantBlock();
            }
        }
        else
        {
            if (townDataChangedEvent != null)
            {
                townGameServer.TownDataChanged -= townDataChangedEvent;
                townDataChangedEvent = null;
            }
            SetDialogDetails(buildingProduct);
        }
    }

    /// <summary>
    /// The benefit row appears only when benefitList has at least two entries, and even then only
    /// entry 0 is displayed. The upgrade parts of the row stay hidden.
    /// </summary>
    public void SetDialogBenefitsDetails(BuildingProductionBase buildingProduct)
    {
        
		if (buildingProduct != null && buildingProduct.benefitList != null && buildingProduct.benefitList.Length > 1)
		{
			benefitItem.SetActive(true);
			benefitItem.transform.FindChild("CurrentLabel").GetComponent<UILabel>().text = buildingProduct.benefitList[0].description+"";       
			benefitItem.transform.FindChild("CurrentValueLabel").GetComponent<UILabel>().text = buildingProduct.benefitList[0].valueDescription+"";       
            
			benefitItem.transform.FindChild("UpgradeLabel").gameObject.SetActive(false);
			benefitItem.transform.FindChild("UpgradeBackground").gameObject.SetActive(false);
            benefitItem.transform.FindChild("UpgradeValueLabel").gameObject.SetActive(false);
        } else {
			
			Debug.Log("No details");
            benefitItem.SetActive(false);
		}
    }
    
    void InstantiateBuilding(int type)
    {
        LandscapeController landscape = townGameServer.GetComponent<LandscapeController>();
        if (buildingInstance != null)
        {
            Destroy(buildingInstance.gameObject);
        }
        // The cast gives null if the prefab is not a Transform, and the lines below would then
        // throw.
        buildingInstance = Instantiate(landscape.GetBuildingPrefab(type)) as Transform;
        
		buildingInstance.parent = buildingObjectPlaceholder.transform;
		buildingInstance.localScale = new Vector3(1, 1, 1);
        // Puts the model at the placeholder's origin with default scale and rotation, moved -5 on
        // the local z axis.
        buildingInstance.localPosition = new Vector3(0.0f, 0.0f, -5.0f);		
		buildingInstance.localRotation = Quaternion.identity;
		// Only the root's layer is set here; ChangeLayersRecursively sets every descendant, so the
		// whole hierarchy ends up on the placeholder's layer.
		buildingInstance.gameObject.layer = buildingObjectPlaceholder.layer;
        
        ChangeLayersRecursively(buildingInstance);
    }

    /// <summary>
    /// Depth-first walk over all descendants of target. Target itself is left unchanged.
    /// </summary>
    void ChangeLayersRecursively(Transform target) 
    {
        for (int i = 0; i < target.childCount; i++)
        {
            Transform go = (Transform)target.GetChild(i);
            
            go.gameObject.layer = buildingObjectPlaceholder.layer;
            
            ChangeLayersRecursively(go);
        }
    }
    
    void CloseDialog(int btn)
    {
        // Hides the dialog without destroying it, so the same object and its cached button can be
        // shown again.
        visibility = false;
        thisObject.SetActive(visibility);
        townUIManager.RemoveGuiObject();
    }

    void BuildButtonPressed(int btn)
    {
        Log ("NewBuildingDetaulsDialog::BuildButtonPressed");
    }
}
