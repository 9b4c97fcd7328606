/*
 * Sets the fixed captions of a battle hero detail panel from localized strings when it starts,
 * leaving the morale caption blank; the name and value labels are not touched here.
 */
using UnityEngine;

public class BattleHeroDetailsScript : MonoBehaviour {
    public UILabel heroNameLabel;
    public UILabel expLabel;
    public UILabel expValueLabel;
    public UILabel hpLabel;
    public UILabel hpValueLabel;
    public UILabel moraleLabel;
    public UILabel moraleValueLabel;
    public UILabel soldiersLabel;
    public UILabel soldiersValueLabel;

    // Use this for initialization
    void Start () {
        expLabel.text = Language.Get("%%PREFIX_EXPERIENCE");
        hpLabel.text = Language.Get("%%PREFIX_HITPOINTS");
        moraleLabel.text = string.Empty;
        soldiersLabel.text = Language.Get("%%NAME_ARMYUNITS");
    }
}
