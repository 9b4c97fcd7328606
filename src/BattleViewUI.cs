/*
 * Plays back a recorded battle report as an animated formation with play, step, turn and slider
 * controls. A caller sets the expected report id with SetBattleDetailsId, then passes the report
 * to SetBattleDetails. SetBattleDetails builds the battlefield through BattleFormation, fills the
 * name panels and shows the starting strengths. Each strike is applied by ResolveTurn, which also
 * updates the strength bar and moves currentIndex forward. Update calls it on a timer while
 * playing, or once per frame with animations skipped while fast-forwarding to destinationIndex; it
 * also orbits and tilts the camera, and CheckZoomLevels clamps the zoom.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleViewUI : Popup
{
	/// <summary>
	/// Set in Awake to the most recently awakened view and returned by Instance.
	/// </summary>
	private static BattleViewUI battleViewUIInstace = null;

	/// <summary>
	/// Toggled only by PlayClicked. While true, Update counts down the turn timer and
	/// TurnSliderValueChanged ignores the slider.
	/// </summary>
	private bool isPlaying;

	public UILabel playLabel;

	public GameObject formationPrefab;

	private GameObject formationInstance;

	public GameObject playerNamePrefab;

	public GameObject leftPanelTable;

	public GameObject rightPanelTable;

	private InboxMessageData battleDetails;

	public UILabel turnLabel;

	public UISlider turnSlider;

	/// <summary>
	/// Raw turn number from the report of the last strike resolved, not offset by turnDecreaser.
	/// </summary>
	private int currentTurn;

	private int maxTurns;

	/// <summary>
	/// Number of strike entries in the report; also used as the slider's step count and as the
	/// upper bound in NextTurn.
	/// </summary>
	private int maxAttacks;

	/// <summary>
	/// Turn number of the first strike. SetTurnText subtracts it so the first displayed turn is 1.
	/// </summary>
	private int turnDecreaser;

	/// <summary>
	/// Set while fast-forward steps move the slider, so those moves do not start a new jump.
	/// Cleared by Update once neither fast-forward nor the mouse button is active.
	/// </summary>
	private bool skipNextSliderChange;

	public bool isFastForward;

	/// <summary>
	/// Strike index at which a fast-forward in Update stops; zero makes Update rebuild the
	/// battlefield instead of stepping.
	/// </summary>
	private int destinationIndex;

	public UILabel offenceTitleLabel;

	public UILabel defenceTitleLabel;

	public UILabel defenceStrenghtValue;

	public UILabel offenceStrenghtValue;

	public UISlider battlePowerSlider;

	/// <summary>
	/// Static, so other code can read it. True unless isDefenceDeport is set for the loaded report.
	/// </summary>
	public static bool amIAttacking;

	/// <summary>
	/// Keeps the name buttons from being added twice, because SetBattleDetails runs again whenever
	/// playback restarts from the beginning.
	/// </summary>
	private bool participantsFilled;

	/// <summary>
	/// Button id highlighted last, or 0 after a second click on the same button turned the
	/// highlight off.
	/// </summary>
	private int previousHighlightId;

	public float scale = 1f;

	public float generalTurnPerioid = 1f;

	public float attackMoveTime = 0.25f;

	public float arrowLaunchDelay = 0.35f;

	public float arrowFlightTime = 0.5f;

	public float arrowInTargetDelay = 0.5f;

	/// <summary>
	/// Update copies this into Time.timeScale whenever it differs from prevTimeScale, which lets it
	/// be changed live.
	/// </summary>
	public float globalTimeScale = 1f;

	public float horizontalRotateSpeed = 60f;

	private float prevTimeScale = 1f;

	/// <summary>
	/// SetBattleDetails ignores any report whose reportDBId differs from this id.
	/// </summary>
	private string currentId = string.Empty;

	/// <summary>
	/// Index of the next strike to resolve; -1 means playback has not started or has ended, and
	/// PlayClicked then rebuilds the battlefield before playing.
	/// </summary>
	private int currentIndex = -1;

	private float timerRemaining = 1f;

	/// <summary>
	/// Drag tracking fields start as NaN and are reset on each mouse press. deltaY holds horizontal
	/// movement and deltaX holds vertical movement.
	/// </summary>
	private float deltaY = float.NaN;

	private float deltaX = float.NaN;

	private float previousX = float.NaN;

	private float previousY = float.NaN;

	private GameObject zoomIncamera;

	/// <summary>
	/// User ids of the player's own side and of the other side. Both must be set before
	/// CalculateCurrentTurnBattleStrenght does anything.
	/// </summary>
	private uint[] participatingHeroes;

	private uint[] enemyHeroes;

	public UILabel timeScaleLabel;

	public UILabel titleLabel;

	public UILabel bsHelpLabel;

	public UISprite alertIncomingAttack;

	public UISprite alertIncomingRob;

	private Vector3 backGroundLocalScale = Vector3.zero;

	private Vector3 backgroundHandleOriginalPositionLeft = Vector3.zero;

	private Vector3 backgroundHandleOriginalPositionRight = Vector3.zero;

	private float xMax = 348f;

	private Camera cam;

	/// <summary>
	/// Field of view the shared camera had before this view changed it; OnDestroy restores it.
	/// </summary>
	private float originalFieldOfView;

	public GameObject battleFormationSlots;

	private GameObject battleFormationSlotsInstance;

	private GameObject battleFieldParent;

	/// <summary>
	/// Distance between two touches on the previous frame, used for pinch zoom; NaN when two
	/// touches are not down.
	/// </summary>
	private float deltaDistance = float.NaN;

	public UISprite playButtonSprite;

	public GameObject battleFieldTerrain;

	private GameObject battleFieldTerrainInstance;

	/// <summary>
	/// Field-of-view limits in degrees: maxZoomIn is the smallest value allowed and maxZoomOut the
	/// largest.
	/// </summary>
	public int maxZoomOut = 70;

	public int maxZoomIn = 20;

	public int defaultZoomLevel = 40;

	/// <summary>
	/// Multiplier applied to the scroll wheel axis when zooming.
	/// </summary>
	public float speed2 = 5f;

	public UIButton nextStrikeBtn;

	public UIButton nextTurnbBtn;

	/// <summary>
	/// True for report types 1 and 4. It decides which side's users are treated as the player's
	/// own.
	/// </summary>
	private bool isDefenceDeport;

	public static BattleViewUI Instance()
	{
		return BattleViewUI.battleViewUIInstace;
	}

	/// <summary>
	/// Registers the singleton and wires the turn slider and the army queue event. It takes over
	/// the tagged zoom camera and spawns the slot and terrain objects under the battlefield parent.
	/// OnDestroy undoes each of these.
	/// </summary>
	private void Awake()
	{
		BattleViewUI.battleViewUIInstace = this;
		base.GuiCoreInit();
		this.prevTimeScale = this.globalTimeScale;
		this.battlePowerSlider.gameObject.SetActive(true);
		this.battlePowerSlider.sliderValue = 0.5f;
		// The first timed step fires after one scaled turn period, e.g. 1 × 1 = 1 second.
		this.timerRemaining = this.generalTurnPerioid * this.scale;
		if (this.gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			this.GuiWorldViewInit();
		}
		else
		{
			this.GuiTownViewInit();
		}
		this.skipNextSliderChange = false;
		this.turnSlider.sliderValue = 0f;
		this.turnSlider.onValueChange += new UISlider.OnValueChange(this.TurnSliderValueChanged);
		this.LocalizeLabels();
		this.alertIncomingAttack.gameObject.SetActive(false);
		this.alertIncomingRob.gameObject.SetActive(false);
		this.gameEngine.GetComponent<HeroEngine>().Queue().armyMoveQueueUpdatedEvent += new HeroMoveQueue.ArmyMoveQueueUpdated(this.ArmyMoveQueueUpdated);
		this.zoomIncamera = GameObject.FindGameObjectWithTag("ZoomInCamera");
		// The camera that is zoomed is the first child of the tagged object; its current field of
		// view is saved before the default zoom is applied.
		this.cam = this.zoomIncamera.transform.GetChild(0).GetComponent<Camera>();
		this.originalFieldOfView = this.cam.fieldOfView;
		this.cam.fieldOfView = (float)this.defaultZoomLevel;
		this.battleFieldParent = GameObject.FindGameObjectWithTag("BattlefieldParent");
		this.battleFormationSlotsInstance = NGUITools.AddChild(this.battleFieldParent, this.battleFormationSlots);
		if (this.battleFieldTerrain != null)
		{
			this.battleFieldTerrainInstance = NGUITools.AddChild(this.battleFieldParent, this.battleFieldTerrain);
		}
	}

	/// <summary>
	/// Scans the army queue and shows an alert sprite for any army owned by another player whose
	/// state is 2 (attack alert) or 3 (rob alert). It only turns alerts on; Awake is where they
	/// start hidden.
	/// </summary>
	private void ArmyMoveQueueUpdated()
	{
		this.Log("MoodEngine::ArmyMoveQueueUpdated");
		bool flag = false;
		bool flag2 = false;
		HeroEngine component = this.gameEngine.GetComponent<HeroEngine>();
		ArrayList arrayList = component.Queue().ArmyQueue();
		for (int i = 0; i < arrayList.Count; i++)
		{
			ArmyDetails armyDetails = (ArmyDetails)arrayList[i];
			if (armyDetails.armyData.state == 2)
			{
				if (armyDetails.OwnerId() != this.gameEngine.PlayerId())
				{
					flag = true;
				}
			}
			else if (armyDetails.armyData.state == 3 && armyDetails.OwnerId() != this.gameEngine.PlayerId())
			{
				flag2 = true;
			}
		}
		if (flag)
		{
			this.alertIncomingAttack.color = HeroMoveCountdown.warningColor;
			this.alertIncomingAttack.gameObject.SetActive(true);
		}
		if (flag2)
		{
			this.alertIncomingRob.color = HeroMoveCountdown.warningColor;
			this.alertIncomingRob.gameObject.SetActive(true);
		}
	}

	private void LocalizeLabels()
	{
		this.offenceTitleLabel.text = string.Empty;
		this.defenceTitleLabel.text = string.Empty;
		this.bsHelpLabel.text = Language.Get("%%TITLE_BATTLE_STRENGHT");
	}

	/// <summary>
	/// Releases what Awake created or changed. Most steps are null-checked because parts of the
	/// scene may already be destroyed when this runs.
	/// </summary>
	private void OnDestroy()
	{
		if (this.battleFormationSlotsInstance != null)
		{
			UnityEngine.Object.Destroy(this.battleFormationSlotsInstance);
		}
		if (this.battleFieldTerrainInstance != null)
		{
			UnityEngine.Object.Destroy(this.battleFieldTerrainInstance);
		}
		if (this.cam != null)
		{
			this.cam.fieldOfView = this.originalFieldOfView;
		}
		if (this.turnSlider != null)
		{
			this.turnSlider.onValueChange -= new UISlider.OnValueChange(this.TurnSliderValueChanged);
		}
		UnityEngine.Object.Destroy(this.formationInstance);
		if (this.gameEngine != null)
		{
			this.gameEngine.GetComponent<HeroEngine>().Queue().armyMoveQueueUpdatedEvent -= new HeroMoveQueue.ArmyMoveQueueUpdated(this.ArmyMoveQueueUpdated);
		}
	}

	/// <summary>
	/// Runs once per frame in this order: the time-scale sync, camera drag, the timed playback step
	/// or one fast-forward step, and then the zoom update.
	/// </summary>
	private void Update()
	{
		if (this.prevTimeScale != this.globalTimeScale)
		{
			Time.timeScale = this.globalTimeScale;
			this.prevTimeScale = this.globalTimeScale;
		}
		// Keyboard movement keys count as a drag, so the camera can be orbited without the mouse.
		bool flag = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow);
		if (Input.touchCount == 1 || Input.GetMouseButton(0) || flag)
		{
			// A single touch alone passes the outer test but not this one, so rotation here
			// follows only the mouse or keys.
			if (Input.GetMouseButton(0) || flag)
			{
				// Key input fills the axes; while the mouse is held, the drag deltas below replace
				// them.
				float num = Input.GetAxis("Horizontal");
				float num2 = Input.GetAxis("Vertical");
				// On the press frame the deltas are zeroed, so the first frame of a drag does not
				// jump.
				if (Input.GetMouseButtonDown(0))
				{
					this.deltaY = 0f;
					this.deltaX = 0f;
					this.previousX = Input.mousePosition.x;
					this.previousY = Input.mousePosition.y;
				}
				else if (Input.GetMouseButton(0))
				{
					// Pixel deltas are scaled by 0.1 and clamped to [-1, 1]. For example, moving
					// 20 pixels left gives deltaY 20, which becomes 2 and then 1, and orbits about
					// -60 × deltaTime degrees.
					this.deltaY = this.previousX - Input.mousePosition.x;
					this.deltaX = this.previousY - Input.mousePosition.y;
					this.previousX = Input.mousePosition.x;
					this.previousY = Input.mousePosition.y;
					num = this.deltaY * 0.1f;
					if (num < -1f)
					{
						num = -1f;
					}
					else if (num > 1f)
					{
						num = 1f;
					}
					num2 = this.deltaX * 0.1f;
					if (num2 < -1f)
					{
						num2 = -1f;
					}
					else if (num2 > 1f)
					{
						num2 = 1f;
					}
				}
				Camera mainCamera = UICamera.mainCamera;
				if (mainCamera != null)
				{
					Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit raycastHit;
					// Pointer positions over GUILayer colliders are excluded, so dragging on
					// buttons or sliders does not move the camera.
					if (!Physics.Raycast(ray.origin, ray.direction, out raycastHit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("GUILayer")))
					{
						bool flag2 = false;
						bool flag3 = false;
						Vector3 eulerAngles = this.zoomIncamera.transform.rotation.eulerAngles;
						// Euler x comes back in 0–360, so tilts above 35 are shifted to negative
						// values; e.g. 355 becomes -5, which keeps the limit tests continuous.
						if (eulerAngles.x > 35f)
						{
							eulerAngles.x -= 360f;
						}
						// Pitch changes by num2 × deltaTime × 30 degrees. A step that would reach
						// -5 blocks further negative tilt, and a step that would reach 34.4 blocks
						// further positive tilt.
						if (eulerAngles.x - num2 * Time.deltaTime * 30f <= -5f)
						{
							flag2 = true;
						}
						if (eulerAngles.x + num2 * Time.deltaTime * 30f >= 34.4f)
						{
							flag3 = true;
							eulerAngles.x = 34.4f;
						}
						if (!flag2 && num2 < 0f)
						{
							this.zoomIncamera.transform.Rotate(new Vector3(num2 * Time.deltaTime * 30f, 0f, 0f));
						}
						if (!flag3 && num2 > 0f)
						{
							this.zoomIncamera.transform.Rotate(new Vector3(num2 * Time.deltaTime * 30f, 0f, 0f));
						}
						if (this.zoomIncamera != null)
						{
							// Horizontal input orbits the camera around the formation about the
							// world up axis; this needs formationInstance, which exists only after
							// SetBattleDetails.
							this.zoomIncamera.transform.RotateAround(this.formationInstance.transform.position, new Vector3(0f, 1f, 0f), num * Time.deltaTime * -1f * this.horizontalRotateSpeed);
						}
					}
				}
			}
		}
		if (this.isPlaying)
		{
			// Time.deltaTime follows Time.timeScale, so speed changes also change how often
			// strikes play.
			this.timerRemaining -= Time.deltaTime;
			if (this.timerRemaining < 0f)
			{
				this.Log(string.Concat(new object[]
				{
					"BattleViewUI::Update - timerRemaining < 0, index: ",
					this.currentIndex,
					", lenght: ",
					this.battleDetails.details.battleInfo.battleDetails.Length
				}));
				this.timerRemaining = this.generalTurnPerioid * this.scale;
				// When no strike is left, the else branch ends playback. PlayClicked toggles
				// isPlaying off, and currentIndex becomes -1 so the next Play rebuilds the
				// battlefield from the start.
				if (this.ResolveTurn(false))
				{
					this.SetForwardingMode(true);
				}
				else
				{
					this.formationInstance.GetComponent<BattleFormation>().SkipAnimations(false);
					this.turnLabel.text = Language.Get("%%TITLE_VISUALIZATION_BATTLE_ENDED");
					this.PlayClicked();
					this.currentIndex = -1;
					this.formationInstance.GetComponent<BattleFormation>().CheckDeaths(false);
					this.SetForwardingMode(false);
				}
			}
		}
		else if (this.isFastForward && !Input.GetMouseButton(0))
		{
			this.Log(string.Concat(new object[]
			{
				"BattleViewUI::Update - is fast forwading, current turn: ",
				this.currentTurn,
				", destination: ",
				this.destinationIndex
			}));
			// A zero destination is handled by reloading the report, which resets the formation
			// instead of replaying strikes.
			if (this.destinationIndex == 0)
			{
				this.LogError("BattleViewUI::Update - is fast forwading, turn 0, reset");
				this.currentIndex = -1;
				this.isFastForward = false;
				this.SetBattleDetails(this.battleDetails);
				this.formationInstance.GetComponent<BattleFormation>().CheckDeaths(false);
				this.SetForwardingMode(true);
				this.SetTurnText();
			}
			else
			{
				// Fast-forward resolves one strike per frame with animations skipped, until
				// currentIndex reaches destinationIndex or the strikes run out.
				bool flag4 = this.ResolveTurn(false);
				if (this.currentIndex < this.destinationIndex && flag4)
				{
					this.skipNextSliderChange = true;
					this.SetForwardingMode(true);
				}
				else
				{
					this.LogError("BattleViewUI::Update - simulation over, release animations etc");
					this.isFastForward = false;
					this.skipNextSliderChange = false;
					if (!flag4)
					{
						this.SetForwardingMode(false);
						this.turnLabel.text = Language.Get("%%TITLE_VISUALIZATION_BATTLE_ENDED");
					}
					this.formationInstance.GetComponent<BattleFormation>().SkipAnimations(false);
					this.formationInstance.GetComponent<BattleFormation>().CheckDeaths(true);
				}
			}
		}
		if (!this.isFastForward && !Input.GetMouseButton(0))
		{
			this.skipNextSliderChange = false;
		}
		this.CheckZoomLevels();
	}

	private void SetForwardingMode(bool allowed)
	{
		this.nextStrikeBtn.isEnabled = allowed;
		this.nextTurnbBtn.isEnabled = allowed;
	}

	/// <summary>
	/// Computes the target strike from the slider position, e.g. 40 steps at 0.5 gives index 20. It
	/// then restarts from strike 0 with animations skipped, so Update replays every strike up to
	/// the target.
	/// </summary>
	private void TurnSliderValueChanged(float val)
	{
		this.Log(string.Concat(new object[]
		{
			"BattleViewUI::TurnSliderValueChanged, val: ",
			val,
			", calculated index: ",
			(float)this.turnSlider.numberOfSteps * val
		}));
		if (this.isPlaying)
		{
			return;
		}
		if (this.battleDetails != null && !this.skipNextSliderChange)
		{
			this.destinationIndex = (int)((float)this.turnSlider.numberOfSteps * val);
			this.LogError(string.Concat(new object[]
			{
				"BattleViewUI::TurnSliderValueChanged, turn: ",
				this.currentTurn,
				", index: ",
				this.currentIndex
			}));
			BattleFormation component = this.formationInstance.GetComponent<BattleFormation>();
			component.SkipAnimations(true);
			this.isFastForward = true;
			this.currentIndex = 0;
			this.currentTurn = 0;
		}
	}

	/// <summary>
	/// Jumps to the first strike whose turn differs from currentTurn, continuing from currentIndex.
	/// For turns [3,3,4,4,5] starting at index 0, it scans to index 2 and sets destinationIndex to
	/// 2. If every remaining strike has the same turn, destinationIndex keeps its previous value.
	/// </summary>
	private void NextTurn()
	{
		this.LogError("BattleViewUI::NextTurn");
		if (this.isPlaying)
		{
			this.PlayClicked();
		}
		if (this.battleDetails.details.battleInfo.battleDetails.Length == 0)
		{
			return;
		}
		// If nothing has been resolved yet, the search begins at the first strike's turn.
		if (this.currentIndex < 0)
		{
			this.currentIndex = 0;
			this.currentTurn = this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].turn;
		}
		int i = this.currentIndex;
		while (i < this.battleDetails.details.battleInfo.battleDetails.Length)
		{
			if (this.battleDetails.details.battleInfo.battleDetails[i].turn != this.currentTurn)
			{
				this.LogError(string.Concat(new object[]
				{
					"BattleViewUI::NextTurn - turn changed, current index: ",
					i,
					", turn: ",
					this.battleDetails.details.battleInfo.battleDetails[i].turn
				}));
				this.destinationIndex = i;
				break;
			}
			i++;
		}
		this.LogError("BattleViewUI::NextTurn - destinationIndex: " + this.destinationIndex);
		// The fast-forward starts only when the target lies before the end of the strike list.
		if (this.destinationIndex < this.maxAttacks)
		{
			BattleFormation component = this.formationInstance.GetComponent<BattleFormation>();
			component.SkipAnimations(true);
			this.isFastForward = true;
		}
	}

	/// <summary>
	/// Finds the last strike with an earlier turn by scanning backwards from the end, then replays
	/// from strike 0 up to it. For turns [3,3,4,4,5] with currentTurn 5, the target is index 3.
	/// </summary>
	private void PreviousTurn()
	{
		this.LogError("BattleViewUI::PreviousTurn");
		this.SetForwardingMode(true);
		if (this.isPlaying)
		{
			this.PlayClicked();
		}
		this.destinationIndex = 0;
		int i = this.battleDetails.details.battleInfo.battleDetails.Length - 1;
		while (i >= 0)
		{
			if (this.battleDetails.details.battleInfo.battleDetails[i].turn != this.currentTurn && this.battleDetails.details.battleInfo.battleDetails[i].turn < this.currentTurn)
			{
				this.destinationIndex = i;
				break;
			}
			i--;
		}
		// A target of 0, whether none was found or it is the first strike, just moves the slider
		// back to the start.
		if (this.destinationIndex > 0)
		{
			this.currentTurn = 0;
			this.currentIndex = 0;
			BattleFormation component = this.formationInstance.GetComponent<BattleFormation>();
			component.SkipAnimations(true);
			this.isFastForward = true;
		}
		else
		{
			this.turnSlider.sliderValue = 0f;
		}
	}

	/// <summary>
	/// Resolves exactly one strike with its animation. At the end it reports the battle as over,
	/// settles deaths and disables the step buttons.
	/// </summary>
	private void NextStrike()
	{
		this.Log("BattleViewUI::NextStrike");
		if (this.isPlaying)
		{
			this.PlayClicked();
		}
		if (this.currentIndex == -1)
		{
			this.currentIndex = 0;
		}
		if (!this.ResolveTurn(false))
		{
			this.LogError("BattleViewUI::NextStrike - battle over, ckech deaths");
			this.formationInstance.GetComponent<BattleFormation>().SkipAnimations(false);
			this.turnLabel.text = Language.Get("%%TITLE_VISUALIZATION_BATTLE_ENDED");
			this.formationInstance.GetComponent<BattleFormation>().CheckDeaths(true);
			this.SetForwardingMode(false);
		}
	}

	/// <summary>
	/// Steps back one strike by replaying it in reverse, which restores the target's lost soldiers,
	/// and leaves currentIndex on the strike that was undone.
	/// </summary>
	private void PrevStrike()
	{
		this.Log("BattleViewUI::PrevStrike");
		this.SetForwardingMode(true);
		if (this.isPlaying)
		{
			this.PlayClicked();
		}
		if (this.currentIndex > 0)
		{
			this.currentIndex--;
			this.ResolveTurn(true);
			// Strength is recomputed without the strike just undone.
			this.currentIndex--;
			this.CalculateCurrentTurnBattleStrenght();
			this.currentIndex++;
			// Deaths are rechecked without animation so units revived by the undo show again.
			this.formationInstance.GetComponent<BattleFormation>().CheckDeaths(false);
		}
	}

	/// <summary>
	/// Toggles play and pause and swaps the button sprite. From the ended state (-1) it first
	/// reloads the report so playback starts from a fresh battlefield.
	/// </summary>
	private void PlayClicked()
	{
		if (this.currentIndex == -1)
		{
			this.SetBattleDetails(this.battleDetails);
			this.currentIndex = 0;
		}
		this.isPlaying = !this.isPlaying;
		if (this.isPlaying)
		{
			this.playButtonSprite.spriteName = "playerPauseButton";
		}
		else
		{
			this.playButtonSprite.spriteName = "playerPlayButton";
		}
	}

	/// <summary>
	/// Time.timeScale is global, so it is reset to 1 before the view is removed, undoing
	/// SpeedToggled and globalTimeScale.
	/// </summary>
	private void ExitPressed()
	{
		Time.timeScale = 1f;
		GameObject gameObject = GameObject.FindGameObjectWithTag("ZoomInCamera");
		gameObject.GetComponent<ZoomInBehaviour>().ZoomOut();
		this.uiManager.RemoveBattleView();
		this.gameEngine.RefreshAllTownData();
	}

	public void SetBattleDetailsId(string id)
	{
		this.LogError("BattleViewUI::SetBattleDetailsId - id: " + id);
		this.currentId = id;
	}

	/// <summary>
	/// Loads a report only if its reportDBId matches the id set by SetBattleDetailsId. The report
	/// is reparsed through the game engine, and a report with no strike list closes the view. It is
	/// also called again to rebuild the battlefield; the formation and name panels are reused in
	/// that case.
	/// </summary>
	public void SetBattleDetails(InboxMessageData details)
	{
		this.Log("BattleViewUI::SetBattleDetails");
		if (details != null && details.reportDBId == this.currentId)
		{
			this.LogError("BattleViewUI::SetBattleDetails - current id ok");
			details = this.gameEngine.ReParseMessageInfo(details);
			this.battleDetails = details;
			if (this.battleDetails.details.battleInfo.battleDetails == null)
			{
				this.ExitPressed();
			}
			else
			{
				this.maxAttacks = this.battleDetails.details.battleInfo.battleDetails.Length;
				// The formation object is created once and reused; ClearBattlefield below resets
				// it for the new load.
				if (this.formationInstance == null)
				{
					this.formationInstance = NGUITools.AddChild(this.battleFieldParent, this.formationPrefab);
				}
				this.titleLabel.text = string.Format(Language.Get("%%TITLE_VISUALIZATION_TITLE"), this.battleDetails.details.battleInfo.townName);
				BattleFormation component = this.formationInstance.GetComponent<BattleFormation>();
				component.ClearBattlefield(this.battleDetails.details.battleInfo.heroReports.Length);
				this.isDefenceDeport = (this.battleDetails.reportType == 1 || this.battleDetails.reportType == 4);
				int i;
				// All defenders (side 0) are added before all attackers (side 1). Each is keyed by
				// its index in heroReports, which is what the strikes' hero indexes refer to.
				for (i = 0; i < this.battleDetails.details.battleInfo.heroReports.Length; i++)
				{
					if (this.battleDetails.details.battleInfo.heroReports[i].side == 0)
					{
						component.AddDefendingUnits(i, this.battleDetails.details.battleInfo.heroReports[i]);
					}
				}
				for (i = 0; i < this.battleDetails.details.battleInfo.heroReports.Length; i++)
				{
					if (this.battleDetails.details.battleInfo.heroReports[i].side == 1)
					{
						component.AddAttackingUnits(i, this.battleDetails.details.battleInfo.heroReports[i]);
					}
				}
				component.HideSoldiersNotInBattle();
				this.maxTurns = 0;
				// With no strikes, the strengths shown are the plain sums of each side's
				// battleStrength from the report, and no playback data is set up.
				if (this.battleDetails.details.battleInfo.battleDetails.Length == 0)
				{
					this.turnLabel.text = Language.Get("%%DESCR_NO_BATTLE");
					uint num = 0u;
					uint num2 = 0u;
					int j = 0;
					while (j < this.battleDetails.details.battleInfo.heroReports.Length)
					{
						if (this.battleDetails.details.battleInfo.heroReports[j].side == 0)
						{
							num2 += this.battleDetails.details.battleInfo.heroReports[j].battleStrength;
						}
						else if (this.battleDetails.details.battleInfo.heroReports[j].side == 1)
						{
							num += this.battleDetails.details.battleInfo.heroReports[j].battleStrength;
						}
						j++;
					}
					this.defenceStrenghtValue.text = num2.ToString();
					this.offenceStrenghtValue.text = num.ToString();
				}
				else
				{
					// Turn span of the battle, last strike's turn minus the first's; e.g. turns 3
					// to 7 give 4.
					this.maxTurns = this.battleDetails.details.battleInfo.battleDetails[this.battleDetails.details.battleInfo.battleDetails.Length - 1].turn;
					this.turnDecreaser = this.battleDetails.details.battleInfo.battleDetails[0].turn;
					this.maxTurns -= this.turnDecreaser;
					this.LogError(string.Concat(new object[]
					{
						"BattleViewUI::SetBattelDetails - max strikes: ",
						this.maxAttacks,
						", maxTurns: ",
						this.maxTurns
					}));
					this.SetTurnText();
					this.turnSlider.numberOfSteps = this.maxAttacks;
					float num3 = 0f;
					// Attackers always go in the left table and defenders in the right. The
					// player's own side lists every user, while the other side lists only its
					// first user.
					if (!this.isDefenceDeport)
					{
						BattleViewUI.amIAttacking = true;
						this.participatingHeroes = this.battleDetails.attackerUserIds;
						if (!this.participantsFilled)
						{
							for (i = 0; i < this.battleDetails.attackerUserIds.Length; i++)
							{
								GameObject gameObject = NGUITools.AddChild(this.leftPanelTable, this.playerNamePrefab);
								gameObject.GetComponent<ButtonInitScript>().buttonId = (int)this.battleDetails.attackerUserIds[i];
								gameObject.GetComponent<ButtonInitScript>().buttonLabel.text = this.battleDetails.attackerPlayerNames[i];
								gameObject.GetComponent<ButtonInitScript>().buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.HandlebuttonClickedEvent);
								num3 = gameObject.GetComponent<ButtonInitScript>().buttonBackground.transform.localScale.y;
							}
						}
						this.enemyHeroes = this.battleDetails.defenderUserIds;
						if (this.battleDetails.defenderUserIds.Length > 0 && !this.participantsFilled)
						{
							GameObject gameObject2 = NGUITools.AddChild(this.rightPanelTable, this.playerNamePrefab);
							gameObject2.GetComponent<ButtonInitScript>().buttonId = (int)this.battleDetails.defenderUserIds[0];
							gameObject2.GetComponent<ButtonInitScript>().buttonLabel.text = this.battleDetails.defenderPlayerNames[0];
							gameObject2.GetComponent<ButtonInitScript>().buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.HandlebuttonClickedEventDefender);
							num3 = gameObject2.GetComponent<ButtonInitScript>().buttonBackground.transform.localScale.y;
						}
					}
					else
					{
						BattleViewUI.amIAttacking = false;
						this.participatingHeroes = this.battleDetails.defenderUserIds;
						if (!this.participantsFilled)
						{
							for (i = 0; i < this.battleDetails.defenderUserIds.Length; i++)
							{
								GameObject gameObject3 = NGUITools.AddChild(this.rightPanelTable, this.playerNamePrefab);
								gameObject3.GetComponent<ButtonInitScript>().buttonId = (int)this.battleDetails.defenderUserIds[i];
								gameObject3.GetComponent<ButtonInitScript>().buttonLabel.text = this.battleDetails.defenderPlayerNames[i];
								gameObject3.GetComponent<ButtonInitScript>().buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.HandlebuttonClickedEventDefender);
								num3 = gameObject3.GetComponent<ButtonInitScript>().buttonBackground.transform.localScale.y;
							}
						}
						this.enemyHeroes = this.battleDetails.attackerUserIds;
						if (this.battleDetails.attackerUserIds.Length > 0 && !this.participantsFilled)
						{
							GameObject gameObject4 = NGUITools.AddChild(this.leftPanelTable, this.playerNamePrefab);
							gameObject4.GetComponent<ButtonInitScript>().buttonId = (int)this.battleDetails.attackerUserIds[0];
							gameObject4.GetComponent<ButtonInitScript>().buttonLabel.text = this.battleDetails.attackerPlayerNames[0];
							gameObject4.GetComponent<ButtonInitScript>().buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.HandlebuttonClickedEvent);
							num3 = gameObject4.GetComponent<ButtonInitScript>().buttonBackground.transform.localScale.y;
						}
					}
					// Tables are repositioned now and flagged again so NGUI lays out the buttons
					// that were just added.
					this.rightPanelTable.GetComponent<UITable>().Reposition();
					this.rightPanelTable.GetComponent<UITable>().repositionNow = true;
					this.leftPanelTable.GetComponent<UITable>().Reposition();
					this.leftPanelTable.GetComponent<UITable>().repositionNow = true;
					this.CalculateCurrentTurnBattleStrenght();
					// This count is used only in the log line.
					int num5 = 0;
					if (!this.participantsFilled)
					{
						if (BattleViewUI.amIAttacking)
						{
							num5 = this.enemyHeroes.Length;
						}
						else
						{
							num5 = this.participatingHeroes.Length;
						}
						this.LogError("BattleViewUI::SetBattleDetails - defence count: " + num5 + ", lossy scale: " + num3);
					}
					this.participantsFilled = true;
				}
			}
		}
	}

	/// <summary>
	/// Highlights an attacking player in the formation and in both name tables. A second click on
	/// the same id sets id to 0, so no button background is shown. The formation call still
	/// receives the clicked id. Example: click 17 turns its background on; clicking 17 again turns
	/// all off and stores 0.
	/// </summary>
	private void HandlebuttonClickedEvent(int id)
	{
		this.LogError("BattleViewUi::HandlebuttonClickedEvent - highlight player: " + id);
		this.formationInstance.GetComponent<BattleFormation>().SetHighlightedPlayer((uint)id, true);
		if (this.previousHighlightId == id)
		{
			id = 0;
		}
		for (int i = 0; i < this.rightPanelTable.transform.childCount; i++)
		{
			if (this.rightPanelTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonId == id)
			{
				this.rightPanelTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(true);
			}
			else
			{
				this.rightPanelTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(false);
			}
		}
		for (int j = 0; j < this.leftPanelTable.transform.childCount; j++)
		{
			if (this.leftPanelTable.transform.GetChild(j).GetComponent<ButtonInitScript>().buttonId == id)
			{
				this.leftPanelTable.transform.GetChild(j).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(true);
			}
			else
			{
				this.leftPanelTable.transform.GetChild(j).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(false);
			}
		}
		this.previousHighlightId = id;
	}

	/// <summary>
	/// Same toggling as HandlebuttonClickedEvent, but it tells the formation the player is on the
	/// defending side.
	/// </summary>
	private void HandlebuttonClickedEventDefender(int id)
	{
		this.LogError("BattleViewUi::HandlebuttonClickedEvent - highlight player: " + id);
		this.formationInstance.GetComponent<BattleFormation>().SetHighlightedPlayer((uint)id, false);
		if (this.previousHighlightId == id)
		{
			id = 0;
		}
		for (int i = 0; i < this.rightPanelTable.transform.childCount; i++)
		{
			if (this.rightPanelTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonId == id)
			{
				this.rightPanelTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(true);
			}
			else
			{
				this.rightPanelTable.transform.GetChild(i).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(false);
			}
		}
		for (int j = 0; j < this.leftPanelTable.transform.childCount; j++)
		{
			if (this.leftPanelTable.transform.GetChild(j).GetComponent<ButtonInitScript>().buttonId == id)
			{
				this.leftPanelTable.transform.GetChild(j).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(true);
			}
			else
			{
				this.leftPanelTable.transform.GetChild(j).GetComponent<ButtonInitScript>().buttonBackground.gameObject.SetActive(false);
			}
		}
		this.previousHighlightId = id;
	}

	/// <summary>
	/// Applies the strike at currentIndex, or returns false when currentIndex is outside the strike
	/// list, which callers treat as the end of the battle. Going forward it then advances
	/// currentIndex; backwards it leaves the index for the caller to manage.
	/// </summary>
	private bool ResolveTurn(bool backwards = false)
	{
		this.Log("BAttleViewUI::ResolveNextTurn");
		if (this.currentIndex < this.battleDetails.details.battleInfo.battleDetails.Length && this.currentIndex >= 0)
		{
			this.Log(string.Concat(new object[]
			{
				"BAttleViewUI::ResolveNextTurn, index: ",
				this.currentIndex,
				", turn: ",
				this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].turn
			}));
			int num = this.currentTurn;
			this.currentTurn = this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].turn;
			// Deaths are settled whenever the turn number changes, so units killed in the previous
			// turn are removed before the new turn plays.
			if (num != this.currentTurn)
			{
				this.LogError("BattleViewUI::ResolveNextTurn - turn changed");
				this.formationInstance.GetComponent<BattleFormation>().CheckDeaths(false);
			}
			this.Log("BattleViewUI::ResolveNextTurn - skip next slider change: " + this.skipNextSliderChange);
			this.SetTurnText();
			BattleFormation component = this.formationInstance.GetComponent<BattleFormation>();
			// Attacker and target are looked up by their hero indexes into heroReports, the same
			// indexes used to place units in SetBattleDetails.
			ReportInfoGetJSONMessage.ReportBattleHero reportBattleHero = this.battleDetails.details.battleInfo.heroReports[(int)this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].attackerHeroIndex];
			ReportInfoGetJSONMessage.ReportBattleHero reportBattleHero2 = this.battleDetails.details.battleInfo.heroReports[(int)this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetHeroIndex];
			uint heroOwnerId = reportBattleHero.heroOwnerId;
			uint heroOwnerId2 = reportBattleHero2.heroOwnerId;
			GameEngineLib.EnumHeroClassIds enumHeroClassIds = (GameEngineLib.EnumHeroClassIds)reportBattleHero.heroClass;
			GameEngineLib.EnumHeroClassIds enumHeroClassIds2 = (GameEngineLib.EnumHeroClassIds)reportBattleHero2.heroClass;
			int num2 = 0;
			// Going backwards, the soldiers lost are negated so TakeHit gives them back instead of
			// removing them.
			if (!backwards)
			{
				num2 = component.TakeHit((byte)this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetHeroIndex, enumHeroClassIds2, heroOwnerId2, this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetSoldiersLost, backwards, this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetHeroCurrentHP, enumHeroClassIds);
			}
			else
			{
				num2 = component.TakeHit((byte)this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetHeroIndex, enumHeroClassIds2, heroOwnerId2, this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetSoldiersLost * -1, backwards, this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].targetHeroCurrentHP, enumHeroClassIds);
			}
			// The value TakeHit returns is passed straight to the attacker's animation.
			component.CommenseAttack((byte)this.battleDetails.details.battleInfo.battleDetails[this.currentIndex].attackerHeroIndex, enumHeroClassIds, heroOwnerId, num2);
			this.CalculateCurrentTurnBattleStrenght();
			if (!backwards)
			{
				this.currentIndex++;
			}
			// The handler is removed while the slider is set from code, so this programmatic move
			// does not start a new fast-forward. For example, index 10 of 40 steps sets 0.25.
			this.turnSlider.onValueChange -= new UISlider.OnValueChange(this.TurnSliderValueChanged);
			this.turnSlider.sliderValue = (float)this.currentIndex / (float)this.turnSlider.numberOfSteps;
			this.turnSlider.onValueChange += new UISlider.OnValueChange(this.TurnSliderValueChanged);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Recomputes both sides' strength by replaying strikes 0 through currentIndex against each
	/// hero's starting soldiers and hit points. Called with currentIndex -1, no strike is applied,
	/// so the starting strengths show. The bar is offence divided by the total, e.g. 1000 / (3000 +
	/// 1000) = 0.25.
	/// </summary>
	private void CalculateCurrentTurnBattleStrenght()
	{
		if (this.participatingHeroes == null || this.enemyHeroes == null)
		{
			this.LogError("BattleViewUI::CalculateCurrentTurnBattleStrenght - arrays null, return");
			return;
		}
		int num2 = 0;
		int num3 = 0;
		HeroEngine component = this.gameEngine.GetComponent<HeroEngine>();
		// Defenders are valued with GetDefensePowerByClassId, while attackers below use
		// GetAttackPowerByClassId.
		int num4 = this.currentIndex;
		foreach (ReportInfoGetJSONMessage.ReportBattleHero reportBattleHero in this.battleDetails.details.battleInfo.heroReports)
		{
			if (reportBattleHero.side == 0)
			{
				int num5 = (int)reportBattleHero.soldiersBeforeBattle;
				int num6 = reportBattleHero.hitPointOriginal;
				// The loop includes the strike at currentIndex; num3 is the hero's position in
				// heroReports and is matched against each strike's target. Hit points take the
				// strike's value except for heroId 5.
				for (int j = 0; j < num4 + 1; j++)
				{
					if (this.battleDetails.details.battleInfo.battleDetails[j].targetHeroIndex == (uint)num3)
					{
						if (reportBattleHero.heroId != 5)
						{
							num6 = this.battleDetails.details.battleInfo.battleDetails[j].targetHeroCurrentHP;
						}
						num5 -= this.battleDetails.details.battleInfo.battleDetails[j].targetSoldiersLost;
					}
				}
				// Each hero adds a power term and a soldier term. The soldier term is class power
				// × soldiers × (1 + unitBonus/100) × (1 + boost/100); e.g. 10 × 100 × 1.2 × 1.05 =
				// 1260.
				float heroBoost = CommonUtils.GetHeroBoost(reportBattleHero.heroLevel);
				heroBoost = (heroBoost / 100f);
				heroBoost += 1f;
				num2 += (int)((float)((int)CommonUtils.GetHeroPower((byte)num6, component.GetDefensePowerByClassId((int)reportBattleHero.heroClass))) * (reportBattleHero.unitBonus / 100f + 1f));
				num2 += (int)((float)((float)((int)component.GetDefensePowerByClassId((int)reportBattleHero.heroClass)) * (float)num5 * (reportBattleHero.unitBonus / 100f + 1f) * heroBoost));
			}
			num3++;
		}
		num3 = 0;
		int num8 = 0;
		foreach (ReportInfoGetJSONMessage.ReportBattleHero reportBattleHero2 in this.battleDetails.details.battleInfo.heroReports)
		{
			if (reportBattleHero2.side == 1)
			{
				int num9 = (int)reportBattleHero2.soldiersBeforeBattle;
				int num10 = reportBattleHero2.hitPointOriginal;
				for (int k = 0; k < num4 + 1; k++)
				{
					if (this.battleDetails.details.battleInfo.battleDetails[k].targetHeroIndex == (uint)num3)
					{
						if (reportBattleHero2.heroId != 5)
						{
							num10 = this.battleDetails.details.battleInfo.battleDetails[k].targetHeroCurrentHP;
						}
						num9 -= this.battleDetails.details.battleInfo.battleDetails[k].targetSoldiersLost;
					}
				}
				float heroBoost2 = CommonUtils.GetHeroBoost(reportBattleHero2.heroLevel);
				heroBoost2 = (heroBoost2 / 100f);
				heroBoost2 += 1f;
				num8 += (int)((float)((int)CommonUtils.GetHeroPower((byte)num10, component.GetAttackPowerByClassId((int)reportBattleHero2.heroClass))) * (reportBattleHero2.unitBonus / 100f + 1f));
				num8 += (int)((float)((float)((int)component.GetAttackPowerByClassId((int)reportBattleHero2.heroClass)) * (float)num9 * (reportBattleHero2.unitBonus / 100f + 1f) * heroBoost2));
			}
			num3++;
		}
		this.battlePowerSlider.gameObject.SetActive(true);
		this.defenceStrenghtValue.text = num2.ToString();
		this.offenceStrenghtValue.text = num8.ToString();
		this.battlePowerSlider.sliderValue = (float)num8 / ((float)num2 + (float)num8);
	}

	/// <summary>
	/// Cycles Time.timeScale through 1, 2 and 0.5 and back to 1, updating the label; any other
	/// current value returns to 1.
	/// </summary>
	private void SpeedToggled()
	{
		if (Time.timeScale == 1f)
		{
			this.timeScaleLabel.text = "x2";
			Time.timeScale = 2f;
		}
		else if (Time.timeScale == 2f)
		{
			this.timeScaleLabel.text = "x0.5";
			Time.timeScale = 0.5f;
		}
		else
		{
			Time.timeScale = 1f;
			this.timeScaleLabel.text = "x1";
		}
	}

	/// <summary>
	/// Finds a new field of view from the scroll wheel, then the plus and minus keys, then a
	/// two-finger pinch, and clamps it between maxZoomIn and maxZoomOut.
	/// </summary>
	private void CheckZoomLevels()
	{
		if (this.cam == null)
		{
			return;
		}
		float num = this.cam.fieldOfView + -Input.GetAxis("Mouse ScrollWheel") * this.speed2;
		// The zoom keys are ignored while a text input is active, so typing plus or minus does not
		// zoom.
		if (!UIInputExtender.someInputActivated)
		{
			if (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.Plus) || Input.GetKey("=") || Input.GetKey("[+]"))
			{
				num = this.cam.fieldOfView - 2f;
			}
			else if (Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.Minus) || Input.GetKey("-") || Input.GetKey("[-]"))
			{
				num = this.cam.fieldOfView + 2f;
			}
		}
		// When two touches are not down the stored distance is cleared, so the next pinch starts
		// from its own first frame instead of an old distance.
		if (Input.touchCount != 2)
		{
			this.deltaDistance = float.NaN;
		}
		if (Input.touchCount == 2)
		{
			Touch touch = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);
			float num2 = Vector2.Distance(touch.position, touch2.position);
			if (!float.IsNaN(this.deltaDistance))
			{
				float fieldOfView = this.cam.fieldOfView;
				// Each pixel of distance change moves the field of view by one degree; e.g.
				// fingers moving from 200 to 180 pixels apart add 20, zooming out.
				if (this.deltaDistance > num2)
				{
					fieldOfView += this.deltaDistance - num2;
					this.deltaDistance = num2;
				}
				else if (this.deltaDistance < num2)
				{
					fieldOfView -= num2 - this.deltaDistance;
					this.deltaDistance = num2;
				}
				num = fieldOfView;
			}
			else
			{
				this.deltaDistance = num2;
			}
		}
		// With the default limits a value of 15 becomes 20 and 80 becomes 70.
		if (num < (float)this.maxZoomIn)
		{
			num = (float)this.maxZoomIn;
		}
		else if (num > (float)this.maxZoomOut)
		{
			num = (float)this.maxZoomOut;
		}
		this.cam.fieldOfView = num;
	}

	/// <summary>
	/// Shows the strike number and the turn counted from the first strike. Example: first strike
	/// turn 3 and currentTurn 3 gives turn 1. Before any strike currentTurn is 0, which gives -2
	/// and is clamped to 0.
	/// </summary>
	private void SetTurnText()
	{
		int num = this.currentTurn + 1 - this.turnDecreaser;
		if (num < 0)
		{
			num = 0;
		}
		this.turnLabel.text = string.Format(Language.Get("%%TITLE_VISUALIZATION_TURN"), this.currentIndex + 1, num);
	}
}
