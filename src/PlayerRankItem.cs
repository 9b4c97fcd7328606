/*
 * Data and labels for one row of a ranking list. currentRank counts from 0 and rankNbr is the
 * displayed number, one higher, as AddRankRow sets them.
 */
using UnityEngine;

public class PlayerRankItem : MonoBehaviour {

	public UILabel rankNumberLabel;
    public UILabel playerNameLabel;
    public UILabel populationLabel;	
	public UISprite backgroundSprite;
	
	public long population;
    public string plName;
    public int rankNbr;
    public uint userId;
    public UILabel rankCoalitionName;
    public ushort coalitionId;
    public ushort currentRank;
}
