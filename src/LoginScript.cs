/*
 * Drives the login screen. Awake replaces any existing game engine object with a fresh one built
 * from the prefab. Start wires labels, button events and remembered credentials, then picks or
 * resolves the login server address. GameEngine.serverIp is the shared gate: it is cleared when a
 * DNS check starts and filled when an address is known, and Update shows a waiting or error status
 * until then. Logins and new accounts go to the login server through the ServerConnector, then to
 * a game server via ConnectToGameServer; StartLoginPhase shows loading progress and stores or
 * clears the remember-me preferences.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Net;

public class LoginScript : GameBaseObject
{
	/// <summary>
	/// Start reads this to choose between the account login panels and the mobile panel.
	/// LoginRequested overwrites it with each login server reply, and ConnectToGameServer goes on
	/// only when it is OK.
	/// </summary>
	private ServerConnector.LoginServerCode loginCode = ServerConnector.LoginServerCode.LOGIN_REQUIRED;
	private bool newUser;
	/// <summary>
	/// Start sets this to empty. While it is not empty, new accounts are added with
	/// LoginServerDeviceAccountAdd instead of LoginServerAccountAdd.
	/// </summary>
	private string deviceId = string.Empty;

	#region observed properties
	string statusText = string.Empty;
	/// <summary>
	/// While false, Update writes no validation messages to the status label and keeps the
	/// new-player login button disabled, so an error stays readable.
	/// </summary>
	bool allowStatusTextChange = true;
	/// <summary>
	/// Seconds left before Update sets allowStatusTextChange back to true, restores the label
	/// colour and clears gameEngine.serverConnectionStatus; error paths set it to 10.
	/// </summary>
	float allowCountdown = 5.0f;

	/// <summary>
	/// Holds the real password. When it is loaded from prefs, the input shows only passwordFiller,
	/// and LoginRequested keeps this value unless the field holds other, non-empty text.
	/// </summary>
	string passwrd = string.Empty;
	string passwordFiller = "******";
	/// <summary>
	/// Filled from the "fstkey" preference during auto login.
	/// </summary>
	string fastLoginKey = string.Empty;
	
	#endregion
	public GameObject gameEnginePrefab;			// Reference to Game Engine which will be instantiated from prefab

	#region GUI references
	public UILabel statusLabel;
	public UIInput userNameInput;
	public UIInput passwordInput;
	public UICheckbox rememberMeCheck;
	public ButtonInitScript loginButton;
	public ButtonInitScript newUserButton;
	public ButtonInitScript forgotPswdButton;
	public ButtonInitScript refreshButton;
	
	public UILabel labelPlayerName;
	public UILabel labelPassword;
	public UILabel labelRememberMe;
	
	public UILabel labelNewPlayer;
	public UILabel newPlayerName;
	public UILabel labelEmail;
	public UILabel labelPasswordNew;
	public UILabel labelPasswordNew2;
	public UILabel labelLogin;
	public UIPopupList serverPopup;
	public UIPanel serverPopupPanel;
	public GameObject customServerEnterButton;
	public UIInput custonServerName;
	public UIInput email;
	public UIInput pwd1;
	public UIInput pwd2;
	public UIInput playerName;
	public UILabel serverStatusLogin;
	public UILabel serverStatusGameServer;
	public UIPanel loginPanel;
	public UIPanel newPlayerPanel;
	public UIPanel mobilePanel;
	
	public ButtonInitScript justPlayBtn;
	public ButtonInitScript useAccountBtn;
	public ButtonInitScript createAccountBtn;
	
	public UIPanel loginButtonsPanel;
	public UISlider progressSlider;

	#endregion
	
	private GameEngine gameEngine;				// Game engine
	private ServerConnector server;				// Reference to server connector component attached to gameEngine

	private bool loggedIn;					// Player candidate or registrant is logged in, this is because we can try to login again after unsuccessfull login, and attemptAutoLogin shuts
	/// <summary>
	/// Copy of the "rm" preference; above zero, choosing or resolving a server arms auto login.
	/// </summary>
	private int rememberMe;
	/// <summary>
	/// Label colour captured in Start, so a new login or new-player attempt can restore it after an
	/// error.
	/// </summary>
	Color okFontColor;
	/// <summary>
	/// Set by ServerSelectionChanged or DnsResolved. Update consumes it once, but only after
	/// serverIp is known, because Update returns early while the address is empty.
	/// </summary>
	bool attemptAutologin = false;

	/// <summary>
	/// Seconds allowed for DNS resolution before Update turns the status red; ForgotPswdPressed
	/// also uses it as its status hold time.
	/// </summary>
	public float serverStatusCheckTime = 30f;
	private float serverStatusCheckTimeRemaining = 30f;
	/// <summary>
	/// One-second tick that limits how often Update rewrites the no-login-server message.
	/// </summary>
	private float secondRemaining = 1f;

	#region Start and destroy methods

	void Start()
	{

		// Awake has already instantiated a new engine from the prefab, so Instance() is expected
		// to find that one.
		if (gameEngine == null) 
		{
			gameEngine = GameEngine.Instance();
		}
		
		server = gameEngine.GetComponent<ServerConnector>();

		// Set up gui
		statusLabel.text = string.Empty;
		statusText = statusLabel.text;
		
		labelPlayerName.text = Language.Get("%%TITLE_EMAIL_ADDR");
		labelPassword.text = Language.Get("%%TITLE_PASSWORD");
		labelRememberMe.text = Language.Get("%%TITLE_REMEMBER_ME");
		
		labelNewPlayer.text = Language.Get("%%TITLE_NEW_PLAYER");
		labelEmail.text = Language.Get("%%TITLE_EMAIL_ADDR");
		labelPasswordNew.text = Language.Get("%%TITLE_PASSWORD");
		labelPasswordNew2.text = Language.Get("%%TITLE_PASSWORD_AGAIN");
		labelLogin.text = Language.Get("%%TITLE_LOGIN");
		forgotPswdButton.buttonLabel.text = Language.Get("%%TITLE_FORGOT_PWD");
		newPlayerName.text = Language.Get("%%TITLE_PLAYER_NAME");
		
		loginPanel.enabled = true;
		newPlayerPanel.enabled = false;
		newPlayerPanel.gameObject.SetActive(false);
		
		// Release builds hide account creation from the login panel.
		if(gameEngine.IsReleaseBuild()){
			newUserButton.gameObject.SetActive(false);
		}
		
		okFontColor = statusLabel.color;
		// Check for 'remember me' in player prefs
		rememberMe = PlayerPrefs.GetInt("rm");
		// Selecting any password field clears it, so the filler text is never edited into a
		// password.
		UIEventListener.Get(passwordInput.gameObject).onSelect += OnPasswordInputSelect;
		UIEventListener.Get(pwd1.gameObject).onSelect += OnPasswordInputSelect;
		UIEventListener.Get(pwd2.gameObject).onSelect += OnPasswordInputSelect;
		// Remember me is ON, load saved player name
		if (rememberMe > 0)
		{
			rememberMeCheck.isChecked = true;
			userNameInput.text = PlayerPrefs.GetString("usr");
			passwrd = PlayerPrefs.GetString("pwd");
			// A saved password is ignored in release builds. Otherwise the field shows only the
			// filler, and the real value stays in passwrd.
			if(gameEngine.IsReleaseBuild()){
				passwrd = string.Empty;
			}
			if(passwrd != string.Empty)
				passwordInput.text = passwordFiller;
			
		}
		
		// Set up login panel
		((UIPanel)loginPanel.gameObject.transform.FindChild("ServerSelect")
			.GetComponent("UIPanel")).enabled = true;
		newPlayerPanel.enabled = false;
		loginPanel.gameObject.SetActive(true);
		newPlayerPanel.gameObject.SetActive(false);
		
		labelLogin.text = Language.Get("%%TITLE_LOGIN");
		
		// Register for button clicked event 
		loginButton.buttonClickedEvent += LoginRequested;	// Delegate
		newUserButton.buttonClickedEvent += this.NewPlayer;	// Delegate
		newUserButton.GetComponent<UIButton>().isEnabled = true;
		
		forgotPswdButton.buttonClickedEvent += this.ForgotPswdPressed;
		loginButton.GetComponent<UIButton>().isEnabled = true;
		
		// Hide progress slider
		progressSlider.sliderValue = 0.0f;
		progressSlider.gameObject.SetActive(false);
		progressSlider.enabled = false;
		
		serverPopup.onSelectionChange += this.ServerSelectionChanged;
		
		// "ServerAddress" holds the name of the last chosen popup entry. It is added to the list
		// if missing so that it can be selected.
		string hostname = PlayerPrefs.GetString("ServerAddress");

		bool found = false;
		foreach( string s in serverPopup.items ){
			if(s == hostname)
				found = true;
		}
		
		if(!found)
			serverPopup.items.Add( hostname );
		
		serverPopup.selection = hostname;
		gameEngine.errorOccured += this.ServerError; 		// Assign delegate for error handler
		
		// Release builds force the "Cloud" entry and hide the server choice. CheckServerStatuses
		// then clears serverIp and starts resolving gameEngine.serverName, so the address set by
		// the selection is replaced by the resolved one.
		if(gameEngine.IsReleaseBuild()){
			LogError("GameEngine:: Is relase build!");
			ServerSelectionChanged( "Cloud" );
			serverPopup.gameObject.SetActive(false);
			serverPopupPanel.gameObject.SetActive(false);
			CheckServerStatuses();
		}else{
			ServerSelectionChanged( hostname );
		}
		// This copies serverIp as it is now, which is empty if the DNS resolution started above
		// has not finished.
		server.loginServerIP = GameEngine.serverIp;
		gameEngine.ConnectServerComponent();

		deviceId = string.Empty;
		// Chooses the starting panel: the account panels, or the mobile panel with just-play and
		// account buttons when the login server already answered OK.
		if(loginCode == ServerConnector.LoginServerCode.LOGIN_REQUIRED){
			loginPanel.enabled = true;
			loginButtonsPanel.enabled = true;
			mobilePanel.enabled = false;
		}else if(loginCode == ServerConnector.LoginServerCode.OK){
			loginPanel.enabled = false;
			mobilePanel.enabled = true;
			loginButtonsPanel.enabled = false;
			serverPopupPanel.gameObject.SetActive(false);
			
			// Register buttons
			justPlayBtn.buttonClickedEvent += JustPlay;
			useAccountBtn.buttonClickedEvent += UseExistingAccount;
			if(gameEngine.IsReleaseBuild())
				createAccountBtn.gameObject.SetActive(false);
			else
				createAccountBtn.buttonClickedEvent += CreateAccount;
		}else{
			LogError( "LoginWithDevice returned code: " + loginCode);
		}
		
		refreshButton.buttonClickedEvent += HandleRefreshButtonbuttonClickedEvent;
		refreshButton.buttonLabel.text = Language.Get("%%BTN_REFRESH");
		// Stays hidden until Update sees gameEngine.needaNewVersion.
		refreshButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Runs only after a successful login server reply. It asks the connector for a game server,
	/// connects to it, then calls StartLoginPhase. If no server info comes back, it only logs, and
	/// the buttons stay as they are.
	/// </summary>
	private void ConnectToGameServer( string userName, string pwd){
		if(loginCode == ServerConnector.LoginServerCode.OK){
			ServerConnector.GameServerInfo info = server.GetGameServer();
			if(info != null){
				statusLabel.text = Language.Get("%%STR_CONNECTING_TO_SERVER");
				server.GameServerConnect( info.IpAddress, info.port, "" );
				StartLoginPhase(userName, pwd);
			}else{
				LogError("Game servers not found");
			}
		}else{
			LogError( "Login returned status: " + loginCode);
		}
	}
	/// <summary>
	/// Skips the account fields and uses empty credentials, relying on loginCode already being OK.
	/// </summary>
	private void JustPlay( int ignore){
		// We should have device id and already logged in to login server
		Log("JustPlay!");
		ConnectToGameServer("", "");
	}
	
	private void UseExistingAccount ( int ignore){
		// Step up login panel
        loginPanel.enabled = true;
        loginButtonsPanel.enabled = true;
        mobilePanel.enabled = false;
		serverPopupPanel.gameObject.SetActive(!gameEngine.IsReleaseBuild());
	}
	
	private void CreateAccount( int ignore){
		// Step up login panel
		loginPanel.enabled = true;
		loginButtonsPanel.enabled = true;
		mobilePanel.enabled = false;
		serverPopupPanel.gameObject.SetActive(!gameEngine.IsReleaseBuild());
		
		// Just call new player procedure
		NewPlayer(ignore);
	}

	void HandleRefreshButtonbuttonClickedEvent (int id)
	{
		// Calls the host page's refreshWebPage function with true; this is the action of the
		// button that Update reveals when a newer version is needed.
		Application.ExternalCall("refreshWebPage", true);
	}
	
	/// <summary>
	/// On focus, marks the field as selected and clears it, so the user types a fresh password
	/// instead of editing the filler.
	/// </summary>
	void OnPasswordInputSelect (GameObject go, bool state)
	{
		if(state)
		{
			UIInput inputCmp = go.GetComponent<UIInput>();
			if(inputCmp != null)
			{
				inputCmp.selected = true;
				inputCmp.text = string.Empty;
			}
		}
	}
	
	void OnDestroy()
	{
		gameEngine.errorOccured -= this.ServerError;
		refreshButton.buttonClickedEvent -= HandleRefreshButtonbuttonClickedEvent;
		UIEventListener.Get(passwordInput.gameObject).onSelect -= OnPasswordInputSelect;
		UIEventListener.Get(pwd1.gameObject).onSelect -= OnPasswordInputSelect;
		UIEventListener.Get(pwd2.gameObject).onSelect -= OnPasswordInputSelect;
    }
	
	/// <summary>
	/// Finds the engine object left by an earlier scene by its tag. Any pending connection error is
	/// passed to ServerError, and the object is destroyed before a new engine is built from the
	/// prefab.
	/// </summary>
	void Awake()
	{
		GameObject gameEngineRef = GameObject.FindGameObjectWithTag("GameEngine");
		if(gameEngineRef != null)
		{
            GameEngine gameEngine = gameEngineRef.GetComponent<GameEngine>();
            if (gameEngine.serverConnectionStatus != string.Empty)
            {
                ServerError(gameEngine.serverConnectionStatus);
            }
            // Destroy takes effect only at the end of the frame, so the tag is cleared first;
            // otherwise a later tag search could still return the old engine.
            gameEngineRef.tag = string.Empty;
			GameObject.Destroy(gameEngineRef);
		}
		
		// This will allow the destroy to work before new engine instantiation.
		// If not called, two instances are sharing.
		System.GC.Collect();
		
		GameObject gameEngineObj = Instantiate(gameEnginePrefab) as GameObject;		// Set game engine
		// Keeps the new engine at the scene root rather than under any parent.
		gameEngineObj.transform.parent = null;
		
		// Check for 'remember me' in player prefs
		rememberMe = PlayerPrefs.GetInt("rm");
		if (rememberMe > 0) rememberMeCheck.isChecked = true;
		
	}
	
	/// <summary>
	/// Uses the login field text as the email address and locks the status text for
	/// serverStatusCheckTime seconds. With a known server address, it sends the request and unlocks
	/// at once; with none, the requesting message stays until the countdown ends.
	/// </summary>
	void ForgotPswdPressed(int btn)
	{
		gameEngine.emailAddr = userNameInput.text;
		
		statusLabel.text = Language.Get("%%STR_REQUESTING_PWD");
		allowStatusTextChange = false;
		allowCountdown = serverStatusCheckTime;
		
		if( GameEngine.serverIp != string.Empty )
		{
			gameEngine.RequestLostPassword( GameEngine.serverIp );
			allowStatusTextChange = true;
		}
		
	}

	/// <summary>
	/// Toggles between the login panel and the new-player panel, based on whether loginPanel is
	/// enabled. The two header labels swap roles, so the new-player title reads Cancel and the
	/// login title reads Create while creating an account.
	/// </summary>
	private void NewPlayer(int buttonId)
	{
		if(loginPanel.enabled)
		{
			((UIPanel)loginPanel.gameObject.transform.FindChild("ServerSelect")
				.GetComponent("UIPanel")).enabled = false;
			loginPanel.enabled = false;
			newPlayerPanel.gameObject.SetActive(true);
			loginPanel.gameObject.SetActive(false);
			newPlayerPanel.enabled = true;
			labelNewPlayer.text = Language.Get("%%BTN_CANCEL");
			labelLogin.text = Language.Get("%%BTN_CREATE");
			email.text = string.Empty;
			pwd1.text = string.Empty;
			pwd2.text = string.Empty;
			playerName.text = string.Empty;
			statusLabel.color = okFontColor;
			allowStatusTextChange = true;
		}
		else
		{
			((UIPanel)loginPanel.gameObject.transform.FindChild("ServerSelect")
				.GetComponent("UIPanel")).enabled = true;
			loginPanel.enabled = true;
			newPlayerPanel.enabled = false;
			loginPanel.gameObject.SetActive(true);
			newPlayerPanel.gameObject.SetActive(false);
			labelNewPlayer.text = Language.Get("%%TITLE_NEW_PLAYER");
			labelLogin.text = Language.Get("%%TITLE_LOGIN");
		}
	}

	// Calls LoginRequested/NewUserRequested to server, if user/password valid, requests server/players and loads game.
	public void LoginRequested(int buttonId)
	{
		// Every attempt starts logged out with the normal colour, and any scheduled status check
		// is cancelled.
		loggedIn = false;
		statusLabel.color = okFontColor;
		allowStatusTextChange = false;
		CancelInvoke("CheckServerStatuses");
		// With no resolved address, login cannot go on: it restarts DNS resolution and marks the
		// press so that DnsResolved can retry LoginRequested(0) once an address arrives.
		if(GameEngine.serverIp == string.Empty){
			LogError("Server ip empty, login pressed");
			CheckServerStatuses();
			loginPressedBeforeResolverOk = true;
			return;
		}
		
		if(loggedIn && server.loginStatus == 19)
		{
			// Player name not free, try another, this should not happen
			LogError("LoginScript - LoginRequested: login requested but player name was not free");
			return;
		}

		// A disabled login panel means the new-player panel is showing, so the request creates an
		// account from its fields.
		if(!loginPanel.enabled)
		{
			// Update enables this button only after the new-player fields pass validation.
			if (loginButton.GetComponent<UIButton>().isEnabled)
			{
				// New user 
				gameEngine.emailAddr = email.text;
				gameEngine.password = pwd1.text;
				gameEngine.username = playerName.text;	// New user data
				
				gameEngine.newUser = true;
				statusLabel.text = Language.Get("%%STR_CONNECTING_TO_SERVER");
				if(deviceId != string.Empty)
				{
					loginCode = server.LoginServerDeviceAccountAdd(deviceId, 1, gameEngine.emailAddr, gameEngine.password, 0);

				}else{
					loginCode = server.LoginServerAccountAdd(gameEngine.emailAddr, gameEngine.password);
				}
				loggedIn = loginCode == ServerConnector.LoginServerCode.OK;
				// Called even on failure; ConnectToGameServer checks loginCode itself and only
				// logs when it is not OK.
				ConnectToGameServer(gameEngine.emailAddr, gameEngine.password);
				if(!loggedIn)
				{
					// On failure, the connection status is shown in the error colour and held for
					// 10 seconds before validation may replace it.
					allowCountdown = 10f;
					allowStatusTextChange = false;
					statusLabel.text = gameEngine.serverConnectionStatus;
                    statusLabel.gameObject.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
				}

			}
		}
		else if(loginPanel.enabled)
		{
			if (loginButton.GetComponent<UIButton>().isEnabled)
			{
				// Existing user requests login
				
				allowCountdown = 10f;
				allowStatusTextChange = false;
				
				// OnSubmit passes 0, so submitting from the password field never counts as a new
				// user.
				newUser = (buttonId == 1);
				Log("LoginRequested, new user "+newUser);
				
				if(!loggedIn)
				{
					// The filler or an empty field means the password loaded from prefs is used
					// unchanged.
					if(passwordInput.text != passwordFiller && passwordInput.text != String.Empty)
						passwrd = passwordInput.text;
					
					gameEngine.emailAddr = userNameInput.text;
					gameEngine.password = passwrd;
					gameEngine.newUser = newUser;
					
					statusLabel.text = Language.Get("%%STR_CONNECTING_TO_SERVER");
					loginCode = server.LoginServerLoginWithAccount(gameEngine.emailAddr, gameEngine.password);
					loggedIn = loginCode == ServerConnector.LoginServerCode.OK;
					ConnectToGameServer(gameEngine.emailAddr, gameEngine.password);
					if(!loggedIn)
					{
						allowCountdown = 10f;
						allowStatusTextChange = false;
						statusLabel.text = gameEngine.serverConnectionStatus;
                        statusLabel.gameObject.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Disables the login and new-user buttons so a second submit cannot start, and shows the
	/// progress slider. With remember me checked, it stores the username, the password (outside
	/// release builds only), the rm flag, and the refresh cookie and session ID under "fstkey" and
	/// "sid"; Update reads those two back for auto login. Unchecked clears all of them.
	/// </summary>
	private void StartLoginPhase( string user, string pwd){
		// Display progress slider
		progressSlider.gameObject.SetActive(true);
		newUserButton.GetComponent<UIButton>().isEnabled = false;
		progressSlider.enabled = true;
		loginButton.GetComponent<UIButton>().isEnabled = false;

		// Save username and password in prefs
		if(rememberMeCheck.isChecked)
		{
			server.keepLoggedIn = true;
			PlayerPrefs.SetString("usr",user);
			if( !gameEngine.IsReleaseBuild() ){
				PlayerPrefs.SetString("pwd",pwd);
			}
			else{
				PlayerPrefs.SetString("pwd",string.Empty);
			}
			PlayerPrefs.SetInt("rm",1);
			PlayerPrefs.SetString("fstkey", server.loginServerRefreshCookie);
			PlayerPrefs.SetString("sid", server.loginServerSessionID);
		}
		else
		{
			// Don't save
			PlayerPrefs.SetString("usr","");
			PlayerPrefs.SetString("pwd","");
			PlayerPrefs.SetInt("rm",0);
			PlayerPrefs.SetString("fstkey", string.Empty);
			PlayerPrefs.SetString("sid", string.Empty);
		}


	}
	#endregion
	#region Update function
	/// <summary>
	/// Runs every frame. It keeps the status label in step with the server resolution, the text
	/// lock and field validation, and performs any armed auto login.
	/// </summary>
	void Update(){
		if(gameEngine == null) return;
		if(gameEngine.needaNewVersion)
			refreshButton.gameObject.SetActive(true);
		
		// DnsResolved only raises this flag; the colour reset happens here.
		if(GameEngine.serverIp != string.Empty && changeToOriginalColor)
		{
			changeToOriginalColor = false;
			statusLabel.gameObject.GetComponent<UIFontStyle>().ChangeToOriginalColor();
		}

		// While no address is known, it counts toward serverStatusCheckTime. Once that has passed,
		// the label turns red, and the no-login-server message is written on a one-second tick,
		// only when the label is empty. With the default 30, the message can appear about 30
		// seconds after the check started. The early return skips all validation until then.
		if(GameEngine.serverIp == string.Empty){
			serverStatusCheckTimeRemaining -= Time.deltaTime;
			secondRemaining -= Time.deltaTime;
			if( serverStatusCheckTimeRemaining < 0f ){
                statusLabel.gameObject.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
				if (secondRemaining <= 0.0f && statusLabel.text != string.Empty)
				{
					secondRemaining = 1f;
				}
				else if( secondRemaining <= 0f ){
					statusLabel.text = Language.Get("%%SERVER_CONNECTION_NO_LOGIN_SERVER");
					secondRemaining = 1f;
				}
			}else{
				statusLabel.gameObject.GetComponent<UIFontStyle>().ChangeToOriginalColor();
				if (secondRemaining <= 0.0f && statusLabel.text != string.Empty)
				{
					secondRemaining = 1f;
				}
				else if( secondRemaining <= 0f ){
					secondRemaining = 1f;
				}
			}
			return;
		}
		
		// Shows how far level 1 has streamed, unless the engine reports a connection error, which
		// hides the slider.
		if(progressSlider.enabled && gameEngine.serverConnectionStatus == string.Empty)
		{
			progressSlider.sliderValue = Application.GetStreamProgressForLevel(1);
		}
		
		if(gameEngine.serverConnectionStatus != string.Empty)
		{
			progressSlider.enabled = false;
			progressSlider.gameObject.SetActive(false);
		}
		
		if(!allowStatusTextChange)
		{
			allowCountdown -= Time.deltaTime;
			if(allowCountdown <= 0f)
			{
				allowStatusTextChange = true;
                statusLabel.gameObject.GetComponent<UIFontStyle>().ChangeToOriginalColor();
				gameEngine.serverConnectionStatus = string.Empty;
			}
		}
		
		if (!loginPanel.enabled)
		{
			// New player
			if (pwd1.text != "" && 
				pwd1.text.Length > 5 && 
				pwd1.text == pwd2.text && 
				email.text.Length > 5 && 
				email.text.IndexOf("@") >= 0 && 
				playerName.text.Length > 2 && 
				allowStatusTextChange)
			{
				loginButton.GetComponent<UIButton>().isEnabled = true;
			}
			else if(allowStatusTextChange)
			{
			    if (email.text.IndexOf("@") < 0 || email.text.Length <= 5)
			    {
                    statusLabel.text = Language.Get("%%LOGIN_INVALID_EMAIL");
			    }
			    else if (pwd1.text.Length <= 5)
			    {
                    statusLabel.text = Language.Get("%%LOGIN_TOO_SHORT_PWD");
			    }
			    else if (pwd1.text != pwd2.text)
			    {
                    statusLabel.text = Language.Get("%%LOGIN_PWDS_DONT_MATCH");
			    }
			    else if (playerName.text.Length < 3)
			    {
                    statusLabel.text = Language.Get("%%LOGIN_TOO_SHORT_USERNAME");
			    }
				loginButton.GetComponent<UIButton>().isEnabled = false;
			}
		}
		else
		{
			// Existing player
			if((userNameInput.text.IndexOf("@") < 0 || userNameInput.text.Length <= 5) &&
				allowStatusTextChange && loginButton.GetComponent<UIButton>().isEnabled)
			{
				statusLabel.text = Language.Get("%%LOGIN_INVALID_EMAIL");
				loginButton.GetComponent<UIButton>().isEnabled =false;
			}
			else if(passwordInput.text.Length <= 0)
			{
				loginButton.GetComponent<UIButton>().isEnabled =false;
			}
			else if(passwordInput.text.Length <= 5)
			{
				loginButton.GetComponent<UIButton>().isEnabled =false;
			}
			else if(userNameInput.text.IndexOf("@") > 0 && userNameInput.text.Length > 5 && passwordInput.text.Length > 5)
			{
				if(!loginButton.GetComponent<UIButton>().isEnabled && !loggedIn)
				{
					loginButton.GetComponent<UIButton>().isEnabled = true;
					newUserButton.GetComponent<UIButton>().isEnabled = true;
				}
				
			}
		}
		
		// One-shot auto login. It needs both the stored "sid" and "fstkey" values; on success it
		// starts the login phase with the saved username and passwrd, which is empty in release
		// builds.
		if(attemptAutologin){
			attemptAutologin = false;
			LogError("Trying to auto login");
			string usr = PlayerPrefs.GetString("usr");
			fastLoginKey = PlayerPrefs.GetString("fstkey");
			string refreshCookie = PlayerPrefs.GetString("sid");
			LogError("Trying to auto login, sid found = " + (refreshCookie != string.Empty) + " fstkey found = " + (fastLoginKey != string.Empty));
			if(refreshCookie != string.Empty && fastLoginKey != string.Empty){
				LogError("FastLogin found, trying to auto login");
				loggedIn = gameEngine.AttemptAutoLogin(GameEngine.serverIp, fastLoginKey, refreshCookie);
				LogError("FastLogin done. Result: " + loggedIn);
				if(loggedIn)
				{
					statusLabel.text = Language.Get("%%STR_CONNECTING_TO_SERVER");
					StartLoginPhase(usr, passwrd);
				}
			}
		}
		// After login, until the engine reports the player as logged in, any engine connection
		// error is shown in the error colour every frame.
		if(loggedIn && !gameEngine.playerLoggedIn)
		{
			if(gameEngine.serverConnectionStatus != string.Empty)
			{
				statusLabel.text = gameEngine.serverConnectionStatus;
                statusLabel.gameObject.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
			}
		}
	}
	#endregion

    public void OnActivate(bool isChecked)
    {
        Log("LoginScript::OnActivate - " + isChecked);
        rememberMeCheck.isChecked = isChecked;
        // Writes the remember-me flag at once, not only when a login succeeds.
        PlayerPrefs.SetInt("rm",isChecked? 1: 0);
	}
	/// <summary>
	/// Submitting the password field logs in as an existing user, unless a newer version is
	/// required or the text is empty.
	/// </summary>
	public void OnSubmit( string passw )
	{
		if(gameEngine.needaNewVersion) return;
		if(passw.Length > 0 )
		{
			// Login here
			LoginRequested(0);
		}
	}
	
	/// <summary>
	/// Adds the typed server name to the popup if it is not there, selects it and shows the popup
	/// panel again.
	/// </summary>
	public void CustomServerNameClicked(){
		LogError("CustomServerNameClicked");
		bool found = false;
		foreach( string s in serverPopup.items ){
			if(s == custonServerName.text)
				found = true;
		}
		if(!found)
			serverPopup.items.Add( custonServerName.text );
		
		serverPopup.selection = custonServerName.text;
		serverPopupPanel.gameObject.SetActive(true);
		
	}
	
	/// <summary>
	/// Tells the engine's server connector about the change and hides the custom input panel by
	/// zeroing its alpha. "Localhost" starts a DNS check. The fixed-address entries set serverIp
	/// directly, which ends Update's waiting state, and some of them arm auto login when remember
	/// me is on. "Custom" shows the custom input and leaves hostname empty. Any other entry is used
	/// as the hostname itself. The engine then receives hostname through SetServerAddress.
	/// </summary>
	private void ServerSelectionChanged( string server ){
		Log("Server selected: "+server);
		if (gameEngine != null && gameEngine.Server() != null)
		{
			gameEngine.Server().ServerSelectionChanged();
		}
		GameObject panel = GameObject.Find("LoginPanel1");
		Transform t_pan = panel.transform.FindChild("Login_panel");
		Transform c_in = t_pan.transform.FindChild("CustomInput");
		UIPanel pn_component = c_in.GetComponent<UIPanel>();
		pn_component.alpha = 0.0f;
		string hostname = string.Empty;
		switch( server ){
		case "Localhost":
			hostname = "localhost";
			PlayerPrefs.SetString("ServerAddress", server);
			CheckServerStatuses();

			break;
		case "Ixmetro RD Lan":
			serverStatusLogin.text = "Login server status: connected";
			hostname = "192.168.11.50";
			GameEngine.serverIp = "192.168.11.50";
			PlayerPrefs.SetString("ServerAddress", server );
			if(rememberMe>0)
				attemptAutologin = true;

			break;
		case "Public Test Realm":
			hostname = "203.0.113.10";
			PlayerPrefs.SetString("ServerAddress", server);
			GameEngine.serverIp = "203.0.113.10";
			break;
		case "Cloud":
			serverStatusLogin.text = "Login server status: connected";
			hostname = "203.0.113.20";
			PlayerPrefs.SetString("ServerAddress", server);
			GameEngine.serverIp = "203.0.113.20";
			
			if(rememberMe>0)
				attemptAutologin = true;
			break;
		case "Custom":
			serverPopupPanel.gameObject.SetActive(false);
			GameObject loginScriptObj = GameObject.Find("CustomInput");
			pn_component = loginScriptObj.GetComponent<UIPanel>();
			pn_component.alpha = 1.0f;
			break;
		default:
			hostname = serverPopup.selection;
			PlayerPrefs.SetString("ServerAddress", serverPopup.selection);
			break;
		}
		if(gameEngine != null)
			gameEngine.SetServerAddress(hostname);
	}

	/// <summary>
	/// Shows the error and holds it for 10 seconds against validation messages. loggedIn is cleared
	/// so Update stops showing post-login status.
	/// </summary>
	private void ServerError(string error)
	{		
		allowStatusTextChange = false;
		allowCountdown = 10.0f;				
		statusLabel.text = error;
		loggedIn = false;
	}
	
	private bool changeToOriginalColor = false;
	/// <summary>
	/// Shows the status labels only outside release builds. It clears serverIp so Update enters its
	/// waiting state, restarts the timeout and locks the status text. The previous resolver's
	/// handler is removed, so a late result from it is ignored, and a new resolver is timed and
	/// pointed at gameEngine.serverName.
	/// </summary>
	private void CheckServerStatuses(){
        if( gameEngine.IsReleaseBuild() ){
			serverStatusLogin.gameObject.SetActive(false);
			serverStatusGameServer.gameObject.SetActive(false);
		}else{
			serverStatusLogin.gameObject.SetActive(true);
			serverStatusGameServer.gameObject.SetActive(true);
		}

			try{
				GameEngine.serverIp = string.Empty;
				serverStatusCheckTimeRemaining = serverStatusCheckTime;
				allowStatusTextChange = false;
				serverStatusLogin.text = "Login server status: not connected";
				serverStatusGameServer.text = "Game server status: not supported";
				
				if(resolver != null)
				{
					resolver.dnsResolvedEvent -= DnsResolved;
					resolver = null;
				}
				resolver = new CommonUtils.DnsResolver();
				resolver.dnsResolvedEvent += DnsResolved;
				resolverTimer = System.DateTime.Now;
				resolver.ResolveIp(gameEngine.serverName);
			}catch(Exception){
				// Outside release builds, a failure zeroes the timeout so Update shows the error
				// state on the next frame.
				if( !gameEngine.IsReleaseBuild() ){
					serverStatusLogin.text = "Login server status: not connected";
					serverStatusGameServer.text = "Game server status: not supported";
					serverStatusCheckTimeRemaining = 0f;
				}
			}
	}
    private CommonUtils.DnsResolver resolver;
    private DateTime resolverTimer;
	private bool loginPressedBeforeResolverOk = false;
	/// <summary>
	/// Logs how long the lookup took. An empty address list leaves serverIp empty, so Update turns
	/// to the error state when the timeout ends. Otherwise the first address becomes serverIp, and
	/// the status lock and colour are released. Then remember me arms auto login, and if it is off,
	/// a login pressed during the wait is retried once.
	/// </summary>
	private void DnsResolved(CommonUtils.DnsResolver.ResolveState state){
		LogError("Time that async resolver took: " + DateTime.Now.Subtract(resolverTimer).TotalMilliseconds + "ms");
		foreach(IPAddress address in state.IPs.AddressList)
			LogError("DnsResolved: ip: "+address.ToString());
		if( state.IPs.AddressList.Length == 0 ){
			serverStatusLogin.text = "Login server status: not connected";
			serverStatusGameServer.text = "Game server status: not supported";
		}
		else{
			changeToOriginalColor = true;
			allowStatusTextChange = true;
			
			// Only the first address is used; for example, a list of two addresses still yields
			// just the first one.
			GameEngine.serverIp = state.IPs.AddressList[0].ToString();
			serverStatusLogin.text = "Login server status: connected";
			serverStatusGameServer.text = "Game server status: not supported";
			if(resolver != null){
				resolver.dnsResolvedEvent -= DnsResolved;
				resolver = null;
			}
		}
		LogError("RememberMe is "+rememberMe);
		if( rememberMe > 0 ){
			attemptAutologin = true;
		}
		else if(loginPressedBeforeResolverOk){
			loginPressedBeforeResolverOk = false;
			LoginRequested(0);
		}
	}
}
