/*
 * Slides a resource detail panel down into view and back up out of it. ShowDetails and HideDetails
 * only set a target position and a state. Update then moves the panel each frame at scrollSpeed
 * until it is within half a unit of the target, and snaps it there. visible changes only when a
 * slide ends, so a call made during a slide in the opposite direction is ignored.
 */
using UnityEngine;

public class ResourceDetailScript : MonoBehaviour 
{
	private enum ScrollState
	{
		None,
		Showing,
		Hiding
	}
	public UILabel resourceName;
	public UISprite resourceIcon;
	
	public UILabel currentLabel;
	public UILabel prodLabel;
	public UILabel capLabel;
	
	public UILabel currentValue;
	public UILabel prodValue;
	public UILabel capValue;
	
	public UILabel stashLabel;
	public UILabel stashValue;
	
	public UILabel maxInLabel;
	public UILabel maxInValue;
	
	public GameObject counterCapacityParent;
	public CountdownOSD countdownScroll;
	
	public float scrollSpeed = 25.0f;
	
	public GameObject slidersParent;
	
	public GameObject closeCollider;
	
	public UISlider currentSlider;
	public UISlider stashSlider;

    public UISlicedSprite backGround;

	private bool visible = false; 
	private ScrollState state = ScrollState.None;
	private Vector3 targetPosition;
	
	void Start () 
	{
		// The close collider is active only while the panel is shown or sliding.
		closeCollider.SetActive(false);
	}
	
	void Update ()
	{
		
		if (state == ScrollState.Showing)
		{
			countdownScroll.SetVisible(false);
			// The panel moves down by scrollSpeed units per second. At 25 units per second, a
			// 0.02-second frame moves it 0.5 units.
			this.transform.localPosition += -Vector3.up * Time.deltaTime * scrollSpeed;
			// The slide stops once the panel is less than 0.5 units above the target, or anywhere
			// past it, so a large frame step cannot overshoot without stopping.
			if (this.transform.localPosition.y -targetPosition.y < 0.5)
			{
				state = ScrollState.None;
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, targetPosition.y ,this.transform.localPosition.z);
				visible = true;
			}
		}
		else if (state == ScrollState.Hiding)
		{
			// The countdown reappears as soon as hiding starts, not when the slide ends.
			countdownScroll.SetVisible(true);
			this.transform.localPosition += Vector3.up * Time.deltaTime * scrollSpeed;
			if (targetPosition.y - this.transform.localPosition.y < 0.5)
			{
				state = ScrollState.None;
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, targetPosition.y, this.transform.localPosition.z);
				// A deactivated object gets no Update calls, so the panel stays still until
				// ShowDetails activates it again.
				this.gameObject.SetActive(false);
				closeCollider.SetActive(false);
				visible = false;
			}
		}
	}
	
	public void ShowDetails()
	{
		if (!visible)
		{			
			this.gameObject.SetActive(true);
			closeCollider.SetActive(true);
			// Update only moves the panel downward while showing, so it must start above local y
			// -410.
			targetPosition = new Vector3(0, -410, 0);
			state= ScrollState.Showing;
		}
	}
	
	public void HideDetails()
	{
		if (visible)
		{			
			targetPosition = new Vector3(0, 190, 0);
			state = ScrollState.Hiding;
		}
	}
}
