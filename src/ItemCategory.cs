/// <summary>
/// Category of an equipment slot; 0, the value a missing slot gets, was chosen for "can not
/// equip".
/// </summary>
public enum ItemCategory
{
	CAN_NOT_EQUIP = 0,
}
