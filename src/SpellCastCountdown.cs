using UnityEngine;

/// <summary>
/// Spell cast countdown.
/// This script is attached to the countdown prefab and is used to initialize the object.
/// </summary>
public class SpellCastCountdown : CountdownItemBaseObject {
	/// <summary>
	/// The name.
	/// </summary>
	public string name;
	
	/// <summary>
	/// The mode.
	/// </summary>
	public string mode;
	
	/// <summary>
	/// The hero identifier.
	/// </summary>
	public ushort heroId;

    public uint ownedId;

    /// <summary>
    /// Background used by ChangeColor.
    /// </summary>
    public UISprite statusBackground;

    public bool isEnemyArmy;

	// Use this for initialization
	void Start ()
	{
		// Only Casting and TownProtection items show the status icon. TownProtection also switches
		// it to the shield sprite.
		if (itemType == ItemType.Casting) {
			statusIcon.transform.parent.gameObject.SetActive(true);
		} else if (itemType == ItemType.TownProtection) {
			statusIcon.transform.parent.gameObject.SetActive(true);
			statusIcon.spriteName = "ShieldForShieldTime";
		}
	}

    /// <summary>
    /// Each call toggles between red and yellow. Any other colour becomes red.
    /// </summary>
    private void ChangeColor()
    {
        if (statusBackground.color == Color.red) {
            statusBackground.color = Color.yellow;
        } else {
            statusBackground.color = Color.red;
        }
    }
}
