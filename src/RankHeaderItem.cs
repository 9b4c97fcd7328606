/*
 * Holds the labels and the background sprite of a ranking list header, set in the editor.
 */
using UnityEngine;

public class RankHeaderItem : MonoBehaviour {

	public UILabel rankNumberLabel;
    public UILabel playerNameLabel;
    public UILabel populationLabel;
	public UILabel coalitionLabel;
	public UISprite backgroundSprite;
}
