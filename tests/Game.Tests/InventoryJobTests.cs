using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The inventory, store, progression, mystery boxes and the daily reward, run in the client
// scene against the backend stand-in in this process, driven by scripted input.
public class InventoryJobTests : IDisposable
{
	readonly Backend.Server backend = new Backend.Server ();
	readonly Backend.Ports ports;

	public InventoryJobTests ()
	{
		ports = backend.Start ();
	}

	public void Dispose ()
	{
		backend.Stop ();
	}

	// ---------------------------------------------------------------- the session

	// The client scene, logged in as a fresh account; prepare changes the account before log-in. The
	// daily reward shows only when asked for (else today's is marked as taken).
	void LogIn (Action<Backend.Account> prepare = null, bool daily = false)
	{
		EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
		EngineSettings.DataDir = Path.Combine (Path.GetTempPath (), "invtest_" + Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("GAME_MASTER_HOST", "127.0.0.1");
		Environment.SetEnvironmentVariable ("GAME_MASTER_PORT", ports.Master.ToString ());
		lock (backend.Sync)
		{
			Backend.Account a = backend.State.NewAccount ("tester", "secret1", "Tester", "t@example.org", 0, "");
			if (!daily)
				a.LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
			prepare?.Invoke (a);
		}
		NewScene ();
		SceneManager.LoadScene (BuildTargetController.theInstance.clientSceneName);
		Assert.True (Until (() => InventoryController.itemDataLoaded && MSConnectionClientSide.theInstance != null, 20), "item data");
		MSConnectionClientSide.theInstance.doLogin ("tester", "secret1");
		Assert.True (Until (() => LobbyController.isLoggedIn && InventoryController.equipedItems != null, 20), "log-in");
		Frames (20);
	}

	// A start of the program: the engine's state and the game's statics as a new process has them
	// (Statics, beside the lobby's tests), the last master link closed.
	static void NewScene ()
	{
		MSConnectionClientSide.connection?.Disconnect ();
		EngineLoop.Reset ();
		Statics.Reset (typeof (Scenes).Assembly);
		FeatureManager.LoadSettings ();
		Scenes.Register ();
	}

	Backend.Account Account { get { lock (backend.Sync) return backend.State.ByLogin ("tester"); } }

	T Backend<T> (Func<Backend.Account, T> read)
	{
		lock (backend.Sync) return read (backend.State.ByLogin ("tester"));
	}

	static T Page<T> () where T : Component
	{
		foreach (GameObject go in EngineLoop.AllGameObjects)
		{
			T c = go.GetComponent<T> ();
			if (c != null)
				return c;
		}
		return null;
	}

	static InventoryGUI Inventory { get { return Page<InventoryGUI> (); } }

	static void Frames (int n)
	{
		for (int i = 0; i < n; i++) { EngineLoop.Step (0.05f); Thread.Sleep (2); }
	}

	static bool Until (Func<bool> done, double seconds)
	{
		var clock = Stopwatch.StartNew ();
		while (!done ())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				return false;
			EngineLoop.Step (0.05f);
			Thread.Sleep (2);
		}
		return true;
	}

	// Steps frames until the condition holds (5 s at most); a failure shows the last frame.
	static void Expect (Func<bool> done, string what)
	{
		Assert.True (Until (done, 5), what + "\n" + GUIDriver.DumpScreen ());
	}

	// Runs scripted input lines to their end (bounded), then a few frames for the replies.
	static void Input (params string[] lines)
	{
		InputDriver.Load (new StringReader (string.Join ("\n", lines)));
		Assert.True (Until (() => InputDriver.Finished, 30), "input: " + string.Join (" | ", lines));
		Frames (10);
	}

	// A click on the control showing exactly this text (the one drawn last, so a window's button wins
	// over the page under it), as a person would aim at it: scripted input clicks at its centre.
	static void Tap (string text, bool first = false)
	{
		Tuple<string, Rect, string> hit = null;
		Func<Tuple<string, Rect, string>, bool> match = c => c.Item3 == text && c.Item1 != "label" && c.Item1 != "texture";
		Assert.True (Until (() => (hit = first ? LobbyClient.Controls ().FirstOrDefault (match) : LobbyClient.Controls ().LastOrDefault (match)) != null, 10), "no control " + text + "\n" + GUIDriver.DumpScreen ());
		TapAt (hit.Item2);
	}

	static void TapAt (Rect r)
	{
		Input (string.Format (CultureInfo.InvariantCulture, "click @{0},{1}", r.x + r.width / 2, r.y + r.height / 2));
	}

	// Controls drawn whole on the 1280x720 screen.
	static void OnScreen (IEnumerable<Rect> rects)
	{
		foreach (Rect r in rects)
			Assert.True (r.xMin >= 0 && r.yMin >= 0 && r.xMax <= 1280 && r.yMax <= 720 && r.width > 0 && r.height > 0, "off the screen: " + r + "\n" + GUIDriver.DumpScreen ());
	}

	// The page's category tabs as drawn.
	static IEnumerable<Rect> Tabs { get { return LobbyClient.Controls ().Where (c => c.Item1 == "draw" && c.Item2.y == Inventory.categories.GetAlignedPos ().y).Select (c => c.Item2); } }

	static bool Shows (string text) { return LobbyClient.Controls ().Any (c => c.Item3 == text); }

	// Snapshot of what the account holds: coins, honors, xp and item counts.
	string Holdings ()
	{
		return Backend (a => a.Coins + "/" + a.Honors + "/" + a.Xp + "/" + string.Join (",", a.Items.OrderBy (o => o.Id).Select (o => o.Id + "x" + o.Count)));
	}

	static string[] Listed { get { return Inventory.itemList.items ?? new string[0]; } }

	// ---------------------------------------------------------------- the jobs

	// Browse the owned weapons by category, sort them by name, equip one, list the owned tank,
	// unassign a consumable from the quickbar, and switch to another loadout.
	[Fact]
	public void InventoryBrowseSortEquipUnequipAndLoadout ()
	{
		LogIn (a => { a.Items.Add (new Backend.Owned { Id = 2 }); a.Items.Add (new Backend.Owned { Id = 32 }); a.Items.Add (new Backend.Owned { Id = 25 }); });
		Tap ("CHARACTER");
		Tap ("INVENTORY");
		Expect (() => Listed.Length == 3, string.Join (",", Listed));

		OnScreen (Tabs.Append (Inventory.listSortButton.GetAlignedPos ()));
		Tap ("WEAPONS");
		Tap ("SECONDARY");
		Expect (() => Listed.SequenceEqual (new[] { "SERVICE PISTOL" }), string.Join (",", Listed));
		Tap ("WEAPONS");
		Tap ("ASSAULT");
		Assert.True (Until (() => Listed.Length == 3, 5));
		// The equipped weapons' rows (their labels at the left edge) open their own lists.
		TapAt (LobbyClient.Controls ().Last (c => c.Item1 == "label" && c.Item3 == "SECONDARY" && c.Item2.x == 0).Item2);
		Expect (() => Listed.SequenceEqual (new[] { "SERVICE PISTOL" }), string.Join (",", Listed));
		TapAt (LobbyClient.Controls ().Last (c => c.Item1 == "label" && c.Item3 == "PRIMARY" && c.Item2.x == 0).Item2);
		Expect (() => Listed.Length == 3, string.Join (",", Listed));

		TapAt (Inventory.listSortButton.GetAlignedPos ());
		Tap ("Name");
		Assert.Equal (new[] { "BATTLE RIFLE", "CARBINE", "COMPACT RIFLE" }, Listed);
		Assert.Equal ((int)ItemSortType.Alphabetical, PlayerPrefs2.GetInt ("InventorySortType", 0));

		Tap ("BATTLE RIFLE");
		Tap ("EQUIP");
		Expect (() => InventoryController.equipedItems [0]?.id == 2, "equipped on the client");
		Assert.Equal (2, Backend (a => a.Loadouts [0][0]));

		Tap ("VEHICLES");
		Expect (() => Listed.SequenceEqual (new[] { "BATTLE TANK" }), string.Join (",", Listed));

		Tap ("ITEMS");
		Tap ("MED KIT");
		Tap ("UNASSIGN");
		Expect (() => InventoryController.equipedItems [26] == null, "unassigned on the client");
		Assert.Equal (-1, Backend (a => a.Loadouts [0][26]));

		Tap ("WEAPONS");
		Tap ("LOADOUT1");
		Tap ("LOADOUT2");
		Expect (() => ClientScript.loadout == 1 && InventoryController.equipedItems [0]?.id == 1, "second loadout");
		Assert.Equal (1, Backend (a => a.Loadout));
		Assert.Equal (2, Backend (a => a.Loadouts [0][0]));
	}

	// Buy with coins and with honors, rent for a day, and buy a bundle on promotion.
	[Fact]
	public void StoreBuyWithCoinsAndHonorsRentAndBundle ()
	{
		LogIn ();
		Tap ("CHARACTER");
		Tap ("STORE");
		Assert.Equal (5, Tabs.Count ());
		OnScreen (Tabs);
		Tap ("WEAPONS", true);
		Tap ("BATTLE RIFLE");
		Tap ("BUY");
		Tap ("150");
		Tap ("BUY");
		Expect (() => InventoryController.credits == 350, "coins after buying: " + InventoryController.credits);
		Assert.Equal (-1L, Backend (a => a.Find (2).Expires));

		Tap ("COMPACT RIFLE");
		Tap ("BUY");
		Tap ("1,300");
		Tap ("BUY");
		Expect (() => InventoryController.honorPoints == 3700, "honors after buying: " + InventoryController.honorPoints);
		Assert.NotNull (Backend (a => a.Find (32)));
		// The weapons bag sent again after the second purchase still marks both rifles as owned.
		Expect (() => InventoryController.hasItem [2] && InventoryController.hasItem [32], "owned after the bag came again");

		Tap ("WEAPONS", true);
		Tap ("SUPPORT");
		Tap ("SQUAD GUN");
		Tap ("BUY");
		Tap ("RENT");
		Tap ("18");
		Tap ("RENT");
		Expect (() => InventoryController.credits == 332, "coins after renting: " + InventoryController.credits);
		long day = DateTimeOffset.UtcNow.ToUnixTimeSeconds () + 86400;
		Assert.InRange (Backend (a => a.Find (3).Expires), day - 60, day + 60);

		Tap ("PROMOTIONS", true);
		Tap ("STARTER PACK(*)");
		Tap ("BUY");
		Tap ("BUY");
		Expect (() => InventoryController.credits == 132, "coins after the bundle: " + InventoryController.credits);
		Assert.True (Backend (a => a.Find (6) != null && a.Find (9) != null));
	}

	// Sell an item for honors, after buying a handgun (a new item, marked on the weapons' type
	// list), with no exception in the log; upgrade another one tier.
	[Fact]
	public void InventorySellAndUpgrade ()
	{
		LogIn (a => { a.Xp = 50; a.Items.Add (new Backend.Owned { Id = 2 }); a.Items.Add (new Backend.Owned { Id = 32 }); });
		var log = new StringWriter ();
		TextWriter err = Console.Error;
		Console.SetError (TextWriter.Synchronized (log));
		try
		{
			Tap ("CHARACTER");
			Tap ("STORE");
			Tap ("WEAPONS", true);
			Tap ("SECONDARY");
			Tap ("MAGNUM");
			Tap ("BUY");
			Tap ("90");
			Tap ("BUY");
			Expect (() => InventoryController.credits == 410, "coins after buying: " + InventoryController.credits);
			Tap ("INVENTORY");
			Tap ("WEAPONS");
			Tap ("ASSAULT");
			Tap ("BATTLE RIFLE");
			Tap ("SELL");
			Tap ("SELL");
			Expect (() => InventoryController.honorPoints == 5900 && !Listed.Contains ("BATTLE RIFLE"), "honors after selling: " + InventoryController.honorPoints);
		}
		finally { Console.SetError (err); }
		Assert.DoesNotContain ("Exception", log.ToString ());
		Assert.Null (Backend (a => a.Find (2)));

		Tap ("COMPACT RIFLE");
		Tap ("UPGRADE");
		Tap ("UPGRADE");
		Expect (() => InventoryController.getItemData (32)?.level == 1, "tier on the client");
		Assert.Equal (1, Backend (a => a.Find (32).Level));
		// One step's price, in either currency.
		Assert.True (Backend (a => a.Coins == 380 && a.Honors == 5900 || a.Coins == 410 && a.Honors == 4900), Holdings ());
	}

	// Too few coins: the store refuses (and so does the server when asked anyway); buying coins
	// with money goes to the payment page, which the billing stand-in answers unpaid.
	[Fact]
	public void TooFewCoinsRefusedAndCoinsForMoneyUnpaid ()
	{
		LogIn (a => a.Coins = 100);
		// The desktop build's log-in mode: coin packs open the payment page.
		LobbyController.loginMode = LoginMode.Login;
		Tap ("CHARACTER");
		Tap ("STORE");
		Tap ("WEAPONS", true);
		Tap ("BATTLE RIFLE");
		Tap ("BUY");
		Tap ("150");
		Tap ("BUY");
		Expect (() => Shows ("You don't have enough coins."), "refusal shown");
		MSConnectionClientSide.buyItem (2, BuyMethod.Permanent, true, -1, 1, -1);
		Frames (20);
		Assert.Equal ("100/5000/0/1x1,5x1,7x1,10x3", Holdings ());
		Assert.Equal (100, InventoryController.credits);

		Tap ("OK");
		Frames (30);
		Tap ("550");
		Tap ("BUY");
		int id = Account.Id;
		Assert.True (Until (() => { lock (backend.Sync) return backend.State.Db.Events.Any (e => e.Contains ("coin purchase unpaid user=" + id)); }, 10), "the payment page was not reached");
		Frames (20);
		Assert.Equal (100, Backend (a => a.Coins));
		Assert.Equal (100, InventoryController.credits);
	}

	// An item and an arena are unlocked at the level they open at; the next ones stay locked.
	[Fact]
	public void ProgressionUnlocksItemsAndArenasByLevel ()
	{
		LogIn (a => a.Xp = 300);
		Assert.Equal (3, ProgressionController.getLevel (ClientScript.reportedxp));
		Tap ("CHARACTER");
		Tap ("UNLOCK");
		Tap ("WEAPONS", true);
		Expect (() => Inventory.unlockList.itemStates?.SequenceEqual (new[] { 0, 1, 2 }) == true, "assault unlocks");
		// Each row is picked at its own place, and no other control answers the click.
		OnScreen (Tabs.Concat (LobbyClient.Controls ().Where (c => c.Item1 == "label" && c.Item3.EndsWith ("RIFLE")).Select (c => c.Item2)));
		TapAt (LobbyClient.Controls ().First (c => c.Item3 == "BATTLE RIFLE").Item2);
		Expect (() => Inventory.unlockList.selected == 2 && !Inventory.buyButton.activeSelf && !Inventory.currentDropdown.open, "the locked rifle picked");
		TapAt (LobbyClient.Controls ().First (c => c.Item3 == "COMPACT RIFLE").Item2);
		Expect (() => Inventory.unlockList.selected == 1 && Inventory.buyButton.activeSelf && !Inventory.currentDropdown.open, "the next rifle picked");
		Tap ("UNLOCK", true);
		Tap ("50");
		Tap ("UNLOCK");
		Expect (() => ProgressionController.getProgress (ProgressionType.Assault) == 2, "assault progress");
		Assert.Equal (2, Backend (a => a.Progression [0]));
		Expect (() => Inventory.unlockList.itemStates.SequenceEqual (new[] { 0, 0, 2 }), "the level 4 rifle stays locked");

		Tap ("ARENAS", true);
		Expect (() => Inventory.unlockList.itemStates?.SequenceEqual (new[] { 0, 0, 1 }) == true, "arena unlocks");
		Tap ("UNLOCK", true);
		Tap ("80");
		Tap ("UNLOCK");
		Expect (() => ProgressionController.arenaProgress == 3, "arena progress");
		Assert.Equal (3, Backend (a => a.Progression [8]));
		Assert.Equal (500 - 50 - 80, Backend (a => a.Coins));
	}

	// The daily reward is rolled at log-in and revealed on the card picked; a mystery box from
	// the inventory is opened.
	[Fact]
	public void DailyRewardAndMysteryBox ()
	{
		LogIn (a => a.Items.Add (new Backend.Owned { Id = 29, Count = 2 }), true);
		Assert.True (Until (() => Shows ("DAILY REWARD") && LobbyClient.Controls ().Count (c => c.Item1 == "button" && c.Item3 == "" && c.Item2.height > 100) == 5, 10), "five cards");
		Assert.Equal (DateTime.UtcNow.ToString ("yyyy-MM-dd"), Backend (a => a.LastDaily));
		Assert.Equal (1, Backend (a => a.LoginStreak));
		Assert.NotEqual ("500/5000/0/1x1,5x1,7x1,10x3,29x2", Holdings ());
		TapAt (LobbyClient.Controls ().First (c => c.Item1 == "button" && c.Item3 == "" && c.Item2.height > 100).Item2);
		Tap ("CONTINUE");
		Expect (() => Shows ("CHARACTER"), "home page after the daily reward");

		string before = Holdings ();
		Tap ("CHARACTER");
		Tap ("INVENTORY");
		Tap ("ITEMS");
		Tap ("CHESTS");
		Tap ("BRONZE BOX");
		Tap ("OPEN");
		Tap ("OPEN");
		Expect (() => Backend (a => a.Find (29).Count) == 1, "one box opened");
		Assert.NotEqual (before.Replace ("29x2", "29x1"), Holdings ());
	}

	// ---------------------------------------------------------------- the rules

	[Fact]
	public void PricesAndRentals ()
	{
		var item = new InventoryItem (2) { itemType = ItemType.PrimaryWeapon, price = 100, honors = 300 };
		Assert.Equal (new[] { 100, 10, 20, 50 }, new[] { BuyMethod.Permanent, BuyMethod.DayRental, BuyMethod.WeekRental, BuyMethod.MonthRental }.Select (item.getCoinPrice));
		Assert.Equal (new[] { 300, 10, 52, 150 }, new[] { BuyMethod.Permanent, BuyMethod.DayRental, BuyMethod.WeekRental, BuyMethod.MonthRental }.Select (item.getHonorPrice));
		RewardController.freeRentals = true;
		try { Assert.Equal (0, item.getHonorPrice (BuyMethod.DayRental)); }
		finally { RewardController.freeRentals = false; }
		item.consumable = true;
		Assert.Equal (300, item.getHonorPrice (BuyMethod.DayRental));
		Assert.Equal (-1, new InventoryItem (3) { price = -1 }.getCoinPrice (BuyMethod.Permanent));
	}

	[Fact]
	public void PurchasesBeyondTheBalanceAreRefusedBeforeSending ()
	{
		var item = new InventoryItem (2) { itemType = ItemType.PrimaryWeapon, price = 150, honors = 1800 };
		InventoryController.credits = 149;
		InventoryController.honorPoints = 1799;
		Assert.False (InventoryController.buyItem (item, BuyMethod.Permanent, true, -1));
		Assert.False (InventoryController.buyItem (item, BuyMethod.Permanent, false, -1));
		Assert.False (InventoryController.buyItem (item, BuyMethod.DayRental, true, -1, 10));
		Assert.False (InventoryController.buyBundle (item, "Bundles", true));
		InventoryController.credits = InventoryController.honorPoints = 0;
	}

	// A spawnable picked for unloading stays loaded when it is placed in the world during the grace
	// period.
	[Fact]
	public void APlacedSpawnableIsNotUnloaded ()
	{
		LogIn ();
		InventoryItem airdrop = InventoryController.itemList [484];
		var loaded = new List<InventoryItem> { airdrop };
		DynamicAssetController.theInstance.StartCoroutine (DynamicAssetController.theInstance.unloadSpawnable (loaded, false));
		Assert.True (Until (() => loaded.Count == 0, 5), "picked for unloading");
		GameObject go = new GameObject ("Airdrop");
		go.SetActive (false);
		SpawnableObject placed = go.AddComponent<SpawnableObject> ();
		placed.itemID = 484;
		ClientScript.dynamicObjects [1] = new DynamicObject { spawnable = placed };
		Assert.True (Until (() => loaded.Contains (airdrop), 15), "kept while placed");
	}

	// A first catalogue request that takes over 30 seconds is given up, and the retry loads it.
	[Fact]
	public void TheItemCatalogueLoadsOnRetryAfterASlowFirstRequest ()
	{
		EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
		EngineSettings.DataDir = Path.Combine (Path.GetTempPath (), "invtest_" + Guid.NewGuid ().ToString ("N"));
		NewScene ();
		SceneManager.LoadScene (BuildTargetController.theInstance.clientSceneName);
		// The catalogue is asked for once the spawnables are in; the backend answers no request
		// while its lock is held.
		Assert.True (Until (() => SpawnableDataManager.IsInit (), 20), "spawnable data");
		lock (backend.Sync)
			for (int i = 0; i < 40; i++)
				EngineLoop.Step (1f);
		Assert.True (Until (() => InventoryController.itemDataLoaded, 20), "item data");
	}

	// The catalogue the web stand-in serves, as the game's own loader reads it into the item list.
	[Fact]
	public void TheItemCatalogueParses ()
	{
		EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
		EngineSettings.DataDir = Path.Combine (Path.GetTempPath (), "invtest_" + Guid.NewGuid ().ToString ("N"));
		NewScene ();
		SceneManager.LoadScene (BuildTargetController.theInstance.clientSceneName);
		Assert.True (Until (() => InventoryController.itemDataLoaded, 20), "item data");
		InventoryItem[] items = InventoryController.itemList;
		Assert.Equal ("Battle Rifle", items [2].title);
		Assert.Equal (150f, items [2].price);
		Assert.Equal (1800f, items [2].honors);
		Assert.True (items [2].rentable && items [2].sellable && items [2].receivedInfo);
		Assert.Equal (ItemType.PrimaryWeapon, items [2].itemType);
		Assert.Equal (new[] { ItemWeaponType.Assault, ItemWeaponType.Support, ItemWeaponType.Sniper, ItemWeaponType.Handgun, ItemWeaponType.Melee },
			new[] { 2, 3, 4, 5, 7 }.Select (i => (ItemWeaponType)items [i].weaponType));
		Assert.True (items [8].isGear () && items [8].gear != null && items [9].isGear ());
		Assert.Equal ("gear/he_basic.png", items [8].gear.texturePath);
		Assert.True (items [10].consumable && items [10].itemType == ItemType.Consumable);
		Assert.True (items [25].isOperable ());
		Assert.Equal (ItemType.MysteryBox, items [29].itemType);
		Assert.True (items [31].itemType == ItemType.Package && items [31].bundle);
		Assert.Equal (ItemType.SecondaryItem, InventoryController.theInstance.masterItemList [5].itemType);
		// The defaults the game falls back on per class and team (getWeaponSlot) are catalogue weapons of
		// the class's type, a handgun and a knife.
		for (int c = 0; c < 4; c++)
			for (int team = 0; team < 2; team++)
				Assert.Equal (new[] { c, 6, 7 }, new[] { 0, 1, 2 }.Select (s => items [InventoryController.getWeaponSlot (team, c, s)]).Select (i => i.receivedInfo ? i.weaponType : -1));
	}
}
