/*
 * Forces the required UIRoot on this object to fixed-size scaling with a manual height of 800 on
 * Awake.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootScaling : MonoBehaviour {
	
	private UIRoot mRoot;
	
	public int targetHeight = 1280;
	
	private int screenHeight;
	private int screenWidth;
	
	void Awake()
	{
		mRoot = GetComponent<UIRoot>();
		
		mRoot.scalingStyle = UIRoot.Scaling.FixedSize;
		
		mRoot.manualHeight = 800;
	}
	
	void Update()
	{
	}
	
	void AdjustScreen()
	{
	}
}
