/*
 * Drives the login screen. Awake swaps any object already tagged GameEngine for a fresh engine
 * made from gameEnginePrefab. Start then wires the buttons, loads saved credentials from
 * PlayerPrefs, picks a server and calls InitiateLogin, which tries a device-id login first. The
 * buttons route to LoginRequested and NewPlayer, which call the ServerConnector login methods,
 * store the returned code in loginCode and hand it to ConnectToGameServer; that method either
 * connects and continues in StartLoginPhase or reports through HandleErrorCodes. Update polls the
 * additive UI manager load, retries failed connections every 60 seconds, validates the form, runs
 * auto-login and releases the status-label lock that SetStatusLabelText, allowStatusTextChange and
 * allowCountdown maintain together.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using static CommonUtils;

public class NewLoginScript : GameBaseObject
{
	
	/// <summary>
	/// Screen modes that ChangeState switches between: Login and MobileLogin show the login panel,
	/// NewAccount shows the new-player panel, Mobile hides both main buttons, and UpdateRequired
	/// leaves only the refresh button.
	/// </summary>
	enum LoginState
	{
		Login,
		NewAccount,
		Mobile,
		MobileLogin,
		UpdateRequired
	};
	
    /// <summary>
    /// Set from the button id in LoginRequested, where id 1 means a new user, and copied to
    /// gameEngine.newUser.
    /// </summary>
    private bool newUser = false;

    public GameObject gameEnginePrefab = null;
    //EXTERNALS
    public UILabel statusLabel;
    public UILabel alphaVersionLabel;
    public ButtonInitScript loginButton; // = login/add new user
    public ButtonInitScript newUserButton; // = cancel from login/cancel from add new user/login with device id
    public UIPopupList serverPopup;
    public UIPanel serverPopupPanel;
    public GameObject customServerEnterButton;
    public UIInput custonServerName;

    public ButtonInitScript refreshButton; // = refresh in mobile update needed state

    public UILabel labelLoginEmail;
    public UILabel labelLoginPassword;
    public UILabel labelRememberMe;

    public UIInput userNameInput;
    public UIInput passwordInput;
    public UICheckbox rememberMeCheck;
    public UILabel labelLogin;

    public UILabel labelNewPlayer;
    public UILabel labelEmailNew;
    public UILabel labelPasswordNew;
    public UILabel labelPasswordNew2;

    public UIInput email;
    public UIInput pwd1;
    public UIInput pwd2;

    public UILabel serverStatusLogin;
    public UILabel serverStatusGameServer;
    public UIPanel loginPanel;
    public UIPanel newPlayerPanel;
    public UIPanel mobilePanel;

    public ButtonInitScript playButton;
    
    private GameEngine gameEngine;
    private ServerConnector server=null;
    
    // Colors
    private Color okFontColor;
    
    //Login stuff
    private bool loggedIn=false;
    private string statusText=string.Empty;
    /// <summary>
    /// While false, SetStatusLabelText ignores non-fatal messages; Update counts allowCountdown
    /// down and sets this back to true when it reaches zero.
    /// </summary>
    private bool allowStatusTextChange=true;
    /// <summary>
    /// Seconds left before the status label unlocks; SetStatusLabelText resets it to 10 and
    /// ForgotPswdPressed sets it to serverStatusCheckTime.
    /// </summary>
    private float allowCountdown=5.0f;
    /// <summary>
    /// Copy of the "rm" preference; greater than zero means remember me is on, and server selection
    /// or DNS resolution then sets attemptAutologin.
    /// </summary>
    private int rememberMe=0;
    /// <summary>
    /// Result of the latest login-server call, starting at LOGIN_REQUIRED; it steers
    /// ConnectToGameServer, HandleErrorCodes, the retry timer and the progress slider in Update.
    /// </summary>
    private ServerConnector.LoginServerCode loginCode=ServerConnector.LoginServerCode.LOGIN_REQUIRED;
    /// <summary>
    /// Password sent on login; LoginRequested replaces it with the field text unless the field is
    /// empty or holds exactly passwordFiller.
    /// </summary>
    private string passwrd=string.Empty;
    /// <summary>
    /// Placeholder text; a password field holding exactly this string is treated as unchanged, so
    /// passwrd is kept.
    /// </summary>
    private string passwordFiller="******";
    /// <summary>
    /// Refresh cookie read from the "fstkey" preference during auto-login.
    /// </summary>
    private string fastLoginKey=string.Empty;
    /// <summary>
    /// Set by server selection, DNS resolution or the retry timer; Update consumes it once the UI
    /// manager is loaded and the engine is not mobile only.
    /// </summary>
    private bool attemptAutologin=false;
    
    public UISlider progressSlider;    
    
    // Servers
    public float			serverStatusCheckTime = 30.0f;
    /// <summary>
    /// Counts down only while GameEngine.serverIp is empty; below zero the status label takes the
    /// error colour. CheckServerStatuses resets it to serverStatusCheckTime.
    /// </summary>
    private float			serverStatusCheckTimeRemaining = 30.0f;
    /// <summary>
    /// One-second tick that Update uses while no server IP is known, to post the no-login-server
    /// message.
    /// </summary>
    private float			secondRemaining=1.0f;
    
    //dns resolver
    private DateTime 		resolverTimer = DateTime.Now;
    /// <summary>
    /// Current DNS lookup; CheckServerStatuses replaces it and DnsResolved detaches it after a
    /// non-empty answer.
    /// </summary>
    private DnsResolver 	resolver = null;
    
    /// <summary>
    /// Set by DnsResolved; Update restores the status label colour once a server IP exists and then
    /// clears the flag.
    /// </summary>
    private bool			changeToOriginalColor=false;
    
    /// <summary>
    /// Remembers a login press made while GameEngine.serverIp was still empty, so DnsResolved can
    /// replay LoginRequested(0) when remember me is off.
    /// </summary>
    private bool			loginPressedBeforeResolverOk=false;
	
	/// <summary>
	/// Seconds until Update retries after CANNOT_CONNECT or NO_RESPONSE; reset to 60 after each
	/// retry.
	/// </summary>
	private float 			noConnectionRetryTimer=60;
	
	// To show always
	public LoginScreenContext contextMenu = null;
	
	/// <summary>
	/// Load operation taken from gameEngine.levelLoader; Update shows its progress until it is
	/// done, then sets uiManagerLoaded, which gates the login calls.
	/// </summary>
	private  AsyncOperation uiManagerLoader = null;
	private bool        uiManagerLoaded = false;
    
    public GameObject emailVerificationNote = null;
    public ClientReleaseMismatch mismatchDialog = null;

    // The login server a release build uses; the scene can point it at another address.
    public string cloudServerAddress = "203.0.113.20";
    
    /// <summary>
    /// Current screen mode; only ChangeState writes it.
    /// </summary>
    private LoginState state;
    
	/**
	 * Changes the visible state and button availability to match the requested state
	 */
	private void ChangeState(LoginState newState)
	{
		// Each case sets the button captions and visibility; NewAccount and MobileLogin leave the
		// active state of the login and new-user buttons as it was.
		switch(newState)
		{
			case LoginState.Login:
				loginButton.buttonLabel.text = Language.Get("%%TITLE_LOGIN");
				newUserButton.buttonLabel.text = Language.Get("%%TITLE_NEW_PLAYER");
				playButton.gameObject.SetActive(false);
				loginButton.gameObject.SetActive(true);
				newUserButton.gameObject.SetActive(true);
				break;
				
			case LoginState.NewAccount:
				loginButton.buttonLabel.text = Language.Get("%%BTN_CREATE");
				newUserButton.buttonLabel.text = Language.Get("%%BTN_CANCEL");
				playButton.gameObject.SetActive(false);
				break;
				
			case LoginState.Mobile:
				loginButton.buttonLabel.text = string.Empty;
				newUserButton.buttonLabel.text = string.Empty;
				playButton.gameObject.SetActive(false);
				loginButton.gameObject.SetActive(false);
				newUserButton.gameObject.SetActive(false);
				break;
				
			case LoginState.MobileLogin:
				loginButton.buttonLabel.text = Language.Get("%%TITLE_LOGIN");
				newUserButton.buttonLabel.text = Language.Get("%%BTN_CANCEL");
				playButton.gameObject.SetActive(false);
				break;
					
			case LoginState.UpdateRequired:
				loginButton.gameObject.SetActive(false);
				newUserButton.gameObject.SetActive(false);
				playButton.gameObject.SetActive(false);
				// The refresh button appears only for non-alpha builds; it opens the store link
				// from the Links table.
				refreshButton.gameObject.SetActive(!gameEngine.IsAlphaRelease());
				progressSlider.gameObject.SetActive(false);
				break;
				
			default:
				LogError("Unknown login state");
				break;
				
		}
		
		// The panel and button settings below run for every state, including an unknown one after
		// the error log.
		state = newState;
		// The login button is enabled in every state except Mobile.
		loginButton.GetComponent<UIButton>().isEnabled = state != LoginState.Mobile;

		newPlayerPanel.gameObject.SetActive(state == LoginState.NewAccount);
		loginPanel.gameObject.SetActive(state == LoginState.Login || state == LoginState.MobileLogin);
		mobilePanel.gameObject.SetActive(false);
	}
	
	/**
	 * Updates the UI label, prevents overlapping messages for a while (usually needed 
	 * because we use async calls in the login process)
	 */
	private void SetStatusLabelText(string text, bool isFatalError=false)
	{
		LogError("NewLoginScript::SetStatusLabelText - text: " + text + ", allow: " + allowStatusTextChange);
		// A fatal message bypasses the lock, and any accepted message locks the label for 10
		// seconds. Example: a normal message at t=0 blocks further normal messages until Update
		// has counted allowCountdown from 10 to 0, but a fatal one at t=3 replaces it and restarts
		// the 10 seconds.
		if (allowStatusTextChange || isFatalError)
		{
			allowCountdown = 10.0f;
			allowStatusTextChange = false;
			statusLabel.text = text;	
		}		
	}
    
    void Start()
    {
		// The engine is looked up here rather than in Awake; the subscriptions below are removed
		// again in OnDestroy.
		if(gameEngine == null)
			gameEngine = GameEngine.Instance();
		
		server = gameEngine.GetComponent<ServerConnector>();		
        server.clientServerMismatchEvent += HandleclientServerMismatchEvent;
		gameEngine.softNotificationRequestedEvent += HandlesoftNotificationRequestedEvent;
		
		
		// If the UI manager is not loaded yet, start the additive load; Update tracks it and sets
		// uiManagerLoaded when it finishes.
		if(gameEngine.uiManager == null)
		{
			uiManagerLoaded = false;
			gameEngine.LoadUIManagerAdditive();
		}
		else
		{
			uiManagerLoaded = true;
		}
		
		statusText = statusLabel.text;
		
		
 		labelLoginEmail.text = Language.Get("%%TITLE_EMAIL_ADDR");
		labelLoginPassword.text = Language.Get("%%TITLE_PASSWORD");
		labelRememberMe.text = Language.Get("%%TITLE_REMEMBER_ME");
		labelNewPlayer.text = Language.Get("%%TITLE_NEW_PLAYER");
		labelEmailNew.text = Language.Get("%%TITLE_EMAIL_ADDR");
		labelPasswordNew.text = Language.Get("%%TITLE_PASSWORD");
		labelPasswordNew2.text = Language.Get("%%TITLE_PASSWORD_AGAIN");
		labelLogin.text = Language.Get("%%TITLE_LOGIN");

		
		alphaVersionLabel.text = gameEngine.versionNumber;
		
		// The label's initial colour is kept so LoginRequested can reset it after an error colour.
		okFontColor = statusLabel.color;
		
		// PlayerPrefs.GetInt returns 0 for a key that was never saved, so without a stored flag
		// remember me starts off.
		rememberMe = PlayerPrefs.GetInt("rm");
		
		// Selecting any password field clears it through OnPasswordInputSelect.
		UIEventListener.Get (passwordInput.gameObject).onSelect += OnPasswordInputSelect;
		UIEventListener.Get (pwd1.gameObject).onSelect += OnPasswordInputSelect;
		UIEventListener.Get (pwd2.gameObject).onSelect += OnPasswordInputSelect;
        
		if(rememberMe>0)
		{
			rememberMeCheck.isChecked = true;
			userNameInput.text = PlayerPrefs.GetString("usr");
			passwrd = PlayerPrefs.GetString("pwd");
			// Release builds discard any stored password.
			if (gameEngine.IsReleaseBuild()) {
				passwrd = string.Empty;
			}
			gameEngine.emailAddr = userNameInput.text;
			if(passwrd!=string.Empty)
				passwordInput.text = passwordFiller;
		}
		// This assignment runs whether or not remember me is on, so the field ends up holding
		// passwrd.
		passwordInput.text = passwrd; 

        serverPopupPanel.enabled = true;
		
		loginButton.buttonClickedEvent += LoginRequested;
		newUserButton.buttonClickedEvent += NewPlayer;
		newUserButton.GetComponent<UIButton>().isEnabled = true;
		loginButton.GetComponent<UIButton>().isEnabled = true;
		
		progressSlider.sliderValue=0;
		progressSlider.gameObject.SetActive(false);
		progressSlider.enabled = false;
		
		serverPopup.onSelectionChange += ServerSelectionChanged;
		string serverstr = PlayerPrefs.GetString("ServerAddress");
		bool contains = false;
		// Adds the last-used server string to the popup if it is missing, so the selection below
		// can point at it.
		foreach(string entry in serverPopup.items)
		{
			if (entry == serverstr)
				contains = true;
		}
		if (!contains)
			serverPopup.items.Add(serverstr);
		
		serverPopup.selection = serverstr;
		
		gameEngine.errorOccured += ServerError;
		
		// Release builds always use the Cloud entry and hide the server picker; other builds reuse
		// the saved selection.
		if(gameEngine.IsReleaseBuild()) {
            LogError("GameEngine:: Is relase build!");
			ServerSelectionChanged("Cloud");
			serverPopup.gameObject.SetActive(false);
			serverPopupPanel.gameObject.SetActive(false);
		}
		else
			ServerSelectionChanged(serverstr);

		// The label is cleared before InitiateLogin, so any error it reports is the first message
		// shown.
		statusLabel.text = string.Empty;
		InitiateLogin();
		
		//refresh button
		refreshButton.buttonClickedEvent += HandleRefreshButtonbuttonClickedEvent;
		refreshButton.buttonLabel.text = Language.Get("%%BTN_REFRESH");
		// The refresh button stays hidden until ChangeState(UpdateRequired) shows it.
		refreshButton.gameObject.SetActive(false);
	}
	
    /// <summary>
    /// Shows the mismatch dialog, with the link chosen by whether an alpha client reached a beta
    /// server.
    /// </summary>
    void HandleclientServerMismatchEvent (bool alphaClientInBetaServer)
    {
        LogError("NewLoginScript::HandleclientServerMismatchEvent - alphaClientInBetaServer: " + alphaClientInBetaServer);
        if (alphaClientInBetaServer) {
            mismatchDialog.ShowDialog(Language.Get("%%OPEN_BETA_WEB", "Links"), Language.Get("%%DESCR_ERROR_CLIENT_MISMATCH"));
        } else {
            mismatchDialog.ShowDialog(Language.Get("%%CLOSED_BETA_WEB", "Links"), Language.Get("%%DESCR_ERROR_CLIENT_MISMATCH"));
        }    
    }

	/// <summary>
	/// Engine notifications are shown as fatal so they override the status lock.
	/// </summary>
	void HandlesoftNotificationRequestedEvent (string message)
	{
		LogError("NewLoginScript::HandlesoftNotificationRequestedEvent - message: " + message);
		SetStatusLabelText(message, true);
	}
	
	/// <summary>
	/// Resets loginCode, connects the server component and, on non-alpha builds, asks the device
	/// for an account. With both a device id and an account id it tries a device-id login, and the
	/// resulting code picks the Login screen, the mobile path or an error message. Example: with no
	/// device id, loginCode stays at LOGIN_REQUIRED and the Login state is shown.
	/// </summary>
	private void InitiateLogin ()
	{
		LogError("NewLoginScript::InitiateLogin");
		loginCode = ServerConnector.LoginServerCode.LOGIN_REQUIRED;
		server.loginServerIP = GameEngine.serverIp;
		gameEngine.ConnectServerComponent();
		
        // Cleared first, so a failed or skipped account lookup leaves both empty and the device
        // login is skipped.
        gameEngine.deviceId = string.Empty;
        gameEngine.mobileLoginId = string.Empty;
        if (!gameEngine.IsAlphaRelease()) {
           GetAndroidAccount();
        }
        
		if (gameEngine.deviceId != string.Empty && gameEngine.mobileLoginId != string.Empty) {
			gameEngine.SetMobileOnly (true);
			ChangeState(LoginState.Mobile);
			loginCode = server.LoginServerLoginWithDeviceId(gameEngine.mobileLoginId, gameEngine.deviceId, 1);
			gameEngine.emailAddr = server.loginServerResp.email;
		} 
		if (loginCode == ServerConnector.LoginServerCode.LOGIN_REQUIRED) {
			ChangeState(LoginState.Login);
			gameEngine.SetMobileOnly(false);
		} else if (loginCode == ServerConnector.LoginServerCode.OK) {
			ChangeState(LoginState.Mobile);
			gameEngine.SetMobileOnly(true);
			// If the UI manager is still loading, Update makes this connect call once loading
			// ends, because state is Mobile and loginCode is OK.
			if(uiManagerLoaded)
				ConnectToGameServer(string.Empty, string.Empty);
			attemptAutologin = false;
			// rememberMe is cleared so DnsResolved and server selection do not set
			// attemptAutologin after a device login.
			rememberMe = 0;
		} else {
			LogError ("LoginWithDevice returned code: " + loginCode);
			HandleErrorCodes ();
		}
	}
	
	/// <summary>
	/// Continues only when loginCode is OK: it fetches a game server from the connector, records
	/// its name and id on the engine, connects, and calls StartLoginPhase to save or clear
	/// credentials. loggedIn mirrors whether loginCode is OK; any other code goes to
	/// HandleErrorCodes.
	/// </summary>
	private void ConnectToGameServer(string userName, string pwd)
	{
		
		loggedIn = (loginCode==ServerConnector.LoginServerCode.OK);
		if (loginCode==ServerConnector.LoginServerCode.OK) {
			ServerConnector.GameServerInfo gameServer = server.GetGameServer();
			// A null game server leaves loggedIn true but shows the no-game-servers message.
			if (gameServer != null) {
				SetStatusLabelText(Language.Get("%%STR_CONNECTING_TO_SERVER"), true);
				
				gameEngine.currentServerName = gameServer.name;
				gameEngine.currentServerCode = gameServer.serverId;
				server.GameServerConnect(gameServer.IpAddress, gameServer.port, string.Empty);
				
				gameEngine.Audio().LoginSound();
				StartLoginPhase(userName, pwd);			
			} else {
				Debug.LogError ("Error: Game servers not found!");	
				SetStatusLabelText(Language.Get("%%SERVER_CONNECTION_NO_GAME_SERVERS"), true);
			}
		} else {
			LogError ("Login returned status: " + loginCode);
			HandleErrorCodes();
		}
	}
	
	/// <summary>
	/// Maps loginCode to a localized message, always sent as fatal so it replaces any locked text;
	/// most branches also show contextMenu. The raw code is appended only for codes not listed
	/// here.
	/// </summary>
	private void HandleErrorCodes()
	{
		LogError("NewLoginScript::HandleErrorCodes");
		if (loginCode==ServerConnector.LoginServerCode.INVALID_EMAIL) {
			SetStatusLabelText(Language.Get("%%LOGIN_WRONG_USERNAME"), true);
		} 
		else if (loginCode==ServerConnector.LoginServerCode.USERNAME_NOT_FREE) {
			SetStatusLabelText(Language.Get("%%LOGIN_USERNAME_TAKEN"), true);
		}
		else if (loginCode==ServerConnector.LoginServerCode.DEVICE_ID_NOT_FREE) {
			SetStatusLabelText(Language.Get("%%LOGIN_PLAYER_NAME_TAKEN"), true);
		}
		else if (loginCode==ServerConnector.LoginServerCode.NO_RESPONSE || loginCode==ServerConnector.LoginServerCode.CANNOT_CONNECT) {
			SetStatusLabelText(Language.Get("%%SERVER_CONNECTION_NO_LOGIN_SERVER"), true);
			contextMenu.gameObject.SetActive(true);
		}
		else if (loginCode==ServerConnector.LoginServerCode.USERNAME_PASSWORD_MISMATCH) {
			contextMenu.gameObject.SetActive(true);
			SetStatusLabelText(Language.Get("%%LOGIN_WRONG_PASSWORD"), true);
		}
		else if (loginCode==ServerConnector.LoginServerCode.EXCEPTION) {
			contextMenu.gameObject.SetActive(true);
			SetStatusLabelText(Language.Get("%%DESCR_LOGIN_UNKNOWN_EXCEPTION_OTHER"), true);
		}
		else if (loginCode==ServerConnector.LoginServerCode.COOKIE_NOT_ACCEPTED) {
			SetStatusLabelText(Language.Get("%%LOGIN_COOKIE_NOT_ACCEPTED"), true);
		}	
		else if (loginCode==ServerConnector.LoginServerCode.EMAIL_NOT_VERIFIED) {
            SetStatusLabelText(Language.Get("%%ERROR_EMAIL_NOT_VEFIFIED"), true);            
            contextMenu.gameObject.SetActive(true);
		}
		else {
			contextMenu.gameObject.SetActive(true);
			SetStatusLabelText(Language.Get("%%LOGIN_ERROR") + ": " + loginCode, true);
		}
		
		// Any non-empty message gets the error colour; Update's countdown restores the original
		// colour after 10 seconds.
		if (statusLabel.text != string.Empty)
		{
        	statusLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);			
		}
	}
	
	/// <summary>
	/// Takes a button id it ignores and connects with empty credentials; the outcome depends on the
	/// current loginCode.
	/// </summary>
	private void JustPlay(int ignore)
	{
		Log ("JustPlay!");
		ConnectToGameServer(string.Empty, string.Empty);
	}

	
	/**
	 * Button "Go to Google Play" clicked/pressed
	 */
	void HandleRefreshButtonbuttonClickedEvent (int id)
	{
		// Opens the store link from the Links table; the button is shown only in the
		// UpdateRequired state.
		Application.OpenURL((string)Language.Get("%%LINK_GOOGLE_PLAY", "Links"));
	}


	
	/// <summary>
	/// On selection the field is cleared, so a saved or filler password is never edited in place.
	/// </summary>
	void OnPasswordInputSelect(GameObject go, bool state)
	{
		if (state)
		{
			UIInput inp = go.GetComponent <UIInput>();
			if (inp != null)
			{
				inp.selected = true;
				inp.text = string.Empty;
			}
		}
	}
	
	
	/// <summary>
	/// Detaches the handlers Start registered on the engine, the connector, the refresh button and
	/// the password fields.
	/// </summary>
	private void OnDestroy() 
	{
		if (gameEngine != null)
		{
			gameEngine.softNotificationRequestedEvent -= HandlesoftNotificationRequestedEvent;
			gameEngine.errorOccured -= ServerError;
		}
		if (server != null) {
            server.clientServerMismatchEvent -= HandleclientServerMismatchEvent;
		}
		refreshButton.buttonClickedEvent -= HandleRefreshButtonbuttonClickedEvent;

		UIEventListener.Get (passwordInput.gameObject).onSelect -= OnPasswordInputSelect;
		UIEventListener.Get (pwd1.gameObject).onSelect -= OnPasswordInputSelect;
		UIEventListener.Get (pwd2.gameObject).onSelect -= OnPasswordInputSelect;
	}
	
	// if still alive, destroy
	new void Awake()
	{
		string gameServerTag = "GameEngine";
        GameObject gEnginePrefab = GameObject.FindGameObjectWithTag(gameServerTag);
        if (gEnginePrefab!=null)
        {
            GameEngine gEngine = gEnginePrefab.GetComponent<GameEngine>();
            if(gEngine.serverConnectionStatus!=string.Empty)
            {
                ServerError(gEngine.serverConnectionStatus);
            }
			// The tag is cleared first so FindGameObjectWithTag no longer returns the old object
			// while its Destroy waits for the end of the frame.
			gEnginePrefab.tag = string.Empty;
        	Destroy(gEngine.uiManager.gameObject);
            Destroy(gEnginePrefab);
        }
        GC.Collect();
        
        // Instantiate the next started engine
        GameObject oGameEngine = (GameObject)GameObject.Instantiate(gameEnginePrefab);
        // Parenting to null keeps the new engine at the scene root.
        oGameEngine.transform.parent = null;
        
        rememberMe = PlayerPrefs.GetInt("rm");
        
        if(rememberMe>0)
        {
            rememberMeCheck.isChecked = true;
        }
	}
	
	/**
	 * Password reset
	 */
	private void ForgotPswdPressed(int btn)
	{
		gameEngine.emailAddr=userNameInput.text;

		SetStatusLabelText(Language.Get("%%STR_REQUESTING_PWD"));

		allowStatusTextChange = false;
		allowCountdown = serverStatusCheckTime;
		if(GameEngine.serverIp!=string.Empty)
		{
			loggedIn = gameEngine.RequestLostPassword(GameEngine.serverIp);
			allowStatusTextChange = true;
		}
	}
	
	/// <summary>
	/// The new-user button toggles: from Login or Mobile it opens the new-account form; from any
	/// other state it returns to Mobile when a device id exists, otherwise to Login.
	/// </summary>
	private void NewPlayer(int buttonId)
	{
		if (state == LoginState.Login || state == LoginState.Mobile)
		{
			ChangeState(LoginState.NewAccount);
		}
		else if (gameEngine.deviceId != string.Empty)
		{
			ChangeState(LoginState.Mobile);
		}
		else
		{
			ChangeState(LoginState.Login);
		}
	}
	
	/// <summary>
	/// Does nothing until the UI manager exists. In Mobile state it only switches to MobileLogin.
	/// Otherwise it needs a resolved server IP, then either creates an account (NewAccount) or logs
	/// in with the form data, storing the result in loginCode and passing it to
	/// ConnectToGameServer.
	/// </summary>
	public void LoginRequested(int buttonId)
    {
		LogError("NewLoginScript::LoginRequested");
		if (gameEngine == null || gameEngine.uiManager == null)
		{
			LogError("NewLoginScript::LoginRequested - UI manager not yet loaded...");
			return;
		}

		if (state == LoginState.Mobile)
		{
			ChangeState(LoginState.MobileLogin);
			loggedIn = false;
			statusLabel.color = okFontColor;
			allowStatusTextChange = false;
			// CancelInvoke stops any pending scheduled calls to CheckServerStatuses.
			CancelInvoke("CheckServerStatuses");
		}
		else 
		{
			loggedIn = false;
			statusLabel.color = okFontColor;
			allowStatusTextChange = false;
			CancelInvoke("CheckServerStatuses");
			// Without a resolved IP the press is remembered, and DnsResolved replays it.
			if (GameEngine.serverIp == string.Empty)
			{
				LogError("Server ip empty, login pressed");
				loginPressedBeforeResolverOk = true;
				return;
			}
			
			if(loggedIn && server.loginStatus == (int)ServerConnector.LoginServerCode.DEVICE_ID_NOT_FREE)
			{
				LogError("LoginScript - LoginRequested: login requested but player name was not free");
			}
			else if (state == LoginState.NewAccount)					// New user
			{
				gameEngine.emailAddr = email.text;
				gameEngine.password = pwd1.text;
				gameEngine.newUser = true;

				SetStatusLabelText(Language.Get("%%STR_CONNECTING_TO_SERVER"));
				
				// With a device id, the new account is added for that device and the code goes
				// straight to ConnectToGameServer.
				if(gameEngine.deviceId != string.Empty)
				{
					loginCode = server.LoginServerDeviceAccountAdd(gameEngine.deviceId, 1, gameEngine.emailAddr, gameEngine.password, 0);	// OS type 0 = default
					ConnectToGameServer(gameEngine.emailAddr, gameEngine.password);
					
					// A failed attempt keeps its error message locked for 10 seconds.
					if(!loggedIn)
					{
					allowCountdown = 10.0f;
					allowStatusTextChange = false;
					}
				}
				else
				{
					loginCode = server.LoginServerAccountAdd(gameEngine.emailAddr, gameEngine.password);
					// An unverified email opens the verification note and switches to Login with
					// the new credentials filled in, instead of reporting an error.
					if (loginCode == ServerConnector.LoginServerCode.EMAIL_NOT_VERIFIED) {
						emailVerificationNote.GetComponent<EmailVerificationNote>().ShowDialog(gameEngine.emailAddr);
                        ChangeState(LoginState.Login);
                        // An enabled UIInputExtender sets the text itself; otherwise the UIInput
                        // text is set directly.
                        if(userNameInput.GetComponent<UIInputExtender>()!=null && userNameInput.GetComponent<UIInputExtender>().enabled)
                        {
                            userNameInput.GetComponent<UIInputExtender>().SetText(gameEngine.emailAddr, false);                            
                        }
                        else
                        {
    						userNameInput.text = gameEngine.emailAddr;
                        }
						passwordInput.text = gameEngine.password;
					} else if (loginCode == ServerConnector.LoginServerCode.OK) {
						ConnectToGameServer(gameEngine.emailAddr, gameEngine.password);
					} else {
						HandleErrorCodes();
					}
				}
				LogError("NewLoginScript::LoginRequested - loginCode: " + loginCode);
			}
			else if (state == LoginState.Login || state == LoginState.MobileLogin)				// Check from user's data
			{
				gameEngine.newUser = false;
				allowCountdown = 10.0f;
				allowStatusTextChange = false;
				
				// Button id 1 marks a new user; LoginRequested(0) from submit, retry or DNS replay
				// always logs in an existing user.
				newUser = (buttonId==1);
				Log("LoginRequested, new user " + newUser);
				if(!loggedIn)
				{
					// passwrd is kept if the field is empty or still shows passwordFiller;
					// otherwise the typed text replaces it.
					if(passwordInput.text != passwordFiller && passwordInput.text != string.Empty)
						passwrd = passwordInput.text;
					
					gameEngine.emailAddr = userNameInput.text;
					gameEngine.password = passwrd;
					gameEngine.newUser = newUser;
					SetStatusLabelText(Language.Get("%%STR_CONNECTING_TO_SERVER"));
					
					loginCode = server.LoginServerLoginWithAccount(gameEngine.emailAddr, gameEngine.password);
				
					ConnectToGameServer(gameEngine.emailAddr, gameEngine.password);
					
					if(!loggedIn)
					{
					allowCountdown = 10.0f;
					allowStatusTextChange = false;
					}
				}
			}
		}
    }
	

	/**
	 * Server login done, stores data and continues loading the game
	 */
	private void StartLoginPhase(string user, string pwd)
	{
		progressSlider.gameObject.SetActive(true);
		if (state != LoginState.NewAccount) {
			newUserButton.GetComponent<UIButton>().isEnabled = false;
		}
		progressSlider.enabled = true;
		loginButton.GetComponent<UIButton>().isEnabled = false;

		
		if(rememberMeCheck.isChecked && !gameEngine.IsMobileOnly())
		{
			server.keepLoggedIn = true;
			PlayerPrefs.SetString("usr",user);
			if(!gameEngine.IsReleaseBuild()) {
				PlayerPrefs.SetString("pwd",pwd);
			} else {
				PlayerPrefs.SetString("pwd",string.Empty);
			}
			PlayerPrefs.SetInt("rm", 1);
			PlayerPrefs.SetString("fstkey", server.loginServerRefreshCookie);
			PlayerPrefs.SetString("sid", server.loginServerSessionID);
		}
		else
		{
			 PlayerPrefs.SetString("usr", string.Empty);
			 PlayerPrefs.SetString("pwd", string.Empty);
			 PlayerPrefs.SetInt("rm", 0);
			 PlayerPrefs.SetString("fstkey", string.Empty);
			 PlayerPrefs.SetString("sid", string.Empty);
		}
	}
	
	/// <summary>
	/// Each frame, in order: follow the UI manager load, react to a required update, retry failed
	/// connections, wait for a server IP (returning early while none exists), drive the progress
	/// slider, release the status lock, validate the active form, run auto-login, and turn an
	/// engine connection error into CANNOT_CONNECT.
	/// </summary>
	void Update()
	{
        if( gameEngine == null)
        {
            return;
        }
        
		// There are two loading paths: with no level loader and no UI manager, level 1 is added
		// once it is fully streamed; otherwise the loader's progress is shown until it is done.
		if (!uiManagerLoaded)
		{
			uiManagerLoader = gameEngine.levelLoader;
            if( uiManagerLoader == null && gameEngine.uiManager == null )
            {
                progressSlider.enabled = true;
				progressSlider.sliderValue =  Application.GetStreamProgressForLevel(1);
				LogError("NewLoginScript::Update - uiManagerLoader == null, pr: " + Application.GetStreamProgressForLevel(1));
				// GetStreamProgressForLevel returns 1.0 once the level is fully available, so the
				// additive load starts only then.
				if ( Application.GetStreamProgressForLevel(1) == 1.0f) {
					LogError("NewLoginScript::Update - uiManagerLoader == null, uimanager loading should be ok");
					Application.LoadLevelAdditive(1);
				}
            }
            else
            {
    			// INIT: Loading ui manager (cannot load with DontDestroyOnLoad)
    			if (uiManagerLoader != null && !uiManagerLoader.isDone && gameEngine.uiManager == null)
    			{
    				progressSlider.enabled = true;
    				progressSlider.sliderValue = uiManagerLoader.progress;
					bool uim = false;
					if (gameEngine.uiManager != null) {
						uim = true;
					}
					if (statusLabel.text == string.Empty) {
						SetStatusLabelText(Language.Get("%%DESCR_LOADING_ASSETS"));
					}
					LogError("NewLoginScript::Update uiManagerLoader progress: " + uiManagerLoader.progress + ", UIMR: " + gameEngine.uiManagerRequested + ", UIMR: " + uim + ", prgSPFL:" + Application.GetStreamProgressForLevel(1));
    			}
    			else 
    			{
    				LogError("NewLoginScript::Update - uiManagerLoader.isDone");
    				progressSlider.enabled = false;
    				// The loading message is cleared only while the code is OK or LOGIN_REQUIRED,
    				// so error messages stay.
    				if( loginCode == ServerConnector.LoginServerCode.OK || loginCode == ServerConnector.LoginServerCode.LOGIN_REQUIRED)
    				{
    					LogError("NewLoginScript::Update - set status text to none 1");
    					if(statusLabel.text == Language.Get("%%DESCR_LOADING_ASSETS") ) {
						SetStatusLabelText(string.Empty, true);
	    				allowStatusTextChange = true;
    					}
    				}
    				// Login calls are allowed from here on, and a device login that succeeded
    				// during loading is completed now.
    				uiManagerLoaded = true;  // Lets launch the login process
    				gameEngine.levelLoader = null;
    		
                    if ( state == LoginState.Mobile && loginCode == ServerConnector.LoginServerCode.OK )
                    {
                        ConnectToGameServer(string.Empty,string.Empty);
                    }
    			}
            }
		}
		
		// needaNewVersion is checked every frame, so while it stays set the UpdateRequired state
		// is reapplied each frame.
		if (gameEngine.needaNewVersion)
		{
			SetStatusLabelText(gameEngine.serverConnectionStatus);
			ChangeState(LoginState.UpdateRequired);
		}
		
		// Retries only after connection failures. Example: after CANNOT_CONNECT, 60 seconds of
		// frames bring the timer to zero. Mobile builds then rerun InitiateLogin, remember me sets
		// attemptAutologin, saved engine credentials refill the form and call LoginRequested(0),
		// and otherwise InitiateLogin runs.
		if ( loginCode == ServerConnector.LoginServerCode.CANNOT_CONNECT || loginCode == ServerConnector.LoginServerCode.NO_RESPONSE)
		{
				noConnectionRetryTimer = noConnectionRetryTimer - Time.deltaTime;
				if (noConnectionRetryTimer  <= 0) {   
					
					LogError("NewLoginScript::Update - retry connection");
					noConnectionRetryTimer = 60.0f; //reset retry timer to 1 min ok cycle
					// Mobile can be just begin tried again as data is already checked
					if(gameEngine.IsMobileBuild()) {
						LogError("NewLoginScript::Update - mobile only");
						InitiateLogin();
					} else if (rememberMeCheck.isChecked) {
						attemptAutologin = true;
					} else if ( (gameEngine.emailAddr != string.Empty && gameEngine.password != string.Empty) ) {
						passwordInput.text = gameEngine.password;
                        if(userNameInput.GetComponent<UIInputExtender>()!=null && userNameInput.GetComponent<UIInputExtender>().enabled)
                        {
                            userNameInput.GetComponent<UIInputExtender>().SetText(gameEngine.emailAddr, false);
                            
                        }
                        else
                        {
                            userNameInput.text = gameEngine.emailAddr;
                        }   
						LoginRequested(0); // try again with saved data
					} else {
						InitiateLogin();
					}
				}
		}
		
		if( GameEngine.serverIp != string.Empty && changeToOriginalColor )
		{
			changeToOriginalColor = false;
			statusLabel.GetComponent<UIFontStyle>().ChangeToOriginalColor();
		}
		
		// While no server IP is resolved the rest of Update is skipped. Once
		// serverStatusCheckTimeRemaining runs out the label takes the error colour, and on each
		// one-second tick with an empty label the no-login-server message is posted.
		if(GameEngine.serverIp==string.Empty)
		{
			serverStatusCheckTimeRemaining -= Time.deltaTime;
			
			secondRemaining -= Time.deltaTime;
			if(serverStatusCheckTimeRemaining<0)
			{
				statusLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
				if(secondRemaining <= 0 && statusLabel.text != string.Empty)
				{
					secondRemaining = 1.0f;
				}
				else if(secondRemaining <= 0)
				{
					SetStatusLabelText(Language.Get("%%SERVER_CONNECTION_NO_LOGIN_SERVER"));
					secondRemaining = 1.0f;
				}
			}
			else
			{
				statusLabel.GetComponent<UIFontStyle>().ChangeToOriginalColor();
				if(secondRemaining <= 0 && statusLabel.text != string.Empty)
				{
					secondRemaining = 1.0f;
				}
				else if(secondRemaining <= 0)
				{
					secondRemaining = 1.0f;
				}
			}
			return;
		}
		
		// Login progress, slider follows progress of game engine loading
		if (progressSlider.enabled && loginCode == ServerConnector.LoginServerCode.OK && uiManagerLoaded)
		{
			// The engine's level loader progress is used when it exists; until then the stream
			// progress of level 3 is shown.
			if ( gameEngine.levelLoader != null ) {
				// Use the actual level loader instead of the stream progress from init()
				progressSlider.sliderValue = gameEngine.levelLoader.progress;
			} else { // Before performing any changes to the prefabs, update the progress indicator
				progressSlider.sliderValue = Application.GetStreamProgressForLevel(3);
			}
		}

		if (loginCode != ServerConnector.LoginServerCode.OK)
		{
			progressSlider.enabled = false;
			progressSlider.gameObject.SetActive(false);
		}
		
		// Example: SetStatusLabelText sets allowCountdown to 10; at 60 frames per second about 600
		// frames later it reaches zero, and the label unlocks and returns to its original colour.
		if (!allowStatusTextChange)
		{
			allowCountdown = allowCountdown - Time.deltaTime;
			if(allowCountdown<=0)
			{
				allowStatusTextChange = true;
				statusLabel.GetComponent<UIFontStyle>().ChangeToOriginalColor();
			}
		}
		
		if (state == LoginState.NewAccount)
		{
			// New player selected
			if( pwd1.text != string.Empty && pwd1.text.Length>5 && pwd1.text == pwd2.text && email.text.Length > 5 && email.text.IndexOf("@") >= 0)
			{
				loginButton.GetComponent<UIButton>().isEnabled = true;
				if(statusLabel.text == Language.Get("%%LOGIN_PWDS_DONT_MATCH") || statusLabel.text == Language.Get("%%LOGIN_INVALID_EMAIL"))
				{
					SetStatusLabelText(string.Empty, true);
					allowStatusTextChange = true;
				}
			}
			else if (allowStatusTextChange)
			{
				if(email.text.IndexOf("@") < 0 || email.text.Length <= 5)
				{
					SetStatusLabelText(Language.Get("%%LOGIN_INVALID_EMAIL"));
					loginButton.GetComponent<UIButton>().isEnabled = false;
				}
				else if(pwd1.text.Length <= 5)
				{
					SetStatusLabelText(Language.Get("%%LOGIN_TOO_SHORT_PWD"));
					loginButton.GetComponent<UIButton>().isEnabled = false;
				}
				else if(pwd1.text != pwd2.text)
				{
					SetStatusLabelText(Language.Get("%%LOGIN_PWDS_DONT_MATCH"));
					loginButton.GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					loginButton.GetComponent<UIButton>().isEnabled = true;
				}
			}
		}
		else if (state == LoginState.Login || state == LoginState.MobileLogin)
		{
			// An invalid user name posts a message and disables the button only while email is
			// selected.
			if((userNameInput.text.IndexOf("@") < 0 || userNameInput.text.Length <= 5) && allowStatusTextChange)
			{
					if (email.selected)
					{
						SetStatusLabelText(Language.Get("%%LOGIN_INVALID_EMAIL"));
						if(loginButton.GetComponent<UIButton>().isEnabled)
						{
							loginButton.GetComponent<UIButton>().isEnabled = false;
						}
					}
			}
			else if(passwordInput.text.Length <= 5)
			{
				if(statusLabel.text == Language.Get("%%LOGIN_INVALID_EMAIL"))
				{
					allowStatusTextChange = true;
					SetStatusLabelText(string.Empty);
					allowStatusTextChange = true;
				}
				loginButton.GetComponent<UIButton>().isEnabled = false;
			}
			else if (userNameInput.text.IndexOf("@") > 0 && userNameInput.text.Length > 5 && passwordInput.text.Length > 5
			         && !loginButton.GetComponent<UIButton>().isEnabled && !loggedIn)
			{
				loginButton.GetComponent<UIButton>().isEnabled = true;
				newUserButton.GetComponent<UIButton>().isEnabled = true;
			}
		} 
		
		// Auto-login reads and then clears the saved cookie and session id, so each saved pair is
		// tried at most once, and only when both are present.
		if(attemptAutologin && uiManagerLoaded && !gameEngine.IsMobileOnly())
		{
            attemptAutologin = false;
			LogError("NewLoginScript::Update - Trying to auto login");
			string user = PlayerPrefs.GetString("usr");
			fastLoginKey = PlayerPrefs.GetString("fstkey");
			string sid = PlayerPrefs.GetString("sid");
			PlayerPrefs.SetString("fstkey", string.Empty); // Clearing these to prevent the same bug next time
			PlayerPrefs.SetString("sid", string.Empty);
			LogError("Trying to auto login, sid set = " + (sid != string.Empty) + " fstkey set = " + (fastLoginKey != string.Empty));
			if(sid != string.Empty && fastLoginKey != string.Empty)
			{
				LogError("FastLogin found, trying to auto login");
                // MobileLogin is used when a device id is known, Login otherwise.
                if(gameEngine.deviceId != string.Empty)
                {
                    ChangeState(LoginState.MobileLogin);
                }
                else
                {
				    ChangeState(LoginState.Login);
                }
				loginCode = server.LoginServerLoginWithCookie(sid, fastLoginKey);
				loggedIn = (loginCode == ServerConnector.LoginServerCode.OK);
                gameEngine.emailAddr = userNameInput.text; // Do not remove, needed for successfull auto login
				ConnectToGameServer(userNameInput.text, passwrd);
				
				LogError("FastLogin done. Result: " + loggedIn);
			}
		}
		// A connection status the engine reports after login, while the player is not yet in, is
		// shown with any system error, and loginCode becomes CANNOT_CONNECT so the 60-second retry
		// starts.
		if(loggedIn && !gameEngine.playerLoggedIn)
		{
			if(gameEngine.serverConnectionStatus!=string.Empty)
			{
				string appendix = string.Empty;
				if(gameEngine.systemErrorMessage!=string.Empty)
                {
					//Troubleshooting
					appendix = ": " + gameEngine.systemErrorMessage; // Don't translate
				}

				SetStatusLabelText(gameEngine.serverConnectionStatus +  appendix);
				statusLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
				loginCode = ServerConnector.LoginServerCode.CANNOT_CONNECT;
			}
		}
	}
    
    /// <summary>
    /// Checkbox callback; it saves the choice to "rm" at once, independent of StartLoginPhase.
    /// </summary>
    public void OnActivate(bool isChecked)
    {
        Log("LoginScript::OnActivate - " + isChecked);
    	rememberMeCheck.isChecked = isChecked;
        PlayerPrefs.SetInt("rm", isChecked ? 1 : 0);
    }

	/// <summary>
	/// Submitting a non-empty password starts a login as an existing user (id 0).
	/// </summary>
	public void OnSubmit(string passw)
	{
		if (passw.Length > 0)
			LoginRequested(0);
	}

	// The server string has been typed and enter has been pressed
	public void CustomServerNameClicked()
	{
		// Adds the typed server name to the popup if it is missing, selects it and shows the popup
		// panel.
		LogError("CustomServerNameClicked");
		bool contains = false;
		foreach(string entry in serverPopup.items)
		{
			if (entry == custonServerName.text)
				contains = true;
		}
		if (!contains)
			serverPopup.items.Add(custonServerName.text);
		
		serverPopup.selection = custonServerName.text;
		serverPopupPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Maps a popup entry to an address. Named entries set GameEngine.serverIp directly and request
	/// auto-login when remember me is on; "Custom" changes nothing; any other string is saved and
	/// passed to the engine as an address without setting serverIp.
	/// </summary>
	void ServerSelectionChanged(string serverString)
	{
		Log("Server selected: " + server); // Not a critical error
		if (gameEngine != null && gameEngine.Server() != null)
			gameEngine.Server().ServerSelectionChanged();
		
		string address = string.Empty;
		switch(serverString)
		{
		case "Localhost":
			address = "127.0.0.1";
			GameEngine.serverIp = "127.0.0.1";
			PlayerPrefs.SetString("ServerAddress", serverString);
			if(rememberMe>0)
            {
				attemptAutologin=true;
            }
			break;

		case "Ixmetro RD Lan":
			serverStatusLogin.text = "Login server status: connected";
			address = "192.168.11.50";
			PlayerPrefs.SetString("ServerAddress", serverString);
			GameEngine.serverIp = "192.168.11.50";
			if(rememberMe>0)
            {
                attemptAutologin=true;
            }

			break;
		case "Public Test Realm":
			address = "203.0.113.10";
			PlayerPrefs.SetString("ServerAddress", serverString);
			GameEngine.serverIp = "203.0.113.10";
			if(rememberMe>0)
            {
                attemptAutologin=true;
            }
			break;
			
		case "Cloud":
			serverStatusLogin.text = "Login server status: connected";
			address = cloudServerAddress;
			PlayerPrefs.SetString("ServerAddress", serverString);
			GameEngine.serverIp = cloudServerAddress;
			if(rememberMe>0)
            {
                attemptAutologin=true;
            }
			break;
			
		case "Custom":
			break;
			
		default:
			// The default case reads the popup's current selection, not serverString.
			address = serverPopup.selection.ToString();
			PlayerPrefs.SetString("ServerAddress", serverPopup.selection);
			break;
		}
		
		if (gameEngine != null)
			gameEngine.SetServerAddress(address);
		// The connector's login address always follows GameEngine.serverIp, even when this call
		// left it unchanged.
		server.loginServerIP = GameEngine.serverIp;
	}
	
	/// <summary>
	/// Errors are shown as fatal messages and mark the user as not logged in.
	/// </summary>
	private void ServerError(string error)
	{
		LogError("NewLoginScript::ServerError");
		SetStatusLabelText(error, true);

		loggedIn = false;	
	}
	
	/*
	SERVER STATUS CHECK
	*/
	private void CheckServerStatuses()
	{
        if(gameEngine.IsReleaseBuild()) {
            serverStatusLogin.gameObject.SetActive(false);
            serverStatusGameServer.gameObject.SetActive(false);
        } else {
            serverStatusLogin.gameObject.SetActive(true);
            serverStatusGameServer.gameObject.SetActive(true);
        }
        
        {
			try {

				GameEngine.serverIp = string.Empty;
				serverStatusCheckTimeRemaining = serverStatusCheckTime;
				allowStatusTextChange = false;
				
				serverStatusLogin.text = "Login server status: not connected";
				serverStatusGameServer.text = "Game server status: not supported";
	            
				// Any earlier resolver is detached first, so only the newest lookup reports back.
				if(resolver != null)
				{
					resolver.dnsResolvedEvent -= DnsResolved;
					resolver = null;
				}
				resolver = new DnsResolver();
				resolver.dnsResolvedEvent += new DnsResolver.DnsResolved(DnsResolved);
				resolverTimer = DateTime.Now;
				resolver.ResolveIp(gameEngine.serverName);
			} catch (System.Exception) {
				if(!gameEngine.IsReleaseBuild())
				{
					serverStatusLogin.text = "Login server status: not connected";
					serverStatusGameServer.text = "Game server status: not supported";
					serverStatusCheckTimeRemaining = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Takes the first resolved address as GameEngine.serverIp and unlocks the status label; an
	/// empty answer leaves the IP empty, so Update keeps waiting. Afterwards remember me sets
	/// attemptAutologin; otherwise a login pressed during the lookup is replayed.
	/// </summary>
	void DnsResolved(DnsResolver.ResolveState state)
	{	
		LogError("Time that async resolver took: " + DateTime.Now.Subtract(resolverTimer).TotalMilliseconds + "ms");
		foreach(IPAddress address in state.IPs.AddressList)
		{
			LogError("DnsResolved: ip: " + address.ToString());
		}
		if(state.IPs.AddressList.Length == 0)
		{
			serverStatusLogin.text = "Login server status: not connected";
			serverStatusGameServer.text = "Game server status: not supported";
		}
		else
		{
			changeToOriginalColor = true;
			allowStatusTextChange = true;
			GameEngine.serverIp = state.IPs.AddressList[0].ToString();
			serverStatusLogin.text = "Login server status: connected";
			serverStatusGameServer.text = "Game server status: not supported";
			// don't support multiple ip's so release handler in case multiple calls are being made
			// in current situation this don't matter but in future if reconnects are implemented this must be removed
			if(resolver != null)
			{
				resolver.dnsResolvedEvent -= DnsResolved;
				resolver = null;
			}
		}
		
		LogError("RememberMe is " + rememberMe);
		if(rememberMe>0)
        {
            attemptAutologin = true;
        }
        else if(loginPressedBeforeResolverOk)
		{
			loginPressedBeforeResolverOk = false;
			LoginRequested(0);
		}
	}
	
	/// <summary>
	/// Asks the Android side for the device id and the current account and stores them on the
	/// engine. An exception is appended to the version label, and both fields keep their earlier
	/// values. The return value is always empty, so callers read the engine fields.
	/// </summary>
	public string GetAndroidAccount()
	{
		string ret = string.Empty;
		try
		{
			// The current thread is attached to the Java VM before any Java call.
			AndroidJNI.AttachCurrentThread();
			using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					
					AndroidJavaClass jIxmetro = new AndroidJavaClass("com.ixmetro.ros.AccountFetcher");
                    gameEngine.deviceId = jIxmetro.CallStatic<string>("GetDeviceId", jo);
                    gameEngine.mobileLoginId = jIxmetro.CallStatic<string>("GetCurrentAccount", jo);
				}
			}
		}
		catch(Exception e)
		{
			alphaVersionLabel.text += "exception: " + e.ToString();
		}
		
		return ret;
	}
	
	/// <summary>
	/// Same pattern, returning the device id from another Java class, or an empty string on an
	/// exception.
	/// </summary>
	public string GetUniqueIDAndroid()
	{
		string ret = string.Empty;
		try
		{
			AndroidJNI.AttachCurrentThread();
			using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					
					AndroidJavaClass jIxmetro = new AndroidJavaClass("com.ixmetro.ros.GA_Android");
					ret = jIxmetro.CallStatic<string>("GetDeviceId");
					
				}
			}
		}
		catch(Exception e)
		{
			alphaVersionLabel.text += "exception: " + e.ToString();
		}
		
		return ret;
	}
	
}
