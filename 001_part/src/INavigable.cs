using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the lobby's pages (home, news, promotions, social, settings, help desk, inventory,
/// vehicle spawn, match maker, match, achievements, vote-kick and the navigation menu). The pages
/// are not driven by the engine's Update and OnGUI: NavMenuViewController calls Init once, then
/// OnStart once, and every frame OnUpdate and OnDraw, and it shows and hides the pages as the menu
/// state changes. A page draws while showGUI is set and fades with alpha (0 to 1).
/// </summary>
[System.Serializable]
public abstract class INavigable : MonoBehaviour
{
	/// <summary>
	/// True while the page is to be drawn: set when it starts fading in and cleared when a fade-out
	/// reaches 0.
	/// </summary>
	[System.NonSerialized]
	public bool showGUI;

	/// <summary>
	/// Page opacity, 0 hidden to 1 shown, animated by Fade.
	/// </summary>
	[System.NonSerialized]
	public float alpha;

	/// <summary>
	/// Alpha per second of a fade; 3 makes a full fade take a third of a second, as the pop-up
	/// windows do.
	/// </summary>
	public float fadeSpeed = 3f;

	// Each Fade takes the next number; an older fade still running stops when a newer one starts,
	// so a page shown and hidden in quick succession ends in the last state asked for.
	[System.NonSerialized]
	private int fadeCount;

	/// <summary>
	/// Fades alpha towards 1 (fadeIn) or 0 at fadeSpeed. Fading in sets showGUI at once; fading
	/// out clears it when alpha reaches 0.
	/// </summary>
	public virtual IEnumerator Fade(bool fadeIn)
	{
		int myFade = ++fadeCount;
		float target = fadeIn ? 1f : 0f;

		if(fadeIn)
			showGUI = true;

		while(alpha != target)
		{
			if(myFade != fadeCount)
				yield break;

			alpha = Mathf.MoveTowards(alpha, target, Time.deltaTime * fadeSpeed);
			yield return null;
		}

		if(!fadeIn && myFade == fadeCount)
			showGUI = false;
	}

	// ---- page cycle, called by NavMenuViewController ----

	/// <summary>
	/// Builds the page's controls. Called once, after GUIControl.GlobalInit.
	/// </summary>
	public virtual void Init()
	{
	}

	/// <summary>
	/// Called once after every page is built.
	/// </summary>
	public virtual void OnStart()
	{
	}

	/// <summary>
	/// Per-frame logic; pages with none leave it as is.
	/// </summary>
	public virtual void OnUpdate()
	{
	}

	/// <summary>
	/// Draws the page in the menu's OnGUI; pages that draw nothing leave it as is.
	/// </summary>
	public virtual void OnDraw()
	{
	}

	public virtual void Show()
	{
		StartCoroutine(Fade(true));
	}

	/// <summary>
	/// Shows the page in a named state; a page without states just shows.
	/// </summary>
	public virtual void Show(string state)
	{
		Show();
	}

	public virtual void Hide()
	{
		StartCoroutine(Fade(false));
	}

	public virtual bool IsOpen()
	{
		return showGUI;
	}

	/// <summary>
	/// The named state the page shows; empty for a page without states.
	/// </summary>
	public virtual string GetState()
	{
		return string.Empty;
	}

	/// <summary>
	/// Puts a page with states back to its first one; a page without states has nothing to reset.
	/// </summary>
	public virtual void SetDefaultState()
	{
	}

	/// <summary>
	/// Called on every page when the player has logged in; pages that keep no account data
	/// ignore it.
	/// </summary>
	public virtual void OnLoggedIn()
	{
	}

	/// <summary>
	/// Called on every page when the player logs out; pages that keep no account data ignore it.
	/// </summary>
	public virtual void OnLoggedOut()
	{
	}

	public virtual void Enable()
	{
		enabled = true;
	}

	public virtual void Disable()
	{
		enabled = false;
	}

	// ---- engine messages that pages override ----

	public virtual void Awake()
	{
	}

	public virtual void LateUpdate()
	{
	}

	public virtual void OnNetworkDisconnected(NetworkDisconnection nd)
	{
	}

	// ---- hooks that one page or another overrides ----
	// Each is called on the page's own type by its controller, a window or a loader, never on a
	// plain INavigable, so the base has nothing to do for a page that does not have the hook.

	public virtual void SetupLocalization() { }
	public virtual void SetMenuState(MenuState state) { }
	public virtual bool IsInMatch() { return false; }
	public virtual bool IsLoading() { return false; }
	public virtual void DrawCurrentTooltip() { }
	public virtual void UpdateMailAndChat() { }
	public virtual void SetInventoryTabsHighlighted(bool highlight) { }
	public virtual void OnShowMatchMaker() { }
	public virtual void OnShowMatchMaker(int state) { }
	public virtual void OnHideMatchMaker() { }
	public virtual void OnMatchOpened() { }
	public virtual void OnMatchBegan() { }
	public virtual void OnMatchEnded() { }
	public virtual void OnMatchEnded(Hashtable info) { }
	public virtual void OnMatchClosed() { }
	public virtual void OnDeploy() { }
	public virtual void OnLocalPlayer() { }
	public virtual void OnArenaScreenLoaded(int arenaID, Texture screen) { }
	public virtual void OnArenaThumbLoaded(int arenaID, Texture screen) { }
	public virtual void OnBuyCoinsDialog(int provider, int selection) { }
	public virtual void SetTeamNames() { }
	public virtual void OnPlayerEnteredSpawn() { }
	public virtual void OnPlayerLeftSpawn() { }

	// home page and news
	public virtual void OnButton(GUIControl button) { }
	public virtual void ShowError() { }
	public virtual void DrawCards() { }
	public virtual void FillWinnings(int coins, int honors, int xp, ItemReference[] items) { }
	public virtual void OnBoxErrorOK(int result) { }
	public virtual void OnBoxInfoLoaded(ItemReference item) { }
	public virtual void OnDailyBoxLoaded(int itemID, int[] coins, int[] honors, int[] xp, ItemReference[] items) { }
	public virtual void OnPage(PagingArea news) { }
	public virtual void OnLinkResponse(int button) { }
	public virtual void DrawNewsArea() { }
	public virtual IEnumerator Load(string url) { yield break; }
	public virtual IEnumerator LoadImage(int index, string url) { yield break; }
	public virtual void Parse(string json) { }

	// match maker
	public virtual void OnBrowseButton(GUIControl c) { }
	public virtual void OnCreateButton(GUIControl c) { }
	public virtual void OnMapButton(GUIControl c) { }
	public virtual void OnModeSelection(GUIControl c) { }
	public virtual void OnOption(GUIControl c) { }
	public virtual void OnConfirm(GUIControl c) { }
	public virtual void OnCloseMatchButton(GUIControl c) { }
	public virtual void OnMatchListReceived(GameSessionInfo[] games) { }
	public virtual void OnReceivedClanList(ClanItem[] clans) { }
	public virtual void OnPingReceived(int sessionID, int ping) { }
	public virtual GameSessionInfo GetNewMatchInfo() { return null; }
	public virtual GameSessionInfo GetSelectedMatchInfo() { return null; }
	public virtual IEnumerator LogCreate() { yield break; }

	// inventory, store and promotions
	public virtual void OnPreviewLoaded(int id, Texture2D image) { }
	public virtual void OnPreviewLoaded(int itemID, Texture image) { }
	public virtual void OnPreviewLoaded(string packageName, Texture2D thumb) { }
	public virtual void OnPreviewLoaded(string packageName, ItemCategory category, Texture image) { }
	public virtual void On3DPreviewLoaded(int itemID) { }
	public virtual void OnItemInfoLoaded(ItemReference item) { }
	public virtual void OnItemListLoaded(ItemCategory category) { }
	public virtual void OnItemListLoaded(ItemCategory category, InventoryState iState) { }
	public virtual void OnPackageItemListLoaded(string objectName, ItemCategory cat) { }
	public virtual void OnNewItemsReceived(InventoryItem[] items) { }
	public virtual void OnEquippedItemsLoaded() { }
	public virtual void OnReceivedProgress() { }
	public virtual void OnMysteryBoxItemsLoaded(int itemID, int[] coins, int[] honors, int[] xp, ItemReference[] items, bool isDailyReward) { }
	public virtual void OnMysteryBoxOpened(int itemID, int coins, int honors, int xp, ItemReference[] items, bool isDailyReward) { }
	public virtual void NavigateTo(ItemType item, ItemWeaponType weapon, int id) { }
	public virtual void SetCurItem(int cur) { }
	public virtual void SetCurEquippedItem(int cur) { }
	public virtual void SetLastItemID(int id) { }
	public virtual void SetNextPopoutTime(float t) { }
	public virtual void SetDressingRoomVisible(bool b) { }
	public virtual bool ShouldDRBeVisible() { return false; }
	public virtual void ResetDressingRoom() { }
	public virtual void OnClassSelect(TabbedArea t) { }
	public virtual void OnLoadoutDropdown(Dropdown d) { }
	public virtual void OnLoadoutSelect(Setting l) { }
	public virtual void OnProgressionItem(UnlockList l) { }
	public virtual void OnShowArmorButton(GUIControl c) { }
	public virtual void OnList(GUIControl c) { }
	public virtual void DrawItemInfo() { }
	public virtual void DrawItemStats() { }
	public virtual void DrawVehicleInfo() { }
	public virtual void DrawVehicleLegend() { }
	public virtual void DrawMapModes() { }
	public virtual void DrawSortButton() { }
	public virtual void DrawAttachments() { }
	public virtual void DrawAttachments(GUIControl c, Rect pos) { }
	public virtual void DrawEqWeaponSlots() { }
	public virtual void DrawEqGearSlots() { }
	public virtual void DrawEqConsumableSlots() { }

	// achievements (its buttons are the engine's UI buttons)
	public virtual void Show(string state, List<PlayerAchievement> list) { }
	public virtual void Show(string state, List<PlayerAchievement> list, bool remote) { }
	public virtual int GetTotalAchievementPoints() { return 0; }
	public virtual void OnCategoryButton(UnityEngine.UI.Button b) { }
	public virtual void OnSubcategoryButton(UnityEngine.UI.Button b) { }
	public virtual void OnMissionButton(UnityEngine.UI.Button b) { }
	public virtual void OnToggleViews(UnityEngine.UI.Button b) { }
	public virtual void OnToggleValue(UnityEngine.UI.Toggle t) { }
	public virtual void OnCloseButton() { }

	// vote-kick
	public virtual void InitVotekick(string kickedPlayer, string initiatingPlayer, int reason, int neededToKick) { }
	public virtual void voteKick(bool kick) { }
	public virtual void OnButtonClick(Button b) { }
	public virtual void DrawVoteCount() { }
}
