/*
 * Drives a menu with two views, one listing the player's achievements and one listing missions,
 * for either the local player or a profile being viewed. Show(state, list, remote) splits the
 * player's records into general, mission and medal lists and indexes them by achievement id in
 * byID, then Show(state) picks a view. Category, filter and toggle clicks set the cur* fields and
 * rebuild the rows through BuildDisplayList, which filters, sorts and reuses pooled row objects.
 * Selecting a row fills an expanded achievement card or the mission detail panel.
 * onAchievementChanged keeps the lists, the HUD and any open rows in step as progress arrives, so
 * the data must be loaded through Show before change events reach an open menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class AchievementViewController : INavigable {
	/// <summary>
	/// Set in Awake, and the static entry points use it directly, so any static call made before
	/// Awake has run cannot reach the instance.
	/// </summary>
	[System.NonSerialized]
	public static AchievementViewController instance;
	/// <summary>
	/// True while another player's profile is shown. Level checks then read profile XP, mission
	/// availability short-circuits, and change events are ignored.
	/// </summary>
	[System.NonSerialized]
	public static bool viewRemotePlayer;

	/// <summary>
	/// GetIcon indexes this array and clamps any out-of-range index to slot 0.
	/// </summary>
	public Sprite[] iconList;
	public Sprite[] genericIcons;

	/// <summary>
	/// Row templates that BuildDisplayList instantiates as it grows its pools; missions use the
	/// first, general achievements the second. OnLoggedIn instantiates the third once for each
	/// arena and game-mode button.
	/// </summary>
	public GameObject UIMissionPrefab;
	public GameObject UIAchievementPrefab;
	public GameObject UISubcategoryPrefab;
	public GameObject canvasObject;
	public RawImage canvasBackground;
	public RectTransform listParent;
	public GameObject achievementParent;
	public GameObject missionParent;
	public GameObject missionDetailParent;
	public GameObject missionDetailEmpty;
	public Scrollbar achievementScrollbar;
	public Scrollbar missionScrollbar;
	public RectTransform achievementContentParent;
	public RectTransform missionContentParent;
	public RectTransform categoryContentParent;
	public GameObject headerObject;
	public Text headerText;
	public UnityEngine.UI.Button achievementButton;
	public UnityEngine.UI.Button missionButton;
	public GameObject achievementListParent;
	public GameObject achievementTabsObj;
	public GameObject achievementSummaryParent;
	/// <summary>
	/// Each toggle array has three entries, handled in OnToggleValue: show both, completed only, or
	/// uncompleted only. Show and Init assume exactly three entries per array.
	/// </summary>
	public Toggle[] achievementToggles;
	public Toggle[] missionToggles;
	public UnityEngine.UI.Button missionStart;
	public UnityEngine.UI.Button missionStop;
	public UnityEngine.UI.Button missionLaunch;
	public Text noRepeat;
	public Text missionFilter1;
	public Text missionFilter2;

	/// <summary>
	/// The expanded card that temporarily takes the place of the selected achievement row. Awake
	/// gives it listIndex -2, so a click on the card itself reports -2 and collapses it.
	/// </summary>
	public UIAchievement selectedAchievement;
	private bool init;

	public GameObject saObjectiveLabel;
	public GameObject saObjectiveGroup;
	public GameObject saProgressParent;
	public ProgressContainer saProgress;

	/// <summary>
	/// The three panel slots for running missions. Awake gives them listIndex -4, -3 and -2, and
	/// adding 4 turns those back into slots 0 to 2.
	/// </summary>
	public UIAchievement[] activeMissions;
	public UnityEngine.UI.Button localPlayerButton;

	public Text playerName;
	public Text totalPoints;

	public Text title;
	public Text desc;
	public Text completed;
	public Text expiration;
	public Text timer;

	public Text[] objectives;
	public Image[] objectiveCheckmarks;

	public Text reward;
	public Text rewardItem;
	public Text rewardHPXP;

	//  needed because missions can't be included in original list
	[System.NonSerialized]
	public int selectedMissionID = -1;

	/// <summary>
	/// Slot 0 shows the overall total in UpdateSummary, and slots 1 to 5 show one achievement
	/// category each.
	/// </summary>
	public ProgressContainer[] progressBars;
	public UnityEngine.UI.Button[] categoryButtons;
	/// <summary>
	/// Indexed by category button position. A null entry means that category has no subcategory
	/// panel, and entries 1 and 2 get their children from OnLoggedIn.
	/// </summary>
	public GameObject[] subcategories;
	public Sprite[] buttonSprites;
	/// <summary>
	/// SetMissionItemState uses entries 0, 2, 3 and 4 for the normal, completed, failed and
	/// unavailable states. Entry 1 is kept for the selected highlight in SetMissionItemSelected.
	/// </summary>
	public Sprite[] missionSprites;
	public Sprite[] missionStateSprites;
	public Color[] missionStateColors;

	public UIDropdown filterDropdown;
	public UIDropdown subfilterDropdown;

	public Font regularFont;
	public Font boldFont;

	public Color[] barColors;
	public Color[] plateColors;
	public Color completedGreen = Color.green;

	/// <summary>
	/// Separate row pools for the two views. displayList points at whichever pool the last
	/// BuildDisplayList call used, so the state and visibility passes always act on the current
	/// view's rows.
	/// </summary>
	private List<UIAchievement> displayAchievements;
	private List<UIAchievement> displayMissions;
	private List<UIAchievement> displayList;

	private UIAchievement selected;
	/// <summary>
	/// Number of leading displayList rows filled by the last build. Pooled rows past it are
	/// inactive and hold stale data, so every per-row loop stops here.
	/// </summary>
	private int currentCount;

	private string _state;
	/// <summary>
	/// 0 while the achievements view is shown and 1 while the missions view is shown. Selection,
	/// toggles, item-info callbacks and change events all branch on it.
	/// </summary>
	private int stateID = 0;
	
	/// <summary>
	/// Index into categoryButtons. Position 0 is the summary page, so BuildDisplayList subtracts
	/// one to get the filter category. The last* copies let a handler detect a real change and
	/// reset the sub-selection.
	/// </summary>
	private int curCategory = 0;
	private int lastCategory = 0;
	
	private int curSubcategory = 0;
	private int lastSubcategory = -1;
	
	/// <summary>
	/// Holds an AchievementFilterCategory value, not a button position. Awake starts it at Mission,
	/// which GetFilteredAchievements treats as a filter that lets every mission through.
	/// </summary>
	private int curFilter = 0;
	private int lastFilter = 0;
	
	private int curSubfilter = 0;
	private int lastSubfilter = -1;

	private UnityEngine.UI.Button selectedCategory;
	private UnityEngine.UI.Button selectedSubcategory;

	private int categoryFilterID = 0;
	
	//  can be negative: see active missions
	private int selectedAchievementIdx = -1;
	private int selectedMissionIdx = -1;

	/// <summary>
	/// Completion toggle flags. UpdateCompletionVisibility reads the achievement pair in view 0 and
	/// the mission pair in view 1, as c1 for completed rows and c2 for uncompleted rows.
	/// </summary>
	private bool showCompletedMissions = false;
	private bool showUncompletedMissions = true;
	private bool showEarnedAchievements = true;
	private bool showInprogressAchievements = true;

	/// <summary>
	/// The player's records split by achievement type, in the order Show received them. byID gives
	/// each record's position in its own list.
	/// </summary>
	private List<PlayerAchievement> playerAchievements;
	private List<PlayerAchievement> playerMissions;
	private List<PlayerAchievement> playerMedals;

	/// <summary>
	/// Maps an achievement id to a position in whichever typed list holds that record. All three
	/// types share this one array and unset ids read 0, so every lookup checks both the bound and
	/// that the record found has the same id. For example, with byID[57] = 3, a lookup is used only
	/// if playerAchievements[3].achievement.id is 57. Ids must stay below 1000.
	/// </summary>
	private int[] byID = new int[1000];
	/// <summary>
	/// Maps a game-mode subcategory button position to a game mode id. It is built in the same
	/// order and with the same skip as the buttons and the subfilter dropdown, so the three line
	/// up.
	/// </summary>
	private int[] gameModeIDs;


	public override void Awake() {
		LogMgr.LogWarning("awake!" + this.gameObject.GetInstanceID());

		// singleton pattern
		if (instance != null && instance != this) {
			return;
		}
		instance = this;

		achievementScrollbar.value = 1f;
		missionScrollbar.value = 1f;

		displayList = new List<UIAchievement>();
		selected = null;
		
		selectedAchievementIdx = -1;
		selectedMissionIdx = -1;
		selectedMissionID = -1;
		
		for (int i = 0; i < subcategories.Length; i++) {
			if (subcategories[i]) {
				subcategories[i].SetActive(false);
			}
		}
		
		UIDropdown.AddOnSelectListener(OnDropdownSelect);

		missionFilter1.text = "ALL";
		missionFilter2.transform.parent.gameObject.SetActive(false);
		curFilter = (int)AchievementFilterCategory.Mission;

		// Marks the card so a click on it can be told apart from a click on a list row.
		selectedAchievement.listIndex = -2;

		canvasBackground.texture = FeatureManager.newMenuBackgroundImage.texture;

		for (int i = 0; i < progressBars.Length; i++) {
			// appID picks the color, and the value is clamped to the last entry so an app number
			// larger than the palette still gets a color.
			progressBars[i].fillImage.color = barColors[Mathf.Min(barColors.Length-1, FeatureManager.appID)];
		}
		for (int i = 0; i < categoryButtons.Length; i++) {
			categoryButtons[i].GetComponent<Image>().color = plateColors[Mathf.Min(plateColors.Length-1, FeatureManager.appID)];
		}
		saProgress.fillImage.color = barColors[Mathf.Min(barColors.Length-1, FeatureManager.appID)];

		activeMissions[0].listIndex = -4;
		activeMissions[1].listIndex = -3;
		activeMissions[2].listIndex = -2;

		init = false;
	}

	public override void OnStart() {
		headerObject.SetActive(false);

		achievementButton.gameObject.SetActive(false);
		missionButton.gameObject.SetActive(false);
		missionDetailParent.SetActive(false);
		missionDetailEmpty.SetActive(true);
	}

	/// <summary>
	/// Rebuilds the tooltip every frame the menu is shown. The tooltip is cleared first, then each
	/// UI element under the pointer that has a UITooltip writes its text in turn, so the last match
	/// in the raycast result order wins.
	/// </summary>
	public override void LateUpdate() {
		if (!showGUI) return;

		GUIControl.activeTooltip = string.Empty;
		if (EventSystem.current.IsPointerOverGameObject()) {
			PointerEventData pointer = new PointerEventData(EventSystem.current);
			pointer.position = Input.mousePosition;
			
			List<RaycastResult> raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointer, raycastResults);
			
			GameObject go = null;

			string gos = "gos: \n";
			foreach (RaycastResult raycast in raycastResults) {
				go = raycast.gameObject;
				
				UITooltip tooltip = go.GetComponent<UITooltip>();
				if (tooltip) {
					GUIControl.activeTooltip = tooltip.tooltip;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the default toggles: missions start on "uncompleted", achievements on "show all". These
	/// match the initial show* field values.
	/// </summary>
	public override void Init() {
		missionToggles[1].isOn = false;
		missionToggles[2].isOn = true;
		
		achievementToggles[0].isOn = true;
		achievementToggles[1].isOn = false;
		achievementToggles[2].isOn = false;
	}
	
	//  once we log in (with data now loaded) we can set up that category correctly
	public override void OnLoggedIn() {
		GameObject sub = null;
		for (int i = subcategories[1].transform.childCount-1; i >= 0; i--) {
			sub = subcategories[1].transform.GetChild(i).gameObject;
			Destroy(sub);
		}
		for (int i = subcategories[2].transform.childCount-1; i >= 0; i--) {
			sub = subcategories[2].transform.GetChild(i).gameObject;
			Destroy(sub);
		}

		for (int i = 0; i < ProgressionController.arenaProgression.Length; i++) {
			// Arena id 14 is skipped here and in PopulateSubfilter, so the button positions and
			// the dropdown entries stay in the same order.
			if (ProgressionController.arenaProgression[i].id == 14) {
				continue;
			}

			sub = Instantiate(UISubcategoryPrefab);
			sub.transform.SetParent(subcategories[1].transform);
			sub.transform.localScale = Vector3.one;
			sub.GetComponent<Image>().color = plateColors[Mathf.Min(plateColors.Length-1, FeatureManager.appID)];
			sub.GetComponent<UIButtonEvent>().buttonListener = OnSubcategoryButton;
			sub.name = sub.transform.GetChild(0).GetComponent<Text>().text = ProgressionController.arenaProgression[i].name;
		}

		// Sized to the full item count but filled only up to j, so slots after the last added mode
		// stay 0.
		gameModeIDs = new int[GameModeManager.items.Length];

		int j = 0;
		for (int i = 0; i < GameModeManager.items.Length; i++) {
			if (GameModeManager.items[i].id == 6) {
				continue;
			}
			
			sub = Instantiate(UISubcategoryPrefab);
			sub.transform.SetParent(subcategories[2].transform);
			sub.transform.localScale = Vector3.one;
			sub.GetComponent<Image>().color = plateColors[Mathf.Min(plateColors.Length-1, FeatureManager.appID)];
			sub.GetComponent<UIButtonEvent>().buttonListener = OnSubcategoryButton;
			sub.name = sub.transform.GetChild(0).GetComponent<Text>().text = GameModeManager.items[i].name;
			// Records the id at the button's position. GetFilteredAchievements reads this mapping
			// forward, and onSelectMission reverses it with IndexOf.
			gameModeIDs[j] = GameModeManager.items[i].id;
			j++;
		}
	}

	public static void SetVisible(bool b) {
		if (b)
			instance.Show();
		else
			instance.Hide();
	}
	public override void Show() {
		Show (_state);
	}
	/// <summary>
	/// Remembers the requested view in _state, falling back to the last one and then to
	/// "achievements". Before any data is loaded it routes through the list overload, which loads
	/// the data, sets init and calls back in here. Later calls rebuild the chosen view from the
	/// current category or filter.
	/// </summary>
	public override void Show(string state) {
		if (NavMenuViewController.getMenuState() != MenuState.Achievements) {
			NavMenuViewController.setMenuState(MenuState.Achievements);
		}
		
		if (string.IsNullOrEmpty(_state)) {
			_state = "achievements";
		}

		if (string.IsNullOrEmpty(state)) {
			state = _state;
		}
		_state = state;

		if (!init) {
			Show(state, AchievementController.playerAchievements);
		} else {
			canvasObject.SetActive(true);
			state = state.ToLower();
			if (state == "achievements") {
				stateID = 0;
				
				achievementParent.SetActive(true);
				missionParent.SetActive(false);
				
				selectedAchievement.gameObject.SetActive(false);
				// Re-clicks the current category button so the achievement rows are rebuilt with
				// the current selection.
				OnCategoryButton(categoryButtons[curCategory]);

				if (viewRemotePlayer) {
					playerName.text = LobbyController.GetProfilePlayerName();
				} else {
					playerName.text = ClientScript.playerName;
				}
				totalPoints.text = "TOTAL POINTS: " + GetTotalAchievementPoints();

				achievementButton.interactable = false;
				missionButton.interactable = true;
				UpdateViewButtons();
			} else if (state == "missions") {
				stateID = 1;

				achievementParent.SetActive(false);
				missionParent.SetActive(true);
				
				// Reapplies the current mission filter, which keeps its subfilter and rebuilds the
				// mission rows through OnSubfilterSelect.
				OnFilterSelect(curFilter);

				achievementButton.interactable = true;
				missionButton.interactable = false;
				UpdateViewButtons();
			}
			headerObject.SetActive(true);
			achievementButton.gameObject.SetActive(true);
			// Missions belong only to the local player, so the switch to them is hidden while a
			// profile is shown.
			missionButton.gameObject.SetActive(!viewRemotePlayer);
			headerText.text = state.ToUpper();
			
			// Assumes both toggle arrays hold at least three entries, and restyles every toggle
			// label to match its isOn state.
			for (int i = 0; i < 3; i++) {
				UpdateToggle(achievementToggles[i]);
				UpdateToggle(missionToggles[i]);
			}
			
			localPlayerButton.gameObject.SetActive(viewRemotePlayer);

			showGUI = true;
		}
	}

	public override void Show(string state, List<PlayerAchievement> list) {
		Show(state, list, false);
	}

	/// <summary>
	/// Loads a fresh set of records, for example the local player's or a viewed profile's, and
	/// indexes them by type. byID is recreated, so positions from an earlier load are dropped.
	/// Entries of any other type are ignored, and any id of 1000 or more does not fit in the index.
	/// </summary>
	public override void Show(string state, List<PlayerAchievement> list, bool remote) {
		viewRemotePlayer = remote;

		playerAchievements = new List<PlayerAchievement>(list.Count);
		playerMissions = new List<PlayerAchievement>(list.Count);
		playerMedals = new List<PlayerAchievement>(list.Count);

		PlayerAchievement pa = null;

		byID = new int[1000];
		
		for (int i = 0; i < list.Count; i++) {
			pa = list[i];
			if (pa.achievement.type == AchievementType.General) {
				byID[pa.achievement.id] = playerAchievements.Count;

				playerAchievements.Add(pa);
			} else if (pa.achievement.type == AchievementType.Mission) {
				byID[pa.achievement.id] = playerMissions.Count;

				playerMissions.Add(pa);
			} else if (pa.achievement.type == AchievementType.Medal) {
				byID[pa.achievement.id] = playerMedals.Count;

				playerMedals.Add(pa);
			}
		}

		init = true;

		Show(state);
	}

	public override void Hide() {
		canvasObject.SetActive(false);
		headerObject.SetActive(false);
		achievementButton.gameObject.SetActive(false);
		missionButton.gameObject.SetActive(false);

		showGUI = false;
	}

	public override bool IsOpen() {
		return showGUI;
	}

	public override string GetState() {
		return _state;
	}


	// below are the widget-driven functions to control the UI.

	private List<Achievement> GetFilteredAchievements(AchievementType type, AchievementFilterCategory filter, int subfilter) {
		LogMgr.LogWarning("getting filtered list for " + type + ", " + filter + ", " + subfilter);

		// hack for modes w/currently unusable filters
		if (filter == AchievementFilterCategory.Misc || filter == AchievementFilterCategory.Mission) {
			subfilter = -1;
		}
		// hack for modes w/ nonstandard filter indexing
		else if (filter == AchievementFilterCategory.GameMode) {
			// The game-mode dropdown position becomes a game mode id through gameModeIDs. For
			// example, if id 6 sits at index 1 of GameModeManager.items and is skipped, dropdown
			// position 1 maps to the id of the third item.
			subfilter = gameModeIDs[subfilter];
		}
		
		List<Achievement> filtered = new List<Achievement>(100);
		
		List<Achievement> list = null;
		int filterInt = -1;
		
		if (type == AchievementType.General) {
			list = AchievementController.achievements;
		} else if (type == AchievementType.Mission) {
			list = AchievementController.missions;
		} else {
			list = AchievementController.medals;
		}
		
		Achievement a = null;
		PlayerAchievement prereq = null;
		
		// Levels come from the viewed profile's XP or from the local reported XP. The same choice
		// is made again in the other level checks below.
		int playerLevel = viewRemotePlayer ? ProgressionController.getLevel(LobbyController.profileXP) : ProgressionController.getLevel(ClientScript.reportedxp);

		for (int i = 0; i < list.Count; i++) {
			a = list[i];

			// Entries not visible in profiles are shown only to roles of 4 and above.
			if (!a.visibleInProfile && LobbyController.role < 4) {
				continue;
			}
			
			// Arena entries are compared by arena index, not by id. All other categories compare
			// the raw subcategory value.
			if (a.filterCategory == AchievementFilterCategory.Arena) {
				filterInt = ProgressionController.getArenaIndex(a.filterSubcategory);
			} else if (a.filterCategory == AchievementFilterCategory.GameMode) {
				filterInt = a.filterSubcategory;
			} else {
				filterInt = a.filterSubcategory;
			}
			
			//  hide achievements with prereqs until prereqs are unlocked
			if (type == AchievementType.General && a.prerequisiteAchievementID != -1 && byID[a.prerequisiteAchievementID] < playerAchievements.Count) {
				prereq = playerAchievements[byID[a.prerequisiteAchievementID]];
				if (prereq != null && prereq.achievement.id != a.prerequisiteAchievementID) {
					prereq = null;
				}
				
				if (prereq == null || !prereq.IsCompleted) {
					continue;
				}
			}
			
			//  the mission filter shows all missions
			if (stateID == 1 && curFilter == (int)AchievementFilterCategory.Mission) {}
			else if (a.filterCategory != filter || filterInt == -1 || (filterInt != subfilter && subfilter != -1)) {
				continue;
			}
			
			//  level filter
			if ((viewRemotePlayer && a.minLevel > playerLevel) || (!viewRemotePlayer && a.minLevel > (playerLevel + 3)) || playerLevel > a.maxLevel) {
				continue;
			}

			// A mission with a prerequisite is kept only when that prerequisite evaluates as
			// available (-1) or blocked only by the active-mission limit (6).
			if (a.prerequisiteAchievementID != -1 && type == AchievementType.Mission) {
				Achievement pre = AchievementController.GetAchievement(a.prerequisiteAchievementID);
				if (pre != null) {
					PlayerAchievement ppa = null;
					if (byID[pre.id] < playerAchievements.Count)
						ppa = playerAchievements[byID[pre.id]];
					if (ppa != null && ppa.achievement.id != pre.id) {
						ppa = null;
					}

					int avail = GetMissionAvailability(pre, ppa, playerLevel);
					if (avail != -1 && avail != 6) {
						continue;
					}
				} else {
					LogMgr.LogError("Achievement with ID " + a.id + ":" + a.achievementName + " depends on a nonexistent achievement.");
					// Clears the dangling prerequisite on the shared Achievement object, so later
					// passes treat the entry as having none.
					a.prerequisiteAchievementID = -1;
				}
			}
			
			filtered.Add(list[i]);
		}

		return filtered;
	}
	
	/// <summary>
	/// Stable partition into four groups: completed, then available, then failed, then greyed.
	/// Available means the level is within range and any prerequisite is completed. Greyed means
	/// out of level range or a prerequisite not yet done. Input order is kept within each group.
	/// Lookups always use playerAchievements, whatever the entry's type.
	/// </summary>
	private List<Achievement> SortFilteredList(List<Achievement> list) {
		List<Achievement> compleated = new List<Achievement>();
		List<Achievement> inProgress = new List<Achievement>();
		List<Achievement> failed = new List<Achievement>();
		List<Achievement> greyed = new List<Achievement>();
		List<Achievement> sorted = new List<Achievement>();
		
		Achievement a = null;
		PlayerAchievement pa = null;
		PlayerAchievement prereq = null;
		
		//  sort so that achievements that are greyed are at the bottom
		int playerLevel = viewRemotePlayer ? ProgressionController.getLevel(LobbyController.profileXP) : ProgressionController.getLevel(ClientScript.reportedxp);

		for (int i = 0; i < list.Count; i ++) {
			a = list[i];

			// Unset ids read byID 0, so pa may be another entry's record at position 0. Unlike the
			// prerequisite check below, this lookup does not compare ids.
			if (byID[a.id] < playerAchievements.Count) {
				pa = playerAchievements[byID[a.id]];
			} else {
				pa = null;
			}
				
			//  completed at top
			if (pa != null && pa.IsCompleted) {
				compleated.Add(a);
			} else if (pa != null && pa.IsFailed) {
				failed.Add(a);
			} else if (a.prerequisiteAchievementID != -1) {
				if (byID[a.prerequisiteAchievementID] < playerAchievements.Count) {
					prereq = playerAchievements[byID[a.prerequisiteAchievementID]];
				} else {
					prereq = null;
				}
				if (prereq != null && prereq.achievement.id != a.prerequisiteAchievementID) {
					prereq = null;
				}
				
				//  then available achievements (with unlocked prerequisites)
				if (prereq != null && prereq.IsCompleted && (playerLevel >= a.minLevel && playerLevel <= a.maxLevel)) {
					inProgress.Add(a);
				}
				//  then future and locked (prereq and level) achievements
				else {
					greyed.Add(a);
				}
			} else {
				//   then available achievements (without prerequisites)
				if (playerLevel >= a.minLevel && playerLevel <= a.maxLevel) {
					inProgress.Add(a);
				}
				//  then future and locked (prereq and level) achievements
				else {
					greyed.Add(a);
				}
			}
		}
		
		sorted.AddRange(compleated);
		sorted.AddRange(inProgress);
		sorted.AddRange(failed);
		sorted.AddRange(greyed);

		return sorted;
	}
	
	
	//  this sets up the list of items to be displayed.
	private void BuildDisplayList(AchievementType type) {
		LogMgr.LogWarning("building display list for " + type + " from stack.");
		
		int catID = 0;
		int subcatID = 0;

		GameObject itemPrefab = null;
		RectTransform contentParent = null;
		
		if (type == AchievementType.General) {
			catID = curCategory;
			subcatID = curSubcategory;
			itemPrefab = UIAchievementPrefab;
			contentParent = achievementContentParent;
			displayList = displayAchievements;

			// Category button 0 is the summary, so button n filters on AchievementFilterCategory
			// value n-1.
			catID--;
		} else if (type == AchievementType.Mission) {
			catID = curFilter;
			subcatID = curSubfilter;
			itemPrefab = UIMissionPrefab;
			contentParent = missionContentParent;
			displayList = displayMissions;
			
			// Fills the three active-mission slots from the controller's active list, so they show
			// even when no list rows match.
			if (AchievementController.activeMissions.Count > 0) {
				activeMissions[0].FromMission(AchievementController.activeMissions[0].achievement);
				activeMissions[0].gameObject.SetActive(true);
			} else {
				activeMissions[0].gameObject.SetActive(false);
			}
			if (AchievementController.activeMissions.Count > 1) {
				activeMissions[1].FromMission(AchievementController.activeMissions[1].achievement);
				activeMissions[1].gameObject.SetActive(true);
			} else {
				activeMissions[1].gameObject.SetActive(false);
			}
			if (AchievementController.activeMissions.Count > 2) {
				activeMissions[2].FromMission(AchievementController.activeMissions[2].achievement);
				activeMissions[2].gameObject.SetActive(true);
			} else {
				activeMissions[2].gameObject.SetActive(false);
			}
		}
		
		List<Achievement> filtered = GetFilteredAchievements(type, (AchievementFilterCategory)catID, subcatID);
		
		filtered = SortFilteredList(filtered);
		
		UIAchievement item = null;
		
		if (displayList == null) {
			displayList = new List<UIAchievement>(filtered.Count);
		}
		
		// With nothing to show, every pooled row and the card are hidden and the selection is
		// dropped. The state, visibility and header passes are skipped.
		if (filtered == null || filtered.Count == 0) {
			LogMgr.LogWarning("no achievements to display (" + type + ")");
			
			for (int i = 0; i < displayList.Count; i++) {
				displayList[i].gameObject.SetActive(false);
			}
			
			selectedAchievement.gameObject.SetActive(false);
			selected = null;
			
			currentCount = 0;
		} else {
			currentCount = filtered.Count;

			//  stopwatch
			Stopwatch sw = new Stopwatch();
			sw.Start();

			int j = 0;
			PlayerAchievement pa = null;

			// i walks the filtered entries and j walks the rows. They differ only when a
			// multi-rank achievement adds a row, and every access after that uses j.
			for (int i = 0; i < currentCount; i++) {
				if (j >= displayList.Count) {
					item = Instantiate(itemPrefab).GetComponent<UIAchievement>();
					displayList.Add(item);

					item.transform.SetParent(contentParent);
					item.transform.localScale = Vector3.one;
				}
				
				if (type == AchievementType.General) {
					//  for every achievement with multiple ranks where rank > 1, display another box
					if (byID[filtered[i].id] < playerAchievements.Count && playerAchievements[byID[filtered[i].id]].achievement.id == filtered[i].id) {
						pa = playerAchievements[byID[filtered[i].id]];
						
						// An uncompleted multi-rank achievement past its first rank gets an extra
						// row for the rank just finished, then its current row. For example, three
						// entries where one is at rank 2 of 3 produce four rows, and currentCount
						// becomes 4.
						if (filtered[i].ranks.Length > 1 && pa != null && pa.Rank > 0 && !pa.IsCompleted) {
							displayList[j].FromAchievement(filtered[i], pa, pa.Rank-1);
							displayList[j].listIndex = j;
							displayList[j].gameObject.SetActive(true);
							j++;
							
							if (j >= displayList.Count) {
								item = Instantiate(itemPrefab).GetComponent<UIAchievement>();
								displayList.Add(item);
								
								item.transform.SetParent(contentParent);
								item.transform.localScale = Vector3.one;
							}
						}

						displayList[j].FromAchievement(filtered[i], pa);
					} else {
						displayList[j].FromAchievement(filtered[i], null);
					}
				} else {
					// Missions never add extra rows, so i and j are equal here.
					displayList[i].FromMission(filtered[i]);
				}
				
				displayList[j].listIndex = j;
				displayList[j].gameObject.SetActive(true);
				j++;
			}

			// Only now does currentCount hold the number of rows, which may be more than the
			// number of entries.
			currentCount = j;
			//  do this for the remainder of amount needed
			for (int i = currentCount; i < displayList.Count; i++) {
				displayList[i].gameObject.SetActive(false);
			}
			
			//  save the modified arrays.
			if (type == AchievementType.General) {
				displayAchievements = displayList;
			} else {
				displayMissions = displayList;
			}
			
			//  is there a player achievement?  PA objects will be stored per display type so we don't have to overwrite.
			List<PlayerAchievement> player = null;
			
			if (type == AchievementType.General) {
				player = playerAchievements;
			} else if (type == AchievementType.Mission) {
				player = playerMissions;
			}
			
			// Every row whose achievement matches a player record shows points for that row's own
			// rank, so an extra row shows points for the earlier rank. The check runs over the
			// whole pool, including inactive rows.
			if (player != null && player.Count > 0) {
				for (int i = 0; i < player.Count; i++) {
					for (int k = 0; k < displayList.Count; k++) {
						if (player[i].achievement.id == displayList[k].achievement.id) {
							if (displayList[k].points) {
								displayList[k].points.text = player[i].achievement.GetPoints(displayList[k].itemRank).ToString();
							}
						}
					}
				}
			}
			
			if (stateID == 0) {
				UpdateAchievementStates();
			} else if (stateID == 1) {
				UpdateMissionStates();
			}
			UpdateCompletionVisibility();

			if (viewRemotePlayer) {
				playerName.text = LobbyController.GetProfilePlayerName();
			} else {
				playerName.text = ClientScript.playerName;
			}
			totalPoints.text = "TOTAL POINTS: " + GetTotalAchievementPoints();
			
			//  stopwatch
			sw.Stop();
			LogMgr.Log("New List has " + currentCount + " items, and build took " + sw.ElapsedMilliseconds + "ms");
		}
	}
	
	/// <summary>
	/// Fills the summary page. Bars 1 to 5 each show completed over total for one category of
	/// general achievements, and bar 0 shows the sums. Completed counts come from the viewed
	/// profile's data when one is shown.
	/// </summary>
	private void UpdateSummary() {
		int achievementCount = 0;
		int completedCount = 0;
		int count = 0;
		int completed = 0;
		
		count = AchievementController.GetAchievementCount(AchievementType.General, AchievementFilterCategory.Misc);
		completed = viewRemotePlayer ? AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.Misc, LobbyController.profileAchievements) : AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.Misc);
		achievementCount += count;
		completedCount += completed;
		progressBars[1].bar.fillAmount = (1f * completed / count);
		progressBars[1].text.text = "General: " + completed + "/" + count;
		
		count = AchievementController.GetAchievementCount(AchievementType.General, AchievementFilterCategory.Arena);
		completed = viewRemotePlayer ? AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.Arena, LobbyController.profileAchievements) : AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.Arena);
		achievementCount += count;
		completedCount += completed;
		progressBars[2].bar.fillAmount = (1f * completed / count);
		progressBars[2].text.text = "Arena: " + completed + "/" + count;
		
		count = AchievementController.GetAchievementCount(AchievementType.General, AchievementFilterCategory.GameMode);
		completed = viewRemotePlayer ? AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.GameMode, LobbyController.profileAchievements) : AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.GameMode);
		achievementCount += count;
		completedCount += completed;
		progressBars[3].bar.fillAmount = (1f * completed / count);
		progressBars[3].text.text = "Game Mode: " + completed + "/" + count;
		
		count = AchievementController.GetAchievementCount(AchievementType.General, AchievementFilterCategory.ClassInfantry);
		completed = viewRemotePlayer ? AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.ClassInfantry, LobbyController.profileAchievements) : AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.ClassInfantry);
		achievementCount += count;
		completedCount += completed;
		progressBars[4].bar.fillAmount = (1f * completed / count);
		progressBars[4].text.text = "Infantry Class: " + completed + "/" + count;
		
		count = AchievementController.GetAchievementCount(AchievementType.General, AchievementFilterCategory.Vehicle);
		completed = viewRemotePlayer ? AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.Vehicle, LobbyController.profileAchievements) : AchievementController.GetCompletedAchievementCount(AchievementType.General, AchievementFilterCategory.Vehicle);
		achievementCount += count;
		completedCount += completed;
		progressBars[5].bar.fillAmount = (1f * completed / count);
		progressBars[5].text.text = "Vehicles: " + completed + "/" + count;
		
		progressBars[0].bar.fillAmount = (1f * completedCount / achievementCount);
		progressBars[0].text.text = "Achievements Completed: " + completedCount + "/" + achievementCount;
	}
	
	//  this updates button text/completed state on the list items.
	private void UpdateAchievementStates() {
		Achievement a = null;
		PlayerAchievement pa = null;
		UIAchievement item = null;
		int state = 0;

		for (int i = 0; i < currentCount; i++) {
			item = displayList[i];
			a = item.achievement;

			if (byID[a.id] < playerAchievements.Count) {
				pa = playerAchievements[byID[a.id]];
				if (pa.achievement.id != a.id)
					pa = null;
			} else {
				pa = null;
			}

			state = 0;
			
			if (pa != null && pa.IsCompleted) {
				state = 1;

				if (a.ranks.Length > 1) {
					item.extraText2.text = "Part " + (item.itemRank+1) + "/" + a.ranks.Length;
				} else {
					item.extraText2.text = string.Empty;
				}
			} else {
				if (item.fake) {
					state = 1;
				}
			
				if (a.ranks.Length > 1) {
					item.extraText2.text = "Part " + (item.itemRank+1) + "/" + a.ranks.Length;
				} else {
					item.extraText2.text = string.Empty;
				}
			}

			SetAchievementItemState(item, state);
		}
	}
	
	/// <summary>
	/// Puts every active slot in the normal state, then classifies each filled row. A player record
	/// makes a row completed (1), failed (2), or in progress. An in-progress mission that is active
	/// moves into its active slot. A mission with no record is unavailable (3) unless it is
	/// available or blocked only by the limit.
	/// </summary>
	private void UpdateMissionStates() {
		Achievement a = null;
		PlayerAchievement pa = null;
		UIAchievement item = null;

		int playerLevel = viewRemotePlayer ? ProgressionController.getLevel(LobbyController.profileXP) : ProgressionController.getLevel(ClientScript.reportedxp);

		for (int i = 0; i < activeMissions.Length; i++) {
			SetMissionItemState(activeMissions[i], 0);
		}
		
		for (int i = 0; i < currentCount; i ++) {
			item = displayList[i];
			a = item.achievement;
			if (byID[a.id] < playerMissions.Count) {
				pa = playerMissions[byID[a.id]];
				if (pa.achievement.id != a.id)
					pa = null;
			} else {
				pa = null;
			}

			int state = 0;
			if (pa != null) {
				if (pa.IsCompleted) {
					item.extraText2.text = "Completed " + pa.dateAchieved.ToShortDateString();
					item.extraText2.color = new Color(1, 0.85f, 0.3f, 1);
					item.extraText2.enabled = true;

					item.innerThumb.sprite = missionStateSprites[0];
					item.innerThumb.color = missionStateColors[0];
					item.innerThumb.enabled = true;
					
					state = 1;
				} else if (pa.IsFailed) {
					item.extraText2.text = "Failed";
					item.extraText2.color = Color.red;
					item.extraText2.enabled = true;
					
					item.innerThumb.sprite = missionStateSprites[1];
					item.innerThumb.color = missionStateColors[1];
					item.innerThumb.enabled = true;

					state = 2;
				} else {
					item.extraText2.enabled = false;
					
					//  get active one if it's activated
					int activeIndex = AchievementController.activeMissions.FindIndex((PlayerAchievement x) => x.achievement.id == a.id);
					 
					// The active slot index is the row's position in the controller's active list.
					// The row is hidden so the mission shows only in the panel.
					if (activeIndex != -1) {
						activeMissions[activeIndex].gameObject.SetActive(true);
						item.gameObject.SetActive(false);

						if (a.timer > 0) {
							activeMissions[activeIndex].extraText.text = "Remaining: " + StoreManager.formatExpiration(pa.GetTimeRemaining());
						} else if (a.expiration > -1) {
							// Expiration is a count of seconds added to the fixed base date used
							// throughout this class. A value of -1 means no expiry.
							activeMissions[activeIndex].extraText.text = "Expires " + new System.DateTime(1904, 1, 1).AddSeconds(a.expiration).ToShortDateString();
						} else {
							activeMissions[activeIndex].extraText.text = string.Empty;
						}
					} else {
						if (a.expiration > -1) {
							item.extraText.text = "Expires " + new System.DateTime(1904, 1, 1).AddSeconds(a.expiration).ToShortDateString();
						} else {
							item.extraText.text = string.Empty;
						}
						item.innerThumb.enabled = false;
					}
				}
			} else {
				int avail = GetMissionAvailability(a, pa, playerLevel);

				if (avail == -1 || avail == 6) {
					item.extraText2.enabled = false;
					item.innerThumb.enabled = false;
				} else {
					item.extraText2.text = "Unavailable";
					item.extraText2.color = Color.red;
					item.extraText2.enabled = true;
					
					item.innerThumb.sprite = missionStateSprites[3];
					item.innerThumb.color = missionStateColors[3];
					item.innerThumb.enabled = true;
					
					state = 3;
				}
			}
			
			SetMissionItemState(item, state);
		}
	}

	/// <summary>
	/// Returns -1 when the mission can start. Otherwise it returns the first reason found, in
	/// order: 0 viewing another profile, 1 prerequisite mission not completed, 2 level out of
	/// range, 3 arena not unlocked, 4 completed and not repeatable, 5 failed and no retry, 6
	/// active-mission limit reached. These codes index the reasons array in
	/// UpdateSelectedMissionView.
	/// </summary>
	private int GetMissionAvailability(Achievement a, PlayerAchievement pa, int playerLevel) {
		if (viewRemotePlayer) {
			return 0;
		}
		
		if (a.prerequisiteAchievementID != -1) {
			PlayerAchievement ppa = null;
			
			// The prerequisite is looked up only among mission records, with the usual id check
			// for a byID hit.
			if (byID[a.prerequisiteAchievementID] < playerMissions.Count)
				ppa = playerMissions[byID[a.prerequisiteAchievementID]];
			if (ppa != null && ppa.achievement.id != a.prerequisiteAchievementID) {
				ppa = null;
			}
			
			if (ppa == null || !ppa.IsCompleted) {
				return 1;
			}
		}

		//  level filter
		if ((playerLevel < a.minLevel || playerLevel > a.maxLevel)) {
			return 2;
		}
		
		if (a.arenaID != -1) {
			int index = ProgressionController.getArenaIndex(a.arenaID);
			// The arena is unlocked once arenaProgress is above its index. For example, arena
			// index 2 needs arenaProgress of at least 3.
			if (ProgressionController.arenaProgress <= index) {
				return 3;
			}
		}
		
		if (pa != null && pa.IsCompleted && !a.repeatable) {
			return 4;
		}
		if (pa != null && pa.IsFailed && !a.retryOnFail) {
			return 5;
		}
		if (AchievementController.activeMissions.Count >= AchievementController.maxActiveMissions) {
			return 6;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Shows or hides each filled row according to the current view's completion toggles. It then
	/// restores the selection: the achievement card takes the place of its visible row, or a
	/// mission row or active slot gets the highlight, depending on whether it still holds the
	/// selected id.
	/// </summary>
	private void UpdateCompletionVisibility() {
		bool c1 = false;
		bool c2 = false;
		
		if (stateID == 0) {
			c1 = showEarnedAchievements;
			c2 = showInprogressAchievements;
		} else {
			c1 = showCompletedMissions;
			c2 = showUncompletedMissions;
		}

		PlayerAchievement pa = null;
		UIAchievement item = null;

		List<PlayerAchievement> player = stateID != 0 ? playerMissions : playerAchievements;
		Achievement a = null;

		for (int i = 0; i < currentCount; i++) {
			pa = null;
			item = displayList[i];
			a = item.achievement;

			// Finds the record by a linear scan instead of byID.
			for (int j = 0; j < player.Count; j++) {
				if (player[j].achievement.id == a.id) {
					pa = player[j];
					break;
				}
			}
			
			if (pa != null) {
				LogMgr.LogWarning("pa active for " + a.achievementName + ": " + pa.active);
				// Active missions are hidden here because they appear in the active panel instead.
				if (pa.active) {
					item.gameObject.SetActive(false);
				} else {
					// A row with a record is shown when it counts as completed (completed or fake)
					// and c1 is set, or when it is uncompleted, not fake, and c2 is set. Rows with
					// no record count as uncompleted.
					item.gameObject.SetActive(c1 && (item.fake || pa.IsCompleted) || !pa.IsCompleted && c2 && !item.fake);
				}
			} else {
				item.gameObject.SetActive(c2);
			}
		}
		
		if (stateID == 0) {
			// The card replaces its row only if that row is still visible after filtering. If the
			// row was hidden, the card is hidden too.
			if (selectedAchievementIdx != -1 && selectedAchievement.achievement.id == displayList[selectedAchievementIdx].achievement.id) {
				if (displayList[selectedAchievementIdx].gameObject.activeSelf) {
					displayList[selectedAchievementIdx].gameObject.SetActive(false);
					selectedAchievement.gameObject.SetActive(true);
				} else {
					selectedAchievement.gameObject.SetActive(false);
				}
			} else {
				selectedAchievement.gameObject.SetActive(false);
			}
		} else if (selectedMissionID != -1) {
			if (selectedMissionIdx > -1) {
				if (displayList[selectedMissionIdx].achievement.id == selectedMissionID) {
					SetMissionItemSelected(displayList[selectedMissionIdx]);
				} else {
					SetMissionItemUnselected(displayList[selectedMissionIdx]);
				}
			} else if (selectedMissionIdx < -1 ) {
				if (activeMissions[selectedMissionIdx + 4].achievement.id == selectedMissionID) {
					SetMissionItemSelected(activeMissions[selectedMissionIdx + 4]);
				} else {
					SetMissionItemUnselected(activeMissions[selectedMissionIdx + 4]);
				}
			}
		}
	}

	/// <summary>
	/// Static entry point for clicks on rows, slots and the card. It sends the click to the handler
	/// for the current view.
	/// </summary>
	public static void OnSelectItem(int index) {
		if (instance.stateID == 0) {
			instance.onSelectAchievement(index);
		} else if (instance.stateID == 1) {
			instance.onSelectMission(index);
		}
	}

	/// <summary>
	/// -1 clears the selection. If the card is open, it closes and its row comes back. Clicking the
	/// same index again, or the card itself, stops there, which toggles the card shut. Any other
	/// non-negative index opens the card for that row.
	/// </summary>
	private void onSelectAchievement(int index) {
		//  represents None
		if (index == -1) {
			selectedAchievement.gameObject.SetActive(false);
		
			selectedAchievementIdx = -1;
			selected = null;
		} else {
			if (selectedAchievement.gameObject.activeSelf) {
				selectedAchievement.gameObject.SetActive(false);
				selectedAchievementIdx = -1;
				
				if (selected) {
					selected.gameObject.SetActive(true);
				}
				if (index == selectedAchievement.listIndex) {
					return;
				}
			}
		
			if (index > -1) {
				selectedAchievementIdx = index;
				selected = displayList[index];
				LogMgr.LogWarning("selected = " + selected.achievement.achievementName);
				
				UpdateSelectedAchievement();
			}
		}
	}
	
	/// <summary>
	/// Stores the index first, so UpdateCompletionVisibility can restore the highlight later. It
	/// clears the previous highlight, then selects either an active slot (index below -1) or a list
	/// row that passes the current filter.
	/// </summary>
	private void onSelectMission(int index) {
		LogMgr.LogWarning("OSM called with index " + index);
		selectedMissionIdx = index;

		//  unselect
		if (index == -1) {
			if (selected) {
				SetMissionItemUnselected(selected);
				selected = null;
			}
			missionDetailParent.SetActive(false);
			missionDetailEmpty.SetActive(true);
		} else {
			if (selected && selected.achievement != null && selected.achievement.type == AchievementType.Mission) {
				UnityEngine.Debug.LogWarning("selected is " + selected.listIndex + " " + selected.gameObject.name);
				SetMissionItemUnselected(selected);
				selected = null;
			}
			
			//  active missions use negative indices
			if (index < -1) {
				selected = activeMissions[index + 4];
				LogMgr.LogWarning("selected = " + selected.achievement.achievementName);
				
				SetMissionItemSelected(selected);
				UpdateSelectedMissionView();
			} else {
				//  let's filter the index against current filter state, since our display list has unknown content.
				int filterInt = -1;
				Achievement achv = displayList[index].achievement;
				
				if (achv.filterCategory == AchievementFilterCategory.Arena) {
					filterInt = ProgressionController.getArenaIndex(achv.filterSubcategory);
				} else if (achv.filterCategory == AchievementFilterCategory.GameMode) {
					filterInt = System.Array.IndexOf(gameModeIDs, achv.filterSubcategory);
				} else {
					filterInt = achv.filterSubcategory;
				}

				if (curFilter == (int)AchievementFilterCategory.Misc || curFilter == (int)AchievementFilterCategory.Mission || ((int)achv.filterCategory == curFilter && filterInt != -1 && (filterInt == curSubfilter || curSubfilter == -1))) {
					selected = displayList[index];
					
					LogMgr.LogWarning("selected = " + selected.achievement.achievementName);
					
					SetMissionItemSelected(selected);
					UpdateSelectedMissionView();
				}
			}
		}
	}
	
	/// <summary>
	/// Only states 0 and 1 are handled. Any other value leaves the completed look unchanged.
	/// </summary>
	private void SetAchievementItemState(UIAchievement item, int state) {
		if (state == 0) {
			item.completedBG.SetActive(false);
			item.completedTitle.SetActive(false);
		} else if (state == 1) {
			item.completedBG.SetActive(true);
			item.completedTitle.SetActive(true);
		}
	}

	private void SetMissionItemState(UIAchievement item, int state) {
		if (state == 0) {
			// The state's sprite and title color are also stored on the item, so
			// SetMissionItemUnselected can put them back after the selection highlight.
			item.background.sprite = item.bgSprite = missionSprites[0];
			item.title.color = item.textColor = Color.white;
		} else if (state == 1) {
			item.background.sprite = item.bgSprite = missionSprites[2];
			item.title.color = item.textColor = Color.white;
		} else if (state == 2) {
			item.background.sprite = item.bgSprite = missionSprites[3];
			item.title.color = item.textColor = new Color(1, 0.7f, 0.7f, 1);
		} else if (state == 3) {
			item.background.sprite = item.bgSprite = missionSprites[4];
			item.title.color = item.textColor = new Color(0.55f, 0.55f, 0.55f, 1);
		}
	}

	/// <summary>
	/// Records the mission id that Start, Launch and Stop act on, and switches the item to the
	/// highlight sprite, dark text and bold fonts.
	/// </summary>
	private void SetMissionItemSelected(UIAchievement item) {
		selectedMissionID = item.achievement.id;
		
		item.background.sprite = missionSprites[1];
		item.title.color = new Color(0.05f, 0.05f, 0.05f, 1);

		item.title.font = boldFont;
		item.extraText.font = boldFont;
		item.extraText2.font = boldFont;
	}

	private void SetMissionItemUnselected(UIAchievement item) {
		item.background.sprite = item.bgSprite;
		item.title.color = item.textColor;
		
		item.title.font = regularFont;
		item.extraText.font = regularFont;
		item.extraText2.font = regularFont;
	}
	
	/// <summary>
	/// Moves the selected row's data into the expanded card and hides that row. Depends on
	/// selectedAchievementIdx and selected already pointing at the same row. Fake rows use no
	/// record and are drawn as the completed earlier rank.
	/// </summary>
	private void UpdateSelectedAchievement() {
		selected.gameObject.SetActive(false);
		selectedAchievement.achievement = selected.achievement;
		Achievement a = selectedAchievement.achievement;
		
		PlayerAchievement pa = null;
		UIAchievement item = displayList[selectedAchievementIdx];
		
		if (item.fake) {
			pa = null;
		} else {
			pa = playerAchievements.Find((PlayerAchievement x) => x.achievement.id == a.id);
		}
		
		selectedAchievement.title.text = a.achievementName;
		
		// Completed records use the last rank, uncompleted ones their current rank, and fake or
		// unrecorded rows the row's own rank.
		int rank = 0;
		
		if (pa != null) {
			if (pa.IsCompleted) {
				rank = a.ranks.Length-1;
			} else {
				rank = pa.Rank;
			}
		} else {
			rank = item.itemRank;
		}

		// In the objective templates, &t and ^t become the rank's target and ^c becomes current
		// progress. The description replaces only &t, using the first objective's target.
		selectedAchievement.desc.text = a.GetDescription().Replace("&t", a.ranks[rank].objectiveValues[0].ToString());
		
		if (a.thumbnailID == 0) {
			selectedAchievement.innerThumb.sprite = genericIcons[0];
		} else {
			selectedAchievement.innerThumb.sprite = selected.innerThumb.sprite;
		}
		
		selectedAchievement.points.text = item.points.text;

		int numObjs = a.objectives.Count;
		if (numObjs == 1) {
			saObjectiveLabel.SetActive(false);
			saObjectiveGroup.SetActive(false);
			saProgressParent.SetActive(true);

			if (pa != null) {
				// Fill is progress over target. For example, 3 of 10 gives 0.3 and the text "3" of
				// "10" in the template.
				saProgress.bar.fillAmount = (1f * pa.objectiveProgress[0] / a.ranks[rank].objectiveValues[0]);
				saProgress.text.text = a.objectives[0].GetName().Replace("^c", pa.objectiveProgress[0].ToString()).Replace("^t", a.ranks[rank].objectiveValues[0].ToString()).Replace("&t", a.ranks[rank].objectiveValues[0].ToString());
			} else if (item.fake) {
				saProgress.bar.fillAmount = 1f;
				saProgress.text.text = a.objectives[0].GetName().Replace("^c", a.ranks[rank].objectiveValues[0].ToString()).Replace("^t", a.ranks[rank].objectiveValues[0].ToString()).Replace("&t", a.ranks[rank].objectiveValues[0].ToString());
			} else {
				saProgress.bar.fillAmount = 0;
				saProgress.text.text = a.objectives[0].GetName().Replace("^c", "0").Replace("^t", a.ranks[0].objectiveValues[0].ToString()).Replace("&t", a.ranks[0].objectiveValues[0].ToString());
			}
		} else {
			saObjectiveLabel.SetActive(true);
			saObjectiveGroup.SetActive(true);
			saProgressParent.SetActive(false);
			
			// The card's objective rows beyond the achievement's own objectives are hidden. An
			// objective gets a checkmark when the whole record is completed or when that
			// objective's progress meets its rank target.
			for (int i = 0; i < selectedAchievement.objectives.Length; i++) {
				if (i < numObjs) {
					selectedAchievement.objectives[i].parent.SetActive(true);
					selectedAchievement.objectives[i].text.text = a.objectives[i].GetName();

					if (pa != null) {
						selectedAchievement.objectives[i].text.text = selectedAchievement.objectives[i].text.text.Replace("^c", pa.objectiveProgress[i].ToString()).Replace("^t", a.ranks[rank].objectiveValues[i].ToString()).Replace("&t", a.ranks[rank].objectiveValues[i].ToString());
						
						if (pa.IsCompleted) {
							selectedAchievement.objectives[i].text.color = completedGreen;
							selectedAchievement.objectives[i].checkmark.SetActive(true);
							selectedAchievement.objectives[i].dash.SetActive(false);
						} else if (a.objectives[i].IsCompleted(pa.objectiveProgress[i], a.GetObjectiveValue(rank, i))) {
							selectedAchievement.objectives[i].text.color = completedGreen;
							selectedAchievement.objectives[i].checkmark.SetActive(true);
							selectedAchievement.objectives[i].dash.SetActive(false);
						} else {
							selectedAchievement.objectives[i].text.color = Color.white;
							selectedAchievement.objectives[i].checkmark.SetActive(false);
							selectedAchievement.objectives[i].dash.SetActive(true);
						}
					} else {
						selectedAchievement.objectives[i].text.text = selectedAchievement.objectives[i].text.text.Replace("^c", "0").Replace("^t", a.ranks[0].objectiveValues[i].ToString()).Replace("&t", a.ranks[0].objectiveValues[i].ToString());
						
						selectedAchievement.objectives[i].text.color = Color.white;
						selectedAchievement.objectives[i].checkmark.SetActive(false);
						selectedAchievement.objectives[i].dash.SetActive(true);
					}
				} else {
					selectedAchievement.objectives[i].parent.SetActive(false);
				}
			}
		}

		if (pa != null) {
			if (pa.IsCompleted) {
				selectedAchievement.completedBG.SetActive(true);
				selectedAchievement.completedTitle.SetActive(true);
				
				if (a.ranks.Length > 1) {
					selectedAchievement.extraText2.text = "Part " + a.ranks.Length + "/" + a.ranks.Length;
				} else {
					selectedAchievement.extraText2.text = string.Empty;
				}
			} else {
				selectedAchievement.completedBG.SetActive(false);
				selectedAchievement.completedTitle.SetActive(false);
				
				if (a.ranks.Length > 1) {
					selectedAchievement.extraText2.text = "Part " + (pa.Rank+1) + "/" + a.ranks.Length;
				} else {
					selectedAchievement.extraText2.text = string.Empty;
				}
			}
		} else if (item.fake) {
			selectedAchievement.completedBG.SetActive(true);
			selectedAchievement.completedTitle.SetActive(true);
			
			if (a.ranks.Length > 1) {
				selectedAchievement.extraText2.text = "Part " + (item.itemRank+1) + "/" + a.ranks.Length;
			} else {
				selectedAchievement.extraText2.text = string.Empty;
			}
		} else {
			selectedAchievement.completedBG.SetActive(false);
			selectedAchievement.completedTitle.SetActive(false);

			if (a.ranks.Length > 1) {
				selectedAchievement.extraText2.text = "Part " + (item.itemRank+1) + "/" + a.ranks.Length;
			} else {
				selectedAchievement.extraText2.text = string.Empty;
			}
		}
		
		selectedAchievement.reward.text = item.reward.text;
		selectedAchievement.reward.gameObject.SetActive(selectedAchievement.reward.text != string.Empty);
		
		//  this is essential for making the thing pop into place!
		selectedAchievement.transform.SetSiblingIndex(selected.transform.GetSiblingIndex());
		// Grows with the objective count. For example, 3 objectives give 105 + 45 = 150.
		selectedAchievement.GetComponent<LayoutElement>().preferredHeight = 105 + 15 * numObjs;
		
		selectedAchievement.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Fills the mission detail panel from selected. The record comes from the viewed profile or
	/// from the controller. Only for the local player is the active state checked, which chooses
	/// between a live countdown and the fixed limit text.
	/// </summary>
	private void UpdateSelectedMissionView() {
		if (!selected) {
			LogMgr.LogError("Error updating achievement UI: no UIAchievement selected");
			return;
		}
		
		LogMgr.LogWarning("inside USMV");
		Achievement a = selected.achievement;
		if (a == null) {
			LogMgr.LogWarning("selected is " + selected.gameObject.name);
		}

		LogMgr.LogWarning("updating usmv from " + a.achievementName);
		PlayerAchievement pa = null;
		bool isActive = false;
		int activeIndex = -1;

		if (viewRemotePlayer) {
			pa = playerMissions.Find((PlayerAchievement x) => x.achievement.id == a.id);
		} else {
			pa = AchievementController.GetPlayerAchievement(a.id);
			
			activeIndex = AchievementController.activeMissions.FindIndex((PlayerAchievement x) => x.achievement.id == a.id);
			isActive = activeIndex != -1;
		}

		title.text = a.achievementName;
		
		//  get the rank -- 0 if not earned
		int rank = 0;
		if (pa != null) {
			rank = pa.Rank;
		}

		desc.text = a.GetDescription().Replace("&t", a.ranks[rank].objectiveValues[0].ToString());
		
		//  mission expiration date
		if (a.expiration > 0) {
			expiration.text = "Available until " + new System.DateTime(1904, 1, 1).AddSeconds(a.expiration).ToShortDateString();
			expiration.gameObject.SetActive(true);
		} else {
			expiration.gameObject.SetActive(false);
		}
		
		//  mission completion countdown
		if (a.timer > 0) {
			if (isActive) {
				timer.text = "Time remaining: " + StoreManager.formatExpiration(pa.GetTimeRemaining());
			} else {
				timer.text = "Must be completed in " + FormatTimer(a);
			}
			timer.gameObject.SetActive(true);
		} else {
			timer.gameObject.SetActive(false);
		}
		
		//  objectives
		for (int i = 0; i < a.objectives.Count; i++) {
			if (i >= objectives.Length) {
				LogMgr.LogError("too many objectives for mission " + a.achievementName + ". max of " + objectives.Length + " visible.");
				break;
			}

			objectives[i].gameObject.SetActive(true);
			objectives[i].text = a.objectives[i].GetName();

			if (pa != null) {
				if (pa.objectiveProgress != null && i < pa.objectiveProgress.Length) {
					if (a.objectives[i].CanFail()) {
						// An objective that can fail shows what is left. For example, target 5
						// with progress 2 shows "3". It turns red once IsObjectiveFailed reports
						// true.
						objectives[i].text = objectives[i].text.Replace("^c", (a.ranks[pa.Rank].objectiveValues[i] - pa.objectiveProgress[i]).ToString()).Replace("^t", a.ranks[pa.Rank].objectiveValues[i].ToString());
						if (pa.IsCompleted) {
							objectives[i].color = completedGreen;
							objectiveCheckmarks[i].gameObject.SetActive(true);
						} else if (a.IsObjectiveFailed(i, pa.objectiveProgress[i], a.ranks[pa.Rank].objectiveValues[i])) {
							objectives[i].color = Color.red;
							objectiveCheckmarks[i].gameObject.SetActive(false);
						} else {
							objectives[i].color = Color.white;
							objectiveCheckmarks[i].gameObject.SetActive(false);
						}
					} else {
						objectives[i].text = objectives[i].text.Replace("^c", pa.objectiveProgress[i].ToString()).Replace("^t", a.ranks[pa.Rank].objectiveValues[i].ToString());
						objectiveCheckmarks[i].gameObject.SetActive(a.IsObjectiveCompleted(i, pa.objectiveProgress[i], a.ranks[pa.Rank].objectiveValues[i]));
						
						if (objectiveCheckmarks[i].gameObject.activeSelf) {
							objectives[i].color = completedGreen;
						} else {
							objectives[i].color = Color.white;
						}
					}
				} else {
					objectives[i].text = objectives[i].text.Replace("^c", "0").Replace("^t", a.ranks[pa.Rank].objectiveValues[i].ToString());
					objectiveCheckmarks[i].gameObject.SetActive(false);
					objectives[i].color = Color.white;
				}
				objectives[i].text = objectives[i].text.Replace("&t", a.ranks[pa.Rank].objectiveValues[i].ToString());
			} else {
				objectives[i].text = objectives[i].text.Replace("^c", "0").Replace("^t", a.ranks[0].objectiveValues[i].ToString()).Replace("&t", a.ranks[0].objectiveValues[i].ToString());
				objectiveCheckmarks[i].gameObject.SetActive(false);
				objectives[i].color = Color.white;
			}
		}
		
		// Hides the label and checkmark rows the mission does not use.
		for (int i = a.objectives.Count; i < objectives.Length; i++) {
			objectives[i].gameObject.SetActive(false);
			objectiveCheckmarks[i].gameObject.SetActive(false);
		}

		//  mission rewards
		rewardItem.text = a.FormatReward();
		if (a.rewardItemID > -1) {
			// The item name loads asynchronously. OnItemInfoLoaded later fills it into ^0 if the
			// same mission is still selected.
			InventoryViewController.instance.LoadItemInfo(a.rewardItemID, OnItemInfoLoaded);
		}
		rewardItem.gameObject.SetActive(rewardItem.text != string.Empty);
		rewardHPXP.gameObject.SetActive(false);

		bool sm1 = false;
		bool sm2 = false;
		bool sm3 = false;

		int playerLevel = viewRemotePlayer ? ProgressionController.getLevel(LobbyController.profileXP) : ProgressionController.getLevel(ClientScript.reportedxp);

		int availReason = GetMissionAvailability(a, pa, playerLevel);

		// Indexed by GetMissionAvailability codes 0 to 6. Code -1 never reaches it.
		string[] reasons = new string[] {
			"VIEWING REMOTE PLAYER",
			"REQUIRES COMPLETION OF \"^0\"",
			"MUST BE BETWEEN LEVELS " + a.minLevel + "-" + Mathf.Min(a.maxLevel, ProgressionController.levels.Length),
			"MUST UNLOCK ARENA: ^0",
			"THIS MISSION CANNOT BE REPEATED",
			"THIS MISSION CANNOT BE RETRIED",
			"ONLY " + 3 + " MISSIONS CAN BE ACTIVE AT A TIME"
		};

		// An active mission offers Stop, an available one offers Start, and either also offers
		// Launch when it names an arena or a game mode. Any other reason hides all three buttons
		// and shows the reason text.
		if (isActive) {
			sm1 = false;
			sm2 = true;
			sm3 = a.arenaID != -1 || a.gameMode != -1;
			
			noRepeat.gameObject.SetActive(false);
		} else if (availReason == -1) {
			sm1 = true;
			sm2 = false;
			sm3 = a.arenaID != -1 || a.gameMode != -1;
			
			noRepeat.gameObject.SetActive(false);
		} else {
			sm1 = sm2 = sm3 = false;
			noRepeat.text = reasons[availReason];
			if (availReason == 1) {
				noRepeat.text = noRepeat.text.Replace ("^0", AchievementController.GetAchievement (a.prerequisiteAchievementID).achievementName);
			} else if (availReason == 3) {
				noRepeat.text = noRepeat.text.Replace ("^0", ProgressionController.getArena (a.arenaID).name);
			}
			
			noRepeat.gameObject.SetActive(true);
		}
		
		//  show the completion message w/date
		if (pa != null && pa.IsCompleted) {
			completed.text = pa.dateAchieved.ToShortDateString();
			completed.gameObject.SetActive(true);
		} else {
			completed.gameObject.SetActive(false);
		}
		
		missionStart.gameObject.SetActive(sm1);
		missionStop.gameObject.SetActive(sm2);
		missionLaunch.gameObject.SetActive(sm3);
		
		missionDetailParent.SetActive(true);
		missionDetailEmpty.SetActive(false);
	}
	
	// this function is different depending on what mode you're in.
	public override void OnToggleValue(Toggle t) {
		bool doUpdate = false;
		
		if (t == achievementToggles[0]) {
			doUpdate = stateID == 0;
			showEarnedAchievements = true;
			showInprogressAchievements = true;
		} else if (t == achievementToggles[1]) {
			doUpdate = stateID == 0;
			showEarnedAchievements = true;
			showInprogressAchievements = false;
		} else if (t == achievementToggles[2]) {
			doUpdate = stateID == 0;
			showEarnedAchievements = false;
			showInprogressAchievements = true;
		} else if (t == missionToggles[0]) {
			doUpdate = stateID == 1;
			showCompletedMissions = true;
			showUncompletedMissions = true;
		} else if (t == missionToggles[1]) {
			doUpdate = stateID == 1;
			showCompletedMissions = true;
			showUncompletedMissions = false;
		} else if (t == missionToggles[2]) {
			doUpdate = stateID == 1;
			showCompletedMissions = false;
			showUncompletedMissions = true;
		}
		
		UpdateToggle(t);
		
		if (doUpdate && t.isOn) {
			UpdateCompletionVisibility();
		}
	}
	
	/// <summary>
	/// The selected toggle gets bold black text and unselected ones regular light text.
	/// UpdateViewButtons uses the same styling.
	/// </summary>
	private void UpdateToggle(Toggle t) {
		Text text = t.GetComponentInChildren<Text>();
		
		if (t.isOn) {
			if (text) {
				text.color = Color.black;
				text.font = boldFont;
			}
		} else {
			if (text) {
				text.color = new Color(0.95f, 0.95f, 0.95f, 1);
				text.font = regularFont;
			}
		}
	}
	
	/// <summary>
	/// The view button that is not interactable marks the current view, so it gets the selected
	/// styling.
	/// </summary>
	private void UpdateViewButtons() {
		Text text = null;
		
		text = achievementButton.transform.GetChild(0).GetComponent<Text>();
		if (text) {
			if (achievementButton.interactable) {
				text.color = new Color(0.95f, 0.95f, 0.95f, 1);
				text.font = regularFont;
			} else {
				text.color = Color.black;
				text.font = boldFont;
			}
		}
		
		text = missionButton.transform.GetChild(0).GetComponent<Text>();
		if (text) {
			if (missionButton.interactable) {
				text.color = new Color(0.95f, 0.95f, 0.95f, 1);
				text.font = regularFont;
			} else {
				text.color = Color.black;
				text.font = boldFont;
			}
		}
	}
	
	/// <summary>
	/// Start and Launch both activate the selected mission. Launch also requests a quick match with
	/// the mission's game mode and arena, and logs an analytics step.
	/// </summary>
	public override void OnMissionButton(UnityEngine.UI.Button b) {
		if (b == missionStart) {
			LogMgr.Log("clicked on Start Mission!");
			missionStart.gameObject.SetActive(false);
			missionStop.gameObject.SetActive(true);
			
			AchievementController.ActivateMission(selectedMissionID);
		} else if (b == missionLaunch) {
			LogMgr.Log("clicked on Launch Mission!");
			missionStart.gameObject.SetActive(false);
			missionStop.gameObject.SetActive(true);
			
			AchievementController.ActivateMission(selectedMissionID);

			Achievement a = AchievementController.GetAchievement(selectedMissionID);
			if (a != null) {
				MSConnectionClientSide.findQuickMatch(a.gameMode, a.arenaID);
				AnalyticsManager.logProgress(27);
			}
		} else if (b == missionStop) {
			LogMgr.Log("clicked on Stop Mission!");
			missionStart.gameObject.SetActive(true);
			missionStop.gameObject.SetActive(false);
			
			AchievementController.DeactivateMission(selectedMissionID);
		}
	}
	
	/// <summary>
	/// Dropdown 0 picks the mission filter category and refills dropdown 1. Dropdown 1 picks the
	/// subfilter position. Each choice ends in a rebuild of the mission rows.
	/// </summary>
	private void OnDropdownSelect(UIDropdown dd, UIDropdownItem item) {
		
		UIButtonEvent bh = item.buttonHandler;
		
		if (dd.dropdownID == 0) {
			AchievementFilterCategory cat = (AchievementFilterCategory)bh.intValue;

			if (cat == AchievementFilterCategory.Misc || cat == AchievementFilterCategory.Mission) {
				missionFilter2.transform.parent.gameObject.SetActive(false);
			} else {
				missionFilter2.transform.parent.gameObject.SetActive(true);
			}
			
			missionFilter1.text = cat.ToString();
			PopulateSubfilter(cat);
			
			OnFilterSelect(bh.intValue);
		} else if (dd.dropdownID == 1) {
			missionFilter2.text = item.text.text;
			OnSubfilterSelect(bh.intValue);
		}
	}

	/// <summary>
	/// Misc and Mission have no subfilter and return before the dropdown is touched. Other
	/// categories list their names, and the first one starts selected. The arena and game-mode
	/// lists skip the same ids as OnLoggedIn, so positions match gameModeIDs.
	/// </summary>
	private void PopulateSubfilter(AchievementFilterCategory cat) {
		LogMgr.Log("populating by " + cat);
		List<string> arr = new List<string>(10);

		switch (cat) {
		case AchievementFilterCategory.Mission:
			arr = null;
			break;
		case AchievementFilterCategory.Misc:
			arr = null;
			break;
		case AchievementFilterCategory.Arena:
			for (int i = 0; i < ProgressionController.arenaProgression.Length; i++) {
				if (ProgressionController.arenaProgression[i].id == 14) {
					continue;
				}

				arr.Add(ProgressionController.arenaProgression[i].name);
			}
			break;
		case AchievementFilterCategory.GameMode:
			for (int i = 0; i < GameModeManager.items.Length; i++) {
				if (GameModeManager.items[i].id == 6) {
					continue;
				}

				arr.Add(GameModeManager.items[i].name);
			}
			break;
		case AchievementFilterCategory.ClassInfantry:
			arr.AddRange(new string[] { "ASSAULT", "SUPPORT", "SNIPER", "DEMOLITIONS" });
			break;
		case AchievementFilterCategory.Vehicle:
			arr.AddRange(new string[] { "TANK", "APC", "ATTACK HELI", "TRANSPORT HELI", "TRANSPORT", "ANTI-AIR", "ARTILLERY" });
			break;
		}
		
		
		if (cat != AchievementFilterCategory.Misc && cat != AchievementFilterCategory.Mission) {
			missionFilter2.text = arr[0];
			subfilterDropdown.Populate(arr.ToArray(), 0);
		}
	}
		
	/// <summary>
	/// A new category resets the subfilter to position 0. Reselecting the same category keeps it.
	/// </summary>
	private void OnFilterSelect(int id) {
		LogMgr.Log("selected a filter item: " + id);
		lastFilter = curFilter;
		curFilter = id;
		
		if (lastFilter != curFilter) {
			curSubfilter = 0;
		}
		
		OnSubfilterSelect(curSubfilter);
	}
	
	//  set up new screen, and build display list.
	private void OnSubfilterSelect(int id) {
		LogMgr.Log("selected a subfilter item: " + id);
		lastSubfilter = curSubfilter;
		curSubfilter = id;
		
		BuildDisplayList(AchievementType.Mission);
	}
	
	//  begin click handlers
	public override void OnCategoryButton(UnityEngine.UI.Button b) {
		if (selectedSubcategory && selectedSubcategory.gameObject.activeInHierarchy) {
			selectedSubcategory.GetComponentInChildren<Text>().color = Color.white;
		}
		if (subcategories[curCategory]) {
			if (curSubcategory > subcategories[curCategory].transform.childCount) {
				curSubcategory = 0;
			}

			subcategories[curCategory].SetActive(false);
		} else {
			curSubcategory = 0;
		}
		
		int idx = 0;
		for (int i = 0; i < categoryButtons.Length; i++) {
			if (categoryButtons[i] == b) {
				idx = i;
				break;
			}
		}

		OnCategory(idx);
	}

	/// <summary>
	/// Moves the highlight to button b and finds its position among the current panel's children. A
	/// null button, or one not in that panel, leaves curSubcategory unchanged. The rows are then
	/// rebuilt through OnSubcategory.
	/// </summary>
	public override void OnSubcategoryButton(UnityEngine.UI.Button b) {
		if (selectedSubcategory) {
			selectedSubcategory.interactable = true;
			selectedSubcategory.GetComponent<Image>().sprite = buttonSprites[0];
			
			if (selectedSubcategory.gameObject.activeInHierarchy) {
				selectedSubcategory.GetComponentInChildren<Text>().color = Color.white;
			}
		}
		
		selectedSubcategory = b;
		
		if (selectedSubcategory) {
			selectedSubcategory.interactable = false;
			selectedSubcategory.GetComponent<Image>().sprite = buttonSprites[2];
			selectedSubcategory.GetComponentInChildren<Text>().color = Color.black;
		}
		
		lastSubcategory = curSubcategory;

		if (subcategories[curCategory]) {
			int count = subcategories[curCategory].transform.childCount;
			Transform item = null;
			UnityEngine.UI.Button itemButton = null;

			for (int i = 0; i < count; i++) {
				item = subcategories[curCategory].transform.GetChild(i);
				itemButton = item.GetComponent<UnityEngine.UI.Button>();
				if (itemButton && itemButton == b ) {
					curSubcategory = i;
					break;
				}
			}
		}

		OnSubcategory(curSubcategory);
	}

	/// <summary>
	/// Highlights the category, shows its subcategory panel, and resets the subcategory when the
	/// category changed. Category 0 shows the summary and category 5 goes without a subcategory
	/// button. Any other category reselects the button at the remembered position, falling back to
	/// the first one.
	/// </summary>
	private void OnCategory(int idx) {
		categoryButtons[curCategory].interactable = true;
		categoryButtons[curCategory].GetComponent<Image>().sprite = buttonSprites[0];
		categoryButtons[curCategory].GetComponentInChildren<Text>().color = Color.white;

		lastCategory = curCategory;
		
		curCategory = idx;
		
		if (curCategory != lastCategory) {
			curSubcategory = 0;
		}
		
		categoryButtons[curCategory].interactable = false;
		categoryButtons[curCategory].GetComponent<Image>().sprite = buttonSprites[2];
		categoryButtons[curCategory].GetComponentInChildren<Text>().color = Color.black;
		if (subcategories[curCategory]) {
			subcategories[curCategory].SetActive(true);
			
			Image[] images = subcategories[curCategory].GetComponentsInChildren<Image>();
			for (int i = 0; i < images.Length; i++) {
				images[i].color = plateColors[Mathf.Min(plateColors.Length-1, FeatureManager.appID)];
			}
		}
		
		if (idx == 0) {
			achievementListParent.SetActive(false);
			achievementTabsObj.SetActive(false);
			achievementSummaryParent.SetActive(true);

			OnSubcategoryButton(null);
		} else {
			achievementListParent.SetActive(true);
			achievementTabsObj.SetActive(true);
			achievementSummaryParent.SetActive(false);
			
			if (idx == 5) {
				OnSubcategoryButton(null);
			} else {
				Transform subcat = null;
				UnityEngine.UI.Button subcatButton = null;
				int index = 0;
				if (curSubcategory < subcategories[curCategory].transform.childCount) {
					index = curSubcategory;
				}
				if (subcategories[curCategory].transform.childCount > 0) {
					subcat = subcategories[curCategory].transform.GetChild(index);
				}
				if (subcat) {
					subcatButton = subcat.GetComponent<UnityEngine.UI.Button>();
				}
				OnSubcategoryButton(subcatButton);
			}
		}
	}
	
	/// <summary>
	/// Category 0 refreshes the summary bars. Every other category rebuilds the achievement rows.
	/// </summary>
	private void OnSubcategory(int idx) {
		LogMgr.Log("subcategory: " + idx);
		
		lastSubcategory = curSubcategory;
		curSubcategory = idx;
		
		//  if summary of achievements
		if (curCategory == 0) {
			UpdateSummary();
		} else {
			BuildDisplayList(AchievementType.General);
		}
	}

	public override void OnToggleViews(UnityEngine.UI.Button b) {
		LogMgr.LogWarning("hit button " + b.gameObject.name);
		if (stateID == 0) {
			Show("missions");
		} else {
			Show("achievements");
		}
	}

	/// <summary>
	/// Leaves a viewed profile by reloading the local records through the list overload, which
	/// resets viewRemotePlayer to false.
	/// </summary>
	public override void OnLocalPlayer() {
		Show(_state, AchievementController.playerAchievements);
	}

	public override void OnCloseButton() {
		// this should return the player to lobby or other menu we were at.
		NavMenuViewController.revertState();
	}
	
	/// <summary>
	/// Gives the time left until expiry in the largest fitting unit, as an unrounded double. For
	/// example, 90 seconds gives "1.5" in the minutes template, and 7200 seconds gives "2" in the
	/// hours template. A past expiry gives an empty string.
	/// </summary>
	public static string FormatExpiration(Achievement a) {
		System.DateTime expDate = new System.DateTime(1904, 1, 1).AddSeconds(a.expiration);
		double seconds = (expDate - System.DateTime.Now).TotalSeconds;
		
		if (seconds > 0) {
			if (seconds < 60) {
				return Language.getText("Character", "^0s").Replace("^0", seconds.ToString());
			} else if (seconds < 3600) {
				return Language.getText("Character", "^0m").Replace("^0", (seconds/60).ToString());
			} else if (seconds < 86400) {
				return Language.getText("Character", "^0h").Replace("^0", (seconds/3600).ToString());
			} else {
				return Language.getText("Character", "^0d").Replace("^0", (seconds/86400).ToString());
			}
		}
		return string.Empty;
	}
	
	public static string FormatTimer(Achievement a) {
		string timerStr = a.GetTimerString();
		if (timerStr == string.Empty)
			return timerStr;

		// The first character is read as the unit and every occurrence of it is removed. For
		// example, "m30" gives "30" in the minutes template. Any unit other than s, m or h uses
		// the days template.
		string unit = timerStr.Substring(0, 1);
		timerStr = timerStr.Replace(unit, string.Empty);

		if (unit == "s") {
			timerStr = Language.getText("Character", "^0s").Replace("^0", timerStr);
		} else if (unit == "m") {
			timerStr = Language.getText("Character", "^0m").Replace("^0", timerStr);
		} else if (unit == "h") {
			timerStr = Language.getText("Character", "^0h").Replace("^0", timerStr);
		} else {
			timerStr = Language.getText("Character", "^0d").Replace("^0", timerStr);
		}
		return timerStr;
	}

	public static void OnAchievementChanged(PlayerAchievement a) {
		if (viewRemotePlayer) {
			return;
		}
		instance.onAchievementChanged(a, false);
	}

	public static void OnAchievementChanged(PlayerAchievement a, bool rankUp) {
		if (viewRemotePlayer) {
			return;
		}
		instance.onAchievementChanged(a, rankUp);
	}

	/// <summary>
	/// Applies one changed record. It registers a record the controller now holds or removes one it
	/// no longer holds, updates the HUD during a match, and then, if the menu is open, refreshes
	/// the matching rows, slots and selection.
	/// </summary>
	private void onAchievementChanged(PlayerAchievement a, bool rankUp) {
		LogMgr.LogWarning(LogCategory.UI, "change called! and rankup is " + rankUp);
		LogMgr.LogWarning(LogCategory.UI, "change called on " + a.achievement.achievementName + " and progress is " + a.objectiveProgress[0]);
		if (a == null) {
			LogMgr.LogError("OAC called with null PA");
		}
		if (a.achievement == null) {
			LogMgr.LogError("OAC called with PA that has null achievement");
		}
		if (AchievementController.GetPlayerAchievement(a.achievement.id) != null) {
			// byID reads 0 both for unknown ids and for position 0. Position 0 is ruled out by
			// comparing ids, and the record is then appended at the end of its list.
			if (byID[a.achievement.id] == 0) {
				if (a.achievement.type == AchievementType.General && playerAchievements != null) {
					if (playerAchievements.Count == 0 || playerAchievements[0].achievement.id != a.achievement.id) {
					
						byID[a.achievement.id] = playerAchievements.Count;
	
						//  append array
						playerAchievements.Add(a);
					}
				} else if (a.achievement.type == AchievementType.Mission && playerMissions != null) {
					if (playerMissions.Count == 0 || playerMissions[0].achievement.id != a.achievement.id) {
						byID[a.achievement.id] = playerMissions.Count;
	
						//  append array
						playerMissions.Add(a);
					}
				} else if (a.achievement.type == AchievementType.Medal && playerMedals != null) {
					if (playerMedals.Count == 0 || playerMedals[0].achievement.id != a.achievement.id) {
						byID[a.achievement.id] = playerMedals.Count;
						playerMedals.Add(a);
					}
				}
			}
		} else {
			// After a removal, every remaining record is renumbered to its new position, then the
			// removed id is cleared.
			if (a.achievement.type == AchievementType.General) {
				playerAchievements.Remove(a);
				for (int i = 0; i < playerAchievements.Count; i++) {
					byID[playerAchievements[i].achievement.id] = i;
				}
			} else if (a.achievement.type == AchievementType.Mission) {
				playerMissions.Remove(a);
				for (int i = 0; i < playerMissions.Count; i++) {
					byID[playerMissions[i].achievement.id] = i;
				}
			}
			
			// The id is cleared after removal; remaining entries are renumbered to their new positions.
			byID[a.achievement.id] = 0;
		}
		
		if (NavMenuViewController.IsInMatch()) {
			LogMgr.LogWarning(LogCategory.UI, "update missions and/or completions");

			if (a.achievement.type == AchievementType.Mission) {
				HUDController.UpdateActiveMissions(a, false);
			}
			if (a.IsCompleted || rankUp) {
				HUDController.DisplayEarnedAchievement(a.achievement, a);
			}
		}

		if (IsOpen()) {
			int state = 0;
			bool found = false;
			
			int missionIdx = -1;
			bool isActive = false;
			
			UIAchievement item = null;
			
			for (int i = 0; i < currentCount; i++) {
				item = displayList[i];
				
				if (item.achievement.id == a.achievement.id) {
					found = true;
					
					if (stateID == 0) {
						item.FromAchievement(a.achievement, a);
						
						if (a.IsCompleted) {
							item.completedBG.SetActive(true);
							item.completedTitle.SetActive(true);
						} else {
							item.completedBG.SetActive(false);
							item.completedTitle.SetActive(false);
						}
						
						if (item.points) {
							item.points.text = a.achievement.GetPoints(a.Rank).ToString();
						}
						
						SetAchievementItemState(item, state);
					} else {
						item.FromMission(a.achievement);
						
						if (a.IsCompleted) {
							item.innerThumb.sprite = missionStateSprites[0];
							item.innerThumb.color = missionStateColors[0];
							item.innerThumb.enabled = true;

							state = 1;
						} else if (a.IsFailed) {
							item.innerThumb.sprite = missionStateSprites[1];
							item.innerThumb.color = missionStateColors[1];
							item.innerThumb.enabled = true;
							
							state = 2;
						} else {
							missionIdx = AchievementController.activeMissions.FindIndex((PlayerAchievement x) => x.achievement.id == a.achievement.id);
							isActive = missionIdx != -1;
							
							// A mission that has just become active moves from its row into its
							// active slot, which is then selected.
							if (isActive) {
								activeMissions[missionIdx].FromMission(a.achievement);
								activeMissions[missionIdx].gameObject.SetActive(true);
								item.gameObject.SetActive(false);
							
								onSelectMission(activeMissions[missionIdx].listIndex);
							} else {
								for (int i2 = 0; i2 < activeMissions.Length; i2++) {
									if (activeMissions[i2].achievement != null && activeMissions[i2].achievement.id == a.achievement.id) {
										missionIdx = i2;
										break;
									}
								}
								
								//  if not active but exists in the active panel, deactivate the active.
								if (missionIdx != -1) {
									activeMissions[missionIdx].gameObject.SetActive(false);
									
									bool c1 = false;
									bool c2 = false;
									
									if (stateID == 0) {
										c1 = showEarnedAchievements;
										c2 = showInprogressAchievements;
									} else {
										c1 = showCompletedMissions;
										c2 = showUncompletedMissions;
									}
									
									item.gameObject.SetActive(a.IsCompleted && c1 || !a.IsCompleted && c2);
									
									if (selectedMissionID == a.achievement.id) {
										onSelectMission(i);
									}
								}

								item.innerThumb.enabled = false;
							}
						}
						
						SetMissionItemState(item, state);
					}
					
					if (selectedMissionID == a.achievement.id && !isActive) {
						onSelectMission(i);
					}
					
					if (stateID == 0 && selectedAchievement.achievement != null && selectedAchievement.achievement.id == item.achievement.id) {
						LogMgr.LogWarning("updating achievement");
						UpdateSelectedAchievement();
					}
					if (stateID == 1 && selectedMissionID == a.achievement.id) {
						LogMgr.LogWarning("updating mission");
						UpdateSelectedMissionView();
					}
				}
			}

			// Rows hidden from the current list may still be showing as active slots, so those
			// slots follow the record's active flag.
			if (!found) {
				LogMgr.LogWarning("!found!");
				for (int i = 0; i < activeMissions.Length; i++) {
					if (activeMissions[i].achievement != null && activeMissions[i].achievement.id == a.achievement.id) {
						activeMissions[i].gameObject.SetActive(a.active);
					}
				}
			}
		
			if (viewRemotePlayer) {
				playerName.text = LobbyController.GetProfilePlayerName();
			} else {
				playerName.text = ClientScript.playerName;
			}
			totalPoints.text = "TOTAL POINTS: " + GetTotalAchievementPoints();
		}
	}
	
	public static Sprite GetIcon(int index) {
		if (index < 0 || index >= instance.iconList.Length)
			index = 0;

		return instance.iconList[index];
	}
	
	/// <summary>
	/// Adds up the points already earned by every general record. Missions and medals are not
	/// counted.
	/// </summary>
	public override int GetTotalAchievementPoints() {
		int sum = 0;
		if (playerAchievements != null && playerAchievements.Count > 0) {
			for (int i = 0; i < playerAchievements.Count; i++) {
				sum += playerAchievements[i].GetTotalPointsAchieved();
			}
		}
		return sum;
	}
	
	/// <summary>
	/// Callback for the reward item name. The name replaces ^0 only if the current view's selection
	/// still offers that item, so a late reply for an earlier selection changes nothing.
	/// </summary>
	private void OnItemInfoLoaded(ItemReference item) {
		if (stateID == 0) {
			if (AchievementController.GetAchievement(selectedAchievement.achievement.id).rewardItemID == item.itemID) {
				selectedAchievement.reward.text = selectedAchievement.reward.text.Replace("^0", item.itemName);
			}
		} else if (stateID == 1) {
			if (selectedMissionID != -1 && AchievementController.GetAchievement(selectedMissionID).rewardItemID == item.itemID) {
				rewardItem.text = rewardItem.text.Replace("^0", item.itemName);
			}
		}
	}
}
