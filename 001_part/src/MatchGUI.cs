/*
 * Runs the in-match menu: join and team buttons, a team-split live scoreboard with sortable
 * columns, consumable and boost shortcut slots, a votekick reason menu, and an end-of-game results
 * screen. OnUpdate polls ClientScript every frame for deploy state, votes and the roster,
 * mirroring the roster into internalPlayerList and re-sorting it when it changes or every
 * plUpdateDelay seconds. OnDraw paints immediate-mode GUI from that cached state, and switches to
 * the results screen while the static drawGameResults flag is set. OnMatchEnded snapshots players
 * and team scores into finalTeamList and raises that flag. One sortMode and sortDescending order
 * both the live and the final lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MatchGUI : INavigable
{
	/// <summary>
	/// Source of team count, join and team-change permissions, the clan-game check and final match
	/// stats; OnDeploy on it is the only way the buttons here join a match.
	/// </summary>
	public MatchViewController controller;

	/// <summary>
	/// Parent of the deploy-screen widgets. Its activeSelf decides whether OnDraw paints the
	/// full-screen backdrop and item slots, and whether the results screen may be drawn at all.
	/// </summary>
	public ControlGroup deployParent;

	public Button deployButton;

	public Label waitingLabel;

	public ControlGroup playerListingParent;

	public Label teamHeader;

	public Label teamName;

	public Button joinTeam;

	public Label sortBackground;

	public Label listBackground;

	public Button classSort;

	public Button nameSort;

	public Button killSort;

	public Button deathSort;

	public Button scoreSort;

	public Button statsButton;

	public Label modeIconLabel;

	public TitleBar modeTitle;

	public Label modeRound;

	public Label modeDesc;

	public Label matchType;

	public Label noTeamDummy;

	public Label twoTeamDummy;

	public Label fourTeamDummy;

	public Label endMessage;

	public Label toContinue;

	public Label endRoundBox;

	public Label statsBackground;

	public Label statsTitle;

	public Label statsRankedMsg;

	public Label statsHeader;

	public Label stats;

	public Label statValueHeader;

	public Label statValues;

	public Label statHPHeader;

	public Label statHP;

	public Label rewardsHeader;

	public Label rewards;

	public Label rewardValues;

	public Label hpTotal;

	public Label xpTotal;

	public Label xpBG;

	public ProgressBar xpBar;

	public Label level;

	public Label xpAdded;

	public Button votekickButton;

	/// <summary>
	/// Four join buttons whose array index is the team index passed to controller.OnDeploy; Init,
	/// OnDraw and SetupLocalization index 0 to 3 directly, so four entries are required.
	/// </summary>
	public Button[] teamButtons;

	public Button closeMatchButton;

	public Button gameResultsButton;

	public Texture2D black;

	public Texture2D mapTexture;

	public float teamWidthPercent;

	public float listWidthPercent;

	public float statsWidthPercent;

	/// <summary>
	/// Default 50 from the constructor, but DrawPlayerList overwrites it each draw with the
	/// sort-bar height, so rows always match that bar.
	/// </summary>
	public int rowHeight;

	/// <summary>
	/// Indexed by infantry class after it is clamped to 0–3, so at least four textures are needed.
	/// </summary>
	public Texture2D[] classIcons;

	public Texture2D deadIcon;

	public Texture2D fill;

	/// <summary>
	/// Copied from HUDController in OnStart and indexed by team id; players with team -1 fall back
	/// to a gray tint instead.
	/// </summary>
	private Color[] teamColors;

	public Color fillColor;

	/// <summary>
	/// Seconds between periodic re-sorts of the live list; roster changes trigger an immediate
	/// re-sort regardless.
	/// </summary>
	public float plUpdateDelay;

	[NonSerialized]
	private static int PLAYERLIMIT = 30;

	public float plBackgroundOpacity;

	public Texture2D upArrowTex;

	public Texture2D downArrowTex;

	public Texture2D addConsumableTex;

	public int teamHeaderHeight;

	public int sortHeight;

	/// <summary>
	/// Maximum rows shown before the live list scrolls.
	/// </summary>
	public int listRowCount;

	public int teamFontSize;

	/// <summary>
	/// Set for each team by OnDraw just before DrawTeam, and read by DrawPlayerList as the header
	/// text, so the two calls must stay paired.
	/// </summary>
	private string teamNameText;

	public int playerFontSize;

	public bool voteKickEnabled;

	/// <summary>
	/// Index-aligned mirror of ClientScript.players; after OnMatchEnded it holds detached copies so
	/// the final scoreboard no longer follows live changes.
	/// </summary>
	private List<Player> internalPlayerList;

	/// <summary>
	/// Indices into internalPlayerList in display order; null when the list is empty, which
	/// DrawPlayerList treats as nothing to draw.
	/// </summary>
	private int[] sortedPlayers;

	private int[] teamScores;

	/// <summary>
	/// Player count per team, rebuilt on each CheckPlayerList; null when there are fewer than two
	/// teams, in which case DrawPlayerList does not read it.
	/// </summary>
	private int[] teamCounters;

	private int round;

	private int rounds;

	private int scoreLimit;

	private MatchGUI.PlayerSortMode sortMode;

	/// <summary>
	/// Holds a control id when set through OnSortButton and a column index 0–4 when set through
	/// OnSortClick; a request matching it flips the direction instead of re-sorting.
	/// </summary>
	private int curSortID;

	private bool sortDescending;

	/// <summary>
	/// Scroll offset per team list; index 0 also serves the single-list case.
	/// </summary>
	private Vector2[] scrollPositions;

	private Rect listRect;

	/// <summary>
	/// -1 draws every player; otherwise only rows whose teamID equals it, and it also selects the
	/// header tint and scroll slot.
	/// </summary>
	private int filterByTeam;

	private bool test;

	/// <summary>
	/// Time at which OnUpdate next re-sorts; SetDefaultState sets it to infinity so no periodic
	/// refresh happens until UpdatePlayerList schedules one.
	/// </summary>
	private float nextPLUpdateTime;

	private bool shouldDrawPlayerStats;

	private bool showTeamSelection;

	private bool canChangeTeams;

	private bool countdownActive;

	private bool isInGame;

	private bool wasPlayerInGame;

	/// <summary>
	/// userID of the clicked row, kept so the profile opens after the scroll view has ended.
	/// </summary>
	private int playerClicked;

	[SerializeField]
	private string state;

	private DeployState lastDeployState;

	private DeployState deployState;

	private bool roundsRemain;

	private string[] teamNames;

	/// <summary>
	/// True when the latest mouse press was the right button; a row click then means spectate
	/// rather than open profile.
	/// </summary>
	private bool rmbDown;

	private ItemReference[] consumables;

	private ItemReference[] boosts;

	/// <summary>
	/// Set to 60 seconds ahead on entering Closing; the waiting label counts down to it.
	/// </summary>
	private float closingTime;

	/// <summary>
	/// Message table indexed by UpdateWaitingLabel; entries 2 and 4 end in a space because a number
	/// of seconds is appended.
	/// </summary>
	private string[] infoStrings;

	private bool isJoinedToRBM;

	private bool joinedOnce;

	private string addString;

	private string assignString;

	private GUIStyle playerStyle;

	private string emptyString;

	private bool isRepaintEvent;

	private bool showKickButtons;

	private bool showKickMenu;

	/// <summary>
	/// Animation progress of the kick menu from 0 to 1; OnUpdate moves it 5 units per second, so
	/// opening or closing takes 0.2 seconds.
	/// </summary>
	private float kickMenuOpenPercent;

	private Vector2 kickMenuPos;

	/// <summary>
	/// userID of the player chosen for a votekick, or -1 once the menu is dismissed.
	/// </summary>
	private int kickedPlayerID;

	private string kickReasonTitle;

	[NonSerialized]
	public static string[] kickReasons;

	private int lastVoteCount;

	/// <summary>
	/// Becomes true once results exist, enabling the Last Game button in Show.
	/// </summary>
	private bool hasGameResults;

	private int finalPlayerID;

	private int finalTeamID;

	private int finalTeamCount;

	private int resultTab;

	private Vector2[] listScrolls;

	/// <summary>
	/// One row of four strings per final stat: name, details, honor and XP columns of the stats
	/// tab.
	/// </summary>
	private List<string[]> finalStatList;

	/// <summary>
	/// XP bar fill before the match's XP, as a 0–1 fraction of the current level.
	/// </summary>
	private float finalXP;

	/// <summary>
	/// XP bar fill after the match's XP, as a 0–1 fraction of the current level.
	/// </summary>
	private float finalXPGained;

	private MatchGUI.TeamInfo[] finalTeamList;

	/// <summary>
	/// Team indices into finalTeamList ordered by score, highest first; the results layouts read
	/// positions 0–3 of it.
	/// </summary>
	private int[] finalTeamListSorted;

	public Color white;

	public Color gray;

	/// <summary>
	/// Indexed by FeatureManager.appID, clamped to the last entry so a larger id still finds a
	/// tint.
	/// </summary>
	public Color[] menuTints;

	public Color[] teamColors2;

	public Color[] playerHighlights;

	[NonSerialized]
	public static bool drawGameResults;

	private string winText;

	private string endRoundText;

	/// <summary>
	/// Set for three seconds after a match ends; hides team buttons and join controls so a stale
	/// click does not rejoin immediately.
	/// </summary>
	private bool delayJoin;

	private float delayJoinTimer;

	[NonSerialized]
	public int lastGameWin;

	/// <summary>
	/// Serialized inspector values may replace these defaults; the arrays are created here so they
	/// exist before OnStart.
	/// </summary>
	public MatchGUI()
	{
		this.teamWidthPercent = 0.2f;
		this.listWidthPercent = 0.5f;
		this.statsWidthPercent = 0.3f;
		this.rowHeight = 50;
		this.plUpdateDelay = 2f;
		this.plBackgroundOpacity = 0.75f;
		this.scrollPositions = new Vector2[4];
		this.filterByTeam = -1;
		this.playerClicked = -1;
		this.emptyString = string.Empty;
		// Three scroll slots for the results screen: two for stacked or banded team lists and
		// index 2 for the stats table.
		this.listScrolls = new Vector2[3]
		{
			Vector2.zero,
			Vector2.zero,
			Vector2.zero
		};
		this.white = new Color(0.9f, 0.9f, 0.9f, 1f);
		this.gray = new Color(0.25f, 0.25f, 0.25f, 1f);
	}

	public override void OnStart()
	{
		this.deployButton.Alpha(1f);
		this.waitingLabel.Alpha(1f);
		// Shares HUDController's colour array, so team colours stay identical between HUD and
		// scoreboard.
		this.teamColors = HUDController.instance.teamColors;
		this.SetupLocalization();
		// A separate style copied from the skin label, so the font size and alignment changes made
		// per row do not leak into the shared skin.
		this.playerStyle = new GUIStyle(GUIControl.TheSkin.label);
		this.playerStyle.fontSize = this.classSort.fontSize;
		this.playerStyle.padding = GUIControl.TheSkin.button.padding;
		this.playerStyle.clipping = TextClipping.Clip;
		this.playerStyle.normal.textColor = Color.white;
		this.playerStyle.richText = false;
		this.playerStyle.normal.background = null;
		// OnUpdate compares ClientScript.votes with this value and rewrites the button text when
		// they differ.
		this.lastVoteCount = -10;
		this.votekickButton.activeSelf = false;
		this.mapTexture = FeatureManager.menuBackgroundImage;
		this.resultTab = 0;
		// Empty rather than null so the boost loop in DrawConsumablesAndBoosts can read Length
		// before equipped items are loaded.
		this.boosts = new ItemReference[0];
	}

	public override void OnUpdate()
	{
		// While fading out in the hidden state, showGUI is kept true so OnDraw keeps painting the
		// fade.
		if (this.state == "hidden" && !this.showGUI)
		{
			this.showGUI = true;
		}
		// Player markers are shown only when no nav menu is open and this overlay is still partly
		// visible.
		HUDController.showPlayers = (NavMenuViewController.getMenuState() == MenuState.None && this.alpha > 0);
		if (NavMenuViewController.IsInMatch())
		{
			this.UpdateTeamAndJoinButtons();
			this.UpdateWaitingLabel();
			// The previous state is stored before polling, so OnDeployStateChanged sees both the
			// new and the old value.
			this.lastDeployState = this.deployState;
			this.deployState = ClientScript.getDeployState();
			if (this.deployState != this.lastDeployState)
			{
				this.OnDeployStateChanged();
			}
		}
		// The text is only rebuilt when the count changes, avoiding a string allocation every
		// frame.
		if (ClientScript.votes != this.lastVoteCount)
		{
			this.lastVoteCount = ClientScript.votes;
			this.votekickButton.text = " " + this.lastVoteCount;
		}
		this.votekickButton.activeSelf = ((this.lastVoteCount > 0 && this.voteKickEnabled) && ClientScript.joinedOnce);
		// The Match Info key toggles the stats-only view, and only during a running game with no
		// text input or nav menu in the way.
		if (InputMapper.GetKeyDown("Match Info") && !GameControllerScript.getTextInput() && ClientScript.getDeployState() == DeployState.InProgress && !NavMenuViewController.IsVisible())
		{
			if (this.state == "none")
			{
				// Zero makes the next in-match update re-sort at once, so the scoreboard opens
				// with fresh data.
				this.nextPLUpdateTime = 0f;
				this.Show("stats");
			}
			else if (this.state == "stats")
			{
				// Pushes the next periodic re-sort out by the usual delay after the view closes.
				this.nextPLUpdateTime = Time.time + this.plUpdateDelay;
				this.Hide();
			}
		}
		if (this.showKickMenu)
		{
			// Eases the kick menu open or shut at 5 units per second, clamped to 0–1; OnDraw
			// multiplies the menu height by it.
			this.kickMenuOpenPercent += Time.deltaTime * 5f;
			if (this.kickMenuOpenPercent > 1f)
			{
				this.kickMenuOpenPercent = 1f;
			}
		}
		else
		{
			this.kickMenuOpenPercent -= Time.deltaTime * 5f;
			if (this.kickMenuOpenPercent < 0f)
			{
				this.kickMenuOpenPercent = 0f;
			}
		}
		// CheckPlayerList catches roster changes; the timed call also re-sorts for score and kill
		// changes that do not alter the roster.
		if (NavMenuViewController.IsInMatch() && ClientScript.players != null)
		{
			this.CheckPlayerList();
			if (Time.time > this.nextPLUpdateTime)
			{
				this.UpdatePlayerList();
			}
		}
		// Edge detection on joining: only the frame where isJoinedGame flips runs the block below.
		this.wasPlayerInGame = this.isInGame;
		this.isInGame = ClientScript.isJoinedGame();
		if (this.isInGame && !this.wasPlayerInGame)
		{
			if (GameControllerScript.gameModeController && GameControllerScript.gameModeController.gameMode != null && GameControllerScript.gameModeController.gameMode.rounds > 1)
			{
				// Joining a game with more than one round marks the player as joined to a
				// round-based match, which later blocks clan deploys.
				this.SetRBM(true);
			}
			else
			{
				this.SetRBM(false);
			}
			if (!this.joinedOnce)
			{
				this.SetJoinedOnce(true);
			}
		}
		else if (this.wasPlayerInGame && !this.isInGame)
		{
			// On leaving, the round-based mark stays only when the mode has several rounds and
			// play is already past the first round.
			if (GameControllerScript.gameModeController && GameControllerScript.gameModeController.gameMode != null && GameControllerScript.gameModeController.gameMode.rounds > 1 && this.round > 1)
			{
				this.SetRBM(true);
			}
			else
			{
				this.SetRBM(false);
			}
		}
		// All panels follow the shared fade alpha, so Show and Hide fade them together.
		this.deployParent.Alpha(this.alpha);
		this.endMessage.Alpha(this.alpha);
		this.statsBackground.Alpha(this.alpha);
		this.playerListingParent.Alpha(this.alpha);
		if (this.state == "hidden")
		{
			// In the hidden state the panels deactivate once the fade reaches zero, while the join
			// controls stay fully opaque.
			this.deployParent.activeSelf = (this.alpha > 0);
			this.playerListingParent.activeSelf = (this.alpha > 0);
			this.deployButton.Alpha(1f);
			this.waitingLabel.Alpha(1f);
		}
		if (this.delayJoin)
		{
			// Counts down the post-match join delay; team buttons and join controls reappear when
			// it reaches zero.
			this.delayJoinTimer -= Time.deltaTime;
			if (this.delayJoinTimer <= 0f)
			{
				this.delayJoin = false;
			}
		}
	}

	public override void OnDraw()
	{
		// Records which mouse button began a press; DrawPlayerList reads it when a row button
		// reports the click later in the same gesture.
		if (Event.current.type == EventType.mouseDown)
		{
			if (Event.current.button == 1)
			{
				this.rmbDown = true;
			}
			else
			{
				this.rmbDown = false;
			}
		}
		// Nothing can be drawn without the shared skin, so the whole overlay waits until it
		// exists.
		if (!GUIControl.TheSkin)
		{
			return;
		}
		GUI.skin = GUIControl.TheSkin;
		// When the overlay is hidden, only the join button and waiting label are painted, and not
		// while loading or on map 14.
		if (!this.showGUI && !NavMenuViewController.IsLoading() && ClientScript.mapID != 14)
		{
			if (this.deployButton.activeSelf)
			{
				this.deployButton.Draw();
			}
			if (this.waitingLabel.activeSelf)
			{
				this.waitingLabel.Draw();
			}
			return;
		}
		// The results screen replaces the whole deploy view while the flag is set.
		if (MatchGUI.drawGameResults && this.deployParent.activeSelf)
		{
			this.DrawGameResults();
			return;
		}
		// Everything behind an open kick menu is disabled so clicks reach only the menu.
		GUI.enabled = !this.showKickMenu;
		Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
		this.isRepaintEvent = (Event.current.type == EventType.Repaint);
		int num;
		// Places the results button just right of a square one-eighth of the screen height wide,
		// plus 30 pixels.
		this.gameResultsButton.position.x = Screen.height * 0.125f + 30f;
		this.waitingLabel.position.width = this.waitingLabel.GetContentSize().x;
		if (this.deployParent.activeSelf)
		{
			// Backdrop layers are painted on repaint only: black fill, map image, then a 20 % box
			// texture, each scaled by the fade alpha; alpha is reset to 1 afterwards.
			if (this.isRepaintEvent)
			{
				GUI.color = Color.black;
				Color backdropTint = GUI.color;
				float backdropAlphaApplied;
				backdropTint.a = (backdropAlphaApplied = this.alpha);
				Color backdropTintApplied;
				GUI.color = (backdropTintApplied = backdropTint);
				GUI.Box(screenRect, this.emptyString, GUIControl.TheSkin.box);
				GUI.color = Color.white;
				Color mapTint = GUI.color;
				float mapAlphaApplied;
				mapTint.a = (mapAlphaApplied = this.alpha);
				Color mapTintApplied;
				GUI.color = (mapTintApplied = mapTint);
				if (this.mapTexture)
				{
					GUI.DrawTexture(screenRect, this.mapTexture);
				}
				float boxAlpha = GUI.color.a * 0.2f;
				Color boxTint = GUI.color;
				float boxAlphaApplied;
				boxTint.a = (boxAlphaApplied = boxAlpha);
				Color boxTintApplied;
				GUI.color = (boxTintApplied = boxTint);
				GUI.DrawTexture(screenRect, GUIControl.TheSkin.box.normal.background);
				num = 1;
				Color opaqueTint = GUI.color;
				float opaqueAlphaApplied;
				opaqueTint.a = (opaqueAlphaApplied = num);
				Color opaqueTintApplied;
				GUI.color = (opaqueTintApplied = opaqueTint);
			}
			// On map 14 the backdrop is drawn but the deploy widgets are skipped.
			if (ClientScript.mapID == 14)
			{
				return;
			}
			this.deployParent.Draw();
			if (!NavMenuViewController.IsLoading())
			{
				if (this.deployButton.activeSelf)
				{
					this.deployButton.Draw();
				}
				if (this.waitingLabel.activeSelf)
				{
					this.waitingLabel.Draw();
				}
				this.DrawConsumablesAndBoosts();
			}
		}
		else if (!NavMenuViewController.IsLoading())
		{
			if (this.deployButton.activeSelf)
			{
				this.deployButton.Draw();
			}
			if (this.waitingLabel.activeSelf)
			{
				this.waitingLabel.Draw();
			}
		}
		GUI.skin = GUIControl.TheSkin;
		if (this.playerListingParent.activeSelf)
		{
			// With one team or none, the list is drawn once with an invisible header and no team
			// name.
			if (this.controller.getTeamCount() <= 1)
			{
				this.teamHeader.bgColor = Color.clear;
				this.teamName.contentColor = Color.clear;
				this.teamNameText = string.Empty;
				this.DrawTeam(0);
			}
			else
			{
				num = 0;
				while (num < this.controller.getTeamCount())
				{
					// The local player's team gets a solid header with black text; other teams get
					// a header darkened to 25 % with team-coloured text.
					if (num == ClientScript.teamID)
					{
						this.teamHeader.bgColor = this.teamColors[num];
						this.teamName.contentColor = Color.black;
					}
					else
					{
						this.teamHeader.bgColor = this.teamColors[num] * new Color(0.25f, 0.25f, 0.25f, 1f);
						this.teamName.contentColor = this.teamColors[num];
					}
					// Team scores are appended to the name only while the game is running and
					// scores are known.
					if (this.teamScores != null && this.teamScores.Length > 0 && this.deployState == DeployState.InProgress)
					{
						this.teamNameText = this.teamNames[num] + ": " + this.teamScores[num];
					}
					else
					{
						this.teamNameText = this.teamNames[num];
					}
					this.DrawTeam(num);
					num++;
				}
			}
			if (this.kickMenuOpenPercent > 0f)
			{
				GUI.enabled = true;
				// Kick menu size scales with screen height. Example at ratio 1 with four reasons:
				// row 20, width 150, height 20 + 4×20 + 3×2 + 1 = 107.
				int kickRowHeight = (int)(20f * GUIControl.screenRatio.y);
				int kickMenuWidth = (int)(150f * GUIControl.screenRatio.y);
				int kickMenuHeight = kickRowHeight + MatchGUI.kickReasons.Length * kickRowHeight + (MatchGUI.kickReasons.Length - 1) * 2 + 1;
				// Height is multiplied by the open fraction, so the menu grows downward from
				// kickMenuPos while animating.
				Rect kickMenuRect = new Rect(this.kickMenuPos.x, this.kickMenuPos.y, kickMenuWidth, kickMenuHeight * this.kickMenuOpenPercent);
				// A press outside the menu or releasing Escape dismisses it and forgets the chosen
				// player.
				if ((Event.current.type == EventType.mouseDown && !kickMenuRect.Contains(Event.current.mousePosition)) || (Event.current.type == EventType.keyUp && Event.current.keyCode == KeyCode.Escape))
				{
					this.showKickMenu = false;
					this.kickedPlayerID = -1;
				}
				// The group clips children to the animated rect and makes the following rects
				// relative to the menu corner.
				GUI.BeginGroup(kickMenuRect);
				Rect kickMenuBoxRect = new Rect(0f, 0f, kickMenuWidth, kickMenuHeight);
				GUI.Box(kickMenuBoxRect, string.Empty, GUIControl.TheSkin.customStyles[20]);
				// The box font is shrunk for the title row and restored straight after, so other
				// boxes keep the skin size.
				int fontSize = GUI.skin.box.fontSize;
				GUI.skin.box.fontSize = (int)(12f * GUIControl.screenRatio.y);
				Rect kickRowRect = new Rect(1f, -1f, kickMenuWidth - 2, kickRowHeight);
				GUI.backgroundColor = Color.black;
				GUIControl.TheSkin.box.alignment = TextAnchor.MiddleCenter;
				GUI.Box(kickRowRect, this.kickReasonTitle, GUIControl.TheSkin.box);
				kickRowRect.height -= 2f;
				GUIControl.TheSkin.box.alignment = TextAnchor.MiddleLeft;
				GUI.skin.box.fontSize = fontSize;
				GUI.skin.button.clipping = TextClipping.Overflow;
				num = 0;
				while (num < MatchGUI.kickReasons.Length)
				{
					// Each reason row sits one row height plus a 2-pixel gap below the previous
					// one, matching the height formula above.
					kickRowRect.y += kickRowHeight + 2;
					// Alternating dark shades separate the reason rows.
					GUI.backgroundColor = ((num % 2 != 0) ? new Color(0.08f, 0.08f, 0.08f, 1f) : new Color(0.1f, 0.1f, 0.1f, 1f));
					GUI.Box(kickRowRect, string.Empty, GUIControl.TheSkin.box);
					GUI.backgroundColor = Color.white;
					// The clicked row's index is the reason number sent with the votekick; kick
					// buttons and the votekick toggle are turned off at the same time.
					if (GUI.Button(kickRowRect, MatchGUI.kickReasons[num], GUIControl.TheSkin.button))
					{
						this.showKickMenu = false;
						this.showKickButtons = false;
						this.votekickButton.active = false;
						VotekickController.TryInitiateVotekick(this.kickedPlayerID, num);
					}
					num++;
				}
				// Restores clipping changed for the reason buttons so other skin buttons clip as
				// before.
				GUI.skin.button.clipping = TextClipping.Clip;
				GUI.EndGroup();
				GUI.enabled = false;
			}
		}
		// Team buttons are drawn only when team selection is offered and the post-match delay has
		// passed.
		if (this.showTeamSelection && !this.delayJoin)
		{
			for (num = 0; num < 4; num++)
			{
				this.teamButtons[num].Draw();
			}
		}
		// Cleared on right release after the rows have been drawn, so the same release still sees
		// it.
		if (Event.current.type == EventType.mouseUp && Event.current.button == 1)
		{
			this.rmbDown = false;
		}
	}

	private void SetupLocalization()
	{
		this.closeMatchButton.text = Language.getText("Menu", "Close").ToUpper();
		this.gameResultsButton.text = Language.getText("Menu", "Last Game").ToUpper();
		// "^0" in the localized text is replaced with the 1-based team number shown on each
		// button.
		string teamFormat = Language.getText("General", "Team ^0").ToUpper();
		this.teamButtons[0].text = teamFormat.Replace("^0", "1");
		this.teamButtons[1].text = teamFormat.Replace("^0", "2");
		this.teamButtons[2].text = teamFormat.Replace("^0", "3");
		this.teamButtons[3].text = teamFormat.Replace("^0", "4");
		// A placeholder two-entry array; SetTeamNames later replaces it with names from
		// HUDController.
		this.teamNames = new string[]
		{
			Language.getText("General", "Team ^0").Replace("^0", "1"),
			Language.getText("General", "Team ^0").Replace("^0", "1")
		};
		// Order matters: UpdateWaitingLabel picks these by fixed index.
		this.infoStrings = new string[]
		{
			string.Empty,
			Language.getText("Messages", "Waiting for players").ToUpper(),
			Language.getText("Messages", "Game starting in").ToUpper() + " ",
			Language.getText("Messages", "Please wait for the next match to begin").ToUpper(),
			Language.getText("Messages", "Match is closing in").ToUpper() + " ",
			Language.getText("Messages", "Match state unknown. Please try another match").ToUpper(),
			Language.getText("Messages", "The current match is full. Please wait for players to leave").ToUpper(),
			Language.getText("Messages", "Please wait for the current round to end").ToUpper(),
			Language.getText("Messages", "Please wait for the current game to end").ToUpper()
		};
		this.assignString = Language.getText("Character", "Assign").ToUpper();
		this.addString = Language.getText("Friends", "Add").ToUpper();
		this.deployButton.text = Language.getText("Character", "Join").ToUpper();
		this.kickReasonTitle = Language.getText("Menu", "Reason for kick:").ToUpper();
		// Array position doubles as the reason number passed to VotekickController.
		MatchGUI.kickReasons = new string[]
		{
			Language.getText("Menu", "Hacking"),
			Language.getText("Menu", "Spam/Flood Chat"),
			Language.getText("Menu", "Glitching"),
			Language.getText("Menu", "Abuse/Harassment")
		};
		this.votekickButton.tooltip = Language.getText("Menu", "Turn on Votekick").ToUpper();
		this.statsTitle.text = Language.getText("Achievements", "Match Summary").ToUpper();
		this.statsRankedMsg.text = Language.getText("Achievements", "Private matches are not ranked").ToUpper();
		this.statsHeader.text = Language.getText("Achievements", "Stats").ToUpper();
		this.statValueHeader.text = Language.getText("Achievements", "Count").ToUpper();
		this.statHPHeader.text = Language.getText("Achievements", "Honor").ToUpper();
		this.rewardsHeader.text = Language.getText("Achievements", "Rewards").ToUpper();
	}

	/// <summary>
	/// Draws one pip per point of the score limit on each side of the round banner. The first and
	/// second ranked teams' pips are dimmed to 40 % above their score. With a single entry in
	/// finalTeamListSorted the second side counts as a score of 0.
	/// </summary>
	private void DrawEndRound(int y)
	{
		if (this.endRoundBox.activeSelf || MatchGUI.drawGameResults)
		{
			// 100×ratio horizontal gap from the centre to the nearest pip, per side.
			Vector2 pipMargin = new Vector2(100f * GUIControl.screenRatio.y, 10f * GUIControl.screenRatio.y);
			int halfHeight = (int)(10f * GUIControl.screenRatio.y);
			Vector2 centre = new Vector2(Screen.width / 2, y + halfHeight);
			// Base pip: 5×ratio wide, 20×ratio tall, vertically centred on the banner row at y.
			Rect centreRect = new Rect(centre.x - halfHeight, centre.y - halfHeight, (Mathf.RoundToInt(5f * GUIControl.screenRatio.y)), halfHeight * 2);
			Rect pipRect = centreRect;
			int teamScore;
			int pipOffset;
			for (int i = 0; i < this.scoreLimit; i++)
			{
				// Pip i sits (scoreLimit − i) pip-pairs out from the centre. Example: limit 3,
				// width 5: offsets 30, 20, 10, so pip 0 is outermost on both sides.
				pipOffset = (int)(pipRect.width * 2f * (this.scoreLimit - i));
				pipRect.x = Mathf.FloorToInt(centreRect.x - pipMargin.x - 20f - pipOffset);
				// The left side is tinted with teamColors[0] and shows the top-ranked team's
				// score.
				GUI.color = this.teamColors[0];
				teamScore = this.finalTeamList[this.finalTeamListSorted[0]].score;
				float dimAlphaApplied;
				Color dimTintApplied;
				// A pip is dimmed once its index reaches the score. Example: score 2 of 3 leaves
				// pips 0 and 1 bright and pip 2 dimmed.
				if (teamScore <= i)
				{
					float dimAlpha = 0.4f;
					Color dimTint = GUI.color;
					dimTint.a = (dimAlphaApplied = dimAlpha);
					GUI.color = (dimTintApplied = dimTint);
				}
				GUI.DrawTexture(pipRect, GUIControl.TheSkin.box.normal.background);
				// Mirror position on the right, measured from the right edge of the centre rect.
				pipRect.x = Mathf.CeilToInt(centreRect.xMax + pipMargin.x + 20f + pipOffset);
				GUI.color = this.teamColors[1];
				teamScore = (this.finalTeamListSorted.Length > 1) ? this.finalTeamList[this.finalTeamListSorted[1]].score : 0;
				if (teamScore <= i)
				{
					float dimAlpha = 0.4f;
					Color dimTint = GUI.color;
					dimTint.a = (dimAlphaApplied = dimAlpha);
					GUI.color = (dimTintApplied = dimTint);
				}
				GUI.DrawTexture(pipRect, GUIControl.TheSkin.box.normal.background);
			}
			// Restores the tint so later drawing is not coloured by the last pip.
			GUI.color = Color.white;
		}
	}

	private void DrawConsumablesAndBoosts()
	{
		// Slots are clickable only when the player is not in the game or the match is not running.
		bool flag = !ClientScript.playerIsInGame() || ClientScript.getDeployState() != DeployState.InProgress;
		// Slot size scales with screen height: 35 pixels at ratio 1.
		int slotSize = (int)(35f * GUIControl.screenRatio.y);
		GUI.contentColor = Color.white;
		// The first slot is two slot widths in from the right edge and one slot down; later slots
		// move leftward.
		Vector2 firstSlotPos = new Vector2(Screen.width - slotSize * 2, slotSize);
		Rect slotRect = new Rect(firstSlotPos.x, firstSlotPos.y, slotSize, slotSize);
		Rect rect = slotRect;
		// Icon takes the top 75 % of the slot; the count or label strip takes 25 % just below, 2
		// pixels lower.
		Rect iconRect = new Rect(firstSlotPos.x, firstSlotPos.y, slotSize, (Mathf.RoundToInt(slotSize * 0.75f)));
		Rect rect3 = new Rect(firstSlotPos.x, iconRect.yMax + 2f, slotSize, (Mathf.RoundToInt(slotSize * 0.25f)));
		int slotGap = 2;
		// The click area is the slot plus the 2-pixel gap, so it also covers the strip below the
		// icon.
		rect.height += slotGap;
		Texture2D background = GUIControl.TheSkin.box.normal.background;
		ItemReference itemReference = null;
		bool highlighted;
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
		Color darkShade = new Color(0.11f, 0.11f, 0.11f, 1f);
		Color lightShade = Color.gray * 1.5f;
		Color slotBgColor;
		Color color4;
		string text = this.emptyString;
		string[] array = null;
		int num3;
		int num4;
		int fontSize = GUIControl.TheSkin.label.fontSize;
		// Label font is shrunk to 8×ratio for the strips and restored at the end of the method.
		GUIControl.TheSkin.label.fontSize = (int)(8f * GUIControl.screenRatio.y);
		GUIControl.TheSkin.label.normal.background = null;
		// Seven consumable slots are drawn whether or not items fill them.
		for (int i = 0; i < 7; i++)
		{
			if (this.consumables != null && this.consumables.Length > i)
			{
				// Consumables fill the slots from the end of the array, so the last equipped item
				// is rightmost. Slots past the array are left empty, so they show the assign slot.
				itemReference = this.consumables[this.consumables.Length - 1 - i];
			}
			else
			{
				itemReference = null;
			}
			// Drawing happens on repaint only, while the button below runs on every event so
			// clicks are still handled.
			if (this.isRepaintEvent)
			{
				// Hover highlighting only applies while the slots are clickable.
				bool hovering = flag;
				if (flag)
				{
					hovering = rect.Contains(Event.current.mousePosition);
				}
				highlighted = hovering;
				// Hovering swaps background and foreground shades, inverting the slot.
				if (highlighted)
				{
					slotBgColor = lightShade;
					color4 = darkShade;
				}
				else
				{
					slotBgColor = darkShade;
					color4 = lightShade;
				}
				GUI.color = slotBgColor;
				float bgAlpha = this.alpha;
				Color bgTint = GUI.color;
				float bgAlphaApplied;
				bgTint.a = (bgAlphaApplied = bgAlpha);
				Color bgTintApplied;
				GUI.color = (bgTintApplied = bgTint);
				GUI.DrawTexture(iconRect, background);
				GUI.DrawTexture(rect3, background);
				if (itemReference != null)
				{
					GUI.color = color4;
					float iconAlpha = this.alpha;
					Color iconTint = GUI.color;
					float iconAlphaApplied;
					iconTint.a = (iconAlphaApplied = iconAlpha);
					Color iconTintApplied;
					GUI.color = (iconTintApplied = iconTint);
					// An item with zero left is drawn at half alpha.
					if (itemReference.count == 0)
					{
						float dimmedAlpha = GUI.color.a * 0.5f;
						Color dimmedTint = GUI.color;
						float dimmedAlphaApplied;
						dimmedTint.a = (dimmedAlphaApplied = dimmedAlpha);
						Color dimmedTintApplied;
						GUI.color = (dimmedTintApplied = dimmedTint);
					}
					if (itemReference.thumbnail != null)
					{
						GUI.DrawTexture(iconRect, itemReference.thumbnail, ScaleMode.ScaleToFit, true);
					}
					// Counts under 6 are shown in red as low stock.
					if (itemReference.count < 6)
					{
						GUI.color = Color.red;
					}
					else
					{
						GUI.color = color4;
					}
					float countAlpha = this.alpha;
					Color countTint = GUI.color;
					float countAlphaApplied;
					countTint.a = (countAlphaApplied = countAlpha);
					Color countTintApplied;
					GUI.color = (countTintApplied = countTint);
					GUI.Label(rect3, "x" + itemReference.count, GUIControl.TheSkin.label);
				}
				else
				{
					GUI.color = color4;
					float iconAlpha = this.alpha;
					Color iconTint = GUI.color;
					float iconAlphaApplied;
					iconTint.a = (iconAlphaApplied = iconAlpha);
					Color iconTintApplied;
					GUI.color = (iconTintApplied = iconTint);
					GUI.DrawTexture(iconRect, this.addConsumableTex, ScaleMode.ScaleToFit, true);
					GUI.Label(rect3, this.assignString, GUIControl.TheSkin.label);
				}
			}
			// Clicking an equipped item refreshes its coin and honor prices from preview prices
			// entries 3 and 4 when they parse, then opens the buy window; an empty slot opens the
			// consumables store page.
			if (flag && GUI.Button(rect, this.emptyString, GUIStyle.none))
			{
				if (itemReference != null)
				{
					array = InventoryViewController.instance.GetPreviewPrices(itemReference.itemID);
					if (int.TryParse(array[3], out num3))
					{
						itemReference.coins = num3;
					}
					if (int.TryParse(array[4], out num4))
					{
						itemReference.honors = num4;
					}
					WindowManager.BuyWindow(itemReference, new BuyDialog.OnBuy(this.OnBuyDialog));
				}
				else
				{
					NavMenuViewController.OnStore();
					InventoryViewController.instance.view.NavigateTo(ItemType.Consumable, (ItemWeaponType)(-1), -1);
				}
			}
			// Steps every rect left by one slot plus the gap. Example at ratio 1: 35 + 2, so x
			// moves 37 pixels per slot.
			iconRect.x -= iconRect.width + slotGap;
			rect3.x -= iconRect.width + slotGap;
			slotRect.x -= slotRect.width + slotGap;
			rect.x -= slotRect.width + slotGap;
		}
		// The votekick button is centred on the position just past the last consumable slot.
		this.votekickButton.position.x = (slotRect.x + (slotRect.width / 2f));
		// The boost row starts back at the first slot's x, one slot height plus six pixels lower.
		slotRect.x = (iconRect.x = (rect3.x = (rect.x = firstSlotPos.x)));
		slotRect.y += rect.height + slotGap * 2;
		rect.y += rect.height + slotGap * 2;
		iconRect.y += rect.height + slotGap * 2;
		rect3.y += rect.height + slotGap * 2;
		// Counts real boosts, ignoring null entries.
		int boostCount = 0;
		if (this.boosts != null && this.boosts.Length > 0)
		{
			for (int j = 0; j < this.boosts.Length; j++)
			{
				if (this.boosts[j] != null)
				{
					boostCount++;
				}
			}
		}
		// The add slot appears first, at the right end of the boost row, while fewer than four
		// boosts are equipped.
		if (boostCount < 4)
		{
			if (this.isRepaintEvent)
			{
				bool hovering = flag;
				if (flag)
				{
					hovering = rect.Contains(Event.current.mousePosition);
				}
				highlighted = hovering;
				if (highlighted)
				{
					slotBgColor = lightShade;
					color4 = darkShade;
				}
				else
				{
					slotBgColor = darkShade;
					color4 = lightShade;
				}
				GUI.color = slotBgColor;
				float bgAlpha = this.alpha;
				Color bgTint = GUI.color;
				float bgAlphaApplied;
				bgTint.a = (bgAlphaApplied = bgAlpha);
				Color bgTintApplied;
				GUI.color = (bgTintApplied = bgTint);
				GUI.DrawTexture(iconRect, background);
				GUI.DrawTexture(rect3, background);
				GUI.color = color4;
				float iconAlpha = this.alpha;
				Color iconTint = GUI.color;
				float iconAlphaApplied;
				iconTint.a = (iconAlphaApplied = iconAlpha);
				Color iconTintApplied;
				GUI.color = (iconTintApplied = iconTint);
				GUI.DrawTexture(iconRect, this.addConsumableTex, ScaleMode.ScaleToFit, true);
				GUI.Label(rect3, this.addString, GUIControl.TheSkin.label);
			}
			// The add slot opens the store on the weapon item page.
			if (flag && GUI.Button(rect, this.emptyString, GUIStyle.none))
			{
				NavMenuViewController.OnStore();
				InventoryViewController.instance.view.NavigateTo(ItemType.Weapon, (ItemWeaponType)(-1), -1);
			}
			iconRect.x -= iconRect.width + slotGap;
			rect3.x -= iconRect.width + slotGap;
			slotRect.x -= slotRect.width + slotGap;
			rect.x -= slotRect.width + slotGap;
		}
		ItemData itemData = null;
		// Boosts are read from the end of the array so the last equipped is rightmost; null
		// entries are skipped without using a slot.
		for (int k = 0; k < this.boosts.Length; k++)
		{
			itemReference = this.boosts[this.boosts.Length - 1 - k];
			if (itemReference == null)
			{
				continue;
			}
			if (this.isRepaintEvent)
			{
				bool hovering = flag;
				if (flag)
				{
					hovering = rect.Contains(Event.current.mousePosition);
				}
				highlighted = hovering;
				if (highlighted)
				{
					slotBgColor = lightShade;
					color4 = darkShade;
				}
				else
				{
					slotBgColor = darkShade;
					color4 = lightShade;
				}
				GUI.color = slotBgColor;
				float bgAlpha = this.alpha;
				Color bgTint = GUI.color;
				float bgAlphaApplied;
				bgTint.a = (bgAlphaApplied = bgAlpha);
				Color bgTintApplied;
				GUI.color = (bgTintApplied = bgTint);
				GUI.DrawTexture(iconRect, background);
				GUI.DrawTexture(rect3, background);
				if (itemReference != null)
				{
					GUI.color = color4;
					float iconAlpha = this.alpha;
					Color iconTint = GUI.color;
					float iconAlphaApplied;
					iconTint.a = (iconAlphaApplied = iconAlpha);
					Color iconTintApplied;
					GUI.color = (iconTintApplied = iconTint);
					if (itemReference.count == 0)
					{
						float dimmedAlpha = GUI.color.a * 0.5f;
						Color dimmedTint = GUI.color;
						float dimmedAlphaApplied;
						dimmedTint.a = (dimmedAlphaApplied = dimmedAlpha);
						Color dimmedTintApplied;
						GUI.color = (dimmedTintApplied = dimmedTint);
					}
					GUI.DrawTexture(iconRect, itemReference.thumbnail, ScaleMode.ScaleToFit, true);
					// The strip shows the item's expiration text instead of a count.
					text = InventoryViewController.instance.GetItemExpiration(itemReference.itemID);
					itemData = InventoryController.getEquippedItemData(itemReference.itemID);
					// Text turns red when the equipped item's expiration value is below 300.
					if (itemData != null && itemData.expiration < 300)
					{
						GUI.color = Color.red;
					}
					else
					{
						GUI.color = color4;
					}
					float num26 = alpha;
					Color color25 = GUI.color;
					float num27;
					color25.a = (num27 = num26);
					Color color26;
					GUI.color = (color26 = color25);
					GUI.Label(rect3, text, GUIControl.TheSkin.label);
				}
				else
				{
					GUI.color = color4;
					float iconAlpha = alpha;
					Color iconTint = GUI.color;
					float iconAlphaApplied;
					iconTint.a = (iconAlphaApplied = iconAlpha);
					Color iconTintApplied;
					GUI.color = (iconTintApplied = iconTint);
					GUI.DrawTexture(iconRect, this.addConsumableTex, ScaleMode.ScaleToFit, true);
				}
			}
			// Same click handling as consumables; an entry here is never null because nulls were
			// skipped above.
			if (flag && GUI.Button(rect, this.emptyString, GUIStyle.none))
			{
				if (itemReference != null)
				{
					array = InventoryViewController.instance.GetPreviewPrices(itemReference.itemID);
					if (int.TryParse(array[3], out num3))
					{
						itemReference.coins = num3;
					}
					if (int.TryParse(array[4], out num4))
					{
						itemReference.honors = num4;
					}
					WindowManager.BuyWindow(itemReference, new BuyDialog.OnBuy(this.OnBuyDialog));
				}
				else
				{
					NavMenuViewController.OnStore();
					InventoryViewController.instance.view.NavigateTo(ItemType.Weapon, (ItemWeaponType)(-1), -1);
				}
			}
			iconRect.x -= iconRect.width + slotGap;
			rect3.x -= iconRect.width + slotGap;
			slotRect.x -= slotRect.width + slotGap;
			rect.x -= slotRect.width + slotGap;
		}
		// Restores the label font and background changed for the slots.
		GUIControl.TheSkin.label.fontSize = fontSize;
		GUIControl.TheSkin.label.normal.background = GUIControl.TheSkin.label.hover.background;
	}

	private void DrawPlayerList()
	{
		// Backgrounds are cleared for the scoreboard and set back to the label hover background at
		// the end.
		GUI.skin.label.normal.background = null;
		GUI.skin.button.normal.background = null;
		this.listRect = this.playerListingParent.GetAlignedPos();
		Rect sortColumnRect = default(Rect);
		// Column shares of the list width: class 20 %, name 40 %, kills 10 %, deaths 10 %, score
		// 20 %. Example: 500 wide gives 100, 200, 50, 50, 100.
		float[] columnWidths = new float[]
		{
			this.listRect.width * 0.2f,
			this.listRect.width * 0.4f,
			this.listRect.width * 0.1f,
			this.listRect.width * 0.1f,
			this.listRect.width * 0.2f
		};
		Rect listRect = this.listRect;
		// Header tint follows the same rule as OnDraw: invisible with one team, full team colour
		// for the local team, 25 % for others.
		if (ClientScript.teamCount <= 1)
		{
			GUI.color = Color.clear;
		}
		else if (ClientScript.teamID == this.filterByTeam)
		{
			GUI.color = this.teamColors[this.filterByTeam];
			Color headerTint = GUI.color;
			float headerAlphaApplied;
			headerTint.a = (headerAlphaApplied = alpha);
			GUI.color = headerTint;
		}
		else
		{
			GUI.color = this.teamColors[this.filterByTeam] * new Color(0.25f, 0.25f, 0.25f, 1f);
			Color headerTint = GUI.color;
			float headerAlphaApplied;
			headerTint.a = (headerAlphaApplied = alpha);
			GUI.color = headerTint;
		}
		Texture2D background = GUIControl.TheSkin.box.normal.background;
		Rect headerRect = this.listRect;
		// Header and sort-bar heights are inspector values scaled by screen height.
		headerRect.height = teamHeaderHeight * GUIControl.screenRatio.y;
		GUI.DrawTexture(headerRect, background);
		if (ClientScript.teamCount <= 1)
		{
			GUI.color = Color.clear;
		}
		else if (ClientScript.teamID == this.filterByTeam)
		{
			GUI.color = Color.black;
		}
		else
		{
			GUI.color = Color.white;
		}
		Color titleTint = GUI.color;
		float titleAlphaApplied;
		titleTint.a = (titleAlphaApplied = alpha);
		GUI.color = titleTint;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.fontSize = (int)(teamFontSize * GUIControl.screenRatio.y);
		GUI.Label(headerRect, this.teamNameText);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		headerRect.y += headerRect.height;
		headerRect.height = sortHeight * GUIControl.screenRatio.y;
		// The list area begins under the sort bar.
		listRect.yMin = headerRect.yMax;
		GUI.color = Color.black;
		Color sortBarTint = GUI.color;
		float sortBarAlphaApplied;
		sortBarTint.a = (sortBarAlphaApplied = alpha);
		GUI.color = sortBarTint;
		GUI.DrawTexture(headerRect, background);
		GUI.color = Color.gray * 1.5f;
		Color sortTextTint = GUI.color;
		float sortTextAlphaApplied;
		sortTextTint.a = (sortTextAlphaApplied = alpha);
		GUI.color = sortTextTint;
		headerRect.width = columnWidths[0];
		// sortColumnRect collects the rect of the active sort column, so the arrow can be drawn at its right
		// edge. Sort mode None marks the score column.
		if (this.sortMode == MatchGUI.PlayerSortMode.Class)
		{
			sortColumnRect = headerRect;
		}
		GUI.skin.button.alignment = TextAnchor.MiddleLeft;
		// Each header button passes its column index to OnSortClick.
		if (GUI.Button(headerRect, "Class"))
		{
			this.OnSortClick(0);
		}
		headerRect.x = headerRect.xMax;
		headerRect.width = columnWidths[1];
		if (this.sortMode == MatchGUI.PlayerSortMode.Name)
		{
			sortColumnRect = headerRect;
		}
		if (GUI.Button(headerRect, "Player Name"))
		{
			this.OnSortClick(1);
		}
		headerRect.x = headerRect.xMax;
		headerRect.width = columnWidths[2];
		if (this.sortMode == MatchGUI.PlayerSortMode.Kills)
		{
			sortColumnRect = headerRect;
		}
		if (GUI.Button(headerRect, "K"))
		{
			this.OnSortClick(2);
		}
		headerRect.x = headerRect.xMax;
		headerRect.width = columnWidths[3];
		if (this.sortMode == MatchGUI.PlayerSortMode.Deaths)
		{
			sortColumnRect = headerRect;
		}
		if (GUI.Button(headerRect, "D"))
		{
			this.OnSortClick(3);
		}
		headerRect.x = headerRect.xMax;
		headerRect.width = columnWidths[4];
		if (this.sortMode == MatchGUI.PlayerSortMode.None || this.sortMode == MatchGUI.PlayerSortMode.Score)
		{
			sortColumnRect = headerRect;
		}
		if (GUI.Button(headerRect, "Score"))
		{
			this.OnSortClick(4);
		}
		// The sort arrow is a square half the bar height wide at the right edge of the active
		// column.
		sortColumnRect.xMin = sortColumnRect.xMax - sortColumnRect.height * 0.5f;
		GUI.color = new Color(1f, 1f, 1f, alpha);
		if (this.sortDescending)
		{
			GUI.DrawTexture(sortColumnRect, this.downArrowTex, ScaleMode.ScaleToFit, true);
		}
		else
		{
			GUI.DrawTexture(sortColumnRect, this.upArrowTex, ScaleMode.ScaleToFit, true);
		}
		GUI.color = new Color(1f, 1f, 1f, alpha);
		if (this.sortedPlayers != null && this.sortedPlayers.Length > 0)
		{
			// Rows take the sort-bar height.
			this.rowHeight = (int)headerRect.height;
			int playerCount = ClientScript.playerCount;
			float contentHeight;
			// Content height counts every player with one team, otherwise only the filtered team's
			// players.
			if (ClientScript.teamCount <= 1)
			{
				contentHeight = playerCount * this.rowHeight;
			}
			else
			{
				contentHeight = this.teamCounters[this.filterByTeam] * this.rowHeight;
			}
			float contentWidth = (float)this.listRect.width;
			// Visible height is the smaller of all players and listRowCount rows. Example: row 20,
			// 24 players, limit 10 gives 200; a team of 12 needs 240, so 10 pixels are kept for
			// the scrollbar.
			listRect.height = Mathf.Min(playerCount * this.rowHeight, this.listRowCount * this.rowHeight);
			if (contentHeight > listRect.height)
			{
				contentWidth -= 10f;
			}
			if (ClientScript.teamCount <= 1)
			{
				// Each team keeps its own scroll position; the single list uses slot 0.
				this.scrollPositions[0] = GUI.BeginScrollView(listRect, this.scrollPositions[0], new Rect(0f, 0f, contentWidth, contentHeight), GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
			}
			else
			{
				this.scrollPositions[this.filterByTeam] = GUI.BeginScrollView(listRect, this.scrollPositions[this.filterByTeam], new Rect(0f, 0f, contentWidth, contentHeight), GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
			}
			Rect cellRect = new Rect(0f, 0f, columnWidths[0], rowHeight);
			Rect rowRect = default(Rect);
			Player player = null;
			int teamCount = this.controller.getTeamCount();
			bool openProfile = false;
			int classIndex = 0;
			Color rowColor = new Color(0f, 0f, 0f, 0f);
			bool windowOpen = WindowManager.IsAnyWindowOpen();
			// Walks display order up to playerCount, stopping early if the sorted array or cached
			// list is shorter.
			for (int i = 0; i < playerCount; i++)
			{
				if (i >= this.sortedPlayers.Length)
				{
					break;
				}
				if (this.sortedPlayers[i] >= this.internalPlayerList.Count)
				{
					break;
				}
				player = this.internalPlayerList[this.sortedPlayers[i]];
				// Skips missing entries and team ids below -1, which are not listed.
				if (player == null || player.Equals(null) || player.teamID < -1)
				{
					continue;
				}
				if (this.filterByTeam > -1 && player.teamID != this.filterByTeam)
				{
					continue;
				}
				cellRect.x = 0f;
				cellRect.width = columnWidths[0];
				rowRect = new Rect(cellRect.x, cellRect.y, contentWidth, cellRect.height);
				// With kick buttons shown, the row starts one row-height further right to leave
				// room for the X button.
				if (this.showKickButtons)
				{
					rowRect.xMin += rowRect.height;
				}
				if (this.isRepaintEvent)
				{
					if (player.teamID == -1)
					{
						rowColor = Color.gray * 1.5f;
					}
					else
					{
						rowColor = this.teamColors[player.teamID];
					}
					// The local player's row gets a 40 % team-colour box; others use a white box
					// at the configured opacity.
					if (player.id == ClientScript.playerID)
					{
						GUI.color = rowColor;
						float bgAlpha = 0.4f * alpha;
						Color bgTint = GUI.color;
						bgTint.a = bgAlpha;
						GUI.color = bgTint;
						GUI.Box(rowRect, this.emptyString, GUIControl.TheSkin.box);
					}
					else
					{
						GUI.color = Color.white;
						float bgAlpha = this.plBackgroundOpacity * alpha;
						Color bgTint = GUI.color;
						bgTint.a = bgAlpha;
						GUI.color = bgTint;
						GUI.Box(rowRect, this.emptyString, GUIControl.TheSkin.customStyles[21]);
					}
				}
				GUI.color = Color.white;
				float buttonAlpha = alpha;
				Color buttonTint = GUI.color;
				float buttonAlphaApplied;
				buttonTint.a = (buttonAlphaApplied = buttonAlpha);
				GUI.color = buttonTint;
				// Row clicks are ignored while any window is open.
				if (!windowOpen && GUI.Button(rowRect, this.emptyString, GUIControl.TheSkin.button))
				{
					// A right-click by a role above StarPlayer during a running game spectates
					// that player and closes the menus; any other click opens the profile.
					if (this.rmbDown && LobbyController.role > AccessLevel.StarPlayer && ClientScript.getDeployState() == DeployState.InProgress)
					{
						GameControllerScript.setSpectatorToPlayer(player.id);
						NavMenuViewController.setVisible(false);
						this.Hide();
					}
					else
					{
						this.playerClicked = player.userID;
						openProfile = true;
					}
					this.rmbDown = false;
				}
				// Text colour: the local player is white, or 75 % of the team colour when dead;
				// others are dimmed to gray when dead or to 90 % otherwise.
				if (player.id == ClientScript.playerID)
				{
					if (player.isDead)
					{
						rowColor *= new Color(0.75f, 0.75f, 0.75f, 1f);
					}
					else
					{
						rowColor = Color.white;
					}
				}
				else if (player.isDead)
				{
					rowColor *= Color.gray;
				}
				else
				{
					rowColor *= new Color(0.9f, 0.9f, 0.9f, 1f);
				}
				rowColor.a = alpha;
				GUI.color = rowColor;
				this.playerStyle.alignment = TextAnchor.MiddleCenter;
				this.playerStyle.fontSize = (int)(playerFontSize * GUIControl.screenRatio.y);
				classIndex = player.infantryClass;
				// Out-of-range classes fall back to icon 0 so the array index stays valid.
				if (classIndex < 0 || classIndex > 3)
				{
					classIndex = 0;
				}
				GUI.Label(cellRect, this.classIcons[classIndex], this.playerStyle);
				this.playerStyle.alignment = TextAnchor.MiddleLeft;
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[1];
				// Roles strictly between None and Admin get a green name, dimmed when dead.
				if (player.adminRole > PlayerAdminRole.None && player.adminRole < PlayerAdminRole.Admin)
				{
					GUI.color = Color.green;
					if (player.isDead)
					{
						GUI.color *= Color.gray;
					}
					float nameAlpha = alpha;
					Color nameTint = GUI.color;
					float nameAlphaApplied;
					nameTint.a = (nameAlphaApplied = nameAlpha);
					Color nameTintApplied;
					GUI.color = (nameTintApplied = nameTint);
					GUI.Label(cellRect, player.playerName, this.playerStyle);
					GUI.color = rowColor;
				}
				else
				{
					GUI.Label(cellRect, player.playerName, this.playerStyle);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[2];
				GUI.Label(cellRect, player.kills.ToString(), this.playerStyle);
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[3];
				GUI.Label(cellRect, player.deaths.ToString(), this.playerStyle);
				cellRect.x += cellRect.width;
				cellRect.xMax = rowRect.xMax;
				this.playerStyle.alignment = TextAnchor.MiddleRight;
				GUI.Label(cellRect, player.score.ToString(), this.playerStyle);
				// The X appears only for other players without an admin role, in the space
				// reserved to the left of the row.
				if (this.showKickButtons && player.id != ClientScript.playerID && player.adminRole == PlayerAdminRole.None)
				{
					cellRect.x = rowRect.x - rowRect.height;
					cellRect.width = rowRect.height;
					GUI.color = Color.white;
					if (GUI.Button(cellRect, "X", GUIControl.TheSkin.customStyles[20]))
					{
						this.showKickMenu = true;
						// Adds the list origin to the button position, because the menu is drawn
						// outside the scroll view.
						this.kickMenuPos = cellRect.position + this.listRect.position;
						this.kickedPlayerID = player.userID;
					}
				}
				cellRect.y += cellRect.height;
			}
			GUI.EndScrollView(true);
			GUI.color = Color.white;
			// The profile opens only after the scroll view has closed, keeping GUI groups
			// balanced.
			if (openProfile)
			{
				NavMenuViewController.OnSocialPage("friends");
				LobbyController.showProfile(this.playerClicked);
			}
		}
		GUI.skin.label.normal.background = GUIControl.TheSkin.label.hover.background;
		GUI.skin.button.normal.background = GUIControl.TheSkin.label.hover.background;
	}

	private void DrawTeam(int team)
	{
		// Chooses the layout from the team count: one full list, two halves, or four quarters.
		int teamCount = this.controller.getTeamCount();
		if (teamCount == 0 || teamCount == 1)
		{
			this.filterByTeam = -1;
			// Anchors are copied from hidden dummy labels that only serve as layout templates.
			this.playerListingParent.screenAnchor = this.noTeamDummy.screenAnchor;
			this.playerListingParent.Draw();
			this.DrawPlayerList();
		}
		else if (teamCount == 2)
		{
			this.playerListingParent.screenAnchor = this.twoTeamDummy.screenAnchor;
			if (team == 1)
			{
				// The second team is shifted half a screen to the right.
				this.playerListingParent.screenAnchor.x = this.playerListingParent.screenAnchor.x + 0.5f;
				this.playerListingParent.screenAnchor.width = this.playerListingParent.screenAnchor.width + 0.5f;
			}
			this.filterByTeam = team;
			this.playerListingParent.Draw();
			this.DrawPlayerList();
		}
		else
		{
			// For more than two teams, teams 1–3 are shifted by half a screen horizontally and
			// some also by 0.4 vertically.
			this.playerListingParent.screenAnchor = this.fourTeamDummy.screenAnchor;
			if (team == 1)
			{
				this.playerListingParent.screenAnchor.x = this.playerListingParent.screenAnchor.x + 0.5f;
				this.playerListingParent.screenAnchor.y = this.playerListingParent.screenAnchor.y + 0.4f;
				this.playerListingParent.screenAnchor.width = this.playerListingParent.screenAnchor.width + 0.5f;
				this.playerListingParent.screenAnchor.height = this.playerListingParent.screenAnchor.height + 0.4f;
			}
			else if (team == 2)
			{
				this.playerListingParent.screenAnchor.x = this.playerListingParent.screenAnchor.x + 0.5f;
				this.playerListingParent.screenAnchor.width = this.playerListingParent.screenAnchor.width + 0.5f;
			}
			else if (team == 3)
			{
				this.playerListingParent.screenAnchor.x = this.playerListingParent.screenAnchor.x + 0.5f;
				this.playerListingParent.screenAnchor.y = this.playerListingParent.screenAnchor.y + 0.4f;
				this.playerListingParent.screenAnchor.width = this.playerListingParent.screenAnchor.width + 0.5f;
				this.playerListingParent.screenAnchor.height = this.playerListingParent.screenAnchor.height + 0.4f;
			}
			this.filterByTeam = team;
			this.DrawPlayerList();
		}
	}

	public override void Init()
	{
		// Builds the widget tree and button actions. It also creates internalPlayerList, which
		// SetDefaultState and CheckPlayerList use, so it must run before either.
		this.deployParent.Init();
		this.statsButton.Init();
		this.modeTitle.Init();
		this.modeRound.Init();
		this.modeIconLabel.Init();
		this.modeDesc.Init();
		this.matchType.Init();
		// AddChild nests controls, so children follow the parent's position and alpha.
		this.deployParent.AddChild(this.statsButton);
		this.deployParent.AddChild(this.modeTitle);
		this.modeTitle.AddChild(this.modeDesc);
		this.modeTitle.AddChild(this.modeRound);
		this.modeTitle.AddChild(this.matchType);
		this.deployParent.AddChild(this.modeIconLabel);
		this.deployButton.Init();
		this.deployButton.SetAction(new GUIControl.GUIAction(this.OnDeployButton));
		this.waitingLabel.Init();
		this.playerListingParent.Init();
		this.teamHeader.Init();
		this.teamName.Init();
		this.sortBackground.Init();
		this.listBackground.Init();
		this.classSort.Init();
		this.nameSort.Init();
		this.killSort.Init();
		this.deathSort.Init();
		this.scoreSort.Init();
		this.noTeamDummy.Init();
		this.twoTeamDummy.Init();
		this.fourTeamDummy.Init();
		this.classSort.SetAction(new GUIControl.GUIAction(this.OnSortButton));
		this.nameSort.SetAction(new GUIControl.GUIAction(this.OnSortButton));
		this.killSort.SetAction(new GUIControl.GUIAction(this.OnSortButton));
		this.deathSort.SetAction(new GUIControl.GUIAction(this.OnSortButton));
		this.scoreSort.SetAction(new GUIControl.GUIAction(this.OnSortButton));
		this.endMessage.Init();
		this.toContinue.Init();
		this.endRoundBox.Init();
		this.endMessage.AddChild(this.toContinue);
		this.endMessage.AddChild(this.endRoundBox);
		this.statsBackground.Init();
		this.statsTitle.Init();
		this.statsRankedMsg.Init();
		this.statsHeader.Init();
		this.stats.Init();
		this.statValueHeader.Init();
		this.statValues.Init();
		this.statHPHeader.Init();
		this.statHP.Init();
		this.rewardsHeader.Init();
		this.rewards.Init();
		this.rewardValues.Init();
		this.hpTotal.Init();
		this.xpTotal.Init();
		this.xpBG.Init();
		this.xpBar.Init();
		this.level.Init();
		this.xpAdded.Init();
		this.statsBackground.AddChild(this.statsTitle);
		this.statsBackground.AddChild(this.statsRankedMsg);
		this.statsBackground.AddChild(this.statsHeader);
		this.statsBackground.AddChild(this.stats);
		this.statsBackground.AddChild(this.statValueHeader);
		this.statsBackground.AddChild(this.statValues);
		this.statsBackground.AddChild(this.statHPHeader);
		this.statsBackground.AddChild(this.statHP);
		this.statsBackground.AddChild(this.rewardsHeader);
		this.statsBackground.AddChild(this.rewards);
		this.statsBackground.AddChild(this.rewardValues);
		this.statsBackground.AddChild(this.hpTotal);
		this.statsBackground.AddChild(this.xpTotal);
		this.statsBackground.AddChild(this.xpBG);
		this.statsBackground.AddChild(this.xpBar);
		this.statsBackground.AddChild(this.level);
		this.statsBackground.AddChild(this.xpAdded);
		for (int i = 0; i < 4; i++)
		{
			this.teamButtons[i].Init();
			this.teamButtons[i].SetAction(new GUIControl.GUIAction(this.OnTeamButton));
		}
		this.closeMatchButton.Init();
		this.deployParent.AddChild(this.closeMatchButton);
		this.closeMatchButton.SetAction(new GUIControl.GUIAction(this.OnCloseMatchButton));
		this.votekickButton.Init();
		this.deployParent.AddChild(this.votekickButton);
		this.votekickButton.SetAction(new GUIControl.ButtonAction(this.OnVotekickButton));
		this.gameResultsButton.Init();
		this.deployParent.AddChild(this.gameResultsButton);
		this.gameResultsButton.SetAction(new GUIControl.ButtonAction(this.OnGameResultsButton));
		this.internalPlayerList = new List<Player>(MatchGUI.PLAYERLIMIT);
		// Called after the list exists because it clears that list.
		this.SetDefaultState();
		this.SetRBM(false);
		this.showGUI = false;
	}

	public override bool IsOpen()
	{
		return this.showGUI;
	}

	public override void Show()
	{
		// The Last Game button only appears once a results snapshot exists.
		this.gameResultsButton.activeSelf = this.hasGameResults;
		// Closing a match is offered to roles above StarPlayer.
		this.closeMatchButton.activeSelf = (LobbyController.role > AccessLevel.StarPlayer);
		this.UpdateTeamAndJoinButtons();
		this.UpdateWaitingLabel();
		this.deployParent.activeSelf = true;
		this.playerListingParent.activeSelf = true;
		// Opening the menu always resets the votekick UI to closed.
		this.showKickButtons = false;
		this.showKickMenu = false;
		this.votekickButton.active = false;
		this.kickMenuOpenPercent = 0;
		GUIContent gameModeDetails = NavMenuViewController.GetGameModeDetails();
		this.modeTitle.text = gameModeDetails.text;
		this.modeIconLabel.tex = gameModeDetails.image;
		this.modeDesc.text = gameModeDetails.tooltip;
		// Match type label: entry 0 when both opponents are empty, 1 when opponent1 is "_P", 3
		// when both are set, otherwise 2; it is then wrapped in brackets.
		if (ClientScript.opponent1 == string.Empty && ClientScript.opponent2 == string.Empty)
		{
			this.matchType.text = LobbyController.clanMenuWithClan[0];
		}
		else if (ClientScript.opponent1 == "_P")
		{
			this.matchType.text = LobbyController.clanMenuWithClan[1];
		}
		else if (!(ClientScript.opponent1 == string.Empty) && !(ClientScript.opponent2 == string.Empty))
		{
			this.matchType.text = LobbyController.clanMenuWithClan[3];
		}
		else
		{
			this.matchType.text = LobbyController.clanMenuWithClan[2];
		}
		this.matchType.text = "[" + this.matchType.text + "]";
		this.SetRoundInfo();
		// The score limit sets how many pips DrawEndRound draws per side.
		this.scoreLimit = GameControllerScript.gameModeController.getScoreLimit();
		// The round label shows only for multi-round modes with text set by SetRoundInfo.
		this.modeRound.activeSelf = (this.modeRound.text != string.Empty && this.rounds > 1);
		this.statsBackground.bgTex = (Texture2D)this.modeIconLabel.tex;
		// filterByTeam starts at 0 when team choice is possible or offered, otherwise -1 for the
		// full list; DrawTeam overrides it while drawing.
		if (this.canChangeTeams)
		{
			LogMgr.Log(LogCategory.GUI, "<color=blue>CAN CHANGE TEAMS</color>");
			this.teamName.activeSelf = (ClientScript.teamCount > 1);
			this.filterByTeam = 0;
		}
		else
		{
			LogMgr.Log(LogCategory.GUI, "<color=magenta>CAN NOT CHANGE TEAMS</color>");
			if (this.showTeamSelection)
			{
				this.teamName.activeSelf = (ClientScript.teamCount > 1);
				this.filterByTeam = 0;
			}
			else
			{
				this.teamName.activeSelf = (ClientScript.teamCount > 1);
				this.filterByTeam = -1;
			}
		}
		// Fades in asynchronously; the alpha reaches the panels through OnUpdate.
		base.StartCoroutine(this.Fade(true));
		// Refreshes the consumable and boost arrays so the slots reflect current equipment.
		this.OnEquippedItemsLoaded();
	}

	public override void Show(string state)
	{
		// The state is lowercased before matching, so "Deploy" from OnMatchEnded matches "deploy".
		state = state.ToLower();
		this.state = state;
		// Full show, then roster sync and a re-sort in the current mode and direction.
		if (state == "default" || state == "deploy")
		{
			this.Show();
			this.CheckPlayerList();
			this.ReCurrentSort();
			return;
		}
		// Fade out only; state stays "hidden" so OnUpdate keeps the overlay drawable until the
		// fade ends.
		if (state == "hidden")
		{
			base.StartCoroutine(this.Fade(false));
			return;
		}
		// Stats view: the scoreboard without the deploy panel, re-sorted first.
		if (state == "stats")
		{
			this.ReCurrentSort();
			LogMgr.Log(LogCategory.GUI, "stats");
			this.deployParent.activeSelf = false;
			this.playerListingParent.activeSelf = true;
			base.StartCoroutine(this.Fade(true));
			return;
		}
		// An unknown state is logged, but the state field has already been overwritten with it.
		LogMgr.LogError(LogCategory.GUI, "Unknown state for MatchGUI: " + state);
	}

	public override void Hide()
	{
		// Besides fading, hiding disables the join controls and the results screen and resets
		// state to "none".
		base.StartCoroutine(this.Fade(false));
		this.SetDeployButton(false);
		this.waitingLabel.activeSelf = false;
		MatchGUI.drawGameResults = false;
		this.state = "none";
	}

	public override string GetState()
	{
		return this.state;
	}

	public override void SetDefaultState()
	{
		this.SetDeployButton(false);
		this.waitingLabel.activeSelf = false;
		// Infinity stops periodic re-sorts until the next UpdatePlayerList schedules one.
		this.nextPLUpdateTime = float.PositiveInfinity;
		this.endMessage.activeSelf = false;
		// Both deploy states start Unknown, so the first real state counts as a change in
		// OnUpdate.
		this.deployState = (this.lastDeployState = DeployState.Unknown);
		this.internalPlayerList.Clear();
		this.teamCounters = new int[2];
		this.sortedPlayers = null;
		this.state = "none";
		// New sessions sort descending, highest first.
		this.sortDescending = true;
		this.showKickButtons = false;
		this.showKickMenu = false;
		this.kickMenuOpenPercent = 0;
		this.votekickButton.active = false;
		LogMgr.LogWarning(LogCategory.GUI, "SetMatchDefault");
		this.SetJoinedOnce(false);
		this.hasGameResults = false;
		MatchGUI.drawGameResults = false;
	}

	private void UpdateTeamAndJoinButtons()
	{
		// Reset every call; only the multi-team branch below may set it again.
		this.canChangeTeams = false;
		// Outside the deploy menu, with the deploy panel hidden or during the join delay, every
		// join control is hidden.
		if (NavMenuViewController.getMenuState() != MenuState.MatchDeploy || !this.deployParent.activeSelf || this.delayJoin)
		{
			this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = (this.teamButtons[2].activeSelf = (this.teamButtons[3].activeSelf = false)));
			this.SetDeployButton(false);
			return;
		}
		DeployState deployState = ClientScript.getDeployState();
		bool joinedGame = ClientScript.isJoinedGame();
		bool lateJoiner = ClientScript.getLateJoiner();
		// The return button is suppressed while the match is not running.
		if (deployState != DeployState.InProgress)
		{
			NewNavMenu.noReturnButton = true;
		}
		switch (deployState)
		{
		case DeployState.Closing:
		case DeployState.GameEnded:
		case DeployState.Unknown:
			this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = (this.teamButtons[2].activeSelf = (this.teamButtons[3].activeSelf = false)));
			this.SetDeployButton(false);
			return;
		default:
			// After joining once, only a respawn deploy is offered: not in game, deaths within
			// respawnLimit (-1 means no limit) and no death sequence. Example: limit 3 allows 3
			// deaths but not 4.
			if (this.joinedOnce)
			{
				this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = (this.teamButtons[2].activeSelf = (this.teamButtons[3].activeSelf = false)));
				if (NavMenuViewController.getMenuState() == MenuState.MatchDeploy && ClientScript.player != null && !ClientScript.playerIsInGame() && (ClientScript.player.deaths <= ClientScript.respawnLimit || ClientScript.respawnLimit == -1) && !ClientScript.isShowingDeathSequence)
				{
					this.SetDeployButton(true);
					NewNavMenu.offsetReturnButton = true;
				}
				else
				{
					this.SetDeployButton(false);
				}
			}
			else if (this.controller.isClanGame())
			{
				this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = (this.teamButtons[2].activeSelf = (this.teamButtons[3].activeSelf = false)));
				if (!joinedGame && !lateJoiner && !MatchGUI.drawGameResults)
				{
					bool canDeploy = ClientScript.player != null && ClientScript.player.deaths > 0;
					if (!canDeploy)
					{
						canDeploy = (this.controller.CanJoinTeam(ClientScript.theInstance.getClanTeam()) && !this.isJoinedToRBM);
					}
					this.SetDeployButton(canDeploy);
					if (this.deployButton.activeSelf)
					{
						NewNavMenu.offsetReturnButton = true;
					}
				}
			}
			else if (ClientScript.teamCount > 1)
			{
				this.showTeamSelection = (this.controller.ShowTeamSelection() && this.deployParent.activeSelf && NavMenuViewController.getMenuState() == MenuState.MatchDeploy);
				this.canChangeTeams = this.controller.CanChangeTeams();
				if (this.showTeamSelection && !this.canChangeTeams)
				{
					this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = (this.teamButtons[2].activeSelf = (this.teamButtons[3].activeSelf = false)));
					this.SetDeployButton(true);
				}
				else
				{
					this.SetDeployButton(false);
					this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = this.showTeamSelection);
					this.teamButtons[2].activeSelf = (ClientScript.teamCount > 2 && this.showTeamSelection);
					this.teamButtons[3].activeSelf = (ClientScript.teamCount > 3 && this.showTeamSelection);
					// Refreshes the hidden button's aligned rect so its width is current for the
					// layout below.
					if (!this.teamButtons[3].activeSelf)
					{
						this.teamButtons[3].UpdateAlignedPos();
					}
					// Button 3's x is both start and gap. Example: x 10, width 100, four teams:
					// button 2 at 120, 1 at 230, 0 at 340; two teams: button 1 at 10, 0 at 120.
					float nextButtonX = this.teamButtons[3].position.x;
					float width = this.teamButtons[3].GetAlignedPos().width;
					if (this.teamButtons[3].activeSelf)
					{
						nextButtonX += width + this.teamButtons[3].position.x;
					}
					if (this.teamButtons[2].activeSelf)
					{
						this.teamButtons[2].position.x = nextButtonX;
						nextButtonX += this.teamButtons[3].GetAlignedPos().width + this.teamButtons[3].position.x;
					}
					if (this.teamButtons[1].activeSelf)
					{
						this.teamButtons[1].position.x = nextButtonX;
						nextButtonX += width + this.teamButtons[3].position.x;
						this.teamButtons[0].position.x = nextButtonX;
					}
					// A team button is disabled when the controller refuses that team, and
					// highlighted when it is the player's current team.
					for (int i = ClientScript.teamCount - 1; i >= 0; i--)
					{
						this.teamButtons[i].disabled = !this.controller.CanJoinTeam(i);
						this.teamButtons[i].active = (i == ClientScript.teamID);
					}
				}
				// Any usable join control shifts the nav menu's return button.
				if (this.IsAnyJoinButtonActive())
				{
					NewNavMenu.offsetReturnButton = true;
				}
			}
			else
			{
				// Single team: one deploy button, unless the player joined late or results are
				// showing.
				this.teamButtons[0].activeSelf = (this.teamButtons[1].activeSelf = (this.teamButtons[2].activeSelf = (this.teamButtons[3].activeSelf = false)));
				if (!lateJoiner && !MatchGUI.drawGameResults)
				{
					this.SetDeployButton(true);
					NewNavMenu.offsetReturnButton = true;
				}
				else
				{
					this.SetDeployButton(false);
				}
			}
			break;
		}
	}

	private void UpdateWaitingLabel()
	{
		if (NavMenuViewController.getMenuState() != MenuState.MatchDeploy)
		{
			this.waitingLabel.activeSelf = false;
		}
		else
		{
			DeployState deployState = ClientScript.getDeployState();
			bool lateJoiner = ClientScript.getLateJoiner();
			bool hideLabel = false;
			if (deployState == DeployState.Starting)
			{
				// Starting: seconds to start, floored from remaining minus total time.
				this.waitingLabel.text = this.infoStrings[2] + Mathf.Floor(ClientScript.theInstance.getTimeRemaining() - ClientScript.theInstance.getTotalTime());
			}
			else if (deployState == DeployState.Closing)
			{
				// Closing: seconds left of the 60-second close window, floored.
				this.waitingLabel.text = this.infoStrings[4] + Mathf.Floor(this.closingTime - Time.time);
			}
			else if (deployState == DeployState.GameEnded)
			{
				this.waitingLabel.text = this.infoStrings[3];
			}
			else if (deployState == DeployState.WaitingForPlayers)
			{
				this.waitingLabel.text = this.infoStrings[1];
			}
			else if (deployState == DeployState.InProgress)
			{
				// In progress: hidden once joined; late joiners are told to wait for the round or
				// game; if no join control is usable the full-match message is shown, but hidden
				// for roles above StarPlayer.
				if (this.joinedOnce)
				{
					this.waitingLabel.text = this.emptyString;
					hideLabel = true;
				}
				else if (lateJoiner)
				{
					if (GameControllerScript.gameModeController.gameMode.rounds > 0)
					{
						this.waitingLabel.text = this.infoStrings[7];
					}
					else
					{
						this.waitingLabel.text = this.infoStrings[8];
					}
				}
				else if (!this.IsAnyJoinButtonActive())
				{
					hideLabel = (LobbyController.role > AccessLevel.StarPlayer);
					this.waitingLabel.text = this.infoStrings[6];
				}
				else
				{
					this.waitingLabel.text = this.emptyString;
					hideLabel = true;
				}
			}
			else
			{
				// Any other state clears and hides the label.
				hideLabel = true;
				this.waitingLabel.text = this.infoStrings[0];
			}
			this.waitingLabel.activeSelf = !hideLabel;
		}
	}

	private void OnDeployButton(GUIControl c)
	{
		// Passes -1 instead of a team index.
		this.controller.OnDeploy(-1);
	}

	private void OnTeamButton(GUIControl c)
	{
		// Team clicks do nothing unless the controller currently allows changing teams.
		if (!this.canChangeTeams)
		{
			return;
		}
		if (c.id == this.teamButtons[0].id)
		{
			this.controller.OnDeploy(0);
			return;
		}
		if (c.id == this.teamButtons[1].id)
		{
			this.controller.OnDeploy(1);
			return;
		}
		if (c.id == this.teamButtons[2].id)
		{
			this.controller.OnDeploy(2);
			return;
		}
		if (c.id == this.teamButtons[3].id)
		{
			this.controller.OnDeploy(3);
		}
	}

	private void OnSortButton(GUIControl c)
	{
		// A null control means re-apply the current sort to both live and final lists.
		if (c == null)
		{
			this.ReCurrentSort();
			this.ReCurrentSortFinal();
			return;
		}
		int buttonID = c.id;
		// Pressing the active sort again only reverses the existing orders, without re-sorting.
		if (buttonID == this.curSortID)
		{
			this.sortDescending = !this.sortDescending;
			this.FlipSort();
			this.FlipSortFinal();
			return;
		}
		this.curSortID = buttonID;
		if (buttonID == this.classSort.id)
		{
			this.sortMode = MatchGUI.PlayerSortMode.Class;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		}
		if (buttonID == this.nameSort.id)
		{
			this.sortMode = MatchGUI.PlayerSortMode.Name;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		}
		if (buttonID == this.killSort.id)
		{
			this.sortMode = MatchGUI.PlayerSortMode.Kills;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		}
		if (buttonID == this.deathSort.id)
		{
			this.sortMode = MatchGUI.PlayerSortMode.Deaths;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		}
		if (buttonID == this.scoreSort.id)
		{
			this.sortMode = MatchGUI.PlayerSortMode.Score;
			this.SortPlayers();
			this.SortPlayersFinal();
		}
	}

	private void OnSortClick(int mode)
	{
		if (mode == -1)
		{
			this.ReCurrentSort();
			this.ReCurrentSortFinal();
			return;
		}
		if (mode == this.curSortID)
		{
			this.sortDescending = !this.sortDescending;
			this.FlipSort();
			this.FlipSortFinal();
			return;
		}
		this.curSortID = mode;
		switch (mode)
		{
		case 0:
			this.sortMode = MatchGUI.PlayerSortMode.Class;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		case 1:
			this.sortMode = MatchGUI.PlayerSortMode.Name;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		case 2:
			this.sortMode = MatchGUI.PlayerSortMode.Kills;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		case 3:
			this.sortMode = MatchGUI.PlayerSortMode.Deaths;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		case 4:
			this.sortMode = MatchGUI.PlayerSortMode.Score;
			this.SortPlayers();
			this.SortPlayersFinal();
			return;
		default:
			return;
		}
	}

	private void SortPlayers()
	{
		// An empty list yields null, which DrawPlayerList treats as nothing to draw.
		if (this.internalPlayerList.Count == 0)
		{
			this.sortedPlayers = null;
			return;
		}
		int count = this.internalPlayerList.Count;
		int playerIndex;
		int slot;
		List<int> sortedIndices = null;
		bool inserted;
		// Each mode is an insertion sort over non-null players: a new index goes before the first
		// listed player with a strictly larger key, so equal keys keep roster order; descending
		// reverses the result. Example scores 5, 3, 5 give 1, 0, 2 ascending and 2, 0, 1
		// descending.
		switch (this.sortMode)
		{
		case MatchGUI.PlayerSortMode.Class:
		{
			int playerClass;
			int listedClass;
			sortedIndices = new List<int>(count);
			for (playerIndex = 0; playerIndex < count; playerIndex++)
			{
				if (this.internalPlayerList[playerIndex] != null)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						playerClass = this.internalPlayerList[playerIndex].infantryClass;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedClass = this.internalPlayerList[sortedIndices[slot]].infantryClass;
							if (playerClass < listedClass)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
			}
			if (this.sortDescending)
			{
				sortedIndices.Reverse();
			}
			this.sortedPlayers = sortedIndices.ToArray();
			return;
		}
		case MatchGUI.PlayerSortMode.Name:
		{
			string playerName = null;
			string listedName = null;
			sortedIndices = new List<int>(count);
			for (playerIndex = 0; playerIndex < count; playerIndex++)
			{
				if (this.internalPlayerList[playerIndex] != null)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						playerName = this.internalPlayerList[playerIndex].playerName;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedName = this.internalPlayerList[sortedIndices[slot]].playerName;
							// Names compare case-insensitively.
							if (string.Compare(playerName, listedName, true) == -1)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
			}
			if (this.sortDescending)
			{
				sortedIndices.Reverse();
			}
			this.sortedPlayers = sortedIndices.ToArray();
			return;
		}
		case MatchGUI.PlayerSortMode.Kills:
		{
			int kills;
			int listedKills;
			sortedIndices = new List<int>(count);
			for (playerIndex = 0; playerIndex < count; playerIndex++)
			{
				if (this.internalPlayerList[playerIndex] != null)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						kills = this.internalPlayerList[playerIndex].kills;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedKills = this.internalPlayerList[sortedIndices[slot]].kills;
							if (kills < listedKills)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
			}
			if (this.sortDescending)
			{
				sortedIndices.Reverse();
			}
			this.sortedPlayers = sortedIndices.ToArray();
			return;
		}
		case MatchGUI.PlayerSortMode.Deaths:
		{
			int deaths;
			int listedDeaths;
			sortedIndices = new List<int>(count);
			for (playerIndex = 0; playerIndex < count; playerIndex++)
			{
				if (this.internalPlayerList[playerIndex] != null)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						deaths = this.internalPlayerList[playerIndex].deaths;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedDeaths = this.internalPlayerList[sortedIndices[slot]].deaths;
							if (deaths < listedDeaths)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
			}
			if (this.sortDescending)
			{
				sortedIndices.Reverse();
			}
			this.sortedPlayers = sortedIndices.ToArray();
			return;
		}
		// None and Score share the score ordering, so a fresh list is ordered by score.
		case MatchGUI.PlayerSortMode.None:
		case MatchGUI.PlayerSortMode.Score:
		{
			int score;
			int listedScore;
			sortedIndices = new List<int>(count);
			for (playerIndex = 0; playerIndex < count; playerIndex++)
			{
				if (this.internalPlayerList[playerIndex] != null)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						score = this.internalPlayerList[playerIndex].score;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedScore = this.internalPlayerList[sortedIndices[slot]].score;
							if (score < listedScore)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
			}
			if (this.sortDescending)
			{
				sortedIndices.Reverse();
			}
			this.sortedPlayers = sortedIndices.ToArray();
			return;
		}
		default:
			return;
		}
	}

	private void SortPlayersFinal()
	{
		int teamIndex;
		int playerIndex;
		int slot;
		List<int> sortedIndices = null;
		bool inserted;
		MatchGUI.TeamInfo teamInfo = null;
		// Same insertion sort per final team over DisplayInfo rows; class comes from ints[0] and
		// name from strings[0]. Results go to each team's sortedIDs, indices into its players
		// array.
		switch (this.sortMode)
		{
		case MatchGUI.PlayerSortMode.Class:
		{
			int playerClass;
			int listedClass;
			for (teamIndex = 0; teamIndex < this.finalTeamCount; teamIndex++)
			{
				teamInfo = this.finalTeamList[teamIndex];
				sortedIndices = new List<int>();
				for (playerIndex = 0; playerIndex < teamInfo.players.Length; playerIndex++)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						playerClass = teamInfo.players[playerIndex].ints[0];
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedClass = teamInfo.players[sortedIndices[slot]].ints[0];
							if (playerClass < listedClass)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
				if (this.sortDescending)
				{
					sortedIndices.Reverse();
				}
				teamInfo.sortedIDs = sortedIndices.ToArray();
			}
			return;
		}
		case MatchGUI.PlayerSortMode.Name:
		{
			string playerName = null;
			string listedName = null;
			for (teamIndex = 0; teamIndex < this.finalTeamCount; teamIndex++)
			{
				teamInfo = this.finalTeamList[teamIndex];
				sortedIndices = new List<int>();
				for (playerIndex = 0; playerIndex < teamInfo.players.Length; playerIndex++)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						playerName = teamInfo.players[playerIndex].strings[0];
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedName = teamInfo.players[sortedIndices[slot]].strings[0];
							if (string.Compare(playerName, listedName, true) == -1)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
				if (this.sortDescending)
				{
					sortedIndices.Reverse();
				}
				teamInfo.sortedIDs = sortedIndices.ToArray();
			}
			return;
		}
		case MatchGUI.PlayerSortMode.Kills:
		{
			int kills;
			int listedKills;
			for (teamIndex = 0; teamIndex < this.finalTeamCount; teamIndex++)
			{
				teamInfo = this.finalTeamList[teamIndex];
				sortedIndices = new List<int>();
				for (playerIndex = 0; playerIndex < teamInfo.players.Length; playerIndex++)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						kills = teamInfo.players[playerIndex].kills;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedKills = teamInfo.players[sortedIndices[slot]].kills;
							if (kills < listedKills)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
				if (this.sortDescending)
				{
					sortedIndices.Reverse();
				}
				teamInfo.sortedIDs = sortedIndices.ToArray();
			}
			return;
		}
		case MatchGUI.PlayerSortMode.Deaths:
		{
			int deaths;
			int listedDeaths;
			for (teamIndex = 0; teamIndex < this.finalTeamCount; teamIndex++)
			{
				teamInfo = this.finalTeamList[teamIndex];
				sortedIndices = new List<int>();
				for (playerIndex = 0; playerIndex < teamInfo.players.Length; playerIndex++)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						deaths = teamInfo.players[playerIndex].deaths;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedDeaths = teamInfo.players[sortedIndices[slot]].deaths;
							if (deaths < listedDeaths)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
				if (this.sortDescending)
				{
					sortedIndices.Reverse();
				}
				teamInfo.sortedIDs = sortedIndices.ToArray();
			}
			return;
		}
		case MatchGUI.PlayerSortMode.None:
		case MatchGUI.PlayerSortMode.Score:
		{
			int score;
			int listedScore;
			for (teamIndex = 0; teamIndex < this.finalTeamCount; teamIndex++)
			{
				teamInfo = this.finalTeamList[teamIndex];
				sortedIndices = new List<int>();
				for (playerIndex = 0; playerIndex < teamInfo.players.Length; playerIndex++)
				{
					if (sortedIndices.Count == 0)
					{
						sortedIndices.Add(playerIndex);
					}
					else
					{
						inserted = false;
						score = teamInfo.players[playerIndex].score;
						for (slot = 0; slot < sortedIndices.Count; slot++)
						{
							listedScore = teamInfo.players[sortedIndices[slot]].score;
							if (score < listedScore)
							{
								sortedIndices.Insert(slot, playerIndex);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							sortedIndices.Add(playerIndex);
						}
					}
				}
				if (this.sortDescending)
				{
					sortedIndices.Reverse();
				}
				teamInfo.sortedIDs = sortedIndices.ToArray();
			}
			return;
		}
		default:
			return;
		}
	}

	private void ReCurrentSort()
	{
		// Clearing curSortID first means the button lookup below re-applies sortMode in the
		// current direction instead of flipping it, as long as no control id is -1.
		this.curSortID = -1;
		switch (this.sortMode)
		{
		case MatchGUI.PlayerSortMode.None:
			this.OnSortButton(this.scoreSort);
			return;
		case MatchGUI.PlayerSortMode.Class:
			this.OnSortButton(this.classSort);
			return;
		case MatchGUI.PlayerSortMode.Name:
			this.OnSortButton(this.nameSort);
			return;
		case MatchGUI.PlayerSortMode.Kills:
			this.OnSortButton(this.killSort);
			return;
		case MatchGUI.PlayerSortMode.Deaths:
			this.OnSortButton(this.deathSort);
			return;
		case MatchGUI.PlayerSortMode.Score:
			this.OnSortButton(this.scoreSort);
			return;
		default:
			return;
		}
	}

	private void ReCurrentSortFinal()
	{
		this.SortPlayersFinal();
	}

	private void FlipSort()
	{
		// Reversing in place keeps ties in the mirrored order of the current list.
		if (this.sortedPlayers != null && this.sortedPlayers.Length > 0)
		{
			Array.Reverse(this.sortedPlayers);
		}
	}

	private void FlipSortFinal()
	{
		for (int i = 0; i < this.finalTeamCount; i++)
		{
			Array.Reverse(this.finalTeamList[i].sortedIDs);
		}
	}

	private void CheckPlayerList()
	{
		bool listChanged = false;
		Player player = null;
		// Copies ClientScript.players by index, appending new slots and replacing changed ones;
		// entries beyond the current roster are kept.
		for (int i = 0; i < ClientScript.players.Length; i++)
		{
			player = ClientScript.players[i];
			if (i >= this.internalPlayerList.Count)
			{
				this.internalPlayerList.Add(player);
				listChanged = true;
			}
			else if (!object.Equals(this.internalPlayerList[i], player))
			{
				this.internalPlayerList[i] = player;
				listChanged = true;
			}
		}
		// Team counts are rebuilt from scratch each call; team -1 is not counted.
		if (ClientScript.teamCount < 2)
		{
			this.teamCounters = null;
		}
		else
		{
			this.teamCounters = new int[ClientScript.teamCount];
		}
		for (int i = 0; i < this.internalPlayerList.Count; i++)
		{
			if (this.internalPlayerList[i] != null)
			{
				if (this.internalPlayerList[i].teamID > -1)
				{
					this.teamCounters[this.internalPlayerList[i].teamID]++;
				}
			}
		}
		// A roster change re-sorts at once instead of waiting for the timer.
		if (listChanged)
		{
			this.UpdatePlayerList();
		}
	}

	private void UpdatePlayerList()
	{
		LogMgr.Log(LogCategory.GUI, "inside UPL");
		if (this.internalPlayerList.Count > 0)
		{
			this.SortPlayers();
		}
		else
		{
			this.sortedPlayers = null;
		}
		// Schedules the next periodic re-sort and takes the current team scores.
		this.nextPLUpdateTime = Time.time + this.plUpdateDelay;
		this.teamScores = ClientScript.teamScore;
	}

	private void OnCloseMatchButton(GUIControl c)
	{
		NavMenuViewController.OnModeratorCloseMatch(-1);
	}

	public override void OnMatchOpened()
	{
		// A new match clears the join delay and the round-based mark and resets the round counter
		// to 0.
		this.delayJoin = false;
		this.ResetRBM(false);
		HUDController.OnMatchOpened();
	}

	public override void OnMatchEnded(Hashtable info)
	{
		LogMgr.Log(LogCategory.GUI, "<color=red>ROUND/MATCH ENDED</color>");
		VehicleSpawnGUI.DoReset();
		// Forces the deploy view open so the results and join controls are reachable.
		this.Show("Deploy");
		WindowManager.CloseOpenWindows();
		// With info["teams"] 0, w1–w3 hold player ids for first to third place; otherwise
		// info["winner"] holds the winning team index, with -1 for a draw.
		int teamMode = (int)info["teams"];
		this.roundsRemain = (bool)info["rounds"];
		string bannerText = string.Empty;
		if (teamMode == 0)
		{
			// Placement banners only apply to players who joined; others just see who won.
			bool hadJoined = this.joinedOnce;
			int firstPlaceID = (int)info["w1"];
			if (firstPlaceID == -1)
			{
				if (this.roundsRemain)
				{
					bannerText = "DRAW ROUND!";
				}
				else
				{
					bannerText = "DRAW GAME!";
				}
				this.lastGameWin = 0;
			}
			else if (hadJoined)
			{
				int secondPlaceID = (int)info["w2"];
				int thirdPlaceID = (int)info["w3"];
				if (firstPlaceID != -1 && firstPlaceID == ClientScript.playerID)
				{
					if (this.roundsRemain)
					{
						bannerText = "YOU WON THE ROUND";
					}
					else
					{
						bannerText = "VICTORY!";
					}
					this.lastGameWin = 1;
				}
				else if (secondPlaceID != -1 && secondPlaceID == ClientScript.playerID)
				{
					bannerText = "2nd PLACE!";
					this.lastGameWin = 2;
				}
				else if (thirdPlaceID != -1 && thirdPlaceID == ClientScript.playerID)
				{
					bannerText = "3rd PLACE!";
					this.lastGameWin = 3;
				}
				else
				{
					bannerText = "YOU LOSE!";
					this.lastGameWin = -1;
				}
			}
			else
			{
				// For non-joined viewers the winner's name is read from ClientScript.players at
				// index w1.
				bannerText = ClientScript.players[firstPlaceID].playerName.ToUpper() + " WON THE " + ((!this.roundsRemain) ? "MATCH!" : "ROUND!");
				this.lastGameWin = 0;
			}
		}
		else
		{
			int winningTeam = (int)info["winner"];
			bool onTeam = ClientScript.teamID != -1;
			if (winningTeam == -1)
			{
				if (this.roundsRemain)
				{
					bannerText = "DRAW ROUND!";
				}
				else
				{
					bannerText = "DRAW GAME!";
				}
				this.lastGameWin = 0;
			}
			else if (onTeam)
			{
				if (winningTeam == ClientScript.teamID)
				{
					if (this.roundsRemain)
					{
						bannerText = "ROUND WON!";
					}
					else
					{
						bannerText = "MATCH WON!";
					}
					this.lastGameWin = 1;
				}
				else
				{
					if (this.roundsRemain)
					{
						bannerText = "ROUND LOST!";
					}
					else
					{
						bannerText = "MATCH LOST!";
					}
					this.lastGameWin = -1;
				}
			}
			else
			{
				// Spectators without a team see the winning team's name; lastGameWin is left
				// unchanged here.
				bannerText = HUDController.instance.getTeamName(winningTeam).ToUpper() + " WON THE " + ((!this.roundsRemain) ? "MATCH!" : "ROUND!");
			}
		}
		// The live list is replaced with detached copies holding name, team, score, kills, deaths,
		// level and role, so later roster changes do not alter the final scoreboard.
		this.internalPlayerList.Clear();
		if (ClientScript.teamCount < 2)
		{
			this.teamCounters = null;
		}
		else
		{
			this.teamCounters = new int[ClientScript.teamCount];
		}
		Player player = null;
		Player frozenPlayer = null;
		for (int i = 0; i < ClientScript.players.Length; i++)
		{
			player = ClientScript.players[i];
			if (player != null && player.teamID >= -1)
			{
				frozenPlayer = new Player(player.id);
				frozenPlayer.playerName = player.playerName;
				frozenPlayer.teamID = player.teamID;
				frozenPlayer.score = player.score;
				frozenPlayer.kills = player.kills;
				frozenPlayer.deaths = player.deaths;
				frozenPlayer.level = player.level;
				frozenPlayer.adminRole = player.adminRole;
				this.internalPlayerList.Add(frozenPlayer);
				if (player.teamID > -1)
				{
					this.teamCounters[player.teamID]++;
				}
			}
		}
		this.UpdatePlayerList();
		// The stats tab appears only for players who took part when no rounds remain.
		this.shouldDrawPlayerStats = (this.joinedOnce && !this.roundsRemain);
		this.SetupEndGameInfo();
		this.winText = bannerText;
		this.endMessage.text = bannerText;
		this.rounds = GameControllerScript.gameModeController.gameMode.rounds;
		// Multi-round: the round from info labels the banner, then round advances to the next
		// round, or 1 when the game is over. Example: rounds 3, info round 2 gives "ROUND 2/3".
		if (this.rounds > 1)
		{
			this.round = (int)info["round"];
			this.endRoundText = Language.getText("HUD", "Round").ToUpper() + " " + this.round + "/" + this.rounds;
			if (this.roundsRemain)
			{
				this.round = GameModeController.round + 1;
			}
			else
			{
				this.round = 1;
			}
		}
		else
		{
			this.endRoundText = string.Empty;
		}
		this.endRoundBox.activeSelf = false;
		// The round-based mark clears only when the whole game has ended.
		if (!this.roundsRemain)
		{
			this.SetRBM(false);
		}
		// Joining must happen again each round, so joinedOnce resets and the 3-second join delay
		// starts.
		this.SetJoinedOnce(false);
		this.delayJoin = true;
		this.delayJoinTimer = 3f;
	}

	private void OnDeployStateChanged()
	{
		LogMgr.Log(LogCategory.GUI, "<color=red>DSTATE CHANGE: " + this.deployState + "</color>");
		if (this.deployState == DeployState.InProgress)
		{
			// The HUD starts its game view; a player already in the game has the deploy menu
			// hidden.
			HUDController.OnBeginGame();
			if (ClientScript.playerIsInGame() && NavMenuViewController.getMenuState() == MenuState.MatchDeploy)
			{
				NavMenuViewController.setVisible(false);
			}
		}
		else if (this.deployState == DeployState.Closing && this.lastDeployState != DeployState.Unknown)
		{
			this.closingTime = Time.time + 60f;
		}
		this.SetRoundInfo();
	}

	private void SetRoundInfo()
	{
		// GameModeController.round is shown 1-based.
		this.round = GameModeController.round + 1;
		if (!GameControllerScript.gameModeController || GameControllerScript.gameModeController.gameMode == null)
		{
			// Without a game mode or with a single round, rounds is -1 and the round label is
			// empty.
			this.rounds = -1;
			this.modeRound.text = string.Empty;
		}
		else
		{
			GameMode gameMode = GameControllerScript.gameModeController.gameMode;
			if (gameMode != null && gameMode.rounds > 1)
			{
				this.rounds = GameControllerScript.gameModeController.gameMode.rounds;
				this.modeRound.text = Language.getText("HUD", "Round").ToUpper() + " " + this.round + "/" + this.rounds;
			}
			else
			{
				this.rounds = -1;
				this.modeRound.text = string.Empty;
			}
		}
	}

	private void SetupEndGameInfo()
	{
		// Records the local player, team and team count at match end, for highlighting and layout
		// on the results screen.
		this.finalPlayerID = ClientScript.playerID;
		this.finalTeamID = ClientScript.teamID;
		this.finalTeamCount = ClientScript.teamCount;
		this.resultTab = 0;
		this.listScrolls[0] = (this.listScrolls[1] = (this.listScrolls[2] = Vector2.zero));
		if (this.shouldDrawPlayerStats)
		{
			Hashtable matchStats = this.controller.GetFinalMatchStats();
			this.finalStatList = new List<string[]>(matchStats.Count);
			string[] statRow = null;
			for (int i = 0; i < matchStats.Count; i++)
			{
				// Each stat row is used as string[] directly or converted through Boo's runtime
				// coercion.
				statRow = (string[])((!(matchStats[i] is string[])) ? RuntimeServices.Coerce(matchStats[i], typeof(string[])) : matchStats[i]);
				this.finalStatList.Add(statRow);
			}
			int xpEarned = (ClientScript.player == null) ? 0 : ClientScript.player.xpEarned;
			// When either opponent string is "_P", earned XP counts as 0.
			if (ClientScript.opponent1 == "_P" || ClientScript.opponent2 == "_P")
			{
				xpEarned = 0;
			}
			int xpBefore = ClientScript.xp - xpEarned;
			int level = ProgressionController.getLevel(ClientScript.xp);
			int levelXP = ProgressionController.getLevelXP(level);
			int nextLevelXP = ProgressionController.getLevelXP(level + 1);
			// At the top level both bars are full. Otherwise: level 1000, next 2000, xp 1600,
			// earned 300 gives before 1300, so finalXP 0.3 and finalXPGained 0.6.
			if (levelXP == nextLevelXP)
			{
				this.finalXP = 1f;
				this.finalXPGained = 1f;
			}
			else
			{
				// A level-up during the match puts xpBefore below levelXP, so the before-bar is
				// clamped to 0.
				this.finalXP = Mathf.Max(xpBefore - levelXP, 0);
				this.finalXP = Mathf.Clamp01(this.finalXP / (nextLevelXP - levelXP));
				this.finalXPGained = Mathf.Clamp01(1f * (ClientScript.xp - levelXP) / (nextLevelXP - levelXP));
			}
		}
		// Zero teams is treated as one list, so the arrays below have at least one entry.
		if (this.finalTeamCount == 0)
		{
			this.finalTeamCount = 1;
		}
		this.finalTeamList = new MatchGUI.TeamInfo[this.finalTeamCount];
		this.finalTeamListSorted = new int[this.finalTeamCount];
		List<MatchGUI.DisplayInfo> teamRows = null;
		MatchGUI.DisplayInfo displayInfo = default(MatchGUI.DisplayInfo);
		Player player = null;
		// One list holds every player with team id -1 or above; class is clamped to 0–3 and
		// numbers are pre-formatted as text.
		if (this.finalTeamCount < 2)
		{
			teamRows = new List<MatchGUI.DisplayInfo>();
			for (int i = 0; i < ClientScript.players.Length; i++)
			{
				player = ClientScript.players[i];
				if (player != null && player.teamID >= -1)
				{
					displayInfo = default(MatchGUI.DisplayInfo);
					displayInfo.id = player.id;
					displayInfo.kills = player.kills;
					displayInfo.deaths = player.deaths;
					displayInfo.score = player.score;
					displayInfo.ints = new int[]
					{
						player.infantryClass,
						player.adminRole
					};
					if (displayInfo.ints[0] < 0 || displayInfo.ints[0] > 3)
					{
						displayInfo.ints[0] = 0;
					}
					displayInfo.strings = new string[]
					{
						player.playerName,
						player.kills.ToString(),
						player.deaths.ToString(),
						player.score.ToString()
					};
					teamRows.Add(displayInfo);
				}
			}
			this.finalTeamList[0] = new MatchGUI.TeamInfo();
			this.finalTeamList[0].players = teamRows.ToArray();
			this.finalTeamListSorted[0] = 0;
		}
		else
		{
			// One list per team, with that team's score and name.
			for (int i = 0; i < this.finalTeamCount; i++)
			{
				teamRows = new List<MatchGUI.DisplayInfo>();
				for (int j = 0; j < ClientScript.players.Length; j++)
				{
					player = ClientScript.players[j];
					if (player != null && player.teamID == i)
					{
						displayInfo = default(MatchGUI.DisplayInfo);
						displayInfo.id = player.id;
						displayInfo.kills = player.kills;
						displayInfo.deaths = player.deaths;
						displayInfo.score = player.score;
						displayInfo.ints = new int[]
						{
							player.infantryClass,
							player.adminRole
						};
						if (displayInfo.ints[0] < 0 || displayInfo.ints[0] > 3)
						{
							displayInfo.ints[0] = 0;
						}
						displayInfo.strings = new string[]
						{
							player.playerName,
							player.kills.ToString(),
							player.deaths.ToString(),
							player.score.ToString()
						};
						teamRows.Add(displayInfo);
					}
				}
				this.finalTeamList[i] = new MatchGUI.TeamInfo();
				this.finalTeamList[i].players = teamRows.ToArray();
				this.finalTeamList[i].score = ClientScript.teamScore[i];
				this.finalTeamList[i].name = HUDController.instance.getTeamName(i);
				this.finalTeamListSorted[i] = i;
			}
			// Orders team indices by score, highest first. Example: scores 10, 30, 20 end as
			// indices 1, 2, 0.
			for (int i = 0; i < this.finalTeamCount; i++)
			{
				for (int j = 0; j < i; j++)
				{
					if (this.finalTeamList[this.finalTeamListSorted[j]].score < this.finalTeamList[this.finalTeamListSorted[i]].score)
					{
						int teamIndex = this.finalTeamListSorted[i];
						this.finalTeamListSorted[i] = this.finalTeamListSorted[j];
						this.finalTeamListSorted[j] = teamIndex;
					}
				}
			}
		}
		// Player rows are sorted before the results flag is raised, so the first results frame is
		// ordered.
		this.SortPlayersFinal();
		this.hasGameResults = true;
		MatchGUI.drawGameResults = true;
	}

	public override void OnEquippedItemsLoaded()
	{
		this.consumables = InventoryViewController.instance.GetEquippedItems(EquipmentType.Consumables);
		this.boosts = InventoryViewController.instance.GetEquippedItems(EquipmentType.Boosts);
	}

	private void OnBuyDialog(ItemReference itemToBuy, bool rent, int durationOption, int quantity, bool useCoins)
	{
		LogMgr.Log(LogCategory.GUI, string.Concat(new object[]
		{
			"OBD: item ",
			itemToBuy.objectName,
			" rent: ",
			rent,
			" duration: ",
			durationOption,
			" quantity: ",
			quantity,
			" for coins? ",
			useCoins
		}));
		// Rentals are ignored here; only purchases are sent to the inventory.
		if (rent)
		{
			return;
		}
		InventoryViewController.instance.BuyItem(itemToBuy.itemID, quantity, useCoins, itemToBuy.promoID);
	}

	private void SetDeployButton(bool b)
	{
		this.deployButton.activeSelf = b;
	}

	private void SetRBM(bool b)
	{
		if (b)
		{
			LogMgr.LogWarning(LogCategory.GUI, "true");
		}
		this.isJoinedToRBM = b;
	}

	private void ResetRBM(bool b)
	{
		this.SetRBM(b);
		this.round = 0;
	}

	private void SetJoinedOnce(bool b)
	{
		if (b)
		{
			LogMgr.LogWarning(LogCategory.GUI, "joindonce");
		}
		this.joinedOnce = b;
	}

	public override void SetTeamNames()
	{
		// Names come from HUDController, with "Unknown" for missing ones; with one team two
		// placeholders keep entries 0 and 1 valid for the log.
		int teamCount = this.controller.getTeamCount();
		if (teamCount > 1)
		{
			this.teamNames = new string[teamCount];
			for (int i = 0; i < teamCount; i++)
			{
				this.teamNames[i] = HUDController.instance.getTeamName(i);
				if (this.teamNames[i] == null)
				{
					this.teamNames[i] = "Unknown";
				}
			}
		}
		else
		{
			this.teamNames = new string[]
			{
				"Only 1 team",
				"Only 1 team"
			};
		}
		LogMgr.LogWarning(LogCategory.GUI, "setting team names: " + this.teamNames[0] + " " + this.teamNames[1]);
	}

	private void OnVotekickButton(Button b)
	{
		// Toggles the kick buttons; turning on only succeeds when no votekick is active and one
		// may be started, else the toggle reverts.
		this.votekickButton.active = !this.votekickButton.active;
		if (this.votekickButton.active)
		{
			if (!VotekickController.isVotekickActive && VotekickController.CanInitiateVotekick())
			{
				this.showKickButtons = true;
				this.showKickMenu = false;
			}
			else
			{
				this.votekickButton.active = false;
			}
		}
		if (!this.votekickButton.active)
		{
			this.showKickButtons = false;
			this.showKickMenu = false;
		}
	}

	private void OnGameResultsButton(Button b)
	{
		MatchGUI.drawGameResults = true;
	}

	private bool IsAnyJoinButtonActive()
	{
		// With teams, any visible enabled team button or the deploy button counts; without teams
		// only the deploy button.
		if (ClientScript.teamCount >= 2)
		{
			for (int i = 0; i < ClientScript.teamCount; i++)
			{
				if (this.teamButtons[i].activeSelf && !this.teamButtons[i].disabled)
				{
					return true;
				}
			}
			if (this.deployButton.activeSelf)
			{
				return true;
			}
			return false;
		}
		return this.deployButton.activeSelf;
	}

	private void DrawGameResults()
	{
		Texture2D background = GUIControl.TheSkin.box.normal.background;
		GUIStyle frameStyle = GUIControl.TheSkin.customStyles[16];
		// Base unit of 25×ratio: banner height and tab height; buttons are two units wide.
		int num = (int)(25f * GUIControl.screenRatio.y);
		int buttonWidth = num * 2;
		Rect headerRect = new Rect(Screen.width / 2 - buttonWidth * 1.5f, 45f * GUIControl.screenRatio.y, buttonWidth * 3, num * 1.5f);
		GUIControl.TheSkin.button.fontSize = (int)(17f * GUIControl.screenRatio.y);
		GUIControl.TheSkin.button.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.normal.background = null;
		GUI.skin.button.normal.background = null;
		GUI.color = Color.white;
		// Full-screen map image under a 40 % gray wash.
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), this.mapTexture);
		GUI.color = Color.gray;
		Color grayTint = GUI.color;
		float faintAlphaApplied;
		grayTint.a = (faintAlphaApplied = 0.4f);
		Color grayTintApplied;
		GUI.color = (grayTintApplied = grayTint);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), background);
		// bannerBottom tracks the bottom of the banner area and grows by the round strip when one
		// is shown.
		int bannerBottom = num;
		GUI.color = this.menuTints[Mathf.Min(this.menuTints.Length - 1, FeatureManager.appID)];
		Color tint = GUI.color;
		float alphaApplied;
		tint.a = (alphaApplied = 0.8f);
		Color tintApplied;
		GUI.color = (tintApplied = tint);
		GUI.Box(new Rect(0f, 0f, Screen.width, bannerBottom), string.Empty, GUIControl.TheSkin.customStyles[33]);
		GUI.color = Color.white;
		GUI.Label(new Rect(0f, 0f, Screen.width, bannerBottom), this.winText, GUIControl.TheSkin.button);
		// Multi-round results add a round strip under the banner, with score pips drawn on it.
		if (this.endRoundText != string.Empty)
		{
			GUI.color = this.menuTints[Mathf.Min(this.menuTints.Length - 1, FeatureManager.appID)];
			Color stripTint = GUI.color;
			float stripAlphaApplied;
			stripTint.a = (stripAlphaApplied = 0.8f);
			Color stripTintApplied;
			GUI.color = (stripTintApplied = stripTint);
			GUI.Box(new Rect(0f, bannerBottom, Screen.width, 20f * GUIControl.screenRatio.y), string.Empty, GUIControl.TheSkin.customStyles[33]);
			GUI.color = Color.white;
			GUI.Label(new Rect(0f, bannerBottom, Screen.width, 20f * GUIControl.screenRatio.y), this.endRoundText, GUIControl.TheSkin.button);
			this.DrawEndRound(bannerBottom);
			bannerBottom = (int)(bannerBottom + 20f * GUIControl.screenRatio.y);
		}
		GUI.color = new Color(1f, 1f, 1f, 0.7f);
		GUI.Box(new Rect(0f, bannerBottom, Screen.width, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
		GUIControl.TheSkin.button.fontSize = (int)(18f * GUIControl.screenRatio.y);
		headerRect.y = (bannerBottom + 10f * GUIControl.screenRatio.y);
		GUI.color = this.menuTints[Mathf.Min(this.menuTints.Length - 1, FeatureManager.appID)];
		tint = GUI.color;
		tint.a = (alphaApplied = 0.8f);
		GUI.color = (tintApplied = tint);
		GUI.DrawTexture(headerRect, background);
		GUI.color = Color.white;
		GUI.Label(headerRect, "GAME RESULTS", GUIControl.TheSkin.button);
		tint = GUI.color;
		tint.a = (faintAlphaApplied = 0.4f);
		GUI.color = (tintApplied = tint);
		GUI.Label(headerRect, string.Empty, frameStyle);
		int margin = (int)(30f * GUIControl.screenRatio.y);
		headerRect.y += headerRect.height + 5f * GUIControl.screenRatio.y;
		string[] tabNames = null;
		if (this.shouldDrawPlayerStats)
		{
			tabNames = new string[]
			{
				"SCORES",
				"STATS"
			};
		}
		else
		{
			tabNames = new string[]
			{
				"SCORES"
			};
		}
		// Tab bar is two button widths per tab, centred. Example at ratio 1 with two tabs: 200
		// wide, 100 per tab.
		headerRect.width = buttonWidth * tabNames.Length * 2;
		headerRect.height = num;
		headerRect.x = Screen.width / 2 - headerRect.width / 2f;
		GUI.color = this.menuTints[Mathf.Min(this.menuTints.Length - 1, FeatureManager.appID)];
		tint = GUI.color;
		tint.a = (alphaApplied = 0.8f);
		GUI.color = (tintApplied = tint);
		GUI.DrawTexture(headerRect, background);
		headerRect.width /= tabNames.Length;
		GUI.color = Color.white;
		tint = GUI.color;
		tint.a = (faintAlphaApplied = 0.4f);
		GUI.color = (tintApplied = tint);
		for (int i = 0; i < tabNames.Length; i++)
		{
			GUI.Label(headerRect, string.Empty, frameStyle);
			headerRect.x += headerRect.width;
		}
		headerRect.width *= tabNames.Length;
		headerRect.x -= headerRect.width;
		GUIControl.TheSkin.button.fontSize = (int)(14f * GUIControl.screenRatio.y);
		num = 1;
		tint = GUI.color;
		tint.a = (alphaApplied = num);
		GUI.color = (tintApplied = tint);
		// SelectionGrid returns the clicked tab; the stats tab only exists when
		// shouldDrawPlayerStats is true.
		int clickedTab = GUI.SelectionGrid(headerRect, this.resultTab, tabNames, tabNames.Length, GUIControl.TheSkin.button);
		if (clickedTab != this.resultTab)
		{
			this.resultTab = clickedTab;
		}
		// The results panel is 600×ratio wide and fills the height below the tabs minus two
		// 30×ratio margins.
		int width = (int)(600f * GUIControl.screenRatio.y);
		int height = (int)(Screen.height - headerRect.yMax - margin * 2);
		Rect pos = new Rect(0f, headerRect.yMax, width, height);
		if (this.resultTab == 0)
		{
			this.DrawFinalScores(pos);
		}
		else if (this.resultTab == 1)
		{
			this.DrawFinalStats(pos);
		}
		else
		{
			this.DrawFinalProgress(pos);
		}
		GUI.skin.label.normal.background = GUIControl.TheSkin.label.hover.background;
		GUI.skin.button.normal.background = GUIControl.TheSkin.label.hover.background;
	}

	/// <summary>
	/// Results table. One team is a single list. Two teams are stacked lists capped at 9 visible
	/// rows each. Three or more use a double-width 2×2 grid, which reads sorted indices 0-3 where present.
	/// </summary>
	private void DrawFinalScores(Rect pos)
	{
		// Frame heights use 8×ratio padding, 20×ratio headers and 16×ratio lines. Example, one
		// team of 5 at ratio 1: 8 + 20 + 80 + 8 = 116.
		int padding = (int)(8f * GUIControl.screenRatio.y);
		int headerHeight = (int)(20f * GUIControl.screenRatio.y);
		int lineHeight = (int)(16f * GUIControl.screenRatio.y);
		Rect frameRect = default(Rect);
		if (this.finalTeamCount < 2)
		{
			frameRect.width = pos.width;
			frameRect.height = padding + headerHeight + lineHeight * this.finalTeamList[0].players.Length + padding;
		}
		else if (this.finalTeamCount == 2)
		{
			frameRect.width = pos.width;
			// Two teams stack, each with a name header, a column header and at most 9 visible
			// rows. Example, 12 and 4 players: 8+20+16+144 + 8+20+16+64 + 8 = 304.
			frameRect.height = padding + headerHeight + lineHeight + lineHeight * Mathf.Min(this.finalTeamList[this.finalTeamListSorted[0]].players.Length, 9) + padding + headerHeight + lineHeight + lineHeight * Mathf.Min(this.finalTeamList[this.finalTeamListSorted[1]].players.Length, 9) + padding;
		}
		else
		{
			// Three or more teams use a double-width frame of two bands, each sized for the larger
			// of its two teams, capped at 9 rows.
			frameRect.width = pos.width * 2f;
			frameRect.height = padding + headerHeight + lineHeight + lineHeight * Mathf.Min(Mathf.Max(this.finalTeamList[this.finalTeamListSorted[0]].players.Length, this.finalTeamList[this.finalTeamListSorted[1]].players.Length), 9) + padding + headerHeight + lineHeight + lineHeight * Mathf.Min(Mathf.Max(this.finalTeamList[this.finalTeamListSorted[2]].players.Length, this.finalTeamListSorted.Length < 4 || this.finalTeamList[this.finalTeamListSorted[3]] == null ? 0 : this.finalTeamList[this.finalTeamListSorted[3]].players.Length), 9) + padding;
		}
		frameRect.x = (Screen.width - frameRect.width) / 2f;
		frameRect.y = pos.y;
		pos = frameRect;
		this.DrawFinalFrame(pos);
		Rect rowRect = default(Rect);
		rowRect = new Rect(pos.x + 1f, pos.y + padding, pos.width - 2f, headerHeight);
		Color[] rowShades = new Color[]
		{
			new Color(0f, 0f, 0f, 0.5f),
			new Color(0f, 0f, 0f, 0.6f)
		};
		int margin = (int)(15f * GUIControl.screenRatio.y);
		int columnWidth = (int)(pos.width - margin * 2);
		int tableWidth = columnWidth;
		if (this.finalTeamCount > 1)
		{
			// With several teams the table is narrowed by two more margins for the side-by-side
			// columns.
			tableWidth = columnWidth - margin * 2;
		}
		// Column shares sum to 1.0: class 15 %, name 40 %, kills 12.5 %, deaths 15 %, score 17.5
		// %.
		int[] columnWidths = new int[]
		{
			Mathf.RoundToInt(tableWidth * 0.15f),
			Mathf.RoundToInt(tableWidth * 0.4f),
			Mathf.RoundToInt(tableWidth * 0.125f),
			Mathf.RoundToInt(tableWidth * 0.15f),
			Mathf.RoundToInt(tableWidth * 0.175f)
		};
		Rect cellRect = new Rect(rowRect.x + margin, rowRect.y, columnWidths[0], rowRect.height);
		GUIControl.TheSkin.customStyles[33].fontSize = (int)(13f * GUIControl.screenRatio.y);
		// Visible rows are what fits below the header, capped at the player count of team 0.
		int viewHeight = (int)((float)pos.height - rowRect.height - padding * 2);
		int rowCount = viewHeight / lineHeight;
		rowCount = Mathf.Min(rowCount, this.finalTeamList[0].players.Length);
		viewHeight = rowCount * lineHeight;
		Rect viewRect = new Rect(pos.x, pos.y + padding + rowRect.height, pos.width, viewHeight);
		Rect contentRect = new Rect(0f, 0f, pos.width, this.finalTeamList[0].players.Length * lineHeight);
		MatchGUI.DisplayInfo displayInfo = default(MatchGUI.DisplayInfo);
		MatchGUI.TeamInfo teamInfo = null;
		int num9;
		int listIndex;
		int sectionTop;
		Rect sortColumnRect = default(Rect);
		Rect columnRect = default(Rect);
		if (this.finalTeamCount < 2)
		{
			GUI.color = this.gray;
			GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.Box(new Rect(pos.x + 1f, rowRect.y, pos.width - 2f, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
			GUIControl.TheSkin.label.fontSize = (int)(11f * GUIControl.screenRatio.y);
			GUI.color = Color.white;
			GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
			GUI.Label(cellRect, "CLASS");
			if (this.sortMode == MatchGUI.PlayerSortMode.Class)
			{
				sortColumnRect = cellRect;
			}
			// Invisible buttons over the header labels make the columns clickable for sorting.
			if (GUI.Button(cellRect, string.Empty))
			{
				this.OnSortClick(0);
			}
			cellRect.x += cellRect.width;
			cellRect.width = columnWidths[1];
			GUI.Label(cellRect, "PLAYER NAME");
			if (this.sortMode == MatchGUI.PlayerSortMode.Name)
			{
				sortColumnRect = cellRect;
			}
			if (GUI.Button(cellRect, string.Empty))
			{
				this.OnSortClick(1);
			}
			cellRect.x += cellRect.width;
			cellRect.width = columnWidths[2];
			GUI.Label(cellRect, "KILLS");
			if (this.sortMode == MatchGUI.PlayerSortMode.Kills)
			{
				sortColumnRect = cellRect;
			}
			if (GUI.Button(cellRect, string.Empty))
			{
				this.OnSortClick(2);
			}
			cellRect.x += cellRect.width;
			cellRect.width = columnWidths[3];
			GUI.Label(cellRect, "DEATHS");
			if (this.sortMode == MatchGUI.PlayerSortMode.Deaths)
			{
				sortColumnRect = cellRect;
			}
			if (GUI.Button(cellRect, string.Empty))
			{
				this.OnSortClick(3);
			}
			cellRect.x += cellRect.width;
			cellRect.width = columnWidths[4];
			GUI.Label(cellRect, "SCORE");
			if (this.sortMode == MatchGUI.PlayerSortMode.Score)
			{
				sortColumnRect = cellRect;
			}
			if (GUI.Button(cellRect, string.Empty))
			{
				this.OnSortClick(4);
			}
			cellRect.x = rowRect.x + margin;
			cellRect.width = columnWidths[0];
			sortColumnRect.xMin = sortColumnRect.xMax - sortColumnRect.height * 0.5f;
			GUI.color = new Color(1f, 1f, 1f, alpha);
			if (this.sortDescending)
			{
				GUI.DrawTexture(sortColumnRect, this.downArrowTex, ScaleMode.ScaleToFit, true);
			}
			else
			{
				GUI.DrawTexture(sortColumnRect, this.upArrowTex, ScaleMode.ScaleToFit, true);
			}
			GUI.color = new Color(1f, 1f, 1f, alpha);
			this.listScrolls[0] = GUI.BeginScrollView(viewRect, this.listScrolls[0], contentRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
			rowRect = new Rect(1f, 0f, pos.width - 2f, lineHeight);
			cellRect = new Rect(rowRect.x + margin, rowRect.y, columnWidths[0], rowRect.height);
			teamInfo = this.finalTeamList[0];
			for (num9 = 0; num9 < teamInfo.players.Length; num9++)
			{
				GUI.backgroundColor = rowShades[num9 % 2];
				GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
				// Rows are drawn in sortedIDs order; row shading runs on every event, text and
				// icons on repaint only.
				displayInfo = teamInfo.players[teamInfo.sortedIDs[num9]];
				if (Event.current.type == EventType.Repaint)
				{
					// The local player's row gets a lighter box and black text.
					if (displayInfo.id == this.finalPlayerID)
					{
						GUI.backgroundColor = new Color(0.3f, 0.3f, 0.3f, 1f);
						GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
						GUI.backgroundColor = Color.white;
						GUI.contentColor = Color.black;
					}
					GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
					GUI.DrawTexture(cellRect, this.classIcons[displayInfo.ints[0]], ScaleMode.ScaleToFit);
					cellRect.x += cellRect.width;
					cellRect.width = columnWidths[1];
					GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
					// Role values 1 and 2 get a green name.
					if (displayInfo.ints[1] == 1 || displayInfo.ints[1] == 2)
					{
						GUI.color = new Color(0f, 1f, 0f, alpha);
					}
					GUI.Label(cellRect, displayInfo.strings[0]);
					GUI.color = new Color(1f, 1f, 1f, alpha);
					cellRect.x += cellRect.width;
					cellRect.width = columnWidths[2];
					GUI.Label(cellRect, displayInfo.strings[1]);
					cellRect.x += cellRect.width;
					cellRect.width = columnWidths[3];
					GUI.Label(cellRect, displayInfo.strings[2]);
					cellRect.x += cellRect.width;
					cellRect.width = columnWidths[4];
					GUIControl.TheSkin.label.alignment = TextAnchor.MiddleRight;
					GUI.Label(cellRect, displayInfo.strings[3]);
					GUI.contentColor = this.white;
				}
				rowRect.y += rowRect.height;
				cellRect = new Rect(rowRect.x + margin, rowRect.y, columnWidths[0], rowRect.height);
			}
			GUI.EndScrollView(true);
			GUI.contentColor = Color.white;
			GUI.backgroundColor = Color.white;
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.Box(new Rect(pos.x + 1f, viewRect.yMax + 1f, pos.width - 2f, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
			return;
		}
		if (this.finalTeamCount == 2)
		{
			columnRect = new Rect(rowRect.x, rowRect.y, columnWidth, rowRect.height - lineHeight);
			sectionTop = (int)(pos.y + padding);
			// Each team section is laid out from sectionTop, which moves below the previous list
			// plus padding.
			for (listIndex = 0; listIndex < 2; listIndex++)
			{
				rowRect.x = pos.x + 1f;
				columnRect = new Rect(rowRect.x + margin, sectionTop, columnWidth, headerHeight);
				rowRect.y = sectionTop;
				rowRect.height = headerHeight + lineHeight;
				viewRect.y = sectionTop + headerHeight + lineHeight;
				rowCount = this.finalTeamList[this.finalTeamListSorted[listIndex]].players.Length;
				viewHeight = lineHeight * Mathf.Min(rowCount, 9);
				viewRect.height = viewHeight;
				contentRect.height = rowCount * lineHeight;
				GUI.color = this.gray;
				GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
				GUI.color = new Color(0.9f, 0.9f, 0.9f, 1f);
				// The team name header is boxed in that team's teamColors2 entry, followed by its
				// score.
				GUI.backgroundColor = this.teamColors2[this.finalTeamListSorted[listIndex]];
				GUI.Box(columnRect, this.finalTeamList[this.finalTeamListSorted[listIndex]].name + ": " + this.finalTeamList[this.finalTeamListSorted[listIndex]].score, GUIControl.TheSkin.customStyles[33]);
				GUI.backgroundColor = Color.white;
				GUI.color = new Color(1f, 1f, 1f, 0.7f);
				GUI.Box(new Rect(pos.x + 1f, rowRect.y, pos.width - 2f, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
				rowRect.height -= lineHeight;
				rowRect.width = columnWidth;
				columnRect.x = rowRect.x;
				columnRect.y += rowRect.height;
				columnRect.height = lineHeight;
				cellRect.y += rowRect.height;
				cellRect.height = lineHeight;
				GUI.color = Color.white;
				GUIControl.TheSkin.label.fontSize = (int)(11f * GUIControl.screenRatio.y);
				cellRect = new Rect(columnRect.x + margin * 2, columnRect.y, columnWidths[0], lineHeight);
				GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(cellRect, "CLASS");
				if (this.sortMode == MatchGUI.PlayerSortMode.Class)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(0);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[1];
				GUI.Label(cellRect, "PLAYER NAME");
				if (this.sortMode == MatchGUI.PlayerSortMode.Name)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(1);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[2];
				GUI.Label(cellRect, "KILLS");
				if (this.sortMode == MatchGUI.PlayerSortMode.Kills)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(2);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[3];
				GUI.Label(cellRect, "DEATHS");
				if (this.sortMode == MatchGUI.PlayerSortMode.Deaths)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(3);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[4];
				GUI.Label(cellRect, "SCORE");
				if (this.sortMode == MatchGUI.PlayerSortMode.Score)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(4);
				}
				cellRect.width = columnWidths[0];
				cellRect.x = columnRect.x + margin;
				sortColumnRect.xMin = sortColumnRect.xMax - sortColumnRect.height * 0.5f;
				GUI.color = new Color(1f, 1f, 1f, alpha);
				if (this.sortDescending)
				{
					GUI.DrawTexture(sortColumnRect, this.downArrowTex, ScaleMode.ScaleToFit, true);
				}
				else
				{
					GUI.DrawTexture(sortColumnRect, this.upArrowTex, ScaleMode.ScaleToFit, true);
				}
				GUI.color = new Color(1f, 1f, 1f, alpha);
				this.listScrolls[listIndex] = GUI.BeginScrollView(viewRect, this.listScrolls[listIndex], contentRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
				rowRect = new Rect(1f, 0f, pos.width - 2f, lineHeight);
				columnRect.y = 0f;
				GUI.contentColor = this.white;
				for (num9 = 0; num9 < rowCount; num9++)
				{
					GUI.backgroundColor = rowShades[num9 % 2];
					GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
					teamInfo = this.finalTeamList[this.finalTeamListSorted[listIndex]];
					if (num9 < teamInfo.players.Length)
					{
						displayInfo = teamInfo.players[teamInfo.sortedIDs[num9]];
						columnRect.x = margin;
						// Highlighting needs both the local player's id and the local team, so an
						// equal id in another team is not highlighted.
						if (displayInfo.id == this.finalPlayerID && this.finalTeamListSorted[listIndex] == this.finalTeamID)
						{
							GUI.backgroundColor = this.playerHighlights[this.finalTeamListSorted[listIndex]];
							GUI.Box(columnRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
							GUI.backgroundColor = Color.white;
							GUI.contentColor = Color.black;
						}
						cellRect = new Rect(columnRect.x + margin, rowRect.y, columnWidths[0], rowRect.height);
						GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
						GUI.DrawTexture(cellRect, this.classIcons[displayInfo.ints[0]], ScaleMode.ScaleToFit);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[1];
						GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
						if (displayInfo.ints[1] == 1 || displayInfo.ints[1] == 2)
						{
							GUI.color = new Color(0f, 1f, 0f, alpha);
						}
						GUI.Label(cellRect, displayInfo.strings[0]);
						GUI.color = new Color(1f, 1f, 1f, alpha);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[2];
						GUI.Label(cellRect, displayInfo.strings[1]);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[3];
						GUI.Label(cellRect, displayInfo.strings[2]);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[4];
						GUIControl.TheSkin.label.alignment = TextAnchor.MiddleRight;
						GUI.Label(cellRect, displayInfo.strings[3]);
					}
					rowRect.y += lineHeight;
					columnRect.y = rowRect.y;
					GUI.contentColor = this.white;
				}
				GUI.EndScrollView(true);
				GUI.contentColor = Color.white;
				GUI.backgroundColor = Color.white;
				GUI.color = new Color(1f, 1f, 1f, 0.7f);
				GUI.Box(new Rect(pos.x + 1f, viewRect.yMax + 1f, pos.width - 2f, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
				sectionTop = (int)(viewRect.yMax + padding);
			}
			return;
		}
		// Each band takes half the frame height and shows two teams side by side; a missing fourth
		// team leaves the right column empty.
		for (listIndex = 0; listIndex < 2; listIndex++)
		{
			sectionTop = (int)(pos.y + listIndex * pos.height / 2f + padding);
			columnRect.y = sectionTop;
			rowRect.x = pos.x + 1f;
			rowRect.y = sectionTop;
			rowRect.height = 20f * GUIControl.screenRatio.y;
			columnRect.y = rowRect.y;
			viewRect.y = sectionTop + rowRect.height + lineHeight;
			rowRect.height += lineHeight;
			viewHeight = (int)(pos.height / 2f - rowRect.height - padding * 2);
			rowCount = viewHeight / lineHeight;
			// Band rows are limited by the space and by the larger team of the pair.
			rowCount = Mathf.Min(rowCount, Mathf.Max(this.finalTeamList[this.finalTeamListSorted[listIndex * 2]].players.Length, (listIndex * 2 + 1 < this.finalTeamListSorted.Length) ? this.finalTeamList[this.finalTeamListSorted[listIndex * 2 + 1]].players.Length : 0));
			viewHeight = rowCount * lineHeight;
			viewRect.height = viewHeight;
			GUI.backgroundColor = Color.white;
			GUI.color = this.gray;
			GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
			columnRect = new Rect(rowRect.x, rowRect.y, columnWidth, rowRect.height - lineHeight);
			GUI.color = new Color(0.9f, 0.9f, 0.9f, 1f);
			GUI.backgroundColor = this.teamColors2[this.finalTeamListSorted[listIndex * 2]];
			GUI.Box(columnRect, this.finalTeamList[this.finalTeamListSorted[listIndex * 2]].name + ": " + this.finalTeamList[this.finalTeamListSorted[listIndex * 2]].score, GUIControl.TheSkin.customStyles[33]);
			columnRect.x = pos.xMax - columnWidth;
			if (listIndex * 2 + 1 < this.finalTeamListSorted.Length)
			{
				GUI.backgroundColor = this.teamColors2[this.finalTeamListSorted[listIndex * 2 + 1]];
				GUI.Box(columnRect, this.finalTeamList[this.finalTeamListSorted[listIndex * 2 + 1]].name + ": " + this.finalTeamList[this.finalTeamListSorted[listIndex * 2 + 1]].score, GUIControl.TheSkin.customStyles[33]);
			}
			GUI.backgroundColor = Color.white;
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.Box(new Rect(pos.x + 1f, rowRect.y, pos.width - 2f, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
			rowRect.height -= lineHeight;
			rowRect.width = columnWidth;
			columnRect.x = rowRect.x;
			columnRect.y += rowRect.height;
			columnRect.height = lineHeight;
			cellRect.y += rowRect.height;
			cellRect.height = lineHeight;
			GUI.color = Color.white;
			GUIControl.TheSkin.label.fontSize = (int)(11f * GUIControl.screenRatio.y);
			// Column headers are drawn twice per band, once for the left team and once for the
			// right.
			for (num9 = 0; num9 < 2; num9++)
			{
				cellRect = new Rect(columnRect.x + margin, columnRect.y, columnWidths[0], lineHeight);
				GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(cellRect, "CLASS");
				if (this.sortMode == MatchGUI.PlayerSortMode.Class)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(0);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[1];
				GUI.Label(cellRect, "PLAYER NAME");
				if (this.sortMode == MatchGUI.PlayerSortMode.Name)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(1);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[2];
				GUI.Label(cellRect, "KILLS");
				if (this.sortMode == MatchGUI.PlayerSortMode.Kills)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(2);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[3];
				GUI.Label(cellRect, "DEATHS");
				if (this.sortMode == MatchGUI.PlayerSortMode.Deaths)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(3);
				}
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[4];
				GUI.Label(cellRect, "SCORE");
				if (this.sortMode == MatchGUI.PlayerSortMode.Score)
				{
					sortColumnRect = cellRect;
				}
				if (GUI.Button(cellRect, string.Empty))
				{
					this.OnSortClick(4);
				}
				cellRect.width = columnWidths[0];
				columnRect.x = pos.xMax - columnWidth;
				cellRect.x = columnRect.x + margin;
				sortColumnRect.xMin = sortColumnRect.xMax - sortColumnRect.height * 0.5f;
				GUI.color = new Color(1f, 1f, 1f, alpha);
				if (this.sortDescending)
				{
					GUI.DrawTexture(sortColumnRect, this.downArrowTex, ScaleMode.ScaleToFit, true);
				}
				else
				{
					GUI.DrawTexture(sortColumnRect, this.upArrowTex, ScaleMode.ScaleToFit, true);
				}
				GUI.color = new Color(1f, 1f, 1f, alpha);
			}
			this.listScrolls[listIndex] = GUI.BeginScrollView(viewRect, this.listScrolls[listIndex], contentRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
			rowRect = new Rect(1f, 0f, pos.width - 2f, lineHeight);
			columnRect.y = 0f;
			GUI.contentColor = this.white;
			for (num9 = 0; num9 < rowCount; num9++)
			{
				GUI.backgroundColor = rowShades[num9 % 2];
				GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
				for (int i = 0; i < 2 && listIndex * 2 + i < this.finalTeamListSorted.Length; i++)
				{
					teamInfo = this.finalTeamList[this.finalTeamListSorted[listIndex * 2 + i]];
					// The right team's column starts one column width plus two margins further
					// right.
					columnRect.x = i * (columnWidth + margin * 2);
					if (num9 < teamInfo.players.Length)
					{
						displayInfo = teamInfo.players[teamInfo.sortedIDs[num9]];
						if (displayInfo.id == this.finalPlayerID && this.finalTeamListSorted[listIndex * 2 + i] == this.finalTeamID)
						{
							GUI.backgroundColor = this.playerHighlights[this.finalTeamListSorted[listIndex * 2 + i]];
							GUI.Box(columnRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
							GUI.backgroundColor = Color.white;
							GUI.contentColor = Color.black;
						}
						cellRect = new Rect(columnRect.x + margin, rowRect.y, columnWidths[0], rowRect.height);
						GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
						GUI.DrawTexture(cellRect, this.classIcons[displayInfo.ints[0]], ScaleMode.ScaleToFit);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[1];
						GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
						if (displayInfo.ints[1] == 1 || displayInfo.ints[1] == 2)
						{
							GUI.color = new Color(0f, 1f, 0f, alpha);
						}
						GUI.Label(cellRect, displayInfo.strings[0]);
						GUI.color = new Color(1f, 1f, 1f, alpha);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[2];
						GUI.Label(cellRect, displayInfo.strings[1]);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[3];
						GUI.Label(cellRect, displayInfo.strings[2]);
						cellRect.x += cellRect.width;
						cellRect.width = columnWidths[4];
						GUIControl.TheSkin.label.alignment = TextAnchor.MiddleRight;
						GUI.Label(cellRect, displayInfo.strings[3]);
						GUI.contentColor = this.white;
					}
				}
				rowRect.y += rowRect.height;
				columnRect.y = rowRect.y;
				cellRect = new Rect(rowRect.x + margin, rowRect.y, columnWidths[0], rowRect.height);
			}
			GUI.EndScrollView(true);
			GUI.contentColor = Color.white;
			GUI.backgroundColor = Color.white;
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.Box(new Rect(pos.x + 1f, viewRect.yMax + 1f, pos.width - 2f, 1f), string.Empty, GUIControl.TheSkin.customStyles[33]);
			viewRect.y += pos.height / 2f;
		}
	}

	private void DrawFinalStats(Rect pos)
	{
		int padding = (int)(8f * GUIControl.screenRatio.y);
		int lineHeight = (int)(16f * GUIControl.screenRatio.y);
		Rect frameRect = pos;
		frameRect.x = (Screen.width - frameRect.width) / 2f;
		// At most 20 stat rows are laid out.
		int statCount = Mathf.Min(20, this.finalStatList.Count);
		// Frame: padding, 25×ratio header, padding, the rows, padding, 30×ratio level bar,
		// padding.
		frameRect.height = padding + 25f * GUIControl.screenRatio.y + padding + statCount * (float)lineHeight + padding + 30f * GUIControl.screenRatio.y + padding;
		pos = frameRect;
		this.DrawFinalFrame(pos);
		Rect rowRect = new Rect(pos.x + 1f, pos.y + padding, pos.width - 2f, 25f * GUIControl.screenRatio.y);
		Color[] rowShades = new Color[]
		{
			new Color(0f, 0f, 0f, 0.5f),
			new Color(0f, 0f, 0f, 0.6f)
		};
		// Fixed columns of 225, 100, 75 and 75 ×ratio, centred as one 475×ratio table.
		int[] columnWidths = new int[]
		{
			Mathf.RoundToInt(225f * GUIControl.screenRatio.y),
			Mathf.RoundToInt(100f * GUIControl.screenRatio.y),
			Mathf.RoundToInt(75f * GUIControl.screenRatio.y),
			Mathf.RoundToInt(75f * GUIControl.screenRatio.y)
		};
		int tableWidth = columnWidths[0] + columnWidths[1] + columnWidths[2] + columnWidths[3];
		int tableIndent = (int)((pos.width - tableWidth) / 2f);
		Rect cellRect = new Rect(rowRect.x + tableIndent, rowRect.y, columnWidths[0], rowRect.height);
		GUI.color = this.gray;
		GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
		GUIControl.TheSkin.label.fontSize = (int)(18f * GUIControl.screenRatio.y);
		GUI.color = Color.white;
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label(cellRect, "STAT NAME");
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
		cellRect.x += cellRect.width;
		cellRect.width = columnWidths[1];
		GUI.Label(cellRect, "DETAILS");
		cellRect.x += cellRect.width;
		cellRect.width = columnWidths[2];
		GUI.Label(cellRect, "HONOR");
		cellRect.x += cellRect.width;
		cellRect.width = columnWidths[3];
		GUI.Label(cellRect, "XP");
		cellRect.width = columnWidths[0];
		rowRect.y += rowRect.height + padding;
		rowRect.height = lineHeight;
		cellRect.height = rowRect.height;
		// Rich text is enabled for stat labels and disabled again after the scroll view.
		GUIControl.TheSkin.label.richText = true;
		GUIControl.TheSkin.label.fontSize = (int)(11f * GUIControl.screenRatio.y);
		Rect viewRect = new Rect(rowRect.x, rowRect.y, rowRect.width, Mathf.Min(statCount, 20) * lineHeight);
		Rect contentRect = new Rect(0f, 0f, rowRect.width, statCount * lineHeight);
		this.listScrolls[2] = GUI.BeginScrollView(viewRect, this.listScrolls[2], contentRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
		rowRect.x = (rowRect.y = 0f);
		cellRect.x = tableIndent;
		cellRect.y = 0f;
		for (int i = 0; i < statCount; i++)
		{
			GUI.color = rowShades[i % 2];
			GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
			// Rows with null or empty-named data keep their shading but show no text.
			if (this.finalStatList[i] != null && this.finalStatList[i][0] != string.Empty)
			{
				GUI.color = Color.white;
				GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(cellRect, this.finalStatList[i][0]);
				GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[1];
				GUI.Label(cellRect, this.finalStatList[i][1]);
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[2];
				GUI.Label(cellRect, this.finalStatList[i][2]);
				cellRect.x += cellRect.width;
				cellRect.width = columnWidths[3];
				GUI.Label(cellRect, this.finalStatList[i][3]);
			}
			rowRect.y += rowRect.height;
			cellRect.y += rowRect.height;
			cellRect.x = rowRect.x + tableIndent;
			cellRect.width = columnWidths[0];
		}
		GUI.EndScrollView(true);
		rowRect.x = viewRect.x;
		GUIControl.TheSkin.label.richText = false;
		rowRect.height = 30f * GUIControl.screenRatio.y;
		// The level bar sits at the bottom of the frame.
		rowRect.y = pos.yMax - rowRect.height - padding;
		GUI.color = this.gray;
		GUI.Box(rowRect, string.Empty, GUIControl.TheSkin.customStyles[33]);
		GUI.color = Color.white;
		rowRect = new Rect(pos.x + tableIndent, rowRect.y, 50f, 20f * GUIControl.screenRatio.y);
		GUIControl.TheSkin.label.fontSize = (int)(12f * GUIControl.screenRatio.y);
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label(rowRect, "LEVEL " + ProgressionController.getLevel(ClientScript.xp));
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
		rowRect.width = tableWidth;
		rowRect.y += rowRect.height;
		rowRect.height = 5f * GUIControl.screenRatio.y;
		// XP bar: a dark track, gray to the post-match fraction, white to the pre-match fraction.
		// Example: width 475 at 0.3 and 0.6 gives white 142.5 and gray 285.
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1f);
		GUI.DrawTexture(rowRect, GUIControl.TheSkin.box.normal.background);
		rowRect.width *= this.finalXPGained;
		GUI.color = Color.gray;
		GUI.DrawTexture(rowRect, GUIControl.TheSkin.box.normal.background);
		rowRect.width = tableWidth * this.finalXP;
		GUI.color = Color.white;
		GUI.DrawTexture(rowRect, GUIControl.TheSkin.box.normal.background);
	}

	private void DrawFinalProgress(Rect pos)
	{
		this.DrawFinalFrame(pos);
	}

	private void DrawFinalFrame(Rect pos)
	{
		// Resets background and content tints so earlier layers do not colour the frame.
		GUI.backgroundColor = (GUI.contentColor = Color.white);
		GUI.color = this.menuTints[Mathf.Min(this.menuTints.Length - 1, FeatureManager.appID)];
		Color menuTint = GUI.color;
		float panelAlphaApplied;
		menuTint.a = (panelAlphaApplied = 0.8f);
		GUI.color = menuTint;
		GUI.DrawTexture(pos, GUIControl.TheSkin.box.normal.background);
		GUI.color = Color.white;
		Color whiteTint = GUI.color;
		float outlineAlphaApplied;
		whiteTint.a = (outlineAlphaApplied = 0.4f);
		GUI.color = whiteTint;
		GUI.Label(pos, string.Empty, GUIControl.TheSkin.customStyles[16]);
		GUI.color = this.menuTints[Mathf.Min(this.menuTints.Length - 1, FeatureManager.appID)];
		menuTint = GUI.color;
		float buttonAlphaApplied;
		menuTint.a = (buttonAlphaApplied = 0.8f);
		GUI.color = menuTint;
		// The Close button sits just below the frame's right corner; clicking it clears
		// drawGameResults, returning OnDraw to the deploy view.
		Rect closeButtonRect = new Rect(pos.xMax - 100f * GUIControl.screenRatio.y, pos.yMax + 10f, 100f * GUIControl.screenRatio.y, 25f * GUIControl.screenRatio.y);
		GUI.DrawTexture(closeButtonRect, GUIControl.TheSkin.box.normal.background);
		GUI.color = Color.white;
		whiteTint = GUI.color;
		whiteTint.a = (outlineAlphaApplied = 0.4f);
		GUI.color = whiteTint;
		GUI.Label(closeButtonRect, string.Empty, GUIControl.TheSkin.customStyles[16]);
		int opaqueAlpha = 1;
		whiteTint = GUI.color;
		whiteTint.a = opaqueAlpha;
		GUI.color = whiteTint;
		if (GUI.Button(closeButtonRect, "CLOSE", GUIControl.TheSkin.button))
		{
			MatchGUI.drawGameResults = false;
		}
	}

	/// <summary>
	/// One results row: id, raw kills, deaths and score for sorting, ints holding clamped class and
	/// role, and strings holding name, kills, deaths and score as display text.
	/// </summary>
	[Serializable]
	private struct DisplayInfo
	{
		public int id;

		public int kills;

		public int deaths;

		public int score;

		public int[] ints;

		public string[] strings;
	}

	/// <summary>
	/// One team on the results screen: its rows, sortedIDs as display order into those rows, and
	/// its final score and name.
	/// </summary>
	[Serializable]
	private class TeamInfo
	{
		public string name;

		public MatchGUI.DisplayInfo[] players;

		public int[] sortedIDs;

		public int score;

		public int rounds;

		public bool won;
	}

	/// <summary>
	/// Sort keys for both lists; None is treated like Score wherever modes are matched.
	/// </summary>
	[Serializable]
	private enum PlayerSortMode
	{
		None,
		Class,
		Name,
		Kills,
		Deaths,
		Score
	}
}
