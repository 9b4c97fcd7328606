/*
 * Slides this panel left by speedCounter times the step time and fades the target sprite as the
 * panel passes 20 units right of the edge collider. At zero alpha the panel jumps to the
 * collider's x plus its x scale minus half the sprite width. From at least 30 units right of the
 * collider it fades back in while still moving left.
 */
using UnityEngine;

public class PanelMoverNGUI : MonoBehaviour {

	public GameObject edgeCollider;
	public Vector3 boxPosition;
	public Vector3 colliderPosition;
	
	public float speedCounter = 0.1f;
	public UISprite target;
	
	private float colorValue = 1;

	private float xMover;
	private float counter;
	
	private Color compareColor;
	private Color initialColor;
	
	Vector3 colliderScale;
	float calculateX;
	
	// Use this for initialization
	void Start () {
	
		colliderPosition = edgeCollider.transform.localPosition;
		compareColor = new Color(target.color.r,target.color.g,target.color.b,0);

		initialColor = target.color;
		colliderScale =  edgeCollider.transform.localScale;
	}
	
	void FixedUpdate () {
		xMover = speedCounter * Time.deltaTime;
		boxPosition = transform.localPosition;
		if(boxPosition.x > colliderPosition.x+20 && colorValue == 1f){	
			transform.localPosition += Vector3.left * xMover;
		}
		 
		if(boxPosition.x <= colliderPosition.x+20)
		{
			// Alpha drops 0.02 per fixed step, so a full fade from 1 takes 50 steps, about 1 s at
			// a 0.02 s step.
			colorValue -= 0.02f;
			transform.localPosition += Vector3.left * xMover;
			target.color = new Color(target.color.r,target.color.g,target.color.b,colorValue);
		}
		
		if(target.color == compareColor)
		{
			calculateX = colliderPosition.x+colliderScale.x - (target.transform.localScale.x / 2);
			transform.localPosition = new Vector3(calculateX, transform.localPosition.y,transform.localPosition.z);
		}
		
		if(colorValue <1 && boxPosition.x >= colliderPosition.x+30)
		{
			colorValue += 0.02f;
			transform.localPosition += Vector3.left * xMover;
			target.color = new Color(target.color.r,target.color.g,target.color.b,colorValue);
		}
	}
}
