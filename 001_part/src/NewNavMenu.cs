/*
 * Runs the navigation overlay of an immediate-mode GUI menu: the bottom bar, the character and
 * match tab bars, the matchmaker tabs, the loading screen, the top-right button row, the coin,
 * honor and XP bar, and a delayed, fading tooltip. Awake publishes shared skin and textures to
 * GUIControl's statics, and OnStart builds the control trees in Init before labelling them. Each
 * frame OnUpdate reads the controller and static game state to set visibility, text and tooltip
 * timing, OnDraw lays out and draws the controls, and LateUpdate advances GUIControl and clears
 * per-frame flags. Button clicks reach the handlers set in Init, which dispatch by control id to
 * NavMenuViewController or the controller. The isLoading flag is shared across methods:
 * OnMatchOpened sets it, and OnMatchBegan and OnMatchClosed clear it.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Public fields hold the controls, textures and tuning values given from serialized data; the
/// private fields hold runtime tooltip, loading and counter state derived from them.
/// </summary>
[Serializable]
public class NewNavMenu : INavigable
{
    /// <summary>
    /// Source of button labels, loading title, message, tip and progress, coin and honor text, and
    /// inventory state, and the receiver of create, browse, camp, go-back, return and buy-coins
    /// actions.
    /// </summary>
    public NavMenuViewController controller;

    public GUISkin skin;

    public Texture2D coinTex;

    public Texture2D honorTex;

    public Texture2D xpTex;

    public Texture2D defaultLoadingBackground;

    public Texture2D tooltipBG;

    public Texture2D dropdownBG;

    public Texture2D chatOn;

    public Texture2D chatOff;

    public Texture2D mailOn;

    public Texture2D mailOff;

    public bool settingsOn;

    public Rect homeRect;

    public Rect charRect;

    public Rect secondaryRect;

    public Rect settingsRect;

    public int minFontSize = 18;

    public int maxFontSize = 26;

    /// <summary>
    /// Seconds each loading tip stays on screen before OnUpdate picks another random tip.
    /// </summary>
    public float tipActiveTime = 5f;

    /// <summary>
    /// Time.time at which the next loading tip is picked; set in OnMatchOpened and again after each
    /// change.
    /// </summary>
    private float nextTipChangeTime;

    /// <summary>
    /// Seconds a tooltip stays visible after its delay ends; after that it fades out even if the
    /// pointer keeps hovering.
    /// </summary>
    public float tooltipActiveTime = 10f;

    [NonSerialized]
    public static float tooltipDelay = 0.7f;

    /// <summary>
    /// Parent group of the bottom bar; Init adds the create, browse, quickmatch, camp, go-back and
    /// leave-match buttons and the loading message to it.
    /// </summary>
    public ControlGroup bottomArea;

    public Label bottomBox;

    public Button createButton;

    public Button browseButton;

    public Button qmButton;

    public Button campButton;

    public Button goBackButton;

    public Button leaveMatchButton;

    public Button returnToMatchButton;

    /// <summary>
    /// Its text switches between the create and join labels in the matchmaker handlers;
    /// OnShowMatchMaker shows it, and OnHideMatchMaker and OnDeploy hide it.
    /// </summary>
    public Button confirmButton;

    /// <summary>
    /// Tab bar used outside a match; Init chains promo, inventory, then progression and store when
    /// FeatureManager.unlocks is set, else inventory then store.
    /// </summary>
    public ControlGroup characterNavBar;

    public Button cnbPromoButton;

    public Button cnbInventoryButton;

    public Button cnbStoreButton;

    public Button cnbProgressionButton;

    public ControlGroup loadingParent;

    public ProgressBar loadingProgress;

    public Label loadingTitle;

    public Label tipLabel;

    public Label loadingMessage;

    /// <summary>
    /// Tab bar used inside a match: deploy, inventory, optional unlock, store and social.
    /// </summary>
    public ControlGroup matchNavBar;

    public Label matchNavBox;

    public Button mnbDeployButton;

    public Button mnbInventoryButton;

    public Button mnbStoreButton;

    public Button mnbUnlockButton;

    public Button mnbSocialButton;

    public Button mnbSettingsButton;

    /// <summary>
    /// Matchmaker tabs; only create and browse are added in Init, and OnUpdate hides the quickmatch
    /// button and divider every frame.
    /// </summary>
    public ControlGroup mmParent;

    public Label mmBG;

    public Button mmCreate;

    public Button mmBrowse;

    public Label mmDivider;

    public Button mmQuickmatch;

    public ControlGroup topRightParent;

    public Button fullscreen;

    public Button home;

    public Button settings;

    public Button bagButton;

    public Button mailButton;

    public Button chatButton;

    public Button playButton;

    /// <summary>
    /// Right-aligned bar whose children run getCoins, coin count, honor count, XP bar, level label
    /// and level overlay; Awake copies its base font size to the first three.
    /// </summary>
    public ControlGroup coinHonorBar;

    public Label coinCount;

    public Label honorCount;

    public Button getCoinsButton;

    public Label navBox;

    public Label navShadow;

    public ProgressBar xpProgressBar;

    public Label levelLabel;

    /// <summary>
    /// Invisible-text button that OnUpdate stretches over the level label and XP bar so hovering
    /// either shows the XP tooltip.
    /// </summary>
    public Button levelOverlay;

    public GUIStyle style;

    /// <summary>
    /// Copied to GUIControl.itemQualityColors in Awake.
    /// </summary>
    public Color[] qualityColors;

    /// <summary>
    /// OnStart picks rcrMenuTint when FeatureManager.offsetAssetVersion is set, else this tint.
    /// </summary>
    public Color rcfMenuTint;

    public Color rcrMenuTint;

    private bool homeHover;

    private bool homeClicked;

    private bool primaryHover;

    private bool primaryClicked;

    private bool secondaryHover;

    private bool secondaryClicked;

    private bool settingsHover;

    private bool settingsClicked;

    private Texture2D primaryTex;

    private Texture2D secondaryTex;

    private string primaryText;

    private string secondaryText;

    private float homeWidthScale = 1f;

    private float primaryWidthScale;

    private float secondaryWidthScale;

    private float settingsWidthScale;

    private bool animateHome;

    private bool animatePrimary;

    private bool animateSecondary;

    private bool animateSettings;

    private int fontSize;

    /// <summary>
    /// True from OnMatchOpened until OnMatchBegan or OnMatchClosed; gates the loading screen, tip
    /// rotation and the deploy tab behaviour.
    /// </summary>
    private bool isLoading;

    private float lastProgress;

    /// <summary>
    /// Set by OnMatchEnded and cleared by OnUpdate once ClientScript.gameEnded is false again.
    /// </summary>
    private bool gameEnded;

    /// <summary>
    /// Both start at -1 in Awake so the first UpdateMailAndChat sets icons and tooltips for any
    /// count of zero or more.
    /// </summary>
    private int lastMailCount;

    private int lastChatCount;

    /// <summary>
    /// Text actually drawn; it can lag GUIControl.activeTooltip while an older tooltip is still
    /// fading out.
    /// </summary>
    private string currentTooltip;

    private GUIStyle tooltipStyle;

    /// <summary>
    /// True while Time.time is inside the tooltip's visible window; drives the fade direction.
    /// </summary>
    private bool showTooltip;

    /// <summary>
    /// hasTooltip is this frame's hover state and hadTooltip last frame's; their difference marks
    /// hover start and end.
    /// </summary>
    private bool hasTooltip;

    private bool hadTooltip;

    /// <summary>
    /// Tooltip opacity from 0 to 1, moved at 4 per second, so a full fade takes 0.25 seconds.
    /// </summary>
    private float tooltipAlpha;

    /// <summary>
    /// Starts as the default image, is replaced per arena by OnArenaScreenLoaded, and is reset to
    /// the default in OnMatchClosed.
    /// </summary>
    private Texture2D loadingBackground;

    [NonSerialized]
    public static float nextTooltipTime;

    [NonSerialized]
    public static bool dontDrawTooltip;

    [NonSerialized]
    public static bool noReturnButton;

    [NonSerialized]
    public static bool offsetReturnButton;

    /// <summary>
    /// Chat and mail tooltip texts built once in SetupLocalization and swapped in by
    /// UpdateMailAndChat.
    /// </summary>
    private string hasChatTooltip;

    private string noChatTooltip;

    private string hasMailTooltip;

    private string noMailTooltip;

    /// <summary>
    /// Reused style and content for measuring coin-bar text in OnDraw; word wrap is off so CalcSize
    /// returns single-line width.
    /// </summary>
    private GUIStyle lblStyle;

    private GUIContent lblContent;

    /// <summary>
    /// -1 in Awake makes the once-per-second XP check pass as soon as Time.time is above zero.
    /// </summary>
    private float xpUpdateTime;

    private string emptyString = string.Empty;

    /// <summary>
    /// Cached in OnStart; OnUpdate picks one depending on whether the player is in the game.
    /// </summary>
    private string returnLabel;

    private string spectateLabel;

    /// <summary>
    /// Pushes skin, currency and XP textures, dropdown background and quality colors into
    /// GUIControl's static fields before GlobalInit so every control shares them, then builds the
    /// tooltip and measuring styles and resets counters and fade state.
    /// </summary>
    public override void Awake()
    {
        GUIControl.itemQualityColors = qualityColors;
        GUIControl.TheSkin = skin;
        GUIControl.CoinTex = coinTex;
        GUIControl.HonorTex = honorTex;
        GUIControl.XPTex = xpTex;
        GUIControl.DropdownBG = dropdownBG;
        GUIControl.GlobalInit();
        GUIControl.UpdateScreen();
        // Copy of the skin label so centring, background and rich text don't alter the shared
        // label style; rich text is needed for the coloured chat and mail tooltips.
        tooltipStyle = new GUIStyle(GUIControl.TheSkin.label);
        tooltipStyle.alignment = TextAnchor.MiddleCenter;
        tooltipStyle.normal.background = tooltipBG;
        tooltipStyle.normal.textColor = Color.white;
        tooltipStyle.richText = true;
        currentTooltip = emptyString;
        // Infinity means no tooltip is pending until a hover begins.
        nextTooltipTime = float.PositiveInfinity;
        lblStyle = new GUIStyle(skin.label);
        lblStyle.wordWrap = false;
        honorCount.baseFontSize = coinHonorBar.baseFontSize;
        coinCount.baseFontSize = coinHonorBar.baseFontSize;
        getCoinsButton.baseFontSize = coinHonorBar.baseFontSize;
        lblContent = new GUIContent();
        settingsOn = false;
        homeWidthScale = 0f;
        primaryWidthScale = 0f;
        secondaryWidthScale = 0f;
        settingsWidthScale = 0f;
        // Chained assignment sets both counters to -1.
        lastMailCount = (lastChatCount = -1);
        loadingBackground = defaultLoadingBackground;
        xpUpdateTime = -1f;
    }

    /// <summary>
    /// Builds the control trees and actions in Init, then fills in localized texts and tooltips,
    /// picks the menu tint and caches the return and spectate labels.
    /// </summary>
    public override void OnStart()
    {
        Init();
        SetupLocalization();
        if (FeatureManager.offsetAssetVersion)
        {
            GUIControl.MenuTint = rcrMenuTint;
        }
        else
        {
            GUIControl.MenuTint = rcfMenuTint;
        }
        // The 3D item preview background uses the menu tint scaled by 2.5.
        InventoryViewController.instance.item3DPreview.SetBackgroundTint(GUIControl.MenuTint * 2.5f);
        // Awake already copied the earlier default into loadingBackground, so this splash image is
        // used after OnMatchClosed resets the background.
        defaultLoadingBackground = FeatureManager.splashImage;
        returnLabel = controller.GetButtonLabel("returnmatch");
        spectateLabel = controller.GetButtonLabel("spectate");
    }

    /// <summary>
    /// Per-frame sync of loading screen, tab highlights, button visibility, XP bar, tooltip timing,
    /// return button and currency text from the controller and static game state.
    /// </summary>
    public override void OnUpdate()
    {
        // Forced hidden every frame, whatever other code sets them to.
        mmQuickmatch.activeSelf = false;
        mmDivider.activeSelf = false;
        GUIControl.UpdateScreen();
        RewardGUI.screenRatioY = GUIControl.screenRatio.y;
        if (isLoading)
        {
            // Written as a negated comparison, so a new tip is picked once Time.time passes
            // nextTipChangeTime.
            if (!(Time.time <= nextTipChangeTime))
            {
                tipLabel.text = controller.GetRandomLoadingTip();
                nextTipChangeTime = Time.time + tipActiveTime;
            }
            loadingTitle.text = controller.GetLoadingTitle();
            // The title is shown only when its text is neither null nor empty.
            Label label = loadingTitle;
            bool hasLoadingTitle = loadingTitle.text != null;
            if (hasLoadingTitle)
            {
                hasLoadingTitle = loadingTitle.text != emptyString;
            }
            label.activeSelf = hasLoadingTitle;
            if (loadingTitle.activeSelf)
            {
                // Widths get 20% padding over the measured content, e.g. 200 px of text gives a
                // 240 px label.
                loadingTitle.position.width = loadingTitle.GetSizeOfContent().x * 1.2f;
            }
            loadingMessage.text = controller.GetLoadingMessage();
            loadingMessage.position.width = loadingMessage.GetSizeOfContent().x * 1.2f;
            lastProgress = loadingProgress.progress;
            loadingProgress.progress = controller.GetLoadingProgress();
            // Only clients hand off here; progress of 1 or more with the controller reporting the
            // match ready ends the loading phase.
            if (NetworkFunctions.network.isClient && !(loadingProgress.progress < 1f) && controller.isMatchReady())
            {
                NavMenuViewController.OnMatchBegan();
            }
            if (NetworkFunctions.network.isClient)
            {
                leaveMatchButton.activeSelf = true;
            }
        }
        else if (NavMenuViewController.IsInMatch())
        {
            // Chained assignment disables the bag button and the inventory, store and unlock tabs
            // together whenever CanUseInventory is false.
            bagButton.disabled = (mnbInventoryButton.disabled = (mnbStoreButton.disabled = (mnbUnlockButton.disabled = !CanUseInventory())));
            // Leave-match is hidden while the game results screen is drawn.
            leaveMatchButton.activeSelf = !MatchGUI.drawGameResults;
        }
        // Throttles the XP, level and mail/chat refresh to about once per second.
        if (!(Time.time - xpUpdateTime <= 1f))
        {
            int level = ProgressionController.getLevel(ClientScript.xp);
            levelLabel.text = Language.getText("Profile", "Level") + " " + level + " ";
            // At the last level there is no next level to interpolate toward, so the bar is shown
            // full.
            if (ProgressionController.levels != null && level == ProgressionController.levels.Length)
            {
                xpProgressBar.progress = 1f;
            }
            else
            {
                // Fraction of the way from this level's XP to the next; e.g. thresholds 1000 and
                // 2000 with 1500 XP give 0.5.
                xpProgressBar.progress = Mathf.Clamp01(Mathf.InverseLerp(ProgressionController.getLevelXP(level), ProgressionController.getLevelXP(level + 1), ClientScript.xp));
            }
            // Keeps a visible sliver: a progress of 0 becomes 0.02.
            xpProgressBar.progress = Mathf.Max(0.02f, xpProgressBar.progress);
            // Tooltip reads current XP over the next level's threshold, e.g. "1500 / 2000 XP".
            levelOverlay.tooltip = ClientScript.xp + " / " + ProgressionController.getLevelXP(level + 1) + " " + Language.getText("General", "XP");
            xpUpdateTime = Time.time;
            UpdateMailAndChat();
        }
        // Recomputed every frame so the overlay spans from the label's left edge to the bar's
        // right edge.
        levelOverlay.position.xMin = levelLabel.GetAlignedPos().xMin;
        levelOverlay.position.xMax = xpProgressBar.GetAlignedPos().xMax;
        MenuState menuState = NavMenuViewController.getMenuState();
        if (NavMenuViewController.IsInMatch())
        {
            // Highlights the match tab that matches the current state; states not listed leave the
            // tab flags unchanged.
            switch (menuState)
            {
                case MenuState.Character:
                    mnbDeployButton.active = false;
                    mnbInventoryButton.active = (controller.inventoryState == InventoryState.Character);
                    mnbStoreButton.active = (controller.inventoryState == InventoryState.Store);
                    mnbUnlockButton.active = (controller.inventoryState == InventoryState.Progression);
                    mnbSocialButton.active = false;
                    mnbSettingsButton.active = false;
                    break;
                case MenuState.MatchDeploy:
                case MenuState.Loading:
                    mnbDeployButton.active = true;
                    mnbInventoryButton.active = false;
                    mnbStoreButton.active = false;
                    mnbUnlockButton.active = false;
                    mnbSocialButton.active = false;
                    mnbSettingsButton.active = false;
                    break;
                case MenuState.Social:
                    mnbDeployButton.active = false;
                    mnbInventoryButton.active = false;
                    mnbStoreButton.active = false;
                    mnbUnlockButton.active = false;
                    mnbSocialButton.active = true;
                    mnbSettingsButton.active = false;
                    break;
                case MenuState.Settings:
                    mnbDeployButton.active = false;
                    mnbInventoryButton.active = false;
                    mnbStoreButton.active = false;
                    mnbUnlockButton.active = false;
                    mnbSocialButton.active = false;
                    mnbSettingsButton.active = true;
                    break;
            }
        }
        // Secondary buttons are hidden in the None and Home states and while game results are
        // drawn; home is also hidden inside a match.
        bool showSecondaryButtons = menuState != MenuState.None && menuState != MenuState.Home && !MatchGUI.drawGameResults;
        fullscreen.activeSelf = menuState != MenuState.None;
        home.activeSelf = (showSecondaryButtons && !NavMenuViewController.IsInMatch());
        settings.activeSelf = showSecondaryButtons;
        bagButton.activeSelf = showSecondaryButtons;
        chatButton.activeSelf = showSecondaryButtons;
        mailButton.activeSelf = showSecondaryButtons;
        // The match bar's visibility is only updated here in the MatchDeploy state.
        if (menuState == MenuState.MatchDeploy)
        {
            matchNavBar.activeSelf = !MatchGUI.drawGameResults;
        }
        if (gameEnded && !ClientScript.gameEnded)
        {
            gameEnded = false;
        }
        // Edge detection on hover: a tooltip counts only when activeTooltip is non-null and
        // non-empty.
        hadTooltip = hasTooltip;
        bool hasActiveTooltip = GUIControl.activeTooltip != null;
        if (hasActiveTooltip)
        {
            hasActiveTooltip = GUIControl.activeTooltip != emptyString;
        }
        hasTooltip = hasActiveTooltip;
        if (hasTooltip && !hadTooltip)
        {
            // The new text is taken at once only if the previous tooltip has fully faded;
            // otherwise the old text stays until the branch for continued hover picks it up.
            if (tooltipAlpha == 0f)
            {
                currentTooltip = GUIControl.activeTooltip;
            }
            nextTooltipTime = Time.time + tooltipDelay;
        }
        else if (hadTooltip && !hasTooltip)
        {
            // Hover ended, so the window closes and the tooltip fades out.
            nextTooltipTime = float.PositiveInfinity;
        }
        else if (hasTooltip && hadTooltip && showTooltip)
        {
            currentTooltip = GUIControl.activeTooltip;
        }
        // Visible from nextTooltipTime through nextTooltipTime plus tooltipActiveTime; e.g. hover
        // starting at 3 s shows it from 3.7 s to 13.7 s.
        if (!(Time.time < nextTooltipTime) && !(Time.time > nextTooltipTime + tooltipActiveTime))
        {
            showTooltip = true;
        }
        else
        {
            showTooltip = false;
        }
        if (showTooltip)
        {
            tooltipAlpha = Mathf.MoveTowards(tooltipAlpha, 1f, Time.deltaTime * 4f);
        }
        else
        {
            tooltipAlpha = Mathf.MoveTowards(tooltipAlpha, 0f, Time.deltaTime * 4f);
        }
        // The return button exists only on the deploy screen while a deploy is in progress; its
        // label is return when the player is in the game, else spectate.
        if (NavMenuViewController.getMenuState() == MenuState.MatchDeploy && ClientScript.getDeployState() == DeployState.InProgress)
        {
            if (ClientScript.playerIsInGame())
            {
                returnToMatchButton.text = returnLabel;
            }
            else
            {
                returnToMatchButton.text = spectateLabel;
            }
            Button button = returnToMatchButton;
            bool showReturnButton = !noReturnButton;
            if (showReturnButton)
            {
                showReturnButton = !MatchGUI.drawGameResults;
            }
            // Shown when not suppressed and not on results, and either the player has joined once
            // this match or LobbyController.role is above 0.
            if (showReturnButton)
            {
                showReturnButton = ClientScript.joinedOncePerMatch;
                if (!showReturnButton)
                {
                    showReturnButton = LobbyController.role > 0;
                }
            }
            button.activeSelf = showReturnButton;
        }
        else
        {
            returnToMatchButton.activeSelf = false;
        }
        // Offset mode moves the button down to y 30 and anchors it at the anchor's height instead
        // of y 15 with a zero anchor.
        if (offsetReturnButton)
        {
            returnToMatchButton.position.y = 30f;
            returnToMatchButton.screenAnchor.y = returnToMatchButton.screenAnchor.height;
        }
        else
        {
            returnToMatchButton.position.y = 15f;
            returnToMatchButton.screenAnchor.y = 0f;
        }
        // Clears the one-frame requests after use.
        noReturnButton = false;
        offsetReturnButton = false;
        coinCount.text = controller.GetCoins();
        honorCount.text = controller.GetHonor();
    }

    /// <summary>
    /// Runs after all updates: advances GUIControl's frame state and ends the one-frame tooltip
    /// suppression.
    /// </summary>
    public override void LateUpdate()
    {
        GUIControl.UpdateFrame();
        dontDrawTooltip = false;
    }

    /// <summary>
    /// Draws in layering order: loading screen, nav box and coin bar, bottom bar, tab bars,
    /// matchmaker, then the top-right row, which is skipped along with the match bar while results
    /// are drawn.
    /// </summary>
    public override void OnDraw()
    {
        // Resets all three GUI colors so tint from earlier drawing does not carry over.
        GUI.color = (GUI.contentColor = (GUI.backgroundColor = Color.white));
        if (isLoading && loadingParent.activeSelf)
        {
            GUI.color = Color.black;
            // A black full-screen box hides whatever is behind the loading screen.
            GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), emptyString, GUIControl.TheSkin.box);
            GUI.color = Color.white;
            if (loadingBackground != null)
            {
                // Band from 6% to 90% of screen height; on 1080 px it starts at 64.8 and is 907.2
                // tall, and ScaleAndCrop fills it without stretching.
                Rect loadingBackgroundRect = new Rect(0f, 0.06f * Screen.height, Screen.width, 0.84f * Screen.height);
                GUI.DrawTexture(loadingBackgroundRect, loadingBackground, ScaleMode.ScaleAndCrop, false);
            }
            loadingProgress.Draw();
            loadingParent.Draw();
        }
        // Sizes the coin bar each frame from its text: the get-coins button is text width plus 10
        // and ends at the bag button's x.
        int coinsLabelPadding = 10;
        float height = coinHonorBar.GetAlignedPos().height;
        lblContent.text = getCoinsButton.text;
        lblStyle.fontSize = coinHonorBar.fontSize;
        Vector2 labelSize = lblStyle.CalcSize(lblContent);
        getCoinsButton.position.width = labelSize.x + coinsLabelPadding;
        getCoinsButton.position.x = bagButton.GetAlignedPos().x - getCoinsButton.position.width;
        lblContent.text = coinCount.text;
        labelSize = lblStyle.CalcSize(lblContent);
        // Counts get their text width plus the bar height, e.g. 60 px of text in a 30 px bar gives
        // 90.
        coinCount.position.width = labelSize.x + height;
        lblContent.text = honorCount.text;
        labelSize = lblStyle.CalcSize(lblContent);
        honorCount.position.width = labelSize.x + height;
        // Nav box and coin bar appear only when a tab bar or matchmaker is visible, or in the
        // Settings or Achievements state.
        if (characterNavBar.activeSelf || matchNavBar.activeSelf || mmParent.activeSelf || NavMenuViewController.getMenuState() == MenuState.Settings || NavMenuViewController.getMenuState() == MenuState.Achievements)
        {
            navBox.Draw();
            coinHonorBar.Draw();
        }
        bottomArea.Draw();
        characterNavBar.Draw();
        mmParent.Draw();
        if (!MatchGUI.drawGameResults)
        {
            matchNavBar.Draw();
            // Each visible button is placed at the aligned x of the one drawn before it; the chat,
            // mail and bag buttons are drawn as one group since OnUpdate gives them the same
            // visibility.
            int nextButtonX = 0;
            if (fullscreen.activeSelf)
            {
                fullscreen.Draw();
                nextButtonX = (int)fullscreen.GetAlignedPos().x;
            }
            if (home.activeSelf)
            {
                home.position.x = nextButtonX;
                home.Draw();
                nextButtonX = (int)home.GetAlignedPos().x;
            }
            if (settings.activeSelf)
            {
                settings.position.x = nextButtonX;
                settings.Draw();
                nextButtonX = (int)settings.GetAlignedPos().x;
            }
            if (chatButton.activeSelf)
            {
                chatButton.position.x = nextButtonX;
                chatButton.Draw();
                nextButtonX = (int)chatButton.GetAlignedPos().x;
                mailButton.position.x = nextButtonX;
                mailButton.Draw();
                nextButtonX = (int)mailButton.GetAlignedPos().x;
                bagButton.position.x = nextButtonX;
                bagButton.Draw();
            }
        }
    }

    /// <summary>
    /// Builds upper-case localized tooltips and labels; the new chat and mail tooltips are wrapped
    /// in a yellow rich-text color tag that tooltipStyle renders.
    /// </summary>
    private void SetupLocalization()
    {
        hasChatTooltip = "<color=yellow>" + Language.getText("Tooltips", "You have chats waiting").ToUpper() + "</color>";
        noChatTooltip = Language.getText("Tooltips", "No new chats").ToUpper();
        hasMailTooltip = "<color=yellow>" + Language.getText("Tooltips", "New messages waiting").ToUpper() + "</color>";
        noMailTooltip = Language.getText("Tooltips", "No new messages").ToUpper();
        fullscreen.tooltip = Language.getText("Tooltips", "Toggle fullscreen").ToUpper();
        home.tooltip = Language.getText("Tooltips", "Main menu").ToUpper();
        settings.tooltip = Language.getText("Menu", "Settings").ToUpper();
        campButton.text = controller.GetButtonLabel("camp");
        createButton.text = controller.GetButtonLabel("create");
        qmButton.text = controller.GetButtonLabel("quickmatch");
        browseButton.text = controller.GetButtonLabel("browse");
        goBackButton.text = Language.getText("Menu", "Menu").ToUpper();
        leaveMatchButton.text = controller.GetButtonLabel("leavematch");
        returnToMatchButton.text = controller.GetButtonLabel("spectate");
        getCoinsButton.text = controller.GetButtonLabel("coins");
        playButton.text = Language.getText("Menu", "Browse").ToUpper();
        cnbPromoButton.text = Language.getText("GUI", "Promotions").ToUpper();
        cnbInventoryButton.text = Language.getText("Character", "Inventory").ToUpper();
        cnbStoreButton.text = Language.getText("Character", "Store").ToUpper();
        cnbProgressionButton.text = Language.getText("Progression", "Unlock").ToUpper();
        mnbDeployButton.text = Language.getText("Menu", "Match").ToUpper();
        mnbInventoryButton.text = Language.getText("Character", "Inventory").ToUpper();
        mnbStoreButton.text = Language.getText("Character", "Store").ToUpper();
        mnbUnlockButton.text = Language.getText("Progression", "Unlock").ToUpper();
        mnbSocialButton.text = Language.getText("Menu", "Social").ToUpper();
        mnbSettingsButton.text = Language.getText("Menu", "Settings").ToUpper();
        mmCreate.text = Language.getText("Menu", "Create").ToUpper();
        mmBrowse.text = Language.getText("Menu", "Browse").ToUpper();
        bagButton.tooltip = Language.getText("Character", "Inventory").ToUpper();
        mnbDeployButton.text = Language.getText("Menu", "Match").ToUpper();
    }

    /// <summary>
    /// Draws the current tooltip near the pointer at the current fade alpha unless it is fully
    /// faded or suppressed this frame.
    /// </summary>
    public override void DrawCurrentTooltip()
    {
        if (!(tooltipAlpha <= 0f) && !dontDrawTooltip)
        {
            GUI.color = (GUI.backgroundColor = Color.white);
            // Font size scales with screen height ratio; a ratio of 1.5 gives 15.
            tooltipStyle.fontSize = (int)(10f * GUIControl.screenRatio.y);
            // Starts 20 px right and below the pointer and flips left or up by its size plus 30
            // when it would overflow; e.g. width 1280, pointer x 1200, tooltip width 150: 1220
            // exceeds 1130, so x becomes 1040.
            Vector2 tooltipPos = Event.current.mousePosition + new Vector2(20f, 20f);
            Vector2 tooltipSize = tooltipStyle.CalcSize(new GUIContent(currentTooltip));
            if (!(tooltipPos.x <= Screen.width - tooltipSize.x))
            {
                tooltipPos.x = tooltipPos.x - tooltipSize.x - 30f;
            }
            if (!(tooltipPos.y <= Screen.height - tooltipSize.y))
            {
                tooltipPos.y = tooltipPos.y - tooltipSize.y - 30f;
            }
            // Adds 10 px width and 5 px height of padding around the measured text.
            Rect tooltipRect = new Rect(tooltipPos.x, tooltipPos.y, tooltipSize.x + 10f, tooltipSize.y + 5f);
            GUI.contentColor = Color.gray * 1.5f;
            Color tooltipColor = GUI.color;
            tooltipColor.a = tooltipAlpha;
            GUI.color = tooltipColor;
            GUI.Label(tooltipRect, currentTooltip, tooltipStyle);
            // Restores content color and full alpha so later GUI drawing is not faded.
            GUI.contentColor = Color.white;
            Color opaqueColor = GUI.color;
            opaqueColor.a = 1f;
            GUI.color = opaqueColor;
        }
    }

    /// <summary>
    /// A network disconnect is handled like closing the match.
    /// </summary>
    public override void OnNetworkDisconnected(NetworkDisconnection nd)
    {
        NavMenuViewController.OnMatchClosed();
    }

    /// <summary>
    /// Open state is the showGUI flag that Show and Hide set.
    /// </summary>
    public override bool IsOpen()
    {
        return showGUI;
    }

    public override void Show()
    {
        showGUI = true;
    }

    public override void Hide()
    {
        showGUI = false;
    }

    /// <summary>
    /// Calls Init on every control, builds the parent-child chains, attaches handlers that dispatch
    /// by id, and hides the bottom bar, loading screen and lobby buttons until a state change shows
    /// them.
    /// </summary>
    public override void Init()
    {
        createButton.Init();
        browseButton.Init();
        qmButton.Init();
        campButton.Init();
        goBackButton.Init();
        leaveMatchButton.Init();
        returnToMatchButton.Init();
        playButton.Init();
        bottomArea.Init();
        bottomArea.AddChild(createButton);
        bottomArea.AddChild(browseButton);
        bottomArea.AddChild(qmButton);
        bottomArea.AddChild(campButton);
        bottomArea.AddChild(goBackButton);
        // Play rides on the go-back button, and return-to-match on leave-match.
        goBackButton.AddChild(playButton);
        bottomArea.AddChild(leaveMatchButton);
        leaveMatchButton.AddChild(returnToMatchButton);
        createButton.SetAction(OnBottomBar);
        browseButton.SetAction(OnBottomBar);
        qmButton.SetAction(OnBottomBar);
        campButton.SetAction(OnBottomBar);
        goBackButton.SetAction(OnBottomBar);
        leaveMatchButton.SetAction(OnBottomBar);
        returnToMatchButton.SetAction(OnBottomBar);
        cnbPromoButton.Init();
        cnbInventoryButton.Init();
        cnbStoreButton.Init();
        cnbProgressionButton.Init();
        characterNavBar.Init();
        characterNavBar.AddChild(cnbPromoButton);
        cnbPromoButton.AddChild(cnbInventoryButton);
        // With unlocks enabled, progression sits between inventory and store; otherwise it is left
        // out of the chain and hidden.
        if (FeatureManager.unlocks)
        {
            cnbInventoryButton.AddChild(cnbProgressionButton);
            cnbProgressionButton.AddChild(cnbStoreButton);
        }
        else
        {
            cnbInventoryButton.AddChild(cnbStoreButton);
            cnbProgressionButton.activeSelf = false;
        }
        cnbPromoButton.SetAction(OnCharacterNavBar);
        cnbInventoryButton.SetAction(OnCharacterNavBar);
        cnbStoreButton.SetAction(OnCharacterNavBar);
        cnbProgressionButton.SetAction(OnCharacterNavBar);
        characterNavBar.activeSelf = false;
        cnbPromoButton.active = true;
        cnbInventoryButton.active = false;
        cnbStoreButton.active = false;
        cnbProgressionButton.active = false;
        loadingParent.Init();
        loadingProgress.Init();
        loadingTitle.Init();
        tipLabel.Init();
        loadingMessage.Init();
        // The loading message lives in the bottom bar, while the title, tip and progress bar live
        // under loadingParent.
        bottomArea.AddChild(loadingMessage);
        loadingParent.AddChild(loadingTitle);
        loadingParent.AddChild(tipLabel);
        loadingParent.AddChild(loadingProgress);
        matchNavBar.Init();
        mnbDeployButton.Init();
        mnbInventoryButton.Init();
        mnbStoreButton.Init();
        mnbUnlockButton.Init();
        mnbSocialButton.Init();
        mnbSettingsButton.Init();
        matchNavBar.AddChild(mnbDeployButton);
        mnbDeployButton.AddChild(mnbInventoryButton);
        if (FeatureManager.unlocks)
        {
            mnbInventoryButton.AddChild(mnbUnlockButton);
            mnbUnlockButton.AddChild(mnbStoreButton);
            mnbStoreButton.AddChild(mnbSocialButton);
        }
        else
        {
            mnbInventoryButton.AddChild(mnbStoreButton);
            mnbStoreButton.AddChild(mnbSocialButton);
            mnbUnlockButton.activeSelf = false;
        }
        mnbDeployButton.SetAction(OnMatchNavBar);
        mnbInventoryButton.SetAction(OnMatchNavBar);
        mnbStoreButton.SetAction(OnMatchNavBar);
        mnbUnlockButton.SetAction(OnMatchNavBar);
        mnbSocialButton.SetAction(OnMatchNavBar);
        mnbSettingsButton.SetAction(OnMatchNavBar);
        mmParent.Init();
        mmCreate.Init();
        mmBrowse.Init();
        mmDivider.Init();
        mmQuickmatch.Init();
        mmParent.AddChild(mmCreate);
        mmCreate.AddChild(mmBrowse);
        mmCreate.SetAction(OnMMNavButton);
        mmBrowse.SetAction(OnMMNavButton);
        mmQuickmatch.SetAction(OnMMNavButton);
        fullscreen.Init();
        home.Init();
        settings.Init();
        bagButton.Init();
        mailButton.Init();
        chatButton.Init();
        fullscreen.SetAction(OnTopRightButton);
        home.SetAction(OnTopRightButton);
        settings.SetAction(OnTopRightButton);
        bagButton.SetAction(OnTopRightButton);
        mailButton.SetAction(OnTopRightButton);
        chatButton.SetAction(OnTopRightButton);
        playButton.SetAction(OnPlayButton);
        coinHonorBar.Init();
        coinCount.Init();
        honorCount.Init();
        getCoinsButton.Init();
        coinHonorBar.AddChild(getCoinsButton);
        getCoinsButton.AddChild(coinCount);
        coinCount.AddChild(honorCount);
        navBox.Init();
        navShadow.Init();
        navBox.AddChild(navShadow);
        getCoinsButton.SetAction(OnTopRightButton);
        xpProgressBar.Init();
        levelLabel.Init();
        levelOverlay.Init();
        // The XP bar, level label and overlay continue the coin bar's chain after honor.
        honorCount.AddChild(xpProgressBar);
        xpProgressBar.AddChild(levelLabel);
        levelLabel.AddChild(levelOverlay);
        bottomArea.activeSelf = false;
        loadingParent.activeSelf = false;
        loadingProgress.activeSelf = false;
        loadingMessage.activeSelf = false;
        createButton.activeSelf = false;
        browseButton.activeSelf = false;
        qmButton.activeSelf = false;
        campButton.activeSelf = false;
        // In Gameroom login mode the fullscreen button's anchor size is zeroed.
        if (LobbyController.loginMode == LoginMode.FB_Gameroom)
        {
            fullscreen.screenAnchor.width = 0f;
            fullscreen.screenAnchor.height = 0f;
        }
    }

    /// <summary>
    /// Dispatches bottom-bar clicks by control id; create and browse open the matchmaker with their
    /// tab and confirm label, and go-back asks the controller first, then hides the matchmaker.
    /// </summary>
    private void OnBottomBar(GUIControl button)
    {
        int id = button.id;
        if (id == createButton.id)
        {
            OnShowMatchMaker();
            confirmButton.text = controller.GetButtonLabel("CREATE MATCH");
            controller.OnCreateMatchButton();
            mmCreate.active = true;
            mmBrowse.active = false;
        }
        else if (id == browseButton.id)
        {
            OnShowMatchMaker();
            confirmButton.text = controller.GetButtonLabel("JOIN MATCH");
            controller.OnBrowseMatchButton();
            mmCreate.active = false;
            mmBrowse.active = true;
        }
        else if (id == qmButton.id)
        {
            OnShowMatchMaker();
            NavMenuViewController.OnQuickmatchButton();
        }
        else if (id == campButton.id)
        {
            controller.OnCampButton();
        }
        else if (id == goBackButton.id)
        {
            controller.OnGoBackButton();
            OnHideMatchMaker();
        }
        else if (id == leaveMatchButton.id)
        {
            NavMenuViewController.OnMatchClosed();
        }
        else if (id == returnToMatchButton.id)
        {
            controller.OnReturnToMatch();
        }
        else if (id == confirmButton.id)
        {
            NavMenuViewController.OnConfirmButton();
        }
        else
        {
            Debug.Log("Button hit? name: " + (button as Button).text);
        }
    }

    /// <summary>
    /// Clears every character tab and shows the bottom bar, then re-highlights the clicked tab;
    /// promo hides the bottom bar again and opens the landing page.
    /// </summary>
    private void OnCharacterNavBar(GUIControl button)
    {
        cnbPromoButton.active = false;
        cnbInventoryButton.active = false;
        cnbStoreButton.active = false;
        cnbProgressionButton.active = false;
        bottomArea.activeSelf = true;
        int id = button.id;
        if (id == cnbPromoButton.id)
        {
            cnbPromoButton.active = true;
            bottomArea.activeSelf = false;
            NavMenuViewController.OnLandingPage();
        }
        else if (id == cnbInventoryButton.id)
        {
            cnbInventoryButton.active = true;
            // Opening inventory clears the inventory highlight set by SetInventoryTabsHighlighted.
            SetInventoryTabsHighlighted(false);
            NavMenuViewController.OnInventory();
        }
        else if (id == cnbStoreButton.id)
        {
            cnbStoreButton.active = true;
            NavMenuViewController.OnStore();
        }
        else if (id == cnbProgressionButton.id)
        {
            cnbProgressionButton.active = true;
            NavMenuViewController.OnProgression();
        }
        else
        {
            Debug.Log("hit a button not in the character nav bar?" + (button as Button).text);
        }
    }

    /// <summary>
    /// Records which tab was active before clearing them all, so navigation runs only when the
    /// clicked tab wasn't already active; a repeat click just re-highlights it.
    /// </summary>
    private void OnMatchNavBar(GUIControl button)
    {
        bool wasDeployActive = mnbDeployButton.active;
        bool wasInventoryActive = mnbInventoryButton.active;
        bool wasStoreActive = mnbStoreButton.active;
        bool wasUnlockActive = mnbUnlockButton.active;
        bool wasSocialActive = mnbSocialButton.active;
        bool wasSettingsActive = mnbSettingsButton.active;
        mnbDeployButton.active = false;
        mnbInventoryButton.active = false;
        mnbStoreButton.active = false;
        mnbUnlockButton.active = false;
        mnbSocialButton.active = false;
        mnbSettingsButton.active = false;
        int id = button.id;
        if (id == mnbDeployButton.id)
        {
            mnbDeployButton.active = true;
            if (!wasDeployActive)
            {
                // While loading, deploy returns to the Loading state instead of deploying;
                // otherwise it deploys, flags the player class for setting and locks the cursor.
                if (isLoading)
                    NavMenuViewController.setMenuState(MenuState.Loading);
                else
                {
                    NavMenuViewController.OnMatchDeploy();
                    InventoryGUI.setPlayerClass = true;
                    GameControllerScript.LockCursor();
                }
            }
        }
        else if (id == mnbInventoryButton.id)
        {
            mnbInventoryButton.active = true;
            if (!wasInventoryActive)
            {
                SetInventoryTabsHighlighted(false);
                NavMenuViewController.OnInventory();
                // Inventory, store and unlock hide the match GUI with the "hidden" state.
                controller.matchGUI.Show("hidden");
            }
        }
        else if (id == mnbStoreButton.id)
        {
            mnbStoreButton.active = true;
            if (!wasStoreActive)
            {
                NavMenuViewController.OnStore();
                controller.matchGUI.Show("hidden");
            }
        }
        else if (id == mnbUnlockButton.id)
        {
            mnbUnlockButton.active = true;
            if (!wasUnlockActive)
            {
                NavMenuViewController.OnProgression();
                controller.matchGUI.Show("hidden");
            }
        }
        else if (id == mnbSocialButton.id)
        {
            mnbSocialButton.active = true;
            if (!wasSocialActive)
            {
                NavMenuViewController.OnSocialPage(emptyString);
            }
        }
        else if (id == mnbSettingsButton.id)
        {
            mnbSettingsButton.active = true;
            if (!wasSettingsActive)
            {
                NavMenuViewController.OnSettingsPage();
            }
        }
        else
        {
            Debug.Log("hit a button not in the match nav bar? " + (button as Button).text);
        }
    }

    /// <summary>
    /// Switches matchmaker tabs only when the clicked tab is not already active; quickmatch starts
    /// matchmaking and hides this whole menu.
    /// </summary>
    private void OnMMNavButton(GUIControl c)
    {
        int id = c.id;
        if (id == mmCreate.id)
        {
            if (!mmCreate.active)
            {
                confirmButton.text = controller.GetButtonLabel("CREATE MATCH");
                controller.OnCreateMatchButton();
                mmCreate.active = true;
                mmBrowse.active = false;
            }
        }
        else if (id == mmBrowse.id)
        {
            if (!mmBrowse.active)
            {
                confirmButton.text = controller.GetButtonLabel("JOIN MATCH");
                controller.OnBrowseMatchButton();
                mmBrowse.active = true;
                mmCreate.active = false;
            }
        }
        else if (id == mmQuickmatch.id)
        {
            NavMenuViewController.OnQuickmatchButton();
            Hide();
        }
    }

    /// <summary>
    /// Dispatches top-right and get-coins clicks by id.
    /// </summary>
    private void OnTopRightButton(Button b)
    {
        if (b.id == fullscreen.id)
        {
            // Entering fullscreen goes through GameSettingsController.setResolution(true); leaving
            // sets Screen.fullScreen to false.
            if (!Screen.fullScreen)
            {
                GameSettingsController.setResolution(true);
            }
            else
            {
                Screen.fullScreen = false;
            }
        }
        else if (b.id == home.id)
        {
            NavMenuViewController.OnHomePage();
        }
        else if (b.id == settings.id)
        {
            NavMenuViewController.OnSettingsPage();
        }
        else if (b.id == bagButton.id)
        {
            // Goes through the tab handler for the current context so tab highlights and the
            // bottom bar change as on a tab click.
            if (NavMenuViewController.IsInMatch())
            {
                OnMatchNavBar(mnbInventoryButton);
            }
            else
            {
                OnCharacterNavBar(cnbInventoryButton);
            }
        }
        else if (b.id == mailButton.id)
        {
            NavMenuViewController.OnSocialPage("mail");
        }
        else if (b.id == chatButton.id)
        {
            // Already on the friends or clan page opens the default social page; otherwise clan
            // when the player has a clan name, else friends.
            if (controller.socialPage.GetState() == "friends" || controller.socialPage.GetState() == "clan")
            {
                NavMenuViewController.OnSocialPage(emptyString);
            }
            else if (ClientScript.clanName != emptyString)
            {
                NavMenuViewController.OnSocialPage("clan");
            }
            else
            {
                NavMenuViewController.OnSocialPage("friends");
            }
        }
        else if (b.id == getCoinsButton.id)
        {
            // The purchase choice returns through OnBuyCoinsDialog to controller.BuyCoins.
            WindowManager.BuyCoinsWindow(OnBuyCoinsDialog);
        }
    }

    private void OnPlayButton(Button b)
    {
        if (b.id == playButton.id)
        {
            NavMenuViewController.OnPlay();
        }
    }

    /// <summary>
    /// Sets tab-bar visibility for in-match or lobby first, then adjusts the bottom bar, matchmaker
    /// and tab highlights for the given state; the Character and Social cases read
    /// matchNavBar.activeSelf after it was set here.
    /// </summary>
    public override void SetMenuState(MenuState state)
    {
        if (NavMenuViewController.IsInMatch())
        {
            ControlGroup controlGroup = matchNavBar;
            // In a match the tab bar shows only when the nav menu is visible and the state is
            // neither Home nor VehicleSpawn.
            bool showMatchNavBar = NavMenuViewController.IsVisible();
            if (showMatchNavBar)
            {
                showMatchNavBar = state != MenuState.Home;
            }
            if (showMatchNavBar)
            {
                showMatchNavBar = state != MenuState.VehicleSpawn;
            }
            controlGroup.activeSelf = showMatchNavBar;
            characterNavBar.activeSelf = false;
            mnbDeployButton.active = false;
            mnbInventoryButton.active = false;
            mnbStoreButton.active = false;
            mnbUnlockButton.active = false;
            mnbSettingsButton.active = false;
            // During loading the loading screen appears only in the Loading state and the bottom
            // bar hides in Settings.
            if (isLoading)
            {
                loadingParent.activeSelf = (state == MenuState.Loading);
                bottomArea.activeSelf = (state != MenuState.Settings);
            }
            else
            {
                loadingParent.activeSelf = false;
                bottomArea.activeSelf = true;
            }
        }
        else
        {
            matchNavBar.activeSelf = false;
            characterNavBar.activeSelf = (state == MenuState.Character);
        }
        switch (state)
        {
            case MenuState.None:
                bottomArea.activeSelf = false;
                break;
            case MenuState.Home:
                bottomArea.activeSelf = false;
                mmParent.activeSelf = false;
                break;
            case MenuState.Character:
                {
                    // Bottom bar shows unless the inventory state is None; go-back and play appear
                    // only outside a match and not loading.
                    bottomArea.activeSelf = (controller.inventoryState != InventoryState.None);
                    createButton.activeSelf = false;
                    browseButton.activeSelf = false;
                    qmButton.activeSelf = false;
                    Button backButton = goBackButton;
                    bool showGoBackButton = !NavMenuViewController.IsInMatch();
                    if (showGoBackButton)
                    {
                        showGoBackButton = !isLoading;
                    }
                    backButton.activeSelf = showGoBackButton;
                    playButton.activeSelf = goBackButton.activeSelf;
                    // The highlight goes to the match tab if that bar is visible, else to the
                    // matching character tab.
                    switch (controller.inventoryState)
                    {
                        case InventoryState.None:
                            if (!matchNavBar.activeSelf)
                            {
                                cnbPromoButton.active = true;
                                cnbInventoryButton.active = false;
                                cnbStoreButton.active = false;
                                cnbProgressionButton.active = false;
                            }
                            break;
                        case InventoryState.Character:
                            if (matchNavBar.activeSelf)
                            {
                                mnbInventoryButton.active = true;
                            }
                            else
                            {
                                cnbPromoButton.active = false;
                                cnbInventoryButton.active = true;
                                cnbStoreButton.active = false;
                                cnbProgressionButton.active = false;
                            }
                            break;
                        case InventoryState.Store:
                            if (matchNavBar.activeSelf)
                            {
                                mnbStoreButton.active = true;
                            }
                            else
                            {
                                cnbPromoButton.active = false;
                                cnbInventoryButton.active = false;
                                cnbStoreButton.active = true;
                                cnbProgressionButton.active = false;
                            }
                            break;
                        case InventoryState.Progression:
                            if (matchNavBar.activeSelf)
                            {
                                mnbUnlockButton.active = true;
                            }
                            else
                            {
                                cnbPromoButton.active = false;
                                cnbInventoryButton.active = false;
                                cnbStoreButton.active = false;
                                cnbProgressionButton.active = true;
                            }
                            break;
                    }
                    mmParent.activeSelf = false;
                    break;
                }
            case MenuState.Social:
                {
                    bottomArea.activeSelf = true;
                    createButton.activeSelf = (browseButton.activeSelf = (qmButton.activeSelf = false));
                    Button backButton = goBackButton;
                    bool showGoBackButton = !NavMenuViewController.IsInMatch();
                    if (showGoBackButton)
                    {
                        showGoBackButton = !isLoading;
                    }
                    backButton.activeSelf = showGoBackButton;
                    playButton.activeSelf = goBackButton.activeSelf;
                    mnbSocialButton.active = matchNavBar.activeSelf;
                    mmParent.activeSelf = false;
                    break;
                }
            case MenuState.Settings:
                bottomArea.activeSelf = false;
                if (matchNavBar.activeSelf)
                {
                    mnbSettingsButton.active = true;
                }
                break;
            case MenuState.MatchDeploy:
                bottomArea.activeSelf = true;
                mnbDeployButton.active = true;
                mmParent.activeSelf = false;
                break;
            case MenuState.Loading:
                // Entering Loading starts the loading screen through OnMatchOpened.
                OnMatchOpened();
                break;
            case MenuState.VehicleSpawn:
                bottomArea.activeSelf = false;
                mmParent.activeSelf = false;
                break;
            case MenuState.MatchMaker:
                OnShowMatchMaker();
                break;
            case MenuState.Achievements:
                // Only hides browse and go-back; other controls keep their visibility.
                browseButton.activeSelf = false;
                goBackButton.activeSelf = false;
                break;
        }
    }

    /// <summary>
    /// True outside a match or while loading; in a match, true when no deploy is in progress or the
    /// game ended, and otherwise only when the player is not in the game or is dead.
    /// </summary>
    private bool CanUseInventory()
    {
        int result;
        if (NavMenuViewController.IsInMatch() && !isLoading)
        {
            if (ClientScript.getDeployState() != DeployState.InProgress || ClientScript.gameEnded)
            {
                result = 1;
            }
            else
            {
                bool playerInGame = ClientScript.playerIsInGame();
                result = ((!playerInGame || (playerInGame && ClientScript.player.isDead)) ? 1 : 0);
            }
        }
        else
        {
            result = 1;
        }
        return result != 0;
    }

    public override bool IsInMatch()
    {
        return NavMenuViewController.IsInMatch();
    }

    public override bool IsLoading()
    {
        return isLoading;
    }

    /// <summary>
    /// State 0 selects create, 1 selects browse; any other value changes no tab but still shows the
    /// bottom bar.
    /// </summary>
    public override void OnShowMatchMaker(int state)
    {
        if (state == 0)
        {
            confirmButton.text = controller.GetButtonLabel("CREATE MATCH");
            mmCreate.active = true;
            mmBrowse.active = false;
        }
        else if (state == 1)
        {
            confirmButton.text = controller.GetButtonLabel("JOIN MATCH");
            mmCreate.active = false;
            mmBrowse.active = true;
        }
        bottomArea.activeSelf = true;
    }

    /// <summary>
    /// Shows the matchmaker tabs, go-back and confirm, and hides the lobby buttons and play.
    /// </summary>
    public override void OnShowMatchMaker()
    {
        mmParent.activeSelf = true;
        createButton.activeSelf = false;
        browseButton.activeSelf = false;
        qmButton.activeSelf = false;
        campButton.activeSelf = false;
        goBackButton.activeSelf = true;
        playButton.activeSelf = false;
        confirmButton.activeSelf = true;
    }

    /// <summary>
    /// Restores the character bar only in the Character state; create, browse and quickmatch are
    /// hidden only outside a match.
    /// </summary>
    public override void OnHideMatchMaker()
    {
        mmParent.activeSelf = false;
        characterNavBar.activeSelf = (NavMenuViewController.menuState == MenuState.Character);
        goBackButton.activeSelf = false;
        playButton.activeSelf = false;
        confirmButton.activeSelf = false;
        mmCreate.active = false;
        mmBrowse.active = false;
        if (!IsInMatch())
        {
            createButton.activeSelf = false;
            browseButton.activeSelf = false;
            qmButton.activeSelf = false;
        }
    }

    /// <summary>
    /// Starts the loading phase: hides the matchmaker, sets isLoading, zeroes progress, fills
    /// title, message and a first tip, and shows the loading controls and deploy tab.
    /// </summary>
    public override void OnMatchOpened()
    {
        OnHideMatchMaker();
        Debug.Log("<color=green>MATCH OPENED</color>");
        isLoading = true;
        lastProgress = 0f;
        loadingProgress.progress = 0f;
        loadingTitle.text = controller.GetLoadingTitle();
        // Title width here is the plain content width; OnUpdate widens it to 1.2 times on the next
        // frame.
        loadingTitle.position.width = loadingTitle.GetSizeOfContent().x;
        loadingMessage.text = controller.GetLoadingMessage();
        Label label = loadingTitle;
        bool hasLoadingTitle = loadingTitle.text != null;
        if (hasLoadingTitle)
        {
            hasLoadingTitle = loadingTitle.text != emptyString;
        }
        label.activeSelf = hasLoadingTitle;
        tipLabel.text = controller.GetRandomLoadingTip();
        loadingMessage.position.width = loadingMessage.GetSizeOfContent().x * 1.2f;
        nextTipChangeTime = Time.time + tipActiveTime;
        bottomArea.activeSelf = true;
        // The bottom box is hidden while loading and shown again on close or deploy.
        bottomBox.activeSelf = false;
        mmParent.activeSelf = false;
        loadingProgress.activeSelf = true;
        loadingParent.activeSelf = true;
        mnbDeployButton.activeSelf = true;
        loadingMessage.activeSelf = true;
        mnbDeployButton.active = true;
    }

    /// <summary>
    /// Ends the loading phase but keeps the deploy tab shown.
    /// </summary>
    public override void OnMatchBegan()
    {
        Debug.Log("<color=green>MATCH BEGAN</color>");
        isLoading = false;
        loadingParent.activeSelf = false;
        loadingProgress.activeSelf = false;
        mnbDeployButton.activeSelf = true;
        loadingMessage.activeSelf = false;
    }

    /// <summary>
    /// Only records the end; OnUpdate clears it when ClientScript.gameEnded goes false.
    /// </summary>
    public override void OnMatchEnded()
    {
        gameEnded = true;
    }

    /// <summary>
    /// Returns to the lobby layout: hides leave-match and loading controls, shows the bottom bar
    /// and box, resets the background and re-enables the bag button.
    /// </summary>
    public override void OnMatchClosed()
    {
        leaveMatchButton.activeSelf = false;
        bottomArea.activeSelf = true;
        bottomBox.activeSelf = true;
        loadingParent.activeSelf = false;
        loadingProgress.activeSelf = false;
        loadingMessage.activeSelf = false;
        isLoading = false;
        loadingBackground = defaultLoadingBackground;
        bagButton.disabled = false;
    }

    /// <summary>
    /// Hides all navigation and matchmaker controls except the bottom box for gameplay.
    /// </summary>
    public override void OnDeploy()
    {
        matchNavBar.activeSelf = false;
        bottomArea.activeSelf = false;
        bottomBox.activeSelf = true;
        characterNavBar.activeSelf = false;
        goBackButton.activeSelf = false;
        playButton.activeSelf = false;
        confirmButton.activeSelf = false;
    }

    /// <summary>
    /// screen must be a Texture2D or null, since the explicit cast fails otherwise; the image is
    /// used until OnMatchClosed.
    /// </summary>
    public override void OnArenaScreenLoaded(int arenaID, Texture screen)
    {
        loadingBackground = (Texture2D)screen;
    }

    public override void OnBuyCoinsDialog(int provider, int selection)
    {
        controller.BuyCoins(provider, selection);
    }

    /// <summary>
    /// Highlights both inventory tabs and tints the bag icon green (142, 206, 91), or clears both
    /// and restores white.
    /// </summary>
    public override void SetInventoryTabsHighlighted(bool highlight)
    {
        cnbInventoryButton.highlight = highlight;
        mnbInventoryButton.highlight = highlight;
        if (highlight)
            bagButton.contentColor = new Color32(142, 206, 91, 255);
        else
            bagButton.contentColor = Color.white;
    }

    /// <summary>
    /// Chat count is the largest of social, clan and private unread counts; icon and tooltip change
    /// only when a count differs from last time, e.g. 0 to 3 switches to the on icon and yellow
    /// tooltip.
    /// </summary>
    public override void UpdateMailAndChat()
    {
        int newChatCount = Mathf.Max(SocialController.newChatMessages, ClanController.newChatMessages, SocialController.newPrivateMessages);
        int newMailCount = SocialController.newMailCount;
        if (newChatCount != lastChatCount)
        {
            lastChatCount = newChatCount;
            if (lastChatCount > 0)
            {
                chatButton.tooltip = hasChatTooltip;
                chatButton.img = chatOn;
            }
            else
            {
                chatButton.tooltip = noChatTooltip;
                chatButton.img = chatOff;
            }
        }
        if (lastMailCount != newMailCount)
        {
            lastMailCount = newMailCount;
            if (lastMailCount > 0)
            {
                mailButton.tooltip = hasMailTooltip;
                mailButton.img = mailOn;
            }
            else
            {
                mailButton.tooltip = noMailTooltip;
                mailButton.img = mailOff;
            }
        }
    }
}
