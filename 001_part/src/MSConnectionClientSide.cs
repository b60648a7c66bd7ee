/*
 * Keeps the client's one socket session with the account server, from choosing a server to
 * replaying logins after drops. Awake keeps a single instance and records the default port. Start
 * picks a host from a downloaded list, fetches the client's IP and opens the socket. Each do*Login
 * coroutine packs a binary record into loginData, and OnSocketConnected sends it only after the
 * server has answered the port query on the default port. OnReceivedCommand routes every server
 * reply by command number to the lobby, social, inventory and other controllers, while the static
 * helpers below it serialize requests through SendCommand. The static state (connection, userID,
 * lastLoginMethod and the last* credentials) lets LateUpdate and reconnect log in again with the
 * same method whenever the socket closes.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System;
using System.IO;

using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class MSConnectionClientSide : MonoBehaviour
{
	/// <summary>
	/// Port first contacted on the chosen host. While masterServerPort still equals it, the client
	/// is only asking for its real port: OnSocketConnected sends a port query instead of loginData,
	/// command 255 is read as the port reply, OnSocketDisconnected ignores the drop, and hasAllInfo
	/// reports not ready.
	/// </summary>
	public static int defaultServerPort;
	/// <summary>
	/// Set by the first Awake; any later copy of the component destroys its own GameObject. Static
	/// helpers such as fetchLeaderList and findQuickMatch call instance members through this field.
	/// </summary>
	public static MSConnectionClientSide theInstance;
	
	public static bool showSetName;

	/// <summary>
	/// Host used as the single server when useServerList is false; do7k7kLogin rebuilds it from the
	/// portal's server number.
	/// </summary>
	public string accountServerName = string.Empty;
	/// <summary>
	/// Host of the web interface; the analytics URL and the /callback URL used by the helper
	/// process and exilePlayer are built from it, with the port left out when it is 80.
	/// </summary>
	public string interfaceServerName = string.Empty;
	public int interfaceServerPort = 80;
	public int interfaceServerSecurePort = 443;
	
	public static string locale;

	/// <summary>
	/// When true, loadServerList downloads serverlist.txt; when false, the list is just
	/// accountServerName.
	/// </summary>
	public bool useServerList = true;

	/// <summary>
	/// Index into regions, or -1 while no region has been picked. Login records write it as a byte,
	/// so -1 goes out as 255. Command 1 overwrites it with the server's region byte.
	/// </summary>
	public int regionIdx = -1;
	public string masterServerIP = string.Empty;
	/// <summary>
	/// Candidate account hosts, one per line of serverlist.txt. tryNextServer walks this list in
	/// order and getServerIP indexes into it by user ID.
	/// </summary>
	public string[] serverList;
	/// <summary>
	/// When set, Start waits for masterServerIP to be assigned from outside, tryNextServer does
	/// nothing, and a command 27 redirect to a different host aborts the login.
	/// </summary>
	public bool forceLoginIP = false;
	public bool testBuild = false;
	/// <summary>
	/// Port in use on masterServerIP; replaced by the port the server sends in command 255 or
	/// command 27.
	/// </summary>
	public int masterServerPort;
	/// <summary>
	/// Labels shown by selectRegion; a label's array index is the value stored in regionIdx.
	/// </summary>
	public string[] regions = new string[] {
		"North America",
		"Latin America",
		"Europe",
		"Asia",
		"Africa",
		"Australia"
	};
	
	/// <summary>
	/// False only when the stored preference is 0. In that case Awake delays the first receipt
	/// check by 10 seconds, and LateUpdate retries it every 30 seconds in Mac login mode.
	/// </summary>
	public static bool macAppStorePurchaseVerified = true;
	static float macAppStorePurchaseTimer;
	
	/// <summary>
	/// Shared socket to the account server, or null when none exists. Handlers that end a session
	/// disconnect it and set it to null, so the next login creates a new socket through
	/// ConnectionManager.AddSocket and registers the three callbacks again.
	/// </summary>
	public static SocketConnection connection;

	/// <summary>
	/// Receive buffer; OnSocketDisconnected replaces it with an empty stream.
	/// </summary>
	static BinaryStream newData;
	/// <summary>
	/// String commands are encoded as ASCII, so any character outside that range is sent as '?'.
	/// </summary>
	static System.Text.Encoding myEncoding = System.Text.Encoding.ASCII;

	/// <summary>
	/// Last time LateUpdate ran its checks; those checks run at most once every 0.2 seconds.
	/// </summary>
	float sendTimer;
	/// <summary>
	/// Time of the last keep-alive; a disconnect also resets it, which puts off the next keep-alive
	/// by a full 40 seconds.
	/// </summary>
	float keepConnectionAliveTimer;
	
	public static bool permanentBan = false;
	public static bool receivedBanList;
	bool connectionFailed = false;
	bool networkDown = false;
	
	public GUIStyle textStyle;
	public string trackingCode = string.Empty;

	public GUIStyle labelText;
	public GUIStyle titleText;
	public GUIStyle textButton;
	public GUIStyle textButtonSmall;
	public GUIStyle backgroundFrame;
	public Texture background;

	/// <summary>
	/// Format flags passed to every AddSocket call. extendedFormat_receive also selects which port
	/// query or format switch OnSocketConnected sends.
	/// </summary>
	public bool extendedFormat_send = false;
	public bool extendedFormat_receive = true;
	
	/// <summary>
	/// Token received in command 1. Command 56 passes it to the helper process, and exilePlayer
	/// posts it with its reports.
	/// </summary>
	public string usertoken = string.Empty;

	SocketConnectionType socketType = SocketConnectionType.TCP;

	/// <summary>
	/// Called once through OnReady when game data is ready, then cleared.
	/// </summary>
	ICallable readyCallback;
	/// <summary>
	/// Receives login result and error text; an empty string from OnLogin means success.
	/// </summary>
	ICallable loginCallback;
	ICallable newAccountCallback;
	/// <summary>
	/// Last login or account-creation record. OnSocketConnected sends it once the real port is
	/// known, so it must be filled in before the socket connects on a non-default port.
	/// </summary>
	byte[] loginData;
	/// <summary>
	/// Counts OnSocketConnected calls. Above 60, OnSocketConnected, loginGuest and every portal
	/// login coroutine stop early.
	/// </summary>
	int connectionAttempts;
	
	public static string userEmail = string.Empty;
	static int userID = -1;
	static  string userName = string.Empty;
	static string gamerID = string.Empty;
	static string userPassword = string.Empty;
	static string userDisplayName = string.Empty;
	static string loginScreen = "Login";
	static string accountFailed = string.Empty;
	static string ipAddress = string.Empty;
	/// <summary>
	/// Fourth field of the IP lookup reply; every login record ends with it.
	/// </summary>
	string verificationCode;
	
	static Vector2 scrollPosition;
	
	static bool initialFocus;
	static bool isConnecting;
	static bool multipleLoginError;
	bool hideLogin = false;
	
	bool showRegions;
	Vector2 regionScrollPosition;
	bool loginOnSelectRegion;
	
	bool isTermsOfService;

	/// <summary>
	/// Which login to replay in loginUsingLastCredentials. 0 is doLogin, 1 the Facebook
	/// verification login, 2 doKongregateLogin, 3 doBigpointLogin, 4 doEVALogin, 5 do7k7kLogin, 6
	/// doPlatformLogin, and -1 means none; logout and doMySpaceLogin set -1.
	/// </summary>
	static int lastLoginMethod = -1;
	static string lastPlatformName = string.Empty;
	static string lastUserID = string.Empty;
	static int lastPortalID = -1;
	static string lastUserName = string.Empty;
	static string lastVerificationCode = string.Empty;
	static int lastInviteID;
	static string lastTimeStamp = string.Empty;
	static string lastServerID = string.Empty;
	static string lastIsAdult = string.Empty;
	/// <summary>
	/// Guest identifier from command 34. doKongregateLogin sends it and skips reconnecting while it
	/// is set and the socket is up; command 27 clears it.
	/// </summary>
	static string guestID = string.Empty;
	static bool lastUseSSL;
	
	/// <summary>
	/// Actions counted by checkAntiFlood since Update last cleared the count.
	/// </summary>
	static int floodCount;
	static bool isNameReserved;
	/// <summary>
	/// Whole-second time from which Update measures its 5-second window for clearing floodCount;
	/// checkAntiFlood pushes it forward.
	/// </summary>
	int floodTimer;
	bool newAccountCreated;
	static bool ignoreQuickMatch;
	
	bool reloadingPage;
	
	float resetPasswordTimer;
	
	string emailMessage = String.Empty;
	int helpDeskType = 0;
	
	/// <summary>
	/// Resolved addresses for which prefetchSocketPolicy returns true.
	/// </summary>
	Dictionary<string, bool> receivedSocketPolicy;
	
	int plays = 0;
	
	bool isLogBan = false;
	/// <summary>
	/// Holds a fixed marker once kickAntiHack has run, so it acts only once until logout sets it
	/// back to 0.
	/// </summary>
	int autoBan = 0;
	/// <summary>
	/// Set to a fixed marker when the account is exiled. The code-signing check and the ban reports
	/// in kickAntiHack are skipped while it holds that value.
	/// </summary>
	int exiledCode = 0;

	/// <summary>
	/// Enables the process scan in m_detectCheatTool; exilePlayer clears it after a successful
	/// report.
	/// </summary>
	bool internalCheatDetect;
	float cheatDetectTimer;
	/// <summary>
	/// Lower-cased names to look for, downloaded once by getBlockedProcesses.
	/// </summary>
	string[] blockedProcesses;
	string[] blockedApps;

	/// <summary>
	/// Only the first instance survives. The port shift for secure sockets happens before
	/// defaultServerPort is recorded, so the default is the shifted value. For example, a
	/// masterServerPort of 21000 with TCPSecure becomes 21200 for both fields.
	/// </summary>
	public virtual void Awake()
	{
		if (theInstance)
		{
			GameObject.Destroy(gameObject);
		}
		else
		{
			theInstance = this;
			BuildTargetController.init();
 			newData = new BinaryStream();

			if (socketType == SocketConnectionType.TCPSecure || socketType == SocketConnectionType.UDPSecure)
				masterServerPort += 200;

			defaultServerPort = masterServerPort;
			receivedSocketPolicy = new Dictionary<string, bool>();

			// The preference defaults to 1, so the receipt is treated as verified unless 0 was
			// stored earlier.
			macAppStorePurchaseVerified = PlayerPrefs2.GetInt("macAppStorePurchaseVerified", 1) == 1;
			if (!macAppStorePurchaseVerified) macAppStorePurchaseTimer = Time.time+10; //delay receipt validation so that SetLoginCallback can be called.

			LogMgr.Log(LogCategory.Error, "macAppStorePurchaseVerified="+macAppStorePurchaseVerified);
			
			plays = PlayerPrefs2.GetInt("plays", 0);
			LogMgr.Log(LogCategory.Error, "Plays: "+plays);
		}
	}
	
	/// <summary>
	/// Startup path. It picks a host, either from the cached hostname checked against the server
	/// list or from outside when forceLoginIP is set. It then checks the socket policy, sets the
	/// analytics URL, looks up the client IP, and opens or reopens the socket. receivedBanList is
	/// set whether or not the IP lookup succeeded.
	/// </summary>
	public virtual IEnumerator Start()
	{
		MSConnectionClientSide.theInstance = this;
		userName = PlayerPrefs2.GetString("userName", string.Empty);

		if (!forceLoginIP)
		{
			// Host stored by the last successful login (command 1 or 27). loadServerList discards
			// it if it is no longer listed.
			masterServerIP = PlayerPrefs2.GetString("hostname", string.Empty);
			LogMgr.Log(LogCategory.Error, "Cached Server: "+masterServerIP);
			yield return StartCoroutine(loadServerList());
		}
		else
		{
			LogMgr.Log(LogCategory.Error, "Waiting for masterServerIP");
			
			while (masterServerIP == string.Empty)
				yield return null;
		}
		
		// Up to four tries, two seconds apart, each failure moving masterServerIP to the next
		// server. After the fourth failure the loop ends and the code goes on with the last host
		// chosen.
		for (int attempt = 0; attempt < 4; attempt++)
		{
			if (Application.webSecurityEnabled && !prefetchSocketPolicy(MSConnectionClientSide.theInstance.masterServerIP, 21001))
			{
				MSConnectionClientSide.theInstance.tryNextServer();
				LogMgr.LogWarning(LogCategory.Error, MSConnectionClientSide.theInstance.masterServerIP+"PrefetchSocketPolicy Failed!");

				yield return new WaitForSeconds(2);
				continue;
			}
			
			break;
		}
			
		string baseURL = "http://";
		int port = interfaceServerPort;
		
		if (port == 80)
			AnalyticsManager.theInstance.analyticsURL = baseURL+interfaceServerName+"/analytics";
		else
			AnalyticsManager.theInstance.analyticsURL = baseURL+interfaceServerName+":"+port+"/analytics";
		
		// Whole seconds since the fixed epoch in the DateTime above, sent as the version parameter
		// of the IP lookup.
		TimeSpan pastTimeStamp = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int timeInSeconds = (int)pastTimeStamp.TotalSeconds;
		
		WWW ipWWW = null;
		
		// The d parameter is the lower-cased device identifier, encoded as UTF-8 and then Base64.
		if (DynamicAssetController.s_baseURL.Substring(0, 5) == "https")
			ipWWW = new WWW("https://api2.talrivex.com/misc/getip.php?version=" + timeInSeconds + "&d=" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier.ToLower())));
		else
			ipWWW = new WWW("https://api2.talrivex.com/misc/getip.php?version=" + timeInSeconds + "&d=" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier.ToLower())));
		
		yield return ipWWW;
		
		// The reply is comma-separated: IP, fallback IP, region code, verification code. The third
		// and fourth fields are optional. With only one field, and that one blank, the IP stays as it
		// was.
		if (string.IsNullOrEmpty(ipWWW.error))
		{
			string[] split = ipWWW.text.Split(',');
			if (split[0].Trim() != string.Empty)
				ipAddress = split[0];
			else if (split.Length > 1)
				ipAddress = split[1];
			
			if (split.Length >= 3)
				LobbyController.regionCode = split[2].Trim();
			
			if (split.Length >= 4)
				verificationCode = split[3].Trim();
		}
							
		// One of the conditions in hasAllInfo; without it every login coroutine keeps waiting.
		receivedBanList = true;
		LogMgr.Log(LogCategory.Error, "List Received");
		
		// An existing socket is only reconnected to the current host and port; the callbacks are
		// registered only when a new socket is created. The same pattern appears in every login
		// method.
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}
		
		// First-launch marker. The Launched_App data point is sent once per install, and the flag
		// is saved right away so a crash does not send it twice.
		if (PlayerPrefs2.GetInt("newPlayer", 0) == 0)
		{
			PlayerPrefs2.SetInt("newPlayer", 1);
			PlayerPrefs2.Save();
			AnalyticsManager.submitDataPoint(DataPointType.Launched_App);
		}
	}
	
	/// <summary>
	/// Returns true when DNS resolution gives an empty string or when the resolved address is
	/// already in receivedSocketPolicy. Otherwise it returns false, and every caller answers by
	/// moving to the next server.
	/// </summary>
	private bool prefetchSocketPolicy(string address, int serverport)
	{
		string resolvedAddress = RCUtils.ResolveDNS(address);

		if (resolvedAddress == string.Empty || receivedSocketPolicy.ContainsKey(resolvedAddress))
			return true;

		return false;
	}
	
	/// <summary>
	/// True for the eight portal login modes tested here. Command 0 uses it to decide whether to
	/// reconnect straight after account creation.
	/// </summary>
	public static bool isPortal()
	{
		bool isPortal = LobbyController.loginMode == LoginMode.FaceBook;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.Kongregate;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.Bigpoint;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.EVA;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.China;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.Steam;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.VK;
		if (!isPortal) isPortal = LobbyController.loginMode == LoginMode.FB_Gameroom;
		return isPortal;
	}
	
	//Anti-Hack
	public static void submitObjectiveProgress(int userID, PlayerAchievement pa, int objectiveID, bool isFailed)
	{
		// Reports one objective's progress to the game server by RPC. A failed objective is also
		// marked inactive and taken off the active mission list. setLoginCallback registers this
		// method with AchievementController.
		NetworkFunctions.network.RPC(GameNetworkCommand.submitAchievementObjective, RPCMode.Server, userID, pa.achievement.id, objectiveID, pa.objectiveProgress[objectiveID], isFailed);
	
		if (isFailed)
		{
			pa.active = false;
			AchievementController.activeMissions.Remove(pa);
		}
	}

	/// <summary>
	/// Routes each server message by its command number. The handlers read the BinaryStream in a
	/// fixed field order that must match the server's layout. Command 255 means two things: the
	/// port reply while masterServerPort is still the default, and a login failure afterwards.
	/// </summary>
	public virtual void OnReceivedCommand(SocketConnection socket, int command, BinaryStream b, int dataSize)
	{
		// Port reply: the socket is closed and the real port read. In China mode with no user yet
		// and no multiple-login error, the login is replayed at once. Other modes are reconnected
		// by LateUpdate once it finds the socket closed and isConnecting false.
		if (masterServerPort == defaultServerPort && command == 255)
		{
			connection.Disconnect();
			masterServerPort = b.ReadInt32();
			LogMgr.Log(LogCategory.Error, "Received server port: "+masterServerPort);
			
			if (LobbyController.loginMode == LoginMode.China && !multipleLoginError && userID == -1)
				reconnect();
		}
		else if (command == 0)
		{
			// Account-creation result. Type 0 is success, which clears accountFailed and returns
			// to the login screen. Type 1 carries a failure text. Any other value opens region
			// selection.
			byte type = b.ReadByte();
			
			if (type == 0)
			{
				loginScreen = "Login";
				newAccountCreated = true;
				accountFailed = string.Empty;
				connection.Disconnect();
				connection = null;
			}
			else if (type == 1)
			{
				accountFailed = Language.getText("New Account", b.ReadString());
				connection.Disconnect();
				connection = null;
			}
			else
				selectRegionScreen();
			
			// Portal logins and the replayable methods 1 and 6 log in again right away, with
			// networkDown set so a connection failure shows the maintenance message instead of
			// cycling servers. Other callers get accountFailed, which is empty on success.
			if (MSConnectionClientSide.isPortal() || lastLoginMethod == 1 || lastLoginMethod == 6)
			{
				networkDown = true;
				reconnect();
			}
			else if (newAccountCallback != null)
				newAccountCallback.Call(new object[] { accountFailed });
		}
		else if (command == 1)
		{
			// Login reply. The anti-hack check runs before anything is read, so a failed check
			// leaves the stream unread. After that the fields are read in order: the server's
			// build as Int16, the user ID, the display name, XP, a token in Facebook modes, and
			// the region byte.
			if (!ClientScript.theInstance.validateAntiHack())
			{
				kickAntiHack(DataPointType.ClientData2);
				return;
			}
			else if (FeatureManager.build < b.ReadInt16())
			{
				if (LobbyController.isWebPlayer)
					GameControllerScript.displayMessageDialog(Language.getText("Login", "Update required: Please clear your browser's cache to run the latest update."));
				else if (Application.platform == RuntimePlatform.OSXPlayer)
					GameControllerScript.displayMessageDialog(Language.getText("Login", "Update required: Please download the latest update on the Mac App Store."));
				else
					GameControllerScript.displayMessageDialog(Language.getText("Login", "Update required: Please download the latest version."));
			
				LobbyController.isLoggedIn = false;
				hideLogin = true;
				connection.Disconnect();
				connection = null;
				return;
			}
			else
			{
				userID = b.ReadInt32();
				
				if (!MSConnectionClientSide.macAppStorePurchaseVerified)
					MSConnectionClientSide.theInstance.processReceiptOnServer();

				updateDisplayName(b.ReadString());
				
				ClientScript.xp = b.ReadInt32();
				ClientScript.currentxp = ClientScript.xp;
				ClientScript.reportedxp = ClientScript.xp;
				if (LobbyController.loginMode == LoginMode.FaceBook || LobbyController.loginMode == LoginMode.FB_Gameroom)
				{
					FBController.token = b.ReadString();
				}
				
				ClientScript.theInstance.updateAntiHack();
				
				int serverRegion = b.ReadByte();
				regionIdx = serverRegion;

				// Optional trailing fields, read only while data remains and always in this order:
				// email, exiled flag, then user token. A shorter reply just leaves the later
				// fields unchanged.
				if (!b.EOF())
					ClientScript.email = b.ReadString();
				if (!b.EOF())
				{
					ClientScript.isExiled = b.ReadBoolean();
					if (ClientScript.isExiled) exiledCode = 7029135;
				}
				
				if (!b.EOF())
				{
					usertoken = b.ReadString();
				}
				
				reloadingPage = true;
				
				// Cache the working host so the next Start tries it first.
				PlayerPrefs2.SetString("hostname", masterServerIP);
				PlayerPrefs2.Save();
				
				// The login ID is remembered only for password logins in standalone builds.
				if (LobbyController.isStandAlone() && lastLoginMethod == 0)
					PlayerPrefs2.SetString("userName", userName);

				// Code-signing check, skipped in Mac mode and for exiled accounts. The report uses
				// at most six characters of the hash: a hash "abcdef123" reports "abcdef", and a
				// two-character hash is used whole.
				if (LobbyController.loginMode != LoginMode.Mac && CodeSigner.active && exiledCode != 7029135 && !CodeSigner.ValidateCodeSigning())
					StartCoroutine(exilePlayer("Code Sign Failed ("+CodeSigner.lastHash.Substring(0, Mathf.Min(6, CodeSigner.lastHash.Length))+")", true));

				if (newAccountCreated)
					Application.ExternalEval("newAccountCreated("+userID+");");
				
				// A tracking code set before login is sent here; setTrackingCode sends it straight
				// away when the user ID is already known.
				if (trackingCode != string.Empty)
				{
					LogMgr.Log(LogCategory.Error, "Sent tracking to server: "+trackingCode);
					theInstance.SendCommand(39, trackingCode);
				}
				
				InventoryController.theInstance.resetBags();
				return;
			}
		}
		else if (command == 2)
		{
			LobbyController.receivedProfile(b);
		}
		else if (command == 3)
		{
			LobbyController.receivedGameSession(b);
		}
		else if (command == 4)
		{
			ClientScript.connectToGameSession(b);
		}
		else if (command == 5)
		{
			// Command 5, the same number LateUpdate sends as a keep-alive, carries nothing to
			// handle.
			return;
		}
		else if (command == 6)
		{
			LobbyController.receivedLeaderList(b);
		}
		else if (command == 7)
		{
			SocialController.receivedMessage(b);
		}
		else if (command == 8)
		{
			SocialController.receivedMailList(b);
		}
		else if (command == 9)
		{
			SocialController.receivedMail(b);
		}
		else if (command == 10)
		{
			SocialController.setNewMailCount(b);
		}
		else if (command == 11)
		{
			SocialController.receivedNewMail(b);
		}
		else if (command == 12)
		{
			SocialController.receivedNewFriend(b);
		}
		else if (command == 13)
		{
			SocialController.receivedFriendList(b);
		}
		else if (command == 14)
		{
			SocialController.receivedFriendOnlineStatus(b);
		}
		else if (command == 15)
		{
			SocialController.receivedFriendRemoval(b);
		}
		else if (command == 16)
		{
			SocialController.receivedFriendSilence(b);
		}
		else if (command == 17)
		{
			SocialController.receivedPlayerSearchResults(b);
		}
		else if (command == 18)
		{
			StoreManager.receivedToken(b);
		}
		else if (command == 19)
		{
			GameControllerScript.displayStreakAchievement(b.ReadByte());
			
			// For registered users in Kongregate mode, the page script is asked to call
			// submitKillStreak back with the user ID and token joined by '|'.
			if (LobbyController.loginMode == LoginMode.Kongregate && !LobbyController.isGuest)
				Application.ExternalEval("   var services = kongregate.services;"
				+"   var params=[services.getUserId(), services.getGameAuthToken()].join('|');"
				+"   GetUnity().SendMessage('NetworkController', 'submitKillStreak', params);");
		}
		else if (command == 20)
		{
			GameControllerScript.displayNewRank(b.ReadByte());
		}
		else if (command == 21)
		{
			ClientScript.receivedPickup(b.ReadByte());
		}
		else if (command == 22)
		{
			receivedInventory(b, InventoryState.Store);
		}
		else if (command == 23)
		{
			InventoryController.updateCredits(b);
		}
		else if (command == 24)
		{
			ClientScript.updateXP(b);
		}
		else if (command == 25)
		{
			receivedEquipedItems(b);
		}
		else if (command == 26)
		{
			SocialController.receivedFriendisOnline(b);
		}
		else if (command == 27)
		{
			// Server redirect. The exported address, when not empty, replaces the plain host.
			// Secure socket types add 200 to the port. An empty host keeps the current one but
			// still takes the new port. After the move, networkDown is set before reconnecting, so
			// a failure shows the maintenance message instead of rotating servers.
			string newMasterServerIP = b.ReadString();
			int newMasterServerPort = b.ReadInt32();
			
			string exportedIP = b.ReadString();
			if (exportedIP != string.Empty)
				newMasterServerIP = exportedIP;
			
			if (socketType == SocketConnectionType.TCPSecure || socketType == SocketConnectionType.UDPSecure)
				newMasterServerPort += 200;
			
			if (newMasterServerIP != string.Empty)
			{
				// With forceLoginIP, a redirect to another host ends the login attempt instead of
				// moving.
				if (forceLoginIP && newMasterServerIP != masterServerIP)
				{
					LobbyController.isLoggedIn = false;
					isConnecting = false;
					GameControllerScript.displayMessageDialog(Language.getText("Login", "Cannot login from this location!"));
					connection.Disconnect();
					connectionFailed = false;
					connection = null;
					LogMgr.Log(LogCategory.Error, "Received new server address: "+newMasterServerIP+": "+newMasterServerPort);
					return;
				}

				masterServerIP = newMasterServerIP;
			}
			
			masterServerPort = newMasterServerPort;
			guestID = string.Empty;
			
			PlayerPrefs2.SetString("hostname", masterServerIP);
			PlayerPrefs2.Save();
			
			if (exportedIP == string.Empty)
				LogMgr.Log(LogCategory.Error, "Received new server address: "+masterServerIP+": "+masterServerPort);
			else
				LogMgr.Log(LogCategory.Error, "Received new server address: "+exportedIP+": "+masterServerPort);
			
			networkDown = true;
			reconnect();
		}
		else if (command == 28)
		{
			if (regionIdx == -1)
				selectRegionScreen();
		}
		else if (command == 29)
		{
			SocialController.updateFriendID(b);
		}
		else if (command == 30)
		{
			receivedInventory(b, InventoryState.Inventory);
		}
		else if (command == 31)
		{
			StoreManager.receivedStoreItem(b);
		}
		else if (command == 32)
		{
			InventoryController.receivedItem(b);
		}
		else if (command == 33)
		{
			InventoryController.receivedItemInfo(b);
		}
		else if (command == 34)
		{
			// An empty guest ID ends guest mode, and a guest still in a game session is
			// disconnected from it.
			guestID = b.ReadString();
			
			if (guestID == string.Empty)
			{
				if (LobbyController.isGuest && NetworkFunctions.network.isClient)
					NetworkFunctions.network.Disconnect();
				
				LobbyController.isGuest = false;
			}
		}
		else if (command == 35)
		{
			// The server's login ID is accepted only while the last login used a password.
			if (lastLoginMethod == 0)
			{
				userName = b.ReadString();
				LogMgr.Log(LogCategory.Error, "Received login ID: "+userName);
			}
		}
		else if (command == 36)
		{
			LobbyController.setServerName(b.ReadString());
		}
		else if (command == 37)
		{
			ClientScript.loadoutTeam = b.ReadByte();
			ClientScript.loadout = b.ReadByte();
			
			// Outside a game session, the loadout team also sets the local type ID.
			if (!NetworkFunctions.network.isClient)
				ClientScript.theTypeID = ClientScript.loadoutTeam;
			
			if (ClientScript.theInstance.playerPrefab)
				DynamicObjectPooler.InitPlayerPool((ClientScript.theInstance.playerPrefab.GetComponent(typeof(PlayerController)) as PlayerController), false);
			
			if (ClientScript.theInstance.characterGUI)
				ClientScript.theInstance.characterGUI.initCharacter();
		}
		else if (command == 38)
		{
			if (b.ReadBoolean())
				GameControllerScript.displayMessageDialog(Language.getText("Friends", "New clan has been created."));
			else
				GameControllerScript.displayMessageDialog(Language.getText("Friends", "Name already exists."));
		}
		else if (command == 39)
		{
			ClientScript.clanName = b.ReadString();
			ClientScript.updateInGamePlayers();
			
			// The clan server address follows the clan name; an exported address overrides the
			// plain one, as in command 27.
			string newClanServerIP = b.ReadString();
			int newClanServerPort = b.ReadInt32();
			
			string clanExportedIP = b.ReadString();
			if (clanExportedIP != string.Empty)
				newClanServerIP = clanExportedIP;
			
			ClanController.theInstance.connectToClanServer(newClanServerIP, newClanServerPort);
		}
		else if (command == 40)
		{
			SocialController.receivedClanList(b);
		}
		else if (command == 41)
		{
			SocialController.receivedActiveGame(b);
		}
		else if (command == 42)
		{
			LobbyController.role = b.ReadByte();
		}
		else if (command == 43)
		{
			ProgressionController.receivedPlayerProgress(b);
		}
		else if (command == 44)
		{
			ProgressionController.receivedArenas(b);
		}
		else if (command == 45)
		{
			ProgressionController.receivedProgressionInfo(b);
		}
		else if (command == 46)
		{
			RewardController.receivedRewardData(b);
			
			// Builds 36 and older send the settings data and weapon honors inside this same
			// message, right after the reward data.
			if (FeatureManager.build <= 36)
			{
				SettingsController.receivedSettingsData(b);
				RewardController.upgradeWeaponHonors = b.ReadInt16();
			}
		}
		else if (command == 47)
		{
			PromoController.receivedPromoData(b);
		}
		else if (command == 48)
		{
			//findGameSessions only
			return;
		}
		else if (command == 49)
		{
			MSConnectionClientSide.updateDisplayName(b.ReadString());
		}
		else if (command == 50)
		{
			MSConnectionClientSide.userEmail = b.ReadString();
		}
		else if (command == 51)
		{
			return;
		}
		else if (command == 52)
		{
			//setCoinGift response
			return;
		}
		else if (command == 53)
		{
			SettingsController.receivedSettingsData(b);
		}
		else if (command == 54)
		{
			InventoryController.updateConsumableCount(b.ReadInt16(), b.ReadInt16());
		}
		else if (command == 55)
		{
			GameModeManager.load(b);
			LobbyController.theInstance.createGameTypesMenu();
		}
		else if (command == 56)
		{
			// Login complete. The analytics platform is filled in if it is still unset. Then, for
			// accounts with a user token that are not exiled, either the helper process is started
			// or the built-in process scan is switched on.
			LobbyController.setloggedIn(userID, b.ReadString());
			
			if (AnalyticsManager.platform == -1)
				AnalyticsManager.platform = getPlatform();
			
			string exePath = string.Empty;

			//Default win64mdprocess location.
			exePath = Application.dataPath+"/../win64mdprocess";

			if (usertoken != string.Empty && !ClientScript.isExiled)
			{
				// With no helper file next to the data folder, the built-in scan runs instead.
				if (exePath == string.Empty || !File.Exists(exePath))
				{
					internalCheatDetect = true;
					detectCheatTool();
				}
				else if (LobbyController.loginMode != LoginMode.Mac && LobbyController.loginMode != LoginMode.Steam && LobbyController.loginMode != LoginMode.FB_Gameroom)
				{
					Process proc = new Process();
					proc.StartInfo.FileName=exePath;

					string url = null;
					if (interfaceServerPort == 80)
						url = "http://" + interfaceServerName + "/callback";
					else
						url = "http://" + interfaceServerName + ":" + interfaceServerPort + "/callback";
					
					// Arguments are the user ID, the quoted token, the quoted callback URL, the
					// platform code and -batchmode.
					proc.StartInfo.Arguments = userID + " " + quoteArgument(usertoken) + " " + quoteArgument(url) + " " + AnalyticsManager.platform + " -batchmode";

					proc.StartInfo.UseShellExecute = true;
					proc.StartInfo.CreateNoWindow = true;
					proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					proc.Start();
				}
			}

			//If a new player detected, then track progress.
			if (ClientScript.xp <= 0)
			{
				// An account with XP of 0 or less is tracked as new from progress step 0.
				AnalyticsManager.trackNewPlayer = true;
				AnalyticsManager.logProgress(0);
			}
		}
		else if (command == 57)
		{
			InventoryController.receivedPackageContent(b);
		}
		else if (command == 58)
		{
			InventoryController.receivedMysteryBoxWinnings(b, false);
		}
		else if (command == 59)
		{
			InventoryController.receivedMysteryBoxContent(b, false);
		}
		else if (command == 60)
		{
			InventoryController.receivedMysteryBoxContent(b, true);
		}
		else if (command == 61)
		{
			InventoryController.receivedMysteryBoxWinnings(b, true);
		}
		else if (command == 62)
		{
			LobbyController.syncServerTime(b.ReadInt64());
		}
		else if (command == 63)
		{
			RewardController.playerValuePackVersion = b.ReadByte();
			InventoryViewController.instance.lpvc.OnCompletedVPPurchase();
		}
		else if (command == 64)
		{
			InventoryController.receivedNewItem(b);
		}
		else if (command == 65)
		{
			ClientScript.theInstance.receivedSignedInfo(b);
		}
		else if (command == 66)
		{
			ClientScript.votes = b.ReadInt16();
			LogMgr.Log(LogCategory.Error, "Vote Kicks Remaining: "+ClientScript.votes);
		}
		else if (command == 67)
		{
			AchievementController.ReceivedAchievements(b);
		}
		else if (command == 68)
		{
			ClientScript.updateAchievement(b);
		}
		else if (command == 250)
		{
			// Marks the account exiled. Only players whose role is above 0 see the warning.
			ClientScript.isExiled = true;
			exiledCode = 7029135;
			
			if (LobbyController.role > 0)
				GameControllerScript.displayMessageDialog(Language.getText("Login", "WARNING: You have been banned!"));
		}
		else if (command == 251)
		{
			// The server ends the session: the account socket is dropped and any game session
			// left.
			connection.Disconnect();
			connection = null;
			
			if (NetworkFunctions.network.isClient)
				NetworkFunctions.network.Disconnect();
		}
		else if (command == 252)
		{
			string r = b.ReadString();
			// Seconds remaining on the ban, shown through formatTimeLeft.
			float timeLeft = (float)b.ReadDouble();
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Your account has been temporarily banned for ^0.\nNext time your account and IP may be banned permanently!").Replace("^0", formatTimeLeft(timeLeft)));
			
			if (NetworkFunctions.network.isClient)
				NetworkFunctions.network.Disconnect();
			
			NavMenuViewController.Logout(true);
		}
		else if (command == 253)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Login", "WARNING: You have been kicked from the game.\nNext time you will be banned!"));
			
			if (NetworkFunctions.network.isClient)
				NetworkFunctions.network.Disconnect();
			
			NavMenuViewController.Logout(true);
		}
		else if (command == 254)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Multiple logins detected!"));

			if (NetworkFunctions.network.isClient)
				NetworkFunctions.network.Disconnect();
			
			NavMenuViewController.Logout(true);
		}
		else if (command == 255)
		{
			// Login failure. Once the player has been kicked (hideLogin), further failures are
			// ignored. Only standalone builds report the failure through loginCallback, but every
			// build drops the socket.
			if (hideLogin) return;
			
			if (LobbyController.isStandAlone())
			{
				LobbyController.isLoggedIn = false;
				isConnecting = false;
				
				if (loginCallback != null)
					loginCallback.Call(new object[] { Language.getText("Login", "Failed to login. Please check your Login ID and Password.") });
			}
			
			connection.Disconnect();
			connection = null;
			connectionFailed = false;
		}
	}
	
	/// <summary>
	/// Wraps a value in double quotes so a Windows command line reads it back as one argument.
	/// Backslashes are doubled only when they come before a quote or the closing quote. For
	/// example, a\"b becomes "a\\\"b" (one backslash becomes three before the quote), and abc\
	/// becomes "abc\\". A null value gives an empty pair of quotes.
	/// </summary>
	private static string quoteArgument(string value)
	{
		if (value == null) value = string.Empty;
		StringBuilder sb = new StringBuilder("\"");
		int backslashes = 0;
		foreach (char ch in value)
		{
			if (ch == '\\') { backslashes++; continue; }
			if (ch == '"') sb.Append('\\', backslashes * 2 + 1);
			else sb.Append('\\', backslashes);
			sb.Append(ch);
			backslashes = 0;
		}
		sb.Append('\\', backslashes * 2);
		sb.Append('"');
		return sb.ToString();
	}

	/// <summary>
	/// Picks the largest unit below its limit: seconds below 60, minutes below 3600, hours below
	/// 86400, days below 2592000 (30 days), and months beyond that. Mathf.Round rounds halves to
	/// even, so 5400 seconds gives 1.5 hours, shown as 2. Negative input gives an empty string.
	/// </summary>
	public static string formatTimeLeft(float timeLeft)
	{
		if (timeLeft < 0) return string.Empty;
		else if (timeLeft < 60) return Language.getText("Login", "^0 more seconds").Replace("^0", ""+Mathf.Round(timeLeft));
		else if (timeLeft < 3600) return Language.getText("Login", "^0 more minutes").Replace("^0", ""+Mathf.Round(timeLeft / 60));
		else if (timeLeft < 86400) return Language.getText("Login", "^0 more hours").Replace("^0", ""+Mathf.Round(timeLeft / 3600));
		else if (timeLeft < 2592000) return Language.getText("Login", "^0 more days").Replace("^0", ""+Mathf.Round(timeLeft / 86400));
		else return Language.getText("Login", "^0 more months").Replace("^0", ""+Mathf.Round(timeLeft / 2592000));
	}

	void receivedEquipedItems(BinaryStream b)
	{
		InventoryController.receivedEquipedItems(b);
	}
	
	void receivedInventory(BinaryStream b, InventoryState location)
	{
		InventoryController.receivedInventory(b, location);
	}
	
	/// <summary>
	/// Two-phase handshake. On the default port, the client sends a port query that also tells the
	/// server its format and then waits for command 255. On the real port, it switches format if
	/// needed and sends loginData. After 60 connections it stops responding.
	/// </summary>
	public virtual void OnSocketConnected(SocketConnection socket)
	{
		if (connectionAttempts > 60) return;
		connectionAttempts++;
		
		if (masterServerPort == defaultServerPort)
		{
			if (socketType == SocketConnectionType.TCPSecure || socketType == SocketConnectionType.UDPSecure)
				this.SendCommand(0,"findPort");
			else if (extendedFormat_receive == true)
				this.SendCommand(0,"findPortExtendedFormat");
			else
				this.SendCommand(0,"findPort");

			ClientScript.theInstance.updateAntiHack();
		}
		else
		{
			if (extendedFormat_receive == true)
				this.SendCommand(0,"useExtendedFormat");
			
			SendCommand(0, loginData, loginData.Length);
		}
		LogMgr.Log(LogCategory.Error, "Connected to Account Server.");
	}
	
	/// <summary>
	/// With networkDown set, it shows the server status text, or the maintenance message if that
	/// text is empty, and clears the connection state. Otherwise it moves to the next server and
	/// handles the failure like a disconnect.
	/// </summary>
	public virtual IEnumerator FailedToConnect()
	{
		if (networkDown)
		{
			WWW www = new WWW("http://www.talrivex.com/redcrucible/serverstatus.txt");
			yield return www;
			
			isConnecting = false;
			connectionFailed = false;
			connection = null;
			
			if (www.isDone && !string.IsNullOrEmpty(www.text) && www.text != string.Empty)
				GameControllerScript.displayMessageDialog(www.text);
			else if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "The servers are down for maintenance. Please try again later.") });
		}
		else
		{
			MSConnectionClientSide.theInstance.tryNextServer();
			OnSocketDisconnected();
		}
	}
			
	/// <summary>
	/// Reports a connection failure to the account-creation callback.
	/// </summary>
	public virtual void OnSocketDisconnected_newAccount(SocketConnection socket)
	{
		newAccountCallback.Call(new object[] { Language.getText("New Account", "Failed to connect.") });
	}

	public virtual void OnSocketDisconnected(SocketConnection socket)
	{
		OnSocketDisconnected();
	}
	
	/// <summary>
	/// Drops during port discovery are ignored because the socket is closed on purpose there.
	/// Otherwise the receive buffer is reset and isConnecting cleared, so LateUpdate can start
	/// ConnectToMasterServer.
	/// </summary>
	public virtual void OnSocketDisconnected()
	{
		if (masterServerPort == defaultServerPort) return;
		LogMgr.LogWarning(LogCategory.Error, "ConnectionClosed");
		
		newData = new BinaryStream();
		connectionFailed = true;
		keepConnectionAliveTimer = Time.time;
		isConnecting = false;
	}
	
	/// <summary>
	/// Started by LateUpdate when the socket is closed. It waits one frame, then replays the last
	/// login method, or logs in afresh if the lobby still counts as logged in. A permanent ban or
	/// multiple-login error stops it.
	/// </summary>
	public virtual IEnumerator ConnectToMasterServer()
	{
		yield return null; //wait a tick.

		if (permanentBan)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Login", "You have been permanently banned!"));
			yield break;
		}
		if (multipleLoginError) yield break;
		
		if (lastLoginMethod != -1)
			loginUsingLastCredentials();
		else if (LobbyController.isLoggedIn)
		{
			if (LobbyController.isStandAlone())
				StartCoroutine(doLogin());
			else
				LobbyController.theInstance.doLogin();

			LogMgr.Log(LogCategory.Error, "Reconnecting to Master Server.");
		}
	}
	
	/// <summary>
	/// Ends the session: drops the account and game sockets, clears credentials, kick flags and
	/// player state, then resets the inventory, lobby, analytics and achievement controllers.
	/// lastLoginMethod set to -1 stops ConnectToMasterServer from replaying a login.
	/// </summary>
	public virtual void logout()
	{
		if (connection != null)
		{
			connection.Disconnect();
			connection = null;
		}
		if (NetworkFunctions.network.isClient)
			NetworkFunctions.network.Disconnect();
		
		//Clear networking related Client Vars
		userPassword = string.Empty;
		lastVerificationCode = string.Empty;
		initialFocus = false;
		isConnecting=false;
		multipleLoginError = false;
		hideLogin = false;
		internalCheatDetect = false;

		userID = -1;
		exiledCode = 0;
		autoBan = 0;
		lastLoginMethod = -1;
		
		ClientScript.userID = -1;
		ClientScript.playerName = string.Empty;
		ClientScript.clanName = string.Empty;
		ClientScript.xp = 0;
		ClientScript.currentxp = 0;
		ClientScript.reportedxp = 0;
		ClientScript.votes = 0;
		ClientScript.signedData = null;
		ClientScript.isExiled = false;
		ClientScript.theInstance.updateAntiHack();
		NetworkCharacterScript.bigHeadHack = false;

		//Clear all GUIControllers
		InventoryController.theInstance.logout();
		LobbyController.theInstance.logout();
		AnalyticsManager.logout();
		AchievementController.ResetPlayerAchievements();
	}
	
	public virtual void kickAntiHack(DataPointType type)
	{
		kickAntiHack(type, false);
	}
	
	/// <summary>
	/// Runs once per session, guarded by autoBan. When the role is above 0, it shows a ban message,
	/// blocks further logins, reports the type with command 199 unless analyticsOnly is set, and
	/// logs out after two seconds. Otherwise the report is sent without a message. Exiled accounts
	/// send no analytics or ban log.
	/// </summary>
	public virtual void kickAntiHack(DataPointType type, bool analyticsOnly)
	{
		if (autoBan == -1741534864) return;
		autoBan = -1741534864;

		if (LobbyController.role > 0)
		{
			UnityEngine.Debug.LogWarning("kickAntiHack: "+type);
			
			GameControllerScript.displayMessageDialog(Language.getText("Login", "WARNING: You have been banned for hacking.\nNext time it will be permanent!"));
			
			LobbyController.isLoggedIn = false;
			multipleLoginError = true;
			hideLogin = true;
			
			if (LobbyController.loginMode != LoginMode.EVA && LobbyController.loginMode != LoginMode.China)
				loginScreen = "Help Desk";
			
			if (!analyticsOnly)
				theInstance.SendCommand(199, type.ToString());
			
			if (NetworkFunctions.network.isClient)
				NetworkFunctions.network.Disconnect();
			
			theInstance.StartCoroutine(yieldLogout());
		}
		else if (!analyticsOnly && exiledCode+string.Empty != "7029135")
			theInstance.SendCommand(199, type.ToString());

		// Turning exiledCode into a string here gives the same result as comparing the number
		// directly.
		if (exiledCode+string.Empty != "7029135")
		{
			AnalyticsManager.submitDataPoint(type);
			
			if (!analyticsOnly)
				theInstance.StartCoroutine(logBan(type.ToString()));
		}
	}
	
	public virtual IEnumerator yieldLogout()
	{
		yield return new WaitForSeconds(2);
		NavMenuViewController.Logout(true);
	}
	
	/// <summary>
	/// Posts a ban record with the app tag and the user ID. isLogBan is shared with the labelled
	/// overload and logout does not clear it, so each component instance posts at most one record.
	/// </summary>
	public virtual IEnumerator logBan()
	{
		if (isLogBan)
			yield break;
		isLogBan = true;

		AnalyticsManager.submitDataPoint(DataPointType.Auto_Banning);
		
		WWWForm form = new WWWForm();
		
		if (FeatureManager.appID == 0) form.AddField("tag", "rcf");
		else form.AddField("tag", "rcr");

		form.AddField("gid", MSConnectionClientSide.userID);
		
		WWW www = new WWW("http://api.talrivex.com/misc/HackBanLogger.php", form);
		yield return www;
		
		if (www.isDone && www.text != "success")
			LogMgr.LogWarning(LogCategory.Error, "Failed to log the ban!");
	}
	
	/// <summary>
	/// Same as logBan(), with the label sent in an info field; a null label is sent as empty.
	/// </summary>
	public virtual IEnumerator logBan(string label)
	{
		if (isLogBan) yield break;
		isLogBan = true;

		AnalyticsManager.submitDataPoint(DataPointType.Auto_Banning);
		
		WWWForm form = new WWWForm();
		
		if (FeatureManager.appID == 0) form.AddField("tag", "rcf");
		else form.AddField("tag", "rcr");

		form.AddField("gid", MSConnectionClientSide.userID);
		
		if (string.IsNullOrEmpty(label) || label == null) label = string.Empty;
		form.AddField("info", label);
		
		WWW www = new WWW("http://api.talrivex.com/misc/HackBanLogger.php", form);
		yield return www;
		
		if (www.isDone && www.text != "success")
			LogMgr.LogWarning(LogCategory.Error, "Failed to log the ban!");
	}
	
	/// <summary>
	/// True only when a socket exists and reports itself connected.
	/// </summary>
	public static bool isConnected()
	{
		bool isConnected = MSConnectionClientSide.connection != null;
		if (isConnected)
		{
			isConnected = MSConnectionClientSide.connection.IsConnected;
		}
		return isConnected;
	}
	
	public static bool isKicked()
	{
		return MSConnectionClientSide.theInstance.hideLogin;
	}

	/// <summary>
	/// Drops the current socket and logs in again. If a method was recorded it is replayed;
	/// otherwise a failed policy check moves to the next server, and if it passes, a fresh login
	/// starts (standalone through doLogin, else through the lobby).
	/// </summary>
	public virtual void reconnect()
	{
		LogMgr.Log(LogCategory.Error, "Reconnecting to: "+masterServerIP);
		
		if (connection != null)
			connection.Disconnect();
		
		connectionFailed = false;
		
		if (lastLoginMethod != -1)
		{
			LogMgr.Log(LogCategory.Error, "loginUsingLastCredentials: "+lastLoginMethod);
			loginUsingLastCredentials();
		}
		else if (Application.webSecurityEnabled && !prefetchSocketPolicy(masterServerIP, 21001))
		{
			MSConnectionClientSide.theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");
		}
		else if (LobbyController.isStandAlone())
			StartCoroutine(doLogin());
		else
			LobbyController.theInstance.doLogin();
	}
	
	/// <summary>
	/// A non-empty userName sends any method back to the password login. Every portal method clears
	/// userName before setting its own lastLoginMethod, so portal logins are replayed by their own
	/// coroutine.
	/// </summary>
	public virtual void loginUsingLastCredentials()
	{
		if (lastLoginMethod == 0 || userName != string.Empty)
			StartCoroutine(doLogin());
		else if (lastLoginMethod == 1)
			StartCoroutine(doFacebookLoginWithVerificationCode(lastVerificationCode, lastInviteID, lastUseSSL));
		else if (lastLoginMethod == 2)
			StartCoroutine(doKongregateLogin(lastUserID, lastUserName, lastVerificationCode));
		else if (lastLoginMethod == 3)
			StartCoroutine(doBigpointLogin(lastUserID, lastUserName, lastVerificationCode));
		else if (lastLoginMethod == 4)
			StartCoroutine(doEVALogin(lastUserID, lastUserName, lastVerificationCode, string.Empty, lastPortalID));
		else if (lastLoginMethod == 5)
			StartCoroutine(do7k7kLogin(lastUserID, lastUserName, lastVerificationCode, lastTimeStamp, lastServerID, lastIsAdult));
		else if (lastLoginMethod == 6)
			StartCoroutine(doPlatformLogin(lastPlatformName, lastUserID, lastVerificationCode));
	}
	
	/// <summary>
	/// The in-game nickname keeps at most 20 characters while playerName keeps the full name. The
	/// open profile is reloaded when the name changes and that profile is the player's own.
	/// </summary>
	public static void updateDisplayName(string name)
	{
		userDisplayName = name;

		if (name.Length > 20)
			ClientScript.nickName = name.Substring(0, 20);
		else
			ClientScript.nickName = name;
		
		if (ClientScript.playerName != name && ClientScript.userID >= 0 && ClientScript.userID == LobbyController.profileUserID)
			LobbyController.showProfile(LobbyController.profileUserID);
		ClientScript.playerName = name;
	}
	
	public virtual void setRegionCode(int region)
	{
		regionIdx = region;
	}
	
	/// <summary>
	/// Stores the code and sends it with command 39 at once if the user ID is already known;
	/// otherwise command 1 sends it after login.
	/// </summary>
	public virtual void setTrackingCode(string code)
	{
		trackingCode = code;
		
		if (userID != -1 && trackingCode != string.Empty)
		{
			LogMgr.Log(LogCategory.Error, "Sent tracking to server: "+trackingCode);
			theInstance.SendCommand(39, trackingCode);
		}
	}

	public virtual void setLocale(string code)
	{
		locale = code;
	}
	
	/// <summary>
	/// Ready only when a host is set, the real port has arrived (no longer the default), item and
	/// spawnable data are loaded, the IP lookup has finished, and achievements are ready.
	/// </summary>
	public virtual bool hasAllInfo()
	{
		bool isReady = masterServerIP != string.Empty;
		if (isReady) isReady = masterServerPort != defaultServerPort;
		if (isReady) isReady = InventoryController.itemDataLoaded;
		if (isReady) isReady = SpawnableDataManager.IsInit();
		if (isReady) isReady = receivedBanList;
		if (isReady) isReady = AchievementController.isReady;
		return isReady;
	}
	
	/// <summary>
	/// Password login. It waits up to 30 seconds for hasAllInfo, then packs the platform byte,
	/// name, password, build, device data, IP, region and verification code into loginData and
	/// connects. A timeout reports codes for the missing parts; code 7 (FeatureManager) is reported
	/// but is not part of hasAllInfo.
	/// </summary>
	public virtual IEnumerator doLogin()
	{
		float timeOut = Time.time + 30;
		string errorLog = string.Empty;
		
		while (!hasAllInfo())
		{
			if (Time.time > timeOut && loginCallback != null)
			{
				errorLog = string.Empty;
				if (masterServerIP == string.Empty) errorLog = errorLog + "1,";
				if (masterServerPort == defaultServerPort) errorLog = errorLog + "2,";
				if (!InventoryController.itemDataLoaded) errorLog = errorLog + "3,";
				if (!SpawnableDataManager.IsInit()) errorLog = errorLog + "4,";
				if (!receivedBanList) errorLog = errorLog + "5,";
				if (!AchievementController.isReady) errorLog = errorLog + "6,";
				if (!FeatureManager.isReady) errorLog = errorLog + "7,";
				
				OnReady();
				
				yield return new WaitForSeconds(1);
				
				if (errorLog == string.Empty)
					loginCallback.Call(new object[] { Language.getText("Login", "Failed to download game data! Please reload the game.")+" (0)" });
				else if (masterServerPort == defaultServerPort)
				{
					// The trailing comma is cut off, so a log of "2,5," is shown as (2,5). When
					// the port never arrived, the host is cleared and the next server chosen for
					// the following try.
					loginCallback.Call(new object[] { Language.getText("Login", "Failed to download game data! Please reload the game.")+" "+masterServerIP+":"+masterServerPort+" ("+errorLog.Substring(0, errorLog.Length-1)+")" });
					masterServerIP = string.Empty;
					MSConnectionClientSide.theInstance.tryNextServer();
				}
				else
					loginCallback.Call(new object[] { Language.getText("Login", "Failed to download game data! Please reload the game.")+" ("+errorLog.Substring(0, errorLog.Length-1)+")" });
				
				yield break;
			}
			else
				yield return null;
		}
		
		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		lastLoginMethod = 0; //Cache Login Needs to be first.

		if (Application.webSecurityEnabled && !prefetchSocketPolicy(MSConnectionClientSide.theInstance.masterServerIP, 21001))
		{
			MSConnectionClientSide.theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");

			yield break;
		}

		BinaryStream form = new BinaryStream();

		// Direct-login modes send their platform code; all other modes send 255.
		if (LobbyController.loginMode == LoginMode.Wooglie || LobbyController.loginMode == LoginMode.Login
		|| LobbyController.loginMode == LoginMode.Mac || LobbyController.loginMode == LoginMode.Windows
		|| LobbyController.loginMode == LoginMode.Website || LobbyController.loginMode == LoginMode.BoaCompra)
			form.WriteByte((byte)getPlatform());
		else
			form.WriteByte(255);
		
		form.WriteString(userName);
		form.WriteString(userPassword);
		
		form.WriteInt16((short)FeatureManager.build);

		form.WriteString(DeviceIdentifier.GetIdentifier());
		form.WriteString(DeviceIdentifier.GetSig());
		form.WriteString(ipAddress);
		form.WriteString(LobbyController.regionCode);
		form.WriteString(verificationCode);

		// Kept until OnSocketConnected sends it on the real port.
		loginData = form.GetBytes();
		
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}

		isConnecting = true;
		yield return new WaitForSeconds(30);
	}
	
	/// <summary>
	/// A fixed ID and password pair clears the stored permanent ban instead of logging in. Any
	/// other pair is stored and used by the coroutine login.
	/// </summary>
	public virtual void doLogin(string id, string pw)
	{
		if (id == "unban" && pw == "UNBAN_CODE_PLACEHOLDER")
		{
			permanentBan = false;
			PlayerPrefs2.SetInt("permanentBan", 0);
			PlayerPrefs2.Save();

			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been unbanned! You may not be so lucky next time!") });
		}
		else
		{
			userName = id;
			userPassword = pw;
			
			StartCoroutine(doLogin());
		}
	}
	
	public virtual void failedLogin(string message)
	{
		if (loginCallback != null)
			loginCallback.Call(new object[] { Language.getText("Login", message) });
	}
	
	public virtual void setReadyCallback(ICallable callback)
	{
		readyCallback = callback;
	}
	
	/// <summary>
	/// Also registers submitObjectiveProgress and setMissionActive with AchievementController, so
	/// this must be called before achievements report progress.
	/// </summary>
	public virtual void setLoginCallback(ICallable callback)
	{
		loginCallback = callback;
		AchievementController.SetSubmissionCallback(submitObjectiveProgress, null, setMissionActive);
	}
	
	/// <summary>
	/// Maps the login mode to the numeric platform code written into login records and analytics.
	/// Login mode on macOS counts as Mac (1), EVA and VK both give 10, and any unlisted mode gives
	/// 6.
	/// </summary>
	public virtual int getPlatform()
	{
		if (LobbyController.loginMode == LoginMode.Wooglie)
			return 4;
		else if (LobbyController.loginMode == LoginMode.Mac || (LobbyController.loginMode == LoginMode.Login && Application.platform == RuntimePlatform.OSXPlayer))
			return 1;
		else if (LobbyController.loginMode == LoginMode.Windows)
			return 5;
		else if (LobbyController.loginMode == LoginMode.Website)
			return 6;
		else if (LobbyController.loginMode == LoginMode.BoaCompra)
			return 8;
		else if (LobbyController.loginMode == LoginMode.FaceBook || LobbyController.loginMode == LoginMode.FB_Gameroom)
			return 2;
		else if (LobbyController.loginMode == LoginMode.MySpace)
			return 3;
		else if (LobbyController.loginMode == LoginMode.Kongregate)
			return 7;
		else if (LobbyController.loginMode == LoginMode.Bigpoint)
			return 9;
		else if (LobbyController.loginMode == LoginMode.EVA)
			return 10;
		else if (LobbyController.loginMode == LoginMode.China)
			return 13;
		else if (LobbyController.loginMode == LoginMode.Steam)
			return 15;
		else if (LobbyController.loginMode == LoginMode.VK)
			return 10;
		return 6;
	}
	
	/// <summary>
	/// Expects the platform name, the platform user ID and the token, in that order.
	/// </summary>
	public virtual void doPlatformLoginWithParams(string[] @params)
	{
		string platformName = @params[0];
		string platformUserID = @params[1];
		string token = @params[2];
		
		StartCoroutine(doPlatformLogin(platformName, platformUserID, token));
	}
	
	/// <summary>
	/// Generic platform login (type 14). Up to four tries: 10 seconds after each connect, if the
	/// socket is up but command 1 has not set userID, it disconnects, waits 3 seconds and sends the
	/// record again. A try ends the loop once userID is set or the socket is down.
	/// </summary>
	public virtual IEnumerator doPlatformLogin(string platformName, string platformUserID, string token)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;
		
		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		MSConnectionClientSide.userName = string.Empty;
		lastPlatformName = platformName;
		lastPortalID = getPlatform();
		lastLoginMethod = 6;
		lastUserID = platformUserID;
		lastUserName = string.Empty;
		lastVerificationCode = token;
		userPassword = token;

		if (Application.webSecurityEnabled && !prefetchSocketPolicy(MSConnectionClientSide.theInstance.masterServerIP, 21001))
		{
			MSConnectionClientSide.theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");
			yield break;
		}
		
		for (int attempt = 0; attempt < 4; attempt++)
		{
			BinaryStream form = new BinaryStream();
			form.WriteByte(14);
			
			form.WriteByte((byte)lastPortalID);
			form.WriteString(platformName);
			form.WriteString(platformUserID);
			form.WriteString(token);
			
			form.WriteByte((byte)regionIdx);

			form.WriteInt16((short)FeatureManager.build);
			if (FeatureManager.appID == 1) form.WriteString("rcreloaded");
			else form.WriteString("redcrucible");

			form.WriteString(DeviceIdentifier.GetIdentifier());
			form.WriteString(DeviceIdentifier.GetSig());
			form.WriteString(ipAddress);
			form.WriteString(LobbyController.regionCode);
			form.WriteString(verificationCode);

			loginData = form.GetBytes();
			
			if (connection != null)
			{
				connection.Connect(masterServerIP, masterServerPort);
			}
			else
			{
				connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
				connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
			}
			
			yield return new WaitForSeconds(10);

			if (connection.IsConnected && userID <= -1)
			{
				if (connection != null)
				{
					connection.Disconnect();
					yield return new WaitForSeconds(3);
				}
			}
			else
				break;
		}
	}

	/// <summary>
	/// Guest login goes through doKongregateLogin with empty credentials; a permanent ban or more
	/// than 60 connections stops it first.
	/// </summary>
	public virtual void loginGuest()
	{
		if (permanentBan)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Login", "You have been permanently banned!"));
			return;
		}
		
		if (connectionAttempts > 60) return;
		LobbyController.isGuest = true;
		
		LogMgr.Log(LogCategory.Error, "Login as Guest");
		StartCoroutine(doKongregateLogin(string.Empty, string.Empty, string.Empty));
	}

	/// <summary>
	/// Facebook verification login (type 2). The verification code doubles as the password and is
	/// stored so reconnect can replay it along with the invite ID and SSL flag.
	/// </summary>
	public virtual IEnumerator doFacebookLoginWithVerificationCode(string verificationCode, int inviteID, bool useSSL)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;
		
		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		AnalyticsManager.platform = getPlatform();
		MSConnectionClientSide.userName = string.Empty;
		lastLoginMethod = 1;
		lastVerificationCode = verificationCode;
		lastInviteID = inviteID;
		lastUseSSL = useSSL;
		userPassword = verificationCode;
		
		if (Application.webSecurityEnabled && !prefetchSocketPolicy(MSConnectionClientSide.theInstance.masterServerIP, 21001))
		{
			MSConnectionClientSide.theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");

			yield break;
		}
		else
		{
			BinaryStream form = new BinaryStream();
			form.WriteByte(2);
			
			form.WriteString(verificationCode);
			form.WriteInt32(inviteID);
			form.WriteByte((byte)MSConnectionClientSide.theInstance.regionIdx);
			form.WriteBoolean(useSSL);
			
			form.WriteInt16((short)FeatureManager.build);
			form.WriteByte((byte)getPlatform());

			form.WriteString(DeviceIdentifier.GetIdentifier());
			form.WriteString(DeviceIdentifier.GetSig());
			form.WriteString(ipAddress);
			form.WriteString(LobbyController.regionCode);
			form.WriteString(verificationCode);

			loginData = form.GetBytes();
			
			if (connection != null)
			{
				connection.Connect(masterServerIP, masterServerPort);
			}
			else
			{
				connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
				connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
			}
		
			yield return new WaitForSeconds(30);
		}
	}
	
	/// <summary>
	/// Kongregate login (type 7), also used for guests. A guest with no region opens region
	/// selection. A guest that now has a user ID reloads the page. While a guest ID exists and the
	/// socket is up, no new connection is made and loginData only replaces the stored record.
	/// </summary>
	public virtual IEnumerator doKongregateLogin(string userID, string theUserName, string token)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;
		
		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		MSConnectionClientSide.userName = string.Empty;
		lastLoginMethod = 2;
		lastUserID = userID;
		lastUserName = theUserName;
		lastVerificationCode = token;
		userPassword = token;
		
		if (theInstance.regionIdx == -1 && userID == string.Empty && theUserName == string.Empty && token == string.Empty)
		{
			loginOnSelectRegion = true;
			selectRegionScreen();
		}
		else if (Application.webSecurityEnabled && !prefetchSocketPolicy(theInstance.masterServerIP, 21001))
		{
			theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");
			yield break;
		}
		else if (LobbyController.isGuest && userID != string.Empty)
		{
			Application.ExternalEval("document.location.reload();");
			yield break;
		}

		BinaryStream form = new BinaryStream();
		form.WriteByte(7);
		
		form.WriteString(userID);
		form.WriteString(guestID);
		form.WriteString(theUserName);
		form.WriteString(token);
		form.WriteByte((byte)theInstance.regionIdx);
		
		form.WriteInt16((short)FeatureManager.build);
		form.WriteBoolean(FeatureManager.appID == 0);

		form.WriteString(DeviceIdentifier.GetIdentifier());
		form.WriteString(DeviceIdentifier.GetSig());
		form.WriteString(ipAddress);
		form.WriteString(LobbyController.regionCode);
		form.WriteString(verificationCode);

		loginData = form.GetBytes();
		
		if (guestID == string.Empty || connection == null || !connection.IsConnected)
		{
			if (connection != null)
			{
				connection.Connect(masterServerIP, masterServerPort);
			}
			else
			{
				connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
				connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
			}
		}

		yield return new WaitForSeconds(1);
	}
	
	/// <summary>
	/// Bigpoint login (type 9); the session key is stored as both password and verification code.
	/// </summary>
	public virtual IEnumerator doBigpointLogin(string userID, string theUserName, string sessionKey)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;
		
		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		AnalyticsManager.platform = 9;
		MSConnectionClientSide.userName = string.Empty;
		lastLoginMethod = 3;
		lastUserID = userID;
		lastUserName = theUserName;
		lastVerificationCode = sessionKey;
		userPassword = sessionKey;
		
		if (Application.webSecurityEnabled && !prefetchSocketPolicy(theInstance.masterServerIP, 21001))
		{
			theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");

			yield break;
		}
		
		BinaryStream form = new BinaryStream();
		form.WriteByte(9);
		
		form.WriteString(userID);
		form.WriteString(theUserName);
		form.WriteString(sessionKey);
		form.WriteByte((byte)theInstance.regionIdx);
		
		form.WriteInt16((short)FeatureManager.build);

		form.WriteString(DeviceIdentifier.GetIdentifier());
		form.WriteString(DeviceIdentifier.GetSig());
		form.WriteString(ipAddress);
		form.WriteString(LobbyController.regionCode);
		form.WriteString(verificationCode);

		loginData = form.GetBytes();
		
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}
		
		yield return new WaitForSeconds(30);
	}
	
	/// <summary>
	/// EVA login (type 10). It adds the portal ID byte and an invite ID string to the usual fields.
	/// </summary>
	public virtual IEnumerator doEVALogin(string userID, string name, string authKey, string inviteID, int portalID)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;

		OnReady();

		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		MSConnectionClientSide.userName = string.Empty;
		lastLoginMethod = 4;
		lastUserID = userID;
		lastUserName = name;
		lastVerificationCode = authKey;
		userPassword = authKey;
		lastPortalID = portalID;
		
		if (Application.webSecurityEnabled && !prefetchSocketPolicy(theInstance.masterServerIP, 21001))
		{
			theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");

			yield break;
		}
		
		AnalyticsManager.platform = 10;
		BinaryStream form = new BinaryStream();
		form.WriteByte(10);
		
		form.WriteString(userID);
		form.WriteString(name);
		form.WriteString(authKey);
		form.WriteByte((byte)portalID);
		form.WriteString(inviteID);
		form.WriteByte((byte)theInstance.regionIdx);

		form.WriteInt16((short)FeatureManager.build);

		form.WriteString(DeviceIdentifier.GetIdentifier());
		form.WriteString(DeviceIdentifier.GetSig());
		form.WriteString(ipAddress);
		form.WriteString(LobbyController.regionCode);
		form.WriteString(verificationCode);

		loginData = form.GetBytes();
		
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}

		yield return new WaitForSeconds(30);
	}

	/// <summary>
	/// 7k7k login (type 13). The numeric server ID builds the account and interface host names, the
	/// server list is loaded again, and the coroutine waits for readiness a second time. A
	/// non-numeric serverID makes int.Parse throw, which ends the coroutine.
	/// </summary>
	public virtual IEnumerator do7k7kLogin(string userID, string name, string authKey, string timeStamp, string serverID, string isAdult)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;
		
		OnReady();

		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}

		int _serverID = int.Parse(serverID);
		accountServerName = "accounts.c"+_serverID+".crzd.valronor.com";
		interfaceServerName = "s0.c"+_serverID+".crzd.valronor.com";
		
		StartCoroutine(loadServerList());
		
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);

		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}

		MSConnectionClientSide.userName = string.Empty;
		lastLoginMethod = 5;
		lastUserID = userID;
		lastUserName = name;
		lastVerificationCode = authKey;
		userPassword = authKey;
		lastTimeStamp = timeStamp;
		lastServerID = serverID;
		lastIsAdult = isAdult;
		
		if (Application.webSecurityEnabled && !prefetchSocketPolicy(theInstance.masterServerIP, 21001))
		{
			theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");

			yield break;
		}
		
		BinaryStream form = new BinaryStream();
		form.WriteByte(13);
		
		form.WriteString(userID);
		form.WriteString(name);
		form.WriteString(authKey);
		form.WriteString(timeStamp);
		form.WriteString(serverID);
		form.WriteString(isAdult);
		form.WriteByte((byte)theInstance.regionIdx);
		
		form.WriteInt16((short)FeatureManager.build);

		form.WriteString(DeviceIdentifier.GetIdentifier());
		form.WriteString(DeviceIdentifier.GetSig());
		form.WriteString(ipAddress);
		form.WriteString(LobbyController.regionCode);
		form.WriteString(verificationCode);

		loginData = form.GetBytes();
		
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}
		
		yield return new WaitForSeconds(30);
	}

	/// <summary>
	/// MySpace login (type 3). lastLoginMethod is set to -1, so this login is not replayed after a
	/// disconnect.
	/// </summary>
	public virtual IEnumerator doMySpaceLogin(string mys_UserID, string mys_userName)
	{
		while (!hasAllInfo())
			yield return new WaitForSeconds(2);
		
		if (connectionAttempts > 60) yield break;
		
		OnReady();
		
		if (permanentBan)
		{
			yield return new WaitForSeconds(1);
			if (loginCallback != null)
				loginCallback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			yield break;
		}
		
		MSConnectionClientSide.userName = string.Empty;
		lastLoginMethod = -1;
		
		if (Application.webSecurityEnabled && !prefetchSocketPolicy(theInstance.masterServerIP, 21001))
		{
			theInstance.tryNextServer();
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");

			yield break;
		}
		
		AnalyticsManager.platform = 3;		
		BinaryStream form = new BinaryStream();
		form.WriteByte(3);
		form.WriteString(mys_UserID);
		form.WriteString(mys_userName);
		form.WriteByte((byte)regionIdx);
		form.WriteInt16((short)FeatureManager.build);

		form.WriteString(DeviceIdentifier.GetIdentifier());
		form.WriteString(DeviceIdentifier.GetSig());
		form.WriteString(ipAddress);
		form.WriteString(LobbyController.regionCode);
		form.WriteString(verificationCode);

		loginData = form.GetBytes();
		
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}
		
		yield return new WaitForSeconds(30);
	}

	/// <summary>
	/// Account creation (record type 0). The email needs an '@' and a '.' unless the email is the
	/// login, and the password needs at least 6 characters; failures go to the callback without
	/// connecting. The reply arrives as command 0.
	/// </summary>
	public virtual void createAccount(string userName, string userPassword, string userDisplayName, string userEmail, ICallable callback)
	{
		if (Application.webSecurityEnabled && !prefetchSocketPolicy(masterServerIP, 21001))
		{
			LogMgr.LogWarning(LogCategory.Error, "PrefetchSocketPolicy Failed!");
			return;
		}
		else if (permanentBan)
		{
			callback.Call(new object[] { Language.getText("Login", "You have been permanently banned!") });
			return;
		}
		
		newAccountCallback = callback;
		accountFailed = string.Empty;
		
		if (!FeatureManager.emailAsLogin)
		{
			if (userEmail.IndexOf("@") == -1 || userEmail.IndexOf(".") == -1)
			{
				accountFailed = Language.getText("Login", "Invalid Email");
				if (accountFailed != string.Empty)
				{
					callback.Call(new object[] { accountFailed });
					return;
				}
			}
		}
		
		if (userPassword.Length < 6)
			accountFailed = Language.getText("New Account", "Password is too short.");
		if (accountFailed != string.Empty)
		{
			callback.Call(new object[] { accountFailed });
			return;
		}
		
		BinaryStream form = new BinaryStream();
		form.WriteByte(0);
		form.WriteByte((byte)regionIdx);
		form.WriteString(userName);
		form.WriteString(userPassword);
		form.WriteString(userDisplayName);
		form.WriteString(userEmail);
		form.WriteBoolean(FeatureManager.emailAsLogin);

		loginData = form.GetBytes();
		
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, socketType, extendedFormat_send, extendedFormat_receive);
			connection.Connect(OnSocketConnected, OnSocketDisconnected, OnReceivedCommand);
		}
	}

	/// <summary>
	/// Password reset through the web API, at most once every 3 seconds. A reply other than success
	/// reports an invalid login ID, or an invalid gamer ID when no login ID was given.
	/// </summary>
	public virtual IEnumerator requestResetPassword(string loginID, string gamerID)
	{
		if (Time.time < resetPasswordTimer)
			yield break;
		
		resetPasswordTimer = Time.time+3;
		
		if (loginID == string.Empty && gamerID == string.Empty)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Login ID or Gamer ID required"));
			yield break;
		}
		
		int langID = LocalizationController.theInstance.language.id;
		
		WWW www = new WWW("https://api2.talrivex.com/misc/account.php?action=resetpassword&loginid="+WWW.EscapeURL(loginID)+"&gamerid="+gamerID+"&lang="+langID+"&appid="+FeatureManager.appID);
		yield return www;
		
		if (www.text == "success")
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Confirmation sent to your email"));
		else if (loginID != string.Empty)
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Invalid Login ID"));
		else if (gamerID != string.Empty)
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Invalid Gamer ID"));
	}

	/// <summary>
	/// Help-desk message. Checks run in order: an identity when logged out, an email with '@' and
	/// '.', a message of at least 50 characters, and a subject. Option 2 shows Message Sent without
	/// sending anything. Success passes an empty string to the callback.
	/// </summary>
	public virtual IEnumerator sendMessagetoSupport(int option, string gamerID, string loginID, string userEmail, string emailMessage, ICallable callback)
	{
		string subject = string.Empty;
		WWW www;
		
		if (userID == -1 && loginID == string.Empty && gamerID == string.Empty)
		{
			callback.Call(new object[] { Language.getText("Login", "Login ID or Gamer ID required") });
			yield break;
		}
		else if (userEmail == string.Empty)
		{
			callback.Call(new object[] { Language.getText("Login", "Email Required") });
			yield break;
		}
		else if (userEmail.IndexOf("@") == -1 || userEmail.IndexOf(".") == -1)
		{
			callback.Call(new object[] { Language.getText("Login", "Invalid Email") });
			yield break;
		}
		else if (emailMessage == string.Empty)
		{
			callback.Call(new object[] { Language.getText("Login", "Please describe the issue") });
			yield break;
		}
		else if (emailMessage.Length < 50)
		{
			callback.Call(new object[] { Language.getText("Login", "Please provide more details.") });
			yield break;
		}
		else if (option == 0)
		{
			callback.Call(new object[] { Language.getText("Login", "Please select a subject") });
			yield break;
		}
		else if (option == 2)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Login", "Message Sent."));
			emailMessage = String.Empty;
			callback.Call(new object[] { string.Empty });
			yield break;
		}
		
		if (option == 1) subject += "Feedback";
		else if (option == 2) subject += "I Want Coins";
		else if (option == 3) subject += "Abuse";
		else if (option == 4) subject += "Bug Report";
		else if (option == 5) subject += "Account Issues";
		else if (option == 6) subject += "Coin Purchase";
		
		int langID = LocalizationController.theInstance.language.id;

		// Logged-out players are identified by login and gamer ID, logged-in players by user ID.
		if (userID == -1)
			www = new WWW("https://api2.talrivex.com/misc/helpdesk.php?subject="+WWW.EscapeURL(subject)+"&loginid="+WWW.EscapeURL(loginID)+"&gamerid="+gamerID+"&email="+
				WWW.EscapeURL(userEmail.Trim())+"&message="+WWW.EscapeURL(emailMessage)+"&lang="+langID+"&appid="+FeatureManager.appID);
		else
			www = new WWW("https://api2.talrivex.com/misc/helpdesk.php?subject="+WWW.EscapeURL(subject)+"&userid="+userID+"&email="+
				WWW.EscapeURL(userEmail.Trim())+"&message="+WWW.EscapeURL(emailMessage)+"&lang="+langID+"&appid="+FeatureManager.appID);
		
		yield return www;
		
		if (www.text == "success")
		{
			emailMessage = String.Empty;
			
			if (option == 1 || option == 3 || option == 4)
				GameControllerScript.displayMessageDialog(Language.getText("Login", "Message Sent."));
			else
				GameControllerScript.displayMessageDialog(Language.getText("Login", "Sent. We will get back to you in 2-3 business days!"));
		}
		else
		{
			callback.Call(new object[] { Language.getText("Login", "Message failed to send") });
			yield break;
		}
		
		callback.Call(new object[] { string.Empty });
	}
	
	public static void selectRegionScreen()
	{
	}
	
	public static void showHelpDesk()
	{
		loginScreen = "Help Desk";
	}

	/// <summary>
	/// Stores the email locally and sends it with command 60.
	/// </summary>
	public virtual void setEmail(string email)
	{
		userEmail = email;
		BinaryStream form = new BinaryStream();
		form.WriteString(email);
		SendCommand(60, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Immediate-mode GUI, so it must be called from OnGUI each frame. It draws a 150x120 list
	/// centered on screen, and its return value tells the caller whether the list is still shown.
	/// Choosing a region either replays a pending guest login, sends command 28 when logged in, or
	/// reconnects outside standalone builds.
	/// </summary>
	public virtual bool selectRegion()
	{
		int boxWidth_Region;
		int boxHeight_Region;
		
		if (showRegions)
		{
			boxWidth_Region = 150;
			boxHeight_Region = 120;
			
			int boxCenter_Region = Screen.width / 2;
			int boxLeft_Region = Screen.height / 2;
			
			Rect regionRect = new Rect(boxCenter_Region - (boxWidth_Region / 2) - 15, boxLeft_Region - (boxHeight_Region / 2) - 25, boxWidth_Region + 30, boxHeight_Region + 25);
			
			GUI.DrawTexture(regionRect, background);
			GUI.Box(regionRect, Language.getText("Login", "Select closest region") + ":", "Window");
			
		
			GUILayout.BeginArea(new Rect(boxCenter_Region - (boxWidth_Region / 2), boxLeft_Region - (boxHeight_Region / 2), boxWidth_Region, boxHeight_Region));
			regionScrollPosition = GUILayout.BeginScrollView(regionScrollPosition);
			
			for(int i = 0; i < regions.Length; i++)
			{
				GUILayout.BeginHorizontal();
				
				if(regionIdx == i)
				{
					GUILayout.Label(">" + regions[i]);
				}
				else
				{
					GUILayout.Label(regions[i]);
				}
				
				GUILayout.FlexibleSpace();
				
				if(GUILayout.Button(Language.getText("Login", "Select")))
				{
					regionIdx = i;
					
					if (loginOnSelectRegion)
					{
						loginOnSelectRegion = false;
						reconnect();
					}
					else if (LobbyController.isLoggedIn)
					{
						BinaryStream form = new BinaryStream();
						// Command 28 carries the chosen region byte twice.
						form.WriteByte((byte)regionIdx);
						form.WriteByte((byte)regionIdx);
						SendCommand(28, form.GetRawBytes(), form.length);		
					}
					else if (!LobbyController.isStandAlone())
					{
						reconnect();
					}
					showRegions = false;
				}
				
				GUILayout.EndHorizontal();
			}
			
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			
		}
		
		return showRegions;
	}

	public static void sendGlobalChat(string msg)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(msg);
		SendCommand(6, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Flags the lobby as waiting for the profile, then asks for it by user ID.
	/// </summary>
	public static void requestProfile(int theUserID)
	{
		LobbyController.fetchedProfile = true;
		BinaryStream form = new BinaryStream();
		form.WriteInt32(theUserID);
		SendCommand(1, form.GetRawBytes(), form.length);
	}
	
	public static void fetchLeaderList()
	{
		LobbyController.fetchedLeaderList = true;
		theInstance.SendCommand(4, string.Empty);
	}
	
	/// <summary>
	/// Command 48 replies are ignored in OnReceivedCommand.
	/// </summary>
	public static void findGameSessions(bool forcePoolsOnly)
	{
		BinaryStream form = new BinaryStream();
		form.WriteBoolean(forcePoolsOnly);
		SendCommand(48, form.GetRawBytes(), form.length);
	}
	
	public static void findGameSessions()
	{
		findGameSessions(false);
	}
	
	public static void findQuickMatch(int matchType, int map)
	{
		theInstance.StartCoroutine(theInstance.m_findQuickMatch(matchType, map));
	}

	/// <summary>
	/// Leaves any current game, waiting until the game socket is closed, then sends command 6 with
	/// matchType+1 and the map byte, where -1 goes out as 255. doIgnoreQuickMatch then drops
	/// further requests for 3 seconds.
	/// </summary>
	private IEnumerator m_findQuickMatch(int matchType, int map)
	{
		if (ignoreQuickMatch)
			yield break;
		
		LogMgr.Log(LogCategory.Error, "findQuickMatch: "+map);
		
		if (NetworkFunctions.network.isClient)
			NetworkFunctions.network.Disconnect();
		
		yield return new WaitForSeconds(1);
		
		while (NetworkFunctions.network.isClient)
			yield return new WaitForSeconds(0.5f);
		
		ClientScript.requestedMapID = map;
		BinaryStream form = new BinaryStream();
		form.WriteByte((byte)(matchType+1));
		
		if (map == -1)
			form.WriteByte(255);
		else
			form.WriteByte((byte)map);
		
		SendCommand(6, form.GetRawBytes(), form.length);
		
		theInstance.StartCoroutine(theInstance.doIgnoreQuickMatch());
	}
	
	public virtual IEnumerator doIgnoreQuickMatch()
	{
		ignoreQuickMatch = true;
		yield return new WaitForSeconds(3);
		ignoreQuickMatch = false;
	}

	/// <summary>
	/// Field order and widths must match the server's reader: name, map, type and team count as
	/// bytes, player and respawn limits as Int16, time limit as Int32, score limit as Int16, then
	/// the two flags, the clan menu index and the clan name.
	/// </summary>
	public static void newGameSession(string name, int map, int type, int teamCount, int playerLimit, int respawnLimit, int timeLimit, int scoreLimit, bool radar, bool infantryOnly, int clanMenuIndex, string clan)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(name);
		form.WriteByte((byte)map);
		
		form.WriteByte((byte)type);
		form.WriteByte((byte)teamCount);
		form.WriteInt16((short)playerLimit);
		form.WriteInt16((short)respawnLimit);
		form.WriteInt32(timeLimit);
		form.WriteInt16((short)scoreLimit);
		form.WriteBoolean(radar);
		form.WriteBoolean(infantryOnly);
		form.WriteByte((byte)clanMenuIndex);
		form.WriteString(clan);
		SendCommand(3, form.GetRawBytes(), form.length);
	}
	
	//Mail
	public static void sendMessageToPlayer(int receiver, int type, string message)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(receiver);
		form.WriteByte((byte)type);
		form.WriteString(message);
		SendCommand(7, form.GetRawBytes(), form.length);
	}
	
	public static void getMailList()
	{
		theInstance.SendCommand(8, string.Empty);
	}
	
	public static void getMail(int mailID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(mailID);
		SendCommand(9, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Guests are sent to registration (Kongregate mode) or shown a message instead of sending
	/// mail.
	/// </summary>
	public static void sendMailToPlayer(int receiver, int type, string message)
	{
		if (LobbyController.isGuest)
		{
			if (LobbyController.loginMode == LoginMode.Kongregate)
				Application.ExternalEval("kongregate.services.showRegistrationBox();");
			else
				GameControllerScript.displayMessageDialog(Language.getText("Login", "You must login or sign up to communicate with another player!"));
		}
		else
		{
			BinaryStream form = new BinaryStream();
			form.WriteInt32(receiver);
			form.WriteByte((byte)type);
			form.WriteString(message);
			SendCommand(10, form.GetRawBytes(), form.length);
		}
	}
	
	public static void deleteMail(int mailID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(mailID);
		SendCommand(11, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Friend requests stop at 255 friends.
	/// </summary>
	public static void sendFriendRequestToPlayer(int receiver)
	{
		if (LobbyController.isGuest)
		{
			if (LobbyController.loginMode == LoginMode.Kongregate)
				Application.ExternalEval("kongregate.services.showRegistrationBox();");
			else
				GameControllerScript.displayMessageDialog(Language.getText("Login", "You must login or sign up to send requests!"));
		}
		else if (SocialController.friendList.length >= 255)
		{
			GameControllerScript.displayMessageDialog(Language.getText("Messages", "255 Friend Limit Reached!"));
		}
		else
		{
			BinaryStream form = new BinaryStream();
			form.WriteInt32(receiver);
			SendCommand(12, form.GetRawBytes(), form.length);
		}
	}
	
	public static void acceptRequest(int mailID, int friendID)
	{
		if (LobbyController.isGuest)
		{
			if (LobbyController.loginMode == LoginMode.Kongregate)
				Application.ExternalEval("kongregate.services.showRegistrationBox();");
			else
				GameControllerScript.displayMessageDialog(Language.getText("Login", "You must login or sign up to accept requests!"));
		}
		else
		{
			BinaryStream form = new BinaryStream();
			form.WriteInt32(mailID);
			form.WriteInt32(friendID);
			SendCommand(13, form.GetRawBytes(), form.length);
		}
	}
	
	public static void deleteFriend(int friendID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(friendID);
		SendCommand(14, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Sends only to enabled, online players. The count is gathered first because it comes before
	/// the IDs in the message. The text is cut to 200 characters, and with no recipients nothing is
	/// sent.
	/// </summary>
	public static void sendChatToPlayers(UnityScript.Lang.Array receivers, string message)
	{
		int playerCount = 0;
		
		//count active receivers
		Player player;
		foreach (object i in receivers)
		{
			player = (i as Player);
			if (player.enabled && player.isOnline)
				playerCount += 1;
		}
		
		if (playerCount == 0) 
			return;
		
		BinaryStream form = new BinaryStream();
		string msgLength = message;
		if(msgLength.Length > 200)
			msgLength = msgLength.Substring(0,200);
		form.WriteString(msgLength);
		form.WriteInt16((short)playerCount);
		
		//Format: theMessage, playerCount, [userID's]
		foreach (object j in receivers)
		{
			player = (j as Player);
			if (player.enabled && player.isOnline)
				form.WriteInt32(player.userID);
		}
		SendCommand(15, form.GetRawBytes(), form.length);
	}
	
	public static void silenceFriend(int friendID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(friendID);
		SendCommand(16, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Hyphens are removed from the search name before sending.
	/// </summary>
	public static void findPlayer(string name)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(name.Replace("-", string.Empty));
		SendCommand(17, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// A true flag is followed by the current server's address, port, session, map and game type;
	/// false means no active game.
	/// </summary>
	public static void sendActiveGame()
	{
		BinaryStream form = new BinaryStream();
		
		if (ClientScript.serverAddress != string.Empty)
		{
			form.WriteBoolean(true);
			form.WriteString(ClientScript.serverAddress);
			form.WriteInt32(ClientScript.serverPort);
			form.WriteInt32(ClientScript.sessionID);
			form.WriteByte((byte)ClientScript.mapID);
			form.WriteByte((byte)ClientScript.gameType);
		}
		else
			form.WriteBoolean(false);
		
		SendCommand(18, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Command 19 with subtype 0 carries an amount of credits; sendGiftToPlayer uses subtype 1 with
	/// an item ID.
	/// </summary>
	public static void sendCreditsToPlayer(int receipient, int amount)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(receipient);
		form.WriteByte(0);
		form.WriteInt32(amount);
		SendCommand(19, form.GetRawBytes(), form.length);
	}
	
	public static void sendGiftToPlayer(int receipient, int itemID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(receipient);
		form.WriteByte(1);
		form.WriteInt32(itemID);
		SendCommand(19, form.GetRawBytes(), form.length);
	}
	
	public static void acceptGiftRequest(int mailID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(mailID);
		SendCommand(20, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Marks the name as reserved before the server replies.
	/// </summary>
	public static void updateName(string newName, bool buyWithCoins)
	{
		isNameReserved = true;
		BinaryStream form = new BinaryStream();
		form.WriteString(newName);
		form.WriteBoolean(buyWithCoins);
		SendCommand(27, form.GetRawBytes(), form.length);
	}
	
	public static void submitStats(string userID, string token)
	{
		if (LobbyController.isGuest) return;
		BinaryStream form = new BinaryStream();
		form.WriteString(userID);
		form.WriteString(token);
		SendCommand(37, form.GetRawBytes(), form.length);
	}
	
	public static void submitKillStreak(string userID, string token)
	{
		if (LobbyController.isGuest) return;
		BinaryStream form = new BinaryStream();
		form.WriteString(userID);
		form.WriteString(token);
		SendCommand(38, form.GetRawBytes(), form.length);
	}

	public static void createClan(string name, int faction, bool buyWithCoins)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(name);
		form.WriteByte((byte)faction);
		form.WriteBoolean(buyWithCoins);
		SendCommand(42, form.GetRawBytes(), form.length);
	}

	public static void findClan(string name)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(name);
		SendCommand(43, form.GetRawBytes(), form.length);
	}
	
	public static void joinClan(string name)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(name);
		SendCommand(44, form.GetRawBytes(), form.length);
	}
	
	public static void closeMatch(string serverAddress, int serverPort)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(serverAddress);
		form.WriteInt32(serverPort);
		SendCommand(68, form.GetRawBytes(), form.length);
	}

	public static void setMissionActive(PlayerAchievement a, bool value)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)a.achievement.id);
		form.WriteBoolean(value);
		SendCommand(69, form.GetRawBytes(), form.length);
		
		if (NetworkFunctions.network.isClient)
			ClientScript.theInstance.sendPlayerMissions();
			
		AchievementViewController.OnAchievementChanged(a);
	}
	
	public static void kickPlayer(int userID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(userID);
		SendCommand(253, form.GetRawBytes(), form.length);
	}
	
	public static void banPlayer(int userID, int mode)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(userID);
		form.WriteByte((byte)mode);
		SendCommand(252, form.GetRawBytes(), form.length);
	}

	/// <summary>
	/// Allows 7 actions per window; the eighth and later are refused with a message. floodTimer
	/// becomes the smaller of now+2 and floodTimer+2. With floodTimer 100 at time 103 it becomes
	/// 102, so Update clears the count only after time 107.
	/// </summary>
	public static bool checkAntiFlood()
	{
		floodCount++;
		if (floodCount > 7)
		{
			theInstance.floodTimer = (int)Mathf.Min(Time.time+2, theInstance.floodTimer+2);
			GameControllerScript.displayMessageDialog(Language.getText("Messages", "Flood control: Please wait a few seconds before performing the action again."));
			return false;
		}
		return true;
	}
	
	//Inventory Functions
	public static void setLoadout(int faction, int index)
	{
		BinaryStream form = new BinaryStream();
		form.WriteByte((byte)faction);
		if (index < 0)
			form.WriteByte(0);
		else
			form.WriteByte((byte)index);
		SendCommand(40, form.GetRawBytes(), form.length);
		
		if (!NetworkFunctions.network.isClient)
			ClientScript.theTypeID = faction;
	}

	public static void swapLoadout()
	{
		theInstance.SendCommand(41, string.Empty);
	}
	
	public static void equipItem(int itemID)
	{
		equipItem(itemID, -1);
	}
	
	public static void equipItem(int itemID, int slot)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		form.WriteInt16((short)slot);
		SendCommand(22, form.GetRawBytes(), form.length);
	}
	
	public static void unequipItem(int itemID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		SendCommand(23, form.GetRawBytes(), form.length);
	}
	
	public static void upgradeItem(int itemID, bool upgradeWithCoins)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		form.WriteByte(1);
		form.WriteBoolean(upgradeWithCoins);
		SendCommand(50, form.GetRawBytes(), form.length);
	}
	
	public static void openBox(int itemID, int count)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		form.WriteInt16((short)count);
		SendCommand(65, form.GetRawBytes(), form.length);
	}

	/// <summary>
	/// Promo ID and slot use 255 for -1. Quantity and item ID are cast to Int16, so values beyond
	/// that range wrap.
	/// </summary>
	public static void buyItem(int itemID, BuyMethod method, bool useCoins, int purchasingSlot, int quantity, int promoID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		form.WriteByte((byte)method);
		form.WriteBoolean(useCoins);
		form.WriteInt16((short)quantity);

		if (promoID == -1)
			form.WriteByte(255);
		else
			form.WriteByte((byte)promoID);

		if (purchasingSlot == -1)
			form.WriteByte(255);
		else
			form.WriteByte((byte)purchasingSlot);
			
		SendCommand(24, form.GetRawBytes(), form.length);
	}
	
	public static void buyBundle(string package, ItemCategory category, bool useCoins, int promoID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(package);
		form.WriteByte((byte)category);
		form.WriteBoolean(useCoins);
		
		if (promoID == -1)
			form.WriteByte(255);
		else
			form.WriteByte((byte)promoID);

		SendCommand(32, form.GetRawBytes(), form.length);
	}
	
	public static void moveItem(int itemID, int itemSlotDest)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		form.WriteInt16((short)itemSlotDest);
		SendCommand(25, form.GetRawBytes(), form.length);
	}
	
	public static void getStoreCategory(int category)
	{
		BinaryStream form = new BinaryStream();
		form.WriteByte((byte)category);
		SendCommand(29, form.GetRawBytes(), form.length);
	}
	
	public static void getPackageContent(string objectName, int category)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(objectName);
		form.WriteByte((byte)category);
		SendCommand(64, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// Builds the request body only; the method itself calls no send.
	/// </summary>
	public static void getStoreList(string package, string catalog)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(package);
		form.WriteString(catalog);
		form.WriteByte(254);
	}
	
	public static void getMysteryBoxContent(int itemID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		SendCommand(67, form.GetRawBytes(), form.length);
	}

	public static void sellitem(int index, int quantity)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)index);
		form.WriteInt16((short)quantity);
		SendCommand(33, form.GetRawBytes(), form.length);
	}

	public static void setCurrentBag(int currentBag)
	{
		BinaryStream form = new BinaryStream();
		form.WriteByte((byte)currentBag);
		SendCommand(34, form.GetRawBytes(), form.length);
	}
	
	public static void leaveClan()
	{
		theInstance.SendCommand(45, string.Empty);
	}
	
	public static void setCoinGift(int theUserID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(theUserID);
		SendCommand(52, form.GetRawBytes(), form.length);
	}
	
	public static void donateCoins(int coins)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt32(coins);
		SendCommand(46, form.GetRawBytes(), form.length);
	}
	
	public static void unlockItem(int progressionIndex, int progressionType, bool useCoins)
	{
		BinaryStream form = new BinaryStream();
		form.WriteByte((byte)progressionIndex);
		form.WriteByte((byte)progressionType);
		form.WriteBoolean(useCoins);
		SendCommand(49, form.GetRawBytes(), form.length);
	}

	public static void unlockItem(int itemID, bool useCoins)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)itemID);
		form.WriteBoolean(useCoins);
		SendCommand(63, form.GetRawBytes(), form.length);
	}

	public static void equipItemByName(string search, int searchIndex)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(search);
		form.WriteInt16((short)searchIndex);
		SendCommand(61, form.GetRawBytes(), form.length);
	}
	
	public static void findItemByName(string search, int searchIndex)
	{
		BinaryStream form = new BinaryStream();
		form.WriteString(search);
		form.WriteInt16((short)searchIndex);
		SendCommand(62, form.GetRawBytes(), form.length);
	}
	
	public static void setPlayerProgress(int progressID)
	{
		BinaryStream form = new BinaryStream();
		form.WriteInt16((short)progressID);
		SendCommand(70, form.GetRawBytes(), form.length);
	}
	
	/// <summary>
	/// A null or empty receipt falls back to the parameterless receipt check.
	/// </summary>
	public virtual void processReceiptOnServerWithData(string receipt)
	{
		if (string.IsNullOrEmpty(receipt) || receipt == string.Empty)
			processReceiptOnServer();
		else
			processReceiptOnServer(receipt);
	}

	//receipt should be base64 encoded string
	public virtual void processReceiptOnServer(string base64String)
	{
		if ((UnityEngine.Application.platform == RuntimePlatform.OSXEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor))
		{
		
		}
	}
	
	public virtual void processReceiptOnServer()
	{
		if ((UnityEngine.Application.platform == RuntimePlatform.OSXEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor))
		{
			
		}
	}
	
	/// <summary>
	/// Marks the purchase as verified in memory only; the stored preference is left unchanged.
	/// </summary>
	public virtual void cancelPurchase()
	{
		macAppStorePurchaseVerified = true;
	}
	
	public virtual IEnumerator makePurchase(string productName)
	{
		yield break;
	}
	
	/// <summary>
	/// Marks the purchase verified in memory and in preferences, then shows the error text.
	/// </summary>
	public virtual void purchaseFailed(string errorMessage)
	{
		PlayerPrefs2.SetInt("macAppStorePurchaseVerified", 1);
		PlayerPrefs2.Save();
		macAppStorePurchaseVerified = true;

		GameControllerScript.displayMessageDialog(errorMessage);
	}
	
	public virtual void purchaseCancelled()
	{
		LogMgr.Log(LogCategory.Error, "purchaseCancelled");
		
		PlayerPrefs2.SetInt("macAppStorePurchaseVerified", 1);
		PlayerPrefs2.Save();
		macAppStorePurchaseVerified = true;
	}
	
	/// <summary>
	/// Each block of one million user IDs maps to one list entry. For example, user 2345678 gives
	/// index 2. Indexes outside the list give an empty string.
	/// </summary>
	public static string getServerIP(int userID)
	{
		int index = (int)Mathf.Floor(userID * 0.000001f);
		
		if (index >= 0 && index < theInstance.serverList.Length)
			return theInstance.serverList[index];
		return string.Empty;
	}

	/// <summary>
	/// Moves masterServerIP to the entry after the current one, wrapping from the last entry to the
	/// first. If the current host is not listed, a random entry is picked instead. An empty list
	/// starts loadServerList, but that runs as a coroutine, so the list is still empty when this
	/// call returns.
	/// </summary>
	public virtual void tryNextServer()
	{
		if (forceLoginIP) return;
		
		LogMgr.Log(LogCategory.Error, "tryNextServer");
		
		if (serverList == null || serverList.Length == 0)
			StartCoroutine(loadServerList());
		
		if (serverList == null)
			networkDown = true;
		else
		{
			bool found = false;
			int c;
			for (c = 0; c < serverList.Length; c++)
			{
				if (masterServerIP == serverList[c])
				{
					if (c+1 < serverList.Length)
						masterServerIP = serverList[c+1];
					else
						masterServerIP = serverList[0];
					
					found = true;
					break;
				}
			}
			
			if (serverList.Length > 0 && (!found || masterServerIP == string.Empty || c == serverList.Length))
			{
				//avoid the default loopback.
				while(true)
				{
					masterServerIP = serverList[UnityEngine.Random.Range(0, serverList.Length)];
					if (masterServerIP != "::0.0.0.1") return;
				}
			}
		}
	}
	
	/// <summary>
	/// Splits serverlist.txt into non-blank lines. A cached host is kept only if listed; otherwise,
	/// or when none is set, a random entry is chosen. A failed download leaves any earlier list
	/// unchanged.
	/// </summary>
	public virtual IEnumerator loadServerList()
	{
		if (!forceLoginIP && accountServerName != string.Empty)
		{
			WWW www;
			bool inHostList = false;
			if (useServerList)
			{
				www = new WWW(DynamicAssetController.s_baseURL+"serverlist.txt");
				yield return www;
				
				inHostList = false;
				
				if (www.isDone && !string.IsNullOrEmpty(www.text) && www.text != string.Empty)
				{
					string[] separators = new string[] { "\r\n", "\n", "\r" };
					string[] words = www.text.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
					serverList = new String[words.Length];
					for (int i = 0; i < words.Length; i++)
					{
						serverList[i] = words[i];
						if (masterServerIP == serverList[i]) inHostList = true;
					}
				}
			}
			else
			{
				serverList = new String[1];
				serverList[0] = accountServerName;
				masterServerIP = accountServerName;
			}

			if (serverList != null && serverList.Length > 0)
			{
				if (!inHostList && masterServerIP != string.Empty)
				{
					LogMgr.LogWarning(LogCategory.Error, "Server not found: "+masterServerIP);
					masterServerIP = string.Empty;
				}
				
				if (masterServerIP == string.Empty)
					masterServerIP = serverList[UnityEngine.Random.Range(0, serverList.Length)];
			}
		}
	}

	/// <summary>
	/// Runs from OnApplicationFocus and from command 56; the coroutine does nothing unless
	/// internalCheatDetect is set.
	/// </summary>
	public static void detectCheatTool() 
	{
		theInstance.StartCoroutine(theInstance.m_detectCheatTool());
	}

	/// <summary>
	/// After each full scan, the next one waits at least 5 seconds; a scan still running is covered
	/// by the 120-second mark set at its start. The blocked list is downloaded once. Each running
	/// process is checked by lower-cased name, 0.1 seconds apart, and the first match is reported
	/// through exilePlayer before the loop stops.
	/// </summary>
	private IEnumerator m_detectCheatTool()
	{
		if (internalCheatDetect && Time.time > cheatDetectTimer)
		{
			cheatDetectTimer = Time.time+120;
			
			if (blockedProcesses == null)
				yield return StartCoroutine(getBlockedProcesses());
			
			if (blockedProcesses != null)
			{
				Process[] running = Process.GetProcesses();
				string processName = null;

				foreach (Process obj in running)
				{
					try
					{
						if (obj != null && !obj.HasExited)
						{
							processName = obj.ProcessName;
							if (isInBlockedList(processName.ToLower(), blockedProcesses))
							{
								StartCoroutine(exilePlayer(processName, false));
								break;
							}
						}
					}
					catch (InvalidOperationException)
					{
						// Process has exited, ignore and continue
					}
					
					yield return new WaitForSeconds(0.1f);
				}
			}
			
			cheatDetectTimer = Time.time+5;
		}
	}

	/// <summary>
	/// Checks the names of a folder's files and immediate subfolders, without going deeper. It
	/// yields a frame after every 31 names so large folders do not stall a frame.
	/// </summary>
	private IEnumerator checkFolder(DirectoryInfo d)
	{
		if (!d.Exists) 
			yield break;

		int counter = 0;

		FileInfo[] files = d.GetFiles();
		string appName = null;

		foreach (FileInfo f in files)
		{
			appName = f.Name;
			if (isInBlockedList(appName.ToLower(), blockedApps))
				StartCoroutine(exilePlayer(appName, true));
			
			counter++;
			if (counter > 30) 
			{ 	
				counter = 0;
				yield return null;    
			}
		}

		DirectoryInfo[] folders = d.GetDirectories();

		foreach (DirectoryInfo fo in folders)
		{
			appName = fo.Name;
			if (isInBlockedList(appName.ToLower(), blockedApps))
				StartCoroutine(exilePlayer(appName, true));
			
			counter++;
			if (counter > 30) 
			{ 	
				counter = 0;
				yield return null;    
			}
		}
	}

	/// <summary>
	/// One lower-cased name per line; blank lines are dropped, so no entry is empty.
	/// </summary>
	private IEnumerator getBlockedProcesses()
	{
		WWW www = null;
		www = new WWW("http://cdn.talrivex.com/processlistlin.txt");

		yield return www;
		string[] separators = new string[] { "\r\n", "\n", "\r" };
		blockedProcesses = www.text.ToLower().Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
	}

	private IEnumerator getBlockedApps()
	{
		WWW www = null;
		www = new WWW("http://cdn.talrivex.com/applistlin.txt");

		yield return www;
		string[] separators = new string[] { "\r\n", "\n", "\r" };
		blockedApps = www.text.ToLower().Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Substring match, so an entry "abc" matches the name "xabcx".
	/// </summary>
	private bool isInBlockedList(string name, string[] blockedList)
	{
		string found = null;
		int foundIndex;
		for (int c = 0; c < blockedList.Length; c++)
		{
			found = blockedList[c];
			foundIndex = name.IndexOf(found);

			if (foundIndex > -1)
			 	return true;
		}

		return false;
	}

	/// <summary>
	/// Posts the tool name, user ID and token to the interface callback URL. If the reply is not
	/// success, the scan is re-enabled and the application quits.
	/// </summary>
	public virtual IEnumerator exilePlayer(string tool, bool isTemporary)
	{
		string url = null;
		if (interfaceServerPort == 80)
			url = "http://" + interfaceServerName + "/callback";
		else
			url = "http://" + interfaceServerName + ":" + interfaceServerPort + "/callback";
		
		WWWForm form = new WWWForm();
		form.AddField("method", "antiHack");
		form.AddField("userid", userID);
		form.AddField("token", usertoken);
		form.AddField("tool", tool);
		form.AddField("platform", AnalyticsManager.platform);
		form.AddField("app", "true");
		
		WWW www = new WWW(url, form);
		yield return www;

		internalCheatDetect = false;

		if (www.isDone && www.text != "success")
		{
			internalCheatDetect = true;
			LogMgr.LogWarning(LogCategory.Error, "Failed to log the ban!");
			Application.Quit();
		}

	}
	
	/// <summary>
	/// Clears the flood count once 5 seconds have passed since floodTimer.
	/// </summary>
	public virtual void Update()
	{
		if (Time.time - floodTimer > 5)
		{
			floodCount = 0;
			floodTimer = (int)Time.time;
		}
	}

	/// <summary>
	/// Every 0.2 seconds it retries the receipt check every 30 seconds in Mac mode, sends a
	/// keep-alive every 40 seconds, and starts ConnectToMasterServer once the socket is closed and
	/// no connect is running.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (Time.time - sendTimer > 0.2f)
		{
			sendTimer = Time.time;
			
			if (LobbyController.loginMode == LoginMode.Mac && !macAppStorePurchaseVerified && (Time.time - macAppStorePurchaseTimer) > 30)
			{
				macAppStorePurchaseTimer = Time.time;
				processReceiptOnServer();
			}
			
			if (Time.time - keepConnectionAliveTimer > 40)
			{
				keepConnectionAliveTimer = Time.time;
				this.SendCommand(5, string.Empty);
			}
			
			if (connection != null && !connection.IsConnected && !isConnecting)
			{
				isConnecting = true;
				StartCoroutine(ConnectToMasterServer());
			}
		}
	}
	
	public virtual void OnApplicationFocus(bool focus)
	{
		detectCheatTool();
	}

	 /// <summary>
	 /// A game server keeps its account socket when quitting; clients close theirs.
	 /// </summary>
	 public virtual void OnApplicationQuit()
	 {
	 	if (NetworkFunctions.network.isServer) 
	 		return;

	 	if (connection != null)
	 	{
		 	connection.Disconnect();
		 	connection = null;
	 	}
	 }


	///////////////////////////////////////////////////////////

	public virtual void OnReady()
	{
		if (readyCallback != null)
			readyCallback.Call(new object[0]);
		
		readyCallback = null;
	}
	
	public virtual void OnLogin()
	{
		if (loginCallback != null)
			loginCallback.Call(new object[] { string.Empty });
	}

	/// <summary>
	/// Encodes the text as ASCII and sends it through the static overload.
	/// </summary>
	public virtual void SendCommand(int command, string data)
	{
		byte[] databytes = myEncoding.GetBytes(data);
		SendCommand(command, databytes, databytes.Length);
	}

	/// <summary>
	/// Silently drops the command when no socket is connected. The command number is cast to a
	/// byte, so values above 255 wrap.
	/// </summary>
	public static void SendCommand(int command, byte[] databytes, int length)
	{
		if (connection == null || !connection.IsConnected) return;
		connection.SendCommand((byte)command, databytes, length);
	}
}
