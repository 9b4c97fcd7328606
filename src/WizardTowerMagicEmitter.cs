/*
 * Enables the object's ParticleRenderer while the player's spell cast status reports emitting,
 * subscribing in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class WizardTowerMagicEmitter : GameBaseObject {
	
	
	void Start()
	{
        if (GameEngine.Instance() != null)
        {
			GameEngine.Instance().PlayerDetails().spellCastStatusChanged += HandlespellCastStatusChanged;
		}
	}
	
	void HandlespellCastStatusChanged (bool emitting)
	{
		GetComponent<ParticleRenderer>().enabled = emitting;
	}
	
	void OnDestroy() 
	{
		if(GameEngine.Instance()!=null)
		{
			GameEngine.Instance().PlayerDetails().spellCastStatusChanged -= HandlespellCastStatusChanged;
		}
	}
}
