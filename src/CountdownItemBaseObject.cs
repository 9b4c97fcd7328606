/*
 * A clickable countdown entry that holds an item's type, id, block, class and remaining ticks, and
 * on a click raises itemClickedEvent with its string id, but only when at least one handler is
 * attached.
 */
using System;
using UnityEngine;

public class CountdownItemBaseObject : GameBaseObject
{
  public UISprite statusIcon;
  public UISprite statusBGIcon;
  public UILabel namelabel;
  public UILabel timeLabel;
  public UISprite classIcon;

  public ItemType itemType = ItemType.None;
  public string id;
  public int blockId = 0;
  public UInt16 classId = 0;
  public UInt32 timeTicksRemaining = 0;

  public enum ItemType
  {
    None,
    Training,
    Casting,
    Building,
    ArmyMove,
    TownProtection
  };

  public delegate void ItemClicked(string id);
  public event ItemClicked itemClickedEvent;

  private void OnClick()
  {
    LogError("CountdownItemBaseObject::OnClick");
    if (itemClickedEvent != null)
    {
      itemClickedEvent(id);
    }
  }
}
