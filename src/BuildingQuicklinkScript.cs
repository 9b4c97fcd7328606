/*
 * On click, logs the stored block id and asks the game engine to zoom to that block.
 */
using UnityEngine;

public class BuildingQuicklinkScript : GameBaseObject
{
	public UILabel levelLabel;
	public UISprite buildingIcon;
	public int blockId;
	
	public void OnClick()
	{
		LogError("Building clicked - block "+blockId);
		
		GameEngine.Instance().ZoomToBlock(blockId);
	}
}
