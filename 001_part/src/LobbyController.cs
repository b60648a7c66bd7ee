/*
 * Runs the game lobby as one MonoBehaviour that the rest of the program reaches through static
 * members: it signs the player in, draws the lobby pages, routes coin purchases and carries a
 * chosen match from connection through arena loading. Most state is static, so packet handlers
 * such as receivedProfile, receivedGameSession and receivedLeaderList fill fields that the
 * immediate-mode drawing methods read on every GUI pass. Awake must run first, because it
 * registers theInstance, localizes the menu arrays and starts the platform login, and most static
 * entry points then work through that instance. Showing and hiding are tied to enabling the
 * component, while fadeInWindow and fadeOutWindow drive window_transition, the alpha used across
 * all drawing. Joining runs m_joinSession to connect, and loadLevelAsset waits for that connection
 * while it fetches prefabs, preload items and the arena scene before handing over to the match.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Single lobby instance: Awake destroys any second copy, and static wrappers such as joinSession,
/// showProfile and the packet handlers forward to theInstance, so they need Awake to have run.
/// </summary>
[Serializable]
public class LobbyController : MonoBehaviour {

	/// <summary>
	/// Set once in Awake. Most static methods use it without a null check; setVisible is the one
	/// that tests it first.
	/// </summary>
	[NonSerialized]
	public static LobbyController theInstance;

	public int priceID = -1;

	/// <summary>
	/// Asset index of the arena being loaded. loadLevelAsset sets it, and disconnectedFromServer
	/// sets it back to -1, meaning no arena.
	/// </summary>
	[NonSerialized]
	public static int theMapAssetID = -1;

	/// <summary>
	/// Copied into the static loginMode in Awake. doLogin also reads it, so an editor run switches
	/// to LoginMode.Login only when this default is something else.
	/// </summary>
	public LoginMode defaultLoginMode = LoginMode.Website;
	
	public GameObject steamManager;
	public SocialViewController viewController;
	public GUIStyle refreshButton;
	/// <summary>
	/// Set true by completeLogin and false by logout, doLogin and the build setters. Both web login
	/// coroutines stop as soon as it is true, and OnDraw shows the tabbed lobby only while it
	/// holds.
	/// </summary>
	[NonSerialized]
	public static bool isLoggedIn;

	public bool childFriendly;
	public bool baseCamp;
	/// <summary>
	/// Read only by getMapPath: when true, quality setting 0 or China mode selects the low arena
	/// bundles.
	/// </summary>
	public bool allowLowArenas = false;

	/// <summary>
	/// Time.time deadline set 60 seconds after a login code arrives; finishWebLogin reports a
	/// failure once it has passed.
	/// </summary>
	public float loginExpiration;

	public Texture2D redCrucibleBackground;
	public Texture2D footerBackground;
	public string[] loadScreens;
	public string copyrightText;

	public GUIStyle clickableText;
	/// <summary>
	/// Page that OnDraw draws: 1 friends, 2 profile, 3 leaders, 4 mail, 5 clan. At 0 only the match
	/// creation window is drawn, and only while showCreateGameScreen is set.
	/// </summary>
	[NonSerialized]
	public static int tabIndex;
	/// <summary>
	/// Match kind for new sessions. createNewGame passes it to newGameSession and uses 2 and 3 to
	/// choose the clan argument.
	/// </summary>
	[NonSerialized]
	public static int clanMenuIndex;
	[NonSerialized]
	public static int statsTabIndex;
	[NonSerialized]
	public static int statContentTabIndex;
	/// <summary>
	/// Index into whichever ban menu profileWindow shows. It is sent to banPlayer as the ban kind,
	/// and 5, which is 'Unban' in the full list, turns the button into an unban.
	/// </summary>
	[NonSerialized]
	public static int banMenuIndex;
	public AudioSource mainThemeMusic;
	public AudioSource loadingMusic;
	
	[NonSerialized]
	public static string[] screenTabs = new string[]{"Game", "Social", "Profile", "Leaders", "Mail"};
	[NonSerialized]
	public static string[] clanMenu = new string[]{"Public", "Private"};
	[NonSerialized]
	public static string[] clanMenuWithClan = new string[]{"Public", "Private", "Clan vs All", "Clan vs Clan"};
	[NonSerialized]
	public static string[] banMenuWithClan1 = new string[]{"2 Hours"};
	[NonSerialized]
	public static string[] banMenuWithClan2 = new string[]{"2 Hours", "Day"};
	/// <summary>
	/// Order matters: a position here is the ban kind sent to the server, and profileWindow treats
	/// index 5 as unban.
	/// </summary>
	[NonSerialized]
	public static string[] banMenuWithClan3 = new string[]{"2 Hours", "Day", "Week", "Month", "Permanent", "Unban", "Exile"};
	[NonSerialized]
	public static string[] statsTab = new string[]{"Lifetime", "Recent"};
	[NonSerialized]
	public static string[] statContentTab = new string[]{"Stats", "Achievements"};
	
	public Texture2D[] bigTeamIcons;

	/// <summary>
	/// Within this class it only replaces '_us' in the server address written to m_joinSession's
	/// log line.
	/// </summary>
	[NonSerialized]
	public static string regionCode = "us";

	[NonSerialized]
	public static string selectedClan = string.Empty;

	[NonSerialized]
	public static bool isWebPlayer;
	[NonSerialized]
	public static bool isGuest;
	[NonSerialized]
	public static int filterArenaIndex;		//0 = All
	[NonSerialized]
	public static int filterModeIndex;		//0 = All
	[NonSerialized]
	public static int filterMatchIndex;		//0 = All
	/// <summary>
	/// Built by createArenaFilterMenu with 'All' at index 0, so unlocked arena i sits at i + 1.
	/// </summary>
	[NonSerialized]
	public static string[] filterArenaMenu;
	/// <summary>
	/// Built by createGameTypesMenu with 'All' at index 0, so gameTypes[i] sits at i + 1, matching
	/// filterModeIndex where 0 means all.
	/// </summary>
	[NonSerialized]
	public static string[] filterModeMenu;
	[NonSerialized]
	public static string[] filterMatchMenu = new string[]{"All", "Infantry", "Vehicles", "Air", "Clan vs All"};
	[NonSerialized]
	public static string[] filterMatchMenuWithClan = new string[]{"All", "Infantry", "Vehicles", "Air", "Clan vs All", "Clan vs Clan"};
	/// <summary>
	/// Arenas the player may host, with no 'All' entry. Index i is arenaProgression[i], the same
	/// index createNewGame reads through create_map.
	/// </summary>
	[NonSerialized]
	public static string[] createArenaMenu;

	/// <summary>
	/// Lobby sub-screen: showSettings uses 3, showBrowseGame 2, and hideSettings and showCreateGame
	/// 0. disconnectedFromServer refreshes the session list only when it is 2.
	/// </summary>
	[NonSerialized]
	public static int gameScreen;
	/// <summary>
	/// Parallel to gameTypeID: gameTypes[i] is the localized name of the mode whose id is
	/// gameTypeID[i]. The clan pair holds only modes with more than one team.
	/// </summary>
	[NonSerialized]
	public static string[] gameTypes;
	[NonSerialized]
	public static int[] gameTypeID;
	[NonSerialized]
	public static string[] clanGameTypes;
	[NonSerialized]
	public static int[] clanGameTypeID;

	[NonSerialized]
	public static Color selectionColor = new Color(0.6f, 0.64f, 0.675f);
	[NonSerialized]
	public static Color selectionTextColor;
	/// <summary>
	/// Screen width divided by 1340, with a floor of 0.6. updateGUISize recomputes it on each draw,
	/// and fixed pixel sizes throughout the page are multiplied by it.
	/// </summary>
	[NonSerialized]
	public static float scaleRatio = 1.0f;
	/// <summary>
	/// Fade level from 0 to 1, written by fadeInWindow and fadeOutWindow and used as the alpha of
	/// nearly every GUI color. fadeOutWindow disables the component once it reaches 0.
	/// </summary>
	[NonSerialized]
	public static float window_transition;

	/// <summary>
	/// drawCreditCardWindow returns at once while this is false.
	/// </summary>
	[NonSerialized]
	public static bool isCreditCardWindowOpen;
	[NonSerialized]
	public static LoginMode loginMode;

	public UnitType[] mapUnitTypes = new UnitType[] { UnitType.Tanks, UnitType.Helicopters, UnitType.Tanks, UnitType.Tanks, UnitType.Infantry, UnitType.Infantry, UnitType.Helicopters };

	public Texture2D[] unitTypeIcon;
	
	/// <summary>
	/// Code from the login-code request that links the browser sign-in to this client. Empty means
	/// no browser login is pending, which finishWebLogin, OnApplicationFocus and the retry loop all
	/// test.
	/// </summary>
	string webLoginCode = string.Empty;
	string webLoginAddress = string.Empty;
	string webLoginLocation = string.Empty;
	/// <summary>
	/// Fullscreen state saved before the browser opens; finishWebLogin restores it after a
	/// successful login.
	/// </summary>
	bool webLoginFullscreen;

	//Profile User
	[NonSerialized]
	public static int profileUserID = -1;
	/// <summary>
	/// '-' means no profile is loaded. While it holds that value, the Edit button and the real-name
	/// suffix are hidden.
	/// </summary>
	[NonSerialized]
	static string profilePlayerName = "-";
	bool editName;
	[NonSerialized]
	static string profileRealName;
	[NonSerialized]
	static string profileClan = string.Empty;

	[NonSerialized]
	public static int profileXP;
	[NonSerialized]
	static bool profileIsFriend;

	/// <summary>
	/// Empty unless the viewed player is in a live match. A non-empty value shows Join Game to role
	/// 1 and up, and it feeds the anti-hack checksum along with the port and map.
	/// </summary>
	[NonSerialized]
	static string profileGameServerIP;
	[NonSerialized]
	static int profileGameServerPort;
	[NonSerialized]
	static int profileGameSessionID;
	[NonSerialized]
	static int profileGameMap;
	[NonSerialized]
	static int profileGameType;

	[NonSerialized]
	static PlayerStatsGroup profileStats_lifetime = new PlayerStatsGroup();
	[NonSerialized]
	static PlayerStatsGroup profileStats_monthly = new PlayerStatsGroup();

	[NonSerialized]
	static Texture2D profilePhoto;

	/// <summary>
	/// Null until a profile arrives. profileWindow draws awards only when it is set;
	/// GetTotalAchievementPoints then returns 0 and getProfileAchievement returns null.
	/// </summary>
	[NonSerialized]
	public static PlayerAchievement[] profileAchievements;

	Vector2 achievementScrollPosition;
	Vector2 statsScrollPosition;
	Vector2 awardsScrollPosition;

	/// <summary>
	/// Stats row highlighted on screen, carried from one Repaint pass to the next; -1 highlights
	/// none.
	/// </summary>
	int hoverOverStat = -1;
	int hoverOverAchievement = -1;

	/// <summary>
	/// 'Online', 'Inactive' or an 'N units ago' string from the server, localized in
	/// receivedProfile. 'Online' shows the Kick button and a green label.
	/// </summary>
	[NonSerialized]
	static string profileLastLogin = "-";
	[NonSerialized]
	static bool profileIsLinking;

	/// <summary>
	/// Empty means good standing. 'Exiled' is shown as it is, and any other text is shown after
	/// 'Banned for'.
	/// </summary>
	[NonSerialized]
	static string profileBanStatus = string.Empty;
	[NonSerialized]
	static string profileSocialID = string.Empty;

	string achievementPointsString = string.Empty;

	int statsClassMenuIndex;

	string[] statsClassMenu = new string[]{"All", "Assault", "Support", "Sniper", "Demo", "Tank", "APC", "Transport", "Anti Air", "Artillery", "Attack Heli", "Transport Heli", "Passenger"};
	/// <summary>
	/// Replaced by every profile packet in receivedProfile. Above 0 shows ban and kick tools; 1 and
	/// up allow mail and Join Game; 3 and up get the full ban list and real names; 4 can open
	/// profiles from the leaderboard.
	/// </summary>
	[NonSerialized]
	public static int role;

	//Friends
	[NonSerialized]
	public static bool friendRequestSent;

	//Clan
	[NonSerialized]
	public static bool clanRequestSent;

	//Leaders
	[NonSerialized]
	public static bool fetchedLeaderList;
	/// <summary>
	/// Holds LeaderItem objects. receivedLeaderList resizes it to each received count.
	/// </summary>
	[NonSerialized]
	static UnityScript.Lang.Array leaderList;

	[NonSerialized]
	public static bool fetchedProfile;

	/// <summary>
	/// Sessions the player may join, in the order receivedGameSession gives them. Each received
	/// list and each logout replaces it with a new list.
	/// </summary>
	[NonSerialized]
	static List<GameSessionInfo> gameList;
	[NonSerialized]
	static Vector2 scrollPosition;
	[NonSerialized]
	static Vector2 scrollPosition2;
	
	/// <summary>
	/// Server clock in whole seconds counted from DateTime's origin, as of the moment recorded in
	/// serverTimeTimer.
	/// </summary>
	[NonSerialized]
	static long serverTime;
	/// <summary>
	/// Time.time at the last sync, truncated to whole seconds.
	/// </summary>
	[NonSerialized]
	static int serverTimeTimer;

	string newProfilePlayerName;
	bool showCreateGameScreen;
	string serverName = "Red Crucible";
	string serverInfo = string.Empty;
	/// <summary>
	/// Survives a list refresh only when a session with the same address, port and list position is
	/// received again.
	/// </summary>
	GameSessionInfo selectedGame;

	float doubleClickTime = 0.0f;

	bool isRotateView;

	bool visible;

	/// <summary>
	/// Index into ProgressionController.arenaProgression for the match to create. It must be a
	/// valid index before createNewGame runs.
	/// </summary>
	[NonSerialized]
	public static int create_map = -1;
	string create_name = "My Server";
	int create_type = 2;
	int gameModeID = -1;
	/// <summary>
	/// Kept as text for input fields. createNewGame parses these three limits with int.Parse, so
	/// they must hold whole numbers.
	/// </summary>
	string create_playerLimit = "16";
	string create_timeLimit = "10";
	string create_ScoreLimit = "40";
	
	bool showClanList;
	/// <summary>
	/// When set, selectClanCallback starts createNewGame once a clan has been picked.
	/// </summary>
	bool createGameOnClose;
	
	public DynamicAssets gameAssets;
	public DynamicAssets maps;
	
	[NonSerialized]
	public Texture2D loadScreen;
	
	/// <summary>
	/// Checksum recorded by updateAntiHack over the current profile fields; validateAntiHack
	/// recomputes it and compares before Join Game.
	/// </summary>
	string antiHackHash;
	
	public virtual void Awake() {
		// A second lobby destroys itself and leaves the existing instance and its static state
		// untouched.
		if (theInstance)
			Destroy(gameObject); //Only 1 allowed at a time
		else {
			theInstance = this;
			
			loginMode = defaultLoginMode;
		
			// Web builds take the browser login path in doLogin. The flag is also handed to
			// DynamicAssetController.
			isWebPlayer = Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer;
			DynamicAssetController.isWebPlayer = isWebPlayer;
			
			// Asset registries that already exist statically take precedence over the references
			// assigned on this component.
			if (DynamicAssets.gameAssets) gameAssets = DynamicAssets.gameAssets;
			if (DynamicAssets.maps) maps = DynamicAssets.maps;
			
			NavMenuViewController.lobby = this;
		
			gameList = new List<GameSessionInfo>();
			leaderList = new UnityScript.Lang.Array();
			
			create_name = Language.getText("Menu", create_name);
		
			// The static label arrays are translated in place, so every later reader sees
			// localized text.
			for (int i=0; i<clanMenu.Length; i++) clanMenu[i] = Language.getText("Menu", clanMenu[i]);
			for (int i=0; i<clanMenuWithClan.Length; i++) clanMenuWithClan[i] = Language.getText("Menu", clanMenuWithClan[i]);
			for (int i=0; i<statsClassMenu.Length; i++) statsClassMenu[i] = Language.getText("Profile", statsClassMenu[i]);
		
			// Needs ProgressionController data and the player's XP. Without arena data, it builds
			// one-entry menus whose arena slots stay empty.
			createArenaFilterMenu();

			for (int i=0; i<filterMatchMenu.Length; i++) filterMatchMenu[i] = Language.getText("Menu", filterMatchMenu[i]);
			for (int i=0; i<filterMatchMenuWithClan.Length; i++) filterMatchMenuWithClan[i] = Language.getText("Menu", filterMatchMenuWithClan[i]);
			
			// Starts hidden. Since visible is already false, m_setVisible only sets enabled to
			// false.
			setVisible(false);
			
			// For Steam, the prefab reference is replaced by a live instance, placed under the
			// lobby's parent, and then handed this object through setMasterServer.
			if (loginMode == LoginMode.Steam) {
				steamManager = Instantiate(steamManager);
				steamManager.transform.parent = transform.parent;
				steamManager.SendMessage("setMasterServer", gameObject);
			}
			
			redCrucibleBackground = FeatureManager.menuBackgroundImage;
			
			// Login starts while the component is still enabled. It then stays disabled until
			// setVisible(true) enables it.
			doLogin();
			enabled = false;
		}
	}
	
	/// <summary>
	/// When the window regains focus while a browser login code is pending, its status is checked
	/// at once. A still failed or pending answer then ends the attempt with a failure message.
	/// </summary>
	public virtual void OnApplicationFocus(bool focus) {
		if (focus && webLoginCode != string.Empty) StartCoroutine(finishWebLogin(true));
	}
	
	/// <summary>
	/// Every enable, including the one from m_setVisible, restarts the fade-in from zero on the
	/// registered instance.
	/// </summary>
	public virtual void OnEnable() {
		StartCoroutine(theInstance.fadeInWindow());
	}
	
	/// <summary>
	/// Returns to the signed-out state: empties the session and leader lists, clears the login code
	/// and the cached profile fields, resets the page, and signs out the social and clan
	/// controllers.
	/// </summary>
	public virtual void logout() {
		gameList = new List<GameSessionInfo>();
		leaderList = new UnityScript.Lang.Array();
		
		isLoggedIn = false;
		role = 0;
		fetchedLeaderList = false;
		fetchedProfile = false;
		
		webLoginCode = string.Empty;
		webLoginAddress = string.Empty;
		webLoginLocation = string.Empty;
		
		profileUserID = -1;
		profilePhoto = null;
		profileSocialID = string.Empty;
		profilePlayerName = "-";
		profileRealName = string.Empty;
		profileClan = string.Empty;
		profileStats_lifetime = new PlayerStatsGroup();
		profileStats_monthly = new PlayerStatsGroup();
		profileXP = 0;
		profileGameServerIP = string.Empty;
		profileGameServerPort = 0;
		profileGameSessionID = 0;
		profileGameMap = 0;
		profileLastLogin = "-";
		profileIsLinking = false;
		profileBanStatus = string.Empty;
		
		tabIndex = 0;
		// Recomputed after the reset, so a later validateAntiHack compares against the cleared
		// values.
		theInstance.updateAntiHack();
		
		SocialController.theInstance.logout();
		ClanController.theInstance.logout();
	}
	
	/// <summary>
	/// These four screen switches differ only in gameScreen, whether the in-game menu is hidden and
	/// the create flag. Each one forces tab 0.
	/// </summary>
	public virtual void showSettings() {
		setVisible(true);
		GameControllerScript.setGameMenuVisible(false);
		tabIndex = 0;
		gameScreen = 3;
		showCreateGameScreen = false;
	}
	
	public virtual void hideSettings() {
		setVisible(false);
		GameControllerScript.setGameMenuVisible(true);
		tabIndex = 0;
		gameScreen = 0;
		showCreateGameScreen = false;
	}
	
	/// <summary>
	/// Opens the match creation window, which OnDraw draws ahead of every tab while
	/// showCreateGameScreen is set.
	/// </summary>
	public virtual void showCreateGame() {
		setVisible(true);
		GameControllerScript.setGameMenuVisible(false);
		tabIndex = 0;
		gameScreen = 0;
		showCreateGameScreen = true;
	}
	
	/// <summary>
	/// Also asks the master server for sessions, and leaves the in-game menu state unchanged.
	/// </summary>
	public virtual void showBrowseGame() {
		setVisible(true);
		tabIndex = 0;
		gameScreen = 2;
		MSConnectionClientSide.findGameSessions();
		showCreateGameScreen = false;
	}
	
	/// <summary>
	/// Builds localized mode lists from GameModeManager.items in two passes. The first pass fills
	/// gameTypes and gameTypeID and counts modes with more than one team; the second fills clan
	/// arrays of exactly that size. Example: modes with 1, 2 and 4 teams give three gameTypes and
	/// two clanGameTypes.
	/// </summary>
	public virtual void createGameTypesMenu() {
		int i;
		int clanTypeCount = 0;
		GameMode gameMode = null;
		
		gameTypes = new string[GameModeManager.items.Length];
		gameTypeID = new int[gameTypes.Length];
		
		for (i=0; i<gameTypes.Length; i++) {
			gameMode = GameModeManager.items[i];
			if (gameMode.teams > 1) clanTypeCount++;
			gameTypeID[i] = gameMode.id;
			gameTypes[i] = Language.getText("Menu", gameMode.name);
		}
		
		clanGameTypes = new string[clanTypeCount];
		clanGameTypeID = new int[clanTypeCount];
		
		int clanTypeIndex = 0;
		for (i=0; i<GameModeManager.items.Length; i++) {
			gameMode = GameModeManager.items[i];
			if (gameMode.teams > 1) {
				clanGameTypeID[clanTypeIndex] = gameMode.id;
				clanGameTypes[clanTypeIndex] = Language.getText("Menu", gameMode.name);
				clanTypeIndex++;
			}
		}
		
		// Index 0 is 'All', which moves mode i to i + 1.
		filterModeMenu = new string[gameTypes.Length + 1];
		filterModeMenu[0] = Language.getText("Menu", "All");
		for (i=0; i<gameTypes.Length; i++) filterModeMenu[i + 1] = gameTypes[i];
	}
	
	/// <summary>
	/// Works out how many arenas can be filtered (the unlocked ones) and how many can be hosted
	/// (one more), then fills both menus with the arena names in progression order.
	/// </summary>
	public virtual void createArenaFilterMenu() {
		int i;
		int createCount = 0;
		int filterCount = 0;
		
		if (ProgressionController.arenaProgression != null) {
			createCount = Mathf.Min(ProgressionController.arenaProgress + 1, ProgressionController.arenaProgression.Length);
			filterCount = Mathf.Min(ProgressionController.arenaProgress, ProgressionController.arenaProgression.Length);
			
			int level = ProgressionController.getLevel(ClientScript.xp);
			// The extra hostable arena is dropped when the level is below the last unlocked
			// arena's requirement, or when arenaProgress is 0 or at least the arena count.
			// Example: 6 arenas and arenaProgress 3 give filterCount 3 and createCount 4; a level
			// below arenaProgression[2].level drops createCount to 3.
			if (ProgressionController.arenaProgress >= ProgressionController.arenaProgression.Length || ProgressionController.arenaProgress <= 0 || level < ProgressionController.arenaProgression[ProgressionController.arenaProgress - 1].level) createCount = filterCount;
		} else {
			createCount = 1;
			filterCount = 1;
		}
		
		// An arena with id 14 at the end of the host list is removed from it. The bounds checks
		// keep a createCount of 0 from reading index -1.
		if (ProgressionController.arenaProgression != null && createCount > 0 && createCount - 1 < ProgressionController.arenaProgression.Length && ProgressionController.arenaProgression[createCount - 1].id == 14) createCount--;
		
		filterArenaMenu = new string[filterCount + 1];
		filterArenaMenu[0] = Language.getText("Menu", "All");
		createArenaMenu = new string[createCount];
		
		if (ProgressionController.arenaProgression != null) {
			for (i=0; i<filterCount; i++) filterArenaMenu[i + 1] = ProgressionController.arenaProgression[i].name;
			for (i=0; i<createCount; i++) createArenaMenu[i] = ProgressionController.arenaProgression[i].name;
		}
	}
	
	/// <summary>
	/// Browser sign-in: requests a one-time code, opens the OAuth dialog with a redirect address
	/// that embeds the code, then starts finishWebLogin to poll for the result. A dialog address is
	/// set only in FaceBook mode with appID 0 or 1.
	/// </summary>
	public virtual IEnumerator startWebLogin(LoginMode loginMode) {
		if (isLoggedIn) yield break;
	
		WWW www;
		string response;
		string[] responseList;
		
		webLoginCode = string.Empty;
		
		int i = 0;
		// Loop of up to three passes. After each pass it waits six seconds and goes on only while
		// a code is held and login has not completed.
		while (i < 3) {
			www = new WWW("https://api.game.example/misc/requestlogin.php?key="+UnityEngine.Random.Range(1000, 100000));
			yield return www;
			
			if (string.IsNullOrEmpty(www.error)) {
				response = www.text;
				// The comma-separated reply holds the code, an address and an optional location.
				// It needs at least two fields; with one, reading responseList[1] throws.
				responseList = response.Split(",".ToCharArray()[0]);
				// The code is honoured for 60 seconds from here, which finishWebLogin enforces.
				loginExpiration = Time.time + 60;
				
				webLoginCode = responseList[0];
				webLoginAddress = responseList[1];
				
				if (responseList.Length >= 3)
					webLoginLocation = responseList[2];
				
				string webURL = null;
				string redirectURL = null;
				
				if (loginMode == LoginMode.FaceBook) {
					if (FeatureManager.appID == 0) {
						webURL = "https://www.facebook.com/dialog/oauth?client_id=FACEBOOK_APP_ID_1&response_type=token&redirect_uri=";
						redirectURL = "https://api.game.example/redcrucible/fblogin/code_";
					} else if (FeatureManager.appID == 1) {
						webURL = "https://www.facebook.com/dialog/oauth?client_id=FACEBOOK_APP_ID_2&response_type=token&redirect_uri=";
						redirectURL = "https://api.game.example/rcreloaded/fb/fblogin/code_";
					}
				}
				// Fullscreen is left before the browser opens, and the prior state is saved for
				// restoring after success.
				webLoginFullscreen = Screen.fullScreen;
				if (Screen.fullScreen) Screen.fullScreen = false;
				
				// The redirect address, plus the code and '.php', is URL-escaped and appended as
				// the redirect_uri value.
				Application.OpenURL(webURL+WWW.EscapeURL(redirectURL+webLoginCode+".php"));
				
				// Gives the browser six seconds before the first status poll. The break then ends
				// this coroutine while finishWebLogin goes on separately.
				yield return new WaitForSeconds(6);
				
				StartCoroutine(finishWebLogin(false));
				break;
			} else {
				Debug.LogWarning("Failed to get Authorization Code!");
			}
			
			if (i+1 == 3) {
				break;
			} else {
				yield return new WaitForSeconds(6);
				
				if (webLoginCode == string.Empty || isLoggedIn) {
					break;
				} else {
					i++;
				}
			}
		}
	}
	
	/// <summary>
	/// Polls the verification service for the pending code, at most twice and seven seconds apart,
	/// and completes sign-in when the reply carries credentials. cancelOnFail, set by
	/// OnApplicationFocus, turns a final 'failed' or 'pending' reply into a reported failure; the
	/// timed call from startWebLogin passes false.
	/// </summary>
	public virtual IEnumerator finishWebLogin(bool cancelOnFail) {
		if (isLoggedIn || webLoginCode == string.Empty) yield break;
		
		// An expired code is cleared and reported without any request being made.
		if (Time.time > loginExpiration) {
			webLoginCode = string.Empty;
			MSConnectionClientSide.theInstance.failedLogin("Failed to authenticate with Facebook. Please try again.");
			yield break;
		}
		
		WWW www;
		string response = null;
		string[] responseList;
		
		int i = 0;
		while (i < 2) {
			www = new WWW("https://api.game.example/misc/verifylogin.php?method=status&code="+webLoginCode);
			yield return www;
			
			// Two pollers can run at once (one timed, one from focus), so the other may have
			// finished or cleared the code while this request was in flight.
			if (webLoginCode == string.Empty || isLoggedIn) {
				break;
			}
			
			if (string.IsNullOrEmpty(www.error)) {
				response = www.text;
				
				// 'failed' and 'pending' are the only replies without credentials. Anything else
				// is two base64 fields, the user id and then the token, split on the comma.
				if (response == "failed") {
					Debug.Log("Login Authorization: "+response);
					break;
				} else if (response != "pending") {
					Debug.Log("Login Authorization: success");
					
					responseList = response.Split(",".ToCharArray()[0]);
					string userID = Encoding.UTF8.GetString(Convert.FromBase64String(responseList[0]));
					string userToken = Encoding.UTF8.GetString(Convert.FromBase64String(responseList[1]));
					
					// Both values go to handlers on this GameObject through SendMessage, the id
					// before the token-based login.
					SendMessage("setFacebookID", userID);
					SendMessage("DoFacebookLoginStandalone", userToken);
					
					ProcessManager.Activate();
					
					if (webLoginFullscreen) Screen.fullScreen = true;
					// Clearing the code stops the other poller and the focus handler from
					// repeating the login.
					webLoginCode = string.Empty;
					
					break;
				} else {
					Debug.Log("Login Authorization: "+response);
				}
			}
			
			if (i+1 == 2) {
				break;
			} else {
				yield return new WaitForSeconds(7);
				
				if (webLoginCode == string.Empty || isLoggedIn) {
					break;
				} else {
					i++;
				}
			}
		}
		
		if (cancelOnFail) {
			// When every request errored, response stays null, so nothing is reported even with
			// cancelOnFail set.
			if (response == "failed" || response == "pending") {
				if (webLoginCode != string.Empty && !isLoggedIn) {
					webLoginCode = string.Empty;
					MSConnectionClientSide.theInstance.failedLogin("Failed to authenticate with Facebook. Please try again.");
				}
			}
		}
	}
	
	[NonSerialized]
	static bool doOnce = true;
	
	/// <summary>
	/// Starts the platform's sign-in: a page call for web players, a message to the Steam manager
	/// in Steam mode, and a local message in FB_Gameroom mode. Every other mode only marks the
	/// player as signed out.
	/// </summary>
	public virtual void doLogin() {
		if (isWebPlayer)
			Application.ExternalCall("Login");
		else if (loginMode == LoginMode.Steam) {
			int theLoginMode = (int)loginMode;
			steamManager.SendMessage("LoginSteam", theLoginMode);
		} else if (loginMode == LoginMode.FB_Gameroom) {
			SendMessage("loginFacebookAPI");
		} else {
			isLoggedIn = false;
			
			// Editor runs fall back to LoginMode.Login unless that is already the default.
			if (defaultLoginMode != LoginMode.Login)
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
					loginMode = LoginMode.Login;
		}
	}
	
	/// <summary>
	/// The build name chooses the mode: 'Wooglie' selects LoginMode.Wooglie and any other value
	/// selects Website. The master-server connection is then told it can proceed.
	/// </summary>
	public virtual void setStandAloneBuild(string s) {
		isLoggedIn = false;
		if (s == "Wooglie")
			loginMode = LoginMode.Wooglie;
		else
			loginMode = LoginMode.Website;
			
		MSConnectionClientSide.theInstance.OnReady();
	}
	
	/// <summary>
	/// Sets the mode and region index 1 before signalling ready, so both are in place when OnReady
	/// runs.
	/// </summary>
	public virtual void setBoaCompraBuild(string s) {
		isLoggedIn = false;
		loginMode = LoginMode.BoaCompra;
		
		MSConnectionClientSide.theInstance.setRegionCode(1);
		MSConnectionClientSide.theInstance.OnReady();
	}
	
	/// <summary>
	/// Cleanup after leaving a game server. After half a second it refreshes the browse list if
	/// that screen is open, and clears the own profile's live server so it is fetched again. It
	/// then forgets the loaded arena and lets the game controller close the match.
	/// </summary>
	public virtual IEnumerator disconnectedFromServer() {
		yield return new WaitForSeconds(0.5f);
		
		if (gameScreen == 2) MSConnectionClientSide.findGameSessions();
		
		if (profileUserID == ClientScript.userID) {
			fetchedProfile = false;
			profileGameServerIP = string.Empty;
		}
		
		theMapAssetID = -1;
		StartCoroutine(GameControllerScript.OnMatchClosed());
	}
	
	/// <summary>
	/// Static entry point. It does nothing until Awake has set theInstance.
	/// </summary>
	public static void setVisible(bool b) {
		if (theInstance) {
			theInstance.m_setVisible(b);
		}
	}
	
	/// <summary>
	/// Showing enables the component, so OnEnable starts the fade-in, and resets doOnce. Hiding
	/// starts fadeOutWindow, which disables the component when done. A call matching the current
	/// state only sets enabled, and every call is ignored while the set-name prompt is up.
	/// </summary>
	private void m_setVisible(bool b) {
		if (MSConnectionClientSide.showSetName) return;
		
		bool wasVisible = visible;
		visible = b;
		if (b && !wasVisible) {
			doOnce = true;
			theInstance.enabled = b;
		} else if (!b && wasVisible) {
			StartCoroutine(theInstance.fadeOutWindow());
		} else {
			theInstance.enabled = b;
		}
	}
	
	/// <summary>
	/// Fades the loading track in over four seconds up to musicVolume/100. If it is already
	/// playing, it only reapplies the volumes; with music off it plays at volume 0. Example:
	/// musicVolume 80, two seconds in, gives 0.5 * 0.8 = 0.4.
	/// </summary>
	public virtual IEnumerator startLoadingMusic() {
		StopCoroutine("stopLoadingMusic");
		
		if (loadingMusic.isPlaying) {
			updateVolume();
			yield break;
		}
		
		loadingMusic.volume = 0;
		loadingMusic.Play();

		if (GameSettingsController.musicOn) {
			float theTime = Time.time;
			while ((Time.time - theTime) < 4) {
				loadingMusic.volume = ((Time.time - theTime) / 4) * (GameSettingsController.musicVolume / 100.0f);
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Fades from the lower of the current volume and the setting down to zero over two seconds,
	/// then stops. Three seconds later it starts the menu theme if no match is active and the theme
	/// is not already playing.
	/// </summary>
	public virtual IEnumerator stopLoadingMusic() {
		if (GameSettingsController.musicOn) {
			float vol = Mathf.Min(loadingMusic.volume, (GameSettingsController.musicVolume / 100.0f));
			float theTime = Time.time;
			while ((Time.time - theTime) < 2) {
				loadingMusic.volume = (1-((Time.time - theTime) / 2)) * vol;
				yield return null;
			}
		} else loadingMusic.volume = 0;
		
		loadingMusic.Stop();
		yield return new WaitForSeconds(3);
		
		if (!GameControllerScript.isActiveMatch && !mainThemeMusic.isPlaying) StartCoroutine(startMenuMusic());
	}
	
	/// <summary>
	/// Starts the menu theme with no delay.
	/// </summary>
	public virtual IEnumerator startMenuMusic() {
		yield return StartCoroutine(startMenuMusic(0f));
	}
	
	/// <summary>
	/// Asks Unity to stop coroutines named stopMenuMusic and setVolume first. After the delay, it
	/// ramps AudioListener.volume to 1 over five seconds while the theme fades in over four.
	/// </summary>
	public virtual IEnumerator startMenuMusic(float delay) {
		StopCoroutine("stopMenuMusic");
		StopCoroutine("setVolume");
		yield return new WaitForSeconds(delay);
		
		StartCoroutine(setVolume(1f));
		mainThemeMusic.volume = 0;
		mainThemeMusic.Play();

		if (GameSettingsController.musicOn) {
			float theTime = Time.time;
			while ((Time.time - theTime) < 4) {
				mainThemeMusic.volume = ((Time.time - theTime) / 4.0f) * (GameSettingsController.musicVolume / 100.0f);
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Two-second fade of the menu theme, starting from the lower of its volume and the setting,
	/// then a stop.
	/// </summary>
	public virtual IEnumerator stopMenuMusic() {
		if (GameSettingsController.musicOn) {
			float vol = Mathf.Min(mainThemeMusic.volume, (GameSettingsController.musicVolume / 100.0f));
			float theTime = Time.time;
			while ((Time.time - theTime) < 2) {
				mainThemeMusic.volume = (1-((Time.time - theTime) / 2)) * vol;
				yield return null;
			}
		} else loadingMusic.volume = 0;
		
		mainThemeMusic.Stop();
	}
	
	/// <summary>
	/// The target is audioVolume/100 when audio is on and 0 when it is off, reached through the
	/// five-second ramp.
	/// </summary>
	public virtual void setVolume() {
		float newVolume;

		if (GameSettingsController.audioOn) newVolume = GameSettingsController.audioVolume / 100.0f;
		else newVolume = 0;
		
		StartCoroutine(setVolume(newVolume));
	}
	
	/// <summary>
	/// Linear ramp of the global listener volume from its value at the call to targetVolume over
	/// five seconds. Example: going from 1 toward 0.5, the volume is 0.8 after two seconds.
	/// </summary>
	public virtual IEnumerator setVolume(float targetVolume) {
		float lastVolume = AudioListener.volume;
		float theTime = Time.time;
		
		while ((Time.time - theTime) < 5) {
			AudioListener.volume = Mathf.Lerp(lastVolume, targetVolume, (Time.time - theTime) / 5);
			yield return null;
		}
	}
	
	/// <summary>
	/// Applies settings at once. In a match the listener carries the audio setting; in the lobby
	/// the listener stays at 1 and both music sources carry the music setting.
	/// </summary>
	public virtual void updateVolume() {
		if (GameControllerScript.isActiveMatch) {
			if (GameSettingsController.audioOn) AudioListener.volume = GameSettingsController.audioVolume / 100.0f;
			else AudioListener.volume = 0;
		} else {
			AudioListener.volume = 1;

			if (GameSettingsController.musicOn) {
				if (theInstance.mainThemeMusic) theInstance.mainThemeMusic.volume = GameSettingsController.musicVolume / 100.0f;
				if (theInstance.loadingMusic) theInstance.loadingMusic.volume = GameSettingsController.musicVolume / 100.0f;
			} else {
				if (theInstance.mainThemeMusic) theInstance.mainThemeMusic.volume = 0;
				if (theInstance.loadingMusic) theInstance.loadingMusic.volume = 0;
			}
		}
	}
	
	/// <summary>
	/// Last page OnDraw saw. A change resets name editing and hides the social list.
	/// </summary>
	[NonSerialized]
	private static int lastTabIndex = -1;
	/// <summary>
	/// SmoothStep clamps its input, so window_transition reaches 1 at 0.25 seconds. The loop runs
	/// for 0.5 seconds and then pins the value at 1.
	/// </summary>
	public virtual IEnumerator fadeInWindow() {
		float timer;

		timer = Time.time;
		
		while ((Time.time - timer) < 0.5f) {
			window_transition = Mathf.SmoothStep(0, 1, (Time.time - timer) / 0.25f);
			yield return null;
		}
		
		window_transition = 1;
	}
	
	/// <summary>
	/// Mirror of fadeInWindow, reaching 0 at 0.25 seconds. If the lobby is shown again mid-fade, it
	/// stops without disabling; otherwise it ends at 0 and disables the component.
	/// </summary>
	public virtual IEnumerator fadeOutWindow() {
		float timer;

		timer = Time.time;
		
		while ((Time.time - timer) < 0.5f) {
			window_transition = Mathf.SmoothStep(0, 1, 1-((Time.time - timer) / 0.25f));
			if (visible) yield break;
			yield return null;
		}
		
		window_transition = 0;
		theInstance.enabled = false;
	}
	
	/// <summary>
	/// Reports the requested state, which becomes false at once on hide even while the fade-out is
	/// still drawing.
	/// </summary>
	public static bool isVisible() {
		return theInstance.visible;
	}

	/// <summary>
	/// Loads the avatar for the profile's social type. FaceBook fetches a picture address directly;
	/// Kongregate first looks up user info and then fetches user_vars.avatar_url; KIP makes an
	/// empty request. Login and other types load nothing.
	/// </summary>
	public virtual IEnumerator setProfilePhoto(int type, string socialID) {
		if (type == (int)LoginMode.Login) yield break;
		
		WWW www;
		
		if (type == (int)LoginMode.FaceBook) {
			www = new WWW("http://graph.facebook.com/"+socialID+"/picture?type=large");
		} else if (type == (int)LoginMode.KIP) {
			www = new WWW(string.Empty);
		} else if (type == (int)LoginMode.Kongregate) {
			www = new WWW("http://api.kongregate.com/api/user_info.json?user_id="+socialID);
			yield return www;
			
			// A reply that is not a JSON object is logged and ends the load, leaving profilePhoto
			// null as receivedProfile set it.
			Hashtable userInfo = MiniJSON.JsonDecode(www.text) as Hashtable;
			
			if (userInfo == null) {
				LogMgr.LogError("Error retrieving user info! "+www.text);
				yield break;
			}
			
			Hashtable userVars = userInfo["user_vars"] as Hashtable;
			
			www = new WWW(userVars["avatar_url"] as string);
		} else yield break;
		
		yield return www;
		
		if (www.error != null) yield break;
		
		profilePhoto = www.texture;
		
		// An image under 10 pixels wide counts as no photo. profileSocialID is stored after any
		// download without error.
		if (profilePhoto.width < 10) profilePhoto = null;
		profileSocialID = socialID;
	}

	/// <summary>
	/// Sums achieved points over General-type achievements only, skipping null entries. Returns 0
	/// when no profile achievements are loaded.
	/// </summary>
	public static int GetTotalAchievementPoints() {
		int res = 0;

		if (profileAchievements != null && profileAchievements.Length > 0) {
			for (int x=0; x<profileAchievements.Length; x++)
				if (profileAchievements[x] != null && profileAchievements[x].achievement.type == AchievementType.General) 
					res = res + profileAchievements[x].GetTotalPointsAchieved();
		}
		return res;
	}

	public static string GetProfilePlayerName() {
		return profilePlayerName;
	}

	/// <summary>
	/// Draws the lobby for one GUI pass. It sizes fonts, lays out the page between header and
	/// footer and dispatches on tabIndex. The create-match window takes priority over the tabs, and
	/// before login nothing but that window is drawn.
	/// </summary>
	public virtual void OnDraw() {
		GUI.skin = GameControllerScript.rcskin;
		if (GameControllerScript.theInstance.defaultFont) GUI.skin.font = GameControllerScript.theInstance.defaultFont;
		
		Event theEvent = Event.current;
		
		// While a popup menu is open, mouse presses and releases are consumed here so they cannot
		// reach lobby controls beneath it.
		if (MenuController.isVisible() && theEvent.isMouse) {
			if (theEvent.type == EventType.MouseDown || theEvent.type == EventType.MouseUp) theEvent.Use();
		}
		
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, window_transition);
		
		// Region selection replaces the whole lobby for as long as it returns true.
		if (MSConnectionClientSide.theInstance.selectRegion()) {
			return;
		}
		
		// Controls stay drawn but inert while any game, payment or social dialog is open.
		GUI.enabled = !(GameControllerScript.isDialogVisible() || StoreManager.askPaymentWindowVisible || SocialController.isDialogVisible());
		
		updateGUISize();
		
		int sw = Screen.width;
		// Page height leaves out the header, the footer and one pixel, and the page starts one
		// pixel below the header.
		int sh = Screen.height - (viewController.getFooterHeight() + viewController.getHeaderHeight() + 1);
		Rect r = new Rect((Screen.width*0.5f)-(sw*0.5f), viewController.getHeaderHeight() + 1, sw, sh);
		
		if (showCreateGameScreen && tabIndex == 0) {
			GameControllerScript.cursorVisible = true;
			
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, window_transition*0.8f);
			GUI.DrawTexture(r, GameControllerScript.theInstance.background);
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, window_transition);
			GUI.Box(r, string.Empty);
			
			GUILayout.BeginArea(r, new GUIStyle("Window"));
			createGameWindow(Language.getText("Menu", "Create Match"));
		 	GUILayout.EndArea();
		} else if (isLoggedIn) {
			GameControllerScript.cursorVisible = true;
			
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
			// The background is drawn at full opacity; only the content drawn after it fades with
			// window_transition.
			GUI.DrawTexture(r, redCrucibleBackground, ScaleMode.ScaleAndCrop);
			
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, window_transition);
			
			GUILayout.BeginArea(r);
			if (tabIndex == 1) {
				SocialController.socialTabIndex = 1;
				SocialController.friendsWindow(r);
			} else if (tabIndex == 2) {
				profileWindow(r);
			} else if (tabIndex == 3) {
				leaderboardWindow(r);
			} else if (tabIndex == 4) {
				SocialController.mailWindow(r);
			} else if (tabIndex == 5) {
				SocialController.socialTabIndex = 2;
				SocialController.clanWindow(r);
			}
		 	GUILayout.EndArea();
		 	
		 	// The name editor and social list are reset only when the page changes, not on every
		 	// pass.
		 	if (lastTabIndex != tabIndex) {
		 		lastTabIndex = tabIndex;
		 		
		 		newProfilePlayerName = profilePlayerName;
		 		editName = false;
		 		
		 		SocialController.showSocialList = false;
		 	}
	
			GUI.color = new Color(1, 1, 1, window_transition);
			GUI.DrawTexture(new Rect(0, Screen.height - viewController.getFooterHeight(), Screen.width, viewController.getFooterHeight()), footerBackground);
		}
	}
	
	/// <summary>
	/// Draws a row of tab buttons inside rect and returns the clicked index, or the current one if
	/// none was clicked. During Repaint the current tab is drawn again over itself in the active,
	/// on state, which is what marks it as selected.
	/// </summary>
	public static int customTabs(Rect rect, int index, string[] tabs) {
		int i;
		int nidx = index;
		
		GUILayout.BeginArea(rect);
		GUILayout.BeginHorizontal();
		 
		for (i=0; i<tabs.Length; i++) {
			if (GUILayout.Button(tabs[i], GUILayout.MinWidth(88), GUILayout.Height(rect.height))) nidx = i;
			if (index == i && Event.current.type == EventType.Repaint) {
				GUIStyle style = GUI.skin.button;
				style.Draw(GUILayoutUtility.GetLastRect(), tabs[i], false, true, true, false);
			}
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		return nidx;
	}
	
	/// <summary>
	/// Layout version with no area or fixed height. The current tab is redrawn in the on state
	/// only, not as active.
	/// </summary>
	public static int customTabs(int index, string[] tabs) {
		int i;
		int nidx = index;
		
		GUILayout.BeginHorizontal();

		for (i=0; i<tabs.Length; i++) {
			if (GUILayout.Button(tabs[i], GUILayout.MinWidth(88))) nidx = i;
			if (index == i && Event.current.type == EventType.Repaint) {
				GUIStyle style = GUI.skin.button;
				style.Draw(GUILayoutUtility.GetLastRect(), tabs[i], false, false, true, false);
			}
		}
		
		GUILayout.EndHorizontal();
		
		return nidx;
	}
	
	/// <summary>
	/// Card form fields persist between openings. closeCreditCardWindow clears only the number and
	/// the security code, so expiry and email carry over.
	/// </summary>
	[NonSerialized]
	static string creditCardNumber = string.Empty;
	[NonSerialized]
	static string creditCardExpiration = string.Empty;
	[NonSerialized]
	static string creditCardSecurity = string.Empty;
	[NonSerialized]
	static string creditCardEmail = string.Empty;
	
	/// <summary>
	/// Opens the card form in input state 0 for one coin pack, and refills the email from the
	/// signed-in account each time.
	/// </summary>
	public static void openCreditCardWindow(int coins, float price, string priceLabel) {
		creditCardEmail=ClientScript.email;
		
		theInstance.creditCardWindowStatus=0;
		
		theInstance.creditCardWindowCoins=coins;
		theInstance.creditCardWindowPrice=price;
		theInstance.creditCardWindowPriceLabel=priceLabel;
		
		isCreditCardWindowOpen=true;
	}

	public static void closeCreditCardWindow() {
		creditCardNumber=string.Empty;
		creditCardSecurity=string.Empty;
		
		isCreditCardWindowOpen=false;
	}	
	
	/// <summary>
	/// 0 while accepting input and 1 while waiting after Pay. setCreditCardStatus writes the
	/// server's code, closing the form on 2 and returning to 0 on 3 through 7.
	/// </summary>
	public int creditCardWindowStatus;
	
	public int creditCardWindowCoins;
	public float creditCardWindowPrice;
	public string creditCardWindowPriceLabel;
	
	public Texture creditCardIcon;
	public Texture calendarIcon;
	public Texture securityIcon;
	public Texture emailIcon;
	public Texture coinIcon;
	
	/// <summary>
	/// Modal card form drawn over a full-screen shaded box while isCreditCardWindowOpen is set. Pay
	/// requires all four fields, sends them with the pack data to the BuyWithCreditCard handler
	/// through SendMessage, and shows 'Processing' until setCreditCardStatus answers.
	/// </summary>
	public static void drawCreditCardWindow() {
		float xPosition, yPosition;
		Rect theWindowRect;
		Event theEvent;
		
		if(isCreditCardWindowOpen==false) return;
		
		GameControllerScript.cursorVisible = true;
		
		GUI.skin = GameControllerScript.rcskin;
		if (GameControllerScript.theInstance.defaultFont) GUI.skin.font = GameControllerScript.theInstance.defaultFont;
		
		theEvent = Event.current;
		
		if (MenuController.isVisible() && theEvent.isMouse) {
			if (theEvent.type == EventType.MouseDown || theEvent.type == EventType.MouseUp) theEvent.Use();
		}

		updateGUISize();
		
		GUI.backgroundColor=new Color(0.4f,0.4f,0.4f,0.5f);
		GUI.Box(new Rect(0,0,Screen.width,Screen.height),string.Empty,GUIControl.TheSkin.customStyles[14]);
		
		GUI.color=Color.white;
		GUI.backgroundColor=Color.white;
		
		xPosition = Screen.width/2 - 150;
		yPosition = Screen.height*0.3f-60;
		
		theWindowRect=new Rect(xPosition,yPosition,350,200);
		
		GUI.color=new Color(0.1f,0.1f,0.1f,1);
		GUILayout.BeginArea(theWindowRect,GUI.skin.customStyles[14]);
		
		GUI.color=Color.white;
		
		Rect boxRect;
		
		GUI.backgroundColor=new Color(0.7f,0.7f,0.7f,1);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor=Color.white;
		GUILayout.FlexibleSpace();
		// The title font is raised by 2 and restored right after the label, because the skin is
		// shared with every other window.
		GUI.skin.label.fontSize += 2;
		GUILayout.Label(Language.getText("Store", "Buy ^0 Coins").Replace("^0", theInstance.creditCardWindowCoins + string.Empty));
		boxRect=GUILayoutUtility.GetLastRect();
		GUI.skin.label.fontSize -= 2;
		// The coin icon is placed 34 pixels left of the title label's rect.
		GUI.DrawTexture(new Rect(boxRect.x-34,boxRect.y,28,28),theInstance.coinIcon);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(theInstance.creditCardIcon,GUILayout.Height(24));
		GUILayout.Space(-8);

		GUI.SetNextControlName("creditCardNumber");
		// Input limits are 16 characters for the number, 5 for MM/YY, 3 for the CVV and 100 for
		// the email.
		creditCardNumber = GUILayout.TextField(creditCardNumber,16,GUILayout.Width(250));
		boxRect=GUILayoutUtility.GetLastRect();

		// When no control has focus, the card number field takes it, so typing starts there when
		// the form opens.
		if(GUI.GetNameOfFocusedControl()==string.Empty) GUI.FocusControl("creditCardNumber");

		// An empty field shows its placeholder text at half alpha over the field.
		if(creditCardNumber==string.Empty){
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,0.5f);
			GUI.Label(boxRect,"   "+Language.getText("Store", "Credit Card Number"));
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
			
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(theInstance.calendarIcon,GUILayout.Height(24));
		GUILayout.Space(-10);
		
		GUI.SetNextControlName("creditCardExpiration");
		creditCardExpiration = GUILayout.TextField(creditCardExpiration,5,GUILayout.Width(92));
		boxRect=GUILayoutUtility.GetLastRect();
		
		if(creditCardExpiration==string.Empty){
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,0.5f);
			GUI.Label(boxRect,"   "+Language.getText("Store", "MM/YY"));
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
		}
		
		GUILayout.Space(30);
		
		GUILayout.Label(theInstance.securityIcon,GUILayout.Height(24));
		GUILayout.Space(-8);
		
		GUI.SetNextControlName("creditCardSecurity");
		creditCardSecurity = GUILayout.TextField(creditCardSecurity,3,GUILayout.Width(92));
		boxRect=GUILayoutUtility.GetLastRect();
		
		if(creditCardSecurity==string.Empty){
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,0.5f);
			GUI.Label(boxRect,"  "+Language.getText("Store", "CVV"));
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(theInstance.emailIcon,GUILayout.Height(24));
		GUILayout.Space(-8);
		GUI.SetNextControlName("creditCardEmail");
		creditCardEmail = GUILayout.TextField(creditCardEmail,100,GUILayout.Width(250));
		boxRect=GUILayoutUtility.GetLastRect();
		
		if(creditCardEmail==string.Empty){
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,0.5f);
			GUI.Label(boxRect,"   "+Language.getText("Store", "Email"));
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		
		if(theInstance.creditCardWindowStatus==0){
			// Cancel, or the player's cancel input, closes the form and reopens the coin store.
			if (GUILayout.Button(Language.getText("Cancel"), "BorderedButton", GUILayout.MinWidth(100)) || SocialController.userCancelled()){
				closeCreditCardWindow();
				NavMenuViewController.openBuyCoinsWindow();
			}
			
			GUILayout.Space(10);
			
			if(GUILayout.Button(Language.getText("Store", "Pay")+" "+theInstance.creditCardWindowPriceLabel, "BorderedButton", GUILayout.MinWidth(100)) || SocialController.clickDefault()) {
				// Checks presence only; format errors come back from the server as status codes 4
				// through 7.
				if(creditCardNumber==string.Empty||creditCardExpiration==string.Empty||creditCardSecurity==string.Empty||creditCardEmail==string.Empty){
					GameControllerScript.displayMessageDialog(Language.getText("Store", "One or more fields are missing!"));
				} else {
					Hashtable theParameters=new Hashtable();
					theParameters["coins"]=theInstance.creditCardWindowCoins;
					theParameters["price"]=theInstance.creditCardWindowPrice;
					theParameters["creditCardNumber"]=creditCardNumber;
					theParameters["creditCardExpiration"]=creditCardExpiration;
					theParameters["creditCardSecurity"]=creditCardSecurity;
					theParameters["creditCardEmail"]=creditCardEmail;
					theParameters["fingerprint"]="203.0.113.10";
					theParameters["uid"]=ClientScript.userID;

					theInstance.SendMessage("BuyWithCreditCard", theParameters);
					theInstance.creditCardWindowStatus=1;
				}
			}
		}else if(theInstance.creditCardWindowStatus==1){
			GUILayout.Label(Language.getText("Store", "Processing")+"...");
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		
		GUILayout.EndArea();
		
		// Every mouse press in input state is consumed after the form is drawn, and a press
		// outside the window closes it as Cancel does.
		if(theInstance.creditCardWindowStatus==0&&theEvent.isMouse&&theEvent.type==EventType.MouseDown){
			theEvent.Use();
			if(!theWindowRect.Contains(theEvent.mousePosition)){
				closeCreditCardWindow();
				NavMenuViewController.openBuyCoinsWindow();
			}	
		}
	}
	
	/// <summary>
	/// Takes the purchase result as a Hashtable with a 'status' code. 2 reports success and closes
	/// the form; 3 shows the server's message, and 4 through 7 point to the expiry, CVV, card
	/// number or email, each returning to input state. Any other code is stored as it is.
	/// </summary>
	public virtual void setCreditCardStatus(Hashtable response) {
		creditCardWindowStatus=Convert.ToInt32(response["status"]);
		
		if(creditCardWindowStatus==2){
			GameControllerScript.displayMessageDialog(Language.getText("Store", "Purchase successful! Your coins will be delivered shortly."));
			closeCreditCardWindow();
		}else if(creditCardWindowStatus==3){
			GameControllerScript.displayMessageDialog(Language.getText("Store", "Purchase failed! Please make sure all fields are correct:")+"\n"+response["message"]);
			creditCardWindowStatus=0;
		}else if(creditCardWindowStatus==4){
			GameControllerScript.displayMessageDialog(Language.getText("Store", "The expiration date is invalid.\nPlease use the following format: MM/YY"));
			creditCardWindowStatus=0;
		}else if(creditCardWindowStatus==5){
			GameControllerScript.displayMessageDialog(Language.getText("Store", "Please check CVV2 (CVC) code."));
			creditCardWindowStatus=0;
		}else if(creditCardWindowStatus==6){
			GameControllerScript.displayMessageDialog(Language.getText("Store", "Please check your credit card number."));
			creditCardWindowStatus=0;
		}else if(creditCardWindowStatus==7){
			GameControllerScript.displayMessageDialog(Language.getText("Store", "Please check your email address."));
			creditCardWindowStatus=0;
		}
	}
	
	/// <summary>
	/// Returns the selection color with its alpha replaced by the current fade level;
	/// getSelectionTextColor does the same for the text color.
	/// </summary>
	public static Color getSelectionColor() {
		Color colr = selectionColor;
		colr.a = window_transition;
		
		return colr;
	}
	
	public static Color getSelectionTextColor() {
		Color colr = selectionTextColor;
		colr.a = window_transition;
		
		return colr;
	}
	
	public static void updateGUISize() {
		updateGUISize(Screen.width);
	}
	
	/// <summary>
	/// Scales the shared skin to the screen width on a 1340-pixel base, with floors of 0.6 for
	/// scaleRatio and 13 for font size. Examples: 1340 px gives 1.0 and 16, 2680 px gives 2.0 and
	/// 32, and 670 px gives 0.6 and 13.
	/// </summary>
	public static void updateGUISize(int screenWidth) {
		scaleRatio = Mathf.Max(0.6f, screenWidth / 1340.0f);
		int fontSize = (int)Mathf.Max(13, ((screenWidth / 1340.0f) * 16));

		GUI.skin.label.fontSize = fontSize;
		GUI.skin.button.fontSize = fontSize;
		GUI.skin.GetStyle("BorderedButton").fontSize = fontSize;
		GUI.skin.textArea.fontSize = fontSize;
		GUI.skin.textField.fontSize = fontSize;

		// Box padding is zeroed on every call, because the layouts here rely on it.
		GUI.skin.box.padding = new RectOffset(0, 0, 0, 0);
	}
		
	/// <summary>
	/// True for the modes that run outside a hosting page or store; getCoins uses it to choose
	/// between opening a web page and calling into the page.
	/// </summary>
	public static bool isStandAlone() {
		return loginMode==LoginMode.Wooglie||loginMode==LoginMode.Login||loginMode==LoginMode.Mac||loginMode==LoginMode.Windows||loginMode==LoginMode.Website||loginMode==LoginMode.BoaCompra;
	}
	
	bool showGiftWindow;
	
	/// <summary>
	/// User id that receives coins from giftWindow; -1 means none has been chosen.
	/// </summary>
	int giftReceipient=-1;
	string giftCreditAmount=string.Empty;	
	
	/// <summary>
	/// Small coin-gift dialog. Send acts only on a whole number above zero, and the amount field
	/// takes focus on every pass.
	/// </summary>
	public virtual void giftWindow() {
		GameControllerScript.cursorVisible = true;
		
		Rect giftRect = new Rect(Screen.width/2 - 100, Screen.height/2 - 75, 200, 150);
		GUI.DrawTexture(giftRect, GameControllerScript.theInstance.background);
		
		GUILayout.BeginArea(giftRect, new GUIStyle("Window"));
		GUILayout.Space(-21);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Send Coins");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Coins: ");
		GUI.SetNextControlName("giftAmountField");
		giftCreditAmount = GUILayout.TextField(giftCreditAmount, GUILayout.Width(50));
		if (GUI.GetNameOfFocusedControl() != "giftAmountField") GUI.FocusControl("giftAmountField");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Cancel", GUILayout.Height(25), GUILayout.Width(60))) showGiftWindow = false;
		int giftAmount;
		if (GUILayout.Button("Send", GUILayout.Height(25), GUILayout.Width(60)) && int.TryParse(giftCreditAmount, out giftAmount) && giftAmount > 0) {
			MSConnectionClientSide.sendCreditsToPlayer(giftReceipient, giftAmount);
			showGiftWindow = false;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Routes a coin purchase to the payment path for the login mode. It refuses when Mac mode has
	/// no server connection, when the player is a guest, or when the value pack is requested but no
	/// longer available. Otherwise it records any gift recipient and then messages the Steam
	/// manager, opens a web payment page, opens the card form, or calls script in the hosting page.
	/// </summary>
	public static void getCoins(int amount, float price, int country, string giftUserID) {
		if (loginMode == LoginMode.Mac && !MSConnectionClientSide.isConnected()) {
			GameControllerScript.displayMessageDialog(Language.getText("Messages", "Unable to connect to the server. Please try again later."));
		} else if (isGuest) {
			if (loginMode == LoginMode.Kongregate) Application.ExternalEval("kongregate.services.showRegistrationBox();");
			else GameControllerScript.displayMessageDialog(Language.getText("Messages", "Please sign in or create an account to make purchases!"));
		} else if (amount == RewardController.valuePackCoins && !RewardController.isValuePackAvailable()) {
			GameControllerScript.displayMessageDialog(Language.getText("Messages", "You've already purchased that Best Value Pack!"));
		} else {
			// Apart from Steam and country code 11, fullscreen is left before any external page
			// opens.
			if (loginMode != LoginMode.Steam && country != 11 && Screen.fullScreen) Screen.fullScreen = false;
			
			int userID = ClientScript.userID;

			// A null or empty gift id means the coins are for the buyer and is sent as -1; a
			// non-numeric id throws in int.Parse.
			if (!string.IsNullOrEmpty(giftUserID) && giftUserID != string.Empty)
				MSConnectionClientSide.setCoinGift(int.Parse(giftUserID));
			else MSConnectionClientSide.setCoinGift(-1);
			
			if (loginMode == LoginMode.Steam) {
				theInstance.steamManager.SendMessage("initPurchase", new string[]{amount + string.Empty, Language.currentLanguage.isoCode});
			} else if (isStandAlone() && loginMode != LoginMode.Website && (loginMode != LoginMode.Wooglie || FeatureManager.appID != 1) && loginMode != LoginMode.BoaCompra && loginMode != LoginMode.EVA) {
				if (loginMode != LoginMode.Mac) {
					if (country != 11 && Screen.fullScreen) Screen.fullScreen = false;
					// Region index 2 takes priority over the country code. After it, country 9
					// uses the paymentWallURL page (with a bestValue flag for the value pack), 11
					// the card form, and any other country a page keyed by its price list currency
					// and country codes.
					if (MSConnectionClientSide.theInstance.regionIdx == 2) Application.OpenURL("http://www.store.example/buy.php?userid="+userID+"&coins="+amount);
					else if (country == 9) {
						if (amount == RewardController.valuePackCoins) Application.OpenURL(FeatureManager.paymentWallURL+"?userid="+userID+"&bestValue=true&email="+WWW.EscapeURL(ClientScript.email)+"&name="+WWW.EscapeURL(ClientScript.playerName));
						else Application.OpenURL(FeatureManager.paymentWallURL+"?userid="+userID+"&productID=coins"+amount+"&email="+WWW.EscapeURL(ClientScript.email)+"&name="+WWW.EscapeURL(ClientScript.playerName));
					} else if (country == 11) {
						openCreditCardWindow(amount,price,"$"+price);
					} else Application.OpenURL(FeatureManager.boaPaymentURL+"?userid="+userID+"&coins="+amount+"&currency="+StoreManager.theInstance.priceList[country].currencyCode+"&country="+StoreManager.theInstance.priceList[country].countryCode);
				}
			} else {
				// Hosted modes hand the purchase to page script or platform calls; the Kongregate
				// call reports back to the NetworkController object's purchaseResults.
				if (loginMode == LoginMode.Kongregate) Application.ExternalEval("var onPurchaseResult = function(result) {"+
																					"\tGetUnity().SendMessage('NetworkController', 'purchaseResults', result.success);"+
																					"};"+
																					"kongregate.mtx.purchaseItems(['coins"+amount+"'], onPurchaseResult);");
				else if (loginMode == LoginMode.VK) Application.ExternalEval("purchase("+amount+");");
				else if (loginMode == LoginMode.EVA) EvaIntegration.openPayment(amount, (int)price);
				else if (loginMode == LoginMode.FB_Gameroom) theInstance.SendMessage("purchaseFacebook", amount);
				else if (loginMode == LoginMode.BoaCompra) Application.ExternalEval("purchase("+amount+",'"+StoreManager.theInstance.priceList[country].currencyCode+"','"+StoreManager.theInstance.priceList[country].countryCode+"');");
				else if (country == 9) Application.ExternalEval("purchase("+amount+");");
				else Application.ExternalEval("purchaseBoaCompra("+amount+",'"+StoreManager.theInstance.priceList[country].currencyCode+"','"+StoreManager.theInstance.priceList[country].countryCode+"');");
			}
		}
	}
	
	public virtual void gameWindow(string title) {
	}
	
	public virtual void createGameWindow(string title) {
	}
	
	/// <summary>
	/// Disconnects any current session, polls every half second until the network reports
	/// disconnected, and then waits 1.5 seconds more. Returns at once when already disconnected.
	/// </summary>
	public virtual IEnumerator closeGame() {
		if (NetworkFunctions.network.peerType != NetworkPeerType.Disconnected) {
			NetworkFunctions.network.Disconnect();

			while (NetworkFunctions.network.peerType != NetworkPeerType.Disconnected) yield return new WaitForSeconds(0.5f);
			yield return new WaitForSeconds(1.5f);
		}
	}
	
	/// <summary>
	/// Creates a session for gameModeID on arena create_map: it closes any current game, requests
	/// the new session with the mode's team, respawn, radar and infantry settings plus the parsed
	/// limits, and then waits for the connection.
	/// </summary>
	public virtual IEnumerator createNewGame() {
		GameMode gameMode = GameModeManager.getItem(gameModeID);
		
		if (gameMode == null) {
			LogMgr.LogError("Game mode does not exist!");
			yield break;
		}
		
		yield return StartCoroutine(closeGame());
		
		int theTeamCount = gameMode.teams;
		int respawns = gameMode.respawns;
		string gameName = create_name;
		int mapID = ProgressionController.arenaProgression[create_map].id;
		
		// Clan match kind 3 sends the selected clan, kind 2 sends '_P', and other kinds an empty
		// string. int.Parse throws on non-numeric limits, which ends the coroutine before any
		// session is requested.
		if (clanMenuIndex == 3) MSConnectionClientSide.newGameSession(gameName, mapID, gameModeID, theTeamCount, int.Parse(create_playerLimit), respawns, int.Parse(create_timeLimit), int.Parse(create_ScoreLimit), gameMode.radar, gameMode.infantryOnly, clanMenuIndex, selectedClan);
		else if (clanMenuIndex == 2) MSConnectionClientSide.newGameSession(gameName, mapID, gameModeID, theTeamCount, int.Parse(create_playerLimit), respawns, int.Parse(create_timeLimit), int.Parse(create_ScoreLimit), gameMode.radar, gameMode.infantryOnly, clanMenuIndex, "_P");
		else MSConnectionClientSide.newGameSession(gameName, mapID, gameModeID, theTeamCount, int.Parse(create_playerLimit), respawns, int.Parse(create_timeLimit), int.Parse(create_ScoreLimit), gameMode.radar, gameMode.infantryOnly, clanMenuIndex, string.Empty);
		
		// Map 14 keeps the lobby open; other maps hide it before the connection wait.
		if (mapID != 14) setVisible(false);
		showCreateGameScreen = false;
		
		ClientScript.waitForConnection(mapID, gameModeID);
	}
	
	/// <summary>
	/// An empty name is a cancelled pick: the list closes and no match is created. A real pick
	/// starts the waiting match creation, if there is one, and stores the clan.
	/// </summary>
	public virtual void selectClanCallback(string name) {
		showClanList = false;
		
		if (name != string.Empty) {
			if (createGameOnClose) StartCoroutine(createNewGame());
			selectedClan = name;
		}
		
		createGameOnClose = false;
	}
	
	/// <summary>
	/// Draws the profile page from the static profile fields. It shows a name header with edit and
	/// moderation controls, a column with photo, ID, clan, level, online state and awards, a stats
	/// panel, and a sidebar of social actions. The player's own profile is requested while
	/// fetchedProfile is false.
	/// </summary>
	public virtual void profileWindow(Rect r) {
		if (!fetchedProfile) MSConnectionClientSide.requestProfile(ClientScript.userID);
		
		GUILayout.BeginVertical(GUILayout.Width(Screen.width), GUILayout.MaxHeight(r.height));
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical(GUILayout.Width(Screen.width - SocialController.getSideBarWidth()));
		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		
		GUI.color = new Color(0.1f, 0.1f, 0.1f, window_transition * 0.5f);
		GUILayout.BeginHorizontal("Box");
		GUI.color = new Color(1, 1, 1, window_transition);
		
		Color highlightColor;
		
		// Header fonts are raised by 5 here and lowered by 5 after the header. The two blocks must
		// stay paired, because the skin is shared.
		GUI.skin.label.wordWrap = false;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontSize += 5;
		GUI.skin.button.fontSize += 5;
		GUI.skin.textArea.fontSize += 5;
		GUI.skin.textField.fontSize += 5;
		
		if (editName && profileUserID == ClientScript.userID) GUILayout.Space(10);
		else GUILayout.Space(15);
		
		GUILayout.BeginVertical(GUILayout.Height(39 * scaleRatio));
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		
		if (editName && profileUserID == ClientScript.userID) {
			GameControllerScript.isTextInput = true;
			GUI.SetNextControlName("EditName");
			// The field takes up to 15 characters. Save needs a non-empty name other than '-'.
			newProfilePlayerName = GUILayout.TextField(newProfilePlayerName, 15, GUILayout.Width(250));
			if (GUI.GetNameOfFocusedControl() != "EditName") GUI.FocusControl("EditName");
			
			if (GUILayout.Button(Language.getText("Save"), "BorderedButton") && newProfilePlayerName != string.Empty) {
				if (newProfilePlayerName.Length > 20) GameControllerScript.displayMessageDialog(Language.getText("Messages", "Name cannot exceed 20 characters!"));
				else if (newProfilePlayerName != "-") {
					// A changed name goes through askPayment for the service fee, and
					// changeNameCallback applies it. Saving an unchanged name only closes the
					// editor.
					if (newProfilePlayerName != profilePlayerName) StoreManager.askPayment(Language.getText("Profile", "Change Display Name"), Language.getText("Profile", "Service fee") + ":", 500, 100, changeNameCallback);
					editName = false;
				}
			}
		} else {
			GUILayout.Label(profilePlayerName);
			if (role >= 3 && profileRealName != profilePlayerName && profileRealName != string.Empty && profilePlayerName != "-") GUILayout.Label(" (" + profileRealName + ")");
			
			GUILayout.Space(20);
			
			if (profilePlayerName != "-" && profileUserID == ClientScript.userID && GUILayout.Button(Language.getText("Edit"), "BorderedButton")) {
				newProfilePlayerName = profilePlayerName;
				editName = true;
			}
		}
		
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		
		GUI.skin.label.fontSize -= 5;
		GUI.skin.button.fontSize -= 5;
		GUI.skin.textArea.fontSize -= 5;
		GUI.skin.textField.fontSize -= 5;
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		// Ban status, the social profile link, Kick and ban tools appear when role is above 0 and
		// the profile belongs to someone else.
		if (profileUserID != ClientScript.userID && role > 0) {
			if (profileBanStatus == string.Empty) GUILayout.Label("Good Standing");
			else if (profileBanStatus == "Exiled") GUILayout.Label(profileBanStatus);
			else GUILayout.Label("Banned for " + profileBanStatus);
			
			GUILayout.Space(5);
			
			if (profileSocialID != string.Empty && loginMode == LoginMode.FaceBook && GUILayout.Button("Facebook")) {
				if (isWebPlayer) Application.ExternalEval("window.open('http://www.facebook.com/profile.php?id=" + WWW.EscapeURL(profileSocialID) + "','_blank')");
				else Application.OpenURL("http://www.facebook.com/profile.php?id=" + profileSocialID);
			}
			
			if (profileLastLogin == "Online" && GUILayout.Button("Kick", "BorderedButton", GUILayout.Height(25))) MSConnectionClientSide.kickPlayer(profileUserID);
			
			GUILayout.Space(25);
			
			// After a ban or an unban, the profile is requested again so the new status shows.
			if (banMenuIndex == 5) {
				if (GUILayout.Button("Unban", "BorderedButton", GUILayout.Height(25))) {
					MSConnectionClientSide.banPlayer(profileUserID, 5);
					MSConnectionClientSide.requestProfile(profileUserID);
				}
			} else if (GUILayout.Button("Ban", "BorderedButton", GUILayout.Height(25))) {
				MSConnectionClientSide.banPlayer(profileUserID, banMenuIndex);
				MSConnectionClientSide.requestProfile(profileUserID);
			}
			
			GUILayout.Space(3);
			
			// Role 2 and below get the two-entry ban menu, and role 3 and up get the full list.
			if (role == 2) banMenuIndex = MenuController.popupMenu(banMenuWithClan2, banMenuIndex, 591, 25);
			else if (role >= 3) banMenuIndex = MenuController.popupMenu(banMenuWithClan3, banMenuIndex, 591, 25);
			else banMenuIndex = MenuController.popupMenu(banMenuWithClan2, banMenuIndex, 591, 25);
			
			GUILayout.Space(20);
		}
		
		// Manual refresh, limited by checkAntiFlood.
		if (GUILayout.Button(string.Empty, refreshButton, GUILayout.Width(30 * scaleRatio), GUILayout.Height(30 * scaleRatio)) && MSConnectionClientSide.checkAntiFlood()) MSConnectionClientSide.requestProfile(profileUserID);
		
		GUILayout.Space(20);
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(20);
		GUILayout.BeginVertical();
		
		if (profilePhoto) {
			// The photo is 100 pixels square on a 1280-wide screen and scales with the width.
			GUILayout.Label(profilePhoto, GUILayout.Width(100 * (Screen.width / 1280f)), GUILayout.Height(100 * (Screen.width / 1280f)));
			GUILayout.Space(10);
		}
		
		if (profileUserID != -1) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(Language.getText("Profile", "Gamer ID") + ": ");
			highlightColor = Color.yellow;
			highlightColor.a = window_transition;
			GUI.color = highlightColor;
			// Formats the id as three digits, a dash and four digits: 42 gives '000-0042' and
			// 1234567 gives '123-4567', with FeatureManager.gamerIDPrefix in front.
			GUILayout.Label(FeatureManager.gamerIDPrefix + profileUserID.ToString("#000-0000"));
			GUI.color = new Color(1, 1, 1, window_transition);
			GUILayout.EndHorizontal();
		} else GUILayout.Label(Language.getText("Profile", "Gamer ID") + ": -");
		
		if (profileClan != string.Empty) {
			GUILayout.BeginHorizontal();
			GUI.color = new Color(1, 1, 1, window_transition);
			GUILayout.Label(Language.getText("Friends", "Clan") + ": ");
			highlightColor = Color.yellow;
			highlightColor.a = window_transition;
			GUI.color = highlightColor;
			GUILayout.Label(profileClan);
			GUI.color = new Color(1, 1, 1, window_transition);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		if (profileUserID != -1) {
			int level = ProgressionController.getLevel(profileXP);
			
			// Level 0 or below reads 'Fresh Blood'. The player's own profile also shows XP against
			// the threshold of the next level.
			if (level <= 0) GUILayout.Label(Language.getText("Profile", "Level") + ": " + Language.getText("Profile", "Fresh Blood"));
			else {
				GUILayout.BeginHorizontal();
				GUILayout.Label(Language.getText("Profile", "Level") + " " + level);
				if (profileUserID == ClientScript.userID) GUILayout.Label(" (XP: " + profileXP.ToString("#,0") + " / " + ProgressionController.getLevelXP(ProgressionController.getLevel(profileXP) + 1).ToString("#,0") + ")");
				else GUILayout.Label(" (XP: " + profileXP.ToString("#,0") + ")");
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
		} else GUILayout.Label("-");
		
		GUILayout.BeginHorizontal();
		if (profileLastLogin == "Online") {
			highlightColor = Color.green;
			highlightColor.a = window_transition;
			GUI.color = highlightColor;
			GUILayout.Label(Language.getText("Profile", "Online"));
			GUI.color = new Color(1, 1, 1, window_transition);
		} else GUILayout.Label(Language.getText("Profile", "Last Online") + ": " + profileLastLogin);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(20);
		
		if (profileAchievements != null) {
			GUI.color = new Color(0.3f, 0.3f, 0.3f, window_transition * 0.5f);
			GUILayout.BeginHorizontal("Box");
			GUILayout.Space(1);
			GUILayout.BeginVertical();
			
			GUI.color = new Color(1f, 1f, 1f, window_transition * 0.2f);
			GUILayout.BeginHorizontal("Box");
			GUI.color = new Color(1, 1, 1, window_transition);
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			GUILayout.Space(3);
			GUILayout.Label(Language.getText("Profile", "Awards") + ":");
			GUILayout.Space(3);
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(5);
			
			// Award labels are 3 smaller inside the scroll view, and the size is restored after it
			// closes.
			GUI.skin.label.fontSize -= 3;
			awardsScrollPosition = GUILayout.BeginScrollView(awardsScrollPosition);
			
			Texture awardTexture = null;
			int column = 0;
			Rect texCoords;
			Rect textureRect;
			Rect iconRect;
			
			// Completed Medal achievements with a thumbnail index in range are laid out four per
			// row. An entry whose texture is missing still takes a column slot.
			foreach (PlayerAchievement award in profileAchievements) {
				if (award != null && award.achievement.type == AchievementType.Medal && award.IsCompleted && award.achievement.thumbnailID > -1) {
					if (award.achievement.thumbnailID >= AchievementViewController.instance.iconList.Length) continue;
					
					if (column == 0) {
						GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
					}
					
					awardTexture = AchievementViewController.instance.iconList[award.achievement.thumbnailID].texture;
					
					if (awardTexture) {
						textureRect = AchievementViewController.instance.iconList[award.achievement.thumbnailID].textureRect;
						
						GUILayout.BeginVertical();
						GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						GUILayout.Label(string.Empty, GUILayout.Width(60 * scaleRatio), GUILayout.Height(60 * scaleRatio));
						iconRect = GUILayoutUtility.GetLastRect();
						
						// Packed icons are atlas regions, and texCoords is the region divided by
						// the atlas size. Example: a 64x64 region at (128, 0) in a 512x256 atlas
						// gives (0.25, 0, 0.125, 0.25).
						if (AchievementViewController.instance.iconList[award.achievement.thumbnailID].packed) {
							texCoords = new Rect(1f * textureRect.x / awardTexture.width, 1f * textureRect.y / awardTexture.height, 1f * textureRect.width / awardTexture.width, 1f * textureRect.height / awardTexture.height);
							
							if (awardTexture.width > awardTexture.height) {
								iconRect.yMin += (iconRect.height - awardTexture.height / 2);
								iconRect.yMax -= (iconRect.height - awardTexture.height);
							} else if (awardTexture.height > awardTexture.width) {
								iconRect.xMin += (iconRect.width - awardTexture.width / 2);
								iconRect.xMax -= (iconRect.width - awardTexture.width);
							}
							
							GUI.DrawTextureWithTexCoords(iconRect, awardTexture, texCoords, true);
						} else GUI.DrawTexture(iconRect, awardTexture, ScaleMode.ScaleToFit);
						
						GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal();
						
						GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						GUILayout.Label(award.achievement.achievementName);
						GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal();
						GUILayout.EndVertical();
						
						GUILayout.FlexibleSpace();
					}
					
					column++;
					if (column > 3) {
						column = 0;
						GUILayout.EndHorizontal();
						GUILayout.Space(10 * scaleRatio);
					}
				}
			}
			
			// Closes a last row that is only part filled.
			if (column != 0) GUILayout.EndHorizontal();
			
			GUILayout.EndScrollView();
			GUILayout.Space(1);
			GUILayout.EndHorizontal();
			GUILayout.Space(3);
			GUILayout.EndVertical();
			GUI.skin.label.fontSize += 3;
		}
		
		GUILayout.EndVertical();
		
		GUILayout.BeginVertical();
		GUILayout.Space(3);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, window_transition * 0.7f);
		GUILayout.BeginVertical("Box", GUILayout.Width(310 * scaleRatio));
		GUI.color = new Color(0.1f, 0.1f, 0.1f, window_transition * 0.7f);
		GUILayout.BeginHorizontal("Box");
		GUI.color = new Color(1, 1, 1, window_transition);
		
		// statsClass equals the menu index up to 12 and skips one PlayerStatsClass value above
		// that.
		int statsClass = 12;
		if (statsClassMenuIndex > statsClass) statsClass = statsClassMenuIndex + 1;
		else statsClass = statsClassMenuIndex;
		
		GUILayout.BeginHorizontal(GUILayout.Width(170 * scaleRatio));
		PlayerStats stats = null;
		// The tab chooses lifetime or recent stats for the selected class.
		statsTabIndex = customTabs(statsTabIndex, statsTab);
		if (statsTabIndex == 0) stats = profileStats_lifetime.getStats((PlayerStatsClass)statsClass);
		else stats = profileStats_monthly.getStats((PlayerStatsClass)statsClass);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUI.color = new Color(0.1f, 0.1f, 0.1f, window_transition * 0.8f);
		GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
		GUI.color = new Color(1, 1, 1, window_transition);
		statsClassMenuIndex = MenuController.popupMenu(statsClassMenu, statsClassMenuIndex, 308, 25);
		GUILayout.EndHorizontal();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(2);
		
		statsScrollPosition = GUILayout.BeginScrollView(statsScrollPosition);
		
		string statName = null;
		string statValue = null;
		float value1 = 0;
		float value2 = 0;
		int hoveredStat = -1;
		Rect rowRect;
		
		// 25 fixed rows. Rows 1, 2 and 6 to 11 exist only for the All class; for other classes
		// statValue stays empty and those rows are skipped.
		for (int s = 0; s < 25; s++) {
			statValue = string.Empty;
			
			if (s == 0) {
				statName = Language.getText("Profile", "Battle Time");
				value1 = stats.getStat(PlayerStatType.BattleTime);
				// Battle time in seconds, shown in its largest whole unit: 90000 gives '1d', 7200
				// gives '2h', 300 gives '5m', and 60 or less gives '-'.
				if (value1 > 86400) statValue = Mathf.Floor(value1 / 86400f).ToString("#,0") + "d";
				else if (value1 > 3600) statValue = Mathf.Floor(value1 / 3600f) + "h";
				else if (value1 > 60) statValue = Mathf.Floor(value1 / 60f) + "m";
				else statValue = "-";
			} else if (s == 1 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Matches Played");
				statValue = stats.getStat(PlayerStatType.Matches).ToString("#,0");
			} else if (s == 2 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Win/Loss Ratio");
				value1 = stats.getStat(PlayerStatType.Wins) + stats.getStat(PlayerStatType.TeamWins);
				value2 = stats.getStat(PlayerStatType.Losses) + stats.getStat(PlayerStatType.TeamLosses);
				// Fewer than one loss counts as one, so 7 wins and 0 losses read 7. 7 and 3 give
				// round(23.3) * 0.1 = 2.3.
				if (value2 < 1) value2 = 1;
				statValue = string.Empty + (Mathf.Round(value1 / value2 * 10f) * 0.1f);
			} else if (s == 3) {
				statName = Language.getText("Profile", "Kill/Death Ratio");
				value1 = stats.getStat(PlayerStatType.Kills);
				value2 = stats.getStat(PlayerStatType.Deaths);
				if (value2 < 1) value2 = 1;
				statValue = string.Empty + (Mathf.Round(value1 / value2 * 10f) * 0.1f);
			} else if (s == 4) {
				statName = Language.getText("Profile", "Accuracy");
				value2 = stats.getStat(PlayerStatType.BulletsFired);
				// Hits over shots to one decimal: 150 hits from 600 shots give round(250) * 0.1 =
				// 25%. With no shots it shows '-'.
				if (value2 < 1) statValue = "-";
				else statValue = string.Empty + (Mathf.Round(stats.getStat(PlayerStatType.BulletsHit) / value2 * 1000f) * 0.1f) + "%";
			} else if (s == 5) {
				statName = Language.getText("Profile", "Damage/Minute");
				value1 = stats.getStat(PlayerStatType.DamageDone);
				// Damage per minute of battle time; under one minute shows '-'. 12000 damage over
				// 600 seconds gives 1200.
				value2 = stats.getStat(PlayerStatType.BattleTime) / 60f;
				if (value2 < 1f) statValue = "-";
				else statValue = Mathf.Round(value1 / value2).ToString("#,0");
			} else if (s == 6 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Team Wins");
				statValue = stats.getStat(PlayerStatType.TeamWins).ToString("#,0");
			} else if (s == 7 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Team Losses");
				statValue = stats.getStat(PlayerStatType.TeamLosses).ToString("#,0");
			} else if (s == 8 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Solo Wins");
				statValue = stats.getStat(PlayerStatType.Wins).ToString("#,0");
			} else if (s == 9 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Solo Losses");
				statValue = stats.getStat(PlayerStatType.Losses).ToString("#,0");
			} else if (s == 10 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "XP");
				statValue = stats.getStat(PlayerStatType.XP).ToString("#,0");
			} else if (s == 11 && statsClass == (int)PlayerStatsClass.All) {
				statName = Language.getText("Profile", "Honors");
				statValue = stats.getStat(PlayerStatType.Honors).ToString("#,0");
			} else if (s == 12) {
				statName = Language.getText("Profile", "Captures");
				statValue = stats.getStat(PlayerStatType.Captures).ToString("#,0");
			} else if (s == 13) {
				statName = Language.getText("Profile", "Vehicle Points");
				statValue = stats.getStat(PlayerStatType.VehiclePointsEarned).ToString("#,0");
			} else if (s == 14) {
				statName = Language.getText("Profile", "Kills");
				statValue = stats.getStat(PlayerStatType.Kills).ToString("#,0");
			} else if (s == 15) {
				statName = Language.getText("Profile", "Head Kills");
				statValue = stats.getStat(PlayerStatType.HeadKills).ToString("#,0");
			} else if (s == 16) {
				statName = Language.getText("Profile", "Melee Kills");
				statValue = stats.getStat(PlayerStatType.KnifeKills).ToString("#,0");
			} else if (s == 17) {
				statName = Language.getText("Profile", "Vehicle Kills");
				statValue = stats.getStat(PlayerStatType.VehicleKills).ToString("#,0");
			} else if (s == 18) {
				statName = Language.getText("Profile", "Aircraft Kills");
				statValue = stats.getStat(PlayerStatType.AircraftKills).ToString("#,0");
			} else if (s == 19) {
				statName = Language.getText("Profile", "Passenger Kills");
				statValue = stats.getStat(PlayerStatType.PassengerKills).ToString("#,0");
			} else if (s == 20) {
				statName = Language.getText("Profile", "Assists");
				statValue = stats.getStat(PlayerStatType.Assists).ToString("#,0");
			} else if (s == 21) {
				statName = Language.getText("Profile", "Suicides");
				statValue = stats.getStat(PlayerStatType.Suicides).ToString("#,0");
			} else if (s == 22) {
				statName = Language.getText("Profile", "Kill Streak");
				statValue = stats.getStat(PlayerStatType.KillStreak).ToString("#,0");
			} else if (s == 23) {
				statName = Language.getText("Profile", "Head Streak");
				statValue = stats.getStat(PlayerStatType.HeadStreak).ToString("#,0");
			} else if (s == 24) {
				statName = Language.getText("Profile", "Knife Streak");
				statValue = stats.getStat(PlayerStatType.KnifeStreak).ToString("#,0");
			}
			
			// From row 14 on, rows with a zero value are hidden; earlier rows show even at zero.
			if (statValue != "0" || s < 14) {
				if (statValue != string.Empty) {
					if (hoverOverStat == s) GUI.color = new Color(0.2f, 0.2f, 0.2f, window_transition * 0.6f);
					else GUI.color = new Color(0.1f, 0.1f, 0.1f, window_transition * 0.5f);
					
					GUILayout.BeginHorizontal("Box");
					GUI.color = new Color(1f, 1f, 1f, window_transition);
					GUILayout.Space(5);
					GUILayout.Label(statName);
					GUILayout.FlexibleSpace();
					GUILayout.Label(statValue);
					GUILayout.Space(5);
					GUILayout.EndHorizontal();
					
					rowRect = GUILayoutUtility.GetLastRect();
					// Hover is measured only during Repaint, where mouse position and rects are
					// final, and stored at the end of that pass for the next pass's row colors.
					if (Event.current.type == EventType.Repaint && rowRect.Contains(Event.current.mousePosition) && !MenuController.isVisible()) hoveredStat = s;
					
					GUILayout.Space(1);
				}
			}
		}
		
		if (Event.current.type == EventType.Repaint) hoverOverStat = hoveredStat;
		
		GUILayout.FlexibleSpace();
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		GUILayout.EndVertical();
		GUILayout.Space(6);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		GUI.color = new Color(1, 1, 1, 0.7f * window_transition);
		int buttonWidth = SocialController.getSideBarWidth() - 35;
		// The right sidebar is as wide as the social side bar and no taller than the space between
		// header and footer.
		GUILayout.BeginHorizontal("Sidebar_R", GUILayout.Width(SocialController.getSideBarWidth()), GUILayout.MaxHeight(Screen.height - (viewController.getFooterHeight() + viewController.getHeaderHeight())));
		GUILayout.Space(10);
		GUILayout.BeginVertical();
		GUI.color = new Color(1, 1, 1, window_transition);
		
		GUILayout.Space(10);
		
		if (GUILayout.Button(Language.getText("Profile", "Find Player..."), "BorderedButton", GUILayout.Width(buttonWidth))) SocialController.openPlayerSearch();
		
		GUILayout.Space(3);
		
		if (profileUserID != ClientScript.userID && GUILayout.Button(Language.getText("Profile", "My Profile"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) MSConnectionClientSide.requestProfile(ClientScript.userID);
		
		GUILayout.Space(15);
		
		if (profileUserID != ClientScript.userID && profileUserID != -1) {
			// After an add or remove click, both buttons disappear until the next profile packet
			// clears friendRequestSent.
			if (!friendRequestSent) {
				if (!profileIsFriend) {
					if (GUILayout.Button(Language.getText("Profile", "Add as Friend"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) {
						MSConnectionClientSide.sendFriendRequestToPlayer(profileUserID);
						friendRequestSent = true;
						GameControllerScript.displayMessageDialog(Language.getText("Messages", "Friend request sent.\nOnce the request has been accepted, the player will appear in your friends list."));
					}
					GUILayout.Space(3);
				}
				
				if (profileIsFriend) {
					if (GUILayout.Button(Language.getText("Profile", "Remove Friend"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) {
						SocialController.removeFriend(profileUserID);
						MSConnectionClientSide.deleteFriend(profileUserID);
						friendRequestSent = true;
					}
					GUILayout.Space(3);
				}
			}
			
			// Mail is open to role 1 and up, friends, and members of the player's clan.
			if (role >= 1 || profileIsFriend || ClanController.getMember(profileUserID) != null) {
				if (GUILayout.Button(Language.getText("Profile", "Send Mail"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) SocialController.composeMail(profileUserID, profilePlayerName, string.Empty);
				GUILayout.Space(3);
			}
			
			// An invite needs the viewed player to have no clan, no invite already sent, the
			// player to have a clan with clan role 1 or 2, and the viewed player not to be a
			// member.
			if (profileClan == string.Empty && !clanRequestSent && SocialController.hasClan() && (ClanController.role == 1 || ClanController.role == 2) && ClanController.getMember(profileUserID) == null) {
				if (GUILayout.Button(Language.getText("Profile", "Invite to Clan"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) {
					ClanController.sendRequestToPlayer(profileUserID);
					clanRequestSent = true;
				}
				GUILayout.Space(3);
			}
			
			GUILayout.Space(10);
			
			if (role >= 1 && profileGameServerIP != string.Empty) {
				if (GUILayout.Button(Language.getText("Profile", "Join Game"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) {
					// If the profile fields no longer match the checksum recorded at load,
					// kickAntiHack is called before the join goes ahead.
					if (!validateAntiHack()) MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.ProfileData);
					
					int myLevel = ProgressionController.getLevel(ClientScript.xp);
					int theirLevel = ProgressionController.getLevel(profileXP);
					
					// The join goes ahead when role is 1 or more, their level is at or above mine,
					// the levels differ by at most 4, or both levels share a pool. Otherwise a
					// message says whether the other player is too low or too high.
					if (role >= 1 || theirLevel >= myLevel || Mathf.Abs(theirLevel - myLevel) <= 4 || ProgressionController.getPool(myLevel) == ProgressionController.getPool(theirLevel)) joinSession(profileGameServerIP, profileGameServerPort, profileGameSessionID, profileGameMap, profileGameType, false);
					else if (myLevel > theirLevel) GameControllerScript.displayMessageDialog(Language.getText("Messages", "Joining low level players is not allowed!"));
					else GameControllerScript.displayMessageDialog(Language.getText("Messages", "Joining high level players is not allowed!"));
				}
				GUILayout.Space(3);
			}
		}
		
		GUILayout.FlexibleSpace();
		
		if (FeatureManager.achievements && AchievementController.isReady && GUILayout.Button(Language.getText("Profile", "Achievements"), "BorderedButton", GUILayout.MinWidth(buttonWidth))) {
			NavMenuViewController.setMenuState(MenuState.Achievements);
			
			// Own achievements come from AchievementController. Another player's are copied into a
			// new list and shown with the flag set to true.
			if (profileUserID == ClientScript.userID) AchievementViewController.instance.Show("achievements", AchievementController.playerAchievements, false);
			else AchievementViewController.instance.Show("achievements", new List<PlayerAchievement>(profileAchievements), true);
		}
		
		GUILayout.Space(20);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Payment callback: cleans the chosen name, shows it at once, and sends it both as the account
	/// name (with buyWithCoins passed on) and as the display name.
	/// </summary>
	public virtual void changeNameCallback(bool buyWithCoins) {
		newProfilePlayerName = RCUtils.CleanText(newProfilePlayerName);
		profilePlayerName = newProfilePlayerName;
		
		MSConnectionClientSide.updateName(newProfilePlayerName, buyWithCoins);
		MSConnectionClientSide.updateDisplayName(newProfilePlayerName);
	}
	
	/// <summary>
	/// Requests the global ranking once per login and draws it beside the friend ranking, each
	/// taking half the screen width less margins. Rows alternate faint tints, the player's own row
	/// uses the selection colors, and role 4 can click a name to open that profile.
	/// </summary>
	public virtual void leaderboardWindow(Rect r) {
		if (!fetchedLeaderList) {
			fetchedLeaderList = true;
			MSConnectionClientSide.fetchLeaderList();
		}
		
		int width = Screen.width;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(20);
		
		GUILayout.BeginVertical(GUILayout.Width(width * 0.5f - 40));
		GUILayout.Space(10);
		
		GUI.color = new Color(0, 0, 0, 0.7f * window_transition);
		GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
		GUI.color = new Color(1, 1, 1, window_transition);
		GUILayout.Space(10);
		GUILayout.Label(Language.getText("Leaders", "Global Ranking") + ":");
		GUILayout.EndHorizontal();
		
		GUILayout.Space(2);
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
		LeaderItem leader = null;
		int i;
		
		// Each entry is cast to LeaderItem, so the list must hold only those.
		for (i = 0; i < leaderList.length; i++) {
			GUILayout.BeginHorizontal();
			
			leader = (LeaderItem)leaderList[i];
			
			if (leader.userID == ClientScript.userID) GUI.color = getSelectionColor();
			else if (i % 2 == 0) GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.02f * window_transition);
			else GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.04f * window_transition);
			
			GUILayout.BeginHorizontal("Box");
			GUI.color = new Color(1, 1, 1, 0.4f * window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.Width(25 * scaleRatio));
			GUI.color = new Color(0, 0, 0, window_transition);
			GUILayout.FlexibleSpace();
			GUILayout.Label((i + 1) + string.Empty);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(5);
			
			if (leader.userID == ClientScript.userID) GUI.color = getSelectionTextColor();
			else GUI.color = new Color(1, 1, 1, window_transition);
			
			GUILayout.Label(leader.name);
			if (role == 4 && GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none)) showProfile(leader.userID);
			
			GUILayout.FlexibleSpace();
			GUILayout.Label(leader.score.ToString("#,0") + " XP");
			GUI.color = new Color(1, 1, 1, window_transition);
			GUILayout.EndHorizontal();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndScrollView();
		GUILayout.Space(20);
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		
		if (SocialController.friendLeaderList != null) {
			GUILayout.BeginVertical(GUILayout.Width(width * 0.5f - 40));
			GUILayout.Space(10);
			
			GUI.color = new Color(0, 0, 0, 0.7f * window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1, 1, 1, window_transition);
			GUILayout.Space(10);
			GUILayout.Label(Language.getText("Leaders", "Friend Ranking") + ":");
			GUILayout.EndHorizontal();
			
			GUILayout.Space(2);
			
			scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2);
			
			// The friend ranking shows at most 20 rows.
			for (i = 0; i < SocialController.friendLeaderList.Length && i < 20; i++) {
				if (SocialController.friendLeaderList[i].userID == ClientScript.userID) GUI.color = getSelectionColor();
				else if (i % 2 == 0) GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.02f * window_transition);
				else GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.04f * window_transition);
				
				GUILayout.BeginHorizontal("Box");
				GUI.color = new Color(1, 1, 1, 0.4f * window_transition);
				GUILayout.BeginHorizontal("Box", GUILayout.Width(25 * scaleRatio));
				GUI.color = new Color(0, 0, 0, window_transition);
				GUILayout.FlexibleSpace();
				GUILayout.Label((i + 1) + string.Empty);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.Space(5);
				
				if (SocialController.friendLeaderList[i].userID == ClientScript.userID) GUI.color = getSelectionTextColor();
				else GUI.color = new Color(1, 1, 1, window_transition);
				
				GUILayout.Label(SocialController.friendLeaderList[i].playerName);
				GUILayout.FlexibleSpace();
				GUILayout.Label(SocialController.friendLeaderList[i].xp.ToString("#,0") + " XP");
				GUI.color = new Color(1, 1, 1, window_transition);
				GUILayout.EndHorizontal();
			}
			
			GUI.color = new Color(1, 1, 1, window_transition);
			
			GUILayout.EndScrollView();
			GUILayout.Space(20);
			GUILayout.EndVertical();
			GUILayout.Space(20);
		}
		
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Formats seconds as m:ss with integer division: 125 gives '2:05', 59 gives '0:59', and
	/// negative values give '0:00'. Minutes do not roll into hours, so 3725 gives '62:05'.
	/// </summary>
	public static string formatTime(int theTime) {
		string formatted;
		
		if (theTime >= 0) {
			string secondsText = null;
			int seconds = theTime - theTime / 60 * 60;
			
			if (seconds < 10) secondsText = "0" + seconds;
			else secondsText = string.Empty + seconds;
			
			formatted = Mathf.Floor(theTime / 60) + ":" + secondsText;
		} else formatted = "0:00";
		
		return formatted;
	}
	
	public static void setServerName(string serverString) {
		theInstance.serverName = serverString;
	}

	public virtual List<GameSessionInfo> getGameList() {
		return gameList;
	}
	
	/// <summary>
	/// Upper-cases the localized '^0 Players online' template and then puts serverName in place of
	/// ^0.
	/// </summary>
	public virtual string getServerName() {
		return Language.getText("General", "^0 Players online").ToUpper().Replace("^0", serverName);
	}
	
	/// <summary>
	/// Static entry that runs m_joinSession on the lobby instance.
	/// </summary>
	public static void joinSession(string address, int port, int id, int map, int theGameType, bool isAutoJoin) {
		theInstance.StartCoroutine(theInstance.m_joinSession(address, port, id, map, theGameType, isAutoJoin));
	}
	
	/// <summary>
	/// Refuses locked arenas to role 0 players, with map 14 always open. It then hides the lobby
	/// except for map 14, leaves any current session (or waits three seconds while a connection is
	/// being made), marks the match opened and connects. Only a manual join reports the active game
	/// to the master server.
	/// </summary>
	public virtual IEnumerator m_joinSession(string address, int port, int id, int map, int theGameType, bool isAutoJoin) {
		// An arena index at or above arenaProgress counts as locked. On refusal the client
		// disconnects, or runs the disconnect cleanup directly when it is not connected.
		if (map != 14 && ProgressionController.arenaProgress < ProgressionController.getArenaIndex(map) && role == 0) {
			LogMgr.Log("Map is locked: "+map);
			GameControllerScript.displayMessageDialog(Language.getText("Progression", "That arena is locked or not yet available!"));
				
			if (NetworkFunctions.network.isClient) NetworkFunctions.network.Disconnect();
			else StartCoroutine(disconnectedFromServer());
			yield break;
		}
		
	 	if (map != 14) setVisible(false);
		
		if (NetworkFunctions.network.peerType != NetworkPeerType.Disconnected) {
			NetworkFunctions.network.Disconnect();

			while (NetworkFunctions.network.peerType != NetworkPeerType.Disconnected) yield return new WaitForSeconds(0.5f);
			yield return new WaitForSeconds(1.5f);
		} else if (ClientScript.isConnecting) yield return new WaitForSeconds(3);
		
		if (!NavMenuViewController.IsInMatch()) NavMenuViewController.OnMatchOpened();

		ClientScript.gameType = theGameType;		
		// The region substitution affects only the log text; the connection uses the address
		// unchanged.
		LogMgr.Log(LogCategory.Status, "Connecting to game server: "+address.Replace("_us", "_"+regionCode)+":"+port);
		ClientScript.sessionID = id;
		ClientScript.ConnectToServer(address, port, id, map);
		
		if (!isAutoJoin) MSConnectionClientSide.sendActiveGame();
	}
	
	/// <summary>
	/// Loads the arena after a join. It starts map and prefab downloads, waits up to eight seconds
	/// for the client connection, then waits for the connection and assets and assigns prefabs. It
	/// then preloads FeatureManager.preloadItems, loads the arena scene, places the game camera and
	/// joins the session; a lost connection or a timeout disconnects or returns early.
	/// </summary>
	public virtual IEnumerator loadLevelAsset(int theMap) {
		NetworkChatScript.clearChat();
		LogMgr.Log(LogCategory.Initialization, "Loading level assets ("+theMap+")...");
		
		theMapAssetID = theMap;
		DynamicAssets.init();
		
		string theMapPath = string.Empty;
		// Two-second pause after DynamicAssets.init, before any asset request.
		yield return new WaitForSeconds(2);
		
		// Web players and builds with at most two scenes download the arena bundle. Otherwise the
		// arena is a built-in scene, and its entry is marked loaded with progress 2.
		if (LobbyController.theMapAssetID != -1)
			if (Application.isWebPlayer || Application.levelCount <= 2) theMapPath = getMapPath(true);
			else maps.dynamicAssets[LobbyController.theMapAssetID].progress = 2;

		bool playerPrefabIsNull = ClientScript.theInstance.playerPrefab == null;
		// Only missing prefabs are downloaded. The flags are kept so the wait below waits only for
		// those.
		if (playerPrefabIsNull) gameAssets.loadAsset(0);
		bool operablePrefabIsNull = ClientScript.theInstance.operablePrefab == null;
		if (operablePrefabIsNull && gameAssets.dynamicAssets.Length >= 2) gameAssets.loadAsset(1);

		LogMgr.Log(LogCategory.Status, "Connecting...");
		
		float timer2 = Time.time + 8;
		while (!NetworkFunctions.network.isClient && Time.time < timer2) {
		    yield return new WaitForSeconds(0.5f);
		}
		
		// No client connection within eight seconds ends the load with a disconnect.
		if (!NetworkFunctions.network.isClient) {
			NetworkFunctions.network.Disconnect();
			yield break;
		}

		LogMgr.Log(LogCategory.Status, "Load Arena...");
		DynamicAssets.initDownloadProgress();
		
		// Waits in 0.1-second steps while connecting or while any needed asset is pending. The map
		// path is resolved once it is available, and a failed connection or a lost session ends
		// the load.
		while(ClientScript.isConnecting || 
					  (playerPrefabIsNull && !gameAssets.dynamicAssets[0].asset) || 
					  (gameAssets.dynamicAssets.Length >= 2 && operablePrefabIsNull && !gameAssets.dynamicAssets[1].asset) || 
					  (maps.dynamicAssets[LobbyController.theMapAssetID].progress < 2 && !maps.dynamicAssets[LobbyController.theMapAssetID].asset)) {
			yield return new WaitForSeconds(0.1f);

			if (LobbyController.theMapAssetID != -1 && theMapPath == string.Empty) theMapPath = getMapPath(false);
			
			if (!ClientScript.isConnecting && (ClientScript.sessionID == -1 || NetworkFunctions.network.peerType == NetworkPeerType.Disconnected))
				yield break;
		}

		// If the match was closed meanwhile, the load is abandoned with a disconnect.
		if (!NavMenuViewController.IsInMatch()) {
			NetworkFunctions.network.Disconnect();
			yield break;
		}

		LogMgr.Log(LogCategory.Status, "Load Match...");
		
		if (ClientScript.theInstance.playerPrefab == null && gameAssets.dynamicAssets[0].gameObject) ClientScript.theInstance.playerPrefab = gameAssets.dynamicAssets[0].gameObject.GetComponent<NetworkPlayerScript>();
		if (ClientScript.theInstance.operablePrefab == null && gameAssets.dynamicAssets.Length >= 2 && gameAssets.dynamicAssets[1].gameObject) ClientScript.theInstance.operablePrefab = gameAssets.dynamicAssets[1].gameObject.GetComponent<DynamicObjects>();
		
		InventoryItem theItem;
		// Item downloads start 0.2 seconds apart; ids with no item are skipped.
		foreach (int theItemID in FeatureManager.preloadItems) {
			theItem = InventoryController.itemList[theItemID];
			
			if (theItem != null)
				InventoryController.theInstance.downloadItem(theItem);
			
			yield return new WaitForSeconds(0.2f);
		}
		
		bool preloadItemComplete = false;
		float theTimer = Time.time;
		
		// Polls every half second. An item still pending after 15 seconds logs a warning and ends
		// that pass's check, and after 60 seconds or a lost connection the client disconnects.
		while (!preloadItemComplete) {
			yield return new WaitForSeconds(0.5f);
			
			preloadItemComplete = true;
			foreach (int i2 in FeatureManager.preloadItems) {
				theItem = InventoryController.itemList[i2];
				
				if (theItem != null && !theItem.downloadItemCompleted) {
					preloadItemComplete = false;
					
					if (Time.time - theTimer > 15) {
						Debug.LogWarning("Item Not Preloaded: "+i2);
						break;
					}
				}
			}
			
			if (Time.time - theTimer > 60 || !NetworkFunctions.network.isClient) {
				Debug.LogError("Timed out waiting for preloaded items.");
				NetworkFunctions.network.Disconnect();
				yield break;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		AsyncOperation theProgressAction = null;
		
		// Bundled arenas load by scene name. A scene path like 'Assets/Maps/Arena.unity' loses its
		// 6-character '.unity' suffix and its folders to give 'Arena'. Without scene paths, the
		// name comes from the bundle file: '.../arena_low.unity3d' gives 'arena'.
		if (Application.isWebPlayer || Application.levelCount <= 2) {
			if (LobbyController.theMapAssetID != -1 && theMapPath == string.Empty) theMapPath = getMapPath(false);
			
			string theMapName = null;
			string[] scenePaths = maps.dynamicAssets[LobbyController.theMapAssetID].asset.GetAllScenePaths();
			
			if (scenePaths.Length == 0) {
				string[] thePathParts = theMapPath.Split("/".ToCharArray()[0]);
				theMapName = thePathParts[thePathParts.Length - 1].Split(".".ToCharArray()[0])[0].Replace("_low", string.Empty);
			} else {
				theMapName = scenePaths[0];
				theMapName = theMapName.Substring(0, theMapName.Length - 6);
				theMapName = theMapName.Substring(theMapName.LastIndexOf("/") + 1);
			}
			
			UnityEngine.SceneManagement.SceneManager.LoadScene(theMapName);
		} else {
			// Built-in arenas sit at build index asset id + 1.
			UnityEngine.SceneManagement.SceneManager.LoadScene(LobbyController.theMapAssetID + 1);
			
			yield return theProgressAction;
		}
		
		// Waits while remaining downloads report progress between 5% and 99%.
		while (DynamicAssets.getDownloadProgress() <= 0.99f && DynamicAssets.getDownloadProgress() > 0.05f) {
			yield return new WaitForSeconds(0.5f);
		}
		
		LogMgr.Log(LogCategory.Status, "Finished Loading");
		
		while(!LevelSettingsScript.theInstance) yield return new WaitForSeconds(0.5f);
		
		float timer3 = Time.time + 5;
		// Gives the level up to five seconds to provide its camera reference.
		while (!LevelSettingsScript.theInstance.cameraReference && Time.time < timer3) {
		    yield return new WaitForSeconds(0.5f);
		}
		
		if (!LevelSettingsScript.theInstance.cameraReference) LogMgr.LogError("Camera Reference missing in arena!");

		if (LobbyController.theMapAssetID != 14) AnalyticsManager.logProgress(15);
		LogMgr.Log(LogCategory.Status, "Joining Match...");
		ClientScript.leader = -1;
		HUDController.resetLeader();
		
		// Chat input is allowed only while the lobby is hidden.
		NetworkChatScript.allowChatInput = !LobbyController.isVisible();
		NetworkChatScript.theInstance.setChatFocus(false);
		
		Transform theSpawnPoint = LevelSettingsScript.theInstance.cameraReference;
		// The camera spawns at the reference marker, which is then destroyed. A level without one
		// makes the client disconnect.
		if (theSpawnPoint != null) {
			GameObject theCamera = Instantiate(GameControllerScript.theInstance.gameCameraPrefab, theSpawnPoint.position, theSpawnPoint.rotation);
			Destroy(theSpawnPoint.gameObject);
		} else NetworkFunctions.network.Disconnect();
		
		if (LevelSettingsScript.theInstance) LevelSettingsScript.theInstance.init();
		
		if (FeatureManager.timeOfDay && LevelSettingsScript.theInstance.useTimeOfDay && theSpawnPoint != null) ITimeOfDayController.instance.OnArenaLoaded(Camera.main);
		
		yield return StartCoroutine(ClientScript.theInstance.joinCurrentSession());
		
		yield return new WaitForSeconds(1.0f);
		
		GameSettingsController.setQuality();
		
		LogMgr.Log(LogCategory.Status, "Load Complete");
		StartCoroutine(ClientScript.theInstance.unloadAsset(false));
		LogMgr.Log(LogCategory.Initialization, "Unloading Unused Assets");
		
		// The match-loaded signal goes out only while the client script is still enabled.
		if (ClientScript.theInstance.enabled) GameControllerScript.OnMatchLoaded();
	}
	
	/// <summary>
	/// Chooses the bundle variant for theMapAssetID, starts its download when loadAsset is true,
	/// and returns its path either way. Map 14 uses 'bootcamp_low' at quality 0 or on WebGL and
	/// 'bootcamp' otherwise until boot camp is completed, then 'basecamp'. Other arenas use the
	/// 'low' set when allowLowArenas is on and the mode is China or quality is 0, and 'high'
	/// otherwise.
	/// </summary>
	public virtual string getMapPath(bool loadAsset) {
		string theMapPath;
		bool bigMap = false;
		
		if (theMapAssetID == 14) {
			if (!ClientScript.hasCompletedBootCamp()) {
				if (GameSettingsController.qualitySetting == 0 || Application.platform == RuntimePlatform.WebGLPlayer)
				{
					if (loadAsset) maps.loadAsset(theMapAssetID, string.Empty, "bootcamp_low");
					theMapPath = maps.getPath(theMapAssetID, string.Empty, "bootcamp_low");
				} else if (bigMap) {
					if (loadAsset) maps.loadAsset(theMapAssetID, string.Empty, "bootcamp_med");
					theMapPath = maps.getPath(theMapAssetID, string.Empty, "bootcamp_med");
				} else {
					if (loadAsset) maps.loadAsset(theMapAssetID, string.Empty, "bootcamp");
					theMapPath = maps.getPath(theMapAssetID, string.Empty, "bootcamp");
				}
			} else {
				if (loadAsset) maps.loadAsset(theMapAssetID, string.Empty, "basecamp");
				theMapPath = maps.getPath(theMapAssetID, string.Empty, "basecamp");
			}
		} else {									
			if (allowLowArenas && (loginMode==LoginMode.China || GameSettingsController.qualitySetting == 0)) {
				if (loadAsset) maps.loadAsset(theMapAssetID, "low", "_low");
				theMapPath = maps.getPath(theMapAssetID, "low", "_low");
			} else if (bigMap) {
				if (loadAsset) maps.loadAsset(theMapAssetID, "med", "_med");
				theMapPath = maps.getPath(theMapAssetID, "med", "_med");
			} else {
				if (loadAsset) maps.loadAsset(theMapAssetID, "high", string.Empty);
				theMapPath = maps.getPath(theMapAssetID, "high", string.Empty);
			}
		}
		
		return theMapPath;
	}

	/// <summary>
	/// Clears the displayed profile so no stale data shows while the request for theUserID is
	/// pending. It switches to the profile page only when the lobby is enabled, sets the header,
	/// and records the anti-hack checksum over the cleared fields.
	/// </summary>
	public static void showProfile(int theUserID) {
		profileUserID = -1;
		profilePhoto = null;
		profileSocialID = string.Empty;
		profilePlayerName = "-";
		profileRealName = string.Empty;
		profileClan = string.Empty;
		profileStats_lifetime = new PlayerStatsGroup();
		profileStats_monthly = new PlayerStatsGroup();
		profileGameServerIP = string.Empty;
		profileGameServerPort = 0;
		profileGameSessionID = 0;
		profileGameMap = 0;
		profileAchievements = null;
		profileLastLogin = "-";
		profileIsLinking = false;
		profileBanStatus = string.Empty;
		
		MSConnectionClientSide.requestProfile(theUserID);
		
		if (theInstance.enabled) tabIndex = 2;
		theInstance.viewController.setHeaderState("profile");
		theInstance.updateAntiHack();
	}
	
	/// <summary>
	/// Parses the session list packet, orders it by repeatedly taking the highest-scoring remaining
	/// entry, and drops sessions the player may not join.
	/// </summary>
	public static void receivedGameSession(BinaryStream b) {
		UnityScript.Lang.Array gameSessions = new UnityScript.Lang.Array();
		// An Int16 count is followed by fixed-order records, and the read order in the constructor
		// call must match the sender. A read failure is logged; later slots stay empty and are
		// skipped.
		int theCount = b.ReadInt16();
		GameSessionInfo gameSessionInfo = null;
		bool gameSessionFound = false;
		int i;
		
		gameSessions.length = theCount;
		try {
			for (i = 0; i < theCount; i++) {
				gameSessionInfo = new GameSessionInfo(b.ReadInt16(), b.ReadString(), b.ReadInt32(), b.ReadString(), b.ReadByte(), b.ReadByte(), b.ReadByte(), b.ReadInt16(), b.ReadInt16(), b.ReadInt32(), b.ReadInt16(), b.ReadBoolean(), b.ReadInt16(), b.ReadString(), b.ReadString());
				// id is overwritten with the list position, so a selected game survives a refresh
				// only if it keeps its address, port and position.
				gameSessionInfo.id = i;
				gameSessions[i] = gameSessionInfo;
				
				if (theInstance.selectedGame != null && theInstance.selectedGame.address == gameSessionInfo.address && theInstance.selectedGame.port == gameSessionInfo.port && theInstance.selectedGame.id == gameSessionInfo.id) {
					gameSessionFound = true;
					theInstance.selectedGame = gameSessionInfo;
				}
			}
		} catch (Exception) { LogMgr.LogWarning("Exception error in receivedGameSession"); }
		
		if (!gameSessionFound) theInstance.selectedGame = null;
		
		gameList = new List<GameSessionInfo>();
		int sortRate1 = -100000;
		int sortRate;
		int idx = 0;
		
		while (gameSessions.length > 0) {
			sortRate1 = -10000;
			
			for (i=0; i<gameSessions.length; i++) {
				gameSessionInfo = gameSessions[i] as GameSessionInfo;
				
				if (gameSessionInfo != null) {
					// Scoring, with count being the number of received sessions: over limit gives
					// players minus count; exactly full gives players minus 2 * count; a match
					// involving my clan gives players plus count; others give players. Example
					// with count 3: 4/8 scores 4, my clan at 2/8 scores 5, and 8/8 scores 2, so
					// the order is clan, 4/8, full.
					if (gameSessionInfo.playerCount > gameSessionInfo.playerLimit) { 						//Full
						sortRate = -theCount + gameSessionInfo.playerCount;
					} else if (gameSessionInfo.playerCount == gameSessionInfo.playerLimit) { 				//Full
						sortRate = -theCount*2 + gameSessionInfo.playerCount;
					} else if (gameSessionInfo.opponent2 == ClientScript.clanName || gameSessionInfo.opponent1 == ClientScript.clanName) { 	//My Clan
						sortRate = theCount + gameSessionInfo.playerCount;
					} else {
						sortRate = gameSessionInfo.playerCount;
					}
					
					// Using >= lets later entries win ties.
					if (sortRate >= sortRate1) {
						sortRate1 = sortRate;
						idx = i;
					}
				}
			}

			if (idx < gameSessions.length) {
				gameSessionInfo = gameSessions[idx] as GameSessionInfo;
				
				// A session is kept if role is above 0 or its arena is unlocked; exiled players do
				// not see their own clan's matches.
				if (gameSessionInfo != null)
					if (role > 0 || ProgressionController.getArenaIndex(gameSessionInfo.map) < ProgressionController.arenaProgress)
						if (!(gameSessionInfo.opponent2 == ClientScript.clanName || gameSessionInfo.opponent1 == ClientScript.clanName) || !ClientScript.isExiled)
							gameList.Add(gameSessionInfo);
				
				gameSessions.RemoveAt(idx);
			}
		}

		MatchMakerViewController.OnMatchListReceived(gameList.ToArray());
	}
	
	/// <summary>
	/// Stores the server clock as i seconds since 1970 plus the 1970 epoch converted from ticks to
	/// seconds, so serverTime counts seconds from DateTime's origin.
	/// </summary>
	public static void syncServerTime(long i) {
		DateTime epoch = new DateTime(1970, 1, 1);
		serverTime = i + epoch.Ticks / 10000000L;
		serverTimeTimer = (int)Time.time;
	}
	
	/// <summary>
	/// Adds the seconds elapsed since the sync and converts back to ticks at 10,000,000 per second.
	/// Example: synced at Time.time 100 and read at 130.5, the result is the stored server time
	/// plus 30.5 seconds.
	/// </summary>
	public static DateTime getServerTime() {
		return new DateTime((long)((serverTime + (double)(Time.time - serverTimeTimer)) * 10000000L));
	}

	/// <summary>
	/// Reads a profile packet in fixed order: id, social type and id, name, lifetime and monthly
	/// stats, an optional live game, achievements, last login, real name, role (with ban status
	/// only when role is above 0) and clan. Each read depends on the previous ones, so the order
	/// must match the sender. It also clears the request flags, localizes the last-login text and
	/// records the anti-hack checksum.
	/// </summary>
	public static void receivedProfile(BinaryStream b) {
		profileUserID = b.ReadInt32();
		profilePhoto = null;
		
		int theSocialType = b.ReadByte();
		// The social id string is read now, as the call's argument, which keeps the stream in
		// step; only the photo download continues in the background.
		if(theSocialType!=0) theInstance.StartCoroutine(theInstance.setProfilePhoto(theSocialType, b.ReadString()));
		
		profilePlayerName = RCUtils.CleanText(b.ReadString());
		
		profileStats_lifetime = new PlayerStatsGroup(b);
		profileStats_monthly = new PlayerStatsGroup(b);
		// Displayed XP comes from the lifetime All-class stats.
		profileXP = (int)profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.XP);
		
		profileIsFriend = SocialController.isFriends(profileUserID);
		
		bool isGameServerActive = b.ReadBoolean();
		if (isGameServerActive) {
			profileGameServerIP = b.ReadString();
			profileGameServerPort = b.ReadInt32();
			profileGameSessionID = b.ReadInt32();
			profileGameMap = b.ReadByte();
			profileGameType = b.ReadByte();
		} else profileGameServerIP = string.Empty;
		
		// The player's own stats are sent to the Kongregate page. WinRatio is wins over losses
		// times 100, rounded, with zero losses counted as one: 30 wins and 20 losses send 150.
		if (profileUserID == ClientScript.userID && loginMode == LoginMode.Kongregate) {
			float winCount = profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.Wins) + profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.TeamWins);
			float lossCount = profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.Losses) + profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.TeamLosses);
			if (lossCount == 0) lossCount = 1;
			
			Application.ExternalEval("kongregate.stats.submit('Kills', "+profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.Kills)+");" +
										"kongregate.stats.submit('KillStreak', "+profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.KillStreak)+");" +
										"kongregate.stats.submit('Wins', "+profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.Wins)+");" +
										"kongregate.stats.submit('TeamWins', "+profileStats_lifetime.getStats(PlayerStatsClass.All).getStat(PlayerStatType.TeamWins)+");" +
										"kongregate.stats.submit('WinRatio', "+Mathf.Round(winCount / lossCount * 100)+");");
		}
		
		// This count is read only to keep the stream aligned.
		int playerAchievementCount = b.ReadByte();
		int theAchievementCount = b.ReadInt16();
		
		profileAchievements = new PlayerAchievement[theAchievementCount];
		for (int i=0; i<theAchievementCount; i++) profileAchievements[i] = new PlayerAchievement(b);
		
		theInstance.achievementPointsString = Language.getText("Achievements", "Achievement points: ^0").Replace("^0", GetTotalAchievementPoints().ToString());
		
		profileLastLogin = b.ReadString();
		profileRealName = b.ReadString();
		
		role = b.ReadByte();
		if (role > 0)
			profileBanStatus = b.ReadString();
		
		profileClan = b.ReadString();
		
		friendRequestSent = false;
		clanRequestSent = false;
		
		string theTimeConstant;
		
		// Server text such as '12 hours ago' is matched by its suffix and rebuilt from the
		// localized '^0 hours ago' template with 12, while 'Inactive' is translated directly. A
		// non-numeric prefix throws in int.Parse.
		if (profileLastLogin == "Inactive") {
			profileLastLogin = Language.getText("Profile", profileLastLogin);
		} else {
			theTimeConstant = " minutes ago";
			
			if (theTimeConstant.Length <= profileLastLogin.Length)
				if (profileLastLogin.Substring(profileLastLogin.Length - theTimeConstant.Length, theTimeConstant.Length) == theTimeConstant)
					profileLastLogin = Language.getText("Profile", "^0"+theTimeConstant).Replace("^0", string.Empty+int.Parse(profileLastLogin.Replace(theTimeConstant, string.Empty)));
					
			theTimeConstant = " hours ago";
			
			if (theTimeConstant.Length <= profileLastLogin.Length)
				if (profileLastLogin.Substring(profileLastLogin.Length - theTimeConstant.Length, theTimeConstant.Length) == theTimeConstant)
					profileLastLogin = Language.getText("Profile", "^0"+theTimeConstant).Replace("^0", string.Empty+int.Parse(profileLastLogin.Replace(theTimeConstant, string.Empty)));
					
			theTimeConstant = " days ago";
			
			if (theTimeConstant.Length <= profileLastLogin.Length)
				if (profileLastLogin.Substring(profileLastLogin.Length - theTimeConstant.Length, theTimeConstant.Length) == theTimeConstant)
					profileLastLogin = Language.getText("Profile", "^0"+theTimeConstant).Replace("^0", string.Empty+int.Parse(profileLastLogin.Replace(theTimeConstant, string.Empty)));
					
			theTimeConstant = " months ago";
			
			if (theTimeConstant.Length <= profileLastLogin.Length)
				if (profileLastLogin.Substring(profileLastLogin.Length - theTimeConstant.Length, theTimeConstant.Length) == theTimeConstant)
					profileLastLogin = Language.getText("Profile", "^0"+theTimeConstant).Replace("^0", string.Empty+int.Parse(profileLastLogin.Replace(theTimeConstant, string.Empty)));
		}
		
		theInstance.updateAntiHack();
	}
	
	/// <summary>
	/// The count is one byte, so a list holds at most 255 entries, each with user id, cleaned name
	/// and score. The array is resized to the count first, which drops old entries beyond it.
	/// </summary>
	public static void receivedLeaderList(BinaryStream b) {
		int count = b.ReadByte();
		
		leaderList.length = count;
		for (int i = 0; i < count; i++) leaderList[i] = new LeaderItem(b.ReadInt32(), RCUtils.CleanText(b.ReadString()), b.ReadInt32());
	}
	
	/// <summary>
	/// Linear search by achievement id; returns null when no profile achievements are loaded or
	/// none matches.
	/// </summary>
	public static PlayerAchievement getProfileAchievement(int id) {
		if (profileAchievements != null && profileAchievements.Length > 0) {
			for (int x=0; x<profileAchievements.Length; x++) {
				if (profileAchievements[x].achievement.id == id) {
					return profileAchievements[x];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Must run after every change to the profile fields that the checksum covers, or
	/// validateAntiHack will report a mismatch.
	/// </summary>
	public virtual void updateAntiHack() {
		antiHackHash = getAntiHackHash();
	}
	
	private bool validateAntiHack() {
		return antiHackHash == getAntiHackHash();
	}
	
	/// <summary>
	/// The checksum input joins a fixed prefix, the arithmetic sum of XP, user id, port and map,
	/// and then the clan and server IP. Example: XP 1000, user 5, port 0 and map 0 contribute the
	/// single number 1005.
	/// </summary>
	private string getAntiHackHash() {
		return RCUtils.checksum("ANTIHACK_SALT_PLACEHOLDER"+(profileXP+profileUserID+profileGameServerPort+profileGameMap)+profileClan+profileGameServerIP);
	}

	/// <summary>
	/// Leaves any game server and clears the session list and the selected session.
	/// </summary>
	public static void logoutGuest() {
		if (NetworkFunctions.network.isClient) NetworkFunctions.network.Disconnect();
		
		gameList = new List<GameSessionInfo>();
		theInstance.selectedGame = null;
	}
	
	/// <summary>
	/// Static entry that completes login on the lobby instance.
	/// </summary>
	public static void setloggedIn(int theUserID, string theServerName) {
		theInstance.completeLogin(theUserID, theServerName);
	}

	/// <summary>
	/// Records the signed-in user and server name and makes that user's profile the default one. It
	/// forces a fresh profile and leaderboard fetch, marks login done, which stops the web login
	/// pollers, and notifies the master-server connection.
	/// </summary>
	public virtual void completeLogin(int theUserID, string theServerName) {
		ClientScript.userID = theUserID;
		theInstance.serverName = theServerName;

		profileUserID = theUserID;
		fetchedProfile = false;	
		fetchedLeaderList = false;	
		
		isLoggedIn = true;
		
		MSConnectionClientSide.theInstance.OnLogin();
		ClientScript.theInstance.updateAntiHack();
	}
	
	public virtual void Main() {
	}
}
