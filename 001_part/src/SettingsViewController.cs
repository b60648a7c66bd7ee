using UnityEngine;
using System.Collections;

/// <summary>
/// Data side of the settings screen (SettingsGUI). It turns the values GameSettingsController
/// holds into one Hashtable per tab and back:
/// tab 0 graphics: Resolution (index into Screen.resolutions), Quality (preset 0 Low .. 3 Ultra),
/// TexQuality (0..3), AA, MBlur, DBlur, Bloom, DOF, AO, Blood (1 on, 0 off), Shadow and View
/// (slider values 0..1);
/// tab 1 gameplay: Sen, HScale (0..1), Invert, InvertF, Chat, HUD, MMR, FPS, mtrack, haim (1/0);
/// tab 2 audio: Sound, Music (1/0), SVol, MVol (0..1);
/// tab 3 key bindings: no values, the bindings live in InputMapper.
/// Applying a tab stores it through GameSettingsController and puts it into effect.
/// </summary>
public class SettingsViewController : MonoBehaviour
{
	/// <summary>
	/// Mouse sensitivity at the right end of the slider; the default 1.25 sits in the middle.
	/// </summary>
	public const float maxMouseSensitivity = 2.5f;

	/// <summary>
	/// The quality preset this platform starts with: Low (0) on web players and the Gameroom
	/// build, Medium (1) elsewhere, as GameSettingsController.loadGameSettings defaults them.
	/// </summary>
	[System.NonSerialized]
	public int platformID = 1;

	/// <summary>
	/// Works out platformID for this build; the defaults offered by GetDefaultSettings follow it.
	/// </summary>
	public virtual void SetPlatformID()
	{
		if(Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer || LobbyController.loginMode == LoginMode.FB_Gameroom)
			platformID = 0;
		else
			platformID = 1;
	}

	/// <summary>
	/// The stored values of a tab. Asking for the key tab (3) reloads the key config chosen in
	/// "curkeyconfig" with its stored bindings.
	/// </summary>
	public static Hashtable GetSettings(int tab)
	{
		Hashtable h = new Hashtable();

		switch(tab)
		{
			case 0:
				h["Resolution"] = GetResolutionIndex(GameSettingsController.resolutionWidthSetting, GameSettingsController.resolutionHeightSetting);
				h["Quality"] = GameSettingsController.qualitySetting;
				h["TexQuality"] = GameSettingsController.qualityMode;
				h["AA"] = GameSettingsController.antiAliasing == 1 ? 1 : 0;
				h["MBlur"] = GameSettingsController.motionBlur ? 1 : 0;
				h["DBlur"] = GameSettingsController.damageBlur ? 1 : 0;
				h["Bloom"] = GameSettingsController.bloom ? 1 : 0;
				h["DOF"] = GameSettingsController.depthOfField ? 1 : 0;
				h["AO"] = GameSettingsController.ambientOcclusion ? 1 : 0;
				h["Shadow"] = GameSettingsController.shadowDistance / 100f;
				h["View"] = GameSettingsController.clippingDistance / 100f;
				h["Blood"] = GameSettingsController.bloodlust ? 1 : 0;
				break;
			case 1:
				h["Sen"] = GameSettingsController.mouseSensitivity / maxMouseSensitivity;
				h["Invert"] = GameSettingsController.inverseLook ? 1 : 0;
				h["InvertF"] = GameSettingsController.inverseFlight ? 1 : 0;
				h["Chat"] = GameSettingsController.hideChat ? 0 : 1;
				h["HUD"] = GameSettingsController.hideHUD ? 0 : 1;
				h["MMR"] = GameSettingsController.rotateMinimap ? 1 : 0;
				h["FPS"] = GameSettingsController.displayFPS ? 1 : 0;
				h["HScale"] = GameSettingsController.hudScale;
				h["mtrack"] = GameSettingsController.missionTracking ? 1 : 0;
				h["haim"] = GameSettingsController.holdAimKey ? 1 : 0;
				break;
			case 2:
				h["Sound"] = GameSettingsController.audioOn ? 1 : 0;
				h["SVol"] = GameSettingsController.audioVolume / 100f;
				h["Music"] = GameSettingsController.musicOn ? 1 : 0;
				h["MVol"] = GameSettingsController.musicVolume / 100f;
				break;
			case 3:
				InputMapper.LoadConfig(PlayerPrefs2.GetInt("curkeyconfig", 0));
				InputMapper.LoadBindingsFromJSON(PlayerPrefs2.GetString(InputMapper.currentConfigName));
				break;
		}

		return h;
	}

	/// <summary>
	/// The graphics values of a quality preset (0 Low, 1 Medium, 2 High, 3 Ultra; anything else
	/// is clamped). Low and Medium are the values GameSettingsController falls back to when
	/// nothing is stored.
	/// </summary>
	public static Hashtable GetQualitySettings(int preset)
	{
		preset = Mathf.Clamp(preset, 0, 3);

		//                                     Low  Medium  High  Ultra
		int[] texQuality = new int[]         {  0,   1,     2,    3 };
		int[] antiAliasing = new int[]       {  0,   0,     1,    1 };
		int[] motionBlur = new int[]         {  0,   0,     0,    1 };
		int[] damageBlur = new int[]         {  0,   1,     1,    1 };
		int[] bloom = new int[]              {  0,   0,     1,    1 };
		int[] depthOfField = new int[]       {  0,   0,     0,    1 };
		int[] ambientOcclusion = new int[]   {  0,   0,     0,    1 };
		int[] shadowDistance = new int[]     {  0,  40,    70,  100 };
		int[] clippingDistance = new int[]   { 50,  70,    90,  100 };
		int[] bloodlust = new int[]          {  0,   1,     1,    1 };

		Hashtable h = new Hashtable();
		h["Quality"] = preset;
		h["TexQuality"] = texQuality[preset];
		h["AA"] = antiAliasing[preset];
		h["MBlur"] = motionBlur[preset];
		h["DBlur"] = damageBlur[preset];
		h["Bloom"] = bloom[preset];
		h["DOF"] = depthOfField[preset];
		h["AO"] = ambientOcclusion[preset];
		h["Shadow"] = shadowDistance[preset] / 100f;
		h["View"] = clippingDistance[preset] / 100f;
		h["Blood"] = bloodlust[preset];
		return h;
	}

	/// <summary>
	/// What the Default button restores for a tab: the platform's quality preset at the current
	/// resolution, the gameplay and audio values GameSettingsController uses when nothing is
	/// stored, and for the key tab the default bindings of the current key config.
	/// </summary>
	public virtual Hashtable GetDefaultSettings(int tab)
	{
		Hashtable h = new Hashtable();

		switch(tab)
		{
			case 0:
				h = GetQualitySettings(platformID);
				h["Resolution"] = GetResolutionIndex(GameSettingsController.resolutionWidthSetting, GameSettingsController.resolutionHeightSetting);
				break;
			case 1:
				h["Sen"] = 1.25f / maxMouseSensitivity;
				h["Invert"] = 0;
				h["InvertF"] = 0;
				h["Chat"] = 1;
				h["HUD"] = 1;
				h["MMR"] = 1;
				h["FPS"] = 0;
				h["HScale"] = 1f;
				h["mtrack"] = 1;
				h["haim"] = 0;
				break;
			case 2:
				h["Sound"] = 1;
				h["SVol"] = 1f;
				h["Music"] = 1;
				h["MVol"] = 0.6f;
				break;
			case 3:
				InputMapper.LoadConfig(InputMapper.currentConfig);
				break;
		}

		return h;
	}

	/// <summary>
	/// Stores the values of a tab, saves them and puts them into effect: graphics set the
	/// resolution and quality, gameplay the HUD scale, audio the volumes, and the key tab saves the
	/// current bindings under their config.
	/// </summary>
	public static void ApplySettings(int tab, Hashtable h)
	{
		switch(tab)
		{
			case 0:
				if(h.ContainsKey("Resolution"))
				{
					Resolution[] modes = Screen.resolutions;
					int r = ToInt(h["Resolution"]);
					if(r >= 0 && r < modes.Length)
					{
						GameSettingsController.resolutionWidthSetting = modes[r].width;
						GameSettingsController.resolutionHeightSetting = modes[r].height;
					}
				}
				GameSettingsController.qualitySetting = Mathf.Clamp(ToInt(h["Quality"]), 0, 3);
				SetVideoValues(h);
				break;
			case 1:
				GameSettingsController.mouseSensitivity = ToFloat(h["Sen"]) * maxMouseSensitivity;
				GameSettingsController.inverseLook = ToInt(h["Invert"]) == 1;
				GameSettingsController.inverseFlight = ToInt(h["InvertF"]) == 1;
				GameSettingsController.hideChat = ToInt(h["Chat"]) != 1;
				GameSettingsController.hideHUD = ToInt(h["HUD"]) != 1;
				GameSettingsController.rotateMinimap = ToInt(h["MMR"]) == 1;
				GameSettingsController.displayFPS = ToInt(h["FPS"]) == 1;
				GameSettingsController.hudScale = ToFloat(h["HScale"]);
				GameSettingsController.missionTracking = ToInt(h["mtrack"]) == 1;
				GameSettingsController.holdAimKey = ToInt(h["haim"]) == 1;
				break;
			case 2:
				GameSettingsController.audioOn = ToInt(h["Sound"]) == 1;
				GameSettingsController.audioVolume = Mathf.RoundToInt(ToFloat(h["SVol"]) * 100);
				GameSettingsController.musicOn = ToInt(h["Music"]) == 1;
				GameSettingsController.musicVolume = Mathf.RoundToInt(ToFloat(h["MVol"]) * 100);
				break;
			case 3:
				InputMapper.SaveBindings();
				return;
			default:
				return;
		}

		// saveGameSettings also reapplies the HUD scale.
		GameSettingsController.theInstance.saveGameSettings();

		if(tab == 0)
		{
			GameSettingsController.setResolution(false);
			GameSettingsController.matchQualityOptions();
		}
		else if(tab == 2)
			LobbyController.theInstance.updateVolume();
	}

	/// <summary>
	/// Sets the graphics values of a quality preset, leaving the resolution alone.
	/// </summary>
	public static void matchVideoSettings(int quality)
	{
		SetVideoValues(GetQualitySettings(quality));
	}

	// The per-effect graphics values of a tab-0 table into GameSettingsController.
	static void SetVideoValues(Hashtable h)
	{
		GameSettingsController.qualityMode = ToInt(h["TexQuality"]);
		GameSettingsController.antiAliasing = ToInt(h["AA"]) == 1 ? 1 : 0;
		GameSettingsController.motionBlur = ToInt(h["MBlur"]) == 1;
		GameSettingsController.damageBlur = ToInt(h["DBlur"]) == 1;
		GameSettingsController.bloom = ToInt(h["Bloom"]) == 1;
		GameSettingsController.depthOfField = ToInt(h["DOF"]) == 1;
		GameSettingsController.ambientOcclusion = ToInt(h["AO"]) == 1;
		GameSettingsController.ambientOcclusion2 = GameSettingsController.ambientOcclusion;
		GameSettingsController.shadowDistance = Mathf.RoundToInt(ToFloat(h["Shadow"]) * 100);
		GameSettingsController.clippingDistance = Mathf.RoundToInt(ToFloat(h["View"]) * 100);
		GameSettingsController.bloodlust = ToInt(h["Blood"]) == 1;
	}

	// Index of the screen mode with this size, else the last mode (the current one).
	static int GetResolutionIndex(int width, int height)
	{
		Resolution[] modes = Screen.resolutions;
		for(int i = 0; i < modes.Length; i++)
		{
			if(modes[i].width == width && modes[i].height == height)
				return i;
		}
		return modes.Length - 1;
	}

	// Table values are ints, floats or their text, as the settings screen stores them.
	static int ToInt(object o)
	{
		return int.Parse(o.ToString());
	}

	static float ToFloat(object o)
	{
		return float.Parse(o.ToString());
	}
}
