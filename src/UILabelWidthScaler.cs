/*
 * Once at start, scales the label's lineWidth by widthChangePercent, truncating: 200 × 1.25 gives
 * 250.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UILabelWidthScaler : MonoBehaviour
{
	void Start()
	{
		UIManager uiManager = GameEngine.Instance().uiManager;
		UILabel label 		= GetComponent<UILabel>();
		label.lineWidth 	= (int)(label.lineWidth * uiManager.widthChangePercent);
	}
}
