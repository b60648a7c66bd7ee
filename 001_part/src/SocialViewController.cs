using UnityEngine;

/// <summary>
/// The social page (NavMenuViewController.socialPage) and the frame of the lobby's social screens
/// (LobbyController.viewController). Showing the page makes LobbyController visible; it then draws
/// the screen of LobbyController.tabIndex (1 friends, 2 profile, 3 leaderboard, 4 mail, 5 clan)
/// between this page's header and footer. The header is a row of tabs, one per screen; the page's
/// states are the tab names "friends", "profile", "leaderboard", "mail" and "clan".
/// </summary>
[System.Serializable]
public class SocialViewController : INavigable
{
	/// <summary>
	/// Height of the header (the menu bar above and the tab row) and of the footer, and of the tab
	/// row itself, in pixels of the 760x570 reference layout.
	/// </summary>
	public int headerHeight = 90;
	public int footerHeight = 40;
	public int tabHeight = 28;

	// The state of each tab; tab i shows LobbyController.tabIndex i + 1.
	static readonly string[] stateNames = new string[] { "friends", "profile", "leaderboard", "mail", "clan" };

	[System.NonSerialized]
	private string[] tabLabels;

	[System.NonSerialized]
	private string headerState = string.Empty;

	public override void OnStart()
	{
		tabLabels = new string[]
		{
			Language.getText("Friends", "Friends").ToUpper(),
			Language.getText("Mail", "Profile").ToUpper(),
			Language.getText("Menu", "Leaderboard").ToUpper(),
			Language.getText("Menu", "Mail").ToUpper(),
			Language.getText("Friends", "Clan").ToUpper()
		};
	}

	public virtual int getHeaderHeight()
	{
		return (int)(headerHeight * GUIControl.screenRatio.y);
	}

	public virtual int getFooterHeight()
	{
		return (int)(footerHeight * GUIControl.screenRatio.y);
	}

	/// <summary>
	/// Marks the tab that is showing, for callers that changed LobbyController.tabIndex
	/// themselves (opening a profile, composing mail).
	/// </summary>
	public virtual void setHeaderState(string state)
	{
		headerState = state ?? string.Empty;
	}

	public override string GetState()
	{
		return headerState;
	}

	public override void Show()
	{
		Show(string.Empty);
	}

	/// <summary>
	/// Shows the page on the named tab. An empty state is the social root: shown again after it
	/// was hidden, the page keeps the tab it had; asked for while it is open, or before any tab
	/// was chosen, it opens the player's own profile.
	/// </summary>
	public override void Show(string state)
	{
		bool wasOpen = IsOpen();

		// The lobby draws the social screens only while it is enabled.
		LobbyController.setVisible(true);

		int tab = System.Array.IndexOf(stateNames, state);
		if(tab >= 0)
			SelectTab(tab);
		else if(wasOpen || headerState == string.Empty || LobbyController.tabIndex < 1)
			SelectTab(1);

		StartCoroutine(Fade(true));
	}

	public override void Hide()
	{
		if(showGUI)
			LobbyController.setVisible(false);

		StartCoroutine(Fade(false));
	}

	public override void OnLoggedOut()
	{
		headerState = string.Empty;
	}

	/// <summary>
	/// The tab row at the bottom of the header; LobbyController.OnDraw draws the screen below it.
	/// </summary>
	public override void OnDraw()
	{
		if(!showGUI || tabLabels == null)
			return;

		GUI.skin = GameControllerScript.rcskin;
		GUI.color = new Color(1, 1, 1, alpha);

		float h = tabHeight * GUIControl.screenRatio.y;
		Rect tabs = new Rect(0, getHeaderHeight() - h, Screen.width, h);

		int current = LobbyController.tabIndex - 1;
		int picked = LobbyController.customTabs(tabs, current, tabLabels);

		GUI.color = Color.white;

		if(picked != current)
			SelectTab(picked);
	}

	// Opens tab i: the player's own profile for the profile tab, else the screen as it was left.
	private void SelectTab(int i)
	{
		if(i == 1)
		{
			// showProfile requests the profile and marks the header itself.
			LobbyController.tabIndex = 2;
			LobbyController.showProfile(ClientScript.userID);
		}
		else
		{
			LobbyController.tabIndex = i + 1;
			setHeaderState(stateNames[i]);
		}
	}
}
