using System;
using UnityEngine;

/// <summary>
/// What this build of the game targets: the scene the client returns to when a match ends or its
/// connection is lost. init() makes the one instance from the settings (see FeatureManager for how
/// a setting is read): "clientSceneName" (GAME_CLIENT_SCENE_NAME), default "Lobby", and the
/// platform it is built for, "platform" (GAME_PLATFORM), a LoginMode name, default Website.
/// </summary>
[Serializable]
public class BuildTargetController
{
	[NonSerialized]
	public static BuildTargetController theInstance;

	public string clientSceneName;

	public LoginMode platform;

	/// <summary>
	/// Makes theInstance if there is none yet; later calls keep the first one.
	/// </summary>
	public static void init()
	{
		if (theInstance != null)
			return;
		BuildTargetController controller = new BuildTargetController();
		controller.clientSceneName = FeatureManager.GetSetting("clientSceneName", "Lobby");
		controller.platform = (LoginMode)Enum.Parse(typeof(LoginMode), FeatureManager.GetSetting("platform", "Website"), true);
		theInstance = controller;
		LogMgr.Log(LogCategory.Initialization, "Build target: client scene " + controller.clientSceneName);
	}
}
