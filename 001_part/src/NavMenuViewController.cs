using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NavMenuViewController : MonoBehaviour {

	// Holds instance of NavMenuViewController in the scene.
	// Only one can exist in a scene at any time, else it is destroyed.
	public NewNavMenu menuGUI;

	public GameObject menuCanvas;

	// View references
	public INavigable homePage;
	public INavigable newsPage;
	public INavigable landingPage;
	public INavigable socialPage;
	public INavigable settingsPage;
	public INavigable helpdeskWindow;
	public INavigable inventoryPage;
	public INavigable vehicleGUI;
	public INavigable matchMakerGUI;
	public INavigable matchGUI;

	public VotekickController votekickCtrl;
	public InventoryViewController invCtrl;
	public MatchMakerViewController matchCtrl;

	public WindowManager windowGUI;

	public TooltipGUI tooltipGUI;

	public AchievementViewController achieveView;

	// For fading on the inventory page/setting up the character render
	public GameObject characterGameObject;

	[System.NonSerialized]
	public static LobbyController lobby;
	[System.NonSerialized]
	public static NetworkChatScript chat;

	[System.NonSerialized]
	protected static NavMenuViewController instance;
	[System.NonSerialized]
	public static MenuState menuState; // regulated through nav menu
	[System.NonSerialized]
	private static MenuState lastMenuState; // tracked automatically
	public MenuState _menu = MenuState.None; // debugging--tracks menu state

	protected bool isInit = false;
	protected bool ready = false;

	public InventoryState inventoryState;
	public DeployState deployState;
	public bool useBootCampButton = false;

	private bool isInMatch = false;

	// used to determine whether the character render should be on
	private bool renderCharacter = false;

	// Dictionary for any replaced button labels.
	private Dictionary<string, string> buttonNames = new Dictionary<string, string>();
	
	[System.NonSerialized]
    public static string tipsURL = "tips_eng.txt";
	[System.NonSerialized]
	public static string[] gameTips = new string[]{"Game tips not loaded."};

	[System.NonSerialized]
	public static string arenaInfoURL = "arenas_eng.txt";
	[System.NonSerialized]
	public static Dictionary<int,string> arenaInfo = new Dictionary<int, string>();

	[System.NonSerialized]
	public static string modeInfoURL = "modes_eng.txt";
	[System.NonSerialized]
	public static Dictionary<int,string> gameModeInfo = new Dictionary<int, string>();

	// Assign the static instance to this object.
	public virtual void Awake () {
		// A second controller in the scene destroys its own GameObject. The surviving instance
		// keeps its URL prefixes, so they are only prefixed once per instance.
		if(instance && instance.gameObject != gameObject) {
			Destroy(gameObject);
		} else {
            // The file names are prefixed here, so a value later passed to LoadGameTips and the
            // other loaders must already be a full URL. For example, "tips_eng.txt" becomes
            // FeatureManager.textURL + "tips_eng.txt".
            tipsURL = FeatureManager.textURL+tipsURL;
			arenaInfoURL = FeatureManager.textURL+arenaInfoURL;
			modeInfoURL = FeatureManager.textURL+modeInfoURL;
			
			// Both states are NONE because initially, the current state should be
			// none and we want to track where we were before.
			lastMenuState = menuState = MenuState.None;
			// start the player outside the inventory
			inventoryState = InventoryState.None;
			instance = this;
		}
	}

	// Init UI stuff
	public virtual void Start () {
		buttonNames["create"] = Language.getText("Menu","Create Match").ToUpper();
		buttonNames["browse"] = Language.getText("Menu","Browse Matches").ToUpper();
		buttonNames["back"] = Language.getText("Menu","Back").ToUpper();
		buttonNames["quickmatch"] = Language.getText("Menu","Quick Match").ToUpper();
		buttonNames["camp"] = Language.getText("Menu","Training Camp").ToUpper();		
		buttonNames["leavematch"] = Language.getText("Menu","Leave").ToUpper();
		buttonNames["returnmatch"] = Language.getText("Menu","Return").ToUpper();
		buttonNames["spectate"] = Language.getText("Menu","Spectate").ToUpper();
		
		buttonNames["home"] = Language.getText("Menu","Home").ToUpper();
		buttonNames["match"] = Language.getText("Menu","Match").ToUpper();
		
		buttonNames["coins"] = Language.getText("Menu","Get Coins").ToUpper();

		// Init the instance and also our static "singleton"
		Init();

		// init all subordinate controls.
		homePage.OnStart();
		newsPage.OnStart();
		landingPage.OnStart();
		socialPage.OnStart();
		settingsPage.OnStart();
		helpdeskWindow.OnStart();
		inventoryPage.OnStart();
		vehicleGUI.OnStart();
		matchMakerGUI.OnStart();
		matchGUI.OnStart();
		votekickCtrl.OnStart();
		menuGUI.OnStart();
		windowGUI.OnStart();
		achieveView.OnStart();

		// This begins the visual state of the game.
		_onHomePage();
	}

	// Update all GUIControls
	public virtual void Update () {
		// For debugging
		_menu = menuState;
		
		// deployment state is tracked in ClientScript
		deployState = ClientScript.getDeployState();
		
		homePage.OnUpdate();
		newsPage.OnUpdate();
		landingPage.OnUpdate();
		socialPage.OnUpdate();
		settingsPage.OnUpdate();
		helpdeskWindow.OnUpdate();
		inventoryPage.OnUpdate();
		vehicleGUI.OnUpdate();
		matchMakerGUI.OnUpdate();
		matchGUI.OnUpdate();
		votekickCtrl.OnUpdate();
		menuGUI.OnUpdate();
		windowGUI.OnUpdate();
		achieveView.OnUpdate();
		
		// This is recorded after every page updates, so WasVisible on the next frame reflects the
		// visibility at the end of this frame.
		visibleLastFrame = IsVisible();
	}

    private bool visibleLastFrame = false;

	// Render all GUIControls
	public virtual void OnGUI () {
		GUI.depth = -5;
		GUIControl.lastFocusedControl = GUI.GetNameOfFocusedControl();
		if(GUI.GetNameOfFocusedControl() == null || GUI.GetNameOfFocusedControl() == string.Empty)
			GUIUtility.keyboardControl = 0;
		// Drawing windows
		bool mouseDown = Event.current.type == EventType.MouseDown;
		bool mouseUp = Event.current.type == EventType.MouseUp;
		bool keyDown = Event.current.type == EventType.KeyDown;
		bool keyUp = Event.current.type == EventType.KeyUp;
		KeyCode curKey = Event.current.keyCode;

		// should be drawn.. ASSUMING home page gui is visible
		// sorta hacky solution. fades everything to black except the GUIs.
		if(homePage.showGUI)
		{
			GUI.color = Color.black;
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), GUIControl.TheSkin.box.normal.background);
			GUI.color = Color.white;
		}
		
		// closes at the top layer.. so the keyboard shouldn't try to draw lower levels.
		if(mouseDown) {
			// if there's a window open, we handle it specially.
			if(WindowManager.AnyWindowOpen) {
				int ctrlID = GUIUtility.keyboardControl;
				windowGUI.OnDraw();
				return;
			} else if(helpdeskWindow.IsOpen()) {
				helpdeskWindow.OnDraw();
				return;
			} else if(VotekickController.isVotekickActive && VotekickController.HasMouse()) {
				return;
			}

		} else if(keyDown || keyUp) {
			if(WindowManager.AnyWindowOpen) {
				windowGUI.OnDraw();
				return;
			} else if(helpdeskWindow.IsOpen()) {
					helpdeskWindow.OnDraw();
					return;
			}
		}
		
		homePage.OnDraw();
		newsPage.OnDraw();
		landingPage.OnDraw();
		socialPage.OnDraw();
		// The lobby draws only on top of an open social page.
		if(socialPage.IsOpen() && lobby.enabled) {
            lobby.OnDraw();
        }
		helpdeskWindow.OnDraw();
		inventoryPage.OnDraw();
		vehicleGUI.OnDraw();
		matchMakerGUI.OnDraw();
		matchGUI.OnDraw();
		settingsPage.OnDraw();

		menuGUI.OnDraw();

		// this draws an actual window
	    LobbyController.drawCreditCardWindow();

		windowGUI.OnDraw();

		menuGUI.DrawCurrentTooltip();

		// The FPS display is drawn only while in a match with the menu hidden and the HUD hidden.
		if(isInMatch && menuState == MenuState.None && GameSettingsController.hideHUD && GameSettingsController.displayFPS)
			HUDController.instance.ShowFPS();
	}

	// public methods

	public static bool IsInMatch() { return instance ? instance.isInMatch : false; }

	public static bool getUseBootCampButton() {
		return instance.useBootCampButton;
	}

	public static void Init() {
		instance._init();
	}

	public virtual void _init() {
		// Init is guarded so that Start and any static Init call run the sub-page Init only once.
		if(isInit) return;

		// The Canvas component is enabled while its GameObject is deactivated, so the canvas is
		// ready to draw as soon as something activates the object.
		menuCanvas.GetComponent<Canvas>().enabled = true;
		menuCanvas.SetActive(false);
		
		homePage.Init();
		landingPage.Init();
		socialPage.Init();
		settingsPage.Init();
		helpdeskWindow.Init();
		inventoryPage.Init();
		matchMakerGUI.Init();
		matchGUI.Init();
		achieveView.Init();

		isInit = true;
	}

	// First page like buttons. ------- call OnXYZPage() to use nav menu
	public static void OnHomePage() {
		instance._onHomePage();
	}
	public virtual void _onHomePage() {
		setMenuState(MenuState.Home);
	}
	
	public static void OnCharacter() {
		instance._onCharacter();
	}
	public virtual void _onCharacter() {
		setMenuState(MenuState.Character);
	}

	public static void OnLandingPage() {
		instance._onLandingPage();
	}
	public virtual void _onLandingPage() {
		// when we go to the character page, by default go to the "main" page.
		inventoryState = InventoryState.None;
		setMenuState(MenuState.Character);
	}

	public static void OnInventory() {
		instance._onInventory();
	}
	public virtual void _onInventory() {
		inventoryState = InventoryState.Inventory;
		setMenuState(MenuState.Character);
	}
	public static void OnStore() {
		instance._onStore();
	}
	public virtual void _onStore() {
		inventoryState = InventoryState.Store;
		setMenuState(MenuState.Character);
	}
	public static void OnProgression() {
		instance._onProgression();
	}
	public virtual void _onProgression() {
		inventoryState = InventoryState.Progression;
		setMenuState(MenuState.Character);
	}

	// tabs on the social menu
	public static void OnSocialPage(string state) {
		instance._onSocialPage(state);
	}
	public virtual void _onSocialPage(string state) {
		setMenuState(MenuState.Social);
		socialPage.Show(state);
	}

	// for match results
	public static void OnMatchDeploy() {
		instance._onMatchDeploy();
	}
	public virtual void _onMatchDeploy() {
		setMenuState(MenuState.MatchDeploy);
		setRenderCharacter(false);
	}

	// for settings
	public static void OnSettingsPage() {
		instance._onSettingsPage();
	}
	public virtual void _onSettingsPage() {
		// The settings button toggles: a second press closes the page.
		if(settingsPage.IsOpen()) {
			_closeSettings();
		} else {
			setMenuState(MenuState.Settings);
		}
	}

	public static void CloseSettings() {
		instance._closeSettings();
	}
	public virtual void _closeSettings() {
		// setMenuState records the settings state as the last state, so closing twice does not
		// return two steps.
		setMenuState(lastMenuState);
		
		// re-show fade menus if we should.
		if (menuState == MenuState.MatchDeploy) {
			matchGUI.Show("deploy");
		} else if(menuState == MenuState.Achievements) {
			AchievementViewController.instance.Show();
		} else if(isInMatch) {
			matchGUI.Show("hidden");
		}
		if(menuState == MenuState.Social)
			socialPage.Show(string.Empty);
	}

	// for deployment persistence
	// mostly copied from instance._setMenuState.
	// this only gets called when there are changes.
	public static void showDeploy(DeployState deployState) {
		// hides everything UNLESS we are in character or render.
		instance.menuGUI.mnbInventoryButton.active = false;
		instance.menuGUI.mnbDeployButton.activeSelf = true;
		instance.menuGUI.returnToMatchButton.activeSelf = false;
					
		switch(deployState) {
		case DeployState.WaitingForPlayers:
			setMenuState(MenuState.MatchDeploy);
			break;
		case DeployState.Starting:
			setMenuState(MenuState.MatchDeploy);
			break;
		case DeployState.InProgress:
			instance.menuGUI.mnbInventoryButton.active = false;
			instance.menuGUI.mnbDeployButton.activeSelf = true;
			instance.menuGUI.returnToMatchButton.activeSelf = false;
			break;
		}
	}

	// Wrapper functions.
	public static void ShowHelpdesk() {
		if(instance.helpdeskWindow)
			instance.helpdeskWindow.Show();
	}

	public static void HideHelpdesk() {
		if(instance.helpdeskWindow)
			instance.helpdeskWindow.Hide();
	}

	public static InventoryState GetInventoryState() {
		return instance ? instance.inventoryState : InventoryState.None;
	}

	public static void InitVehicles() {
		if(instance && instance.vehicleGUI)
			instance.vehicleGUI.Init();
	}

	public virtual string GetButtonLabel( string buttonName )
	{
		string result = null;
		// Lookup keys are lower-case. An unknown name falls back to the name in upper case. A null
		// name throws.
		if(buttonNames.TryGetValue(buttonName.ToLower(), out result)) {
			return result;
		} else {
			return buttonName.ToUpper();
		}
	}

	public virtual void OnCreateMatchButton() {
		setMenuState(MenuState.MatchMaker);
		matchMakerGUI.Show("create");
	}

	public static void OnPlay() {
		setRenderCharacter(false);
		setCharacterVisible(false);
		// hack to disable the character.
		instance.invCtrl.setPreviewRendering(false);
		
		// New players are routed into training camp instead of match browsing. This applies when
		// the camp button is off, reported xp is under 10, no name prompt is pending, a base camp
		// exists and boot camp is not completed.
		if(!getUseBootCampButton() && ClientScript.reportedxp < 10 && !MSConnectionClientSide.showSetName && LobbyController.theInstance.baseCamp && !ClientScript.hasCompletedBootCamp()) {
			setMenuState(MenuState.None);
			instance.OnCampButton();

		} else {
			instance.OnBrowseMatchButton();
			instance.menuGUI.OnShowMatchMaker(1);
		}
	}

    public static void JoinBootCamp()
    {
        setRenderCharacter(false);
        setCharacterVisible(false);
        // hack to disable the character.
        instance.invCtrl.setPreviewRendering(false);

        if (!MSConnectionClientSide.showSetName && LobbyController.theInstance.baseCamp)
        {
            setMenuState(MenuState.None);
            instance.OnCampButton();
        }
    }

	/// <summary>
	/// A session of -1 asks the server to close the current match and is sent only when the role is
	/// above 0 and a client connection is up. Any other id closes every listed session with that id
	/// through the relay.
	/// </summary>
	public static void OnModeratorCloseMatch(int session) {
		if(session == -1) {
			// close this match.
			if(LobbyController.role > 0 && NetworkFunctions.network.isClient && ClientScript.isConnected()) {
                LogMgr.Log(LogCategory.OtherMN, "Trying to close a match");
				NetworkFunctions.network.RPC(GameNetworkCommand.clientNotifyGameClose, RPCMode.Server, ClientScript.serverID); // only sent to validate.
			}
		} else {
			List<GameSessionInfo> glist = LobbyController.theInstance.getGameList();
			
			GameSessionInfo gsi = null;
			for(int i = 0; i < glist.Count; i++) {
				gsi = glist[i];
				if(gsi != null) {
					if(session == gsi.id) {
                        LogMgr.Log(LogCategory.OtherMN, "Closing match: " + gsi.address + ":" + gsi.port);
						MSConnectionClientSide.closeMatch(gsi.address, gsi.port); // don't validate.. the relay will do that for us!
					}
				}
			}
		}
	}

	public virtual void OnBrowseMatchButton() {
		AnalyticsManager.logProgress( 11 );
		setMenuState(MenuState.MatchMaker);
		matchMakerGUI.Show("browse");
	}

	public static void OnQuickmatchButton() {
        LogMgr.Log(LogCategory.OtherMN, "qm button!");
		setRenderCharacter(false);
		setCharacterVisible(false);
		instance.invCtrl.setPreviewRendering(false);
		
		// This uses the same routing as OnPlay without the xp check, so any player who has not
		// completed boot camp is sent to camp.
		if(!getUseBootCampButton() && !MSConnectionClientSide.showSetName && LobbyController.theInstance.baseCamp && !ClientScript.hasCompletedBootCamp()) {
			setMenuState(MenuState.Loading);
			instance.OnCampButton();
		} else {
			instance.StartCoroutine(instance._playGame());
		}
	}

	public virtual void OnCampButton() {
		setRenderCharacter(false);
		setCharacterVisible(false);
		invCtrl.setPreviewRendering(false);

		_joinBaseCamp();
	}

	public virtual void OnGoBackButton() {
		matchMakerGUI.Hide();
		setMenuState(MenuState.Home);
	}

	public virtual void OnReturnToMatch() {
		setMenuState(MenuState.None);
		
		// this should only mean we're in the BMC.
		if(!ClientScript.playerIsInGame())
			GameControllerScript.setSpectatorNextPlayer();
	}

	public static void OnConfirmButton() {
		instance._onConfirmButton();
	}

	public virtual void _onConfirmButton() {
		LogMgr.Log(LogCategory.OtherMN, "OnConfirm");
		
		if(matchCtrl.IsCreating())
			matchCtrl.CreateMatchFromSelection();
		else if(matchCtrl.IsBrowsing())
			matchCtrl.JoinSelectedMatch();
		else LogMgr.Log(LogCategory.OtherMN, "open: " + matchCtrl.view.IsOpen() + " create " + matchCtrl.view.createArea.activeSelf);
		
		OnMatchOpened();
	}

	// Get the download progress from the server connect connections.
	public virtual float GetLoadingProgress() {
		// Progress is 0 until a map is chosen and the connection attempt has finished. After that
		// it comes from the asset download.
		if(ClientScript.mapID != -1 && !ClientScript.isConnecting) {
			return DynamicAssets.getDownloadProgress();
		}
		return 0f;
	}

	public virtual string GetLoadingTitle() {
		string title = string.Empty;;
		// Map 14 is titled Basic Training or Base Camp depending on boot camp completion. Other
		// maps use their asset name plus the game-type name when one is set.
		if(ClientScript.mapID == 14) {
			if(!ClientScript.hasCompletedBootCamp()) {
				title = Language.getText("Friends","Basic Training");
			} else {
				title = Language.getText("Friends","Base Camp");
			}
		} else if(ClientScript.mapID != -1) {
			title = LobbyController.theInstance.maps.dynamicAssets[ClientScript.mapID].name;
			if(ClientScript.gameType != -1)
				title += " - " + LobbyController.gameTypes[GameModeManager.getItem(ClientScript.gameType).index];
		}

		return title.ToUpper();
	}

	// Pull a random tip from 0 to the size of the tip array.
	public virtual string GetRandomLoadingTip() {
		// The upper bound of Random.Range for int is exclusive, so the index stays in range.
		// gameTips always holds at least one entry.
		var randomTipIndex = Random.Range(0, gameTips.Length);
		return gameTips[randomTipIndex];
	}

	// get the current state of the match (set anywhere -- initially false).
	public virtual bool isMatchReady() {
		return GameControllerScript.isActiveMatch;
	}

    public virtual string GetLoadingMessage()
    {
        float prog = GetLoadingProgress();
        // The connecting text is shown when there is no map, or while connecting and progress is
        // not strictly between 0 and 1. A value of 1 or more shows joining, otherwise loading with
        // a percentage. For example, 0.437 shows "44%".
        if (ClientScript.mapID != -1 && !(ClientScript.isConnecting && !(prog > 0 && prog < 1)))
        {
            if (prog >= 1)
            {
                return Language.getText("HUD", "Joining Game") + "...";
            }
            else
            {
                return Language.getText("HUD", "Loading ^0").Replace("^0", Language.getText("Menu", DynamicAssets.getMostCompletedDownload())) + "..." + Mathf.Round(prog * 100) + "%";
            }
        }
        else
        {
            return Language.getText("Login", "Connecting") + "...";
        }
    }

	// calls downloaders with the current map ID.
	// also starts the loading music.
	public virtual void onMatchOpened() {
		if (LobbyController.theInstance.mainThemeMusic != null)
			StartCoroutine(LobbyController.theInstance.stopMenuMusic());
		if (LobbyController.theInstance.loadingMusic != null)
			StartCoroutine(LobbyController.theInstance.startLoadingMusic());
		
		ClientScript.theInstance.resetMatchStats();
		
		if (ClientScript.mapID != -1)
		{
			// attempt to load the screenshot for the arena intro
			downloadArenaScreen(ClientScript.mapID);
		}
			
		DynamicAssets.init();
		
		isInMatch = true;

		// Entering Loading turns off the character render through _setMenuState.
		setMenuState(MenuState.Loading); // setting renderCharacter to false in the rx
		// Turn on match screen.
		((MatchGUI)matchGUI.GetComponent(typeof(MatchGUI))).OnMatchOpened();
		
		VotekickController.OnJoinOrLeaveMatch();
	}

	// called from outside NavMenuView
	public virtual void onMatchBegan() {
        LogMgr.Log(LogCategory.OtherMN, "<color=yellow>IT HAS BEGUN</color>: " + ClientScript.isJoinedGame());
		// this tracks misc states.
		menuGUI.OnMatchBegan();
		
		// On map 14 deploy is forced and the menu is hidden, but setMenuState may still show
		// MatchDeploy until the deploy state is InProgress.
		if(ClientScript.mapID == 14) {
			MatchViewController.forceDeploy();
			setMenuState(MenuState.None);
		} else {
			setMenuState(MenuState.MatchDeploy);
		}
	}

	// called when we clear score or get an end from the server.
	public virtual void onMatchEnded(Hashtable matchInfo) {
		vehicleGUI.Hide();
		VehicleSpawnViewController.ResetCooldowns();
		// The state is set to None before the match results are handed over and then to
		// MatchDeploy, so every page is hidden before the results screen shows.
		setMenuState(MenuState.None);
		((MatchGUI)matchGUI.GetComponent(typeof(MatchGUI))).OnMatchEnded(matchInfo);
		menuGUI.OnMatchEnded();
		setMenuState(MenuState.MatchDeploy);
	}

	// closes the loading music.
	public virtual void onMatchClosed() {
		// A second close is ignored, so music, disconnect and the state reset run once per match.
		if(!isInMatch) {
            LogMgr.Log(LogCategory.OtherMN, "<color=cyan>Already out of match. Ignoring.</color>");
			return;
		}
		
		matchGUI.SetDefaultState();
		
		if (LobbyController.theInstance.loadingMusic != null)
			StartCoroutine(LobbyController.theInstance.stopLoadingMusic());
		if (LobbyController.theInstance.mainThemeMusic != null)
			StartCoroutine(LobbyController.theInstance.startMenuMusic());

		// isConnecting is cleared before the disconnect, so later quick matches are not blocked by
		// the double-tap guard.
		ClientScript.isConnecting = false;
		
		isInMatch = false;

        if (NetworkFunctions.network.peerType != NetworkPeerType.Disconnected)
            NetworkFunctions.network.Disconnect();
		
		menuGUI.OnMatchClosed();
		
		VotekickController.OnJoinOrLeaveMatch();
		
		setMenuState(MenuState.Home);
		
		HUDController.OnMatchClosed();
		
		VehicleSpawnViewController.ResetCooldowns();
	}
	
	public virtual void onDeploy() {
		inventoryState = InventoryState.Inventory;
		menuGUI.OnDeploy();
	}

	public virtual void _setMenuState(MenuState state) {
        LogMgr.Log(LogCategory.OtherMN, "<color=green>" + state + "</color>");
		invCtrl.setPreviewRendering(false);
		invCtrl.item3DPreview.clear();
		// Lighting stays on for every visible menu state and is switched off only when the menu is
		// hidden (None).
		invCtrl.item3DPreview.EnableLighting(state != MenuState.None);
		setCharacterVisible(false);

		switch(state) {
		// Hide the menu.
		case MenuState.None:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			vehicleGUI.Hide();
			matchGUI.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			// Achievements will remain active
			
			CameraControllerScript.setEnabled(true);
			break;
			
		// Launch Page.
		case MenuState.Home:
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			vehicleGUI.Hide();
			matchGUI.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			
			CameraControllerScript.setEnabled(false);
			homePage.Show();
			break;
		
		// Landing Page, render 3D character unless in inventory.
		// Inventory will render the character if not in the store.
		case MenuState.Character:
			homePage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			vehicleGUI.Hide();
			matchGUI.Hide();
			matchMakerGUI.Hide();
			
			landingPage.Show();
			if(inventoryState == InventoryState.None) {
				inventoryPage.Hide();
				landingPage.SetDefaultState();
			} else {
				inventoryPage.Show();
			}
			
			if(inventoryState == InventoryState.Inventory) {
				// let the inventory handle it...
			} else {
				setCharacterVisible(false);
			}
			
			CameraControllerScript.setEnabled(false);
			break;
			
		// Friends, News, no 3D character.
		case MenuState.Social:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			vehicleGUI.Hide();
			matchGUI.Hide();
			settingsPage.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			
			CameraControllerScript.setEnabled(false);
			break;
		
		// Populate and Show the Preferences dialog.
		// Hides all other menus.
		case MenuState.Settings:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			vehicleGUI.Hide();
			matchGUI.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			settingsPage.Show();
			
			CameraControllerScript.setEnabled(false);
			break;
		
		// Hide all menus.
		case MenuState.MatchDeploy:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			vehicleGUI.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			matchGUI.Show();
			
			CameraControllerScript.setEnabled(false);
			MSConnectionClientSide.detectCheatTool();
			break;
		
		// Hide all menus.
		case MenuState.VehicleSpawn:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			matchGUI.Hide();
			vehicleGUI.Show();
			
			CameraControllerScript.setEnabled(false);
			break;
		
		// Hide all menus.
		case MenuState.MatchMaker:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			setRenderCharacter(false);
			setCharacterVisible(false);
			matchMakerGUI.Show();
			
			CameraControllerScript.setEnabled(false);
			break;
		
		// Hide all menus.
		case MenuState.Loading:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			matchMakerGUI.Hide();
			matchGUI.SetDefaultState();
			setRenderCharacter(false);
			setCharacterVisible(false);
			
			CameraControllerScript.setEnabled(false);
			break;
		
		case MenuState.Achievements:
			homePage.Hide();
			landingPage.Hide();
			inventoryPage.Hide();
			socialPage.Hide();
			settingsPage.Hide();
			matchMakerGUI.Hide();
			setRenderCharacter(false);
			setCharacterVisible(false);
			
			CameraControllerScript.setEnabled(false);
			break;
		}
		
		// lastMenuState is taken from the old menuState before it is overwritten, so revertState
		// and _closeSettings go back one step only. Setting the same state twice makes
		// lastMenuState equal to the current state.
		lastMenuState = menuState;
		menuState = state;
		
		// alpha is in/out/etc anim for singular staties
		menuGUI.SetMenuState(state);
	}

	public virtual void OnShowHideLoading(bool show) {
		if(show) {
			if(menuState == MenuState.Character) {
				landingPage.Show();
				if(inventoryState != InventoryState.None)
					inventoryPage.Show();
			} else if(menuState == MenuState.Social) {
				socialPage.Show(string.Empty);
			}
		} else {
			if(menuState == MenuState.Character) {
				landingPage.Hide();
				inventoryPage.Hide();
			} else if(menuState == MenuState.Social) {
				socialPage.Hide();
			}
		}
	}

	// Up-to-date currency strings for the menu.
	public virtual string GetCoins () {
		return InventoryController.creditsString;
	}
	public virtual string GetHonor() {
		return InventoryController.honorPointsString;
	}

	// Buy the selected coin package from the given provider.
	public virtual void BuyCoins(int provider, int selection) {
        LogMgr.Log(LogCategory.OtherMN, "Gimme Coins!");

		// This is the way it was pulling options for Buy Coins
		PriceGroup priceGrp = WindowManViewController.GetCoinPriceGroup(provider);
		PriceItem[] prices = priceGrp.prices;
		// selection must be a valid index into the provider's price list, otherwise this throws.
		LobbyController.getCoins(prices[selection].coins, prices[selection].value, provider, string.Empty);
	}
	
	// This is the actual matchmaking started when a user pressed *QUICK MATCH
	// (the guts of it)
	IEnumerator _playGame() {
        LogMgr.Log(LogCategory.OtherMN, "in playgame");
		// Any existing connection is dropped first, and the coroutine waits each frame until the
		// peer reports Disconnected before matchmaking.
		if(ClientScript.isConnected() || NetworkFunctions.network.isClient) {
			if(NetworkFunctions.network.isClient) 
				NetworkFunctions.network.Disconnect();
			else
				ClientScript.theInstance.disconnectFromServer();
			while(NetworkFunctions.network.peerType != NetworkPeerType.Disconnected) {
				yield return null;
			}
		}

		// prevents double tap.. this should
		if(!NetworkFunctions.network.isClient && !ClientScript.isConnecting || ClientScript.mapID == 14) {
			if(ClientScript.mapID == 14) {
                LogMgr.Log(LogCategory.OtherMN, "Joining Basic Training");
				// Map 14 searches with game type 6 on that map. Otherwise -1, -1 asks for any map
				// and mode.
				MSConnectionClientSide.findQuickMatch( 6, ClientScript.mapID );
				ClientScript.waitForConnection(ClientScript.mapID, 6);
				AnalyticsManager.logProgress( 1 );
			} else {
				MSConnectionClientSide.findQuickMatch( -1, -1 );
				ClientScript.waitForConnection(-1, -1);
				AnalyticsManager.logProgress( 10 );
			}
			
			// sets alne that joining is occurring
			OnMatchOpened();
		}
	}
	
	void _joinBaseCamp() {
		// Base camp uses map index 14. The bounds check skips the join when the map list holds 14
		// or fewer entries.
		int index = 14; // BootCamp
		if(ClientScript.xp >= 0 && index < LobbyController.theInstance.maps.dynamicAssets.Length) {
			DynamicAsset dynAsset = LobbyController.theInstance.maps.dynamicAssets[index];
			
			if(!NetworkFunctions.network.isClient && !ClientScript.isConnecting) {
				// set the "match" open - called again anytime the server is loaded
				OnMatchOpened();
				LogMgr.Log(LogCategory.InventoryMN, "Joining Base Camp");
				AnalyticsManager.logProgress( 1 );
				var b = false;
				
				// only join a friend's base camp if the player is not in a clan.
				if(ClientScript.hasCompletedBootCamp() && ClientScript.clanName == string.Empty && SocialController.friendList.length > 0) {
					// join friend in base camp; takes priority.
					foreach(Player p in SocialController.friendList as IEnumerable) {
						// attempt to join friend.
						if(p.isOnline && p.activeGame != null && p.activeGame.map == index) {
							b = true;
							LobbyController.joinSession(p.activeGame.address, p.activeGame.port, p.activeGame.sessionID, p.activeGame.map, p.activeGame.gameType, false);
							break;
						}
					}
				}
				// Without a friend's session this falls back to a local session at
				// localhost:25000, session 0, with game type 6.
				if(!b)
					LobbyController.joinSession("localhost", 25000, 0, index, 6, true);
			}
		}
	}
	
	// returns true if there is a base camp available for this account.
	public virtual bool hasBaseCamp() {
		return LobbyController.theInstance.baseCamp;
	}
	
	// Opens Buy coins dialog.  Used by InventoryViewController.
	public static void openBuyCoinsWindow() {
		// seperate from our process!
		if(LobbyController.isGuest && LobbyController.loginMode == LoginMode.Kongregate) {
			Application.ExternalEval("kongregate.services.showRegistrationBox();");
			return;
		} else { // instance.menuGUI.OnBuyCoinsDialog pops the dialog and changes stuff.
			WindowManager.BuyCoinsWindow(instance.menuGUI.OnBuyCoinsDialog);
		}
	}

	// called by the launcher interface.. so it's separate from our system.
	public static void setVisible(bool b) {
        LogMgr.Log(LogCategory.OtherMN, "setVisible called from (see stack)");
	    if(b) {
			// Showing the menu during a match always opens deploy. Outside a match it reverts to
			// the previous state, and only from None.
			if(!IsVisible()) {
				GameControllerScript.StopPlayerMovement();
				if(IsInMatch()) {
					setMenuState(MenuState.MatchDeploy);
				} else if(menuState == MenuState.None) {
					revertState();
				}
			}
		} else {
			if(IsVisible()) {
				setMenuState(MenuState.None);
			}
		}
	}

	// used to setup and turn on the character render
	// this determines everything about the character render-to-texture process.
	private static void setRenderCharacter(bool b) {
		// this fixes a crash on MSC if it's not active immediately.
		if(!CharacterGUI.theInstance) {
			instance.renderCharacter = false;
			return;
		}
		
		// A repeated request to render while already rendering only resumes the character, so
		// loadCharacter is not run twice.
		if(b && instance.renderCharacter) {
			CharacterGUI.theInstance.resumeCharacter();
			return;
		}

		instance.renderCharacter = b;
		if(b) {
			CharacterGUI.theInstance.loadCharacter();
		} else {
			CharacterGUI.theInstance.stopCharacter();
		}
	}

	// used to setup 3D character on and off.
	// This is the thing that's turning on and off the renders while in character pages.
	public static void setCharacterVisible(bool b) {
		// Without a character object assigned this does nothing, and resumeCharacter is not called
		// either.
		if(!instance.characterGameObject) return;
		instance.characterGameObject.SetActive(b);
		if(b)
			CharacterGUI.theInstance.resumeCharacter();
	}

	public static bool isCharacterVisible() {
		return instance && instance.characterGameObject ? instance.characterGameObject.activeInHierarchy : false;
	}

	// triggers a "state change" but for internal objects in the GUI
	public static void setMenuState (MenuState state)
	{
		// A request to hide the menu while in a match is turned into MatchDeploy until the deploy
		// state is InProgress, so the player is never left without a deploy screen before
		// spawning. Every static state change passes through here, including revertState and
		// CloseSettings.
		if(state == MenuState.None && IsInMatch() && ClientScript.getDeployState() != DeployState.InProgress)
			state = MenuState.MatchDeploy;
		
		instance._setMenuState(state);
	}

	// returns all states the menu is in (only home and none atm)
	public static MenuState getMenuState ()
	{
		return menuState;
	}

	// used to determine whether the menu task is still open.
	public static bool IsVisible() {
		return menuState != MenuState.None;
	}

	// returns true if menu was visible last frame
	public static bool WasVisible() {
		// The result is true only when the menu is visible now and was also visible last frame.
		// The first frame after opening therefore reports false.
		var b = IsVisible();
		if(b)
		{
			// was the player standing in a menu last frame?
			// this is for avoid 'yikes'
			b = instance.visibleLastFrame;
		}
		return b;
	}

	// returns to the previous point before an action occurred.
	public static void revertState() {
		LogMgr.LogWarning(LogCategory.OtherMN, "last state " + lastMenuState);
		
		setMenuState(lastMenuState);
		
		// repop the message feed.
		if(menuState == MenuState.Social)
			instance.socialPage.Show(string.Empty);
	}

	// must be called to initiate all processes. called from server triggers
	public static void OnMatchOpened() {
		instance.onMatchOpened();
	}
	public static void OnMatchBegan() {
		instance.onMatchBegan();
	}
	public static void OnMatchEnded(Hashtable matchInfo) {
		instance.onMatchEnded(matchInfo);
	}
	public static void OnMatchClosed() {
		// The network is dropped here as well as inside onMatchClosed, so the disconnect happens
		// even when the match was already marked closed.
		if (NetworkFunctions.network.isClient)
            NetworkFunctions.network.Disconnect();

		instance.onMatchClosed();
	}

	public static void OnDeploy() {
		instance.onDeploy();
	}

    public static void OnVehicleGUI()
    {
        GameControllerScript.StopPlayerMovement();
		setMenuState(MenuState.VehicleSpawn);
	}

	public static void OnCloseVehicleGUI() {
		if(instance.vehicleGUI.IsOpen()) {
			GameControllerScript.setGameMenuVisible(false);
			// When the vehicle screen closes, a later revert goes to deploy instead of the vehicle
			// screen.
			lastMenuState = MenuState.MatchDeploy;
		}
	}

	public static void OnArenaThumbLoaded(int arenaID, Texture thumb) {
		LogMgr.Log(LogCategory.OtherMN, "<color=yellow>loaded thumb!</color>");
		
		// The thumbnail goes only to the inventory when it is open. Otherwise it goes to the
		// matchmaker if that is open, and is dropped if neither is open.
		if(instance.inventoryPage.IsOpen()) {
			if(instance.invCtrl) {
				instance.invCtrl.OnArenaThumbLoaded(arenaID, thumb);
			} else {
				LogMgr.LogError(LogCategory.OtherMN, "ASSIGN INVCTRL to NMVC");
			}
		} else if(instance.matchMakerGUI.IsOpen()) {
			instance.matchCtrl.OnArenaThumbLoaded(arenaID, thumb);
		}
	}

	public static void OnArenaScreenLoaded(int arenaID, Texture screen) {
		LogMgr.Log(LogCategory.OtherMN, "<color=yellow>screen loaded!</color>");
		
		// Otherplaces to go.
		if(instance.inventoryPage.IsOpen())
			instance.invCtrl.view.OnArenaScreenLoaded(arenaID, screen);
		if(instance.matchMakerGUI.IsOpen())
			instance.matchCtrl.OnArenaScreenLoaded(arenaID, screen);
		
		instance.menuGUI.OnArenaScreenLoaded(arenaID, screen);
	}

	public static void downloadArenaThumb(int arenaID) {
		ArenaProgression arena = ProgressionController.getArena( arenaID );
		// A thumbnail still equal to the generic item image means it has not been fetched, so a
		// download is started. Otherwise the existing image is delivered at once.
		if(arena != null && arena.thumbnail == InventoryController.theInstance.genericItem.image) {
			int arenaIndex = ProgressionController.getArenaIndex(arenaID);
			ProgressionController.downloadMapScreens(arenaIndex, arenaID, "thumbs/", arena.thumbFile, arena.version);
		} else if(arena != null) { // localized load.
			OnArenaThumbLoaded(arenaID, arena.thumbnail);
		}
	}

	public static void downloadArenaScreen(int arenaID) {
		ArenaProgression arena = ProgressionController.getArena(arenaID);
		
		// A missing screen is downloaded. An existing one is delivered immediately through
		// OnArenaScreenLoaded.
		if(arena != null && !arena.screen) {
			int arenaIndex = ProgressionController.getArenaIndex(arenaID);
			ProgressionController.downloadMapScreens(arenaIndex, arenaID, "screens/", arena.screenFile, arena.version);
		} else if(arena != null) {
			OnArenaScreenLoaded(arenaID, arena.screen);
		}
	}

	// Load game tips, but only once per session.
	public static void LoadGameTips(string url) {
		// If a URL was passed in, override previous URL if it exists.
		if(!string.IsNullOrEmpty(url) && url != string.Empty)
			tipsURL = url;
		
		if(instance)
			instance.StartCoroutine(instance._LoadTips(Time.time));
	}
	
	IEnumerator _LoadTips(float startTime) {
        var www = new WWW(tipsURL);
        yield return www;
        if(!string.IsNullOrEmpty(www.error) && www.error != string.Empty) {
            LogMgr.LogError(LogCategory.OtherMN, "Loading game tips failed: " + www.error);
        } else {
			// Each line becomes one tip. A trailing newline leaves an empty last tip, and "\r" is
			// kept on CRLF files.
			var tips = www.text.Split("\n"[0]);
			if(tips == null || tips.Length == 0) {
				LogMgr.LogError(LogCategory.OtherMN, "Tip list empty: maybe failed split with \\n");
			} else {
				// On error the previous tips, or the placeholder, remain.
				gameTips = tips;
				LogMgr.Log(LogCategory.OtherMN, "Loaded game tips successfully. Load took " + (Time.time - startTime) + " seconds.");
			}
        }
	}

	// Load arena info, but only once per session
	public static void LoadArenaInfo(string url) {
		// If a URL was passed in, override previous URL if it exists.
		if(!string.IsNullOrEmpty(url) && url != string.Empty)
			arenaInfoURL = url;
		
		if(instance)
			instance.StartCoroutine(instance._LoadArenaInfo(Time.time));
	}
	IEnumerator _LoadArenaInfo(float startTime) {
		var www = new WWW(arenaInfoURL);
        yield return www;
        if(!string.IsNullOrEmpty(www.error) && www.error != string.Empty) {
            LogMgr.LogError(LogCategory.OtherMN, "Loading arena info failed: " + www.error);
        } else {
			var infolines = www.text.Split("\n"[0]);
			if(infolines == null || infolines.Length == 0) {
				LogMgr.LogError(LogCategory.OtherMN, "Arena info list empty: maybe failed split with \\n");
			} else {
				// Split down the semicolon. Save the arena info
				string[] pieces = null;
				int id = -1;
				// The table is cleared only after a successful download. Lines without exactly one
				// ';' are skipped, and a repeated id makes Add throw, which stops the remaining
				// lines.
				arenaInfo.Clear();
				for(int i=0; i<infolines.Length; i++) {
					pieces = infolines[i].Split(";"[0]);
					if(pieces.Length == 2) {
						if(int.TryParse(pieces[0], out id)) {
							arenaInfo.Add(id, pieces[1]);
						} else {
							LogMgr.Log(LogCategory.OtherMN, "error parsing arena info: "+infolines[i]);
						}
					}
				}
				LogMgr.Log(LogCategory.OtherMN, "Loaded arena info successfully. Load took " + (Time.time - startTime) + " seconds.");
			}
        }
	}

	// Load game mode info, but only once per session
	public static void LoadGameModeInfo(string url) {
		// If a URL was passed in, override previous URL if it exists.
		if(!string.IsNullOrEmpty(url) && url != string.Empty)
			modeInfoURL = url;
		
		if(instance)
			instance.StartCoroutine(instance._LoadGameModeInfo(Time.time));
	}
	IEnumerator _LoadGameModeInfo(float startTime) {
		var www = new WWW(modeInfoURL);
        yield return www;
        if(!string.IsNullOrEmpty(www.error) && www.error != string.Empty) {
            LogMgr.LogError(LogCategory.OtherMN, "Loading game mode info failed: " + www.error);
        } else {
			var infolines = www.text.Split("\n"[0]);
			if(infolines == null || infolines.Length == 0) {
				LogMgr.LogError(LogCategory.OtherMN, "Arena info list empty: maybe failed split with \\n");
			} else {
				// Split down the semicolon. Save the game mode info
				string[] pieces = null;
				int id = -1;
				// This uses the same format rules as arena info: "id;text" per line, with a
				// repeated id throwing from Add.
				gameModeInfo.Clear();
				for(int i=0; i<infolines.Length; i++) {
					pieces = infolines[i].Split(";"[0]);
					if(pieces.Length == 2) {
						if(int.TryParse(pieces[0], out id)) {
							gameModeInfo.Add(id, pieces[1]);
						} else {
							LogMgr.Log(LogCategory.OtherMN, "error parsing game mode info: "+infolines[i]);
						}
					}
				}
				LogMgr.Log(LogCategory.OtherMN, "Loaded arena info successfully. Load took " + (Time.time - startTime) + " seconds.");
			}
        }
	}

	// pass LOGIN information through system
	void OnLoggedOut() {
		// reset all states.
		homePage.OnLoggedOut();
		newsPage.OnLoggedOut();
		landingPage.OnLoggedOut();
		socialPage.OnLoggedOut();
		settingsPage.OnLoggedOut();
		helpdeskWindow.OnLoggedOut();
		inventoryPage.OnLoggedOut();
		vehicleGUI.OnLoggedOut();
		matchMakerGUI.OnLoggedOut();
		matchGUI.OnLoggedOut();
		menuGUI.OnLoggedOut();
	}
	
	void OnLoggedIn() {
		// The tip, arena and mode loaders are called with empty strings, so they keep their
		// prefixed URLs.
		InitVehicles(); // prepares tanks
		LoadGameTips(string.Empty); // sets loading tips
		LoadArenaInfo(string.Empty); // loads arena flavor text
		LoadGameModeInfo(string.Empty); // loads mode flavor text
		achieveView.OnLoggedIn(); // toggles visibility
		
		// pass through nav menu
		newsPage.OnLoggedIn();
		landingPage.OnLoggedIn();
		socialPage.OnLoggedIn();
		settingsPage.OnLoggedIn();
		helpdeskWindow.OnLoggedIn();
		inventoryPage.OnLoggedIn();
		vehicleGUI.OnLoggedIn();
		matchMakerGUI.OnLoggedIn();
		matchGUI.OnLoggedIn();
		menuGUI.OnLoggedIn();
	}
	
	// pull the game mode details from cus
	public static GUIContent GetGameModeDetails() {
		try {
			var gameMode = GameControllerScript.gameModeController.gameMode;
			// Any failure, such as no game mode or a missing icon index, yields an empty
			// GUIContent. The tooltip is empty when no info is loaded for the mode.
			return new GUIContent(gameMode.name, instance.matchCtrl.view.gameModeIcons[gameMode.id], !gameModeInfo.ContainsKey(gameMode.id) ? string.Empty : gameModeInfo[gameMode.id]);
		} catch(System.Exception) {
			return new GUIContent();
		}
	}
	
	public static bool IsLoading() {
		return instance && instance.menuGUI && instance.menuGUI.IsLoading();
	}

	// Log the player out.
	// This should reset the GUI back to the title screen.
	// does not modify login details.
	public static void Logout(bool alsoLogoutServer) {
		if(alsoLogoutServer)
			// This will call OnLoggedOut if successful.
			MSConnectionClientSide.theInstance.logout();
		
		// Reset all controls.
		instance.homePage.SendMessage( "OnLogout" );
		// The GUI resets locally even when the server logout is skipped or fails.
		setMenuState(MenuState.Home);
		instance.OnLoggedOut();
	}

	public static void OnLogin() {
		instance.OnLoggedIn();
	}

	public static void SetInventoryTabsHighlighted(bool highlight) {
		instance.menuGUI.SetInventoryTabsHighlighted(highlight);
	}
}
