/*
 * Lets the player choose how many soldiers of class myClassType to train, then sends the order.
 * SetupSlider derives a time multiplier from the barracks level and a maximum count from town
 * resources, and Refresh redraws the count, costs, training time and slider position. The +/-
 * buttons, the slider and the town or mana change events all feed back through currentUnitCount
 * and Refresh. HireBtn sends the recruit request and closes the dialog. myClassType must be set
 * before SetupSlider runs, because every attribute lookup is indexed by it.
 */
using UnityEngine;
using GameEngineLib;

public class UnitRecruitSlider : Popup
{
    public UILabel unitCountLabel;
    public UILabel unitCostLabel;       
    public UILabel unitMaintLabel;
    public UILabel unitWoodCost;
    public UILabel unitStoneCost;
    public UILabel unitIronCost;
    public UISlider recruitSlider;
    public UILabel hireBtnLabel;
    public UILabel headerLabel;
    public GameObject sliderElements;
    public UILabel errorLabel;
    public UILabel timeLabel;
    public byte myClassType; // needs to be set when instantiating this type

    /// <summary>
    /// Upper limit for currentUnitCount, the smallest of the per-resource limits. It is kept across
    /// calls, so it holds its last value when CalculateCurrentMaxCount returns early.
    /// </summary>
    uint currentMaxCount = 0;
    /// <summary>
    /// Slider fraction per unit, 1 / currentMaxCount; with a maximum of 5, each unit is 0.2 of the
    /// bar.
    /// </summary>
    float stepValue;
    uint currentUnitCount = 0;
    uint currentUnitCost = 0;

    ushort unitMaintenanceCost = 0;
    uint unitCostGold = 0;
    uint soldierCostWood = 0;
    uint soldierCostStone = 0;
    uint soldierCostIron = 0;

    bool manualSliderChange;

    float finalMultiplier = 0f;

    /// <summary>
    /// False until the first Refresh; SetupSlider uses it to pick a starting count only once.
    /// </summary>
    public bool isInitialized = false;


    SharedConstantsUnitAttributes units;

    void Awake()
    {
        GuiCoreInit();
        GuiTownViewInit();

        units = new SharedConstantsUnitAttributes();

        headerLabel.text = Language.Get("%%TITLE_HERO_TRAIN_SOLDIERS");
        hireBtnLabel.text = Language.Get("%%BTN_TRAIN");
        errorLabel.text = string.Empty;

        // All three events rerun SetupSlider, so a resource, town data or mana change recomputes
        // the limit and clamps the chosen count.
        townGameServer.TownResourceChanged += new TownGameServer.TownResourceChangedEventHandler(TownResourcesChanged);
        townGameServer.TownDataChanged += new TownGameServer.TownDataUpdatedEventHandler(TownResourcesChanged);
        gameEngine.PlayerDetails().manaChangedEvent += new PlayerData.ManaChanged(TownResourcesChanged);
    }

    void OnDestroy()
    {
        if (townGameServer != null)
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in Awake.
            townGameServer.TownResourceChanged -= new TownGameServer.TownResourceChangedEventHandler(TownResourcesChanged);
            townGameServer.TownDataChanged -= new TownGameServer.TownDataUpdatedEventHandler(TownResourcesChanged);
        }
        
        if (gameEngine != null)
        {
            gameEngine.PlayerDetails().manaChangedEvent -= new PlayerData.ManaChanged(TownResourcesChanged);
        }
    }

    public void CloseDialog()
    {
        uiManager.RemoveCurrentDialog(true);
    }

    void TownResourcesChanged()
    {
        SetupSlider();
    }

    public void SetupSlider()
    {
        Log("SoldierRecruit::SetupSlider - My class is " + myClassType);

        float currentBarracksLevel = 1f;        
        currentBarracksLevel = townGameServer.LevelOfClassBarrack(myClassType);
        

        Log("currentBarracksLevel: " + currentBarracksLevel);

        float multiplier = 3f;

        // Worked example: barracks level 5 gives 15, then (100 - 15) / 100 = 0.85, so training
        // takes 85% of the base time.
        finalMultiplier = currentBarracksLevel * multiplier; // returns value which is inverse from what we need..
        finalMultiplier = (100 - finalMultiplier) / 100f; // let's make it the way we need

        Log("UnitRecruitSlider::SetupSlider - multiplier for recruit time is: " + finalMultiplier);

        CalculateCurrentMaxCount();

        // When no unit can be afforded, the controls are hidden and only the error text shows.
        if (currentMaxCount == 0u)
        {
            // show error
            sliderElements.SetActive(false);
            errorLabel.text = Language.Get("%%ERR_UNIT_NO_GOLD");
        }
        else
        {
            // no error
            sliderElements.SetActive(true);
            errorLabel.text = string.Empty;
        }

        stepValue = 1.0f / (float)currentMaxCount;

        Log("SoldierRecruit - Step value is " + stepValue);        

        Log("SoldierRecruit - Current max count is " + currentMaxCount);

        // Only the first setup sets the count to 1. Later calls, such as resource events, keep the
        // player's current choice, lowered to the new limit when it no longer fits.
        if (!isInitialized) // first time
        {
            currentUnitCount = (uint)((currentMaxCount > 0) ? 1 : 0);
            recruitSlider.sliderValue = ((currentUnitCount > 0) ? stepValue : 0f);
        }
        else if (currentUnitCount > currentMaxCount)
        {
            currentUnitCount = currentMaxCount;
        }
        
        Log("SoldierRecruit - Slider value is " + recruitSlider.sliderValue);

        Refresh();
    }
     
    void CalculateCurrentMaxCount()
    {
        Log("SoldierRecruit - Calclulate current max recruit count");

        // Per-unit costs come from this class's row of the attribute table: column 10 is read as
        // maintenance, and columns 12 to 14 as iron, wood and stone.
        unitMaintenanceCost = (ushort)units.UnitAttributes[myClassType, 10];

        soldierCostIron = (uint)units.UnitAttributes[myClassType, 12];
        soldierCostWood = (uint)units.UnitAttributes[myClassType, 13];
        soldierCostStone = (uint)units.UnitAttributes[myClassType, 14];

        // Returning here leaves currentMaxCount at its previous value, which is zero on first use.
        if (soldierCostWood == 0)
            return;        

        uint maxResourceAmount = 0;
        if (townGameServer.townData.lumber > 0)
        {
            maxResourceAmount = townGameServer.townData.lumber / soldierCostWood;
        }
        uint maxStoneAmount = 0;
        if (townGameServer.townData.stone > 0)
        {
            maxStoneAmount = townGameServer.townData.stone / soldierCostStone;
        }
        uint maxIronAmount = 0;
        if (townGameServer.townData.iron > 0)
        {
            maxIronAmount = townGameServer.townData.iron / soldierCostIron;
        }

        // The food limit is the town's food_delta divided by the per-unit maintenance; a
        // non-positive delta gives a limit of zero.
        int maxFoodAmount = 0;
        if (townGameServer.townData.food_delta > 0)
        {
            maxFoodAmount = townGameServer.townData.food_delta / unitMaintenanceCost;
        }


        // The result is the minimum of the four limits. Example: lumber 100 / wood 10 = 10,
        // food_delta 30 / maintenance 5 = 6, iron 50 / 5 = 10 and stone 40 / 8 = 5, so the maximum
        // is 5.
        currentMaxCount = maxResourceAmount;
        if (currentMaxCount > maxFoodAmount)
        {
            currentMaxCount = (uint)maxFoodAmount;
        }

        if (currentMaxCount > maxIronAmount)
        {
            currentMaxCount = maxIronAmount;
        }

        if (currentMaxCount > maxStoneAmount)
        {
            currentMaxCount = maxStoneAmount;
        }

    }

    public void InitSlider(HeroDetails details)
    {
    }

    public void IncreaseBtn()
    {
        Log("UnitRecruitSlider::IncreaseBtn - currentMaxCount " + currentMaxCount);
            
        // A step past the maximum is undone by the clamp below, so repeated presses stay at
        // currentMaxCount.
        currentUnitCount++;

        if (currentUnitCount > currentMaxCount)
        {
            currentUnitCount = currentMaxCount;
        }

        Log("UnitRecruitSlider::IncreaseBtn - currentUnitCount " + currentUnitCount);
        
        Refresh();
    }

    public void DecreaseBtn()
    {
        Log("UnitRecruitSlider::DecreaseBtn");

        // The guard keeps the unsigned count from wrapping around to its largest value.
        if (currentUnitCount > 0)
        {
            currentUnitCount--;
        }
        Refresh();
    }

    public void HireBtn()
    {
        Log("UnitRecruitSlider::HireBtn - Hiring " + currentUnitCount + " new soldiers");

        if (currentUnitCount > 0)
        {
            gameServer.TownBarrackRecruit(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), myClassType, currentUnitCount, 0);

            // Lowers the local limit by the ordered amount without waiting for a resource event.
            currentMaxCount -= currentUnitCount;
            currentUnitCount = 0;

            uiManager.RemoveCurrentDialog(true);
        }
    }

    public void SliderChanged()
    {
        Log("UnitRecruitSlider::SliderChanged - current soldier count " + (recruitSlider.sliderValue / stepValue));

        if (currentMaxCount > 0)
        {
            // Rounds to the nearest whole unit: a slider value of 0.47 with a step of 0.2 gives
            // 2.35, so 2 units.
            currentUnitCount = (uint)Mathf.RoundToInt(recruitSlider.sliderValue / stepValue);
        }
        else
        {
            currentUnitCount = 0;
        }

        Refresh();
    }

    void Refresh()
    {
        unitCountLabel.text = string.Empty + currentUnitCount;

        // for showing maint/gold/etc graphical values nicely to user , lets say min is 1
        uint unitsForMultiplication = currentUnitCount;
        // At zero units the labels still show the cost of one unit, so the player sees per-unit
        // prices.
        if (unitsForMultiplication == 0)
            unitsForMultiplication = 1;

        unitMaintLabel.text = string.Empty + (unitsForMultiplication * unitMaintenanceCost);
        unitWoodCost.text = string.Empty + (unitsForMultiplication * soldierCostWood);
        unitStoneCost.text = string.Empty + (unitsForMultiplication * soldierCostStone);
        unitIronCost.text = string.Empty + (unitsForMultiplication * soldierCostIron);


        // Column 15 holds the per-unit duration; the divisions below treat it as seconds when
        // splitting it into hours, minutes and seconds.
        uint duration = (uint)units.UnitAttributes[myClassType, 15];

        float realCost = (float)duration * unitsForMultiplication;

        float finalDuration = realCost * finalMultiplier;

        // Example: duration 600, 3 units and multiplier 0.85 give 1530 s, which is 0.425 h, so 0
        // h; then 25.5 m gives 25 m, and 0.5 × 60 gives 30 s.
        finalDuration /= 60;
        finalDuration /= 60;
        int hours = (int)finalDuration;

        finalDuration = (finalDuration - hours)*60;
        int mins = (int)finalDuration;

        finalDuration = (finalDuration - mins)*60;
        int secs = (int)finalDuration;

        isInitialized = true;

        timeLabel.text = hours.ToString() + "h " + mins.ToString() + "m " + secs + "s";
        

        // A count at the maximum snaps to exactly 1.0, because stepValue × count could fall just
        // short of the end through float rounding. Zero or an out-of-range count puts the slider
        // at 0.
        if (currentUnitCount > 0 && currentUnitCount < currentMaxCount)
        {
            recruitSlider.sliderValue = (stepValue * currentUnitCount);
        }
        else if (currentUnitCount == currentMaxCount && currentMaxCount > 0)
        {
            recruitSlider.sliderValue = 1.0f;
        }
        else
        {
            recruitSlider.sliderValue = 0f;
        }

        if (currentUnitCount > 0)
        {
            hireBtnLabel.alpha = 1.0f;
        }
        else
        {
            // Half alpha marks the hire button as inactive when nothing is selected; HireBtn
            // itself ignores a zero count.
            hireBtnLabel.alpha = 0.5f;
        }
    }
}
