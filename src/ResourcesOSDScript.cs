/*
 * Drives the town resource bar and its drop-down detail panel. Start finds the helper panels,
 * restores the saved time format and hooks Refresh to the one-second timer, GUI view changes and
 * resource changes, so labels, fill sliders and warehouse-full colours are rebuilt from
 * townGameServer.townData on each event; OnDestroy removes these hooks. The four *DetailsToggle
 * methods set currentDetails (None closes the panel), fill the detail widgets and call
 * CalculateWarehouseFillIn, then SetResourceDetails dims the other resources and rebuilds the
 * building-link grid. The stash capacity is cached in stashCapacity and read again from the server
 * on most of these paths.
 */
using UnityEngine;
using System.Collections;

public class ResourcesOSDScript : OSD {

    public enum ResourceDetails
    {
        None,
        Lumber,
        Stone,
        Iron,
        Food
    }

    public ResourceCollection lumberCollection;
    public ResourceCollection stoneCollection;
    public ResourceCollection ironCollection;
    public ResourceCollection foodCollection;

    /// <summary>
    /// Which resource the detail panel shows, with None meaning the panel is closed; every toggle,
    /// close click and hide event sets this field first, and SetResourceDetails then applies it.
    /// </summary>
    private ResourceDetails currentDetails;

    /// <summary>
    /// Tint for the background and icon of the resources not selected while a panel is open;
    /// normalResource is used for the selected one, and for all of them when the panel is closed.
    /// </summary>
    public Color32 dimmedResource = new Color32(145,145,145,255);
    private Color32 normalResource  = new Color32(255,255,255,255);

    /// <summary>
    /// Foreground alpha for dimmed resources, used against 255 for normal ones in
    /// ChangeResourceColors and ChangeFoodColor.
    /// </summary>
    public float dimmedAlphaValue = 130.0f;

    public ResourceDetailScript details;
    public ButtonInitScript closeCollider;

    /// <summary>
    /// Label texts built by UpdateValues and written to the labels by UpdateResources.
    /// </summary>
    private string foodString = string.Empty;
    private string woodString = string.Empty;
    private string ironString = string.Empty;
    private string stoneString = string.Empty;

    public UIFilledSprite woodForeground;
    public UIFilledSprite stoneForeground;
    public UIFilledSprite ironForeground;

    /// <summary>
    /// Defaults only: Start overwrites them with the colours set on the widgets, so
    /// CalculateWarehouseFillIn and UpdateResources can go back to them after a warning colour.
    /// </summary>
    private Color origWoodColor       = Color.green;
    private Color origStoneColor      = Color.green;
    private Color origIronColor       = Color.green;
    private Color origFoodColor       = Color.yellow;

    /// <summary>
    /// Cached server stash capacity, used to cap the stash sliders and shown in the stash row; read
    /// again in Start, TownDataChanged, each resource toggle and SetResourceDetails.
    /// </summary>
    private uint stashCapacity;

    public ResourceExtraDetailsScript extraDetails;
    public ButtonInitScript toggleButton;
    /// <summary>
    /// When true the bar shows stored amounts, when false per-hour rates; ToggleDelta flips it.
    /// </summary>
    private bool deltaActive = true;
    /// <summary>
    /// When true the "full in" cell shows hours and minutes left, when false the date and time at
    /// which the store fills; saved as 1 or 0 under resourceTimeFormat.
    /// </summary>
    private bool showRemaining = true;

    public GameObject buildingGrid;
    public GameObject buildingLinkPrefab;

    private ZoomInBehaviour zoomIn;

	// Use this for initialization
	void Start () 
    {
        Log("ResourcesOSDScript::Start");
        if (lumberCollection == null || stoneCollection == null || ironCollection == null || foodCollection == null)
        {
            LogError("ResourcesOSDScript::Start - Resource labels are NULL!");
        }

        GuiCoreInit();

        GuiTownViewInit();

        // PlayerPrefs.GetInt returns 0 for a missing key, so a first run shows dates; a stored
        // value other than 0 or 1 keeps the field's default of true.
        int showRem = PlayerPrefs.GetInt("resourceTimeFormat");
        if (showRem == 0)
        { 
            showRemaining = false;
        }
        else if (showRem == 1)
        {
            showRemaining = true;
        }

        stashCapacity = townGameServer.GetStashCapacity();

         // Keeps the colours set on the widgets so warning colours can later be undone; this has
         // to run before the first Refresh.
         origWoodColor = woodForeground.color;
         origIronColor = ironForeground.color;
         origStoneColor = stoneForeground.color;
         origFoodColor = foodCollection.label.color;

        // Each of these events makes Refresh rebuild the labels, sliders and fill-in colours from
        // the current townData.
        gameEngine.gameTime.OneSecChanged += new GameTime.OneSecTimerEventHandler(Refresh);
        gUIStateManager.GUIViewChanged += new GUIStateManager.GUIViewChangedEventHandler(Refresh);
        townGameServer.TownResourceChanged += new TownGameServer.TownResourceChangedEventHandler(Refresh);
        // TownDataChanged is removed in OnDestroy, like the three subscriptions above it.
        townGameServer.TownDataChanged += new TownGameServer.TownDataUpdatedEventHandler(TownDataChanged);
        zoomIn = GameObject.FindWithTag("ZoomInCamera").GetComponent<ZoomInBehaviour>();

        // When not set in the scene, the panels are searched for under this object's parent;
        // closeCollider, toggleButton and buildingGrid are filled only on this path, so if details
        // or extraDetails is assigned, those fields must be assigned as well.
        if (details == null)
        {
            details = transform.parent.GetComponentInChildren<ResourceDetailScript>();
            closeCollider = details.closeCollider.GetComponent<ButtonInitScript>();
        }

        if (extraDetails == null)
        {
            extraDetails = transform.parent.GetComponentInChildren<ResourceExtraDetailsScript>();
            toggleButton = extraDetails.toggleButton;
            buildingGrid = extraDetails.buildingGrid;
        }
        toggleButton.buttonClickedEvent +=  new ButtonInitScript.ButtonClicked(TimeTogglePressed);
        // The first refresh runs only after details and extraDetails are found, because
        // CalculateWarehouseFillIn writes into both.
        Refresh();

        if (closeCollider != null)
        {
            closeCollider.buttonClickedEvent += new ButtonInitScript.ButtonClicked(CloseColliderClick);
        }

        extraDetails.hideEvent += new ResourceExtraDetailsScript.Hide(ExtraDetailsHide);
	}

    /// <summary>
    /// Switches between countdown and date display and saves the choice as 1 or 0, the values Start
    /// reads back; the panel text is rebuilt only while a resource is open.
    /// </summary>
    void TimeTogglePressed(int id)
    {
        if (showRemaining == true)
        {
            showRemaining = false;
            PlayerPrefs.SetInt("resourceTimeFormat", 0);
        }
        else
        {
            showRemaining = true;
            PlayerPrefs.SetInt("resourceTimeFormat", 1);
        }
        
        if (currentDetails != ResourceDetails.None)
        {
            CalculateWarehouseFillIn();
        }
    }

    /// <summary>
    /// Reads the stash capacity again before recomputing so the stash sliders use the new value,
    /// then calls SetDetailsTarget with true as its second argument, where CalculateWarehouseFillIn
    /// passes false.
    /// </summary>
    void TownDataChanged()
    {
        stashCapacity = townGameServer.GetStashCapacity();
        CalculateWarehouseFillIn();
        extraDetails.SetDetailsTarget(currentDetails, true);
    }

    /// <summary>
    /// Each handler is removed with a new delegate instance; C# delegate removal matches on target
    /// and method, so this detaches the ones added in Start. The null checks skip publishers that
    /// are no longer set.
    /// </summary>
    void OnDestroy()
    {
        if (gameEngine != null)
        {
            gameEngine.gameTime.OneSecChanged -= new GameTime.OneSecTimerEventHandler(Refresh);
        }

        if (gUIStateManager != null)
        {
            gUIStateManager.GUIViewChanged -= new GUIStateManager.GUIViewChangedEventHandler(Refresh);
        }

        if (townGameServer != null)
        {
            townGameServer.TownResourceChanged -= new TownGameServer.TownResourceChangedEventHandler(Refresh);
            townGameServer.TownDataChanged -= new TownGameServer.TownDataUpdatedEventHandler(TownDataChanged);
        }
    }

    // Food details toggle pressed
    public void FoodDetailsToggle()
    {
        Log("Food toggle pressed");
        // Pressing the open resource again closes the panel, and so does any press while the zoom
        // camera is not in its normal state.
        if (currentDetails == ResourceDetails.Food || zoomIn.currentState != ZoomInBehaviour.CameraState.NormalState)
        {
            currentDetails = ResourceDetails.None;
        }
        else
        {
            stashCapacity = townGameServer.GetStashCapacity();

            // The food panel shows the stash row but reuses it for building consumption, and hides
            // the "full in" row here and the capacity counter further down.
            details.slidersParent.SetActive(true);
            details.stashLabel.gameObject.SetActive(true);
            details.stashValue.gameObject.SetActive(true);
            details.maxInLabel.gameObject.SetActive(false);
            details.maxInValue.gameObject.SetActive(false);

            currentDetails = ResourceDetails.Food;
            // Total food is the stored food plus the hourly delta cast to uint, e.g. food 80 and
            // food_delta 20 give 100.
            uint totalFood = townGameServer.townData.food + (uint)townGameServer.townData.food_delta;

            details.prodValue.text = totalFood.ToString();
            details.resourceName.text = Language.Get("%%UPKEEP");
            details.resourceIcon.spriteName = "IconWheat";
            details.prodLabel.text = Language.Get("%%DESCR_TOTAL_FOOD");

            HeroEngine heroEngine = gameEngine.GetComponent<HeroEngine>();

            // Sums, over building types 0 to 25 and each building found, the cost_food of every
            // level from 1 up to its current level, which gives its running food upkeep; e.g. a
            // level 3 building whose levels cost 2, 3 and 4 food adds 9.
            int buildingsConsumption = 0;
            int totalBuildings = 0;
            for (int i = 0; i < 26; i++)
            {

                ArrayList listOfBuildings = townGameServer.FindBuildings(i);

                foreach (BuildingBehavior b in listOfBuildings)
                {
                    if (b.BuildingLevel() > 0)
                    {
                        totalBuildings++;
                    }
                    for (int j = 1; j <= b.BuildingLevel(); j++)
                    {
                        ConstructionCosts.BuildingCost costs = townGameServer.GetBuildingCosts((ushort)b.BuildingType(), (ushort)j);
                        if (costs.cost_food > 0)
                        {
                            buildingsConsumption += (int)costs.cost_food;
                        }
                    }
                }
            }

            details.currentLabel.text = Language.Get("%%DESCR_TOTAL_FOOD_CONSUMED");
            // Both sliders are fractions of totalFood: with food 80 and a total of 100 the current
            // slider reads 0.8, and 30 consumed by buildings gives a stash slider of 0.3.
            details.currentSlider.sliderValue = (float)townGameServer.townData.food / (float)totalFood;
            details.currentValue.text = townGameServer.townData.food.ToString();

            details.stashLabel.text = Language.Get("%%DESCR_BUILDINGS_FOOD_CONSUMED");
            details.stashValue.text = buildingsConsumption.ToString();
            details.stashSlider.sliderValue = (float)buildingsConsumption / (float)totalFood;
            details.counterCapacityParent.SetActive(false);

            // For Food the switch in CalculateWarehouseFillIn takes its default branch, so this
            // call only refreshes the bar colours and the extra details target.
            CalculateWarehouseFillIn();
        }
        // Runs on both branches and applies either the closed state or the newly chosen resource.
        SetResourceDetails();
    }
    // Lumber details toggle pressed
    public void LumberDetailsToggle()
    {
        Log("Lumber toggle pressed");
        if (currentDetails == ResourceDetails.Lumber || zoomIn.currentState != ZoomInBehaviour.CameraState.NormalState)
        {
            currentDetails = ResourceDetails.None;
        }
        else
        {
            // Lumber, stone and iron share one layout: capacity counter, stash row and "full in"
            // row all shown, with the stash value set to the cached capacity;
            // CalculateWarehouseFillIn fills in the remaining numbers.
            details.counterCapacityParent.SetActive(true);
            stashCapacity = townGameServer.GetStashCapacity();

            details.slidersParent.SetActive(true);
            details.stashLabel.gameObject.SetActive(true);
            details.stashValue.gameObject.SetActive(true);
            details.maxInLabel.gameObject.SetActive(true);
            details.maxInValue.gameObject.SetActive(true);

            currentDetails = ResourceDetails.Lumber;

            details.resourceName.text = Language.Get("%%NAME_LUMBER");
            details.resourceIcon.spriteName = "IconTree";
            details.prodLabel.text = Language.Get("%%PROD_LUMBER_CURRENT");
            details.currentLabel.text = Language.Get("%%PROD_CURRENT_VALUE");
            details.stashLabel.text = Language.Get("%%PROD_STASH_CURRENT");
            details.stashValue.text = stashCapacity.ToString();
            
            CalculateWarehouseFillIn();
        }
        SetResourceDetails();
    }

    // Stone details toggle pressed
    public void StoneDetailsToggle()
    {
        Log("Stone toggle pressed");
        if (currentDetails == ResourceDetails.Stone || zoomIn.currentState != ZoomInBehaviour.CameraState.NormalState)
        {
            currentDetails = ResourceDetails.None;
        }
        else
        {
            // Same layout as the lumber panel; only the name, icon and production label differ.
            details.counterCapacityParent.SetActive(true);
            stashCapacity = townGameServer.GetStashCapacity();

            details.slidersParent.SetActive(true);
            details.stashLabel.gameObject.SetActive(true);
            details.stashValue.gameObject.SetActive(true);
            details.maxInLabel.gameObject.SetActive(true);
            details.maxInValue.gameObject.SetActive(true);

            currentDetails = ResourceDetails.Stone;

            details.resourceName.text = Language.Get("%%NAME_STONE");
            details.resourceIcon.spriteName = "IconStone";
            details.prodLabel.text = Language.Get("%%PROD_STONE_CURRENT");
            details.currentLabel.text = Language.Get("%%PROD_CURRENT_VALUE");
            details.stashLabel.text = Language.Get("%%PROD_STASH_CURRENT");
            details.stashValue.text = stashCapacity.ToString();

            CalculateWarehouseFillIn();
        }
        SetResourceDetails();
    }

    // Iron details toggle pressed
    public void IronDetailsToggle()
    {
        Log("Iron toggle pressed");
        if (currentDetails == ResourceDetails.Iron || zoomIn.currentState != ZoomInBehaviour.CameraState.NormalState)
        {
            currentDetails = ResourceDetails.None;
        }
        else
        {
            // Same layout as the lumber panel; only the name, icon and production label differ.
            details.counterCapacityParent.SetActive(true);
            stashCapacity = townGameServer.GetStashCapacity();

            details.slidersParent.SetActive(true);
            details.stashLabel.gameObject.SetActive(true);
            details.stashValue.gameObject.SetActive(true);
            details.maxInLabel.gameObject.SetActive(true);
            details.maxInValue.gameObject.SetActive(true);

            currentDetails = ResourceDetails.Iron;

            details.resourceName.text = Language.Get("%%NAME_IRON");
            details.resourceIcon.spriteName = "IconIron";
            details.prodLabel.text = Language.Get("%%PROD_IRON_CURRENT");
            details.currentLabel.text = Language.Get("%%PROD_CURRENT_VALUE");
            details.stashLabel.text = Language.Get("%%PROD_STASH_CURRENT");
            details.stashValue.text = stashCapacity.ToString();
            details.stashLabel.gameObject.SetActive(true);
            details.stashValue.gameObject.SetActive(true);
            CalculateWarehouseFillIn();
        }
        SetResourceDetails();
    }

    /// <summary>
    /// Applies currentDetails to the bar. With None, all resources go back to normal colour and the
    /// panel is hidden; otherwise only the selected resource stays normal, the links are rebuilt
    /// and the panel is shown. The grid is repositioned in both cases and the stash capacity read
    /// again.
    /// </summary>
    void SetResourceDetails()
    {
        Log("SetResourceDetails");
        if (currentDetails == ResourceDetails.None)
        {
            ChangeResourceColors(lumberCollection, true);
            ChangeResourceColors(stoneCollection,  true);
            ChangeResourceColors(ironCollection,   true);
            ChangeResourceColors(foodCollection,   true);
            details.HideDetails();
        }
        else
        {
            ChangeResourceColors(lumberCollection, (currentDetails == ResourceDetails.Lumber)  );
            ChangeResourceColors(stoneCollection,  (currentDetails == ResourceDetails.Stone)   );
            ChangeResourceColors(ironCollection,   (currentDetails == ResourceDetails.Iron)    );
            ChangeResourceColors(foodCollection,   (currentDetails == ResourceDetails.Food)    );
            PopulateBuildingGrid();
            details.ShowDetails();
        }
        buildingGrid.GetComponent<UIGrid>().Reposition();
        stashCapacity = townGameServer.GetStashCapacity();
    }

    /// <summary>
    /// Sets background and icon to the normal or dimmed tint, and the foreground alpha to 255 or
    /// dimmedAlphaValue.
    /// </summary>
    private void ChangeResourceColors(ResourceCollection res, bool normal)
    {
        res.background.color    = (normal ? normalResource : dimmedResource);
        res.icon.color          = (normal ? normalResource : dimmedResource);
        res.foreground.alpha    = (normal ? 255.0f : dimmedAlphaValue);
    }

    /// <summary>
    /// Food version of ChangeResourceColors, except that the icon turns red while food_delta is
    /// zero or negative; each branch writes only when the icon colour differs from the colour that
    /// branch checks against.
    /// </summary>
    private void ChangeFoodColor(bool normal)
    {
        if (townGameServer.townData.food_delta <= 0)
        {
            if (foodCollection.icon.color != Color.red)
            {
                foodCollection.icon.color       = Color.red;
                foodCollection.background.color = (normal ? normalResource : dimmedResource);
                foodCollection.icon.color       = (normal ? Color.red : new Color(dimmedResource.r, dimmedResource.g, dimmedResource.b, dimmedResource.a));
                foodCollection.foreground.alpha = (normal ? 255.0f : dimmedAlphaValue);
            }
        }
        else
        {
            if (foodCollection.icon.color != origFoodColor) 
            {
                foodCollection.icon.color = origFoodColor;
                foodCollection.background.color = (normal ? normalResource : dimmedResource);
                foodCollection.icon.color       = (normal ? normalResource : dimmedResource);
                foodCollection.foreground.alpha = (normal ? 255.0f : dimmedAlphaValue);
            }

        }
    }

    /// <summary>
    /// Copies the cached strings to the labels and maps amounts onto the sliders through
    /// CalculateSliderValue; the strings come from UpdateValues, which must run first for the
    /// labels to be current.
    /// </summary>
    private void UpdateResources()
    {
        lumberCollection.label.text    = (string.Empty + woodString);
        foodCollection.label.text      = (string.Empty + foodString);
        stoneCollection.label.text     = (string.Empty + stoneString);
        ironCollection.label.text      = (string.Empty + ironString);

        lumberCollection.slider.sliderValue = CalculateSliderValue(townGameServer.townData.lumber, townGameServer.townData.lumber_max);
        ironCollection.slider.sliderValue   = CalculateSliderValue(townGameServer.townData.iron, townGameServer.townData.iron_max);
        stoneCollection.slider.sliderValue  = CalculateSliderValue(townGameServer.townData.stone, townGameServer.townData.stone_max);

        // Stash sliders use the smaller of stashCapacity and the stored amount, e.g. capacity 500
        // with lumber 300 uses 300, and with lumber 800 uses 500.
        lumberCollection.sliderStash.sliderValue = CalculateSliderValue((stashCapacity > townGameServer.townData.lumber ? townGameServer.townData.lumber : stashCapacity), townGameServer.townData.lumber_max);
        ironCollection.sliderStash.sliderValue   = CalculateSliderValue((stashCapacity > townGameServer.townData.iron ? townGameServer.townData.iron : stashCapacity), townGameServer.townData.iron_max); 
        stoneCollection.sliderStash.sliderValue  = CalculateSliderValue((stashCapacity > townGameServer.townData.stone ? townGameServer.townData.stone : stashCapacity), townGameServer.townData.stone_max);
        
        // The food label turns red while food_delta is zero or negative and goes back to the saved
        // colour otherwise.
        if (townGameServer.townData.food_delta <= 0)
        {
            foodCollection.label.color = Color.red;
        }
        else
        {
            foodCollection.label.color = origFoodColor;
        }

    }

    /// <summary>
    /// Time to fill, in hours, is the free space divided by the hourly delta. E.g. lumber_max 1000,
    /// lumber 400 and lumber_delta 240 give 600 / 240 = 2.5 h; the fraction 0.5 times 60 gives 30
    /// minutes, shown as "2 h 30 m".
    /// </summary>
    private void CalculateWarehouseFillIn()
    {
        float lumberToFill = (float)(townGameServer.townData.lumber_max - townGameServer.townData.lumber);
        float ironToFill   = (float)(townGameServer.townData.iron_max - townGameServer.townData.iron);
        float stoneToFill  = (float)(townGameServer.townData.stone_max - townGameServer.townData.stone);

        float lumberFillIn = lumberToFill / (float)townGameServer.townData.lumber_delta;
        float stoneFillIn  = stoneToFill  / (float)townGameServer.townData.stone_delta;
        float ironFillIn   = ironToFill   / (float)townGameServer.townData.iron_delta;

        float lumberMinutes = ((lumberFillIn - (int)lumberFillIn) * 60.0f);
        float stoneMinutes  = ((stoneFillIn  - (int)stoneFillIn)  * 60.0f);
        float ironMinutes   = ((ironFillIn   - (int)ironFillIn)   * 60.0f);

        // Bars warn by colour: less than 1 hour to full turns yellow, less than 0.05 hours (3
        // minutes) turns red, and anything else uses the saved colour. A negative delta gives
        // negative hours and so red.
        if (lumberFillIn < 1.0f)
        {
            if (lumberFillIn < 0.05f )
            {
                woodForeground.color = Color.red;
            }
            else
            {
                woodForeground.color = Color.yellow;
            }
        }
        else
        {
            woodForeground.color = origWoodColor;
        }

        if (ironFillIn < 1.0f)
        {
            if (ironFillIn < 0.05f )
            {
                ironForeground.color = Color.red;
            }
            else
            {
                ironForeground.color = Color.yellow;
            }
        }
        else
        {
            ironForeground.color = origIronColor;
        }

        if (stoneFillIn < 1.0f)
        {
            if (stoneFillIn < 0.05f )
            {
                stoneForeground.color = Color.red;
            }
            else
            {
                stoneForeground.color = Color.yellow;
            }
        }
        else
        {
            stoneForeground.color = origStoneColor;
        }

        // Only the open resource's texts and sliders are written; Food and None fall through to
        // the default branch.
        details.maxInLabel.text = Language.Get("%%TITLE_WAREHOUSE_FULL_IN");

        switch (currentDetails)
        {
            case ResourceDetails.Iron:
                if (showRemaining == true)
                {
                    details.maxInValue.text = (int)ironFillIn + " h " + (int)ironMinutes + " m";
                }
                else
                {
                    details.maxInValue.text = FillInDateText(ironFillIn);
                }

                details.currentSlider.sliderValue = (float)townGameServer.townData.iron / (float)townGameServer.townData.iron_max;
                details.currentValue.text = townGameServer.townData.iron + " / " + townGameServer.townData.iron_max;
                details.prodValue.text = townGameServer.townData.iron_delta + " /h";
                
                // The stash slider is capacity over warehouse maximum, e.g. 500 of 2000 gives
                // 0.25, and it is not capped at 1.
                details.stashSlider.sliderValue = (float)stashCapacity / (float)townGameServer.townData.iron_max;
            break;

            case ResourceDetails.Lumber:
                if (showRemaining == true)
                {
                    details.maxInValue.text = (int)lumberFillIn + " h " + (int)lumberMinutes + " m";
                }
                else
                {
                    details.maxInValue.text = FillInDateText(lumberFillIn);
                }
                details.currentSlider.sliderValue = (float)townGameServer.townData.lumber / (float)townGameServer.townData.lumber_max;
                details.currentValue.text = townGameServer.townData.lumber + " / " + townGameServer.townData.lumber_max;
                details.prodValue.text = townGameServer.townData.lumber_delta + " /h";

                details.stashSlider.sliderValue = (float)stashCapacity / (float)townGameServer.townData.lumber_max;
            break;

            case ResourceDetails.Stone:
                if (showRemaining == true)
                {
                    details.maxInValue.text = (int)stoneFillIn + " h " + (int)stoneMinutes + " m";
                }
                else
                {
                    details.maxInValue.text = FillInDateText(stoneFillIn);
                }

                details.currentSlider.sliderValue = (float)townGameServer.townData.stone / (float)townGameServer.townData.stone_max;
                details.currentValue.text = townGameServer.townData.stone + " / " + townGameServer.townData.stone_max;
                details.prodValue.text = townGameServer.townData.stone_delta + " /h";
                details.stashSlider.sliderValue = (float)stashCapacity / (float)townGameServer.townData.stone_max;
            break;

            default:
            break;
        }
        // Runs for every state, None included, with false as the second argument.
        extraDetails.SetDetailsTarget(currentDetails, false);
    }

    /// <summary>
    /// Turns hours from now into the in-game date and time at which the store fills, using the
    /// short date-time pattern; an ArgumentException, or a subclass such as
    /// ArgumentOutOfRangeException, shows "-" instead.
    /// </summary>
    private string FillInDateText(float hours)
    {
        try
        {
            return gameEngine.GameTime().GetCurrentGameTime().AddHours(hours).ToString(LanguageWrapper.GetShortDateTimeFormat());
        }
        catch (System.ArgumentException)
        {
            return "-";
        }
    }

    /// <summary>
    /// Maps amount over maximum onto the middle half of the slider, 0.25 to 0.75, so an empty store
    /// sits at a quarter. E.g. 300 of 600 gives 0.5 / 2 + 0.25 = 0.5; a zero amount or zero maximum
    /// returns 0.25 without dividing, and an amount above the maximum goes past 0.75.
    /// </summary>
    private float CalculateSliderValue(uint current, uint max)
    {
        if (current == 0 || max == 0)
        {
            return 0.25f;
        }

        float sliderValue = (((float)current / (float)max) / 2.0f);
        sliderValue += 0.25f;

        return sliderValue;
    }

    public void ToggleDelta()
    {
        // Logs the state after the flip, which is the negation of the current value.
        Log("ResourcesOSD::ToggleDelta - switching to " + !deltaActive);
        deltaActive = !deltaActive;
        UpdateValues();
    }

    /// <summary>
    /// Builds the label strings: amounts when deltaActive is true, per-hour rates with "/h"
    /// otherwise; food shows food_delta without a suffix in both modes. UpdateResources then writes
    /// them out.
    /// </summary>
    private void UpdateValues()
    {
        if (deltaActive)
        {
            woodString = string.Empty + townGameServer.townData.lumber;
            foodString = string.Empty + townGameServer.townData.food_delta;
            stoneString = string.Empty + townGameServer.townData.stone;
            ironString = string.Empty + townGameServer.townData.iron;
        }
        else
        {
            woodString = townGameServer.townData.lumber_delta + "/h";
            foodString = string.Empty + townGameServer.townData.food_delta;
            stoneString = townGameServer.townData.stone_delta + "/h";
            ironString = townGameServer.townData.iron_delta + "/h";
        }

        UpdateResources();
    }

    private void Refresh()
    {
        // Values are recomputed only while the GUI state manager wants the bar shown; otherwise
        // the object is just deactivated.
        if (gUIStateManager.showResourceOSD)
        {
            visibility = true;
            UpdateValues();
            CalculateWarehouseFillIn();
        }
        else
        {
            visibility = false;
        }

        thisObject.SetActive(visibility);
    }

    /// <summary>
    /// The close collider and the extra panel's hide event both close the panel through the None
    /// state.
    /// </summary>
    public void CloseColliderClick(int btn)
    {
        LogError("Close collider clicked");
        currentDetails = ResourceDetails.None;
        SetResourceDetails();
    }

    void ExtraDetailsHide()
    {
        currentDetails = ResourceDetails.None;
        SetResourceDetails();
    }

    void PopulateBuildingGrid()
    {
        LogError("ResourceOSDScript::PopulateBuildingGrid");

        // Removing old building links
        int childs = buildingGrid.transform.childCount;

        // Old links are deactivated before Destroy because Unity removes destroyed objects only at
        // the end of the frame, so they would otherwise still show and take part in this frame's
        // layout.
        for(int i = 0; i < childs; i++)
        {
            GameObject child = buildingGrid.transform.GetChild(i).gameObject;
            child.SetActive(false);
            Destroy(child);
        }

        // Instantiate building links
        ArrayList buildings = new ArrayList();
        // Each resource maps to one FindBuildings argument and one link icon; with None the list
        // stays empty and the grid is only cleared.
        string iconName = string.Empty;
        if (currentDetails == ResourceDetails.Iron)
        {
            buildings = townGameServer.FindBuildings(12);
            iconName = "SmelteryButtonIcon";
        }
        else if (currentDetails == ResourceDetails.Lumber)
        {
            buildings = townGameServer.FindBuildings(11);
            iconName = "SawmillButton";
        }
        else if (currentDetails == ResourceDetails.Stone)
        {
            buildings = townGameServer.FindBuildings(13);
            iconName = "StoneCutterButton";
        }
        else if (currentDetails == ResourceDetails.Food)
        {
            buildings = townGameServer.FindBuildings(10);
            iconName = "FarmerButton";
        }

        foreach (BuildingBehavior b in buildings)
        {
            GameObject newBuildingItem = NGUITools.AddChild(buildingGrid, buildingLinkPrefab);

            ushort buildingLevel = (ushort)b.BuildingLevel();

            // The level is padded to two digits in the object name so that string order matches
            // level order below 100, e.g. "05" before "12".
            if (buildingLevel < 10)
            {
                newBuildingItem.name = "0" + buildingLevel;
            }
            else
            {
                newBuildingItem.name = buildingLevel + string.Empty;
            }

            // Net level offset from queued work on this block: IncreaseAndWaitForSync or Failed
            // entries subtract 1, DecreaseAndWaitForSync or WaitForServer entries add 1, and other
            // statuses are ignored.
            int buildingState = 0;
            for(int i = 0; i < townGameServer.Queue().BuildingQueue().Count; i++)
            {
                ConstructQueue.BuildingQueueItem queueItem = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[i];

                if(queueItem.blockIdNumber == b.blockIdNumber)
                {
                	if (queueItem.status == ConstructQueue.QueueStatus.IncreaseAndWaitForSync || queueItem.status == ConstructQueue.QueueStatus.Failed)
                    {
						 buildingState = buildingState - 1;
                    }
                    else if (queueItem.status == ConstructQueue.QueueStatus.DecreaseAndWaitForSync || queueItem.status == ConstructQueue.QueueStatus.WaitForServer)
                    {
                        buildingState = buildingState + 1;
                    }
                }
            }
            // Cost is looked up for the next level shifted by that offset, e.g. level 4 with one
            // WaitForServer entry looks up level 6.
            ConstructionCosts.BuildingCost cost = townGameServer.GetBuildingCosts((ushort)b.BuildingType(), (ushort)(b.BuildingLevel() + 1 + buildingState));

            BuildingQuicklinkScript buildingScript = newBuildingItem.GetComponent<BuildingQuicklinkScript>();

            buildingScript.levelLabel.text = buildingLevel.ToString();
            buildingScript.blockId = b.blockIdNumber;
            buildingScript.buildingIcon.spriteName = iconName;
            
            // The level text colour comes from CommonUtils.BuildingInfoTextColor, using that cost,
            // the building status and the same shifted level.
            buildingScript.levelLabel.gameObject.GetComponent<UIFontStyle>().SetColor(CommonUtils.BuildingInfoTextColor(cost, b.Status(), b.BuildingLevel() + 1 + buildingState, b.BuildingType()), true);
        }
    }
}
