/*
 * Holds up to nine screen-region panels and gives each assigned one the inverse of a parent alpha,
 * so they fade out as a covering panel fades in.
 */
using UnityEngine;

public class UIRootPanels : MonoBehaviour 
{
	public GameObject topLeftPanel;
	public GameObject topPanel;
	public GameObject topRightPanel;

	public GameObject bottomLeftPanel;
	public GameObject bottomRightPanel;
	public GameObject bottomPanel;

	public GameObject rightPanel;
	public GameObject leftPanel;
	public GameObject centerPanel;

	/// <summary>
	/// SimplePanelAlphaFader passes its own alpha here. Alpha a gives 1 − a, e.g. 0.3 gives 0.7.
	/// Unassigned slots are skipped, and each assigned object must carry a UIPanel.
	/// </summary>
	public void HandleParentAlphaChange(float alpha)
	{
		if(topLeftPanel != null) topLeftPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
		if(topPanel != null) topPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
		if(topRightPanel != null) topRightPanel.GetComponent<UIPanel>().alpha = 1f - alpha;

		if(bottomLeftPanel != null) bottomLeftPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
		if(bottomRightPanel != null) bottomRightPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
		if(bottomPanel != null) bottomPanel.GetComponent<UIPanel>().alpha = 1f - alpha;

		if(rightPanel != null) rightPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
		if(leftPanel != null) leftPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
		if(centerPanel != null) centerPanel.GetComponent<UIPanel>().alpha = 1f - alpha;
	}
}
