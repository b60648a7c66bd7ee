/*
 * Holds the client's user settings as static fields, persists them through PlayerPrefs2, and
 * pushes the quality and resolution choices into Unity's QualitySettings, terrain, camera and
 * screen. Only one component instance is kept, because Awake destroys any later duplicate. One
 * second after Start, delayedStart loads the saved values, applies quality, and forces the stored
 * resolution when running fullscreen. Quality changes flow through matchQualityOptions, which sets
 * Unity's level index and then calls setQuality for the dependent parts. Load and save both return
 * early on a server, so a server keeps the field initializer values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;
[Serializable]
public class GameSettingsController : MonoBehaviour
{
    [NonSerialized]
    public static GameSettingsController theInstance;
    [NonSerialized]
    public static float mouseSensitivity = 1f;
    [NonSerialized]
    public static bool inverseLook;
    [NonSerialized]
    public static bool inverseFlight;
    [NonSerialized]
    public static int chatMode;
    [NonSerialized]
    public static bool testPerformance;
    [NonSerialized]
    public static bool rotateMinimap;
    [NonSerialized]
    public static bool displayFPS;
    [NonSerialized]
    public static int qualitySwitches = 1;
    [NonSerialized]
    public static bool missionTracking;
    [NonSerialized]
    public static int resolutionWidthSetting;
    [NonSerialized]
    public static int resolutionHeightSetting;
    [NonSerialized]
    public static bool audioOn;
    [NonSerialized]
    public static bool musicOn;
    [NonSerialized]
    public static bool colorEffect;
    [NonSerialized]
    public static bool motionBlur;
    [NonSerialized]
    public static bool damageBlur;
    [NonSerialized]
    public static bool bloom;
    [NonSerialized]
    public static bool depthOfField;
    [NonSerialized]
    public static bool noiseEffect;
    [NonSerialized]
    public static bool ambientOcclusion;
    [NonSerialized]
    public static bool ambientOcclusion2;
    [NonSerialized]
    public static bool deferredRendering;
    [NonSerialized]
    public static int antiAliasing;
    [NonSerialized]
    public static int shadowDistance;
    [NonSerialized]
    public static int clippingDistance;
    [NonSerialized]
    public static float hudScale = 1f;
    [NonSerialized]
    public static bool bloodlust;
    [NonSerialized]
    public static bool hideChat;
    [NonSerialized]
    public static bool hideHUD;
    /// <summary>
    /// increaseQuality and decreaseQuality keep this between 0 and 3, and setQuality and
    /// matchQualityOptions act only on those four values.
    /// </summary>
    [NonSerialized]
    public static int qualitySetting = 1;
    [NonSerialized]
    public static int qualityMode = 1;
    [NonSerialized]
    public static int audioVolume = 100;
    [NonSerialized]
    public static int musicVolume = 100;
    [NonSerialized]
    public static int currentSlot = 19;
    [NonSerialized]
    public static bool holdAimKey;
    /// <summary>
    /// setQuality sets this to 0.5, 0.7, 0.8 or 1 for quality 0 to 3.
    /// </summary>
    [NonSerialized]
    public static float emissionRate = 1f;
    [NonSerialized]
    private static int lastQualitySetting = 1;

    /// <summary>
    /// Casting a Unity object to bool gives false for both null and a destroyed object, so a new
    /// instance can register once the first one is gone. Otherwise the whole duplicate GameObject
    /// is destroyed, not just this component.
    /// </summary>
    public virtual void Awake()
    {
        if ((bool)theInstance)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            theInstance = this;
        }
    }

    public virtual void Start()
    {
        StartCoroutine(delayedStart());
    }

    public virtual IEnumerator delayedStart()
    {
        // Nothing is loaded during this one-second wait, so until then the static fields hold
        // their initializer values.
        yield return new WaitForSeconds(1f);
        loadGameSettings();
        setQuality();
        if (Screen.fullScreen)
        {
            // Passing true applies the saved resolution even when it already matches the current
            // one.
            setResolution(true);
        }
    }

    public virtual void OnApplicationQuit()
    {
        if (NetworkFunctions.network.isServer)
        {
        }
    }

    public virtual void loadGameSettings()
    {
        if (NetworkFunctions.network.isServer)
        {
            return;
        }
        // WebGL, web player and FB_Gameroom builds default to the lowest quality, no bloodlust or
        // damage blur, a clipping distance of 50 and no shadows; other platforms start higher.
        // These defaults only apply to keys that were never saved.
        if (Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer || LobbyController.loginMode == LoginMode.FB_Gameroom)
        {
            qualitySetting = PlayerPrefs2.GetInt("QualitySettings", 0);
            qualityMode = PlayerPrefs2.GetInt("QualityMode", 0);
            bloodlust = PlayerPrefs2.GetInt("bloodlust", 0) == 1;
            damageBlur = PlayerPrefs2.GetInt("damageBlur", 0) == 1;
            clippingDistance = PlayerPrefs2.GetInt("clippingDistance", 50);
            shadowDistance = PlayerPrefs2.GetInt("shadowDistance", 0);
        }
        else
        {
            qualitySetting = PlayerPrefs2.GetInt("QualitySettings", 1);
            qualityMode = PlayerPrefs2.GetInt("QualityMode", 1);
            bloodlust = PlayerPrefs2.GetInt("bloodlust", 1) == 1;
            damageBlur = PlayerPrefs2.GetInt("damageBlur", 1) == 1;
            clippingDistance = PlayerPrefs2.GetInt("clippingDistance", 70);
            shadowDistance = PlayerPrefs2.GetInt("shadowDistance", 40);
        }
        resolutionWidthSetting = PlayerPrefs2.GetInt("screenWidth", 0);
        resolutionHeightSetting = PlayerPrefs2.GetInt("screenHeight", 0);
        // With no saved resolution, the loop picks the available mode whose width plus height is
        // nearest 2000, scanning from the last entry down, with ab = -1 meaning nothing chosen
        // yet. The strict < keeps the later list entry on a tie. For example, 1280x720 gives
        // |2000-2000| = 0 and beats 1920x1080, which gives 1000.
        if (resolutionWidthSetting == 0 && resolutionHeightSetting == 0)
        {
            float ab = -1;
            float val;
            val = default(float);
            for (int length = Screen.resolutions.Length - 1; length >= 0; length += -1)
            {
                val = Mathf.Abs(2000 - (Screen.resolutions[length].width + Screen.resolutions[length].height));
                if (val < ab || ab == -1)
                {
                    ab = val;
                    resolutionWidthSetting = Screen.resolutions[length].width;
                    resolutionHeightSetting = Screen.resolutions[length].height;
                }
            }
        }
        lastQualitySetting = qualitySetting;
        audioOn = PlayerPrefs2.GetInt("audioOn", 1) == 1;
        musicOn = PlayerPrefs2.GetInt("musicOn", 1) == 1;
        audioVolume = PlayerPrefs2.GetInt("audioVolume", 100);
        musicVolume = PlayerPrefs2.GetInt("musicVolume", 60);
        // Called only after the audio on/off flags and both volumes have been read.
        LobbyController.theInstance.updateVolume();
        mouseSensitivity = PlayerPrefs2.GetFloat("mouseSensitivity", 1.25f);
        ClientScript.forceTeam = PlayerPrefs2.GetInt("forceTeam", -1);
        inverseLook = PlayerPrefs2.GetInt("inverseLook", 0) == 1;
        inverseFlight = PlayerPrefs2.GetInt("inverseFlight", 0) == 1;
        chatMode = PlayerPrefs2.GetInt("chatMode", 1);
        rotateMinimap = PlayerPrefs2.GetInt("rotateMinimap", 1) == 1;
        testPerformance = false;
        displayFPS = PlayerPrefs2.GetInt("displayFPS", 0) == 1;
        hudScale = PlayerPrefs2.GetFloat("hudScale", 1f);
        // Mathf.Lerp clamps hudScale to 0..1, so the HUD scale runs from 0.64 to 1; a stored 0.5
        // gives 0.82.
        HUDController.instance.SetScale(Mathf.Lerp(0.64f, 1f, hudScale));
        missionTracking = PlayerPrefs2.GetInt("mTrack", 1) == 1;
        // colorEffect defaults to on, except at quality 0 outside Steam logins; a saved value
        // still takes precedence.
        if (qualitySetting > 0 || LobbyController.loginMode == LoginMode.Steam)
        {
            colorEffect = PlayerPrefs2.GetInt("colorEffect", 1) == 1;
        }
        else
        {
            colorEffect = PlayerPrefs2.GetInt("colorEffect", 0) == 1;
        }
        motionBlur = PlayerPrefs2.GetInt("motionBlur", 0) == 1;
        bloom = PlayerPrefs2.GetInt("bloom", 0) == 1;
        depthOfField = PlayerPrefs2.GetInt("depthOfField", 0) == 1;
        noiseEffect = PlayerPrefs2.GetInt("noiseEffect", 0) == 1;
        ambientOcclusion = PlayerPrefs2.GetInt("ambientOcclusion", 0) == 1;
        // ambientOcclusion2 has no key of its own and mirrors ambientOcclusion after every load.
        ambientOcclusion2 = ambientOcclusion;
        // deferredRendering, like testPerformance above, is set to false on load even though
        // saveGameSettings writes a key for it.
        deferredRendering = false;
        antiAliasing = PlayerPrefs2.GetInt("antiAliasing", 0);
        hideChat = PlayerPrefs2.GetInt("hideChat", 0) == 1;
        hideHUD = PlayerPrefs2.GetInt("hideHUD", 0) == 1;
        currentSlot = PlayerPrefs2.GetInt("currentSlot", 19);
        holdAimKey = PlayerPrefs2.GetInt("holdAim", 0) == 1;
        MiniMapController.zoomLevel = PlayerPrefs2.GetInt("zoomLevel", 0);
        if (lastQualitySetting != qualitySetting)
        {
            testPerformance = false;
            SettingsViewController.matchVideoSettings(qualitySetting);
        }
        // Applies the loaded quality to Unity through the level index and setQuality; delayedStart
        // then calls setQuality again.
        matchQualityOptions();
        // LoadConfig runs first, so InputMapper.currentConfigName is read only afterwards, when it
        // is used as the key for the bindings JSON.
        InputMapper.LoadConfig(PlayerPrefs2.GetInt("curkeyconfig", 0));
        InputMapper.LoadBindingsFromJSON(PlayerPrefs2.GetString(InputMapper.currentConfigName));
        VotekickController.Initialize();
    }

    /// <summary>
    /// Writes each field under the same key that loadGameSettings reads, storing booleans as 1 or 0
    /// to match the == 1 checks on load. ambientOcclusion2, the key config index and the key
    /// bindings are not written here.
    /// </summary>
    public virtual void saveGameSettings()
    {
        if (NetworkFunctions.network.isServer)
        {
            return;
        }
        PlayerPrefs2.SetInt("QualitySettings", qualitySetting);
        PlayerPrefs2.SetInt("QualityMode", qualityMode);
        if (audioOn)
        {
            PlayerPrefs2.SetInt("audioOn", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("audioOn", 0);
        }
        if (musicOn)
        {
            PlayerPrefs2.SetInt("musicOn", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("musicOn", 0);
        }
        PlayerPrefs2.SetInt("audioVolume", audioVolume);
        PlayerPrefs2.SetInt("musicVolume", musicVolume);
        PlayerPrefs2.SetFloat("mouseSensitivity", mouseSensitivity);
        PlayerPrefs2.SetInt("screenWidth", resolutionWidthSetting);
        PlayerPrefs2.SetInt("screenHeight", resolutionHeightSetting);
        PlayerPrefs2.SetInt("forceTeam", ClientScript.forceTeam);
        if (inverseLook)
        {
            PlayerPrefs2.SetInt("inverseLook", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("inverseLook", 0);
        }
        if (inverseFlight)
        {
            PlayerPrefs2.SetInt("inverseFlight", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("inverseFlight", 0);
        }
        if (rotateMinimap)
        {
            PlayerPrefs2.SetInt("rotateMinimap", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("rotateMinimap", 0);
        }
        if (displayFPS)
        {
            PlayerPrefs2.SetInt("displayFPS", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("displayFPS", 0);
        }
        PlayerPrefs2.SetFloat("hudScale", hudScale);
        // Reapplies the HUD scale right away, using the same 0.64 to 1 mapping as on load.
        HUDController.instance.SetScale(Mathf.Lerp(0.64f, 1f, hudScale));
        if (missionTracking)
        {
            PlayerPrefs2.SetInt("mTrack", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("mTrack", 0);
        }
        PlayerPrefs2.SetInt("chatMode", chatMode);
        if (testPerformance)
        {
            PlayerPrefs2.SetInt("testPerformance", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("testPerformance", 0);
        }
        if (colorEffect)
        {
            PlayerPrefs2.SetInt("colorEffect", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("colorEffect", 0);
        }
        if (motionBlur)
        {
            PlayerPrefs2.SetInt("motionBlur", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("motionBlur", 0);
        }
        if (damageBlur)
        {
            PlayerPrefs2.SetInt("damageBlur", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("damageBlur", 0);
        }
        if (bloom)
        {
            PlayerPrefs2.SetInt("bloom", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("bloom", 0);
        }
        if (depthOfField)
        {
            PlayerPrefs2.SetInt("depthOfField", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("depthOfField", 0);
        }
        if (noiseEffect)
        {
            PlayerPrefs2.SetInt("noiseEffect", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("noiseEffect", 0);
        }
        if (ambientOcclusion)
        {
            PlayerPrefs2.SetInt("ambientOcclusion", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("ambientOcclusion", 0);
        }
        if (deferredRendering)
        {
            PlayerPrefs2.SetInt("deferredRendering", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("deferredRendering", 0);
        }
        PlayerPrefs2.SetInt("antiAliasing", antiAliasing);
        PlayerPrefs2.SetInt("shadowDistance", shadowDistance);
        PlayerPrefs2.SetInt("clippingDistance", clippingDistance);
        if (bloodlust)
        {
            PlayerPrefs2.SetInt("bloodlust", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("bloodlust", 0);
        }
        if (hideChat)
        {
            PlayerPrefs2.SetInt("hideChat", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("hideChat", 0);
        }
        if (hideHUD)
        {
            PlayerPrefs2.SetInt("hideHUD", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("hideHUD", 0);
        }
        PlayerPrefs2.SetInt("zoomLevel", MiniMapController.zoomLevel);
        PlayerPrefs2.SetInt("currentSlot", currentSlot);
        if (holdAimKey)
        {
            PlayerPrefs2.SetInt("holdAim", 1);
        }
        else
        {
            PlayerPrefs2.SetInt("holdAim", 0);
        }
        // Save is called once, after every value has been set. The HUD is refreshed only while
        // NavMenuViewController reports that a match is in progress.
        PlayerPrefs2.Save();
        if (NavMenuViewController.IsInMatch())
        {
            HUDController.instance.OnSaveSettings();
        }
    }

    /// <summary>
    /// Lowers the setting by one, stopping at 0, and reapplies everything through
    /// matchQualityOptions; at 0 nothing happens.
    /// </summary>
    public static void decreaseQuality()
    {
        if (qualitySetting == 0)
        {
            return;
        }
        qualitySetting += -1;
        matchQualityOptions();
    }

    /// <summary>
    /// Raises the setting by one, stopping at 3, and reapplies it through matchQualityOptions.
    /// </summary>
    public static void increaseQuality()
    {
        if (qualitySetting == 3)
        {
            return;
        }
        qualitySetting += 1;
        matchQualityOptions();
    }

    /// <summary>
    /// Maps qualitySetting 0..3 to a Unity QualityLevel, a particle emissionRate and a
    /// DynamicGI.updateThreshold, then moves Unity toward the target level and updates level,
    /// terrain and camera quality. A value outside 0..3 leaves the target at default(QualityLevel),
    /// which is Fastest, and keeps the previous emissionRate and threshold.
    /// </summary>
    public static void setQuality()
    {
        QualityLevel currentLevel = (QualityLevel)QualitySettings.GetQualityLevel();
        LogMgr.Log(RuntimeServices.op_Addition("Setting quality to ", currentLevel));
        QualityLevel targetLevel;
        targetLevel = default(QualityLevel);
        lastQualitySetting = qualitySetting;
        float updateThreshold;
        if (qualitySetting == 0)
        {
            targetLevel = QualityLevel.Fastest;
            emissionRate = 0.5f;
            DynamicGI.updateThreshold = 100;
        }
        else
        {
            if (qualitySetting == 1)
            {
                targetLevel = QualityLevel.Fast;
                emissionRate = 0.7f;
                DynamicGI.updateThreshold = 50;
            }
            else
            {
                if (qualitySetting == 2)
                {
                    targetLevel = QualityLevel.Simple;
                    emissionRate = 0.8f;
                    DynamicGI.updateThreshold = 25;
                }
                else
                {
                    if (qualitySetting == 3)
                    {
                        targetLevel = QualityLevel.Good;
                        emissionRate = 1f;
                        DynamicGI.updateThreshold = 25;
                    }
                }
            }
        }
        // Each IncreaseLevel or DecreaseLevel call moves one step, and the level is read again
        // after each step. When called from matchQualityOptions, the index already equals the
        // target, so neither loop runs.
        if ((int)currentLevel < (int)targetLevel)
        {
            while ((int)currentLevel < (int)targetLevel)
            {
                QualitySettings.IncreaseLevel();
                currentLevel = (QualityLevel)QualitySettings.GetQualityLevel();
            }
        }
        else
        {
            if ((int)currentLevel > (int)targetLevel)
            {
                while ((int)currentLevel > (int)targetLevel)
                {
                    QualitySettings.DecreaseLevel();
                    currentLevel = (QualityLevel)QualitySettings.GetQualityLevel();
                }
            }
        }
        // Shadow distance is a percentage of the level's maxShadowDistance. For example, a maximum
        // of 150 with shadowDistance 40 gives 60, which is over 50 and so gets 2 cascades; 50 or
        // less sets cascades to 0. Cascades are changed only when the distance itself changes.
        if ((bool)LevelSettingsScript.theInstance)
        {
            LevelSettingsScript.theInstance.updateQuality();
            updateThreshold = LevelSettingsScript.theInstance.maxShadowDistance * (shadowDistance / 100f);
            if (QualitySettings.shadowDistance != updateThreshold)
            {
                LogMgr.Log(RuntimeServices.op_Addition("Shadow: ", updateThreshold));
                QualitySettings.shadowDistance = updateThreshold;
                if (!(QualitySettings.shadowDistance <= 50))
                {
                    QualitySettings.shadowCascades = 2;
                }
                else
                {
                    QualitySettings.shadowCascades = 0;
                }
            }
        }
        Terrain terrain = null;
        // Prefers the terrain on the existing TerrainQualityScript, otherwise the active terrain.
        // Without a script instance, the script is added to the terrain if it is missing, and
        // setQuality is delivered through SendMessage, which does not fail when no receiver
        // exists.
        if ((bool)TerrainQualityScript.theInstance)
        {
            terrain = (Terrain)TerrainQualityScript.theInstance.GetComponent(typeof(Terrain));
        }
        else
        {
            terrain = Terrain.activeTerrain;
        }
        if ((bool)terrain)
        {
            if (!(bool)TerrainQualityScript.theInstance)
            {
                if (!(bool)terrain.GetComponent(typeof(TerrainQualityScript)))
                {
                    terrain.gameObject.AddComponent(typeof(TerrainQualityScript));
                }
                terrain.SendMessage("setQuality", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                TerrainQualityScript.setQuality();
            }
        }
        QualityLevelCuller.UpdateAll();
        // The camera controller is updated only when a main camera exists.
        if ((bool)Camera.main)
        {
            CameraControllerScript.theInstance.setQuality();
        }
    }

    public static void updateObjectQuality(GameObject g)
    {
    }

    public static void updateTransparentTexture(GameObject g)
    {
    }

    /// <summary>
    /// Without force, the saved resolution is applied only if it differs from the current one and
    /// the game is fullscreen.
    /// </summary>
    public static void setResolution()
    {
        setResolution(false);
    }

    public static void setResolution(bool force)
    {
        int width = 0;
        int height = 0;
        // A 0 in either dimension counts as unset. The current resolution is then used, capped to
        // 1280x720 when wider than 1280, so a 1920x1080 display gets 1280x720.
        if (resolutionWidthSetting == 0 || resolutionHeightSetting == 0)
        {
            width = Screen.currentResolution.width;
            height = Screen.currentResolution.height;
            if (width > 1280)
            {
                width = 1280;
                height = 720;
            }
        }
        else
        {
            width = resolutionWidthSetting;
            height = resolutionHeightSetting;
        }
        // Skipped entirely under FB_Gameroom. Otherwise it switches to fullscreen at the chosen
        // size when forced, or when already fullscreen at a different size.
        if (LobbyController.loginMode != LoginMode.FB_Gameroom && (force || ((width != Screen.currentResolution.width || height != Screen.currentResolution.height) && Screen.fullScreen)))
        {
            Screen.SetResolution(width, height, true);
        }
    }

    /// <summary>
    /// Sets Unity's quality index to qualitySetting without applying expensive changes (the false
    /// argument), then lets setQuality handle the rest. Values outside 0..3 skip the index change
    /// but still reach setQuality.
    /// </summary>
    public static void matchQualityOptions()
    {
        if (qualitySetting == 0)
        {
            QualitySettings.SetQualityLevel(0, false);
        }
        else
        {
            if (qualitySetting == 1)
            {
                QualitySettings.SetQualityLevel(1, false);
            }
            else
            {
                if (qualitySetting == 2)
                {
                    QualitySettings.SetQualityLevel(2, false);
                }
                else
                {
                    if (qualitySetting == 3)
                    {
                        QualitySettings.SetQualityLevel(3, false);
                    }
                }
            }
        }
        setQuality();
    }
}
