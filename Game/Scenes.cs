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
		game.gameCameraPrefab = new GameObject ("GameCamera");
		game.gameCameraPrefab.AddComponent<Camera> ();
		game.gameCameraPrefab.SetActive (false);
		game.gameCameraPrefab.transform.parent = root.transform;
		game.hudController = Add<HUDController> ("HUD");

		foreach (Type t in new[] { typeof (GameNetwork), typeof (NetworkFunctions), typeof (ClientScript), typeof (DynamicAssetController),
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
