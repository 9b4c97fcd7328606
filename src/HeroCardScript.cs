/*
 * Hero card widget that holds references to its labels, icons and button so other code can fill
 * them in; by itself it only sets the level caption.
 */
using UnityEngine;

public class HeroCardScript : MonoBehaviour
{
	public HeroDetails heroDetails;

	public UILabel attackStrenght;

	public UILabel defenseStrenght;

	public UILabel maintenanceCost;

	public UILabel recruitCost;

	public UILabel labelClass;

	public UILabel level;

	public UILabel levelDescription;

	public UILabel name;

	public UISprite icon;

	public UISprite iconInComa;

	public UISprite iconAwaking;

	public GameObject containerItem;

	public ButtonInitScript button;

	private void Start()
	{
		// Only the level caption is localized here. The other labels are left to whoever fills the
		// card.
		this.levelDescription.text = Language.Get("%%NAME_LEVEL");
	}

	private void Update()
	{
	}
}
