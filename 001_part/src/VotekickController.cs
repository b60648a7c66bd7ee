/*
 * Runs the in-match vote-kick panel: a server notification opens a timed vote, the player answers
 * by button or key, and each answer goes to the server as an RPC. The static members act on the
 * one instance captured in Start. Initialize must run after Start so Init can build the controls
 * and key bindings; until then OnUpdate does nothing. The static isVotekickActive flag controls
 * the countdown, drawing and IsOpen, while votekickStarted only decides whether a result is
 * reported.
 */
using UnityEngine;
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class VotekickController : INavigable
{
	/// <summary>
	/// Static, so it is shared with outside callers; InitVotekick sets it, and it is cleared when
	/// the countdown reaches zero or a match is joined or left.
	/// </summary>
	[NonSerialized]
	public static bool isVotekickActive;

	public Label parentLabel;

	public Button bgButton;

	public Button kickButton;

	public Button noKickButton;

	public Label kickText;

	public Label timerText;

	public CustomControl voteCount;

	/// <summary>
	/// Seconds at the start of a vote; OnVoteKickStarted replaces the default 15 with the server's
	/// value.
	/// </summary>
	public int voteTime;

	[NonSerialized]
	private static VotekickController instance;

	/// <summary>
	/// Fraction of the current second that has passed. OnUpdate keeps it below 1, and OnGUI also
	/// uses it for the slide animation.
	/// </summary>
	private double kickTimer;

	private int displayTimer;

	private string timerString;

	private string kickedPlayerName;

	private bool votekickStarted;

	/// <summary>
	/// Index 0 holds kick votes, 1 no-kick votes and 2 the number needed. A new array is made for
	/// each vote.
	/// </summary>
	private int[] voteCounts;

	private KeyBinding kickKey;

	private KeyBinding noKickKey;

	private bool initialized;

	public VotekickController()
	{
		voteTime = 15;
	}

	public virtual void Start()
	{
		// Only the first instance to start becomes the shared one.
		if (!instance)
		{
			instance = this;
			initialized = false;
		}
	}

	public override void OnUpdate()
	{
		if (initialized)
		{
			if (isVotekickActive)
			{
				kickTimer += Time.deltaTime;
				// Subtracting 1 keeps the leftover time. Example: 0.95 plus a 0.1 frame gives
				// 1.05, so one second is counted and 0.05 carries over.
				if (!(kickTimer < 1))
				{
					kickTimer -= 1;
					displayTimer--;
					if (displayTimer == 0)
					{
						isVotekickActive = false;
					}
					timerText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(timerString, "<color=yellow>"), displayTimer), "s</color>");
				}
				// A vote counts only while neither button is active. OnButtonClick marks the
				// chosen button active, so later presses are ignored.
				if (InputMapper.GetKeyUp(noKickKey))
				{
					if (!kickButton.active && !noKickButton.active)
					{
						OnButtonClick(noKickButton);
					}
				}
				else
				{
					if (InputMapper.GetKeyUp(kickKey) && !kickButton.active && !noKickButton.active)
					{
						OnButtonClick(kickButton);
					}
				}
			}
		}
	}

	public virtual void OnGUI()
	{
		if (isVotekickActive && !MatchGUI.drawGameResults)
		{
			GUI.depth = -50;
			// Key-ups are handled here as well as in OnUpdate, and the return skips drawing for
			// that event.
			if (Event.current.type == EventType.KeyUp)
			{
				if (Event.current.keyCode == noKickKey.primaryKey || Event.current.keyCode == noKickKey.secondaryKey)
				{
					if (!kickButton.active && !noKickButton.active)
					{
						OnButtonClick(noKickButton);
					}
					return;
				}
				else
				{
					if (Event.current.keyCode == kickKey.primaryKey || Event.current.keyCode == kickKey.secondaryKey)
					{
						if (!kickButton.active && !noKickButton.active)
						{
							OnButtonClick(kickButton);
						}
						return;
					}
				}
			}
			Rect rect = new Rect(0, 0, Screen.width, Screen.height);
			// Slides the panel in during the first second and out during the last by making the
			// group shorter, which clips its lower part. The factor 1 - 5·kickTimer clips half the
			// panel at 0.1 and nothing from 0.2 on. In the last second, -4 + 5·kickTimer starts
			// clipping at 0.8 and reaches the full height at 1.
			if (displayTimer == voteTime)
			{
				rect.height = (float)(rect.height - parentLabel.GetAlignedPos().height * (1 - (kickTimer * 5)));
			}
			else
			{
				if (displayTimer == 1)
				{
					rect.height = (float)(rect.height - parentLabel.GetAlignedPos().height * (-4 + (kickTimer * 5)));
				}
			}
			GUI.BeginGroup(rect);
			parentLabel.Draw();
			GUI.EndGroup();
		}
	}

	/// <summary>
	/// Splits the top half of the rectangle into the kick and no-kick counts, each with its
	/// button's icon, and puts the votes needed in the bottom half. The font size is taken from
	/// kickText and restored at the end.
	/// </summary>
	public override void DrawVoteCount()
	{
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleCenter;
		int internal_fontSize = GUIControl.TheSkin.label.fontSize;
		GUIControl.TheSkin.label.fontSize = kickText.fontSize;
		Rect alignedPos = voteCount.GetAlignedPos();
		Rect position = new Rect(alignedPos.x, alignedPos.y, alignedPos.width * 0.5f, alignedPos.height * 0.5f);
		GUI.color = Color.white;
		GUI.Label(position, new GUIContent(voteCounts[0].ToString(), kickButton.img), GUIControl.TheSkin.label);
		position.x += position.width;
		GUI.Label(position, new GUIContent(voteCounts[1].ToString(), noKickButton.img), GUIControl.TheSkin.label);
		position.x = alignedPos.x;
		position.width = alignedPos.width;
		position.y += position.height;
		GUI.Label(position, RuntimeServices.op_Addition("Needed: ", voteCounts[2].ToString()), GUIControl.TheSkin.label);
		GUIControl.TheSkin.label.fontSize = internal_fontSize;
	}

	public static void Initialize()
	{
		VotekickController votekickController = instance;
		votekickController.Init();
	}

	/// <summary>
	/// Initializes each child control before adding it under parentLabel, so drawing parentLabel
	/// draws the whole panel. Each button caption shows its label and, on a second line, the
	/// binding's primary key. Setting initialized last is what lets OnUpdate start working.
	/// </summary>
	public override void Init()
	{
		parentLabel.Init();
		bgButton.Init();
		kickButton.Init();
		noKickButton.Init();
		kickText.Init();
		timerText.Init();
		voteCount.Init();
		parentLabel.AddChild(bgButton);
		parentLabel.AddChild(kickButton);
		parentLabel.AddChild(noKickButton);
		parentLabel.AddChild(kickText);
		parentLabel.AddChild(timerText);
		parentLabel.AddChild(voteCount);
		kickButton.SetAction(new ButtonAction(this));
		noKickButton.SetAction(new ButtonAction(this));
		voteCount.drawCall = new WindowManager.Callable(DrawVoteCount);
		noKickKey = InputMapper.GetKeyBinding("Votekick No-Kick");
		kickKey = InputMapper.GetKeyBinding("Votekick Kick");
		kickButton.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Language.getText("Menu", "Kick"), "\n("), kickKey.primaryKey), ")");
		noKickButton.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Language.getText("Menu", "No Kick"), "\n("), noKickKey.primaryKey), ")");
		timerString = RuntimeServices.op_Addition(Language.getText("Menu", "Vote ends:"), "\n");
		initialized = true;
	}

	/// <summary>
	/// Disables both buttons and marks the chosen one active, which blocks further votes until
	/// InitVotekick resets them.
	/// </summary>
	public override void OnButtonClick(Button b)
	{
		if (RuntimeServices.EqualityOperator(b, kickButton))
		{
			kickButton.active = (kickButton.disabled = true);
			noKickButton.disabled = true;
			voteKick(true);
		}
		else
		{
			if (RuntimeServices.EqualityOperator(b, noKickButton))
			{
				noKickButton.active = (noKickButton.disabled = true);
				kickButton.disabled = true;
				voteKick(false);
			}
		}
	}

	public static bool HasMouse()
	{
		VotekickController votekickController = instance;
		return votekickController.parentLabel.containsMouse;
	}

	/// <summary>
	/// Sends the reason both as an index and as its kickReasons text. Without signed data nothing
	/// is sent and only a warning is logged.
	/// </summary>
	public static void TryInitiateVotekick(int gamerID, int reason)
	{
		if (ClientScript.signedData != null)
		{
			NetworkFunctions.network.RPC(GameNetworkCommand.GLEnterVotekick, RPCMode.Server, new object[]
			{
				ClientScript.serverID,
				gamerID,
				reason,
				MatchGUI.kickReasons[reason],
				ClientScript.signedData.key
			});
		}
		else
		{
			LogMgr.LogWarning(LogCategory.Network, "VoteKick not allowed: signedData has not been received!");
		}
	}

	/// <summary>
	/// Shows a window for four error values; any other value shows nothing.
	/// </summary>
	public static void OnVoteKickFailed(VoteKickError error)
	{
		if (error == VoteKickError.NotAllowed)
		{
			WindowManager.OKWindow("VoteKick Failed", "Failed to initiate a VoteKick: that player has recently been voted on. Please try again in a few minutes.", null);
		}
		else
		{
			if (error == VoteKickError.NotReady)
			{
				WindowManager.OKWindow("VoteKick Failed", "Failed to initiate a VoteKick: a VoteKick is already being initiated.", null);
			}
			else
			{
				if (error == VoteKickError.InProgress)
				{
					WindowManager.OKWindow("VoteKick Failed", "Failed to initiate a VoteKick: a VoteKick is currently in progress.", null);
				}
				else
				{
					if (error == VoteKickError.NotEnoughPlayers)
					{
						WindowManager.OKWindow("VoteKick Failed", "Failed to initiate a VoteKick: not enough players to vote.", null);
					}
				}
			}
		}
	}

	/// <summary>
	/// voteTime is stored before InitVotekick because that method uses it for the countdown. An
	/// initiator has already voted to kick, so their buttons are locked and one kick is counted
	/// until OnVoteProgress reports the server's count.
	/// </summary>
	public static void OnVoteKickStarted(string kickedPlayer, string initiatingPlayer, int reason, int neededToKick, float voteTime, bool isInitiator)
	{
		instance.voteTime = (int)voteTime;
		instance.InitVotekick(kickedPlayer, initiatingPlayer, reason, neededToKick);
		instance.voteCounts = new int[3];
		instance.voteCounts[2] = neededToKick;
		instance.votekickStarted = true;
		if (isInitiator)
		{
			instance.kickButton.active = (instance.kickButton.disabled = true);
			instance.noKickButton.disabled = true;
			instance.voteCounts[0] = 1;
		}
	}

	public override void voteKick(bool kick)
	{
		LogMgr.LogWarning(LogCategory.Network, RuntimeServices.op_Addition("voted to kick: ", kick));
		NetworkFunctions.network.RPC(GameNetworkCommand.GLVoteKick, RPCMode.Server, new object[]
		{
			ClientScript.serverID,
			kick,
			ClientScript.signedData.key
		});
	}

	/// <summary>
	/// A reason index outside kickReasons falls back to 0. The active flag is raised only after the
	/// timer and both buttons are reset.
	/// </summary>
	public override void InitVotekick(string kickedPlayer, string initiatingPlayer, int reason, int neededToKick)
	{
		if (reason < 0 || reason >= MatchGUI.kickReasons.Length)
		{
			reason = 0;
		}
		kickText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Votekick: <color=yellow>", kickedPlayer), "</color>\nReason: <color=yellow>"), MatchGUI.kickReasons[reason]), "</color>\nInitiated by: "), initiatingPlayer);
		timerText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(timerString, "<color=yellow>"), voteTime), "s</color>");
		kickTimer = 0;
		displayTimer = voteTime;
		kickedPlayerName = kickedPlayer;
		kickButton.active = (kickButton.disabled = false);
		noKickButton.active = (noKickButton.disabled = false);
		isVotekickActive = true;
	}

	public static bool CanInitiateVotekick()
	{
		return !isVotekickActive && ClientScript.votes > 0;
	}

	/// <summary>
	/// Replaces the counts with the server's totals instead of adding to them.
	/// </summary>
	public static void OnVoteProgress(int kicks, int dontKick)
	{
		instance.voteCounts[0] = kicks;
		instance.voteCounts[1] = dontKick;
	}

	/// <summary>
	/// Ignored unless a vote has started since the last reset. The result is shown as a window on
	/// the deploy screen, as a yellow HUD line when no menu is open, and not at all in other menu
	/// states.
	/// </summary>
	public static void OnVoteKickEnded(bool kick)
	{
		if (!instance.votekickStarted)
		{
			return;
		}
		string text = ((!kick) ? RuntimeServices.op_Addition(instance.kickedPlayerName, " has NOT been kicked from the match.") : RuntimeServices.op_Addition(instance.kickedPlayerName, " has been kicked from the match."));
		if (NavMenuViewController.getMenuState() == MenuState.MatchDeploy)
		{
			WindowManager.OKWindow("VoteKick Result:", text, null);
		}
		else
		{
			if (NavMenuViewController.getMenuState() == MenuState.None)
			{
				HUDController.instance.printMessage(text, Color.yellow);
			}
		}
		instance.votekickStarted = false;
	}

	/// <summary>
	/// Clears both flags so a vote from the previous match neither draws nor reports a result.
	/// </summary>
	public static void OnJoinOrLeaveMatch()
	{
		isVotekickActive = false;
		instance.votekickStarted = false;
	}

	public override void Show()
	{
	}

	public override void Hide()
	{
	}

	/// <summary>
	/// Uses the same condition as OnGUI.
	/// </summary>
	public override bool IsOpen()
	{
		return isVotekickActive && !MatchGUI.drawGameResults;
	}

	/// <summary>
	/// Passes a button's callback on to OnButtonClick, taking the first argument as the clicked
	/// button.
	/// </summary>
	private class ButtonAction : ICallable
	{
		private VotekickController owner;

		public ButtonAction(VotekickController owner)
		{
			this.owner = owner;
		}

		public object Call(object[] args)
		{
			owner.OnButtonClick(args[0] as Button);
			return null;
		}
	}
}
