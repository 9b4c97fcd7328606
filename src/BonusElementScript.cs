/*
 * Holds the labels for the wall name, level, bonus and injured-healing hint.
 */
using UnityEngine;

public class BonusElementScript : MonoBehaviour
{
	public UILabel wallName;
	public UILabel wallLevel;
	public UILabel wallBonus;
	public UILabel injuredHelper;
}
