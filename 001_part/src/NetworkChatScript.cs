/*
 * Runs the client's chat box for a networked match. It draws the box with Unity's immediate-mode
 * GUI and sends typed text according to the static chatMode: 0 public, 1 team, 2 friend, 3
 * private, 4 clan. Public and team text goes to the game server by RPC, while friend, private and
 * clan text goes through the social and clan senders. A 30-entry history is kept, drawn here and
 * forwarded to the HUD. Update decides whether input is allowed; OnGUI places the box, calls
 * chatWindow and sends once Enter or a click has raised chatKeyPressed and taken focus off the
 * field. The sendChat and sendAchievementChat RPCs relay messages on the server and print them on
 * clients.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NetworkChatScript : MonoBehaviour {

	/// <summary>
	/// Singleton set in Awake by the first instance on a non-server peer; clearChat reads it
	/// without a null check.
	/// </summary>
	static public NetworkChatScript theInstance = null;
	
	/// <summary>
	/// Per-instance defaults: chat starts visible and marked as typing, and doOnce makes the first
	/// OnGUI pass drop window focus.
	/// </summary>
	public NetworkChatScript() {
		messageText = string.Empty;
		isChatInput = true;
		chatScroll = new Vector2(0, 0);
		doOnce = true;
		chatVisible = true;
	}
	
	/// <summary>
	/// Chat starts in public mode (0), and input stays disallowed until other code sets
	/// allowChatInput, since Update can only clear it.
	/// </summary>
	static NetworkChatScript() {
		chatMode = 0;
		allowChatInput = false;
	}
	
	/// <summary>
	/// History drawn by chatWindow; printChat drops a repeat of the last name and text and keeps at
	/// most 30 entries, dropping the oldest.
	/// </summary>
	List<Message> chatText;
	
	/// <summary>
	/// Capped at 4 entries by printConsoleMessage.
	/// </summary>
	List<Message> gameText;
	
	/// <summary>
	/// Text in the input field; a send clears it, and while it is empty the Left and Right arrows
	/// switch chatMode instead of moving the caret.
	/// </summary>
	string messageText;
	
	/// <summary>
	/// Raised by Enter or a locked-cursor click; the send block in OnGUI consumes and clears it
	/// once isChatInput is false.
	/// </summary>
	bool chatKeyPressed;
	
	bool isChatInput;
	
	Vector2 chatScroll;

	/// <summary>
	/// Total row height of the history from the last repaint, compared with the new total to detect
	/// growth and auto-scroll.
	/// </summary>
	int chatHeight;
	
	bool doOnce;	
	
	/// <summary>
	/// Set when Enter toggles focus; the next Layout pass without input clears keyboard focus and
	/// resets it, and until then OnGUI's own Enter check is skipped.
	/// </summary>
	bool updateFocus;
	
	bool chatVisible;
	
	/// <summary>
	/// Forces team routing over chatMode; in this class it is only ever reset to false.
	/// </summary>
	bool isTeamChat;

	/// <summary>
	/// Time.time when the input field was last drawn, so the field stays up for 0.5 seconds after
	/// input closes.
	/// </summary>
	float chatInputDelay;
	
	/// <summary>
	/// Makes the 40-unit scroll bump happen once each time the input field appears; cleared on
	/// repaints while the field is hidden.
	/// </summary>
	bool chatInputChanged;
	
	/// <summary>
	/// Recomputed every OnGUI: true only in MatchDeploy with the game menu open and no results
	/// screen.
	/// </summary>
	bool isLobbyChat;

	static public int chatMode;

	static public bool allowChatInput;

	/// <summary>
	/// Later copies destroy themselves. On a server the history lists are never allocated, and
	/// theInstance, the menu link and network registration are skipped.
	/// </summary>
	public virtual void Awake() {
		if (theInstance) {
			Destroy(gameObject);
		}
		else {
			// A disabled MonoBehaviour gets no Update or OnGUI calls, so the chat stays inert
			// until other code enables it.
			enabled = false;
			if (NetworkFunctions.network.isServer)
				return;
			
			chatText = new List<Message>();
			gameText = new List<Message>();
			theInstance = this;
			NavMenuViewController.chat = this;
			NetworkFunctions.network.RegisterNetworkMethods(this);
		}
	}
	
	/// <summary>
	/// Closing input on disable keeps isChatInput from staying true while nothing is drawn.
	/// </summary>
	public virtual void OnDisable() {
		setChatFocus(false);	
	}
	
	public virtual void Update () {
		if (GameSettingsController.hideChat)
			return;

		// Precedence reads as (not MatchDeploy and input not allowed) or (no team chosen, not
		// joined, game not ended, map 14 not loaded, role <= 0); either case closes input.
		if (NavMenuViewController.menuState != MenuState.MatchDeploy && !allowChatInput || (ClientScript.teamSelection == -1 && !ClientScript.isJoinedGame() && !ClientScript.gameEnded && ClientScript.mapID != 14 && LobbyController.role <= 0))
			isChatInput = false;
		// In MatchDeploy a half-typed message reopens input so the text is not left hidden.
		if (NavMenuViewController.menuState == MenuState.MatchDeploy && !isChatInput && messageText != string.Empty && messageText != null)
			isChatInput = true;
		// Permission survives only for role > 0 or a player with an id other than -1; nothing here
		// turns it back on.
		allowChatInput = allowChatInput && (LobbyController.role > 0 || (ClientScript.player != null && ClientScript.player.id != -1));

		// The chat key starts HUD typing only when no menu is open; the HUD is then told each
		// frame whether input is allowed.
		if (InputMapper.GetKeyDown("Chat") && allowChatInput && (allowChatInput) && NavMenuViewController.menuState == MenuState.None)
			HUDController.instance.SetChatTyping(true);
		HUDController.instance.hud.SetAllowChatInput(allowChatInput);
	}
	
	public virtual void OnGUI () {		
		isLobbyChat = false;
		GUI.depth = -20;
		// Lobby case: on Layout, outside an active deploy, an idle empty field is asked for focus.
		// In that deploy state setChatFocus itself clears isChatInput, and the next line keeps it
		// false either way.
		if (NavMenuViewController.menuState == MenuState.MatchDeploy && GameControllerScript.getGameMenuVisible() && !MatchGUI.drawGameResults) {
			isLobbyChat = true;
			if (Event.current.type == EventType.Layout)
				if (ClientScript.getDeployState() != DeployState.InProgress || !ClientScript.playerIsInGame())
					if (!isChatInput && messageText == string.Empty) {
						setChatFocus(true);
						isChatInput = false;
					}
		}
		else {
			// Outside the lobby the box is hidden in several states; each check returns before any
			// skin or font is changed.
			if ((ClientScript.mapID == 14 && !ClientScript.hasCompletedBootCamp()) || GameControllerScript.getGameMenuVisible())
				return;
			if (GameSettingsController.hideChat || GameControllerScript.showMap)
				return;
			if (ClientScript.sessionID == -1 || !chatVisible)
				return;
		}

		GUI.skin = GameControllerScript.rcskin;
		LobbyController.updateGUISize();
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		string chatType = null;
		if (isTeamChat || chatMode == 1) chatType = "Team Chat";
		else if (chatMode == 0) chatType = "Chat";
		else if (chatMode == 2) chatType = "Friend Chat";
		else if (chatMode == 3) chatType = "Private Message";
		else if (chatMode == 4) chatType = "Clan Chat";
		float ratio = LobbyController.scaleRatio;
		// Label font shrinks by 2 * scaleRatio here and grows back by the same amount after
		// drawing, so the skin ends the pass unchanged.
		GUI.skin.label.fontSize = (int)(GUI.skin.label.fontSize - 2 * LobbyController.scaleRatio);
		if (NavMenuViewController.menuState == MenuState.MatchDeploy) {
			int height = 0;
			if (NavMenuViewController.menuState == MenuState.MatchDeploy) height = 220;
			else height = 260;
			// Bottom-left box, at least 380 * ratio wide. Example: ratio 1 on 1920x1080 with
			// height 220 gives x 10, y 850, width 768; the MatchDeploy shift then makes x 16 and y
			// 860.
			Rect box = new Rect(10 * ratio, Screen.height - (height + 10) * ratio, Mathf.Max(380 * ratio, Screen.width * 0.4f), height * ratio);
			if (NavMenuViewController.menuState == MenuState.MatchDeploy) {
				box.x = 16;
				box.y += 10 * ratio;
			}
			GUI.backgroundColor = new Color(0, 0, 0, 0.1f);
			GUI.color = Color.white;
			if (isLobbyChat) {
				// In the lobby the box is lifted by the footer height minus 10 so it sits above
				// the footer.
				box.y -= (LobbyController.theInstance.viewController.getFooterHeight() - 10);
				// Multiplying by a zero-alpha color makes the Box style's background fully
				// transparent.
				GUI.backgroundColor = GUI.backgroundColor * new Color(1, 1, 1, 0);
				GUILayout.BeginArea(box, new GUIStyle("Box"));
				chatWindow(10);
				GUILayout.EndArea();
			}
			else {
				GUI.backgroundColor = GUI.backgroundColor * new Color(1, 1, 1, 0);
				GUILayout.BeginArea(box, new GUIStyle("Box"));
				chatWindow(10);
				GUILayout.EndArea();
			}
		}
		GUI.skin.label.fontSize = (int)(GUI.skin.label.fontSize + 2 * LobbyController.scaleRatio);
		GUI.color = Color.white;
		// Send block. It runs after Enter or a click has turned input off, and it sends only
		// non-empty text that passes the anti-flood check. The text is shown over the local
		// player, cut to 150 characters and routed by chatMode. chatKeyPressed is cleared whether
		// or not anything was sent.
		if (chatKeyPressed && (allowChatInput || NavMenuViewController.menuState == MenuState.MatchDeploy) && !isChatInput) {
			if (messageText != string.Empty && MSConnectionClientSide.checkAntiFlood()) {
				// playerID is range-checked against the players array before it is used as an
				// index.
				if (ClientScript.playerID < ClientScript.players.Length) {
					Player thePlayer = ClientScript.players[ClientScript.playerID];
					if (thePlayer != null && thePlayer.networkPlayerController)
						thePlayer.networkPlayerController.thePlayerController.showChat(messageText);
				}
				if (messageText.Length > 150)	//	Limit messages to 150 characters
					messageText = messageText.Substring(0, 150);
				// Team route. The RPC payload is server id, team id, nick and text; the server
				// replaces the team id with the sender's real team.
				if (ClientScript.teamID >= 0 && (isTeamChat || chatMode == 1)) {
					printChat(Language.getText("Friends", "You"), this.messageText, Color.yellow);
					NetworkFunctions.network.RPC(GameNetworkCommand.SendChat, RPCMode.Server, new object[] { ClientScript.serverID, ClientScript.teamID, ClientScript.nickName, messageText });
				}
				else if ((chatMode == 1 && ClientScript.teamID == -1) || chatMode == 0) {
					// Public route: team id -1 tells the server to relay to the whole session.
					this.printChat(Language.getText("Friends", "You"), this.messageText, Color.white);
					NetworkFunctions.network.RPC(GameNetworkCommand.SendChat, RPCMode.Server, new object[] { ClientScript.serverID, -1, ClientScript.nickName, messageText });
				}
				else if (chatMode == 2) {
					// Friend text bypasses the game server and goes to every entry of the friend
					// list.
					this.printChat(Language.getText("Friends", "You"), this.messageText, new Color(0.7f, 0.7f, 0.7f));
					SocialController.theInstance.printChat(Language.getText("Friends", "You"), messageText);
					MSConnectionClientSide.sendChatToPlayers(SocialController.friendList, messageText);
				}
				else if (chatMode == 3) {
					// With no private partner the mode falls to clan and nothing is sent, though
					// the text is still cleared below.
					Player privateUser = SocialController.getPrivateChatUser();
					if (privateUser != null) {
						printChat(Language.getText("Friends", "You"), messageText, new Color(1, 0.7f, 0.7f));
						SocialController.theInstance.printPrivateChat(Language.getText("Friends", "You"), messageText);
						if (!privateUser.enabled)
							privateUser.enabled = true;
						MSConnectionClientSide.sendMessageToPlayer(privateUser.userID, MSLogicProtocol.MSG_PRIVATE, messageText);
					}
					else
						chatMode = 4;
				}
				else if(chatMode == 4){
					printChat(Language.getText("Friends", "You"), messageText, new Color(0.53f, 0.81f, 1));
					ClanController.theInstance.printChat(Language.getText("Friends", "You"), messageText);
					ClanController.sendChatToMembers(messageText);
				}
				messageText = string.Empty;
			}
			chatKeyPressed = false;
		}
		// On Layout with no other window open, window 10 keeps focus while typing or in the lobby.
		// Otherwise, after a toggle, keyboard focus is cleared once.
		if (Event.current.type == EventType.Layout && !WindowManager.AnyWindowOpen) {
			if (isChatInput && (NavMenuViewController.menuState == MenuState.MatchDeploy || allowChatInput) || isLobbyChat)
				GUI.FocusWindow(10);
			else if (updateFocus) {
				GUIControl.FocusControl("None");
				GUI.UnfocusWindow();
				updateFocus = false;
			}
		}
		// Runs on the first OnGUI pass only.
		if (doOnce) {
			GUI.UnfocusWindow();
			doOnce = false;
		}
		// Enter outside the window in MatchDeploy opens input and raises chatKeyPressed; the key
		// event is then consumed.
		if (!updateFocus && NavMenuViewController.menuState == MenuState.MatchDeploy && !isChatInput)
			if (Event.current.isKey && Event.current.type == EventType.KeyDown)
				if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) {
					setChatFocus(!isChatInput);
					chatKeyPressed = true;
					updateFocus = true;
					if (isChatInput)
						isTeamChat = false;
					GUIControl.UseCurrentEvent();
				}
	}
	
	/// <summary>
	/// Called inside the GUILayout area from OnGUI. windowID is the id passed to the focus calls,
	/// and the shared isChatInput, chatKeyPressed and messageText tie this method to the send
	/// block.
	/// </summary>
	public virtual void chatWindow(int windowID) {		
		// Left-click while the cursor is locked asks for focus and raises chatKeyPressed. The send
		// block acts on that only if setChatFocus left isChatInput false.
		if (Event.current.button == 0 && Event.current.type == EventType.MouseDown)
			if (NavMenuViewController.menuState == MenuState.MatchDeploy || allowChatInput) {
				if (Cursor.lockState == CursorLockMode.Locked) {
					setChatFocus(true);
					chatKeyPressed = true;
					GameControllerScript.focusingWindowID = windowID;
				}
				else if (!isChatInput)
					GUI.UnfocusWindow();
			}
			else {
				GUI.UnfocusWindow();
				GUI.BringWindowToBack(windowID);
			}
		bool hasScrollBar = isChatInput || NavMenuViewController.menuState == MenuState.MatchDeploy;
		// While typing, scrolling is always possible; in MatchDeploy it is blocked only during an
		// active deploy with the player in game.
		bool canScroll = isChatInput || (NavMenuViewController.menuState == MenuState.MatchDeploy && !(ClientScript.getDeployState() == DeployState.InProgress && ClientScript.playerIsInGame()));
		if (NavMenuViewController.menuState == MenuState.MatchDeploy || allowChatInput) {
			if (Event.current.isKey && Event.current.type == EventType.KeyDown) {
				// Same Enter toggle as in OnGUI, for key events that reach the window.
				if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) {
					setChatFocus(!isChatInput);
					chatKeyPressed = true;
					updateFocus = true;
					if (isChatInput)
						isTeamChat = false;
					GUIControl.UseCurrentEvent();
				}
				if (isChatInput || canScroll) {
					// Each arrow press scrolls 45 * scaleRatio.
					if (Event.current.keyCode == KeyCode.UpArrow)
						chatScroll.y -= 45 * LobbyController.scaleRatio;
					else if (Event.current.keyCode == KeyCode.DownArrow)
						chatScroll.y += 45 * LobbyController.scaleRatio;
					bool reset = false;
					// Mode cycling works only on an empty field, so arrows still move the caret
					// while text is typed.
					if (messageText == string.Empty) {
						if (Event.current.keyCode == KeyCode.LeftArrow){
							reset = true;
							chatMode--;
							// Going left from friend (2) lands on team (1); with no teams that
							// becomes public (0).
							if (chatMode == 1 && ClientScript.teamCount == 0)
								chatMode = 0;
						}
						else if (Event.current.keyCode == KeyCode.RightArrow){
							reset = true;
							chatMode++;
						}
						// The wrap range is 0 to 4 with a clan and 0 to 3 without. Example without
						// a clan: Right from 3 goes to 4 and wraps to 0; Left from 0 goes to -1
						// and wraps to 3.
						if (reset){
							if(SocialController.hasClan()){
								if(chatMode < 0)
									chatMode = 4;
								if(chatMode > 4)
									chatMode = 0;
							}
							else{
								if(chatMode < 0)
									chatMode = 3;
								if(chatMode > 3)
									chatMode = 0;
							}
							// Going right from public with no teams passes 1 and lands on friend
							// (2).
							if (chatMode == 1 && ClientScript.teamCount == 0){
								chatMode = 2;
							}
							GameSettingsController.chatMode = chatMode;
						}
					}
				}
			}
		}
		// The flexible space pushes the history to the bottom of the box.
		GUILayout.Space (15);
		GUILayout.FlexibleSpace(); 
		if (hasScrollBar)
			chatScroll = GUILayout.BeginScrollView(chatScroll, false, false, GUIStyle.none, GUIStyle.none);
		
		GUI.color = Color.white;
		
		Message message = null;
		Rect size = new Rect();
		Rect fade = new Rect();
		int count = chatText.Count;
		int oldFont = GUI.skin.label.fontSize;
		// Both fonts shrink by 2 * scaleRatio but never below 13; oldFont restores them at the
		// end.
		GUI.skin.textField.fontSize = (int)Mathf.Max(13, oldFont - 2 * LobbyController.scaleRatio);
		GUI.skin.label.fontSize = (int)Mathf.Max(13, oldFont - 2 * LobbyController.scaleRatio);
		GUI.skin.label.fontStyle = FontStyle.Bold;
		GUI.skin.label.fixedHeight = 0;
		int height2 = 0;
		int finalheight;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		// Without a scroll bar only the last 9 entries show. Example: 12 entries show indices 3 to
		// 11, and the loop breaks at i == 9.
		for (int i = 0; i < chatText.Count; i++) {
			if (hasScrollBar || count <= 9)
				message = chatText[i];
			else {
				if (i == 9)
					break;
				message = chatText[count - 9 + i];
			}
			GUILayout.BeginHorizontal();
			GUILayout.Space(3);

			// The name is laid out as a label, and the text is placed manually to its right with
			// wrapping. Each is drawn dark first, then in its color one pixel up and left.
			if (message.text != string.Empty) {
				// Friend-grey lines get an opaque dark pass, and all others 0.9 alpha.
				if (message.color == new Color(0.7f, 0.7f, 0.7f))
					GUI.color = new Color(0, 0, 0, 1);
				else
					GUI.color = new Color(0, 0, 0, 0.9f);
				GUILayout.Label(message.name + ":");
				size = GUILayoutUtility.GetLastRect();
				// finalheight is a width: the box width minus the name width minus 10. Example:
				// 768 - (60 + 10) = 698; wrap height is measured at 80% of that.
				if (isChatInput || NavMenuViewController.menuState == MenuState.MatchDeploy)
					finalheight = (int)(Mathf.Max(380 * LobbyController.scaleRatio, Screen.width * 0.4f) - (size.width + 10));
				else
					finalheight = (int)(Mathf.Max(400 * LobbyController.scaleRatio, Screen.width * 0.3f) - (size.width + 10));
				GUI.skin.label.wordWrap = true;
				fade = new Rect(size.x + size.width, size.y, finalheight, GUI.skin.label.CalcHeight(new GUIContent(message.text), finalheight*0.8f));
				GUI.Label(fade, message.text);
				GUI.skin.label.wordWrap = false;
				// GUI.Label takes no layout space, so an empty row of the text's height reserves
				// it.
				GUILayout.BeginHorizontal(GUILayout.Height(fade.height));
				GUILayout.Space(10);
				GUILayout.EndHorizontal();

				GUI.color = new Color(0.8f, 0.8f, 0.8f, 1);
				GUI.Label(new Rect(size.x - 1, size.y - 1, size.width, size.height), message.name + ":");
				GUI.color = message.color;
				GUI.skin.label.wordWrap = true;
				GUI.Label(new Rect(fade.x - 1, fade.y - 1, fade.width, fade.height), message.text);
				GUI.skin.label.wordWrap = false; 
			}
			else {
				// Lines with empty text, such as awards and system notices, show only the name.
				// The award color is drawn as (1, 0.66, 0) and the others green.
				GUI.color = new Color(0, 0, 0, 0.9f);
				GUILayout.Label(message.name);
				size = GUILayoutUtility.GetLastRect();
				if (message.color == new Color(1, 0.4f, 0)) {
					GUI.color = new Color(1, 0.66f, 0);
				}
				else {
					GUI.color = Color.green;
				}
				GUI.Label(new Rect(size.x - 1, size.y - 1, size.width, size.height), message.name);
			}
			GUILayout.EndHorizontal();
			// The finished row's height is added to height2, which feeds the auto-scroll check.
			size = GUILayoutUtility.GetLastRect();
			height2 = (int)(height2 + size.height);
		}
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.color = new Color(1, 1, 1, 1);
		if (hasScrollBar) {
			GUILayout.EndScrollView();
			// On repaint, growth scrolls down by the increase plus 10 * scaleRatio. Example: 200
			// to 230 adds 30 + 10 at scale 1.
			if (Event.current.type == EventType.repaint) {
				if (height2 > chatHeight) {
					chatScroll.y = chatScroll.y + (height2 - chatHeight);
					chatScroll.y += 10 * LobbyController.scaleRatio;
				}
				chatHeight = height2;
			}
		}

		//Copy Console
		if (hasScrollBar && LobbyController.role > 0){
			// For role > 0 the scroll view's rect becomes an invisible button. Clicking it copies
			// the whole history as name: text lines to the system clipboard through TextEditor.
			size = GUILayoutUtility.GetLastRect();
			if (GUI.Button(size, "", GUIStyle.none)){
				// toSave starts null; C# string concatenation treats null as empty.
				string toSave = null;
				TextEditor save = new TextEditor();
				for (int i = 0; i < chatText.Count; i++){
					message = chatText[i];
					if (message.text != string.Empty)
						toSave += message.name + ": " + message.text + "\n";
					else
						toSave += message.name + "\n";
				}
				save = new TextEditor();
				save.text = toSave;
				save.SelectAll();
				save.Copy();
			}
		}

		
		string staticGameText = null;
		// The input row shows while typing or while scrolling is allowed; otherwise a hint line
		// may show instead.
		if (isChatInput || canScroll){
			GUILayout.Space (2);
			// Same permission test as in Update: role > 0 or a player with an id.
			if(LobbyController.role > 0 || (ClientScript.player != null && ClientScript.player.id != -1)){
				// The field stays for 0.5 seconds after input closes, because chatInputDelay is
				// refreshed on every draw.
				if (isChatInput || Mathf.Abs(chatInputDelay - Time.time) < 0.5f) {
					// The label color and name follow the same mode tests as the send block, so
					// the label matches where text will go.
					Color color = Color.white;
					if (ClientScript.teamID >= 0 && (isTeamChat || chatMode == 1))
						color = Color.yellow;
					else if ((chatMode == 1 && ClientScript.teamID == -1) || chatMode == 0)
						color = Color.white;
					else if (chatMode == 2)
						color = new Color(0.7f, 0.7f, 0.7f);
					else if (chatMode == 3){
						// As in sending, a missing private partner moves the mode to clan.
						Player privateUser = SocialController.getPrivateChatUser();
						if (privateUser != null)
							color = new Color(1, 0.7f, 0.7f);
						else
							chatMode = 4;
					}
					else if (chatMode == 4)
						color = new Color(0.53f, 0.81f, 1);
					string chatName = null;
					if (ClientScript.teamID >= 0 && (isTeamChat || chatMode == 1))
						chatName = "Team";
					else if ((chatMode == 1 && ClientScript.teamID == -1) || chatMode == 0)
						chatName = "Public";
					else if (chatMode == 2)
						chatName = "Friend";
					else if (chatMode == 3)
						chatName = "Private";
					else if (chatMode == 4)
						chatName = "Clan";
					// Two nested Box rows at 0.2 and 0.6 black make the mode label's backdrop.
					GUI.backgroundColor = new Color(GUI.backgroundColor.r, GUI.backgroundColor.g, GUI.backgroundColor.b, 1);
					GUI.color = new Color(0, 0, 0, 0.2f);
					GUILayout.BeginHorizontal("Box");
					GUI.color = new Color(0, 0, 0, 0.6f);
					GUILayout.BeginHorizontal("Box");
					GUI.color = Color.white;
					GUI.contentColor = color;
					GUILayout.Space(10 * LobbyController.scaleRatio);
					GUILayout.Label(chatName);
					GUILayout.Space(10 * LobbyController.scaleRatio);
					GUI.contentColor = Color.white;
					GUILayout.EndHorizontal();
					Rect scanRect = GUILayoutUtility.GetLastRect();
					// The zero-alpha tint hides the button drawn over the label. Clicking it steps
					// chatMode forward with the same wrap and team-skip rules as the arrow keys.
					GUI.color = GUI.color * new Color(1, 1, 1, 0);
					if (GUI.Button(scanRect, "")) {
						chatMode++;
						if (SocialController.hasClan()) {
							if (chatMode < 0)
								chatMode = 4;
							if (chatMode > 4)
								chatMode = 0;
						}
						else {
							if (chatMode < 0)
								chatMode = 3;
							if (chatMode > 3)
								chatMode = 0;
						}
						if (chatMode == 1 && ClientScript.teamCount == 0)
							chatMode = 2;
						GameSettingsController.chatMode = chatMode;
					}
					GUI.color = Color.white;
					GUI.backgroundColor = GUI.backgroundColor * new Color(1, 1, 1, 0);
					// The negative space pulls the text field against the mode label.
					GUILayout.Space(-10);
					// The name lets FocusControl find the field; focus is taken only when no
					// control is hot and no other window is open.
					GUI.SetNextControlName("ChatInput");
					if ((isChatInput && (NavMenuViewController.menuState == MenuState.MatchDeploy || allowChatInput)) || isLobbyChat)
						if (GUIUtility.hotControl == 0 && !WindowManager.AnyWindowOpen)
							GUIControl.FocusControl("ChatInput");
					messageText = GUILayout.TextField(messageText, GUILayout.ExpandWidth(true));
					GUILayout.EndHorizontal();
					// Refreshed every time the field is drawn, which keeps the 0.5-second grace
					// window running.
					chatInputDelay = Time.time;
					// The first repaint of a new showing scrolls down 40 * scaleRatio to make room
					// for the field.
					if (Event.current.type == EventType.repaint && !chatInputChanged) {
						chatInputChanged = true;
						chatScroll.y += 40 * LobbyController.scaleRatio;
					}
				}
				else if (Time.time - chatInputDelay > 1) {
					if (Event.current.type == EventType.repaint)
						chatInputChanged = false;
					// After more than a second hidden, the delay moves a second ahead, well
					// outside the 0.5-second window.
					chatInputDelay = Time.time + 1;
				}
			}
			else {
				if (Event.current.type == EventType.repaint)
					chatInputChanged = false;
				// Players without an id get the deploy prompt in place of a field.
				staticGameText = " " + Language.getText("Friends", "You must deploy to chat");
				GUI.color = new Color(0, 0, 0, 0.9f);
				GUILayout.Label(staticGameText);
				size = GUILayoutUtility.GetLastRect();
				GUI.color = new Color(0.8f, 0.8f, 0.8f, 1);
				GUI.Label(new Rect(size.x - 1, size.y - 1, size.width, size.height), staticGameText);
				GUILayout.Space (2);
			}
		}
		else if ((ClientScript.teamSelection != -1 || ClientScript.isJoinedGame() || ClientScript.gameEnded || ClientScript.mapID == 14 || LobbyController.role > 0)){
			if (Event.current.type == EventType.repaint)
				chatInputChanged = false;
			if(LobbyController.role > 0 || (ClientScript.player != null && ClientScript.player.id != -1))
				staticGameText = " " + Language.getText("Friends", "Press [ENTER] or [RETURN] to chat");
			else
				staticGameText = " " + Language.getText("Friends", "You must deploy to chat");
			GUI.color = new Color(0, 0, 0, 0.9f);
			GUILayout.Label(staticGameText);
			size = GUILayoutUtility.GetLastRect();
			GUI.color = new Color(0.8f, 0.8f, 0.8f, 1);
			GUI.Label(new Rect(size.x - 1, size.y - 1, size.width, size.height), staticGameText);
			GUILayout.Space (2);
		}
		// Restores the fonts and style changed above, since the skin is shared.
		GUI.skin.textField.fontSize = oldFont;
		GUI.skin.label.fontSize = oldFont;
		GUI.skin.label.fontStyle = FontStyle.Normal;
	}
	
	public virtual bool isChatActive() {
		return isChatInput;
	}
	
	/// <summary>
	/// Focus changes only on an empty or null field, so typed text is not hidden.
	/// </summary>
	public virtual void setChatFocusIfEmpty(bool focus) {
		if (messageText == string.Empty || messageText == null)
			this.setChatFocus(focus);
	}
	
	/// <summary>
	/// In MatchDeploy, unless a deploy is in progress with the player in game, input is always
	/// forced off whatever focus asks.
	/// </summary>
	public virtual void setChatFocus(bool focus) {
		bool hadFocus = isChatInput;
		if (NavMenuViewController.menuState == MenuState.MatchDeploy)
			if (ClientScript.getDeployState() != DeployState.InProgress || !ClientScript.playerIsInGame()) {
				isChatInput = false;
				return;
			}
		isChatInput = focus;
	}

	/// <summary>
	/// Hiding the chat also drops input focus.
	/// </summary>
	public virtual void setChatVisible(bool b) {
		if (b == false)
			setChatFocus(false);
		chatVisible = b;
	}

	/// <summary>
	/// Replaces both lists on the singleton, so it needs Awake to have run on a client.
	/// </summary>
	static public void clearChat() {
		theInstance.chatText = new List<Message>();
		theInstance.gameText = new List<Message>();
	}

	/// <summary>
	/// Name and text match the last entry's, the message is skipped whatever its color. Lines with
	/// an empty name or text become Award for the achievement color, Warning for yellow and System
	/// otherwise. Team, clan and private colors are dimmed only for the HUD copy; chatText keeps
	/// the original.
	/// </summary>
	public virtual void printChat(string name, string message, Color color){
		if (chatText.Count > 0 && chatText[chatText.Count - 1].name == name && chatText[chatText.Count - 1].text == message) return;
		chatText.Add(new Message(name, message, color));
		if (chatText.Count > 30)
			chatText.RemoveAt(0);
		ChatMessageType type = ChatMessageType.Message;
		if (name == string.Empty || message == string.Empty)
			if (color == new Color(255f/255f, 102f/255f, 0f/255f, 255f/255f))
				type = ChatMessageType.Award;
			else if (color == Color.yellow)
				type = ChatMessageType.Warning;
			else
				type = ChatMessageType.System;
		else{
			if (color == Color.yellow)
				color *= new Color(0.8f, 0.8f, 0.8f, 1);
			else if (color == new Color(0.53f, 0.81f, 1.0f))
				color *= new Color(0.8f, 0.8f, 0.8f, 1);
			else if (color == new Color(1, 0.7f, 0.7f, 1))
				color *= new Color(0.85f, 0.85f, 0.85f, 1);
		}
		HUDController.instance.AddChat(-1, name, message, color, type);
	}

	public virtual void printChat(string name, string message){
		this.printChat(name, message, Color.white);
	}

	/// <summary>
	/// Caller supplies the HUD type; same de-duplication and cap, but no color dimming.
	/// </summary>
	public virtual void printChat(string name, string message, Color color, ChatMessageType type){
		if (chatText.Count > 0 && chatText[chatText.Count - 1].name == name && chatText[chatText.Count - 1].text == message) return;
		chatText.Add(new Message(name, message, color));
		if (chatText.Count > 30)
			chatText.RemoveAt(0);

		HUDController.instance.AddChat(-1, name, message, color, type);
	}

	/// <summary>
	/// Keeps only the 4 newest entries.
	/// </summary>
	public virtual void printConsoleMessage(string message) {
		gameText.Add(new Message(message));
		if (gameText.Count > 4)
			gameText.RemoveAt(0);
	}

	/// <summary>
	/// Same routing as OnGUI's send block, but driven by the mode argument and using the "sendChat"
	/// string for the RPC. A missing private partner only changes the local mode, not chatMode.
	/// messageText is cleared whenever text is sent.
	/// </summary>
	public virtual void SendChat (int mode, string chat)
	{
		if (chat != string.Empty && MSConnectionClientSide.checkAntiFlood())
		{
			if (ClientScript.playerID < ClientScript.players.Length)
			{
				Player thePlayer = ClientScript.players[ClientScript.playerID];
				if (thePlayer != null && thePlayer.networkPlayerController)
					thePlayer.networkPlayerController.thePlayerController.showChat(chat);
			}
			if (chat.Length > 150)	//	Limit messages to 150 characters
				chat = chat.Substring(0, 150);
			if (ClientScript.teamID >= 0 && (isTeamChat || mode == 1))
			{
				printChat(Language.getText("Friends", "You"), chat, Color.yellow);
				NetworkFunctions.network.RPC("sendChat", RPCMode.Server, new object[] { ClientScript.serverID, ClientScript.teamID, ClientScript.nickName, chat });
			}
			else if ((mode == 1 && ClientScript.teamID == -1) || mode == 0)
			{
				printChat(Language.getText("Friends", "You"), chat, Color.white);
				NetworkFunctions.network.RPC("sendChat", RPCMode.Server, new object[] { ClientScript.serverID, -1, ClientScript.nickName, chat });
			}
			else if (mode == 2)
			{
				printChat(Language.getText("Friends", "You"), chat, new Color(0.7f, 0.7f, 0.7f));
				SocialController.theInstance.printChat(Language.getText("Friends", "You"), chat);
				MSConnectionClientSide.sendChatToPlayers(SocialController.friendList, chat);
			}
			else if (mode == 3)
			{
				Player privateUser = SocialController.getPrivateChatUser();
				if (privateUser != null)
				{
					printChat(Language.getText("Friends", "You"), chat, new Color(1, 0.7f, 0.7f));
					SocialController.theInstance.printPrivateChat(Language.getText("Friends", "You"), chat);
					if (!privateUser.enabled)
						privateUser.enabled = true;
					MSConnectionClientSide.sendMessageToPlayer(privateUser.userID, MSLogicProtocol.MSG_PRIVATE, chat);
				}
				else
					mode = 4;
			}
			else if (mode == 4){
				printChat(Language.getText("Friends", "You"), chat, new Color(0.53f, 0.81f, 1f));
				ClanController.theInstance.printChat(Language.getText("Friends", "You"), chat);
				ClanController.sendChatToMembers(chat);
			}
			messageText = string.Empty;
		}
	}

	[RPC]
	public virtual void sendChat(int serverID, int teamID, string name, string message, GameNetworkMessageInfo info) {
		Player thePlayer = null;
		if (NetworkFunctions.network.isServer) {
			if (serverID < 0 || serverID >= ServerScript.players.Length)
				return;
			thePlayer = ServerScript.players[serverID];
			// Only the sender's own player speaks, under its signed name, to its own team.
			if (thePlayer != null && thePlayer.signedData != null && info.IsFrom(thePlayer.networkPlayer)) {
				if (teamID != -1)
					teamID = thePlayer.teamID;
				if (message.Length > 150)	//	Limit messages to 150 characters
					message = message.Substring(0, 150);
				foreach (Player thisPlayer in ServerScript.gameSessions[thePlayer.sessionID].players)
					if (thisPlayer != null && thisPlayer != thePlayer)
						if (teamID == -1 || thisPlayer.teamID == teamID)
							NetworkFunctions.network.RPC(GameNetworkCommand.SendChat, thisPlayer.networkPlayer, new object[] { thePlayer.id, teamID, thePlayer.signedData.displayName, message });
			}
		}
		else {
			if (teamID == -1)
				printChat(RCUtils.CleanText(name), RCUtils.CleanText(message));
			else
				printChat(RCUtils.CleanText(name), RCUtils.CleanText(message), Color.yellow);
			if (serverID > 0 && serverID < ClientScript.players.Length) {
				thePlayer = ClientScript.players[serverID];
				if (thePlayer != null && thePlayer.networkPlayerController)
					thePlayer.networkPlayerController.thePlayerController.showChat(RCUtils.CleanText(message));
			}
		}
	}

	[RPC]
	public virtual void sendAchievementChat(int serverID, string message, GameNetworkMessageInfo info){
		Player thePlayer = null;
		if (NetworkFunctions.network.isServer){
			if (serverID < 0 || serverID >= ServerScript.players.Length)
				return;
			thePlayer = ServerScript.players[serverID];
			if (thePlayer != null && info.IsFrom(thePlayer.networkPlayer))
				foreach (Player thisPlayer in ServerScript.gameSessions[thePlayer.sessionID].players)
					if (thisPlayer != null && thisPlayer != thePlayer)
						NetworkFunctions.network.RPC(GameNetworkCommand.SendAchievementChat, thisPlayer.networkPlayer, new object[] { thePlayer.id, message });
		}
		else{
			printChat(message, string.Empty, new Color(255f/255f, 102f/255f, 0f/255f, 255f/255f));
		}
	}

	public virtual int GetChatMode() {
		return chatMode;
	}
	
	public virtual string GetChatText() {
		return messageText;
	}
	
	/// <summary>
	/// Sets mode and text directly, with none of the wrap or team checks used when cycling.
	/// </summary>
	public virtual void SetChatText(int m, string t){
		chatMode = m;
		messageText = t;
	}

}
