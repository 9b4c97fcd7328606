using UnityEngine;

public class MissionRewards : MonoBehaviour {

	public UILabel rewardsHeader;
	public MissionRewardItem woodReward;
	public MissionRewardItem ironReward;
	public MissionRewardItem stoneReward;
	public MissionRewardItem goldReward;
	public MissionRewardItem virtualReward;
	public UIGrid rewardsGrid;

	/// <summary>
	/// Hides every reward entry and clears its amount, so no earlier value remains.
	/// </summary>
	public void InactivateAll() {
		woodReward.gameObject.SetActive(false);	// hide buttons until we have proper name
		woodReward.amount.text = string.Empty;
		
		ironReward.gameObject.SetActive(false);	// hide buttons until we have proper name
		ironReward.amount.text = string.Empty;
		
		stoneReward.gameObject.SetActive(false);	// hide buttons until we have proper name
		stoneReward.amount.text = string.Empty;

		goldReward.gameObject.SetActive(false);
		goldReward.amount.text = string.Empty;
		
		virtualReward.gameObject.SetActive(false);
		virtualReward.amount.text = string.Empty;
	}
}
