/*
 * Runs the client side of a networked match from one MonoBehaviour instance whose static fields
 * hold session, player, team and score state for the lobby, HUD and game-mode code. A connection
 * starts in ConnectToServer or waitForConnection. The server then drives the match through the
 * [RPC] handlers: it assigns IDs, adds and removes players, spawns objects and soldiers, applies
 * damage and kills, and begins and ends games and rounds. Update runs the per-frame integrity
 * checks, the network-silence disconnect, keep-alive pings, team head counts, the match clock and
 * the XP counter animation. Teardown goes through OnDisconnected, disconnectFromServer and
 * endGameSession, which reset the statics so the next session starts empty. applyPlayerDamage2 and
 * its two callers work on ServerScript.gameSessions rather than on the client arrays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using LogCategory = LogMgr.LogCategory;

[Serializable]
public class ClientScript : MonoBehaviour
{
    /// <summary>
    /// The constructor sets this to true. When it is false, receivedSignedInfo ignores the packet
    /// and signedData stays null, so joinGame and joinCurrentSession return without sending
    /// anything to the server.
    /// </summary>
    public bool useSignedRequests;
    public bool testWithAIPlayer;
    /// <summary>
    /// The constructor default is 30; an inspector value replaces it after construction.
    /// </summary>
    public int spawnLimitAIPlayer;
    /// <summary>
    /// The local player's own network view. addPlayer assigns this object itself to the local
    /// Player and instantiates a copy of it for every other player. disconnectFromServer destroys
    /// only the copies, never this one.
    /// </summary>
    public Player_NetworkView player_NetworkView;
    public NetworkChatScript theChatController;
    /// <summary>
    /// Instantiated by instantiateNetworkPlayer once for every spawn of every player, local or
    /// remote.
    /// </summary>
    public NetworkPlayerScript playerPrefab;
    public DynamicObjects operablePrefab;
    public DeployZone deployZone;
    public ExitZone exitZone;
    public CharacterGUI characterGUI;
    /// <summary>
    /// Awake inverts this, so the inspector lists the layers to ignore while the stored value lists
    /// the layers that the ground raycast in instantiateNetworkPlayer can hit.
    /// </summary>
    public LayerMask mineDropIgnoreMask;
    /// <summary>
    /// Inverted in Awake in the same way as mineDropIgnoreMask.
    /// </summary>
    public LayerMask objectiveIgnoreMask;
    /// <summary>
    /// The constructor default is 4; an inspector value overrides it.
    /// </summary>
    public int itemTypeCount;
    public GUIStyle timerText;
    public GUIStyle blueText;
    public GUIStyle redText;
    public GUIStyle redTeamButton;
    public GUIStyle blueTeamButton;
    public GUIStyle centeredText;
    public GUIStyle teamTextStyle;
    public Texture2D teamSelectionBackground;
    public Texture2D weapon_M203;
    public Texture2D weapon_AK74;
    public Texture2D weapon_M21;
    public Texture2D weapon_SVC;
    public Texture2D weapon_AT4;
    public Texture2D weapon_RPG;
    public Texture2D weapon_M9;
    public Texture2D weapon_Makarov;
    public Texture2D weapon_SAW;
    public Texture2D weapon_PKMG;
    /// <summary>
    /// The singleton that the static helpers (ConnectToServer, connectToGameSession,
    /// endGameSession, waitForConnection) call through. Those helpers throw until Awake has set it.
    /// </summary>
    [NonSerialized]
    public static ClientScript theInstance;
    /// <summary>
    /// Filled by receivedSignedInfo. joinGame and joinCurrentSession send its name, clan, xp and
    /// key to the server and do nothing while it is null.
    /// </summary>
    [NonSerialized]
    public static SignedData signedData;
    [NonSerialized]
    public static string clanName = string.Empty;
    [NonSerialized]
    public static string playerName;
    [NonSerialized]
    public static string nickName;
    [NonSerialized]
    public static string userName;
    [NonSerialized]
    public static string email = string.Empty;
    /// <summary>
    /// -1 until a user is known. checkForMODs stops immediately while it is -1 or the user token is
    /// empty.
    /// </summary>
    [NonSerialized]
    public static int userID = -1;
    [NonSerialized]
    public static int infantryClass;
    [NonSerialized]
    public static int loadout;
    [NonSerialized]
    public static int loadoutTeam;
    /// <summary>
    /// m_waitForConnection idles until Time.time passes this value before it starts polling for a
    /// connection.
    /// </summary>
    [NonSerialized]
    public static float delayConnection;
    /// <summary>
    /// The XP value shown on screen. Update moves it toward xp by at least one point per frame and
    /// never past it.
    /// </summary>
    [NonSerialized]
    public static int currentxp;
    [NonSerialized]
    public static int reportedxp;
    [NonSerialized]
    public static int serverPort;
    /// <summary>
    /// The type sent in the join request. joinGame turns -1 into 0, and endGame resets it to -1
    /// after team games.
    /// </summary>
    [NonSerialized]
    public static int theTypeID = -1;
    /// <summary>
    /// -1 until updateXP reads it from the stream. It feeds the integrity hash, so every change
    /// must be followed by updateAntiHack.
    /// </summary>
    [NonSerialized]
    public static int xp = -1;
    /// <summary>
    /// Assigned by setServerInfo and sent as the first argument of most RPCs to the server. While
    /// it or sessionID is -1, Update sends no pings and skips the 4-second checks.
    /// </summary>
    [NonSerialized]
    public static int serverID = -1;
    /// <summary>
    /// This client's slot in players, assigned by setPlayerIDAndGameInfo(WithClan). While it is -1,
    /// joinGame(int) and getJoinGame refuse to join.
    /// </summary>
    [NonSerialized]
    public static int playerID = -1;
    [NonSerialized]
    public static int sessionID = -1;
    [NonSerialized]
    public static int mapID = -1;
    /// <summary>
    /// m_connectToGameSession compares this with the map offered by the server. When it is 14 and a
    /// different map arrives, the session is dropped. It is reset to -1 in both cases.
    /// </summary>
    [NonSerialized]
    public static int requestedMapID = -1;
    [NonSerialized]
    public static int forceTeam = -1;
    [NonSerialized]
    public static string serverAddress = string.Empty;
    [NonSerialized]
    public static int votes = -1;
    /// <summary>
    /// The team the player picked or was given by autoJoinTeam or setClanGameTeam. joinGame copies
    /// it into teamID when the join request is sent.
    /// </summary>
    [NonSerialized]
    public static int teamSelection = -1;
    [NonSerialized]
    public static int teamID = -1;
    /// <summary>
    /// Per-match statistics for the local player. Awake and resetMatchStats replace this object and
    /// m_matchStats together, so both always point at the same instance.
    /// </summary>
    [NonSerialized]
    public static MatchStats matchStats;
    [SerializeField]
    private MatchStats m_matchStats;
    [NonSerialized]
    public static string opponent1 = string.Empty;
    [NonSerialized]
    public static string opponent2 = string.Empty;
    [NonSerialized]
    public static int defendingTeam = -1;
    [NonSerialized]
    public static bool isExiled;
    [NonSerialized]
    public static int leader = -1;
    /// <summary>
    /// Fixed table of 2000 slots indexed by the server's object id. instantiateObject drops ids
    /// outside it, and removeDynamicObjects replaces the whole array with an empty one.
    /// </summary>
    [NonSerialized]
    public static DynamicObject[] dynamicObjects = new DynamicObject[2000];
    [NonSerialized]
    public static Player player;
    [NonSerialized]
    public static int playerCount;
    /// <summary>
    /// Indexed by server player ID. OnConnected and disconnectFromServer allocate 255 slots; before
    /// the first connection it is null, and most methods that walk it assume it has been allocated.
    /// </summary>
    [NonSerialized]
    public static Player[] players;
    /// <summary>
    /// Sized from the team count carried in each state packet, and reallocated whenever that count
    /// changes.
    /// </summary>
    [NonSerialized]
    public static int[] teamScore;
    /// <summary>
    /// Per-team head counts. addPlayer and addTeamCounter raise them and removePlayer lowers them.
    /// Every 4 seconds Update zeroes the whole array and recounts players on teams 0 and 1 only.
    /// </summary>
    [NonSerialized]
    public static int[] teamCounter;
    [NonSerialized]
    public static int teamCount;
    [NonSerialized]
    public static int playerLimit;
    [NonSerialized]
    public static int gameType;
    [NonSerialized]
    public static int respawnLimit;
    [NonSerialized]
    public static int scoreLimit;
    [NonSerialized]
    public static bool infantryOnly;
    [NonSerialized]
    public static int headType;
    [NonSerialized]
    public static int facialHair;
    [NonSerialized]
    public static bool autoSetTeam;
    [NonSerialized]
    public static int teamKiller;
    [NonSerialized]
    public static bool gameEnded;
    [NonSerialized]
    public static bool isShowingDeathSequence;
    [NonSerialized]
    public static bool isGameRanked;
    [NonSerialized]
    public static bool isConnecting;
    [NonSerialized]
    public static bool allowKillInBaseCamp;
    /// <summary>
    /// Set on every state packet and every player spawn. Update disconnects once 10 seconds pass
    /// without one while the local player is spawned.
    /// </summary>
    [NonSerialized]
    public static float lastNetworkUpdate;
    [NonSerialized]
    public static bool joinedOnce;
    [NonSerialized]
    public static bool joinedOncePerMatch;
    /// <summary>
    /// Set when joinGame sends its request or the local player spawns. It stops duplicate join
    /// requests until showDeployScreen, respawn, beginGame or endGame clears it.
    /// </summary>
    private static bool joinedGame;
    private static int theVehicleScreen;
    /// <summary>
    /// Total match length in seconds, taken from beginGame.
    /// </summary>
    private static float gameTime;
    /// <summary>
    /// An absolute network time, not a duration: the clock reads zero when the network time reaches
    /// it. getTimeRemaining subtracts the current network time from it.
    /// </summary>
    private static float timeRemaining;
    /// <summary>
    /// The network time last seen by Update or beginGame. While it is still 0, Update turns
    /// timeRemaining from a duration into an absolute deadline.
    /// </summary>
    private static float lastNetworkTime;
    private static float gameTimer;
    private static bool isLateJoiner;
    /// <summary>
    /// Snapshot of names, teams and scores that endGame takes before it destroys the live players.
    /// </summary>
    private UnityScript.Lang.Array gameEndedPlayerList;
    private int gameWinner = -1;
    private int finalScore1 = -1;
    private int finalScore2 = -1;
    /// <summary>
    /// Set 10 seconds ahead when a death sequence starts, and to the current time by endGame.
    /// </summary>
    private float respawnTimer = -1000;
    private float endGameTimer;
    [NonSerialized]
    public static AudioSource victoryMusic;
    [NonSerialized]
    public static AudioSource defeatMusic;
    /// <summary>
    /// Limits the kill-confirm voice line in killPlayer to once every 10 seconds.
    /// </summary>
    private float killConfirmedTimer;
    /// <summary>
    /// Player slot of whoever started the running vote kick, or -1. endVoteKick uses it to send
    /// analytics only from the initiator.
    /// </summary>
    private int currentVoteKickInitiator = -1;
    private int votesNeed;
    private int kickPercentile;
    private bool isMatchMaking;
    private float slowUpdateTimer;
    private float unjoinedTimer;
    /// <summary>
    /// Checksum stored by updateAntiHack. Every 4 seconds Update recomputes it and kicks when the
    /// two differ.
    /// </summary>
    private string antiHackHash;
    /// <summary>
    /// Counts how often the server added a player carrying the local userID. A second one makes
    /// addPlayer disconnect.
    /// </summary>
    private int samePlayerCount;
    /// <summary>
    /// Set by the matchIsClosing RPC. While it is set, getDeployState reports state 4;
    /// disconnectFromServer clears it.
    /// </summary>
    private bool matchinIsClosing;
    private bool matchStarted;
    /// <summary>
    /// Time of the last server-initiated disconnect. m_ConnectToServer waits until 7 seconds have
    /// passed since then.
    /// </summary>
    private float timeSinceDisconnect;
    /// <summary>
    /// Time of the next keep-alive ping. OnConnected sets it 10 seconds ahead.
    /// </summary>
    private float pingServerTime;
    /// <summary>
    /// Seconds spent continuously in mobile-data throttle mode. Update disconnects once it passes
    /// 25.
    /// </summary>
    private float throttleTime;
    /// <summary>
    /// Update checks these six constants every frame: Floor(value × 100) must equal a fixed number
    /// (10 for 0.1f), or kickAntiHack is called. Changing any of them means changing the matching
    /// constant in Update too.
    /// </summary>
    private float antiHackValue1 = 0.1f;
    private float antiHackValue2 = 1.1f;
    private float antiHackValue3 = 0.3f;
    private float antiHackValue4 = 1.05f;
    private float antiHackValue5 = 1.2f;
    private float antiHackValue6 = 1000;
    /// <summary>
    /// Set while a folder scan or ban report runs. exilePlayer clears it only when the report came
    /// back with something other than success.
    /// </summary>
    private bool internalCheatDetect;

    /// <summary>
    /// Defaults only; Unity replaces serialized fields with inspector values after construction.
    /// </summary>
    public ClientScript()
    {
        useSignedRequests = true;
        spawnLimitAIPlayer = 30;
        itemTypeCount = 4;
    }

    /// <summary>
    /// Makes the first instance the singleton and destroys any later copies, so the statics always
    /// refer to one object. Only the surviving instance inverts the layer masks, creates matchStats
    /// and registers itself as the RPC receiver.
    /// </summary>
    public virtual void Awake()
    {
        // The implicit bool on a Unity object is false for a destroyed instance too, so a new
        // instance can take over once the old one is gone.
        if ((bool)theInstance)
            UnityEngine.Object.Destroy(gameObject);
        else
        {
            theInstance = this;
            mineDropIgnoreMask = ~mineDropIgnoreMask.value;
            objectiveIgnoreMask = ~objectiveIgnoreMask.value;
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            matchStats = new MatchStats();
            m_matchStats = matchStats;
            // After this call, server RPCs by name reach the [RPC] methods on this instance.
            NetworkFunctions.network.RegisterNetworkMethods(this);
        }
    }

    /// <summary>
    /// Looks through the folder above Application.dataPath, one file or folder at a time. Any entry
    /// whose lowercased name contains "mod" starts exilePlayer. It runs only with a user token and
    /// a known userID.
    /// </summary>
    private IEnumerator checkForMODs()
    {
        if (MSConnectionClientSide.theInstance.usertoken == string.Empty || userID == -1)
            yield break;
        internalCheatDetect = true;
        System.IO.DirectoryInfo info = null;
        info = new System.IO.DirectoryInfo(Application.dataPath);
        info = info.Parent;
        // Without that folder there is nothing to scan, and the coroutine ends with
        // internalCheatDetect already set.
        if (!info.Exists)
            yield break;
        string[] blockedApps = new string[1] { "mod" };
        int counter = 0;
        System.IO.FileInfo[] files = info.GetFiles();
        string appName = null;
        foreach (System.IO.FileInfo fileInfo in files)
        {
            appName = fileInfo.Name;
            if (isInBlockedList(appName.ToLower(), blockedApps))
                StartCoroutine(exilePlayer("MOD", false));
            ++counter;
            // Yields after every 31 entries so a large folder is spread over several frames. The
            // counter carries over from the file loop into the folder loop.
            if (counter > 30)
            {
                counter = 0;
                yield return null;
            }
        }
        System.IO.DirectoryInfo[] folders = info.GetDirectories();
        foreach (System.IO.DirectoryInfo directoryInfo in folders)
        {
            appName = directoryInfo.Name;
            if (isInBlockedList(appName.ToLower(), blockedApps))
                StartCoroutine(exilePlayer("mod hack", false));
            ++counter;
            if (counter > 30)
            {
                counter = 0;
                yield return null;
            }
        }
    }

    private IEnumerator exilePlayer(string tool, bool isTemporary)
    {
        string str = !(MSConnectionClientSide.theInstance.interfaceServerPort == 80) ? "http://" + MSConnectionClientSide.theInstance.interfaceServerName + ":" + MSConnectionClientSide.theInstance.interfaceServerPort + "/callback" : "http://" + MSConnectionClientSide.theInstance.interfaceServerName + "/callback";
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("method", "antiHack");
        wwwForm.AddField("userid", userID);
        wwwForm.AddField("token", MSConnectionClientSide.theInstance.usertoken);
        wwwForm.AddField("tool", tool);
        wwwForm.AddField("platform", AnalyticsManager.platform);
        wwwForm.AddField("app", "true");
        WWW www = new WWW(str, wwwForm);
        yield return www;
        internalCheatDetect = true;
        // The coroutine returns with the flag still set when the request has not finished or the
        // body is exactly "success". Only a finished request with any other body clears the flag
        // and logs a warning.
        if (!www.isDone || !(www.text != "success"))
            yield break;
        internalCheatDetect = false;
        LogMgr.LogWarning(LogCategory.NetworkAndGFX, "Failed to log the ban!");
    }

    /// <summary>
    /// Substring test: "mod" matches any name that contains it, such as "modlist". IndexOf here is
    /// case-sensitive, so callers lowercase the name and list entries must be lowercase. An empty
    /// list always gives false.
    /// </summary>
    private bool isInBlockedList(string name, string[] blockedList)
    {
        for (int index = 0; index < blockedList.Length; ++index)
        {
            string blockedName = blockedList[index];
            if (name.IndexOf(blockedName) > -1)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Starts a fresh statistics record and keeps the serialized mirror pointing at it.
    /// </summary>
    public virtual void resetMatchStats()
    {
        matchStats = new MatchStats();
        m_matchStats = matchStats;
    }

    /// <summary>
    /// The network timeout follows the component's enabled state. OnGameStateLoaded enables the
    /// component and disconnectFromServer disables it.
    /// </summary>
    public virtual void OnEnable() => NetworkFunctions.network.SetTimeOut(true);

    public virtual void OnDisable()
    {
        NetworkFunctions.network.SetTimeOut(false);
    }

    /// <summary>
    /// Per-frame loop. The six constant checks, the silence check and the main body form one
    /// else-if chain. When any check fires, the rest of the frame is skipped, including the clock
    /// and the game-mode update.
    /// </summary>
    public virtual void Update()
    {
        // Keeps the game menu open during the pre-game countdown unless the navigation menu is
        // already showing.
        if (isPreGameCountdownActive() && !NavMenuViewController.IsVisible())
            GameControllerScript.setGameMenuVisible(true);
        // Example: Floor(0.1f × 100) is 10, so this branch stays quiet until the field holds
        // another value.
        if ((double) Mathf.Floor(antiHackValue1 * 100) != 10.0)
        {
            MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.antiHackValue1);
        }
        else if ((double) Mathf.Floor(antiHackValue2 * 100) != 110.0)
        {
            MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.antiHackValue2);
        }
        else if ((double) Mathf.Floor(antiHackValue3 * 100) != 30.0)
        {
            MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.antiHackValue3);
        }
        else if ((double) Mathf.Floor(antiHackValue4 * 100) != 104.0)
        {
            MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.antiHackValue4);
        }
        else if ((double) Mathf.Floor(antiHackValue5 * 100) != 120.0)
        {
            MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.antiHackValue5);
        }
        else if ((double) Mathf.Floor(antiHackValue6 * 100) != 100000.0)
        {
            MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.antiHackValue6);
        }
        else if (playerIsInGame() && !SimulatedConnection.IsActive && (double) Time.time - lastNetworkUpdate > 10.0)
        {
            NetworkFunctions.network.Disconnect();
        }
        else
        {
            // Timed equipment counts down by network delta time only after the first spawn and
            // while the deploy state is InProgress. Expired items are clamped to 0 and trigger a
            // single checkEquipmentExpiration call, however many ran out.
            if (joinedOnce && getDeployState() == DeployState.InProgress)
            {
                bool expired = false;
                ItemData itemData = null;
                int length = InventoryController.equippedItemData.Length;
                for (int index = 0; index < length; ++index)
                {
                    itemData = InventoryController.equippedItemData[index];
                    if (itemData != null && itemData.expiration > 0)
                    {
                        itemData.expiration = itemData.expiration - NetworkFunctions.network.GetNetworkDeltaTime();
                        if (itemData.expiration <= 0)
                        {
                            itemData.expiration = 0;
                            expired = true;
                        }
                    }
                }
                if (expired)
                    InventoryController.theInstance.checkEquipmentExpiration();
            }
            // After more than 25 seconds without a break in mobile-data throttle mode, the client
            // drops throttling and disconnects. The return skips the rest of this frame. Leaving
            // the mode, or not being a client, resets the count.
            if (NetworkFunctions.network.isClient && NetworkFunctions.network.localThrottleMode == NetworkThrottleMode.MobileDataConnection)
            {
                throttleTime += Time.deltaTime;
                if (throttleTime > 25.0)
                {
                    throttleTime = 0;
                    NetworkFunctions.network.localThrottleMode = NetworkThrottleMode.NoThrottling;
                    NetworkFunctions.network.Disconnect();
                    return;
                }
            }
            else
                throttleTime = 0;
            if (serverID != -1 && sessionID != -1 && NetworkFunctions.network.isClient && (double) Time.time > pingServerTime)
            {
                // The ping interval is 6 seconds, or 1 second in mobile-data throttle mode. The
                // next line raises it to 10 seconds on a legacy connection, whatever the throttle
                // mode. The ping carries serverID and local Time.time.
                pingServerTime = NetworkFunctions.network.localThrottleMode != NetworkThrottleMode.MobileDataConnection ? Time.time + 6f : Time.time + 1f;
                if (RuntimeServices.EqualityOperator(NetworkFunctions.network.ConnectionType, typeof(LegacyNetworkConnection)))
                    pingServerTime = Time.time + 10f;
                NetworkFunctions.network.RPC(GameNetworkCommand.pingServer, RPCMode.Server , new object[2]
                {
          serverID,
          Time.time
                });
            }
            // Work done every 4 seconds: the integrity hash check, a recount of team heads, and an
            // equipment expiry check while a local Player record exists.
            if (serverID != -1 && sessionID != -1 && (double) Time.time - slowUpdateTimer >= 4.0)
            {
                slowUpdateTimer = Time.time;
                if (!validateAntiHack())
                    MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.ClientData);
                // Every counter is zeroed first, but only teams 0 and 1 are counted back. Players
                // with negative team IDs, and any team above 1, stay at zero until addPlayer or
                // addTeamCounter raises them.
                if (teamCounter != null)
                {
                    for (int index = 0; index < teamCounter.Length; ++index)
                        teamCounter[index] = 0;
                    foreach (Player listedPlayer in players)
                    {
                        if (!RuntimeServices.EqualityOperator(listedPlayer, null))
                        {
                            if (listedPlayer.teamID == 0)
                                ++teamCounter[0];
                            else if (listedPlayer.teamID == 1)
                                ++teamCounter[1];
                        }
                    }
                }
                if (player != null)
                    InventoryController.theInstance.checkEquipmentExpiration();
            }
            // On the first frame lastNetworkTime is still 0, so the network time is added once to
            // turn timeRemaining into an absolute deadline. beginGame sets both values together
            // after that.
            float networkTime = NetworkFunctions.network.GetNetworkTime();
            if (lastNetworkTime <= 0.0)
                timeRemaining += networkTime;
            lastNetworkTime = networkTime;
            // Whole seconds left. Example: deadline 950.0 and network time 700.4 give 249.
            int secondsLeft = (int) (timeRemaining - (double) networkTime);
            // The game mode ticks only while allowUpdate is set, the clock has not run out, the
            // match has not ended and the mode's own clock is non-negative. endTeamGame and
            // endNonTeamGame clear allowUpdate.
            if (
                GameControllerScript.gameModeController && GameControllerScript.gameModeController.allowUpdate
                && (secondsLeft >= 0 && !gameEnded && (double) GameControllerScript.gameModeController.getCurrentGameTime() >= 0.0)
            ) GameControllerScript.gameModeController.OnUpdate();
            if (currentxp < xp)
            {
                // Moves at least one point per frame, or 20 × deltaTime when that is larger. At 60
                // fps this is 1 per frame (60 XP a second); at deltaTime 0.1 it is 2. The int cast
                // truncates.
                currentxp = (int)(currentxp + (double)Mathf.Max(1f, 20f * Time.deltaTime));
                if (currentxp > xp)
                    currentxp = xp;
            }
            // The ended state lasts 5 seconds from endGame's timestamp, then clears so deploy and
            // respawn are possible again.
            if (gameEnded && (double) Time.time >= endGameTimer + 5.0)
                gameEnded = false;
        }
    }

    /// <summary>
    /// On a client, disconnects and then kills the process rather than waiting for Unity's normal
    /// shutdown. A server build skips both.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        if (NetworkFunctions.network.isServer)
            return;
        NetworkFunctions.network.Disconnect();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Picks the clan team: 0 when opponent1 is the player's clan, 1 when opponent2 is, otherwise
    /// the first empty opponent slot. With no match, a full team (checkAllowJoinTeam) or no teams,
    /// teamSelection is left unchanged; with no teams, teamSelection and teamID are cleared
    /// instead.
    /// </summary>
    public virtual void setClanGameTeam()
    {
        if (teamCount == 0)
        {
            teamSelection = -1;
            teamID = -1;
        }
        else
        {
            int clanTeam;
            if (opponent1 == clanName)
                clanTeam = 0;
            else if (opponent2 == clanName)
                clanTeam = 1;
            else if (opponent1 == string.Empty)
                clanTeam = 0;
            else if (opponent2 == string.Empty)
                clanTeam = 1;
            else
                return;
            if (!checkAllowJoinTeam(clanTeam))
                return;
            teamSelection = clanTeam;
        }
    }

    /// <summary>
    /// Outside clan matches (both opponent names empty, or opponent1 equal to "_P") everyone may
    /// join. In a clan match the player may join only if the clan is named or one opponent slot is
    /// still empty.
    /// </summary>
    public virtual bool checkAllowJoinClanGame()
    {
        if ((opponent1 != string.Empty || opponent2 != string.Empty) && opponent1 != "_P")
        {
            if (opponent1 == clanName || opponent2 == clanName || (opponent1 == string.Empty || opponent2 == string.Empty))
                return true;
        }
        else
            return true;
        return false;
    }

    /// <summary>
    /// Same mapping as setClanGameTeam without the capacity check. It gives -1 outside clan matches
    /// or when both slots hold other clans.
    /// </summary>
    public virtual int getClanTeam()
    {
        if ((opponent1 != string.Empty || opponent2 != string.Empty) && opponent1 != "_P")
        {
            if (opponent1 == clanName)
                return 0;
            if (opponent2 == clanName)
                return 1;
            if (opponent1 == string.Empty)
                return 0;
            if (opponent2 == string.Empty)
                return 1;
        }
        return -1;
    }

    /// <summary>
    /// Clan matches always enforce the per-team cap from getTeamSlots. Other matches enforce it
    /// only with two or more teams and a LobbyController.role of 0 or less. A team number other
    /// than 0 is measured against teamCounter[1].
    /// </summary>
    public virtual bool checkAllowJoinTeam(int theTeam)
    {
        int teamSlots = getTeamSlots();
        if (!checkAllowJoinClanGame())
            return false;
        if ((opponent1 != string.Empty || opponent2 != string.Empty) && opponent1 != "_P")
        {
            if ((theTeam == 0 && teamCounter[0] >= teamSlots) || (theTeam == 1 && teamCounter[1] >= teamSlots))
                return false;
        }
        else if (teamCount >= 2 && LobbyController.role <= 0 && ((theTeam == 0 ? (teamCounter[0] >= teamSlots ? 1 : 0) : (teamCounter[1] >= teamSlots ? 1 : 0)) != 0))
            return false;
        return true;
    }

    /// <summary>
    /// Clan matches allow the even share Ceil(playerLimit / teamCount). Elsewhere the cap is the
    /// smallest team's count plus 3 while more than 10 seconds of pre-game countdown remain, or
    /// plus 2 otherwise, never above the even share. Example: limit 16 across 2 teams gives a share
    /// of 8; with counts 5 and 3 in play, 3 + 2 = 5.
    /// </summary>
    public virtual int getTeamSlots()
    {
        float maxSlots = Mathf.Ceil(1f * playerLimit / teamCount);
        if ((opponent1 != string.Empty || opponent2 != string.Empty) && opponent1 != "_P")
            return (int)maxSlots;
        int slots = playerLimit;
        for (int index = 0; index < teamCounter.Length; ++index)
            slots = Mathf.Min(slots, teamCounter[index]);
        // getTimeRemaining exceeds gameTime only before the match clock starts, so this is true
        // only with more than 10 seconds of countdown left.
        if (getTimeRemaining() - 10f > gameTime)
            slots += 3;
        else
            slots += 2;
        if (slots > maxSlots)
            slots = (int)maxSlots;
        return slots;
    }

    /// <summary>
    /// A player counts as remaining while his deaths do not exceed respawnLimit. Example: with a
    /// limit of 2, a player with 2 deaths still counts and one with 3 does not.
    /// </summary>
    public virtual int getRemainingPlayers(int teamID)
    {
        int numberOfPlayers = 0;
        foreach (Player player in players)
        {
            if (player != null && player.teamID == teamID && player.deaths <= respawnLimit)
                ++numberOfPlayers;
        }
        return numberOfPlayers;
    }

    /// <summary>
    /// True only when a team is chosen (or there is at most one team), the match has not ended, no
    /// death sequence is running, the player is not a late joiner, has not joined yet and has a
    /// player ID.
    /// </summary>
    public virtual bool getJoinGame()
    {
        bool mustPickTeam = teamSelection == -1;
        if (mustPickTeam)
            mustPickTeam = teamCount > 1;
        if (!(!mustPickTeam && !gameEnded && (!isShowingDeathSequence && !isLateJoiner && (!joinedGame && playerID >= 0))))
            return false;
        return true;
    }

    /// <summary>
    /// Waits out the reconnect gap, stores the session parameters, starts the arena download and
    /// level load, and opens the connection with this class's callbacks for connect, disconnect,
    /// world state and per-player state. The last argument is true only for map 14.
    /// </summary>
    virtual public IEnumerator m_ConnectToServer(
      string address,
      int port,
      int gameSession,
      int theMapID)
    {
        // Example: disconnected by the server at t=100 and called at t=103, it waits 4 seconds.
        // The loop rechecks in case a later disconnect moved the mark.
        while ((double) Time.time < timeSinceDisconnect + 7.0)
            yield return new WaitForSeconds(
              timeSinceDisconnect + 7f - Time.time);
        LobbyController.gameScreen = 0;
        serverAddress = address;
        serverPort = port;
        sessionID = gameSession;
        mapID = theMapID;
        // Map 14 is logged as a base camp join; other non-negative maps as a normal session join.
        if (mapID == 14)
            AnalyticsManager.logProgress(AnalyticsManager.GameProgress.SessionJoinedBaseCamp);
        else if (mapID >= 0)
            AnalyticsManager.logProgress(AnalyticsManager.GameProgress.SessionJoined);
        NavMenuViewController.downloadArenaScreen(mapID);
        StartCoroutine(LobbyController.theInstance.loadLevelAsset(mapID));
        // A "_us" part of the host name is swapped for the lobby's region code before connecting.
        NetworkFunctions.network.Connect(address.Replace("_us", "_" + LobbyController.regionCode), port, new GameNetworkEventListener(OnConnected), new GameNetworkDisconnectedEventListener(OnDisconnected), new GameNetworkStateUpdateEventListener(OnSerializeNetwork), new GameNetworkStateUpdateEventListener(OnSerializeNetworkUser), mapID == 14);
    }

    public static void ConnectToServer(
      string address,
      int port,
      int gameSession,
      int theMapID)
    {
        theInstance.StartCoroutine(theInstance.m_ConnectToServer(address, port, gameSession, theMapID));
    }

    /// <summary>
    /// Always false on map 14, even while connected. Elsewhere true while a connection is up or
    /// being attempted.
    /// </summary>
    public static bool isConnected()
    {
        if (mapID == 14)
            return false;
        return NetworkFunctions.network.isClient || isConnecting;
    }

    /// <summary>
    /// Formats seconds as minutes and two-digit seconds: 125 gives "2:05" and 60 gives "1:00".
    /// Negative input gives "0:00". Integer division already floors the minutes.
    /// </summary>
    public static string formatTime(int theTime)
    {
        if (theTime < 0)
            return "0:00";
        int seconds = theTime - theTime / 60 * 60;
        string secondsText;
        if (seconds < 10)
            secondsText = "0" + seconds;
        else
            secondsText = string.Empty + seconds;
        return Mathf.Floor(theTime / 60) + ":" + secondsText;
    }

    /// <summary>
    /// Needs a session, matchStarted set by beginGame, an unfinished match and a map other than 14.
    /// It then stays true while the clock has not run out, or past zero while the bomb timer still
    /// runs.
    /// </summary>
    public static bool getGameStarted()
    {
        if (sessionID == -1 || !theInstance.matchStarted)
            return false;
        int secondsLeft = (int)(timeRemaining - (double)NetworkFunctions.network.GetNetworkTime());
        return !gameEnded && mapID != 14 && (secondsLeft >= 0 || ObjectiveBased_GameMode.bombExplodingTime > 0);
    }

    /// <summary>
    /// Skips when the local controller already exists and is this client's, or when no team is set,
    /// teams exist and the selected team is full. Then maps teamSelection to a type ID: -1 keeps
    /// theTypeID, 0 gives 0 and any other value gives 1.
    /// </summary>
    public virtual void joinGame()
    {
        if ((bool)GameControllerScript.thePlayerController && GameControllerScript.thePlayerController.networkPlayerScript.isMine() || teamID == -1 && teamCount != 0 && !checkAllowJoinTeam(teamSelection))
            return;
        if (teamSelection == -1)
            joinGame(theTypeID);
        else if (teamSelection == 0)
            joinGame(0);
        else
            joinGame(1);
    }

    /// <summary>
    /// Integer mean of the levels of occupied slots, or -1 with fewer than five players. Example:
    /// levels 10, 12, 14, 15, 20 give 71 / 5 = 14.
    /// </summary>
    public virtual int getAveragePlayerLevels()
    {
        int count = 0;
        int totalLevels = 0;
        foreach (Player player in players)
        {
            if (player != null)
            {
                totalLevels += player.level;
                ++count;
            }
        }
        return count >= 5 ? totalLevels / count : -1;
    }

    /// <summary>
    /// Sends the join request. It refuses without a player ID, after a join, before a team is
    /// chosen in team modes, or between a match end and the next beginGame. A type of -1 becomes 0,
    /// and teamSelection becomes teamID.
    /// </summary>
    public virtual void joinGame(int typeID)
    {
        if (playerID == -1 || joinedGame)
            return;
        if (teamSelection == -1 && teamCount > 0)
            return;
        if (!matchStarted && gameEnded)
            return;
        theTypeID = typeID;
        if (theTypeID == -1)
            theTypeID = 0;
        teamID = teamSelection;
        joinedGame = true;
        int weaponType;
        // The weapon type comes from equipped slot 0. Type 5 and an empty slot are both sent as 0.
        if (InventoryController.equipedItems[0] != null)
        {
            weaponType = InventoryController.equipedItems[0].weaponType;
            if (weaponType == 5)
                weaponType = 0;
        }
        else
            weaponType = 0;
        NetworkChatScript.theInstance.setChatFocusIfEmpty(false);
        if (signedData == null)
            return;
        // The level sent is derived from the signed XP, so level and XP always agree in the
        // request.
        NetworkFunctions.network.RPC(GameNetworkCommand.joinGame, RPCMode.Server, new object[9]
        {
      serverID,
      signedData.displayName,
      signedData.clan,
      theTypeID,
      weaponType,
      teamID,
      ProgressionController.getLevel(signedData.xp),
      signedData.xp,
      signedData.key
        });
    }

    /// <summary>
    /// Prints the team's role only in round-based modes once setDefendingTeam has given a defending
    /// team.
    /// </summary>
    public virtual void displayTeamType()
    {
        if (GameControllerScript.gameModeController.gameMode.rounds <= 0 || defendingTeam == -1)
            return;
        if (defendingTeam == teamID)
            GameControllerScript.printMessage(Language.getText("HUD", "Your team is DEFENDING!"), Color.yellow);
        else
            GameControllerScript.printMessage(Language.getText("HUD", "Your team is ATTACKING!"), Color.yellow);
    }

    /// <summary>
    /// The item list arrives as base64. Convert.FromBase64String throws a FormatException on
    /// invalid text. Parsing runs as a coroutine on InventoryController.
    /// </summary>
    [RPC]
    public virtual void playerEquipedItems(int thePlayerID, string s)
    {
        if (thePlayerID < 0 || thePlayerID >= players.Length)
            return;
        byte[] buffer = Convert.FromBase64String(s);
        StartCoroutine(InventoryController.theInstance.updatePlayerEquipedItems(players[thePlayerID], new BinaryStream(buffer), true));
    }

    /// <summary>
    /// Forwards a deploy to the owning player's controller. Unknown slots and players without a
    /// spawned controller are ignored.
    /// </summary>
    [RPC]
    public virtual void deployObject(
      int id,
      int networkID,
      int itemID,
      int health,
      Vector3 targetPoint,
      Quaternion targetRotation,
      int targetPlayerID)
    {
        if (id >= players.Length || id < 0)
            return;
        Player player = players[id];
        if (player == null || player.networkPlayerController == null)
            return;
        player.networkPlayerController.deployObject(networkID, itemID, health, targetPoint, targetRotation, targetPlayerID);
    }

    /// <summary>
    /// The slot is cleared before "pickedup" is sent, so the id is free even if the receiver
    /// destroys the object.
    /// </summary>
    [RPC]
    public virtual void pickupPackage_Client(int packageID)
    {
        DynamicObject dynamicObject = null;
        DynamicObject[] dynamicObjects = ClientScript.dynamicObjects;
        if (packageID < 0 || packageID >= dynamicObjects.Length)
            return;
        dynamicObject = dynamicObjects[packageID];
        if (dynamicObject == null)
            return;
        ClientScript.dynamicObjects[packageID] = null;
        dynamicObject.spawnable.SendMessage("pickedup");
    }

    /// <summary>
    /// Creates or reuses the local object for a server object id. It first looks for a scene arena
    /// object with the same networkID, then places the object and records it in dynamicObjects. The
    /// server side ignores this RPC.
    /// </summary>
    [RPC]
    public virtual void instantiateObject(
      Vector3 position,
      Quaternion rotation,
      int id,
      int networkID,
      int itemID,
      string tagName,
      int ownerID,
      int health,
      int teamID,
      int state,
      int objectiveState,
      float timeAlive,
      bool isObjective)
    {
        if (NetworkFunctions.network.isServer)
            return;
        // itemID -1 means a generic object with no inventory item; anything below that is
        // rejected.
        if (id < 0 || id >= ClientScript.dynamicObjects.Length || itemID < -1)
            return;
        Vector3 spawnPosition = position;
        RaycastHit hitInfo = new RaycastHit();
        // Snaps items to the ground: the ray starts 0.5 above the given position and reaches 1.5
        // down, so only a surface at most 1.0 below the position moves it.
        if (itemID != -1 && Physics.Raycast(position + new Vector3(0.0f, 0.5f, 0.0f), new Vector3(0.0f, -1f, 0.0f), out hitInfo, 1.5f, GameControllerScript.theInstance.exitVehicleIgnoreMask.value))
            spawnPosition = hitInfo.point;
        ArenaObject arenaObject = null;
        if (networkID != -1)
        {
            foreach (ArenaObject candidate in ArenaObject.list)
            {
                // A candidate matches when it has the networkID and is either a scene original or
                // spawns this item. An already instantiated match makes the whole RPC a no-op, so
                // a repeated message does not spawn twice.
                if ((bool)candidate && candidate.networkID == networkID && ((bool)candidate.originalObject || candidate.spawnItemID == itemID))
                {
                    if (candidate.isInstantiated)
                        return;
                    candidate.isInit = true;
                    candidate.isInstantiated = true;
                    arenaObject = candidate;
                    break;
                }
            }
        }
        ItemScript itemScript = null;
        SpawnableObject spawnableObject = null;
        // A scene original is reused in place. init runs before ownerID, health and timeAlive are
        // written, so the server's values replace whatever init sets.
        if ((bool)arenaObject && (bool)arenaObject.originalObject)
        {
            spawnableObject = arenaObject.localObject;
            spawnableObject.arenaObject = arenaObject;
            spawnableObject.state = state;
            spawnableObject.id = id;
            spawnableObject.teamID = teamID;
            spawnableObject.tagName = tagName;
            if (typeof(ObjectiveObject).IsAssignableFrom(spawnableObject.GetType()))
            {
                (spawnableObject as ObjectiveObject).objectiveState = (ObjectiveState)objectiveState;
                GameModeController.addObjective(spawnableObject as ObjectiveObject);
            }
            spawnableObject.transform.position = spawnPosition;
            spawnableObject.transform.rotation = rotation;
            spawnableObject.gameObject.SetActive(true);
            spawnableObject.init();
            spawnableObject.ownerID = ownerID;
            spawnableObject.health = health;
            // timeAlive arrives as seconds left and is stored as an absolute Time.time, truncated.
            // Example: Time.time 100.7 and 30 seconds give 130.
            spawnableObject.timeAlive = (int)(Time.time + (double)timeAlive);
        }
        else
        {
            // With no item, a bare objective or spawnable is instantiated, depending on the
            // objective flag.
            if (itemID == -1)
                spawnableObject = isObjective ? UnityEngine.Object.Instantiate<ObjectiveObject>(InventoryController.theInstance.genericObjective, spawnPosition, rotation) : UnityEngine.Object.Instantiate<SpawnableObject>(InventoryController.theInstance.genericSpawnable, spawnPosition, rotation);
            else if (arenaObject == null || !(bool)arenaObject.localObject)
            {
                itemScript = InventoryController.theInstance.masterItemList[itemID];
                // When the server marks the object as an objective but the item's prefab is not
                // one, the generic objective is written into the master item list entry, so later
                // spawns of that item use it too.
                if (isObjective && !typeof(ObjectiveObject).IsAssignableFrom(itemScript.spawnable.GetType()))
                    itemScript.spawnable = InventoryController.theInstance.genericObjective;
                spawnableObject = DynamicObjectPooler.SpawnOperable(itemScript, spawnPosition, rotation);
                spawnableObject.controllerScriptName = spawnableObject.getOperableScriptName();
                InventoryController.theInstance.downloadItem(itemScript.getInventoryItem());
            }

            else
            {
                if ((bool)arenaObject)
                {
                    spawnableObject = arenaObject.localObject;
                    if (spawnableObject.controllerScriptName == string.Empty)
                        spawnableObject.controllerScriptName = spawnableObject.getOperableScriptName();
                }
            }
            // The arena object keeps a reference to whichever local object was chosen, so
            // removeDynamicObjects and later messages can find it.
            if ((bool)arenaObject)
                arenaObject.localObject = spawnableObject;
            spawnableObject.arenaObject = arenaObject;
            spawnableObject.itemID = itemID;
            spawnableObject.state = state;
            spawnableObject.id = id;
            spawnableObject.teamID = teamID;
            spawnableObject.tagName = tagName;
            if (typeof(ObjectiveObject).IsAssignableFrom(spawnableObject.GetType()))
                (spawnableObject as ObjectiveObject).objectiveState = (ObjectiveState)objectiveState;
            spawnableObject.ownerID = ownerID;
            spawnableObject.health = health;
            spawnableObject.timeAlive = (int)(Time.time + timeAlive);
        }
        DynamicObject dynamicObject = new DynamicObject();
        dynamicObject.id = id;
        dynamicObject.tag = tagName;
        dynamicObject.owner = ownerID;
        dynamicObject.objective = isObjective;
        // Only real items get an inventory entry; generic objects leave item unset.
        if (itemID > -1)
            dynamicObject.item = InventoryController.itemList[itemID];
        dynamicObject.health = health;
        dynamicObject.teamID = teamID;
        dynamicObject.spawnable = spawnableObject;
        ClientScript.dynamicObjects[id] = dynamicObject;
        GameSettingsController.updateObjectQuality(dynamicObject.spawnable.gameObject);
    }

    /// <summary>
    /// Empties the object table. Players seated in operables are ejected at the operable's position
    /// first. Objects tied to a scene arena object are kept and marked not instantiated so
    /// instantiateObject can reuse them; all others are destroyed. Registered objectives are
    /// cleared as well.
    /// </summary>
    public static void removeDynamicObjects()
    {
        PlayerController thePlayerController = null;
        OperableSeat operableSeat = null;
        OperableController operableController = null;
        Transform operableTransform = null;
        foreach (DynamicObject dynamicObject in dynamicObjects)
        {
            if (dynamicObject != null && dynamicObject.spawnable != null)
            {
                operableController = (OperableController)dynamicObject.spawnable.GetComponent(typeof(OperableController));
                if ((bool)operableController)
                {
                    operableTransform = operableController.transform;
                    foreach (OperableSeat seat in operableController.seats)
                    {
                        operableSeat = seat;
                        if ((bool)operableSeat)
                        {
                            thePlayerController = operableSeat.playerController;
                            if ((bool)thePlayerController)
                                thePlayerController.OnExit(operableTransform.position, operableTransform.rotation, true);
                        }
                    }
                }
                if ((bool)dynamicObject.spawnable.arenaObject)
                    dynamicObject.spawnable.arenaObject.isInstantiated = false;
                else
                    UnityEngine.Object.Destroy(dynamicObject.spawnable.gameObject);
            }
        }
        dynamicObjects = new DynamicObject[2000];
        GameModeController.clearObjectives();
    }

    /// <summary>
    /// Returns the stored defending team as a float, -1 when none is set.
    /// </summary>
    public virtual float getDefendingTeam() => defendingTeam;

    /// <summary>
    /// Gives team 1 when team 0 defends, and team 0 in every other case, including -1.
    /// </summary>
    public virtual float getAttackingTeam() => defendingTeam != 0 ? 0.0f : 1f;

    /// <summary>
    /// Returns the player ID at a rank. sortOrder starts as the score, and in team modes players
    /// without a team lose 20000 so they sort after everyone else. PlayerScoreSorter decides the
    /// order. A rank past the end gives -1.
    /// </summary>
    public virtual int getPlayerIDByScore(int index)
    {
        UnityScript.Lang.Array scoredPlayers = new UnityScript.Lang.Array();
        foreach (Player player in players)
        {
            if (player != null)
            {
                player.sortOrder = player.score;
                if (teamCount > 0 && player.teamID < 0)
                    player.sortOrder = player.sortOrder - 20000;
                scoredPlayers.Add(player);
            }
        }
        Player[] sortArray = (Player[])scoredPlayers.ToBuiltin(typeof(Player));
        Array.Sort(sortArray, new PlayerScoreSorter());
        return index >= sortArray.Length ? -1 : sortArray[index].id;
    }

    /// <summary>
    /// Seconds until the deadline; negative after the clock runs out.
    /// </summary>
    public virtual float getTimeRemaining() => timeRemaining - NetworkFunctions.network.GetNetworkTime();

    /// <summary>
    /// Elapsed match time. Example: gameTime 600 with 450 seconds left gives 150.
    /// </summary>
    public virtual float getCurrentGameTime() => gameTime - (timeRemaining - NetworkFunctions.network.GetNetworkTime());

    public virtual float getTotalTime() => gameTime;

    /// <summary>
    /// The deadline is set above gameTime while a countdown runs. Example: beginGame with totalTime
    /// 600 and timeLeft 615 gives 15 seconds of countdown.
    /// </summary>
    public virtual bool isPreGameCountdownActive() => getTimeRemaining() > gameTime;

    /// <summary>
    /// Counts occupied slots, excluding players whose team ID is -2 or -3.
    /// </summary>
    public virtual int getPlayersInMatch()
    {
        int length = players.Length;
        int playersInMatch = 0;
        for (int index = 0; index < length; ++index)
        {
            Player player = players[index];
            if (player != null && player.teamID != -2 && player.teamID != -3)
                ++playersInMatch;
        }
        return playersInMatch;
    }

    /// <summary>
    /// Like getPlayersInMatch, but also requires a spawned controller or deaths not above
    /// respawnLimit.
    /// </summary>
    public virtual int getRemainingPlayers()
    {
        int length = players.Length;
        int remainingPlayers = 0;
        for (int index = 0; index < length; ++index)
        {
            Player player = players[index];
            if (player != null && (player.teamID != -2 && player.teamID != -3 && ((bool)player.networkPlayerController || player.deaths <= respawnLimit)))
                ++remainingPlayers;
        }
        return remainingPlayers;
    }

    /// <summary>
    /// Returns the first such player in slot order, or null.
    /// </summary>
    public virtual Player getRemainingPlayer()
    {
        int length = players.Length;
        for (int index = 0; index < length; ++index)
        {
            Player candidate = players[index];
            if (candidate != null && (candidate.teamID != -2 && candidate.teamID != -3 && ((bool)candidate.networkPlayerController || candidate.deaths <= respawnLimit)))
                return candidate;
        }
        return null;
    }

    /// <summary>
    /// Returns the team of the first player in slot order who has a team (0 or above) and is still
    /// alive or within the respawn limit, or -1.
    /// </summary>
    public virtual int getRemainingTeam()
    {
        int length = players.Length;
        for (int index = 0; index < length; ++index)
        {
            Player player = players[index];
            if (player != null && player.teamID > -1 && ((bool)player.networkPlayerController || player.deaths <= respawnLimit))
                return player.teamID;
        }
        return -1;
    }

    /// <summary>
    /// With no teams it gives 1. Otherwise it counts teams that still have a player who is spawned
    /// or within the respawn limit. Every assigned teamID must be below teamCount, because it
    /// indexes the per-team array.
    /// </summary>
    public virtual int getRemainingTeams()
    {
        if (teamCount == 0)
            return 1;
        int[] playersPerTeam = new int[teamCount];
        int teamsRemaining = 0;
        int playerIndex = 0;
        for (int length = players.Length; playerIndex < length; ++playerIndex)
        {
            Player player = players[playerIndex];
            if (player != null && player.teamID > -1 && ((bool)player.networkPlayerController || player.deaths <= respawnLimit))
                ++playersPerTeam[player.teamID];
        }
        int teamIndex = 0;
        for (int length = playersPerTeam.Length; teamIndex < length; ++teamIndex)
        {
            if (playersPerTeam[teamIndex] > 0)
                ++teamsRemaining;
        }
        return teamsRemaining;
    }

    /// <summary>
    /// Only with a respawn limit. True when at most one player remains, or in team modes when at
    /// most one team remains while both team counters are above zero. &amp;&amp; binds before ||,
    /// so the team case is grouped on its own.
    /// </summary>
    public virtual bool isEliminated() => respawnLimit != -1 && (teamCount > 1 && getRemainingTeams() <= 1 && teamCounter[0] > 0 && teamCounter[1] > 0 || getRemainingPlayers() <= 1);

    public virtual bool isTimeExpired() => (double) getTimeRemaining() <= 0.0;

    /// <summary>
    /// Strictly greater than the running best, starting from 0. Ties keep the lower team, and when
    /// every score is 0 or less it gives -1.
    /// </summary>
    public virtual int getTopScoringTeam()
    {
        int topScore = 0;
        int topTeam = -1;
        if (teamCount <= 0)
            return -1;
        for (int index = 0; index < teamScore.Length; ++index)
        {
            if (teamScore[index] > topScore)
            {
                topScore = teamScore[index];
                topTeam = index;
            }
        }
        return topTeam;
    }

    /// <summary>
    /// Target score required to win. Each new best is compared with the previous best seen so far
    /// in array order. When the gap is under minScoreDifference, the target becomes previous best
    /// plus that difference. The result is the largest of that, scoreLimit and minScoreDifference.
    /// Example: teams [48, 50], minimum 5, limit 50: 50 - 48 = 2 &lt; 5, so the target is 53.
    /// </summary>
    public virtual int getScoreLimit(int minScoreDifference)
    {
        int topScore = -1000;
        int requiredScore = 0;
        // Free-for-all uses player scores, needing a strictly higher score to move the best. Team
        // modes use teamScore, where an equal score also moves it.
        if (teamCount == 0)
        {
            foreach (Player player in players)
            {
                if (player != null && player.score > (double) topScore)
                {
                    if (player.score - topScore < minScoreDifference)
                        requiredScore = topScore + minScoreDifference;
                    topScore = player.score;
                }
            }
        }
        else
        {
            foreach (int score in teamScore)
            {
                if (score >= topScore)
                {
                    if (score - topScore < minScoreDifference)
                        requiredScore = topScore + minScoreDifference;
                    topScore = score;
                }
            }
        }
        return Mathf.Max(requiredScore, scoreLimit, minScoreDifference);
    }

    /// <summary>
    /// Same walk as getScoreLimit, but the best starts at 0, so negative scores are ignored.
    /// Returns whether the best has reached the target. Example: scores [49, 50], minimum 2, limit
    /// 50: the target is 51, so 50 is not enough.
    /// </summary>
    public virtual bool isScoreLimit(int minScoreDifference)
    {
        int topScore = 0;
        int requiredScore = 0;
        if (teamCount == 0)
        {
            foreach (Player player in players)
            {
                if (player != null && player.score > (double) topScore)
                {
                    if (player.score - topScore < minScoreDifference)
                        requiredScore = topScore + minScoreDifference;
                    topScore = player.score;
                }
            }
        }
        else
        {
            foreach (int score in teamScore)
            {
                if (score >= topScore)
                {
                    if (score - topScore < minScoreDifference)
                        requiredScore = topScore + minScoreDifference;
                    topScore = score;
                }
            }
        }
        return topScore >= Mathf.Max(requiredScore, scoreLimit, minScoreDifference);
    }

    public static void connectToGameSession(BinaryStream b) => theInstance.m_connectToGameSession(b);

    /// <summary>
    /// Reads, in this order, an int16 session, a string address, an int32 port, a byte map and a
    /// byte game type. The sender must write them in the same order. The local mapID and gameType
    /// shadow the statics, which are not changed here.
    /// </summary>
    private void m_connectToGameSession(BinaryStream b)
    {
        sessionID = b.ReadInt16();
        LogMgr.Log(LogCategory.NetworkAndGFX, "Auto joining session " + sessionID);
        string address = b.ReadString();
        int port = b.ReadInt32();
        int mapID = b.ReadByte();
        int gameType = b.ReadByte();
        // A pending map-14 request that gets another map closes the game and disconnects instead
        // of joining. Either way the request is cleared.
        if (requestedMapID != mapID && requestedMapID == 14)
        {
            LogMgr.LogWarning("Rejoining Base Camp. Wrong map: " + mapID);
            StartCoroutine(LobbyController.theInstance.closeGame());
            disconnectFromServer();
            requestedMapID = -1;
        }
        else
        {
            requestedMapID = -1;
            LobbyController.joinSession(address, port, sessionID, mapID, gameType, true);
        }
    }

    /// <summary>
    /// Reads the new XP and re-hashes at once, because the hash includes xp and Update's 4-second
    /// check would kick otherwise. It clamps the shown XP down if it is now higher, and updates the
    /// open profile when that profile is the player's own.
    /// </summary>
    public static void updateXP(BinaryStream b)
    {
        xp = b.ReadInt32();
        theInstance.updateAntiHack();
        // In the portal login mode, XP and level are also reported through an external JavaScript
        // call.
        if (LobbyController.loginMode == LoginMode.Kongregate)
            Application.ExternalEval("kongregate.stats.submit('XP', " + xp + ");" + ("kongregate.stats.submit('Level', " + ProgressionController.getLevel(xp)) + ");");
        reportedxp = xp;
        if (currentxp > xp)
            currentxp = xp;
        if (LobbyController.profileUserID != userID)
            return;
        LobbyController.profileXP = xp;
        LobbyController.theInstance.updateAntiHack();
    }

    public virtual void updateAntiHack() => antiHackHash = getAntiHackHash();

    public virtual bool validateAntiHack() => antiHackHash == getAntiHackHash();

    /// <summary>
    /// The checksum covers a fixed salt, xp + userID, and both ban flags. Any change to these
    /// fields must be followed by updateAntiHack, or validateAntiHack fails.
    /// </summary>
    private string getAntiHackHash() => RCUtils.checksum("ANTI_HACK_SALT" + (object)(xp + userID) + (object)MSConnectionClientSide.permanentBan + (object)MSConnectionClientSide.receivedBanList);

    [RPC]
    public virtual void setDefendingTeam(int theDefendingTeam)
    {
        LogMgr.Log(LogCategory.NetworkAndGFX, "Defending: " + theDefendingTeam);
        defendingTeam = theDefendingTeam;
    }

    [RPC]
    public virtual void voteKickFailed(int error)
    {
        // The server's int is cast to VoteKickError unchecked, so unknown codes pass through as
        // plain numbers.
        VoteKickError voteKickError = (VoteKickError) error;
        LogMgr.LogWarning("voteKickFailed: " + voteKickError);
        VotekickController.OnVoteKickFailed(voteKickError);
    }

    /// <summary>
    /// Starts the vote UI. The initiator slot must be valid. The target is found by user ID, not by
    /// slot, and its name is shown; when no player has that user ID, no vote UI opens. When this
    /// client started the vote, one of its remaining votes is used.
    /// </summary>
    [RPC]
    public virtual void beginVoteKick(
      int initiator_playerID,
      int playerToKickUserID,
      int voteKickReasonID,
      int neededToKick,
      float voteKickTime)
    {
        if (initiator_playerID < 0 || initiator_playerID >= players.Length)
            return;
        if (initiator_playerID == playerID)
            --votes;
        currentVoteKickInitiator = initiator_playerID;
        string kickTargetName = string.Empty;
        bool kickTargetFound = false;
        foreach (Player player in players)
        {
            if (player != null && player.userID == playerToKickUserID)
            {
                kickTargetName = player.playerName;
                kickTargetFound = true;
                break;
            }
        }
        if (!kickTargetFound)
            return;
        votesNeed = neededToKick;
        VotekickController.OnVoteKickStarted(kickTargetName, players[initiator_playerID].playerName, voteKickReasonID, neededToKick, voteKickTime, initiator_playerID == playerID);
    }

    [RPC]
    public virtual void receivedVotes(int kick, int dontKick)
    {
        VotekickController.OnVoteProgress(kick, dontKick);
        // Kick share rounded to tens of percent. Example: 3 of 7 needed gives 0.43 × 10 = 4.3,
        // rounded to 4, so 40.
        kickPercentile = (int)((double)Mathf.Round((float)(1 * (double)kick / votesNeed * 10.0)) * 10.0);
    }

    [RPC]
    public virtual void endVoteKick(bool decision)
    {
        // Only the player who started the vote sends the outcome to analytics.
        if (currentVoteKickInitiator == playerID)
        {
            if (decision)
                AnalyticsManager.submitDataPoint(DataPointType.VoteKick_Yes);
            else
                AnalyticsManager.submitDataPoint(DataPointType.VoteKick_No);
        }
        currentVoteKickInitiator = -1;
        VotekickController.OnVoteKickEnded(decision);
    }

    /// <summary>
    /// Receives the two opponent names and the round number. Null names become empty strings. The
    /// match counts as ranked unless both names are "_P". In a clan match the clan team is picked,
    /// and the match-loaded hook runs only if the component is already enabled.
    /// </summary>
    [RPC]
    public virtual void setOpponents(string opponent1, string opponent2, int round)
    {
        ClientScript.opponent1 = opponent1;
        ClientScript.opponent2 = opponent2;
        if (string.IsNullOrEmpty(ClientScript.opponent1))
            ClientScript.opponent1 = string.Empty;
        if (string.IsNullOrEmpty(ClientScript.opponent2))
            ClientScript.opponent2 = string.Empty;
        AchievementController.isGameRanked = !(ClientScript.opponent1 == "_P") || !(ClientScript.opponent2 == "_P");
        GameModeController.round = round;
        LogMgr.Log(LogCategory.NetworkAndGFX, "Round: " + (round + 1));
        if ((ClientScript.opponent1 != string.Empty || ClientScript.opponent2 != string.Empty) && ClientScript.opponent1 != "_P")
            setClanGameTeam();
        if (enabled)
            GameControllerScript.OnMatchLoaded();
        MatchViewController.instance.SetTeamNames();
    }

    /// <summary>
    /// Sent when the server has delivered the game state. Outside a match the client disconnects.
    /// Inside, it prunes and initializes scene arena objects as requested, enables the component,
    /// runs the match-loaded hook and reports the player ready. The order matters because the
    /// server waits for the ready message.
    /// </summary>
    [RPC]
    public virtual void OnGameStateLoaded(
      bool lateJoiner,
      bool arenaObjectsInitialized)
    {
        if (lateJoiner)
        {
            isLateJoiner = true;
            autoSetTeam = false;
        }
        else
            isLateJoiner = false;
        LogMgr.Log(LogCategory.NetworkAndGFX, "Game State Loaded: Late=" + lateJoiner + ", arenaObjectsInitialized=" + arenaObjectsInitialized);
        if (!NavMenuViewController.IsInMatch())
        {
            NetworkFunctions.network.Disconnect();
        }
        else
        {
            GameSettingsController.qualitySwitches = 1;
            // Backward loops keep indexes valid while entries are removed.
            for (int index = ArenaObject.list.Count - 1; index >= 0; --index)
            {
                if (ArenaObject.list[index] == null)
                    ArenaObject.list.RemoveAt(index);
            }
            ArenaObject arenaObject = null;
            // When the server says arena objects are not yet initialized, this client initializes
            // them and reports back. Entries with no original object are destroyed after
            // initialize.
            if (!arenaObjectsInitialized)
            {
                bool initialized = false;
                Dictionary<int, bool> seenNetworkIDs = new Dictionary<int, bool>();
                for (int arenaIndex = ArenaObject.list.Count - 1; arenaIndex >= 0; --arenaIndex)
                {
                    arenaObject = ArenaObject.list[arenaIndex];
                    if (arenaObject != null && arenaObject.networkID >= 0)
                    {
                        // A repeated networkID sets every entry with that ID to null, including
                        // the one seen earlier, which may already be initialized. Those slots stay
                        // in the list as nulls.
                        if (seenNetworkIDs.ContainsKey(arenaObject.networkID))
                        {
                            LogMgr.LogError(LogCategory.NetworkAndGFX, "Duplicate networkID found for arena object: " + arenaObject.name + " (" + arenaObject.networkID + ")");
                            for (int otherIndex = ArenaObject.list.Count - 1; otherIndex >= 0; --otherIndex)
                            {
                                ArenaObject duplicate = ArenaObject.list[otherIndex];
                                if (duplicate != null && duplicate.networkID == arenaObject.networkID)
                                    ArenaObject.list[otherIndex] = null;
                            }
                            arenaObject = null;
                        }
                        else
                            seenNetworkIDs[arenaObject.networkID] = true;
                    }
                    if (arenaObject != null && !arenaObject.isInit)
                    {
                        initialized = true;
                        arenaObject.initialize();
                        if (arenaObject.originalObject == null)
                            arenaObject.destroy();
                    }
                }
                // The done message goes out when something was initialized or the list is empty,
                // so the server is not left waiting for a client with no arena objects.
                if (initialized || ArenaObject.list.Count == 0)
                    NetworkFunctions.network.RPC(GameNetworkCommand.arenaObjectInitializationDone, RPCMode.Server);
            }
            else
            {
                // The server already initialized the objects, so only the local objects without a
                // scene original are destroyed. The nulls were removed above, so entries here are
                // non-null.
                for (int index = ArenaObject.list.Count - 1; index >= 0; --index)
                {
                    ArenaObject listed = ArenaObject.list[index];
                    if (listed.originalObject == null)
                        listed.destroy();
                }
            }
            enabled = true;
            GameControllerScript.OnMatchLoaded();
            NetworkFunctions.network.RPC(GameNetworkCommand.playerReady, RPCMode.Server, new object[1]
            {
        serverID
            });
        }
    }

    /// <summary>
    /// Stores the server-side ID. With delta compression on, compression is switched off and the
    /// server is told through setNetworkVersion; otherwise nothing more happens.
    /// </summary>
    [RPC]
    public virtual void setServerInfo(int id)
    {
        serverID = id;
        LogMgr.Log(LogCategory.NetworkAndGFX, "Player server id assigned: " + id);
        if (!NetworkFunctions.network.useDeltaCompression)
            return;
        NetworkFunctions.network.SetCompression(false);
        NetworkFunctions.network.RPC(GameNetworkCommand.setNetworkVersion, RPCMode.Server, new object[1]
        {
      serverID
        });
    }

    /// <summary>
    /// Assigns the player slot and match rules for a possibly clan match. A map that differs from
    /// the one joined disconnects, but -1 means any map. A game type of -1 keeps the current one.
    /// Game-mode state dictionaries are reset. Chat mode 1 becomes 0 when there are no teams.
    /// </summary>
    [RPC]
    public virtual void setPlayerIDAndGameInfoWithClan(
      int thePlayerID,
      int theGameType,
      int theTeamCount,
      int thePlayerLimit,
      int theRespawnLimit,
      int thescoreLimit,
      bool radar,
      int theMapID,
      bool isInfantryOnly,
      string opponent1,
      string opponent2)
    {
        if (theMapID != -1 && theMapID != mapID)
        {
            NetworkFunctions.network.Disconnect();
        }
        else
        {
            playerID = thePlayerID;
            LogMgr.Log(LogCategory.NetworkAndGFX, "Player ID assigned by server: " + thePlayerID);
            GameControllerScript.setTeamCount(theTeamCount);
            playerLimit = thePlayerLimit;
            if (theGameType != -1)
                gameType = theGameType;
            respawnLimit = theRespawnLimit;
            scoreLimit = thescoreLimit;
            GameControllerScript.hasRadar = radar;
            infantryOnly = isInfantryOnly;
            ClientScript.opponent1 = opponent1;
            ClientScript.opponent2 = opponent2;
            if (string.IsNullOrEmpty(ClientScript.opponent1))
                ClientScript.opponent1 = string.Empty;
            if (string.IsNullOrEmpty(ClientScript.opponent2))
                ClientScript.opponent2 = string.Empty;
            AchievementController.isGameRanked = !(ClientScript.opponent1 == "_P") || !(ClientScript.opponent2 == "_P");
            GameModeController.states = new Dictionary<string, int>();
            GameModeController.persistentStates = new Dictionary<string, int>();
            if ((ClientScript.opponent1 != string.Empty || ClientScript.opponent2 != string.Empty) && ClientScript.opponent1 != "_P")
                setClanGameTeam();
            // Logs the raw arguments, which can be null where the stored names have become empty
            // strings.
            LogMgr.Log(LogCategory.NetworkAndGFX, "Match type: " + opponent1 + " vs " + opponent2);
            NetworkChatScript.chatMode = GameSettingsController.chatMode;
            if (theTeamCount == 0 && NetworkChatScript.chatMode == 1)
                NetworkChatScript.chatMode = 0;
            MatchViewController.instance.SetTeamNames();
        }
    }

    /// <summary>
    /// Same as the clan version with a strict map check and no opponents. Both names are cleared,
    /// so isGameRanked is always true here.
    /// </summary>
    [RPC]
    public virtual void setPlayerIDAndGameInfo(
      int thePlayerID,
      int theGameType,
      int theTeamCount,
      int thePlayerLimit,
      int theRespawnLimit,
      int thescoreLimit,
      bool radar,
      int theMapID,
      bool isInfantryOnly)
    {
        if (theMapID != mapID)
        {
            NetworkFunctions.network.Disconnect();
        }
        else
        {
            playerID = thePlayerID;
            LogMgr.Log(LogCategory.NetworkAndGFX, "Player ID assigned by server: " + thePlayerID);
            GameControllerScript.setTeamCount(theTeamCount);
            playerLimit = thePlayerLimit;
            gameType = theGameType;
            respawnLimit = theRespawnLimit;
            scoreLimit = thescoreLimit;
            GameControllerScript.hasRadar = radar;
            infantryOnly = isInfantryOnly;
            ClientScript.opponent1 = string.Empty;
            ClientScript.opponent2 = string.Empty;
            AchievementController.isGameRanked = !(ClientScript.opponent1 == "_P") || !(ClientScript.opponent2 == "_P");
            GameModeController.states = new Dictionary<string, int>();
            GameModeController.persistentStates = new Dictionary<string, int>();
            LogMgr.Log(LogCategory.NetworkAndGFX, "Match type: " + opponent1 + " vs " + opponent2);
            NetworkChatScript.chatMode = GameSettingsController.chatMode;
            if (theTeamCount == 0 && NetworkChatScript.chatMode == 1)
                NetworkChatScript.chatMode = 0;
            MatchViewController.instance.SetTeamNames();
        }
    }

    /// <summary>
    /// Announces the join in chat for everyone except the local player, then adds the player with
    /// zero score, kills and deaths.
    /// </summary>
    [RPC]
    public virtual void addNewPlayerWithClan(
      int id,
      string playerName,
      string clan,
      int teamID,
      int theUserID,
      NetworkViewID viewID1,
      int level)
    {
        if (id != playerID)
            printChat(Language.getText("Messages", "^0 has joined.").Replace("^0", playerName), string.Empty);
        addPlayerWithClan(id, playerName, clan, teamID, 0, 0, 0, theUserID, viewID1, level);
    }

    /// <summary>
    /// Same as addNewPlayerWithClan for connections without a legacy view ID.
    /// </summary>
    public virtual void addNewPlayerWithClan_v2(
      int id,
      string playerName,
      string clan,
      int teamID,
      int theUserID,
      int level)
    {
        if (id != playerID)
            printChat(Language.getText("Messages", "^0 has joined.").Replace("^0", playerName), string.Empty);
        addPlayerWithClan_v2(id, playerName, clan, teamID, 0, 0, 0, theUserID, level);
    }

    /// <summary>
    /// Stores the admin role on an existing player; invalid or empty slots are ignored.
    /// </summary>
    [RPC]
    public virtual void setPlayerRole(int id, int role)
    {
        if (id < 0 || id >= players.Length)
            return;
        Player player = players[id];
        if (RuntimeServices.EqualityOperator(player, null))
            return;
        player.adminRole = role;
    }

    /// <summary>
    /// Adds the player and, for the legacy network, attaches the server's view ID to the player's
    /// network view with reliable delta-compressed sync. addPlayer returns null for entries with
    /// the local userID, so the local view is never rewired here.
    /// </summary>
    [RPC]
    public virtual void addPlayerWithClan(
      int id,
      string playerName,
      string clan,
      int teamID,
      int score,
      int kills,
      int deaths,
      int theUserID,
      NetworkViewID viewID1,
      int level)
    {
        Player player = addPlayer(id, playerName, clan, teamID, score, kills, deaths, theUserID, level);
        if (!RuntimeServices.EqualityOperator(player, null))
        {
            player.networkConnection.networkView1.observed = player.networkConnection;
            player.networkConnection.networkView1.stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
            player.networkConnection.networkView1.viewID = viewID1;
        }
    }

    public virtual void addPlayerWithClan_v2(
      int id,
      string playerName,
      string clan,
      int teamID,
      int score,
      int kills,
      int deaths,
      int theUserID,
      int level)
    {
        addPlayer(id, playerName, clan, teamID, score, kills, deaths, theUserID, level);
    }

    /// <summary>
    /// Builds a Player record in slot id and returns it, or null when the slot is out of range or
    /// the entry carries the local userID. The name loses every "&lt;" and goes through CleanText.
    /// The clan flag needs a non-empty own clan name that matches.
    /// </summary>
    public virtual Player addPlayer(
      int id,
      string playerName,
      string clan,
      int teamID,
      int score,
      int kills,
      int deaths,
      int theUserID,
      int level)
    {
        if (id < 0 || id >= players.Length)
            return null;
        // The count rises even when the slot was already occupied; removePlayer lowers it again.
        ++playerCount;
        Player newPlayer = new Player(id);
        newPlayer.playerName = RCUtils.CleanText(playerName.Replace("<", string.Empty));
        newPlayer.clanName = clan;
        newPlayer.userID = theUserID;
        newPlayer.teamID = teamID;
        newPlayer.score = score;
        newPlayer.kills = kills;
        newPlayer.deaths = deaths;
        newPlayer.level = level;
        newPlayer.isFriend = SocialController.isFriends(newPlayer.userID);
        bool sameClan = clanName != string.Empty;
        if (sameClan)
            sameClan = newPlayer.clanName == clanName;
        newPlayer.isClan = sameClan;
        players[id] = newPlayer;
        // Only team IDs inside the counter array are counted, so negative teams and teams beyond
        // the array add nothing.
        if (teamID > -1 && teamID < teamCounter.Length)
            ++teamCounter[teamID];
        isGameRanked = GameControllerScript.IsGameRanked();
        // Other players get their own instantiated network view and join the recent-players list
        // unless already friends. The local slot takes the existing player_NetworkView and becomes
        // the static player.
        if (id != playerID)
        {
            if (!SocialController.isFriends(theUserID))
                SocialController.addRecentPlayer(newPlayer);
            newPlayer.networkConnection = UnityEngine.Object.Instantiate<Player_NetworkView>(player_NetworkView);
        }
        else
        {
            player = newPlayer;
            newPlayer.networkConnection = player_NetworkView;
        }
        newPlayer.networkConnection.version = FeatureManager.build;
        newPlayer.networkConnection.setPlayer(newPlayer);
        // A second entry with the local userID means the same account is in the session twice, and
        // the client disconnects.
        if (theUserID != userID)
            return newPlayer;
        ++samePlayerCount;
        if (samePlayerCount <= 1)
            return null;
        NetworkFunctions.network.Disconnect();
        return null;
    }

    /// <summary>
    /// Raises one team's head count; out-of-range teams are ignored.
    /// </summary>
    [RPC]
    public virtual void addTeamCounter(int teamID)
    {
        if (teamID < 0 || teamID >= teamCounter.Length)
            return;
        ++teamCounter[teamID];
    }

    /// <summary>
    /// Takes a player out of the match. It destroys the network view object, ejects the player from
    /// an operable (clearing its object slot when the operable says so), destroys the character,
    /// updates counts and chat, and marks the player's objects as ownerless through an OnOwnerLeft
    /// message.
    /// </summary>
    [RPC]
    public virtual void removePlayer(int id)
    {
        // In free-for-all the leader is cleared before the range check, so even an invalid id
        // matching leader resets it.
        if (teamCount == 0 && id == leader)
            leader = -1;
        if (id < 0 || id >= players.Length)
            return;
        Player removedPlayer = players[id];
        if (RuntimeServices.EqualityOperator(removedPlayer, null))
            return;
        if ((bool)removedPlayer.networkConnection)
        {
            removedPlayer.networkConnection.setPlayer(null);
            UnityEngine.Object.Destroy(removedPlayer.networkConnection.gameObject);
        }
        if ((bool)removedPlayer.networkPlayerController)
        {
            PlayerController thePlayerController = removedPlayer.networkPlayerController.thePlayerController;
            if ((bool)thePlayerController.operable && thePlayerController.operable.removePlayer(thePlayerController, true))
                dynamicObjects[thePlayerController.operable.spawnable.id] = null;
            removedPlayer.networkPlayerController.destructorImmediate(true, -2);
        }
        --playerCount;
        players[id] = null;
        printChat(Language.getText("Messages", "^0 has left.").Replace("^0", removedPlayer.playerName), string.Empty);
        if (removedPlayer.teamID > -1 && removedPlayer.teamID < teamCounter.Length)
            --teamCounter[removedPlayer.teamID];
        DynamicObject dynamicObject = null;
        for (int index = ClientScript.dynamicObjects.Length - 1; index >= 0; --index)
        {
            dynamicObject = ClientScript.dynamicObjects[index];
            if (dynamicObject != null && dynamicObject.owner == id)
            {
                dynamicObject.owner = -1;
                if ((bool)dynamicObject.spawnable)
                    dynamicObject.spawnable.SendMessage("OnOwnerLeft", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Server-ordered disconnect. timeSinceDisconnect is set so m_ConnectToServer waits 7 seconds
    /// before the next connection.
    /// </summary>
    [RPC]
    public virtual void disconnect()
    {
        if (NetworkFunctions.network.isServer)
            return;
        NetworkFunctions.network.Disconnect();
        StartCoroutine(GameControllerScript.OnMatchClosed());
        GameControllerScript.displayMessageDialog(Language.getText("Messages", "The server closed your connection."));
        LogMgr.Log(LogCategory.NetworkAndGFX, "Received Server Disconnect");
        timeSinceDisconnect = Time.time;
    }

    /// <summary>
    /// Handles a full-session refusal the same way as disconnect but does not set
    /// timeSinceDisconnect, so there is no reconnect delay.
    /// </summary>
    [RPC]
    public virtual void gameIsFull()
    {
        if (NetworkFunctions.network.isServer)
            return;
        NetworkFunctions.network.Disconnect();
        StartCoroutine(GameControllerScript.OnMatchClosed());
        GameControllerScript.displayMessageDialog(Language.getText("Messages", "The game session is full."));
        LogMgr.Log(LogCategory.NetworkAndGFX, "Game is full!");
    }

    /// <summary>
    /// Resolves a spawn point index into position and yaw, keeping only the Y rotation. When there
    /// is no point, or on the server, the fallback (-5000, -5000, -5000) is passed on.
    /// </summary>
    [RPC]
    public virtual void instantiateNewNetworkPlayer(
      int sessionID,
      int id,
      int spawnIndex,
      string name,
      string clan,
      int typeID,
      int infantryClass,
      int teamID,
      int damage,
      bool dontJoin)
    {
        Quaternion spawnRotation = new Quaternion();
        Vector3 spawnPosition = new Vector3(-5000f, -5000f, -5000f);
        if (NetworkFunctions.network.isClient)
        {
            Transform spawnPoint = SpawnPoint.getSpawnPoint(spawnIndex, teamID);
            if ((bool)spawnPoint)
            {
                spawnRotation = Quaternion.Euler(0.0f, spawnPoint.rotation.eulerAngles.y, 0.0f);
                spawnPosition = spawnPoint.position;
            }
        }
        instantiateNetworkPlayer(sessionID, id, spawnPosition, spawnRotation, spawnIndex, name, clan, typeID, infantryClass, teamID, damage, dontJoin);
    }

    /// <summary>
    /// Creates a soldier for player id. On a client it refreshes the Player record, replaces any
    /// old character, snaps to ground, links the controller, sets spawn location and, for the local
    /// player, join state. On the server it links the controller into the matching GameSession.
    /// </summary>
    [RPC]
    public virtual void instantiateNetworkPlayer(
      int sessionID,
      int id,
      Vector3 position,
      Quaternion rotation,
      int spawnIndex,
      string name,
      string clan,
      int typeID,
      int infantryClass,
      int teamID,
      int damage,
      bool dontJoin)
    {
        // A spawn counts as network activity for Update's 10-second silence check.
        lastNetworkUpdate = Time.time;
        Player player = null;
        if (NetworkFunctions.network.isClient)
        {
            if (id < 0 || id >= players.Length)
                return;
            player = players[id];
            if (!RuntimeServices.EqualityOperator(player, null))
            {
                player.teamID = teamID;
                player.damage = damage;
                player.typeID = typeID;
                player.infantryClass = infantryClass;
                player.isDead = false;
                if (player.networkPlayerController != null)
                    UnityEngine.Object.Destroy(player.networkPlayerController.gameObject);
            }
            // On map 14, other players are not spawned while the local player's xp is below 10,
            // the same threshold as hasCompletedBootCamp.
            if (mapID == 14 && playerID != id && xp < 10)
                return;
            if (playerID == id)
            {
                if (mapID == 14)
                    AnalyticsManager.logProgress(AnalyticsManager.GameProgress.SessionJoinedTutorial);
                else
                    AnalyticsManager.logProgress(AnalyticsManager.GameProgress.SessionSpawned);
            }
        }
        // dontJoin updates the record and the old character is already destroyed, but no new one
        // is created.
        if (dontJoin)
            return;
        Vector3 groundPosition = position;
        RaycastHit hitInfo = new RaycastHit();
        // The ray starts 0.3 above and reaches 0.4 down, so only ground at most 0.1 below the
        // given position moves the spawn.
        if (Physics.Raycast(position + new Vector3(0.0f, 0.3f, 0.0f), new Vector3(0.0f, -1f, 0.0f), out hitInfo, 0.4f, mineDropIgnoreMask.value))
            groundPosition = hitInfo.point;
        NetworkPlayerScript networkPlayer = UnityEngine.Object.Instantiate<NetworkPlayerScript>(playerPrefab, groundPosition, rotation);
        networkPlayer.initializeNetworkPlayer(sessionID, id, RCUtils.CleanText(name), clan, typeID, infantryClass, teamID);
        // Remote characters are set to the exact server position, not the snapped one, so their
        // state matches the server.
        if (!networkPlayer.isMine())
        {
            networkPlayer.setPosition(position);
            networkPlayer.setRotation(rotation);
        }
        networkPlayer.spawnIndex = spawnIndex;
        // A negative spawn index from a mobile spawn point: the local player tells the server and
        // counts the use, and the point destroys itself when its limit is reached.
        if (spawnIndex < 0 && networkPlayer.isMine() && (bool)MobileSpawnPoint.currentSpawn)
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.dropMobileSpawnDone, RPCMode.Server, new object[2]
            {
        serverID,
        5f
            });
            ++MobileSpawnPoint.currentSpawnCount;
            if (MobileSpawnPoint.currentSpawnCount >= MobileSpawnPoint.currentSpawnLimit)
                MobileSpawnPoint.currentSpawn.destroyObject();
        }
        if (NetworkFunctions.network.isClient)
        {
            if (!RuntimeServices.EqualityOperator(player, null))
            {
                player.networkPlayerController = networkPlayer;
                // Local spawn: adopts the team, marks the player joined, refreshes missions on the
                // very first spawn of the session, and shows the defend or attack message.
                if (id == playerID)
                {
                    ClientScript.teamID = teamID;
                    joinedGame = true;
                    if (!joinedOnce)
                        HUDController.UpdateActiveMissions(null, true);
                    joinedOnce = true;
                    joinedOncePerMatch = true;
                    displayTeamType();
                }
                player.updatePlayerObjectEquipedItems();
                // Spawn location comes from the spawn point when one exists; otherwise it is the
                // off-map fallback.
                if (spawnIndex >= 0)
                {
                    Transform spawnPoint = SpawnPoint.getSpawnPoint(spawnIndex, teamID);
                    if ((bool)spawnPoint)
                        player.networkPlayerController.spawnLocation = spawnPoint.position;
                    else
                        player.networkPlayerController.spawnLocation = new Vector3(-5000f, -5000f, -5000f);
                }
                else
                    player.networkPlayerController.spawnLocation = new Vector3(-5000f, -5000f, -5000f);
            }
            // Map 14 spawn options 1 to 3 teleport the local player to a named teleporter once;
            // the option goes back to 0 after use.
            if (mapID == 14 && networkPlayer.isMine())
            {
                GameObject teleporter = null;
                if (BaseCampController.spawnOption == 1)
                    teleporter = GameObject.Find("TankTrainingTeleport");
                else if (BaseCampController.spawnOption == 2)
                    teleporter = GameObject.Find("ObstacleCourseTeleport");
                else if (BaseCampController.spawnOption == 3)
                    teleporter = GameObject.Find("ArmoryTeleport");
                if (teleporter != null)
                {
                    BaseCampController.spawnOption = 0;
                    ((TeleportScript)teleporter.GetComponent(typeof(TeleportScript))).teleportPlayer(networkPlayer.thePlayerController);
                }
            }
            networkPlayer.thePlayerController.theCharacter.updatePosition();
            // OnPlayerJoined runs once per Player record; the joined flag stops repeats on later
            // respawns.
            if (GameControllerScript.gameModeController && !RuntimeServices.EqualityOperator(player, null) && !player.joined)
            {
                player.joined = true;
                GameControllerScript.gameModeController.OnPlayerJoined(player);
            }
        }
        else
        {
            // Server path: the session and player must exist, the old controller is destroyed
            // immediately, and the battle timer restarts with each spawn.
            GameSession gameSession = ServerScript.gameSessions[sessionID];
            if (!(gameSession != null))
                return;
            player = gameSession.players[id];
            if (RuntimeServices.EqualityOperator(player, null))
                return;
            if ((bool)player.networkPlayerController)
                player.networkPlayerController.destructorImmediate(true, -2);
            player.networkPlayerController = networkPlayer;
            player.startBattleTime();
            if (player.joined)
                return;
            player.joined = true;
            gameSession.gameModeController.OnPlayerJoined(player);
        }
    }

    /// <summary>
    /// Applies server progress to an active achievement objective. Missing, failed, completed or
    /// already-maxed objectives are ignored. Session-rule objectives take the value as an absolute
    /// that can only rise. Others add it and cap at the last rank's target. Example: target 50,
    /// current 45, +10 gives 50.
    /// </summary>
    [RPC]
    public virtual void updateClientObjectiveProgress(
      int achievementID,
      int objectiveIndex,
      int progress)
    {
        PlayerAchievement playerAchievement = AchievementController.GetPlayerAchievement(achievementID);
        if (RuntimeServices.EqualityOperator(playerAchievement, null) || playerAchievement.IsFailed || playerAchievement.IsCompleted || playerAchievement.objectiveProgress[objectiveIndex] >= playerAchievement.achievement.ranks[playerAchievement.achievement.ranks.Length - 1].objectiveValues[objectiveIndex])
            return;
        if (playerAchievement.achievement.objectives[objectiveIndex].submissionRule == ObjectiveSubmissionRule.Session)
        {
            if (progress <= playerAchievement.objectiveProgress[objectiveIndex])
                return;
            playerAchievement.objectiveProgress[objectiveIndex] = progress;
        }
        else
        {
            playerAchievement.objectiveProgress[objectiveIndex] = playerAchievement.objectiveProgress[objectiveIndex] + progress;
            if (playerAchievement.objectiveProgress[objectiveIndex] >= playerAchievement.achievement.ranks[playerAchievement.achievement.ranks.Length - 1].objectiveValues[objectiveIndex])
                playerAchievement.objectiveProgress[objectiveIndex] = playerAchievement.achievement.ranks[playerAchievement.achievement.ranks.Length - 1].objectiveValues[objectiveIndex];
        }
        AchievementViewController.OnAchievementChanged(playerAchievement);
    }

    /// <summary>
    /// Legacy entry point for damage. The message sender must be the connection of the damaged
    /// player or of the player who dealt the damage; any other sender has its connection closed
    /// instead.
    /// </summary>
    [RPC]
    public virtual void applyPlayerDamage(
      int aDamage,
      int sessionID,
      int receiverID,
      int attackerID,
      int method,
      NetworkMessageInfo info)
    {
        GameSession gameSession = ServerScript.gameSessions[sessionID];
        if (gameSession == null)
            return;
        Player victim = gameSession.players[receiverID];
        if (RuntimeServices.EqualityOperator(victim, null))
            return;
        NetworkPlayerScript victimController = victim.networkPlayerController;
        if (victimController == null)
            return;
        Player attacker = null;
        if (attackerID >= 0 && attackerID < gameSession.players.Length)
            attacker = gameSession.players[attackerID];
        if (LegacyNetwork.GetNetworkPlayer(attacker.networkPlayer) != info.sender && LegacyNetwork.GetNetworkPlayer(victim.networkPlayer) != info.sender)
            Network.CloseConnection(info.sender, true);
        else
            applyPlayerDamage2(aDamage, sessionID, receiverID, attackerID, method, (float)info.timestamp);
    }

    /// <summary>
    /// Same sender check as applyPlayerDamage through the network abstraction, passing the message
    /// timestamp on as the damage time.
    /// </summary>
    public virtual void ApplyPlayerDamage_server(
      int aDamage,
      int sessionID,
      int receiverID,
      int attackerID,
      int method,
      GameNetworkMessageInfo info)
    {
        GameSession gameSession = ServerScript.gameSessions[sessionID];
        if (gameSession == null)
            return;
        Player victim = gameSession.players[receiverID];
        if (RuntimeServices.EqualityOperator(victim, null))
            return;
        NetworkPlayerScript victimController = victim.networkPlayerController;
        if (victimController == null)
            return;
        Player attacker = null;
        if (attackerID >= 0 && attackerID < gameSession.players.Length)
            attacker = gameSession.players[attackerID];
        if (!RuntimeServices.EqualityOperator(attacker.networkPlayer, info.sender) && !RuntimeServices.EqualityOperator(victim.networkPlayer, info.sender))
            NetworkFunctions.network.CloseConnection(info.sender, true);
        else
            applyPlayerDamage2(aDamage, sessionID, receiverID, attackerID, method, info.timestamp);
    }

    /// <summary>
    /// Server damage model. It filters invalid hits, computes damage from weapon, range, boost
    /// levels, headshots and armor, subtracts it from the victim's health pool, and on death
    /// updates stats, streaks, rewards, team score and achievements, and broadcasts the kill to
    /// every human client.
    /// </summary>
    public virtual void applyPlayerDamage2(
      int aDamage,
      int sessionID,
      int receiverID,
      int attackerID,
      int method,
      float networkTime)
    {
        GameSession gameSession = ServerScript.gameSessions[sessionID];
        if (gameSession == null)
            return;
        Player victim = gameSession.players[receiverID];
        if (RuntimeServices.EqualityOperator(victim, null))
            return;
        NetworkPlayerScript victimController = victim.networkPlayerController;
        if (victimController == null)
            return;
        Player attacker = null;
        if (attackerID >= 0 && attackerID < gameSession.players.Length)
            attacker = gameSession.players[attackerID];
        // A damage source with health at 0 or less for over 0.8 seconds deals nothing, except with
        // methods -2, -1, 1, 2, 3, 4 and 9. deathTime is also stamped on the source whenever it
        // lands a killing hit below.
        if (RuntimeServices.EqualityOperator(attacker, null) || attacker.damage <= 0 && Time.time - attacker.deathTime > 0.8f && method != -2 && method != -1 && method != 1 && method != 2 && method != 3 && method != 4 && method != 9)
            return;
        // In team sessions, a source on team -1 or -2 deals no damage.
        if (gameSession.teamCount != 0 && (attacker.teamID == -1 || attacker.teamID == -2))
            return;
        // Method 8 hits on teammates are dropped in team sessions.
        if (method == 8 && gameSession.teamCount != 0 && attacker.teamID == victim.teamID)
            return;
        // An invincible victim takes no damage from others; the source only gets a kill-confirm
        // message.
        if (victim.networkPlayerController.thePlayerController.isInvincible() && attackerID != victim.id)
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.killConfirmAttacker, attacker.networkPlayer);
        }
        else
        {
            int damage = aDamage;
            // Weapon-based damage applies only to hits on another player from a source on foot
            // whose method is not -2, -1, 0, 1, 2, 3, 4, 9 or 10. All other hits scale the sent
            // value by characterHealth / 50: 25 against 100 health gives 50.
            if (receiverID != attackerID && method != -2 && (method != -1 && method != 0) && (method != 1 && method != 2 && (method != 3 && method != 4) && (method != 9 && method != 10) && ((bool)attacker.networkPlayerController && !(bool)attacker.networkPlayerController.thePlayerController.operable)))
            {
                int weaponSlot = attacker.networkPlayerController.weaponSlot;
                InventoryItem equippedWeapon = attacker.equipedItems[weaponSlot];
                InventoryItem weaponItem = null;
                int boostLevelReceiver = 0;
                int boostLevelAttacker;
                // An empty weapon slot falls back to the class default weapon at boost level 1;
                // otherwise the level is the item level plus 1.
                if (equippedWeapon == null)
                {
                    equippedWeapon = InventoryController.itemList[InventoryController.getWeaponSlot(0, attacker.infantryClass, weaponSlot)];
                    weaponItem = InventoryController.itemList[equippedWeapon.id];
                    boostLevelAttacker = 1;
                }
                else
                {
                    weaponItem = InventoryController.itemList[equippedWeapon.id];
                    boostLevelAttacker = equippedWeapon.level + 1;
                }
                if (weaponItem != null && weaponItem.weaponType == (int)ItemWeaponType.Demolitions)
                {
                    // Demolitions weapons skip the range and boost rules and use the same scaling
                    // by characterHealth / 50.
                    damage = (int)(damage / 50f * victim.characterHealth);
                }
                else
                {
                    InventoryItem boostItem = victim.equipedItems[11];
                    if (boostItem != null)
                        boostLevelReceiver = boostItem.level + 1;
                    else
                        boostLevelReceiver = 1;
                    // The source's boost level is held within one of the victim's slot-11 level.
                    // Example: victim at 3 and source at 6 gives 4; source at 1 gives 2.
                    if (boostLevelAttacker > boostLevelReceiver + 1)
                        boostLevelAttacker = boostLevelReceiver + 1;
                    if (boostLevelAttacker < boostLevelReceiver - 1)
                        boostLevelAttacker = boostLevelReceiver - 1;
                    // Squared distance is compared with squared effective range. Beyond it, the
                    // weapon's minimum damage applies.
                    if ((bool)attacker.networkPlayerController && (bool)victim.networkPlayerController && (attacker.networkPlayerController.theCharacterTransform.position - victim.networkPlayerController.theCharacterTransform.position).sqrMagnitude > weaponItem.stats_effectiveRange * (double)weaponItem.stats_effectiveRange)
                        damage = weaponItem.getMinDamage(boostLevelAttacker);
                    else
                        damage = weaponItem.getDamage(boostLevelAttacker);
                }
                int armor = 0;
                InventoryItem armorItem = victim.equipedItems[7];
                // Method 7 triples damage and then scales it by characterHealth / armor. Armor
                // comes from the slot-7 item at level Min(victim boost − 1, item level), or is 50
                // without one. Example: 30 → 90, health 100 and no armor: 90 × 100 / 50 = 180.
                if (method == 7)
                {
                    damage *= 3;
                    if (armorItem != null)
                    {
                        InventoryItem armorData = InventoryController.itemList[armorItem.id];
                        armor = armorData.getArmor(Mathf.Min(boostLevelReceiver - 1, armorItem.level));
                    }
                    else
                        armor = 50;
                    damage = (int)(damage * (1.0 * victim.characterHealth / armor));
                }
                else if (method == 11)
                    damage *= 3;
            }
            else
                damage = (int)(damage / 50f * victim.characterHealth);
            // Every path, including self-damage, is finally multiplied by the source's boost
            // power.
            damage = (int)((double)damage * attacker.getBoostPower());
            LogMgr.Log(LogCategory.NetworkAndGFX, "applyPlayerDamage: " + damage);
            // victim.damage is the remaining health pool; above 0 the victim survives.
            victim.damage = victim.damage - damage;
            if (victim.damage > 0)
            {
                // A surviving victim records the source for assists, and the source logs the
                // damage dealt, unless the hit is self-inflicted or a free-for-all hit between
                // players with the same team ID.
                if (!RuntimeServices.EqualityOperator(attacker, null) && (gameSession.teamCount != 0 || victim.teamID != attacker.teamID) && attackerID != receiverID)
                {
                    victim.addAttacker(attacker);
                    attacker.addDamageDone(damage, networkTime);
                }
                // AI victims get no damage message because they have no client.
                if (!victim.isAI)
                    NetworkFunctions.network.RPC(GameNetworkCommand.dealDamageConfirmed, victim.networkPlayer, new object[3]
                    {
          damage,
          attackerID,
          receiverID
                    });
            }
            else
            {
                if (!RuntimeServices.EqualityOperator(attacker, null))
                    attacker.deathTime = Time.time;
                if (!RuntimeServices.EqualityOperator(attacker, null) && (gameSession.teamCount != 0 || victim.teamID != attacker.teamID) && attacker.networkPlayerController != null)
                {
                    if (gameSession.teamCount > 0)
                        victim.reward_AssistedKill(attacker, GameControllerScript.nullPosition);
                    // damage + victim.damage is the health actually removed. Example: 20 left and
                    // a 50 hit leave −30, so 20 is credited.
                    if (attackerID != receiverID)
                        attacker.addDamageDone(damage + victim.damage, networkTime);
                }
                victim.networkConnection.OnPlayerDeath();
                int index = 0;
                for (int length = gameSession.players.Length; index < length; ++index)
                {
                    // Every human player in the session is told about the kill, so all clients run
                    // killPlayer.
                    if (!RuntimeServices.EqualityOperator(gameSession.players[index], null) && !gameSession.players[index].isAI)
                        NetworkFunctions.network.RPC(GameNetworkCommand.playerKilled, gameSession.players[index].networkPlayer, new object[3]
                        {
            attackerID,
            receiverID,
            method
                        });
                }
                // A victim killed in an operable by someone else (other team, or free-for-all):
                // killing the driver gives the operable kill reward, killing a passenger adds a
                // passenger-kill stat.
                if (attackerID != receiverID && (gameSession.teamCount == 0 || victim.teamID != attacker.teamID) && ((bool)victim.networkPlayerController && (bool)victim.networkPlayerController.thePlayerController) && (bool)victim.networkPlayerController.thePlayerController.operable)
                {
                    OperableSeat driverSeat = victim.networkPlayerController.thePlayerController.operable.driverSeat;
                    if (driverSeat != null && (bool)driverSeat.playerController && ((bool)victim.networkPlayerController && driverSeat.playerController == victim.networkPlayerController.thePlayerController))
                        victim.networkPlayerController.thePlayerController.operable.rewardOperableKill(attacker, GameControllerScript.nullPosition);
                    else
                        attacker.addStats(PlayerStatType.PassengerKills, 1f);
                }
                if (attackerID == victim.id)
                {
                    AchievementController.OnPlayerEvent(victim.getPlayerEventInfo(PlayerEventType.Suicide, 1, victim));
                    AchievementController.OnPlayerEvent(victim.getPlayerEventInfo(PlayerEventType.Death, 1, victim));
                }
                else
                {
                    AchievementController.OnPlayerEvent(attacker.getPlayerEventInfo(PlayerEventType.Kill, 1, victim));
                    AchievementController.OnPlayerEvent(victim.getPlayerEventInfo(PlayerEventType.Death, 1, attacker));
                }
                victim.addDeaths(1);
                victim.addScore(-gameSession.gameMode.pointsPerDeath);
                victim.stopBattleTime();
                if ((bool)victim.networkPlayerController)
                    victim.networkPlayerController.destructorImmediate(false, method);
                victim.networkPlayerController = null;
                // Streaks of four or more are reported to the match server only in ranked
                // sessions, before the victim's streak counters are reset.
                if (victim.streak >= 4 && gameSession.isGameRanked)
                    MSConnectionServerSide.addKillAchievement(victim.userID, victim.streak, victim.headStreak, victim.knifeStreak, gameSession.map, gameSession.gameMode.id, victim.getClassStats());
                victim.streak = 0;
                victim.headStreak = 0;
                victim.knifeStreak = 0;
                int sessionTeamCount = gameSession.teamCount;
                if (attacker != null)
                {
                    if (attackerID == victim.id)
                    {
                        attacker.addSuicides(1);
                        attacker.totalSuicides = attacker.totalSuicides + 1;
                        // Seven suicides in total disconnect the player from the server.
                        if (attacker.totalSuicides >= 7)
                            ServerScript.disconnectPlayer(attacker);
                    }
                    else if (sessionTeamCount == 0 || victim.teamID != attacker.teamID)
                    {
                        attacker.addKills(1);
                        attacker.streak = attacker.streak + 1;
                        attacker.addScore(gameSession.gameMode.pointsPerKill);
                        // Method 7 builds the head streak, method 8 the knife streak; any other
                        // kill method resets both.
                        if (method == 7)
                        {
                            attacker.headStreak = attacker.headStreak + 1;
                            attacker.knifeStreak = 0;
                            attacker.addStats(PlayerStatType.HeadKills, 1f);
                        }
                        else if (method == 8)
                        {
                            attacker.knifeStreak = attacker.knifeStreak + 1;
                            attacker.headStreak = 0;
                            attacker.addStats(PlayerStatType.KnifeKills, 1f);
                        }
                        else
                        {
                            attacker.headStreak = 0;
                            attacker.knifeStreak = 0;
                        }
                        // The first kill of a streak gets the single-kill reward matching the
                        // method; later kills get the streak reward.
                        if (attacker.streak == 1)
                        {
                            if (method == 7)
                                attacker.reward_Headshot(GameControllerScript.nullPosition);
                            else if (method == 8)
                                attacker.reward_KnifeKill(GameControllerScript.nullPosition);
                            else
                                attacker.reward_Kill(string.Empty, GameControllerScript.nullPosition);
                        }
                        else
                            attacker.reward_KillStreak(method, string.Empty, GameControllerScript.nullPosition);
                    }
                    victim.clearAttackers();
                    // Team score changes only in team sessions when the source has a team. An
                    // enemy kill adds pointsPerKill; a team kill, including a suicide, subtracts
                    // pointsPerDeath from the source's team.
                    if (sessionTeamCount != 0 && attacker.teamID != -1)
                    {
                        if (victim.teamID != attacker.teamID)
                            gameSession.teamScore[attacker.teamID] = gameSession.teamScore[attacker.teamID] + gameSession.gameMode.pointsPerKill;
                        else
                            gameSession.teamScore[attacker.teamID] = gameSession.teamScore[attacker.teamID] - gameSession.gameMode.pointsPerDeath;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Client mirror of a damage hit. For the local victim it shows the hit effect (damage /
    /// maxHealth, e.g. 30 of 100 gives 0.3) and, when another player with a controller caused it, a
    /// direction marker. It then lowers the victim's health pool.
    /// </summary>
    [RPC]
    public virtual void applyPlayerDamage_client(
      int damage,
      int attackerID,
      int receiverID)
    {
        if (receiverID < 0 || receiverID >= players.Length)
            return;
        Player victim = players[receiverID];
        if (RuntimeServices.EqualityOperator(victim, null))
            return;
        UnityEngine.Object victimController = victim.networkPlayerController;
        if (victimController == null)
            return;
        PlayerController localController = GameControllerScript.thePlayerController;
        if (localController != null && (bool)localController.networkPlayerScript && receiverID == localController.networkPlayerScript.playerID)
            CameraControllerScript.theInstance.doHitEffect(1f * damage / localController.maxHealth);
        Player attacker = null;
        if (attackerID >= 0 && attackerID < players.Length)
            attacker = players[attackerID];
        if (localController != null && (bool)localController.networkPlayerScript && (receiverID != attackerID && receiverID == localController.networkPlayerScript.playerID) && (attacker != null && (bool)attacker.networkPlayerController))
            GameControllerScript.theHudController.addHitDirectionIndicator(attacker.networkPlayerController.theCharacterTransform.position);
        victim.damage = victim.damage - damage;
    }

    /// <summary>
    /// Gives the local player the assisted-kill reward and stat for a kill. A marker is placed at
    /// the victim when a controller exists. The local player's own death never gives one.
    /// </summary>
    [RPC]
    public virtual void rewardAssistedKill(int playerKilled)
    {
        if (playerKilled < 0 || playerKilled >= players.Length)
            return;
        Player player = players[playerKilled];
        if (RuntimeServices.EqualityOperator(player, null) || playerKilled == playerID)
            return;
        Vector3 victimPosition;
        if (player.networkPlayerController != null)
        {
            victimPosition = player.networkPlayerController.theCharacterTransform.position;
            HUDController.addDeathIndicator(victimPosition, player.teamID);
        }
        else
            victimPosition = GameControllerScript.nullPosition;
        ClientScript.player.addReward(Language.getText("HUD", "Assisted Kill!"), RewardController.xpPerAssistedKill, RewardController.honorsPerAssistedKill, victimPosition);
        ClientScript.matchStats.logStat("Assisted Kills", RewardController.xpPerAssistedKill, RewardController.honorsPerAssistedKill);
    }

    /// <summary>
    /// Client side of a kill, run as a coroutine. It marks the victim dead, sets ragdoll velocity,
    /// places a marker, updates kill and streak stats, and rewards the local killer. When the local
    /// player died, it first plays the vehicle exit and death camera sequence.
    /// </summary>
    [RPC]
    public virtual IEnumerator killPlayer(
      int attackerID,
      int receiverID,
      int method)
    {
        if (receiverID < 0 || receiverID >= players.Length)
            yield break;
        Player victim = players[receiverID];
        if (RuntimeServices.EqualityOperator(victim, null))
            yield break;
        NetworkPlayerScript victimController = victim.networkPlayerController;
        if (!(bool)victimController)
            yield break;
        Player attacker = null;
        if (attackerID >= 0 && attackerID < players.Length)
            attacker = players[attackerID];
        PlayerController localController = GameControllerScript.thePlayerController;
        if (localController != null && (bool)localController.networkPlayerScript && (receiverID != attackerID && receiverID == localController.networkPlayerScript.playerID) && (attacker != null && (bool)attacker.networkPlayerController))
            GameControllerScript.theHudController.addHitDirectionIndicator(attacker.networkPlayerController.theCharacterTransform.position);
        victim.damage = 0;
        victim.lastAttacker = attacker;
        victim.isDead = true;
        victim.addDeaths(1);
        if (receiverID == ClientScript.playerID)
        {
            VehicleSpawnGUI.DoReset();
            ClientScript.matchStats.deaths.count = ClientScript.matchStats.deaths.count + 1;
        }
        // Ragdoll velocity is 75% of the current velocity plus a push away from the killer: 5 for
        // method 8, 8.5 for 6, 4.5 for 1, 2, 3, 4 and 9, and 6 otherwise. It applies only when the
        // killer is on foot.
        if (attacker != null && (bool)attacker.networkPlayerController && (!(bool)attacker.networkPlayerController.thePlayerController.operable && (bool)victim.networkPlayerController))
        {
            victim.velocity = victim.networkPlayerController.networkCharacter.theCharacterController.getVelocity() * 0.75f;
            Vector3 knockbackDirection = (victim.networkPlayerController.theCharacterTransform.position - attacker.networkPlayerController.theCharacterTransform.position).normalized;
            if (method == 8)
                victim.velocity = victim.velocity + knockbackDirection * 5f;
            else if (method == 6)
                victim.velocity = victim.velocity + knockbackDirection * 8.5f;
            else if (method != 1 && method != 2 && (method != 3 && method != 4) && method != 9)
                victim.velocity = victim.velocity + knockbackDirection * 6f;
            else
                victim.velocity = victim.velocity + knockbackDirection * 4.5f;
        }
        Vector3 deathPosition;
        if (victim.networkPlayerController != null)
        {
            deathPosition = victim.networkPlayerController.theCharacterTransform.position;
            HUDController.addDeathIndicator(deathPosition, victim.teamID);
        }
        else
            deathPosition = GameControllerScript.nullPosition;
        bool operableKill = false;
        if (attackerID != receiverID && (ClientScript.teamCount == 0 || victim.teamID != attacker.teamID) && ((bool)victim.networkPlayerController && (bool)victim.networkPlayerController.thePlayerController && (bool)victim.networkPlayerController.thePlayerController.operable))
        {
            operableKill = true;
            victim.networkPlayerController.thePlayerController.operable.rewardOperableKill(attacker, GameControllerScript.nullPosition);
        }
        Vector3 cameraPosition = new Vector3();
        // Local victim with a killer character and no death sequence already running. In an
        // operable with a visible seat, the player is ejected and the camera sits 3 units above
        // the body and 7 back; otherwise the body stays hidden and the camera sits 3 above the
        // operable and 13 back.
        if (localController != null && attacker != null && ((bool)attacker.networkPlayerController && receiverID == ClientScript.playerID) && !ClientScript.isShowingDeathSequence)
        {
            HUDController.HideProgress();
            GameControllerScript.setView(null);
            HUDController.OnSpectatedPlayerChanged();
            bool showBody = true;
            if ((bool)localController.operable)
            {
                OperableSeat playerSeat = localController.operable.getPlayerSeat(localController);
                if ((bool)playerSeat && playerSeat.characterVisible)
                {
                    localController.OnExit(true);
                    victim.networkPlayerController.setPosition(victim.networkPlayerController.theCharacterTransform.position);
                    cameraPosition = victim.networkPlayerController.theCharacterTransform.position + new Vector3(0.0f, 3f, 0.0f);
                    lookAtPlayer(CameraControllerScript.theInstance.transform, cameraPosition, attacker.networkPlayerController, 7f);
                }
                else
                {
                    showBody = false;
                    cameraPosition = localController.operable.transform.position + new Vector3(0.0f, 3f, 0.0f);
                    lookAtPlayer(CameraControllerScript.theInstance.transform, cameraPosition, attacker.networkPlayerController, 13f);
                }
            }
            int attackerWeaponType = -1;
            if (!(bool)attacker.networkPlayerController.thePlayerController.operable)
            {
                InventoryItem inventoryItem = null;
                int weaponIndex = attacker.networkPlayerController.thePlayerController.weaponIndex;
                if (attacker.equipedItems[weaponIndex] != null)
                {
                    inventoryItem = InventoryController.itemList[attacker.equipedItems[weaponIndex].id];
                    if (inventoryItem != null)
                        attackerWeaponType = inventoryItem.weaponType;
                }
            }
            // Waits for the character's destructor coroutine so the dead replacement exists before
            // the death camera follows it.
            if (victim.networkPlayerController != null)
                yield return StartCoroutine(victim.networkPlayerController.destructorYield(false, showBody, method));
            CharacterControllerScript victimCharacter = victim.networkPlayerController.thePlayerController.theCharacter;
            // The killer view is skipped for methods 2, 3, 4, 9 and -2, and when the killer's
            // weapon type is 2.
            bool showAttacker = method != 2 && method != 3 && (method != 4 && method != 9) && (method != -2 && attackerWeaponType != 2);
            if (showBody && (bool)victimCharacter.deadReplacement)
                StartCoroutine(showDeathSequence(attacker.networkPlayerController, victimCharacter.deadReplacement.transform, showAttacker, cameraPosition));
            else
                StartCoroutine(showDeathSequence(attacker.networkPlayerController, null, showAttacker, cameraPosition));
            victim.networkPlayerController = null;
        }
        else
        {
            if ((bool)victim.networkPlayerController.thePlayerController.operable)
            {
                victim.networkPlayerController.thePlayerController.OnExit(true);
                victim.networkPlayerController.setPosition(victim.networkPlayerController.theCharacterTransform.position);
            }
            // Remote deaths, or local deaths without a killer character, end immediately. In
            // free-for-all or without a team, a local victim switches to watching the killer.
            if (ClientScript.teamCount == 0 || ClientScript.teamID == -1)
            {
                if (localController != null && receiverID == localController.networkPlayerScript.playerID && (!RuntimeServices.EqualityOperator(attacker, null) && (bool)attacker.networkPlayerController))
                {
                    GameControllerScript.setView(attacker.networkPlayerController.thePlayerController);
                    HUDController.OnSpectatedPlayerChanged();
                }
            }
            if ((bool)victim.networkPlayerController)
                victim.networkPlayerController.destructorImmediate(false, method);
            victim.networkPlayerController = null;
        }
        int currentTeamCount = ClientScript.teamCount;
        if (attacker != null)
        {
            if (attackerID == receiverID)
            {
                attacker.addSuicides(1);
            }
            else if (currentTeamCount == 0 || victim.teamID != attacker.teamID)
            {
                attacker.addKills(1);
                attacker.streak = attacker.streak + 1;
                if (attackerID == ClientScript.playerID)
                    ClientScript.matchStats.kills.count = ClientScript.matchStats.kills.count + 1;
                // Local match statistics for headshots, melee and explosive kills: honors ×
                // honorsMultiplier, and XP × xpMultiplier × the player's boost XP, each truncated
                // to int.
                if (method == 7)
                {
                    attacker.headStreak = attacker.headStreak + 1;
                    attacker.knifeStreak = 0;
                    if (attackerID == ClientScript.playerID)
                    {
                        ClientScript.matchStats.headshots.count = ClientScript.matchStats.headshots.count + 1;
                        ClientScript.matchStats.headshots.honors = ClientScript.matchStats.headshots.honors + (int)(RewardController.honorsHeadKill * (double)RewardController.honorsMultiplier);
                        ClientScript.matchStats.headshots.xp = ClientScript.matchStats.headshots.xp + (int)(RewardController.xpHeadKill * (double)RewardController.xpMultiplier * (double)ClientScript.player.getBoostXP());
                    }
                }
                else if (method == 8)
                {
                    attacker.knifeStreak = attacker.knifeStreak + 1;
                    attacker.headStreak = 0;
                    if (attackerID == ClientScript.playerID)
                    {
                        ClientScript.matchStats.meleeKills.count = ClientScript.matchStats.meleeKills.count + 1;
                        ClientScript.matchStats.meleeKills.honors = ClientScript.matchStats.meleeKills.honors + (int)(RewardController.honorsKnifeKill * (double)RewardController.honorsMultiplier);
                        ClientScript.matchStats.meleeKills.xp = ClientScript.matchStats.meleeKills.xp + (int)(RewardController.xpKnifeKill * (double)RewardController.xpMultiplier * (double)ClientScript.player.getBoostXP());
                    }
                }
                else if (method == 2 || method == 3 || (method == 4 || method == 9))
                {
                    if (attackerID == ClientScript.playerID)
                    {
                        ClientScript.matchStats.explosiveKills.count = ClientScript.matchStats.explosiveKills.count + 1;
                        ClientScript.matchStats.explosiveKills.honors = ClientScript.matchStats.explosiveKills.honors + (int)(RewardController.honorsPerKill * (double)RewardController.honorsMultiplier);
                        ClientScript.matchStats.explosiveKills.xp = ClientScript.matchStats.explosiveKills.xp + (int)(RewardController.xpPerKill * (double)RewardController.xpMultiplier * (double)ClientScript.player.getBoostXP());
                    }
                }
                else
                {
                    attacker.headStreak = 0;
                    attacker.knifeStreak = 0;
                }
            }
        }
        HUDController.PrintConsoleMessage(attacker, victim, method);
        if (receiverID == ClientScript.playerID)
        {
            if (!GameControllerScript.hasRespawns())
                HUDController.instance.printMessage(Language.getText("Messages", "You have been eliminated!"), Color.white, float.PositiveInfinity, true);
        }
        // Teammates of the victim, other than the team killer himself, see a team-killer warning
        // in team modes.
        if (ClientScript.teamID == victim.teamID && currentTeamCount != 0 && (victim.teamID == attacker.teamID && attackerID != receiverID) && attackerID != ClientScript.playerID)
            GameControllerScript.printMessage(Language.getText("Messages", "^0 is a team killer!").Replace("^0", attacker.playerName));
        victim.streak = 0;
        victim.headStreak = 0;
        victim.knifeStreak = 0;
        if (attackerID != receiverID && (currentTeamCount == 0 || victim.teamID != attacker.teamID))
        {
            if (attackerID == ClientScript.playerID)
            {
                // The kill-confirm voice plays at most once every 10 seconds, picking one of two
                // clips at random.
                if (Time.time > (double)ClientScript.theInstance.killConfirmedTimer)
                {
                    ClientScript.theInstance.killConfirmedTimer = Time.time + 10f;
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        GlobalAudio.play(21, attacker.teamID, 0.6f);
                    else
                        GlobalAudio.play(16, attacker.teamID, 0.6f);
                }
                int vehicleType = 0;
                int killType = -1;
                if ((bool)victimController && (bool)victimController.thePlayerController && victimController.thePlayerController.operable != null)
                {
                    System.Type operableType = victimController.thePlayerController.operable.operableBehavior.GetType();
                    if (RuntimeServices.EqualityOperator(operableType, typeof(VehicleController)))
                        vehicleType = 1;
                    else if (RuntimeServices.EqualityOperator(operableType, typeof(HelicopterController)) || RuntimeServices.EqualityOperator(operableType, typeof(AircraftController)))
                        vehicleType = 2;
                }
                // Kill type for the reward: 4 for a victim in a vehicle or aircraft, 0 for method
                // 8, 1 for method 7, 2 for methods 4 and 9, and 3 when the local character is more
                // than 225 units away (225² = 50625). Otherwise it stays -1.
                if (vehicleType != 0)
                    killType = 4;
                else if (method == 8)
                    killType = 0;
                else if (method == 7)
                    killType = 1;
                else if (method == 4 || method == 9)
                    killType = 2;
                else
                {
                    Vector3 killerPosition = deathPosition;
                    if ((bool)localController && (bool)localController.theCharacter)
                        killerPosition = localController.theCharacter.transform.position;
                    if ((killerPosition - deathPosition).sqrMagnitude > 50625.0)
                        killType = 3;
                }
                attacker.addReward(vehicleType, killType, -1, -1);
            }
            string consoleMessage = string.Empty;
            string streakLabel = string.Empty;
            int streak = attacker.streak;
            // Streak labels: 2 double, 3 triple, 4 killing spree, 5 and 6 show the spree count, 7
            // rampage, 8 and up the rampage count. A console line is printed from 4 up.
            if (streak == 2)
                streakLabel = Language.getText("HUD", "Double Kill!");
            else if (streak == 3)
                streakLabel = Language.getText("HUD", "Triple Kill!");
            else if (streak >= 7)
            {
                if (streak == 7)
                    streakLabel = Language.getText("HUD", "Rampage") + "!";
                else
                    streakLabel = Language.getText("HUD", "Current Rampage") + ": " + streak;
                consoleMessage = Language.getText("Messages", "^0 is on a rampage with ^1 kills!").Replace("^0", attacker.playerName).Replace("^1", streak + string.Empty);
            }
            else if (streak >= 4)
            {
                if (streak == 4)
                    streakLabel = Language.getText("Achievements", "Killing Spree") + "!";
                else
                    streakLabel = Language.getText("HUD", "Current Killing Spree") + ": " + streak;
                consoleMessage = Language.getText("Messages", "^0 is on a killing spree with ^1 kills!").Replace("^0", attacker.playerName).Replace("^1", streak + string.Empty);
            }
            if (consoleMessage != string.Empty)
                printConsoleMessage(consoleMessage);
            // First kill of a streak: headshot, knife or plain kill reward. A kill in an operable
            // gets an empty label instead of the kill-shot text.
            if (attacker.streak == 1)
            {
                if (method == 7)
                    attacker.reward_Headshot(deathPosition);
                else if (method == 8)
                    attacker.reward_KnifeKill(deathPosition);
                else if (operableKill)
                    attacker.reward_Kill(string.Empty, deathPosition);
                else
                    attacker.reward_Kill(Language.getText("HUD", "Kill Shot!"), deathPosition);
            }
            else
            {
                // When every kill in the streak was a headshot or a knife kill, the generic streak
                // label is dropped.
                if (streak == attacker.headStreak || streak == attacker.knifeStreak)
                    streakLabel = string.Empty;
                attacker.reward_KillStreak(method, streakLabel, deathPosition);
            }
        }
        victim.clearAttackers();
    }

    /// <summary>
    /// Death camera for the local player. It frames the dead body or the death spot, optionally
    /// views from the killer for 1 second, then orbits for up to 5 seconds. Without a killer it
    /// drifts back for up to 10 seconds. isShowingDeathSequence is held for the whole run.
    /// </summary>
    virtual public IEnumerator showDeathSequence(
      NetworkPlayerScript attacker,
      Transform followObject,
      bool showAttacker,
      Vector3 deathPosition)
    {
        Transform theCamera = CameraControllerScript.theInstance.transform;
        CameraControllerScript.theInstance.mainCamera.fieldOfView = 60f;
        if ((bool)attacker && (bool)attacker.theCharacterTransform)
            CameraControllerScript.theInstance.setDeathFocus(attacker.theCharacterTransform);
        respawnTimer = Time.time + 10f;
        RaycastHit hitInfo = new RaycastHit();
        Vector3 origin = theCamera.position;
        // The camera's world position, with y capped at -0.5 and normalized, is the offset
        // direction. Within 3 units of the body (squared distance under 9) the camera goes 3 units
        // back from the body; otherwise 0.5 back from itself. Both are raised 2.5 and pulled 0.3
        // off any blocking surface.
        if ((bool)followObject)
        {
            if (origin.y > -0.5)
                origin.y = -0.5f;
            origin.Normalize();
            if ((double)(theCamera.position - followObject.position).sqrMagnitude < 9.0)
            {
                origin = followObject.position - origin * 3f + Vector3.up * 2.5f;
                if (Physics.Linecast(followObject.position, origin, out hitInfo, GameControllerScript.theInstance.cameraIgnoreMask.value))
                    origin = hitInfo.point + hitInfo.normal * 0.3f;
            }
            else
            {
                origin = theCamera.position - origin * 0.5f + Vector3.up * 2.5f;
                if (Physics.Linecast(followObject.position, origin, out hitInfo, GameControllerScript.theInstance.cameraIgnoreMask.value))
                    origin = hitInfo.point + hitInfo.normal * 0.3f;
            }
        }
        float startTime = Time.time;
        float angle = 0.0f;
        Vector3 camOrigin = origin;
        GameControllerScript.setView(null);
        HUDController.OnSpectatedPlayerChanged();
        isShowingDeathSequence = true;
        if ((bool)attacker)
        {
            if ((bool)attacker.theCharacterTransform)
            {
                if (!attacker.isMine())
                {
                    if (showAttacker)
                    {
                        // A remote killer, when allowed, is viewed from his own perspective for 1
                        // second after a 0.1-second pause.
                        yield return new WaitForSeconds(0.1f);
                        if (attacker != null)
                        {
                            GameControllerScript.setView(attacker.thePlayerController);
                            HUDController.OnSpectatedPlayerChanged();
                        }
                        yield return new WaitForSeconds(1f);
                        GameControllerScript.setView(null);
                        HUDController.OnSpectatedPlayerChanged();
                    }
                }
                startTime = Time.time;
                // The orbit lasts up to 5 seconds and ends early on any key press or when a menu
                // opens. For the first 2 seconds the focus tracks the body 1 unit above its pivot.
                while ((double)Time.time - (double)startTime < 5.0 && (!Input.anyKeyDown && NavMenuViewController.getMenuState() == MenuState.None))
                {
                    if ((bool)followObject)
                    {
                        if ((double)Time.time - (double)startTime < 2.0)
                            deathPosition = followObject.position + followObject.up * 1f;
                        lookAtPlayer2(theCamera, origin, deathPosition);
                    }
                    else
                        lookAtPlayer2(theCamera, origin, deathPosition);
                    yield return null;
                }
            }
            else
                yield return new WaitForSeconds(2f);
        }
        else
        {
            // Without a killer the first 2 seconds cannot be skipped. After that, any key or menu
            // ends it, and the 10-second limit still applies.
            while ((double)Time.time - (double)startTime < 10.0 && ((double)Time.time - (double)startTime <= 2.0 || !Input.anyKeyDown && NavMenuViewController.getMenuState() == MenuState.None))
            {
                if ((double)Time.time - (double)startTime > 2.0)
                {
                    // Backward drift speed eases out: the angle goes from 90° at 2 seconds to 180°
                    // at 10, so its sine falls from 1 to 0. Each frame moves 2 × sine ×
                    // smoothDeltaTime units.
                    angle = (float)(90.0 - 90.0 * ((2.0 - ((double)Time.time - (double)startTime)) / 8.0));
                    angle = Mathf.Sin(angle * ((float)Math.PI / 180f));
                    angle *= Time.smoothDeltaTime;
                    origin = origin - theCamera.rotation * (Vector3.forward * angle * 2f);
                    theCamera.position = origin;
                    // The drift is clamped 0.3 units short of any surface between the start and
                    // the new position.
                    if (Physics.Linecast(camOrigin, theCamera.position, out hitInfo, GameControllerScript.theInstance.cameraIgnoreMask.value))
                        theCamera.position = hitInfo.point - (hitInfo.point - camOrigin).normalized * 0.3f;
                }
                else if ((bool)followObject)
                    lookAtPlayer2(theCamera, origin, followObject.position + followObject.up * 1f);
                yield return null;
            }
        }
        isShowingDeathSequence = false;
        CameraControllerScript.theInstance.updateMoveAnimation(false, 0.0f);
        CameraControllerScript.setAlarmActive(false);
        CameraControllerScript.theInstance.removeDeathFocus();
        // In free-for-all, once the sequence ends, the view switches to the killer if he still has
        // a controller.
        if (teamCount == 0 && (bool)attacker && (bool)attacker.thePlayerController)
            GameControllerScript.setView(attacker.thePlayerController);
        GameControllerScript.theHudController.showPlayerListTimed();
    }

    /// <summary>
    /// Eases the camera toward a spot 6 units from a point 0.6 above the target, along the current
    /// camera direction, pulling in 0.3 off any surface. Position lerps at 2 × deltaTime and
    /// rotation at 3 × deltaTime.
    /// </summary>
    public virtual void lookAtPlayer2(
      Transform theCamera,
      Vector3 lastPosition,
      Vector3 position)
    {
        try
        {
            RaycastHit hitInfo = new RaycastHit();
            Vector3 from = position + new Vector3(0.0f, 0.6f, 0.0f);
            Quaternion previousRotation = theCamera.rotation;
            Vector3 cameraDirection = (theCamera.position + new Vector3(0.0f, 0.6f, 0.0f) - from).normalized;
            if (Physics.Raycast(from, cameraDirection, out hitInfo, 6f, GameControllerScript.theInstance.cameraIgnoreMask.value))
                theCamera.position = Vector3.Lerp(theCamera.position, hitInfo.point + hitInfo.normal * 0.3f, Time.deltaTime * 2f);
            else
                theCamera.position = Vector3.Lerp(theCamera.position, from + cameraDirection * 6f, Time.deltaTime * 2f);
            theCamera.LookAt(from);
            theCamera.rotation = Quaternion.Lerp(previousRotation, theCamera.rotation, Time.deltaTime * 3f);
        }
        catch (Exception)
        {
            LogMgr.LogWarning("Exception error in showDeathSequence");
            isShowingDeathSequence = false;
        }
    }

    /// <summary>
    /// Puts the camera 0.6 above the given position, turns it level toward the killer's head
    /// height, backs it off by distance, and pulls it 0.3 in front of any obstacle before the final
    /// look. Without a killer character it only sets the position.
    /// </summary>
    public virtual void lookAtPlayer(
      Transform theCamera,
      Vector3 position,
      NetworkPlayerScript attacker,
      float distance)
    {
        try
        {
            theCamera.position = position;
            theCamera.position = new Vector3(theCamera.position.x, theCamera.position.y + 0.6f, theCamera.position.z);
            if (!(attacker != null) || !(attacker.theCharacterTransform != null))
                return;
            Vector3 target = attacker.theCharacterTransform.position + new Vector3(0.0f, 0.6f, 0.0f);
            theCamera.LookAt(target);
            Vector3 cameraAngles = theCamera.eulerAngles;
            cameraAngles.x = 0.0f;
            theCamera.eulerAngles = cameraAngles;
            theCamera.Translate(0.0f, 0.0f, -distance);
            theCamera.LookAt(target);
            RaycastHit hitInfo = new RaycastHit();
            Vector3 from = new Vector3(position.x, position.y + 0.6f, position.z);
            Vector3 cameraDirection = (theCamera.position - from).normalized;
            if (Physics.Raycast(from, cameraDirection, out hitInfo, distance, GameControllerScript.theInstance.cameraIgnoreMask.value))
                theCamera.position = hitInfo.point - cameraDirection.normalized * 0.3f;
            theCamera.LookAt(target);
        }
        catch (Exception)
        {
            LogMgr.LogWarning("Exception error in showDeathSequence");
            isShowingDeathSequence = false;
        }
    }

    /// <summary>
    /// Connection callback: resets per-connection state and allocates a new 255-slot player table.
    /// The first ping is 10 seconds away. On the legacy network the local view gets a NetworkView
    /// component if it lacks one. Chat is enabled.
    /// </summary>
    public virtual void OnConnected()
    {
        isConnecting = false;
        pingServerTime = Time.time + 10f;
        LobbyController.gameScreen = 0;
        samePlayerCount = 0;
        players = new Player[255];
        joinedGame = false;
        unjoinedTimer = Time.time;
        LogMgr.Log(LogCategory.NetworkAndGFX, "Connected to server.");
        if (LegacyNetwork.IsActive && player_NetworkView.networkView1 == null)
            player_NetworkView.networkView1 = (NetworkView)player_NetworkView.gameObject.AddComponent(typeof(NetworkView));
        GameSettingsController.theInstance.saveGameSettings();
        NetworkChatScript.theInstance.enabled = true;
    }

    /// <summary>
    /// Connection-lost callback. Servers ignore it, and so does a failed matchmaking attempt,
    /// because m_waitForConnection handles retries. Otherwise it tears the match down and reloads
    /// the client scene; map bundles are unloaded 2 seconds later.
    /// </summary>
    public virtual void OnDisconnected(NetworkDisconnection info)
    {
        if (NetworkFunctions.network.isServer || isConnecting && isMatchMaking)
            return;
        disconnectFromServer();
        GameSettingsController.theInstance.saveGameSettings();
        TimedDestructionScript.removeAllDestroyed();
        DeadReplacement.removeAllDestroyed();
        LogMgr.LogWarning(LogCategory.NetworkAndGFX, "Connection Lost to game server: " + info);
        UnityEngine.SceneManagement.SceneManager.LoadScene(BuildTargetController.theInstance.clientSceneName);
        StartCoroutine(unloadAsset(true));
        if ((bool)LevelSettingsScript.theInstance)
            UnityEngine.Object.Destroy(LevelSettingsScript.theInstance.gameObject);
        if ((bool)TerrainQualityScript.theInstance)
            TerrainQualityScript.theInstance.cleanUp();
        ArenaObject.cleanUp();
        NetworkChatScript.theInstance.enabled = false;
    }

    /// <summary>
    /// Client teardown. It drops the view component and ends the session unless a connection is
    /// still being attempted; endGameSession calls back here only in that case, so they never loop.
    /// It destroys every remote view and character, reallocates players and disables this
    /// component.
    /// </summary>
    public virtual void disconnectFromServer()
    {
        if (NetworkFunctions.network.isServer)
            return;
        if (player_NetworkView.networkView1 != null)
        {
            UnityEngine.Object.Destroy(player_NetworkView.networkView1);
            player_NetworkView.networkView1 = null;
        }
        matchinIsClosing = false;
        if (!isConnecting)
            endGameSession();
        StartCoroutine(LobbyController.theInstance.disconnectedFromServer());
        if (players != null)
        {
            foreach (Player player in players)
            {
                if (player != null)
                {
                    if ((bool)player.networkPlayerController)
                        UnityEngine.Object.Destroy(player.networkPlayerController.gameObject);
                    if ((bool)player.networkConnection && player.networkConnection != player_NetworkView)
                    {
                        player.networkConnection.setPlayer(null);
                        UnityEngine.Object.Destroy(player.networkConnection.gameObject);
                    }
                }
            }
        }
        players = new Player[255];
        if (mapID == 14)
            AnalyticsManager.logProgress(AnalyticsManager.GameProgress.SessionClosedBaseCamp);
        else if (mapID != -1)
            AnalyticsManager.logProgress(AnalyticsManager.GameProgress.SessionClosedSpawned);
        if (PlayerController.firstPersonArmInstance != null)
            UnityEngine.Object.Destroy(PlayerController.firstPersonArmInstance);
        enabled = false;
        samePlayerCount = 0;
        requestedMapID = -1;
        mapID = -1;
        if ((bool)GameControllerScript.theInstance)
            GameControllerScript.theInstance.audioListener.parent = GameControllerScript.theInstance.transform;
        GameControllerScript.setGameMenuVisible(true);
        PlayerAchievement playerAchievement = null;
        // Session-rule mission objectives that fell short of their final target, and whose
        // achievement does not verify, are reset to 0 when the session ends.
        for (int missionIndex = 0; missionIndex < AchievementController.activeMissions.Count; ++missionIndex)
        {
            playerAchievement = AchievementController.activeMissions[missionIndex];
            if (playerAchievement != null)
            {
                for (int objectiveIndex = 0; objectiveIndex < playerAchievement.achievement.objectives.Count; ++objectiveIndex)
                {
                    if (playerAchievement.achievement.objectives[objectiveIndex].submissionRule == ObjectiveSubmissionRule.Session && playerAchievement.objectiveProgress[objectiveIndex] < playerAchievement.achievement.ranks[playerAchievement.achievement.ranks.Length - 1].objectiveValues[objectiveIndex] && !playerAchievement.achievement.Verify(playerAchievement.objectiveProgress, -1))
                        playerAchievement.objectiveProgress[objectiveIndex] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Legacy state packet: a has-data flag, a char team count, one int per team, a char player
    /// count, then one int score per slot index from 0. Scores beyond the player table are read and
    /// dropped.
    /// </summary>
    public virtual void OnSerializeNetworkView(
      BitStream stream,
      NetworkMessageInfo info)
    {
        if (!NetworkFunctions.network.isClient || !stream.isReading)
            return;
        bool hasData = false;
        stream.Serialize(ref hasData);
        if (!hasData)
            return;
        char count = char.MinValue;
        stream.Serialize(ref count);
        int teamTotal = count;
        if (teamScore == null || teamScore.Length != count)
            teamScore = new int[count];
        for (int index = 0; index < teamTotal; ++index)
        {
            int score = 0;
            stream.Serialize(ref score);
            teamScore[index] = score;
        }
        Player player = null;
        stream.Serialize(ref count);
        for (int index = 0; index < count && index < players.Length; ++index)
        {
            int score = 0;
            stream.Serialize(ref score);
            player = players[index];
            if (player != null)
                player.score = score;
        }
    }

    /// <summary>
    /// Network version 0 layout: like OnSerializeNetworkView without the has-data flag, with each
    /// int read under delta ID 0.
    /// </summary>
    public virtual void OnSerializeNetwork_Old(BitSerializer stream, GameNetworkMessageInfo info)
    {
        if (!NetworkFunctions.network.isClient || !stream.isReading)
            return;
        char entryCount = char.MinValue;
        stream.Serialize(ref entryCount);
        int teamTotal = entryCount;
        if (teamScore == null || teamScore.Length != entryCount)
            teamScore = new int[entryCount];
        for (int index = 0; index < teamTotal; ++index)
        {
            int score = 0;
            stream.Serialize(ref score, 0);
            teamScore[index] = score;
        }
        Player player = null;
        stream.Serialize(ref entryCount);
        for (int index = 0; index < entryCount && index < players.Length; ++index)
        {
            int score = 0;
            stream.Serialize(ref score, 0);
            player = players[index];
            if (player != null)
                player.score = score;
        }
    }

    /// <summary>
    /// World state for network version 1 and up. It reads a byte team count with one short per team
    /// (delta IDs deltaID + team index), then records of a more-flag, a byte player slot and a
    /// short score. A failed delta read returns false and stops the packet.
    /// </summary>
    public virtual bool OnSerializeNetwork(
      BitSerializer stream,
      GameNetworkMessageInfo info,
      int deltaID)
    {
        if (!NetworkFunctions.network.isClient || !stream.isReading)
            return false;
        lastNetworkUpdate = Time.time;
        if (GameNetwork.networkVersion == 0)
        {
            OnSerializeNetwork_Old(stream, info);
            return true;
        }
        byte playerIndex = 0;
        byte teamTotal = 0;
        stream.Serialize(ref teamTotal);
        int teamLength = teamTotal;
        if (teamScore == null || teamScore.Length != teamTotal)
            teamScore = new int[teamTotal];
        for (byte index = 0; index < teamLength; ++index)
        {
            short score = 0;
            if (!stream.Serialize(ref score, deltaID + index))
                return false;
            teamScore[index] = score;
        }
        Player player = null;
        bool hasMore = false;
        // Player scores use delta IDs from deltaID + 4 upward in record order, so up to four team
        // scores fit without overlapping them.
        for (int scoreDeltaID = deltaID + 4; ; ++scoreDeltaID)
        {
            stream.Serialize(ref hasMore);
            if (!hasMore)
                break;
            stream.Serialize(ref playerIndex);
            short score = 0;
            if (!stream.Serialize(ref score, scoreDeltaID))
                return false;
            // Unknown slots are skipped but still read, so the stream stays aligned.
            player = playerIndex < players.Length ? players[playerIndex] : null;
            if (player != null)
                player.score = score;
        }
        return true;
    }

    /// <summary>
    /// Per-player state in both directions. The layout is a float timestamp (version 0, writing
    /// only), an int16 player ID, a timestamp (version 1 and up), then the player's own object
    /// data. An invalid ID returns false.
    /// </summary>
    public virtual bool OnSerializeNetworkUser(BitSerializer stream, GameNetworkMessageInfo info, int networkVersion)
    {
        if (stream.isWriting && networkVersion == 0)
            stream.WriteFloat(info.timestamp);
        short streamPlayerID = (short)playerID;
        if (stream.isWriting)
            stream.WriteInt16(streamPlayerID);
        else
            streamPlayerID = stream.ReadInt16();
        if (streamPlayerID < 0 || streamPlayerID >= players.Length)
            return false;
        if (networkVersion > 0)
        {
            if (!stream.Serialize(ref info.timestamp, 0))
                return false;
        }
        Player player = players[streamPlayerID];
        // Incoming state is applied only when newer than the last one for that player, so
        // out-of-order packets are dropped. Writing requires a player with a network connection.
        if (!RuntimeServices.EqualityOperator(player, null) && !(player.networkConnection == null) && (stream.isWriting || info.timestamp > (double) player.lastStateTimestamp))
        {
            player.lastStateTimestamp = info.timestamp;
            if (!player.networkConnection.OnSerializeNetworkObject(stream, info, true, 1))
                return false;
        }
        else if (stream.isWriting)
            return false;
        return true;
    }

    /// <summary>
    /// Stores the defending team and, when the local player has no character, clears the join state
    /// and opens the deploy menu.
    /// </summary>
    [RPC]
    public virtual void showDeployScreen(int defending)
    {
        LogMgr.Log(LogCategory.NetworkAndGFX, "showDeployScreen");
        defendingTeam = defending;
        if (playerIsInGame())
            return;
        joinedGame = false;
        unjoinedTimer = Time.time;
        LogMgr.Log("showing deploy " + getDeployState());
        GameControllerScript.setGameMenuVisible(true);
    }

    [RPC]
    public virtual void matchIsClosing() => matchinIsClosing = true;

    /// <summary>
    /// Clears every dynamic object and the spawnable list, then rebuilds local objects for the
    /// scene arena objects that allow it, so instantiateObject can attach to them again.
    /// </summary>
    [RPC]
    public virtual void resetDynamicObjects()
    {
        removeDynamicObjects();
        SpawnableObject.spawnables = new List<SpawnableObject>();
        foreach (ArenaObject arenaObject in ArenaObject.list)
        {
            if ((bool)arenaObject && arenaObject.checkAllowed())
                arenaObject.setLocalObject();
        }
    }

    /// <summary>
    /// Starts a game or round. It sets the deadline from the network time, waits for the match
    /// scene, then waits up to 15 seconds for all networked scene objects to be instantiated,
    /// disconnecting on timeout. After that it resets per-match earnings, runs the game-mode hooks,
    /// sets time of day and enables updates.
    /// </summary>
    [RPC]
    public virtual IEnumerator beginGame(float timeLeft, float totalTime)
    {
        LogMgr.Log(LogCategory.NetworkAndGFX, "beginGame: " + timeLeft + "/" + totalTime);
        lastNetworkTime = NetworkFunctions.network.GetNetworkTime();
        // Example: network time 300 and timeLeft 450 give a deadline of 750. After a match end,
        // timeLeft -1 uses totalTime instead.
        timeRemaining = !gameEnded || timeLeft != -1.0 ? timeLeft + lastNetworkTime : totalTime + lastNetworkTime;
        while (!GameControllerScript.isActiveMatch)
            yield return null;
        if (ArenaObject.list.Count > 0)
        {
            bool allArenaObjectsReady;
            float timer = Time.time + 15f;
            do
            {
                allArenaObjectsReady = true;
                foreach (ArenaObject arenaObject in ArenaObject.list)
                {
                    // A scene object with a network ID that was initialized but not yet
                    // instantiated, and that does not spawn an item, means the server's
                    // instantiateObject for it has not arrived.
                    if ((bool)arenaObject && (bool)arenaObject.localObject && (arenaObject.networkID >= 0 && arenaObject.isInit) && (!arenaObject.isInstantiated && arenaObject.spawnItemID == -1))
                    {
                        allArenaObjectsReady = false;
                        break;
                    }
                }
                yield return null;
                if ((double)Time.time > (double)timer)
                {
                    foreach (ArenaObject arenaObject in ArenaObject.list)
                    {
                        if ((bool)arenaObject && (bool)arenaObject.localObject && (arenaObject.networkID >= 0 && !arenaObject.isInstantiated && arenaObject.spawnItemID == -1))
                            LogMgr.LogWarning(LogCategory.NetworkAndGFX, "Failed to initialize arena object: " + arenaObject.name + " (" + arenaObject.networkID + ")");
                    }
                    if (NetworkFunctions.network.isClient)
                        NetworkFunctions.network.Disconnect();
                    else
                        theInstance.disconnectFromServer();
                    yield break;
                }
            }
            while (!allArenaObjectsReady);
        }
        // A new match after an end (timeLeft -1) respawns a player without a character; a spawned
        // player sees the defend or attack message.
        if (gameEnded && timeLeft == -1.0)
        {
            if (!playerIsInGame())
                respawn(true);
            else
                displayTeamType();
        }
        else if (playerIsInGame())
            displayTeamType();
        foreach (Player player in players)
        {
            if (player != null)
            {
                player.xpEarned = 0;
                player.honorsEarned = 0;
            }
        }
        bool lastGameEnded = gameEnded;
        matchStarted = true;
        gameEnded = false;
        gameTime = totalTime;
        // OnMatchBegin runs for modes without rounds, for the first round, and when no match end
        // came before this call; OnRoundBegin runs for every round of round modes.
        if (GameControllerScript.gameModeController.gameMode.rounds == 0 || !lastGameEnded || GameModeController.round == 0)
            GameControllerScript.gameModeController.OnMatchBegin();
        if (GameControllerScript.gameModeController.gameMode.rounds > 0)
            GameControllerScript.gameModeController.OnRoundBegin();
        if ((GameModeController.round == 0 || GameControllerScript.gameModeController.gameMode.rounds == 0) && ITimeOfDayController.instance != null)
        {
            ITimeOfDayController.instance.SetToStartTime();
            float timeElapsed = totalTime - timeLeft;
            // The time of day is offset by the seconds already played. Example: totalTime 600 and
            // timeLeft 450 give 150.
            ITimeOfDayController.instance.SetTimeOfDayOffset((int) timeElapsed);
        }
        GameControllerScript.gameModeController.allowUpdate = true;
        if (playerIsInGame())
            HUDController.OnBeginGame();
        else
        {
            joinedGame = false;
            unjoinedTimer = Time.time;
        }
    }

    [RPC]
    public virtual void gameMessage(string message)
    {
        if (NetworkFunctions.network.isServer)
            return;
        GameControllerScript.printMessage(message);
    }

    /// <summary>
    /// The server refused a spawn because a round or game is running. The player sees a waiting
    /// message, and the deploy menu closes until the next beginGame.
    /// </summary>
    [RPC]
    public virtual void setLateJoiner()
    {
        if (GameControllerScript.gameModeController.gameMode.rounds > 0)
            HUDController.instance.printMessage(Language.getText("Messages", "Please wait for the current round to end."), Color.white, float.PositiveInfinity, true);
        else
            HUDController.instance.printMessage(Language.getText("Messages", "Please wait for the current game to end."), Color.white, float.PositiveInfinity, true);
        isLateJoiner = true;
        autoSetTeam = false;
        GameControllerScript.setGameMenuVisible(false);
    }

    /// <summary>
    /// Ends a team match or round. It runs the mode hooks and plays the victory or defeat sound and
    /// music for players on a team who are not late joiners. The match result goes to the
    /// navigation UI, and endGame runs after one second.
    /// </summary>
    [RPC]
    public virtual IEnumerator endTeamGame(int winner, bool roundsRemain)
    {
        LogMgr.Log(LogCategory.NetworkAndGFX, "endTeamGame");
        if ((bool)GameControllerScript.gameModeController)
        {
            GameControllerScript.gameModeController.allowUpdate = false;
            if (roundsRemain)
                GameControllerScript.gameModeController.OnRoundEnd(winner);
            else
            {
                if (GameControllerScript.gameModeController.gameMode.rounds > 0)
                    GameControllerScript.gameModeController.OnRoundEnd(winner);
                GameControllerScript.gameModeController.OnMatchEnd(winner);
            }
        }
        if (!roundsRemain && winner != -1 && (teamID != -1 && !isLateJoiner))
        {
            if (winner == teamID)
            {
                GlobalAudio.play(19, teamID, 1.5f);
                player.reward_Wins(3);
                StartCoroutine(playVictoryAudio());
            }
            else if (player != null)
            {
                GlobalAudio.play(20, teamID, 1.5f);
                StartCoroutine(playDefeatAudio());
            }
        }
        // With more than 10 seconds left, a winning team below the score limit gets its score set
        // to the limit.
        if ((double)getTimeRemaining() > 10.0 && winner != -1 && teamScore[winner] < scoreLimit)
            teamScore[winner] = scoreLimit;
        gameWinner = winner;
        Hashtable matchResult = new Hashtable();
        matchResult.Add("teams", teamCount);
        matchResult.Add("winner", winner);
        matchResult.Add("rounds", roundsRemain);
        matchResult.Add("round", GameModeController.round + 1);
        NavMenuViewController.OnMatchEnded(matchResult);
        yield return new WaitForSeconds(1f);
        endGame(roundsRemain);
        // In the portal login mode for non-guests, a JavaScript call sends the portal's user ID
        // and auth token back to NetworkController.submitStats.
        if (LobbyController.loginMode == LoginMode.Kongregate && !LobbyController.isGuest)
            Application.ExternalEval("   var services = kongregate.services;" + "   var params=[services.getUserId(), services.getGameAuthToken()].join('|');" + "   GetUnity().SendMessage('NetworkController', 'submitStats', params);");
    }

    /// <summary>
    /// Ends a free-for-all. It announces the top three from third place up, rewards placements 0, 1
    /// and 2 only with at least four players, and hands the result to the UI before endGame runs.
    /// </summary>
    [RPC]
    public virtual IEnumerator endNonTeamGame(int winner1st, int winner2nd, int winner3rd)
    {
        bool playerWon = false;
        LogMgr.Log(LogCategory.NetworkAndGFX, "endNonTeamGame");
        GameControllerScript.gameModeController.allowUpdate = false;
        if (GameControllerScript.gameModeController.gameMode.rounds > 0)
            GameControllerScript.gameModeController.OnRoundEnd(winner1st);
        GameControllerScript.gameModeController.OnMatchEnd(winner1st);
        Player winner;
        if (winner3rd < 0 || winner3rd >= players.Length)
            winner = null;
        else
            winner = players[winner3rd];
        if (winner != null)
            specialMessage(Language.getText("HUD", "3rd - ^0 - ^1 Kills").Replace("^0", winner.playerName).Replace("^1", winner.kills + string.Empty));
        if (winner2nd < 0 || winner2nd >= players.Length)
            winner = null;
        else
            winner = players[winner2nd];
        if (winner != null)
            specialMessage(Language.getText("HUD", "2nd - ^0 - ^1 Kills").Replace("^0", winner.playerName).Replace("^1", winner.kills + string.Empty));
        if (winner1st < 0 || winner1st >= players.Length)
            winner = null;
        else
            winner = players[winner1st];
        if (winner != null)
        {
            specialMessage(Language.getText("HUD", "1st - ^0 - ^1 Kills").Replace("^0", winner.playerName).Replace("^1", winner.kills + string.Empty));
            printConsoleMessage(Language.getText("HUD", "1st - ^0 - ^1 Kills").Replace("^0", winner.playerName).Replace("^1", winner.kills + string.Empty));
        }
        specialMessage(string.Empty);
        if (playerCount >= 4 && player != null)
        {
            if (winner1st == playerID)
            {
                player.reward_Wins(0);
                playerWon = true;
                GlobalAudio.play(19, 0, 1.5f);
                StartCoroutine(playVictoryAudio());
            }
            else if (winner2nd == playerID && winner2nd != -1)
            {
                player.reward_Wins(1);
                playerWon = true;
                GlobalAudio.play(19, 0, 1.5f);
                StartCoroutine(playVictoryAudio());
            }
            else if (winner3rd == playerID && winner3rd != -1)
            {
                player.reward_Wins(2);
                playerWon = true;
                GlobalAudio.play(19, 0, 1.5f);
                StartCoroutine(playVictoryAudio());
            }
            else if (!isLateJoiner)
            {
                printConsoleMessage(Language.getText("HUD", "You Lost!"));
                GlobalAudio.play(20, 0, 1.5f);
                StartCoroutine(playDefeatAudio());
            }
        }
        gameWinner = -1;
        Hashtable matchResult = new Hashtable();
        matchResult.Add("teams", 0);
        matchResult.Add("w1", winner1st);
        matchResult.Add("w2", winner2nd);
        matchResult.Add("w3", winner3rd);
        matchResult.Add("rounds", false);
        NavMenuViewController.OnMatchEnded(matchResult);
        yield return new WaitForSeconds(1f);
        endGame(false);
        if (playerWon && LobbyController.loginMode == LoginMode.Kongregate && !LobbyController.isGuest)
            Application.ExternalEval("   var services = kongregate.services;" + "   var params=[services.getUserId(), services.getGameAuthToken()].join('|');" + "   GetUnity().SendMessage('NetworkController', 'submitStats', params);");
    }

    /// <summary>
    /// Zeroes team scores and player stats. Modes with inverse scoring start each player at
    /// scoreLimit instead of 0. resetTeams also clears head counts and moves every player to team
    /// -2. Finally the clock deadline is cleared.
    /// </summary>
    [RPC]
    public virtual void resetGame(bool resetTeams)
    {
        int teamIndex;
        if (teamCount > 0)
        {
            for (teamIndex = 0; teamIndex < teamScore.Length; ++teamIndex)
            {
                teamScore[teamIndex] = 0;
                if (resetTeams)
                    teamCounter[teamIndex] = 0;
            }
        }
        int playerIndex = 0;
        for (int length = players.Length; playerIndex < length; ++playerIndex)
        {
            if (players[playerIndex] != null)
            {
                if ((bool)GameControllerScript.gameModeController && GameControllerScript.gameModeController.gameMode.inverseScoring)
                    players[playerIndex].score = scoreLimit;
                else
                    players[playerIndex].score = 0;
                players[playerIndex].kills = 0;
                players[playerIndex].deaths = 0;
                players[playerIndex].streak = 0;
                players[playerIndex].headStreak = 0;
                players[playerIndex].knifeStreak = 0;
                players[playerIndex].isDead = false;
                players[playerIndex].clearAttackers();
                players[playerIndex].resetOperableDamage();
                if (resetTeams)
                    players[playerIndex].teamID = -2;
            }
        }
        timeRemaining = 0.0f;
    }

    /// <summary>
    /// The server assigns a team. Negative teams are ignored. autoSetTeam is set, and both
    /// teamSelection and teamID adopt it, so joinGame needs no pick.
    /// </summary>
    [RPC]
    public virtual void autoJoinTeam(int teamID)
    {
        if (teamID < 0)
            return;
        LogMgr.Log(LogCategory.NetworkAndGFX, "autoJoinTeam: " + teamID);
        autoSetTeam = true;
        teamSelection = teamID;
        ClientScript.teamID = teamID;
    }

    /// <summary>
    /// Restores one player's earned totals, score and streak counters, for example after a rejoin.
    /// </summary>
    [RPC]
    public virtual void updateStats(
      int thePlayerID,
      int xpEarned,
      int honorsEarned,
      int score,
      int kills,
      int deaths,
      int streak,
      int headStreak,
      int knifeStreak)
    {
        LogMgr.Log(LogCategory.NetworkAndGFX, "Player State Restored");
        if (thePlayerID < 0 || thePlayerID >= players.Length)
            return;
        Player player = players[thePlayerID];
        if (player == null)
            return;
        player.xpEarned = xpEarned;
        player.honorsEarned = honorsEarned;
        player.score = score;
        player.kills = kills;
        player.deaths = deaths;
        player.streak = streak;
        player.headStreak = headStreak;
        player.knifeStreak = knifeStreak;
    }

    /// <summary>
    /// Shows the picked-up item's title. itemID must be a valid index into the item list.
    /// </summary>
    public static void receivedPickup(int itemID)
    {
        InventoryItem inventoryItem = InventoryController.itemList[itemID];
        if (inventoryItem == null)
            return;
        theInstance.specialMessage(Language.getText("HUD", "Picked Up ^0!").Replace("^0", inventoryItem.title));
    }

    /// <summary>
    /// Applies an achievement update. Missions play a completion or failure sound. A completed
    /// achievement is announced to clan members under the player's nick name; in a match the local
    /// chat shows it as the player's own, and the server is asked to broadcast it.
    /// </summary>
    public static void updateAchievement(BinaryStream b)
    {
        bool earned = false;
        PlayerAchievement playerAchievement = AchievementController.UpdateAchievement(b, out earned);
        if (playerAchievement.achievement == null)
            return;
        AchievementViewController.OnAchievementChanged(playerAchievement, earned);
        if (playerAchievement.achievement.type == AchievementType.Mission)
        {
            if (playerAchievement.IsCompleted)
                GlobalAudio.play(17, teamID, 0.5f);
            else if (playerAchievement.IsFailed)
                GlobalAudio.play(18, teamID, 0.5f);
        }
        if (!playerAchievement.IsCompleted)
            return;
        string msg = null;
        if (playerAchievement.achievement.type == AchievementType.General)
            msg = Language.getText("Achievements", "^0 earned achievement:") + " " + playerAchievement.achievement.achievementName;
        else if (playerAchievement.achievement.type == AchievementType.Mission)
            msg = Language.getText("Achievements", "^0 completed mission:") + " " + playerAchievement.achievement.achievementName;
        else if (playerAchievement.achievement.type == AchievementType.Medal)
            msg = Language.getText("Achievements", "^0 earned award:") + " " + playerAchievement.achievement.achievementName;
        ClanController.sendAchievementChatToMembers(msg.Replace("^0", nickName));
        if (!NetworkFunctions.network.isClient)
            return;
        NetworkChatScript.theInstance.printChat(msg.Replace("^0", Language.getText("Friends", "You")), string.Empty, new Color(1f, 0.4f, 0.0f));
        NetworkFunctions.network.RPC(GameNetworkCommand.receivedAchievementEarned, RPCMode.Server, new object[2]
        {
      serverID,
      msg.Replace("^0", nickName)
        });
    }

    /// <summary>
    /// Reads the signed profile in this order: byte version, string display name, int32 xp, string
    /// clan, string key. The sender must match this order. While connected it forwards everything
    /// to the server together with the lobby role.
    /// </summary>
    public virtual void receivedSignedInfo(BinaryStream b)
    {
        if (!useSignedRequests)
            return;
        signedData = new SignedData();
        signedData.version = b.ReadByte();
        signedData.displayName = b.ReadString();
        signedData.xp = b.ReadInt32();
        signedData.clan = b.ReadString();
        signedData.key = b.ReadString();
        playerName = signedData.displayName;
        if (!NetworkFunctions.network.isClient)
            return;
        NetworkFunctions.network.RPC(GameNetworkCommand.receiveSignedData, RPCMode.Server, new object[7]
        {
      serverID,
      LobbyController.role,
       signedData.version,
      signedData.displayName,
      signedData.clan,
       signedData.xp,
      signedData.key
        });
    }

    /// <summary>
    /// Fades the victory music in over 4 seconds, holds it at the settings volume while the next
    /// match has not begun or its countdown runs, then fades out over 2 seconds. musicVolume is 0
    /// to 100; at 80, two seconds in gives 0.5 × 0.8 = 0.4.
    /// </summary>
    virtual public IEnumerator playVictoryAudio()
    {
        if (!(bool)victoryMusic)
            yield break;
        AudioSource musicComp = victoryMusic;
        musicComp.volume = 0.0f;
        musicComp.Play();
        float waitForMusicPlayingTimer = Time.time;
        while ((double)Time.time - (double)waitForMusicPlayingTimer < 4.0)
        {
            musicComp.volume = (Time.time - waitForMusicPlayingTimer) / 4f * (GameSettingsController.musicVolume / 100f);
            yield return null;
        }
        while ((!matchStarted || isPreGameCountdownActive()) && NetworkFunctions.network.isClient)
        {
            yield return new WaitForSeconds(1f);
            musicComp.volume = GameSettingsController.musicVolume / 100f;
        }
        waitForMusicPlayingTimer = Time.time;
        while ((double)Time.time - (double)waitForMusicPlayingTimer < 2.0)
        {
            musicComp.volume = (float)((1.0 - ((double)Time.time - (double)waitForMusicPlayingTimer) / 2.0) * (GameSettingsController.musicVolume / 100.0));
            yield return null;
        }
        musicComp.Stop();
    }

    /// <summary>
    /// Same fade-in, hold and fade-out as playVictoryAudio, for the defeat music.
    /// </summary>
    virtual public IEnumerator playDefeatAudio()
    {
        if (!(bool)defeatMusic)
            yield break;
        AudioSource musicComp = defeatMusic;
        musicComp.volume = 0.0f;
        musicComp.Play();
        float waitForMusicPlayingTimer = Time.time;
        while ((double)Time.time - (double)waitForMusicPlayingTimer < 4.0)
        {
            musicComp.volume = (Time.time - waitForMusicPlayingTimer) / 4f * (GameSettingsController.musicVolume / 100f);
            yield return null;
        }
        while ((!matchStarted || isPreGameCountdownActive()) && NetworkFunctions.network.isClient)
        {
            yield return new WaitForSeconds(1f);
            musicComp.volume = GameSettingsController.musicVolume / 100f;
        }
        waitForMusicPlayingTimer = Time.time;
        while ((double)Time.time - (double)waitForMusicPlayingTimer < 2.0)
        {
            musicComp.volume = (float)((1.0 - ((double)Time.time - (double)waitForMusicPlayingTimer) / 2.0) * (GameSettingsController.musicVolume / 100.0));
            yield return null;
        }
        musicComp.Stop();
    }

    /// <summary>
    /// Recomputes friend and clan flags for every present player, for when social data or the
    /// player's clan changes mid-match.
    /// </summary>
    public static void updateInGamePlayers()
    {
        if (players == null)
            return;
        foreach (Player player in players)
        {
            if (player != null)
            {
                player.isFriend = SocialController.isFriends(player.userID);
                bool sameClan = clanName != string.Empty;
                if (sameClan)
                    sameClan = player.clanName == clanName;
                player.isClan = sameClan;
            }
        }
    }

    /// <summary>
    /// Starts waiting for a connection unless one is already pending. mapID and gameType are set
    /// now; -1 for either selects matchmaking.
    /// </summary>
    public static void waitForConnection(int theMapID, int theGameType)
    {
        if (isConnecting)
            return;
        isConnecting = true;
        mapID = theMapID;
        gameType = theGameType;
        theInstance.StartCoroutine(theInstance.m_waitForConnection(theMapID, theGameType));
    }

    /// <summary>
    /// Watches a connection attempt. It waits up to 15 seconds for the client to connect, then at
    /// least 10 more seconds and until asset downloads finish. It clears the flags on success. On
    /// timeout, or when a quickmatch lands on map 14, it disconnects and asks for a new quickmatch.
    /// </summary>
    private IEnumerator m_waitForConnection(int theMapID, int theGameType)
    {
        if (theGameType == -1 || theMapID == -1)
            isMatchMaking = true;
        while ((double)Time.time < delayConnection)
            yield return null;
        float timer = Time.time + 15;
        while (!NetworkFunctions.network.isClient && (double)Time.time < (double)timer)
        {
            yield return new WaitForSeconds(0.5f);
            // A quickmatch that was given map 14 stops waiting, and the retry branch below runs.
            if (theMapID == -1 && mapID == 14)
                break;
            // isConnecting cleared elsewhere, for example by OnConnected, ends the first wait
            // early.
            if (!isConnecting)
                break;
        }
        timer = Time.time + 10;
        // While connected and downloads remain, this wait has no time limit.
        while (NetworkFunctions.network.isClient && ((double)Time.time < (double)timer || (double)DynamicAssets.getDownloadProgress() < 1.0))
        {
            yield return new WaitForSeconds(0.5f);
            if (theMapID == -1 && mapID == 14)
                break;
        }
        if (!NetworkFunctions.network.isClient && !NavMenuViewController.IsInMatch())
        {
            LogMgr.LogWarning("Player disconnected");
            isConnecting = false;
            isMatchMaking = false;
            NetworkFunctions.network.Disconnect();
            disconnectFromServer();
        }
        else
        {
            if (NetworkFunctions.network.isClient && (theMapID != -1 || mapID != 14))
            {
                if (theGameType == -1 || theMapID == -1)
                {
                    isConnecting = false;
                    isMatchMaking = false;
                    LogMgr.Log(LogCategory.NetworkAndGFX, "Quickmatch Completed");
                }
            }
            else
            {
                LogMgr.LogWarning("Connection timed out.");
                NetworkFunctions.network.Disconnect();
                disconnectFromServer();
                yield return new WaitForSeconds(1.5f);
                isConnecting = false;
                isMatchMaking = false;
                yield return new WaitForSeconds(1.5f);
                // The retry uses map 0 or above and restarts the watch, so a quickmatch keeps
                // retrying until it connects to a map other than 14.
                MSConnectionClientSide.findQuickMatch(theGameType, Mathf.Max(0, theMapID));
                waitForConnection(theMapID, theGameType);
            }
        }
    }

    /// <summary>
    /// Unloads every map bundle 2 seconds after a disconnect. With unloadAll, loaded assets are
    /// unloaded as well, and progress is reset so the map downloads again next time.
    /// </summary>
    virtual public IEnumerator unloadAsset(bool unloadAll)
    {
        yield return new WaitForSeconds(2f);
        DynamicAssets dynamicAssets = LobbyController.theInstance.maps;
        DynamicAsset dynamicAsset = null;
        for (int index = 0; index < dynamicAssets.dynamicAssets.Length; ++index)
        {
            dynamicAsset = dynamicAssets.dynamicAssets[index];
            if (dynamicAsset != null)
            {
                if (dynamicAsset.asset != null)
                {
                    dynamicAsset.asset.Unload(unloadAll);
                    if (unloadAll)
                        LogMgr.Log(LogCategory.Asset, "<color=green>Unloaded Arena: " + index + "</color>");
                }
                if (unloadAll)
                {
                    dynamicAsset.asset = null;
                    dynamicAsset.progress = 0.0f;
                }
            }
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Unloads every map bundle except the current map, skipping bundles still downloading
    /// (progress strictly between 0 and 1).
    /// </summary>
    public virtual void unloadArenas()
    {
        DynamicAssets maps = LobbyController.theInstance.maps;
        DynamicAsset dynamicAsset = null;
        for (int index = 0; index < maps.dynamicAssets.Length; ++index)
        {
            if (ClientScript.mapID != index)
            {
                dynamicAsset = maps.dynamicAssets[index];
                if (dynamicAsset != null && (dynamicAsset.progress <= 0.0 || dynamicAsset.progress >= 1.0))
                {
                    if (dynamicAsset.asset != null)
                    {
                        dynamicAsset.asset.Unload(true);
                        LogMgr.Log(LogCategory.Asset, "<color=green>Unloaded Arena: " + index + "</color>");
                    }
                    dynamicAsset.asset = null;
                    dynamicAsset.progress = 0.0f;
                }
            }
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Prints a green HUD message; servers skip it.
    /// </summary>
    public virtual void specialMessage(string message)
    {
        if (NetworkFunctions.network.isServer)
            return;
        GameControllerScript.printMessage(message, Color.green);
    }

    /// <summary>
    /// Resets all session statics. While a connection attempt is pending it hands over to
    /// disconnectFromServer instead, which comes back here only when nothing is connecting.
    /// </summary>
    public static void endGameSession()
    {
        if (isConnecting)
        {
            theInstance.disconnectFromServer();
        }
        else
        {
            player = null;
            autoSetTeam = false;
            theInstance.throttleTime = 0;
            serverAddress = string.Empty;
            serverID = -1;
            playerID = -1;
            sessionID = -1;
            teamID = -1;
            teamSelection = -1;
            theTypeID = -1;
            leader = -1;
            defendingTeam = -1;
            timeRemaining = 0f;
            isShowingDeathSequence = false;
            removeDynamicObjects();
            DecalControllerScript.destroyAll();
            GameControllerScript.theHudController.setPlayerListVisible(false);
            joinedGame = false;
            joinedOnce = false;
            joinedOncePerMatch = false;
            isLateJoiner = false;
            gameEnded = false;
            theInstance.matchStarted = false;
            GameSettingsController.ambientOcclusion2 = GameSettingsController.ambientOcclusion;
            // Team scores are zeroed but keep their length for the next state packet.
            if (!RuntimeServices.EqualityOperator(teamScore, null))
                teamScore = new int[teamScore.Length];
            MSConnectionClientSide.sendActiveGame();
            playerCount = 0;
            CameraControllerScript.clearRocketCam();
            SpawnPoint.cleanUp();
            ArenaObject.cleanUp();
        }
    }

    /// <summary>
    /// Asks to join the current session. It hides the lobby, waits up to 5 seconds (checking every
    /// 0.5) for session and server IDs, and disconnects on timeout or when already disconnected. It
    /// needs signedData, then sends the join with a new view ID on the legacy network, and the
    /// active missions.
    /// </summary>
    public virtual IEnumerator joinCurrentSession()
    {
        LobbyController.setVisible(false);
        float waitForConnectionTimer = Time.time + 5f;
        while (sessionID == -1 || serverID == -1)
        {
            yield return new WaitForSeconds(0.5f);
            if ((double)Time.time > (double)waitForConnectionTimer || NetworkFunctions.network.peerType == NetworkPeerType.Disconnected)
            {
                NetworkFunctions.network.Disconnect();
                yield break;
            }
        }
        LogMgr.Log(LogCategory.NetworkAndGFX, "Joining session: " + sessionID + " Player: " + serverID);
        if (RuntimeServices.EqualityOperator(signedData, null))
            yield break;
        if (LegacyNetwork.IsActive)
        {
            player_NetworkView.networkView1.viewID = Network.AllocateViewID();
            player_NetworkView.networkView1.observed = player_NetworkView;
            player_NetworkView.networkView1.stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
            NetworkFunctions.network.RPC(GameNetworkCommand.connectToGameSession_Legacy, RPCMode.Server, new object[11]
            {
        sessionID,
        serverID,
        userID,
        FeatureManager.build,
        LobbyController.role,
        player_NetworkView.networkView1.viewID,
        signedData.version,
        signedData.displayName,
        signedData.clan,
        signedData.xp,
        signedData.key
            });
        }
        else
            NetworkFunctions.network.RPC(GameNetworkCommand.connectToGameSession, RPCMode.Server, new object[10]
            {
        sessionID,
        serverID,
        userID,
        FeatureManager.build,
        LobbyController.role,
        signedData.version,
        signedData.displayName,
        signedData.clan,
        signedData.xp,
        signedData.key
            });
        sendPlayerMissions();
    }

    /// <summary>
    /// Sends up to three active mission IDs, using -1 for empty slots. More than three active
    /// missions would index past the array.
    /// </summary>
    public virtual void sendPlayerMissions()
    {
        int[] missionIDs = new int[3];
        for (int index = 0; index < missionIDs.Length; ++index)
            missionIDs[index] = -1;
        for (int index = 0; index < AchievementController.activeMissions.Count; ++index)
        {
            if (AchievementController.activeMissions[index] != null)
                missionIDs[index] = AchievementController.activeMissions[index].achievement.id;
        }
        NetworkFunctions.network.RPC(GameNetworkCommand.receivePlayerMissions, RPCMode.Server, new object[4]
        {
      serverID,
       missionIDs[0],
       missionIDs[1],
       missionIDs[2]
        });
    }

    /// <summary>
    /// Closes a round or match. It snapshots the scoreboard, records final team scores (kills, or
    /// survivors in elimination modes), destroys characters and objects, and sets gameEnded for 5
    /// seconds. A following round keeps teams; otherwise teams and the round number reset.
    /// </summary>
    public virtual void endGame(bool roundsRemain)
    {
        LogMgr.Log(LogCategory.NetworkAndGFX, "endGame");
        gameEndedPlayerList = new UnityScript.Lang.Array();
        Player snapshot = null;
        foreach (Player matchPlayer in players)
        {
            if (matchPlayer != null)
            {
                snapshot = new Player(matchPlayer.id);
                snapshot.playerName = matchPlayer.playerName;
                snapshot.teamID = matchPlayer.teamID;
                snapshot.score = matchPlayer.score;
                snapshot.kills = matchPlayer.kills;
                snapshot.deaths = matchPlayer.deaths;
                snapshot.level = matchPlayer.level;
                gameEndedPlayerList.Add(snapshot);
            }
        }
        if (!roundsRemain)
            cleanUpAchievements();
        // Two-team matches use team scores when there is no respawn limit or in round modes, and
        // otherwise the number of surviving players per team.
        if (teamCount == 2)
        {
            if (respawnLimit == -1 || GameControllerScript.gameModeController.gameMode.rounds > 0)
            {
                finalScore1 = teamScore[0];
                finalScore2 = teamScore[1];
            }
            else
            {
                finalScore1 = getRemainingPlayers(0);
                finalScore2 = getRemainingPlayers(1);
            }
        }
        joinedGame = false;
        joinedOncePerMatch = false;
        autoSetTeam = false;
        endGameTimer = Time.time;
        gameEnded = true;
        matchStarted = false;
        destroyAllPlayers();
        removeDynamicObjects();
        TimedDestructionScript.removeAllDestroyed();
        DeadReplacement.removeAllDestroyed();
        if (joinedOnce)
            AnalyticsManager.logProgress(AnalyticsManager.GameProgress.MatchCompleted);
        if (roundsRemain)
        {
            // Between rounds, deaths are cleared only when a respawn limit applies, so eliminated
            // players can play the next round.
            if (respawnLimit > 0)
            {
                foreach (Player matchPlayer in players)
                {
                    if (matchPlayer != null)
                        matchPlayer.deaths = 0;
                }
            }
            ++GameModeController.round;
            if (joinedOnce)
                AnalyticsManager.logProgress(AnalyticsManager.GameProgress.RoundCompleted);
        }
        else
        {
            resetGame(true);
            leader = -1;
            teamID = -1;
            teamSelection = -1;
            forceTeam = -1;
            GameModeController.round = 0;
            if (joinedOnce)
            {
                // The mode IDs map to different completion events for each FeatureManager.appID.
                if (FeatureManager.appID == 0)
                {
                    if (GameControllerScript.gameModeController.gameMode.id == 1)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeTDMCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 3)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeDMCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 2)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeCTFCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 0)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeQDMCompleted);
                }
                else if (FeatureManager.appID == 1)
                {
                    if (GameControllerScript.gameModeController.gameMode.id == 0)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeTDMCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 3)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeDMCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 4)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeADCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 1)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeSCompleted);
                    else if (GameControllerScript.gameModeController.gameMode.id == 2)
                        AnalyticsManager.logProgress(AnalyticsManager.GameProgress.ModeHPCompleted);
                }
            }
        }
        timeRemaining = 0;
        if (teamCount != 0)
            theTypeID = -1;
        isLateJoiner = false;
        respawnTimer = Time.time;
        Resources.UnloadUnusedAssets();
        VehicleSpawnGUI.DoReset();
    }

    /// <summary>
    /// Destroys every character immediately, using the same -2 method the server uses for removals.
    /// </summary>
    public virtual void destroyAllPlayers()
    {
        foreach (Player player in players)
        {
            if (player != null && (bool)player.networkPlayerController)
                player.networkPlayerController.destructorImmediate(true, -2);
        }
    }

    /// <summary>
    /// True once the join request has gone out or the local player has a character.
    /// </summary>
    public static bool isJoinedGame() => joinedGame || playerIsInGame();

    public static bool getLateJoiner() => isLateJoiner;

    /// <summary>
    /// Deploy state by priority: 5 without an instance, 4 while the match closes, 3 after an end,
    /// then 2 during the countdown or 0 once the clock runs. Before the match starts it is 1, or 0
    /// on map 14.
    /// </summary>
    public static DeployState getDeployState()
    {
        int state;
        if (!(bool)theInstance)
            state = 5;
        else if (theInstance.matchinIsClosing)
            state = 4;
        else if (gameEnded)
            state = 3;
        else if (getGameStarted())
            state = !theInstance.isPreGameCountdownActive() ? 0 : 2;
        else
            state = mapID != 14 ? 1 : 0;
        return (DeployState)state;
    }

    public virtual int getPlayerID() => playerID;

    /// <summary>
    /// True only when the local Player record exists and has a spawned controller.
    /// </summary>
    public static bool playerIsInGame() => !RuntimeServices.EqualityOperator(player, null) && player.networkPlayerController != null;

    /// <summary>
    /// The same XP threshold instantiateNetworkPlayer uses to hide other players on map 14.
    /// </summary>
    public static bool hasCompletedBootCamp() => ClientScript.xp >= 10;

    /// <summary>
    /// Opens the spawn UI. It refuses late joiners, refuses while the match has ended, and refuses
    /// when a character already exists. Without force, it also refuses a player who has died once
    /// when no respawns remain under a respawn limit.
    /// </summary>
    public virtual bool respawn(bool force)
    {
        if (isLateJoiner)
            return false;
        if (!force && !GameControllerScript.hasRespawns() && !RuntimeServices.EqualityOperator(player, null) && player.deaths != 0 && respawnLimit != -1)
            return false;
        if (gameEnded)
        {
            gameMessage(Language.getText("Messages", "Please wait for the game to begin!"));
            return false;
        }
        if (playerIsInGame())
            return false;
        joinedGame = false;
        unjoinedTimer = Time.time;
        GameControllerScript.allowMouseInput = false;
        HUDController.OnSpawnedPlayer(playerID, teamID, infantryClass, playerName);
        return true;
    }

    public virtual void printChat(string name, string msg) => theChatController.printChat(name, msg);

    public virtual void printConsoleMessage(string msg) => theChatController.printConsoleMessage(msg);

    /// <summary>
    /// The weapon type in slot 0 for player p, or 0 when the player, the slots or slot 0 are
    /// missing.
    /// </summary>
    public static int GetPlayerClass(Player p) => p == null || p.equipedItems == null || p.equipedItems.Length == 0 ? 0 : (p.equipedItems[0] == null ? 0 : p.equipedItems[0].weaponType);

    /// <summary>
    /// After a full match, resets match-lifetime objectives that belong to missions or are
    /// client-owned, on unfinished achievements that do not verify. Only changed achievements are
    /// pushed to the view.
    /// </summary>
    public virtual void cleanUpAchievements()
    {
        int count = AchievementController.playerAchievements.Count;
        int objectiveCount = 0;
        for (int achievementIndex = 0; achievementIndex < count; ++achievementIndex)
        {
            PlayerAchievement playerAchievement = AchievementController.playerAchievements[achievementIndex];
            if (playerAchievement != null && !playerAchievement.IsCompleted && !playerAchievement.IsFailed)
            {
                objectiveCount = playerAchievement.achievement.objectives.Count;
                bool changed = false;
                for (int objectiveIndex = 0; objectiveIndex < objectiveCount; ++objectiveIndex)
                {
                    AchievementObjective achievementObjective = playerAchievement.achievement.objectives[objectiveIndex];
                    if (achievementObjective != null && (playerAchievement.achievement.type == AchievementType.Mission || achievementObjective.owner == ObjectiveControl.Client) && (playerAchievement.achievement.lifetime == AchievementLifetime.Match && !playerAchievement.achievement.Verify(playerAchievement.objectiveProgress, -1)))
                    {
                        playerAchievement.objectiveProgress[objectiveIndex] = 0;
                        changed = true;
                    }
                }
                if (changed)
                    AchievementViewController.OnAchievementChanged(playerAchievement);
            }
        }
    }

    public virtual void Main()
    {
    }
}
