/*
 * Draws the lobby's social screens with Unity's immediate-mode GUI: friend, clan and private chat,
 * mail, clan posts, player and clan search, and the modal dialogs over them. Nearly all state is
 * static, so the window methods and the receivedX handlers, which parse BinaryStream packets, read
 * and write the same lists and counters. OnGUI draws at most one window from its modal chain, dims
 * the screen behind it, and turns Escape and Enter into one-shot flags that dialogs take through
 * userCancelled and clickDefault. With no dialog open, Enter sets a chat flag instead, and
 * friendsWindow sends the typed line on its next Repaint pass.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class SocialController : MonoBehaviour
{
	
	public GUIStyle multilineText;
	public Texture2D[] metals;
	public string[] metalNames;
	public Texture mutedIcon;
	public Texture onlineStatusIcon;
	public Texture offlineStatusIcon;

	/// <summary>
	/// The single live instance. Awake destroys any later copy, and the static window code reaches
	/// instance members (icons, clan tab labels, caret memory) through it.
	/// </summary>
	public static SocialController theInstance;

	/// <summary>
	/// Start replaces this with three localized labels, so the fourth entry lasts only until then.
	/// </summary>
	public static string[] socialTabs =new string[] {"News", "Friends", "Clan", "Private"};
	/// <summary>
	/// The values the code tests are 1 for the friend list, 2 for the clan member list and 3 for
	/// online players filtered to those with private messages. Tab 0 draws no chat list, and
	/// friendsWindow sends no chat while it is selected.
	/// </summary>
	public static int socialTabIndex = 1;
	/// <summary>
	/// 0 shows the clan posts and notifications, 1 the member list and clan chat through
	/// friendsWindow. The toolbar in drawClanTab writes it.
	/// </summary>
	public static int clanTabIndex = 1;
	/// <summary>
	/// There are separate private-chat partners for the clan tab and for every other tab, so each
	/// keeps its own conversation. getOnlinePlayers clears a partner who is no longer online.
	/// </summary>
	public static Player privateChatFriend;
	public static Player privateChatClan;
	/// <summary>
	/// Friends as Player entries, in the order the server sent them. This list and the other Arrays
	/// here are created in Start and recreated or emptied by logout and the receive handlers.
	/// </summary>
	public static Array friendList;
	/// <summary>
	/// The friends plus the local player, kept sorted by xp from high to low by
	/// addFriendLeaderboard.
	/// </summary>
	public static Player[] friendLeaderList;
	/// <summary>
	/// Newest first, with no repeated user id and at most 30 entries (see addRecentPlayer).
	/// </summary>
	public static Array recentPlayersList;
	/// <summary>
	/// Filled by receivedPlayerSearchResults and emptied by findPlayersWindow, which opens the
	/// first result's profile.
	/// </summary>
	public static Array playerSearchList;
	public static ClanItem[] clanResultList;
	/// <summary>
	/// Mail headers, newest first. selectedMail and hoverOverMail are indexes into this list, so
	/// removing an entry shifts what they point at.
	/// </summary>
	public static Array mailList;
	/// <summary>
	/// Friend chat lines. Status notices are added with empty text, and friendsWindow draws those
	/// as a single green line.
	/// </summary>
	public static Array messageList;
	
	/// <summary>
	/// Unread mail count. setNewMailCount sets it outright; new mail, reading and deleting move it
	/// up or down.
	/// </summary>
	public static int newMailCount;
	public static int newChatMessages;
	public static int newPrivateMessages;
	/// <summary>
	/// 0 shows the inbox with the open message, 1 the compose form.
	/// </summary>
	public static int mailScreenIndex;
	
	public static bool showSocialList;
	public static bool showNewPostWin;
	private string newClanName = string.Empty;
	private int newClanFaction;
	/// <summary>
	/// Time of the last click on a clan result row, for the 0.35 second double-click test in
	/// clanListWindow.
	/// </summary>
	private float doubleClickTime = -1;
	private string[] clanTabs;
	/// <summary>
	/// Caret and selection of the friend chat field, saved each frame it has focus and put back
	/// when focus returns to it.
	/// </summary>
	private int lastTextPosition;
	private int lastTextSelectPosition;
	/// <summary>
	/// Name of the control focused at the end of the last friendsWindow call; a change shows that
	/// focus has just come back.
	/// </summary>
	private string lastFocusedControl;
	private bool chatNeedsFocus;
	
	/// <summary>
	/// Index into mailList of the open message, or -1 for none.
	/// </summary>
	static  int selectedMail = -1;
	/// <summary>
	/// Makes mailWindow request the header list only once per login; logout clears it.
	/// </summary>
	static bool isFetchedMailHeaders;
	/// <summary>
	/// Recipients of the mail being composed, as Player entries with no repeated user id
	/// (addMailRecipient).
	/// </summary>
	static Array mailTo;
	
	static string composeMailMessage = string.Empty;
	
	static bool showInviteList;
	static bool showPlayerSearchWindow;
	static bool showClanList;
	static bool showCreateClanWin;
	static bool askLeaveClan;
	/// <summary>
	/// Index into ClanController.postings of the open post. While it is -1 and posts exist,
	/// clanWindow selects the last, newest one.
	/// </summary>
	static  int selectedPost = -1;
	
	static string newPost_Subject = string.Empty;
	static string newPost_Body = string.Empty;
	
	static Vector2 newsScroll;
	static Vector2 newsContentScrollPosition;

	static Vector2 chatScroll;
	static Vector2 privateChatScroll;
	/// <summary>
	/// Content heights measured on the previous Repaint. friendsWindow compares against them to see
	/// that the chat grew and scrolls by the difference.
	/// </summary>
	static int chatHeight;
	static int privateChatHeight;
	
	/// <summary>
	/// Row index under the mouse, recorded on Repaint and used on the next pass to brighten that
	/// row.
	/// </summary>
	static int hoverOverPlayer = -1;
	static int hoverOverMail = -1;
	
	/// <summary>
	/// A non-null value opens the matching dialog through OnGUI and counts in isDialogVisible. The
	/// dialogs set these back to null when closed.
	/// </summary>
	static Posting commentPost;
	static Posting deletePost;
	static Comment deleteComment;
	
	static Vector2 friendsListScroll;
	
	static string chatEntry = string.Empty;
	static string friendSearchEntry = string.Empty;
	static string findPlayerEntry = string.Empty;
	static string findClanEntry = string.Empty;
	static Vector2 socialScrollPosition;
	static Vector2 inviteScrollPosition;
	static Vector2 mailScrollPosition;
	static Vector2 mailScrollPosition2;
	static Vector2 recipientScrollPosition;
	static int selectedClanIndex = -1;
	

	
    /// <summary>
    /// One-shot flags set by Escape or Enter (or a click on the dimmed background) while a dialog
    /// is up. userCancelled and clickDefault clear them as they report them.
    /// </summary>
    static bool cancelCurrentDialog;
    static bool okCurrentDialog;
	/// <summary>
	/// Set by Enter with no dialog open or by the Send button; checkChatInput clears it when
	/// friendsWindow sends.
	/// </summary>
	static bool isChatInput;
	
    /// <summary>
    /// Index of the clan post row under the mouse, or -1; reset on Repaint when no row has the
    /// mouse.
    /// </summary>
    static int mouseOver = -1;
	static bool invisible;

	public virtual void Awake () 
	{
		// A second SocialController destroys its own GameObject, so theInstance keeps pointing at
		// the first.
		if (theInstance)
			GameObject.Destroy(gameObject);
		else
			theInstance = this;
		
	}
	/// <summary>
	/// The static lists are created here, so the window and receive methods need Start to have run
	/// before they are used.
	/// </summary>
	public virtual void Start () {
		friendList = new Array();
		mailList = new Array();
		messageList = new Array();
		mailTo = new Array();
		
		recentPlayersList = new Array();
		playerSearchList = new Array();
		// The clan toolbar in drawClanTab uses these two labels for clanTabIndex 0 and 1.
		clanTabs = new string[]
		{
			Language.getText("Friends", "News"),
			Language.getText("Friends", "Members")
		};
		// Overwrites the static default with three localized tabs; index 3 is still used by code
		// that does not read this array.
		socialTabs =new string[]
		{
			Language.getText("Friends", "News"),
			Language.getText("Friends", "Friends"),
			Language.getText("Friends", "Clan")
		};
	}
	
	/// <summary>
	/// Returns the social state to its start: counters to 0, lists recreated, leaderboards dropped,
	/// selections to -1 and search fields cleared. Mail headers are fetched again on the next
	/// mailWindow call.
	/// </summary>
	public virtual void logout(){
		
		newPrivateMessages = 0;
		newMailCount = 0; 
		newChatMessages = 0;
		newPrivateMessages = 0;
		
		mailScreenIndex = 0;

		friendList = new Array();
		mailList = new Array();
		messageList = new Array();
		mailTo = new Array();	
		recentPlayersList = new Array();
		playerSearchList = new Array();	
		
		friendLeaderList = null;
		clanResultList = null;

		selectedMail  = -1;
		selectedPost = -1;

		isFetchedMailHeaders = false;
		
		composeMailMessage = string.Empty;
		
		chatEntry = string.Empty;
		friendSearchEntry = string.Empty;
		findPlayerEntry = string.Empty;
		findClanEntry = string.Empty;
		selectedClanIndex = -1;
		
		invisible = false;
	}
	
	/// <summary>
	/// Like isDialogVisible but without the store payment window. friendsWindow uses it to hold
	/// back context menus and chat-field focus while a dialog is up.
	/// </summary>
	public virtual bool dialogsVisible ()
	{
		
		return showPlayerSearchWindow || showSocialList || showInviteList || showCreateClanWin || showNewPostWin || 
				showClanList || commentPost != null || deletePost != null || deleteComment != null || askLeaveClan ||
				ClanController.showBuySlotsWindow || ClanController.showDonateWindow  ;
	}
	
	
	/// <summary>
	/// Handles the context-menu choice for a player row. The action arrives as display text and is
	/// compared with each localized label in turn, so one label per branch must match what the
	/// menus show. obj must be a Player, or nothing happens.
	/// </summary>
	public virtual void friendMenuCallBack (object obj, string action)
	{
		Player p = obj as Player;
		if (p==null) return;
		
		if( action == Language.getText("Friends", "Join Game") || action == Language.getText("Friends", "Join Base Camp"))
		{
			if( p.activeGame!=null)
			{
				// Both levels are derived from xp; the joining player's level comes from
				// ClientScript.xp.
				int lvl = ProgressionController.getLevel(ClientScript.xp);	
				int friendlvl = ProgressionController.getLevel(p.xp);	
				// validateAntiHack recomputes the pool from the friend's xp. On a mismatch it
				// refreshes the cached values, and kickAntiHack is called before the join check
				// goes on.
				if (!p.validateAntiHack()) MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.JoinLowLevels);
				// Joining is allowed when both opponent names are "_P", when the player's clan is
				// one of the opponents, for role above 0, when the friend's level is equal or
				// higher, when the levels are at most 4 apart, or when both levels share a pool.
				// For example, own level 20 with a friend at 17 joins (3 apart). With the friend
				// at 12 and different pools, the low-level message shows.
				if (p.activeGame.opponent1=="_P" && p.activeGame.opponent2=="_P" ||
					(ClientScript.clanName!=string.Empty && (p.activeGame.opponent1 == ClientScript.clanName || p.activeGame.opponent2 == ClientScript.clanName)) ||
					LobbyController.role>0 || friendlvl>=lvl ||  Mathf.Abs(friendlvl-lvl)<=4  || ProgressionController.getPool(lvl)==ProgressionController.getPool(friendlvl) ) 
				{
					// The session comes from the friend's activeGame, filled by
					// receivedActiveGame: address, port, session id, map and game type.
					LobbyController.joinSession(p.activeGame.address, p.activeGame.port, p.activeGame.sessionID, p.activeGame.map, p.activeGame.gameType,false);	
					NavMenuViewController.OnMatchOpened();		
				}
				else if (lvl>friendlvl)
					GameControllerScript.displayMessageDialog(Language.getText("Messages", "Joining low level players is not allowed!"));
				else
					GameControllerScript.displayMessageDialog(Language.getText("Messages", "Joining high level players is not allowed!"));
			}
		}
		else if( action == Language.getText("Friends", "Private Message"))
		{
			// getPlayer looks the user up again, in friends first and then in clan members. That
			// stored entry becomes the partner, and its messages list takes the lines.
			setPrivateChatUser(getPlayer(p.userID));
		}
		else if( action == Language.getText("Friends", "View Profile"))
		{
			LobbyController.showProfile(p.userID);
		}
		else if( action == Language.getText("Friends", "Send Mail"))
		{
			// While a mail is already being composed with recipients, the player is added to it.
			// Otherwise a new mail to this player alone is started.
			if (mailScreenIndex==1 && mailTo.length>0)
			{
				addMailRecipient(p);
				LobbyController.theInstance.viewController.setHeaderState("mail");
			}
			else composeMail(p,string.Empty);
		}else if( action == Language.getText("Friends", "Promote to Admin"))
		{
			ClanController.setAdmin(p.userID,true);
		}else if( action == Language.getText("Friends", "Demote Admin"))
		{
			ClanController.setAdmin(p.userID,false);
		}else if( action == Language.getText("Friends", "Approve"))
		{
			ClanController.setPendingMemberStatus(p.userID,true);
		}else if( action == Language.getText("Friends", "Deny"))
		{
			ClanController.setPendingMemberStatus(p.userID,false);
		}else if( action == Language.getText("Friends", "Mute"))
		{
			// Muting hides the player's messages locally (receivedMessage drops them while enabled
			// is false) and tells the server.
			p.enabled = false;
			MSConnectionClientSide.silenceFriend(p.userID);
		}else if( action == Language.getText("Friends", "Unmute"))
		{
			// Unmuting only flips the local flag; no server call is made.
			p.enabled = true;
		}else if( action == Language.getText("Friends", "Remove Friend"))
		{
			// The friend leaves the local list at once; deleteFriend asks the server to remove it
			// too.
			removeFriend(p.userID);
			MSConnectionClientSide.deleteFriend(p.userID);
		}else if( action == Language.getText("Friends", "Kick from Clan"))
		{
			ClanController.kickFromClan(p.userID);
		}
	}
	
	/// <summary>
	/// Keeps the friend chat at 300 lines by dropping the oldest when a new one arrives.
	/// </summary>
	public virtual void printChat(string name, string message)
	{
		messageList.Add(new Message (name,message));
		if (messageList.length>300) messageList.RemoveAt(0);
	}
	
	
	/// <summary>
	/// The line goes to the partner of the current tab (see getPrivateChatUser), is dropped when
	/// there is none, and is capped at 300 lines.
	/// </summary>
	public virtual void printPrivateChat(string name, string message)
	{
		
		Player msgTo = getPrivateChatUser();
		if (msgTo!=null)
		{
			msgTo.messages.Add(new Message (name,message));
			if (msgTo.messages.length>300) msgTo.messages.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Tab 2 (clan) has its own partner; every other tab shares privateChatFriend.
	/// </summary>
	public static void setPrivateChatUser(Player p)
	{
		if (socialTabIndex==2)
			privateChatClan = p;
		else privateChatFriend = p;
	}
	
	public static Player getPrivateChatUser()
	{
		return (socialTabIndex!=2?privateChatFriend:privateChatClan);
	}
	
	
	/// <summary>
	/// A player already in the list keeps its place, so the order reflects the first time each was
	/// added in this session. New players go to the front, and the 31st drops the oldest at the
	/// end.
	/// </summary>
	public static void addRecentPlayer(Player p){
		foreach (Player pp in recentPlayersList )
		{
			if (pp.userID == p.userID)
				return;
		}
		recentPlayersList.Unshift(p);
		if (recentPlayersList.length>30) recentPlayersList.length=30;
	}
	
	/// <summary>
	/// Recipients are unique by user id, so adding one twice leaves the list as it was.
	/// </summary>
	public static void addMailRecipient(Player p)
	{
		foreach (Player pp in mailTo )
		{
			if (pp.userID == p.userID)
				return;
		}
		mailTo.Add(p);
	}
	
	
	
	public static bool isFriends(int friendID)
	{
		
		foreach (Player pp in friendList)
		{
			if (pp.userID == friendID)
				return true;
		}
		return false;
		
	}
	
	public static Player getFriend(int friendID)
	{
		
		foreach (Player pp in friendList)
		{
			if (pp.userID == friendID)
				return pp;
		}
		return null;
		
	}
	
	/// <summary>
	/// An offline friend counts as not found. getOnlinePlayers relies on this to list an online
	/// clan member whose friend entry is offline.
	/// </summary>
	public static Player getOnlineFriend(int friendID)
	{
		
		foreach (Player pp in friendList)
		{
			if (pp.isOnline && pp.userID == friendID)
				return pp;
		}
		return null;
		
	}
	
	/// <summary>
	/// Friends are searched first, then ClanController's member list, so for a user in both the
	/// friend entry wins.
	/// </summary>
	public static Player getPlayer(int userID)
	{
		foreach (Player pp in friendList)
		{
			if (pp.userID == userID)
				return pp;
		}
		
		return ClanController.getMember(userID);
	}
	
	/// <summary>
	/// Builds the tab 3 list: online friends, then online clan members without an online friend
	/// entry. As a side effect it clears either private chat partner not met among them, so a
	/// conversation closes once its partner goes offline.
	/// </summary>
	public static Array getOnlinePlayers()
	{
		
		Array players = new Array();
		bool privateChatFriendActive = false;
		bool privateChatClanActive = false;
		foreach (Player pp in friendList)
		{
			if (pp.isOnline)
			{
				players.Add(pp);
				if (privateChatFriend!=null && pp.userID == privateChatFriend.userID)
					privateChatFriendActive = true;	
				if (privateChatClan!=null &&pp.userID == privateChatClan.userID)
					privateChatClanActive = true;
			}
		}
		foreach (Player pp in ClanController.memberList)
		{
			if (pp.isOnline  && getOnlineFriend(pp.userID)==null)
			{
				players.Add(pp);
				if (privateChatFriend!=null && pp.userID == privateChatFriend.userID)
					privateChatFriendActive = true;	
				if (privateChatClan!=null &&pp.userID == privateChatClan.userID)
					privateChatClanActive = true;
			}
		}
		if (!privateChatFriendActive) privateChatFriend = null;
		if (!privateChatClanActive) privateChatClan = null;
		
		return players;
	}
	
	/// <summary>
	/// Removes the first entry with the matching user id and leaves the list as it is when none
	/// matches.
	/// </summary>
	public static Player removeFriend(int friendID)
	{
		
		int len = friendList.length;
		
		Player p = null;
		for (int i=0; i<len; i++)
		{
			p = friendList[i] as Player;
			if (p.userID == friendID)
			{
				friendList.RemoveAt(i);
				break;
			}
		}
		p = null;
		return null;
		
	}
	
	/// <summary>
	/// Inserts p in front of the first entry with lower xp, keeping the list sorted high to low.
	/// For example, with [500, 300, 100] and p at 400, index 1 holds 300 &lt; 400, so p goes there
	/// and the rest shift, giving [500, 400, 300, 100]. If no entry is lower, p is put at the end.
	/// </summary>
	public static void addFriendLeaderboard(Player p)
	{
		Player[] tmpArr=null;
		if (friendLeaderList==null)
		{
			friendLeaderList = new Player[1];
			friendLeaderList[0] = p;
		}
		else
		{
			tmpArr = new Player[friendLeaderList.Length+1];
			
			for (int i=0; i<friendLeaderList.Length; i++)
			{
				tmpArr[i]=friendLeaderList[i];
				if (p.xp>tmpArr[i].xp)
				{
					tmpArr[i+1]=tmpArr[i];
					tmpArr[i]=p;
					// Skips past the slot that now holds the displaced entry, so the copy loop
					// fills the rest from the old array shifted by one.
					i++;
					for (;i<friendLeaderList.Length; i++)
						tmpArr[i+1]=friendLeaderList[i];
					friendLeaderList=tmpArr;
					return;	
				}
			}
			tmpArr[tmpArr.Length-1]=p;	
			friendLeaderList=tmpArr;	
		}
	}
	
	/// <summary>
	/// Both a clan name and a live clan connection are needed; clanWindow shows the join and create
	/// buttons otherwise.
	/// </summary>
	public static bool hasClan()
	{
		return (ClientScript.clanName!=string.Empty && ClanController.isConnected());
	}
	
	/// <summary>
	/// Opens lobby tab 1 and goes to the clan tab when the player has a clan, or opens the clan
	/// search window to join one.
	/// </summary>
	public static void openClanList()
	{
		LobbyController.tabIndex = 1;
		GameControllerScript.setGameMenuVisible(true);
		if (hasClan())							
			socialTabIndex=2;
		else showClanList = true;
	}
	
	/// <summary>
	/// Leaves full-screen first, so the page or overlay that shows the share can appear.
	/// </summary>
	public static void shareAchievement(int achievement, string achievementTitle, string achievementDetails)
	{
		if (Screen.fullScreen)
			Screen.fullScreen = false;
		string achievementImgURL = null;
		// Achievement ids 0 to 8 use image id+1 (0 gives 1, 8 gives 9), and every id above 8 uses
		// image 8.
		if(achievement>8)
			achievementImgURL="http://api2.studio.example/redcrucible/achievements/8.png";
		else
			achievementImgURL="http://api2.studio.example/redcrucible/achievements/"+(achievement+1)+".png";	
		
			
		if (LobbyController.loginMode == LoginMode.EVA)
			SocialController.theInstance.StartCoroutine(SocialController.theInstance.postToEVAWall(achievementDetails, achievementImgURL));
		else
			Application.ExternalCall("share",achievementTitle, achievementDetails, achievementImgURL);
	}
	

	
	/// <summary>
	/// Picks the application address by the integration's social network type (empty for one type),
	/// then waits on the adapter's wall post.
	/// </summary>
	public virtual IEnumerator postToEVAWall(string achievementDetails, string imageURL)
	{
		string appURL = null;
		if( IntegationProxy.SocialNetwork == SocialNetworkType.VKONTAKTE)				
			appURL = "http://vk.com/appYOUR_VK_APP_ID";
		else if( IntegationProxy.SocialNetwork == SocialNetworkType.ODNOKLASSNIKI)
			appURL = "http://www.odnoklassniki.ru/games/redcrucible";
		else if( IntegationProxy.SocialNetwork == SocialNetworkType.MY_WORLD)
			appURL = string.Empty;
					
		yield return IntegationProxy.Adapter.PostToWall(achievementDetails,appURL);		
	}

	
	public static void openPlayerSearch()
	{
		showPlayerSearchWindow = true;
	}
	
	/// <summary>
	/// True while any modal window is up, including the store payment window. OnGUI uses it to dim
	/// the screen and route Escape and Enter to the dialog flags.
	/// </summary>
	public static bool isDialogVisible()
	{
		return 	StoreManager.askPaymentWindowVisible ||
				ClanController.showDonateWindow ||
				ClanController.showBuySlotsWindow ||  
				askLeaveClan ||
				showClanList ||
				showPlayerSearchWindow  || 
				showSocialList ||
				showInviteList ||
				showCreateClanWin || showClanList ||
				showNewPostWin || commentPost != null || deletePost != null || deleteComment != null; 
	
	}
	
	public virtual void OnGUI()
	{
		// A low depth value draws this GUI above GUIs with higher depth.
		GUI.depth = -211;
		GUI.skin = GameControllerScript.rcskin;
		// Whether a dialog is open decides the branch below; GUI.enabled is set back to true there
		// so the dialog's own controls stay usable.
		GUI.enabled = !isDialogVisible();
		GUI.skin.horizontalScrollbarThumb.normal.background = null;
		LobbyController.updateGUISize(1440);
		if (!GUI.enabled)
		{
			GUI.enabled = true;
			// Only key-up events are turned into flags, so holding a key does not repeat a cancel
			// or confirm.
			if (Event.current.type == EventType.KeyUp)
			{
				KeyCode key = Event.current.keyCode;
				if (key == KeyCode.Escape)
					cancelCurrentDialog = true;
				else if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
					okCurrentDialog = true;
			}
			// Grey translucent box over the whole screen that dims what lies under the dialog.
			GUI.color = new Color(0.4f, 0.4f, 0.4f, 0.7f);
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "Box");
			GUI.color = Color.white;
			// The window is drawn fully transparent; its only control is the screen-sized button
			// in grayBackgroundWindow, so a click outside the dialog counts as cancel.
			GUI.color = new Color(1, 1, 1, 0);
			GUI.Window(793, new Rect(0, 0, Screen.width, Screen.height), grayBackgroundWindow, string.Empty, "Box");
			GUI.color = new Color(1, 1, 1, 1);
		}
		else if (Event.current.isKey && Event.current.type == EventType.KeyUp)
		{
			// With no dialog open, Enter marks chat input and is consumed, so no other control
			// reacts to it; friendsWindow sends the line.
			if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter)
			{
				isChatInput = true;
				Event.current.Use();
			}
		}
		
		// Only the first set flag of this chain draws a window each frame, in this order of
		// priority.
		if (showSocialList)
		{
			// On lobby tab 1 the list shows recent players. On other tabs the chosen player is
			// used by the tab: tab 4 (mail) adds a recipient, tab 5 sends
			// StoreManager.selectedGift to that player.
			if (LobbyController.tabIndex == 1)
				recentPlayersWindow(Language.getText("Friends", "Recent"));
			else
			{
				Player selectedPlayer = socialListWindow(Language.getText("Friends", "Select Player"));
				if (selectedPlayer != null)
				{
					if (LobbyController.tabIndex == 4)
						addMailRecipient(selectedPlayer);
					else if (LobbyController.tabIndex == 5)
						MSConnectionClientSide.sendGiftToPlayer(selectedPlayer.userID, StoreManager.selectedGift.id);
				}
			}
		}
		else if (showPlayerSearchWindow)
			findPlayersWindow(Language.getText("Friends", "Find"));
		else if (showInviteList)
			inviteWindow(Language.getText("Friends", "Invite"));
		else if (showCreateClanWin)
			createClanWindow();
		else if (showClanList)
			clanListWindow(Language.getText("Friends", "Join Clan"), Language.getText("Join"), -1, joinClanCallback);
		else if (showNewPostWin)
			newPostWin();
		else if (commentPost != null)
			commentPostWin();
		else if (deletePost != null || deleteComment != null)
			askDeleteWin();
		
		// These three draw independently of the chain above, so they can show together with one of
		// its windows.
		if (askLeaveClan)
			askLeaveClanDialog();
		if (ClanController.showBuySlotsWindow)
			ClanController.buySlotsWindow();
		if (ClanController.showDonateWindow)
			ClanController.donateWindow();
		// The store draws last, over the social windows.
		StoreManager.theInstance.drawGUI();
	}
	
	/// <summary>
	/// Window body: a single screen-sized, empty button that flags a cancel when clicked.
	/// </summary>
	private void grayBackgroundWindow(int id)
	{
		if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty))
			cancelCurrentDialog = true;
	}
	
	/// <summary>
	/// Reports a pending Escape or background click once and clears it, so only the first dialog
	/// that asks in a frame acts on it.
	/// </summary>
	public static bool userCancelled()
	{
		if (cancelCurrentDialog)
		{
			cancelCurrentDialog = false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reports a pending Enter once and clears it, the same way as userCancelled.
	/// </summary>
	public static bool clickDefault()
	{
		if (okCurrentDialog)
		{
			okCurrentDialog = false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads and clears the chat flag; friendsWindow calls it only on Repaint.
	/// </summary>
	private static bool checkChatInput()
	{
		if (isChatInput)
		{
			isChatInput = false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 15% of the screen width, at least 100 pixels. For example, 1280 gives 192 and 600 gives 90,
	/// raised to 100.
	/// </summary>
	public static int getSideBarWidth()
	{
		int width = (int)(Screen.width * 0.15f);
		if (width < 100)
			width = 100;
		return width;
	}
	
	/// <summary>
	/// clanListWindow calls this with an empty name on cancel, which only closes the list; a name
	/// sends the join request and shows the pending notice.
	/// </summary>
	public virtual void joinClanCallback(string name)
	{
		showClanList = false;
		if (name != string.Empty)
		{
			MSConnectionClientSide.joinClan(name);
			GameControllerScript.displayMessageDialog(Language.getText("Friends", "Your membership is now pending approval.\nYou must wait for a clan captain or admin to approve you."));
		}
	}
	
	/// <summary>
	/// Draws the mail tab inside r: the inbox list and open message when mailScreenIndex is 0, the
	/// compose form and recipients when it is 1, then a sidebar of actions for that screen. It also
	/// asks the server for the header list on its first call after login.
	/// </summary>
	public static void mailWindow (Rect r)
	{
		if (!isFetchedMailHeaders)
		{
			isFetchedMailHeaders = true;
			MSConnectionClientSide.getMailList();	
		}
		int mouseoverMail=-1;	
		MailMessage mailMsg = null;
		Rect r2;
		bool isAvail=false;
		InventoryItem item = null;
		GUILayout.BeginVertical(GUILayout.Width(Screen.width), GUILayout.MaxHeight(r.height));
		GUILayout.BeginHorizontal();
		GUILayout.Space(10);
		if (mailScreenIndex==0)
		{
			
			GUILayout.BeginVertical();
			GUILayout.Space(5);
			GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box");
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);				
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			// The inbox title shows the unread count in brackets when there is unread mail.
			if( newMailCount > 0)
				GUILayout.Label(Language.getText("Mail", "Inbox")+" (" + newMailCount + ")");
			else GUILayout.Label( Language.getText("Mail", "Inbox"));
			GUILayout.EndHorizontal();
			GUILayout.Space(4);
			mailScrollPosition  = GUILayout.BeginScrollView(mailScrollPosition,GUILayout.Width(r.width*0.2f));
			GUILayout.BeginHorizontal();
			GUILayout.Space(4); 
			GUILayout.BeginVertical();
			// Each row has a delete button and a kind-specific button that opens the mail. Rows
			// whose kind has no branch below show only the delete button.
			for (int i = 0 ; i < mailList.length ; i++) 
			{
				mailMsg = mailList[i] as MailMessage;
				if (selectedMail == i)
				{
					GUI.color = LobbyController.getSelectionColor();
					GUI.contentColor = LobbyController.getSelectionTextColor();
				} 
				else 
				{
					
					// The hovered row is brighter; other rows alternate between two faint tints.
					if (hoverOverMail == i)
						GUI.color = new Color(1, 1, 1, 0.1f*LobbyController.window_transition);
					else if (i % 2 == 0)
						GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
					else
						GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
						
					// Mail from the system (sender -1) and the coin gift, clan invitation and
					// friend request kinds use blue text, the others white; read mail is dimmed.
					if (mailMsg.senderUserID == -1 || mailMsg.type == MailMessage.COIN_GIFT ||  mailMsg.type == MailMessage.CLAN_INVITATION || mailMsg.type == MailMessage.FRIEND_REQUEST)
						GUI.contentColor = mailMsg.isRead ? new Color(0.4f, 0.5f, 0.6f,LobbyController.window_transition) : new Color(0.5f, 0.7f, 1.0f,LobbyController.window_transition);
					else
						GUI.contentColor = mailMsg.isRead ? new Color(0.4f, 0.4f, 0.4f,LobbyController.window_transition) : new Color(1,1,1,LobbyController.window_transition);
					
				}
				
		        GUILayout.BeginHorizontal("Box");
		        GUI.color = new Color(1,1,1,LobbyController.window_transition);
		        GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		        // Deleting tells the server, lowers the unread count if needed, and removes the
		        // row at once.
		        if (GUILayout.Button("x", GUILayout.Width(20)))
		        {
					MSConnectionClientSide.deleteMail(mailMsg.id);
					if (!mailMsg.isRead)
						newMailCount--;
		            mailList.RemoveAt(i);
		        }
				GUI.skin.button.alignment = TextAnchor.MiddleLeft;
		        // A plain message fetches its body from the server the first time it is opened;
		        // receivedMail fills it in and marks it read.
		        if (mailMsg.type == MailMessage.NORMAL_MSG && GUILayout.Button(mailMsg.senderName, GUILayout.ExpandWidth(true)))
		        {
		            mailScrollPosition2=Vector2.zero;
		            selectedMail = i;
		            if (mailMsg.message == string.Empty)
		                MSConnectionClientSide.getMail(mailMsg.id);
		        }
		        else if (mailMsg.type == MailMessage.FRIEND_REQUEST && GUILayout.Button(Language.getText("Mail", "Friend Request"), GUILayout.ExpandWidth(true)))
		        {
		            // A friend request has no body of its own: the message is cleared, and the
		            // mail is marked read locally before getMail. receivedMail then sees it
		            // already read and does not lower the count a second time.
		            selectedMail = i;
		            mailMsg.message = string.Empty;
		            if (!mailMsg.isRead)
		            {
		                mailMsg.isRead = true;
		                MSConnectionClientSide.getMail(mailMsg.id);
		                newMailCount--;
		            }
		        }
		        else if (mailMsg.type == MailMessage.COIN_GIFT && GUILayout.Button(Language.getText("Mail","You received a gift!"), GUILayout.ExpandWidth(true)))
		        {
		            selectedMail = i;
					// A negative attachment is a coin amount and a positive one an item id. For
					// example, -500 reads "500 Coins", and 12 shows the title of item 12.
					if (mailMsg.attachment < 0)
						mailMsg.message = (-mailMsg.attachment)+" "+ Language.getText("Coins");
					else	
		            	mailMsg.message = getItemName( mailMsg.attachment);
		            if (!mailMsg.isRead)
		            {
		                mailMsg.isRead = true;
		                MSConnectionClientSide.getMail(mailMsg.id);
		                newMailCount--;
		            }
		        }
				else if (mailMsg.type == MailMessage.THANKSGIVING_ITEM_GIFT && GUILayout.Button("Happy Thanksgiving!", GUILayout.ExpandWidth(true)))
		        {
		            // The item title is shown as the body; like the coin gift, the mail is marked
		            // read locally before getMail.
		            selectedMail = i;
					
					mailMsg.message = getItemName(mailMsg.attachment);
					
		            if (!mailMsg.isRead)
		            {
		                mailMsg.isRead = true;
		                MSConnectionClientSide.getMail(mailMsg.id);
		                newMailCount--;
		            }
		        }
				else if (mailMsg.type == MailMessage.THANKSGIVING_COIN_GIFT && GUILayout.Button(Language.getText("Mail", "Invitation Gift"), GUILayout.ExpandWidth(true)))
		        {
		            // This kind keeps the body the server sends, fetched on first open.
		            selectedMail = i;
		            if (mailMsg.message == string.Empty)
		                MSConnectionClientSide.getMail(mailMsg.id);
		        }
				else if (mailMsg.type == MailMessage.CLAN_INVITATION && GUILayout.Button(Language.getText("Mail", "Clan Invitation"), GUILayout.ExpandWidth(true)))
		        {
		            // The invitation's body is fetched on first open; it fills the clan name in
		            // the text below.
		            selectedMail = i;
		            if (mailMsg.message == string.Empty)
		                MSConnectionClientSide.getMail(mailMsg.id);
		        }
				
				GUI.color = new Color(1,1,1,LobbyController.window_transition);
				GUI.contentColor = Color.white;
		        GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		        GUILayout.EndHorizontal();
		        // Row rects are only final on Repaint, so hover is recorded then and shown on the
		        // next pass.
		        r2=GUILayoutUtility.GetLastRect();
		        if (Event.current.type == EventType.Repaint && r2.Contains( Event.current.mousePosition) && !MenuController.isVisible())
		            mouseoverMail = i;
			}
			
			if (Event.current.type == EventType.Repaint)
				hoverOverMail = mouseoverMail;
			GUI.color = new Color(1,1,1,1);
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.EndVertical();
			GUILayout.Space(4);
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndScrollView();
			
	        GUILayout.Space(4);
	
			GUILayout.EndVertical();
			GUILayout.Space(10);
			GUILayout.EndVertical();
	        GUILayout.Space(10);
			GUILayout.BeginVertical();
			GUILayout.Space(5);
			GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box");
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			GUILayout.Label(Language.getText("Messages", "Message"));
			GUILayout.EndHorizontal();               
			
			GUILayout.BeginHorizontal();
			GUILayout.Space(5);
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			mailScrollPosition2  = GUILayout.BeginScrollView(mailScrollPosition2,GUILayout.Width(r.width*0.8f-getSideBarWidth()-73));
			string mailBody = string.Empty;
			mailMsg = null;
			// The index is checked against the list length because rows can be removed while
			// selectedMail still holds an old index.
			if (selectedMail != -1 && selectedMail < mailList.length)
			{
				mailMsg = mailList[selectedMail] as MailMessage;			
				
				if (mailMsg.type == MailMessage.NORMAL_MSG)			
						mailBody = mailMsg.message;			
				else if (mailMsg.type == MailMessage.FRIEND_REQUEST)			
					mailBody = mailMsg.senderName + " "+Language.getText("Mail","wants to be friends!");			
				else if (mailMsg.type == MailMessage.COIN_GIFT)			
					mailBody = mailMsg.senderName + " "+Language.getText("Mail","sent you")+" " + mailMsg.message.Replace("coins",Language.getText("Coins"))+"!";			
				else if (mailMsg.type == MailMessage.THANKSGIVING_ITEM_GIFT || mailMsg.type == MailMessage.THANKSGIVING_COIN_GIFT )
				{
					// The coin kind shows its server text as is, while the item kind is wrapped in
					// a fixed English sentence.
					if (mailMsg.type == MailMessage.THANKSGIVING_COIN_GIFT)
						mailBody = mailMsg.message;		
					else mailBody = "You received " + mailMsg.message + " for Thanksgiving!\nLogin in another 6 hours to receive another gift.\n\nThanks for playing!!";			
				}
				else if (mailMsg.type == MailMessage.CLAN_INVITATION && mailMsg.message != string.Empty)					
					mailBody = Language.getText("Mail","^0 invited you to join ^1!").Replace("^0",mailMsg.senderName).Replace("^1",mailMsg.message);
				
			}
			Rect contentR;
			// Plain messages and the empty view use a left-aligned, word-wrapped label. The other
			// kinds are centred with space below.
			if (mailMsg==null || mailMsg.type == MailMessage.NORMAL_MSG)
			{
				GUI.skin.label.wordWrap=true;
				GUILayout.Label(mailBody, GUILayout.Width(r.width*0.8f-getSideBarWidth()-78));
				contentR=GUILayoutUtility.GetLastRect();
				GUI.skin.label.wordWrap=false;
			}
			else 
			{
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label(mailBody);
				contentR=GUILayoutUtility.GetLastRect();
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(50);
			}
			
			// For role above 0, a click on the message text copies the body to the clipboard
			// through a TextEditor.
			if (LobbyController.role>0 && GUI.Button(contentR,string.Empty,GUIStyle.none))
			{
				TextEditor editor = new TextEditor();
				editor.text=mailBody;
		        editor.SelectAll();
		        editor.Copy();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndScrollView();
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUILayout.Space(5);
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
	        GUILayout.Space(10);
			GUILayout.EndVertical();
		}
		else if (mailScreenIndex == 1)
		{
			GUILayout.BeginVertical();
			GUILayout.Space(5);
			GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box");
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			GUILayout.Label(Language.getText("Mail", "Compose Mail")+":");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
			GUILayout.Space(5);
			Color background = GUI.backgroundColor;
			background.a = 0;
			GUI.backgroundColor = background;
			GUI.SetNextControlName("ComposeField");
			composeMailMessage = GUILayout.TextArea(composeMailMessage, GUILayout.ExpandWidth(true),GUILayout.ExpandHeight(true));
			// The compose area takes keyboard focus back every frame it loses it.
			if (GUI.GetNameOfFocusedControl() != "ComposeField")  GUI.FocusControl("ComposeField");
			GUI.backgroundColor = new Color(1,1,1);
			GUILayout.Space(4);
	        GUILayout.EndHorizontal();
		
			GUILayout.EndVertical();
	        GUILayout.Space(10);
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Space(10);
			GUILayout.BeginVertical();
			GUILayout.Space(5);
			GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box");
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.Width(Screen.width * 0.2f));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			GUILayout.Label(Language.getText("Mail", "To")+":");
			GUILayout.EndHorizontal();
			GUILayout.Space(5);
			recipientScrollPosition = GUILayout.BeginScrollView(recipientScrollPosition,GUILayout.Width(Screen.width * 0.2f),GUILayout.MaxHeight(r.height));
			
			int i2=0;
			// Recipients are drawn from last to first, newest at the top. Walking backwards also
			// means RemoveAt(i) on the X button shifts only entries already drawn.
			for (int i = mailTo.length-1 ; i >=0 ; i--) 
			{
				if ( i2 % 2 == 0)
					GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
				else
					GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
				i2++;
                GUILayout.BeginHorizontal("Box", GUILayout.Width(Screen.width *0.2f));
				GUI.color = new Color(1,1,1,LobbyController.window_transition);
                GUILayout.Space(15);
				GUILayout.Label((mailTo[i] as Player).playerName);
				
				GUI.color = new Color(1, 0, 0,LobbyController.window_transition);
				GUILayout.FlexibleSpace(); 
				if (GUILayout.Button("X",GUI.skin.GetStyle("BorderedButton"), GUILayout.ExpandHeight(false)))
	                    mailTo.RemoveAt(i);
				GUI.color = new Color(1,1,1,LobbyController.window_transition);
                GUILayout.Space(15);
                GUILayout.EndHorizontal();
				
			}
				
			GUILayout.FlexibleSpace();  
			GUILayout.EndScrollView();
			GUILayout.Space(5);
			
			GUILayout.EndVertical();
	        GUILayout.Space(10);
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}
		GUILayout.Space(10);
		GUI.color = new Color(1, 1, 1, 0.7f*LobbyController.window_transition);
		// Sidebar buttons are 35 pixels narrower than the sidebar.
		int sideBarW = getSideBarWidth()-35;
		GUILayout.BeginHorizontal("Sidebar_R", GUILayout.Width(getSideBarWidth()), GUILayout.MaxHeight(r.height));
	
		GUILayout.Space(10);
		GUILayout.BeginVertical();
		GUI.color = Color.white;
		GUI.color = new Color(1, 1, 1, LobbyController.window_transition);
		GUILayout.Space(10);
		if (mailScreenIndex==0)
		{
			// Compose starts empty: the text and the recipients are both cleared.
			if (GUILayout.Button(Language.getText("Mail", "Compose"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			{
				composeMailMessage = string.Empty;
				mailTo.length = 0;
				mailScreenIndex=1;
			}
						
			GUILayout.Space(30);
			if (selectedMail != -1 && selectedMail < mailList.length)
			{
				mailMsg = mailList[selectedMail] as MailMessage;			
				if (mailMsg!=null)
				{

			        // Reply and Profile appear only for mail from a user; sender -1 has neither.
			        if ((mailList[selectedMail] as MailMessage).senderUserID != -1)
			        {
						
						if (GUILayout.Button(Language.getText("Mail", "Reply"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			            {
							mailMsg = mailList[selectedMail] as MailMessage;
			                // The reply quotes at most the first 200 characters of the original
			                // under an "In reply to" line; a 350-character message keeps its first
			                // 200.
			                string sentMessage = mailMsg.message;
			                if (sentMessage.Length > 200)
			                    sentMessage = sentMessage.Substring(0, 200);
			                
			                sentMessage = "\n\n" + Language.getText("Mail", "In reply to")+":\n" + sentMessage;
			                composeMail(mailMsg.senderUserID, mailMsg.senderName, sentMessage);
			            }
						GUILayout.Space(3);
			
			            if (GUILayout.Button(Language.getText("Mail", "Profile"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			                LobbyController.showProfile(mailMsg.senderUserID);
			            GUILayout.FlexibleSpace();
			        }
			
			        if (mailMsg.type == MailMessage.FRIEND_REQUEST)
			        {
						// Guests get no Accept or Deny buttons on a friend request.
						if (!LobbyController.isGuest)
						{
				            if (GUILayout.Button(Language.getText("Mail", "Accept"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
				            {
				                // Accepting hands the mail id and sender to the server and drops
				                // the mail from the list; the count is not touched because opening
				                // already marked it read.
				                MSConnectionClientSide.acceptRequest(mailMsg.id, mailMsg.senderUserID);
				                mailList.RemoveAt(selectedMail);
				                selectedMail  = -1;
				            }
							GUILayout.Space(3);
				            if (GUILayout.Button(Language.getText("Mail", "Deny"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
				            {
				                MSConnectionClientSide.deleteMail(mailMsg.id);
				                mailList.RemoveAt(selectedMail);
				                selectedMail  = -1;
				            }
						}
			        }
			        else if (mailMsg.type == MailMessage.COIN_GIFT)
			        {
			            // Coin gifts have only an Accept button; the gift is accepted through
			            // acceptGiftRequest and leaves the list.
			            if (GUILayout.Button(Language.getText("Mail", "Accept"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			            {
			                isAvail=false;
							if (mailMsg.attachment>=0)
							{
				                // Check if it is already owned
				                item = InventoryController.getItem(mailMsg.attachment);
				                if (item != null && !item.consumable)
								{
				                    GameControllerScript.displayMessageDialog(Language.getText("Mail", "You already have that item equipped!"));
									isAvail = true;
								}
				            }
			                // An already-owned non-consumable sets isAvail, so the gift is not
			                // accepted after the already-owned message is shown.
			                if (!isAvail)
			                {
			                    MSConnectionClientSide.acceptGiftRequest(mailMsg.id);
			                    mailList.RemoveAt(selectedMail);
			                    selectedMail  = -1;
			                }
			            }
			        }
			        else if (mailMsg.type == MailMessage.THANKSGIVING_ITEM_GIFT || mailMsg.type == MailMessage.THANKSGIVING_COIN_GIFT)
			        {
			            if (GUILayout.Button(Language.getText("Mail", "Accept"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			            {
			                isAvail=false;
							if (mailMsg.attachment>=0)
							{
				                // Check if it is already owned
				                item = InventoryController.getItem(mailMsg.attachment);
				                if (item != null && !item.consumable)
								{
				                    GameControllerScript.displayMessageDialog(Language.getText("Mail", "You already have that item equipped!"));
									isAvail = true;
								}
				            }
			                if (!isAvail)
			                {
			                    MSConnectionClientSide.acceptGiftRequest(mailMsg.id);
			                    mailList.RemoveAt(selectedMail);
			                    selectedMail  = -1;
			                }
			            }
						// Deny deletes the gift mail on the server and locally without accepting
						// it.
						GUILayout.Space(3);
		                if (GUILayout.Button(Language.getText("Mail", "Deny"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
		                {
		                    MSConnectionClientSide.deleteMail(mailMsg.id);
		                    mailList.RemoveAt(selectedMail);
		                    selectedMail  = -1;
		                }
			        }
					else if (mailMsg.type == MailMessage.CLAN_INVITATION && mailMsg.message != string.Empty)
			        {
			            // These buttons appear only after the body (the clan name) has arrived
			            // through getMail; accepting uses acceptRequest as a friend request does.
			            if (GUILayout.Button(Language.getText("Mail", "Accept"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			            {
			                MSConnectionClientSide.acceptRequest(mailMsg.id, mailMsg.senderUserID);
			                mailList.RemoveAt(selectedMail);
			                selectedMail  = -1;
			            }
						GUILayout.Space(3);
			            if (GUILayout.Button(Language.getText("Mail", "Deny"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			            {
			                MSConnectionClientSide.deleteMail(mailMsg.id);
			                mailList.RemoveAt(selectedMail);
			                selectedMail  = -1;
			            }
			        }
			        else
			        {
			            GUILayout.FlexibleSpace();
						// Plain messages can only be deleted here; an unread one also lowers the
						// unread count.
						if (GUILayout.Button(Language.getText("Delete"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			            {
			                MSConnectionClientSide.deleteMail(mailMsg.id);
			                if (!mailMsg.isRead)
							newMailCount--;
			                mailList.RemoveAt(selectedMail);
			            }
			        }
			    
				}
		   }
		}
		else
		{
			if (GUILayout.Button(Language.getText("Mail", "Send"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
			{
		        // With no recipients, Send opens the player list instead; in tab 4 a chosen player
		        // is added as a recipient (see OnGUI).
		        if (mailTo.length > 0)
		        {
		            // Mail must hold 1 to 1500 characters; otherwise a dialog explains why and
		            // nothing is sent.
		            if (composeMailMessage.Length > 1500)
		                GameControllerScript.displayMessageDialog(Language.getText("Messages", "Message cannot exceed 1500 characters!"));
		            else if (composeMailMessage.Length == 0)
		                GameControllerScript.displayMessageDialog(Language.getText("Messages", "Please enter a message to send."));
					else{
						
			            // One request per recipient, each with mail type 0, then the view goes
			            // back to the inbox.
			            foreach (Player m in mailTo)
			                MSConnectionClientSide.sendMailToPlayer(m.userID, 0, composeMailMessage);
			            mailScreenIndex=0;
					}
		        }
		        else
		            showSocialList  = true;
			}
			GUILayout.Space(3);
			if (GUILayout.Button(Language.getText("Cancel"),GUI.skin.GetStyle("BorderedButton"),GUILayout.Width(sideBarW) ))
	            mailScreenIndex=0;
			GUILayout.Space(15);
			// Opens the player list window, whose choice OnGUI adds to mailTo while lobby tab 4 is
			// open.
			if (GUILayout.Button(Language.getText("Mail", "Add Recipient")+"...",GUI.skin.GetStyle("BorderedButton"),GUILayout.MinWidth(sideBarW) ))
	            showSocialList  = true;
			
		}
		GUILayout.Space(10);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		
		
	}
	
	
	/// <summary>
	/// Starts a mail to a user known only by id and name, wrapping them in a new Player so mailTo
	/// keeps holding Players. It also switches the lobby to tab 4 and the mail header.
	/// </summary>
	public static void composeMail(int receipient, string receipientName, string message)
	{
		mailScreenIndex=1;
		LobbyController.tabIndex=4;
		composeMailMessage = message;
		mailTo.length = 0;
		// Player(-1) sets both userID and id to -1, so userID is overwritten with the recipient.
		Player p = new Player(-1);
		p.userID = receipient;
		p.playerName = receipientName;
		mailTo.Add(p);
		LobbyController.theInstance.viewController.setHeaderState("mail");
		
	}
	
	/// <summary>
	/// Starts a mail to p alone with the given text, replacing any recipients.
	/// </summary>
	public static void composeMail(Player p, string message)
	{
		mailScreenIndex=1;
		LobbyController.tabIndex=4;
		composeMailMessage = message;
		mailTo.length = 0;
		mailTo.Add(p);
		LobbyController.theInstance.viewController.setHeaderState("mail");
	}
	
	
	/// <summary>
	/// Modal list of players to pick from; it returns the player clicked this frame or null. The
	/// list follows socialTabIndex: friends for 1, clan members for 2, online players otherwise
	/// (which also clears offline chat partners).
	/// </summary>
	public static Player socialListWindow(string title)
	{
		Rect r = new Rect(Screen.width / 2 - 140, Screen.height * 0.3f - 129, 280, 430);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(title);
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 0.5f);
		GUILayout.BeginVertical("Box");
		GUI.color = Color.white;
		GUILayout.Space(2);
		GUI.skin.button.alignment = TextAnchor.MiddleLeft;
		socialScrollPosition = GUILayout.BeginScrollView(socialScrollPosition);
		Player playerChoice = null; 
		Array soclist = null;
		if (socialTabIndex == 1)
			soclist = friendList;
		else if (socialTabIndex == 2)
			soclist = ClanController.memberList;
		else
			soclist = getOnlinePlayers();
		
		if (soclist.length > 0)
		{

		
			Player p = null;
			for (int i=0; i < soclist.length; i++)
		    {
				if (i % 2 == 0)
					GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
				else
					GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
				
				p = soclist[i] as Player;
				GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
				GUI.color = new Color(1,1,1,LobbyController.window_transition);
				GUILayout.Space(2);
				
				if (GUILayout.Button(p.playerName, GUILayout.ExpandWidth(true)))
				{
				    showSocialList = false;
				    playerChoice = p;
				    // Picking a player also opens their profile, except while composing mail in
				    // tab 4, where the choice only becomes a recipient.
				    if (LobbyController.tabIndex != 4 || SocialController.mailScreenIndex!=1)
						LobbyController.showProfile(p.userID);

				}
				GUILayout.Space(2);
				GUILayout.EndHorizontal();
		    }
			
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndScrollView();
		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		GUILayout.Space(2);
		GUILayout.EndVertical();
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// The cancel button and a pending Escape close the list the same way.
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.Height(25), GUILayout.Width(100)) || SocialController.userCancelled())
		    showSocialList = false;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		// An invisible, empty button over the whole window rect takes clicks inside it that the
		// window's own controls leave.
		if (GUI.Button(r, string.Empty))
		{}
		GUI.color = Color.white;
		return playerChoice;
	}
	
	public static void recentPlayersWindow(string title)
	{
		Rect r = new Rect(Screen.width / 2 - 125, Screen.height * 0.3f - 105, 250, 350);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(title);
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 0.5f);
		GUILayout.BeginVertical("Box");
		GUI.color = Color.white;
		GUILayout.Space(2);
		GUI.skin.button.alignment = TextAnchor.MiddleLeft;
		socialScrollPosition = GUILayout.BeginScrollView(socialScrollPosition);
		
		Player playerChoice = null;
		int i;
		int i2 = 0;
		for (i = 0; i<SocialController.recentPlayersList.length; i++)
		{
			playerChoice = SocialController.recentPlayersList[i] as Player;
		    // Players marked requested are left out of the recent list.
		    if (!playerChoice.requested)
		    {
				if (i2 % 2 == 0)
					GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
				else
					GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
				i2++;
		        GUILayout.BeginHorizontal("Box");
				GUI.color = Color.white;
		        GUILayout.Space(2);
		        if (GUILayout.Button(playerChoice.playerName, GUILayout.ExpandWidth(true)))
		        {
		            showSocialList  = false;                
		            LobbyController.showProfile(playerChoice.userID);
		
		        }
		        GUILayout.Space(2);
		        GUILayout.EndHorizontal();
		    }
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndScrollView();
		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		GUILayout.Space(2);
		GUILayout.EndVertical();
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Done"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled())
		    showSocialList = false;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(10);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty))
		{}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Lets the player tick social-network friends and send invites to all ticked ones. The search
	/// text is findPlayerEntry, the same field the player search uses.
	/// </summary>
	public static void inviteWindow(string title)
	{
		Rect r = new Rect(Screen.width / 2 - 125, Screen.height * 0.3f - 105, 250, 350);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(title);
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
		GUI.Box(new Rect(10, 63, 230, 245),string.Empty);
		GUILayout.Space(15);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		GUI.SetNextControlName("friendSearchField");
		findPlayerEntry = GUILayout.TextField(findPlayerEntry,GUILayout.Width(180));
		if (GUI.GetNameOfFocusedControl() != "friendSearchField")  GUI.FocusControl("friendSearchField"); 
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		inviteScrollPosition = GUILayout.BeginScrollView(inviteScrollPosition);
		SN_Friend p = null;
		string chk = findPlayerEntry.ToLower();
		for (int i = 0; i < FBController.friends.length; i++) {
			p = FBController.friends[i] as SN_Friend;
		    // Ticked friends stay listed whatever the filter; the others must contain the search
		    // text, matched without regard to case.
		    if (p.requested || findPlayerEntry == string.Empty || p.name.ToLower().IndexOf(chk) >= 0)
		    {
		        GUILayout.BeginHorizontal();
		        // The toggle writes requested on the friend entry itself, which is what
		        // sendInvites is then called after.
		        p.requested = GUILayout.Toggle(p.requested, " " + p.name);
		        GUILayout.EndHorizontal();
		    }
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndScrollView();
		
		GUILayout.Space(3);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUILayout.MinWidth(100)) || SocialController.userCancelled())
		    showInviteList = false;
		// Closes first, then sends the invites for every ticked friend.
		if (GUILayout.Button(Language.getText("Friends", "Invite"), GUILayout.MinWidth(100)))
		{
		    showInviteList = false;
		    FBController.theInstance.sendInvites();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(10);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty))
		{}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Gamer id search. The request goes out on Find or Enter, and the first result that
	/// receivedPlayerSearchResults puts in playerSearchList opens that profile and closes the
	/// window.
	/// </summary>
	public static void findPlayersWindow(string title)
	{
		Rect r = new Rect(Screen.width / 2 - 170, Screen.height * 0.4f - 150, 340, 170);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(title);
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);

		GUILayout.BeginHorizontal();
		GUILayout.Space(20);
		GUILayout.Label(Language.getText("Profile", "Gamer ID")+":" ,GUILayout.ExpandWidth(false));
		GUILayout.Space(5);
		GUI.SetNextControlName("playerSearchField");
		findPlayerEntry = GUILayout.TextField(findPlayerEntry, GUILayout.ExpandWidth(true));
		if (GUI.GetNameOfFocusedControl() != "playerSearchField") GUI.FocusControl("playerSearchField"); 
		GUILayout.Space(20);
		GUILayout.EndHorizontal();
		Player p1 = null;
		int i;
		// Results arrive later, so this check runs every frame; the list is emptied before the
		// profile opens, so only one profile opens.
		for ( i = 0; i < playerSearchList.length; i++)
		{
			p1 = playerSearchList[i] as Player;
			if (p1!=null)
			{
		        playerSearchList.length=0;
		        showPlayerSearchWindow =false;
		        LobbyController.showProfile(p1.userID);
				break;
			}
		}
		
		GUILayout.Space(30);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"),GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled())
		{
		  playerSearchList.length=0;
		  showPlayerSearchWindow=false;
		}
		GUILayout.Space(5);
		// Enter (through clickDefault) works like the Find button; the anti-flood check runs only
		// for a non-empty entry.
		if (GUILayout.Button(Language.getText("Friends", "Find"),GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.clickDefault())
		{
		    if (findPlayerEntry != string.Empty && MSConnectionClientSide.checkAntiFlood() )
		    {
		        // The prefix's length is cut off the front before the search, and an entry no
		        // longer than the prefix sends nothing. For example, with a 2-character prefix, a
		        // 7-character entry sends its last 5 characters. The field and results are cleared
		        // either way.
		        if (findPlayerEntry.Length>FeatureManager.gamerIDPrefix.Length)
		        	MSConnectionClientSide.findPlayer(findPlayerEntry.Substring(FeatureManager.gamerIDPrefix.Length,findPlayerEntry.Length-FeatureManager.gamerIDPrefix.Length));
		        findPlayerEntry = string.Empty;
				playerSearchList.length=0;
		    }
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(25);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty))
		{}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Draws the chat panel and the member list for the friend, clan or online tab, and sends what
	/// the user typed. Chat lines come from the private partner's messages, the friend log or the
	/// clan log. The list shows online rows, then pending clan members for captains and admins,
	/// then offline rows. Each row gets a context menu handled by friendMenuCallBack.
	/// </summary>
	public static void friendsWindow(Rect r)
	{
		// Marks that a text field is in use while this window draws.
		GameControllerScript.isTextInput = true;
		int mouseoverPlayer=-1;	
		Rect lastr;
		Rect r2;
		int i;
		// Private chat takes over the chat panel while the current tab has a partner.
		Player p1 = getPrivateChatUser();
		
		Array friends = null;
		if (socialTabIndex == 1)
			friends= friendList;
		else if (socialTabIndex == 2)
			friends= ClanController.memberList;
		else
			friends = getOnlinePlayers();
			
		string[] gameOptions=null;
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width), GUILayout.Height(r.height));
		
		GUILayout.BeginVertical();
		GUILayout.Space(1);
		// On the clan tab the clan header with its toolbar sits above the chat.
		if (socialTabIndex == 2)
			drawClanTab(r);
		
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(10);		
		GUILayout.BeginVertical();
		GUILayout.Space(5);
		GUI.color = new Color(0, 0, 0, 0.8f*LobbyController.window_transition);
		GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
		GUI.color = new Color(1,1,1,LobbyController.window_transition);
		GUILayout.Space(10);
		if (p1!=null)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(p1.playerName);
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(Language.getText("Exit"), GUI.skin.GetStyle("BorderedButton")))
				setPrivateChatUser( null);
			GUILayout.EndHorizontal();
		}
		else if (socialTabIndex == 2)
		{
			GUILayout.Label( Language.getText("Friends", "Clan Chat"));
		}
		else
		{
			GUILayout.Label( Language.getText("Friends", "Friend Chat"));
		}

		GUILayout.EndHorizontal();
		GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
		GUILayout.BeginHorizontal("Box");
		GUI.color = new Color(1,1,1,LobbyController.window_transition);
		GUILayout.Space(5);
		GUILayout.BeginVertical();
		GUILayout.Space(5);
		
		Array chatMsgs;
		if (p1!=null)
		{
			chatMsgs = p1.messages;
			// Opening a conversation takes its unread count off the private total, never below 0,
			// and clears it on both the friend entry and the clan-member entry. One user can have
			// a Player object in each list.
			newPrivateMessages-=p1.newMessageCount;
			if (newPrivateMessages<0) newPrivateMessages=0;
			p1.newMessageCount=0;
			Player clanMember = ClanController.getMember(p1.userID);
			if (clanMember!=null)
				clanMember.newMessageCount = 0;
			privateChatScroll = GUILayout.BeginScrollView(privateChatScroll, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		}
		else if (socialTabIndex == 1)
		{
			// Showing the friend log clears its unread counter; the clan branch below does the
			// same with ClanController's counter.
			chatMsgs = messageList;
			newChatMessages=0;
			chatScroll = GUILayout.BeginScrollView(chatScroll, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		}
		else
		{
			
			chatMsgs = ClanController.messageList;
			ClanController.newChatMessages=0;
			ClanController.chatScroll = GUILayout.BeginScrollView(ClanController.chatScroll, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		}
			
		Message curChatMessage = null;
		// Sum of the drawn line heights, compared on Repaint with the previous frame's value to
		// find new lines.
		int contentHeight = 0;
		GUI.skin.label.wordWrap=true;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		for (i = 0; i < chatMsgs.length; i++)
		{
			GUILayout.BeginHorizontal();
			curChatMessage = chatMsgs[i] as Message;
			// A line with empty text is a status notice and shows only its name, in green.
			if (curChatMessage.text == string.Empty)
			{
				GUI.color = new Color(0, 1f, 0f,0.7f*LobbyController.window_transition);
		        GUILayout.Label(curChatMessage.name);
			}
			else
			{
				// System lines (sender -1) have a green name and yellow text; others have a grey
				// name and white text.
				if (curChatMessage.sendID == -1)
					GUI.color = new Color(0, 1f, 0f,0.65f*LobbyController.window_transition);
				else
					GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);
			    GUILayout.Label(curChatMessage.name+":");
				GUILayout.Space(5);
				if (curChatMessage.sendID == -1)
				{
					Color systemColor = Color.yellow;
					systemColor.a = 0.8f*LobbyController.window_transition;
					GUI.color = systemColor;
				}
				else
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
				// The text takes 60% of the panel width, and its height is computed for that width
				// so long lines wrap rather than clip.
				GUILayout.Label(curChatMessage.text,GUILayout.Width(r.width * 0.6f),GUILayout.Height(GUI.skin.label.CalcHeight(new GUIContent(curChatMessage.text), r.width * 0.6f)));
			}
			
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			lastr=GUILayoutUtility.GetLastRect();
			contentHeight = (int)(contentHeight + lastr.height);
		}
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.wordWrap=false;
		GUILayout.EndScrollView();
		// When the content grew since the last Repaint, the scroll moves down by the growth plus
		// 15 scaled pixels, to follow new lines. For example, a height change from 400 to 430 at
		// scale 1 moves it 45.
		if (Event.current.type == EventType.Repaint) 
		{
			if (p1!=null)
			{
				if (contentHeight > privateChatHeight)
				{
					privateChatScroll.y += (contentHeight - privateChatHeight);
					privateChatScroll.y += 15* LobbyController.scaleRatio;
				}
				privateChatHeight = contentHeight;
			}
			else if (socialTabIndex == 1)
			{
				if (contentHeight > chatHeight)
				{
					chatScroll.y += (contentHeight - chatHeight);
					chatScroll.y += 15* LobbyController.scaleRatio;
				}
				chatHeight = contentHeight;
			}
			else
			{
				if (contentHeight > ClanController.chatHeight)
				{
					ClanController.chatScroll.y += (contentHeight - ClanController.chatHeight);
					ClanController.chatScroll.y += 15* LobbyController.scaleRatio;
				}
				ClanController.chatHeight = contentHeight;
			}
		}
		
		// For role above 0, a click on the chat area copies the whole log as "name: text" lines
		// (name alone for notices) to the clipboard.
		if (LobbyController.role>0)
		{
			lastr = GUILayoutUtility.GetLastRect();
			if (GUI.Button(lastr,string.Empty,GUIStyle.none))
			{
				string copy = null;
				TextEditor editor = new TextEditor();
					
				
				for (i = 0; i < chatMsgs.length; i++)
				{
					curChatMessage = chatMsgs[i] as Message;
					if (curChatMessage.text != string.Empty)
						copy = copy + curChatMessage.name+": "+curChatMessage.text+"\n";
					else
						copy = copy + curChatMessage.name+"\n";
				}
		        if (copy!=null && copy != string.Empty)
		        {	
					editor = new TextEditor();
			        editor.text=copy;
			        editor.SelectAll();
			        editor.Copy();
			    }
				
			}
		}
		GUILayout.BeginHorizontal();
		GUI.SetNextControlName("friendChatEntry");
		// The chat field takes focus when it does not have it, unless the list's search field has
		// it or a dialog is up.
		if (GUI.enabled && !SocialController.theInstance.dialogsVisible())
		{
			if (GUI.GetNameOfFocusedControl() != "friendChatEntry" && GUI.GetNameOfFocusedControl() != "friendSearchEntry")  GUIControl.FocusControl("friendChatEntry"); 
		}
									
									
		// During the window transition the field is drawn but its returned text is not stored, so
		// typing has no effect.
		if (!(LobbyController.window_transition < 1))
			chatEntry = GUILayout.TextField(chatEntry, GUILayout.Width(r.width * 0.75f-120*LobbyController.scaleRatio));
		else
			GUILayout.TextField(chatEntry, GUILayout.Width(r.width * 0.75f-120*LobbyController.scaleRatio));
		
		// The chat field's TextEditor is read by keyboard control id. When focus has just come
		// back, the saved caret and selection are put back; otherwise they are saved for later.
		if (GUI.GetNameOfFocusedControl() == "friendChatEntry") {
			
			TextEditor editor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
			if (GUI.GetNameOfFocusedControl() != SocialController.theInstance.lastFocusedControl) {
				editor.cursorIndex = theInstance.lastTextPosition;
				editor.selectIndex = theInstance.lastTextSelectPosition;
			} else {
				theInstance.lastTextPosition = editor.cursorIndex;
				theInstance.lastTextSelectPosition = editor.selectIndex;
			}
			
		}
		
		// Stored after the caret handling so the next frame can tell whether focus has just come
		// back.
		theInstance.lastFocusedControl = GUI.GetNameOfFocusedControl();
		
		GUILayout.Space(5);
		// Send uses the same flag as Enter, so both go through the send block at the end of this
		// method.
		if (GUILayout.Button("Send",GUI.skin.GetStyle("BorderedButton"), GUILayout.ExpandWidth(true)))
			isChatInput=true;
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		
		GUILayout.EndVertical();
		
		GUILayout.Space(5);
		GUILayout.EndHorizontal();
		GUILayout.Space(10);
	
		GUILayout.EndVertical();
		
	        GUILayout.Space(10);
		
		GUILayout.BeginVertical(GUILayout.Width(r.width * 0.25f));
		GUILayout.Space(5);
		GUI.color = new Color(0, 0, 0, 0.8f*LobbyController.window_transition);
		GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
		GUI.color = new Color(1,1,1,LobbyController.window_transition);
		GUILayout.Space(10);
	
		if (socialTabIndex == 1)
			GUILayout.Label( Language.getText("Menu", "Friends"));
		else if (socialTabIndex == 2)
			GUILayout.Label( Language.getText("Friends", "Members"));
			
		GUILayout.FlexibleSpace();
		// Add opens the player search; Recent, only on the friend tab, opens the recent players
		// list through OnGUI.
		if (GUILayout.Button("+"+Language.getText("Friends", "Add"), GUI.skin.GetStyle("BorderedButton")))
			showPlayerSearchWindow = true;
			
		if (socialTabIndex == 1){
			GUILayout.Space(10);
			if (GUILayout.Button("+"+Language.getText("Friends", "Recent"), GUI.skin.GetStyle("BorderedButton")))
				showSocialList = true;
		}
		
		GUILayout.EndHorizontal();
		GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
		GUILayout.BeginVertical("Box");
		GUI.color = new Color(1,1,1,LobbyController.window_transition);
		GUI.SetNextControlName("friendSearchEntry");
		friendSearchEntry = GUILayout.TextField(friendSearchEntry, GUILayout.ExpandWidth(true));
		friendsListScroll = GUILayout.BeginScrollView(friendsListScroll, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		
		// The list uses a font 2 points smaller; it is put back after the scroll view.
		GUI.skin.label.fontSize -= 2;
		
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(5);
		GUILayout.BeginVertical();
		int contH;
		int i2=0;
		// All three row passes walk the list from its end. i2 carries on across passes so the
		// stripes alternate over the whole list.
		for (i = friends.length-1; i>=0 ; i--) 
		{
			Player p = friends[i] as Player;
			
			if (p.isOnline)
			{
		        // Tab 3 lists only players with private messages or the open chat partner; the
		        // other tabs list every online entry.
		        if (socialTabIndex != 3 || p.messages.length>0 || (p1!=null && p.userID == p1.userID))
		        {
		            // Filter on name
		            if (friendSearchEntry == string.Empty || p.playerName.ToLower().Contains( friendSearchEntry.ToLower()))
		            {
		                if (p1!=null && p1.userID == p.userID)	           
		                	GUI.color = LobbyController.getSelectionColor();        
						else if (hoverOverPlayer == i) 
							GUI.color = new Color(1, 1, 1, 0.1f*LobbyController.window_transition);
						else if (i2 % 2 == 0)
							GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
						else
							GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
						i2++;
						contH = (int)GUI.skin.label.CalcHeight(new GUIContent(p.playerName+"()"), Screen.width);
		                GUILayout.BeginHorizontal("Box", GUILayout.Height(contH));
						// The status dot is green for a player in a game, blue when that game is
						// on map 14, and white otherwise.
						if (p.activeGame!=null)		
							if (p.activeGame.map==14)			
								GUI.color = new Color(0, 0,1,LobbyController.window_transition);
							else
								GUI.color = new Color(0, 1,0,LobbyController.window_transition);
						else
							GUI.color = new Color(1, 1,1,LobbyController.window_transition);
						GUILayout.BeginVertical();
						GUILayout.FlexibleSpace();
		                GUILayout.Label(theInstance.onlineStatusIcon,GUILayout.Width(contH),GUILayout.Height(contH));
						GUILayout.FlexibleSpace();
						GUILayout.EndVertical();
						GUI.color = new Color(1,1,1,LobbyController.window_transition);
		                // Name colour: selection colour for the open partner, green for the clan
		                // captain, yellow for an admin, white for others.
		                if (p1!=null && p1.userID == p.userID)	           
		                		GUI.color = LobbyController.getSelectionTextColor();            
		                else if (p.role == ClanController.ROLE_CAPTAIN)	           
		                		GUI.color = new Color(0, 1f, 0f,LobbyController.window_transition);              
		                else if (p.role == ClanController.ROLE_ADMIN)	           
		                {	
		                		Color adminColor = Color.yellow;
		                		adminColor.a = LobbyController.window_transition;
		                		GUI.color = adminColor;
		                }   
						else
							GUI.color = new Color(1,1,1,LobbyController.window_transition);	
		                GUILayout.Label(p.playerName);
		                GUI.color = new Color(1,1,1,LobbyController.window_transition);
		                GUILayout.FlexibleSpace();
		                GUILayout.BeginVertical();
						// A muted player gets the muted icon, and unread private messages show as
						// a count in brackets.
						if (!p.enabled){
							GUILayout.FlexibleSpace();
							GUILayout.Label(theInstance.mutedIcon,GUILayout.Width(22*LobbyController.scaleRatio),GUILayout.Height(22*LobbyController.scaleRatio));
							GUILayout.FlexibleSpace();
						}
						GUILayout.EndVertical();
		                if (p.newMessageCount > 0)
		                    GUILayout.Label("(" + p.newMessageCount + ")");
		
		                GUILayout.EndHorizontal();
		                r2=GUILayoutUtility.GetLastRect();
		                if (Event.current.type == EventType.Repaint && r2.Contains(Event.current.mousePosition) && !MenuController.isVisible())
		                    mouseoverPlayer = i;
		                
		                // Recorded before the Repaint block below can open a menu; the left click
		                // acts only if no menu was showing before or after.
		                bool canClick = MenuController.isVisible();
						
						// Menus are registered on Repaint only, when row rects hold their final
						// places. Each gets the row rect, the Player and friendMenuCallBack, which
						// casts the object back to Player.
						if (Event.current.type == EventType.Repaint)
						{
							string muteOption = p.enabled ? "Mute" : "Unmute";
							// Joining is offered for a player in a game, except a game on map 14
							// while LobbyController.theInstance.baseCamp is false.
							bool canJoin = p.activeGame!=null && (LobbyController.theInstance.baseCamp || p.activeGame.map != 14);
							// The friend tab always allows remove. On clan tabs captains can
							// promote, demote and kick anyone but the captain, admins can kick
							// plain members, and others get the shared options only.
							if(socialTabIndex == 1)
							{
								if (canJoin)
				                    gameOptions = new string[]{"Join Game", "View Profile", "Private Message", "Send Mail", muteOption, "Remove Friend"};
								else
				                    gameOptions = new string[]{"View Profile", "Private Message", "Send Mail", muteOption, "Remove Friend"};
							}
			                else if (ClanController.role == ClanController.ROLE_CAPTAIN && p.role != ClanController.ROLE_CAPTAIN)
			                {
			                	string adminOption = (p.role == ClanController.ROLE_ADMIN ? "Demote Admin" : "Promote to Admin");
			                	if (canJoin)
				                    gameOptions = new string[]{"Join Game", "View Profile", "Private Message", "Send Mail", muteOption, adminOption, "Kick from Clan"};
				                else
				                	gameOptions = new string[]{"View Profile", "Private Message", "Send Mail", muteOption, adminOption, "Kick from Clan"};
			                }
			                else if (ClanController.role == ClanController.ROLE_ADMIN && p.role != ClanController.ROLE_CAPTAIN && p.role != ClanController.ROLE_ADMIN)
			                {
			                	if (canJoin)
				                    gameOptions = new string[]{"Join Game", "Private Message", "View Profile", "Send Mail", muteOption, "Kick from Clan"};
				                else
				                	gameOptions = new string[]{"View Profile", "Private Message", "Send Mail", muteOption, "Kick from Clan"};
			                }
			                else
			                {
			                	if (canJoin)
				                    gameOptions = new string[]{"Join Game", "View Profile", "Private Message", "Send Mail", muteOption};
				                else
				                	gameOptions = new string[]{"View Profile", "Private Message", "Send Mail", muteOption};
			                }
			                
			                // A game on map 14 is offered as Join Base Camp; friendMenuCallBack
			                // joins the same way for both labels.
			                if (p.activeGame!=null && p.activeGame.map == 14)
			                {
								if (gameOptions[0]=="Join Game")
			                		gameOptions[0]="Join Base Camp";
			                	if (gameOptions[1]=="Join Game")
			                		gameOptions[1]="Join Base Camp";
			                		
			                }
			                if (!theInstance.dialogsVisible())
			                	MenuController.open(-1,r2, gameOptions, -1, ClickMode.RightClick, p, theInstance.friendMenuCallBack);
			            }
		                
		                GUI.color = new Color(1,1,1,0);
		                // A left click on the row opens a private chat with the player, or closes
		                // it when that player is already the partner.
		                if (GUI.Button(r2, string.Empty) && !canClick && !MenuController.isVisible() && Event.current.button == 0)
		                {
		                    if (p1 == null || p1.userID != p.userID)
		                        setPrivateChatUser(getPlayer(p.userID));
		                    else
		                        setPrivateChatUser(null);
		                }
						GUI.color = new Color(1,1,1,LobbyController.window_transition);
		            }
		        }
		    }
		}
		// Captains and admins also see pending members (ROLE_UNAPPROVED) in dark red with View
		// Profile, Send Mail, Approve and Deny; this pass does not test the online flag.
		if (ClanController.role == ClanController.ROLE_CAPTAIN || ClanController.role == ClanController.ROLE_ADMIN){
		GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);
		for ( i = friends.length-1; i>=0 ; i--) 
		{
			Player p = friends[i] as Player;
				if (p.role == ClanController.ROLE_UNAPPROVED)
				{
		            // Filter on name
		            if (friendSearchEntry == string.Empty || p.playerName.ToLower().Contains( friendSearchEntry.ToLower()))
		            {
		                if (hoverOverPlayer == i) 
							GUI.color = new Color(1, 1, 1, 0.1f*LobbyController.window_transition);
						else if (i2 % 2 == 0)
							GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
						else
							GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
						i2++;
						contH = (int)GUI.skin.label.CalcHeight(new GUIContent(p.playerName+"()"), Screen.width);
		                GUILayout.BeginHorizontal("Box", GUILayout.Height(contH));
						GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);
						GUI.color = new Color(0.5f,0,0,LobbyController.window_transition);
						GUILayout.BeginVertical();
						GUILayout.FlexibleSpace();
		                GUILayout.Label(theInstance.onlineStatusIcon,GUILayout.Width(contH),GUILayout.Height(contH));
						GUILayout.FlexibleSpace();
						GUILayout.EndVertical();
						
						GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);
						GUILayout.Label(p.playerName);
		                GUI.color = new Color(1,1,1,LobbyController.window_transition);
		                GUILayout.FlexibleSpace();
		                GUILayout.Space(5);
		                GUILayout.EndHorizontal();
		                r2=GUILayoutUtility.GetLastRect();
		                if (Event.current.type == EventType.Repaint)
						{
							if (r2.Contains(Event.current.mousePosition) && !MenuController.isVisible())
		                    	mouseoverPlayer = i;
		                
		
			                gameOptions = new string[]{"View Profile", "Send Mail", "Approve", "Deny"};
		                
			                if (!theInstance.dialogsVisible())
								MenuController.open(-1,r2, gameOptions, -1, ClickMode.Both, p, theInstance.friendMenuCallBack);
						}
		            }
		        }
		}
			}
		
		
		for (i = friends.length-1; i>=0 ; i--) 
		{
			
			Player p2 = friends[i] as Player;
			// Offline rows leave out pending members, which the pass above shows to captains and
			// admins.
			if (!p2.isOnline && p2.role != ClanController.ROLE_UNAPPROVED)
			{
		        // Filter on name
		        if (friendSearchEntry == string.Empty || p2.playerName.ToLower().Contains( friendSearchEntry.ToLower()))
				{
					
					if (hoverOverPlayer == i) 
						GUI.color = new Color(1, 1, 1, 0.1f*LobbyController.window_transition);
					else if (i2 % 2 == 0)
						GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
					else
						GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
					i2++;
					contH = (int)GUI.skin.label.CalcHeight(new GUIContent(p2.playerName+"()"), Screen.width);
					GUILayout.BeginHorizontal("Box", GUILayout.Height(contH));
					GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);
					GUILayout.BeginVertical();
						GUILayout.FlexibleSpace();
		                GUILayout.Label(theInstance.offlineStatusIcon,GUILayout.Width(contH),GUILayout.Height(contH));
						GUILayout.FlexibleSpace();
						GUILayout.EndVertical();
					
					if (p2.role == ClanController.ROLE_CAPTAIN)	           
		                		GUI.color = new Color(0, 0.6f, 0f,LobbyController.window_transition);              
		                else if (p2.role == ClanController.ROLE_ADMIN)	           
		                {	
		                		Color adminColor = Color.yellow;
		                		adminColor.a = LobbyController.window_transition*0.6f;
		                		GUI.color = adminColor;
		                }   
						else
							GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);	
		                GUILayout.Label(p2.playerName);
						
		                GUI.color = new Color(1,1,1,LobbyController.window_transition);
		                GUILayout.FlexibleSpace();
		                GUILayout.EndHorizontal();
		                r2=GUILayoutUtility.GetLastRect();
		                if (Event.current.type == EventType.Repaint && r2.Contains(Event.current.mousePosition) && !MenuController.isVisible())
		                    mouseoverPlayer = i;
		
						// Offline players get no join, private message or mute options; the clan
						// role rules match those of the online rows.
						if (Event.current.type == EventType.Repaint)
						{
			                if(socialTabIndex == 1)
			                    gameOptions = new string[]{"View Profile", "Send Mail", "Remove Friend"};
			                else if (ClanController.role == ClanController.ROLE_CAPTAIN && p2.role != ClanController.ROLE_CAPTAIN)
			                {
			                	if (p2.role == ClanController.ROLE_ADMIN)
			                		gameOptions = new string[]{"View Profile", "Send Mail", "Demote Admin", "Kick from Clan"};
			                	else
			                		gameOptions = new string[]{"View Profile", "Send Mail", "Promote to Admin", "Kick from Clan"};
			                }
			                else if (ClanController.role == ClanController.ROLE_ADMIN && p2.role != ClanController.ROLE_CAPTAIN && p2.role != ClanController.ROLE_ADMIN)
			                	gameOptions = new string[]{"View Profile", "Send Mail", "Kick from Clan"};
							else
			                	gameOptions = new string[]{"View Profile", "Send Mail"};
			                
			                if (!theInstance.dialogsVisible())
			                	MenuController.open(-1,r2, gameOptions, -1, ClickMode.Both, p2, theInstance.friendMenuCallBack);
						}
		
						GUI.color = new Color(1,1,1,LobbyController.window_transition);
						
		        }
		    }
		}
		// With eight or fewer list entries, social-network friends follow, each with an Invite
		// button until invited. The name filter here matches case-sensitively.
		if (friends.length<=8)
		{
			SN_Friend p = null;
			for (i = FBController.friends.length-1; i>=0 ; i--) 
			{
			
				p = FBController.friends[i] as SN_Friend;
			    if (friendSearchEntry == string.Empty || p.name.Contains( friendSearchEntry))
			    {
					GUILayout.BeginHorizontal();
					GUI.color = new Color(0.6f,0.6f,0.6f,LobbyController.window_transition);

			        GUILayout.Label(p.name);
			        GUILayout.FlexibleSpace();
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
			        // Marking requested first hides the button at once, so one click sends one
			        // invite.
			        if (!p.requested)
						if (GUILayout.Button(Language.getText("Friends", "Invite")))
						{
			            	p.requested = true;
							FBController.theInstance.sendInvite(p);
						}
					GUILayout.Space(10);
			        GUILayout.EndHorizontal();
			    }
			}
		}
		GUI.color = new Color(1,1,1,LobbyController.window_transition);
		GUILayout.EndVertical();
		GUILayout.Space(5);
		
		GUILayout.EndHorizontal();
		
	        GUI.skin.label.fontSize += 2;
		GUILayout.EndScrollView();
		if (Event.current.type == EventType.Repaint)
			hoverOverPlayer = mouseoverPlayer;
		
		// The open context menu closes when the mouse leaves the list's scroll view on a Repaint.
		if (Event.current.type == EventType.Repaint)
			if (!GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
				MenuController.close();
		
		GUILayout.EndVertical();
        GUILayout.Space(10);
		GUILayout.EndVertical();
		
		GUILayout.Space(10);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		GUILayout.EndHorizontal();
		// The typed line goes out only on Repaint, while logged in, and after the anti-flood
		// check. checkChatInput clears the flag before that check, so a line flagged when the
		// check fails is not sent.
		if (Event.current.type == EventType.Repaint && LobbyController.isLoggedIn && checkChatInput() && MSConnectionClientSide.checkAntiFlood())
		{
			// While the player search window is open with text, the flagged input searches with
			// the entry as typed instead of sending chat.
			if (showPlayerSearchWindow == true && findPlayerEntry != string.Empty)
			  {
			    MSConnectionClientSide.findPlayer(findPlayerEntry);
			    findPlayerEntry = string.Empty;
			    playerSearchList.length=0;
			  }
			  else if (socialTabIndex != 0 && chatEntry != string.Empty)
			  {
			    // Chat lines are cut to 200 characters; a 250-character entry sends its first 200.
			    if (chatEntry.Length > 200)
			        chatEntry = chatEntry.Substring(0, 200);
				// Sending to a muted partner unmutes them locally. The line is echoed as You in
				// the private log and, on a match client, in the in-game chat in pink.
				if (p1!=null){
					if (!p1.enabled) p1.enabled = true;
					
					MSConnectionClientSide.sendMessageToPlayer(p1.userID, MSLogicProtocol.MSG_PRIVATE, chatEntry);
					theInstance.printPrivateChat(Language.getText("Friends", "You"), chatEntry);
					if (NetworkFunctions.network.isClient)
						NetworkChatScript.theInstance.printChat(Language.getText("Friends", "You"), chatEntry, new Color(1f, 0.7f, 0.7f));
				}
			    else if (socialTabIndex == 1)
			    {
			        // Friend chat goes to everyone in friendList and is echoed in the friend log
			        // and, on a match client, in grey.
			        MSConnectionClientSide.sendChatToPlayers(friendList, chatEntry);
			        theInstance.printChat(Language.getText("Friends", "You"), chatEntry);
					if (NetworkFunctions.network.isClient)
			        	NetworkChatScript.theInstance.printChat(Language.getText("Friends", "You"), chatEntry, new Color(0.7f, 0.7f, 0.7f));
			    }
				else
				{
					// Any other tab sends to the clan and echoes through ClanController and, on a
					// match client, in light blue.
					ClanController.sendChatToMembers(chatEntry);
			        ClanController.theInstance.printChat(Language.getText("Friends", "You"), chatEntry);
					
			        if (NetworkFunctions.network.isClient)
						NetworkChatScript.theInstance.printChat(Language.getText("Friends", "You"), chatEntry, new Color(0.53f, 0.81f, 1f));
				}
			    	
			    // The field is cleared only after a line was sent.
			    chatEntry = string.Empty;
			  }
		}
		
	}
	
	// **** CLANS
	
	public static void clanWindow(Rect r)
	{
		// Without a clan (or its connection) only the join and create buttons show, or a notice
		// for guests.
		if (!hasClan())
		{
			
			GUILayout.BeginVertical(GUILayout.Width(Screen.width), GUILayout.Height(r.height));
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUI.skin.button.fontSize += 5;
			if (!LobbyController.isGuest)
			{
				if (GUILayout.Button(Language.getText("Friends","Join Clan"),GUI.skin.GetStyle("BorderedButton")))
				    showClanList = true;
				GUILayout.Space(30);
				if (GUILayout.Button(Language.getText("Friends","Create Clan"),GUI.skin.GetStyle("BorderedButton")))
				    showCreateClanWin = true;
			}
			else
		        GUILayout.Label(Language.getText("Friends", "Guests cannot join or create clans!"));
			GUI.skin.button.fontSize -= 5;
	        GUILayout.FlexibleSpace();
	        GUILayout.EndHorizontal();
	        GUILayout.FlexibleSpace();
			GUILayout.FlexibleSpace();
	        GUILayout.EndVertical();
		}
		else
		{
			
			// Tab 1 hands the whole area to friendsWindow, which draws the clan header itself when
			// socialTabIndex is 2. The vertical group here opens only for the posts view.
			if (clanTabIndex != 1)
			{
				GUILayout.BeginVertical(GUILayout.Width(Screen.width), GUILayout.Height(r.height));
				GUILayout.Space(1);
				drawClanTab(r);
						
				GUILayout.Space(5);
			}
			if (clanTabIndex == 1) 
			{
				friendsWindow(r);
				return;
			}
		
			bool mouseOverPost = true;
			bool canClosePopup = false;
			Player p1 = null;
			int i;
		
			Posting curPost=null;
			
			GUILayout.BeginHorizontal();
			GUILayout.Space(10);
			GUI.color = new Color(0, 0, 0, 0.4f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box", GUILayout.Width(r.width * 0.25f));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			GUILayout.Label(Language.getText("Friends", "Posts"));
			GUILayout.EndHorizontal();
			
			GUILayout.Space(4);
			newsScroll = GUILayout.BeginScrollView(newsScroll);
			GUILayout.BeginHorizontal();
			GUILayout.Space(4); 
			GUILayout.BeginVertical();
			// Posts are listed from last to first, newest at the top; i stays the index in
			// ClanController.postings.
			for (i = ClanController.postings.length-1; i >= 0 ; i--)
			{
				curPost = ClanController.postings[i] as Posting;
				
				
				if (selectedPost == i) 
				{
					GUI.color = LobbyController.getSelectionColor();				                   
				} 
				else if (mouseOver == i)
					GUI.color = new Color(1, 1, 1, 0.1f*LobbyController.window_transition);
				else if (i % 2 == 0)
					GUI.color = new Color(1, 1, 1, 0.02f*LobbyController.window_transition);
				else
					GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
				
		        GUILayout.BeginVertical("Box", GUILayout.ExpandWidth(true));
		        GUILayout.BeginHorizontal();
		        GUILayout.Space(5);
		        if (selectedPost == i) 
				{
					GUI.color = LobbyController.getSelectionTextColor();				                   
				} 
				else GUI.color = new Color(1,1,1,LobbyController.window_transition);
		        
				GUILayout.Label(curPost.subject);
				GUI.color = new Color(1,1,1,LobbyController.window_transition);
		        GUILayout.EndHorizontal();
		        GUILayout.EndVertical();
		
		        // A left mouse-up over a post row selects it and scrolls its content back to the
		        // top; the row also becomes the hovered one.
		        if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) )
		        {
					if (!canClosePopup)
					{
		       			 if (Event.current.type == EventType.MouseUp && Event.current.button == 0 && Event.current.isMouse  )
		       			 {
		       			 	selectedPost = i;
							newsContentScrollPosition = Vector2.zero;
						 }	
					}
					mouseOver = i;			
					mouseOverPost = false;
		        }
		    	
		    }
			// No row under the mouse this frame clears the hover, on Repaint only.
			if (Event.current.type == EventType.Repaint) 
		    {
		        if (mouseOverPost )
		            mouseOver = -1;
		    }
		    GUILayout.FlexibleSpace();
		    GUILayout.EndVertical();
			GUILayout.Space(4);
			GUILayout.EndHorizontal();
			GUILayout.EndScrollView();
			
			
			
			GUILayout.Space(2);
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			
			GUILayout.BeginVertical("Box");
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			
			GUILayout.Space(2);
			
			GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(Language.getText("Friends","New Post"), GUI.skin.GetStyle("BorderedButton")))
			    showNewPostWin = true; 
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(2);
			
			GUILayout.EndVertical();
			
			GUILayout.EndVertical();
				GUILayout.Space(10);
			// With no post selected, the last (newest) one opens by default.
			if (selectedPost == -1 && ClanController.postings.length > 0)
	            selectedPost = ClanController.postings.length - 1; 
				
				
			if (selectedPost >= 0 && selectedPost < ClanController.postings.length)
				curPost = ClanController.postings[selectedPost] as Posting;
	
			GUI.color = new Color(0, 0, 0, 0.4f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box", GUILayout.Width(r.width*0.50f-40), GUILayout.ExpandHeight(true));
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			if (curPost != null)
				GUILayout.Label(curPost.subject);
			GUILayout.EndHorizontal();
			
			if (curPost != null)
			{
				GUI.skin.label.fontSize-=4;
				GUI.color = new Color(0.2f, 0.2f, 0.2f, 0.2f*LobbyController.window_transition);
				GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
				GUI.color = new Color(1,1,1,LobbyController.window_transition);
				GUILayout.FlexibleSpace();
				// The author line uses the local name for the player's own posts, the member's
				// name when found, and nothing otherwise.
				p1 = ClanController.getMember(curPost.creator);
				 if (curPost.creator == ClientScript.userID)				
				 	GUILayout.Label("By " + ClientScript.playerName);
				 else if (p1!=null)
				 {
					GUILayout.Label("By " + p1.playerName);
				 }
				 GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUI.skin.label.fontSize+=4;
				GUILayout.Space(3);
				
				GUILayout.BeginHorizontal();
				GUILayout.Space(4);
				int contentWidth = (int)(r.width * 0.50f-36-8-15);
				newsContentScrollPosition = GUILayout.BeginScrollView(newsContentScrollPosition);
				
				GUILayout.BeginVertical();
				GUI.skin.label.wordWrap=true;
				GUI.skin.label.alignment = TextAnchor.UpperLeft;	
				// The body's height is computed for the content width so the whole text wraps
				// inside the scroll view.
				GUILayout.Label(curPost.body,GUILayout.Height(GUI.skin.label.CalcHeight(new GUIContent(curPost.body),contentWidth)),GUILayout.Width(contentWidth));
		        
				if (curPost!=null && curPost.comments.length>0)
				{
					GUILayout.Space(40);
					GUI.color = new Color(0, 0, 0, 0.2f*LobbyController.window_transition);
					
					GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
					
					GUILayout.EndHorizontal();
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
					GUILayout.Space(10);
				}
				GUILayout.BeginHorizontal();
				GUILayout.Space(15);
				GUILayout.BeginVertical();
				if (curPost!=null && curPost.comments.length>0)
					GUILayout.Label("Comments:");
					
				GUILayout.Space(5);
				
				string body=null;
				Comment comment = null;
				// Each comment shows its author ("?" when not a member) and text; captains, admins
				// and the author get a Delete button that opens the confirm dialog for this
				// comment.
				for ( i = 0; i < curPost.comments.length; i++)
				{	
					comment = curPost.comments[i] as Comment;
					GUI.color = new Color(1,1,1,0.07f*LobbyController.window_transition);
					GUILayout.BeginHorizontal("Box");
					GUILayout.BeginVertical();
					GUI.color = new Color(1,1,1,0.14f*LobbyController.window_transition);
					
					GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
					p1 = ClanController.getMember(comment.userID);
					if (comment.userID == ClientScript.userID)				
					 	GUILayout.Label(ClientScript.playerName+":");
					 else if (p1!=null)
				 	{
						
						GUILayout.Label(p1.playerName+":");
					 }
					 else
					 {
						GUILayout.Label("?");
					 }
					GUILayout.FlexibleSpace();
					if (ClanController.role == ClanController.ROLE_CAPTAIN || ClanController.role == ClanController.ROLE_ADMIN ||  ClientScript.userID == comment.userID)
					{
						if( GUILayout.Button(Language.getText("Delete"),GUI.skin.GetStyle("BorderedButton")))
						{
							deletePost=curPost;
							deleteComment=comment;
							canClosePopup=true;
						}
					}
					GUILayout.EndHorizontal();
					body=comment.text;
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
					GUILayout.BeginHorizontal();
					GUILayout.Space(15);
					GUILayout.Label(body,GUILayout.Height(GUI.skin.label.CalcHeight(new GUIContent(body), contentWidth-50) ),GUILayout.Width(contentWidth-50));
					GUILayout.EndHorizontal();
					GUILayout.Space(5);
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();
					GUILayout.Space(20);
				}
				GUILayout.EndVertical();			
				GUILayout.Space(15);
				GUILayout.EndHorizontal();			
		        GUILayout.FlexibleSpace();
		        GUILayout.EndVertical();
				GUI.skin.label.alignment = TextAnchor.MiddleCenter;
				GUI.skin.label.wordWrap=false;
				GUILayout.EndScrollView();
				GUILayout.Space(3);
				
				GUILayout.EndHorizontal();
				
				if (selectedPost != -1)
				{
					GUI.color = new Color(0, 0, 0, 0.5f*LobbyController.window_transition);
					GUILayout.BeginVertical("Box", GUILayout.ExpandWidth(true));
					GUILayout.Space(2);				
					GUILayout.BeginHorizontal();
			
					GUILayout.Space(5);
					
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
					
					// Captains, admins and the post's creator can delete the post through the
					// confirm dialog.
					if (ClanController.role == ClanController.ROLE_CAPTAIN || ClanController.role == ClanController.ROLE_ADMIN ||  ClientScript.userID == curPost.creator)
					{
						if( GUILayout.Button(Language.getText("Delete"),GUI.skin.GetStyle("BorderedButton")))
						{
							deletePost = curPost;
							canClosePopup=true;
						}
					}
					GUILayout.FlexibleSpace();
					// Like and Comment show their counts once they are above zero.
					if (curPost.likes == 0)
					{
						if( GUILayout.Button(Language.getText("Friends", "Like"),GUI.skin.GetStyle("BorderedButton")))
						{
							ClanController.likePost(selectedPost);	
							canClosePopup=true;
						}
					}
					else if( GUILayout.Button(Language.getText("Friends", "Like")+"("+curPost.likes+")",GUI.skin.GetStyle("BorderedButton")))
					{
						ClanController.likePost(selectedPost);
						canClosePopup=true;
					}
					
					GUILayout.Space(10);
					if (curPost.comments.length == 0)
					{
						if( GUILayout.Button(Language.getText("Friends", "Comment"),GUI.skin.GetStyle("BorderedButton")))
						{
							commentPost = curPost;
							canClosePopup=true;
						}
					}
			        else if( GUILayout.Button(Language.getText("Friends", "Comment")+"("+curPost.comments.length+")",GUI.skin.GetStyle("BorderedButton")))
			        {
						commentPost = curPost;
						canClosePopup=true;
			        }
					
					GUILayout.Space(5);
			
			        GUILayout.EndHorizontal();
			        GUILayout.Space(2);
			
			        GUILayout.EndVertical();
			    }
			}
	        GUILayout.EndVertical();
			GUILayout.Space(10);
			
			GUI.color = new Color(0, 0, 0, 0.4f*LobbyController.window_transition);
			GUILayout.BeginVertical("Box", GUILayout.Width(r.width * 0.25f), GUILayout.ExpandHeight(true));
			GUI.color = new Color(1, 1, 1, LobbyController.window_transition);
			GUILayout.Space(1);
			GUI.color = new Color(0, 0, 0, 0.6f*LobbyController.window_transition);
			GUILayout.BeginHorizontal("Box", GUILayout.ExpandWidth(true));
			GUI.color = new Color(1,1,1,LobbyController.window_transition);
			GUILayout.Space(10);
			GUILayout.Label( Language.getText("Friends", "Notifications"));
			GUILayout.EndHorizontal();
			friendsListScroll = GUILayout.BeginScrollView(friendsListScroll);
			Notification note = null;
			// Only notifications whose subject is "Donation" are listed, newest first, with the
			// donor's name or "-" when unknown.
			for ( i = ClanController.notifications.length-1; i>=0 ; i--)
			{		
				note=ClanController.notifications[i] as Notification;
				if(note.subject == "Donation")
				{
					GUI.color = new Color(0, 0, 0);
					if (i % 2 == 0)
						GUI.color = new Color(0, 0, 0, 0.02f*LobbyController.window_transition);
					else
						GUI.color = new Color(0, 0, 0, 0.04f*LobbyController.window_transition);
					
			        GUILayout.BeginHorizontal("Box", GUILayout.Width(r.width * 0.25f-15));
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
					GUILayout.Space(5);
		            
					GUI.color = new Color(1, 1, 1, 0.6f*LobbyController.window_transition);
					p1 = ClanController.getMember(note.fromMember);
					if (note.fromMember == ClientScript.userID)
		                GUILayout.Label(ClientScript.playerName);
					else if (p1!=null)
						GUILayout.Label(p1.playerName);
					else
						GUILayout.Label("-");
					GUI.color = new Color(1,1,1,LobbyController.window_transition);
		    		GUILayout.FlexibleSpace();
					// The message holds the amount, formatted with thousands separators: "12500"
					// shows as "12,500".
					GUILayout.Label(UnityBuiltins.parseInt(note.message).ToString("#,0"));
					GUILayout.Label(StoreManager.theInstance.coinIcon,GUILayout.Height(25*LobbyController.scaleRatio),GUILayout.Width(25*LobbyController.scaleRatio));
					GUILayout.EndHorizontal();
				}
			}
		
			GUILayout.EndScrollView();
			GUILayout.Space(4);
	        GUILayout.EndVertical();
			GUILayout.Space(10);
			GUILayout.EndHorizontal();
			GUILayout.Space(10);
			GUILayout.EndVertical();
        }
	}
	
	
	/// <summary>
	/// Clan header row: flag and name, coin balance with a Donate button, the News and Members
	/// toolbar that sets clanTabIndex, and Leave Clan, which opens the confirm dialog.
	/// </summary>
	public static void drawClanTab(Rect r)
	{
		GUI.color = new Color(0, 0, 0, 0.2f*LobbyController.window_transition);
		GUILayout.BeginHorizontal("Box");
		GUI.color = new Color(1,1,1,LobbyController.window_transition);
		GUILayout.BeginHorizontal(GUILayout.Width(r.width*0.3333f));
		GUILayout.Space(50);
		GUILayout.Label(ClientScript.clanName);
		Rect rect = GUILayoutUtility.GetLastRect();
		Texture flag = LobbyController.theInstance.bigTeamIcons[ClanController.faction];
		// The flag is a square of the label's height drawn just left of the clan name, inside the
		// 50-pixel space before it.
		GUI.DrawTexture(new Rect(rect.x - rect.height, rect.y, rect.height, rect.height), flag);
		GUILayout.Space(15);
		GUILayout.Label((ClanController.coins).ToString("#,0"));
		rect = GUILayoutUtility.GetLastRect();
		Texture coin = StoreManager.theInstance.coinIcon;
		// The coin icon is drawn after the amount at the label's height, keeping its aspect. For
		// example, a 64x32 texture next to a 20-pixel label is 40 wide, and the space after
		// reserves 40+50.
		GUI.DrawTexture(new Rect(rect.x + rect.width + 5, rect.y, (1.0f * coin.width / coin.height) * rect.height, rect.height), coin);
		GUILayout.Space((1.0f * coin.width / coin.height) * rect.height+50);
		
		if (GUILayout.Button(Language.getText("Store", "Donate"), GUI.skin.GetStyle("BorderedButton")))
			ClanController.showDonateWindow = true;
		GUILayout.Space(10);
		GUILayout.EndHorizontal();
		
		
		GUILayout.BeginHorizontal(GUILayout.Width(r.width*0.3333f));
		GUILayout.FlexibleSpace();
		GUI.color = LobbyController.getSelectionColor();	           
		
		clanTabIndex = GUILayout.Toolbar(clanTabIndex, theInstance.clanTabs, GUI.skin.GetStyle("BorderedButton"), GUILayout.Width(r.width*0.25f));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Friends", "Leave Clan"), GUI.skin.GetStyle("BorderedButton")))
			askLeaveClan = true;
		GUILayout.Space(10);
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Confirms deleting the post or comment that clanWindow stored; both are cleared whichever
	/// button is used.
	/// </summary>
	public virtual void askDeleteWin() {
		GameControllerScript.cursorVisible = true;
		Rect r = new Rect(Screen.width / 2 - 175, Screen.height * 0.3f - 42, 350, 140);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(Language.getText("Delete"));
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUI.skin.label.wordWrap=true;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUILayout.Label(Language.getText("Friends", "Are you sure you want to delete?"),GUILayout.Width(320));
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.wordWrap=false;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled()) {
			deletePost=null;
			deleteComment=null;
		}
		GUILayout.Space(10);
		// With a comment set, only that comment is removed from deletePost; without one the post
		// itself is deleted.
		if (GUILayout.Button(Language.getText("Delete"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.clickDefault()) {
			if (deleteComment!=null)
				ClanController.deleteCommentOnPost(deletePost, deleteComment);
			else
				ClanController.deletePost(deletePost);
			deletePost = null;
			deleteComment = null;
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty)){}
		GUI.color = Color.white;
	}
	
	
	/// <summary>
	/// Comment editor for commentPost. It shares newPost_Body with the new post window, so text
	/// typed in one shows in the other.
	/// </summary>
	public virtual void commentPostWin() {
		GameControllerScript.cursorVisible = true;
		Rect r = new Rect(Screen.width / 2 - 250, Screen.height * 0.3f - 75, 500, 250);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(Language.getText("Friends", "Comment"));
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUI.backgroundColor = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUI.SetNextControlName("newPost");
		newPost_Body=GUILayout.TextArea(newPost_Body, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		if (GUI.GetNameOfFocusedControl() != "newPost") GUI.FocusControl("newPost");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled()) {
			commentPost=null;
		}
		GUILayout.Space(10);
		// Only the button posts, and only non-empty text; the text is then cleared and the window
		// closes.
		if (GUILayout.Button(Language.getText("Friends", "Comment"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100))  ) {
			if (newPost_Body!=string.Empty)
			{
				ClanController.commentOnPost(commentPost, newPost_Body);
				newPost_Body=string.Empty;
				commentPost=null;
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty)){}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// New clan post with a subject of at most 60 characters and a body. Posting needs both and
	/// clears them.
	/// </summary>
	public virtual void newPostWin() {
		GameControllerScript.cursorVisible = true;
		Rect r = new Rect(Screen.width / 2 - 300, Screen.height / 2 - 300, 600, 450);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(Language.getText("Friends", "New Post"));
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Label(Language.getText("Friends", "Subject")+": ");
		GUI.SetNextControlName("newPost");
		newPost_Subject = GUILayout.TextField(newPost_Subject, 60, GUILayout.ExpandWidth(true));
		GUILayout.Label(Language.getText("Friends", "Body")+": ");
		GUI.backgroundColor = new Color(0, 0, 0, 1.0f);
		GUI.SetNextControlName("newPostBody");
		newPost_Body=GUILayout.TextArea(newPost_Body, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		// Focus goes to the subject only on Repaint and only when neither field has it, so the
		// user can move to the body.
		if (Event.current.type == EventType.Repaint &&  GUI.GetNameOfFocusedControl() != "newPost" && GUI.GetNameOfFocusedControl() != "newPostBody") GUI.FocusControl("newPost");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled())
		    showNewPostWin = false;
		GUILayout.Space(10);
		if (GUILayout.Button(Language.getText("Friends", "Post"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100))  ) {
			if (newPost_Subject!=string.Empty && newPost_Body!=string.Empty) {
				ClanController.createPost(newPost_Subject, newPost_Body);
				newPost_Subject = string.Empty;
				newPost_Body = string.Empty;
				showNewPostWin = false;
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(10);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty)){}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Clan search and pick list. Cancel or Escape calls callBack with an empty string; the action
	/// button, Enter or a double click calls it with the selected clan's name. A faction other than
	/// -1 in hideFaction hides clans of that faction.
	/// </summary>
	public virtual void clanListWindow(string title, string actionButton, int hideFaction, System.Action<string> callBack) {
		Rect r = new Rect(Screen.width / 2 - 200, Screen.height * 0.3f - 105, 400, 350);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(title);
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		GUILayout.BeginHorizontal();
		
		GUILayout.Space(20);
		GUI.SetNextControlName("playerSearchField");
		findClanEntry = GUILayout.TextField(findClanEntry, GUILayout.ExpandWidth(true));
		if (GUI.GetNameOfFocusedControl() != "playerSearchField") GUI.FocusControl("playerSearchField");
		// Enter sends the search here through clickDefault, while logged in and past the
		// anti-flood check. The results are reset to an empty array until receivedClanList fills
		// them.
		if (LobbyController.isLoggedIn && clickDefault() &&MSConnectionClientSide.checkAntiFlood() && findClanEntry != string.Empty)
		{
			MSConnectionClientSide.findClan(findClanEntry);
		    findClanEntry = string.Empty;
		    clanResultList= new ClanItem[0];
		    selectedClanIndex = -1;
		}
		GUILayout.Space(10);
		// The Find button sends the same search; clickDefault here sees Enter only when the test
		// above did not take it.
		if (GUILayout.Button(Language.getText("Friends", "Find"), GUI.skin.GetStyle("BorderedButton")) || SocialController.clickDefault())
		{
		    if (findClanEntry != string.Empty &&MSConnectionClientSide.checkAntiFlood()	)
		    {
		        MSConnectionClientSide.findClan(findClanEntry);
		        findClanEntry = string.Empty;
		        clanResultList= new ClanItem[0];
		        selectedClanIndex = -1;
		    }
		}
		GUILayout.Space(20);
		GUILayout.EndHorizontal();
		GUILayout.Space(10);
		socialScrollPosition = GUILayout.BeginScrollView(socialScrollPosition, GUILayout.ExpandWidth(true));
		bool double_click=false;
		Texture icon=null;
		Rect iconRect;
		int ctr;
		if (clanResultList != null)
		{
			icon = null;
			ctr=0;
			GUI.color = Color.white;
			GUILayout.BeginHorizontal();
			GUILayout.Space(10);
			GUILayout.BeginVertical();
		    // Filtered-out clans still keep their index i, so selectedClanIndex always points into
		    // clanResultList; ctr counts only shown rows for the stripes.
		    for (int i = 0; i < clanResultList.Length; i++) 
		    if (hideFaction==-1 || hideFaction!=clanResultList[i].faction)
		    	{
			        if (selectedClanIndex == i)
			        {
						GUI.color = new Color(1, 1, 1, 0.35f*LobbyController.window_transition);
					}
					else if (ctr  % 2 == 0)
						GUI.color = new Color(1, 1, 1, 0.08f*LobbyController.window_transition);
					else
						GUI.color = new Color(1, 1, 1, 0.04f*LobbyController.window_transition);
					ctr++;
			        GUILayout.BeginHorizontal("Box");
					GUI.color = Color.white;
			        GUILayout.Space(25);
			        if (GUILayout.Button(clanResultList[i].name, GUILayout.ExpandWidth(true)))
			        {
			            // A second click on the selected row within 0.35 seconds is a double
			            // click. For example, clicks at 10.0 and 10.2 qualify. The time then
			            // resets to 0, so a third click starts over.
			            if (Time.time - doubleClickTime < 0.35f && selectedClanIndex == i)
						{
			                double_click = true;
							doubleClickTime = 0;
						}
						else
							doubleClickTime =  Time.time;
						selectedClanIndex = i;
			        }
			        // The faction icon is drawn 20 pixels left of the name button, at its height
			        // with the icon's aspect.
			        iconRect = GUILayoutUtility.GetLastRect();
					icon =LobbyController.theInstance.bigTeamIcons[clanResultList[i].faction];
					GUI.DrawTexture(new Rect(iconRect.x - 20, iconRect.y, (1.0f * icon.width / icon.height) * iconRect.height, iconRect.height), icon);
					GUILayout.Space(2);
			        GUILayout.EndHorizontal();
			    }
			    GUILayout.EndVertical();
				GUILayout.Space(10);
				
				GUILayout.EndHorizontal();
			}
		 
		GUILayout.FlexibleSpace();
		GUILayout.EndScrollView();
		
		
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100))|| SocialController.userCancelled())
			callBack.Invoke(string.Empty);
		GUILayout.Space(10);
			// Without a selection the action button is disabled, and Enter is ignored through the
			// GUI.enabled test.
			if (selectedClanIndex == -1) GUI.enabled = false;
		if (GUILayout.Button(actionButton, GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || (GUI.enabled && SocialController.clickDefault()) || double_click)
		    callBack.Invoke(clanResultList[selectedClanIndex].name);
		GUI.enabled = true;		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty)){}
		GUI.color = Color.white;
	}
	
	
	
	
	
	/// <summary>
	/// Asks for a clan name of at most 30 characters and a faction picked from the team icons in
	/// two columns. Create goes through the store's payment prompt, which reports the choice to
	/// createClanCallback.
	/// </summary>
	public virtual void createClanWindow() {
		// While the payment prompt is showing, this window is not drawn.
		if (StoreManager.askPaymentWindowVisible) return;
		GameControllerScript.cursorVisible = true;
		Rect r = new Rect(Screen.width / 2 - 175, Screen.height * 0.3f - 54, 350, 180);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(Language.getText("Friends", "Create Clan"));
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(Language.getText("Friends", "Clan")+": ");
		GUI.SetNextControlName("clanNameField");
		newClanName = GUILayout.TextField(newClanName, 30, GUILayout.Width(150));
		if (GUI.GetNameOfFocusedControl() != "clanNameField") GUI.FocusControl("clanNameField");
		GUILayout.Space(10);
		newClanFaction = GUILayout.SelectionGrid(newClanFaction, LobbyController.theInstance.bigTeamIcons, 2,GUILayout.Height(30), GUILayout.Width(65));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled())
		    showCreateClanWin = false;
		GUILayout.Space(10);
		// An empty name does nothing. Otherwise askPayment shows the service fee with the two
		// prices 2000 and 550 and calls back with whether coins were chosen.
		if (GUILayout.Button(Language.getText("Create"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.clickDefault())
		    if (newClanName != string.Empty)
				StoreManager.askPayment(Language.getText("Friends","Create Clan"),Language.getText("Profile","Service fee")+":",2000,550, new WindowManager.Callable(new System.Action<bool>(createClanCallback)));

		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty)){}
		GUI.color = Color.white;
	}
	
	
	/// <summary>
	/// Confirm dialog for leaving the clan; OK or Enter sends leaveClan, and either choice closes
	/// it.
	/// </summary>
	public virtual void askLeaveClanDialog() {
		GameControllerScript.cursorVisible = true;
		GUI.color = Color.white;
		Rect r = new Rect(Screen.width / 2 - 175, Screen.height * 0.3f - 51, 350, 170);
		GUI.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
		GUI.color = Color.white;
		GUI.backgroundColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		GUILayout.BeginHorizontal("TitleBar");
		GUI.backgroundColor = Color.white;
		GUILayout.Space(10);
		GUI.skin.label.fontSize+=2;
		GUILayout.Label(Language.getText("Friends", "Leave Clan"));
		GUI.skin.label.fontSize-=2;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUI.skin.label.wordWrap=true;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUILayout.Label(Language.getText("Friends", "Are you sure you want to leave the clan?"),GUILayout.Width(320));
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.wordWrap=false;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.getText("Cancel"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.userCancelled())
		    askLeaveClan = false;
		GUILayout.Space(10);
		if (GUILayout.Button(Language.getText("OK"), GUI.skin.GetStyle("BorderedButton"), GUILayout.MinWidth(100)) || SocialController.clickDefault())
		{
		    MSConnectionClientSide.leaveClan();
		    askLeaveClan = false;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.EndArea();
		GUI.color = new Color(1, 1, 1, 0.0f);
		if (GUI.Button(r, string.Empty)){}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Sends the name and faction entered in createClanWindow with the payment choice, then closes
	/// the window.
	/// </summary>
	public virtual void createClanCallback(bool buyWithCoins)
	{
	 	MSConnectionClientSide.createClan(newClanName, newClanFaction, buyWithCoins);
    	showCreateClanWin = false;
	}

	/// <summary>
	/// Leaves full-screen first, then opens invites through the integration in the EVA login mode
	/// or the page's invite function otherwise.
	/// </summary>
	public static void doInvite()
	{
		if(Screen.fullScreen) Screen.fullScreen = false;
		if (LobbyController.loginMode == LoginMode.EVA)
			EvaIntegration.openInvites();
		else
			Application.ExternalCall("invite");
	}
	
	public static void showPlayerSearch()
	{
	    showPlayerSearchWindow = true;
	}
	
	/// <summary>
	/// Item title by id, or an empty string when the list has no item there.
	/// </summary>
	public static string getItemName(int itemID)
	{
		
		InventoryItem item = InventoryController.itemList[itemID];
		if (item==null) return string.Empty;
		return item.title;
	}
	
	/// <summary>
	/// Packet: friend user id, then, when the player is not exiled, a game name. A non-empty name
	/// is followed by an int and three shorts for GameSessionInfo, and, when bytes remain, the two
	/// opponent names. An unknown friend id leaves the rest unread.
	/// </summary>
	public static void receivedActiveGame(BinaryStream b)
	{
		
		Player f = getFriend(b.ReadInt32());
		if (f != null)
		{
		    // The game is cleared before reading, so an empty name or exile shows the friend as
		    // not in a game.
		    f.activeGame=null;
			
			if (!ClientScript.isExiled)
			{
			    string gameName = b.ReadString();
			    if ( gameName != string.Empty)
			    {
			        f.activeGame = new GameSessionInfo(
			            gameName,
			            b.ReadInt32(),
			            b.ReadInt16(),
			            b.ReadInt16(),
			            b.ReadInt16());
			        if (b.position < b.length)
			        {
			            f.activeGame.opponent1 = b.ReadString();
			            f.activeGame.opponent2 = b.ReadString();
			        }
			    }
			}
			
		}
	}
	
	
	public static void receivedMessage(BinaryStream b)
	{
		int type;
		// The first byte picks the kind: SYSTEM shows its text in a dialog, and MSG_AUTO and
		// MSG_PRIVATE carry a chat line.
		type = b.ReadByte();
		Player f =null;
		Player clanMember=null;
		if (type == MSLogicProtocol.SYSTEM)
		    GameControllerScript.displayMessageDialog(b.ReadString());
		else if (type == MSLogicProtocol.MSG_AUTO ||type == MSLogicProtocol.MSG_PRIVATE)
		{
			// The line's fields come in as sender id, sender name and text, matching the Message
			// constructor's order.
			Message privateMessage = new Message(b.ReadInt32(), b.ReadString(), b.ReadString());
		    // A system line is yellow and, once boot camp is done, is also printed as a game
		    // message.
		    if (privateMessage.sendID == -1)
		    {
		        privateMessage.color = Color.yellow;
				if (ClientScript.hasCompletedBootCamp())
		        	GameControllerScript.printMessage(privateMessage.text, Color.yellow);
		    }
		    else
		    {
		        f = getFriend(privateMessage.sendID);
		
		        // A muted friend's messages are dropped. A sender who is not a friend must be an
		        // unmuted clan member, or the message is dropped.
		        if (f != null && !f.enabled) return;
		
		        if (f == null)
		        {
		            f = ClanController.getMember(privateMessage.sendID);
		            if (f == null || !f.enabled) return;
		        }
		        else if (type == MSLogicProtocol.MSG_PRIVATE)
		        	clanMember = ClanController.getMember(privateMessage.sendID);
		    }
		
		    // Private lines go to the sender's own log and other lines to the friend chat; each
		    // keeps at most 500 lines, dropping the oldest.
		    if (type == MSLogicProtocol.MSG_PRIVATE)
		    {
				f.messages.Add(privateMessage);
		        if (f.messages.length > 500)
		            f.messages.RemoveAt(0);
		    }
		    else
		    {
				SocialController.messageList.Add(privateMessage);
		        if (SocialController.messageList.length > 500)
		            SocialController.messageList.RemoveAt(0);
		    }
			// On a match client the line is also shown in the in-game chat: yellow for system,
			// pink for private, grey for friend chat.
			if (NetworkFunctions.network.isClient)
			{
			    if (privateMessage.sendID == -1)
		        	NetworkChatScript.theInstance.printChat(privateMessage.name,privateMessage.text,Color.yellow);
				else if (type == MSLogicProtocol.MSG_PRIVATE)
		        	NetworkChatScript.theInstance.printChat(privateMessage.name,privateMessage.text,new Color(1f, 0.7f, 0.7f));
				else
		        	NetworkChatScript.theInstance.printChat(privateMessage.name,privateMessage.text,new Color(0.7f, 0.7f, 0.7f));
			}
			// The friend chat counts as not showing when the lobby tab is not 1, the clan tab is
			// 0, the social tab is not 1, or the lobby is hidden. Then private lines raise the
			// global and per-sender unread counts, and other lines raise newChatMessages.
			if(LobbyController.tabIndex != 1 || clanTabIndex==0 || socialTabIndex != 1 || !LobbyController.isVisible())
			{
		     	if (type == MSLogicProtocol.MSG_PRIVATE)
				{
		       		 newPrivateMessages++;
             		f.newMessageCount++;
					if (clanMember!=null) 
						clanMember.newMessageCount++;
				}
		       else
			   	 	newChatMessages ++;			
			}
			else
			{
		     	// While it is showing, only private lines count, per sender: a sender who is not
		     	// the friend-chat partner, or who is that partner but not the clan-chat partner,
		     	// gets the count raised.
		     	if (type == MSLogicProtocol.MSG_PRIVATE)
		     	{
			         if (privateChatFriend == null || f.userID != privateChatFriend.userID)
					 {
			         	f.newMessageCount++;
						if (clanMember!=null) 
							clanMember.newMessageCount++;
					 }
					else if (privateChatClan == null || f.userID != privateChatClan.userID)
					{
			         	f.newMessageCount++;
						if (clanMember!=null) 
							clanMember.newMessageCount++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Packet fields: mail id, read flag, sender id, sender name, type byte and attachment. The
	/// unread count goes up before the fields are read, and the header is put at the front of the
	/// list.
	/// </summary>
	public static void receivedNewMail(BinaryStream b)
	{
		newMailCount++;
	    MailMessage newMail = new MailMessage();
	    newMail.id = b.ReadInt32();
	    newMail.isRead = b.ReadBoolean();
	    newMail.senderUserID = b.ReadInt32();
	    newMail.senderName = b.ReadString();
	    newMail.type = b.ReadByte();
		newMail.attachment=b.ReadInt32();
	    mailList.Unshift(newMail);
	}
	
	/// <summary>
	/// Replaces the whole list; the count is one byte, so one packet holds at most 255 headers.
	/// </summary>
	public static void receivedMailList(BinaryStream b)
	{
	    mailList = new Array();
	    MailMessage newMail =null;
		int listCount;
		listCount=0;
	    listCount = b.ReadByte();
	    for (int i = 0; i < listCount; i++)
	    {
	        newMail = new MailMessage();
	        newMail.id = b.ReadInt32();
	        newMail.isRead = b.ReadBoolean();
	        newMail.senderUserID = b.ReadInt32();
	        newMail.senderName = b.ReadString();
	        newMail.type = b.ReadByte();
			newMail.attachment = b.ReadInt32();
	        mailList.Add(newMail);		
	    }
	}
	
	/// <summary>
	/// Fills in the body of the header with this id and marks it read, lowering the unread count
	/// once. If no header matches, the body is not read and, on a match client, a "You received new
	/// mail!" notice is printed.
	/// </summary>
	public static void receivedMail(BinaryStream b)
	{
		MailMessage aMail =null;
	    int mailId = b.ReadInt32();
		int listCount = mailList.length;
	    for (int i = 0; i < listCount; i++)
	    {
			aMail= mailList[i] as MailMessage;
	        if (aMail.id == mailId)
	        {
	            aMail.message = b.ReadString();
	            if (!aMail.isRead)
	            {
	                newMailCount--;
	                aMail.isRead = true;
	            }
	            return;
	        }
	    }
		if (NetworkFunctions.network.isClient )
			GameControllerScript.printChat(Language.getText("Friends", "You received new mail!"));
		
	}
	
	/// <summary>
	/// Sets the unread count from a 16-bit value, replacing any local counting.
	/// </summary>
	public static void setNewMailCount(BinaryStream b)
	{
		newMailCount = b.ReadInt16();
	}
	
	/// <summary>
	/// Packet fields: user id, name, online flag and xp. The name is cut to 20 characters, and
	/// updateAntiHack caches level and pools from xp before the friend joins the list and
	/// leaderboard.
	/// </summary>
	public static void receivedNewFriend(BinaryStream b)
	{
		Player p=null;
		p = new Player(-1);
	    p.userID = b.ReadInt32();
	    p.playerName = b.ReadString();
		if (p.playerName.Length > 20)
        	p.playerName = p.playerName.Substring(0, 20);
	    p.isOnline = b.ReadBoolean();
		
		p.xp = b.ReadInt32();
	    p.updateAntiHack();
		p.enabled = true;
		
		friendList.Add(p);
		addFriendLeaderboard(p);
	    if (NetworkFunctions.network.isClient)
	        GameControllerScript.printChat(Language.getText("Friends", "^0 is now your friend").Replace("^0",p.playerName));
	    // The notice goes into the friend log with empty text, so it shows as a status line.
	    theInstance.printChat(Language.getText("Friends", "^0 is now your friend").Replace("^0",p.playerName), string.Empty);
		
	    // Lets the match view pick up the new friend.
	    ClientScript.updateInGamePlayers();
	}
	
	/// <summary>
	/// Rebuilds the friend list and leaderboard from a byte count of entries shaped like
	/// receivedNewFriend's. A final record holds the local player's id, name and xp.
	/// </summary>
	public static void receivedFriendList(BinaryStream b)
	{
	    friendList.length=0;
		friendLeaderList = null;
		Player p = null;
		int listCount = 0;
		listCount = b.ReadByte();
	    for (int i = 0; i < listCount; i++)
	    {
	        p = new Player(-1);
	        p.userID = b.ReadInt32();
	        p.playerName = b.ReadString();
			if (p.playerName.Length > 20)
	        	p.playerName = p.playerName.Substring(0, 20);
	        p.isOnline = b.ReadBoolean();
			p.xp = b.ReadInt32();
			p.updateAntiHack();
			p.enabled = true;
			
	        friendList.Add(p);
			addFriendLeaderboard(p);
	    }
		
	    p = new Player(-1);
		p.userID = b.ReadInt32();
	    p.playerName = b.ReadString();
	    p.xp = b.ReadInt32();
		p.updateAntiHack();
	    // The local record sets ClientScript's xp and refreshes its cached values, and adds the
	    // player to both leaderboards, so their own rank shows among friends and clan.
	    ClientScript.xp = p.xp;
	    ClientScript.theInstance.updateAntiHack();
		addFriendLeaderboard(p);
		ClanController.addClanLeaderboard(p);
	    
		// An empty friend list starts retrieving the player's social-network friends, which
		// friendsWindow offers for invites.
		if (listCount == 0)
	    	FBController.theInstance.StartCoroutine(FBController.theInstance.retrieveFriends());
	}
	
	public static void receivedFriendOnlineStatus(BinaryStream b)
	{
	    Player p = getFriend(b.ReadInt32());
	    if (p != null)
	 	{
			
	        p.isOnline = b.ReadBoolean();
			// Coming online also unmutes the friend. Both changes are announced in the friend log
			// and, on a match client, in the game chat.
			if (p.isOnline)
			{
				p.enabled = true;
				if (NetworkFunctions.network.isClient)
	            	GameControllerScript.printChat(Language.getText("Friends", "^0 came online")
					.Replace("^0",p.playerName));
		        theInstance.printChat(Language.getText("Friends", "^0 came online")
					.Replace("^0",p.playerName), string.Empty);
			}
			else
			{
				if (NetworkFunctions.network.isClient)
		            GameControllerScript.printChat(Language.getText("Friends", "^0 went offline")
					.Replace("^0",p.playerName));
		        theInstance.printChat(Language.getText("Friends", "^0 went offline")
					.Replace("^0",p.playerName), string.Empty);
			}
	    }
	}
	
	
	/// <summary>
	/// Marks the friend online and unmuted and takes the name sent, without any notice.
	/// </summary>
	public static void receivedFriendisOnline(BinaryStream b)
	{
	    Player p = getFriend(b.ReadInt32());
	    if (p != null)
	    {
	        p.isOnline = true;
			p.enabled = true;
	        p.playerName = b.ReadString();
	    }
	}
	
	public static void receivedFriendRemoval(BinaryStream b)
	{
	    removeFriend(b.ReadInt32());
	}
	
	/// <summary>
	/// The friend is shown offline; nothing else changes.
	/// </summary>
	public static void receivedFriendSilence(BinaryStream b)
	{
	    Player p = getFriend(b.ReadInt32());
	    if (p != null)
			p.isOnline = false;
	}
	
	/// <summary>
	/// Results replace the list; the count is one byte. The player's own entry is skipped, and
	/// existing friends are marked requested.
	/// </summary>
	public static void receivedPlayerSearchResults(BinaryStream b)
	{
	    playerSearchList.length=0;
	    
	    Player p =null;
	    int length;
		length=0;
	    length = b.ReadByte();
	    for (int i = 0; i < length; i++)
	    {
	        p = new Player(-1);
	        p.userID = b.ReadInt32();
	        p.playerName = b.ReadString();
	        if (p.userID != ClientScript.userID)
	        {
	            if (getFriend(p.userID) != null)
	                p.requested = true;
		        playerSearchList.Add(p);
			}
	    }
	}
	
	/// <summary>
	/// Replaces the stored user id of the friend found by the first id with the second.
	/// </summary>
	public static void updateFriendID(BinaryStream b)
	{
	    Player p = getFriend(b.ReadInt32());
	    if (p!=null)
	        p.userID = b.ReadInt32();
	}
	
	/// <summary>
	/// Builds the clan search results from a byte count of name and faction pairs. clanListWindow
	/// reads them, and the matchmaker view is given the same array.
	/// </summary>
	public static void receivedClanList(BinaryStream b)
	{
		int listCount;
		listCount=0;
	    listCount = b.ReadByte();
		clanResultList= new ClanItem[listCount];
	    for (int i = 0; i<listCount; i++)
	    {
			clanResultList[i]=new ClanItem();
	        clanResultList[i].name = b.ReadString();
	        clanResultList[i].faction = b.ReadByte();

		}
		MatchMakerViewController.OnReceivedClanList(clanResultList);
	}
	
	
}
