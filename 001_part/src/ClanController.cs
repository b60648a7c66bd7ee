/// <summary>
/// Keeps the client's clan state in static fields and keeps it in step with a clan server over one
/// shared socket. Connecting takes two phases: connectToClanServer(ip, port) records a default
/// port, OnSocketConnected asks that port for the clan's own port, command 255 delivers it, and the
/// controller reconnects there and identifies the user. OnReceivedCommand then hands each incoming
/// command to a handler that decodes a BinaryStream into the member list, the xp leaderboard, chat,
/// notifications or postings. The static senders encode requests and pass them to SendCommand,
/// while LateUpdate retries lost connections with a growing delay and sends keep-alives. Two IMGUI
/// windows let members buy member slots from the clan treasury or donate coins to it.
/// </summary>
[System.Serializable]
public class ClanController : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Passed to ConnectionManager.AddSocket together with extendedFormat_receive only when a new
	/// clan socket is created, so a change affects only sockets created afterwards.
	/// </summary>
	public System.Boolean extendedFormat_send;
	
	public System.Boolean extendedFormat_receive;
	
	/// <summary>
	/// Set in Start; the static handlers reach the instance method printChat through it, so it is
	/// null until a ClanController has started.
	/// </summary>
	[System.NonSerialized]
	public static ClanController theInstance;
	
	/// <summary>
	/// Overwritten by command 8 with a single byte, so the server can only deliver 0 to 255 here.
	/// </summary>
	[System.NonSerialized]
	public static System.Int32 faction;
	
	/// <summary>
	/// Clan treasury balance from command 9; buySlotsWindow compares it against the slot prices
	/// 100, 200 and 400.
	/// </summary>
	[System.NonSerialized]
	public static System.Int32 coins;
	
	/// <summary>
	/// The local user's role, taken from their own entry in a member list (command 0) or member
	/// update (command 1); that entry is never stored in memberList itself.
	/// </summary>
	[System.NonSerialized]
	public static System.Int32 role;
	
	// Values of role: 1 captain, 2 admin, 3 member, 4 waits for approval; 0 is a record with no role
	// yet (raised to 3 when the member comes online).
	public const System.Int32 ROLE_UNAPPROVED = 4;
	public const System.Int32 ROLE_CAPTAIN = 1;
	public const System.Int32 ROLE_ADMIN = 2;
	
	[System.NonSerialized]
	public static System.Int32 totalSlots;
	
	[System.NonSerialized]
	public static System.Single reconnectTimer;
	
	/// <summary>
	/// Player objects for the other clan members, found by userID through getMember, addMember and
	/// removeMember; members stay listed while offline.
	/// </summary>
	[System.NonSerialized]
	public static UnityScript.Lang.Array memberList;
	
	/// <summary>
	/// Members ordered by xp from highest to lowest, rebuilt as a new array on every insertion by
	/// addClanLeaderboard; unlike memberList it also holds the local user.
	/// </summary>
	[System.NonSerialized]
	public static Player[] memberLeaderList;
	
	/// <summary>
	/// Notification objects, replaced as a whole by command 11 and appended to by command 13.
	/// </summary>
	[System.NonSerialized]
	public static UnityScript.Lang.Array notifications;
	
	/// <summary>
	/// Posting objects whose positions are the ids exchanged with the server: commands 15 to 18 and
	/// the post senders all address posts by index in this list, so its order must stay in step
	/// with the server's.
	/// </summary>
	[System.NonSerialized]
	public static UnityScript.Lang.Array postings;
	
	/// <summary>
	/// Clan chat lines, capped at 300 by dropping the oldest.
	/// </summary>
	[System.NonSerialized]
	public static UnityScript.Lang.Array messageList;
	
	/// <summary>
	/// Count of chat lines that arrived while the lobby was visible but not showing the clan chat
	/// tab; logout sets it back to 0.
	/// </summary>
	[System.NonSerialized]
	public static System.Int32 newChatMessages;
	
	/// <summary>
	/// A y of 10000 is written whenever a line is added so the scroll view is pushed to its end.
	/// </summary>
	[System.NonSerialized]
	public static UnityEngine.Vector2 chatScroll;
	
	[System.NonSerialized]
	public static System.Int32 chatHeight;
	
	/// <summary>
	/// Raised by command 7 when a join fails because the clan is full, lowered by the window's
	/// Cancel or by a successful Buy.
	/// </summary>
	[System.NonSerialized]
	public static System.Boolean showBuySlotsWindow;
	
	[System.NonSerialized]
	public static System.Boolean showDonateWindow;
	
	/// <summary>
	/// One socket shared by every instance and static method; null before the first connect, after
	/// a disconnect and after logout.
	/// </summary>
	[System.NonSerialized]
	private static SocketConnection connection;
	
	/// <summary>
	/// Selected row in buySlotsWindow, 0, 1 or 2 for 4, 10 or 25 slots; this index itself is what
	/// buySlots sends.
	/// </summary>
	[System.NonSerialized]
	private static System.Int32 buySlotOption;
	
	/// <summary>
	/// Set once the local user's entry has been put into memberLeaderList by receivedMemberList.
	/// </summary>
	[System.NonSerialized]
	private static System.Boolean addedCurrent;
	
	/// <summary>
	/// Time of the last connected pass in LateUpdate; because it only advances while connected, the
	/// reconnect check runs every frame while disconnected.
	/// </summary>
	private System.Single sendTimer;
	
	/// <summary>
	/// Serves two clocks: while disconnected it marks the start of the current reconnect wait,
	/// while connected the time of the last keep-alive.
	/// </summary>
	private System.Single keepConnectionAliveTimer;
	
	private System.Single idleTimer;
	
	private System.String serverIP;
	
	/// <summary>
	/// Port currently dialled; it starts equal to defaultServerPort and is replaced by the port
	/// that command 255 delivers.
	/// </summary>
	private System.Int32 serverPort;
	
	/// <summary>
	/// Compared with serverPort in OnSocketConnected to tell the port lookup connection from the
	/// clan connection.
	/// </summary>
	private System.Int32 defaultServerPort;
	
	private SocketConnectionType socketType = SocketConnectionType.TCP;
	
	/// <summary>
	/// Resolved IP addresses with a known socket policy, consulted by prefetchSocketPolicy for web
	/// players; created in Start.
	/// </summary>
	private System.Collections.Generic.Dictionary<System.String, System.Boolean> receivedSocketPolicy;
	
	/// <summary>
	/// Reconnect delay in seconds, doubled after each attempt up to 900 and reset to 10 once
	/// connected or by checkConnection.
	/// </summary>
	private System.Single waitTime = 10;
	
	/// <summary>
	/// Reconnect attempts since the last member list arrived; LateUpdate stops retrying after
	/// three.
	/// </summary>
	private System.Int32 retries;
	
	/// <summary>
	/// Replaced with an empty stream on each disconnect.
	/// </summary>
	[System.NonSerialized]
	private static BinaryStream newData = new BinaryStream();
	
	/// <summary>
	/// ASCII, so the string overload of SendCommand turns any non-ASCII character into '?'.
	/// </summary>
	[System.NonSerialized]
	private static System.Text.Encoding myEncoding = System.Text.Encoding.ASCII;
	
	[System.NonSerialized]
	private static System.String donateCoinsAmount = string.Empty;
	
	/// <summary>
	/// Receive callback registered in connectToClanServer; it picks a branch by command byte and
	/// leaves the decoding of b to that branch's handler. Incoming numbers are separate from the
	/// numbers the send methods use: 2 received is an online status change, while 2 sent is a chat
	/// message.
	/// </summary>
	public virtual void OnReceivedCommand(SocketConnection socket, System.Int32 command, BinaryStream b, System.Int32 dataSize)
	{
		if (command == 0)
		{
			// A member list marks a working session, so the reconnect attempt counter starts over.
			this.retries = 0;
			ClanController.receivedMemberList(b);
		}
		else if (command == 1)
		{
			ClanController.receivedNewMember(b);
		}
		else if (command == 2)
		{
			ClanController.receivedMemberOnlineStatus(b);
		}
		else if (command == 3)
		{
			ClanController.receivedMemberRemoval(b);
		}
		else if (command == 4)
		{
			ClanController.receivedMemberSilence(b);
		}
		else if (command == 5)
		{
		}
		else if (command == 6)
		{
			ClanController.receivedMessage(b);
		}
		else if (command == 7)
		{
			System.Int32 clanSilenceTime = b.ReadInt32();
			// Command 7 answers a join on a full clan: it opens the slot purchase window, marks
			// the lobby's clan request as sent and tells the user.
			ClanController.showBuySlotsWindow = true;
			LobbyController.clanRequestSent = true;
			GameControllerScript.displayMessageDialog(Language.getText("Messages", "Clan is full! Buy more member slots!"));
		}
		else if (command == 8)
		{
			ClanController.faction = b.ReadByte();
		}
		else if (command == 9)
		{
			ClanController.coins = b.ReadInt32();
		}
		else if (command == 10)
		{
			System.Int32 coinTime = b.ReadInt16();
		}
		else if (command == 11)
		{
			ClanController.receivedNotifications(b);
		}
		else if (command == 12)
		{
			ClanController.receivedPostings(b);
		}
		else if (command == 13)
		{
			ClanController.receivedNotification(b);
		}
		else if (command == 14)
		{
			ClanController.receivedPost(b);
		}
		else if (command == 15)
		{
			// Removing the post shifts every later post down one position, so an index kept for a
			// later post now points one further on.
			ClanController.postings.RemoveAt(b.ReadInt16());
		}
		else if (command == 16)
		{
			ClanController.receivedComment(b);
		}
		else if (command == 17)
		{
			Posting tempPost = (Posting)ClanController.postings[b.ReadInt16()];
			// Two Int16 indexes arrive, the post first and then the comment within it.
			tempPost.comments.RemoveAt(b.ReadInt16());
		}
		else if (command == 18)
		{
			Posting tempPost = (Posting)ClanController.postings[b.ReadInt16()];
			if (tempPost != null)
			{
				tempPost.likes = tempPost.likes + 1;
			}
		}
		else if (command == 19)
		{
			ClanController.receivedActiveGame(b);
		}
		else if (command == 254)
		{
			// Command 254 means the local user has left the clan: the component is disabled so
			// LateUpdate stops reconnecting, the clan name is cleared and the socket closed.
			this.enabled = false;
			LogMgr.Log(LogCategory.GUI, "Left clan: " + ClientScript.clanName);
			ClientScript.clanName = string.Empty;
			ClientScript.updateInGamePlayers();
			ClanController.connection.Disconnect();
		}
		else if (command == 255)
		{
			// Second phase of connecting: the lookup server replies with the clan's own port, the
			// lookup socket is closed, and connectToClanServer dials the new port, where
			// OnSocketConnected now takes the identifying branch.
			this.serverPort = b.ReadInt32();
			ClanController.connection.Disconnect();
			LogMgr.Log(LogCategory.GUI, "Received clan port: " + this.serverPort);
			this.connectToClanServer();
		}
	}
	
	public virtual void OnSocketConnected(SocketConnection socket)
	{
		// On the default port the server is only asked for the clan's port, as the ASCII text
		// "port" under command 0; otherwise the user is identified with clan name, userID, player
		// name and xp, in that order.
		if (this.serverPort == this.defaultServerPort)
		{
			this.SendCommand(0, "port");
		}
		else
		{
			BinaryStream myData = new BinaryStream();
			myData.WriteString(ClientScript.clanName);
			myData.WriteInt32(ClientScript.userID);
			myData.WriteString(ClientScript.playerName);
			myData.WriteInt32(ClientScript.xp);
			ClanController.SendCommand(0, myData.GetRawBytes(), myData.length);
		}
		
		// Turns LateUpdate back on after FailedToConnect, command 254 or an empty address may have
		// switched it off.
		this.enabled = true;
	}
	
	public virtual void OnSocketDisconnected(SocketConnection socket)
	{
		LogMgr.LogWarning(LogCategory.GUI, "Clan Server: Connection Lost");
		// Starting the wait here makes the first reconnect in LateUpdate come waitTime seconds
		// after the loss.
		this.keepConnectionAliveTimer = UnityEngine.Time.time;
		ClanController.newData = new BinaryStream();
		
		if (ClanController.connection != null && ClanController.connection.IsConnected)
		{
			ClanController.connection.Disconnect();
		}
		
		// Clearing the field makes the next connectToClanServer create a fresh socket and register
		// the three callbacks again.
		ClanController.connection = null;
	}
	
	public virtual void FailedToConnect()
	{
		// Disabling the component stops LateUpdate, so no automatic reconnects happen until
		// something enables it again.
		this.enabled = false;
	}
	
	public virtual void checkConnection()
	{
		// Reconnects at once when there is no live socket, with the delay reset to 10 seconds; the
		// retry counter is left as it is.
		if (ClanController.connection == null || !ClanController.connection.IsConnected)
		{
			this.waitTime = 10;
			this.keepConnectionAliveTimer = UnityEngine.Time.time;
			this.connectToClanServer();
		}
	}
	
	/// <summary>
	/// Clears every clan list and counter and closes the socket; the lists are recreated rather
	/// than set to null, so handlers and windows still run against empty data afterwards.
	/// </summary>
	public virtual void logout()
	{
		ClanController.messageList = new UnityScript.Lang.Array();
		ClanController.memberList = new UnityScript.Lang.Array();
		ClanController.notifications = new UnityScript.Lang.Array();
		ClanController.postings = new UnityScript.Lang.Array();
		ClanController.role = 0;
		ClanController.faction = 0;
		ClanController.coins = 0;
		ClanController.role = 0;
		ClanController.totalSlots = 0;
		ClanController.newChatMessages = 0;
		
		if (ClanController.connection != null)
		{
			ClanController.connection.Disconnect();
			ClanController.connection = null;
		}
	}
	
	/// <summary>
	/// Adds a line to the clan chat; static handlers call it through theInstance. Join and online
	/// notices pass an empty message, so the whole notice sits in the name slot. Past 300 lines the
	/// oldest is removed.
	/// </summary>
	public virtual void printChat(System.String name, System.String message)
	{
		ClanController.messageList.Add(new Message(name, message));
		
		if (ClanController.messageList.length > 300)
		{
			ClanController.messageList.RemoveAt(0);
		}
		
		ClanController.chatScroll.y = 10000;
	}
	
	/// <summary>
	/// Entry point for connecting: stores the address and the starting port, which also becomes
	/// defaultServerPort, then connects. For the two socket types that add UDP the port is moved up
	/// by 200, so a given 9000 becomes 9200.
	/// </summary>
	public virtual void connectToClanServer(System.String serverIP, System.Int32 serverPort)
	{
		this.serverIP = serverIP;
		
		if (this.socketType == SocketConnectionType.TCP_AND_UDP || this.socketType == SocketConnectionType.WEBSOCKET_TCP_AND_UDP)
		{
			this.serverPort = serverPort + 200;
		}
		else
		{
			this.serverPort = serverPort;
		}
		
		this.defaultServerPort = this.serverPort;
		this.connectToClanServer();
	}
	
	/// <summary>
	/// Dials serverIP and serverPort after restarting the reconnect clock; an empty address or a
	/// zero port disables the component instead. For web players nothing is dialled unless
	/// prefetchSocketPolicy agrees. An existing socket object is reused with the new address;
	/// otherwise ConnectionManager.AddSocket builds one and the connect, disconnect and receive
	/// callbacks are wired up.
	/// </summary>
	public virtual void connectToClanServer()
	{
		this.keepConnectionAliveTimer = UnityEngine.Time.time;
		
		if (this.serverIP == string.Empty || this.serverPort == 0)
		{
			this.enabled = false;
		}
		else
		{
			if (LobbyController.isWebPlayer && !this.prefetchSocketPolicy(this.serverIP, 21001))
			{
				return;
			}
			
			if (ClanController.connection != null)
			{
				ClanController.connection.Connect(this.serverIP, this.serverPort);
			}
			else
			{
				ClanController.connection = ConnectionManager.AddSocket(this.serverIP, this.serverPort, this.socketType, this.extendedFormat_send, this.extendedFormat_receive);
				ClanController.connection.Connect(new ConnectEventListener(this.OnSocketConnected), new DisconnectEventListener(this.OnSocketDisconnected), new ReceiveEventListener(this.OnReceivedCommand));
			}
		}
	}
	
	/// <summary>
	/// A socket object that exists but has dropped counts as not connected.
	/// </summary>
	public static System.Boolean isConnected()
	{
		System.Boolean connected = ClanController.connection != null;
		
		if (connected)
		{
			connected = ClanController.connection.IsConnected;
		}
		
		return connected;
	}
	
	/// <summary>
	/// Inserts p into memberLeaderList, keeping it ordered by xp from highest down, by copying into
	/// an array one longer. Example: xp 50, 30, 20 with p at 40: 50 is copied, at index 1 p beats
	/// 30, so 30 moves to index 2, p takes index 1 and 20 shifts to index 3, giving 50, 40, 30, 20.
	/// Equal xp goes after the existing equals, and a p that beats no one lands at the end.
	/// </summary>
	public static void addClanLeaderboard(Player p)
	{
		Player[] newUsers = null;
		
		if (ClanController.memberLeaderList == null)
		{
			ClanController.memberLeaderList = new Player[1];
			ClanController.memberLeaderList[0] = p;
		}
		else
		{
			newUsers = new Player[UnityScript.Lang.Extensions.get_length(ClanController.memberLeaderList) + 1];
			
			for (System.Int32 i = 0; i < UnityScript.Lang.Extensions.get_length(ClanController.memberLeaderList); i++)
			{
				newUsers[i] = ClanController.memberLeaderList[i];
				
				if (p.xp > newUsers[i].xp)
				{
					newUsers[i + 1] = newUsers[i];
					newUsers[i] = p;
					// Steps past p's slot so the copy loop below writes each remaining old entry
					// one position later.
					i++;
					
					for (; i < UnityScript.Lang.Extensions.get_length(ClanController.memberLeaderList); i++)
					{
						newUsers[i + 1] = ClanController.memberLeaderList[i];
					}
					
					ClanController.memberLeaderList = newUsers;
					return;
				}
			}
			
			newUsers[UnityScript.Lang.Extensions.get_length(newUsers) - 1] = p;
			ClanController.memberLeaderList = newUsers;
		}
	}
	
	/// <summary>
	/// Sends a chat line under command 2 to an explicit list of recipients: the text cut to 200
	/// characters, an Int16 count, then that many userIDs. The first pass counts and the second
	/// writes the same enabled, online members, so the count matches the ids; with nobody online
	/// nothing is sent.
	/// </summary>
	public static void sendChatToMembers(System.String message)
	{
		System.Int32 onlineMembers = 0;
		
		foreach (Player p in ClanController.memberList)
		{
			if (p.enabled && p.isOnline)
			{
				onlineMembers++;
			}
		}
		
		if (onlineMembers == 0)
		{
			return;
		}
		
		BinaryStream data = new BinaryStream();
		System.String text = message;
		
		if (UnityScript.Lang.Extensions.get_length(text) > 200)
		{
			text = text.Substring(0, 200);
		}
		
		data.WriteString(text);
		data.WriteInt16(((System.Int16)(onlineMembers)));
		
		foreach (Player p in ClanController.memberList)
		{
			if (p.enabled && p.isOnline)
			{
				data.WriteInt32(p.userID);
			}
		}
		
		ClanController.SendCommand(2, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// Same payload as sendChatToMembers but under command 14, skipping null entries and members
	/// who are also friends of the local user.
	/// </summary>
	public static void sendAchievementChatToMembers(System.String message)
	{
		System.Int32 onlineMembers = 0;
		
		foreach (Player p in ClanController.memberList)
		{
			if (p != null && p.enabled && p.isOnline && !SocialController.isFriends(p.userID))
			{
				onlineMembers++;
			}
		}
		
		if (onlineMembers == 0)
		{
			return;
		}
		
		BinaryStream data = new BinaryStream();
		System.String text = message;
		
		if (UnityScript.Lang.Extensions.get_length(text) > 200)
		{
			text = text.Substring(0, 200);
		}
		
		data.WriteString(text);
		// This count and the loop below use the same filter: enabled, online members who are not
		// friends. The two numbers match.
		data.WriteInt16(((System.Int16)(onlineMembers)));
		
		foreach (Player p in ClanController.memberList)
		{
			if (p != null && p.enabled && p.isOnline && !SocialController.isFriends(p.userID))
			{
				data.WriteInt32(p.userID);
			}
		}
		
		ClanController.SendCommand(14, data.GetRawBytes(), data.length);
	}
	
	public static void setPendingMemberStatus(System.Int32 userID, System.Boolean status)
	{
		BinaryStream data = new BinaryStream();
		data.WriteInt32(userID);
		data.WriteBoolean(status);
		ClanController.SendCommand(3, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// Sends only the option index 0, 1 or 2 as a byte under command 4; buySlotsWindow checks the
	/// treasury before calling it.
	/// </summary>
	public static void buySlots(System.Int32 buySlotOption)
	{
		BinaryStream data = new BinaryStream();
		data.WriteByte(((System.Byte)(buySlotOption)));
		ClanController.SendCommand(4, data.GetRawBytes(), data.length);
	}
	
	public static void createPost(System.String subject, System.String body)
	{
		BinaryStream data = new BinaryStream();
		data.WriteString(subject);
		data.WriteString(body);
		ClanController.SendCommand(6, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// The server knows posts only by position, so the post's index in postings is found by
	/// reference and sent as an Int16 with the comment; a post no longer in the list sends nothing.
	/// </summary>
	public static void commentOnPost(Posting post, System.String comment)
	{
		System.Int32 postID = -1;
		
		for (System.Int32 i = 0; i < ClanController.postings.length; i++)
		{
			if (ClanController.postings[i] == post)
			{
				postID = i;
				break;
			}
		}
		
		if (postID == -1)
		{
			return;
		}
		
		BinaryStream data = new BinaryStream();
		data.WriteInt16(((System.Int16)(postID)));
		data.WriteString(comment);
		ClanController.SendCommand(7, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// Unlike the other post requests, the caller passes the index itself, which must be a position
	/// in postings.
	/// </summary>
	public static void likePost(System.Int32 postID)
	{
		BinaryStream data = new BinaryStream();
		data.WriteInt16(((System.Int16)(postID)));
		ClanController.SendCommand(8, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// Finds the post's position by reference and sends it under command 9; a post no longer listed
	/// sends nothing.
	/// </summary>
	public static void deletePost(Posting post)
	{
		System.Int32 postID = -1;
		
		for (System.Int32 i = 0; i < ClanController.postings.length; i++)
		{
			if (ClanController.postings[i] == post)
			{
				postID = i;
				break;
			}
		}
		
		if (postID == -1)
		{
			return;
		}
		
		BinaryStream data = new BinaryStream();
		data.WriteInt16(((System.Int16)(postID)));
		ClanController.SendCommand(9, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// Both the post's position in postings and the comment's position in that post are looked up
	/// by reference; if either is missing nothing is sent.
	/// </summary>
	public static void deleteCommentOnPost(Posting post, Comment comment)
	{
		System.Int32 postID = -1;
		for (System.Int32 i = 0; i < ClanController.postings.length; i++)
		{
			if (ClanController.postings[i] == post)
			{
				postID = i;
				break;
			}
		}
		
		if (postID == -1)
		{
			return;
		}
		
		System.Int32 commentID = -1;
		
		for (System.Int32 i = 0; i < post.comments.length; i++)
		{
			if (post.comments[i] == comment)
			{
				commentID = i;
				break;
			}
		}
		
		if (commentID == -1)
		{
			return;
		}
		
		BinaryStream data = new BinaryStream();
		data.WriteInt16(((System.Int16)(postID)));
		data.WriteInt16(((System.Int16)(commentID)));
		ClanController.SendCommand(10, data.GetRawBytes(), data.length);
	}
	
	public static void setAdmin(System.Int32 userID, System.Boolean value)
	{
		BinaryStream data = new BinaryStream();
		data.WriteInt32(userID);
		data.WriteBoolean(value);
		ClanController.SendCommand(11, data.GetRawBytes(), data.length);
	}
	
	public static void kickFromClan(System.Int32 userID)
	{
		BinaryStream data = new BinaryStream();
		data.WriteInt32(userID);
		ClanController.SendCommand(12, data.GetRawBytes(), data.length);
	}
	
	/// <summary>
	/// Guests are shown a prompt to register instead of sending; signed-in users send the
	/// receiver's userID under command 13.
	/// </summary>
	public static void sendRequestToPlayer(System.Int32 receiver)
	{
		if (LobbyController.isGuest)
		{
			if (LobbyController.loginMode == LoginMode.Kongregate)
			{
				UnityEngine.Application.ExternalEval("kongregate.services.showRegistrationBox();");
			}
			else
			{
				GameControllerScript.displayMessageDialog(Language.getText("Login", "You must login or sign up to send requests!"));
			}
		}
		else
		{
			BinaryStream data = new BinaryStream();
			data.WriteInt32(receiver);
			ClanController.SendCommand(13, data.GetRawBytes(), data.length);
		}
	}
	
	/// <summary>
	/// Command 19 layout: member userID, then a title, where an empty title means no active game. A
	/// non-empty title is followed by an Int32 and three Int16 values for GameSessionInfo, and two
	/// opponent names only if bytes remain. activeGame is cleared first, so an exiled local player
	/// always sees null.
	/// </summary>
	public static void receivedActiveGame(BinaryStream b)
	{
		Player p = ClanController.getMember(b.ReadInt32());
		
		if (p != null)
		{
			p.activeGame = null;
			
			if (!ClientScript.isExiled)
			{
				System.String title = b.ReadString();
				
				if (title != string.Empty)
				{
					p.activeGame = new GameSessionInfo(title, b.ReadInt32(), b.ReadInt16(), b.ReadInt16(), b.ReadInt16());
					
					if (b.position < b.length)
					{
						p.activeGame.opponent1 = b.ReadString();
						p.activeGame.opponent2 = b.ReadString();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Replaces the whole list: an Int16 count followed by that many records in
	/// receivedNotification's layout.
	/// </summary>
	public static void receivedNotifications(BinaryStream b)
	{
		ClanController.notifications.length = 0;
		System.Int32 totalNotifications = 0;
		
		totalNotifications = b.ReadInt16();
		
		for (System.Int32 i = 0; i < totalNotifications; i++)
		{
			ClanController.receivedNotification(b);
		}
	}
	
	/// <summary>
	/// Layout: time as text, sending clan, sending member id, subject, message. DateTime.Parse
	/// throws FormatException on text it cannot read, and the notification is then not added.
	/// </summary>
	public static void receivedNotification(BinaryStream b)
	{
		Notification not = new Notification();
		not.time = System.DateTime.Parse(b.ReadString());
		not.fromClan = b.ReadString();
		not.fromMember = b.ReadInt32();
		not.subject = b.ReadString();
		not.message = b.ReadString();
		ClanController.notifications.Add(not);
	}
	
	/// <summary>
	/// Rebuilds postings: an Int16 post count, each post in receivedPost's layout followed by an
	/// Int16 comment count and that many pairs of userID and text. receivedPost appends each post
	/// itself, so positions follow the order sent.
	/// </summary>
	public static void receivedPostings(BinaryStream b)
	{
		ClanController.postings.length = 0;
		Posting post = null;
		Comment comment = null;
		System.Int32 totalPostings = 0;
		
		totalPostings = b.ReadInt16();
		System.Int32 k = 0;
		System.Int32 totalComments = 0;
		
		for (System.Int32 i = 0; i < totalPostings; i++)
		{
			post = ClanController.receivedPost(b);
			totalComments = b.ReadInt16();
			k = 0;
			
			for (; k < totalComments; k++)
			{
				comment = new Comment();
				comment.userID = b.ReadInt32();
				comment.text = b.ReadString();
				post.comments.Add(comment);
			}
		}
	}
	
	/// <summary>
	/// Layout: creator id, subject, body, time as text, Int16 likes. The post is appended here,
	/// which command 14 also relies on for a single new post.
	/// </summary>
	public static Posting receivedPost(BinaryStream b)
	{
		Posting post = new Posting();
		post.creator = b.ReadInt32();
		post.subject = b.ReadString();
		post.body = b.ReadString();
		post.time = System.DateTime.Parse(b.ReadString());
		post.likes = b.ReadInt16();
		ClanController.postings.Add(post);
		return post;
	}
	
	/// <summary>
	/// Command 16: an Int16 post index, then the comment's userID and text, appended to that post.
	/// </summary>
	public static void receivedComment(BinaryStream b)
	{
		Posting post = (Posting)ClanController.postings[b.ReadInt16()];
		Comment comment = new Comment();
		comment.userID = b.ReadInt32();
		comment.text = b.ReadString();
		post.comments.Add(comment);
	}
	
	/// <summary>
	/// Command 6 carries a sub-command byte: 0 shows the text in a dialog, 1 is a clan chat line
	/// with a sender id and text.
	/// </summary>
	public static void receivedMessage(BinaryStream b)
	{
		System.Int32 command = 0;
		command = b.ReadByte();
		if (command == 0)
		{
			GameControllerScript.displayMessageDialog(b.ReadString());
		}
		else if (command == 1)
		{
			Message m = new Message(b.ReadInt32(), b.ReadString());
			ClanController.messageList.Add(m);
			
			if (ClanController.messageList.length > 300)
			{
				ClanController.messageList.RemoveAt(0);
			}
			
			ClanController.chatScroll.y = 10000;
			
			// Negative ids are not members: -1 is a yellow system line that is also printed in
			// game, -2 a green line whose whole text is shown in the name slot.
			if (m.sendID == -1)
			{
				m.color = UnityEngine.Color.yellow;
				GameControllerScript.printMessage(m.text, UnityEngine.Color.yellow);
			}
			else if (m.sendID == -2)
			{
				m.color = UnityEngine.Color.green;
				m.name = m.text;
				m.text = string.Empty;
			}
			else
			{
				// For a member id the display name comes from memberList; an unknown id keeps the
				// name the Message constructor gave.
				Player p = ClanController.getMember(m.sendID);
				if (p != null)
				{
					if (!p.enabled)
					{
						return;
					}
					m.name = p.playerName;
				}
			}
			
			// Echoes the line into in-game chat only for a network client whose lobby is hidden or
			// not on tab 1, yellow for -1, green for -2 and light blue for members.
			if (NetworkFunctions.network.isClient)
			{
				if (LobbyController.tabIndex != 1 || !LobbyController.isVisible())
				{
					if (m.sendID == -1)
					{
						NetworkChatScript.theInstance.printChat(m.name, m.text, UnityEngine.Color.yellow);
					}
					else if (m.sendID == -2)
					{
						NetworkChatScript.theInstance.printChat(m.name, m.text, UnityEngine.Color.green);
					}
					else
					{
						NetworkChatScript.theInstance.printChat(m.name, m.text, new UnityEngine.Color(0.53f, 0.81f, 1.0f));
					}
				}
			}
			
			// Counts the line as unread only while the lobby is visible and not showing tab 1 with
			// social tab 2.
			if (LobbyController.tabIndex != 1 || SocialController.socialTabIndex != 2)
			{
				if (LobbyController.isVisible())
				{
					ClanController.newChatMessages++;
				}
			}
		}
	}
	
	/// <summary>
	/// Command 1 layout, also used for each entry of receivedMemberList: userID, name cut to 20
	/// characters, online flag, xp, role byte. An existing record is updated in place, an unknown
	/// id gets a new Player. The local user's entry only sets role; any other, if new, goes into
	/// memberList and the leaderboard.
	/// </summary>
	public static void receivedNewMember(BinaryStream b)
	{
		System.Int32 friendID = b.ReadInt32();
		Player friend = ClanController.getMember(friendID);
		System.Boolean newMember = false;
		System.Int32 checkRole = 0;
		
		if (friend == null)
		{
			friend = new Player(-1);
			newMember = true;
		}
		
		checkRole = friend.role;
		friend.userID = friendID;
		friend.playerName = b.ReadString();
		
		if (UnityScript.Lang.Extensions.get_length(friend.playerName) > 20)
		{
			friend.playerName = friend.playerName.Substring(0, 20);
		}
		
		friend.isOnline = b.ReadBoolean();
		friend.xp = b.ReadInt32();
		friend.role = b.ReadByte();
		friend.updateAntiHack();
		friend.enabled = true;
		
		if (friend.userID == ClientScript.userID)
		{
			ClanController.role = friend.role;
		}
		else
		{
			if (newMember)
			{
				ClanController.memberList.Add(friend);
				ClanController.addClanLeaderboard(friend);
			}
			
			// Announces a change to role 3 from any role other than 2: an approved applicant going
			// from 4 to 3 is announced, an admin going from 2 to 3 is not.
			if (checkRole != 2 && friend.role == 3)
			{
				if (NetworkFunctions.network.isClient)
				{
					GameControllerScript.printChat(Language.getText("Friends", "^0 is now a member").Replace("^0", friend.playerName));
				}
				ClanController.theInstance.printChat(Language.getText("Friends", "^0 is now a member").Replace("^0", friend.playerName), string.Empty);
			}
		}
	}
	
	/// <summary>
	/// Command 0: empties memberList and the leaderboard and refills both from an Int16 count of
	/// entries in receivedNewMember's layout.
	/// </summary>
	public static void receivedMemberList(BinaryStream b)
	{
		ClanController.memberList.length = 0;
		ClanController.memberLeaderList = null;
		Player friend = null;
		System.Int32 totalFriends = 0;
		
		totalFriends = b.ReadInt16();
		
		for (System.Int32 i = 0; i < totalFriends; i++)
		{
			friend = new Player(-1);
			friend.userID = b.ReadInt32();
			friend.playerName = b.ReadString();
			
			if (UnityScript.Lang.Extensions.get_length(friend.playerName) > 20)
			{
				friend.playerName = friend.playerName.Substring(0, 20);
			}
			
			friend.isOnline = b.ReadBoolean();
			friend.xp = b.ReadInt32();
			friend.role = b.ReadByte();
			friend.updateAntiHack();
			friend.enabled = true;
			
			if (friend.userID == ClientScript.userID)
			{
				ClanController.role = friend.role;
				
				// The local user enters the leaderboard only while addedCurrent is false; other
				// members enter it only when addMember appended them rather than replacing an
				// entry with the same userID.
				if (!ClanController.addedCurrent)
				{
					ClanController.addedCurrent = true;
					ClanController.addClanLeaderboard(friend);
				}
			}
			else if (ClanController.addMember(friend))
			{
				ClanController.addClanLeaderboard(friend);
			}
		}
	}
	
	/// <summary>
	/// Command 2: userID then online flag. Coming online raises a role of 0 to 3 and sets enabled
	/// again, lifting a silence from command 4; both directions are announced in clan chat.
	/// </summary>
	public static void receivedMemberOnlineStatus(BinaryStream b)
	{
		Player friend = ClanController.getMember(b.ReadInt32());
		
		if (friend != null)
		{
			friend.isOnline = b.ReadBoolean();
			if (friend.isOnline)
			{
				if (friend.role == 0)
				{
					friend.role = 3;
				}
				
				friend.enabled = true;
				ClanController.theInstance.printChat(Language.getText("Friends", "^0 came online").Replace("^0", friend.playerName), string.Empty);
			}
			else
			{
				ClanController.theInstance.printChat(Language.getText("Friends", "^0 went offline").Replace("^0", friend.playerName), string.Empty);
			}
		}
	}
	
	public static void receivedMemberisOnline(BinaryStream b)
	{
		Player friend = ClanController.getMember(b.ReadInt32());
		
		if (friend != null)
		{
			friend.isOnline = true;
			friend.enabled = true;
			friend.playerName = b.ReadString();
		}
	}
	
	public static void receivedMemberRemoval(BinaryStream b)
	{
		ClanController.removeMember(b.ReadInt32());
	}
	
	/// <summary>
	/// Command 4 disables the member, so the chat senders leave them out of the recipients until
	/// they come online again.
	/// </summary>
	public static void receivedMemberSilence(BinaryStream b)
	{
		Player friend = ClanController.getMember(b.ReadInt32());
		
		if (friend != null)
		{
			friend.enabled = false;
		}
	}
	
	/// <summary>
	/// Linear search by userID, returning null when absent; the local user is never stored by the
	/// handlers, so their own id finds nothing.
	/// </summary>
	public static Player getMember(System.Int32 friendID)
	{
		foreach (Player p in ClanController.memberList)
		{
			if (p.userID == friendID)
			{
				return p;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Replaces an entry with the same userID and returns false, or appends and returns true;
	/// receivedMemberList uses the result to avoid duplicate leaderboard entries.
	/// </summary>
	public static System.Boolean addMember(Player p)
	{
		Player player = null;
		
		for (System.Int32 i = 0; i < ClanController.memberList.length; i++)
		{
			player = (Player)ClanController.memberList[i];
			
			if (p.userID == player.userID)
			{
				ClanController.memberList[i] = p;
				return false;
			}
		}
		
		ClanController.memberList.Add(p);
		return true;
	}
	
	/// <summary>
	/// Removes the first entry with that userID; an unknown id changes nothing.
	/// </summary>
	public static void removeMember(System.Int32 friendID)
	{
		System.Int32 i = 0;
		System.Int32 endIndex = 0;
		Player p = null;
		
		endIndex = ClanController.memberList.length;
		for (i = 0; i < endIndex; i++)
		{
			p = (Player)ClanController.memberList[i];
			if (p.userID == friendID)
			{
				ClanController.memberList.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Lets the connection go ahead when the address resolves to an empty result or its IP already
	/// has an entry in receivedSocketPolicy.
	/// </summary>
	private System.Boolean prefetchSocketPolicy(System.String address, System.Int32 serverport)
	{
		System.String ip = RCUtils.ResolveDNS(address);
		return ip == string.Empty || this.receivedSocketPolicy.ContainsKey(ip);
	}
	
	/// <summary>
	/// Creates the shared lists and sets theInstance; handlers and senders index these lists, so
	/// commands must not arrive before Start has run.
	/// </summary>
	public virtual void Start()
	{
		ClanController.theInstance = this;
		ClanController.messageList = new UnityScript.Lang.Array();
		ClanController.memberList = new UnityScript.Lang.Array();
		ClanController.notifications = new UnityScript.Lang.Array();
		ClanController.postings = new UnityScript.Lang.Array();
		this.receivedSocketPolicy = new System.Collections.Generic.Dictionary<System.String, System.Boolean>();
		this.idleTimer = UnityEngine.Time.time;
	}
	
	/// <summary>
	/// Drives the connection. While disconnected, up to three reconnects are made after waits of
	/// 10, 20 and 40 seconds, because waitTime is compared first and then doubled, capped at 900.
	/// While connected, the check runs at most every 0.2 seconds, resets the delay to 10 and sends
	/// a keep-alive every 40 seconds.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (UnityEngine.Time.time - this.sendTimer > 0.2f)
		{
			if (ClanController.connection == null || !ClanController.connection.IsConnected)
			{
				if (this.retries <= 2 && UnityEngine.Time.time - this.keepConnectionAliveTimer > this.waitTime)
				{
					this.waitTime = this.waitTime * 2;
					if (this.waitTime > 900)
					{
						this.waitTime = 900;
					}
					this.keepConnectionAliveTimer = UnityEngine.Time.time;
					this.connectToClanServer();
					this.retries++;
				}
			}
			else
			{
				this.waitTime = 10;
				this.sendTimer = UnityEngine.Time.time;
				if (UnityEngine.Time.time - this.keepConnectionAliveTimer > 40f)
				{
					this.keepConnectionAliveTimer = UnityEngine.Time.time;
					// send blank message to keep connected
					this.SendCommand(5, string.Empty);
				}
			}
		}
	}
	
	public virtual void OnApplicationQuit()
	{
		if (ClanController.connection != null)
		{
			ClanController.connection.Disconnect();
		}
	}
	
	/// <summary>
	/// Immediate-mode drawing, so it must be called on every GUI pass while shown. Rows 0, 1 and 2
	/// offer 4, 10 and 25 slots for 100, 200 and 400 treasury coins; Buy sends the option only if
	/// coins cover its price, otherwise it shows a message and opens the donate window while this
	/// one stays open.
	/// </summary>
	public static void buySlotsWindow()
	{
		UnityEngine.GUI.color = UnityEngine.Color.white;
		UnityEngine.Rect windowBounds = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 150, (UnityEngine.Screen.height) * 0.3f - 75f, 350, 230);
		UnityEngine.GUI.color = new UnityEngine.Color(0.1f, 0.1f, 0.1f, 1);
		UnityEngine.GUILayout.BeginArea(windowBounds, UnityEngine.GUI.skin.customStyles[14]);
		UnityEngine.GUI.color = UnityEngine.Color.white;
		UnityEngine.GUI.backgroundColor = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1);
		UnityEngine.GUILayout.BeginHorizontal("TitleBar");
		UnityEngine.GUI.backgroundColor = UnityEngine.Color.white;
		UnityEngine.GUILayout.Space(10f);
		// The label font grows by 2 for the title and is restored right after, since the skin is
		// shared with every other label.
		UnityEngine.GUI.skin.label.fontSize = UnityEngine.GUI.skin.label.fontSize + 2;
		UnityEngine.GUILayout.Label(Language.getText("Friends", "Upgrade Clan"));
		UnityEngine.GUI.skin.label.fontSize = UnityEngine.GUI.skin.label.fontSize - 2;
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Space(15f);
		UnityEngine.GUILayout.BeginVertical();
		UnityEngine.GUILayout.Space(10f);
		UnityEngine.GUILayout.Label(Language.getText("Friends", "Add Member Slots") + ":");
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Space(30f);
		// Each toggle is drawn checked when it is the selected option; clicking one sets
		// buySlotOption, which unchecks the others on the next pass.
		if (UnityEngine.GUILayout.Toggle(ClanController.buySlotOption == 0, "4 " + Language.getText("Friends", "Slots"), UnityEngine.GUILayout.Width(75f)))
		{
			ClanController.buySlotOption = 0;
		}
		
		StoreManager.theInstance.drawCoins(100, 0, ClanController.coins, LobbyController.scaleRatio);
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Space(30f);
		if (UnityEngine.GUILayout.Toggle(ClanController.buySlotOption == 1, "10 " + Language.getText("Friends", "Slots"), UnityEngine.GUILayout.Width(75f)))
		{
			ClanController.buySlotOption = 1;
		}
		
		StoreManager.theInstance.drawCoins(200, 0, ClanController.coins, LobbyController.scaleRatio);
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Space(30f);
		if (UnityEngine.GUILayout.Toggle(ClanController.buySlotOption == 2, "25 " + Language.getText("Friends", "Slots"), UnityEngine.GUILayout.Width(75f)))
		{
			ClanController.buySlotOption = 2;
		}
		
		StoreManager.theInstance.drawCoins(400, 0, ClanController.coins, LobbyController.scaleRatio);
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();
		if (UnityEngine.GUILayout.Button(Language.getText("Cancel"), "BorderedButton", UnityEngine.GUILayout.MinWidth(100f)) || SocialController.userCancelled())
		{
			ClanController.showBuySlotsWindow = false;
		}
		
		UnityEngine.GUILayout.Space(10f);
		if (UnityEngine.GUILayout.Button(Language.getText("Store", "Buy"), "BorderedButton", UnityEngine.GUILayout.MinWidth(100f)) || SocialController.clickDefault())
		{
			if (ClanController.buySlotOption == 0 && ClanController.coins < 100)
			{
				GameControllerScript.displayMessageDialog(Language.getText("Messages", "Not enough coins in the clan treasury!"));
				ClanController.showDonateWindow = true;
			}
			else if (ClanController.buySlotOption == 1 && ClanController.coins < 200)
			{
				GameControllerScript.displayMessageDialog(Language.getText("Messages", "Not enough coins in the clan treasury!"));
				ClanController.showDonateWindow = true;
			}
			else if (ClanController.buySlotOption == 2 && ClanController.coins < 400)
			{
				GameControllerScript.displayMessageDialog(Language.getText("Messages", "Not enough coins in the clan treasury!"));
				ClanController.showDonateWindow = true;
			}
			else
			{
				ClanController.buySlots(ClanController.buySlotOption);
				ClanController.showBuySlotsWindow = false;
			}
		}
		
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.Space(10f);
		UnityEngine.GUILayout.EndVertical();
		UnityEngine.GUILayout.Space(15f);
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.EndArea();
		
		// A fully transparent button covering the window takes the clicks that none of the
		// window's own controls used.
		UnityEngine.Color color = UnityEngine.GUI.color;
		color.a = 0;
		UnityEngine.GUI.color = color;
		
		if (UnityEngine.GUI.Button(windowBounds, string.Empty))
		{
		}
		
		UnityEngine.GUI.color = UnityEngine.Color.white;
	}
	
	/// <summary>
	/// Donation window for a fixed 250: Donate calls MSConnectionClientSide.donateCoins(250) and
	/// closes when InventoryController.credits covers it, otherwise it opens the coin purchase flow
	/// and shows a message.
	/// </summary>
	public static void donateWindow()
	{
		GameControllerScript.cursorVisible = true;
		UnityEngine.Rect windowBounds = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 150, (UnityEngine.Screen.height) * 0.3f - 51f, 350, 170);
		UnityEngine.GUI.color = new UnityEngine.Color(0.1f, 0.1f, 0.1f, 1);
		UnityEngine.GUILayout.BeginArea(windowBounds, UnityEngine.GUI.skin.customStyles[14]);
		UnityEngine.GUI.color = UnityEngine.Color.white;
		UnityEngine.GUI.backgroundColor = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1);
		UnityEngine.GUILayout.BeginHorizontal("TitleBar");
		UnityEngine.GUI.backgroundColor = UnityEngine.Color.white;
		UnityEngine.GUILayout.Space(10f);
		UnityEngine.GUI.skin.label.fontSize = UnityEngine.GUI.skin.label.fontSize + 2;
		UnityEngine.GUILayout.Label(Language.getText("Store", "Donate Coins"));
		UnityEngine.GUI.skin.label.fontSize = UnityEngine.GUI.skin.label.fontSize - 2;
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.Space(20f);
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.Label(Language.getText("Store", "Coins") + ":");
		UnityEngine.GUILayout.Space(10f);
		UnityEngine.GUILayout.Label("250");
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();
		if (UnityEngine.GUILayout.Button(Language.getText("Cancel"), "BorderedButton", UnityEngine.GUILayout.MinWidth(100f)) || SocialController.userCancelled())
		{
			ClanController.showDonateWindow = false;
		}
		
		UnityEngine.GUILayout.Space(10f);
		if (UnityEngine.GUILayout.Button(Language.getText("Store", "Donate"), "BorderedButton", UnityEngine.GUILayout.MinWidth(100f)) || SocialController.clickDefault())
		{
			if (InventoryController.credits < 250)
			{
				StoreManager.theInstance.purchaseCoins();
				GameControllerScript.displayMessageDialog(Language.getText("Store", "You don't have enough Coins!"));
				return;
			}
			MSConnectionClientSide.donateCoins(250);
			ClanController.showDonateWindow = false;
		}
		
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.Space(15f);
		UnityEngine.GUILayout.EndArea();
		
		UnityEngine.Color color = UnityEngine.GUI.color;
		color.a = 0;
		UnityEngine.GUI.color = color;
		
		// Same transparent click-catching button as in buySlotsWindow.
		if (UnityEngine.GUI.Button(windowBounds, string.Empty))
		{
		}
		
		UnityEngine.GUI.color = UnityEngine.Color.white;
	}
	
	/// <summary>
	/// Text overload used for the port request and keep-alives; encodes with myEncoding and
	/// forwards to the static overload.
	/// </summary>
	public virtual void SendCommand(System.Int32 command, System.String data)
	{
		System.Byte[] bytes = ClanController.myEncoding.GetBytes(data);
		ClanController.SendCommand(command, bytes, UnityScript.Lang.Extensions.get_length(bytes));
	}
	
	/// <summary>
	/// Every outgoing request passes through here; with no live socket it is dropped without a
	/// queue or retry. The command is cast to a byte, so only 0 to 255 are meaningful.
	/// </summary>
	public static void SendCommand(System.Int32 command, System.Byte[] databytes, System.Int32 length)
	{
		if (ClanController.connection == null || !ClanController.connection.IsConnected)
		{
			return;
		}
		
		ClanController.connection.SendCommand(((System.Byte)(command)), databytes, length);
	}
	
	public virtual void Main()
	{
	}
}
