using UnityEngine;

/** 
 * Button used in the new building dialog.
 **/
public class NewBuildingInitButton : ButtonInitScript {
    #region labels
    /** 
     * How much the building costs.
     **/
    public UILabel costLabel;

    /** 
     * How long it takes to build the building.
     **/
    public UILabel timeLabel;
    #endregion

    public UISlicedSprite buildingIcon;
    /// <summary>
    /// Color takes 0 to 1 floats, so the 0 to 255 values are divided by 255.
    /// </summary>
    private Color disabledColor = new Color(141f / 255f, 21f / 255f, 21f / 255f, 1f);
    private Color enabledColor = new Color(1f, 1f, 1f, 1f);
    /*********************************************************************
     * <Function>   Enabled
     * <Purpose>    Set color of the button if button is enabled or disabled. 
     * <parameters> As: Enabled
     *              De: bool enabled
     *                  if true the button is set enabled. Otherwise disabled.
     *              Ru: void
     * <Notes>      NONE
     *********************************************************************/
    public void Enabled(bool enabled)
    {
        if (enabled)
        {
            buildingIcon.color = enabledColor;
        }
        else
        {
            buildingIcon.color = disabledColor;
        }
    }

    public void SetButtonDetails(BuildingProductionBase.BuildingProduct details)
    {
        Log("NewBuildingInitButton::SetButtonDetails - " + details.type);
        buttonId = details.type;
        // Letters mark food, iron, stone, wood and gold; this label has no icons.
        costLabel.text = "F: " + details.neededResources.cost_food +
            " I: " + details.neededResources.cost_iron +
            " S: " + details.neededResources.cost_stone +
            " W: " + details.neededResources.cost_lumber +
            " G: " + details.neededResources.cost_gold;

        buttonLabel.text = details.name;
        // Raw seconds, not formatted as in the card.
        timeLabel.text = Language.Get("%%NAME_TIME") + ": " + details.neededResources.time_to_ready;
    }
}
