/*
 * Manages the client's two network links: one-shot TLS requests to a login server, which return
 * session cookies and a list of game servers, and a long-lived TCP connection to a game server
 * that carries binary and JSON game messages. On both links every frame is a two-byte big-endian
 * length followed by the body. Outgoing game requests go through SendData, which keeps at most one
 * request in flight and queues the rest. DoRead, the asynchronous read callback, rebuilds frames,
 * hands each to ProcessCommands and then sends the next queued request. ProcessCommands decodes
 * each response into a message object and adds it to one of five per-engine queues, which the game
 * drains under a shared lock. Update, run every frame, drives the timeouts, reconnects through a
 * cookie-based session restore and saves the session when keepLoggedIn is set.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;

public class ServerConnector : GameBaseObject {
    /// <summary>
    /// Size of the buffer passed to each asynchronous game-server read. A frame longer than this
    /// arrives over several DoRead calls and is rebuilt in gameServerWaitBuffer, so it is not a
    /// limit on message size.
    /// </summary>
    private const int GAME_SERVER_READ_BUFFER_SIZE = 8000;
    /// <summary>
    /// Chunk size for each login-server read. The gathering buffer is twice this size, so a whole
    /// login response plus its two-byte header must fit in 20480 bytes or Array.Copy throws and the
    /// caller gets its exception result.
    /// </summary>
    private const int LOGIN_SERVER_READ_BUFFER_SIZE = 10240;

    /// <summary>
    /// When true, successful logins ask Update to save the refresh cookie and session ID to
    /// PlayerPrefs, and OnApplicationQuit skips the server logout so the stored session stays
    /// usable.
    /// </summary>
    public bool keepLoggedIn = false;
	/// <summary>
	/// Raised by StoreNewSessionIds and cleared by Update once the PlayerPrefs write is done, so
	/// the write always happens from Update and never inside a login call.
	/// </summary>
	private bool storeSessionRequested = false;
	/// <summary>
	/// Set only in OnApplicationQuit. While it is set, the paths that give up on the connection
	/// still reset their state but do not raise disconnectEvent.
	/// </summary>
	private bool shuttingDown = false;
	/// <summary>
	/// Server list built by the older login path in LoginServerLoginSend. Only its first entry is
	/// ever used to connect.
	/// </summary>
	private ArrayList gameServers;
	private TcpClient gameServerClient;
	/// <summary>
	/// Seconds to wait between reconnect attempts once isDisconnected is set. Update counts
	/// reconnectDelayRemaining down by Time.deltaTime while disconnected, and Disconnected and the
	/// timeout path reset it to this value.
	/// </summary>
	private float reconnectDelay = 10f;
	private float reconnectDelayRemaining = 10f;
	/// <summary>
	/// Seconds to wait for any bytes from the game server after a write. When
	/// forceSendDelayRemaining runs out with forceSend still set, Update counts a no-response.
	/// </summary>
	private float forceSendDelay = 15f;
	private float forceSendDelayRemaining = 15f;
	/// <summary>
	/// Latest nonzero error ID taken from a binary response. This class only overwrites it with
	/// newer nonzero values and never clears it.
	/// </summary>
	public ushort lastErrorId = 0;

	/// <summary>
	/// True while a request is in flight. While it is set, SendData queues new messages instead of
	/// writing them. DoRead clears it when a response arrives and the out queue is empty, and the
	/// reset paths clear it when the connection is abandoned.
	/// </summary>
	private bool sendingMessage;

    /// <summary>
    /// Shared target of every BeginRead. The islistening flag keeps a second read from being
    /// started into it while one is pending.
    /// </summary>
    private byte[] gameServerReadBuffer = new byte[GAME_SERVER_READ_BUFFER_SIZE];
    /// <summary>
    /// Bytes received from the game server that do not yet form a whole frame. PreprocessMessage
    /// removes each complete frame from the front, and any leftover bytes wait for the next read.
    /// </summary>
    private List<byte> gameServerWaitBuffer = new List<byte>();

	/// <summary>
	/// Requests waiting behind the one in flight. Callers can insert at the front with
	/// goToFrontOfLine, DoRead takes from the front, and the reset paths replace the list with a
	/// new empty one.
	/// </summary>
	private ArrayList outMessageQueue;
	/// <summary>
	/// Incoming queues, one per engine, filled by ProcessCommands and drained by Messages. All of
	/// them, and outMessageQueue, are touched from both the read callback and the main thread.
	/// </summary>
	private ArrayList gameMessageQueue;
	private ArrayList townMessageQueue;
	private ArrayList worldMessageQueue;
	private ArrayList heroMessageQueue;
	private ArrayList worldTownMessageQueue;
	/// <summary>
	/// Single lock for all message queues. The asynchronous connect and read callbacks can run on a
	/// different thread than Update and the game code that drains the queues.
	/// </summary>
	private readonly object messageQueueLock = new object();
     
    /// <summary>
    /// Text of the most recent send or connect exception. It is also passed to Disconnected, which
    /// does not use its argument for branching.
    /// </summary>
    public String res = String.Empty;

	public delegate void DisconnectDelegate();
	public event DisconnectDelegate disconnectEvent;

	/// <summary>
	/// Seconds allowed for the game server to answer a registration, or any message while
	/// serverTimeoutRunning is set, before Update declares it unresponsive and retries.
	/// </summary>
	public float serverRegisterTimeout = 10.0f;
	private bool serverTimeoutRunning;
	private float serverRegisterTimeoutRemaining;
	public delegate void ServerRegisterTimeoutEvent(string message);
	public event ServerRegisterTimeoutEvent serverRegisterTimeoutEvent;

	public delegate void SoftNotifConnection(ID_loginStatus status);
	public event SoftNotifConnection softNotifConnectionEvent;

	public delegate void ServerDataSent();
	public event ServerDataSent serverDataSentEvent;	

	public delegate void ClientServerMismatch(bool alphaClientInBetaServer);
	public event ClientServerMismatch clientServerMismatchEvent;

	/// <summary>
	/// Guards against overlapping BeginRead calls on the shared read buffer. It is set when a read
	/// starts and cleared in DoRead before the next read is started, or by the reset paths.
	/// </summary>
	private bool islistening;
	/// <summary>
	/// Counts consecutive timeouts with no response. Above 1 the soft notification reports
	/// ServerNotResponding, above 5 Update drops the connection, and any read completion in DoRead
	/// resets it to 0.
	/// </summary>
	private int noResponseCounter = 0;
	/// <summary>
	/// Counts failed reconnects. Disconnected abandons the connection and raises disconnectEvent
	/// once it reaches 5, and a successful registration or any fully processed frame resets it to
	/// 0.
	/// </summary>
	private int reconnectCounter;

	/// <summary>
	/// Set by Connect and cleared in DoConnect, so repeated sends while a connect is pending do not
	/// start a second BeginConnect.
	/// </summary>
	private bool connectionPending;

	/// <summary>
	/// Encoded bytes of the request in flight. It is cleared when a response frame is consumed or
	/// when Update starts a reconnect.
	/// </summary>
	private byte[] currentOutgoingData;

	/// <summary>
	/// Set by Disconnected while reconnect attempts are still allowed. Update uses it to count down
	/// reconnectDelayRemaining and then call ConnectionRestore, and a registration response clears
	/// it.
	/// </summary>
	private bool isDisconnected;

	/// <summary>
	/// Counts game-server registrations without a response. GameServerRegister increments it and
	/// the registration response resets it. Update retries through ConnectionRestore while it is 5
	/// or less and gives up once it is higher.
	/// </summary>
	private int serverRetryCount = 0;
	/// <summary>
	/// True while a response is awaited. Update only counts forceSendDelayRemaining down while this
	/// is set and the connection is not marked disconnected.
	/// </summary>
	private bool forceSend;

	public string loginServerIP = String.Empty; 
	public int loginServerPort = 3000; 
	public string loginServerCert = "LoginServer"; 
    public string loginServerRefreshCookie = String.Empty;
    public string loginServerSessionID = String.Empty;
	/// <summary>
	/// The value 99 means not logged in: Disconnected, DoRead and Update branch on it, and
	/// ConnectionRestore, the logout response and the registration timeout set it back to 99.
	/// Successful login-server calls set it to 0.
	/// </summary>
	public ushort loginStatus = 99;

    /// <summary>
    /// Cookie issued by the login server. GameServerRegister copies it into gameServerCookie and
    /// sends it in the registration message.
    /// </summary>
    private string loginServerCookie = String.Empty;
	private string gameServerIP = String.Empty; 
	private int gameServerPort = 10; 
	/// <summary>
	/// Cookie attached to every game-server request through msg.Code or the JSON message
	/// constructors. The regr and refreshr responses replace it, and logoutr clears it.
	/// </summary>
	private string gameServerCookie = String.Empty;
	private string requestedPlayerName = String.Empty;

	/// <summary>
	/// Set on every raw send. ProcessCommands passes it to AddLatencyTime, so with one request in
	/// flight the measured latency is roughly the round trip of that request.
	/// </summary>
	private DateTime sendDataStarted;

    /// <summary>
    /// Nonzero status values from the login server are cast straight to this enum, so an unlisted
    /// status still comes back as an unnamed value. CANNOT_CONNECT, NO_RESPONSE and LOGIN_REQUIRED
    /// are produced locally from transport results, and 255 is also set locally when a response has
    /// no status.
    /// </summary>
    public enum LoginServerCode
    {
        OK = 0,
        INTERNAL_DATABASE_ERROR = 10,
        COOKIE_NOT_ACCEPTED = 12,
        USERNAME_NOT_FREE = 20,
        USERNAME_PASSWORD_MISMATCH = 21,
        DEVICE_ID_NOT_FREE = 22,
        EMAIL_NOT_VERIFIED = 23,
        INVALID_EMAIL = 24,
        USERNAME_NOT_FOUND = 25,

        CANNOT_CONNECT = 100,
        NO_RESPONSE = 101,
        LOGIN_REQUIRED = 102,

        EXCEPTION = 255,

        NO_ERROR = OK
    }

    /// <summary>
    /// Result of the latest loginServerResponseParse. Every parse overwrites every field, including
    /// a new empty gameServers list, so values from an earlier call do not survive.
    /// </summary>
    public struct LoginServerResponseMessage
    {
        public UInt16 status;
        public ArrayList gameServers;
        public string loginServerCookie;
        public string loginServerRefreshCookie;
        public string loginServerSessionID;
        public string email;
        public bool emailVerified;
    }

    public class GameServerInfo
    {
        public string name;
        public string IpAddress;
        public UInt16 port;
        public UInt32 usersOnline;
        public UInt32 usersRegistered;
        public string code;
        public string serverId;
    }

    private TcpClient loginServerClient;
    private SslStream loginServerSslStream;

    GameEngineMsgBase currentMessageBase;

    /// <summary>
    /// Public struct field, so the parse writes its members in place. Callers reading it see the
    /// most recent login-server response, whichever request produced it.
    /// </summary>
    public LoginServerResponseMessage loginServerResp;

    /// <summary>
    /// Set from the read path when the server returns zero bytes or sends a system message with
    /// error 3. Update then runs ConnectionRestore on its next call instead of inside the network
    /// callback.
    /// </summary>
    bool restoreOnNextUpdate = false;


    /// <summary>
    /// Destination engine for a decoded response. None means ProcessCommands found no matching
    /// message and the message is dropped with a log line.
    /// </summary>
    public enum MessageQueueId : int
    {
        None = -1,
        GameEngine = 0,
        TownEngine = 1,
        WorldEngine = 2,
        HeroEngine = 3,
        WorldTownEngine  = 4
    }
    /// <summary>
    /// Creates every message queue. It must run before any send, receive or Messages call, because
    /// those methods use the queues without null checks.
    /// </summary>
    public void Start()
    {
        reconnectCounter = 0;
        outMessageQueue = new ArrayList();
        gameMessageQueue = new ArrayList();
        townMessageQueue = new ArrayList();
        worldMessageQueue = new ArrayList();
        heroMessageQueue = new ArrayList();
        worldTownMessageQueue = new ArrayList();
        islistening = false;
        sendingMessage = false;
    }

  

    public int GameMessageCount()
    {
        return gameMessageQueue.Count;
    }

    public int TownMessageCount()
    {
        return townMessageQueue.Count;
    }

    public int WorlMessageCount()
    {
        return worldMessageQueue.Count;
    }


    public int HeroMessageCount()
    {
        return heroMessageQueue.Count;
    }

    public int WorldTownMessageCount()
    {
        return worldTownMessageQueue.Count;
    }

    public ArrayList GameEngineMessages()
    {
        return Messages(MessageQueueId.GameEngine);
    }


    public ArrayList TownMessages()
    {
        return Messages(MessageQueueId.TownEngine);
    }



    public ArrayList WorldMessages()
    {
        return Messages(MessageQueueId.WorldEngine);
    }


    public ArrayList HeroMessages()
    {
        return Messages(MessageQueueId.HeroEngine);
    }

    public ArrayList WorldTownMessages()
    {
        return Messages(MessageQueueId.WorldTownEngine);
    }

    /// <summary>
    /// Moves every message in the chosen queue into a new list and empties the queue, both under
    /// the queue lock, so a message added by the read callback lands either in this batch or in the
    /// next one and is never lost or returned twice. An unknown ID logs an error and returns an
    /// empty list.
    /// </summary>
    private ArrayList Messages(MessageQueueId queueID)
    {
        ArrayList retVal = new ArrayList();
        ArrayList msgQueue = null;

        if (queueID == MessageQueueId.GameEngine)
            msgQueue = gameMessageQueue;
        else if (queueID == MessageQueueId.TownEngine)
            msgQueue = townMessageQueue;
        else if (queueID == MessageQueueId.WorldEngine)
            msgQueue = worldMessageQueue;
        else if (queueID == MessageQueueId.HeroEngine)
            msgQueue = heroMessageQueue;
        else if (queueID == MessageQueueId.WorldTownEngine)
            msgQueue = worldTownMessageQueue;
        else
        {
            LogError("ServerConnector.Messages::Unknown message queue!");
        }

        if (msgQueue != null)
        {
            lock (messageQueueLock)
            {
                for (int i = 0; i < msgQueue.Count; i++)
                {
                    retVal.Add((GameEngineMsgBase)msgQueue[i]);
                }

                msgQueue.Clear();
            }
        }

        return retVal;
    }

    public void AddMessageTownQueue(GameEngineMsgBase msg)
    {
        lock (messageQueueLock)
        {
            townMessageQueue.Add(msg);
        }
    }

    public void AddMessageToWorldTownQueue(GameEngineMsgBase msg)
    {
        lock (messageQueueLock)
        {
            worldTownMessageQueue.Add(msg);
        }
    }

	/// <summary>
	/// On quit while connected, marks shutdown so no disconnect event fires, sends a logout unless
	/// keepLoggedIn is set, then closes the game-server socket.
	/// </summary>
	void OnApplicationQuit()
	{
		if( gameServerClient != null && gameServerClient.Connected )
		{
			LogError("ServerConnector::OnApplicationQuit, gameServerClient.Connected");
			shuttingDown = true;
			
			if (!keepLoggedIn)
			{
				PlayerLogout(GameEngine.Instance().PlayerId());
			}
			
			gameServerClient.Close();
		}
	}

	/// <summary>
	/// Makes a value safe to place inside a quoted JSON string by escaping backslashes and double
	/// quotes, and turns null into an empty string.
	/// </summary>
	static string EscapeJson(string value)
	{
		if (value == null)
		{
			return string.Empty;
		}

		// Backslashes must be doubled before quotes are escaped; the other order would double the
		// backslash just added for each quote. Example: the input a"b\ becomes a\"b\\.
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}

	/// <summary>
	/// Logs in with a username and password over a fresh TLS connection. On success it copies the
	/// cookie, session ID and refresh cookie from the parsed response into this object, asks Update
	/// to save them, and sets loginStatus to 0.
	/// </summary>
	public LoginServerCode LoginServerLoginWithAccount(string username, string password)
	{
		String login_msg = "{\"msg\":\"login\",\"un\":\"" + EscapeJson(username) + "\",\"pw\":\"" + EscapeJson(password) + "\"}";
		string response = LoginServerMessageSend(login_msg);

		// LoginServerMessageSend signals failure in-band: an empty body means no response, and the
		// literal strings noconnection and exception mean connect failure and any thrown
		// exception. These checks must come before parsing, which expects JSON.
		if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection") {
            return LoginServerCode.CANNOT_CONNECT;
        } 
		else if(response == "exception") {
			return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        // A nonzero server status is returned as the enum value with the same number, and none of
        // the stored cookies change.
        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        } 

        // Only at this point do the private session fields take the new values, so earlier values
        // stay in place after any failure above.
        loginServerCookie = loginServerResp.loginServerCookie;
        loginServerSessionID = loginServerResp.loginServerSessionID;
		loginServerRefreshCookie = loginServerResp.loginServerRefreshCookie;
        StoreNewSessionIds();
        loginStatus = 0;
        return LoginServerCode.OK;
	}

    /// <summary>
    /// Logs in with a device-bound login ID and device ID. The extra step is that status 0 with no
    /// cookie returns LOGIN_REQUIRED, so a known device without a linked session is not treated as
    /// logged in.
    /// </summary>
    public LoginServerCode LoginServerLoginWithDeviceId(string loginId, string deviceId, byte platform)
    {
		String login_msg = "{\"msg\":\"dlogin\",\"login_id\":\"" + EscapeJson(loginId) + "\",\"android_did\":\"" + EscapeJson(deviceId) + "\"}";
		string response = LoginServerMessageSend(login_msg);

		if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection") {
            return LoginServerCode.CANNOT_CONNECT;
        } 
		else if(response == "exception") {
			return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        }

        // The status part is always true here, because any nonzero status returned above. The
        // empty-cookie test alone decides LOGIN_REQUIRED.
        if(loginServerResp.status == 0 && loginServerResp.loginServerCookie == string.Empty)
        {
            return LoginServerCode.LOGIN_REQUIRED;
        }

        loginServerCookie = loginServerResp.loginServerCookie;
        loginServerSessionID = loginServerResp.loginServerSessionID;
        loginServerRefreshCookie = loginServerResp.loginServerRefreshCookie;
        StoreNewSessionIds();
        loginStatus = 0;
        return LoginServerCode.OK;
    }


    /// <summary>
    /// Creates an account with the same message shape as a login but the newuser type. On success
    /// the new session is stored exactly as a login would store it.
    /// </summary>
    public LoginServerCode LoginServerAccountAdd(string username, string password)
    {
        String login_msg = "{\"msg\":\"newuser\",\"un\":\"" + EscapeJson(username) + "\",\"pw\":\"" + EscapeJson(password) + "\"}";
        string response = LoginServerMessageSend(login_msg);

        if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection")
        {
            return LoginServerCode.CANNOT_CONNECT;
        }
        else if (response == "exception") {
            return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        }

        loginServerCookie = loginServerResp.loginServerCookie;
        loginServerSessionID = loginServerResp.loginServerSessionID;
        loginServerRefreshCookie = loginServerResp.loginServerRefreshCookie;
        StoreNewSessionIds();
        loginStatus = 0;
        return LoginServerCode.OK;
    }

    /// <summary>
    /// Creates or links an account for a device login ID. The link flag is written as a bare JSON
    /// number rather than a string, so a value of 1 produces "old":1.
    /// </summary>
    public LoginServerCode LoginServerDeviceAccountAdd(string loginId, byte platform, string username, string password, byte linkToExistingAccount)
    {
        String login_msg = "{\"msg\":\"dnewacc\",\"login_id\":\"" + EscapeJson(loginId) + "\",\"un\":\"" + EscapeJson(username) + "\",\"pw\":\"" + EscapeJson(password) + "\",\"old\":" + linkToExistingAccount + "}";
        string response = LoginServerMessageSend(login_msg);

        if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection")
        {
            return LoginServerCode.CANNOT_CONNECT;
        }
        else if (response == "exception") {
            return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        }

        loginServerCookie = loginServerResp.loginServerCookie;
        loginServerSessionID = loginServerResp.loginServerSessionID;
        loginServerRefreshCookie = loginServerResp.loginServerRefreshCookie;
        StoreNewSessionIds();
        loginStatus = 0;
        return LoginServerCode.OK;
    }

    /// <summary>
    /// Asks the login server to start a password reset for the given email. On success it sets
    /// loginStatus to 0 but stores no cookies, because this response is not treated as a session.
    /// </summary>
    public LoginServerCode LoginServerPasswordResetRequest(string email)
    {
        String login_msg = "{\"msg\":\"rnp\",\"e\":\"" + EscapeJson(email) + "\"}";
        string response = LoginServerMessageSend(login_msg);

        if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection")
        {
            return LoginServerCode.CANNOT_CONNECT;
        }
        else if (response == "exception") {
            return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        }

        loginStatus = 0;
        return LoginServerCode.OK;
    }

    /// <summary>
    /// Restores a session from a stored session ID and refresh cookie without credentials.
    /// ConnectionRestore tries this first and checks for COOKIE_NOT_ACCEPTED to tell a rejected
    /// session apart from a transport failure.
    /// </summary>
    public LoginServerCode LoginServerLoginWithCookie(string p_loginServerSessionID, string p_loginServerRefreshCookie)
    {
        String login_msg = "{\"msg\":\"refresh\",\"id\":\"" + EscapeJson(p_loginServerSessionID) + "\",\"c\":\"" + EscapeJson(p_loginServerRefreshCookie) + "\"}";
        string response = LoginServerMessageSend(login_msg);

        if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection")
        {
            return LoginServerCode.CANNOT_CONNECT;
        }
        else if (response == "exception") {
            return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        }

        loginServerCookie = loginServerResp.loginServerCookie;
        loginServerSessionID = loginServerResp.loginServerSessionID;
        loginServerRefreshCookie = loginServerResp.loginServerRefreshCookie;
        StoreNewSessionIds();
        loginStatus = 0;
        return LoginServerCode.OK;
    }

    /// <summary>
    /// Fetches the game-server list with a device-login message and an empty login ID. It
    /// overwrites the whole of loginServerResp, but the private cookie and session fields are left
    /// alone, so an existing session survives the refresh.
    /// </summary>
    public LoginServerCode LoginServerGameServersGet()
    {
        string login_msg = "{\"msg\":\"dlogin\",\"login_id\":\"\"}";
		string response = LoginServerMessageSend(login_msg);

        if (response == String.Empty)
        {
            return LoginServerCode.NO_RESPONSE;
        }
        else if (response == "noconnection")
        {
            return LoginServerCode.CANNOT_CONNECT;
        }
        else if (response == "exception")
        {
            return LoginServerCode.EXCEPTION;
        }

        loginServerResponseParse(response);

        if (loginServerResp.status != 0)
        {
            return (LoginServerCode)loginServerResp.status;
        }

        return LoginServerCode.OK;
    }

    /// <summary>
    /// Chooses a game server from the last parsed list. Alpha builds want the entry whose code is
    /// B1, and other builds want an entry with an empty code. Returns null if none fits.
    /// </summary>
    public GameServerInfo GetGameServer() {
        GameServerInfo selectedServer = null;

        // A fresh list is fetched only for non-alpha builds, and only if the first list has no B1
        // entry. Example: for a non-alpha build with entries coded B1 and X, the B1 entry clears
        // this flag, nothing matches, and the method returns null without fetching.
        bool processNewServerList = !GameEngine.Instance().IsAlphaRelease();

        foreach (GameServerInfo server in loginServerResp.gameServers) {
            if (server.code == "B1")
            {
                processNewServerList = false;
            }
            if ((GameEngine.Instance().IsAlphaRelease() && server.code == "B1") || (!GameEngine.Instance().IsAlphaRelease() && server.code == string.Empty))
            {
                selectedServer = server;
                break;
            }
        }

        // The refetch replaces loginServerResp, so the second loop reads the new list. A match
        // found here also marks the player as a new user on the engine.
        if (selectedServer == null && processNewServerList)
        {
            ServerConnector.LoginServerCode res = this.LoginServerGameServersGet();
            LogError("Get game servers returned: " + res);

            foreach (GameServerInfo server in loginServerResp.gameServers)
            {
                if (server.code == string.Empty)
                {
                    selectedServer = server;
                    GameEngine.Instance().newUser = true;
                    break;
                }
            }
        }

        return selectedServer;
    }

	/// <summary>
	/// Stores the target server and requested player name, then registers. The TCP connection is
	/// opened lazily by the send inside GameServerRegister.
	/// </summary>
	public void GameServerConnect(string server_ip, int server_port, string newPlayerName)
	{
		gameServerIP = server_ip;
		gameServerPort = server_port;

		requestedPlayerName = newPlayerName;

		GameServerRegister();
	}

    /// <summary>
    /// Runs one request over a new TLS connection: writes the length-prefixed UTF-8 message, reads
    /// the framed reply, closes the socket and returns the body as text. Returns noconnection if
    /// the TLS setup fails and exception for anything thrown, and callers test for both strings.
    /// </summary>
    String LoginServerMessageSend(string message) {
        try {
			if(LoginServerConnect()) {
				byte[] outbytes = System.Text.Encoding.UTF8.GetBytes(message);
				loginServerSslStream.Write(MessageFormat(outbytes));
				loginServerSslStream.Flush();

	            // Read message from the server.
		        byte[] resGathered = new byte[2 * LOGIN_SERVER_READ_BUFFER_SIZE];
                // Reads arrive in chunks of up to this size and are appended into resGathered at
                // totalBytesRead.
                byte[] temp = new byte[LOGIN_SERVER_READ_BUFFER_SIZE];

                int bytesRead = 0;
                int totalBytesRead = 0;
                UInt16 totalSize = 0;

                // Loops until the two-byte length plus that many body bytes have arrived, or the
                // stream returns 0 at end of stream. Example: a header of 0x00 0x64 announces 100
                // body bytes, so the loop ends once 102 bytes are gathered.
                do
                    {
                        bytesRead = loginServerSslStream.Read(temp, 0, temp.Length);
                        Array.Copy(temp, 0, resGathered, totalBytesRead, bytesRead);
                        totalBytesRead += bytesRead;

                        // Recomputed after every chunk from the first two bytes, so it is correct
                        // once two bytes are present. If the first read returns a single byte, the
                        // second byte is still 0 from allocation.
                        totalSize = (UInt16)((resGathered[0] << 8) + resGathered[1]);

                        if(bytesRead == 0)  break;


                    }
                while (totalBytesRead < totalSize + 2);


                

				// Each login request uses its own connection, so closing here ends it. The body
				// has already been read into resGathered.
				loginServerClient.Close();

                // Skips the two header bytes and keeps exactly the announced length. If the stream
                // ended early, the missing tail stays zero-filled.
                byte[] finalBytes = new byte[totalSize];
                Array.Copy(resGathered, 2, finalBytes, 0, totalSize);


                string final = Encoding.UTF8.GetString(finalBytes);
				return final;

			} else {
				return "noconnection";
			}
        }
        catch (Exception e)
        {
            LogError("LoginServerSendMessage:: " + e.ToString());
            return "exception";
        }
    }
    /// <summary>
    /// Opens a new TCP connection to the configured login server and wraps it in an SslStream,
    /// using loginServerCert as the expected server name. Any failure closes the partly opened
    /// client and returns false instead of throwing.
    /// </summary>
    bool LoginServerConnect()
    {
        try
        {
            loginServerClient = new TcpClient(loginServerIP, loginServerPort);
            loginServerClient.NoDelay = true;
            loginServerSslStream = new SslStream(loginServerClient.GetStream(), false, LoginServerValidateCertificate, null);

            // The server name must match the name on the server certificate.
            loginServerSslStream.AuthenticateAsClient(loginServerCert);
        }
        catch (Exception e)
        {
            if (loginServerClient != null)
                loginServerClient.Close();

            LogError("LoginServerConnect:: " + e.ToString());
            return false;
        }
        return true;
    }

    private bool LoginServerValidateCertificate(
          object sender,
          X509Certificate certificate,
          X509Chain chain,
          SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        return true;
    }


    /// <summary>
    /// Fills loginServerResp from a JSON reply. Missing optional keys become empty strings or
    /// false, and a missing status becomes 255. Numbers are unboxed as Int64 before narrowing, so
    /// the parser must give integers as Int64 or the casts throw.
    /// </summary>
    void loginServerResponseParse(string json_string)
    {
        // A reply that is not a JSON object makes parsed null, and the first Contains call then
        // throws into the caller.
        IDictionary parsed = MiniJSONWarCaster.Json.Deserialize(json_string) as Dictionary<string, object>;

        if (parsed.Contains("sta"))
        {
            loginServerResp.status = (UInt16)(Int64)parsed["sta"];
        }
        else
        {
            // A reply without a status gets 255, which the login methods return as EXCEPTION.
            loginServerResp.status = 255;
        }

        if (parsed.Contains("c"))
        {
            loginServerResp.loginServerCookie = (string)parsed["c"];
        }
        else
        {
            loginServerResp.loginServerCookie = string.Empty;
        }

        if (parsed.Contains("rc"))
        {
            loginServerResp.loginServerRefreshCookie = (string)parsed["rc"];
        }
        else
        {
            loginServerResp.loginServerRefreshCookie = string.Empty;
        }

        if (parsed.Contains("id"))
        {
            loginServerResp.loginServerSessionID = (string)parsed["id"];
        }
        else
        {
            loginServerResp.loginServerSessionID = string.Empty;
        }

        if (parsed.Contains("un"))
        {
            loginServerResp.email = (string)parsed["un"];
        }
        else
        {
            loginServerResp.email = string.Empty;
        }

        if (parsed.Contains("v"))
        {
            loginServerResp.emailVerified = (bool)parsed["v"];
        }
        else
        {
            loginServerResp.emailVerified = false;
        }


        // A new list is made even when the reply has no g key, so the caller never sees servers
        // from an earlier reply.
        loginServerResp.gameServers = new ArrayList();

        if (parsed.Contains("g"))
        {
            IList servers = (IList)parsed["g"];
            // The server count is narrowed to a byte before the loop, so at most 255 entries can
            // be read.
            byte gameServerCount = servers != null ? (byte)servers.Count : (byte)0;

            for (int i = 0; i < gameServerCount; i++)
            {
                // Entries must be JSON objects with n, ip, p, uo and ur keys; a missing one throws
                // and the whole parse fails in the caller. The c and sid keys are optional and
                // default to empty strings.
                IDictionary gs = (IDictionary)((List<object>)parsed["g"])[i];

                GameServerInfo gameServer = new GameServerInfo();

                gameServer.name = (string)gs["n"];
                gameServer.IpAddress = (string)gs["ip"];
                gameServer.port = (UInt16)(Int64)gs["p"];
                gameServer.usersOnline = (UInt16)(Int64)gs["uo"];
                gameServer.usersRegistered = (UInt16)(Int64)gs["ur"];

				if( gs.Contains("c") ) {
					gameServer.code = (string)gs["c"];
				} else {
					gameServer.code = string.Empty;
				}

				if( gs.Contains("sid") ) {
					gameServer.serverId = (string)gs["sid"];
				} else {
					gameServer.serverId = string.Empty;
				}

                loginServerResp.gameServers.Add(gameServer);
            }
        }
    }
    /// <returns>true, if connection succeeded, false otherwise</returns>

    public bool Login(string server_ip, int server_port, string userName, string passWord, bool newUser, string newUserName)
	{
        // A player name is requested only when creating a new user. Otherwise it is cleared, so a
        // name left over from an earlier call is not sent with the next registration.
        if(newUser)
        {
            requestedPlayerName = newUserName;
        }
        else
        {
            requestedPlayerName = string.Empty;
        }



		// The older login path: it connects, sends the login, and on success immediately registers
		// with the first game server returned.
		return LoginServerConnectResult(server_ip, server_port, userName, passWord, newUser, false, false);
		
	}

	/// <summary>
	/// Goes through the same path as Login with the passwordLost flag, so only the reset email
	/// request is sent and no game-server connection follows.
	/// </summary>
	public bool RequestLostPassWord(string server_ip, int server_port, string userName)
	{
		return LoginServerConnectResult(server_ip, server_port, userName, string.Empty, false, true, false);
    }

    /// <summary>
    /// Defers saving the session to Update and does nothing unless keepLoggedIn is set.
    /// </summary>
    void StoreNewSessionIds()
    {
        if(keepLoggedIn)
        {
            storeSessionRequested = true;
        }
    }

    /// <summary>
    /// Rebuilds the whole session: it drops the game socket and pending state, re-authenticates
    /// (refresh cookie first, then stored credentials), and on success registers with a freshly
    /// chosen game server. Returns true only when the login-server step succeeded, even if no game
    /// server was found.
    /// </summary>
    public bool ConnectionRestore()
    {
        LogError("ServerConnector::ConnectionRestore");
        GameEngine gameEngine = GameEngine.Instance();
        // Marking the player logged out and setting loginStatus to 99 makes any Disconnected call
        // during the restore take the not-logged-in branch.
        gameEngine.playerLoggedIn = false;
        loginStatus = 99;
        ServerSelectionChanged();
        // Bytes from the old connection must not be joined with frames from the new one, so the
        // partial-frame buffer is emptied here.
        gameServerWaitBuffer.Clear();

        if (gameServerClient != null)
        {
            gameServerClient.Close();
        }

        gameServerClient = null;
        
        // The refresh uses the session ID and refresh cookie held in memory, not the PlayerPrefs
        // copies.
        LoginServerCode returnVal = LoginServerLoginWithCookie(loginServerSessionID, loginServerRefreshCookie);
        // A rejected cookie is final: the user is told the session is not authorized and
        // disconnectEvent fires, and no fallback login is tried.
        if (returnVal == LoginServerCode.COOKIE_NOT_ACCEPTED)
        {
            if (this.softNotifConnectionEvent != null)
            {
                softNotifConnectionEvent(ID_loginStatus.NotAuthorized);
            }
            if (disconnectEvent != null)
            {
                LogError("ServerConnector::ConnectionRestore - Throw disconnected event");
                disconnectEvent();
            }

        }
        else if(returnVal != LoginServerCode.OK)
        {
            // Any other failure falls back to a full login: a device-ID login for mobile-only
            // builds and an email and password login otherwise, using values the engine keeps.
            LogError("Login with cookie failed, try normal login");
            if (gameEngine.IsMobileOnly())
            {
                returnVal = LoginServerLoginWithDeviceId(gameEngine.mobileLoginId, gameEngine.deviceId, 1);
            }
            else
            {
                returnVal = LoginServerLoginWithAccount(gameEngine.emailAddr, gameEngine.password);
            }
        }
        
        if(returnVal == LoginServerCode.OK)
        {
            LogError("Login OK, connecto to game server");
            // GetGameServer may refetch the list. If it returns null, no registration is sent and
            // the method still returns true.
            GameServerInfo gameServer = GetGameServer();

            if (gameServer != null)
            {
                gameEngine.serverConnectionStatus = string.Empty;
                gameEngine.currentServerName = gameServer.name;
                gameEngine.currentServerCode = gameServer.serverId;
                // No player name is requested because this reconnects an existing player.
                GameServerConnect(gameServer.IpAddress, gameServer.port, string.Empty /* newPlayerName */);
            }
        }


        // The result reflects only the login-server outcome. Update uses it to decide whether to
        // call Disconnected after a scheduled reconnect.
        return returnVal == LoginServerCode.OK;

    }


	/// <returns>true, if connection succeeded, false otherwise</returns>
	public bool LoginServerConnectResult(string server_ip, int server_port, string userName, string passWord, bool newUser, bool passwordLost, bool restore)
	{
		// Empty IP and zero port mean keep the stored login-server address. Any exception marks
		// loginStatus as UInt16.MaxValue and returns false.
		try
		{
            if (server_ip != String.Empty)
            {
                loginServerIP = server_ip;
            }

            if (server_port != 0)
            {
                loginServerPort = server_port;
            }
			LogError("Attempting Login ok: " + loginServerIP);
			// Opens the TLS connection that LoginServerLoginSend then writes to. The two calls
			// must happen in this order because the send uses loginServerSslStream without
			// checking it.
			if(LoginServerConnect()) {
				Log("Connection succeeded");
				if(LoginServerLoginSend(userName, passWord, newUser, passwordLost, restore)) 
				{
					if(!passwordLost)
						Log("Login ok");
					return true;
				} else {
					if(!passwordLost)
						Log("Login failed");
					return false;
				}
			} else {
				Log("Connection not succeeded");
				OpenErrorDialog("LoginServerConnectResult, connection not succeeded");
				Console.WriteLine("Connection not succeeded");
				return false;
			}
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Something unexpected happened (maybe server is not active. Please start server and try again. Exception="+e.ToString());
			OpenErrorDialog ("Something unexpected happened (maybe server is not active.  Please start server and try again. Exception="+e.ToString());
			loginStatus = UInt16.MaxValue;
			return false;
		}
	}

	/// <summary>
	/// Sends one of three requests on the already open TLS stream: a password reset, a session
	/// refresh from the stored cookies, or a login or new-user request. It reads the framed reply
	/// the same way as LoginServerMessageSend and parses it directly. A successful login then
	/// starts game-server registration.
	/// </summary>
	bool LoginServerLoginSend(string username, string password, bool newUser, bool passwordLost, bool restore)
	{
		String login_msg;
		if(passwordLost)
		{
			login_msg = requestLostPassWordMessage(username);
		}
		else if(restore)
        {
            login_msg = requestRestoreConnection();
        }
		else
		{
			login_msg = this.newLoginMessage(username, password, newUser); 
		}
		
		byte[] outbytes = System.Text.Encoding.UTF8.GetBytes(login_msg);
		
		loginServerSslStream.Write(MessageFormat(outbytes));
		loginServerSslStream.Flush();
		
		// Read message from the server.
		byte[] resGathered = new byte[2 * LOGIN_SERVER_READ_BUFFER_SIZE];
		byte[] temp = new byte[LOGIN_SERVER_READ_BUFFER_SIZE];

		int bytesRead = 0;
		int totalBytesRead = 0;
		UInt16 totalSize = 0;

		// Same framing loop as LoginServerMessageSend: it reads until the two-byte length plus the
		// body have arrived or the stream ends.
		do
		{
			bytesRead = loginServerSslStream.Read(temp, 0, temp.Length);
			Array.Copy(temp, 0, resGathered, totalBytesRead, bytesRead);
			totalBytesRead += bytesRead;

            totalSize = (UInt16)((resGathered[0] << 8) + resGathered[1]);

            if (bytesRead == 0)
                break;


        }
        while (totalBytesRead < totalSize + 2);


		loginServerClient.Close();

        byte[] finalBytes = new byte[totalSize];
        Array.Copy(resGathered, 2, finalBytes, 0, totalSize);


        string final = Encoding.UTF8.GetString(finalBytes);
        
        // The reply is expected to be a JSON object with a sta key. A missing key or a non-object
        // reply throws into LoginServerConnectResult, which returns false.
        IDictionary parsed = MiniJSONWarCaster.Json.Deserialize(final) as Dictionary<string, object>;
		
		// For a password reset only the status matters: 0 means the email was sent. No session or
		// server fields are touched.
		if (passwordLost)
		{
			UInt16 status;
			status = (UInt16)(Int64)parsed["sta"];
			if (status == 0)
			{
				Log ("Email sent");
				return true;
			}
            LogError("ServerConnector::LoginServerLoginSend - status: " + status);
            Log("Email not found");
			return false;
		}
		
		// Unlike the newer login methods, this path stores the raw status in loginStatus for both
		// success and failure, and nonzero values are logged as the failure reason.
		loginStatus = (UInt16)(Int64)parsed["sta"]; 
		
		if(loginStatus == 0) {
			
			gameServers = new ArrayList();
			// The c and id keys are required here, while rc is optional and defaults to empty.
			loginServerCookie = (string)parsed["c"];

            if(parsed.Contains("rc"))
            {
                loginServerRefreshCookie = (string)parsed["rc"];
            }
            else
            {
                loginServerRefreshCookie = string.Empty;
            }

            loginServerSessionID = (string)parsed["id"];

            // Same entry layout as in loginServerResponseParse, but code and sid are not read.
            // Entries from this path therefore keep null codes.
            IList servers = (IList)parsed["g"];
            byte gameServerCount = servers != null ? (byte)servers.Count : (byte)0;
         
            
			for(int i = 0; i < gameServerCount; i++) {
				IDictionary gs = (IDictionary)((List<object>)parsed["g"])[i];

                string name = (string)gs["n"];
                string ip_address = (string)gs["ip"];
                UInt16 port = (UInt16)(Int64)gs["p"];
                UInt16 users_online = (UInt16)(Int64)gs["uo"];
                UInt16 users_reg = (UInt16)(Int64)gs["ur"];
				
				GameServerInfo gameServerInfo = new GameServerInfo();
				gameServerInfo.name = name;
				gameServerInfo.IpAddress = ip_address;
				gameServerInfo.port = port;
				gameServerInfo.usersOnline = users_online;
				gameServerInfo.usersRegistered = users_reg;
				gameServers.Add( gameServerInfo );
			}
			
			if( gameServerCount > 0 )
			{
				// Always registers with the first server in the list; there is no selection step
				// on this path.
				GameServerConnectResult( ((GameServerInfo)gameServers[0]).IpAddress, ((GameServerInfo)gameServers[0]).port );
			}
			else
			{
				Log("NO GAME SERVERS AVAILABLE!");
				
				if(serverRegisterTimeoutEvent != null)
				{
					serverRegisterTimeoutEvent(Language.Get("%%SERVER_CONNECTION_NO_GAME_SERVERS"));
				}
				
				loginStatus = 22;
				
				return false;
			}
			
			return true;
		}
		else {
			
			// Any nonzero status ends here and is logged with the numeric reason.
			Log("Login Failed. Reason=" + this.loginStatus);
			OpenErrorDialog("Login Failed. Reason=" + this.loginStatus);
			return false;
			
		}
	}
	
	/// <summary>
	/// Builds the login or new-user JSON. The two shapes differ only in the msg value.
	/// </summary>
	string newLoginMessage(string username, string password, bool newUser) {
		String login_msg;
		if(newUser) {
			login_msg = "{\"msg\":\"newuser\",\"un\":\"" + EscapeJson(username) + "\",\"pw\":\"" + EscapeJson(password) + "\"}";
		} else {
			login_msg = "{\"msg\":\"login\",\"un\":\"" + EscapeJson(username) + "\",\"pw\":\"" + EscapeJson(password) + "\"}";
		}
		return login_msg;
	}
	
	string requestLostPassWordMessage(string p_email)
	{
		string login_msg = "{\"msg\":\"rnp\",\"e\":\"" + EscapeJson(p_email) + "\"}";
		
		return login_msg;
    }

    /// <summary>
    /// Uses the in-memory session ID and refresh cookie, so it must follow a successful login that
    /// filled them.
    /// </summary>
    string requestRestoreConnection()
    {
        string login_msg = "{\"msg\":\"refresh\",\"id\":\"" + EscapeJson(loginServerSessionID) + "\",\"c\":\"" + EscapeJson(loginServerRefreshCookie) + "\"}";

        return login_msg;
    }

	/// <summary>
	/// Asks the game server to renew the game cookie. The refreshr response replaces
	/// gameServerCookie when it arrives.
	/// </summary>
	public void PlayerSessionRefresh(UInt32 playerUserID) {
		Log("Player Session Cookie Refresh");
        PlayerSessionRefreshJSONMessage refreshMessage = new PlayerSessionRefreshJSONMessage(gameServerCookie, playerUserID);
        SendData(refreshMessage, false);
	}

	/// <summary>
	/// Queues a logout like any other request. The logoutr response later clears the cookies, sets
	/// loginStatus to 99 and closes the socket.
	/// </summary>
	public void PlayerLogout(UInt32 playerUserID) {
		Log("Player Logout, keep logged in: " + keepLoggedIn);
        PlayerLogoutJSONMessage logoutMessage = new PlayerLogoutJSONMessage(gameServerCookie, playerUserID);
        SendData(logoutMessage, false);
    }

	// CONNECT TO GAME SERVER
	public void GameServerConnectResult(string server_ip, int server_port)
	{
		// Stores the game-server address and registers. The actual connect is deferred to the send
		// inside GameServerRegister.
		LogError("GameServerConnectResult, server_ip: " + server_ip);
        gameServerIP = server_ip;
		LogError("GameServerConnectResult, gameServerIP: " + gameServerIP);
        gameServerPort = server_port;
		
		GameServerRegister();
    }

	/// <summary>
	/// Completion callback of BeginConnect. It clears the pending flag, starts the read loop, and
	/// resends the request that triggered the connect, because SendData on a closed socket only
	/// started this connect and wrote nothing.
	/// </summary>
	void DoConnect(IAsyncResult ar)
    {
        LogError("ServerConnector::DoConnect");
		// Cleared first, so even a failed connect lets the next send start a new attempt.
		connectionPending = false;

		if(gameServerClient != null)
		{
			LogError("ServerConnector::DoConnect - connected: " + gameServerClient.Connected + ", no delay: " + gameServerClient.NoDelay);
		}

        // The read loop has to be running before the resend below, so the response is not missed.
        if (gameServerClient != null && gameServerClient.Connected)
        {
            BeginRead();
        }

		// The request in flight is encoded again with the current cookie, in case the cookie
		// changed between the first attempt and the connect finishing. Normally this is the
		// registration message.
		if (gameServerClient != null && gameServerClient.Connected && currentMessageBase != null)
		{
			LogError("ServerConnector::DoConnect - send data that was requested before connection established");
			PlayerRegMessage regMessageCheck = currentMessageBase as PlayerRegMessage;

			if(regMessageCheck == null)
			{
				LogError("ServerConnector::DoConnect - send data was not player reg mesage, as expeted");
			}
			else
			{
				LogError("ServerConnector::DoConnect - send data was nreg message, as expeted");
			}

			SendData(currentMessageBase.Code(gameServerCookie), currentMessageBase.isBinaryMessage);
		}


    }

    /// <summary>
    /// Starts an asynchronous connect to the stored game server, replacing any existing client with
    /// a new one that has Nagle's algorithm turned off. Returns at once, and DoConnect continues
    /// the work when the connect completes.
    /// </summary>
    void Connect()
    {
		// A second call while a connect is pending does nothing, so a burst of sends on a closed
		// socket causes only one connect.
		if(connectionPending == false)
		{
			connectionPending = true;
			
			if(gameServerClient == null)
			{
				gameServerClient = new TcpClient();
				gameServerClient.NoDelay = true;
				
				gameServerClient.BeginConnect(gameServerIP, gameServerPort, DoConnect, null);
			}
			else
			{
				gameServerClient.Close();
				gameServerClient = new TcpClient();
				gameServerClient.NoDelay = true;
				
				gameServerClient.BeginConnect(gameServerIP, gameServerPort, DoConnect, null);
			}
		}
		
		Log("TcpClient created");
    }

    /// <summary>
    /// Forgets the request in flight, so a connect completing later does not resend a message meant
    /// for the previous server.
    /// </summary>
    public void ServerSelectionChanged()
    {
        LogError("ServerConnector::ServerSelectionChanged - clear all pending things");
        currentMessageBase = null;

        if (outMessageQueue != null)
        {
        }
    }

    /// <summary>
    /// Decides how to react to a failed send or restore. Retry bookkeeping differs between a
    /// logged-in session and one that has not yet logged in, and both end in a full reset plus
    /// disconnectEvent after enough failures.
    /// </summary>
    void Disconnected(string exception = "")
    {
		LogError("ServerConnector::Disconnected");

        // Logged in: the first failures only mark the connection disconnected so Update schedules
        // a reconnect, and the counter rises only when the reconnect delay is nearly used up.
        if (loginStatus != 99)
        {

            LogError("Disconnected: reconnectCounter: " + reconnectCounter);

            if (currentMessageBase != null)
            {
                LogError("Disconnected: current message id: " + currentMessageBase.messageId);
            }

            // Fifth failed reconnect: drop the socket, clear the in-flight and listening flags and
            // the out queue, and report the disconnect unless the app is quitting. isDisconnected
            // is cleared so Update stops trying.
            if (reconnectCounter >= 5)
            {
                reconnectCounter = 0;

                if (gameServerClient != null)
                {
                    gameServerClient.Close();
                    gameServerClient = null;
                }

                islistening = false;
                sendingMessage = false;
                isDisconnected = false;

                // Pending requests are thrown away rather than replayed on a later connection.
                outMessageQueue = new ArrayList();

                if (disconnectEvent != null && shuttingDown == false)
                {
					LogError("Throw disconnected event");
                    disconnectEvent();
                }

            }
            else
            {

                // Below the limit: mark disconnected so Update counts down reconnectDelayRemaining
                // and then calls ConnectionRestore.
                isDisconnected = true;

                // Only when the reconnect delay is nearly over (1 second or less) is the socket
                // closed and the attempt counted. Example: right after a registration,
                // reconnectDelayRemaining is -1, so the first failure closes the socket, sets the
                // counter to 1 and restarts the 10-second delay.
                if (reconnectDelayRemaining <= 1)
                {
                    if (gameServerClient != null)
                    {
                        gameServerClient.Close();
                        gameServerClient = null;
                    }

                    reconnectCounter++;

                    // From the second counted attempt on, the soft notification tells the UI there
                    // is no connection.
                    if (reconnectCounter >= 2)
                    {
                        if (this.softNotifConnectionEvent != null)
                        {
                            this.softNotifConnectionEvent(ID_loginStatus.NoConnection);
                        }
                    }
                    reconnectDelayRemaining = reconnectDelay;
                    isDisconnected = true;
                }
                else
                {

                }
            }
        }
        else
        {
            // Not logged in: every call counts, and the fifth resets everything the same way as
            // the logged-in branch.
            reconnectCounter++;

            if (reconnectCounter >= 5)
            {
                reconnectCounter = 0;


                if (gameServerClient != null)
                {
                    gameServerClient.Close();
                    gameServerClient = null;
                }

                islistening = false;
                sendingMessage = false;
                isDisconnected = false;

                outMessageQueue = new ArrayList();

                if (disconnectEvent != null && shuttingDown == false)
                {
					LogError("Throw disconnected event");
                    disconnectEvent();
                }
            }

            LogError("ServerConnector::Disconnected, server status not logged in");
        }
    }

    /// <summary>
    /// Per-frame driver. In order it handles a scheduled restore (and returns early), saves a
    /// pending session, runs the registration timeout, runs the reconnect countdown, and checks for
    /// no-response timeouts on the request in flight.
    /// </summary>
    public void Update()
    {
        // A restore requested from the read path runs here and ends this frame's work, so the
        // other timers see the new connection state on the next frame.
        if(restoreOnNextUpdate == true)
        {
            restoreOnNextUpdate = false;
            ConnectionRestore();
            return;
        }

        // Saves the refresh cookie and session ID under the keys fstkey and sid, so a later launch
        // can restore the session.
        if (storeSessionRequested)
        {
            PlayerPrefs.SetString("fstkey", loginServerRefreshCookie);
            PlayerPrefs.SetString("sid", loginServerSessionID);
            storeSessionRequested = false;
        }

        // Counts the registration timeout down, and on expiry reports the timeout and then retries
        // or gives up depending on serverRetryCount.
        if (serverTimeoutRunning == true)
        {
            serverRegisterTimeoutRemaining -= Time.deltaTime;

            if (serverRegisterTimeoutRemaining <= 0)
            {

                LogError("ServerConnector::Update - server not responding, retry count: " + this.serverRetryCount);
                OpenErrorDialog("gameServer did not respond");

                // The timer stays running and restarts from the full timeout, so a retry that also
                // gets no answer is caught again.
                serverTimeoutRunning = true;
                serverRegisterTimeoutRemaining = serverRegisterTimeout;

                reconnectDelayRemaining = reconnectDelay;

                loginStatus = 99;

                if (serverRegisterTimeoutEvent != null)
                {
                    serverRegisterTimeoutEvent(Language.Get("%%SERVER_CONNECTION_TIMEOUT"));
                }

                // Only after more than one registration attempt does the UI get the softer
                // server-not-responding notice.
                if (this.serverRetryCount > 1)
                {
                    if (this.softNotifConnectionEvent != null)
                    {
                        this.softNotifConnectionEvent(ID_loginStatus.ServerNotResponding);
                    }
                }

                // Up to 5 attempts go through a full ConnectionRestore. When the restore reaches
                // GameServerRegister, that call increments serverRetryCount itself, so the count
                // is bumped here only if it did not change. This way a failed login-server step
                // still counts toward the limit.
                if(this.serverRetryCount <= 5) {
                    LogError("ServerConnector::Update - server not responding, retry connection");
                    int retryCountBefore = this.serverRetryCount;
                    ConnectionRestore();
                    if (this.serverRetryCount == retryCountBefore)
                    {
                        this.serverRetryCount++;
                    }
                } 
                else {
                    LogError("ServerConnector::Update - server not responding, tried long enough, just go back to login screen");
                    serverTimeoutRunning = false;
                    // Setting the counter above 5 makes Disconnected take its reset branch in
                    // either login state, because loginStatus was just set to 99 and that branch
                    // adds one more before comparing. Example: 6 becomes 7, 7 is at least 5, so
                    // the connection is dropped and disconnectEvent fires.
                    reconnectCounter = 6;
                    Disconnected();
                }

            }
        }

        // When the reconnect delay runs out, the stale in-flight bytes are dropped and a full
        // restore is attempted. A failed restore goes back to Disconnected, with the delay just
        // reset to its full value.
        if (isDisconnected == true && reconnectDelayRemaining <= 0)
        {
            currentOutgoingData = null;
            reconnectDelayRemaining = reconnectDelay;


            if (ConnectionRestore())
            {
                reconnectDelayRemaining = reconnectDelay;
            }
            else
            {
                Disconnected();
            }
        }
        else if (isDisconnected == true)
        {
            reconnectDelayRemaining -= Time.deltaTime;
        }

        // No response within forceSendDelay after a write: count it, notify from the second miss
        // on, and after more than 5 misses drop the connection and queued requests the same way
        // Disconnected does.
        if (forceSend == true && forceSendDelayRemaining <= 0 && isDisconnected == false)
        {
            if (currentMessageBase != null)
            {
                UnityEngine.Debug.LogError("ServerConnector::Update(Other) - server did not response fast enough, trying again, message: " + currentMessageBase.messageId);
            }
            else
            {
                UnityEngine.Debug.LogError("ServerConnector::Update(Other) - server did not response fast enough, trying again...");
            }

            this.noResponseCounter++;
            forceSend = false;

            if (gameServerWaitBuffer != null)
            {
                LogError("WaitBuffer lenght: " + this.gameServerWaitBuffer.Count);
                LogError("Contenct: " + Encoding.UTF8.GetString(this.gameServerWaitBuffer.ToArray()));
            }

            if (noResponseCounter > 1)
            {
                if (this.softNotifConnectionEvent != null)
                {
                    this.softNotifConnectionEvent(ID_loginStatus.ServerNotResponding);
                }
            }

            // Sixth consecutive miss: clear the partial-frame buffer and the socket, reset the
            // flags, empty the out queue and raise disconnectEvent unless quitting. The return
            // skips the rest of the frame.
            if (this.noResponseCounter > 5)
            {
                noResponseCounter = 0;
                gameServerWaitBuffer.Clear();

                if (gameServerClient != null)
                {
                    gameServerClient.Close();
                    gameServerClient = null;
                }

                islistening = false;
                sendingMessage = false;
                isDisconnected = false;

                outMessageQueue = new ArrayList();

                if (disconnectEvent != null && shuttingDown == false)
                {
					LogError("Throw disconnected event");
                    disconnectEvent();
                }

                return;
            }

            forceSend = false;
        }
        else if (forceSend == true && isDisconnected == false)
        {
            forceSendDelayRemaining -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Registers again with a different requested player name, keeping the current server and login
    /// cookies.
    /// </summary>
    public void GameServerRegisterRetry(string newPlayerName)
    {
        requestedPlayerName = newPlayerName;
        GameServerRegister();
    }

    /// <summary>
    /// Sends the player registration, which carries the login session ID, the requested name and
    /// the login cookie, and puts it ahead of all queued requests. It also starts the registration
    /// timeout that Update watches.
    /// </summary>
    private void GameServerRegister()
    {
		Log("ServerConnector::GameServerRegister");

        byte regType = 0;
        regType = 1;
        PlayerRegMessage regMessage = new PlayerRegMessage(loginServerSessionID, requestedPlayerName, regType, loginServerCookie);

        // Clearing both flags lets SendData send the registration at once, even if an earlier
        // request was still marked in flight, and lets the read loop be started again.
        islistening = false;
        sendingMessage = false;

        
        serverTimeoutRunning = true;
        serverRegisterTimeoutRemaining = serverRegisterTimeout;
        // Counted per attempt and reset by the registration response. Update uses it to limit
        // retries to 5.
        serverRetryCount++;

        // Until the registration response provides a game cookie, the login cookie is used for
        // encoding.
        gameServerCookie = loginServerCookie;
        SendData(regMessage, true);
        
    }

    /// <summary>
    /// Requests the player's data. The binary response is sent to the GameEngine queue.
    /// </summary>
    public void GetPlayerData()
    {
        Log("Getting player data");
		PlayerDataMessage playerMsg = new PlayerDataMessage();
       
        SendData(playerMsg, false);
    }

	public void GetPlayerName(uint playerUserID) {
        Log("Getting player name for ID: " + playerUserID);
		uint[] userIds = new uint[] { playerUserID };
        PlayerNamesGetJSONMessage playerMsg = new PlayerNamesGetJSONMessage(gameServerCookie, userIds);
        SendData(playerMsg, false);
    }

    public void GetPlayerName(uint[] playerUserID) {
        Log("Getting player names for ID: " + playerUserID);
        PlayerNamesGetJSONMessage playerMsg = new PlayerNamesGetJSONMessage(gameServerCookie, playerUserID);
        SendData(playerMsg, false);
    }

	public void SetPlayerName(uint playerUserID, string p_name) {
		Log("Setting player name for ID: " + playerUserID);
		PlayerNameSetJSONMessage playerNameMsg = new PlayerNameSetJSONMessage(gameServerCookie, playerUserID, p_name);
		SendData(playerNameMsg, false);
	}

	public void PlayerInfosGet(uint playerUserID) {
		Log("Getting player infos for ID: " + playerUserID);
		PlayerInfosGetJSONMessage playerMsg = new PlayerInfosGetJSONMessage(gameServerCookie, playerUserID);
		SendData(playerMsg, false);
	}

	public void PlayerInfosSet(uint playerUserID, string p_describtion, string p_mod) {
		Log("Setting player infos for ID: " + playerUserID);
		PlayerInfosSetJSONMessage playerInfosMsg = new PlayerInfosSetJSONMessage(gameServerCookie, playerUserID, p_describtion, p_mod);
		SendData(playerInfosMsg, false);
	}

    /// <summary>
    /// goToFrontOfLine places the request ahead of the others waiting, though never ahead of the
    /// request already in flight.
    /// </summary>
    public void PlayerRanksGet(UInt32 playerUserID, UInt16 p_startIndex, byte p_limit, GameEngineLib.EnumRanksSort p_sort_field, bool goToFrontOfLine = false) {
        Log("Getting Player ranks " + playerUserID);
        PlayerRanksJSONMessage playerRanksMessage = new PlayerRanksJSONMessage(gameServerCookie, playerUserID, p_startIndex, p_limit, p_sort_field);
        SendData(playerRanksMessage, goToFrontOfLine);
    }

    public void PlayerMissionStatusGet()
    {
        Log("Player Mission Claim ");
        PlayerMissionStatusMessage playerMissionClaimMsg = new PlayerMissionStatusMessage();
        SendData(playerMissionClaimMsg, false);
    }

    public void PlayerMissionClaim(byte p_missionPath, byte p_missionId, byte p_targetId, byte p_accept)
    {
        Log("Player Mission Claim ");
        PlayerMissionClaimMessage playerMissionClaimMsg = new PlayerMissionClaimMessage(p_missionPath, p_missionId, p_targetId, p_accept);
        SendData(playerMissionClaimMsg, false);
    }

    public void PlayerOthersDataGet(UInt32 p_user_id, bool goToFrontOfLine = false)
    {
        Log("Player Others Data Get ");
        PlayerOthersDataGetMessage playerMissionClaimMsg = new PlayerOthersDataGetMessage(p_user_id);
        SendData(playerMissionClaimMsg, goToFrontOfLine);
    }

    public void GetPlayerTownList()
    {
        Log("ServerConnector::GetPlayerTownList");
        PlayerTownListGetMessage townListMsg = new PlayerTownListGetMessage();
        SendData(townListMsg, false);
    }

    /// <summary>
    /// Requests one town's data by its coordinates. The response goes to the WorldTownEngine queue.
    /// </summary>
    public void GetTownData(UInt16 x, UInt16 y)
    {
        Log("Getting town data...");
        TownDataGetMessage townDataMsg = new TownDataGetMessage();
        townDataMsg.townX = x;
        townDataMsg.townY = y;

        SendData(townDataMsg, false);
    }

    public void GetTownInfo(UInt16 townX, UInt16 townY, UInt32 playerOwnerId) {
        Log("Getting town info for ID: " + playerOwnerId);
        TownInfoJSONMessage.TownInfoRequest[] towns = new TownInfoJSONMessage.TownInfoRequest[] { new TownInfoJSONMessage.TownInfoRequest() };
        towns[0].ownerId = playerOwnerId;
        towns[0].townX = townX;
        towns[0].townY = townY;
        TownInfoJSONMessage townMsg = new TownInfoJSONMessage(gameServerCookie, towns);
        SendData(townMsg, false);
    }

    /// <summary>
    /// Vector2 coordinates are cast to UInt16, so fractions are truncated toward zero. Every
    /// request uses the same owner ID.
    /// </summary>
    public void GetTownInfos(Vector2[] towns, UInt32 playerOwnerId) {
        Log("Getting town info for ID: " + playerOwnerId);
        TownInfoJSONMessage.TownInfoRequest[] townRequests = new TownInfoJSONMessage.TownInfoRequest[towns.Length];
        for(int i = 0; i < towns.Length; ++i) {
            townRequests[i].ownerId = playerOwnerId;
            townRequests[i].townX = (UInt16)towns[i].x;
            townRequests[i].townY = (UInt16)towns[i].y;
        }
        TownInfoJSONMessage townMsg = new TownInfoJSONMessage(gameServerCookie, townRequests);
        SendData(townMsg, false);
    }

    public void GetTownInfos( TownInfoJSONMessage.TownInfoRequest[] towns, bool frontOfLine = false ) {
        Log("Getting town infos");
        TownInfoJSONMessage townMsg = new TownInfoJSONMessage(gameServerCookie, towns);
        SendData( townMsg, frontOfLine );
    }

    public void SetTownInfo(UInt16 townX, UInt16 townY, UInt32 playerOwnerId, string p_name) {
        Log("Setting town info for ID: " + playerOwnerId);
        TownInfoSetJSONMessage townMsg = new TownInfoSetJSONMessage(gameServerCookie, townX, townY, playerOwnerId, p_name);
        SendData(townMsg, false);
    }

    public void GetTownResources(UInt16 x, UInt16 y)
    {
        Log("Getting town resources details...");
        TownResourcesGetMessage townResourceMsg = new TownResourcesGetMessage();
        townResourceMsg.townX = x;
        townResourceMsg.townY = y;
        SendData(townResourceMsg, false);
    }

    public void GetTownBuildings(UInt16 x, UInt16 y)
    {
        Log("Getting town buildins details...");
        TownBuildingsGetMessage message = new TownBuildingsGetMessage();
        message.townX = x;
        message.townY = y;
        SendData(message, false);
    }

    public void GetTownAll(UInt16 x, UInt16 y, bool goToFrontOfLine = false)
    {
        Log("Getting town all...");
        TownAllGetMessage message = new TownAllGetMessage();
        message.townX = x;
        message.townY = y;
        SendData(message, goToFrontOfLine);
    }

    /// <summary>
    /// Sets a town block. The only difference from BuildTownInstant and BuildTownQueueAdd is the
    /// last constructor argument: 0 here, 1 and 2 there. The block, type and level are narrowed to
    /// bytes.
    /// </summary>
    public void SetTownDetails(UInt16 town_x, UInt16 town_y, UInt16 blockId, UInt16 type, UInt16 requested_level)
    {
        Log("Setting town details...");
        TownDetailsSetMessage message = new TownDetailsSetMessage(town_x, town_y, (byte)blockId, (byte)type, (byte)requested_level, 0);
        SendData(message, false);
    }

    public void BuildTownInstant(UInt16 town_x, UInt16 town_y, UInt16 blockId, UInt16 type, UInt16 requested_level)
    {
        Log("Instant build...");
        TownDetailsSetMessage message = new TownDetailsSetMessage(town_x, town_y, (byte)blockId, (byte)type, (byte)requested_level, 1);
        SendData(message, false);
    }

    public void BuildTownQueueAdd(UInt16 town_x, UInt16 town_y, UInt16 blockId, UInt16 type, UInt16 requested_level) {
        Log("Instant build...");
        TownDetailsSetMessage message = new TownDetailsSetMessage(town_x, town_y, (byte)blockId, (byte)type, (byte)requested_level, 2);
        SendData(message, false);
    }

    public void TownSettingSet(UInt16 town_x, UInt16 town_y, byte settingId, byte settingValue)
    {
        Log("TownSettingSet");
        TownSettingSetMessage message = new TownSettingSetMessage(town_x, town_y, settingId, settingValue);
        SendData(message, false);
    }

    /// <summary>
    /// Requests a square of tiles, worldTilesGetArea on each side. A coordinate at or below half
    /// the area is clamped to 0; otherwise it is used unchanged as the start. Example: with an area
    /// of 20, x=8 starts at 0 and x=15 starts at 15.
    /// </summary>
    public void GetWorldTiles(UInt16 x, UInt16 y, uint timeStamp, bool goToFrontOfLine = false)
    {
        Log("Getting world tiles at x:" + x + ", y:" + y + ", timeStamp: " + timeStamp);

        UInt16 worldStartWidth = x <= GameEngine.worldTilesGetArea / 2 ? (UInt16)0 : x;
        UInt16 worldStartHeight = y <= GameEngine.worldTilesGetArea / 2 ? (UInt16)0 : y;

        // The area is narrowed to a byte per axis, so it has to stay below 256.
        byte tileCountX = (byte)GameEngine.worldTilesGetArea;
        byte tileCountY = (byte)GameEngine.worldTilesGetArea;

        WorldTilesGetMessage worldTileMsg = new WorldTilesGetMessage(worldStartWidth, worldStartHeight, 
                                                                    tileCountX, tileCountY, timeStamp);
        SendData(worldTileMsg, goToFrontOfLine);
    }

    /// <summary>
    /// Requests exactly one tile at the given coordinates, passing 0 as the timestamp.
    /// </summary>
    public void GetSingleWorldTiles(UInt16 x, UInt16 y)
    {
        Log("Getting world tiles at x:" + x + ", y:" + y);

        UInt16 worldStartWidth = x;
        UInt16 worldStartHeight = y;

        byte tileCountX = 1;
        byte tileCountY = 1;

        WorldTilesGetMessage worldTileMsg = new WorldTilesGetMessage(worldStartWidth, worldStartHeight,
                                                                    tileCountX, tileCountY, 0);
        SendData(worldTileMsg, false);
    }

    public void TownBarrackRecruit(UInt16 p_town_x, UInt16 p_town_y, byte p_soldier_class, UInt32 p_count, byte p_instant)
    {
        Log("Town Barracks Recruit");

        TownBarrackRecruitMessage barrackRecruitMessage = new TownBarrackRecruitMessage(p_town_x, p_town_y, p_soldier_class, p_count, p_instant);
        
        SendData(barrackRecruitMessage, false);
    }

    public void TownBarrackStatusGet(UInt16 town_x, UInt16 town_y)
    {
        Log("Town Barracks status get");

        TownBarracksStatusMessage barrackStatusMessage = new TownBarracksStatusMessage(town_x, town_y);

        SendData(barrackStatusMessage, false);
    }

    /// <summary>
    /// Sends the scout at the front of the queue and then queues a player-data request behind it.
    /// </summary>
    public void TownScout(UInt16 town_x, UInt16 town_y, UInt16 target, byte[] scouted)
    {
        LogError("Town Scout get - targets count: " + scouted.Length);

        TownScoutMessage scoutMessage = new TownScoutMessage(town_x, town_y, target, scouted);

        SendData(scoutMessage, true);
        this.GetPlayerData();
    }

    public void HeroRecruit(UInt16 p_townX, UInt16 p_townY, byte p_hero_class, byte p_hero_level)
    {
        Log("Hero Recruit");

        HeroRecruitMessage heroRecruitMessage = new HeroRecruitMessage(p_townX, p_townY, p_hero_class, p_hero_level);

        SendData(heroRecruitMessage, false);
    }

    public void HeroRelease(UInt16 p_townX, UInt16 p_townY, byte p_heroId)
    {
        Log("Hero Release");

        HeroReleaseMessage heroReleaseMessage = new HeroReleaseMessage(p_heroId);

        SendData(heroReleaseMessage, false);
    }

    public void HeroAwake(byte p_heroId)
    {
        Log("Hero Awake");

        HeroAwakeMessage heroAwakeMessage = new HeroAwakeMessage(p_heroId, 0);

        SendData(heroAwakeMessage, false);
    }

    public void HeroAwakeInstant(byte p_heroId)
    {
        Log("Hero Awake Instant");

        HeroAwakeMessage heroAwakeMessage = new HeroAwakeMessage(p_heroId, 1);

        SendData(heroAwakeMessage, false);
    }

    public void HeroDataGet(byte p_heroId)
    {
        Log("Hero Data Get, hero ID: " + p_heroId);

        HeroDataGetMessage dataGetMessage = new HeroDataGetMessage(p_heroId);

        SendData(dataGetMessage, false);
    }

    public void HeroInfoGet(UInt32 p_userId, byte p_heroId)
    {
        Log("Hero Info Get, hero ID: " + p_heroId);
        HeroInfoJSONMessage.HeroInfoRequest[] heroInfos = new HeroInfoJSONMessage.HeroInfoRequest[] { new HeroInfoJSONMessage.HeroInfoRequest()};
        heroInfos[0].ownerId = p_userId;
        heroInfos[0].heroId = p_heroId;
        HeroInfoJSONMessage dataGetMessage = new HeroInfoJSONMessage(gameServerCookie, heroInfos);

        SendData(dataGetMessage, false);
    }
    /// <summary>
    /// Pairs user and hero IDs by index. p_heroId must be at least as long as p_userId, or the loop
    /// throws.
    /// </summary>
    public void HeroInfosGet(UInt32[] p_userId, byte[] p_heroId)
    {
        Log("Hero Info Get, hero ID: " + p_heroId);
        HeroInfoJSONMessage.HeroInfoRequest[] heroInfos = new HeroInfoJSONMessage.HeroInfoRequest[p_userId.Length];
        for(int i = 0; i < p_userId.Length; ++i)
        {
            heroInfos[i].ownerId = p_userId[i];
            heroInfos[i].heroId = p_heroId[i];
        }
        HeroInfoJSONMessage dataGetMessage = new HeroInfoJSONMessage(gameServerCookie, heroInfos);

        SendData(dataGetMessage, false);
    }

	public void HeroInfosGet(HeroInfoJSONMessage.HeroInfoRequest[] heros ) {
		Log("Hero Infos Get ");
		HeroInfoJSONMessage dataGetMessage = new HeroInfoJSONMessage(gameServerCookie, heros);

		SendData(dataGetMessage, false);
	}

    public void HeroInfoSet(UInt32 p_userId, byte p_heroId, string p_name)
    {
        Log("Hero Info Set, hero ID: " + p_heroId);
        HeroInfoSetJSONMessage dataSetMessage = new HeroInfoSetJSONMessage(gameServerCookie, p_userId, p_heroId, p_name);
        SendData(dataSetMessage, false);
    }

    public void HeroListGet()
    {
        Log("Hero List Get");

        HeroListGetMessage heroListGetMessage = new HeroListGetMessage();

        SendData(heroListGetMessage, false);
    }

    public void HeroEquipmentSet(byte p_heroId, byte[] equipment)
    {
        Log("Creating new group");

        HeroEquipmentSetMessage heroEquipmentSetMessage = new HeroEquipmentSetMessage(p_heroId, equipment);

        SendData(heroEquipmentSetMessage, false);
    }

    /// <summary>
    /// Converts the hero grid into 8 battle groups of 5 heroes, each with one soldier count.
    /// heroIds must be at least [8,5] and soldiers at least 8 long, or the copy throws.
    /// </summary>
    public void ArmyMoveNew(UInt16 p_townX, UInt16 p_townY, byte[,] heroIds, UInt32[] soldiers, UInt16 p_destX, UInt16 p_destY, byte p_mode)
    {
        LogError("ServerConnector::Moving army");
        ArmyMoveNewMessage.ArmyBattleUnits[] battleGroups = new ArmyMoveNewMessage.ArmyBattleUnits[8];
        for(int i = 0; i < 8; ++i)
        {
            battleGroups[i].heroIds = new byte[5];
            for (int x = 0; x < 5; ++x)
            {
                battleGroups[i].heroIds[x] = heroIds[i,x];
            }
            battleGroups[i].soldiers = soldiers[i];
        }

        ArmyMoveNewMessage armyMoveMessage = new ArmyMoveNewMessage(p_townX, p_townY, battleGroups, p_destX, p_destY, p_mode);

        SendData(armyMoveMessage, false);
    }

    public void ArmyMoveBackHome(UInt32 p_armyOwnerId, ushort p_armyId)
    {
        LogError("ServerConnector::Moving army back home");

        ArmyMoveBackHomeMessage armyMoveMessage = new ArmyMoveBackHomeMessage(p_armyOwnerId, p_armyId);

        SendData(armyMoveMessage, false);
    }

	public void ArmyInfoGet( UInt32 p_armyOwnerId, ushort p_armyId ) {
		LogError("ServerConnector::Army Info Get");
		
		ArmyInfoGetMessage armyInfoMessage = new ArmyInfoGetMessage(p_armyOwnerId, p_armyId);
		
		SendData(armyInfoMessage, false);
	}

	public void ArmyTownListGet( UInt16 p_townX, UInt16 p_townY ) {
		Log("Town Army List Get");
		ArmyTownListGetMessage armyTownMessage = new ArmyTownListGetMessage(p_townX, p_townY);
		SendData(armyTownMessage, false);
	}

    public void GetReportHeaders( UInt32 p_playerUserId, ushort startIndex, uint timestamp) {
        Log("Report Headers Get");
        ReportHeadersGetJSONMessage msg = new ReportHeadersGetJSONMessage(gameServerCookie, p_playerUserId, startIndex, timestamp);
        SendData(msg, false);
    }

    public void GetReportInfoLong(UInt32 p_playerUserId, string p_reportId) {
        Log("Report Info Get");
        string[] reports = new string[1] { p_reportId };
        ReportInfoGetJSONMessage msg = new ReportInfoGetJSONMessage(gameServerCookie, p_playerUserId, reports, 0);
        SendData(msg, false);
    }

    public void GetReportInfo(UInt32 p_playerUserId, string p_reportId) {
        Log("Report Info Get");
        string[] reports = new string[1] { p_reportId };        
        ReportInfoGetJSONMessage msg = new ReportInfoGetJSONMessage(gameServerCookie, p_playerUserId, reports, 1);
        SendData(msg, false);
    }

    public void GetReportInfo(UInt32 p_playerUserId, string[] p_reportIds) {
        Log("Report Info Get");
        ReportInfoGetJSONMessage msg = new ReportInfoGetJSONMessage(gameServerCookie, p_playerUserId, p_reportIds, 1);
        SendData(msg, false);
    }

	public void P2PMessageSend( UInt32 p_playerUserId, string p_receiverName, string p_message) {
		Log("Player to Player Message Send");

		ReportMessageSendJSONMessage msg = new ReportMessageSendJSONMessage(gameServerCookie, p_playerUserId, p_receiverName, p_message, 0);
		SendData(msg, false);
	}

    /// <summary>
    /// The receiver is given by ID and the name is sent empty. The other overload sends a name with
    /// receiver ID 0.
    /// </summary>
    public void P2PMessageSend(UInt32 p_playerUserId, UInt32 p_receiverId, string p_message) {
        LogError("Player to Player Message Send, receiver id: " + p_receiverId);

        ReportMessageSendJSONMessage msg = new ReportMessageSendJSONMessage(gameServerCookie, p_playerUserId, string.Empty, p_message, p_receiverId);
        SendData(msg, false);
    }

    public void ReportUpdate(uint p_playerUserId, string p_reportId, byte p_action) {
        Log("Report Update");

        string[] reports = new string[1] { p_reportId };
        ReportInfoUpdateJSONMessage msg = new ReportInfoUpdateJSONMessage(gameServerCookie, p_playerUserId, reports, p_action);
        SendData(msg, false);
    }

	public void CoalitionNew() {
		Log("Coalition New");

		CoalitionNewMessage newMsg = new CoalitionNewMessage();
		SendData(newMsg, false);
	}

	public void CoalitionPlayerInvite(ushort p_coalitionId,uint p_userId) {
		Log("Coalition Player Invite");

		CoalitionPlayerInviteMessage inviteMsg = new CoalitionPlayerInviteMessage(p_coalitionId, p_userId);
		SendData(inviteMsg, false);
	}

	public void CoalitionPlayerJoin(ushort p_coalitionId, uint p_userId) {
		Log("Coalition Player Join");

        CoalitionPlayerJoinJSONMessage joinMsg = new CoalitionPlayerJoinJSONMessage(gameServerCookie, p_userId, p_coalitionId);
		SendData(joinMsg, false);
	}

	public void CoalitionMemberRemove(ushort p_coalitionId, uint p_userId) {
		Log("Coalition Member remove");

		CoalitionMemberRemoveMessage removeMsg = new CoalitionMemberRemoveMessage(p_coalitionId, p_userId);
		SendData(removeMsg, false);
	}

	public void CoalitionNameGet(ushort coalitionID, bool goToFrontOfLIne = false) {
		Log("Getting coalition name for ID: " + coalitionID);
		ushort[] IDS = new ushort[] { coalitionID };
		CoalitionNamesGetJSONMessage coalitionMsg = new CoalitionNamesGetJSONMessage(gameServerCookie, IDS);
		SendData(coalitionMsg, goToFrontOfLIne);
	}

    public void CoalitionNamesGet(ushort[] coalitionIDs) {
        Log("Getting coalition names");
        CoalitionNamesGetJSONMessage coalitionMsg = new CoalitionNamesGetJSONMessage(gameServerCookie, coalitionIDs);
        SendData(coalitionMsg, false);
    }

	public void CoalitionNameSet(uint p_user_id, ushort coalitionID, string name) {
		Log("Setting Coalition name for ID: " + coalitionID);
		CoalitionNameSetJSONMessage coalitionMsg = new CoalitionNameSetJSONMessage(gameServerCookie, p_user_id, coalitionID, name);
		SendData(coalitionMsg, false);
	}

	public void CoalitionInfosGet(ushort coalitionID) {
		Log("Getting Coalition infos for ID: " + coalitionID);
		CoalitionInfosGetJSONMessage coalitionMsg = new CoalitionInfosGetJSONMessage(gameServerCookie, coalitionID);
		SendData(coalitionMsg, false);
	}

	public void CoalitionInfosSet(uint playerUserID, ushort p_coalitionID, string p_describtion) {
		Log("Setting Coalition infos for ID: " + p_coalitionID);
		CoalitionInfosSetJSONMessage coalitionMsg = new CoalitionInfosSetJSONMessage(gameServerCookie, playerUserID, p_coalitionID, p_describtion);
		SendData(coalitionMsg, false);
	}

	public void CoalitionMemberListGet(ushort coalitionID) {
		Log("Getting Coalition Member List Get for ID: " + coalitionID);
		CoalitionMemberListGetMessage coalitionMsg = new CoalitionMemberListGetMessage(coalitionID);
		SendData(coalitionMsg, false);	
	}

	public void CoalitionDataGet(ushort coalitionID) {
		Log("Getting Coalition Data for ID: " + coalitionID);

		CoalitionDataGetMessage coalitionMsg = new CoalitionDataGetMessage(coalitionID);
		SendData(coalitionMsg, false);	
	}

	public void CoalitionLeaderSet(ushort coalitionID, byte index, uint p_userID) {
		Log("Setting Coalition Leader for ID: " + coalitionID);

		CoalitionLeaderSetMessage coalitionMsg = new CoalitionLeaderSetMessage(coalitionID, index, p_userID);
		SendData(coalitionMsg, false);	
	}

	public void CoalitionWarStatesGet(ushort coalitionID) {
		Log("Getting Coalition War States for ID: " + coalitionID);

		CoalitionWarStatesGetMessage coalitionMsg = new CoalitionWarStatesGetMessage(coalitionID);
		SendData(coalitionMsg, false);	
	}

	public void CoalitionWarDeclare(ushort from_coalitionID, ushort to_coalitionID) {
		Log("Declaring Coalition War for ID: " + from_coalitionID);

		CoalitionWarDeclareMessage coalitionMsg = new CoalitionWarDeclareMessage(from_coalitionID, to_coalitionID);
		SendData(coalitionMsg, false);	
	}

    public void CoalitionMessageSend(ushort to_coalitionID, uint p_playerUserId, string p_text) {
        Log("Sending Message to Coalition: " + to_coalitionID);

        ReportCoalitionMessageSendJSONMessage msg = new ReportCoalitionMessageSendJSONMessage(gameServerCookie, p_playerUserId, to_coalitionID, p_text);
        SendData(msg, false);
    }

    public void CoalitionMessageHeadersGet(ushort to_coalitionID, uint p_playerUserId, ushort startIndex, uint timestamp) {
        Log("Getting Coalition Message Headers: " + to_coalitionID);

        ReportCoalitionHeadersGetJSONMessage msg = new ReportCoalitionHeadersGetJSONMessage(gameServerCookie, p_playerUserId, to_coalitionID, startIndex, timestamp);
        SendData(msg, false);
    }

    public void CoalitionMessageRemove(ushort to_coalitionID, uint p_playerUserId, string p_id) {
        Log("Removing Coalition Message: " + to_coalitionID);

        CoalitionMessageRemoveJSONMessage msg = new CoalitionMessageRemoveJSONMessage(gameServerCookie, p_playerUserId, to_coalitionID, p_id);
        SendData(msg, false);
    }

    public void CoalitionRanksGet(ushort coalitionID, uint p_userId, UInt16 p_startIndex, byte p_limit, GameEngineLib.EnumRanksSort p_sort_field,bool goToFrontOfLine = false) {
        Log("Getting Coalition ranks " + coalitionID);
        CoalitionRanksJSONMessage playerRanksMessage = new CoalitionRanksJSONMessage(gameServerCookie, p_userId, coalitionID, p_startIndex, p_limit, p_sort_field);
        SendData(playerRanksMessage, goToFrontOfLine);
    }

    public void NewPlayerInvite(uint p_userId, string p_email, string p_message) {
        Log("New Player invite " + p_email);
        NewPlayerInviteJSONMessage msg = new NewPlayerInviteJSONMessage(gameServerCookie, p_userId, p_email, p_message);
        SendData(msg, false);
    }

    public void PlayerInviteCodeGet(uint p_userId) {
        Log("Player invite code get ");
        PlayerInviteCodeGetJSONMessage msg = new PlayerInviteCodeGetJSONMessage(gameServerCookie, p_userId);
        SendData(msg, false);
    }

    /// <summary>
    /// All four trade calls share one message type. They differ in the action argument (1 sell, 2
    /// buy, 3 accept, 4 cancel), and cancel and accept send zero item fields with a trade ID
    /// instead.
    /// </summary>
    public void TradeOfferSell(uint p_userId, UInt16 p_townX, UInt16 p_townY, UInt16 p_itemType, uint p_itemCount, uint p_price) {
        Log("TradeOfferSell");
        TradeOfferJSONMessage msg = new TradeOfferJSONMessage(gameServerCookie, p_userId, p_townX, p_townY, 1, p_itemType, p_itemCount, p_price, String.Empty);
        SendData(msg, false);
    }

    public void TradeOfferBuy(uint p_userId, UInt16 p_townX, UInt16 p_townY, UInt16 p_itemType, uint p_itemCount, uint p_price) {
        Log("TradeOfferBuy");
        TradeOfferJSONMessage msg = new TradeOfferJSONMessage(gameServerCookie, p_userId, p_townX, p_townY, 2, p_itemType, p_itemCount, p_price, String.Empty);
        SendData(msg, false);
    }

    public void TradeOfferCancel(uint p_userId, UInt16 p_townX, UInt16 p_townY, string p_trade_id) {
        Log("TradeOfferCancel");
        TradeOfferJSONMessage msg = new TradeOfferJSONMessage(gameServerCookie, p_userId, p_townX, p_townY, 4, 0, 0, 0, p_trade_id);
        SendData(msg, false);
    }

    public void TradeOfferAccept(uint p_userId, UInt16 p_townX, UInt16 p_townY, string p_trade_id) {
        Log("TradeOfferAccept");
        TradeOfferJSONMessage msg = new TradeOfferJSONMessage(gameServerCookie, p_userId, p_townX, p_townY, 3, 0, 0, 0, p_trade_id);
        SendData(msg, false);
    }

    public void TradeItemsGet(uint p_userId, UInt16 ownTownX, UInt16 ownTownY, uint filterUid, UInt16 filterType, UInt16 filterAction, UInt32 p_start_index) {
        Log("TradeItemsGet");
        TradeItemsGetJSONMessage msg = new TradeItemsGetJSONMessage(gameServerCookie, p_userId, ownTownX, ownTownY, filterUid, filterType, filterAction, p_start_index);
        SendData(msg, false);
    }

    public void TradeCaravanSend(UInt16 p_townX, UInt16 p_townY, UInt16 p_destX, UInt16 p_destY, UInt32 p_iron, UInt32 p_lumber, UInt32 p_stone) {
		Log("TradeCaravanSend");
        TradeCaravanSendMessage msg = new TradeCaravanSendMessage(p_townX, p_townY, p_destX, p_destY, p_iron, p_lumber, p_stone);
		SendData(msg, false);
	}

	public void CampaignListGet() {
		Log("CampaignListGet");
		CampaignListGetMessage msg = new CampaignListGetMessage();
		SendData(msg, false);
	}
	
	public void CampaignPointsClaim(UInt16 p_townX, UInt16 p_townY) {
		Log("CampaignPointsClaim");
		TownCampaignPointsClaimMessage msg = new TownCampaignPointsClaimMessage(p_townX, p_townY);
		SendData(msg, false);
	}
	
	public void CampaignCoalitionStatusGet(UInt16 p_coalitionId) {
		Log("CampaignCoalitionStatusGet");
		CampaignCoalitionStatusMessage msg = new CampaignCoalitionStatusMessage(p_coalitionId);
		SendData(msg, false);
	}

    public void PurchaseItemsGet(uint p_userId) {
        Log("Purchase Items Get");
        PlayerPurchaseItemsGetJSONMessage msg = new PlayerPurchaseItemsGetJSONMessage(gameServerCookie, p_userId);
        SendData(msg, false);
    }

    public void PurchaseVerify(uint p_userId, string p_backEnd, string p_orderId, string p_productId, string p_purchaseTime, string p_purchaseState, string p_developerPayload, string p_purchaseToken) {
        Log("Purchase Verify");
        PlayerPurchaseVerifyJSONMessage msg = new PlayerPurchaseVerifyJSONMessage(gameServerCookie, p_userId, p_backEnd, p_orderId, p_productId, p_purchaseTime, p_purchaseState, p_developerPayload, p_purchaseToken);
        SendData(msg, false);
    }

    public void ServerVersionGet()
    {
        ServerVersionGetMessage versionGetMessage = new ServerVersionGetMessage();
        SendData(versionGetMessage, false);
    }
    public void ServerTimeGet()
    {
        ServerTimeGetMessage timeGetMessage = new ServerTimeGetMessage();
        SendData(timeGetMessage, false);
    }

    /// <summary>
    /// Read-completion callback. It treats any completion as a sign of life, appends the bytes to
    /// the wait buffer, consumes every complete frame, sends the next queued request if at least
    /// one frame finished, and starts the next read while logged in.
    /// </summary>
    void DoRead(IAsyncResult ar)
    {
        Log("DoRead");
        int numberOfBytesRead = 0;
        // Any completion, even a partial frame, resets the no-response tracking so Update does not
        // count a timeout while data is still arriving.
        forceSend = false;
        noResponseCounter = 0;
        forceSendDelayRemaining = -1;

        // A socket closed or replaced while the read was pending ends the loop here, without
        // starting a new read.
        if (gameServerClient == null || !gameServerClient.Connected)
        {
            LogError("DoRead::gameServerClient == null, return");
            return;
        }

        Log("DoRead - Reading bytes from stream");

        try
        {
            // Finish asynchronous read into readBuffer and return number of bytes read.
            numberOfBytesRead = gameServerClient.GetStream().EndRead(ar);
        } catch (Exception e)
        {
            // A failed EndRead is only logged and leaves the count at 0, so it takes the
            // zero-bytes path below.
            LogError(e.ToString());
        }
        Log("DoRead - BytesRead - " + numberOfBytesRead);

		// Zero bytes normally mean the peer closed the connection. A restore is scheduled for the
		// next Update, and no new read is started.
		if(numberOfBytesRead < 1)
        {
            LogError("DoRead - no bytes received");
            restoreOnNextUpdate = true;
            GameEngine.Instance().AddErrorMessage("[" + DateTime.Now.ToString("HH:mm:ss:fff") + "]: Server returned zero bytes, message id: " + currentMessageBase.messageId);

            // No bytes read from stream
            // may be server has disconnected.
            return;
        }

        // Receiving data stops the registration timeout even before a whole frame is parsed.
        serverTimeoutRunning = false;

        byte[] temp = new byte[numberOfBytesRead];

        // Only the bytes this read filled are valid in the shared buffer, so exactly
        // numberOfBytesRead bytes are copied.
        Array.Copy(gameServerReadBuffer, 0, temp, 0, temp.Length);

        gameServerWaitBuffer.AddRange(temp);
        // The first frame is tested against a snapshot of all buffered bytes, since
        // PreprocessMessage removes from the live list while it reads from its argument.
        temp = gameServerWaitBuffer.ToArray();

        int index = 0;
        Log("DoRead::Before loop, bytes read: " + numberOfBytesRead);
        // True means at least one complete frame was consumed. The loop then takes further
        // complete frames from fresh snapshots until only a partial frame or nothing is left.
        if (this.PreprocessMessage(temp))
        {
            if (gameServerWaitBuffer.Count > 0)
            {
                index++;

                while (PreprocessMessage(gameServerWaitBuffer.ToArray()))
                {
                    Log("ServerConnector::DoRead - Process next message: " + index);
                    index++;
                } 

                // Leftover bytes belong to a frame still arriving, so the response timer is
                // re-armed to wait for the rest.
                if (gameServerWaitBuffer.Count > 0)
                {
                    forceSend = true;
                    forceSendDelayRemaining = forceSendDelay;
                }
            }

            // With at least one response handled, the next request is taken from the front of the
            // out queue under the lock, so no SendData call on another thread can take it at the
            // same moment.
            lock (messageQueueLock)
            {
            if (outMessageQueue.Count > 0)
            {
                Log("Out message queue is " + outMessageQueue.Count + ", sending data");
                // The queued message is encoded only now, so it carries the game cookie current at
                // send time.
                GameEngineMsgBase msg = (GameEngineMsgBase)outMessageQueue[0];
                outMessageQueue.RemoveAt(0);
                currentOutgoingData = msg.Code(gameServerCookie);
                currentMessageBase = msg;
                forceSendDelayRemaining = forceSendDelay;
                forceSend = true;
                sendingMessage = true;
                SendData(currentOutgoingData, msg.isBinaryMessage);
            }
            else
            {
                // Nothing queued: the link becomes idle and the next SendData writes immediately.
                forceSend = false;
                sendingMessage = false;
            }
            }
        }
        else
        {
            // No complete frame yet: keep the request in flight and arm the response timer while
            // waiting for more bytes.
            Log("Wait for more, activate loop listener, data available: " + gameServerClient.GetStream().DataAvailable);
            forceSend = true;
            forceSendDelayRemaining = forceSendDelay;
        }

        GameEngine.Instance().incomingData += numberOfBytesRead;

        // Cleared before BeginRead so the call below actually starts a new read instead of
        // treating the loop as still listening.
        islistening = false;

        if(loginStatus != 99)
        {
            BeginRead();
        }
    }

    /// <summary>
    /// Tries to take one complete frame from the front of the wait buffer. Returns false when the
    /// two-byte header or the full body has not arrived. Otherwise it removes the frame, processes
    /// it, and returns true whether or not processing threw.
    /// </summary>
    private bool PreprocessMessage(byte[] temp)
    {

        if (temp.Length < 2)
        {return false;}

        // Big-endian length of the body after the header. Example: bytes 0x00 0x05 followed by 8
        // more bytes is a 5-byte body, so 7 bytes are consumed and 3 stay for the next frame.
        UInt16 packetLen = (UInt16)((temp[0] << 8) + temp[1]);
        Log("PreProcess expected data len: " + packetLen + ", actual: " + temp.Length);


        if (temp.Length >= packetLen + 2)
        {
            byte[] rawMessage = new byte[packetLen];
            // The frame is removed before processing, so a message that throws is still consumed
            // and cannot block the buffer.
            gameServerWaitBuffer.RemoveRange(0, packetLen + 2);

            Array.Copy(temp, 2, rawMessage, 0, rawMessage.Length);

            try
            {
                ProcessCommands(rawMessage);
                serverTimeoutRunning = false;
            }
            catch(Exception e)
            {
                // Diagnostics only: the message ID decides whether the body is logged as a binary
                // error ID or as JSON text.
                UInt16 msgId = GameEngineLib.GameEngineMsg.DecodeMessageId(rawMessage);
                UInt16 errorId = 0;
                string msg = "";
                string jsonMessage = "";

                if (msgId >= 0x4800 && msgId <= 0x48FF)
                {
                    msg = "Byte message";
                    errorId = GameEngineLib.GameEngineMsg.DecodeErrorId(rawMessage);
                }
                else
                {
                    string message = Encoding.UTF8.GetString(rawMessage);
                    jsonMessage = message;
                    // Long JSON bodies over 2000 characters are shortened to their first 500
                    // characters and the tail for the log summary, although the full text is still
                    // logged as json.
                    if (message.Length > 2000)
                    {
                        msg = "First 500: " + message.Substring(0, 500);
                        msg += "Last 500: " + message.Substring(message.Length - 500 - 1);
                    }
                    else
                    {
                        msg = message;
                    }
                }
                Debug.LogError("Critical error in processing: " + e.ToString() + ", Message id: " + msgId + ", Error id: " + errorId + ", lenght: " + temp.Length + ",  Message(compressed): " + msg + " json: " + jsonMessage);
            }

            // A consumed frame counts as the answer to the request in flight and as proof the
            // connection works, so the stored bytes and the reconnect counter are cleared.
            currentOutgoingData = null;
                reconnectCounter = 0;

                return true;
        }

        return false;
    }

    

    /// <summary>
    /// Starts one asynchronous read into the shared buffer, with DoRead as the callback. A second
    /// call while a read is pending does nothing unless force is set.
    /// </summary>
    void BeginRead(bool force = false)
    {
        // The flag is set before the connection check, so on a disconnected client it stays set
        // until DoRead or a reset clears it.
        if (!islistening || force == true)
        {
            Log("Was not listening, set to listen mode");
            islistening = true;

            if (gameServerClient != null && gameServerClient.Connected)
            {
                gameServerClient.GetStream().BeginRead(gameServerReadBuffer, 0, GAME_SERVER_READ_BUFFER_SIZE,
                                DoRead, null);
            }
            else
            {
                LogError("ServerConnector::BeginRead - gameServerClient NOT CONNECTED");
            }
        }
        else
        {
            Log("Was already listening");
        }
    }

	/// <summary>
	/// Decodes one frame into a message object, chooses its engine queue from the message ID or
	/// JSON res value, updates connection state for session-related replies, queues the message,
	/// and logs any error ID it carries. Exceptions thrown here reach PreprocessMessage.
	/// </summary>
	bool ProcessCommands(Byte[] response) 
    {
        Log("ServerConnector::ProcessCommand - Got resoponse from server, size is " + response.Length);

        UInt16 msgId = GameEngineLib.GameEngineMsg.DecodeMessageId(response);
        Log("ServerConnector::ProcessCommand - Received message id: " + msgId);

        MessageQueueId targetQueue = MessageQueueId.None;
        UInt16 errorId = 0;

        // Latency is measured from the most recent raw send, which with one request in flight is
        // the request this frame answers.
        GameEngine.Instance().AddLatencyTime(sendDataStarted);	// Update Latency Information

        GameEngineMsgBase msg;

        // Message IDs from 0x4800 to 0x48FF are binary frames. Anything else is parsed as UTF-8
        // JSON.
        if (msgId >= 0x4800 && msgId <= 0x48FF)
        {
            UInt16 tempErrorId = GameEngineLib.GameEngineMsg.DecodeErrorId(response);
            errorId = tempErrorId;

            // Only nonzero error IDs are remembered, so a later success does not erase the last
            // error.
            if (tempErrorId > 0)
            {
                lastErrorId = tempErrorId;
            }

            if (msgId == 0x4832)
            {
                Log("Player Data response received");
                msg = new PlayerDataMessage();
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x4812)
            {
                Log("Town Data Get response received");
                msg = new TownDataGetMessage();
                targetQueue = MessageQueueId.WorldTownEngine;
            }
            else if (msgId == 0x4814)
            {
                Log("Town Resources Get response received");
                msg = new TownResourcesGetMessage();
                targetQueue = MessageQueueId.WorldTownEngine;
            }
            else if (msgId == 0x4816)
            {
                Log("Town Buildings Get response received");
                msg = new TownBuildingsGetMessage();
                targetQueue = MessageQueueId.TownEngine;
            }
            else if (msgId == 0x4820)
            {
                Log("Town All Get response received");
                msg = new TownAllGetMessage();
                targetQueue = MessageQueueId.WorldTownEngine;
            }
            else if (msgId == 0x4852)
            {
                Log("Town Details Set response received!");
                msg = new TownDetailsSetMessage(response);
                targetQueue = MessageQueueId.TownEngine;
            }
            else if (msgId == 0x485A)
            {
                Log("Town Setting Set response received!");
                msg = new TownSettingSetMessage(response);
                targetQueue = MessageQueueId.TownEngine;
            }
            else if (msgId == 0x48F1)
            {
                Log("Received error message!");
                msg = new ErrorMessageResp();
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x4824)
            {
                Log("Received response for Get World Tiles message!");
                msg = new WorldTilesGetMessage(response);
                targetQueue = MessageQueueId.WorldEngine;
            }
            else if (msgId == 0x4856)
            {
                Log("Received response for Barracks Recruit message!");
                msg = new TownBarrackRecruitMessage(response);
                targetQueue = MessageQueueId.TownEngine;
            }
            else if (msgId == 0x4858)
            {
                Log("Received response for Barracks Recruit message!");
                msg = new TownBarracksStatusMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
            else if (msgId == 0x4862)
            {
                Log("Received response for Town Scout message!");
                msg = new TownScoutMessage(response);
                targetQueue = MessageQueueId.WorldTownEngine;

            }
            else if (msgId == 0x4882)
            {
                Log("Received response for Hero Recruit message!");
                msg = new HeroRecruitMessage(response);
                targetQueue = MessageQueueId.HeroEngine;

            }
            else if (msgId == 0x4884)
            {
                Log("Received response for Hero Release message!");
                msg = new HeroReleaseMessage(response);
                targetQueue = MessageQueueId.HeroEngine;

            }
            else if (msgId == 0x4896)
            {
                Log("Received response for Hero Awake message!");
                msg = new HeroAwakeMessage(response);
                targetQueue = MessageQueueId.HeroEngine;

            }
            else if (msgId == 0x4886)
            {
                Log("Received response for Hero Data Get message!");
                msg = new HeroDataGetMessage(response);
                targetQueue = MessageQueueId.HeroEngine;

            }
            else if (msgId == 0x4888)
            {
                Log("Received response for Hero List Get message!");
                msg = new HeroListGetMessage(response);
                targetQueue = MessageQueueId.HeroEngine;

            }
            else if (msgId == 0x4898)
            {
                Log("Received response for Hero Equipment Set message!");
                msg = new HeroEquipmentSetMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
            else if (msgId == 0x4842)
            {
                Log("Received response for Army Move New message!");
                msg = new ArmyMoveNewMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
            else if (msgId == 0x4844)
            {
                Log("Received response for Army Move Back Home message!");
                msg = new ArmyMoveBackHomeMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
            else if (msgId == 0x4848 )
            {
                Log("Received response for Army Info Get message!");
                msg = new ArmyInfoGetMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
			else if( msgId == 0x481F ) {
				Log("Received response for Trade Caravan Send message!");
                msg = new TradeCaravanSendMessage(response);
				targetQueue = MessageQueueId.HeroEngine;
			}
			else if( msgId == 0x4846 ) {
				Log("Received response for Town Army List Get message!");
                msg = new ArmyTownListGetMessage(response);
				targetQueue = MessageQueueId.HeroEngine;
			}
			else if( msgId == 0x4836 ) {
				Log("Received response for Player Town List Get message!");
                msg = new PlayerTownListGetMessage(response);
				targetQueue = MessageQueueId.WorldTownEngine;
			}
            else if (msgId == 0x4838)
            {
                Log("Received response for Player Mission Claim message!");
                msg = new PlayerMissionStatusMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x4834)
            {
                Log("Received response for Player Mission Claim message!");
                msg = new PlayerMissionClaimMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x483A)
            {
                Log("Received response for Player Others Data Get message!");
                msg = new PlayerOthersDataGetMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x4872 )
            {
                Log("Received response for Coalition New!");
                msg = new CoalitionNewMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x4874 )   
            {
                Log("Received response for Coalition Player Invite!");
                msg = new CoalitionPlayerInviteMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
			else if (msgId == 0x4878 )   	{
				Log("Received response for Coalition Member Remove!");
				msg = new CoalitionMemberRemoveMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if (msgId == 0x487A )   {
				Log("Received response for Coalition Member List Get!");
				msg = new CoalitionMemberListGetMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
            else if (msgId == 0x487C) {
                Log("Received response for Coalition Data Get!");
                msg = new CoalitionDataGetMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
			else if (msgId == 0x487E) {
				Log("Received response for Coalition Leader Set!");
				msg = new CoalitionLeaderSetMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if (msgId == 0x4880) {
				Log("Received response for Coalition War States Get!");
				msg = new CoalitionWarStatesGetMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if (msgId == 0x489A) {
				Log("Received response for Coalition War Declare!");
				msg = new CoalitionWarDeclareMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if( msgId == 0x48C2 ) {
				Log("Received response for Campaign List Get!");
                msg = new CampaignListGetMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if (msgId == 0x48C4) {
				Log("Received response for Campaign Points Claim!");
                msg = new TownCampaignPointsClaimMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
            else if (msgId == 0x48C6)
            {
                LogError("Received response for Campaign Coalition Status!");
                msg = new CampaignCoalitionStatusMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x48A2)
            {
                Log("Received response for Server Version message!");
                msg = new ServerVersionGetMessage();
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (msgId == 0x48A4)
            {
                Log("Received response for Server Time Get message!");
                msg = new ServerTimeGetMessage();
                targetQueue = MessageQueueId.GameEngine;
            }
            else
            {
                Log("Unknown message, creating empty message");
                msg = new GameEngineMsgBase();
            }

            // Every binary message, including the empty fallback for unknown IDs, is decoded from
            // the full frame. The fallback then stays out of every queue because targetQueue is
            // still None.
            msg.Decode(response);
		}
        else 
        {
            string final = Encoding.UTF8.GetString(response);

            // The body must be a JSON object with a string res key; anything else throws here and
            // is logged by PreprocessMessage.
            IDictionary parsed = MiniJSONWarCaster.Json.Deserialize(final) as Dictionary<string, object>;
            string res;

            res = (string)parsed["res"];
            
			if( res == "regr" )
			{
                LogError("ServerConnector::ProcessCommands - Player Reg response received");

                // The registration reply ends the registration timeout and the retry count,
                // installs the game cookie, and marks the link connected. Setting the reconnect
                // delay to -1 makes the next Disconnected call count a reconnect attempt at once.
                serverTimeoutRunning = false;
                serverRetryCount = 0;
                PlayerRegMessage regMessage = new PlayerRegMessage(response);
                msg = regMessage;
				gameServerCookie = regMessage.cookie;
				targetQueue = MessageQueueId.GameEngine;
				isDisconnected = false;
                reconnectDelayRemaining = -1f;
                reconnectCounter = 0;
			} 
			else if( res == "refreshr" ) {
				Log("Received Player Cookie Refresh message");
                PlayerSessionRefreshJSONMessage message = new PlayerSessionRefreshJSONMessage(response);
                msg = message;
                gameServerCookie = message.cookie;
				targetQueue = MessageQueueId.GameEngine;
			}
            else if (res == "logoutr")
            {
                Log("Received Player Logout JSON message");
                msg = new PlayerLogoutJSONMessage(response);
                // Logout ends the whole session: both login values and the game cookie are
                // cleared, loginStatus goes back to 99, and the socket is closed, so DoRead will
                // not start another read.
                this.loginServerCookie = string.Empty;
                this.loginServerSessionID = string.Empty;
                loginStatus = 99;

                gameServerCookie = string.Empty;

                gameServerClient.Close();
                gameServerClient = null;

                targetQueue = MessageQueueId.GameEngine;
            }
			else if( res == "pigr" ) {
                Log("Received Player Name Get JSON message");
                msg = new PlayerNamesGetJSONMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if( res ==  "pisr" ) {
				Log("Received Player Name Set JSON message");
				msg = new PlayerNameSetJSONMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if( res ==  "pfgr" ) {
				Log("Received Player Infos Get JSON message");
				msg = new PlayerInfosGetJSONMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if( res ==  "pssr" ) {
				Log("Received Player Infos Set JSON message");
				msg = new PlayerInfosSetJSONMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
            else if (res == "psgr")
            {
                Log("Received Player Ranks JSON message");
                msg = new PlayerRanksJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }

			else if( res == "tigr" ) {
				Log("Received Town Info JSON message");
				msg = new TownInfoJSONMessage(response);
				targetQueue = MessageQueueId.GameEngine;
			}
			else if( res == "tisr" ) {
				Log("Received Town Info Set JSON message");
				msg = new TownInfoSetJSONMessage(response);
				targetQueue = MessageQueueId.WorldTownEngine;
			}
            else if (res == "rhgr")
            {
                Log("Received Report Header Get JSON message");
                msg = new ReportHeadersGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "rigr")
            {
                Log("Received Report Info JSON message");
                msg = new ReportInfoGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "msr")
            {
                Log("Received Report Message Send JSONMessage");
                msg = new ReportMessageSendJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "riur")
            {
                Log("Received Report Update JSONMessage");
                msg = new ReportInfoUpdateJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "higr")
            {
                Log("Received Hero Info Get JSON message");
                msg = new HeroInfoJSONMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
            else if (res == "hisr")
            {
                Log("Received Hero Info Set JSON message");
                msg = new HeroInfoSetJSONMessage(response);
                targetQueue = MessageQueueId.HeroEngine;
            }
            else if (res == "apjr")
            {
                Log("Received Coalition Player Join JSON message");
                msg = new CoalitionPlayerJoinJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "angr")
            {
                Log("Received Coalition Name Get JSON message");
                msg = new CoalitionNamesGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "ansr")
            {
                Log("Received Coalition Name Set JSON message");
                msg = new CoalitionNameSetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "aigr")
            {
                Log("Received Coalition Infos Get JSON message");
                msg = new CoalitionInfosGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "aisr")
            {
                Log("Received Coalition Infos Set JSON message");
                msg = new CoalitionInfosSetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "cmsr")
            {
                Log("Received Coalition Message Send");
                msg = new ReportCoalitionMessageSendJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "rahgr")
            {
                Log("Received Coalition Message Headers Get");
                msg = new ReportCoalitionHeadersGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "ardr")
            {
                Log("Received Coalition Message Remove");
                msg = new CoalitionMessageRemoveJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "asgr")
            {
                Log("Received Coalition Ranks Get");
                msg = new CoalitionRanksJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "invr")
            {
                Log("Received New Player Invite Resp");
                msg = new NewPlayerInviteJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "icgr")
            {
                Log("Received Player Invite Code Get Resp");
                msg = new PlayerInviteCodeGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "tar")
            {
                Log("Received Trade Offer Resp");
                msg = new TradeOfferJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "togr")
            {
                Log("Received Trade Items Get Resp");
                msg = new TradeItemsGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "vpgr")
            {
                Log("Received Purchase Items Get Resp");
                msg = new PlayerPurchaseItemsGetJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "vptr")
            {
                Log("Received Purchase Verify Resp");
                msg = new PlayerPurchaseVerifyJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;
            }
            else if (res == "sys")
            {
                LogError("****** Received System Info JSON message **********");
                msg = new SystemJSONMessage(response);
                targetQueue = MessageQueueId.GameEngine;

                // A system message carrying error 3 schedules a full restore on the next Update.
                if (msg.errorId == 3)
                {
                    restoreOnNextUpdate = true;
                }
            }
            else
            {
                // Unknown JSON replies are logged with at most their first 60 bytes and are not
                // queued.
                LogError("Unknown message:" + System.Text.Encoding.UTF8.GetString(response, 0, Math.Min(60, response.Length)));
                msg = new GameEngineMsgBase();
            }

            errorId = msg.errorId;
        }

        // Each queue is written under the lock shared with Messages, so the main thread never
        // reads a queue while this callback adds to it.
        lock (messageQueueLock)
        {
        switch(targetQueue)
        {
            case MessageQueueId.GameEngine:
            {
                gameMessageQueue.Add(msg);
                break;
            }
            case MessageQueueId.TownEngine:
            {
                townMessageQueue.Add(msg);
                break;
            }
            case MessageQueueId.WorldEngine:
            {
                worldMessageQueue.Add(msg);
                break;
            }
            case MessageQueueId.HeroEngine:
            {
                heroMessageQueue.Add(msg);
                break;
            }
            case MessageQueueId.WorldTownEngine:
            {
                worldTownMessageQueue.Add(msg);
                break;
            }
            default:
            {
                LogError("ServerConnector.ProcessCommands::Unknown message, not putting in any queue");
                break;
            }
        }
        }

        // Error IDs from both kinds of message are logged and also reported to the engine's error
        // list with a timestamp.
        if (errorId > 0)
        {
            UnityEngine.Debug.LogError("ServerConnector::ProcessCommands, msg id: " + msg.messageId + " contained error: " + errorId);
            GameEngine.Instance().AddErrorMessage("[" + DateTime.Now.ToString("HH:mm:ss:fff") + "]: Server response error, msg id: " + msg.messageId + " contained error: " + errorId);
        }

        // Always returns true; failures show up only as exceptions.
        return true;
	}

    /// <summary>
    /// Empties every incoming queue under the lock. The null checks allow a call before Start has
    /// created the queues.
    /// </summary>
    private void ClearMessageQueues()
    {
        lock (messageQueueLock)
        {
        if (gameMessageQueue != null)
        {
            gameMessageQueue.Clear();
        }

        if (townMessageQueue != null)
        {
            townMessageQueue.Clear();
        }

        if (worldMessageQueue != null)
        {
            worldMessageQueue.Clear();
        }

        if (heroMessageQueue != null)
        {
            heroMessageQueue.Clear();
        }

        if (worldTownMessageQueue != null)
        {
            worldTownMessageQueue.Clear();
        }
        }
    }


	/// <summary>
	/// Reports whether an equal message is already waiting in the out queue, using the message
	/// type's Equals. A failure during the search is logged and counts as not found.
	/// </summary>
	private bool CheckIfAlreadyInQueue(GameEngineMsgBase msg)
	{
		bool returnValue = false;

        try
        {
            for (int i = 0; i < outMessageQueue.Count; i++)
            {
                GameEngineMsgBase comparison = (GameEngineMsgBase)outMessageQueue[i];

                if (comparison.Equals(msg))
                {
                    LogError("ServerConnector::CheckIfAlreadyInQueue - equals!!!");
                    returnValue = true;
                    break;
                }
            }

            return returnValue;
        }
        catch (Exception e)
        {
            LogError("ServerConnector::CheckIfAlreadyInQueue - failed to search from queue, exception: " + e.Message);
            return returnValue;
        }

        
	}

    /// <summary>
    /// Entry point for every game request. If nothing is in flight the message is encoded and
    /// written at once and becomes the in-flight message. Otherwise it is queued unless an equal
    /// message is already queued or in flight, at the back or, with goToFrontOfLine, at the front.
    /// </summary>
    private void SendData(GameEngineMsgBase msg, bool goToFrontOfLine = false)
    {
		Log("ServerConnector::SendData");
        lock (messageQueueLock)
        {
        // The whole decision runs under the queue lock, so the read callback cannot free the link
        // between this check and the enqueue.
        if(sendingMessage)
        {
            Log("Send data, add to queue");
			//check all out messages in queue if current message
			bool wasAlreadyInQueue = CheckIfAlreadyInQueue(msg);

			if(wasAlreadyInQueue == false)
			{
				// A message equal to the one in flight is not queued, because its answer is
				// already pending.
				if(currentMessageBase == null || msg.Equals(currentMessageBase) == false)
				{
					if(!goToFrontOfLine)
                    {
						Log("ServerConnector::SendData - add to queue, count: " + outMessageQueue.Count);
						outMessageQueue.Add(msg);
					} 
                    else
                    {
						Log("ServerConnector::SendData - insert to queue, count: " + outMessageQueue.Count);
						outMessageQueue.Insert(0, msg);
					}
				}
				else
                {
					LogError("WAS CURRENTOUTGOING, DON'T ADD");
				}
			}
			else
            {
				LogError("WAS ALREADY IN QUE, DON'T ADD");
			}
        }
        else
        {
            // The flag is set before writing, so requests made while this one waits for its answer
            // are queued.
            sendingMessage = true;
            currentOutgoingData = msg.Code(gameServerCookie);
            currentMessageBase = msg;
            SendData(currentOutgoingData, msg.isBinaryMessage);
        }
        }
    }

	/// <summary>
	/// Prefixes a body with its length as two big-endian bytes. Example: a 300-byte body gets the
	/// header 0x01 0x2C and a 302-byte buffer. The length is a UInt16, so it can hold at most
	/// 65535.
	/// </summary>
	byte[] MessageFormat(byte[] message)
	{
		UInt16 msgLength = (UInt16)message.Length;
		byte[] rawMessage = new byte[MessageLength(message)];
		rawMessage[0] = (byte)(msgLength >> 8);
		rawMessage[1] = (byte)(msgLength & 0xFF);
		
		Array.Copy(message, 0, rawMessage, 2, msgLength );
		
		return rawMessage;
	}

	/// <summary>
	/// Size of a framed message: the body plus the two header bytes, matching the buffer
	/// MessageFormat builds.
	/// </summary>
	int MessageLength( byte[] message ) 
	{
		return message.Length + 2;
	}

	/// <summary>
	/// Writes one framed message to the game socket and arms the response timer. With no connected
	/// socket it only starts a connect, and DoConnect resends the in-flight message once connected.
	/// A write failure is passed to Disconnected.
	/// </summary>
	void SendData(byte[] data, bool binaryMessage)
	{
		Log("ServerConnector::SendData");
		// Recorded for every attempt, including one that only starts a connect, so latency may
		// include connect time.
		sendDataStarted = DateTime.Now;

        // These bytes are not kept here. Only currentMessageBase allows them to be resent after
        // the connection is up.
        if (gameServerClient == null || !gameServerClient.Connected)
		{
			PrepareSend();
        }
        else
        {

            if (gameServerClient == null)
            {
                LogError("ServerConnector::SendData - gameServerClient null, can't proceed");
                return;
            }

            try
            {

                // The timer is armed before the write, so Update counts a no-response if no answer
                // arrives within forceSendDelay.
                forceSendDelayRemaining = forceSendDelay;
                forceSend = true;



                Stream sendStream = gameServerClient.GetStream();

                GameEngine.Instance().outgoingData += data.Length;
                
                sendStream.Write(MessageFormat(data), 0, MessageLength(data));


                if(this.serverDataSentEvent != null)
                {
                    this.serverDataSentEvent();
                }

            }
            catch (Exception e)
            {
                LogError("Unable to connect: " + e.ToString());
                res = "Unable to connect: " + e.ToString();

                // A write failure goes through the same retry bookkeeping as any other disconnect.
                Disconnected(res);
            }
        }
    }

    /// <summary>
    /// Resends bytes on a connection just reopened: it forces a read loop, writes the frame, clears
    /// the disconnected mark and then requests the server version. Errors are passed to
    /// Disconnected.
    /// </summary>
    private void SendDataAfterDisconnect(byte[] data, bool forceRead = false)
    {
        LogError("ServerConnector::SendDataAfterDisconnect");
        islistening = false;

        if (gameServerClient == null || !gameServerClient.Connected)
        {
            PrepareSend();
        }
        else
        {
            try
            {
                BeginRead(forceRead);

                forceSendDelayRemaining = forceSendDelay;
                forceSend = true;

                Stream sendStream = gameServerClient.GetStream();

                if (sendStream == null)
                {
                    LogError("SendDataAfterDisconnect - serverStream == null");
                }

                if (data == null)
                {
                    LogError("SendDataAfterDisconnect - data == null");
                }

                sendStream.Write(this.MessageFormat(data), 0, this.MessageLength(data));

                isDisconnected = false;

                this.ServerVersionGet();
            }
            catch (Exception e)
            {
                LogError("SendDataAfterDisconnect::Unable to connect: " + e.ToString());
                res = "Unable to connect: " + e.ToString();
                Disconnected(res);
            }
        }
    }


	/// <summary>
	/// Starts a connect if there is no connected client. Connect only begins an asynchronous
	/// attempt, so the logged time covers just the start, and a synchronous failure frees the link
	/// for the next send.
	/// </summary>
	void PrepareSend()
	{
		DateTime prepareStart = DateTime.Now;
		try
		{
			if(gameServerClient == null || !gameServerClient.Connected)
				Connect();
			
			LogError("ServerConnector::PrepareSend - time that took: " + (DateTime.Now.Subtract(prepareStart).TotalMilliseconds).ToString());
		}
		catch (Exception e) 
		{
			LogError("Unable to connect: " + e.ToString());
            res = "Unable to connect: " + e.ToString();
            Disconnected(res);
			sendingMessage = false;
			
			LogError("ServerConnector::PrepareSend - time that took: " + (DateTime.Now.Subtract(prepareStart).TotalMilliseconds).ToString());
		}
		finally
		{
		}
	}

	void OpenErrorDialog( string message ) {
	}
}
