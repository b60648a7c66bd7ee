/*
 * Runs the lobby screen where a player either sets up a new match or browses open matches and
 * joins one, showing a create panel or a browse panel. Init builds the control tree and binds
 * every button, dropdown and field to the handlers below. Show(state) fills the chosen panel from
 * the controller's arena and game-mode data, and OnDraw paints the backgrounds, the striped match
 * list and the panels each frame while OnUpdate adjusts layout and enable states. The match list
 * arrives through OnMatchListReceived and is kept in the order received, with sortedMatches as the
 * index array that drawing, selection and the sort headers all read; OnPingReceived patches pings
 * in place. On the create side, the map, mode and match-type choices fill the score, time and
 * player fields, which ConstrainOptions clamps and GetNewMatchInfo turns into a GameSessionInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MatchMakerGUI : INavigable
{
	
	/// <summary>
	/// Source of arena names, arena ids, game modes, pings and clan searches, and the target of
	/// match-list loads; every panel refresh goes through it.
	/// </summary>
	public MatchMakerViewController controller;
	
	//*** buttons shown in Create Panel ***
	
	public ControlGroup createArea;	
	public ControlGroup createSubParent;
	public Label createTitle;							//CREATE
	
	public Label matchTypeLabel;								//MATCH TYPE
	public Dropdown matchTypeDropdown;							
	
	//map settings
	public Button publicButton;						//PUBLIC
	public Button privateButton;						//PRIVATE
	public ControlGroup mapParent;
	public Setting mapOption;						//MAP
	public Label mapImage;							//bg
	public Label mapTypeImage;						//match type
	public Label infoMapBG;							//hover info
	public Label infoMapInfo;
	
	//mode settings
	public ControlGroup modeParent;
	public Setting modeOption;						//MODE
	public Label modeImage;							//bg
	public Label infoModeBG;							//hover info
	public Label infoModeInfo;
	
	//match options
	public ControlGroup optionsParent;
	public Label optionsBG;
	public TitleBar optionsTitle;					//OPTIONS
	public Label scoreLabel;
	public TextField scoreField;
	public Label timeLabel;
	public TextField timeField;
	public Label playersLabel;
	public TextField playersField;
	public Label radarLabel;					//RADAR
	public Button radarOn;							//ON, OFF	
	
	public Button clanOption;						//clan paired games
	public Label clanNameLabel;
	public TextField clanNameField;
	public Button clanFind;
	public ScrollableList clanList;
	
	public Button invisiButton;
	
	//*** buttons shown in Browse Panel ***
	
	public ControlGroup browseArea;
	public ControlGroup browseSubParent;
	
	public Label browseTitle;						//BROWSE MATCHES
	
	public ControlGroup dropdownParent;
	public Dropdown arenaDropdown;
	public Dropdown modeDropdown;		
	public Dropdown typeDropdown;
	
	public Label sortBackground;
	public Button typeSort;
	public Button arenaSort;
	public Button timeSort;
	public Button modeSort;
	public Button playersSort;
	public Button pingSort;
	
	public Button refreshButton;
	public Button modRefresh;
	
	public Label listArea;							//list out matches
	
	public Button confirmButton;						//JOIN/CREATE

    public Label serverStringLabel;
	
	public Button closeMatchButton;					//moderator delete match

	public Texture2D[] gameModeIcons;
	public Texture2D[] typeIcons;		//friendly, clan, versus, team
	/// <summary>
	/// Column width fractions of the list; the six defaults add up to about 1.0.
	/// </summary>
	public float typeWidthPercent = 0.13157895f;
	public float arenaWidthPercent = 0.28289473f;
	public float timeWidthPercent = 0.13157895f;
	public float modeWidthPercent = 0.23026316f;
	public float playersWidthPercent = 0.13157895f;
	public float pingWidthPercent = 0.09210526f;
	/// <summary>
	/// Screen rectangle of listArea, recomputed at the start of every OnDraw and used as the scroll
	/// viewport for the match rows.
	/// </summary>
	public Rect listRect;
	public int minFontSize = 18;
	public int maxFontSize = 26;
	public Color goodColor;
	public Color badColor;
	public Color fillColor;
	public Color fillColor2;
	public Color selectedColor;
	public Color darkenColor;
	public Texture2D background;						//main menu bg
	public Texture2D overlay;							//basic overlay
	public Texture2D fill;								//four corners
	public int width;
	public int height;
	/// <summary>
	/// Row height at a screen ratio of 1; OnDraw scales it by GUIControl.screenRatio.y and rounds,
	/// so a ratio of 1.2 gives 60 pixel rows.
	/// </summary>
	public int rowHeight = 50;
	/// <summary>
	/// Seconds within which a second click on the same row counts as a double click and confirms
	/// the join.
	/// </summary>
	public float doubleClickDelay = 0.35f;
	/// <summary>
	/// Ping thresholds for the colour ramp in OnDraw: pings at or below the first are fully good,
	/// at or above the third fully bad, and the middle value picks which half of the ramp is used.
	/// </summary>
	public int[] pingValues = new int[] {50, 125, 250};
	
	public Texture2D bgImage;					//bg for panels
	/// <summary>
	/// Set every frame in OnUpdate from minFontSize, even while the screen is hidden, and applied
	/// to the list row style.
	/// </summary>
	private int fontSize;

	private Vector2 scrollPos;
	private Color pingColor;
	/// <summary>
	/// Id of the sort header currently pressed, or -1 after SortMatches falls back to no sorting;
	/// clicking the same header again reverses the list instead of sorting it again.
	/// </summary>
	private int curSortID;
	/// <summary>
	/// Position in sortedMatches (the displayed row), not an index into activeMatches; -1 means no
	/// row is selected.
	/// </summary>
	private int selectedMatch;
	/// <summary>
	/// Session id of the selected match, kept so that OnMatchListReceived can find the same match
	/// again after a refresh reorders or replaces the list.
	/// </summary>
	private int selectedMatchID;		//secondary selection check
	private float clickTime;

	private bool isLoggedIn;
	
	/// <summary>
	/// Arena ids in the order of mapOption values and, shifted by one because of the leading "All"
	/// entry, of arenaDropdown labels.
	/// </summary>
	private int[] arenaIDs;
	private GameMode[] availableGameModes;
	
	private GameSessionInfo[] activeMatches;		//global list created, not sorted, updated periodically
	private int[] sortedMatches;					//can't sort the actual list, as it's being refreshed, and players are joining with actual ids 
	
	/// <summary>
	/// Time before which the refresh buttons do nothing; each accepted refresh pushes it 5 seconds
	/// ahead.
	/// </summary>
	private float nextRefreshTime;
	
	/// <summary>
	/// Localised base texts for the score, time and player labels; OnModeSelection appends the
	/// mode's allowed range to each.
	/// </summary>
	private string[] optionsText;
	
	//sort list type
	private enum MatchSortMode
	{
		None,
		Type,
		Arena,
		Time,
		Mode,
		Players,
		Ping,
	}
	private MatchSortMode sortMode;
	private bool reverseSort;
	
	/// <summary>
	/// Name of the GUI control that had keyboard focus on the previous draw; a change triggers
	/// label highlighting and ConstrainOptions.
	/// </summary>
	private string lastFocusedField = String.Empty;
	
	private GameMode selectedGameMode;
	/// <summary>
	/// True only after a clan is picked from clanList; OnUpdate drops it once the typed name no
	/// longer matches validClanName, and for match type 3 the confirm button is disabled while it
	/// is false.
	/// </summary>
	private bool validOpposingClan;
	private string validClanName;
	
	/// <summary>
	/// Parallel to modeDropdown labels: entry 0 is -1 for "All", and the rest are the ids of the
	/// listed game modes, passed as the mode filter to LoadMatchList.
	/// </summary>
	private int[] gameModeIDs;
	
	/// <summary>
	/// Localises the static texts, then, when FeatureManager.offsetAssetVersion is set, darkens
	/// both row fill colours. Multiplying a Color scales alpha too, so alpha ends at 1.4 times its
	/// start: 0.5 becomes 0.35 and then 0.7.
	/// </summary>
	public override void OnStart() {		
		SetupLocalization();

		if ( FeatureManager.offsetAssetVersion ) {
			fillColor *= 0.7f;
			fillColor2 *= 0.7f;
			fillColor.a = fillColor.a * 2;
			fillColor2.a = fillColor2.a * 2;
		}
	}
	
	/// <summary>
	/// Per-frame state update; font size is kept current even while hidden, everything else runs
	/// only while shown.
	/// </summary>
	public override void OnUpdate() {
		fontSize = (int)(minFontSize * GUIControl.screenRatio.y);
		if ( !showGUI ) return;
		
		createArea.Alpha(alpha);
		browseArea.Alpha(alpha);
		confirmButton.Alpha(alpha);

		// Places the refresh button at the left edge when no confirm button is shown, otherwise 30
		// pixels past the confirm button's width.
		if ( !confirmButton.activeSelf ) refreshButton.position.x = 15;
		else refreshButton.position.x = confirmButton.GetAlignedPos().width + 30;
		
		if ( LobbyController.role > 0 ) modRefresh.activeSelf = true;
		else modRefresh.activeSelf = false;
		
		if ( createArea.activeSelf ) {
			// String.Compare over at most maxLength characters detects any edit to the chosen clan
			// name; once it differs the opponent is no longer treated as valid.
			if ( validOpposingClan && String.Compare(clanNameField.text, 0, validClanName, 0, clanNameField.maxLength) != 0 )
				validOpposingClan = false;
			if ( matchTypeDropdown.selected == 3 ) confirmButton.disabled = !validOpposingClan;
		}

        //show server string if the user is a moderator
        serverStringLabel.activeSelf = LobbyController.role > 2;
	}
	
	/// <summary>
	/// Paints the whole screen in immediate mode: background, overlay, then either the create panel
	/// or the match list with the browse panel, and finally the confirm and close buttons.
	/// GUI.enabled is turned off while any window or the card window is open and is restored to its
	/// previous value at the end.
	/// </summary>
	public override void OnDraw() {
		if ( !showGUI || GUIControl.TheSkin == null ) return;
		bool lastState = GUI.enabled;
		GUI.enabled = !(WindowManager.IsAnyWindowOpen() || LobbyController.isCreditCardWindowOpen);
		width = Screen.width;
		height = Screen.height;
		if ( width < 100 || height < 100 ) return;		//some init issue
		GUI.color = GUIControl.MenuTint;
		// The background's alpha is the menu tint's alpha times this screen's fade alpha, so
		// fading the screen also fades the tint.
		float alphaTmp = GUI.color.a * alpha;				//alpha is pulled from the menu tint
		Color colorTmp = GUI.color;
		colorTmp.a = alphaTmp;
		GUI.color = colorTmp;
		GUI.DrawTexture( new Rect(0, 0, width, height), background );
		
		// Flips the GUI matrix vertically around the screen centre so the overlay is drawn upside
		// down; the matrix is reset to identity right after.
		GUIUtility.ScaleAroundPivot(new Vector2(1, -1), new Vector2(Screen.width/2, Screen.height/2));
		GUI.color = Color.white;
		alphaTmp = alpha;
		Color colorTmp2 = GUI.color;
		colorTmp2.a = alphaTmp;
		GUI.color = colorTmp2;
		GUI.DrawTexture( new Rect(0, 0, width, height), overlay );
		GUI.matrix = Matrix4x4.identity;
		GUI.color = Color.white;
		
		listRect = listArea.GetAlignedPos();
		
		// Rounded so rows sit on whole pixels; the same value sizes the scroll content, row
		// positions and the filler stripes.
		float rowHeightAdjusted = Mathf.Round(GUIControl.screenRatio.y * rowHeight);
		
		if ( createArea.activeSelf )
		{
			// The arena screenshot is drawn once at full alpha, then several times at quarter
			// alpha shifted horizontally by -1, 1, -2, 2, -3, 3, -4 and 4 pixels and vertically by
			// -1, -2, 0, -3, 1, -4 and 2 pixels, which smears it into a soft backdrop.
			if ( bgImage ) 
			{
				GUI.color = Color.white;
				alphaTmp = alpha;
				Color colorTmp3 = GUI.color;
				colorTmp3.a = alphaTmp;
				GUI.color = colorTmp3;
				Rect r = new Rect( 0, 0, width, height);
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				
				alphaTmp = alpha * 0.25f;
				Color colorTmp4 = GUI.color;
				colorTmp4.a = alphaTmp;
				GUI.color = colorTmp4;
				r.x--;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x+=2;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x-=3;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x+=4;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x-=5;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x+=6;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x-=7;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x+=8;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.x = 0;
				
				r.y--;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.y--;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.y+=2;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.y-=3;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.y+=4;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.y-=5;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
				r.y+=6;
				GUI.DrawTexture( r, bgImage, ScaleMode.ScaleAndCrop, true );
			}

			// A darkening box over the whole screen sits between the backdrop and the create panel
			// so the panel stays readable.
			GUI.color = darkenColor;
			alphaTmp = GUI.color.a * alpha;
			Color colorTmp5 = GUI.color;
			colorTmp5.a = alphaTmp;
			GUI.color = colorTmp5;
			GUI.Box( new Rect(0, 0, width, height), String.Empty, GUIControl.TheSkin.box );
			GUI.color = Color.white;

			createArea.Draw();
			// Runs once per focus change: the label of the newly focused field is highlighted, all
			// three option fields are clamped to the mode's ranges, and focusing the clan name
			// field clears its text for typing.
			if ( GUI.GetNameOfFocusedControl() != lastFocusedField ) {
				lastFocusedField = GUI.GetNameOfFocusedControl();
				scoreLabel.useBGTex = (lastFocusedField == scoreField.controlName);
				timeLabel.useBGTex = (lastFocusedField == timeField.controlName); 
				playersLabel.useBGTex = (lastFocusedField == playersField.controlName);
				ConstrainOptions();
				if ( lastFocusedField == clanNameField.controlName ) clanNameField.text = String.Empty;
			}
		}
		else
		{	
			GUI.color = Color.white;
			alphaTmp = alpha;
			Color colorTmp6 = GUI.color;
			colorTmp6.a = alphaTmp;
			GUI.color = colorTmp6;
			
			// While any filter dropdown is open, row buttons are not created, so clicks on the
			// open list do not select a match underneath, and the screen is dimmed below.
			bool arrowsUnhidden = arenaDropdown.containsMouse || modeDropdown.containsMouse || typeDropdown.containsMouse;
			bool arrowsDropped = arenaDropdown.open || modeDropdown.open || typeDropdown.open;
			
			int i;
		
			//--- draw list ---
			if ( activeMatches != null && activeMatches.Length > 0 ) {
				int count = activeMatches.Length;
				GUIStyle s = new GUIStyle(GUIControl.TheSkin.label);
				s.fontSize = fontSize;
				s.alignment = TextAnchor.MiddleLeft;
				s.padding = GUIControl.TheSkin.button.padding;
				
				// Scroll content is 16 pixels narrower than the list to leave room for the
				// scrollbar; the row highlight is narrowed by 16 only when the content is taller
				// than the list and a scrollbar actually shows.
				Rect scrollRect = new Rect(0, 0, listRect.width - 16, (count * rowHeightAdjusted));	
				float scrollbarWidth = 0;
				
				if ( scrollRect.height > listRect.height ) scrollbarWidth = 16;
		
				GUI.skin = GUIControl.TheSkin;
				scrollPos = GUI.BeginScrollView(listRect, scrollPos, scrollRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
			
				Rect r2 = new Rect(0, 0, 0, rowHeightAdjusted);
				Rect r3 = new Rect();
		
				GameSessionInfo info = null;
				string pingString = null;
				int type = 0;
				
				for ( i = 0; i < count; i++ ) {
		            // Rows are drawn in sorted order, while activeMatches itself stays in the
		            // order it arrived.
		            info = activeMatches[sortedMatches[i]];
		            r2.y = i * r2.height;

	                //match type
	                r2.x = 0;
	                r2.width = typeSort.GetAlignedPos().width;
		            r3 = new Rect(r2.x, r2.y, listRect.width - scrollbarWidth, r2.height);
		            // Alternating row stripes, each scaled by the screen's fade alpha.
		            if ( i % 2 == 0 ) GUI.color = fillColor; else GUI.color = fillColor2;
			            alphaTmp = GUI.color.a * alpha;
			            Color colorTmp7 = GUI.color;
			            colorTmp7.a = alphaTmp;
			            GUI.color = colorTmp7;
		            GUI.DrawTexture( r3, fill, ScaleMode.StretchToFill, false );
		            GUI.color = selectedColor;
			            alphaTmp = alpha;
			            Color colorTmp8 = GUI.color;
			            colorTmp8.a = alphaTmp;
			            GUI.color = colorTmp8;
		            if ( !arrowsDropped && GUI.Button(r3, String.Empty, GUIControl.TheSkin.customStyles[4]) ) {
			            // A second click on the same row within doubleClickDelay confirms; any
			            // other click selects the row, records its session id and time, shows the
			            // join button, and shows the close button only to roles above 0.
			            if ( Time.time - clickTime < doubleClickDelay && selectedMatch == i ) NavMenuViewController.OnConfirmButton();
			            else {
				            selectedMatch = i;
				            selectedMatchID = info.id;
				            clickTime = Time.time;
				            confirmButton.activeSelf = true;
							closeMatchButton.activeSelf = LobbyController.role > 0;
			            }
		            }
		            if ( selectedMatch == i ) {
			            if ( arrowsDropped ) GUI.Box( r3, String.Empty, GUIControl.TheSkin.box );
			            else GUI.Toggle( r3, true, String.Empty, GUIControl.TheSkin.button );
			            GUI.color = new Color(0.1f, 0.1f, 0.1f, alpha);
		            }
		            else {
			            GUI.color = Color.white;
				            alphaTmp = alpha;
				            Color colorTmp9 = GUI.color;
				            colorTmp9.a = alphaTmp;
				            GUI.color = colorTmp9;
		            }
					type = 0;
					// Type icon: 4 when both opponent names are non-empty, 3 when only one is,
					// otherwise the arena's game type minus one, or 0 when the controller reports
					// the match as infantry only.
					if ( !String.IsNullOrEmpty(info.opponent1) || !String.IsNullOrEmpty(info.opponent2) ) {
						if ( info.opponent1 != String.Empty && info.opponent2 != String.Empty ) type = 4;
						else type = 3;
					}
					else if ( !controller.IsGameInfantryOnly(info) ) type = (int)MatchMakerViewController.GetArenaGameType(info.map) - 1;
		            s.alignment = TextAnchor.MiddleCenter;
		            GUI.Label( r2, typeIcons[type], s );
		            s.alignment = TextAnchor.MiddleLeft;

	                //arena
	                r2.x = arenaSort.GetAlignedPos().x;
	                r2.width = arenaSort.GetAlignedPos().width;
		            // Roles of 1 and above see the session id in brackets before the arena name.
		            if ( LobbyController.role >= 1 ) {
			            string arenaName = "[" + info.id + "] " + controller.GetArenaName(info.map);
			            GUI.Label( r2, arenaName, s );
		            }
		            else GUI.Label( r2, controller.GetArenaName(info.map), s );
	
	                //time
	                r2.x = timeSort.GetAlignedPos().x;
	                r2.width = timeSort.GetAlignedPos().width;
		            // Integer division, so a gameTime of 600 shows as 10 and 90 shows as 1.
		            GUI.Label( r2, (info.gameTime / 60).ToString(), s );
            		
	                //mode
	                r2.x = modeSort.GetAlignedPos().x;
	                r2.width = modeSort.GetAlignedPos().width;
		            GUI.Label( r2, GameModeManager.getItem(info.gameType).name, s );
            		
	                //players
	                r2.x = playersSort.GetAlignedPos().x;
	                r2.width = playersSort.GetAlignedPos().width;
		            string playerString = info.playerCount + "/" + info.playerLimit;
		            GUI.Label( r2, playerString, s );
            		
	                //ping
                    float timeRatio = Mathf.Clamp01( Mathf.InverseLerp( pingValues[0], pingValues[2], info.ping ) ) * 2;
                    if ( info.ping >= pingValues[1] ) {
                        timeRatio -= 1;
                        pingColor = Color.Lerp( Color.yellow, badColor, timeRatio );
                    }
                    else pingColor = Color.Lerp( goodColor, Color.yellow, timeRatio );
                    pingColor.a = alpha;
                    GUI.contentColor = pingColor;
	                r2.x = pingSort.GetAlignedPos().x;
	                r2.width = pingSort.GetAlignedPos().width;
		            // A ping of 0 is stored back into the match as -1, meaning unknown, and shown
		            // as a dash; the ping sort also treats -1 as unknown.
		            if ( info.ping == 0 ) info.ping = -1;
		            pingString = (info.ping != -1) ? info.ping.ToString() : "-";
		            GUI.Label( r2, pingString, s );
		            GUI.contentColor = Color.white;
		        }
		
		        // Keeps drawing striped filler rows below the last match until the list area is
		        // filled, continuing the stripe parity.
		        i = count;
		        while ( r3.yMax < listRect.height ) {
		            r3.y = i * rowHeightAdjusted;
		            if ( i % 2 == 0 ) GUI.color = fillColor; else GUI.color = fillColor2;
			            alphaTmp = GUI.color.a * alpha;
			            Color colorTmp10 = GUI.color;
			            colorTmp10.a = alphaTmp;
			            GUI.color = colorTmp10;
		            GUI.DrawTexture( r3, fill, ScaleMode.StretchToFill, false );
		            i++;
		        }
		        GUI.color = Color.white;
		        GUI.EndScrollView(true);
		        GUI.matrix = Matrix4x4.identity;
			}
			else {
				// With no matches the list area is still filled with empty alternating stripes,
				// drawn inside a group at the list's position.
				Rect emptyRect = new Rect(0, 0, listRect.width, rowHeightAdjusted);
				i = 0;
	            GUI.BeginGroup(listRect);
		        while ( emptyRect.yMax < listRect.height ) {
		            emptyRect.y = i * rowHeightAdjusted;
		            if ( i % 2 == 0 ) GUI.color = fillColor; else GUI.color = fillColor2;
			            alphaTmp = GUI.color.a * alpha;
			            Color colorTmp11 = GUI.color;
			            colorTmp11.a = alphaTmp;
			            GUI.color = colorTmp11;
		            GUI.DrawTexture( emptyRect, fill, ScaleMode.StretchToFill, false );
		            i++;
		        }
		        GUI.color = Color.white;
	            GUI.EndGroup();
			}
			
			if ( arrowsDropped ) {
				GUI.color = new Color(0.3f, 0.3f, 0.3f, 0.2f * alpha);
				GUI.Box( new Rect(0, 0, Screen.width, Screen.height), String.Empty, GUIControl.TheSkin.box );
				GUI.color = Color.white;
			}

			// The browse panel is drawn after the list and the dim overlay, so its open dropdowns
			// stay on top and are not darkened.
			browseArea.Draw();
		}
		confirmButton.Draw();
		closeMatchButton.Draw();
		GUI.enabled = lastState;
	}
	
	/// <summary>
	/// Fills control texts from the "Menu", "Options" and "Friends" language tables, upper-cased;
	/// called once from OnStart.
	/// </summary>
	private void SetupLocalization() {
		modRefresh.text = Language.getText("Menu", "Refresh my pool").ToUpper();
		refreshButton.text = Language.getText("Menu", "Refresh").ToUpper();
	
		optionsTitle.text = Language.getText("Menu", "Options").ToUpper();
		publicButton.text = Language.getText("Menu", "Public").ToUpper();
		privateButton.text = Language.getText("Menu", "Private").ToUpper();
		optionsText = new string[3];
		optionsText[0] = Language.getText("Menu", "Score limit").ToUpper();
		optionsText[1] = Language.getText("Menu", "Time limit").ToUpper();
		optionsText[2] = Language.getText("Menu", "Players").ToUpper();
		radarLabel.text = Language.getText("Menu", "Radar").ToUpper();
		radarOn.text = Language.getText("Options", "Off").ToUpper();
		clanNameLabel.text = Language.getText("Friends", "Clan").ToUpper();
		
		browseTitle.text = Language.getText("Menu", "Browse Matches").ToUpper();
		arenaDropdown.title = Language.getText("Menu", "Arena").ToUpper();
		modeDropdown.title = Language.getText("Menu", "Mode").ToUpper();
		typeDropdown.title = Language.getText("Menu", "Match").ToUpper();
	}

	public override bool IsOpen() {
		return showGUI;
	}

	/// <summary>
	/// Initialises every control, wires the parent-child tree for both panels and binds each
	/// control's action to its handler; the handlers below are reached only through these bindings.
	/// It ends with match type 0, radar off and disabled, no sorting, and the screen hidden until a
	/// Show call.
	/// </summary>
	public override void Init() {
		createArea.Init();
		createSubParent.Init();
		createTitle.Init();
		matchTypeLabel.Init();
		matchTypeDropdown.Init();
		
		mapParent.Init();
		mapImage.Init();
		mapTypeImage.Init();
		mapOption.Init();
		modeParent.Init();
		modeImage.Init();
		modeOption.Init();
		
		optionsParent.Init();
		optionsBG.Init();
		optionsTitle.Init();
		
		createArea.AddChild(createSubParent);
		createSubParent.AddChild(createTitle);
		createSubParent.AddChild(mapParent);
		createSubParent.AddChild(optionsParent);
		
		matchTypeDropdown.SetAction(OnCreateButton);
		mapOption.SetAction(OnMapButton);
		modeOption.SetAction(OnModeSelection);
		
		scoreLabel.Init();
		scoreField.Init();
		timeLabel.Init();
		timeField.Init();
		playersLabel.Init();
		playersField.Init();
		radarLabel.Init();
		radarOn.Init();
		clanNameLabel.Init();
		clanNameField.Init();
		clanFind.Init();
		clanList.Init();
		
		invisiButton.Init();
		
		optionsParent.AddChild(optionsBG);
		optionsParent.AddChild(optionsTitle);
		optionsParent.AddChild(matchTypeLabel);
		
		optionsParent.AddChild(scoreLabel);
		optionsParent.AddChild(scoreField);
		optionsParent.AddChild(timeLabel);
		optionsParent.AddChild(timeField);
		optionsParent.AddChild(playersLabel);
		optionsParent.AddChild(playersField);
		optionsParent.AddChild(radarLabel);
		optionsParent.AddChild(radarOn);
		optionsParent.AddChild(clanNameLabel);
		optionsParent.AddChild(clanNameField);
		
		
		optionsParent.AddChild(clanFind);
		optionsParent.AddChild(clanList);
		
		// invisiButton hangs under the options background rather than directly under
		// optionsParent.
		optionsBG.AddChild(invisiButton);
		
		optionsParent.AddChild(matchTypeDropdown);
		
		radarOn.SetAction(OnOption);
		clanFind.SetAction(OnOption);
		clanList.SetAction(OnOption);
		clanNameField.SetAction(OnClanName);
		
		infoMapBG.Init();
		infoMapInfo.Init();
		infoModeBG.Init();
		infoModeInfo.Init();
		
		mapParent.AddChild(mapOption);
		mapParent.AddChild(infoMapBG);
		mapParent.AddChild(mapImage);
		mapParent.AddChild(mapTypeImage);
		mapParent.AddChild(infoMapInfo);
		mapParent.AddChild(modeParent);
		
		modeParent.AddChild(modeOption);
		modeParent.AddChild(infoModeBG);
		modeParent.AddChild(modeImage);
		modeParent.AddChild(infoModeInfo);
		
		//browse area
		browseArea.Init();
		browseSubParent.Init();
		
		browseTitle.Init();
		
		dropdownParent.Init();
		arenaDropdown.Init();
		modeDropdown.Init();
		typeDropdown.Init();
		
		sortBackground.Init();
		typeSort.Init();
		arenaSort.Init();
		timeSort.Init();
		modeSort.Init();
		playersSort.Init();
		pingSort.Init();
		
		refreshButton.Init();
		modRefresh.Init();
		listArea.Init();
		
        serverStringLabel.Init();
		
		browseArea.AddChild(browseSubParent);
		browseArea.AddChild(dropdownParent);
		
		browseSubParent.AddChild(browseTitle);
		
		dropdownParent.AddChild(arenaDropdown);
		dropdownParent.AddChild(modeDropdown);
		dropdownParent.AddChild(typeDropdown);

        browseSubParent.AddChild(sortBackground);
		browseSubParent.AddChild(typeSort);
		browseSubParent.AddChild(arenaSort);
		browseSubParent.AddChild(timeSort);
		browseSubParent.AddChild(modeSort);
		browseSubParent.AddChild(playersSort);
		browseSubParent.AddChild(pingSort);
        browseSubParent.AddChild(serverStringLabel);
		
		dropdownParent.AddChild(refreshButton);
		// modRefresh is a child of the refresh button, so it follows the refresh button's
		// position, which OnUpdate moves.
		refreshButton.AddChild(modRefresh);
		dropdownParent.AddChild(listArea);
		
		arenaDropdown.SetAction(OnBrowseButton);
		modeDropdown.SetAction(OnBrowseButton);
		typeDropdown.SetAction(OnBrowseButton);
		typeSort.SetAction(OnBrowseButton);
		arenaSort.SetAction(OnBrowseButton);
		timeSort.SetAction(OnBrowseButton);
		modeSort.SetAction(OnBrowseButton);
		playersSort.SetAction(OnBrowseButton);
		pingSort.SetAction(OnBrowseButton);
		refreshButton.SetAction(OnBrowseButton);
		modRefresh.SetAction(OnBrowseButton);
		
		confirmButton.Init();
		confirmButton.SetAction(OnConfirm);
		
		closeMatchButton.Init();
		closeMatchButton.SetAction(OnCloseMatchButton);
		
		matchTypeDropdown.selected = 0;
		radarOn.active = false;
		radarOn.disabled = true;
		sortMode = MatchSortMode.None;
		
		//don't reveal until show
		showGUI = false;
	}
	
	/// <summary>
	/// Fades the screen in and clears any row selection; the confirm button shows only when the
	/// create panel is active.
	/// </summary>
	public override void Show() {
		StartCoroutine(Fade(true));
		selectedMatch = -1;
		
		confirmButton.activeSelf = createArea.activeSelf;
		confirmButton.disabled = false;
		closeMatchButton.activeSelf = false;
		selectedMatchID = -1;
	}
	
	/// <summary>
	/// "create" fills the map selector and the match-type dropdown and refreshes the mode and
	/// option fields for the current map; "browse" fills the three filter dropdowns, clears the
	/// list and requests a new one. Any other state is only logged.
	/// </summary>
	public override void Show(string state) {
		if ( state == "create" ) {
			arenaIDs = controller.GetArenaIDs();
			mapOption.values = new string[arenaIDs.Length];
			for ( int i = 0; i < arenaIDs.Length; i++ ) {
				mapOption.values[i] = controller.GetArenaName(arenaIDs[i]).ToUpper();
			}
		
			createArea.activeSelf = true;
			browseArea.activeSelf = false;
			
			// Modes are loaded here only when the screen is not yet visible; OnMapButton below
			// loads them again for the selected map either way.
			if ( !showGUI ) availableGameModes = controller.GetArenaGameModes(arenaIDs[mapOption.selected]);
			
			StartCoroutine(Fade(true));
			
			OnMapButton(mapOption);
			
			confirmButton.text = Language.getText("Menu", "Create").ToUpper();
			
			confirmButton.activeSelf = true;
			
			// Players with a clan name get the match-type menu variant with clan entries; the
			// labels are then looked up in the language table and upper-cased.
			if ( !String.IsNullOrEmpty(ClientScript.clanName) ) matchTypeDropdown.SetInfo(LobbyController.clanMenuWithClan);
			else matchTypeDropdown.SetInfo(LobbyController.clanMenu);
			
			for ( int i = 0; i < matchTypeDropdown.labels.Length; i++ ) {
				matchTypeDropdown.labels[i] = Language.getText("Menu", matchTypeDropdown.labels[i]).ToUpper();
			}
			matchTypeDropdown.selected = 0;

			// Applies the reset match type so the option fields, radar and clan controls match
			// selection 0.
			OnCreateButton(matchTypeDropdown);
		}			
		
		else if ( state == "browse" ) {
			if ( !String.IsNullOrEmpty(ClientScript.clanName) ) typeDropdown.SetInfo(LobbyController.filterMatchMenuWithClan);
			else typeDropdown.SetInfo(LobbyController.filterMatchMenu);
			for ( int i = 0; i < typeDropdown.labels.Length; i++ ) {
				typeDropdown.labels[i] = typeDropdown.labels[i].ToUpper();
			}
			
			//get the arenas available for player right now
			arenaIDs = controller.GetArenaIDs();
			// Label 0 is "All", so dropdown entry k stands for arenaIDs[k - 1] and entry 0 means
			// no arena filter (-1).
			arenaDropdown.labels = new string[arenaIDs.Length + 1];
			arenaDropdown.labels[0] = Language.getText("Menu", "All").ToUpper();
			for ( int i = 0; i < arenaIDs.Length; i++ ) {
				arenaDropdown.labels[i + 1] = controller.GetArenaName(arenaIDs[i]).ToUpper();
			}
			arenaDropdown.listCount = arenaIDs.Length + 1;
			
			// Sized to the full mode count; any mode with id 6 is left out, and "All" takes slot 0
			// with id -1 as the mode filter.
			modeDropdown.labels = new string[GameModeManager.items.Length];
			modeDropdown.labels[0] = Language.getText("Menu", "All").ToUpper();
			gameModeIDs = new int[GameModeManager.items.Length];
			gameModeIDs[0] = -1;
			int index = 1;
			for ( int i = 0; i < GameModeManager.items.Length; i++ ) {
				if ( GameModeManager.items[i].id == 6 ) continue;
				modeDropdown.labels[index] = GameModeManager.items[i].name.ToUpper();
				gameModeIDs[index] = GameModeManager.items[i].id;
				index++;
			}
			modeDropdown.listCount = modeDropdown.labels.Length;
			
			createArea.activeSelf = false;
			browseArea.activeSelf = true;
			
			selectedMatch = -1;
			selectedMatchID = -1;
			
			int arenaFilter = (arenaDropdown.selected != 0) ? arenaIDs[arenaDropdown.selected-1] : -1;
			int modeFilter = gameModeIDs[modeDropdown.selected];
			// The type dropdown's index is cast straight to MatchType, so its entries have to
			// follow the enum's order.
			MatchType typeFilter = (MatchType)typeDropdown.selected;
			
			// Clearing the list makes OnDraw show empty stripes until OnMatchListReceived delivers
			// the new list.
			activeMatches = null;
			controller.LoadMatchList(arenaFilter, modeFilter, typeFilter);
			
			confirmButton.text = Language.getText("Character", "Join").ToUpper();
			confirmButton.activeSelf = false;
			
			StartCoroutine(Fade(true));
		}
		
		else LogMgr.Log(LogCategory.ServerQuery, "Invalid state to show MatchMaker: " + state);
	}
	
	public override void Hide() {
		StartCoroutine(Fade(false));
	}
	
	//bring up arena list
	public override void OnCreateButton(GUIControl c) {
		// Reacts only to the match-type dropdown. Selection 1 makes the match private with
		// editable score, time and player fields and the radar toggle enabled; every other
		// selection makes it public, locks those fields to the mode's defaults and turns the radar
		// off. Selection 3 also shows the clan name field and search button. The clan name text
		// and validClanName are reset on every change.
		if ( c.id == matchTypeDropdown.id ) {
			clanNameField.text = "Find A Clan";
			validClanName = String.Empty;
			if ( matchTypeDropdown.selected == 1 /*MatchType.Practice*/ ) {
				publicButton.active = false; privateButton.active = true;
				radarOn.disabled = false;
				scoreField.editable = true;
				timeField.editable = true;
				playersField.editable = true;
				scoreField.text = selectedGameMode.defaultScore.ToString();
				timeField.text = selectedGameMode.defaultTime.ToString();
				playersField.text = selectedGameMode.defaultPlayers.ToString();
				
				clanNameLabel.activeSelf = false;
				clanNameField.activeSelf = false;
				clanFind.activeSelf = false;
				clanList.activeSelf = false;
				
				scoreField.useBGTex = true;
				timeField.useBGTex = true;
				playersField.useBGTex = true;
				
				confirmButton.activeSelf = true;
				confirmButton.disabled = false;
			}
			else {
				publicButton.active = true; privateButton.active = false;
				radarOn.active = false; radarOn.disabled = true;
				radarOn.text = Language.getText("Options", "Off").ToUpper();
				scoreLabel.useBGTex = false;
				timeLabel.useBGTex = false;
				playersLabel.useBGTex = false;
				scoreField.useBGTex = false;
				timeField.useBGTex = false;
				playersField.useBGTex = false;
				scoreField.editable = false;
				timeField.editable = false;
				playersField.editable = false;
				scoreField.text = selectedGameMode.defaultScore.ToString();
				timeField.text = selectedGameMode.defaultTime.ToString();
				playersField.text = selectedGameMode.defaultPlayers.ToString();
				clanList.activeSelf = false;
				
				confirmButton.activeSelf = true;
				confirmButton.disabled = false;
				
				if ( matchTypeDropdown.selected == 3 ) {
					clanNameLabel.activeSelf = true;
					clanNameField.activeSelf = true;
					clanFind.activeSelf = true;	
				}
				else {
					clanNameLabel.activeSelf = false;
					clanNameField.activeSelf = false;
					clanFind.activeSelf = false;
				}								
			}
		}
	}
	
	/// <summary>
	/// For the newly selected arena: loads its game modes, sets the description text, refills the
	/// mode selector and applies the mode, picks the type icon and starts downloads of the
	/// thumbnail and backdrop, which arrive later through OnArenaThumbLoaded and
	/// OnArenaScreenLoaded.
	/// </summary>
	public override void OnMapButton(GUIControl c) {
		if ( c.id == mapOption.id ) {
			availableGameModes = controller.GetArenaGameModes(arenaIDs[mapOption.selected]);

			if ( NavMenuViewController.arenaInfo.ContainsKey(arenaIDs[mapOption.selected]) )
				infoMapInfo.text = NavMenuViewController.arenaInfo[arenaIDs[mapOption.selected]];
			else infoMapInfo.text = "Map description not found.";
				
			modeOption.values = new string[availableGameModes.Length];
			for ( int i = 0; i < availableGameModes.Length; i++ )
				modeOption.values[i] = availableGameModes[i].name.ToUpper();
			
			if ( mapOption.selected >= modeOption.values.Length ) modeOption.selected = 0;
			OnModeSelection(modeOption);
			
			// The old thumbnail is cleared at once so the previous arena's image is not shown
			// while the new one downloads.
			mapImage.bgTex = null;
			// Arena game type 1 maps to icon 0, type 2 to icon 1, and any other value to icon 2.
			int type = (int)MatchMakerViewController.GetArenaGameType(arenaIDs[mapOption.selected]);
			LogMgr.Log(LogCategory.ServerQuery, "match type: " + type);
			if ( type == 1 /*pvp*/ ) type = 0;
			else if ( type == 2 /*cpvp*/ ) type = 1;
			else type = 2;
			mapTypeImage.tex = typeIcons[type];
			
			NavMenuViewController.downloadArenaThumb(arenaIDs[mapOption.selected]);
			NavMenuViewController.downloadArenaScreen(arenaIDs[mapOption.selected]);
		}
	}
	/// <summary>
	/// Clamps an out-of-range mode index to 0, then shows the chosen mode's ranges on the labels,
	/// resets the fields to its defaults and looks up its icon and description. gameModeIcons is
	/// indexed by the mode id, so it needs an entry for every id a map can offer.
	/// </summary>
	public override void OnModeSelection(GUIControl c) {
		if ( modeOption.selected >= availableGameModes.Length ) modeOption.selected = 0;
		selectedGameMode = availableGameModes[modeOption.selected];
		scoreLabel.text = optionsText[0] + " [" + selectedGameMode.minScore + " - " + selectedGameMode.maxScore + "]";
		scoreField.text = selectedGameMode.defaultScore.ToString();
		
		timeLabel.text = optionsText[1] + " [" + selectedGameMode.minTime + " - " + selectedGameMode.maxTime + "]";
		timeField.text = selectedGameMode.defaultTime.ToString();
	
		playersLabel.text = optionsText[2] + " [" + selectedGameMode.minPlayers + " - " + selectedGameMode.maxPlayers + "]";
		playersField.text = selectedGameMode.defaultPlayers.ToString();
		
		modeImage.tex = gameModeIcons[availableGameModes[modeOption.selected].id];
		if ( NavMenuViewController.gameModeInfo.ContainsKey(selectedGameMode.id) )
			infoModeInfo.text = NavMenuViewController.gameModeInfo[selectedGameMode.id];
		else infoModeInfo.text = "Game mode description not found.";
	}
	
	/// <summary>
	/// Handles the radar toggle, the clan search button and a pick from the clan result list.
	/// </summary>
	public override void OnOption(GUIControl c) {
		if ( c.id == radarOn.id ) {
			radarOn.active = !radarOn.active;
			radarOn.text = ((!radarOn.active) ? Language.getText("Options", "Off") : Language.getText("Options", "On")).ToUpper();
		}
		else if ( c.id == clanFind.id ) {
			clanList.activeSelf = false;
			// The search runs only for a non-empty name and when
			// MSConnectionClientSide.checkAntiFlood passes; results come back through
			// OnReceivedClanList.
			if ( clanNameField.text != String.Empty && MSConnectionClientSide.checkAntiFlood() ) {
				controller.FindClan(clanNameField.text);
			}
		}
		else if ( c.id == clanList.id ) {
			// selected is -1 when nothing is picked; a real pick copies the name into the field,
			// records it as the valid opponent and enables confirm.
			if ( clanList.selected != -1 ) {
				clanNameField.text = clanList.items[clanList.selected];
				validClanName = clanNameField.text;
				clanList.activeSelf = false;
				validOpposingClan = true;
				confirmButton.disabled = false;
			}
		}
	}
	
	//bring up match browser list
	public override void OnBrowseButton(GUIControl c) {
		// Pressing the active sort header again only reverses the current order with FlipSort,
		// without sorting again.
		if ( c.id == curSortID ) { 
			reverseSort = !reverseSort;
			FlipSort();
		}
		else {
			// Any control whose id lies between typeSort's and pingSort's ids is treated as a sort
			// header: all headers are released and this one pressed and remembered.
			if ( c.id >= typeSort.id && c.id <= pingSort.id ) {
				typeSort.active = 
				arenaSort.active =
				timeSort.active =
				modeSort.active =
				playersSort.active = 
				pingSort.active = false;
				LogMgr.Log(LogCategory.ServerQuery, c.GetType() + String.Empty);
				(c as Button).active = true;
				curSortID = c.id;
			}
			
			// A filter change reloads the list from the controller without the refresh cooldown;
			// sorting applies later, when the list arrives.
			if ( c.id == arenaDropdown.id || c.id == modeDropdown.id || c.id == typeDropdown.id ) {
				int arenaFilter = (arenaDropdown.selected != 0) ? arenaIDs[arenaDropdown.selected-1] : -1;
				int modeFilter = gameModeIDs[modeDropdown.selected];
				MatchType typeFilter = (MatchType)typeDropdown.selected;
				controller.LoadMatchList(arenaFilter, modeFilter, typeFilter);
			}
			
			else if ( c.id == typeSort.id ) { sortMode = MatchSortMode.Type; SortMatches(); }
			else if ( c.id == arenaSort.id ) { sortMode = MatchSortMode.Arena; SortMatches(); }
			else if ( c.id == timeSort.id ) { sortMode = MatchSortMode.Time; SortMatches(); }
			else if ( c.id == modeSort.id ) { sortMode = MatchSortMode.Mode; SortMatches(); }
			else if ( c.id == playersSort.id ) { sortMode = MatchSortMode.Players; SortMatches(); }
			else if ( c.id == pingSort.id ) { sortMode = MatchSortMode.Ping; SortMatches(); }
			else if ( c.id == refreshButton.id ) {
				// Manual refreshes are throttled to one per 5 seconds.
				if ( Time.time > nextRefreshTime ) {
					int arenaFilter2 = (arenaDropdown.selected != 0) ? arenaIDs[arenaDropdown.selected-1] : -1;
					int modeFilter2 = gameModeIDs[modeDropdown.selected];
					MatchType typeFilter2 = (MatchType)typeDropdown.selected;
					controller.LoadMatchList(arenaFilter2, modeFilter2, typeFilter2);
					nextRefreshTime = Time.time + 5;
					LogMgr.Log(LogCategory.ServerQuery, "refreshing matches...");
				}
			}
			else if ( c.id == modRefresh.id ) {
				if ( Time.time > nextRefreshTime ) {
					int arenaFilter3 = (arenaDropdown.selected != 0) ? arenaIDs[arenaDropdown.selected-1] : -1;
					int modeFilter3 = gameModeIDs[modeDropdown.selected];
					MatchType typeFilter3 = (MatchType)typeDropdown.selected;
					// The moderator refresh passes an extra true flag to LoadMatchList; it shares
					// the same 5 second cooldown as the normal refresh.
					controller.LoadMatchList(arenaFilter3, modeFilter3, typeFilter3, true);
					nextRefreshTime = Time.time + 5;
					LogMgr.Log(LogCategory.ServerQuery, "refreshing matches...");
				}
			}
		}
	}
	
	public override void OnConfirm(GUIControl c) {
		NavMenuViewController.OnConfirmButton();
	}
	
	/// <summary>
	/// Reads the selected row through sortedMatches and asks for that session to be closed by id.
	/// </summary>
	public override void OnCloseMatchButton(GUIControl c) {
		if ( activeMatches != null && activeMatches.Length > 0 ) {
			int id = activeMatches[sortedMatches[selectedMatch]].id;
			NavMenuViewController.OnModeratorCloseMatch(id);
		}
	}
	
	/// <summary>
	/// Builds a new session from the create panel. Match types above 1 are clan paired, with the
	/// player's clan as the first tag and, for type 3, the typed opponent as the second; type 1
	/// gets the tag "_P". The three fields go through int.Parse, which throws on text that is not
	/// an integer.
	/// </summary>
	public override GameSessionInfo GetNewMatchInfo() {
		bool clanPaired = matchTypeDropdown.selected > 1;
		string clanTag1 = String.Empty;
		string clanTag2 = String.Empty;
		if ( clanPaired ) {
			clanTag1 = ClientScript.clanName;
			if ( matchTypeDropdown.selected == 3 ) clanTag2 = clanNameField.text;
		}
		else if ( matchTypeDropdown.selected == 1 ) clanTag1 = "_P";
		
		int score = int.Parse(scoreField.text);
		int time = int.Parse(timeField.text);
		int players = int.Parse(playersField.text);
		
		GameSessionInfo info = new GameSessionInfo(-1, String.Empty, -1, String.Empty, arenaIDs[mapOption.selected], selectedGameMode.id, selectedGameMode.teams, players, selectedGameMode.respawns, time, score, radarOn.active, 0, clanTag1, clanTag2);
		LogMgr.LogWarning(LogCategory.ServerQuery, "new gamesession: " + players + " players, " + score + " score, " + time + " time, " + radarOn.active + " radar, " + clanTag1 + " vs " + clanTag2);
			
		return info;
	}
	
	/// <summary>
	/// Returns the match at the selected displayed row, or null when the list is empty.
	/// </summary>
	public override GameSessionInfo GetSelectedMatchInfo() {
		return (activeMatches != null && activeMatches.Length > 0) ? activeMatches[sortedMatches[selectedMatch]] : null;
	}
	
	/// <summary>
	/// Ignored while hidden. Stores the new list as received, sorts it with the current mode,
	/// requests a ping for each index and restores the earlier selection by session id at its new
	/// sorted position. If that match is gone, the id is cleared and the join button is hidden
	/// again.
	/// </summary>
	public override void OnMatchListReceived(GameSessionInfo[] games) {
		if ( !showGUI ) return;
		serverStringLabel.text = LobbyController.theInstance.getServerName();
		activeMatches = games;
		selectedMatch = -1;
		confirmButton.activeSelf = createArea.activeSelf;
		closeMatchButton.activeSelf = false;
		if ( activeMatches != null && activeMatches.Length > 0 ) {
			SortMatches();
			for ( int i = 0; i < activeMatches.Length; i++ ) {
				controller.LoadPING(i);
				if ( activeMatches[sortedMatches[i]].id == selectedMatchID ) {
					selectedMatch = i;
					confirmButton.activeSelf = true;
					closeMatchButton.activeSelf = LobbyController.role > 0;
				}
			}
			if ( selectedMatch == -1 && selectedMatchID != -1 ) {
				selectedMatchID = -1;
				confirmButton.activeSelf = createArea.activeSelf;
			}
		}
		else {
			sortedMatches = null;
			selectedMatchID = -1;
		}
		if ( games != null ) LogMgr.Log(LogCategory.ServerQuery, "got " + activeMatches.Length + " matches!");
		else LogMgr.Log(LogCategory.ServerQuery, "got 0 matches!");
	}
	
	/// <summary>
	/// Updates the ping of the match with this session id in place; the list is not sorted again,
	/// so a ping sort can go stale until the next list or sort.
	/// </summary>
	public override void OnPingReceived(int sessionID, int ping) {
		if ( !showGUI ) return;
		if ( activeMatches == null || activeMatches.Length == 0 ) return;
		for ( int i = 0; i < activeMatches.Length; i++ ) {
			if ( activeMatches[i].id == sessionID ) {
				activeMatches[i].ping = ping;
				break;
			}
		}
	}

	//val: 0-nothing, 1-match type, 2-arena, 3-time, 4-mode, 5-players, 6-ping
	//reverse: true - high to low
	private void SortMatches() {
		if ( activeMatches == null || activeMatches.Length == 0 ) sortedMatches = null;
		else {
			int count = activeMatches.Length;
			sortedMatches = new int[count];	//0-count matches
			int i;
			int j;
			List<int> l = null;
			bool placedItem = false;
			
			switch ( sortMode ) {
				case MatchSortMode.None:
					// No sorting shows matches in arrival order and also clears the active header
					// and reverse flag.
					for ( i = 0; i < count; i++ ) sortedMatches[i] = i;
					curSortID = -1;
					reverseSort = false;
					break;
					
				case MatchSortMode.Type:
					// Sorting by type is not an ordering here: it falls back to None, shows
					// arrival order and releases the type header.
					sortMode = MatchSortMode.None;
					for ( i = 0; i < count; i++ ) sortedMatches[i] = i;
					typeSort.active = false;
					curSortID = -1;
					reverseSort = false;
					break;
					
				case MatchSortMode.Arena:
					string arenaA = null;
					string arenaB = null;
					l = new List<int>(count);
					
					for ( i = 0; i < count; i++ ) {
						if ( l.Count == 0 ) l.Add(i);
						else {
							placedItem = false;
							arenaA = controller.GetArenaName(activeMatches[i].map);
							for ( j = 0; j < l.Count; j++ ) {
								arenaB = controller.GetArenaName(activeMatches[l[j]].map);
								// Arena and mode columns sort by the displayed names, fetched from
								// the controller or GameModeManager for each comparison.
								if ( String.Compare(arenaA, arenaB) == -1 ) {
									l.Insert(j, i);
									placedItem = true;
									break;
								}
							}
							if ( !placedItem ) l.Add(i);
						}
					}
					
					if ( reverseSort ) l.Reverse();
					sortedMatches = l.ToArray();
					break;
					
				case MatchSortMode.Time:
					int timeA = 0;
					int timeB = 0;
					l = new List<int>(count);
					
					for ( i = 0; i < count; i++ ) {
						if ( l.Count == 0 ) l.Add(i);
						else {
							placedItem = false;
							timeA = activeMatches[i].gameTime;
							for ( j = 0; j < l.Count; j++ ) {
								timeB = activeMatches[l[j]].gameTime;
								if ( timeA < timeB ) {
									l.Insert(j, i);
									placedItem = true;
									break;
								}
							}
							if ( !placedItem ) l.Add(i);
						}
					}
					
					if ( reverseSort ) l.Reverse();
					sortedMatches = l.ToArray();
					break;
					
				case MatchSortMode.Mode:
					string modeA = null;
					string modeB = null;
					l = new List<int>(count);
					
					for ( i = 0; i < count; i++ ) {
						if ( l.Count == 0 ) l.Add(i);
						else {
							placedItem = false;
							modeA = GameModeManager.getItem(activeMatches[i].gameType).name;
							for ( j = 0; j < l.Count; j++ ) {
								modeB = GameModeManager.getItem(activeMatches[l[j]].gameType).name;
								if ( String.Compare(modeA, modeB) == -1 ) {
									l.Insert(j, i);
									placedItem = true;
									break;
								}
							}
							if ( !placedItem ) l.Add(i);
						}
					}
					
					if ( reverseSort ) l.Reverse();
					sortedMatches = l.ToArray();
					break;
					
				case MatchSortMode.Players:
					int playersA = 0;
					int playersB = 0;
					l = new List<int>(count);
					
					for ( i = 0; i < count; i++ ) {
						if ( l.Count == 0 ) l.Add(i);
						else {
							placedItem = false;
							playersA = activeMatches[i].playerCount;
							for ( j = 0; j < l.Count; j++ ) {
								playersB = activeMatches[l[j]].playerCount;
								if ( playersA < playersB ) {
									l.Insert(j, i);
									placedItem = true;
									break;
								}
							}
							if ( !placedItem ) l.Add(i);
						}
					}
					
					if ( reverseSort ) l.Reverse();
					sortedMatches = l.ToArray();
					break;
					
				case MatchSortMode.Ping:
					int pingA = 0;
					int pingB = 0;
					l = new List<int>(count);
					
					for ( i = 0; i < count; i++ ) {
						if ( l.Count == 0 ) l.Add(i);
						else {
							placedItem = false;
							pingA = activeMatches[i].ping;
							for ( j = 0; j < l.Count; j++ ) {
								pingB = activeMatches[l[j]].ping;
								// A match whose ping is still -1 (unknown) is appended at the end
								// when it is placed.
								if ( pingA == -1 ) {
									l.Add(i);
									placedItem = true;
									break;
								}
								else if ( pingA < pingB ) {
									l.Insert(j, i);
									placedItem = true;
									break;
								}
							}
							if ( !placedItem ) l.Add(i);
						}
					}
					
					if ( reverseSort ) l.Reverse();
					sortedMatches = l.ToArray();
					break;
			}
		}
	}
	
	/// <summary>
	/// Reverses the displayed order in place; used when the active sort header is clicked again.
	/// </summary>
	private void FlipSort() {
		if ( sortedMatches != null && sortedMatches.Length > 0 ) Array.Reverse(sortedMatches);
	}
	
	//game pic on the left
	public override void OnArenaThumbLoaded(int arenaID, Texture screen) {
		// Downloads finish asynchronously, so the image is used only if its arena is still the
		// selected map.
		if ( arenaIDs[mapOption.selected] == arenaID ) {
			mapImage.bgTex = screen as Texture2D;
		}
	}

	//bg behind panels
	public override void OnArenaScreenLoaded(int arenaID, Texture screen) {
		if ( arenaIDs[mapOption.selected] == arenaID ) {
			bgImage = screen as Texture2D;
		}
	}
	
	/// <summary>
	/// Coroutine that reports a match creation, with the user id and arena name, to a web endpoint.
	/// It makes up to three attempts, waits 1.5 seconds after each failure, stops at the first
	/// success and logs the outcome.
	/// </summary>
	public override IEnumerator LogCreate() {
		WWWForm form = new WWWForm();
		form.AddField("gid", ClientScript.userID);
		form.AddField("arena", controller.GetArenaName(arenaIDs[mapOption.selected]));
		
		bool success = false;
		WWW w = null;
		for ( int i = 0; i < 3; i++ ) {
			LogMgr.Log(LogCategory.ServerQuery, "Attempting to log match create. Attempt #" + i);
			w = new WWW("https://api.games.example/misc/MatchCreateTracker.php", form);
			yield return w;
			
			if ( !String.IsNullOrEmpty(w.error) ) {
				LogMgr.Log(LogCategory.ServerQuery, "Failed to log create: " + w.error);
				yield return new WaitForSeconds(1.5f);
			}
			else {
				success = true;
				break;
			}
		}
		
		if ( success ) LogMgr.Log(LogCategory.ServerQuery, "Logged match create: " + w.text);
		else LogMgr.Log(LogCategory.ServerQuery, "Failed to log match create.");
		
		yield return null;
	}

	/// <summary>
	/// Clamps each option field to the selected mode's range and replaces text that is not a number
	/// with the mode's default. For example, "999" becomes the maximum score and "abc" becomes the
	/// default score. Only logs a warning when no mode has been selected yet.
	/// </summary>
	private void ConstrainOptions() {
		if ( selectedGameMode == null ) {
			LogMgr.LogWarning(LogCategory.ServerQuery, "no selected game mode!");
		}
		else {
			int val = -1;
			if ( int.TryParse(scoreField.text, out val) ) val = Mathf.Clamp(val, selectedGameMode.minScore, selectedGameMode.maxScore);
			else val = selectedGameMode.defaultScore;
			scoreField.text = val.ToString();

			val = -1;
			if ( int.TryParse(timeField.text, out val) ) val = (int)Mathf.Clamp(val, selectedGameMode.minTime, selectedGameMode.maxTime);
			else val = (int)selectedGameMode.defaultTime;
			timeField.text = val.ToString();

			val = -1;
			if ( int.TryParse(playersField.text, out val) ) val = Mathf.Clamp(val, selectedGameMode.minPlayers, selectedGameMode.maxPlayers);
			else val = selectedGameMode.defaultPlayers;
			playersField.text = val.ToString();
		}
	}
	
	/// <summary>
	/// Fills clanList with the found clan names and sizes its parallel arrays to match, with no
	/// selection; a null or empty result clears the arrays and hides the list.
	/// </summary>
	public override void OnReceivedClanList(ClanItem[] clans) {
		if ( clans != null && clans.Length > 0 ) {
			clanList.items = new string[clans.Length];
			clanList.selected = -1;
			clanList.colors = new int[clans.Length];
			clanList.extraText = new string[clans.Length];
			clanList.highlight = new bool[clans.Length];
			clanList.equippedStates = new int[clans.Length];
			for ( int i = 0; i < clans.Length; i++ ) {
				clanList.items[i] = clans[i].name;
				clanList.colors[i] = 0;
			}
			clanList.activeSelf = true;
		}
		else {
			clanList.items = null;
			clanList.selected = -1;
			clanList.colors = null;
			clanList.extraText = null;
			clanList.highlight = null;
			clanList.equippedStates = null;
			clanList.activeSelf = false;
		}
	}
	
	private void OnClanName(TextField t) {
		// Fires only while the clan name field has focus; it drops focus and starts a search as if
		// the find button had been pressed.
		if ( t.id == clanNameField.id && lastFocusedField == clanNameField.controlName ) {
			GUIControl.FocusControl(String.Empty);
			OnOption(clanFind);
		}
	}
}
