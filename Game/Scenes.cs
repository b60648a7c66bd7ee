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

	// Build index 0 is the client scene; the dedicated server's scene follows it.
	public static void Register ()
	{
		BuildTargetController.init ();
		EngineLoop.RegisterScene (BuildTargetController.theInstance.clientSceneName, BuildLobby);
		EngineLoop.RegisterScene (Server, ServerScene.Build);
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
		master.masterServerIP = MasterHost;
		master.masterServerPort = MasterPort;
		master.useServerList = false;
		master.forceLoginIP = true;

		GameControllerScript game = Add<GameControllerScript> ("GameController");
		game.m_rcskin = skin;
		game.audioListener = Add<AudioListener> ("AudioListener").transform;
		game.gameCameraPrefab = new GameObject ("GameCamera");
		game.gameCameraPrefab.AddComponent<Camera> ();
		game.gameCameraPrefab.SetActive (false);
		game.gameCameraPrefab.transform.parent = root.transform;
		game.hudController = Add<HUDController> ("HUD");

		// NetworkFunctions finds GameNetwork on its own object.
		Add<GameNetwork> ("Network").gameObject.AddComponent<NetworkFunctions> ();
		DynamicAssetController assets = Add<DynamicAssetController> ("DynamicAssetController");
		assets.baseURL = "http://127.0.0.1/";
		foreach (Type t in new[] { typeof (ClientScript),
			typeof (DynamicAssets), typeof (AnalyticsManager), typeof (GameSettingsController), typeof (SocialController), typeof (ClanController),
			typeof (StoreManager), typeof (InventoryController), typeof (NetworkChatScript), typeof (MysteryBoxManager), typeof (SpawnableDataManager),
			typeof (SpawnableProgressionManager), typeof (RewardGUI), typeof (AchievementController), typeof (MenuController), typeof (CharacterGUI),
			typeof (UnityEngine.EventSystems.EventSystem) })
			Add<Transform> (t.Name).gameObject.AddComponent (t);

		LobbyController lobby = Add<LobbyController> ("LobbyController");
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
		((HomePageGUI)nav.homePage).news = nav.newsPage;
		PromoArea promos = ((LandingPageGUI)nav.landingPage).promoArea;
		promos.itemsPerPage = promos.itemsPerRow = 3;
		promos.promoItems = new[] { new PromoItem (), new PromoItem (), new PromoItem () };
		Item3DPreview preview = Add<Item3DPreview> ("ItemPreview");
		Fill (preview, preview.transform, 1);

		// The achievements page is drawn with engine UI objects: its widgets, rows and row prefabs.
		AchievementViewController achievements = (AchievementViewController)root.GetComponentInChildren (typeof (AchievementViewController), true);
		achievements.UISubcategoryPrefab = Prefab ("Subcategory", typeof (UnityEngine.UI.Image), typeof (UnityEngine.UI.Button), typeof (UIButtonEvent));
		new GameObject ("Label").AddComponent<UnityEngine.UI.Text> ().transform.parent = achievements.UISubcategoryPrefab.transform;
		achievements.UIAchievementPrefab = Prefab ("Achievement", typeof (UIAchievement));
		achievements.UIMissionPrefab = Prefab ("Mission", typeof (UIAchievement));
		Fill (achievements, achievements.transform, 6, typeof (UIAchievement), typeof (UIDropdown));
		SettingsGUI settings = (SettingsGUI)nav.settingsPage;
		settings.sToggle.toggle = settings.mToggle.toggle = true;

		Wire (root);
		Layout (root);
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
			if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral)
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
		return t.IsClass && t.IsSerializable && t.Assembly == typeof (Scenes).Assembly && !typeof (UnityEngine.Object).IsAssignableFrom (t);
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
		Component c = go.AddComponent (t == typeof (Renderer) ? typeof (MeshRenderer) : t);
		if (t.Assembly == typeof (Scenes).Assembly && depth < 3)
			Fill (c, go.transform, count, parts, depth + 1);
		return c;
	}

	// Positions are editor data: every widget of the menu pages gets a cell of its own, in field order,
	// so that no two controls overlap.
	static void Layout (GameObject scene)
	{
		int cell = 0;
		var seen = new HashSet<object> ();
		foreach (MonoBehaviour page in scene.GetComponentsInChildren<MonoBehaviour> (true))
			if (page.GetType ().Assembly == typeof (Scenes).Assembly)
				foreach (FieldInfo f in page.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public))
					LayoutValue (f.GetValue (page), ref cell, seen);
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
			return;
		}
		control.relativeTo = ControlSpace.Screen;
		control.maintain = ControlSizing.Size;
		control.position = new Rect (cell % 8 * 160, cell / 8 * 30, 150, 26);
		cell++;
	}
}
