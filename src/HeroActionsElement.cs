/*
 * Labels and cost sprite for a single hero action entry.
 */
using UnityEngine;

public class HeroActionsElement : GameBaseObject
{
	public UILabel mainLabel;
	public UILabel costLabel;
	public UISprite costSprite;
}
