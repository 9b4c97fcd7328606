/*
 * Drives a town-view popup where the player picks a building type for an empty block and then
 * builds it or adds it to the construction queue. Start creates one card per enabled product in
 * buildingList, then subscribes to town data, resource and queue events so the cards and the
 * details panel refresh. Pressing a card puts a preview model at the slot and fills the shared
 * details panel through SetDialogDetails. The build and queue buttons both lead to
 * BuildingSelected, which closes the popup and asks the server for the new building. CloseDialog
 * restores the slot, destroys the preview and sets buildingList to null, so later card presses do
 * nothing.
 */
using UnityEngine;
using System.Collections;

using System;

/**
 * Bring up this dialog so a player can choose a new building to build.
 **/

public class NewBuildingDialogScript : Popup
{
        #region Private Variables
        /// <summary>
        /// Supplies the productList that card creation and card lookups iterate; Start calls Init
        /// on it before any card is made, and CloseDialog sets it to null.
        /// </summary>
        AvailableBuildingsList buildingList = new AvailableBuildingsList();
        /// <summary>
        /// Building type of the chosen card, or -1 while nothing is chosen; several refresh paths
        /// test it against -1.
        /// </summary>
        int selectedBuilding = -1;

        #endregion

        #region Public Variables

        public UILabel mainLabel;
        public UILabel descriptionLabel;

        /// <summary>
        /// Target block for the new building; passed to the server when the player confirms and
        /// used to find the slot's details.
        /// </summary>
        public ushort blockId;

        public ButtonInitScript closeCollider;

        public GameObject instantBuildCardPrefab;
        public GameObject instantBuildEmptyPlace;

        /// <summary>
        /// Scene object of the empty slot; it is hidden while a preview stands in its place and
        /// shown again on close.
        /// </summary>
        private Transform buildingSlotTransform;
        /// <summary>
        /// Preview model made from the chosen type's prefab; it is replaced when another type is
        /// pressed and destroyed on close.
        /// </summary>
        private Transform buildingInstance;
        private LandscapeController controller;

        public GameObject buildingDetailsElement;

        public InstantElementScript instantElement;
        /// <summary>
        /// Ready time of the first queued job, in the form gameEngine.RemainingTime accepts; zero
        /// keeps the countdown label unchanged.
        /// </summary>
        private uint timeAtReadyOther;
        public UILabel titleBanner;
        
        /// <summary>
        /// BuildingSelected is added to this only when another handler is already attached at
        /// Start.
        /// </summary>
        public event ButtonInitScript.ButtonClicked buildBtnPressed;

        private Definitions definitions;
        public GameObject buildingCardPrefab;

        public UIGrid buildingCardGrid;
        /// <summary>
        /// Table whose rows pair a building type with its maximum count; SetupButton scans it for
        /// the "left" figure on each card.
        /// </summary>
        private GameEngineLib.SharedConstantsBuildingCountMax buildingMax;
        /// <summary>
        /// Cost of the last type shown in the details panel; null until a card is pressed, which
        /// makes the queue check in InitWithDetails skip resources.
        /// </summary>
        private ConstructionCosts.BuildingCost buildingCosts;

        /// <summary>
        /// Handler made in CreateInstantOtherElement; when set, it also blocks further card
        /// creation in InitWithDetails, and OnDestroy removes it.
        /// </summary>
        private TownGameServer.TownDataUpdatedEventHandler townDataChangedEvent;
        #endregion

        #region class events

        /**
        * Set labels etc.
        **/
        void Start()
        {
            // Order matters: base GUI setup comes first, buildingMax and definitions are needed by
            // SetupButton, and buildingList must be initialised before InitWithDetails builds the
            // cards from it.
            Log("NewBuildingDialogScript::Start");
            GuiCoreInit();
            GuiTownViewInit();
            
            buildingMax = new GameEngineLib.SharedConstantsBuildingCountMax();
            definitions = gameEngine.GetComponent<Definitions>();
            if (closeCollider != null)
            {
                // Stretching the collider to the screen size lets a click anywhere outside the
                // panel reach CloseColliderClick.
                closeCollider.collider.transform.localScale = new Vector3(Screen.width, Screen.height, -1);
                closeCollider.buttonClickedEvent += CloseColliderClick;
            }

            buildingList.Init();

            InitWithDetails(blockId);

            if (buildBtnPressed != null)
            {
                buildBtnPressed += BuildingSelected;
            }

            // The queue button of the details panel confirms the same way as the build button.
            buildingDetailsElement.GetComponent<UpgradeDialogScript>().queueBtn.buttonClickedEvent += BuildingSelected;

            // Init detailsElement 
            if (buildingSlotTransform == null && townGameServer != null)
            {
                // With no override slot from BuildinCardRequested, the block's own details object
                // serves as the slot; if none exists the dialog closes at once.
                BuildingDetails details = townGameServer.GetBuildingDetails(blockId);
                if (details != null)
                {
                    buildingSlotTransform = details.transform;
                }
                else
                {
                    LogError("NewBuildingDialogScript::Start - details null, can't initialize empty building, block: " + blockId);
                    CloseDialog();
                }
            }
            else if (townGameServer == null)
            {
                LogError("NewBuildingDialogScript::Start - townGameServer null, this is bad");
            }

            // Used by BuildingCardPressed to fetch the prefab for the preview model.
            controller = townGameServer.GetComponent<LandscapeController>();

            townGameServer.TownDataChanged += TownDataChanged;
            townGameServer.TownResourceChanged += TownResourceChanged;

            // Queue changes call the parameterless overload, which rebuilds the panel for the
            // stored blockId.
            townGameServer.Queue().constructQueueChangedEvent += InitWithDetails;

            // A type set through BuildinCardRequested before Start is selected now, once the
            // cards, the slot and the controller exist.
            if (selectedBuilding != -1)
            {
                BuildingCardPressed(selectedBuilding);
            }

            titleBanner.text = Language.Get("%%TITLE_BUILDINGS");
        }

        /// <summary>
        /// Removes every handler Start and CreateInstantOtherElement attached, so a destroyed
        /// dialog no longer receives server or timer events.
        /// </summary>
        void OnDestroy()
        {
            if (townDataChangedEvent != null)
            {
                townGameServer.TownDataChanged -= townDataChangedEvent;
                townDataChangedEvent = null;
            }

            if (buildingDetailsElement != null)
            {
                buildingDetailsElement.GetComponent<UpgradeDialogScript>().queueBtn.buttonClickedEvent -= BuildingSelected;
            }

            if (gameEngine != null)
            {
                gameEngine.gameTime.OneSecChanged -= SetRemainingTime;
            }

            if (townGameServer != null)
            {
                townGameServer.TownDataChanged -= TownDataChanged;
                townGameServer.TownResourceChanged -= TownResourceChanged;
                townGameServer.Queue().constructQueueChangedEvent -= InitWithDetails;
            }
        }        

        /**
        * Events for data changes in the village.
        **/
        void TownDataChanged()
        {
            // Rewrites each card's requirement text from the building it needs: the card is marked
            // unmet and shows the needed building and level, or the text is cleared; this pass
            // only clears isRequirementsMet, never sets it back.
            Log("NewBuildingDialogScript::TownDataChanged");
            for (int i = 0; i < buildingCardGrid.gameObject.transform.childCount; i++)
            {
                BuildingCardScript script = buildingCardGrid.gameObject.transform.GetChild(i).gameObject.GetComponent<BuildingCardScript>();
                if (!townGameServer.HasBuildingAtLevel(script.neededBuildingType, script.neededBuildingLevel))
                {
                    script.isRequirementsMet = false;
                    script.requirementLabel.text = definitions.BuildingName(script.neededBuildingType) + " " + Language.Get("%%MIN_LEVEL") + " " + script.neededBuildingLevel;
                }
                else
                {
                    script.requirementLabel.text = string.Empty;
                }
                script.CheckLabelColors();
            }

            // Pressing the selected card again refreshes the details panel with the new town
            // state.
            if (selectedBuilding > -1)
            {
                BuildingCardPressed(selectedBuilding);
            }
        }

        /// <summary>
        /// Rechecks every card's costs against the town's current stock and then refreshes the
        /// chosen card's details panel.
        /// </summary>
        private void TownResourceChanged()
        {
            Log("NewBuildingDialogScript::TownResourceChanged");
            for (int i = 0; i < buildingCardGrid.gameObject.transform.childCount; i++)
            {
                BuildingCardScript script = buildingCardGrid.gameObject.transform.GetChild(i).gameObject.GetComponent<BuildingCardScript>();
                // The label starts again from the requirement text, so CheckIfEnoughResources
                // appends the time text once.
                script.requirementLabel.text = (script.neededBuildingLevel == 0 || townGameServer.HasBuildingAtLevel(script.neededBuildingType, script.neededBuildingLevel))
                    ? string.Empty
                    : MissingBuildingText(script.neededBuildingType, script.neededBuildingLevel);
                // Uses the cost stored on the card by SetupButton, so no product lookup is needed.
                CheckIfEnoughResources(script.buildingCost, script);
                script.CheckLabelColors();
            }

            if (selectedBuilding > -1)
            {
                BuildingCardPressed(selectedBuilding);
            }
        }

        /// <summary>
        /// Parameterless form that matches the queue-changed and town-data delegate shapes.
        /// </summary>
        private void InitWithDetails()
        {
            InitWithDetails(blockId);
        }

        public void InitWithDetails(int blockId)
        {
            // Sets the details panel's buttons by queue state: an empty queue shows the build
            // button, a non-empty one the queue button or a disabled build button; with no
            // selection it also shows slot text and adds the cards.
            Log("NewBuildingDialogScript::InitWithDetails");

            UpgradeDialogScript script = buildingDetailsElement.GetComponent<UpgradeDialogScript>();
            // With nothing chosen the panel shows generic slot text and hides the cost area; cards
            // are added only here and only while CreateInstantOtherElement has not registered its
            // handler.
            if (selectedBuilding == -1)
            {
                script.upgradeHeaderLabel.text = Language.Get("%%NAME_BUILDINGSLOT");
                script.upgradeDescriptionLabel.text = Language.Get("%%DESCR_LONG_BUILDINGSLOT");

                script.maxLevelLabel.text = string.Empty;
                script.benefitLabel.text = string.Empty;
                script.requirementsLabel.text = string.Empty;

                script.upgradeElement.SetActive(false);
                if (townDataChangedEvent == null)
                {
                    foreach (BuildingProductionBase.BuildingProduct bldg in buildingList.productList)
                    {
                        SetupButton(bldg);
                    }
                }
            }
            script.okButton.buttonLabel.text = Language.Get("%%BTN_BUILD");

            // Any queued job means the new building can only be queued, so the panel shows the
            // running job and swaps build for queue.
            if (townGameServer.Queue().BuildingQueue().Count > 0)
            {
                LogError("NewBuildingDialogScript - Someone is building");
                // Building slot clicked when someone building
                CreateInstantOtherElement();
                // Show queue button
                script.okButton.gameObject.SetActive(false);
                script.queueBtn.gameObject.SetActive(true);
                // No more than 4 items in queue
                if (townGameServer.Queue().BuildingQueue().Count < 5)
                {
                    script.queueBtn.buttonLabel.text = Language.Get("%%BTN_ADD_TO_QUEUE");
                    script.queueCostIcon.gameObject.SetActive(true);
                    int moonstones = townGameServer.MoonStoneCostToQueue();
                    script.queueCostlabel.text = moonstones.ToString();

                    bool isEnoughRes = true;
                    if(buildingCosts != null)
                    {
                        LogError("NewBuildingDialogScript::InitWithDetails - check for resources");
                        isEnoughRes = townGameServer.IsEnoughResources(buildingCosts);
                    }

                    // Queueing needs both the moonstone fee and, once a type has been shown, its
                    // building resources; either shortfall colours the fee red and disables the
                    // button.
                    if (moonstones > gameEngine.PlayerDetails().virtualMoney || !isEnoughRes)
                    {
                        script.queueCostlabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
                        script.queueBtn.GetComponent<UIButton>().isEnabled = false;
                    }
                }
                else
                {
                    // More than 4 items in queue, disable button
                    script.okButton.gameObject.SetActive(true);
                    script.queueBtn.gameObject.SetActive(false);
                    script.queueCostIcon.gameObject.SetActive(false);
                    script.queueCostlabel.text = string.Empty;
                    script.okButton.GetComponent<UIButton>().isEnabled = false;
                }
            }
            else
            {
                // OK button only one can build at once
                script.queueBtn.gameObject.SetActive(false);
                script.okButton.gameObject.SetActive(true);
                script.queueCostIcon.gameObject.SetActive(false);
                script.queueCostlabel.text = string.Empty;
                // No job is running, so the instant-finish element is hidden.
                instantElement.gameObject.SetActive(false);
                if (script.okButton != null)
                {
                    script.okButton.gameObject.SetActive(true);
                }
            }

            // Lays the cards out again after any were added or renamed.
            buildingCardGrid.Reposition();
        }

        private void CreateInstantOtherElement()
        {
            // Shows and fills the instant-finish element for the first job in the building queue,
            // with its header, finish cost, countdown and button.
            instantElement.gameObject.SetActive(true);

            System.Collections.ArrayList list = townGameServer.Queue().BuildingQueue();
            if (list.Count > 0)
            {
                ConstructQueue.BuildingQueueItem qi = (ConstructQueue.BuildingQueueItem)list[0];
                BuildingDetails details = townGameServer.GetBuildingDetails((ushort)qi.blockIdNumber);
                // Don't show element for InProgress buildings - instant button is in detailsEl
                if (details.buildingType == 25) // IN_PROGRESS
                {
                    instantElement.gameObject.SetActive(false);
                    return;
                }
                // Level above zero selects the header text for work on an existing building; level
                // zero selects the one for new construction.
                if (details.buildingLevel > 0)
                {
                    instantElement.headerLabel.text = string.Format(Language.Get("%%BUILDERS_AT_WORK_SHORT"), details.buildingName.ToLower());
                }
                else
                {
                    instantElement.headerLabel.text = string.Format(Language.Get("%%BUILDERS_AT_WORK_SHORT_CONSTRUCTING"), details.buildingName.ToLower());
                }

                // Concatenating with an empty string turns the cost into label text.
                instantElement.instantAmountLabel.text = string.Empty + details.CostToFinish();
                // The button is disabled and the cost coloured red when the finish cost exceeds
                // the player's virtual money.
                if (details.CostToFinish() > gameEngine.PlayerDetails().virtualMoney)
                {
                    instantElement.instantAmountLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
                    instantElement.instantButton.GetComponent<UIButton>().isEnabled = false;
                }
                else
                {
                    instantElement.instantAmountLabel.GetComponent<UIFontStyle>().DisableSetColor();
                    instantElement.instantButton.GetComponent<UIButton>().isEnabled = true;
                }
                timeAtReadyOther = details.timeAtReadyTicks;
                SetRemainingTime();
                // Removing before adding keeps one subscription however often this runs; the
                // button handler below follows the same rule.
                gameEngine.gameTime.OneSecChanged -= SetRemainingTime;
                gameEngine.gameTime.OneSecChanged += SetRemainingTime;
                // The button id carries the block of the running job, which FinishBuilding
                // receives.
                instantElement.instantButton.buttonId = details.blockId;
                instantElement.instantButton.buttonClickedEvent -= FinishBuilding;
                instantElement.instantButton.buttonClickedEvent += FinishBuilding;
                instantElement.instantButton.buttonLabel.text = Language.Get("%%BTN_INSTANT");

                if (townDataChangedEvent == null)
                {
                    // From now on every town data change rebuilds the panel, and the non-null
                    // field stops InitWithDetails from adding cards again.
                    townDataChangedEvent = new TownGameServer.TownDataUpdatedEventHandler(InitWithDetails);
                    townGameServer.TownDataChanged += townDataChangedEvent;

                }
            }
        }

        /// <summary>
        /// Ticks once a second to write the running job's remaining time as hours, minutes and
        /// seconds.
        /// </summary>
        private void SetRemainingTime()
        {
            TimeSpan dateTime;
            if (timeAtReadyOther > 0)
            {
                dateTime = TimeSpan.FromSeconds(gameEngine.RemainingTime(timeAtReadyOther));
            }
            else
            {
                return;
            }

            DateTime atReadyTime = gameEngine.GameTime().GetCurrentGameTime() + dateTime;
            if (dateTime.Seconds < 0)
                dateTime = TimeSpan.FromSeconds(0);

            // Whole days fold into hours, so 1 day 2 h 3 min 4 s is passed as 26, 3 and 4.
            string remaining = string.Format(LanguageWrapper.GetShortTimeFormatHHMMSS(), ((dateTime.Hours) + (dateTime.Days * 24)), dateTime.Minutes, dateTime.Seconds);
           
            instantElement.timeRemainingLabel.text = remaining;

        }

        


        private void FinishBuilding(int btn)
        {
            // btn is the block id set on the instant button by CreateInstantOtherElement.
            Log("NewBuildingDialogScript::FinishBuilding - Instant finish building at " + btn);

            townGameServer.InstantBuildingAt((ushort)btn);
            // Rebuilds the panel at once instead of waiting for a server event.
            InitWithDetails();
        }
        #endregion

        private void SetupButton(BuildingProductionBase.BuildingProduct building)
        {
            // Builds one card for an enabled product with its name, the count still allowed, its
            // icon, costs, build time and any missing building; disabled products get no card.
            Log("NewBuildingDialogScript::SetupButton - Needed buildings for " + building.type + " is " + building.neededBuildings.Length);
            if (!building.enabled)
                return;
            GameObject clone = NGUITools.AddChild(buildingCardGrid.gameObject, buildingCardPrefab);

            BuildingCardScript script = clone.GetComponent<BuildingCardScript>();
            ButtonInitScript btn = script.GetComponent<ButtonInitScript>();

            script.buildingType = building.type;

            // The button id is the building type, so BuildingCardPressed receives the type
            // directly.
            btn.buttonId = building.type;
            btn.buttonClickedEvent += BuildingCardPressed;
            script.buildingNameLabel.text = building.name;
            
            // Stays 0 when the table has no row for this type; for a row allowing 3 with one
            // built, left is 2 and the plural text is used.
            int left = 0;
            for (int i = 0; i < buildingMax.BuildingCountMax.GetLength(0); i++)
            {
                if (buildingMax.BuildingCountMax[i, 0] == building.type)
                {
                    int count = townGameServer.FindBuildings(building.type).Count;
                    left = buildingMax.BuildingCountMax[i, 1] - count;
                    break;
                }
            }

            if (left == 1)
            {
                script.descrLabel.text = Language.Get("%%TITLE_BUINDING_COUNT_LEFT_SINGLE"); ;
            }
            else
            {
                script.descrLabel.text = string.Format(Language.Get("%%TITLE_BUINDING_COUNT_LEFT_MANY"), left);
            }

            script.buildingIcon.spriteName = definitions.BuildingIconName(building.type);  // Icon name is for building type
            TimeSpan time = TimeSpan.FromSeconds(building.neededResources.time_to_ready);
            // Adding the span to tick zero splits the seconds into clock parts: 1500 s gives "25m
            // 0s" and 5400 s gives "1h 30m".
            DateTime dt = new DateTime(0); 
            dt += time;
            string costTime = string.Empty;
            
            if (building.neededResources.time_to_ready < 3600)
            {
                costTime = string.Format("{0}m {1}s", dt.Minute, dt.Second);
            }
            else
            {
                costTime = string.Format("{0}h {1}m", dt.Hour, dt.Minute);
            }
    

            // Build cost labels - costLumber, costStone, cost Iron, bostUpkeep, costTime

            script.costLumber.text = building.neededResources.cost_lumber + string.Empty;
            script.costStone.text = building.neededResources.cost_stone + string.Empty;
            script.costIron.text = building.neededResources.cost_iron + string.Empty;
            script.costUpkeep.text = building.neededResources.cost_food + string.Empty;
            // Kept on the card so TownResourceChanged can rerun the check without the product.
            script.buildingCost = building.neededResources;
            // Runs before the requirement label below is written, so any time text it appends is
            // then overwritten.
            CheckIfEnoughResources(building.neededResources, script);
            script.costTime.text = costTime;

            // Required building for new building
            if (building.neededBuildings.Length > 0)
            {
                // Only the first entry of neededBuildings is checked or shown.
                script.neededBuildingLevel = (ushort)building.neededBuildings[0].minLevel;
                script.neededBuildingType = (ushort)building.neededBuildings[0].buildingType;
                if (!townGameServer.HasBuildingAtLevel((ushort)building.neededBuildings[0].buildingType, (ushort)building.neededBuildings[0].minLevel))
                {
                    script.isRequirementsMet = false;
                    script.requirementLabel.text = MissingBuildingText(script.neededBuildingType, script.neededBuildingLevel);
                }
                else
                {
                    script.requirementLabel.text = string.Empty;
                }
            }
            else
            {
                script.requirementLabel.text = string.Empty;
            }
            
            // The prefix sorts buildable cards ahead of the rest when the grid orders its children
            // by name.
            if (script.CanBuild())
            {
                script.name = "01_" + building.type;
            }
            else
            {
                script.name = "02_" + building.type;
            }
            script.CheckLabelColors();
        }

        /// <summary>
        /// The building a card still needs, and at which level.
        /// </summary>
        private string MissingBuildingText(ushort buildingType, ushort minLevel)
        {
            // Same format as the unmet-requirement text in TownDataChanged: building name, the
            // min-level word, then the level.
            return definitions.BuildingName(buildingType) + " " + Language.Get("%%MIN_LEVEL") + " " + minLevel;
        }

        /**
         * Check if player has enough resources to build the structure.
         **/
        private void CheckIfEnoughResources(ConstructionCosts.BuildingCost cost, BuildingCardScript script)
        {
            // Compares lumber, stone and iron with the town's stock and food with food_delta,
            // setting only the card's false flags; lumber, stone or iron short also marks the card
            // unmet and appends the wait time to its label.
            bool isEnough = true;
            if (cost.cost_lumber > townGameServer.townData.lumber)
            {
                script.isEnoughLumber = false;
                isEnough = false;
            }

            if (cost.cost_stone > townGameServer.townData.stone)
            {
                script.isEnoughStone = false;
                isEnough = false;
            }

            if (cost.cost_iron > townGameServer.townData.iron)
            {
                script.isEnoughIron = false;
                isEnough = false;
            }



            // Food is compared with food_delta rather than stock, and a zero food cost always
            // passes; a food shortfall sets only its own flag.
            if (cost.cost_food > townGameServer.townData.food_delta && cost.cost_food != 0)
            {
                script.isEnoughUpkeep = false;
            }

            if (!isEnough)
            {
                script.isRequirementsMet = false;
                // Appends to the label, which is why TownResourceChanged rewrites the label before
                // calling this.
                script.requirementLabel.text += string.Format(Language.Get("%%TIME_WHEN_ENOUGH_RESOURCE"), (CommonUtils.TimeNeededUntillEnoughResource(cost, townGameServer.townData)));
               
                
            }
        }
        #region eventhandlers
        // Event Handlers   -   -   -   -   ->
        /*********************************************************************
        * <Function>    BuildingSelected
        * <Purpose>     Called when the building is chosen by the player:
        *               - close the dialog
        *               - start building the object
        * <Calls>       None
        *********************************************************************/
        private void BuildingSelected(int buttonId)
        {
            // The dialog closes first, then the server is asked for the building; the last
            // argument is true when a job is already queued.
            Log("NewBuildingDialogScript::BuildingSelected - building type " + buttonId + ", at block id " + blockId);

            CloseDialog();

            townGameServer.NewBuildingAt((ushort)blockId, (ushort)buttonId, (townGameServer.Queue().BuildingQueue().Count > 0));
        }
        #endregion

        #region Dialog

        /**
         * This event is clicked if player clicks outside of the dialog.
         **/
        public void CloseColliderClick(int btn)
        {
            // Any click on the full-screen collider closes the dialog.
            CloseDialog();
        }


        /*********************************************************************
        * <Function>    CloseDialog
        * <Purpose>     Close the dialog, if the case that some pointers are
        *               null, send an error message
        * <Calls>       None
        *********************************************************************/
        public void CloseDialog()
        {
            // Restores the slot object, destroys the preview and hides the popup; this happens
            // only while townUIManager exists, otherwise only an error is logged.
            Log("NewBuildingDialogScript::CloseDialog");
            
            if(townUIManager != null)
            {
                visibility = false;
                if(buildingSlotTransform != null)
                {
                    buildingSlotTransform.gameObject.SetActive(true);
                }

                if(buildingInstance != null)
                {
                    Destroy(buildingInstance.gameObject);
                }

                if(thisObject != null)
                {
                    thisObject.SetActive(visibility);
                }

                townUIManager.RemoveGuiObject();    //  This will disable all collider boxes in villageview
                // BuildingCardPressed returns early from here on; the card loop in InitWithDetails
                // would still throw.
                buildingList = null;
            }
            else
            {
                LogError("NewBuildingDialogScript::CloseDialog - townUIManager null, this is not ok");
            }
        }
        #endregion

        #region buildingCardScript events

        /// <summary>
        /// Called from outside to open the dialog on a given type and slot; Start later selects
        /// this type, and a null transform means Start looks up the block's own details.
        /// </summary>
        public void BuildinCardRequested(int buildingType, Transform overrideTransform = null)
        {
            buildingSlotTransform = overrideTransform;
            selectedBuilding = buildingType;
            
        }
        public void BuildingCardPressed(int buildingType)
        {
            // Highlights the card, swaps the preview model at the slot when the type changes,
            // records the choice and fills the details panel from the matching product.
            LogError("NewBuildingDialogScripi::BuildingCardPressed - buildingType: " + buildingType);

            if (buildingList == null)
            {
                return;
            }

            // Pressing the type already shown keeps its preview; another type destroys it so a new
            // one is made below.
            if (buildingInstance != null && selectedBuilding != buildingType)
            {
                LogError("BuildingCardPressed - Instance is not null");
                Destroy(buildingInstance.gameObject);
                buildingInstance = null;
            }

            HighlightSelected(buildingType);

            if (buildingInstance == null)
            {
                // Without a slot there is nowhere to place a preview, so the method ends before
                // recording the choice or filling the panel.
                if( buildingSlotTransform == null )
                {
                    return;
                }
                
                // Hide boost sphere
                buildingSlotTransform.gameObject.SetActive(false);

                // The preview takes the slot's position and rotation while the slot object stays
                // hidden.
                buildingInstance = Instantiate(controller.GetBuildingPrefab(buildingType), buildingSlotTransform.position, buildingSlotTransform.rotation) as Transform;

            }

           
            selectedBuilding = buildingType;

            foreach (BuildingProductionBase.BuildingProduct bldg in buildingList.productList)
            {
                if (bldg.type == buildingType)
                {
                    SetDialogDetails(bldg);
                    break;
                }
            }
        }

        /// <summary>
        /// Raises the card of the given type 20 units over half a second and moves every other card
        /// back to its rest position.
        /// </summary>
        private void HighlightSelected(int buildingType)
        {
            Log("NewBuildingDialogScript::HighlightSelected - " + buildingType);
            int num = buildingCardGrid.transform.GetChildCount();
            for (int i = 0; i < num; i++)
            {
                Transform crd = buildingCardGrid.transform.GetChild(i);
                BuildingCardScript script = crd.GetComponent<BuildingCardScript>();
                if (script.buildingType == buildingType)
                {
                    iTween.MoveTo(script.containerObject, iTween.Hash("position", new Vector3(0.0f, 20f, 0f), "time", 0.5f, "islocal", true));
                }
                else
                {
                    iTween.MoveTo(script.containerObject, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true));
                }
            }
        }

        /// <summary>
        /// Fills the details panel for one type with its benefit, cost, adjusted build time, max
        /// level and description, then enables the build and queue buttons by affordability and
        /// requirements.
        /// </summary>
        private void SetDialogDetails(BuildingProductionBase.BuildingProduct bp)
        {
            UpgradeDialogScript script = buildingDetailsElement.GetComponent<UpgradeDialogScript>();
            
            script.upgradeElement.SetActive(true);
            script.requirementsLabel.text = string.Empty;
            script.upgradeHeaderLabel.text = bp.name;
            script.benefitLabel.text = BenefitString(bp.type);
            script.upgradeBenDescr.text = Language.Get("%%TITLE_BUILD_COST");
           
            // Get builders house
            BuildingDetails details = townGameServer.GetBuildingDetails(2);

            // A new cost object is built from the product's needed resources; InitWithDetails
            // later tests this field.
            buildingCosts = new ConstructionCosts.BuildingCost(bp.neededResources);
            uint newTime = buildingCosts.time_to_ready;
            if (details != null)
            {
                float time = (float)buildingCosts.time_to_ready;
                // Each level of that building cuts 2 percent: level 5 gives (100 - 10) / 100 =
                // 0.9, so 600 s becomes 540 s.
                float percent = (100f - (details.buildingLevel * 2f)) / 100f;
                time = time * percent;
                newTime = Convert.ToUInt32(time);
            }
            // The card grid stays visible only when the town has a builders house.
            if (townGameServer.HasBuildersHouse())
            {
                buildingCardGrid.gameObject.SetActive(true);
            }
            else
            {
                buildingCardGrid.gameObject.SetActive(false);
            }
            script.InitUpgradeDialog(buildingCosts, true, newTime);
            script.maxLevelLabel.text = Language.Get("%%DESCR_MAX_LEVEL_NEW_BUILDING") + " " + gameEngine.buildingProducts.BuildingMaxLevel((ushort)bp.type);
            script.upgradeDescriptionLabel.text = defs.BuildingLongDescription(bp.type);
            script.okButton.buttonId = bp.type;
            script.queueBtn.buttonId = bp.type;
            
            // Removing before adding keeps one handler however many times a card is pressed.
            script.okButton.buttonClickedEvent -= BuildingSelected;
            script.okButton.buttonClickedEvent += BuildingSelected;
            script.okButton.gameObject.GetComponent<UIButton>().isEnabled = true;

            bool enoughResources = true;

            // Colours from an earlier selection are cleared before the checks below mark
            // shortfalls in red.
            script.costWoodLabel.GetComponent<UIFontStyle>().DisableSetColor();
            script.costStoneLabel.GetComponent<UIFontStyle>().DisableSetColor();
            script.costIronLabel.GetComponent<UIFontStyle>().DisableSetColor();
            script.costFoodLabel.GetComponent<UIFontStyle>().DisableSetColor();


            if (buildingCosts.cost_lumber > townGameServer.townData.lumber)
            {
                script.costWoodLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                enoughResources = false;
            }

            if (buildingCosts.cost_stone > townGameServer.townData.stone)
            {
                script.costStoneLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                enoughResources = false;
            }

            if (buildingCosts.cost_iron > townGameServer.townData.iron)
            {
                script.costIronLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                enoughResources = false;
            }

            // As on the cards, food is measured against food_delta and a zero food cost never
            // fails.
            if (buildingCosts.cost_food > townGameServer.townData.food_delta && buildingCosts.cost_food != 0)
            {
                script.costFoodLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                enoughResources = false;
            }

            if (!enoughResources)
            {
                script.requirementsLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
                // A food shortfall replaces the text with the no-food message; otherwise the wait
                // time is appended.
                if (buildingCosts.cost_food > townGameServer.townData.food_delta)
                {
                    script.requirementsLabel.text = Language.Get("%%ERR_NO_FOOD_NEW");
                }
                else
                {
                    // Appends to text cleared at the start of this method.
                    script.requirementsLabel.text += string.Format(Language.Get("%%TIME_WHEN_ENOUGH_RESOURCE"), CommonUtils.TimeNeededUntillEnoughResource(buildingCosts, townGameServer.townData));
                }
            }
            // Haven't enough room for new building
            if (!townGameServer.OkToBuild())
            {
                // The space check blocks both buttons but sets no message of its own.
                enoughResources = false;
            }
            
            // Check that required building with min level exists
            if (bp.neededBuildings.Length > 0)
            {

                // A missing required building replaces any resource text, since it is the harder
                // block.
                if (!townGameServer.HasBuildingAtLevel((ushort)bp.neededBuildings[0].buildingType, (ushort)bp.neededBuildings[0].minLevel))
                {
                    enoughResources = false;
                    script.requirementsLabel.text = defs.BuildingName(bp.neededBuildings[0].buildingType) + " " + Language.Get("%%MIN_LEVEL") + " " + bp.neededBuildings[0].minLevel;
                    script.requirementsLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
                }
                else if (enoughResources)
                {
                    script.requirementsLabel.text = string.Empty;
                }
            }
            else if (enoughResources)
            {
                script.requirementsLabel.text = string.Empty;
            }
            
            // The build button needs resources, space and the required building.
            script.okButton.gameObject.GetComponent<UIButton>().isEnabled = enoughResources;

            // Set queue button moonstone cost
            int moonstones2 = townGameServer.MoonStoneCostToQueue();
            // The queue button also needs the moonstone fee, so it can be off while the build
            // button is on.
            if (moonstones2 > gameEngine.PlayerDetails().virtualMoney)
            {
                script.queueCostlabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
                enoughResources = false;
            }
            script.queueBtn.gameObject.GetComponent<UIButton>().isEnabled = enoughResources;
        }

        /**
         * Get human readable benefit string for building type.
         **/
        private string BenefitString(int buildingType)
        {
            // Creates the product class for the type, loads its level 1 data and returns
            // "description: value" from its first benefit; types left without a class, and unknown
            // ones after an error log, give an empty string.
            string retVal = string.Empty;
            // Hard coded.. sucky.. whatever.. its 0.5.0 release, we don't have time to make this better.
            BuildingProductionBase tempProduct = null;
            switch ((GameEngineLib.EnumBuildingIds)buildingType)
            {
                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_FREE:
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_TOWER:
                    tempProduct = new WizardTowerProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS:
                    tempProduct = new GarrisonProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE:
                    tempProduct = new WarehouseProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_TAVERN:
                    tempProduct = new TavernProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_WEAPON_SMITH:
                    tempProduct = new WeaponsmithProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_ARMOR_SMITH:
                    tempProduct = new ArmorsmithProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_TAX_COLLECTOR:
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_WALLS:
                    tempProduct = new WallProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_FOOD:
                    tempProduct = new FarmersHouseProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_LUMBER:
                    tempProduct = new SawmillProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_IRON:
                    tempProduct = new BlacksmithProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_STONE:
                    tempProduct = new StoneMasonProducts();
                    break;

                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_STASH:
                    tempProduct = new CacheProducts();
                    break;
                case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE:
                    tempProduct = new BuildersHouseProducts();
                    break;

                default:
                    LogError("EmptySlotDetails::BuildingSelected - selected building not found!!!");
                    break;

            }

            if (tempProduct != null)
            {
                // Level 1 is the level a new building starts at, so its first benefit is what the
                // panel shows.
                tempProduct.InitBuildingProduct(1);

                if (tempProduct.benefitList.Length > 0)
                {
                    retVal = tempProduct.benefitList[0].description + ": ";
                    retVal += tempProduct.benefitList[0].valueDescription + string.Empty;
                }

            }

            return retVal;
        }
        #endregion


    }
