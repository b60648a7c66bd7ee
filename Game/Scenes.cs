using System;
using System.Collections.Generic;
using System.Reflection;
using Headless;
using UnityEngine;

// The scenes that the engine would load from the build, made in code: the GameObjects each scene holds,
// with the project's own components and the inspector values that the code dereferences.
public static class Scenes
{
	public const string Server = "Server";

	// Hosts and ports: this machine and the backend stand-in's defaults, unless a setting says otherwise.
	public static string MasterHost { get { return Setting ("GAME_MASTER_HOST", "127.0.0.1"); } }
	public static int MasterPort { get { return int.Parse (Setting ("GAME_MASTER_PORT", "21000")); } }

	static string Setting (string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable (name);
		return string.IsNullOrEmpty (value) ? fallback : value;
	}

	// Build index 0 is the client scene, the arenas follow it (arena id + 1), then the dedicated server's scene.
	public static void Register ()
	{
		BuildTargetController.init ();
		EngineLoop.RegisterScene (BuildTargetController.theInstance.clientSceneName, BuildLobby);
		ArenaScene.Register ();
		EngineLoop.RegisterScene (Server, ServerScene.Build);
		ExplosivePrefabs.Register ();
		ItemPrefabs.Register ();
		// The project's input settings: the UI's submit button, which the HUD's chat sends with.
		InputDriver.BindButton ("UIS", KeyCode.Return, KeyCode.KeypadEnter);
	}

	public static GUISkin Skin ()
	{
		GUISkin skin = new GUISkin ();
		Texture2D white = new Texture2D (1, 1);
		string[] names = { "BorderedButton", "DropdownButton", "TitleBar", "Window", "Box", "Sidebar_R", "Button", "Label", "TextField" };
		GUIStyle[] custom = new GUIStyle[40 + names.Length];
		for (int i = 0; i < custom.Length; i++)
			custom [i] = new GUIStyle { name = i < 40 ? "Custom" + i : names [i - 40] };
		skin.customStyles = custom;
		skin.box.normal.background = white;
		skin.label.hover.background = white;
		return skin;
	}

	internal static GameObject root;

	internal static T Add<T> (string name) where T : Component
	{
		GameObject go = new GameObject (name);
		go.transform.parent = root.transform;
		return go.AddComponent<T> ();
	}

	// The client ("lobby") scene: menus, the master-server link, and the match's client side.
	public static void BuildLobby ()
	{
		root = new GameObject ("Lobby");
		root.SetActive (false);
		root.AddComponent<DontDestroyScript> ();
		GUISkin skin = Skin ();

		FeatureManager features = Add<FeatureManager> ("Features");
		features.m_menuBackgroundImage = features.m_splashImage = new Texture2D (1, 1);
		features.m_newMenuBackgroundImage = Sprite.Create (features.m_splashImage, new Rect (0, 0, 1, 1), Vector2.zero);
		Add<LocalizationController> ("Localization");

		MSConnectionClientSide master = Add<MSConnectionClientSide> ("MasterServer");
		// The account server's name; the master's address comes from the server list, fetched at start.
		master.accountServerName = MasterHost;
		master.masterServerPort = MasterPort;

		GameControllerScript game = Add<GameControllerScript> ("GameController");
		game.m_rcskin = skin;
		game.audioListener = Add<AudioListener> ("AudioListener").transform;
		game.gameCameraPrefab = new GameObject ("GameCamera");
		game.gameCameraPrefab.AddComponent<Camera> ();
		game.gameCameraPrefab.SetActive (false);
		game.gameCameraPrefab.transform.parent = root.transform;
		game.hudController = Add<HUDController> ("HUD");
		// Shots and splashes pass the engine's "Ignore Raycast" layer (2), where trigger volumes sit.
		game.projectileIgnoreMask = game.projectileIgnoreMaskIncludeSelf = 1 << 2;

		// NetworkFunctions finds GameNetwork on its own object.
		Add<GameNetwork> ("Network").gameObject.AddComponent<NetworkFunctions> ();
		DynamicAssetController assets = Add<DynamicAssetController> ("DynamicAssetController");
		assets.baseURL = "http://127.0.0.1/";
		foreach (Type t in new[] { typeof (ClientScript),
			typeof (DynamicAssets), typeof (AnalyticsManager), typeof (GameSettingsController), typeof (SocialController), typeof (ClanController),
			typeof (StoreManager), typeof (InventoryController), typeof (NetworkChatScript), typeof (MysteryBoxManager), typeof (SpawnableDataManager),
			typeof (SpawnableProgressionManager), typeof (RewardGUI), typeof (AchievementController), typeof (MenuController),
			typeof (UnityEngine.EventSystems.EventSystem) })
			Add<Transform> (t.Name).gameObject.AddComponent (t);

		// The character preview renders with a camera of its own, turning the model under its anchor.
		Camera previewCamera = Add<Camera> ("CharacterGUI");
		previewCamera.gameObject.AddComponent<CharacterGUI> ().characterRef = new GameObject ("CharacterRef").transform;
		previewCamera.GetComponent<CharacterGUI> ().characterRef.parent = previewCamera.transform;

		LobbyController lobby = Add<LobbyController> ("LobbyController");
		// GAME_BASE_CAMP=1: the build with the base camp (new players are sent to basic training).
		lobby.baseCamp = Setting ("GAME_BASE_CAMP", "") == "1";
		// The social network's controller sits beside the lobby, which sends it the platform's messages.
		lobby.gameObject.AddComponent<FBController> ();
		NavMenuViewController nav = Add<NavMenuViewController> ("NavMenu");
		nav.menuCanvas = new GameObject ("MenuCanvas");
		nav.menuCanvas.AddComponent<Canvas> ();
		nav.menuCanvas.transform.parent = root.transform;
		NewNavMenu menu = Add<NewNavMenu> ("NewNavMenu");
		menu.skin = skin;
		menu.qualityColors = new[] { Color.white, Color.green, Color.blue, new Color (1, 0, 1), Color.yellow };
		SocialViewController social = Add<SocialViewController> ("SocialPage");
		lobby.viewController = social;
		nav.homePage = Add<HomePageGUI> ("HomePage");
		nav.newsPage = Add<NewsPage> ("NewsPage");
		nav.landingPage = Add<LandingPageGUI> ("LandingPage");
		nav.socialPage = social;
		nav.settingsPage = Add<SettingsGUI> ("SettingsPage");
		nav.helpdeskWindow = Add<HelpdeskWindow> ("Helpdesk");
		nav.inventoryPage = Add<InventoryGUI> ("InventoryPage");
		nav.vehicleGUI = Add<VehicleSpawnGUI> ("VehiclePage");
		nav.matchMakerGUI = Add<MatchMakerGUI> ("MatchMakerPage");
		nav.matchGUI = Add<MatchGUI> ("MatchPage");
		foreach (Type t in new[] { typeof (HomePageController), typeof (LandingPageViewController), typeof (WindowManager),
			typeof (WindowManViewController), typeof (MatchMakerViewController), typeof (MatchViewController), typeof (SettingsViewController),
			typeof (HelpdeskController), typeof (InventoryViewController), typeof (VehicleSpawnViewController), typeof (VotekickController),
			typeof (AchievementViewController) })
			Add<Transform> (t.Name).gameObject.AddComponent (t);
		HomePageGUI home = (HomePageGUI)nav.homePage;
		home.news = nav.newsPage;
		home.guest.text = "PLAY AS GUEST";
		home.fbLogin.text = "SOCIAL LOGIN";
		home.achievementsButton.text = "ACHIEVEMENTS";
		home.missionsButton.text = "MISSIONS";
		// Lists and arrays of the sizes the pages index, and the pages' own objects.
		PromoArea promos = ((LandingPageGUI)nav.landingPage).promoArea;
		promos.itemsPerPage = promos.itemsPerRow = 3;
		promos.promoItems = new[] { new PromoItem (), new PromoItem (), new PromoItem () };
		WindowManager windows = (WindowManager)root.GetComponentInChildren (typeof (WindowManager), true);
		windows.options = new[] { new CoinOption (), new CoinOption (), new CoinOption (), new CoinOption (), new CoinOption (), new CoinOption () };
		windows.providerIcons = new Texture2D[10];
		for (int i = 0; i < windows.providerIcons.Length; i++)
			windows.providerIcons [i] = new Texture2D (1, 1);
		foreach (TabbedArea tabs in new[] { windows.method, windows.providers, windows.flags })
			tabs.tabs = new List<Tab> { new Tab () };
		MatchGUI match = (MatchGUI)nav.matchGUI;
		match.teamButtons = new[] { new Button (), new Button (), new Button (), new Button () };
		match.classIcons = new[] { new Texture2D (1, 1), new Texture2D (1, 1), new Texture2D (1, 1), new Texture2D (1, 1) };
		match.menuTints = new[] { Color.white };
		match.teamColors2 = match.playerHighlights = new[] { Color.white, Color.red, Color.blue, Color.green };
		// The deploy screen's vote kick button (shown while the account has votes left).
		match.voteKickEnabled = true;
		VehicleSpawnGUI vehicles = (VehicleSpawnGUI)nav.vehicleGUI;
		vehicles.types.tabs = new List<Tab> { new Tab (), new Tab (), new Tab (), new Tab (), new Tab () };
		vehicles.extendedVehicleImages = new[] { new Texture2D (1, 1), new Texture2D (1, 1) };
		InventoryGUI inventory = (InventoryGUI)nav.inventoryPage;
		inventory.classSelect.tabs = new List<Tab> { new Tab (), new Tab (), new Tab (), new Tab () };
		inventory.loadoutSelect.values = new string[8];
		inventory.characterPreview = Add<LocalCharacter> ("CharacterPreview");
		Item3DPreview preview = Add<Item3DPreview> ("ItemPreview");
		Fill (preview, preview.transform, 1);

		// The achievements page is drawn with engine UI objects: its widgets, rows and row prefabs.
		AchievementViewController achievements = (AchievementViewController)root.GetComponentInChildren (typeof (AchievementViewController), true);
		achievements.UISubcategoryPrefab = Prefab ("Subcategory", typeof (UnityEngine.UI.Image), typeof (UnityEngine.UI.Button), typeof (UIButtonEvent));
		new GameObject ("Label").AddComponent<UnityEngine.UI.Text> ().transform.parent = achievements.UISubcategoryPrefab.transform;
		achievements.UIAchievementPrefab = Prefab ("Achievement", typeof (UIAchievement));
		achievements.UIMissionPrefab = Prefab ("Mission", typeof (UIAchievement));
		achievements.canvasObject = new GameObject ("Canvas");
		achievements.canvasObject.AddComponent<Canvas> ().transform.parent = achievements.transform;
		achievements.canvasObject.SetActive (false);
		Fill (achievements, achievements.canvasObject.transform, 6, typeof (UIAchievement), typeof (UIDropdown));
		// The help desk's LOGIN ID field has a name of its own, apart from the login form's idField.
		((HelpdeskWindow)nav.helpdeskWindow).idField.controlName = "helpdeskIdField";
		SettingsGUI settings = (SettingsGUI)nav.settingsPage;
		settings.sToggle.toggle = settings.mToggle.toggle = true;
		// The match maker: an icon for each game mode id (the master's run to 25) and for each match
		// type (friendly, clan, versus, team, clan vs clan), row colours and backgrounds, and the
		// texts the code leaves to the inspector.
		MatchMakerGUI matchMaker = (MatchMakerGUI)nav.matchMakerGUI;
		matchMaker.gameModeIcons = new Texture2D[26];
		for (int i = 0; i < matchMaker.gameModeIcons.Length; i++)
			matchMaker.gameModeIcons [i] = new Texture2D (1, 1);
		matchMaker.typeIcons = new[] { new Texture2D (1, 1), new Texture2D (1, 1), new Texture2D (1, 1), new Texture2D (1, 1), new Texture2D (1, 1) };
		matchMaker.background = matchMaker.overlay = matchMaker.fill = matchMaker.bgImage = new Texture2D (1, 1);
		matchMaker.goodColor = Color.green;
		matchMaker.badColor = Color.red;
		matchMaker.fillColor = new Color (0.2f, 0.2f, 0.2f, 0.5f);
		matchMaker.fillColor2 = new Color (0.3f, 0.3f, 0.3f, 0.5f);
		matchMaker.selectedColor = Color.white;
		matchMaker.darkenColor = new Color (0, 0, 0, 0.5f);
		matchMaker.createTitle.text = "CREATE";
		matchMaker.matchTypeLabel.text = "MATCH TYPE";
		matchMaker.typeSort.text = "TYPE";
		matchMaker.arenaSort.text = "ARENA";
		matchMaker.timeSort.text = "TIME";
		matchMaker.modeSort.text = "MODE";
		matchMaker.playersSort.text = "PLAYERS";
		matchMaker.pingSort.text = "PING";
		matchMaker.clanFind.text = "FIND";
		matchMaker.closeMatchButton.text = "CLOSE MATCH";
		foreach (Label background in new[] { matchMaker.mapImage, matchMaker.mapTypeImage, matchMaker.modeImage, matchMaker.infoMapBG,
			matchMaker.infoModeBG, matchMaker.optionsBG, matchMaker.sortBackground, matchMaker.listArea, matchMaker.serverStringLabel })
			background.text = "";
		matchMaker.invisiButton.text = "";

		InventoryScene.Setup (root);
		SocialScene.Setup (root);
		MatchPrefabs.AddToLobby (root);
		Wire (root);
		Layout (root);
		InventoryScene.Place (inventory);
		// The match list is a region of rows, not a cell: the lower part of the screen.
		matchMaker.listArea.position = new Rect (0, 400, 1280, 300);
		// The settings' scroll area is the options panel it scrolls, the page's screen: it clips its
		// options to itself, and they keep their cells within it.
		settings.scrollArea.position = new Rect (0, 0, 1280, 720);
		root.SetActive (true);
	}

	// Inspector references between the scene's own components: a field of a project type that the
	// scene holds exactly one component of gets that component, as the scene's author wired it.
	internal static void Wire (GameObject scene)
	{
		Component[] all = scene.GetComponentsInChildren<Component> (true);
		foreach (Component c in all)
		{
			if (c.GetType ().Assembly != typeof (Scenes).Assembly)
				continue;
			for (Type t = c.GetType (); t != null && t != typeof (MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!typeof (Component).IsAssignableFrom (f.FieldType) || f.FieldType.Assembly != typeof (Scenes).Assembly
						|| (UnityEngine.Object)f.GetValue (c) != null)
						continue;
					Component only = null;
					int count = 0;
					foreach (Component other in all)
						if (f.FieldType.IsInstanceOfType (other)) { only = other; count++; }
					if (count == 1)
						f.SetValue (c, only);
				}
			}
		}
	}

	static Transform prefabs;

	// A prefab: an object kept under an inactive holder (so it never wakes), copied with Instantiate.
	internal static GameObject Prefab (string name, params Type[] components)
	{
		if (prefabs == null)
		{
			prefabs = new GameObject ("Prefabs").transform;
			prefabs.parent = root.transform;
			prefabs.gameObject.SetActive (false);
		}
		GameObject go = new GameObject (name);
		go.transform.parent = prefabs;
		go.AddComponent<RectTransform> ();
		foreach (Type t in components)
		{
			Component c = go.AddComponent (t);
			if (t.Assembly == typeof (Scenes).Assembly)
				Fill (c, go.transform, 3);
		}
		return go;
	}

	// The inspector references of a page built from engine UI objects: every unset engine object it
	// names gets an object of its own under the component's, an empty array gets `count` entries, and the
	// project's serializable parts (and the project components listed in `parts`) are filled alike.
	internal static void Fill (object target, Transform parent, int count, params Type[] parts)
	{
		Fill (target, parent, count, parts, 0);
	}

	static void Fill (object target, Transform parent, int count, Type[] parts, int depth)
	{
		foreach (FieldInfo f in target.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.IsDefined (typeof (NonSerializedAttribute)) || f.IsInitOnly || f.IsLiteral)
				continue;
			Type t = f.FieldType;
			object v = f.GetValue (target);
			if (t.IsArray)
			{
				Type e = t.GetElementType ();
				if ((v as Array)?.Length > 0 || !Fillable (e, parts))
					continue;
				Array a = Array.CreateInstance (e, count);
				for (int i = 0; i < count; i++)
					a.SetValue (Make (e, parent, f.Name + i, count, parts, depth), i);
				f.SetValue (target, a);
			}
			else if (typeof (UnityEngine.Object).IsAssignableFrom (t) ? (UnityEngine.Object)v == null && Fillable (t, parts) : false)
				f.SetValue (target, Make (t, parent, f.Name, count, parts, depth));
			else if (v != null && depth < 3 && IsPart (t))
				Fill (v, parent, count, parts, depth + 1);
		}
	}

	static bool IsPart (Type t)
	{
		return t.IsClass && t.IsDefined (typeof (SerializableAttribute), false) && t.Assembly == typeof (Scenes).Assembly && !typeof (UnityEngine.Object).IsAssignableFrom (t);
	}

	static bool Fillable (Type t, Type[] parts)
	{
		if (t == typeof (GameObject) || t == typeof (Sprite) || t == typeof (Texture) || t == typeof (Texture2D) || t == typeof (Color) || IsPart (t))
			return true;
		if (!typeof (Component).IsAssignableFrom (t))
			return false;
		return t.Assembly != typeof (Scenes).Assembly || Array.IndexOf (parts, t) >= 0;
	}

	static object Make (Type t, Transform parent, string name, int count, Type[] parts, int depth)
	{
		if (t == typeof (Color))
			return Color.white;
		if (t == typeof (Texture) || t == typeof (Texture2D))
			return new Texture2D (1, 1);
		if (t == typeof (Sprite))
			return Sprite.Create (new Texture2D (1, 1), new Rect (0, 0, 1, 1), Vector2.zero);
		if (IsPart (t))
		{
			object part = Activator.CreateInstance (t);
			Fill (part, parent, count, parts, depth + 1);
			return part;
		}
		GameObject go = new GameObject (name);
		go.transform.parent = parent;
		RectTransform rect = go.AddComponent<RectTransform> ();
		if (t == typeof (GameObject))
			return go;
		if (typeof (Transform).IsAssignableFrom (t))
			return rect;
		if (typeof (UnityEngine.UI.Selectable).IsAssignableFrom (t))
			go.AddComponent<UnityEngine.UI.Image> ();
		Component c = go.AddComponent (t == typeof (Renderer) ? typeof (MeshRenderer) : t);
		if (t.Assembly == typeof (Scenes).Assembly && depth < 3)
			Fill (c, go.transform, count, parts, depth + 1);
		return c;
	}

	// Positions are editor data: every widget of a menu page gets a cell of its own on the screen, in
	// field order, so that no two controls of a page overlap. The pages drawn over the others (the
	// navigation bar, the pop-up windows, the news and the help desk) keep cells of their own; the
	// other pages, shown one at a time, share the cells after those.
	static readonly Type[] overlays = { typeof (NewNavMenu), typeof (WindowManager), typeof (NewsPage), typeof (HelpdeskWindow) };

	static void Layout (GameObject scene)
	{
		int cell = 0;
		var seen = new HashSet<object> ();
		var pages = new List<MonoBehaviour> ();
		foreach (Type t in overlays)
			pages.Add ((MonoBehaviour)scene.GetComponentInChildren (t, true));
		foreach (MonoBehaviour page in scene.GetComponentsInChildren<MonoBehaviour> (true))
			if (page.GetType ().Assembly == typeof (Scenes).Assembly && Array.IndexOf (overlays, page.GetType ()) < 0)
				pages.Add (page);
		int shared = 0;
		foreach (MonoBehaviour page in pages)
		{
			if (Array.IndexOf (overlays, page.GetType ()) < 0)
				cell = shared;
			foreach (FieldInfo f in page.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public))
			{
				// A text field is named after its inspector field, for keyboard focus.
				if (f.GetValue (page) is TextField field && string.IsNullOrEmpty (field.controlName))
					field.controlName = f.Name;
				LayoutValue (f.GetValue (page), ref cell, seen);
			}
			if (Array.IndexOf (overlays, page.GetType ()) >= 0)
				shared = cell;
		}
	}

	static void LayoutValue (object value, ref int cell, HashSet<object> seen)
	{
		if (value is GUIControl [] list)
			foreach (GUIControl c in list)
				LayoutValue (c, ref cell, seen);
		GUIControl control = value as GUIControl;
		if (control == null || !seen.Add (control))
			return;
		if (control is ControlGroup || control is Window)
		{
			control.screenAnchor = new Rect (0, 0, 1, 1);
			// A window's title bar and message are its own parts.
			if (control is Window window)
			{
				LayoutValue (window.title, ref cell, seen);
				LayoutValue (window.contentArea, ref cell, seen);
			}
			return;
		}
		control.relativeTo = ControlSpace.Screen;
		control.maintain = ControlSizing.Size;
		control.position = new Rect (cell % 16 * 80, cell / 16 * 18, 76, 16);
		if (cell >= 16 * 40)
			Debug.LogWarning ("Scenes: no screen cell left for a " + control.GetType ().Name);
		cell++;
	}
}
