/*
 * Runs the client's per-frame game state as a single scene instance, exposed through static fields
 * that other scripts read and set. Awake sets up the singleton, layer masks and the updateable
 * list. Update drives every registered IUpdateable. LateUpdate turns input, menu state, window
 * focus and connection state into respawn requests, menu visibility, cursor lock and input
 * permissions. OnMatchLoaded and OnMatchClosed bracket a match through isActiveMatch and the
 * game-mode controller. The static helpers handle spectating, camera view, team arrays, messages
 * and reward windows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable] 
public class GameControllerScript  : MonoBehaviour                             
{

    [System.NonSerialized]
    public static int focusingWindowID = -1;

    [System.NonSerialized]
    public static bool allowKeyInput = true;

    [System.NonSerialized]
    public static bool allowMouseInput = true;

    [System.NonSerialized]
    public static bool allowFiring = true;

    [System.NonSerialized]
    public static GameControllerScript theInstance;

    [System.NonSerialized]
    public static PlayerController thePlayerController;

    [System.NonSerialized]
    public static HUDController theHudController;

    [System.NonSerialized]
    public static bool isInit;

    [System.NonSerialized]
    public static bool hasRadar;
    
    [System.NonSerialized]
    public static bool isTextInput;

    [System.NonSerialized]
    public static bool showMap;

    [System.NonSerialized]
    public static GUISkin rcskin;

    [System.NonSerialized]
    public static Weather weather = Weather.Sunny;

    [System.NonSerialized]
    public static bool gameHasFocus;

    [System.NonSerialized]
    private static bool gameHadFocus;

    [System.NonSerialized]
    public static GameModeController gameModeController;

    [System.NonSerialized]
    public static bool isActiveMatch;

    [System.NonSerialized]
    public static bool isEditingKeys;

    [System.NonSerialized]
    public static string messageDialogText = string.Empty;

    [System.NonSerialized]
    private static bool gameMenuVisible;

    [System.NonSerialized]
    public static bool cursorVisible = true;

    [System.NonSerialized]
    public static Vector3 nullPosition = new Vector3(0,-10000,0);

    [System.NonSerialized]
    private static bool wasGameMenuVisible;

    [System.NonSerialized]
    private static int spectatorCurrentPlayer = -1;

    /// <summary>
    /// Created in Awake; registerUpdateableObject throws if called before that, while
    /// unregisterUpdateableObject tolerates it.
    /// </summary>
    [System.NonSerialized]
    private static List<IUpdateable> updateableObjects;
    
    /// <summary>
    /// Sampled at the end of each LateUpdate, and paired with wasPlayerInGame to detect the frame
    /// after the player enters the game.
    /// </summary>
    private bool isPlayerInGame;
    private bool wasPlayerInGame;

    public HUDController hudController;
    public GameObject gameCameraPrefab;
    public Transform audioListener;
    public GUISkin m_rcskin;
    public Font defaultFont;
    public GUIStyle loadingText;
    public GUIStyle messageDialogTextStyle;

    public LayerMask physicsForceLayer;
    public LayerMask knifeIgnoreMask;
    public LayerMask projectileIgnoreMask;
    public LayerMask projectileIgnoreMaskIncludeSelf;
    public LayerMask deployIgnoreMask;
    public LayerMask grenadeTossIgnoreMask;
    public LayerMask crouchIgnoreMask;
    public LayerMask bulletPassByMask;
    public LayerMask exitVehicleIgnoreMask;
    public LayerMask wheelColliderIgnoreMask;
    public LayerMask visibilityIgnoreMask;
    public LayerMask cameraIgnoreMask;
    public LayerMask targetPointIgnoreMask;
    public LayerMask wallGlitchSuicideMask;

    public AudioClip[] bulletPassBySounds;

    public Texture2D background;
    public PhysicMaterial dirtMaterial;
    public Material includeShader1;
    public Material includeShader2;
    public GUIStyle textButton;
    public Texture selection;
    public Transform features;

    /// <summary>
    /// Whether the previous LateUpdate counted as in-match, used to detect a change into a match
    /// while the menu was up.
    /// </summary>
    private bool lastRespawnCondition;

    public virtual void Awake()
    {
        // isInit is static, so only the first instance initializes. A later copy destroys itself
        // before inverting any masks, so no mask is inverted twice.
        if(isInit == true)
        {
            Destroy(gameObject);
            return;
        }

        isInit = true;
        
        audioListener.parent = transform.parent;
        theInstance = this;
        rcskin = m_rcskin;

        theHudController = hudController;

        // Each listed mask is stored inverted: it now holds every layer except those picked in the
        // inspector. For example, picking only layer 2 (value 4) stores ~4, which is all bits but
        // bit 2. physicsForceLayer, bulletPassByMask and wallGlitchSuicideMask are not inverted.
        knifeIgnoreMask = ~knifeIgnoreMask.value;
        projectileIgnoreMask = ~projectileIgnoreMask.value;
        projectileIgnoreMaskIncludeSelf = ~projectileIgnoreMaskIncludeSelf.value;
        deployIgnoreMask = ~deployIgnoreMask.value;
        exitVehicleIgnoreMask = ~exitVehicleIgnoreMask.value;
        grenadeTossIgnoreMask = ~grenadeTossIgnoreMask.value;
        crouchIgnoreMask = ~crouchIgnoreMask.value;
        wheelColliderIgnoreMask = ~wheelColliderIgnoreMask.value;
        visibilityIgnoreMask = ~visibilityIgnoreMask.value;
        cameraIgnoreMask = ~cameraIgnoreMask.value;
        targetPointIgnoreMask = ~targetPointIgnoreMask.value;
        DetonatorForce.physicsForceLayer = physicsForceLayer;

        updateableObjects = new List<IUpdateable>();

        gameHasFocus = true;
        gameHadFocus = true;

        // The features prefab is replaced by its instance, placed beside this object, and may
        // raise the asset version offset once.
        if(features)
        {
            features = Instantiate(features);
            features.parent = transform.parent;
            
            if(FeatureManager.offsetAssetVersion)
            {
                DynamicAssetController.s_versionOffset += 1000;
            }
        }
    }


    /// <summary>
    /// Impact particle pools are set up in Start, after every Awake has run.
    /// </summary>
    public virtual void Start()
    {
        ImpactParticlePooler.InitPools(10);
    }


    /// <summary>
    /// Runs once per match; the isActiveMatch guard stays set until OnMatchClosed clears it.
    /// </summary>
    public static void OnMatchLoaded()
    {
        if(isActiveMatch)
        {
            return;
        }

        isActiveMatch = true;

        if(LobbyController.theInstance.mainThemeMusic)
        {
            LobbyController.theInstance.StartCoroutine(LobbyController.theInstance.stopMenuMusic());
        }

        if(LobbyController.theInstance.loadingMusic)
        {
            LobbyController.theInstance.StartCoroutine(LobbyController.theInstance.stopLoadingMusic());
        }

        LobbyController.theInstance.setVolume();
        GameModeController.initStates(ClientScript.dynamicObjects, false);
        // Setting this to true stops the next LateUpdate from seeing a change into a match, so it
        // does not request a respawn on the frame after loading.
        theInstance.lastRespawnCondition = true;
        GameMode info = GameModeManager.getItem(ClientScript.gameType);

        if(info != null)
        {
            if(info.objectName != string.Empty)
            {
                GameObject go = new GameObject();
                go.name = info.name;
                // The game-mode component's type comes from the mode's objectName string. It is
                // attached to a new GameObject named after the mode, and only gets its mode and
                // OnMatchAwake call if the add succeeded.
                gameModeController = (GameModeController)go.AddComponent(System.Type.GetType(info.objectName));

                if(gameModeController)
                {
                    gameModeController.gameMode = info;
                    gameModeController.OnMatchAwake();
                }
            }
        }
    }


    /// <summary>
    /// A coroutine: while a connection is in progress it does nothing. Otherwise it clears match
    /// state at once and disconnects one second later.
    /// </summary>
    public static IEnumerator OnMatchClosed()
    {
        if(ClientScript.isConnecting)
        {
            yield break;
        }

        isActiveMatch = false;
        gameModeController = null;
        NavMenuViewController.OnMatchClosed();
        // Connection attempts are pushed 4 seconds into the future, before the 1-second wait, so
        // the delay covers the disconnect that follows.
        ClientScript.delayConnection = Time.time + 4;
        yield return new WaitForSeconds(1);

        if(NetworkFunctions.network.isClient)
        {
            NetworkFunctions.network.Disconnect();
        }
    }

    public static void registerUpdateableObject(IUpdateable obj)
    {
        updateableObjects.Add(obj);
    }

    /// <summary>
    /// Searches from the end and removes only the last matching entry. If an object was registered
    /// twice, one entry stays.
    /// </summary>
    public static void unregisterUpdateableObject(IUpdateable obj)
    {
        if(updateableObjects == null)
        {
            return;
        }

        for(int i = updateableObjects.Count - 1; i >= 0; i--)
        {
            if(obj != updateableObjects[i])
            {
                continue;
            }

            updateableObjects.RemoveAt(i);
            break;
        }
    }

    public virtual void Update()
    {
        IUpdateable updateableObject = null;

        // Runs from the end so that removing a null entry at i does not shift entries not yet
        // visited.
        for(int i = updateableObjects.Count - 1; i >= 0; i--)
        {
            updateableObject = updateableObjects[i];

            if(updateableObject != null)
            {
                updateableObject.DoUpdate();
                continue;
            }

            updateableObjects.RemoveAt(i);
        }
    }

    public virtual void LateUpdate()
    {
        // True only while connecting or while in a live client session outside the death sequence,
        // and only if a match is active. It is reused below for respawn requests.
        bool inMatch = false;

        // if gameplay loop
        if(ClientScript.isConnecting || (ClientScript.sessionID != -1 && NetworkFunctions.network.isClient && !ClientScript.isShowingDeathSequence))
        {
            // With no menu open, the spectate key cycles views only when the local player is not
            // in the game. A fire press while not in game asks ClientScript to respawn and shows
            // the game menu.
            inMatch = isActiveMatch;

            // if not dialog blocksInput
            if(isActiveMatch && NavMenuViewController.getMenuState() == MenuState.None)
            {
                // respawning, switching, player dead while trying to spawn
                if(InputMapper.GetKeyDown("Spectate Next Player") && !GUIControl.IsGUIClicked() && !getTextInput())
                {
                    if(thePlayerController == null || !ClientScript.playerIsInGame())
                    {
                        setView(null);
                        setSpectatorNextPlayer();
                    }
                }

                if(InputMapper.GetKeyDown("Primary Fire") && !GUIControl.IsGUIClicked() && !ClientScript.playerIsInGame())
                {
                    if(ClientScript.theInstance.respawn(false))
                    {
                        setGameMenuVisible(true);
                    }
                    else
                    {
                        setGameMenuVisible(true);
                    }
                }
            }
        }

        // Leaving windowed mode goes through GameSettingsController.setResolution, while leaving
        // fullscreen just clears Screen.fullScreen.
        if(InputMapper.GetKeyDown("Toggle Fullscreen"))
        {
            if(Screen.fullScreen == false)
            {
                GameSettingsController.setResolution(true);
            }
            else
            {
                Screen.fullScreen = false;
            }
        }

        // When the menu is visible and not in key editing, the Menu key closes it only during an
        // in-progress deploy in a joined game. When the menu is hidden, the key opens it and, in a
        // match, requests a respawn.
        if(InputMapper.GetKeyDown("Menu") && !getTextInput() && !WindowManager.IsAnyWindowOpen() && !getTextInput())
        {
            if(NavMenuViewController.IsVisible() && !isEditingKeys)
            {
                if(ClientScript.getDeployState() == DeployState.InProgress && ClientScript.isJoinedGame())
                {
                    setGameMenuVisible(false);
                    
                    if(ClientScript.playerIsInGame())
                    {
                        LockCursor();
                    }
				}
            }
            else
            {
                setGameMenuVisible(true);

                if(inMatch)
                {
                    ClientScript.theInstance.respawn(false);
                }
            }
        }

        // The two player flags come from the last two LateUpdates. This closes the deploy menu on
        // the frame after the player first appears in game, if the window still has focus.
        if(isPlayerInGame && !wasPlayerInGame && ClientScript.getDeployState() == DeployState.InProgress && NavMenuViewController.getMenuState() == MenuState.MatchDeploy && gameHasFocus)
        {
            setGameMenuVisible(false);
            LogMgr.Log("Respawned");
        }

        // if focus lost while not in gamemenu
        if(!gameHasFocus && !NavMenuViewController.IsVisible())
        {
            // Losing focus with the menu hidden forces the menu open, and in a match it also
            // requests a respawn.
            setGameMenuVisible(true);

            if(inMatch)
            {
                ClientScript.theInstance.respawn(false);
            }
        }

        // Each previous value is saved before the current one is sampled. After this block,
        // gameMenuVisible reflects NavMenuViewController for this frame and wasGameMenuVisible the
        // last one.
        wasGameMenuVisible = gameMenuVisible;
        gameMenuVisible = NavMenuViewController.IsVisible();
        wasPlayerInGame = isPlayerInGame;
        isPlayerInGame = ClientScript.playerIsInGame();

        // Fires on the first frame counted as in-match after one that was not, if the menu was
        // visible on the previous sample.
        if(inMatch && !lastRespawnCondition && wasGameMenuVisible)
        {
            ClientScript.theInstance.respawn(false);
        }

        gameHadFocus = gameHasFocus;

        // The value is OR-ed with its current contents, so any code that set cursorVisible to true
        // earlier in the frame keeps the cursor free. It is cleared again below.
        cursorVisible = cursorVisible || gameMenuVisible || !NetworkFunctions.network.isClient || !ClientScript.isJoinedGame();

        if(cursorVisible == true)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            allowMouseInput = false;
            allowKeyInput = false;

            // if not playing
            if(NavMenuViewController.menuState == MenuState.None && !ClientScript.isJoinedGame() && !HUDController.IsChatActive())
            {
                // Chat input is allowed only with the cursor free, no menu state, no joined game
                // and the HUD chat inactive.
                NetworkChatScript.allowChatInput = true;
            }
            else
            {
                NetworkChatScript.allowChatInput = false;
            }
        }
        else
        {
            if(NavMenuViewController.getMenuState() != MenuState.None)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                Cursor.visible = false;
                
                if(Cursor.visible == false)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                }
                else
                {
                    Cursor.lockState = CursorLockMode.None;
                }
            }

            // With the cursor hidden, mouse and key input follow window focus, and keys are also
            // blocked while text is being typed.
            allowMouseInput = gameHasFocus;
            allowKeyInput = !getTextInput() && gameHasFocus;
            NetworkChatScript.allowChatInput = !HUDController.IsChatActive();
        }

        // isTextInput and cursorVisible are per-frame requests: they are reset here, so callers
        // must set them again every frame.
        isTextInput = false;
        cursorVisible = false;
        lastRespawnCondition = inMatch;
    }

    public static void LockCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// In the editor, focus changes are ignored. In fullscreen the game always counts as focused;
    /// in a window it follows the reported focus.
    /// </summary>
    public virtual void OnApplicationFocus(bool focus)
    {
        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }

        if(Screen.fullScreen == false)
        {
            gameHasFocus = focus;
        }
        else
        {
            gameHasFocus = true;
        }
    }

    public static bool isDialogVisible()
    {
        return WindowManager.IsAnyWindowOpen();
    }

    /// <summary>
    /// Counts non-null entries of ClientScript.dynamicObjects whose item type matches operableType.
    /// </summary>
    public static int getOperableCount(ItemType operableType)
    {
        DynamicObject[] dobs = ClientScript.dynamicObjects;
        int count = 0;

        foreach(DynamicObject dob in dobs)
        {
            if(dob != null && dob.item.itemType == operableType)
            {
                count += 1;
            }
        }

        return count;
    }

    public static void playBulletPassby(Vector3 audioPosition)
    {
        // Random.Range with integer bounds excludes the upper bound, so any index from 0 to Length
        // - 1 can be picked. An empty slot is skipped.
        AudioClip clip = theInstance.bulletPassBySounds[Random.Range(0, theInstance.bulletPassBySounds.Length)];

        if(clip)
        {
            AudioSource.PlayClipAtPoint(clip, audioPosition);
        }
    }

    /// <summary>
    /// Does nothing on the server or when FirstPersonScript is absent. Passing null clears the
    /// camera target and removes the view from the current player.
    /// </summary>
    public static void setView(PlayerController target)
    {
        if(NetworkFunctions.network.isServer || FirstPersonScript.theInstance == null)
        {
            return;
        }

        if(target) CameraControllerScript.theInstance.removeDeathFocus();
        if(thePlayerController && target == null) thePlayerController.theCharacter.removeView();
        thePlayerController = target;

        // A player inside an operable gets no new camera target here, so the camera keeps its
        // previous target.
        if(target)
        {
            if(target.operable == null) CameraControllerScript.setTarget(target.theCharacter.runOverCollider);
        }
        else CameraControllerScript.setTarget(null);

        // First-person visuals are shown only for an on-foot target whose getCameraPrimaryPosition
        // is true. setView then runs as a coroutine on this instance.
        if(target != null && target.operable == null && target.getCameraPrimaryPosition())
        {
            FirstPersonScript.theInstance.setVisible(true);
            theInstance.StartCoroutine(target.theCharacter.setView());
        }
        else FirstPersonScript.theInstance.setVisible(false);
    }

    public static void setGameMenuVisible(bool visible)
    {
        NavMenuViewController.setVisible(visible);
    }

    public static bool getGameMenuVisible()
    {
        return gameMenuVisible;
    }

    /// <summary>
    /// Only acts on a locally owned player. Sprint is turned off via a message that needs no
    /// receiver, the desired direction is zeroed, and the shared stopMovement flag is raised.
    /// </summary>
    public static void StopPlayerMovement()
    {
        if(thePlayerController == null || !thePlayerController.networkPlayerScript.isMine())
        {
            return;
        }

        thePlayerController.theCharacter.gameObject.SendMessage("setSprint", false, SendMessageOptions.DontRequireReceiver);
        thePlayerController.theCharacter.motor.desiredMovementDirection = new Vector3(0, 0, 0);
        CharacterControllerScript.stopMovement = true;
    }

    /// <summary>
    /// Scores are kept when the array length already matches, while counters are always reset. For
    /// example, c = 2 with a 2-long teamScore keeps both scores; c = 3 replaces it with three
    /// zeros.
    /// </summary>
    public static void setTeamCount(int c)
    {
        ClientScript.teamCount = c;
        
        if(ClientScript.teamScore == null || ClientScript.teamScore.Length != c)
        {
            ClientScript.teamScore = new int[c];
        }

        ClientScript.teamCounter = new int[c];
    }

    public static string getDateTime() => System.DateTime.Now.ToString();

    public static void printChat(string msg)
    {
        NetworkChatScript.theInstance.printChat(msg, string.Empty);
    }

    public static void printMessage(string msg)
    {
        if(NetworkFunctions.network.isServer)
        {
            return;
        }

        theHudController.printMessage(msg, Color.white);
    }

    public static void printMessage(string msg, Color c)
    {
        if(NetworkFunctions.network.isServer)
        {
            return;
        }

        theHudController.printMessage(msg, c);
    }

    public static void displayNewRank(int id)
    {
        WindowManager.RewardWindow(1, id, RewardController.coinsPerLevel, RewardController.honorsPerLevel, 0, InventoryViewController.instance.GetItemReference(684, InventoryState.Required));
    }

    /// <summary>
    /// A streak of 7 or more picks item reference 6 for the reward window; lower streaks pick 5.
    /// </summary>
    public static void displayStreakAchievement(int streak)
    {
        ItemReference r = null;

        if(streak >= 7)
        {
            r = InventoryViewController.instance.GetItemReference(6, InventoryState.Required);
        }
        else
        {
            r = InventoryViewController.instance.GetItemReference(5, InventoryState.Required);
        }

        WindowManager.RewardWindow(0, streak, 0, 0, 0, r);
    }

    // For display in game UIs
    public static void displayMessageDialog(string msg)
    {
        WindowManager.OKWindow(Language.getText("General", "Alert").ToUpper(), msg, null);
    }

    /// <summary>
    /// Requires a joined game, a session ID other than -1, and a network peer of type Client.
    /// </summary>
    public static bool gameStarted()
    {
        return ClientScript.isJoinedGame() && ClientScript.sessionID != -1 && NetworkFunctions.network.peerType == NetworkPeerType.Client;
    }

    /// <summary>
    /// True for this frame's text-input request or when either chat reports itself active.
    /// </summary>
    public static bool getTextInput()
    {
        return isTextInput || NetworkChatScript.theInstance.isChatActive() || HUDController.IsChatActive();
    }

    /// <summary>
    /// True only on the frame the left mouse button goes down while Ctrl or Alt is held.
    /// </summary>
    public static bool isModifierClick()
    {
        if(Input.GetMouseButtonDown(0))
        {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        }

        return false;
    }

    /// <summary>
    /// Moves the spectated index forward with wraparound. It tries at most players.Length - 1 slots
    /// and stops at the first usable player.
    /// </summary>
    public static void setSpectatorNextPlayer()
    {
        if(ClientScript.playerIsInGame())
        {
            return;
        }

        // With no players at all, a respawn(true) request is made instead of spectating.
        if(ClientScript.playerCount == 0 || ClientScript.players.Length == 0)
        {
            ClientScript.theInstance.respawn(true);
            return;
        }

        if(CameraControllerScript.fisheye)
        {
            CameraControllerScript.fisheye.enabled = false;
        }

        // A spectator-role 0 client that has not joined in this match gets the game menu instead
        // of a view.
        if(ClientScript.joinedOncePerMatch == false && LobbyController.role == 0)
        {
            setGameMenuVisible(true);
            return;
        }

        Player player = null;

        for(int i = 0; i < ClientScript.players.Length - 1; i++)
        {
            // Starting from -1, the first call tries index 0. For example, with 4 players and
            // index 2, it tries 3, then 0, then 1.
            spectatorCurrentPlayer += 1;

            if(spectatorCurrentPlayer > ClientScript.players.Length - 1)
            {
                spectatorCurrentPlayer = 0;
            }

            player = ClientScript.players[spectatorCurrentPlayer];

            // In team games where the local team is known, only teammates can be chosen, unless
            // the lobby role is above 0.
            if(ClientScript.teamCount > 1 && ClientScript.teamID != -1)
            {
                if(player != null && player.networkPlayerController)
                {
                    if(player.teamID == ClientScript.teamID || LobbyController.role > 0)
                    {
                        theHudController.resetHitDirections();
                        setView(player.networkPlayerController.thePlayerController);
                        HUDController.OnSpectatedPlayerChanged();
                        break;
                    }
                }
            }
            else
            {
                if(player != null && player.networkPlayerController)
                {
                    theHudController.resetHitDirections();
                    setView(player.networkPlayerController.thePlayerController);
                    HUDController.OnSpectatedPlayerChanged();
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Looks the player up by id rather than by array position. The range check compares pid
    /// against the array length before that search.
    /// </summary>
    public static void setSpectatorToPlayer(int pid)
    {
        if(ClientScript.playerIsInGame())
        {
            return;
        }

        if(ClientScript.playerCount == 0 || ClientScript.players.Length == 0)
        {
            ClientScript.theInstance.respawn(true);
            return;
        }

        if(pid < 0 || pid >= ClientScript.players.Length)
        {
            return;
        }

        // Lobby role 0 cannot pick a player directly; only setSpectatorNextPlayer works for it.
        if(LobbyController.role == 0)
        {
            return;
        }

        if(CameraControllerScript.fisheye)
        {
            CameraControllerScript.fisheye.enabled = false;
        }

        Player player = null;

        for(int i = 0; i < ClientScript.players.Length; i++)
        {
            player = ClientScript.players[i];

            // On a match, the array position is stored so setSpectatorNextPlayer continues from
            // this player.
            if(player != null && player.id == pid && player.networkPlayerController && player.networkPlayerController.thePlayerController)
            {
                spectatorCurrentPlayer = i;
                theHudController.resetHitDirections();
                setView(player.networkPlayerController.thePlayerController);
                HUDController.OnSpectatedPlayerChanged();
                return;
            }
        }

        // If no entry matches, the view is cleared but the stored spectator index is left as it
        // was.
        setView(null);
    }


    /// <summary>
    /// A respawnLimit of -1 means no limit. Otherwise the player may respawn while deaths is at
    /// most the limit; for example, limit 3 with 3 deaths still returns true.
    /// </summary>
    public static bool hasRespawns()
    {
        return (ClientScript.player != null) && (ClientScript.player.deaths <= ClientScript.respawnLimit || ClientScript.respawnLimit == -1);
    }

    public static bool IsGameRanked()
    {
        // Needs a game-mode controller and at least its minPlayers, and at least one opponent
        // field that differs from the "_P" literal.
        return gameModeController != null && ClientScript.playerCount >= gameModeController.gameMode.minPlayers && (ClientScript.opponent1 != "_P" || ClientScript.opponent2 != "_P");
    }

    /// <summary>
    /// True whenever spectatorCurrentPlayer holds an index, which the two spectator methods set.
    /// </summary>
    public static bool IsSpectating()
    {
        return spectatorCurrentPlayer != -1;
    }
}
