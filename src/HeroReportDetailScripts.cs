/*
 * Shows one hero's battle result on a report panel: a shortened name with the class under it,
 * experience gained, health percent and soldier counts.
 */
using UnityEngine;

public class HeroReportDetailScripts : MonoBehaviour {
    public UILabel nameLabel;
    public UILabel healthLabel;
    public UILabel expLabel;
    public UILabel soldiersUnharmed;
    public UILabel soldiersWounded;
    public UILabel soldiersDied;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    public void AddHeroDetails(string name, ushort xpDelta, sbyte hpDelta, uint soldiersBefore, uint soldiersInjured, uint soldersRemaining, bool isPlayerHero, string classString) {
        // Names over 14 characters keep 13 plus "...", so a 20-character name is shown as 16
        // characters.
        if (name.Length > 14) {
            name = name.Substring(0, 13);
            name = name + "...";
        }

        // An empty or "?" name shows only the class and hides the experience and health labels.
        if (name != string.Empty && name != "?") {
            nameLabel.text = name + "\n" + classString;
            expLabel.gameObject.SetActive(true);
            healthLabel.gameObject.SetActive(true);
        }
        else {
            nameLabel.text = classString;
            expLabel.gameObject.SetActive(false);
            healthLabel.gameObject.SetActive(false);
        }

        expLabel.text = "+" + xpDelta.ToString();

        if (hpDelta == 100) {
            healthLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
        }

        healthLabel.text = hpDelta.ToString() + "%";
        soldiersUnharmed.text = soldersRemaining.ToString();
        soldiersWounded.text = soldiersInjured.ToString();
        // Dead soldiers are before minus injured minus remaining, e.g. 50 - 10 - 30 = 10.
        soldiersDied.text = (soldiersBefore - soldiersInjured - soldersRemaining).ToString();
    }
}
