using UnityEngine;

// The inspector values of the inventory, store, progression and reward pieces of the client scene.
public static class InventoryScene
{
	public static void Setup (GameObject root)
	{
		// The item data waits for the game server script, which the client scene holds too (not
		// as the server's scene); it finds GameNetwork on its own object.
		GameNetwork network = Find<GameNetwork> (root);
		network.gameObject.AddComponent<ServerScript> ().isServerScene = false;

		// The game assets' list, made known by GameAssetScript: the character that the dressing room
		// shows (no character bundle is at hand, so it stays unloaded and the pages show no dressing
		// room), and the operables' prefab list (the vehicles, VehiclePrefabs).
		DynamicAssets gameAssets = Find<DynamicAssets> (root);
		if (gameAssets.dynamicAssets == null || gameAssets.dynamicAssets.Length == 0)
		{
			GameObject operables = new GameObject ("Operables");
			operables.transform.parent = MatchPrefabs.Holder ();
			operables.AddComponent<DynamicObjects> ().prefabs = VehiclePrefabs.Operables ();
			gameAssets.dynamicAssets = new[] {
				new DynamicAsset { name = "player", objectName = "Player", path = "", version = 1 },
				new DynamicAsset { name = "operables", objectName = "Operables", path = "", version = 1, gameObject = operables } };
		}
		gameAssets.gameObject.AddComponent<GameAssetScript> ().gameAssets = gameAssets;

		InventoryController inventory = Find<InventoryController> (root);
		inventory.genericItem = MatchPrefabs.Item ("GenericItem");
		inventory.genericSpawnable = MatchPrefabs.Spawnable ();
		inventory.genericObjective = ObjectivePrefabs.Objective ();
		inventory.masterItemList = new ItemScript[ServerScene.ItemSlots];
		inventory.placeHolderWeapons = new ItemScript[ServerScene.WeaponKinds];
		for (int i = 0; i < ServerScene.WeaponKinds; i++)
			inventory.placeHolderWeapons [i] = MatchPrefabs.Weapon ("PlaceHolderWeapon" + i, (WeaponType)i);
		inventory.testObjects = new ItemScript[0];

		// The shared sounds: the vehicle and the infantry reload sound (an ammo dump plays one).
		if (SharedAssetManager.audioClips.Length < 2)
			SharedAssetManager.audioClips = new[] { new AudioClip { name = "VehicleReload" }, new AudioClip { name = "InfantryReload" } };

		// The inventory page's widgets, icons and tables; the landing page's item icons that it
		// draws the equipped slots with.
		InventoryGUI page = Find<InventoryGUI> (root);
		Scenes.Fill (page, page.transform, 10);
		// The arena page's mode icons go by game mode id (the master's run to 25).
		page.gameModeIcons = Textures (26);
		page.sellButton.text = "SELL";
		page.upgradeButton.text = "UPGRADE";
		page.openBoxButton.text = "OPEN";
		page.activateAddonButton.text = "ACTIVATE";
		page.deactivateAddonButton.text = "DEACTIVATE";
		page.unlockButton.text = "UNLOCK";
		page.resetPreviewButton.text = "RESET";
		page.showArmorButton.text = "ARMOR";
		LandingPageGUI landing = Find<LandingPageGUI> (root);
		if (landing.weaponTextures == null || landing.weaponTextures.Length == 0)
			landing.weaponTextures = Textures (10);
		if (landing.gearTextures == null || landing.gearTextures.Length == 0)
			landing.gearTextures = Textures (10);
		if (landing.addItemTex == null)
			landing.addItemTex = new Texture2D (1, 1);

		// The coin packs for sale with money, per payment provider (WindowManViewController picks the
		// provider by log-in mode and region; ids run to 10 and beyond), and the coin window's
		// option controls, one per provider.
		StoreManager store = Find<StoreManager> (root);
		store.priceList = new PriceGroup[12];
		for (int i = 0; i < store.priceList.Length; i++)
			store.priceList [i] = new PriceGroup { name = "USD", currencyCode = "USD", countryCode = "US", prices = new[] {
				new PriceItem { name = "$0.99", value = 0.99f, coins = 100, itemTexture = new Texture2D (1, 1) },
				new PriceItem { name = "$1.99", value = 1.99f, coins = 200, itemTexture = new Texture2D (1, 1) },
				new PriceItem { name = "$4.99", value = 4.99f, coins = 550, itemTexture = new Texture2D (1, 1) },
				new PriceItem { name = "$9.99", value = 9.99f, coins = 1200, itemTexture = new Texture2D (1, 1) } } };
		WindowManager windows = Find<WindowManager> (root);
		if (windows.options == null || windows.options.Length == 0)
		{
			windows.options = new CoinOption[store.priceList.Length];
			for (int i = 0; i < windows.options.Length; i++)
				Scenes.Fill (windows.options [i] = new CoinOption (), windows.transform, 1);
		}
		if (windows.providerIcons == null || windows.providerIcons.Length == 0)
			windows.providerIcons = Textures (store.priceList.Length);

		// The daily reward's five cards on the home page, and the currency prizes' pictures.
		HomePageGUI home = Find<HomePageGUI> (root);
		ItemListing cards = home.featuredItems;
		if (cards.textures == null || cards.textures.Length == 0)
			cards.textures = Textures (5);
		cards.rarities = new int[5];
		cards.counts = new string[5];
		home.coins = home.coins ?? new Texture2D (1, 1);
		home.honors = home.honors ?? new Texture2D (1, 1);
		home.xp = home.xp ?? new Texture2D (1, 1);
	}

	// The page's strips and regions, placed after the scene's cells (which end above y 252), clear of
	// the equipped slots' column at the left (x < 80) and of the item details (x 160-620 from y 306).
	public static void Place (InventoryGUI page)
	{
		// The category tabs: the code makes the strip a share of the screen's width (0.9; the store's,
		// with five tabs, 1.2); less 366 pixels, the store's tabs fit the 1280 pixels. The type list
		// pops out under the tab.
		page.categories.position = new Rect (100, 252, -366, 24);
		page.currentDropdown.position.y = 276;
		// The unlock list's rows are a fifth of its height each.
		page.unlockList.position = new Rect (920, 290, 300, 300);
		// The list's sort control is drawn only when the scene places it (a position and an anchor):
		// near the bottom of the screen; its options open under it.
		page.listSortButton.screenAnchor = new Rect (0, 0.85f, 0, 0);
		page.listSortButton.position = new Rect (1160, 0, 76, 16);
	}

	static Texture2D[] Textures (int count)
	{
		Texture2D[] textures = new Texture2D[count];
		for (int i = 0; i < count; i++)
			textures [i] = new Texture2D (1, 1);
		return textures;
	}

	static T Find<T> (GameObject root) where T : Component
	{
		return (T)root.GetComponentInChildren (typeof (T), true);
	}
}
