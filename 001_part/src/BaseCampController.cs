/// <summary>
/// Runs the base camp scene for one client. One live instance, reached through the static
/// theInstance, receives method calls by name from trigger volumes such as BaseCampInterface and
/// from its own dialog buttons. OnGUI draws whichever dialogs the private visibility flags select,
/// and button presses flip those flags or start coroutines. Until boot camp is recorded as
/// complete, Update re-offers the skip prompt every 600 seconds. The coroutines endBasicTraining,
/// deploy and enterBaseCamp share one pattern: for a player without completed boot camp they send
/// the completion RPC and wait five seconds, then leave by disconnecting or by starting
/// matchmaking.
/// </summary>
[System.Serializable]
public class BaseCampController : UnityEngine.MonoBehaviour
{
    [System.NonSerialized]
    public static BaseCampController theInstance = null;
    [System.NonSerialized]
    public static int spawnOption = default(int);

    private bool showDashboard = default(bool);
    /// <summary>
    /// Set when the skip prompt should be drawn; either of its buttons clears it.
    /// </summary>
    private bool skipBasicTrainingVisible = default(bool);
    /// <summary>
    /// When this is set, the next OnGUI starts endBasicTraining and clears the flag in the same
    /// pass, so the coroutine starts once.
    /// </summary>
    private bool completeBasicTrainingVisible = default(bool);
    /// <summary>
    /// joinClan sets this for non-guests, and either button in joinClanUI clears it.
    /// </summary>
    private bool joinClanVisible = default(bool);
    /// <summary>
    /// The Skip button sets this; endBasicTraining then logs analytics progress 5 instead of 9.
    /// </summary>
    private bool skipped = default(bool);
    /// <summary>
    /// Time.time at which the 600-second prompt timer last restarted: set in Start, when Update
    /// fires the prompt, and when the player chooses to continue training.
    /// </summary>
    private float timePassed = default(float);
    public BaseCampController()
    {
    }
    public virtual void Awake()
    {
        // An earlier instance is destroyed together with its whole GameObject, so the newest
        // controller takes over theInstance.
        if (((bool)theInstance))
            UnityEngine.Object.Destroy(theInstance.gameObject);
        theInstance = this;
    }
    public virtual System.Collections.IEnumerator Start()
    {
        timePassed = UnityEngine.Time.time;
        // Start runs as a coroutine, so the weapon RPC and the item download happen two seconds
        // after it begins.
        yield return new UnityEngine.WaitForSeconds(2);
        NetworkFunctions.network.RPC("setPlayerWeapon", UnityEngine.RPCMode.Server, new object[]
        {
            ClientScript.serverID,
            11
        });
        InventoryController.theInstance.downloadItem(InventoryController.itemList[145]);
    }
    public virtual System.Collections.IEnumerator preloadArena()
    {
        yield return new UnityEngine.WaitForSeconds(5);
        LogMgr.Log("Preloading Kiev...");
        int preloadMap = 1;
        // The low variant loads only when low arenas are allowed and one of the three conditions
        // holds; yield break then keeps the high-quality load below from also running.
        if (LobbyController.theInstance.allowLowArenas)
        {
            if (LobbyController.loginMode == LoginMode.China || GameSettingsController.qualitySetting == 0 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WebGLPlayer)
            {
                LobbyController.theInstance.maps.loadAsset(preloadMap, "low", "_low");
                yield break;
            }
        }
        LobbyController.theInstance.maps.loadAsset(preloadMap, "high", string.Empty);
    }
    public virtual void Update()
    {
        // Example: with timePassed at 100, the prompt opens on the first frame after Time.time
        // passes 700, and timePassed moves to that time, so the next prompt is another 600 seconds
        // away.
        if (!(ClientScript.hasCompletedBootCamp()))
            if (UnityEngine.Time.time - timePassed > 600)
            {
                timePassed = UnityEngine.Time.time;
                showSkipBasicTraining();
            }
    }
    public virtual void OnGUI()
    {
        UnityEngine.GUI.depth = -1;
        UnityEngine.GUI.skin = GameControllerScript.rcskin;
        var gameDialogVisible = GameControllerScript.isDialogVisible();
        // Disables every control drawn below while a game dialog or a social dialog is open; the
        // conditional asks the social controller only when no game dialog is shown, which amounts
        // to an OR.
        UnityEngine.GUI.enabled = !(Boo.Lang.Runtime.RuntimeServices.ToBool((!gameDialogVisible) ? SocialController.isDialogVisible() : gameDialogVisible));
        LobbyController.updateGUISize(1440);
        // This flag does not draw completeBasicTrainingUI here; it starts endBasicTraining
        // instead.
        if (completeBasicTrainingVisible)
        {
            GameControllerScript.cursorVisible = true;
            StartCoroutine(endBasicTraining());
            completeBasicTrainingVisible = false;
        }
        if (skipBasicTrainingVisible)
        {
            GameControllerScript.cursorVisible = true;
            skipBasicTrainingUI();
        }
        if (joinClanVisible)
        {
            GameControllerScript.cursorVisible = true;
            joinClanUI();
        }
    }
    public virtual void joinClanUI()
    {
        int width = 400;
        int height = 200;
        // The dialog is centred and raised 80 pixels: on a 1920x1080 screen the 400x200 area
        // starts at x 760, y 360.
        UnityEngine.Rect dialogRect = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - width / 2, UnityEngine.Screen.height / 2 - height / 2 - 80, width, height);
        UnityEngine.GUILayout.BeginArea(dialogRect);
        UnityEngine.GUILayout.BeginVertical(Language.getText("Friends", "Join Clan"), GameControllerScript.theHudController.backgroundFrame);
        var fullAlpha = 1f;
        var opaqueColor = UnityEngine.GUI.color;
        // Forces the GUI colour's alpha to 1 and keeps its RGB, so the dialog draws opaque.
        var appliedAlpha = opaqueColor.a = fullAlpha;
        var appliedColor = UnityEngine.GUI.color = opaqueColor;
        UnityEngine.GUILayout.Space(40);
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.Label(Language.getText("Shooting Range", "Apply for ^0?").Replace("^0", ClientScript.opponent1));
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.Space(20);
        if (UnityEngine.GUILayout.Button(Language.getText("Cancel"), "BorderedButton"))
            joinClanVisible = false;
        UnityEngine.GUILayout.FlexibleSpace();
        // Apply closes the dialog in every case. A non-empty clanName only gets a message, and a
        // join request goes out only when opponent1 is non-empty.
        if (UnityEngine.GUILayout.Button(Language.getText("Shooting Range", "Apply"), "BorderedButton"))
        {
            joinClanVisible = false;
            if (ClientScript.clanName != string.Empty)
            {
                GameControllerScript.displayMessageDialog(Language.getText("Friends", "You must leave your current clan!"));
            }
            else if (ClientScript.opponent1 != string.Empty)
            {
                MSConnectionClientSide.joinClan(ClientScript.opponent1);
                GameControllerScript.displayMessageDialog(Language.getText("Friends", "Your membership is now pending approval.\nYou must wait for a clan captain or admin to approve you."));
            }
        }
        UnityEngine.GUILayout.Space(20);
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.Space(15);
        UnityEngine.GUILayout.EndVertical();
        UnityEngine.GUILayout.EndArea();
    }
    public virtual void skipBasicTrainingUI()
    {
        var width = 450;
        var height = 200;
        UnityEngine.Rect dialogRect = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - width / 2, UnityEngine.Screen.height / 2 - height / 2 - 80, width, height);
        // The dark colour tints the area background taken from custom style 14, and white is
        // restored before the contents are drawn.
        UnityEngine.GUI.color = new UnityEngine.Color((float)0.1f, (float)0.1f, (float)0.1f, 1);
        UnityEngine.GUILayout.BeginArea(dialogRect, UnityEngine.GUI.skin.customStyles[14]);
        UnityEngine.GUI.color = UnityEngine.Color.white;
        UnityEngine.GUI.backgroundColor = new UnityEngine.Color((float)0.7f, (float)0.7f, (float)0.7f, 1);
        UnityEngine.GUILayout.BeginHorizontal("TitleBar");
        UnityEngine.GUI.backgroundColor = UnityEngine.Color.white;
        UnityEngine.GUILayout.Space(10);
        // The shared skin's label size goes up by 2 for the title and comes back down right after;
        // without the restore the skin would grow by 2 on every OnGUI pass.
        UnityEngine.GUI.skin.label.fontSize = UnityEngine.GUI.skin.label.fontSize + 2;
        UnityEngine.GUILayout.Label(Language.getText("Friends", "Basic Training"));
        UnityEngine.GUI.skin.label.fontSize = UnityEngine.GUI.skin.label.fontSize - 2;
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.Space(5);
        UnityEngine.GUI.color = new UnityEngine.Color((float)0.1f, (float)0.1f, (float)0.1f, (float)0.5f);
        UnityEngine.GUILayout.BeginVertical("Box");
        UnityEngine.GUI.color = UnityEngine.Color.white;
        UnityEngine.GUILayout.Space(2);
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.Label(Language.getText("Shooting Range", "Continue with Basic Training?"));
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.Space(20);
        // Skip marks the run as skipped and sets completeBasicTrainingVisible, which makes the
        // next OnGUI start endBasicTraining.
        if (UnityEngine.GUILayout.Button(Language.getText("Shooting Range", "Skip"), "BorderedButton"))
        {
            skipped = true;
            theInstance.SendMessage("showCompleteBasicTraining", null, UnityEngine.SendMessageOptions.DontRequireReceiver);
            completeBasicTrainingVisible = true;
            skipBasicTrainingVisible = false;
        }
        UnityEngine.GUILayout.FlexibleSpace();
        // Either the OK button or getUseBootCampButton continues training: the area is marked
        // ready, the prompt closes and the 600-second timer restarts.
        if (UnityEngine.GUILayout.Button(Language.getText("OK"), "BorderedButton") || NavMenuViewController.getUseBootCampButton())
        {
            TrainingArea.isReady = true;
            skipBasicTrainingVisible = false;
            timePassed = UnityEngine.Time.time;
        }
        UnityEngine.GUILayout.Space(20);
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.Space(15);
        UnityEngine.GUILayout.EndVertical();
        UnityEngine.GUILayout.EndArea();
    }
    public virtual void completeBasicTrainingUI()
    {
        int width = 520;
        int height = 275;
        if (ClientScript.hasCompletedBootCamp())
            height = 225;
        // With width 520, buttonWidth is 520 * 0.5 - 45 = 215 pixels; the panel is 275 tall, or
        // 225 once boot camp is complete.
        int buttonWidth = (int)(width * 0.5f - 45);
        UnityEngine.Rect panelRect = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - width / 2, UnityEngine.Screen.height / 2 - height / 2 - 80, width, height);
        UnityEngine.GUILayout.BeginArea(panelRect);
        UnityEngine.GUILayout.BeginHorizontal(GameControllerScript.theHudController.backgroundFrame);
        var fullAlpha = 1f;
        var opaqueColor = UnityEngine.GUI.color;
        var appliedAlpha = opaqueColor.a = fullAlpha;
        var appliedColor = UnityEngine.GUI.color = opaqueColor;
        UnityEngine.GUILayout.Space(10);
        UnityEngine.GUILayout.BeginVertical();
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.Label(Language.getText("Friends", "Base Camp"));
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.Space(20);
        // Players still in boot camp see Basic Training first, followed by Tank Training, Obstacle
        // Course and Armory; finished players get those three in reverse order. Each of the three
        // calls enterBaseCamp with 1, 2 or 3.
        if (!(ClientScript.hasCompletedBootCamp()))
        {
            if (UnityEngine.GUILayout.Button(Language.getText("Friends", "Basic Training"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
            {
                TrainingArea.isReady = true;
                completeBasicTrainingVisible = false;
                timePassed = UnityEngine.Time.time;
            }
            if (UnityEngine.GUILayout.Button(Language.getText("Instructions", "Tank Training"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
                StartCoroutine(enterBaseCamp(1));
            if (UnityEngine.GUILayout.Button(Language.getText("Instructions", "Obstacle Course"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
                StartCoroutine(enterBaseCamp(2));
            if (UnityEngine.GUILayout.Button(Language.getText("Instructions", "Armory"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
                StartCoroutine(enterBaseCamp(3));
        }
        else
        {
            if (UnityEngine.GUILayout.Button(Language.getText("Instructions", "Armory"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
                StartCoroutine(enterBaseCamp(3));
            if (UnityEngine.GUILayout.Button(Language.getText("Instructions", "Obstacle Course"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
                StartCoroutine(enterBaseCamp(2));
            if (UnityEngine.GUILayout.Button(Language.getText("Instructions", "Tank Training"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
                StartCoroutine(enterBaseCamp(1));
        }
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndVertical();
        UnityEngine.GUILayout.Space(10);
        UnityEngine.GUILayout.BeginVertical();
        UnityEngine.GUILayout.Space(10);
        // A box 1 pixel wide and height - 50 tall (225 or 175) separates the two columns.
        UnityEngine.GUILayout.Box(string.Empty, UnityEngine.GUILayout.Width(1), UnityEngine.GUILayout.Height(height - 50));
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.Space(10);
        UnityEngine.GUILayout.BeginVertical();
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.Label(Language.getText("Instructions", "Deployment"));
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        if (UnityEngine.GUILayout.Button(Language.getText("Shooting Range", "Deploy to Battle!"), "BorderedButton", UnityEngine.GUILayout.Width(buttonWidth)))
            StartCoroutine(deploy());
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.Space(40);
        UnityEngine.GUILayout.EndVertical();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.Space(15);
        UnityEngine.GUILayout.EndArea();
    }
    public virtual System.Collections.IEnumerator endBasicTraining()
    {
        // The completion step runs only for players without completed boot camp, and it hides the
        // complete dialog first.
        if (!(ClientScript.hasCompletedBootCamp()))
        {
            completeBasicTrainingVisible = false;
            if (skipped)
                AnalyticsManager.logProgress(5);
            else
                AnalyticsManager.logProgress(9);
            // CompleteBootCamp is sent twice after the server ID, first with 0 and then with 1.
            NetworkFunctions.network.RPC(GameNetworkCommand.CompleteBootCamp, UnityEngine.RPCMode.Server, new object[]
            {
                ClientScript.serverID,
                0
            });
            NetworkFunctions.network.RPC(GameNetworkCommand.CompleteBootCamp, UnityEngine.RPCMode.Server, new object[]
            {
                ClientScript.serverID,
                1
            });
            // Five seconds pass between the RPCs and the disconnect below; players who had already
            // completed boot camp disconnect at once.
            yield return new UnityEngine.WaitForSeconds(5);
        }
        NetworkFunctions.network.Disconnect();
    }
    public virtual System.Collections.IEnumerator deploy()
    {
        if (!(ClientScript.hasCompletedBootCamp()))
        {
            completeBasicTrainingVisible = false;
            NetworkFunctions.network.RPC(GameNetworkCommand.CompleteBootCamp, UnityEngine.RPCMode.Server, new object[]
            {
                ClientScript.serverID,
                0
            });
            NetworkFunctions.network.RPC(GameNetworkCommand.CompleteBootCamp, UnityEngine.RPCMode.Server, new object[]
            {
                ClientScript.serverID,
                1
            });
            yield return new UnityEngine.WaitForSeconds(5);
        }
        // Matchmaking starts after the same completion step as in endBasicTraining, without a
        // disconnect.
        MSConnectionClientSide.findQuickMatch(0, -1);
        ClientScript.waitForConnection(-1, -1);
    }
    public virtual System.Collections.IEnumerator enterBaseCamp(int option)
    {
        if (!(ClientScript.hasCompletedBootCamp()))
        {
            completeBasicTrainingVisible = false;
            NetworkFunctions.network.RPC(GameNetworkCommand.CompleteBootCamp, UnityEngine.RPCMode.Server, new object[]
            {
                ClientScript.serverID,
                0
            });
            NetworkFunctions.network.RPC(GameNetworkCommand.CompleteBootCamp, UnityEngine.RPCMode.Server, new object[]
            {
                ClientScript.serverID,
                1
            });
            yield return new UnityEngine.WaitForSeconds(5);
        }
        // The connection drops before spawnOption is stored, and the static value stays readable
        // after this object is gone.
        NetworkFunctions.network.Disconnect();
        spawnOption = option;
        GameControllerScript.setGameMenuVisible(false);
        // Each music source is checked before use, because either may be unassigned on the lobby.
        if (((bool)LobbyController.theInstance.mainThemeMusic))
            LobbyController.theInstance.mainThemeMusic.Stop();
        if (((bool)LobbyController.theInstance.loadingMusic))
            LobbyController.theInstance.loadingMusic.Play();
    }
    public virtual void stopPlayerMovement()
    {
        // stopMovement is a static flag, and ResetInputAxes clears held input so the player stops
        // moving when a dialog or menu opens; most handlers below call this first.
        CharacterControllerScript.stopMovement = true;
        UnityEngine.Input.ResetInputAxes();
    }
    public virtual void joinBattle(int option)
    {
    }
    public virtual void enterStore(int option)
    {
        stopPlayerMovement();
    }
    public virtual void buyItem(int itemID)
    {
        // An item ID of 0 returns before movement is stopped.
        if (itemID == 0)
            return;
        stopPlayerMovement();
        InventoryItem newItem = new InventoryItem(itemID);
        newItem.copy(InventoryController.itemList[itemID]);
        // The copy takes the next tier above the level derived from reportedxp.
        newItem.level = newItem.getNextTier(ProgressionController.getLevel(ClientScript.reportedxp));
    }
    public virtual void showClasses()
    {
        stopPlayerMovement();
    }
    public virtual void showArmors()
    {
        stopPlayerMovement();
    }
    public virtual void showArenas()
    {
        stopPlayerMovement();
    }
    public virtual void showCommunications()
    {
        stopPlayerMovement();
        LobbyController.tabIndex = 1;
        SocialController.socialTabIndex = 1;
        GameControllerScript.setGameMenuVisible(true);
    }
    public virtual void showMail()
    {
        stopPlayerMovement();
        LobbyController.tabIndex = 4;
        GameControllerScript.setGameMenuVisible(true);
    }
    public virtual void showLeaderboard()
    {
        stopPlayerMovement();
        LobbyController.tabIndex = 3;
        GameControllerScript.setGameMenuVisible(true);
    }
    public virtual void showClans()
    {
        stopPlayerMovement();
        // Guests get a sign-in message instead of the clan list.
        if (LobbyController.isGuest)
        {
            GameControllerScript.displayMessageDialog(Language.getText("Messages", "Please sign in or create an account to join a clan!"));
        }
        else
        {
            SocialController.openClanList();
        }
    }
    public virtual void showCompleteBasicTraining()
    {
        stopPlayerMovement();
        completeBasicTrainingVisible = true;
    }
    public virtual void showSkipBasicTraining()
    {
        stopPlayerMovement();
        skipBasicTrainingVisible = true;
    }
    public virtual void joinClan()
    {
        // Returns without stopping movement when clanName already equals opponent1. Otherwise
        // guests get a sign-in message, and signed-in players get the join dialog.
        if (ClientScript.clanName == ClientScript.opponent1)
            return;
        stopPlayerMovement();
        if (LobbyController.isGuest)
        {
            GameControllerScript.displayMessageDialog(Language.getText("Messages", "Please sign in or create an account to join a clan!"));
        }
        else
        {
            joinClanVisible = true;
        }
    }
    public virtual void Main()
    {
    }
}
