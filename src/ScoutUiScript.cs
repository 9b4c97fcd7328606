/*
 * Runs the timed scouting HUD. SetActive(true, script) stores the flight script, rebuilds the list
 * of occupied building slots, starts a 45-second countdown and hides the four corner panels.
 * Update counts down, refreshes the time and remaining-targets labels, and calls BreakAway on the
 * flight script once time runs out. A scout report arriving through the engine event is kept only
 * while the scout is ending, and LaunchScoutDialog turns it into a dialog; ScoutFinished and
 * SetActive(false, null) stop the run and bring the panels back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoutUiScript : GameBaseObject {

    public UILabel timeRemainingLabel;
    public UILabel currentTargetName;
    public UILabel currentTargetProgress;
    public UILabel helpText;
    public UILabel targetsLabel;
    public UIButtonMessage exitButton;
    public ScoutController controller;

    private float currentTargetProbress = 0.0f;

    private int previousSecond = 0;

    /// <summary>
    /// Block ids of slots holding a built or constructing building, each mapped to 0.0 and rebuilt
    /// on each start; SortedDictionary.Add throws on a duplicate block id.
    /// </summary>
    private SortedDictionary<int, float> buildingsList;
    private int currentTarget = -1;

    /// <summary>
    /// Seconds left; Start shows the initial 60, and each run is reset to 45 in InitializeAndStart.
    /// </summary>
    public float timeRemaining = 60.0f;

    public bool isRunning = false;
    public GameObject scoutReportPrefab;
    public bool scoutReportReceived = false;
    private float scaleTime = 0.2f;
    private float upscaleTime = 0.2f;

    private GameEngine gameEngine;

    private ScoutBirdMoveScript scoutMoveScript;

    private TownGameServer townGameServer;
    private ArrayList townSlots;
    private TownUIManager uiManager;

    private ArrayList scoutedTargets = new ArrayList();

    /// <summary>
    /// Set when a run ends or is forced to end; an incoming scout report is accepted only while it
    /// is true.
    /// </summary>
    private bool scoutEnding = false;
    private InboxMessageData scoutReport;

    private bool dialogVisible;
    private string targetsText = string.Empty;

	// Use this for initialization
	void Start () 
    {
        gameEngine = GameEngine.Instance();
        gameEngine.currentTownChangedEvent += CurrentTownChanged; 
        gameEngine.scoutReportReceived += ScoutReportReceived;
        buildingsList = new SortedDictionary<int, float>();

        GameObject go = GameObject.FindGameObjectWithTag("Landscape");

        townGameServer = go.GetComponent<TownGameServer>();
        uiManager = go.GetComponent<TownUIManager>();

        townSlots = townGameServer.townData.BuildingSlots();

        for (int i = 0; i < townSlots.Count; i++)
        {
            LandscapeBuildings.StoredBuilding slot = (LandscapeBuildings.StoredBuilding)townSlots[i];

            // A slot counts if it has a level or construction time left.
            if (slot.buildingLevel > 0 || slot.timeRemaining > 0)
            {
                buildingsList.Add((int)slot.buildBlockId, 0.0f);
            }
        }
    
        timeRemainingLabel.text = timeRemaining.ToString();

        if (!gameEngine.IsMobileBuild())
        {
            helpText.text = Language.Get("%%SCOUT_UI_HELP");
        }
        else
        {
            helpText.text = Language.Get("%%SCOUT_UI_HELP_MOBILE");
        }

        targetsText = Language.Get("%%TITLE_TARGETS");

        // The exit button is hidden at start in every build; SetActive later shows it together
        // with the HUD only outside release builds.
        if (gameEngine.IsReleaseBuild())
        {
            exitButton.gameObject.SetActive(false);            
        }

        exitButton.gameObject.SetActive(false);
        timeRemainingLabel.gameObject.SetActive(false);
	}

    void OnDestroy()
    {
        if (gameEngine != null)
        {
            gameEngine.currentTownChangedEvent -= CurrentTownChanged; 
            gameEngine.scoutReportReceived -= ScoutReportReceived;
        }
    }

    /// <summary>
    /// Leaves one second on the clock and marks the scout as ending, so Update breaks away about a
    /// second later while a run and a flight script are active.
    /// </summary>
    public void ForceEndScouting()
    {
        timeRemaining = 1.0f;
        scoutEnding = true;
    }

    public void ScoutReportReceived(InboxMessageData scoutData)
    {
        LogError("ScoutUiScript - ScoutReportReceived");

        // Null reports and reports outside the ending phase are ignored; an accepted report is
        // stored for LaunchScoutDialog and passed to SetMessageRead with false.
        if (scoutEnding && scoutData != null)
        {
            scoutReportReceived = true;
            scoutReport = scoutData;
            gameEngine.SetMessageRead(scoutData.reportDBId, false);
        }
    }

    public void LaunchScoutDialog()
    {
        // Needs a stored report and no dialog already shown; the controller is hidden while the
        // dialog is up.
        if (scoutReportReceived && scoutReport != null && !dialogVisible)
        {
            LogError("ScoutUiScript - LaunchScoutDialog");

            ScoutReportDialog scoutDialog = gameEngine.uiManager.AddDialog(scoutReportPrefab).GetComponent<ScoutReportDialog>();
            scoutDialog.scoutData = scoutReport;

            dialogVisible = true;

            controller.gameObject.SetActive(false);
        }
    }
    
    public void EnteredToSlot(int blockId)
    {
    }

    private void CurrentTownChanged()
    {
        // Switching to the player's own town hides the HUD.
        if (gameEngine.IsMyTown())
        {
            gameObject.SetActive(false);
        }
    }

    public void SetActive(bool active, ScoutBirdMoveScript script)
    {
        scoutMoveScript = script;

        if (!gameEngine.IsReleaseBuild())
        {
            exitButton.gameObject.SetActive(active);
        }

        timeRemainingLabel.gameObject.SetActive(active);

        if (active)
        {
            gameObject.SetActive(true);
            InitializeAndStart();
        }
        else
        {
            isRunning = false;
            gameObject.SetActive(false);
        }

        // Runs after either branch has set isRunning, so the corner panels hide during a run and
        // come back when it stops; skipped if Start has not yet found uiManager.
        if (uiManager != null)
        {
            uiManager.uiRootPanels.topLeftPanel.gameObject.SetActive(!isRunning);
            uiManager.uiRootPanels.topRightPanel.gameObject.SetActive(!isRunning);
            uiManager.uiRootPanels.bottomLeftPanel.gameObject.SetActive(!isRunning);
            uiManager.uiRootPanels.bottomRightPanel.gameObject.SetActive(!isRunning);
        }
    }

    private void InitializeAndStart()
    {
        scoutEnding = false;
        buildingsList = new SortedDictionary<int, float>();
        currentTargetName.text = string.Empty;
        currentTargetProgress.text = string.Empty;
        
        GameObject go = GameObject.FindGameObjectWithTag("Landscape");

        townGameServer = go.GetComponent<TownGameServer>();
        townSlots = townGameServer.townData.BuildingSlots();

        for (int i = 0; i < townSlots.Count; i++)
        {
            LandscapeBuildings.StoredBuilding slot = (LandscapeBuildings.StoredBuilding)townSlots[i];

            if (slot.buildingLevel > 0 || slot.timeRemaining > 0)
            {
                buildingsList.Add((int)slot.buildBlockId, 0.0f);
            }
        }
    
        timeRemainingLabel.text = timeRemaining.ToString();
        timeRemaining = 45.0f;

        isRunning = true;

        if (gameEngine.IsMobileBuild())
        {
            controller.gameObject.SetActive(true);
        }
        else
        {
            controller.gameObject.SetActive(false);
        }
    }

	void Update () 
    {
	    if (isRunning)
        {
            timeRemaining -= Time.deltaTime;
            
            // Above 10 seconds the label uses its original colour; at 10 seconds or less it uses
            // the error colour.
            if (timeRemaining > 10.0f)
            {
                timeRemainingLabel.text = timeRemaining.ToString("0");
                timeRemainingLabel.GetComponent<UIFontStyle>().ChangeToOriginalColor();
            }
            else
            {
                timeRemainingLabel.text = timeRemaining.ToString("0");
                timeRemainingLabel.color = UIFontStyle.ErrorFontColor();
            }

            previousSecond = (int)timeRemaining;

            if (scoutMoveScript != null)
            {
                targetsLabel.text = targetsText + " " + (scoutMoveScript.TotalTargets() - scoutMoveScript.ScoutedCount());
            }

            // When time runs out the scout is marked as ending, so the report that follows is
            // accepted, and the flight is broken off.
            if (timeRemaining < 0.0f && scoutMoveScript != null)
            {
                scoutEnding = true;
                scoutMoveScript.BreakAway();
            }

        }
	}

    public void ScoutFinished()
    {
        // The script is saved before SetActive(false, null) clears scoutMoveScript.
        ScoutBirdMoveScript script = scoutMoveScript;
        // Only a flight still running is broken off; once BreakAway has run, isRunning is false
        // and a second call would send the scout request again.
        bool wasRunning = isRunning;
        SetActive (false, null);

        if (script != null && wasRunning)
        {
            script.BreakAway();
        }
    }
}
