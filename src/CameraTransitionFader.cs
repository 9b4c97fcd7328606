/*
 * Creates a child fader from a prefab and passes the game engine's transition requests on to it:
 * true fades in and false fades out. The fader also receives the tagged UI root and world UI root
 * panels when those objects exist. The handler is removed when this object is destroyed.
 */
using UnityEngine;

public class CameraTransitionFader : GameBaseObject
{
	public GameObject transitionPrefab;
	
	public SimplePanelAlphaFader fader;
	
	void Awake()
	{
		// Listener to fade event
		GameEngine.Instance().transitionRequestedEvent += HandletransitionRequestedEvent;
		
		// Create fader object
		fader = NGUITools.AddChild(gameObject, transitionPrefab).GetComponent<SimplePanelAlphaFader>();
		
		// Assign UI root
		GameObject superRoot = GameObject.FindGameObjectWithTag("UIRoot");
		if (superRoot != null)
			fader.uiRoot = superRoot.GetComponent<UIRootPanels>();
		
		// Assign World UI root
		GameObject worldRoot = GameObject.FindGameObjectWithTag("WorldUIRoot");
		if (worldRoot != null)
			fader.worldUiRoot = worldRoot.GetComponent<UIRootPanels>();
	}
	
	void OnDestroy()
	{
		// The engine may already be gone at teardown, so unsubscribing is guarded by this check.
		if (GameEngine.Instance() != null)
			GameEngine.Instance().transitionRequestedEvent -= HandletransitionRequestedEvent;
	}
	
	void HandletransitionRequestedEvent(bool fadeIn)
	{
		LogError("CameraTransitionFader::HandletransitionRequestedEvent, fadeIn: "+fadeIn);
		
		if (fader != null)
		{
			if (fadeIn)
			{
				fader.FadeIn();
			}
			else
			{
				fader.FadeOut(false);
			}
	
		}
		else
		{
	        	LogError("CameraTransitionFader::HandletransitionRequestedEvent, FADER NULL");
		}
	}

}
