/*
 * Hero summary list item
*/

using UnityEngine;

/// <summary>
/// Label holders for hero summary list rows: a header row, and per-hero rows that add the hero name
/// to class, level, health and status.
/// </summary>
public class HeroHeaderListItem : MonoBehaviour 
{
	public UILabel className;
	public UILabel levelLabel;
	public UILabel healthLabel;
	public UILabel statusLabel;
}


public class HeroStatusListItem : MonoBehaviour
{
	public UILabel heroName;
	public UILabel className;
	public UILabel levelLabel;
	public UILabel healthLabel;
	public UILabel statusLabel;
}
