using UnityEngine;

// The social part of the client scene (see Scenes.BuildLobby): the object the hosting page talks to
// and the inspector values of the social screens.
public static class SocialScene
{
	public static void Setup (GameObject root)
	{
		// The hosting page calls the platform controllers by SendMessage on the object named
		// "NetworkController" (GetUnity().SendMessage('NetworkController', ...) in the code's page calls).
		GameObject page = new GameObject ("NetworkController");
		page.transform.parent = root.transform;
		// One FBController in the scene: the lobby's own one where the scene has it.
		if (root.GetComponentInChildren (typeof (FBController), true) == null)
			page.AddComponent<FBController> ();
		page.AddComponent<KongregateController> ();
		page.AddComponent<VKController> ();
		page.AddComponent<MySpaceController> ();
		page.AddComponent<BigpointController> ();
		page.AddComponent<ChinaController> ();
		// The EVA portals (GAME_PLATFORM=EVA): the integration that logs in with the network's profile,
		// then the page's proxy to the social network, whose Start reports it ready (with the page's
		// vars, or its own outside a web page) once the integration has subscribed in its Start.
		if (BuildTargetController.theInstance.platform == LoginMode.EVA)
		{
			LobbyController lobbyController = (LobbyController)root.GetComponentInChildren (typeof (LobbyController), true);
			lobbyController.defaultLoginMode = LoginMode.EVA;
			EvaIntegration eva = page.AddComponent<EvaIntegration> ();
			IntegationProxy proxy = page.AddComponent<IntegationProxy> ();
			eva.proxy = proxy;
			eva.lobby = lobbyController;
		}

		// The friends list draws a status icon for each row and a mute icon for a muted friend.
		SocialController social = (SocialController)root.GetComponentInChildren (typeof (SocialController), true);
		social.onlineStatusIcon = new Texture2D (1, 1);
		social.offlineStatusIcon = new Texture2D (1, 1);
		social.mutedIcon = new Texture2D (1, 1);

		// The clan screens draw the two factions' flags and the coin icon beside the treasury.
		LobbyController lobby = (LobbyController)root.GetComponentInChildren (typeof (LobbyController), true);
		if (lobby.bigTeamIcons == null || lobby.bigTeamIcons.Length < 2)
			lobby.bigTeamIcons = new[] { new Texture2D (1, 1), new Texture2D (1, 1) };
		StoreManager store = (StoreManager)root.GetComponentInChildren (typeof (StoreManager), true);
		if (store.coinIcon == null)
			store.coinIcon = new Texture2D (1, 1);

		// The achievements page: each button's label, and the view's handler on its click (the
		// persistent listeners the page's buttons carry).
		AchievementViewController achievements = (AchievementViewController)root.GetComponentInChildren (typeof (AchievementViewController), true);
		Button (achievements.achievementButton, "ACHIEVEMENTS", achievements.OnToggleViews);
		Button (achievements.missionButton, "MISSIONS", achievements.OnToggleViews);
		Button (achievements.missionStart, "START MISSION", achievements.OnMissionButton);
		Button (achievements.missionStop, "STOP MISSION", achievements.OnMissionButton);
		Button (achievements.missionLaunch, "LAUNCH MISSION", achievements.OnMissionButton);
		Button (achievements.localPlayerButton, "MY ACHIEVEMENTS", b => achievements.OnLocalPlayer ());
		// The sub-filter label sits in its own row, which the page hides for categories without one.
		GameObject subfilterRow = new GameObject ("SubfilterRow");
		subfilterRow.AddComponent<RectTransform> ();
		subfilterRow.transform.SetParent (achievements.transform);
		achievements.missionFilter2.transform.SetParent (subfilterRow.transform);
		string[] categories = { "SUMMARY", "ARENAS", "GAME MODES", "CLASSES", "VEHICLES", "MISC" };
		for (int i = 0; i < achievements.categoryButtons.Length; i++)
			Button (achievements.categoryButtons [i], categories [Mathf.Min (i, categories.Length - 1)], achievements.OnCategoryButton);
	}

	static void Button (UnityEngine.UI.Button button, string label, System.Action<UnityEngine.UI.Button> onClick)
	{
		if (button.GetComponentInChildren<UnityEngine.UI.Text> () == null)
		{
			GameObject text = new GameObject ("Label");
			text.AddComponent<RectTransform> ();
			text.AddComponent<UnityEngine.UI.Text> ().text = label;
			text.transform.SetParent (button.transform);
		}
		button.onClick.AddListener (() => onClick (button));
	}
}
