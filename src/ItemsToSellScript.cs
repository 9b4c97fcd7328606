/*
 * Resource picker for selling. Awake gives the lumber, stone and iron buttons their ids, and
 * HighlightSelected shows only the matching button's background.
 */
using UnityEngine;

public class ItemsToSellScript : MonoBehaviour {
    private const int Lumber = 1;
    private const int Iron = 2;
    private const int Stone = 3;

    public UILabel selectItemsLabel;
    public ButtonInitScript lumberButton;
    public ButtonInitScript stoneButton;
    public ButtonInitScript ironButton;

    void Awake() {
        lumberButton.buttonId = Lumber;
        stoneButton.buttonId = Stone;
        ironButton.buttonId = Iron;
    }

    /// <summary>
    /// Any id other than 1, 2 or 3 hides all three backgrounds.
    /// </summary>
    public void HighlightSelected(int selected) {
        lumberButton.buttonBackground.gameObject.SetActive(selected == lumberButton.buttonId);
        stoneButton.buttonBackground.gameObject.SetActive(selected == stoneButton.buttonId);
        ironButton.buttonBackground.gameObject.SetActive(selected == ironButton.buttonId);
    }
}
