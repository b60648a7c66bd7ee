/*
 * Runs the in-game heads-up display on a Unity UI canvas through one static instance that Awake
 * registers. Game code pushes state in through public methods, which either write UI elements at
 * once or record entries in lists and round-robin pools of prefab-wired objects. OnUpdate and
 * OnLateUpdate are plain public methods, so something outside must call them each frame;
 * OnLateUpdate advances every fade and timer and projects world positions into canvas coordinates.
 * OnMatchOpened must run before name tags or minimap objectives are used, since it creates the
 * name array and the minimap pool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HUDCtrl : MonoBehaviour
{
	/// <summary>
	/// Singleton set in Awake; the static wrappers such as SetVisible, AddKill and OnMatchOpened
	/// dereference it directly.
	/// </summary>
	public static HUDCtrl theInstance;
	public Canvas parentCanvas;
	public Canvas vehicleCanvas;
	/// <summary>
	/// Taken from the same object in Awake; SetVisible enables it together with the canvas, and
	/// OnUpdate rewrites its referencePixelsPerUnit whenever the canvas scale factor changes.
	/// </summary>
	CanvasScaler scaler;
	
	public RectTransform minimapParent;
	public Image playerIcon;
	public Text playerName;
	public Text matchTimer;
	public RawImage minimapImage;
	
	public GameObject gameInfoParent;
	public GameObject roundObject;
	public Text roundInfo;
	
	public GameObject[] scoreBars;
	public Image[] scoreFills;
	public Text[] scores;
	
	public HUDObjectiveObject hudObjectivePrefab;
	public GameObject screenHudObjectParent;
	/// <summary>
	/// Active minimap icons in display order; a list position has to match both the icon's sibling
	/// position and the index used by the parallel arrays in UpdateMinimapObjectives.
	/// </summary>
	public List<HUDObjectiveObject> minimapObjectives;
	/// <summary>
	/// Pool of hidden minimap icons, created in ClearMinimapObjectives and filled from whatever
	/// minimapObjectives held at that moment; AddMinimapObjective only dequeues from it, so the
	/// icons in the serialized list set the capacity.
	/// </summary>
	Queue<HUDObjectiveObject> availableMinimapObjectives;
	
	public Image[] boosts;
	public Image mobileSpawn;
    public Outline mobileSpawnOutline;
    public Text[] vehiclePassengers;
	
	public RectTransform itemBarParent;
	/// <summary>
	/// One entry per item bar slot, indexed in step with barItems, itemTimers and itemCooldowns.
	/// </summary>
	public HUDItemObject[] itemObjects;
	
	public Text statsText;
	
	public GameObject killFeedParent;
	/// <summary>
	/// Ring of reusable kill feed rows; nextKillLine points at the row that is overwritten next.
	/// </summary>
	public HUDKillFeedLine[] killFeedLines;
	public RectTransform killBannerParent;
	public CanvasGroup killBannerGroup;
	public Image killBanner;
	public Image killBlood;
    public GameObject killBlood2;
    public Image killShotType;
	public Text killText;
	public Text killCount;
	
	public RectTransform playerInfoParent;
	public GameObject healthBox;
	public Text health;
	public GameObject healthArmorBox;
	public Text health2;
	public Text armor;
	
	public GameObject ammoBox;
	public Text ammoCurrent;
	public Text ammoRemaining;
	public Image weapon1;
	public Image weapon1Fill;
	public Image weapon2;
	public Image weapon2Fill;

	public RectTransform eventProgressParent;
	public CanvasGroup progressGroup;
	public Image progressBar;
	public Image progressFill;
	public Image objectiveIcon;
	public Image objectiveFill;
	public Text objectiveLetter;
	public Text team1PlayerCount;
	public Text team2PlayerCount;
	public Text messageText;
	public Text interactText;
	
	public RectTransform missionTrackingParent;
	public HUDMissionObject mission1;
	public HUDMissionObject mission2;
	public HUDMissionObject mission3;
	
	public GameObject chatLinePrefab;
	public RectTransform chatParent;
	public ScrollRect chatControl;
	public RectTransform chatContent;
	public Scrollbar chatScrollbar;
	public InputField chatInput;
    public Text chatModeLabel;
    public Image chatFrame;
    public Image chatScrollImage;
    public Image chatScrollThumb;
    /// <summary>
    /// Every chat line object instantiated by AddChat; the list is created on first use.
    /// </summary>
    List<GameObject> chatObjects;
	
	public Image largeMapParent;
	public RawImage largeMapObject;
	
	/// <summary>
	/// Fixed pool of hit arrows; slot i is driven by hitDirections[i], so that list never grows
	/// past this array's length.
	/// </summary>
	public Image[] hitIndicatorObjects;
	/// <summary>
	/// Fixed pool of death markers, paired by index with deathIndicators.
	/// </summary>
	public Image[] deathIndicatorObjects;
    /// <summary>
    /// Pool of health bar widgets, addressed through HealthBarDisplay.objectIndex and handed out
    /// round-robin by curHealthBar.
    /// </summary>
    public HUDHealthBar[] healthBarObjects;
    /// <summary>
    /// Pool of floating damage labels, addressed through CombatMessage.id and handed out
    /// round-robin by curDamageDisplay.
    /// </summary>
    public Text[] damageObjects;

    /// <summary>
    /// NonSerialized, so it starts false on load; OnLateUpdate returns at once until it is set
    /// true, and nothing in this class sets it.
    /// </summary>
    [NonSerialized]
	public bool isActive = false;
    /// <summary>
    /// Receives the current chatMode and the typed text when OnEndChatEdit decides to send.
    /// </summary>
    public Action<int, string> chatMessageCallback;
    /// <summary>
    /// Invoked on Escape while typing, on a cancelled edit and by ClearChat, which _OnMatchOpened,
    /// OnEndGame and ResetHUD call, so it has to be assigned before any of those run.
    /// </summary>
    public Action chatCancelCallback;
    /// <summary>
    /// Number of chat line objects created before AddChat starts recycling the oldest one.
    /// </summary>
    public int chatHistory = 30;
    /// <summary>
    /// Health bars currently tracked; OnLateUpdate positions, fades and drops them.
    /// </summary>
    List<HealthBarDisplay> healthBars = new List<HealthBarDisplay>();
    /// <summary>
    /// Floating damage numbers currently animating; OnLateUpdate ages them and drops them after 2
    /// seconds.
    /// </summary>
    List<CombatMessage> damageList = new List<CombatMessage>();

    public GameObject screenObjectiveParent;
    /// <summary>
    /// On-screen objective markers; UpdateScreenHudObject and the other index-based methods address
    /// entries by their position here, which shifts when an earlier entry is removed.
    /// </summary>
    public List<HUDObjectiveObject> screenHUDObjects;
    /// <summary>
    /// Hidden screen markers waiting for reuse; AddScreenHUDObject instantiates a new prefab copy
    /// when this is empty.
    /// </summary>
    Queue<HUDObjectiveObject> availableScreenObjects;
	
	public RectTransform reticleParent;
	public Image hitMarker;
	public Image noShootMarker;
	public Image leftReticle;
	public Image rightReticle;
	public Image topReticle;
	public Image bottomReticle;
	public Image scopeTex;
	
	public GameObject playerListParent;
	public CanvasGroup playerListAlpha;
	public HUDPlayerList NoTeamList;
	public HUDPlayerList Team1List;
	public HUDPlayerList Team2List;
	
	/// <summary>
	/// Index 0 is team 1 and index 1 is team 2; some callers pass a one-based team and subtract
	/// one, others pass a zero-based index directly.
	/// </summary>
	public Color[] teamColors;
	public Sprite[] classSprites;
	public Sprite[] weaponSprites;
	
	public RectTransform playerNameParent;
	public HUDPlayerInfo playerNamePrefab;
	
	public Sprite[] killBackgrounds;
	public Sprite[] killImages;
	
	public Sprite[] killTypeImages;
	
	public int streakFontSize;
	public int killCountFontSize;
	[NonSerialized]
	public string[] killStrings = new string[] {
		"Melee Kill!",
		"Head Shot!",
		"Explosive Kill!",
		"Long Shot!",
		"Vehicle Kill!",
		"Kill Shot!",
		"Double Kill!",
		"Triple Kill!",
		"Multi Kill!",
		"Killing Spree!",
		"Rampage!",
		"Unstoppable!"
	};
	
	/// <summary>
	/// Seconds for a full 0 to 1 fade; Start turns it into fadeMultiplier, so 0.25 gives 4 alpha
	/// units per second.
	/// </summary>
	public float fadeTime = 0.25f;
	public float killDisplayTime = 3f;
	/// <summary>
	/// A kill within this many seconds of the previous one extends the streak, and each kill
	/// restarts the window.
	/// </summary>
	public float streakTimerTime = 5f;
	
	/// <summary>
	/// Consecutive kill counts at which m_AddKill switches to the three streak texts and larger
	/// fonts.
	/// </summary>
	public int killCount_Streak = 5;
	public int killCount_Rampage = 10;
	public int killCount_Unstoppable = 15;
	
	public GUIStyle chatStyle;
	/// <summary>
	/// Chat mode label colors, indexed by the mode passed to SetChatMode.
	/// </summary>
	public Color[] chatColors = new Color[]{new Color(0.8f,0.8f,0.8f,1),Color.yellow,new Color(0.5f, 0.5f, 0.5f, 1),new Color(1,0.7f,0.7f,1),new Color(0.47f,0.75f,0.9f,1)};
	/// <summary>
	/// Chat colors by message kind: 0 for a normal sender, 1 system, 2 award, 3 warning.
	/// </summary>
	Color[] messageColors = new Color[]{new Color(.65f,.65f,.65f,1),new Color(0,.7f,0,1),new Color(1,.6f,0,1),Color.yellow*new Color(0.8f,0.8f,0.8f,1)};
	/// <summary>
	/// Queue of center-screen messages; entry 0 is the one shown, and PrintMessage inserts new ones
	/// at the front.
	/// </summary>
	List<GameMessage> gameMessages = new List<GameMessage>();
	/// <summary>
	/// Chat entries in creation order; once chatHistory is reached it is used as a ring through
	/// nextChatMessage.
	/// </summary>
	List<ChatMessage> chatMessages = new List<ChatMessage>();
	/// <summary>
	/// Paired with deathIndicatorObjects by index; an entry whose teamID is -100 is expired and
	/// skipped.
	/// </summary>
	List<DeathIndicator> deathIndicators = new List<DeathIndicator>();
	/// <summary>
	/// Paired with hitIndicatorObjects by index, each entry holding a hit location and its start
	/// time.
	/// </summary>
	List<HitDirection> hitDirections = new List<HitDirection>();
	int teamCount;
	float matchTotalTime;
	float matchTime;
	Color red = new Color(0.4f, 0, 0, 1);

	/// <summary>
	/// Owner of the current interact prompt; HideInteract only starts a fade out when asked by the
	/// same owner.
	/// </summary>
	object curInteractObject;
	
	bool messageFade = false;
	bool messageFadeIn;
	bool interactFade = false;
	bool interactFadeIn;
	
	float curProgressValue;
	int progressTeam;
	bool progressFade = false;
	bool progressFadeIn;
	
	int nextKillLine = 0;
	int nextHitDirection = 0;
	int nextDeathIndicator = 0;
	int nextChatMessage = 0;

    /// <summary>
    /// The canvas RectTransform; its sizeDelta converts 0..1 viewport coordinates into positions
    /// centered on the canvas.
    /// </summary>
    RectTransform theTransform;
    GraphicRaycaster raycaster;
    [NonSerialized]
    public Camera theCamera;
    [NonSerialized]
    public Transform cameraTransform;
    /// <summary>
    /// Sprite cache filled by GetSpriteID; the sprite ids stored on HUD objects and passed to
    /// ShowProgress are indices into it.
    /// </summary>
    List<Sprite> hudObjectSprites = new List<Sprite>();

    List<KillImage> queuedKillImages;
	List<KillImage> queuedKillTypeImages;
	List<KillImage> queuedItemImages;

    static string emptyString = string.Empty;
	/// <summary>
	/// Local player's team, compared against a death's team to choose white or dark red markers.
	/// </summary>
	int teamID;
	
 	float curKillCountDisplayTimer = 0;
	/// <summary>
	/// Time.time after which the next kill starts a new streak.
	/// </summary>
	float streakTimer = 0;
	int lastKillMethod = -1;
	int curKillCount = 0;
	/// <summary>
	/// Kept by reference from UpdateItemBar; OnLateUpdate reads barItems.Length every shown frame,
	/// so it must be set before the HUD is active and visible.
	/// </summary>
	ItemReference[] barItems;
	float[] itemCooldowns;
	/// <summary>
	/// Absolute Time.time values at which each slot's cooldown ends, not durations.
	/// </summary>
	float[] itemTimers;
	/// <summary>
	/// Highlighted item slot, or -1 when none is selected.
	/// </summary>
	int selectedItemSlot = -1;
	/// <summary>
	/// Name tags indexed by player id; created with 255 slots in _OnMatchOpened, so ids run from 0
	/// to 254.
	/// </summary>
	HUDPlayerInfo[] playerNames;

	/// <summary>
	/// Raw UI scale before clamping, applied to name tags created later.
	/// </summary>
	float curScale;
	float lastCanvasScaleFactor;
	/// <summary>
	/// 1 divided by the canvas scale factor; multiplies pixel sizes into canvas units for the
	/// reticle and the scope.
	/// </summary>
	float canvasInverseScale;
	float fadeMultiplier;
	/// <summary>
	/// Seconds left on the kill banner: positive while animating, -1 once finished.
	/// </summary>
	float killTimer = 0;
	int chatMode = 0;
	public float vertPos;
	public bool playerListFade;
	/// <summary>
	/// Read together with playerListFade in OnLateUpdate: true fades the list up to alpha 1, false
	/// fades it down to 0 and then deactivates it.
	/// </summary>
	public bool playerListFadeOut;

	ItemReference[] activeBoosts;
	/// <summary>
	/// Parallel to activeBoosts; -1 skips a slot, values under 300 tint the icon red and values
	/// under 20 also make it pulse.
	/// </summary>
	int[] boostExpirations;
	
	int curHealthBar;
	int curDamageDisplay;
	/// <summary>
	/// Whether a camera existed last frame, so losing it clears death markers only once.
	/// </summary>
	bool hadCamera;
	/// <summary>
	/// Scratch fields reused each frame in place of locals.
	/// </summary>
	GameMessage _m;
	CombatMessage _cm;
	HealthBarDisplay _hbd;
	
	void Awake ()
	{
		// A second instance logs and returns without touching any fields, leaving theInstance on
		// the first one.
		if(theInstance != null)
		{
			Debug.Log("Too many HUDCtrls");
			return;
		}
		theInstance = this;
		raycaster = GetComponent<GraphicRaycaster>();
        scaler = GetComponent<CanvasScaler>();
        // The HUD starts hidden until SetVisible(true) turns the canvas and scaler back on.
        parentCanvas.enabled = false;
        scaler.enabled = false;
        theTransform = GetComponent<RectTransform>();
        // These are static colors shared by every name tag, so the last Awake to run sets them for
        // all tags.
        HUDPlayerInfo.nameColors[(int)NameColorType.Team1] = teamColors[0];
		HUDPlayerInfo.nameColors[(int)NameColorType.Team2] = teamColors[1];
		HUDPlayerInfo.nameColors[(int)NameColorType.Friendly] = new Color(0,0.7f,0);
		HUDPlayerInfo.nameColors[(int)NameColorType.Unknown] = new Color(0.8f,0.8f,0.8f, 1);
		HUDPlayerInfo.clanColor = new Color(0.8f, 0.75f, 0.1f, 1f);
		// Buttons on all three player lists stop being raycast targets, so their images no longer
		// catch pointer clicks.
		foreach(HUDPlayerListItem i in NoTeamList.players)
		{
			i.mainButton.image.raycastTarget = false;
			i.vkButton.image.raycastTarget = false;
		}
		foreach(HUDPlayerListItem i in Team1List.players)
		{
			i.mainButton.image.raycastTarget = false;
			i.vkButton.image.raycastTarget = false;
		}
		foreach(HUDPlayerListItem i in Team2List.players)
		{
			i.mainButton.image.raycastTarget = false;
			i.vkButton.image.raycastTarget = false;
		}
		// The screen marker pool is created here, whereas the minimap pool waits for
		// ClearMinimapObjectives.
		availableScreenObjects = new Queue<HUDObjectiveObject>();
	}
	
	void Start ()
	{
		// Index 0 is a neutral outline and 1 and 2 are the team colors at half alpha; AddKillFeed
		// indexes with teamID+1, so team -1 gets the neutral one.
		HUDKillFeedLine.outlineColors = new Color[]{new Color(0.2f,0.2f,0.2f,0.8f),teamColors[0] * new Color(1,1,1,0.5f),teamColors[1] * new Color(1,1,1,0.5f)};
		fadeMultiplier = 1f/fadeTime;
		
		Text t = (Text)chatInput.placeholder;
		SetText(t, "Press [ENTER] or [RETURN] to chat");
		t.fontStyle = FontStyle.Italic;
        // Matches the placeholder text just set, so SetAllowChatInput(true) does nothing until
        // chat has first been disallowed.
        allowChat = true;
        // The frame, input background and scroll bar images are shown only while the field has
        // focus, and the placeholder is set from focus as well.
        bool hasFocus = chatInput.isFocused;

        chatFrame.enabled = hasFocus;

        Graphic g = chatInput.targetGraphic;
        g.enabled = hasFocus;
        
        chatScrollThumb.enabled = hasFocus;

        chatScrollImage.enabled = hasFocus;

        chatInput.placeholder.enabled = chatInput.isFocused;
    }
	
	/// <summary>
	/// Recomputes scale-dependent values only when the canvas scale factor has changed since the
	/// last call.
	/// </summary>
	public void OnUpdate()
	{
		if (parentCanvas.scaleFactor != lastCanvasScaleFactor)
		{
	        lastCanvasScaleFactor = parentCanvas.scaleFactor;
	        canvasInverseScale = 1f/parentCanvas.scaleFactor;
			// Scaling the reticle parent by the inverse keeps its children sized in screen pixels;
			// at a scale factor of 2 the parent is scaled to 0.5.
			reticleParent.localScale = new Vector3(canvasInverseScale, canvasInverseScale, canvasInverseScale);
			// With a scale factor of 1.5 this becomes 150.
			scaler.referencePixelsPerUnit = 100*lastCanvasScaleFactor;
		}
	}
	
	/// <summary>
	/// Per-frame animation pass. The message, interact and progress fades run even while the canvas
	/// is hidden; everything after the canvas check, from hit arrows to objective sprites, runs
	/// only while it is shown.
	/// </summary>
	public void OnLateUpdate()
	{
		if(!isActive)
		{
			return;
		}

        // Half the canvas size, used to shift 0..1 viewport coordinates so that the canvas center
        // becomes the origin.
        Vector3 halfScreenSize = theTransform.sizeDelta/2;

        if (Input.GetKeyDown(KeyCode.Escape) && chatInput.isFocused)
        {
            chatCancelCallback.Invoke();
        }

		// Center message fade: fading in stops at alpha 1; fading out to 0 either shows the next
		// queued message, which restarts a fade in, or hides the text and stops.
		if(messageFade)
		{
			bool f = false;
			Color c = messageText.color;
			if(messageFadeIn)
			{
				// With fadeTime 0.25 at 60 frames per second alpha moves about 0.067 per frame, so
				// a full fade takes 15 frames.
				c.a = Mathf.Min(1, c.a + Time.deltaTime*fadeMultiplier);
				messageText.color = c;
				if(c.a >= 1)
				{
					f = true;
				}
			}
			else
			{
				c.a = Mathf.Max(0, c.a - Time.deltaTime*fadeMultiplier);
				messageText.color = c;
				if(c.a <= 0)
				{
					if(gameMessages.Count > 0)
					{
						SetMessageText();
					}
					else
					{
						messageText.enabled = false;
						f = true;
					}
				}
			}
			if(f)
			{
				messageFade = false;
			}
		}
		
		// Same fade logic for the interact prompt, which is disabled once fully transparent.
		if(interactFade)
		{
			bool f = false;
			Color c = interactText.color;
			if(interactFadeIn)
			{
				c.a = Mathf.Min(1, c.a + Time.deltaTime*fadeMultiplier);
				interactText.color = c;
				if(c.a >= 1)
				{
					f = true;
				}
			}
			else
			{
				c.a = Mathf.Max(0, c.a - Time.deltaTime*fadeMultiplier);
				interactText.color = c;
				if(c.a <= 0)
				{
					f = true;
					interactText.enabled = false;
				}
			}
			if(f)
			{
				interactFade = false;
			}
		}
		
		// The progress panel fades through its CanvasGroup and stays enabled at alpha 0.
		if(progressFade)
		{
			bool f = false;
			if(progressFadeIn)
			{
				progressGroup.alpha = Mathf.Min(1f, progressGroup.alpha+Time.deltaTime*fadeMultiplier);
				if(progressGroup.alpha >= 1)
				{
					f = true;
				}
			}
			else
			{
				progressGroup.alpha = Mathf.Max(0f, progressGroup.alpha-Time.deltaTime*fadeMultiplier);
				if(progressGroup.alpha <= 0)
				{
					f = true;
				}
			}
			
			if(f)
			{
				progressFade = false;
			}
		}

        // Everything below runs only while the HUD canvas is shown.
        if (!parentCanvas.enabled)
            return;

        // Walks the hit list backwards; entry i drives hitIndicatorObjects[i], and disabled slots
        // are skipped.
        for (int i = hitDirections.Count - 1; i >= 0; i--)
		{
			if(!hitIndicatorObjects[i].enabled)
			{
				continue;
			}
			HitDirection h = hitDirections[i];
            // The hit location is taken into camera space and the yaw of its look rotation becomes
            // a screen rotation of -(yaw+90): a hit straight ahead (yaw 0) gives -90 degrees, one
            // to the right (yaw 90) gives -180.
            Vector3 euler = Quaternion.LookRotation(cameraTransform.InverseTransformPoint(h.location)).eulerAngles;
			euler.z = -(euler.y + 90);
			euler.x = 0;
			euler.y = 0;
			hitIndicatorObjects[i].rectTransform.eulerAngles = euler;
			if(Time.time - h.timer > 2)
			{
				hitIndicatorObjects[i].enabled = false;
			}
			else
			{
				Color c = hitIndicatorObjects[i].color;

                // Alpha rises as sTime*5 for 0.2 s, stays 1 until 1.5 s, then falls as
                // (2-sTime)*2, e.g. 0.5 at 1.75 s; after 2 s the arrow is disabled.
                float sTime = Time.time - h.timer;

                if (sTime > 1.5f)
				{
					c.a = (2f - sTime)*2;
				}
				else if (sTime >= 0.2f)
				{
					c.a = 1;
				}
				else
				{
					c.a = sTime*5;
				}
				hitIndicatorObjects[i].color = c;
			}
		}
		
        if (theCamera == null)
        {
            // The camera was just lost: every death marker is marked expired with -100 and hidden,
            // only once, because hadCamera is false on later frames.
            if (hadCamera)
            {
                for (int i = deathIndicators.Count - 1; i >= 0; i--)
                {
                    deathIndicators[i].teamID = -100;
                    deathIndicatorObjects[i].enabled = false;
                }
            }
        }
        else
        {
            for (int i = deathIndicators.Count - 1; i >= 0; i--)
            {
                DeathIndicator d = deathIndicators[i];
                // -100 marks a slot that has expired or been cleared.
                if (d.teamID == -100)
                {
                    continue;
                }
                // Projects a point 0.8 units above the death position, then converts viewport to
                // centered canvas units plus 10 up; viewport (0.25, 0.5) on a 1600x900 canvas
                // gives (-400, 10).
                Vector3 screenPosition = theCamera.WorldToViewportPoint(d.position + new Vector3(0, 0.8f, 0));
                screenPosition = new Vector3(screenPosition.x * theTransform.sizeDelta.x - halfScreenSize.x, screenPosition.y * theTransform.sizeDelta.y - halfScreenSize.y + 10, screenPosition.z);
                deathIndicatorObjects[i].rectTransform.anchoredPosition3D = screenPosition;
                // A viewport z of 0 or less means the point is behind the camera, so the marker
                // hides.
                deathIndicatorObjects[i].enabled = screenPosition.z > 0;
                Color c = deathIndicatorObjects[i].color;

                float sTime = Time.time - d.timer;
                
                // Fades in over 0.2 s, holds until 2 s, then alpha is 3-sTime, e.g. 0.5 at 2.5 s;
                // the slot expires after 3 s.
                if (sTime > 2)
				{
					c.a = (3f - sTime);
				}
				else if (sTime >= 0.2f)
				{
					c.a = 1;
				}
				else
				{
					c.a = sTime*5;
				}

                deathIndicatorObjects[i].color = c;
                if (Time.time - d.timer > 3)
                {
                    d.teamID = -100;
                    deathIndicatorObjects[i].enabled = false;
                }
            }
        }
		
		// Only the front message, or messages not marked persistent, count down, so a persistent
		// message behind the front waits its turn. Removing the front starts the fade out whose
		// end shows the next message, and reaching fadeTime left starts the fade out early so it
		// ends as the timer runs out.
		for(int i = gameMessages.Count-1;i >= 0;i--)
		{
			_m = gameMessages[i];
			if(!_m.persistent || i == 0)
			{
				_m.timer -= Time.deltaTime;
				if(_m.timer <= 0)
				{
					gameMessages.RemoveAt(i);
					if(i == 0)
					{
						messageFade = true;
						messageFadeIn = false;
					}
				}
				else if(_m.timer <= fadeTime)
				{
					messageFade = true;
					messageFadeIn = false;
				}
			}
		}
		
		// Kill banner animation, driven by t, the seconds since m_AddKill started it.
		if(killTimer > 0)
		{
			killTimer -= Time.deltaTime;
			float t = killDisplayTime-killTimer;
			// Scale is InverseLerp(0, 0.3, t) up to 0.3 s, then 1 plus 0.2 times a value going
			// from 1 to 0 between 0.3 and 0.75 s, e.g. 1.1 at 0.525 s, and 1 afterwards.
			float theScale = 1f; 
			if(t > 0.75f)
			{
				theScale = 1f;
			}
			else if(t > 0.3f)
			{
				theScale = 1f+ 0.2f*Mathf.InverseLerp(0.75f,0.3f,t);
			}
			else
			{
				theScale = Mathf.InverseLerp(0f,0.3f,t);
			}
			
			// Alpha fades in over the first fadeTime seconds and out over the last; with the
			// defaults 3 and 0.25, alpha is 0.4 at t 0.1 and again with 0.1 s left.
			if(t < fadeTime)
			{
				killBannerGroup.alpha = t * fadeMultiplier;
			}
			else if(killTimer > fadeTime)
			{
				killBannerGroup.alpha = 1;
			}
			else
			{
				killBannerGroup.alpha = killTimer * fadeMultiplier;
			}
			
			if(killTimer <= 0)
			{
				// Set to -1 so the block stays skipped and the banner hidden until m_AddKill
				// restarts it.
				killTimer = -1;
				SetGameObjectActive(killBannerParent.gameObject, false);
			}
			killBannerParent.localScale = new Vector3(theScale, theScale, theScale);
			killCount.rectTransform.localScale = new Vector3(theScale, theScale, theScale);
		}
		
        float tScale;
        // Without a camera every damage number is hidden and dropped.
        if (theCamera == null)
        {
            for (int i = damageList.Count - 1; i >= 0; i--)
            {
                _cm = damageList[i];
                SetGameObjectActive(damageObjects[_cm.id].gameObject, false);
                damageList.RemoveAt(i);
            }
        }

        if (damageList.Count > 0)
        {
            Vector3 scale = Vector3.one;

            // Distance in canvas units a number drifts along its direction between 0.5 and 2
            // seconds.
            float yOffset = 50;
            for (int i = damageList.Count - 1; i >= 0; i--)
            {
                _cm = damageList[i];
                _cm.time += Time.deltaTime;
                // Numbers live for 2 seconds.
                if (_cm.time > 2)
                {
                    SetGameObjectActive(damageObjects[_cm.id].gameObject, false);
                    damageList.RemoveAt(i);
                }
                else
                {
                    Text t = damageObjects[_cm.id];
                    Vector3 screenPosition;
					// A number follows its transform while that exists and otherwise stays at its
					// recorded world position.
					if(_cm.transform != null)
					{
						screenPosition = theCamera.WorldToViewportPoint(_cm.transform.position);
					}
					else
					{
						screenPosition = theCamera.WorldToViewportPoint(_cm.position);
					}
                    screenPosition = new Vector3(screenPosition.x * theTransform.sizeDelta.x - halfScreenSize.x, screenPosition.y * theTransform.sizeDelta.y - halfScreenSize.y + 10, screenPosition.z);
                    t.enabled = screenPosition.z > 0;
                    
                    if (screenPosition.z > 0)
                    {
                        // Scale pop by age: 0.55 at 0.1 s, 1.5 at 0.3 s, and 1 from 0.4 s on.
                        if (_cm.time <= 0.2f)
                        {
                            tScale = (_cm.time) * 5.5f;
                        }
                        else if (_cm.time < 0.4f)
                        {
                            tScale = 1 + (0.4f - _cm.time) * 5;
                        }
                        else
                        {
                            tScale = 1;
                        }

                        float y;
                        // Drift grows linearly after 0.5 s: at 1.25 s y is (0.75/1.5)*50 = 25.
                        if (_cm.time > 0.5f)
                        {
                            y = ((_cm.time - 0.5f) / 1.5f) * yOffset;
                        }
                        else
                        {
                            y = 0;
                        }
                        scale.x = scale.y = tScale;
                        t.rectTransform.localScale = scale;
                        // The label moves against its direction by y and is shifted by the random
                        // offset chosen in AddDamageDisplay.
                        t.rectTransform.anchoredPosition = (Vector2)screenPosition - _cm.direction * y - _cm.offset;
                    }
                }
            }
        }

        if (theCamera == null)
        {
            for (int i = healthBars.Count - 1; i >= 0; i--)
            {
                SetGameObjectActive(healthBarObjects[healthBars[i].objectIndex].gameObject, false);
                healthBars.RemoveAt(i);
            }
        }

        for (int i = healthBars.Count - 1; i >= 0; i--)
        {
            _hbd = healthBars[i];
            // A bar is dropped once its timer has passed or its target is destroyed or inactive in
            // the hierarchy.
            if (Time.time > _hbd.timer || _hbd.transform == null || !_hbd.transform.gameObject.activeInHierarchy)
            {
                SetGameObjectActive(healthBarObjects[healthBars[i].objectIndex].gameObject, false);
                healthBars.RemoveAt(i);
            }
            else
            {
                _hhb = healthBarObjects[_hbd.objectIndex];

                // Anchored above the target by the height of its bounds, then converted to
                // centered canvas units.
                Vector3 v = theCamera.WorldToViewportPoint(_hbd.transform.position + Vector3.up*_hbd.bounds.size.y);
                v = new Vector3(v.x * theTransform.sizeDelta.x - halfScreenSize.x, v.y * theTransform.sizeDelta.y - halfScreenSize.y + 10, v.z);

                _hbd.UpdateHealth();

                float timer;
                if (_hbd.healthPercent == 0)
                {
                    timer = Mathf.Min(_hbd.timer, Time.time + 0.4f);
                }
                else
                {
                    // Time.time - timer + duration counts up to duration as Time.time reaches
                    // timer; with a duration of 3 this is 2.8 when 0.2 s remain, and the fade-out
                    // branch gives alpha (3-2.8)*2.5 = 0.5.
                    timer = Time.time - _hbd.timer + HealthBarDisplay.duration;
                }

                // Alpha ramps in as timer*5 over the first 0.2 and out over the last 0.4 before
                // duration.
                if (timer < 0.2f)
                {
                    tScale = timer * 5;
                }
                else if (timer > HealthBarDisplay.duration - 0.4f)
                {
                    tScale = (HealthBarDisplay.duration - timer) * 2.5f;
                }
                else
                {
                    tScale = 1;
                }

                _hhb.rectTransform.anchoredPosition = v;
                _hhb.SetAlpha(tScale);
                _hhb.SetColor(_hbd.occupied, _hbd.healthPercent);
            } 
        }

        // Cooldown display per slot: the text is rewritten only when the whole seconds left
        // change, tracked in remaining, and -1 means already cleared. A 10 s cooldown ending at
        // 107.3 checked at 100 gives fill 0.73 and text "8".
        for(int i = 0; i < barItems.Length; i++)
		{
			if(barItems[i] != null)
			{
				if(Time.time < itemTimers[i])
				{
					float time = itemTimers[i]-Time.time;
					int intTime = Mathf.CeilToInt(time);
					itemObjects[i].cooldownTimer.fillAmount = time/itemCooldowns[i];
					if(intTime != itemObjects[i].remaining)
					{
						SetText(itemObjects[i].cooldown, intTime.ToString());
						itemObjects[i].remaining = intTime;
					}
				}
				else if(itemObjects[i].remaining != -1)
				{
					SetText(itemObjects[i].cooldown, emptyString);
					itemObjects[i].cooldownTimer.fillAmount = 0;
					itemObjects[i].remaining = -1;
				}
			}
		}
		
		Color c2;
        float newAlpha;
        // PingPong goes 0 to 1 and back every 2 seconds; halved, it pulses alpha between 0 and
        // 0.5.
        float pingpong = Mathf.PingPong(Time.time, 1f) * 0.5f;
        if (activeBoosts != null && activeBoosts.Length > 0)
		{
			for(int i = 0; i < activeBoosts.Length; i++)
			{
                // Empty slots and expirations of -1 are left untouched.
                if (activeBoosts[i] == null || boostExpirations[i] == -1)
                    continue;

                if (boostExpirations[i] < 20)
                {
                    newAlpha = pingpong;
                }
                else
                {
                    newAlpha = 1;
                }

                if(boostExpirations[i] < 300)
				{
					c2 = Color.red;
				}
				else
				{
					c2 = Color.white;
				}
				c2.a = newAlpha;
				boosts[i].color = c2;
			}
		}
		
		// Min and Max clamp alpha to exactly 1 or 0, so the equality checks end the fade.
		if(playerListFade)
		{
			if(playerListFadeOut)
			{
				playerListAlpha.alpha = Mathf.Min(1, playerListAlpha.alpha + Time.deltaTime*fadeMultiplier);
				if(playerListAlpha.alpha == 1)
				{
					playerListFade = false;
				}
			}
			else
			{
				playerListAlpha.alpha = Mathf.Max(0, playerListAlpha.alpha - Time.deltaTime*fadeMultiplier);
				if(playerListAlpha.alpha == 0)
				{
					playerListFade = false;
					SetGameObjectActive(playerListParent, false);
				}
			}
		}
		
		// Refreshes marker sprites when an object's stored sprite id differs from its texture's
		// instance id, and copies the new primary sprite onto the minimap icon with the same
		// object id.
		HUDObjectiveObject screenObject, p;
		for(int i = screenHUDObjects.Count - 1; i >= 0; i--)
		{
			if(screenHUDObjects[i] == null || screenHUDObjects[i].hudObject == null)
			{
				continue;
			}

            screenObject = screenHUDObjects[i];
			BaseHUDObject o = screenObject.hudObject;
			if(o.primaryTexture != null && o.primarySpriteID != o.primaryTexture.GetInstanceID())
			{
				o.primarySpriteID = GetSpriteID(o.primaryTexture);
				Image im = screenObject.icon;
				Sprite newSprite = o.primarySpriteID == -1 ? null : hudObjectSprites[o.primarySpriteID];
				screenObject.coloredIcon.sprite = newSprite;
				im.sprite = newSprite;
				p = minimapObjectives.Find((HUDObjectiveObject x) => {return x.hudObject.id == o.id;});
				if(p != null)
				{
					im = p.icon;
					newSprite = screenObject.icon.sprite;
					p.coloredIcon.sprite = newSprite;
					im.sprite = newSprite;
				}
			}
			if(o.secondaryTexture != null && o.secondarySpriteID != o.secondaryTexture.GetInstanceID())
			{
				o.secondarySpriteID = GetSpriteID(o.secondaryTexture);
				screenObject.nearIcon.sprite = o.secondarySpriteID==-1 ? null : hudObjectSprites[o.secondarySpriteID];
			}
		}
		
		// Recorded last so the next frame can detect the camera being lost.
		hadCamera = theCamera != null;
    }
	
	public static void OnMatchOpened()
	{
		theInstance._OnMatchOpened();
	}
	
	/// <summary>
	/// Resets every HUD area for a new match and prepares state that later calls depend on.
	/// </summary>
	void _OnMatchOpened()
	{
		HideProgress(true);
		// ClearChat invokes chatCancelCallback, which must already be assigned.
		ClearChat();
		
		SetGameObjectActive(chatControl.gameObject, false);
		SetGameObjectActive(chatControl.gameObject, true);
		
		ClearKillFeed();
		ClearHitAndDeathIndicators();
		OnExitVehicle();
		ClearMessages();
		HideInteract(curInteractObject, true);
		// Created once and kept across matches, so existing name tags are reused by player id.
		if(playerNames == null)
		{
			playerNames = new HUDPlayerInfo[255];
		}
		ClearKillSplash();
		SetGameObjectActive(missionTrackingParent.gameObject, false);
		SetWeaponReticle(false, false, false, false, false);
		ClearScreenHudObjects();
		// Also creates the minimap pool on first call, which AddMinimapObjective needs.
		ClearMinimapObjectives();
		chatInput.text = emptyString;
		ClearHealthBars();
		ClearDamageDisplay();
	}
	
	/// <summary>
	/// Same clearing as OnBeginGame, through the static instance; chat is kept, unlike OnEndGame.
	/// </summary>
	public static void OnMatchClosed()
	{
		theInstance.ClearKillFeed();
		theInstance.ClearMessages();
		theInstance.ClearHitAndDeathIndicators();
		theInstance.OnExitVehicle();
		theInstance.HideInteract(theInstance.curInteractObject, true);
		theInstance.ClearKillSplash();
		theInstance.ClearHealthBars();
		theInstance.ClearDamageDisplay();
    }
	
	public void OnBeginGame()
	{
        ClearKillFeed();
		ClearMessages();
		ClearHitAndDeathIndicators();
		OnExitVehicle();
		HideInteract(curInteractObject, true);
		ClearKillSplash();
		ClearHealthBars();
		ClearDamageDisplay();
    }
	
	/// <summary>
	/// The same resets as OnBeginGame plus clearing chat.
	/// </summary>
	public void OnEndGame()
	{
        ClearChat();
        ClearKillFeed();
		ClearMessages();
		ClearHitAndDeathIndicators();
		OnExitVehicle();
		HideInteract(curInteractObject, true);
		ClearKillSplash();
		ClearHealthBars();
		ClearDamageDisplay();
    }
	
	/// <summary>
	/// Shows or hides the whole HUD. The raycaster is disabled in both cases, the chat scroll goes
	/// to its bottom (0), and the large map and player list are hidden every time.
	/// </summary>
	public static void SetVisible(bool b)
	{
		theInstance.parentCanvas.enabled = b;
        theInstance.scaler.enabled = b;
		theInstance.chatControl.verticalNormalizedPosition = 0;
		theInstance.raycaster.enabled = false;
		theInstance.HideLargeMap();
		theInstance.SetPlayerListVisible(false);
		theInstance.statsText.enabled = b;
	}
	
	public static bool IsVisible()
	{
		return theInstance.parentCanvas.enabled;
	}
	
	/// <summary>
	/// Each panel is switched only when its current active state differs; showMessages controls the
	/// event progress panel.
	/// </summary>
	public void SetVisibleStates(bool showMinimap, bool showGameInfo, bool showMessages, bool showConsumables, bool showKillFeed, bool showRewards, bool showPlayerInfo, bool showChat, bool showObjectives, bool showMissions)
	{
		if(minimapParent.gameObject.activeSelf != showMinimap)
		{
		    minimapParent.gameObject.SetActive(showMinimap);
        }
		if(gameInfoParent.gameObject.activeSelf != showGameInfo)
		{
			gameInfoParent.gameObject.SetActive(showGameInfo);
		}
		if (eventProgressParent.gameObject.activeSelf != showMessages)
		{
			eventProgressParent.gameObject.SetActive(showMessages);
		}
		if(itemBarParent.gameObject.activeSelf != showConsumables)
		{
			itemBarParent.gameObject.SetActive(showConsumables);
		}
		if(killFeedParent.gameObject.activeSelf != showKillFeed)
		{
			killFeedParent.gameObject.SetActive(showKillFeed);
		}
		if(playerInfoParent.gameObject.activeSelf != showPlayerInfo)
		{
			playerInfoParent.gameObject.SetActive(showPlayerInfo);
		}
		if(chatParent.gameObject.activeSelf != showChat)
		{
			chatParent.gameObject.SetActive(showChat);
		}
		if (screenObjectiveParent.gameObject.activeSelf != showObjectives)
		{
			screenObjectiveParent.gameObject.SetActive(showObjectives);
		}
	}
	
	/// <summary>
	/// Linear scan by texture instance id; on a miss it creates a sprite covering the whole
	/// texture, caches it and returns its index. The first new texture returns 0, and the cache
	/// never shrinks.
	/// </summary>
	public int GetSpriteID(Texture2D tex)
	{
		int i = hudObjectSprites.Count;
		for(int j = 0; j < i; j++)
		{
			if(hudObjectSprites[j].texture.GetInstanceID() == tex.GetInstanceID())
			{
				return j;
			}
		}
		hudObjectSprites.Add(Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(tex.width/2, tex.height/2)));
		return hudObjectSprites.Count-1;
	}
	
	public void SetMatchTime(int totalSeconds, float remainingSeconds)
	{
		matchTotalTime = totalSeconds;
		matchTime = remainingSeconds;
	}
	
	/// <summary>
	/// The match timer turns red while ending is true and white otherwise.
	/// </summary>
	public void UpdateMatchTimer(string timer, bool ending=false)
	{
        SetText(matchTimer, timer);
		if(ending)
		{
			matchTimer.color = Color.red;
		}
		else
		{
			matchTimer.color = Color.white;
		}
	}
	
	public void UpdateStats(int distance, int ping, float fps)
	{
        // Parts are joined without separators: distance 120, ping 45 and fps 59.5 give "120mPing:
        // 45FPS: 59.50", and a distance of 0 drops the distance part.
        SetText(statsText, (distance>0 ? distance.ToString()+"m" : string.Empty) + "Ping: "+ping+"FPS: "+fps.ToString("F2"));
	}
	
	public void UpdateStats(string stats)
	{
        SetText(statsText, stats);
	}
	
	/// <summary>
	/// Toggles the GameObject, not the Text component that SetVisible switches.
	/// </summary>
	public void SetStatsEnabled(bool b)
	{
		statsText.gameObject.SetActive(b);
	}
	
	/// <summary>
	/// Writes into the next ring row and moves it last among its siblings so it shows as newest.
	/// info, colors and teamIDs are parallel, texts past info.Length are hidden, and teamIDs must
	/// lie from -1 to 1 to index the outline colors. With 4 rows the fifth call overwrites the
	/// first.
	/// </summary>
	public void AddKillFeed(string[] info, Color[] colors, int[] teamIDs)
	{
		HUDKillFeedLine line = killFeedLines[nextKillLine];
		for(int i = line.texts.Length - 1; i >= 0; i--)
		{
			if(i >= info.Length)
			{
				SetGameObjectActive(line.texts[i].gameObject, false);
			}
			else
			{
				SetGameObjectActive(line.texts[i].gameObject, true);
				SetText(line.texts[i], info[i]);
				line.texts[i].color = colors[i];
				line.shadows[i].effectColor = HUDKillFeedLine.outlineColors[teamIDs[i]+1];
			}
		}
		SetGameObjectActive(line.gameObject, true);
		line.gameObject.transform.SetAsLastSibling();
		nextKillLine = (nextKillLine+1)%killFeedLines.Length;
	}
	
	/// <summary>
	/// Hides every row and restarts the ring at row 0.
	/// </summary>
	public void ClearKillFeed()
	{
		for(int i = 0; i < killFeedLines.Length; i++)
		{
			SetGameObjectActive(killFeedLines[i].gameObject, false);
		}
		nextKillLine = 0;
	}

	/// <summary>
	/// Clamps to 0.64..1 for the HUD panels, screen markers and death markers, while curScale keeps
	/// the raw value for name tags made later; 0.5 gives panels at 0.64 but tags at 0.5.
	/// </summary>
	public void UpdateUIScale(float scale)
	{
		curScale = scale;
		scale = Mathf.Clamp(scale, .64f, 1);
		Vector3 theScale = new Vector3(scale,scale,1);
		minimapParent.localScale = theScale;
		itemBarParent.localScale = theScale;
		chatParent.localScale = theScale;
		playerInfoParent.localScale = theScale;
		eventProgressParent.localScale = theScale;
		missionTrackingParent.localScale = theScale;
		
		for(int i = 0; i < screenHUDObjects.Count; i++)
		{
			if(screenHUDObjects[i] != null)
			{
				screenHUDObjects[i].gameObject.transform.localScale = theScale;
			}
		}
		
		for(int i = 0; i < deathIndicatorObjects.Length; i++)
		{
			deathIndicatorObjects[i].rectTransform.localScale = theScale;
		}
	}
	
	/// <summary>
	/// Takes ownership of the prompt for o; null or empty text shows "[E]". Alpha is zeroed so the
	/// fade in starts from transparent.
	/// </summary>
	public void ShowInteract(object o, string msg)
	{
		curInteractObject = o;
		if(msg != null && msg != emptyString)
		{
			SetText(interactText, msg);
		}
		else
		{
			SetText(interactText, "[E]");
		}
		interactText.color *= new Color(1,1,1,0);
		interactFade = true;
		interactFadeIn = true;
		interactText.enabled = true;
	}
	
	/// <summary>
	/// A matching owner, by reference or Equals, starts a fade out; force hides the prompt at once
	/// and releases ownership whatever o is.
	/// </summary>
	public void HideInteract(object o, bool force)
	{
        if (curInteractObject != null)
        {
            if (curInteractObject == o || curInteractObject.Equals(o))
            {
                interactFade = true;
                interactFadeIn = false;
            }
        }
        if (force)
		{
			curInteractObject = null;
			interactText.enabled = false;
			interactFade = false;
		}
	}
	
	/// <summary>
	/// Starts the progress panel fading in; spriteID is an index from GetSpriteID, used for both
	/// icon layers.
	/// </summary>
	public void ShowProgress(float curProgress, int teamID, int spriteID, string letter)
	{
		progressFade = true;
		progressFadeIn = true;
		SetProgress(curProgress, teamID);
		team1PlayerCount.color = teamColors[0];
		team2PlayerCount.color = teamColors[1];
		objectiveIcon.sprite = hudObjectSprites[spriteID];
		objectiveFill.sprite = objectiveIcon.sprite;
		SetText(objectiveLetter, letter);
	}
	
	/// <summary>
	/// Any negative count hides both labels.
	/// </summary>
	public void SetProgressPlayerCount(int count1, int count2)
	{
		if(count1 > -1 && count2 > - 1)
		{
			team1PlayerCount.enabled = true;
			team2PlayerCount.enabled = true;
			SetText(team1PlayerCount, count1.ToString());
			SetText(team2PlayerCount, count2.ToString());
		}
		else
		{
			team1PlayerCount.enabled = false;
			team2PlayerCount.enabled = false;
		}
	}
	
	/// <summary>
	/// A team of 0 or less is white; team n tints from white toward teamColors[n-1] by progress, so
	/// 0.5 gives the halfway color. The icon fills 1-progress and the fill layer progress, so
	/// together they cover the whole icon.
	/// </summary>
	public void SetProgress(float progress, int teamID)
	{
		curProgressValue = progress;
		progressTeam = teamID;
		Color col = progressBar.color;
		if(progressTeam > 0)
		{
			col = Color.Lerp(Color.white, teamColors[progressTeam-1], curProgressValue);
		}
		else
		{
			col = Color.white;
		}
		progressFill.fillAmount = curProgressValue;
		progressFill.color = col;
		objectiveIcon.fillAmount = 1f-curProgressValue;
		objectiveFill.fillAmount = curProgressValue;
		objectiveFill.color = col;
		
		objectiveLetter.color = col*1.2f;
	}
	
	/// <summary>
	/// force snaps alpha to 0; otherwise alpha is set to 1 and fades out from there.
	/// </summary>
	public void HideProgress(bool force)
	{
		if(force)
		{
			progressGroup.alpha = 0;
			return;
		}
		progressGroup.alpha = 1;
		progressFade = true;
		progressFadeIn = false;
	}
	
	/// <summary>
	/// team is used directly as a teamColors index here (0 or 1), with -1 meaning no team and
	/// white.
	/// </summary>
	public void SetPlayerNameAndClass(string name, int playerClass, int team)
	{
        teamID = team;
        HUDPlayerInfo.playerTeam = team;
		SetText(playerName, name);
		playerIcon.sprite = classSprites[playerClass];
		if(team == -1)
		{
			Color white = Color.white;
			playerIcon.color = playerName.color = white;
		}
		else
		{
			Color teamCol = teamColors[teamID];
			playerIcon.color = playerName.color = teamCol;
		}
	}
	
	/// <summary>
	/// Messages are matched by a hash of the text taken before upper-casing. A repeat updates
	/// timer, color and persistence in place without moving to the front or restarting the fade.
	/// Colors are remapped: blue to team 1, red to team 2, and clear, which is also the default
	/// parameter, to white.
	/// </summary>
	public void PrintMessage(string msg, Color c = default(Color), float time = 3,bool persist = false)
	{
		int hash = Animator.StringToHash(msg);
        msg = msg.ToUpper();

        if (c == Color.blue)
            c = teamColors[0];
        else if (c == Color.red)
            c = teamColors[1];
        else if (c == Color.clear)
            c = Color.white;

        GameMessage m;
		for(int i = 0;i < gameMessages.Count;i++)
		{
			m = gameMessages[i];
			if(m.messageHash == hash)
			{
				m.timer = time;
				m.persistent = persist;
				m.color = c;
				return;
			}
		}
		
		m = new GameMessage();
		m.message = msg;
		m.messageHash = hash;
		m.color = c;
		m.timer = time;
		m.persistent = persist;
		// A new message goes to the front and is shown at once; the one it displaced waits behind
		// it.
		gameMessages.Insert(0,m);
		
		SetMessageText();
	}
	
	/// <summary>
	/// Shows the front message at zero alpha and starts the fade in.
	/// </summary>
	void SetMessageText()
	{
		if(gameMessages.Count > 0)
		{
			messageFade = true;
			messageFadeIn = true;
			SetText(messageText, gameMessages[0].message);
			messageText.color = new Color(gameMessages[0].color.r,gameMessages[0].color.g,gameMessages[0].color.b,0);
			messageText.enabled = true;
		}
	}
	
	/// <summary>
	/// Drops all queued messages and hides the text at once, without a fade.
	/// </summary>
	public void ClearMessages()
	{
		gameMessages.Clear();
		messageText.enabled = false;
		messageFade = false;
	}

	/// <summary>
	/// Grey 0.7 is darkened to 0.6 and white becomes that 0.7 grey. Lines are instantiated until
	/// chatHistory exist; after that the oldest is reused through nextChatMessage and moved to the
	/// bottom.
	/// </summary>
	public void AddChat(int senderID, string sender, string msg, Color color, ChatMessageType type)
	{
        if(color == new Color(0.7f,0.7f,0.7f,1))
        {
            color = new Color(0.6f,0.6f,0.6f,1);
        }
        else if (color == Color.white)
        {
            color = new Color(0.7f, 0.7f, 0.7f, 1);
        }
		ChatMessage c;
		GameObject g;
		
		if(chatMessages.Count < chatHistory)
		{
			c = new ChatMessage();
			g = Instantiate(chatLinePrefab);
			g.transform.SetParent(chatContent);
			g.transform.localScale = Vector3.one;
			
			c.messageObject = g;
			c.sender = g.transform.GetChild(0).GetComponent<Text>();
			c.message = g.transform.GetChild(1).GetComponent<Text>();
            if (chatObjects == null)
            {
                chatObjects = new List<GameObject>();
            }
			chatObjects.Add(g);
            if (chatMessages == null)
            {
                chatMessages = new List<ChatMessage>();
            }
            chatMessages.Add(c);
		}
		else
		{
			c = chatMessages[nextChatMessage];
			g = c.messageObject;
			nextChatMessage = (nextChatMessage+1)%chatHistory;
			g.transform.SetAsLastSibling();
		}
		c.senderID = senderID;
		// The ": " separator is added only when both sender and message are non-empty.
		if(sender != string.Empty && msg != string.Empty)
		{
			SetText(c.sender, sender + ": ");
		}
		else
		{
			SetText(c.sender, sender);
		}
		SetText(c.message, msg);
		c.type = type;
		switch(type)
		{
			case ChatMessageType.Message:
				c.sender.color = messageColors[0];
				c.message.color = color;
				break;
			case ChatMessageType.System:
				c.sender.color = messageColors[1];
				c.message.color = messageColors[1];
				break;
			case ChatMessageType.Award:
				c.sender.color = messageColors[2];
				c.message.color = messageColors[2];
				break;
			case ChatMessageType.Warning:
				c.sender.color = messageColors[3];
				c.message.color = messageColors[3];
				break;
			default:
				c.sender.color = messageColors[0];
				c.message.color = color;
				break;
		}
		SetGameObjectActive(g, true);
		
		// Sender width is measured with the GUIStyle on the name without the separator.
		c.sender.GetComponent<LayoutElement>().minWidth = chatStyle.CalcSize(new GUIContent(sender)).x;
		
		// Scroll position is set to vertPos and the scroll view's layout is marked for rebuild.
		chatControl.verticalNormalizedPosition = vertPos;
		LayoutRebuilder.MarkLayoutForRebuild((RectTransform)chatControl.transform);
    }
	
	/// <summary>
	/// Each call moves 2*scrollSensitivity divided by the content height in normalized units,
	/// clamped to 0..1; sensitivity 10 with 400 tall content gives 0.05.
	/// </summary>
	public void ScrollChat(bool up)
	{
		if(up && chatControl.verticalNormalizedPosition < 1)
		{
			chatControl.verticalNormalizedPosition = Mathf.Min(1, chatControl.verticalNormalizedPosition + 2*chatControl.scrollSensitivity/chatContent.sizeDelta.y);
		}
		else if(!up && chatControl.verticalNormalizedPosition > 0)
		{
			chatControl.verticalNormalizedPosition = Mathf.Max(0, chatControl.verticalNormalizedPosition - 2*chatControl.scrollSensitivity/chatContent.sizeDelta.y);
		}
	}
	
	/// <summary>
	/// Hides line objects without destroying them and resets nextChatMessage; chatMessages keeps
	/// its entries, so if the history had filled, new messages reuse lines from slot 0.
	/// </summary>
	public void ClearChat()
	{
        chatInput.text = emptyString;
        chatCancelCallback.Invoke();
        for(int i = 0; i < chatContent.childCount; i++)
        {
            SetGameObjectActive(chatContent.GetChild(i).gameObject, false);
        }
        nextChatMessage = 0;
    }

    /// <summary>
    /// Does nothing when no HUD instance exists.
    /// </summary>
    public static void AddKill(int targetType, int method, int curStreak, int rewardItem, int rewardItemCount)
	{
		if(theInstance == null)
		{
            return;
		}
		else
		{
			theInstance.m_AddKill(targetType, method, curStreak, rewardItem, rewardItemCount);
		}
	}

	/// <summary>
	/// Counts kills inside the streak window and picks banner background, text, font sizes and
	/// images. With a 5 s window, kills at 0, 3 and 7 s count 1, 2 and 3, because each kill
	/// restarts the window.
	/// </summary>
	void m_AddKill(int targetType, int method, int curStreak, int rewardItem, int rewardItemCount)
	{
		if(Time.time > streakTimer)
		{
			curKillCount = 1;
		}
		else
		{
			curKillCount++;
		}
		streakTimer = Time.time + streakTimerTime;
		// A targetType of 0 or out of range uses background 0.
		if(targetType > 0 && targetType < killBackgrounds.Length)
		{
			killBanner.sprite = killBackgrounds[targetType];
		}
		else
		{
			killBanner.sprite = killBackgrounds[0];
		}
		
		SetText(killCount, "x" + curKillCount);
		
		// Tiers from the top: at least killCount_Unstoppable, Rampage or Streak show the count and
		// streak text; from 4 up to the streak threshold the multi kill text; 3 and 2 triple and
		// double; a single kill uses the method text for methods 0 to 5 and index 5 otherwise.
		int streakIndex = 0;
		if(curKillCount >= killCount_Unstoppable)
		{
			killCount.enabled = true;
			killCount.fontSize = killCountFontSize + 3;
			streakIndex = 5;
			SetText(killText, killStrings[11]);
			killText.fontSize = streakFontSize+3;
		}
		else if(curKillCount >= killCount_Rampage)
		{
			killCount.enabled = true;
			killCount.fontSize = killCountFontSize + 2;
			streakIndex = 5;
			SetText(killText, killStrings[10]);
			killText.fontSize = streakFontSize+2;
		}
		else if(curKillCount >= killCount_Streak)
		{
			killCount.enabled = true;
			killCount.fontSize = killCountFontSize + 1;
			streakIndex = 4;
			SetText(killText, killStrings[9]);
			killText.fontSize = streakFontSize+1;
		}
		else if(curKillCount > 3)
		{
			killCount.enabled = false;
			killCount.fontSize = killCountFontSize;
			streakIndex = 3;
			SetText(killText, killStrings[8]);
			killText.fontSize = streakFontSize;
		}
		else
		{
			killCount.enabled = false;
			killCount.fontSize = killCountFontSize;
			streakIndex = curKillCount-1;
			killText.fontSize = streakFontSize;
			if(curKillCount == 3)
			{
				SetText(killText, killStrings[7]);
			}
			else if(curKillCount == 2)
			{
				SetText(killText, killStrings[6]);
			}
			else if(method >= 0 && method <= 5)
			{
				SetText(killText, killStrings[method]);
			}
			else
			{
				SetText(killText, killStrings[5]);
			}
		}
        
        // killImages is indexed by the kill count and capped at its last entry.
        if(curKillCount < killImages.Length)
        {
            killBlood.sprite = killImages[curKillCount];
        }
        else
        {
            killBlood.sprite = killImages[killImages.Length - 1];
        }
		
        // The method image and the second overlay show only for a method within killTypeImages.
        if(method > -1 && method < killTypeImages.Length)
        {
            killShotType.sprite = killTypeImages[method];
            SetGameObjectActive(killBlood2, true);
            SetGameObjectActive(killShotType.gameObject, true);
        }
        else
        {
            SetGameObjectActive(killBlood2, false);
            SetGameObjectActive(killShotType.gameObject, false);
        }

        // Restarts the banner animation in OnLateUpdate from transparent.
        killTimer = killDisplayTime;
		killBannerGroup.alpha = 0;
		if(!killBannerParent.gameObject.activeSelf)
		{
			SetGameObjectActive(killBannerParent.gameObject, true);
		}
    }
	
	public void ClearKillSplash()
	{
		SetGameObjectActive(killBannerParent.gameObject, false);
	}
	
	/// <summary>
	/// The list grows with the pool until full; after that nextHitDirection cycles and overwrites
	/// the oldest, and because both start at 0 after clearing, an entry and its image share an
	/// index. Each arrow starts transparent for the fade in.
	/// </summary>
	public void AddHitDirectionIndicator(Vector3 location)
	{
		if(hitDirections.Count < hitIndicatorObjects.Length)
		{
			hitDirections.Add(new HitDirection(location));
		}
		HitDirection h = hitDirections[nextHitDirection];
		h.timer = Time.time;
		h.location = location;
		hitIndicatorObjects[nextHitDirection].enabled = true;
		hitIndicatorObjects[nextHitDirection].color = new Color(1,1,1,0);
		nextHitDirection = (nextHitDirection+1)%hitIndicatorObjects.Length;
	}
	
	/// <summary>
	/// Same ring scheme as the hit arrows. Deaths on the local team start white and others dark
	/// red, both transparent for the fade in.
	/// </summary>
	public void AddDeathIndicator(Vector3 v, int _teamID)
	{
		if(deathIndicators.Count < deathIndicatorObjects.Length)
		{
			deathIndicators.Add(new DeathIndicator(v, _teamID));
		}
		
		DeathIndicator d = deathIndicators[nextDeathIndicator];
		d.teamID = _teamID;
		d.timer = Time.time;
		d.position = v;
		deathIndicatorObjects[nextDeathIndicator].enabled = true;
		if(_teamID == teamID)
		{
			deathIndicatorObjects[nextDeathIndicator].color = new Color(1, 1, 1, 0);
		}
		else
		{
			deathIndicatorObjects[nextDeathIndicator].color = new Color(0.6f, 0, 0, 0);
		}
		nextDeathIndicator = (nextDeathIndicator+1)%deathIndicatorObjects.Length;
	}
	
	/// <summary>
	/// Also hides every boost icon, not only the indicators.
	/// </summary>
	public void ClearHitAndDeathIndicators()
	{
		for(int i = 0; i < hitIndicatorObjects.Length; i++)
		{
			hitIndicatorObjects[i].enabled = false;
		}
		nextHitDirection = 0;
		hitDirections.Clear();
		
		for(int i = 0; i < deathIndicatorObjects.Length; i++)
		{
			deathIndicatorObjects[i].enabled = false;
		}
		nextDeathIndicator = 0;
		deathIndicators.Clear();

		for(int i = 0; i < boosts.Length; i++)
		{
			SetGameObjectActive(boosts[i].gameObject, false);
		}
	}
	
	/// <summary>
	/// Stationary: the health-plus-armor box replaces the health box; otherwise the player info
	/// panel hides. The passenger panel is the parent of the first passenger label.
	/// </summary>
	public void OnEnterVehicle(bool isStationary)
	{
		if(isStationary)
		{
			SetGameObjectActive(healthBox, false);
			SetGameObjectActive(healthArmorBox, true);
			SetGameObjectActive(playerInfoParent.gameObject, true);
		}
		else
		{
			SetGameObjectActive(playerInfoParent.gameObject, false);
		}
		SetGameObjectActive(vehiclePassengers[0].transform.parent.gameObject, true);
	}
	
	/// <summary>
	/// Names beyond the number of labels are not shown.
	/// </summary>
	public void OnVehiclePassengerChanged(string[] passengers)
	{
		for(int i = 0; i < vehiclePassengers.Length; i++)
		{
			if(i < passengers.Length)
			{
				vehiclePassengers[i].enabled = true;
				SetText(vehiclePassengers[i], passengers[i]);
			}
			else
			{
				vehiclePassengers[i].enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Restores the on-foot layout.
	/// </summary>
	public void OnExitVehicle()
	{
		SetGameObjectActive(healthBox, true);
		SetGameObjectActive(healthArmorBox, false);
		SetGameObjectActive(playerInfoParent.gameObject, true);
		SetGameObjectActive(vehiclePassengers[0].transform.parent.gameObject, false);
	}
	
	/// <summary>
	/// Keeps the arrays by reference for OnLateUpdate. Slots past items.Length or with a null item
	/// are hidden. A new sprite is built from the thumbnail only when updateItemSprites is true;
	/// otherwise the previous sprite stays.
	/// </summary>
	public void UpdateItemBar(ItemReference[] items, float[] timers, float[] cooldownTimes, bool updateItemSprites)
	{
		barItems = items;
		itemCooldowns = cooldownTimes;
		itemTimers = timers;
		for(int i = 0; i < itemObjects.Length; i++)
		{
			if(i >= items.Length || items[i] == null)
			{
				SetGameObjectActive(itemObjects[i].parent, false);
			}
			else
			{
				SetGameObjectActive(itemObjects[i].parent, true);
				itemObjects[i].icon.enabled = true;
				if(items[i].thumbnail != null)
				{
					Rect r = new Rect(0,0,items[i].thumbnail.width,items[i].thumbnail.height);
					if(updateItemSprites)
					{
						Sprite s = Sprite.Create(items[i].thumbnail, r, new Vector2(r.width/2f,r.height/2f));
						itemObjects[i].icon.sprite = s;
					}
				}
				SetText(itemObjects[i].count, "x" + items[i].count);
				if(Time.time < timers[i])
				{
					float f = timers[i]-Time.time;
					SetText(itemObjects[i].cooldown, Mathf.CeilToInt(f).ToString());
					itemObjects[i].cooldownTimer.fillAmount = f/itemCooldowns[i];
				}
				else
				{
					SetText(itemObjects[i].cooldown, emptyString);
					itemObjects[i].cooldownTimer.fillAmount = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Replaces only the end times; counts and sprites stay as they are.
	/// </summary>
	public void UpdateItemTimers(float[] timers)
	{
		itemTimers = timers;	
	}
	
	/// <summary>
	/// Checked against barItems, so UpdateItemBar must have run; the count is written into the
	/// stored item as well.
	/// </summary>
	public void UpdateConsumableCount(int slotID, int count)
	{
		if(slotID < 0 || slotID >= barItems.Length)
		{
			Debug.LogError("UpdateConsumableCount: slot out of range ("+slotID+")");
			return;
		}
		barItems[slotID].count = count;
		SetText(itemObjects[slotID].count, "x" + count);
	}

	/// <summary>
	/// A null array hides all boost icons. Each call builds a new sprite for every boost with a
	/// thumbnail and resets its color to white; OnLateUpdate then tints and pulses it from
	/// boostExpirations.
	/// </summary>
	public void UpdateBoosts(ItemReference[] boostItems, int[] timers)
	{
		activeBoosts = boostItems;
		boostExpirations = timers;
		if(activeBoosts == null)
		{
			foreach(Image activeBoost in boosts)
			{
				if(activeBoost.gameObject.activeSelf)
				{
					SetGameObjectActive(activeBoost.gameObject, false);
				}
			}
			return;
		}
		else
		{
			for(int i = 0; i < boosts.Length; i++)
			{
				if(i < activeBoosts.Length)
				{
					if(activeBoosts[i] == null)
					{
						if(boosts[i].gameObject.activeSelf)
						{
							SetGameObjectActive(boosts[i].gameObject, false);
						}
					}
					else
					{
						if(activeBoosts[i].thumbnail != null)
						{
							int w = activeBoosts[i].thumbnail.width;
							int h = activeBoosts[i].thumbnail.height;
							boosts[i].sprite = Sprite.Create(activeBoosts[i].thumbnail, new Rect(0,0,w,h), new Vector2(w/2,h/2));
                        }

                        boosts[i].color = Color.white;
						if(!boosts[i].gameObject.activeSelf)
						{
							SetGameObjectActive(boosts[i].gameObject, true);
						}
					}
				}
				else if(boosts[i].gameObject.activeSelf)
				{
					SetGameObjectActive(boosts[i].gameObject, false);
				}
			}
		}
        System.GC.Collect();
    }

    /// <summary>
    /// lastTime is a Time.time stamp. Within one frame of it the icon is shown white with a green
    /// outline; up to 3 s after it fades from red to clear, e.g. color (0.5, 0, 0, 0.5) and outline
    /// alpha 0.25 at 1.5 s; after that it hides.
    /// </summary>
    public void UpdateMobileSpawnTimer(float lastTime)
    {
        if(Time.time - lastTime < Time.deltaTime)
        {
            if(!mobileSpawn.gameObject.activeSelf)
            {
                SetGameObjectActive(mobileSpawn.gameObject, true);
                mobileSpawn.color = Color.white;
                mobileSpawnOutline.effectColor = new Color(0,1,0,0.5f);
            }
        }
        else if (Time.time - lastTime < 3)
        {
            mobileSpawn.color = Color.Lerp(Color.red, Color.clear, (Time.time - lastTime) / 3);
            mobileSpawnOutline.effectColor = new Color(1, 0, 0, mobileSpawn.color.a*0.5f);
        }
        else if(mobileSpawn.gameObject.activeSelf)
        {
            SetGameObjectActive(mobileSpawn.gameObject, false);
        }
    }
	
	/// <summary>
	/// Restores the previous slot's normal look, then highlights the new one; -1 selects nothing.
	/// remaining is reset so a running cooldown text is rewritten on the next frame.
	/// </summary>
	public void SetSelectedItem(int selected)
	{
		Debug.LogWarning("setting selected slot "+selected);
		if(selectedItemSlot != -1)
		{
			itemObjects[selectedItemSlot].selectedBG.enabled = false;
			itemObjects[selectedItemSlot].selectedMask.enabled = false;
			itemObjects[selectedItemSlot].icon.color = new Color(0.95f,0.95f,0.95f,1);
			itemObjects[selectedItemSlot].keyBG.enabled = false;
			itemObjects[selectedItemSlot].countBG.enabled = false; itemObjects[selectedItemSlot].count.color = new Color32(220,220,220,255);
			itemObjects[selectedItemSlot].key.color = Color.black;
			itemObjects[selectedItemSlot].remaining = -1;
		}
		selectedItemSlot = selected;
		if(selectedItemSlot != -1)
		{
			itemObjects[selectedItemSlot].selectedBG.enabled = true;
			itemObjects[selectedItemSlot].selectedMask.enabled = true;
			itemObjects[selectedItemSlot].icon.color = Color.black;
			itemObjects[selectedItemSlot].keyBG.enabled = true;
			itemObjects[selectedItemSlot].countBG.enabled = true;
			itemObjects[selectedItemSlot].key.color = Color.white; itemObjects[selectedItemSlot].count.color = Color.black;
			itemObjects[selectedItemSlot].remaining = -1;
		}
	}
	
	/// <summary>
	/// The map image is square with a side equal to the larger rect dimension, so 800x600 gives
	/// 800x800, and is rotated by -rotation degrees around z; the minimap hides while it shows.
	/// </summary>
	public void ShowLargeMap(Texture mapTex, Rect mapRect, float rotation)
	{
		largeMapParent.rectTransform.sizeDelta = mapRect.size;
		
		largeMapObject.rectTransform.sizeDelta = new Vector2(Mathf.Max(mapRect.width, mapRect.height), Mathf.Max(mapRect.width, mapRect.height));
		Vector3 euler = largeMapObject.rectTransform.eulerAngles;
		euler.z = -rotation;
		largeMapObject.rectTransform.eulerAngles = euler;
		
		largeMapObject.texture = mapTex;
		SetGameObjectActive(largeMapParent.gameObject, true);
		SetGameObjectActive(minimapParent.gameObject, false);
	}
	
	public void HideLargeMap()
	{
		SetGameObjectActive(largeMapParent.gameObject, false);
		SetGameObjectActive(minimapParent.gameObject, true);
	}
	
	/// <summary>
	/// More than one round shows the round panel. With several teams each score bar up to the team
	/// count shows in its team color at zero; otherwise only the first bar shows, in grey. The
	/// player list layout follows the team count and starts transparent.
	/// </summary>
	public void SetGameMode(int teams, int rounds, string roundText="")
	{
		teamCount = teams;
		if(rounds > 1)
		{
			SetGameObjectActive(roundObject, true);
			SetText(roundInfo, roundText);
		}
		else
		{
			SetGameObjectActive(roundObject, false);
		}
		
		if(teams > 1)
		{
			for(int i = 0; i < scores.Length; i++)
			{
				if(i < teams)
				{
					SetGameObjectActive(scoreBars[i], true);
					scoreFills[i].fillAmount = 0;
					scoreFills[i].color = teamColors[i];
					SetText(scores[i],"0");
				}
				else
				{
					SetGameObjectActive(scoreBars[i], false);
				}
			}
		}
		else
		{
			SetGameObjectActive(scoreBars[0], true);
			scoreFills[0].fillAmount = 0;
			scoreFills[0].color = new Color(.69f,.69f,.69f,1);
			for(int i = 1; i < scores.Length; i++)
			{
				SetGameObjectActive(scoreBars[i], false);
			}
		}
		
		if(teams > 1)
		{
			SetGameObjectActive(NoTeamList.gameObject, false);
			SetGameObjectActive(Team1List.gameObject, true);
			SetGameObjectActive(Team2List.gameObject, true);
		}
		else
		{
			SetGameObjectActive(NoTeamList.gameObject, true);
			SetGameObjectActive(Team1List.gameObject, false);
			SetGameObjectActive(Team2List.gameObject, false);
		}
		
		playerListAlpha.alpha = 0;
	}
	
	/// <summary>
	/// scoresValues and scorePercent are parallel and may be shorter than the score arrays.
	/// </summary>
	public void UpdateScores(int[] scoresValues, float[] scorePercent)
	{
		for(int i = 0; i < scoresValues.Length; i++)
		{
			SetText(scores[i], scoresValues[i].ToString());
			scoreFills[i].fillAmount = scorePercent[i];
		}
	}
	
	/// <summary>
	/// Clears indicators, chat, feed, messages, kill banner, health bars and damage numbers,
	/// leaving the vehicle layout and interact prompt as they are.
	/// </summary>
	public void ResetHUD()
	{
        ClearHitAndDeathIndicators();
        ClearChat();
		ClearKillFeed();
		ClearMessages();
		ClearKillSplash();
		ClearHealthBars();
		ClearDamageDisplay();
    }

    /// <summary>
    /// keys needs at least one entry per item slot.
    /// </summary>
    public void SetItemBindings(string[] keys)
    {
        for (int i = 0; i < itemObjects.Length; i++)
        {
            SetText(itemObjects[i].key, keys[i]);
        }
    }

    //----SCREEN NAMES

    public void OnPlayerJoined(int id, int role, int team, int pClass, string name, string clan, int level)
    {
        // Creates a name tag the first time an id joins and reuses it afterwards; it starts hidden
        // with its chat cleared and is scaled by the unclamped curScale. Needs playerNames from
        // _OnMatchOpened.
        HUDPlayerInfo n;
        Vector3 playerNameScale = new Vector3(curScale, curScale, 1);

        if (playerNames[id] == null)
        {
            playerNames[id] = Instantiate(playerNamePrefab);
            playerNames[id].transform.SetParent(playerNameParent);
            playerNames[id].transform.localScale = Vector3.one;
        }

        n = playerNames[id];
		n.Set(id, role, team, classSprites[pClass], name, clan, level);
        n.SetFriendly();
        n.SetScale(playerNameScale);
        n.SetVisible(0);
        n.SetChat(string.Empty);

        playerNames[id] = n;
    }

    /// <summary>
    /// Hides the tag without destroying it, so a rejoining id reuses it.
    /// </summary>
    public void OnPlayerLeft(int id)
    {
        if(playerNames[id] != null)
        {
            playerNames[id].SetVisible(0);
            playerNames[id].SetChat(string.Empty);
        }
    }

    /// <summary>
    /// Converts viewport to centered canvas coordinates with a 30 unit lift, more than the 10 used
    /// for other markers.
    /// </summary>
    public void UpdatePlayerScreenPosition(int id, Vector3 worldPos)
    {
        if(playerNames[id] != null && theCamera != null)
        {
            Vector3 pos = theCamera.WorldToViewportPoint(worldPos);
            pos = new Vector3(pos.x * theTransform.sizeDelta.x - theTransform.sizeDelta.x / 2, pos.y * theTransform.sizeDelta.y - theTransform.sizeDelta.y / 2 + 30, pos.z);
            playerNames[id].SetPosition(pos);
        }
    }

    public void UpdatePlayerVisibility(int id, int visibleLevel)
    {
        if(playerNames[id] != null)
        {
            playerNames[id].SetVisible(visibleLevel);
        }
    }
	
	public void SetPlayerInvincibleState(int id, bool invincible)
	{
		if(playerNames[id] != null)
		{
			playerNames[id].SetInvincible(invincible);
		}
	}

    /// <summary>
    /// Sets the local team used for colors and refreshes every existing tag through SetFriendly.
    /// </summary>
    public void UpdatePlayerNamesByTeam(int team)
    {
        teamID = team;
        HUDPlayerInfo.playerTeam = team;
        foreach (HUDPlayerInfo n in playerNames)
        {
            if (n != null)
            {
                if (team == -1)
                {
                    n.SetFriendly();
                }
                else
                {
                    n.SetFriendly();
                }
            }
        }
    }

    /// <summary>
    /// The second argument goes to health2, the text in the health-plus-armor box.
    /// </summary>
    public void SetPlayerHealth(string healthPercent, string armorPercent)
    {
        SetText(health, healthPercent);
        SetText(health2, armorPercent);
    }

	public void SetPlayerAmmo(string current, string remain)
    {
        SetText(ammoCurrent, current);
        SetText(ammoRemaining, remain);
    }
	
    /// <summary>
    /// Sprites are looked up for both weapon types even when a weapon is absent, so both must be
    /// valid indices.
    /// </summary>
    public void SetWeaponsEnabled(bool hasPrimaryWeapon, bool hasSecondaryWeapon, int primaryWeaponType, int secondaryWeaponType)
    {
        if(weapon1.gameObject.activeSelf != hasPrimaryWeapon)
        {
            SetGameObjectActive(weapon1.gameObject, hasPrimaryWeapon);
        }
        if(weapon2.gameObject.activeSelf != hasSecondaryWeapon)
        {
            SetGameObjectActive(weapon2.gameObject, hasSecondaryWeapon);
        }

        Sprite newSprite = weaponSprites[primaryWeaponType];
        weapon1.sprite = weapon1Fill.sprite = newSprite;
        newSprite = weaponSprites[secondaryWeaponType];
        weapon2.sprite = weapon2Fill.sprite = newSprite;
    }
    
	public void SetWeaponReload(float primary, float secondary)
    {
        weapon1Fill.fillAmount = primary;
        weapon2Fill.fillAmount = secondary;
    }

    /// <summary>
    /// Sets the box minimum width to both widths plus 3 units of padding per side and pulls the
    /// current ammo text's right edge in by the second width less 3; widths 40 and 30 give 76 and
    /// -27.
    /// </summary>
    public void UpdateAmmoBox(float[] widths)
    {
        int p = 3;
        ammoBox.GetComponent<LayoutElement>().minWidth = widths[0] + widths[1] + p*2;
        ammoCurrent.rectTransform.offsetMax = new Vector2(-widths[1] + p, ammoCurrent.rectTransform.offsetMax.y);
    }

	/// <summary>
	/// In a vehicle only the hit and no-shoot markers show, independent of reticle. On foot the
	/// markers need reticle, the scope needs zoom and a sprite, and the four cross lines need
	/// reticle without zoom.
	/// </summary>
	public void SetWeaponReticle(bool vehicle, bool zoom, bool hit, bool noShoot, bool reticle)
    {
        if(vehicle)
        {
            bottomReticle.enabled = topReticle.enabled = rightReticle.enabled = leftReticle.enabled = scopeTex.enabled = false;
            hitMarker.enabled = hit;
            noShootMarker.enabled = noShoot;
            scopeTex.enabled = false;
        }
        else
        {
            hitMarker.enabled = hit && reticle;
            noShootMarker.enabled = noShoot && reticle;
            scopeTex.enabled = zoom && scopeTex.sprite != null;
            bottomReticle.enabled = topReticle.enabled = rightReticle.enabled = leftReticle.enabled = (reticle && !zoom);
        }
    }

	/// <summary>
	/// pos is in screen pixels from the bottom-left; subtracting half the screen gives an offset
	/// from the center, so the center of 1920x1080 maps to (0, 0). Pixel offsets fit because
	/// reticleParent is scaled by the inverse canvas scale.
	/// </summary>
	public void SetReticlePosition(Vector2 pos)
	{
		Vector2 halfScreen = new Vector2(Screen.width/2,Screen.height/2);
		hitMarker.rectTransform.anchoredPosition = pos-halfScreen;
		noShootMarker.rectTransform.anchoredPosition = hitMarker.rectTransform.anchoredPosition;
	}

	/// <summary>
	/// Each cross line sits pixelSpread pixels from the center along its axis.
	/// </summary>
	public void UpdateCrosshairSpread(int pixelSpread, int reticleVerticalPosition)
	{
		leftReticle.rectTransform.anchoredPosition = new Vector2(-pixelSpread, 0);
		rightReticle.rectTransform.anchoredPosition = new Vector2(pixelSpread, 0);
		topReticle.rectTransform.anchoredPosition = new Vector2(0, -pixelSpread);
		bottomReticle.rectTransform.anchoredPosition = new Vector2(0, pixelSpread);
	}

    /// <summary>
    /// The sprite is rebuilt only when the texture changes. For a non-square texture w is the
    /// larger screen-to-texture ratio so it covers the screen: 1920x1080 with a 1024x512 scope
    /// gives w about 2.11 and 2160x1080 pixels, turned into canvas units by canvasInverseScale. A
    /// square texture uses the screen width for both sides.
    /// </summary>
    public void SetScopeTexture(Texture2D scope, bool scopeEnabled)
    {
        if (scope != null)
        {
            Sprite textureAsSprite;

            if(scopeTex.sprite == null || scopeTex.sprite.texture != scope)
            {
                scopeTex.sprite = null;
                textureAsSprite = Sprite.Create(scope, new Rect(0, 0, scope.width, scope.height), new Vector2(scope.width/2, scope.height/2));
                scopeTex.sprite = textureAsSprite;
            }

            float theDifference = 1f * scope.width / scope.height;
			float w = 1;
            if (theDifference > 1)
            {
				w = Mathf.Max(1f * Screen.width / scope.width, 1f * Screen.height / scope.height);
				scopeTex.rectTransform.sizeDelta = new Vector2(w*scope.width*canvasInverseScale, w*scope.height*canvasInverseScale);
            }
            else if (theDifference < 1)
            {
				w = Mathf.Max(1f * Screen.width / scope.width, 1f * Screen.height / scope.height);
				scopeTex.rectTransform.sizeDelta = new Vector2(w*scope.width*canvasInverseScale, w*scope.height*canvasInverseScale);
            }
            else
            {
                scopeTex.rectTransform.sizeDelta = new Vector2(canvasInverseScale * Screen.width, canvasInverseScale * Screen.width);
            }

            scopeTex.enabled = scopeEnabled;
        }
        else
        {
            scopeTex.sprite = null;
            scopeTex.enabled = false;
        }
    }

    /// <summary>
    /// Reuses a pooled marker or instantiates one, caching its RectTransform. Sprite ids index
    /// hudObjectSprites, -1 meaning none. Near and far parts stay hidden until
    /// OnScreenObjectChangedDistanceState picks one, and alpha stays 0 until UpdateScreenHudObject
    /// sets it. The marker is appended, so its index is the list count before the call.
    /// </summary>
    public void AddScreenHUDObject(BaseHUDObject ob)
    {
        HUDObjectiveObject hudO;
        if(availableScreenObjects.Count > 0)
        {
            hudO = availableScreenObjects.Dequeue();
        }
        else
        {
            hudO = Instantiate(hudObjectivePrefab);
            hudO.theTransform = hudO.GetComponent<RectTransform>();
            hudO.theTransform.SetParent(screenHudObjectParent.transform);
        }
        hudO.id = ob.id;
        hudO.hudObject = ob; 
        Image im = hudO.icon;
        Sprite sp = ob.primarySpriteID == -1 ? null : hudObjectSprites[ob.primarySpriteID];
        hudO.coloredIcon.sprite = sp;
        im.sprite = sp;

        hudO.nearIcon.sprite = ob.secondarySpriteID == -1 ? null : hudObjectSprites[ob.secondarySpriteID];
        SetText(hudO.letter, ob.letter);
        hudO.letter.enabled = !string.IsNullOrEmpty(ob.letter);

        SetGameObjectActive(hudO.gameObject, true);
        SetGameObjectActive(hudO.farGO, false);
        SetGameObjectActive(hudO.nearGO, false);
        RectTransform r = hudO.coloredIcon.rectTransform;
        Vector3 v = new Vector3(ob.scaleOnScreen, ob.scaleOnScreen, ob.scaleOnScreen);
        hudO.icon.rectTransform.localScale = v;
        r.localScale = v;

        hudO.SetAlpha(0);

        if(screenHUDObjects == null)
        {
            screenHUDObjects = new List<HUDObjectiveObject>();
        }
        screenHUDObjects.Add(hudO);
    }

    /// <summary>
    /// Removal shifts later markers down by one index.
    /// </summary>
    public void RemoveScreenHUDObject(int id)
    {
        int idx = screenHUDObjects.FindIndex((HUDObjectiveObject x) => { return x != null && x.id == id; });
        if (idx != -1)
        {
            RemoveScreenHUDObjectAt(idx);
        }
    }

    public void RemoveScreenHUDObjectAt(int idx)
    {
        if(idx >= 0 && idx < screenHUDObjects.Count)
        {
            HUDObjectiveObject hudO = screenHUDObjects[idx];
            screenHUDObjects.RemoveAt(idx);
            if (hudO != null)
            {
                SetGameObjectActive(hudO.gameObject, false);
                availableScreenObjects.Enqueue(hudO);
            }
        }
    }

    /// <summary>
    /// Returns every marker to the pool and empties the list.
    /// </summary>
    void ClearScreenHudObjects()
    {
        foreach(HUDObjectiveObject hudO in screenHUDObjects)
        {
            if (hudO != null)
            {
                SetGameObjectActive(hudO.gameObject, false);
                availableScreenObjects.Enqueue(hudO);
            }
        }
        if(screenHUDObjects != null)
        {
            screenHUDObjects.Clear();
        }
    }

    /// <summary>
    /// Never instantiates: with an empty pool it logs an exception and returns. An index of -1 or
    /// past the list appends; otherwise the icon goes in at that list position and the same sibling
    /// position.
    /// </summary>
    public void AddMinimapObjective(BaseHUDObject ob, int index=-1)
    {
		HUDObjectiveObject hudO;
        if (availableMinimapObjectives.Count > 0)
        {
            hudO = availableMinimapObjectives.Dequeue();
        }
        else
        {
			Debug.LogException(new NullReferenceException("Too many minimap objectives!"));
			return;
        }

        hudO.id = ob.id;
        hudO.hudObject = ob;
		Image im = hudO.icon;
		Sprite sp = ob.primarySpriteID == -1 ? null : hudObjectSprites[ob.primarySpriteID];
		hudO.coloredIcon.sprite = sp;
		im.sprite = sp;
		SetText(hudO.letter, ob.letter);
		hudO.letter.enabled = !string.IsNullOrEmpty(ob.letter);
        SetGameObjectActive(hudO.gameObject, true);
        if (index == -1 || index >= minimapObjectives.Count)
        {
            minimapObjectives.Add(hudO);
			if(index == -1 || index >= hudO.transform.parent.childCount)
			{
				hudO.transform.SetAsLastSibling();
			}
			else
			{
				hudO.transform.SetSiblingIndex(index);
			}
        }
        else
        {
            minimapObjectives.Insert(index, hudO);
			hudO.transform.SetSiblingIndex(index);
        }
    }

    public void RemoveMinimapObjective(int id)
    {
        int idx = minimapObjectives.FindIndex((HUDObjectiveObject x) => { return x != null && x.id == id; });
        if (idx != -1)
        {
            RemoveMinimapObjectiveAt(idx);
        }
    }

    /// <summary>
    /// The icon moves to the end of its siblings before hiding, keeping the remaining icons'
    /// sibling order in step with the list.
    /// </summary>
    public void RemoveMinimapObjectiveAt(int idx)
    {
        if(idx >= 0 && idx < minimapObjectives.Count)
        {
            HUDObjectiveObject hudO = minimapObjectives[idx];
			if(hudO != null)
			{
				hudO.transform.SetAsLastSibling();
				SetGameObjectActive(hudO.gameObject, false);
				availableMinimapObjectives.Enqueue(hudO);
			}
            minimapObjectives.RemoveAt(idx);
        }
    }

    /// <summary>
    /// Creates the pool on first use, then returns every listed icon to it.
    /// </summary>
    void ClearMinimapObjectives()
    {
        if (availableMinimapObjectives == null)
        {
            availableMinimapObjectives = new Queue<HUDObjectiveObject>();
        }
        for (int i = minimapObjectives.Count - 1; i >= 0; i--)
        {
            HUDObjectiveObject hudO = minimapObjectives[i];
			if(hudO != null)
			{
				hudO.transform.SetAsLastSibling();
				SetGameObjectActive(hudO.gameObject, false);
				availableMinimapObjectives.Enqueue(hudO);
			}
		}
        minimapObjectives.Clear();
    }

    /// <summary>
    /// curTeam is one-based: 0 gives a white fill, n uses teamColors[n-1]. Fill layers split by
    /// progress as in the progress panel, and a progress of exactly 1 tints the letter with the
    /// team color.
    /// </summary>
    public void UpdateMinimapObjective(BaseHUDObject ob, bool active)
    {
        HUDObjectiveObject hudO = minimapObjectives.Find((HUDObjectiveObject x) => { return x != null && x.id == ob.id; });
        if (hudO != null)
        {
            if (active != hudO.gameObject.activeSelf)
            {
                SetGameObjectActive(hudO.gameObject, active);
            }
            hudO.coloredIcon.fillAmount = ob.GetProgress();
            hudO.icon.fillAmount = 1f - ob.GetProgress();

            if ((int)ob.curTeam - 1 == -1)
            {
                hudO.coloredIcon.color = Color.white;
            }
            else
            {
                hudO.coloredIcon.color = teamColors[(int)ob.curTeam - 1];
            }

            if (ob.GetProgress() == 1)
            {
                hudO.letter.color = teamColors[(int)ob.curTeam - 1] * 1.2f;
            }
            else
            {
                hudO.letter.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Arrays are parallel to the minimapObjectives order, and here teams are zero-based with -1
    /// for none. Entries past activeStates.Length are left as they are.
    /// </summary>
    public void UpdateMinimapObjectives(bool[] activeStates, float[] progress, int[] teams)
    {
        int i = minimapObjectives.Count;
        HUDObjectiveObject hudO;
        for (int j = 0; j < i; j++)
        {
            if (j < activeStates.Length)
            {
                hudO = minimapObjectives[j];
                if (activeStates[j] != hudO.gameObject.activeSelf)
                {
                    SetGameObjectActive(hudO.gameObject, activeStates[j]);
                }
                hudO.coloredIcon.fillAmount = progress[j];
                hudO.icon.fillAmount = 1f - progress[j];

                if (teams[j] == -1)
                {
                    hudO.coloredIcon.color = Color.white;
                }
                else
                {
                    hudO.coloredIcon.color = teamColors[teams[j]];
                }

                if (progress[j] == 1)
                {
                    hudO.letter.color = teamColors[teams[j]] * 1.2f;
                }
                else
                {
                    hudO.letter.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// screenPosition is a viewport point, converted to centered canvas units plus 10 up and
    /// clamped to stay dim units from each edge, where dim is 30 times the marker scale.
    /// </summary>
    public void UpdateScreenHudObject(int index, bool active, float alpha, float progress, int team, string distanceLabel, Vector3 screenPosition)
    {
        if(index < 0 || index > screenHUDObjects.Count-1)
        {
            return;
        }

        // 1600 is 40 squared: within 40 units of the screen center alpha is multiplied by
        // ((d²/1600)*0.5+0.5)², giving 0.25 at the center and about 0.39 at 20 units.
        float distSqr = 1600f;
        Vector2 min = new Vector2(30, 30);
        Vector3 v;
        float dim;

        Vector3 halfScreenSize = theTransform.sizeDelta / 2f;

        if (active != screenHUDObjects[index].gameObject.activeSelf)
        {
            SetGameObjectActive(screenHUDObjects[index].gameObject, active);
        }

        // Fill amounts and the distance text are written only when they change.
        if (progress != screenHUDObjects[index].progress)
        {
            screenHUDObjects[index].coloredIcon.fillAmount = progress;
            screenHUDObjects[index].icon.fillAmount = 1f - progress;
            screenHUDObjects[index].progress = progress;
        }
        dim = 30 * screenHUDObjects[index].theTransform.localScale.x;

        // team is a zero-based teamColors index here, -1 for white.
        if (team == -1)
        {
            screenHUDObjects[index].coloredIcon.color = Color.white;
        }
        else
        {
            screenHUDObjects[index].coloredIcon.color = teamColors[team];
        }

        if (progress == 1)
		{
			screenHUDObjects[index].letter.color = teamColors[team]*1.2f;
            screenHUDObjects[index].distanceText.color = screenHUDObjects[index].nearIcon.color = screenHUDObjects[index].coloredIcon.color;
        }
		else
		{
			screenHUDObjects[index].letter.color = Color.white;
            screenHUDObjects[index].distanceText.color = screenHUDObjects[index].nearIcon.color = Color.white;
        }
		
        if(distanceLabel != screenHUDObjects[index].distance)
        {
            screenHUDObjects[index].distance = distanceLabel;
            SetText(screenHUDObjects[index].distanceText, distanceLabel);
        }

        v = screenPosition;
		v = new Vector3(v.x*theTransform.sizeDelta.x-halfScreenSize.x, v.y*theTransform.sizeDelta.y-halfScreenSize.y+10, v.z);
        v.x = Mathf.Clamp(v.x,-halfScreenSize.x+dim,halfScreenSize.x-dim);
        v.y = Mathf.Clamp(v.y, -halfScreenSize.y + dim, halfScreenSize.y - dim);
        screenHUDObjects[index].theTransform.anchoredPosition = v;
		float distsSqr = new Vector2(v.x,v.y).sqrMagnitude;
		if(distsSqr < distSqr)
		{
			distsSqr = distsSqr/distSqr*0.5f + 0.5f;
			alpha *= distsSqr*distsSqr;
		}
        screenHUDObjects[index].groupAlpha.alpha = alpha;
    }

    public void OnScreenObjectChangedActiveState(int index, bool active)
    {
        if(index >= 0 && index < screenHUDObjects.Count)
        {
            SetGameObjectActive(screenHUDObjects[index].gameObject, active);
        }
    }

    /// <summary>
    /// 2 hides the marker, 1 switches to the far look and any other value to the near look.
    /// </summary>
    public void OnScreenObjectChangedDistanceState(int index, int state)
    {
        if (index < 0 || index > screenHUDObjects.Count - 1)
        {
            return;
        }
        if (state == 2)
        {
            SetGameObjectActive(screenHUDObjects[index].gameObject, false);
        }
        else if (state == 1)
        {
            screenHUDObjects[index].SetFar();
        }
        else
        {
            screenHUDObjects[index].SetNear();
        }
    }

    /// <summary>
    /// Hides objective markers while zoomed and shows them otherwise, acting only when the state
    /// has to change.
    /// </summary>
    public void OnToggleZoom(bool zoom)
    {
        if(zoom == screenObjectiveParent.activeSelf)
        {
            SetGameObjectActive(screenObjectiveParent, !zoom);
        }
    }
	
	public void SetChatEnabled(bool b)
	{
		SetGameObjectActive(chatParent.gameObject, b);
	}
	
	/// <summary>
	/// Focusing shows the frame, input background and scroll bar and hides the placeholder; leaving
	/// clears the text and reverses all of that.
	/// </summary>
	public void SetChatTyping(bool b)
	{
		if(b)
		{
			chatInput.ActivateInputField();
            Graphic g = chatInput.targetGraphic;
            
            chatFrame.enabled = true;
            g.enabled = true;
            chatScrollThumb.enabled = true;
            chatScrollImage.enabled = true;
            chatInput.placeholder.enabled = false;
        }
		else
		{
			chatInput.DeactivateInputField();
			chatInput.text = emptyString;
            Graphic g = chatInput.targetGraphic;

            chatFrame.enabled = false;
            g.enabled = false;
            chatScrollThumb.enabled = false;
            chatScrollImage.enabled = false;
            chatInput.placeholder.enabled = true;
        }
	}
	
	/// <summary>
	/// Sends only when the text is non-empty and the "UIS" button is held; otherwise cancels. The
	/// field is cleared in both cases.
	/// </summary>
	public void OnEndChatEdit(string fieldName)
	{
        if (chatInput.text != string.Empty && Input.GetButton("UIS"))
        {
            chatMessageCallback.Invoke(chatMode, chatInput.text);
        }
        else
        {
            chatCancelCallback.Invoke();
        }
        chatInput.text = emptyString;
	}
	
	/// <summary>
	/// mode indexes chatColors, which has five entries.
	/// </summary>
	public void SetChatMode(int mode, string label)
	{
		chatMode = mode;
        SetText(chatModeLabel, label);
        chatModeLabel.color = chatColors[mode];
	}
	
	/// <summary>
	/// The coroutine moves the caret to the end of the text one frame later.
	/// </summary>
	public void SetChatText(string text)
	{
		chatInput.text = text;
		StartCoroutine(DeselectChat());
	}
	
	IEnumerator DeselectChat()
	{
		yield return null;
		chatInput.MoveTextEnd(false);
	}
	
	/// <summary>
	/// Takes effect at once and cancels any fade; hiding sets alpha 0 but leaves the parent active.
	/// </summary>
	public void SetPlayerListVisible(bool b)
	{
		int i = b ? 1 : 0;
		playerListFade = false;
		playerListAlpha.alpha = i;
		if(b)
		{
			SetGameObjectActive(playerListParent, true);
		}
	}
	
	/// <summary>
	/// Reverses the fade direction on each call; OnLateUpdate carries the fade out.
	/// </summary>
	public void TogglePlayerList()
	{
		playerListFade = true;
		playerListFadeOut = !playerListFadeOut;
	}

    /// <summary>
    /// The offset is a random point within 15 units, moved 20 down. When the previous number was
    /// for the same transform, or with no transform within about 0.32 units of the same point, it
    /// is advanced to 0.5 s so it starts drifting away. A label slot is taken round-robin.
    /// </summary>
    public void AddDamageDisplay(Transform tr, Vector3 pos, int damage, Color color)
    {
        CombatMessage m = new CombatMessage(tr, pos, null, damage.ToString(), color, ScreenDirection.Up);
        m.offset = UnityEngine.Random.insideUnitCircle * 15 - Vector2.up * 20;
		
		if(damageList.Count > 0)
		{
			CombatMessage last = damageList[damageList.Count-1];
			// && binds tighter than ||, so this reads as (tr set and same transform) or (no tr and
			// positions close).
			if(tr && last.transform == tr || !tr && (last.position - pos).sqrMagnitude < 0.1f)
			{
				if(last.time < 0.5f)
				{
					last.time = 0.5f;
				}
			}
		}
		
        m.id = curDamageDisplay;
        damageList.Add(m);
        Text t = damageObjects[curDamageDisplay];
        SetText(t, damage.ToString());
        t.color = color;

        SetGameObjectActive(t.gameObject, true);

        curDamageDisplay = (curDamageDisplay + 1) % damageObjects.Length;
    }

    /// <summary>
    /// Empties the list, hides every label and restarts the pool at slot 0.
    /// </summary>
    public void ClearDamageDisplay()
    {
        damageList.Clear();
        foreach (Text t in damageObjects)
        {
            SetGameObjectActive(t.gameObject, false);
        }
        curDamageDisplay = 0;
    }
    
    HUDHealthBar _hhb;
    /// <summary>
    /// Dead actors are ignored. An entry with the same spawnable id is refreshed instead of adding
    /// a second bar; otherwise the display takes the next pool slot round-robin and starts
    /// transparent.
    /// </summary>
    public void AddHealthBar(HealthBarDisplay hbd)
    {
        if(hbd.actor.GetHealth() <= 0)
        {
            return;
        }
        for(int i = 0; i < healthBars.Count; i++)
        {
            if(healthBars[i].spawnableID == hbd.spawnableID)
            {
                healthBars[i].Refresh(hbd.occupied);
                _hhb = healthBarObjects[hbd.objectIndex];
                _hhb.SetColor(hbd.occupied, hbd.healthPercent);
                return;
            }
        }
        healthBars.Add(hbd);
        hbd.objectIndex = curHealthBar;
        hbd.UpdateHealth();

        _hhb = healthBarObjects[curHealthBar];
        _hhb.spawnableID = hbd.spawnableID;
        _hhb.SetAlpha(0);
        _hhb.SetColor(hbd.occupied, hbd.healthPercent);
        SetGameObjectActive(_hhb.gameObject, true);
        curHealthBar = (curHealthBar + 1) % healthBarObjects.Length; 
    }

    /// <summary>
    /// Hides the first pool widget carrying that spawnable id.
    /// </summary>
    public void HideHealthBar(int spid)
    {
        HUDHealthBar h = Array.Find<HUDHealthBar>(healthBarObjects, delegate (HUDHealthBar x) { return x.spawnableID == spid; });
        if (h != null)
        {
            SetGameObjectActive(h.gameObject, false);
        }
    }

    /// <summary>
    /// Hides every widget and restarts the pool at slot 0.
    /// </summary>
    public void ClearHealthBars()
    {
        foreach (HUDHealthBar hhb in healthBarObjects)
        {
            SetGameObjectActive(hhb.gameObject, false);
        }
        curHealthBar = 0;
    }
    
    /// <summary>
    /// Converts a top-left origin point to a centered one with y up; on 1920x1080, (0, 0) becomes
    /// (-960, 540).
    /// </summary>
    public static Vector2 GetOffsetPosition(Vector2 v)
    {
        return new Vector2(v.x - Screen.width / 2, Screen.height / 2 - v.y);
    }

    public void ShowPlayerChat(int id, string chat)
    {
        if(playerNames[id] == null)
        {
            return;
        }
        playerNames[id].SetChat(chat);
    }

    /// <summary>
    /// SetActive is called only when the state differs.
    /// </summary>
    private void SetGameObjectActive(GameObject go, bool active)
    {
        if (go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    private void SetText(Text text, string str)
    {
        text.text = str;
    }

    private void SetFill(Image im, float fill)
    {
        im.fillAmount = fill;
    }

	public float GetScaleFactor()
	{
		return scaler.scaleFactor;
	}

    bool allowChat;
    /// <summary>
    /// Changes the placeholder only when the allowed state actually changes; when disallowed, the
    /// placeholder shows unless the field has focus.
    /// </summary>
    public void SetAllowChatInput(bool b)
    {
        if(b != allowChat)
        {
            Text t = (Text)chatInput.placeholder;
            if(b)
            {
                SetText(t, "Press [ENTER] or [RETURN] to chat");
                t.color = new Color32(220, 220, 220, 192);
            }
            else
            {
                SetText(t, "You must deploy to chat");
                t.color = Color.gray;
                t.enabled = !chatInput.isFocused;
            }
            allowChat = b;
        }
    }
}
