using UnityEngine;

public class GridPanelDynamicExtender : GameBaseObject 
{
	// Panel for grid clipping
	public UIPanel gridPanel;
	
	// Scrollview that rescales the grid panel
	public Transform background;
	
	private float previousX_scale;
	
	// Use this for initialization
	void Start () 
	{
		LogError ("GridPanelDynamicExtender::Start");
			
		// Initialize size for clipping
		previousX_scale = background.localScale.x;
		// Only the clip width follows the background's x scale; position and height are kept.
		gridPanel.clipRange 
			= new Vector4(gridPanel.clipRange.x,
							gridPanel.clipRange.y, 
							previousX_scale, 
							gridPanel.clipRange.w);
		
		gridPanel.Refresh();
	}
	
	void Update()
	{
		// Update the scale to fit the background
		if (background != null
			&& previousX_scale != background.localScale.x)
		{
			previousX_scale = background.transform.localScale.x;
			gridPanel.clipRange 
				= new Vector4(gridPanel.clipRange.x,
							gridPanel.clipRange.y, 
							previousX_scale, 
							gridPanel.clipRange.w);
			gridPanel.Refresh();
		}
	}
}
