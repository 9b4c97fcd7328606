/*
 * Holds the header and description labels of a tavern hero element; Start does nothing.
 */
using UnityEngine;

public class TavernHeroAvailableScript : BaseDialogElement
{
    public UILabel heroAvailableHeaderLabel;
    public UILabel heroAvailableDescLabel;

	// Use this for initialization
	void Start ()
	{
	}
}
