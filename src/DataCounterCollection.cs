/*
 * Shows network traffic totals and the player id in non-release builds, and blanks every label in
 * release builds. Outside release, RefreshCounters runs once a second after a 0.1 second delay and
 * reads the engine's incoming and outgoing counts.
 */
using UnityEngine;

public class DataCounterCollection : MonoBehaviour 
{
	public UILabel incomingLabel, outgoingLabel, totalLabel;
	public UILabel incomingLabelDesc, outgoingLabelDesc, totalLabelDesc;
	public UILabel playerIdValue, playerIdDesc;
	
	private GameEngine gameEngine;
	// Use this for initialization
	void Start () 
	{
		gameEngine = GameEngine.Instance();
		
		if (!gameEngine.IsReleaseBuild())
		{
			InvokeRepeating("RefreshCounters", 0.1f, 1.0f);

            playerIdValue.text = GameEngine.Instance().PlayerId().ToString();
		}
		// Hide stuff in release
		else
		{
			incomingLabel.text = string.Empty;
			outgoingLabel.text = string.Empty;
			totalLabel.text = string.Empty;
			
			incomingLabelDesc.text = string.Empty;
			outgoingLabelDesc.text = string.Empty;
			totalLabelDesc.text = string.Empty;
	
            playerIdValue.text = string.Empty;
	        playerIdDesc.text = string.Empty;
		}
	}
	
	private void RefreshCounters()
	{
		// Counts are divided by 1024 and shown with at most two decimals. For example, 1536
		// incoming becomes 1.5 KB.
		float kilobytesIncoming = gameEngine.incomingData / 1024f;
		float kilobytesOutgoing = gameEngine.outgoingData / 1024f;
		
		incomingLabel.text = string.Format("{0:0.##}", kilobytesIncoming) + " KB";
		outgoingLabel.text = string.Format("{0:0.##}", kilobytesOutgoing) + " KB";
		
		// The total is summed from the unrounded kilobyte values, not from the formatted label
		// text.
		float total = kilobytesIncoming + kilobytesOutgoing;
		
		totalLabel.text = string.Format("{0:0.##}", total) + " KB";
	}
}
