using UnityEngine;

/// <summary>
/// Shows each requested message for 5 seconds; a new request replaces the text and restarts the
/// timer.
/// </summary>
public class SoftNotifScript : MonoBehaviour 
{
	public UILabel messageLabel;

	private UIPanel panel;

	/// <summary>
	/// Negative so Update does nothing until a notification arrives.
	/// </summary>
	float timeLeft = -0.1f;

	// Use this for initialization
	void Awake () 
	{
		panel = GetComponent<UIPanel>();

		panel.alpha = 0f;

		// The handler is removed in OnDestroy, so the engine does not keep this object referenced
		// after it is destroyed.
		GameEngine.Instance().softNotificationRequestedEvent += new GameEngine.SoftNotificationRequested(HandlesoftNotificationRequestedEvent);
	}
	
	void HandlesoftNotificationRequestedEvent (string message)
	{
		timeLeft = 5f;

		messageLabel.text = message;

		panel.alpha = 1f;
	}

	void OnDestroy()
	{
		GameEngine.Instance().softNotificationRequestedEvent -= new GameEngine.SoftNotificationRequested(HandlesoftNotificationRequestedEvent);
	}

	void Update()
	{
		if(timeLeft > 0)
		{
			timeLeft -= Time.deltaTime;

			//fadeout
			if(timeLeft <= 0)
			{
				panel.alpha = 0f;
			}
		}
	}
}
