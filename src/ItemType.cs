/// <summary>
/// A hero's equipment slots; TOTAL is the 8 slots HeroEquipmentSetMessage sends. The slot order
/// was chosen.
/// </summary>
public enum ItemType
{
	HEAD,
	LEFT_HAND,
	RIGHT_HAND,
	TOTAL = 8,
}
