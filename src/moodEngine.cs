/*
 * Sets a town's mood from game events: fog fades toward a tint for each mood, and three fire
 * effects switch on while hostile armies head for the player's own town. Start reads the current
 * state, subscribes to GameEngine and army queue events, and replays the first battle report in
 * the inbox. The handlers only set the mood and a countdown, and Update applies them every frame.
 * OnDestroy removes the same subscriptions.
 */
using UnityEngine;
using System.Collections;
using GameEngineLib;

using System.Collections.Generic;

public class moodEngine : GameBaseObject {
	/// <summary>
	/// Holds the fog colour reached so far; every fade step starts from it and writes back, so
	/// fades carry on smoothly across frames and mood changes.
	/// </summary>
	private UnityEngine.Color currentFog;
	public UnityEngine.Color darkfog = new Color(50,50,50,1f/2f);
	public UnityEngine.Color brightfog = new Color(50,50,50,1f/2f);
	public UnityEngine.Color normalfog = new Color(50,50,50,1f/2f);
	public UnityEngine.Color redcolor = new Color(50,50,50,1f/2f);
	
	private bool isMyTown = true;
	
	public GameObject fireon;
	public GameObject fireoff;
	public ParticleSystem fire;
	
	public GameObject fireon3;
	public GameObject fireoff3;
	public ParticleSystem fire3;
	
	public GameObject fireon4;
	public GameObject fireoff4;
	public ParticleSystem fire4;
	private bool fireOn;
	private GameEngine gameEngine;
	/// <summary>
	/// Holds ids of reports already turned into a mood, so a report met in the Start inbox scan and
	/// again in a header event doesn't restart the countdown.
	/// </summary>
	private List<string> moodedReports = new List<string>();
	private HeroEngine heroEngine;
	
	public enum MoodStates {UnderAttack, RecentVictory, RecentDefeat, Normal}
	private MoodStates state = MoodStates.Normal;
	
	public float timeUntillNormalState = 120f;
	/// <summary>
	/// Seconds left in the current mood; once it isn't positive, Update drops any mood back to
	/// Normal.
	/// </summary>
	private float timeUntillNormalStateRemaining = 120f;
	
	private ushort currentTownX;
	private ushort currentTownY;
	
	 void Start () {
		
		currentFog = RenderSettings.fogColor;
		
		gameEngine = GameEngine.Instance();
		HandleGameEnginetownStateChangedEvent(gameEngine.currentState);
		
		gameEngine.currentTownChangedEvent += CurrentTownChanged;
		
		gameEngine.messageHeaderReceived += HandleGameEnginemessageHeaderReceived;
		gameEngine.townStateChangedEvent += HandleGameEnginetownStateChangedEvent;
		
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		heroEngine.Queue().armyMoveQueueUpdatedEvent += ArmyMoveQueueUpdated;
		isMyTown = gameEngine.CurrentTownX() == gameEngine.CurrentOwnX() && gameEngine.CurrentTownY() == gameEngine.CurrentOwnY();
		currentTownX = gameEngine.CurrentTownX();
		currentTownY = gameEngine.CurrentTownY();
		
		// Sets the fire for armies already queued instead of waiting for the next queue event,
		// which is why heroEngine must be fetched just above.
		ArmyMoveQueueUpdated();
		
		// Only the first report of type 1 or 4 is replayed, wrapped in a one-element array so the
		// header handler can be reused.
		foreach (var report in gameEngine.InboxMessages()) {
			if(report.reportType == 1 || report.reportType == 4) {
				HandleGameEnginemessageHeaderReceived(new InboxMessageData[1]{report});
				break;
			}
		}
	}
	
	private void ArmyMoveQueueUpdated() {
		Log("MoodEngine::ArmyMoveQueueUpdated");
		
		ArrayList armyQueue = heroEngine.Queue().ArmyQueue();
		bool attacked = false;
		for(int i = 0; i< armyQueue.Count; i++) {
			ArmyDetails army = (ArmyDetails)armyQueue[i];
			// Only armies moving to attack or raid count, and only those of another player bound
			// for the player's own town; one moving to siege (state 4) lights no fire.
			if(army.armyData.state == (uint)EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK || army.armyData.state == (uint)EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID) {
				if(army.OwnerId() != gameEngine.PlayerId() && army.armyData.destinationX == gameEngine.CurrentOwnX() && army.armyData.destinationY == gameEngine.CurrentOwnY()) {
					attacked = true;
					break;
				}
			}
		}
		
		// The fire also needs GameEngine to report the viewed town as the player's own; otherwise
		// the effects are switched off.
		if(gameEngine != null && attacked && gameEngine.IsMyTown()) {
			StartFire();
		}else {
			StopFire();
		}
	}
	
	private void HandleGameEnginetownStateChangedEvent (EnumTownStateIds stt)
	{
		LogError("MoodEngine::HandleGameEnginetownStateChangedEvent - state: " + stt);
		
		// Other town states leave the mood as it is; only the countdown returns it to Normal.
		if(stt == EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK) {
			timeUntillNormalStateRemaining = timeUntillNormalState;
			state = MoodStates.UnderAttack;
		}
	}
	
	void HandleGameEnginemessageHeaderReceived (InboxMessageData[] data)
	{
		Log("MoodEngine::HandleGameEnginemessageHeaderReceived - data count: " + data.Length);
		
		// Only the first report naming this player as first defender is weighed, even if it proves
		// too old to set a mood.
		bool alreadySet = false;
		
		foreach (var battlereport in data) {
			if(battlereport.reportType == 1 || battlereport.reportType == 4) {
				if(!alreadySet && battlereport.defenderUserIds.Length > 0 && battlereport.defenderUserIds[0] == gameEngine.PlayerId()) {
					alreadySet = true;
					
						// A report already used ends the whole scan, so later reports in the batch
						// are skipped too.
						if(moodedReports.Contains(battlereport.reportDBId))
							break;
					
					moodedReports.Add(battlereport.reportDBId);
					
					Log("MoodEngione::HandleGameEnginemessageHeaderReceived - remaining time of report: " + gameEngine.RemainingTime(battlereport.time + (uint)timeUntillNormalState));
					// With timeUntillNormalState at 120, an unread report restarts the full 120
					// seconds; a read one gets whatever RemainingTime returns for battle time plus
					// 120, and sets no mood if that isn't positive.
					if(battlereport.read == 0 || gameEngine.RemainingTime(battlereport.time + (uint)timeUntillNormalState) > 0) {
						if(battlereport.read == 0)
							timeUntillNormalStateRemaining = timeUntillNormalState;
						else
							timeUntillNormalStateRemaining = gameEngine.RemainingTime(battlereport.time + (uint)timeUntillNormalState);
						
						Log("MoodEngine::HandleGameEnginemessageHeaderReceived - winnisg side: " + battlereport.winningSide);
						// Side 0 is the defence, this player's side, so it means victory; any
						// other value, including none (2), means defeat.
						if(battlereport.winningSide==(uint)EnumBattleSides.g_SIDE_DEFENCE) {
							state = MoodStates.RecentVictory;
						}else {
							state = MoodStates.RecentDefeat;
						}
						break;
					}
				}
			}
		}
	}
	
	void OnDestroy() 
	{
		// Unsubscribing stops GameEngine from calling handlers of a destroyed object.
		if(gameEngine != null) {
			gameEngine.messageHeaderReceived -= HandleGameEnginemessageHeaderReceived;
			gameEngine.townStateChangedEvent -= HandleGameEnginetownStateChangedEvent;
			gameEngine.currentTownChangedEvent -= CurrentTownChanged;
			
			gameEngine.Audio().StopBattleSound();
		}
		
		if(heroEngine != null && heroEngine.Queue() != null)
			heroEngine.Queue().armyMoveQueueUpdatedEvent -= ArmyMoveQueueUpdated;
	}
	
	void CurrentTownChanged ()
	{
		isMyTown = gameEngine.CurrentTownX() == gameEngine.CurrentOwnX() && gameEngine.CurrentTownY() == gameEngine.CurrentOwnY();
		Log("MoodEngine::CurrentTownChanged - is my town: " + isMyTown);
		// Compares against the town stored at Start, which nothing updates later; both coordinates
		// must differ, so moving from (10,20) to (10,25) keeps the mood because X matches.
		if(gameEngine.CurrentTownX() != currentTownX && gameEngine.CurrentTownY() != currentTownY) {
			state = MoodStates.Normal;
		}
	}
	
	void Update () {
		
		timeUntillNormalStateRemaining-= Time.deltaTime;
		if(state == MoodStates.UnderAttack && timeUntillNormalStateRemaining>0 && isMyTown) {
			Attack();
			gameEngine.Audio().BattleOngoing();
		}else if(state == MoodStates.RecentVictory && timeUntillNormalStateRemaining > 0 && isMyTown) {
			Victory();
			gameEngine.Audio().StopBattleSound();
		}else if(state == MoodStates.RecentDefeat && timeUntillNormalStateRemaining > 0 && isMyTown) {
			Defeat();
			gameEngine.Audio().StopBattleSound();
		}else{
			// This branch is also reached while another town is shown, which drops any mood for
			// good rather than pausing it.
			state = MoodStates.Normal;
			NormalState();
			gameEngine.Audio().StopBattleSound();
		}
		
		//Just for debugging in non-release builds
		if(gameEngine != null && gameEngine.IsReleaseBuild() == false) {
			// These keys don't reset the countdown, so if it has already run out, the chosen mood
			// is dropped on the next frame.
			if(Input.GetKeyDown(KeyCode.Alpha1)) {
				state = MoodStates.UnderAttack;
			}
			if(Input.GetKeyDown(KeyCode.Alpha2)) {
				state = MoodStates.RecentVictory;
			}
			if(Input.GetKeyDown(KeyCode.Alpha3)) {
				state = MoodStates.RecentDefeat;
			}
			if(Input.GetKeyDown(KeyCode.Alpha0)) {
				state = MoodStates.Normal;
			}
			
			if(Input.GetKeyDown(KeyCode.F)) {//Fire
				if(fireOn)
					StopFire();
				else
					StartFire();
			}
		}
	}
	
	private void Attack() {
		// Lerp with t = deltaTime/2 moves that fraction of the remaining gap each frame: at 60 fps
		// t is about 0.008, so after 2 seconds the fog is about 63% of the way to the tint.
		RenderSettings.fogColor = UnityEngine.Color.Lerp(currentFog, redcolor, Time.deltaTime * 1f/2f);
		currentFog = RenderSettings.fogColor;
	}
	
	private void Victory() {
		
		RenderSettings.fogColor = UnityEngine.Color.Lerp (currentFog, brightfog, Time.deltaTime * 1f/2f);
		currentFog = RenderSettings.fogColor;
		
	}
	
	private void Defeat() {
		
		RenderSettings.fogColor = UnityEngine.Color.Lerp (currentFog, darkfog, Time.deltaTime * 1f/2f);
		currentFog = RenderSettings.fogColor;
	}
	
	private void NormalState() {
		
		RenderSettings.fogColor = UnityEngine.Color.Lerp (currentFog, normalfog, Time.deltaTime * 1f/2f);
		currentFog = RenderSettings.fogColor;
	}
	
	/// <summary>
	/// Swaps each fireoff renderer for its fireon partner and plays the matching particles, for all
	/// three sets; all nine fields must be assigned.
	/// </summary>
	private void StartFire ()
	{
		fireOn = true;
		
		fireoff.renderer.enabled = false;
		fireon.renderer.enabled = true;
		fire.Play();
		
		fireoff3.renderer.enabled = false;
		fireon3.renderer.enabled = true;
		fire3.Play();
		
		fireoff4.renderer.enabled = false;
		fireon4.renderer.enabled = true;
		fire4.Play();
	}
	
	private void StopFire ()
	{
		fireOn = false;
		
		fireoff.renderer.enabled = true;
		fireon.renderer.enabled = false;
		fire.Stop();
		
		fireoff3.renderer.enabled = true;
		fireon3.renderer.enabled = false;
		fire3.Stop();
		
		fireoff4.renderer.enabled = true;
		fireon4.renderer.enabled = false;
		fire4.Stop();
	}
}
