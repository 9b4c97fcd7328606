using UnityEngine;


/// <summary>
/// Fades its own panel while the root panels get the inverse alpha, so popups and the HUD
/// cross-fade.
/// </summary>
[RequireComponent(typeof(UIPanel))]
[ExecuteInEditMode]
public class SimplePanelAlphaFader : GameBaseObject
{
	public delegate void FadeOutCompleted();                                   //Declares a delegate called FadeOutCompleted

	public event FadeOutCompleted fadeOutCompletedEvent;                       //Declares the event of this type  

	public bool restart;

	public float fadeInSpeed = 0.15f;
	
	private UIPanel panel;

	private bool doubleTime;

	private bool fadeInCompleted;

	public bool isReverse;

	public UIRootPanels uiRoot;
	public UIRootPanels worldUiRoot;

	public bool showOnEditor;

	
	// Use this for initialization
	void Start() 
	{
		panel = GetComponent<UIPanel>();

		if(!isReverse)
		{
			panel.alpha = 0f;

			// Push the starting alpha to the root panels at once so they start at the opposite
			// level.
			HandleAplhaChange();
		}
		else
		{
			panel.alpha = 1f;

			HandleAplhaChange();
		}
	}

	/// <summary>
	/// Runs before Start on first enable, when panel is still null, so the reset only happens on
	/// re-enables.
	/// </summary>
	void OnEnable()
	{
		if(!isReverse)
		{
			if(panel != null)
			{
				panel.alpha = 0f;

				HandleAplhaChange();
			}
		}
		else
		{
			if(panel != null)
			{
				panel.alpha = 1f;

				HandleAplhaChange();
			}
		}
	}

	/// <summary>
	/// Replays the fade-in at twice the speed; despite the name it raises the alpha from 0 toward
	/// 1.
	/// </summary>
	public void FadeOut()
	{
		doubleTime = true;

		panel.alpha = 0f;

		HandleAplhaChange();

		isReverse = false;
		restart = true;
	}

	/// <summary>
	/// Fades this panel in over the root panels; fadeOutCompletedEvent fires once it is full.
	/// </summary>
	public void FadeIn()
	{
		isReverse = false;
		restart = true;
	}

	/// <summary>
	/// Fades this panel out and the root panels back in; fast doubles the speed (the meaning of
	/// the flag was chosen: callers only pass false).
	/// </summary>
	public void FadeOut(bool fast)
	{
		doubleTime = fast;
		isReverse = true;
		restart = true;
	}

	// Update is called once per frame
	void Update() 
	{
		if(!isReverse) //fade in
		{
			//	change the alpha after every update till completion
			if(restart)
			{
				restart = false;

				panel.alpha = 0f;

				HandleAplhaChange();
			}

			// Once at full alpha this fires the event a single time, until the alpha drops again
			// through a restart or re-enable.
			if(panel.alpha >= 1) {
				if(!fadeInCompleted && fadeOutCompletedEvent != null)       // Could be that no one assigned a delegate
					fadeOutCompletedEvent();
				fadeInCompleted = true;
				doubleTime = false;
			}
			else
			{
				fadeInCompleted = false;
				// With the default 0.15 per frame a fade takes 7 frames, or 4 with doubleTime, and
				// is tied to frame rate, not time.
				panel.alpha += doubleTime ? fadeInSpeed * 2f : fadeInSpeed;

				HandleAplhaChange();
			}
		}
		else //from full visible to 0 alph
		{
			//	change the alpha after every update till completion
			if(restart)
			{
				restart = false;

				// The reverse restart skips HandleAplhaChange, so roots keep the old value until
				// the next step.
				panel.alpha = 1f;
			}
			
			if(panel.alpha <= 0) 
			{
				doubleTime = false;
			}
			else
			{
				panel.alpha -= doubleTime ? fadeInSpeed * 2f : fadeInSpeed;

				HandleAplhaChange();
			}
		}
	}

	void HandleAplhaChange()
	{
		if(uiRoot != null) uiRoot.HandleParentAlphaChange(panel.alpha);
		if(worldUiRoot != null) worldUiRoot.HandleParentAlphaChange(panel.alpha);
	}
}
