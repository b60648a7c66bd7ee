/*
 * Runs the home screen: a login, new-account and password-reset flow before the player is
 * connected, a menu of navigation buttons after, and a five-card daily-reward pick shown right
 * after a login that has one. Init builds the control tree and registers OnReady and OnLogin with
 * the controller; those callbacks, the button handlers and the Return key move connectionStatus
 * between Disconnected, Connecting, Creating, Connected and Error, and OnDraw picks the area to
 * draw from that state. OnDraw only records a Return press in returnDown, and the next OnUpdate
 * consumes it to validate the fields and then log in or open the terms window. For the daily
 * reward, OnLogin starts the roll and the page slide-in, OnBoxInfoLoaded and GetDailyItems request
 * the box contents, OnDailyBoxLoaded fills boxContents, FillWinnings picks the prize and deals the
 * cards, and DrawCards reveals them on a click. OnUpdate also restacks the menu buttons each time
 * ClientScript.xp changes.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class HomePageGUI : INavigable
{
    /// <summary>
    /// Static, so it is shared by every instance; this class only ever resets it to false, in Init,
    /// on a login with no daily reward, and on logout.
    /// </summary>
    [System.NonSerialized]
    public static bool					didLevelUp							= false;
    [System.NonSerialized]
    public static bool					delayRewardWindow					= false;
    
    //non-localized elements
    public HomePageController		controller;
    /// <summary>
    /// Shown again on Show and when the daily window closes, and hidden on Hide and while the daily
    /// window is up.
    /// </summary>
    public INavigable 			news;
    public InventoryViewController	invCtrl;
    
    /// <summary>
    /// Recomputed on every OnUpdate: true only while Connected and not in portal mode.
    /// </summary>
    public bool					showLogout							= false;
    
    //home
    public ControlGroup			homeArea;
    /// <summary>
    /// Only the first eight go into homeArea; logoutButton and exitButton are drawn on their own in
    /// OnDraw, so they can be hidden while the daily window is up. OnUpdate sets the vertical slots
    /// of campButton, missionsButton, achievementsButton, characterButton, socialButton and
    /// settingsButton.
    /// </summary>
    public Button				campButton, playButton, browseButton, achievementsButton, missionsButton, characterButton, socialButton, settingsButton, logoutButton, exitButton;
    
    //login
    public ControlGroup			loginArea;
    public Label				loginTitle, loginBox;
    /// <summary>
    /// idField doubles as the login ID or email on the login form and, when emailAsLogin is off, as
    /// the login ID on the create form; pwField appears on both forms.
    /// </summary>
    public TextField			idField, pwField, loginEmailField, veriCodeField;
    /// <summary>
    /// getCodeButton sends the email verification code and is disabled for ten seconds after each
    /// send.
    /// </summary>
    public Button				getCodeButton, forgot, login, newAccount;
    public Label				platformFrame;
    public Button				fbLogin, guest;
    
    /// <summary>
    /// connecting and creating are children of loginTitle, so the status text shows with the title
    /// while the forms are hidden.
    /// </summary>
    public Label				required, connecting, creating;
    
    //create
    public ControlGroup			createArea;
    public Label				createBox;
    public TextField			dNameField, emailField;
    public Button				cancel, create;
    
    //forgot
    public ControlGroup			forgotArea;
    public Label				forgotBox, forgotTitle, forgotSubtitle;
    public TextField			loginField, gamerIDField;
    public Button				cancelButton, resetButton;
    
    //bottom
    public ControlGroup			bottomArea;
    public Label				bottomBox;
    public Button				helpdeskButton, tosButton, tutorialsButton, controlsButton;
    public Label				version, copyright;

    //Daily reward window
    public ControlGroup			dailyParent;
    public Label				dailyBackground, cardSpace, dailyTitle, dayLabel, dailySubtitle, featuredLabel;
    /// <summary>
    /// Its textures, names, rarities and counts arrays are filled per card slot by FillWinnings and
    /// OnPreviewLoaded, so index i matches card i.
    /// </summary>
    public ItemListing			featuredItems;
    public Button				continueButton;
    /// <summary>
    /// coins, honors and xp are the thumbnails given to currency rewards, which have no item
    /// preview to load.
    /// </summary>
    public Texture2D			cardSelected, cardUnSel, coins, honors, xp;

    //code specific properties
    public bool					useBootCampButton					= false;
    /// <summary>
    /// Set only at the end of Init, after the whole control tree is built, so OnDraw draws nothing
    /// until then.
    /// </summary>
    protected bool				isInit								= false;
    /// <summary>
    /// Set only by a successful OnLogin, and cleared by Awake and OnLogout; OnUpdate polls the
    /// lobby for a login while it is false.
    /// </summary>
    [SerializeField]
    protected bool				isLoggedIn							= false;
    /// <summary>
    /// Selects the create form over the login form; cleared by Show, by the cancel button and by a
    /// successful account creation.
    /// </summary>
    [SerializeField]
    protected bool				isCreating							= false;
    /// <summary>
    /// Selects the password-reset form; it takes precedence over the login form but not over the
    /// create form in OnDraw.
    /// </summary>
    protected bool				isResetting							= false;
    protected int				redirectAction;
    /// <summary>
    /// Taken from controller.IsPortal in OnReady; in portal mode the login forms are never drawn,
    /// only the title with its status text, and the logout button stays hidden.
    /// </summary>
    protected bool				isPortal							= false;
    /// <summary>
    /// One-shot flag: once false, the next draw of a form moves keyboard focus to its first useful
    /// field and sets it true again. Every area switch clears it so the new form gets focus.
    /// </summary>
    protected bool				initialFocus						= false;
    /// <summary>
    /// Hand-off from OnDraw, which sees the key event, to OnUpdate, which acts on it outside the
    /// GUI pass and clears it first.
    /// </summary>
    protected bool				returnDown							= false;
    /// <summary>
    /// Starts as Unknown, the enum's first member, and stays so until OnReady runs; in that state
    /// OnDraw draws neither the forms nor the menu.
    /// </summary>
    protected ConnectionStatus	connectionStatus ;
    protected bool				drawTOS								= false;
    protected bool				drawAccept							= false;
    [System.NonSerialized]
    public static string		tutorialsURL						= "http://community.example/discussion/792/tutorial-series#latest";
    [System.NonSerialized]
    public static string		verificationURL						= "http://api.example/misc/accountops.php";
    /// <summary>
    /// True from a login with a daily reward until HideDaily. While true OnDraw draws the reward
    /// window instead of the menu, hides logout and exit, and Return does not open the browse page.
    /// </summary>
    protected bool				isDailyActive						= false;
    /// <summary>
    /// From controller.GetDailyBoxID at login; GetDailyItems closes the daily window when it is -1.
    /// </summary>
    protected int				boxID;
    /// <summary>
    /// Set by OnBoxInfoLoaded; its itemID is what GetDailyItems asks the inventory to expand into
    /// the box's contents.
    /// </summary>
    protected ItemReference		boxItem;
    /// <summary>
    /// Every reward the box can give, built by OnDailyBoxLoaded; cardContentIDs and
    /// winningContentID are indexes into this array, so its order must not change after cards are
    /// dealt.
    /// </summary>
    protected ItemReference[]	boxContents;
    protected ItemReference		winningItem;
    /// <summary>
    /// Index into boxContents of the prize, or -1 when there is none; on a card click -1 leads to
    /// ShowError instead of the reveal.
    /// </summary>
    protected int				winningContentID					= -1;
    /// <summary>
    /// Five entries, one per card slot from left to right, each an index into boxContents or -1 for
    /// an empty slot.
    /// </summary>
    protected int[]				cardContentIDs;
    /// <summary>
    /// Set once OnDailyBoxLoaded has filled boxContents; DrawCards and both OnPreviewLoaded
    /// overloads do nothing without it.
    /// </summary>
    [SerializeField]
    protected bool				hasItems							= false;
    /// <summary>
    /// Cards are face-down clickable buttons until the first click sets this.
    /// </summary>
    protected bool				revealed							= false;
    /// <summary>
    /// Slot 0 to 4 that was clicked; OnLogin resets it to -1 so no card is highlighted.
    /// </summary>
    protected int				selectedCard;
    
    protected bool				isReturnDown						= false;
    
    protected Rect				settingsRect;
    
    /// <summary>
    /// A Time.time value; OnUpdate re-enables getCodeButton once the clock passes it.
    /// </summary>
    private float				getCodeTimer						= 0;
    
    /// <summary>
    /// Last ClientScript.xp the menu was laid out for; -1 matches no real value, so the next
    /// OnUpdate always redoes the layout.
    /// </summary>
    private int					lastXP;
    
    private string				lastFocusedControl					= null;

    /// <summary>
    /// Unknown until OnReady; Connecting and Creating while a request is out; Error from a failed
    /// login or create until the error window is dismissed.
    /// </summary>
    [System.Serializable]
    public enum ConnectionStatus
    {
        Unknown,
        Disconnected,
        Connecting,
        Connected,
        Creating,
        Error,
    }
    
    /// <summary>
    /// winningContentID starts at -1, meaning no prize is known yet.
    /// </summary>
    public HomePageGUI()
    {
        winningContentID = -1;
        settingsRect = new Rect(0.05F, 0.48F, 0.95F, 0.58F);
    }

    /// <summary>
    /// Forces a hidden, logged-out start; the 15 caps how long a display name can be typed, and
    /// lastXP = -1 makes the first OnUpdate lay out the menu.
    /// </summary>
    public override void Awake()
    {
        showGUI = false;
        isLoggedIn = false;
        returnDown = false;
        dNameField.maxLength = 15;
        lastXP = -1;
    }
    
    /// <summary>
    /// Prefills the login ID from the stored "userName" key, which OnCreate writes after an email
    /// account is made, and clears every other field, so passwords are never restored. It then
    /// hands the inventory view a reference to this page and applies the localized texts.
    /// </summary>
    public override void OnStart()
    {
        idField.text = PlayerPrefs2.GetString("userName", string.Empty);
        pwField.text = string.Empty;
        dNameField.text = string.Empty;
        emailField.text = string.Empty;
        loginEmailField.text = string.Empty;
        invCtrl = InventoryViewController.instance;
        if (invCtrl != null && invCtrl.view != null)
            invCtrl.view.homeGUI = this;
        version.text = controller.GetVersion();
        copyright.text = controller.GetCopyright();
        SetupLocalization();
    }
    
    /// <summary>
    /// Acts on a Return press recorded by OnDraw, updates the logout button, polls for a login made
    /// elsewhere, fades every area, restacks the menu when xp changes, and ends the Get Code
    /// cooldown.
    /// </summary>
    public override void OnUpdate()
    {
        if (returnDown)
        {
            returnDown = false;
            // A key press recorded just before the page closed is dropped here, having been
            // cleared above.
            if (!IsOpen())
                return;
            // Logged in, Return opens the browse page unless the daily window is up.
            if (isLoggedIn)
            {
                if(!isDailyActive)
                NavMenuViewController.OnPlay();
            }
            else
            {
                // Ignores Return while a login or create request is in flight, or while the error
                // window is showing, since Error lasts until OnErrorReturn sets Disconnected.
                if (connectionStatus == ConnectionStatus.Connecting || connectionStatus == ConnectionStatus.Creating || connectionStatus == ConnectionStatus.Error)
                    return;
                // This block repeats the login and create buttons' checks in OnButton, field for
                // field, so both must be kept in step.
                if (FeatureManager.emailAsLogin)
                {
                    if (isCreating)
                    {
                        // In email mode the create form needs the email, password, display name
                        // and verification code; the separate emailField is not used.
                        if (loginEmailField.text != string.Empty && pwField.text != string.Empty && dNameField.text != string.Empty && veriCodeField.text != string.Empty)
                        {
                            // Six characters is the minimum: "abc12" has length 5 and gets the
                            // message, "abc123" passes on to the terms window.
                            if (pwField.text.Length < 6)
                            {
                                WindowManager.OKWindow("New Account", "Password must be 6 characters or more.", null);
                            }
                            else
                            {
                                // Nothing is sent yet; OnTOSButton calls controller.Create only
                                // when the terms are accepted.
                                WindowManager.TosWindow(true, OnTOSButton);
                            }
                        }
                        else
                        {
                            WindowManager.OKWindow("New Account", "Please fill in all the fields and try again.", null);
                        }
                    }
                    else
                    {
                        // Login always reads idField, in email mode too, where its label reads as
                        // an email.
                        if (idField.text != string.Empty && pwField.text != string.Empty)
                        {
                            controller.Login(idField.text, pwField.text);
                            connecting.activeSelf = true;
                            connectionStatus = ConnectionStatus.Connecting;
                        }
                        else
                        {
                            WindowManager.OKWindow("Login", "Please enter your login ID and your password to log in.", null);
                        }
                    }
                }
                else
                {
                    if (isCreating)
                    {
                        // Without email login the create form needs the login ID, password,
                        // display name and contact email.
                        if (idField.text != string.Empty && pwField.text != string.Empty && dNameField.text != string.Empty && emailField.text != string.Empty)
                        {
                            if (pwField.text.Length < 6)
                            {
                                WindowManager.OKWindow("New Account", "Password must be 6 characters or more.", null);
                            }
                            else
                            {
                                WindowManager.TosWindow(true, OnTOSButton);
                            }
                        }
                        else
                        {
                            WindowManager.OKWindow("New Account", "Please fill in all the fields and try again.", null);
                        }
                    }
                    else
                    {
                        if (idField.text != string.Empty && pwField.text != string.Empty)
                        {
                            controller.Login(idField.text, pwField.text);
                            connecting.activeSelf = true;
                            connectionStatus = ConnectionStatus.Connecting;
                        }
                        else
                        {
                            WindowManager.OKWindow("Login", "Please enter your login ID and your password to log in.", null);
                        }
                    }
                }
            }
        }

        // The logout button shows only while Connected and never in portal mode.
        showLogout = (connectionStatus == ConnectionStatus.Connected && !isPortal);

        // While not logged in, a login completed elsewhere, such as a platform or portal login, is
        // picked up here by calling OnLogin with the empty success result. The isPlaying check
        // keeps this out of edit mode.
        if (!isLoggedIn && UnityEngine.Application.isPlaying)
        {
            if (LobbyController.isLoggedIn)
                OnLogin(string.Empty);
            logoutButton.activeSelf = false;
        }
        else
            logoutButton.activeSelf = showLogout;
        
        // Every area gets the page's current alpha so they fade in and out together.
        dailyParent.Alpha(alpha);
        homeArea.Alpha(alpha);
        loginTitle.Alpha(alpha);
        createArea.Alpha(alpha);
        forgotArea.Alpha(alpha);
        loginArea.Alpha(alpha);
        bottomArea.Alpha(alpha);
        
        // The layout is only redone when xp differs from lastXP, so it runs once after start or
        // logout and again after each xp change.
        if(ClientScript.xp != lastXP)
        {
            // Slots are 0.1 tall and stacked downward, and height is always set to y plus 0.1, so
            // it works as the slot's lower edge. For example, with the camp button on and
            // achievements enabled: camp 0.28–0.38, missions 0.38–0.48, achievements 0.48–0.58,
            // then character from 0.68.
            if(useBootCampButton)
            {
                browseButton.activeSelf = true;
                campButton.activeSelf = controller.ShowBootCampButton();
                if(campButton.activeSelf)
                {
                    // With the camp button on, everything below it starts one slot lower than in
                    // the layout without it.
                    campButton.screenAnchor.y = 0.28F;
                    campButton.screenAnchor.height = 0.38F;
                    if(FeatureManager.achievements)
                    {
                        missionsButton.screenAnchor.y = 0.38F;
                        missionsButton.screenAnchor.height = 0.48F;
                        achievementsButton.screenAnchor.y = 0.48F;
                        achievementsButton.screenAnchor.height = 0.58F;
                        characterButton.screenAnchor.y = 0.68F;
                        characterButton.screenAnchor.height = 0.78F;
                        socialButton.screenAnchor.y = 0.78F;
                        socialButton.screenAnchor.height = 0.88F;
                        settingsButton.screenAnchor.y = 0.88F;
                        settingsButton.screenAnchor.height = 0.98F;
                    }
                    else
                    {
                        characterButton.screenAnchor.y = 0.48F;
                        characterButton.screenAnchor.height = 0.58F;
                        socialButton.screenAnchor.y = 0.58F;
                        socialButton.screenAnchor.height = 0.68F;
                        settingsButton.screenAnchor.y = 0.68F;
                        settingsButton.screenAnchor.height = 0.78F;
                    }
                }
                else
                {
                    if(FeatureManager.achievements)
                    {
                        missionsButton.screenAnchor.y = 0.28F;
                        missionsButton.screenAnchor.height = 0.38F;
                        achievementsButton.screenAnchor.y = 0.38F;
                        achievementsButton.screenAnchor.height = 0.48F;
                        characterButton.screenAnchor.y = 0.58F;
                        // The chained assignment gives the character button's lower edge and the
                        // social button's top the same 0.68, so the two slots touch.
                        socialButton.screenAnchor.y = characterButton.screenAnchor.height = 0.68F;
                        settingsButton.screenAnchor.y = socialButton.screenAnchor.height = 0.78F;
                        settingsButton.screenAnchor.height = 0.88F;
                    }
                    else
                    {
                        characterButton.screenAnchor.y = 0.38F;
                        socialButton.screenAnchor.y = characterButton.screenAnchor.height = 0.48F;
                        settingsButton.screenAnchor.y = socialButton.screenAnchor.height = 0.58F;
                        settingsButton.screenAnchor.height = 0.68F;
                    }
                }
            }
            else
            {
                // Without the boot-camp option the camp button is hidden and browseButton's
                // visibility is left as it is.
                campButton.activeSelf = false;
                if(FeatureManager.achievements)
                {
                    missionsButton.screenAnchor.y = 0.28F;
                    missionsButton.screenAnchor.height = 0.38F;
                    achievementsButton.screenAnchor.y = 0.38F;
                    achievementsButton.screenAnchor.height = 0.48F;
                    characterButton.screenAnchor.y = 0.58F;
                    socialButton.screenAnchor.y = characterButton.screenAnchor.height = 0.68F;
                    socialButton.screenAnchor.height = 0.78F;
                    settingsButton.screenAnchor.y = 0.78F;
                    settingsButton.screenAnchor.height = 0.88F;
                }
                else
                {
                    characterButton.screenAnchor.y = 0.38F;
                    socialButton.screenAnchor.y = characterButton.screenAnchor.height = 0.48F;
                    socialButton.screenAnchor.height = 0.58F;
                    settingsButton.screenAnchor.y = 0.58F;
                    settingsButton.screenAnchor.height = 0.68F;
                }
            }
            lastXP = ClientScript.xp;
        }
        
        // Ends the ten-second Get Code cooldown started in OnButton.
        if(getCodeButton.disabled && Time.time > getCodeTimer)
            getCodeButton.disabled = false;
    }
    
    /// <summary>
    /// Draws the page in the immediate-mode GUI pass; what appears is chosen from connectionStatus,
    /// isPortal, isDailyActive, isResetting and isCreating.
    /// </summary>
    public override void OnDraw()
    {
        // Draws nothing until the GUI skin is available, since the background and the card styles
        // come from it.
        if(GUIControl.TheSkin == false)
            return;
        
        // showGUI and isInit must both be set: hidden pages and a half-built control tree are
        // skipped.
        if(showGUI && isInit)
        {
            // Return or keypad Enter clears keyboard focus, so a focused text field lets go of the
            // key.
            isReturnDown = (UnityEngine.Event.current.type == EventType.KeyDown) && (UnityEngine.Event.current.keyCode == KeyCode.Return || UnityEngine.Event.current.keyCode == KeyCode.KeypadEnter);
            if(isReturnDown)
                GUIControl.FocusControl(string.Empty);
            
            Rect area = new Rect(0, 0, Screen.width, Screen.height);
            // The backdrop is drawn only on Repaint. Its alpha is the menu tint's alpha times the
            // page alpha, so a tint of 0.8 at page alpha 0.5 draws at 0.4.
            if(Event.current.type == EventType.Repaint)
            {
                GUI.color = GUIControl.MenuTint;
                float a = GUI.color.a * alpha;
                var c = GUI.color;
                c.a = a;
                GUI.color = c;
                GUI.DrawTexture(area, GUIControl.TheSkin.box.normal.background);
                GUI.color = Color.white;
            }
            
            // Before OnReady there is nothing to show but the bottom bar and the logout and exit
            // buttons.
            if (connectionStatus == ConnectionStatus.Unknown)
            {
                
            }
            else if (connectionStatus == ConnectionStatus.Connected)
            {
                // Connected: the daily window, with cards once the box contents are in, or the
                // main menu.
                if(isDailyActive)
                {
                    dailyParent.Draw();
                    if(hasItems)
                        DrawCards();
                }
                else
                {
                    homeArea.Draw();
                }
            }
            else
            {
                // Portal mode shows only the title and its connecting text while the login
                // completes elsewhere.
                if(isPortal)
                {
                    loginTitle.Draw();
                }
                else
                {
                    // Return on the forms is consumed here and left for OnUpdate, so the text
                    // field does not also receive it.
                    if(Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter))
                    {
                        isReturnDown = false;
                        returnDown = true;
                        GUIControl.UseCurrentEvent();
                    }
                    if(isResetting)
                    {
                        forgotTitle.Draw();
                    }
                    else
                    {
                        loginTitle.Draw();
                    }
                    
                    
                    // The forms are drawn only when Disconnected or Error; while Connecting or
                    // Creating only the title and its status text show.
                    if (connectionStatus == ConnectionStatus.Disconnected || connectionStatus == ConnectionStatus.Error)
                    {
                        if(isCreating)
                        {
                            // loginArea's positions are updated though it is not drawn here;
                            // pwField, and idField when email login is off, sit in both loginArea
                            // and createArea.
                            loginArea.UpdateAlignedPos();
                            createArea.Draw();
                        }
                        else if(isResetting)
                        {
                            forgotArea.Draw();
                        }
                        else
                        {
                            loginArea.Draw();
                        }

                        // Runs once per form switch: the reset form focuses the login field, the
                        // other forms focus the first name field while it is empty, otherwise the
                        // password.
                        if(!initialFocus)
                        {
                            if(isResetting)
                            {
                                GUIControl.FocusControl(loginField.controlName);
                            }
                            else if(isCreating)
                            {
                                if (FeatureManager.emailAsLogin)
                                {
                                    if(loginEmailField.text == string.Empty)
                                        GUIControl.FocusControl(loginEmailField.controlName);
                                    else
                                        GUIControl.FocusControl(pwField.controlName);
                                }
                                else
                                {
                                    if(idField.text == string.Empty)
                                        GUIControl.FocusControl(idField.controlName);
                                    else
                                        GUIControl.FocusControl(pwField.controlName);
                                }
                            }
                            else
                            {
                                if(idField.text == string.Empty)
                                    GUIControl.FocusControl(idField.controlName);
                                else
                                    GUIControl.FocusControl(pwField.controlName);
                            }
                            initialFocus = true;
                        }
                    }
                    
                }
            }

            // The bottom bar shows in every state, while logout and exit are hidden during the
            // daily window.
            bottomArea.Draw();
            if(!isDailyActive)
            {
                logoutButton.Draw();
                exitButton.Draw();
            }
        }
    }
    
    /// <summary>
    /// Fills every caption, label and tooltip from the language tables under their sections and
    /// keys, each upper-cased; call again after the language changes.
    /// </summary>
    public override void SetupLocalization()
    {
        forgotTitle.text = Language.getText("Login", "Reset password").ToUpper();
        forgotSubtitle.text = Language.getText("Login", "Please enter your Login ID or Gamer ID").ToUpper();
        
        campButton.text = Language.getText("Friends", "Basic Training").ToUpper();
        campButton.tooltip = Language.getText("Tooltips", "Basic training").ToUpper();
        playButton.text = Language.getText("Menu", "Play").ToUpper();
        playButton.tooltip = Language.getText("Tooltips", "Join a quick match").ToUpper();
        browseButton.text = Language.getText("Menu", "Browse").ToUpper();
        browseButton.tooltip = Language.getText("Tooltips", "Join or create a match").ToUpper();
        characterButton.text = Language.getText("Menu", "Character").ToUpper();
        characterButton.tooltip = Language.getText("Tooltips", "Customize your character").ToUpper();
        socialButton.text = Language.getText("Menu", "Social").ToUpper();
        socialButton.tooltip = Language.getText("Tooltips", "Find and connect with other players").ToUpper();
        settingsButton.text = Language.getText("Menu", "Settings").ToUpper();
        settingsButton.tooltip = Language.getText("Tooltips", "Change game settings").ToUpper();
        
        login.text = Language.getText("Login", "Login").ToUpper();
        newAccount.text = Language.getText("Login", "New Account").ToUpper();
        forgot.text = Language.getText("Login", "Forgot Password?").ToUpper();
        // The login field's label follows the feature flags: "Login/Email" when both are allowed,
        // "Email" for email only, otherwise "Login ID".
        if (FeatureManager.emailAsLogin)
        {
            if (FeatureManager.loginAndEmail)
            {
                idField.desc = Language.getText("New Account", "Login/Email").ToUpper();
            }
            else
            {
                idField.desc = Language.getText("New Account", "Email").ToUpper();
            }
        }
        else
        {
            idField.desc = Language.getText("Login", "Login ID").ToUpper();
        }
        pwField.desc = Language.getText("Login", "Password").ToUpper();
        loginEmailField.desc = Language.getText("New Account", "Email").ToUpper();
        veriCodeField.desc = Language.getText("New Account", "Verification").ToUpper();
        getCodeButton.text = Language.getText("New Account", "Get Code").ToUpper();
        
        dNameField.desc = Language.getText("New Account", "Display Name").ToUpper();
        emailField.desc = Language.getText("New Account", "Email").ToUpper();
        cancel.text = Language.getText("General", "Cancel").ToUpper();
        create.text = Language.getText("New Account", "Create Account").ToUpper();
        
        // The leading newline starts these captions on a second line.
        helpdeskButton.text = "\n" + Language.getText("Login", "Help Desk").ToUpper();
        tosButton.text = "\n" + Language.getText("Login", "Terms of Service").ToUpper();
        tutorialsButton.text = "\n" + Language.getText("Login", "Tutorials").ToUpper();
        controlsButton.tooltip = Language.getText("Tooltips", "Keyboard controls").ToUpper();
        logoutButton.text = Language.getText("Login", "Logout").ToUpper();
        exitButton.text = Language.getText("General", "Exit").ToUpper();
        
        resetButton.text = Language.getText("Login", "Reset").ToUpper();
        cancelButton.text = Language.getText("General", "Cancel").ToUpper();
        loginField.desc = Language.getText("Login", "Login").ToUpper();
        gamerIDField.desc = Language.getText("Profile", "Gamer ID").ToUpper();
        
        loginTitle.text = Language.getText("Login", "Login").ToUpper();
        connecting.text = Language.getText("Login", "Connecting...").ToUpper();
        
        featuredLabel.text = Language.getText("Menu", "Featured items").ToUpper();
        continueButton.text = Language.getText("General", "Continue").ToUpper();
        dailyTitle.text = Language.getText("Login", "Daily reward").ToUpper();
        dailySubtitle.text = Language.getText("Login", "Choose wisely").ToUpper();
    }
    
    /// <summary>
    /// Draws the five daily cards side by side, each a fifth of the screen wide and 1.5 times as
    /// tall, centred vertically on cardSpace. For a 1280-pixel screen: cards are 256 by 384 at x =
    /// 0, 256, 512, 768 and 1024.
    /// </summary>
    public override void DrawCards()
    {
        GUI.color = GUI.backgroundColor = Color.white;
        // Screen.width/5 is integer division, so a 1283-wide screen still gives 256.
        float x = Screen.width/5;
        float y = x * 1.5F;
        int top = (int)(cardSpace.GetAlignedPos().center.y - y/2);

        Rect r = new Rect(0, top, x, y);
        GUIStyle style = new GUIStyle(GUIControl.TheSkin.label);
        style.alignment = TextAnchor.UpperCenter;
        // The picture takes the middle 70% of the card's width, from 20% to 60% of its height, and
        // the name starts at 70% of the height; both move one card width to the right for each
        // card.
        Rect img = new Rect(r.x+(r.width*0.15F), r.y+(r.height*0.2F), r.width*0.7F, r.height*0.4F);
        Rect txt = img;
        txt.y = r.y+(r.height*0.7F);
        style.fontSize = (int)(12*HUDController.GetActualScale());
        
        
        int i;
        // Face-up: every card shows its reward, with the clicked card on its own background and
        // its name drawn 10 scaled pixels lower, then moved back for the next card.
        if(revealed)
        {
            i = 0;
            for( ; i < 5; i++)
            {
                r.x = i * x;
                if(selectedCard == i)
                {
                    GUI.Label(r, cardSelected);
                    if(cardContentIDs != null && cardContentIDs.Length >= i && cardContentIDs[i] != -1)
                    {
                        GUI.DrawTexture(img, boxContents[cardContentIDs[i]].thumbnail, ScaleMode.ScaleToFit);
                        txt.y = txt.y + 10 * HUDController.GetActualScale();
                        GUI.Label(txt, boxContents[cardContentIDs[i]].itemName, style);
                        txt.y = txt.y - 10 * HUDController.GetActualScale();
                    }
                }
                else
                {
                    GUI.Label(r, cardUnSel);
                    if(cardContentIDs != null && cardContentIDs.Length >= i && cardContentIDs[i] != -1)
                    {
                        GUI.DrawTexture(img, boxContents[cardContentIDs[i]].thumbnail, ScaleMode.ScaleToFit);
                        GUI.Label(txt, boxContents[cardContentIDs[i]].itemName, style);
                    }
                }
                img.x = img.x + x;
                txt.x = txt.x + x;
            }
        }
        else
        {
            // Face-down: each card is a button, and a small "CLICK TO SELECT" caption appears near
            // the top of the card under the mouse.
            Rect r2 = new Rect(0, top + y * 0.05F, x,  y* 0.1F);
            int size = (int)(10 * GUIControl.screenRatio.y);
            GUIStyle style2 = new GUIStyle(GUIControl.TheSkin.label);
            style2.fontSize = size;
            style2.alignment = TextAnchor.MiddleCenter;
            
            i = 0;
            for( ; i < 5; i++)
            {
                r.x = i * x;
                r2.x = r.x;
                // The first click reveals all cards and swaps the face-down list for the Continue
                // button. With no known prize the error window opens after 0.6 seconds; otherwise
                // RandomizeRewards moves the prize under the clicked card.
                if(GUI.Button(r, string.Empty, GUIControl.TheSkin.customStyles[22]))
                {
                    revealed = true;
                    selectedCard = i;
                    continueButton.activeSelf = true;
                    featuredLabel.activeSelf = false;
                    featuredItems.activeSelf = false;
                    if(winningContentID == -1)
                        Invoke("ShowError", 0.6F);
                    else
                        RandomizeRewards();
                }
                
                if(r.Contains(Event.current.mousePosition))
                {
                    GUI.contentColor = new Color(.8F, .8F, .8F, 1);
                    GUI.Label(r2, "CLICK TO SELECT", style2);
                    GUI.contentColor = Color.white;
                }
            }
        }
    }
    
    public override bool IsOpen() { return showGUI; }
    
    /// <summary>
    /// Starts the fade-in, shows the news panel, drops back to the login form, clears the featured
    /// selection, and shows missions and achievements only when the achievements feature is on.
    /// </summary>
    public override void Show()
    {
        StartCoroutine(Fade(true));
        news.Show();
        isCreating = false;
        required.activeSelf = false;
        featuredItems.selected = -1;
        achievementsButton.activeSelf = missionsButton.activeSelf = FeatureManager.achievements;
    }

    public override void Hide()
    {
        StartCoroutine(Fade(false));
        if(news)
            news.Hide();
    }

    /// <summary>
    /// Builds the whole control tree: each control is initialized, given its click handler and
    /// attached to its area, then the controller is started with OnReady and OnLogin as callbacks.
    /// isInit is set only after this, and the feature flags then pick which fields and buttons are
    /// active.
    /// </summary>
    public override void Init()
    {
        homeArea.Init();
        campButton.Init();
        playButton.Init();
        browseButton.Init();
        achievementsButton.Init();
        missionsButton.Init();
        characterButton.Init();
        socialButton.Init();
        settingsButton.Init();
        logoutButton.Init();
        exitButton.Init();
        campButton.SetAction(OnButton);
        playButton.SetAction(OnButton);
        browseButton.SetAction(OnButton);
        achievementsButton.SetAction(OnButton);
        missionsButton.SetAction(OnButton);
        characterButton.SetAction(OnButton);
        socialButton.SetAction(OnButton);
        settingsButton.SetAction(OnButton);
        logoutButton.SetAction(OnButton);
        exitButton.SetAction(OnButton);
        homeArea.AddChild(campButton);
        homeArea.AddChild(playButton);
        homeArea.AddChild(browseButton);
        homeArea.AddChild(achievementsButton);
        homeArea.AddChild(missionsButton);
        homeArea.AddChild(characterButton);
        homeArea.AddChild(socialButton);
        homeArea.AddChild(settingsButton);
        
        loginArea.Init();
        loginTitle.Init();
        loginBox.Init();
        idField.Init();
        pwField.Init();
        loginEmailField.Init();
        veriCodeField.Init();
        getCodeButton.Init();
        forgot.Init();
        login.Init();
        newAccount.Init();
        platformFrame.Init();
        fbLogin.Init();
        guest.Init();
        connecting.Init();
        creating.Init();
        loginArea.AddChild(loginBox);
        loginArea.AddChild(idField);
        loginArea.AddChild(pwField);
        // The login, new-account and forgot buttons hang under loginBox, and the platform login
        // button under platformFrame, so hiding a parent hides them with it.
        loginBox.AddChild(login);
        loginBox.AddChild(newAccount);
        loginArea.AddChild(platformFrame);
        platformFrame.AddChild(fbLogin);
        loginBox.AddChild(forgot);
        loginArea.AddChild(guest);
        loginTitle.AddChild(connecting);
        loginTitle.AddChild(creating);
        loginArea.activeSelf = true;
        connecting.activeSelf = false;
        creating.activeSelf = false;
        
        createArea.Init();
        createBox.Init();
        dNameField.Init();
        emailField.Init();
        cancel.Init();
        create.Init();
        
        forgotArea.Init();
        forgotBox.Init();
        forgotTitle.Init();
        forgotSubtitle.Init();
        loginField.Init();
        gamerIDField.Init();
        cancelButton.Init();
        resetButton.Init();
        forgotArea.AddChild(forgotBox);
        forgotArea.AddChild(forgotSubtitle);
        forgotArea.AddChild(loginField);
        forgotArea.AddChild(gamerIDField);
        forgotBox.AddChild(cancelButton);
        forgotBox.AddChild(resetButton);
        cancelButton.SetAction(OnButton);
        resetButton.SetAction(OnButton);
        
        createArea.AddChild(createBox);
        // The create form's first field is the email field in email mode and the shared idField
        // otherwise.
        if (FeatureManager.emailAsLogin)
        {
            createArea.AddChild(loginEmailField);
        }
        else
        {
            // idField and pwField go in through children.Add rather than AddChild; both were
            // already added to loginArea with AddChild, so they appear in both areas' child lists.
            createArea.children.Add(idField);
        }
        createArea.children.Add(pwField);
        createArea.AddChild(dNameField);
        createArea.AddChild(emailField);
        createArea.AddChild(veriCodeField);
        createBox.AddChild(cancel);
        createBox.AddChild(create);
        createArea.AddChild(getCodeButton);
        getCodeButton.SetAction(OnButton);
        
        bottomArea.Init();
        bottomBox.Init();
        helpdeskButton.Init();
        tosButton.Init();
        tutorialsButton.Init();
        controlsButton.Init();
        version.Init();
        copyright.Init();
        bottomArea.AddChild(bottomBox);
        bottomArea.AddChild(helpdeskButton);
        bottomArea.AddChild(tosButton);
        bottomArea.AddChild(tutorialsButton);
        bottomArea.AddChild(controlsButton);
        bottomArea.AddChild(version);
        bottomArea.AddChild(copyright);
        forgot.SetAction(OnButton);
        login.SetAction(OnButton);
        newAccount.SetAction(OnButton);
        fbLogin.SetAction(OnButton);
        guest.SetAction(OnButton);
        cancel.SetAction(OnButton);
        create.SetAction(OnButton);
        helpdeskButton.SetAction(OnButton);
        tosButton.SetAction(OnButton);
        tutorialsButton.SetAction(OnButton);
        controlsButton.SetAction(OnButton);
        
        dailyParent.Init();
        dailyBackground.Init();
        cardSpace.Init();
        dayLabel.Init();
        dailyTitle.Init();
        dailySubtitle.Init();
        featuredLabel.Init();
        featuredItems.Init();
        continueButton.Init();
        dailyParent.AddChild(dailyBackground);
        dailyParent.AddChild(dailyTitle);
        dailyParent.AddChild(dayLabel);
        dailyParent.AddChild(dailySubtitle);
        dailyParent.AddChild(featuredLabel);
        dailyParent.AddChild(featuredItems);
        dailyParent.AddChild(continueButton);
        dailyParent.AddChild(cardSpace);
        continueButton.SetAction(OnCloseDaily);
        featuredItems.SetAction(OnFeaturedItems);
        
        // Five empty names, one per card slot, which FillWinnings overwrites by slot index.
        featuredItems.names = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        
        if(news)
            news.Init();
        
        // The controller calls OnReady when it can accept a login and OnLogin with the result of a
        // login attempt.
        controller.init(new WindowManager.Callable(OnReady), new WindowManager.Callable(OnLogin));
        isInit = true;
        showGUI = false;
        didLevelUp = false;
        RewardGUI.showRewards = false;
        
        // In email mode the separate contact email field is hidden and the login email,
        // verification code and Get Code controls are shown; otherwise the reverse.
        platformFrame.activeSelf = controller.ShowPlatformLoginButtons();
        if (FeatureManager.emailAsLogin)
        {
            emailField.activeSelf = false;
            loginEmailField.activeSelf = true;
            veriCodeField.activeSelf = true;
            getCodeButton.activeSelf = true;
        }
        else
        {
            loginEmailField.activeSelf = false;
            veriCodeField.activeSelf = false;
            getCodeButton.activeSelf = false;
        }
        // The exit button shows only on the desktop and Windows Store player platforms, and never
        // in the FB_Gameroom login mode.
        if(LobbyController.loginMode == LoginMode.FB_Gameroom)
            exitButton.activeSelf = false;
        else
            exitButton.activeSelf = (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer
                                        || UnityEngine.Application.platform == RuntimePlatform.OSXPlayer
                                        || UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer
                                        || UnityEngine.Application.platform == RuntimePlatform.WSAPlayerX86
                                        || UnityEngine.Application.platform == RuntimePlatform.WSAPlayerX64
                                        || UnityEngine.Application.platform == RuntimePlatform.WSAPlayerARM);
    }
    
    /// <summary>
    /// Every button in Init routes here and is told apart by comparing its id; an unknown id is
    /// only logged.
    /// </summary>
    public override void OnButton(GUIControl button)
    {
        if (button.id == campButton.id)
        {
            NavMenuViewController.JoinBootCamp();
        }
        else if (button.id == playButton.id)
        {
            NavMenuViewController.OnQuickmatchButton();
        }
        else if (button.id == browseButton.id)
        {
            NavMenuViewController.OnPlay();
        }
        else if (button.id == achievementsButton.id)
        {
            NavMenuViewController.setMenuState(MenuState.Achievements);
            // The achievements view gets its own copy of the player's achievement list, under the
            // "achievements" or "missions" tab name.
            AchievementViewController.instance.Show("achievements", new System.Collections.Generic.List<PlayerAchievement>(AchievementController.playerAchievements));
        }
        else if (button.id == missionsButton.id)
        {
            NavMenuViewController.setMenuState(MenuState.Achievements);
            AchievementViewController.instance.Show("missions", new System.Collections.Generic.List<PlayerAchievement>(AchievementController.playerAchievements));
        }
        else if (button.id == characterButton.id)
        {
            NavMenuViewController.OnCharacter();
        }
        else if (button.id == socialButton.id)
        {
            NavMenuViewController.OnSocialPage(string.Empty);
        }
        else if (button.id == settingsButton.id)
        {
            NavMenuViewController.OnSettingsPage();
        }
        else if (button.id == logoutButton.id)
        {
            // The controller logs out first, then OnLogout resets this page to the login form.
            controller.OnLogoutButton();
            OnLogout();
        }
        else if (button.id == exitButton.id)
        {
            // Ends the process at once, without a normal application quit.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        else if (button.id == forgot.id)
        {
            // The forgot and cancel buttons only switch forms; clearing initialFocus lets the new
            // form take keyboard focus.
            isResetting = true;
            initialFocus = false;
        }
        else if (button.id == cancelButton.id)
        {
            isResetting = false;
            initialFocus = false;
        }
        else if (button.id == resetButton.id)
        {
            // Either the login ID or the gamer ID is enough; null and empty both count as missing.
            // The confirmation is shown right after the request is sent and the form closes
            // without waiting for a reply.
            if((loginField.text != null && loginField.text != string.Empty) || (gamerIDField.text != null && gamerIDField.text != string.Empty))
            {
                controller.OnForgotButton(loginField.text, gamerIDField.text);
                WindowManager.OKWindow(Language.getText("Login", "Reset Password"), "An email has been sent to the address listed on your account with a link to reset your password.\n\nIf you have changed your email, please contact Help Desk to update your information.", null);
                isResetting = false;
            }
            else
            {
                WindowManager.OKWindow("Reset Password", "Please enter either your Login ID, or your Gamer ID, to reset your password.", null);
            }
        }
        else if (button.id == login.id)
        {
            // Same checks and state change as the Return key on the login form.
            if (idField.text != string.Empty && pwField.text != string.Empty)
            {
                controller.Login(idField.text, pwField.text);
                connectionStatus = ConnectionStatus.Connecting;
                connecting.activeSelf = true;
            }
            else
            {
                WindowManager.OKWindow("Login", "Please enter your login ID and your password to log in.", null);
            }
        }
        else if (button.id == newAccount.id)
        {
            isCreating = true;
            initialFocus = false;
        }
        else if (button.id == fbLogin.id)
        {
            StartPlatformLogin(LoginMode.FaceBook);
        }
        else if (button.id == guest.id)
        {
            // Guest play marks the page Connected at once but leaves isLoggedIn false, so OnUpdate
            // keeps polling the lobby and runs OnLogin once the lobby reports a login.
            controller.OnGuestButton();
            connectionStatus = ConnectionStatus.Connected;
        }
        else if (button.id == cancel.id)
        {
            isCreating = false;
            initialFocus = false;
        }
        else if (button.id == create.id)
        {
            // Same validation as the Return key on the create form; account creation itself waits
            // for the terms window.
            if (FeatureManager.emailAsLogin)
            {
                if (loginEmailField.text != string.Empty && pwField.text != string.Empty && dNameField.text != string.Empty && veriCodeField.text != string.Empty)
                {
                    if (pwField.text.Length < 6)
                    {
                        WindowManager.OKWindow("New Account", "Password must be 6 characters or more.", null);
                    }
                    else
                    {
                        WindowManager.TosWindow(true, OnTOSButton);
                    }
                }
                else
                {
                    WindowManager.OKWindow("New Account", "Please fill in all the fields and try again.", null);
                }
            }
            else
            {
                if (idField.text != string.Empty && pwField.text != string.Empty && dNameField.text != string.Empty && emailField.text != string.Empty)
                {
                    if (pwField.text.Length < 6)
                    {
                        WindowManager.OKWindow("New Account", "Password must be 6 characters or more.", null);
                    }
                    else
                    {
                        WindowManager.TosWindow(true, OnTOSButton);
                    }
                }
                else
                {
                    WindowManager.OKWindow("New Account", "Please fill in all the fields and try again.", null);
                }
            }
        }
        else if (button.id == helpdeskButton.id)
        {
            controller.OnHelpdesk();
        }
        else if (button.id == tosButton.id)
        {
            WindowManager.TosWindow(false, OnTOSButton);
        }
        else if(button.id == tutorialsButton.id)
        {
            WindowManager.OKCancelWindow(Language.getText("Menu", "Open external link"), Language.getText("Messages", "Click OK to visit our YouTube tutorials."), OnTutorialsButton);
        }
        else if(button.id == controlsButton.id)
        {
            WindowManager.ShowControls();
        }
        else if(button.id == getCodeButton.id)
        {
            // Sends a code only for a non-empty email whose domain the controller accepts, then
            // disables the button for ten seconds.
            if(loginEmailField.text != string.Empty)
            {
                if(controller.CheckEmailDomain(loginEmailField.text))
                {
                    StartCoroutine(SendVerificationCode());
                    getCodeTimer = Time.time + 10;
                    getCodeButton.disabled = true;
                }
                else
                {
                    WindowManager.OKWindow("Email Verification", "Temporary email addresses are not allowed by the game.\nPlease use a permanent email account.", null);
                }
            }
            else
            {
                    WindowManager.OKWindow("Email Verification", "Please enter a valid email address to obtain a verification code.", null);
            }
        }
        else
        {
            Debug.Log("in home and button not defined");
        }
    }
    
    /// <summary>
    /// Called by the controller when it is ready: shows the login form, or in portal mode goes
    /// straight to Connecting with the status text showing.
    /// </summary>
    private void OnReady()
    {
        connectionStatus = ConnectionStatus.Disconnected;
        isPortal = controller.IsPortal();
        if(isPortal)
        {
            connectionStatus = ConnectionStatus.Connecting;
            connecting.activeSelf = true;
            Debug.Log("portal");
        }
    }
    
    /// <summary>
    /// An empty result means success, any other string is the error text shown to the player. On
    /// success the page goes Connected and then either starts the daily reward or lets the reward
    /// window appear.
    /// </summary>
    private void OnLogin(string result)
    {
        if (result == string.Empty)
        {
            UnityEngine.Debug.Log("logged in!");
            this.isLoggedIn = true;
            this.connectionStatus = HomePageGUI.ConnectionStatus.Connected;
            this.connecting.activeSelf = false;
            this.creating.activeSelf = false;
            NavMenuViewController.OnLogin();
            // With a daily reward the cards start face down with none selected, the featured list
            // shows, and the window slides in while the roll is requested.
            if (this.controller.HasDailyReward())
            {
                this.isDailyActive = true;
                this.news.Hide();
                this.dayLabel.text = this.controller.GetDayString();
                this.revealed = false;
                this.selectedCard = -1;
                this.featuredLabel.activeSelf = true;
                this.featuredItems.activeSelf = true;
                this.StartCoroutine(this.ShowDaily());
                this.boxID = this.controller.GetDailyBoxID();
                // The server rolls the box now; its winnings (FillWinnings) decide the card revealed.
                this.controller.PerformDailyRoll(this.boxID);
            }
            else
            {
                this.isDailyActive = false;
                didLevelUp = false;
                RewardGUI.showRewards = true;
            }
            InventoryGUI.setPlayerClass = true;
        }
        else
        {
            // Error blocks Return until the player closes this window, whose OnErrorReturn goes
            // back to Disconnected.
            WindowManager.OKWindow("Login Error", "Login failed: " + result, OnErrorReturn);
            connectionStatus = ConnectionStatus.Error;
        }
        connecting.activeSelf = false;
    }
    
    /// <summary>
    /// Returns the page to the login form; the password is cleared but the login ID is kept, and
    /// lastXP = -1 makes the menu be laid out again at the next login.
    /// </summary>
    private void OnLogout()
    {
        isLoggedIn = false;
        connectionStatus = ConnectionStatus.Disconnected;
        connecting.activeSelf = false;
        creating.activeSelf = false;
        pwField.text = string.Empty;
        isDailyActive = false;
        HomePageController.dailyBoxID = -1;
        lastXP = -1;
        didLevelUp = false;
        RewardGUI.showRewards = false;
    }
    
    /// <summary>
    /// Called with the result of controller.Create: on success the create form closes and OnReady
    /// shows the login form, so the player still has to log in.
    /// </summary>
    private void OnCreate(string result)
    {
        if (result == string.Empty)
        {
            isCreating = false;
            OnReady();
            // In email mode the new email is saved as the stored user name and put into the login
            // field, ready for the password.
            if (FeatureManager.emailAsLogin)
            {
                PlayerPrefs2.SetString("userName", loginEmailField.text);
                idField.text = loginEmailField.text;
                pwField.text = string.Empty;
            }
        }
        else
        {
            WindowManager.OKWindow("Account Create Error", "Failed to create acount: " + result, OnErrorReturn);
            connectionStatus = ConnectionStatus.Error;
        }
        connecting.activeSelf = false;
        creating.activeSelf = false;
    }
    
    /// <summary>
    /// Handler for the login and create error windows; the button value is not used.
    /// </summary>
    private void OnErrorReturn(int button)
    {
        connectionStatus = ConnectionStatus.Disconnected;
        connecting.activeSelf = false;
        creating.activeSelf = false;
        initialFocus = false;
    }
    
    /// <summary>
    /// -1 closes without doing anything and 1 means the terms were accepted; any other value leaves
    /// the form as it is. Acceptance sends the create request with the mode's fields and shows the
    /// creating text.
    /// </summary>
    private void OnTOSButton(int button)
    {
        if (button == -1)
            return;
        if (button == 1)
        {
            if (FeatureManager.emailAsLogin)
            {
                controller.Create(loginEmailField.text, pwField.text, dNameField.text, veriCodeField.text, new WindowManager.Callable(OnCreate));
            }
            else
            {
                controller.Create(idField.text, pwField.text, dNameField.text, emailField.text, new WindowManager.Callable(OnCreate));
            }
            connectionStatus = ConnectionStatus.Creating;
            creating.activeSelf = true;
        }
    }
    
    /// <summary>
    /// 1 is OK; the web player asks the hosting page to open the link, other platforms use
    /// Application.OpenURL.
    /// </summary>
    private void OnTutorialsButton(int button)
    {
        if(button == 1)
            if(UnityEngine.Application.isWebPlayer)
                UnityEngine.Application.ExternalCall("openURL", tutorialsURL);
            else
                UnityEngine.Application.OpenURL(tutorialsURL);
    }
    
    /// <summary>
    /// Continue is hidden first so it can't be pressed again during the slide-out.
    /// </summary>
    private void OnCloseDaily()
    {
        continueButton.activeSelf = false;
        StartCoroutine(HideDaily());
    }
    
    /// <summary>
    /// The window starts one screen below (y 1, lower edge 2), waits half a second, then rises two
    /// screen heights per second until y is 0, about half a second. At 60 frames per second y drops
    /// by about 0.033 a frame, so roughly 30 frames.
    /// </summary>
    private IEnumerator ShowDaily()
    {
        dailyParent.activeSelf = true;
        dailyParent.screenAnchor.y = 1;
        dailyParent.screenAnchor.height = 2;
        yield return new WaitForSeconds(0.5F);
        // Continue stays hidden until a card is clicked.
        continueButton.activeSelf = false;
        while(dailyParent.screenAnchor.y > 0)
        {
            yield return null;
            dailyParent.screenAnchor.y -= Time.deltaTime * 2;
            // The clamp keeps the last step from overshooting above the screen; height is kept one
            // screen below y.
            if(dailyParent.screenAnchor.y <= 0)
                dailyParent.screenAnchor.y = 0;
            dailyParent.screenAnchor.height = dailyParent.screenAnchor.y + 1;
        }
    }
    
    /// <summary>
    /// The daily state is cleared before the slide, so OnDraw goes back to the menu at once and the
    /// news panel and reward window return. The loop moves the window down until y reaches 1.
    /// </summary>
    private IEnumerator HideDaily()
    {
        isDailyActive = false;
        HomePageController.dailyBoxID = -1;
        news.Show();
        RewardGUI.showRewards = true;
        while(dailyParent.screenAnchor.y < 1)
        {
            yield return null;
            dailyParent.screenAnchor.y += Time.deltaTime * 2;
            if(dailyParent.screenAnchor.y >= 1)
                dailyParent.screenAnchor.y = 1;
            dailyParent.screenAnchor.height = dailyParent.screenAnchor.y + 1;
        }
    }
    
    /// <summary>
    /// Polls every 0.25 seconds for the box manager to be ready, for up to 30 seconds in all, then
    /// asks the inventory for the box's contents, which come back through OnDailyBoxLoaded. A
    /// missing box closes the window; a timeout shows a message whose OK also closes it.
    /// </summary>
    private IEnumerator GetDailyItems()
    {
        float startTime = Time.time;
        for( ; ; )
        {
            if(!(Time.time - startTime <= 30))
            {
                WindowManager.OKWindow("Uh oh!", "Timed out getting daily reward items. Please refresh and try again.", OnDailyTimeout);
                yield break;
            }
            if (!MysteryBoxManager.IsInit())
            {
                yield return new WaitForSeconds(0.25F);
                continue;
            }
            if(boxID != -1)
            {
                Debug.Log("LMBI");
                invCtrl.LoadMysteryBoxItems(boxItem.itemID);
            }
            else
            {
                OnCloseDaily();
                Debug.Log("?");
                yield break;
            }
            break;
        }
    }
    
    private void OnDailyTimeout(int result)
    {
        OnCloseDaily();
    }
    
    /// <summary>
    /// Moves the prize under the clicked card and shuffles the other card values, keeping five
    /// entries. Example: cards [3,0,5,1,2], prize 5, clicked card 0: remove 5 to get [3,0,1,2],
    /// shuffle to e.g. [1,3,2,0], insert 5 at 0 giving [5,1,3,2,0].
    /// </summary>
    private void RandomizeRewards()
    {
        System.Collections.Generic.List<int> a = new System.Collections.Generic.List<int>(cardContentIDs);
        if(winningContentID != -1)
            a.Remove(winningContentID);
        int i = a.Count;
        int j, k;
        // Fisher–Yates shuffle: each step swaps position i with a random position from 0 to i, as
        // Random.Range's integer form excludes its upper bound.
        while (i > 1)
        {
            i--;
            j = UnityEngine.Random.Range(0, i+1);
            k = a[j]; a[j] = a[i]; a[i] = k;
        }
        a.Insert(selectedCard, winningContentID);
        cardContentIDs = a.ToArray();
    }
    
    /// <summary>
    /// Resets the selection so a click on the featured list never leaves an item highlighted.
    /// </summary>
    private void OnFeaturedItems(GUIControl c)
    {
        featuredItems.selected = -1;
    }
    
    /// <summary>
    /// A preview loaded by item ID is stored on every matching box entry and on the card slot
    /// showing it, and on the prize when it is the same item. The scan stops at the first empty
    /// slot.
    /// </summary>
    public override void OnPreviewLoaded(int id, Texture2D image)
    {
        if(!hasItems)
            return;
        int a = 0;
        if(cardContentIDs == null || cardContentIDs.Length == 0)
            return;
        for(int i = 0; i < cardContentIDs.Length; i++)
        {
            a = cardContentIDs[i];
            if(a == -1)
                return;
            if(boxContents[a].itemID == id)
            {
                boxContents[a].thumbnail = image;
                featuredItems.textures[i] = image;
                if(winningItem != null && winningItem.itemID == id)
                {
                    winningItem.thumbnail = image;
                }
            }
        }
    }
    
    /// <summary>
    /// The same for previews loaded by object name, which FillWinnings requests for bundle entries
    /// (itemID -1).
    /// </summary>
    public override void OnPreviewLoaded(string oname, Texture2D image)
    {
        if(!hasItems)
            return;
        int a = 0;
        for(int i = 0; i < cardContentIDs.Length; i++)
        {
            a = cardContentIDs[i];
            if(boxContents[a].objectName == oname)
            {
                boxContents[a].thumbnail = image;
                featuredItems.textures[i] = image;
                if(winningItem != null && winningItem.objectName == oname)
                {
                    winningItem.thumbnail = image;
                }
            }
        }
    }
    
    /// <summary>
    /// Reacts only to the box the controller names as today's daily box, and then starts polling
    /// for its contents.
    /// </summary>
    public override void OnBoxInfoLoaded(ItemReference item)
    {
        if(item.itemID == controller.GetDailyBoxID())
        {
            boxItem = item;
            StartCoroutine(GetDailyItems());
        }
    }
    
    /// <summary>
    /// Builds boxContents in a fixed order: the items first, then one entry per coin option, honor
    /// option and XP option, each with its icon and a name such as "50 Coins". The indices dealt to
    /// the cards depend on this order.
    /// </summary>
    public override void OnDailyBoxLoaded(int itemID, int[] coins, int[] honors, int[] xp, ItemReference[] items)
    {
        featuredItems.CalcRows();
        UnityEngine.Debug.Log("Got a box with: " + (coins != null ? coins.Length : 0) + " coin options, " + (honors != null ? honors.Length : 0) + " honor options, " + (xp != null ? xp.Length : 0) + " xp options, and " + (items != null ? items.Length : 0) + " items.");
        System.Collections.Generic.List<ItemReference> gotItems = new System.Collections.Generic.List<ItemReference>(5);
        ItemReference itemRef = null;
        if(items != null)
            gotItems.AddRange(items);
        int i;
        for(i = 0; i < gotItems.Count; i++)
        {
            // Items with a count above one get it appended to their name, so a count of 3 reads
            // "Name (x3)"; the name is changed on the passed objects themselves.
            if(gotItems[i].count > 1)
                gotItems[i].itemName += " (x"+gotItems[i].count+")";
        }
        if(coins != null && coins.Length > 0)
        {
            for(i = 0; i < coins.Length; i++)
            {
                itemRef = ItemReference.NewFromCoins(coins[i]);
                itemRef.thumbnail = this.coins;
                itemRef.itemName = itemRef.coins + " " + Language.getText("General", "Coins");
                gotItems.Add(itemRef);
            }
        }
        if(honors != null && honors.Length > 0)
        {
            for(i = 0; i < honors.Length; i++)
            {
                itemRef = ItemReference.NewFromHonors(honors[i]);
                itemRef.thumbnail = this.honors;
                itemRef.itemName = itemRef.honors + " " + Language.getText("General", "Honor");
                gotItems.Add(itemRef);
            }
        }
        if(xp != null && xp.Length > 0)
        {
            for(i = 0; i < xp.Length; i++)
            {
                itemRef = ItemReference.NewFromXP(xp[i]);
                itemRef.thumbnail = this.xp;
                itemRef.itemName = itemRef.count + " " + Language.getText("General", "XP");
                gotItems.Add(itemRef);
            }
        }
        boxContents = gotItems.ToArray();
        hasItems = true;
    }
    
    /// <summary>
    /// Finds the prize's place in boxContents and deals the five cards: the prize sits in a random
    /// slot and the others get distinct random entries, with their names, rarities, counts and
    /// pictures copied into the featured list.
    /// </summary>
    public override void FillWinnings(int coins, int honors, int xp, ItemReference[] items)
    {
        if(items == null)
            items = new ItemReference[0];
        if(items == null || items.Length == 0)
        {
            // Nothing won at all leaves no prize, so clicking a card shows the error window.
            if(coins == 0 && honors == 0 && xp == 0)
            {
                UnityEngine.Debug.Log("<color=blue>Won 0 items!</color>");
                winningItem = null;
                winningContentID = -1;
                return;
            }
        }
        // A null items array is replaced by an empty one above, so the code past the empty check
        // can read items.Length.
        UnityEngine.Debug.Log("<color=blue>Won "+items.Length+" items, "+coins+" coins, "+honors+" honor, "+xp+" xp</color>");
        System.Collections.Generic.List<ItemReference> prizes = new System.Collections.Generic.List<ItemReference>(items.Length+3);
        int i;
        for(i = 0; i < items.Length; i++)
            prizes.Add(items[i]);
        
        // At most one currency entry is added, checked in the order coins, honors, XP, and each
        // kind gets its own negative itemID (-2, -3, -4) so it can be matched below.
        ItemReference extraItem = new ItemReference();
        if(coins > 0)
        {
            extraItem.itemID = -2;
            extraItem.coins = coins;
            extraItem.thumbnail = this.coins;
            prizes.Add(extraItem);
        }
        else if(honors > 0)
        {
            extraItem.itemID = -3;
            extraItem.honors = honors;
            extraItem.thumbnail = this.honors;
            prizes.Add(extraItem);
        }
        else if(xp > 0)
        {
            extraItem.itemID = -4;
            extraItem.count = xp;
            extraItem.thumbnail = this.xp;
            prizes.Add(extraItem);
        }
        UnityEngine.Debug.Log("winnings array has "+prizes.Count+" items in it.");
        if(prizes.Count == 0)
        {
            winningItem = null;
            winningContentID = -1;
            return;
        }
        // Trims the list to two entries; only the first becomes the prize, so an item always takes
        // precedence over currency. Items plus 100 coins: the first item wins; coins only: the
        // coin entry wins.
        if(prizes.Count > 1)
        {
            i = prizes.Count-1;
            while(i > 1)
            {
                prizes.RemoveAt(i);
                i--;
            }
        }
        winningItem = prizes.ToArray()[0];
        ItemReference checkItem = null;
        // The prize is matched to the first box entry of the same kind: bundles (-1) by object
        // name and count, other items by ID and count, coins and honors by amount, XP by count.
        for(i = 0; i < boxContents.Length; i++)
        {
            checkItem = boxContents[i];
            if(winningItem.itemID >= -1)
            {
                if(winningItem.itemID == -1)
                {
                    if(winningItem.objectName == checkItem.objectName && winningItem.count == checkItem.count)
                    {
                        winningContentID = i;
                        break;
                    }
                }
                else if(winningItem.itemID == checkItem.itemID && winningItem.count == checkItem.count)
                {
                    winningContentID = i;
                    break;
                }
            }
            else if(winningItem.itemID == -2)
            {
                if(winningItem.coins == checkItem.coins)
                {
                    winningContentID = i;
                    break;
                }
            }
            else if(winningItem.itemID == -3)
            {
                if(winningItem.honors == checkItem.honors)
                {
                    winningContentID = i;
                    break;
                }
            }
            else if(winningItem.itemID == -4)
            {
                if(winningItem.count == checkItem.count)
                {
                    winningContentID = i;
                    break;
                }
            }
        }
        // An honor prize with no matching box entry replaces box entry 0 with that honor amount;
        // any other miss leaves winningContentID at -1 and deals no cards.
        if(winningContentID == -1)
        {
            if(winningItem != null && winningItem.itemID == -3)
            {
                winningContentID = 0;
                boxContents[0].itemID = -3;
                boxContents[0].thumbnail = this.honors;
                boxContents[0].honors = winningItem.honors;
                boxContents[0].itemName = extraItem.honors+" "+Language.getText("General", "Honor");
            }
            else
            {
                UnityEngine.Debug.Log("error.");
                return;
            }
        }
        UnityEngine.Debug.Log("wcid "+winningContentID);
        // The prize goes into a random slot from 0 to 4, then each other slot takes a random index
        // from the rest, removed as it is used, so no entry shows twice; boxContents needs at
        // least four entries besides the prize.
        cardContentIDs = new int[5];
        cardContentIDs[0] = -1;
        cardContentIDs[1] = -1;
        cardContentIDs[2] = -1;
        cardContentIDs[3] = -1;
        cardContentIDs[4] = -1;
        cardContentIDs[UnityEngine.Random.Range(0, 5)] = winningContentID;
        
        System.Collections.Generic.List<int> cids = new System.Collections.Generic.List<int>(boxContents.Length);
        for(i = 0; i < boxContents.Length; i++)
            cids.Add(i);
        UnityEngine.Debug.Log("id count "+cids.Count);
        cids.RemoveAt(winningContentID);
        
        int r;
        for(i = 0; i < 5; i++)
        {
            if(cardContentIDs[i] == winningContentID)
                continue;
            r = UnityEngine.Random.Range(0, cids.Count);
            cardContentIDs[i] = cids[r];
            cids.RemoveAt(r);
        }
        // A card whose thumbnail is missing asks the inventory for a preview, by object name for
        // bundles and by item ID otherwise; it arrives later through OnPreviewLoaded.
        for(i = 0; i < cardContentIDs.Length; i++)
        {
            checkItem = boxContents[cardContentIDs[i]];
            if(checkItem.thumbnail != null)
                featuredItems.textures[i] = checkItem.thumbnail;
            else
            {
                if(checkItem.itemID == -1)
                    invCtrl.LoadPackagePreview(checkItem.objectName, ItemCategory.Bundles);
                else
                    invCtrl.LoadItemPreview(checkItem.itemID);
            }
            InventoryItem item = null;
            if(checkItem.itemID == -1)
            {
                item = invCtrl.GetPackage(checkItem.objectName, ItemCategory.Bundles);
                if(item != null)
                {
                    featuredItems.rarities[i] = item.rarity;
                    featuredItems.names[i] = item.title;
                    featuredItems.counts[i] = "x"+checkItem.count;
                }
                else
                {
                    featuredItems.rarities[i] = 0;
                    featuredItems.names[i] = Language.getText("Character", "Unknown");
                    featuredItems.counts[i] = "x"+checkItem.count;
                }
            }
            else if(checkItem.itemID >= 0)
            {
                // Real items are looked up in the master item list by their itemID.
                item = InventoryController.theInstance.masterItemList[checkItem.itemID].getInventoryItem();
                featuredItems.rarities[i] = item.rarity;
                featuredItems.names[i] = item.title;
                featuredItems.counts[i] = "x"+checkItem.count;
            }
            else
            {
                featuredItems.rarities[i] = 0;
                if(checkItem.itemID == -2)
                {
                    featuredItems.names[i] = Language.getText("General", "Coins").ToUpper();
                    featuredItems.counts[i] = "x"+checkItem.coins;
                }
                else if(checkItem.itemID == -3)
                {
                    featuredItems.names[i] = Language.getText("General", "Honor").ToUpper();
                    featuredItems.counts[i] = "x"+checkItem.honors;
                }
                else if(checkItem.itemID == -4)
                {
                    featuredItems.names[i] = Language.getText("General", "XP").ToUpper();
                    featuredItems.counts[i] = "x"+checkItem.count;
                }
                else
                {
                    featuredItems.names[i] = Language.getText("Character", "Unknown").ToUpper();
                    featuredItems.counts[i] = "x?";
                }
            }
        }
    }
    
    /// <summary>
    /// Shown when a card is clicked with no known prize; its OK closes the daily window through
    /// OnBoxErrorOK.
    /// </summary>
    public override void ShowError()
    {
        WindowManager.OKWindow(Language.getText("Menu", "Error"), Language.getText("Menu", "There was a problem getting your daily reward winnings from the server."), OnBoxErrorOK);
    }
    
    public override void OnBoxErrorOK(int result)
    {
        OnCloseDaily();
    }
    
    /// <summary>
    /// Posts the "get" action with the email and the game's app ID. A transport error or any
    /// trimmed reply other than "0" shows the same error window; "0" means the code was sent.
    /// </summary>
    private IEnumerator SendVerificationCode()
    {
        WWWForm request = new WWWForm();
        request.AddField("action", "get");
        request.AddField("email", loginEmailField.text);
        request.AddField("game", FeatureManager.appID);
        WWW dlEmailVerification = new WWW(verificationURL, request);
        yield return dlEmailVerification;
        if(!string.IsNullOrEmpty(dlEmailVerification.error))
        {
            WindowManager.OKWindow("Error", "There was an error sending the verification code. Please try again.", null);
            UnityEngine.Debug.LogWarning(dlEmailVerification.error);
            yield break;
        }
        string response = dlEmailVerification.text.Trim();
        if(response != "0")
        {
            WindowManager.OKWindow("Error", "There was an error sending the verification code. Please try again.", null);
            UnityEngine.Debug.LogWarning(response);
            yield break;
        }
        WindowManager.OKWindow("Verification sent", "A verification code has been sent to the email address you provided. Please use that code to complete the account creation process.", null);
        UnityEngine.Debug.LogWarning(response);
    }
    
    /// <summary>
    /// Shows Connecting and runs the lobby's web login; nothing here waits for its result, and
    /// OnUpdate's check of LobbyController.isLoggedIn is what moves the page to Connected.
    /// </summary>
    private void StartPlatformLogin(LoginMode mode)
    {
        connectionStatus = ConnectionStatus.Connecting;
        connecting.activeSelf = true;
        StartCoroutine(LobbyController.theInstance.startWebLogin(mode));
    }
}
