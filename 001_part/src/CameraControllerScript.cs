/*
 * Runs the player camera's presentation layer, all through one static instance, theInstance, which
 * Awake assigns. Damage drives a short blur in Update and a full-screen hurt texture in OnGUI,
 * both timed from hitEffectTimer, and player and vehicle health drive the overlay's blood and dirt
 * states. LateUpdate keeps weather particles and the level's custom effect at the camera.
 * setQuality picks rendering path, HDR, anti-aliasing and post effects from the quality level and
 * game settings, and the animator handles reload, shake and movement bob. The rocket cam moves the
 * camera onto a target before rendering, and OnPostRender puts it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityStandardAssets.ImageEffects;

[System.Serializable]
public class CameraControllerScript : MonoBehaviour {

	/// <summary>
	/// When true, the first-person camera has its field of view, rendering path, HDR and culling
	/// mask managed here; when false, setFPSMode returns at once.
	/// </summary>
	public bool useDualCamera;
	/// <summary>
	/// Assigned in Awake. setEnabled and setRenderSettings check it for null, but the other static
	/// methods use it directly, so they must not run before Awake.
	/// </summary>
	public static CameraControllerScript theInstance;
	
	public Texture2D hurt_overlay;

	public Transform rainEffect;
	public Transform snowEffect;
	public DepthOfField depthOfField;
	public Texture defaultLUT;
	public Texture colorEffectMask;
	public static AudioReverbFilter reverbFilter;

	public CameraOverlay overlay;

	public Behaviour sunShafts_TOD;
	public SSAOPro ambientOcclusion;
	
	public Antialiasing antiAliasing;

	public Animator cameraAnimation;
	public AnimatorOverrideController overrideController;
	public Transform cameraBop;
	public Camera firstPersonCamera;
	public LayerMask firstPersonViewMaskOn;
	public AudioSource alarmAudio;

	public static Transform rocketCamTarget;
	public static Fisheye fisheye;

	Blur blurEffect;
	SunShafts sunShafts;
	Bloom bloom;
	NoiseAndGrain noiseEffect;
	AmplifyColorEffect colorEffect;
	Tonemapping toneMapping;
	GlobalFog globalFog;

	// Store for sudden death mode
	float storedShadowDistance;
	int storedShadowCascades;

	// DoF stuff
	float focalLength;
	float focalSize;
	float aperture;

	/// <summary>
	/// Starts far in the past, so Time.time minus this is larger than the 0.4 s blur window and the
	/// 0.5 s overlay window, and nothing shows at startup.
	/// </summary>
	float hitEffectTimer = -1000;
	/// <summary>
	/// Damage from the last doCameraBlur call, used by Update to choose the highest blur iteration
	/// count.
	/// </summary>
	float hitDamage;

	AnimationState cameraBopAnimation;
	/// <summary>
	/// Culling mask captured in Awake and put back on the main camera when it becomes visible
	/// again.
	/// </summary>
	LayerMask cameraMask;
	/// <summary>
	/// Never assigned, so it keeps LayerMask's default value of 0, and a camera given this mask
	/// renders no layers.
	/// </summary>
	LayerMask nothingMask;

	/// <summary>
	/// Smoothed rocket cam pose; it is moved toward the target each frame.
	/// </summary>
	static Vector3 rocketCamPosition;
	static Quaternion rocketCamRotation;
	/// <summary>
	/// Player camera pose saved just before the rocket cam moves the camera, and put back in
	/// OnPostRender.
	/// </summary>
	static Vector3 lastCamPosition;
	static Quaternion lastCamRotation;
	static bool lastFirstPersonVisible;

	public Camera mainCamera;

	/// <summary>
	/// Starts true; setEnabled compares against it so a coroutine runs only when the value changes.
	/// </summary>
	bool isVisible = true;
	AudioSource audioSource;

	public void Awake()
	{
		cameraAnimation.runtimeAnimatorController = overrideController;

		theInstance = this;

		audioSource = GetComponent<AudioSource>();

		// Reverb filter
		reverbFilter = GetComponent<AudioReverbFilter>();

		// The audio listener is parented with zero local offset and rotation, so it hears from the
		// camera's exact pose.
		GameControllerScript.theInstance.audioListener.parent = transform;
		GameControllerScript.theInstance.audioListener.localPosition = Vector3.zero;
		GameControllerScript.theInstance.audioListener.localRotation = Quaternion.identity;

		blurEffect = firstPersonCamera.GetComponent<Blur>();
		sunShafts = firstPersonCamera.GetComponent<SunShafts>();
		noiseEffect = firstPersonCamera.GetComponent<NoiseAndGrain>();
		colorEffect = firstPersonCamera.GetComponent<AmplifyColorEffect>();
		
		// Destroying the component and nulling the reference makes every later colorEffect check
		// skip it.
		if(!FeatureManager.colorCorrection && colorEffect)
		{
			Destroy(colorEffect);
			colorEffect = null;
		}
		
		bloom = firstPersonCamera.GetComponent<Bloom>();
		toneMapping = firstPersonCamera.GetComponent<Tonemapping>();
		globalFog = firstPersonCamera.GetComponent<GlobalFog>();
		fisheye = firstPersonCamera.GetComponent<Fisheye>();
		ambientOcclusion = firstPersonCamera.GetComponent<SSAOPro>();

		if(!mainCamera)
			mainCamera = GetComponent<Camera>();

		// Taken before setQuality or setEnabled can change the mask, so it keeps the scene's
		// original mask.
		cameraMask = mainCamera.cullingMask;

		// Setup quality
		this.setQuality();

		// Disable weather effects initially
		rainEffect.gameObject.SetActive(false);
		snowEffect.gameObject.SetActive(false);
		
		// Unparent weather effects so they can move around
		rainEffect.parent = null;
		// Unparented so LateUpdate can place them in world space, letting snow trail the camera
		// instead of moving rigidly with it.
		snowEffect.parent = null;
		
		// Enable the correct weather effect depending the level settings
		if(LevelSettingsScript.theInstance.weather == Weather.Raining)
		{
			rainEffect.gameObject.SetActive(true);
		}
		else if(LevelSettingsScript.theInstance.weather == Weather.Snowing)
		{
			snowEffect.gameObject.SetActive(true);
		}
	}
	
	public void Update()
	{
		// Blur envelope: amount rises from 0 to 1 over the first 0.2 s after a hit, then falls
		// back to 0 by 0.4 s. For example, hitDamage 0.25 at timeSince 0.1 gives amount 0.5, so
		// iterations (int)1.5 = 1 and spread 0.05.
		if(blurEffect.enabled)
		{
			float timeSince = Time.time - hitEffectTimer;

			if(timeSince < 0.4f)
			{
				float amount = 0;

				if(timeSince > 0.2f)
					amount = 1 - ((timeSince - 0.2f) / (0.2f));

				else if(timeSince > 0.0f)
					amount = (timeSince / (0.2f));

				// Damage above 0.2 allows up to 3 iterations, above 0.1 up to 2, otherwise 1.
				if(hitDamage > 0.2f)
					blurEffect.iterations = (int)(amount * 3);

				else if(hitDamage > 0.1f)
					blurEffect.iterations = (int)(amount * 2);

				else
					blurEffect.iterations = (int)(amount * 1);

				blurEffect.blurSpread = amount * 0.1f;
			}

			else
				blurEffect.enabled = false;
		}

		// Fade blood text in overlay to player damage
		if(ClientScript.isShowingDeathSequence)
		{
			overlay.setBloodState(1);
			overlay.setDirtState(0);
		}

		else if(GameControllerScript.thePlayerController)
		{
			// If the player entry is null, bloodAmount stays 1, so the blood state becomes 0.
			Player player = ClientScript.players[GameControllerScript.thePlayerController.networkPlayerScript.playerID];

			float bloodAmount = 1;

			if(player != null)
				bloodAmount = (player.damage * 1.0f) / (GameControllerScript.thePlayerController.maxHealth);

			// Blood state is 1 minus damage over maxHealth; for example damage 25 with maxHealth
			// 100 gives 0.75.
			overlay.setBloodState(1 - bloodAmount);

			// Fade spawnable health to bloodText in overlay
			if(GameControllerScript.thePlayerController.operable)
			{
				OperableController operable = GameControllerScript.thePlayerController.operable ?? GameControllerScript.thePlayerController.operable;

				// Dirt state is 1 minus the vehicle's health ratio; for example health 30 of
				// maxHealth 120 gives 0.25, so dirt is 0.75.
				float operableDamage = (!operable) ? 
					0 :
					(GameControllerScript.thePlayerController.operable.spawnable.health * 1.0f) / (GameControllerScript.thePlayerController.operable.spawnable.maxHealth);

				overlay.setDirtState( 1 - operableDamage );
			}

			else
				overlay.setDirtState(0);
		}
	}

	public void OnGUI()
	{
		GUI.depth = 1;

		// The hurt texture fades in over 0.25 s and out by 0.5 s. At timeSince 0.375, amount = 1 -
		// 0.125/0.25 = 0.5, so alpha is 0.5.
		float timeSince = Time.time - hitEffectTimer;

		if(timeSince < 0.5f)
		{
			float amount = 0;

			if(timeSince > 0.25f)
				amount = 1 - ((timeSince - 0.25f) / (0.25f));

			else if(timeSince > 0.0f)
				amount = (timeSince / (0.25f));

			Color c = GUI.color;
			c.a = amount;
			GUI.color = c;

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), hurt_overlay);
		}
	}

	public void LateUpdate()
	{
		// Make sure to have updated the second cam(!)
		if(useDualCamera)
			firstPersonCamera.fieldOfView = mainCamera.fieldOfView;
		
		// Update particle effects position
		if(LevelSettingsScript.theInstance.weather == Weather.Raining)
		{
			// Rain snaps every frame to 18 units above the camera.
			rainEffect.position = new Vector3(transform.position.x, transform.position.y + 18, transform.position.z);
		}
		else if(LevelSettingsScript.theInstance.weather == Weather.Snowing)
		{
			// Only faded lerp when we're far away
			if((snowEffect.position - transform.position).sqrMagnitude > 3600)
				snowEffect.position = Vector3.Lerp(snowEffect.position, new Vector3(transform.position.x, transform.position.y + 13, transform.position.z), 0.5f);

			else
				snowEffect.position = Vector3.Lerp(snowEffect.position, new Vector3(transform.position.x, transform.position.y + 13, transform.position.z), 0.7f * Time.deltaTime);
		}
		
		if(LevelSettingsScript.theInstance.customEffect)
		{
			LevelSettingsScript.theInstance.customEffect.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		}
	}

	public static void setEnabled(bool value)
	{
		if(!theInstance)
			return;
		
		if(theInstance.isVisible == value)
			return;

		theInstance.isVisible = value;

		// Runs as a coroutine because hiding waits before it takes effect.
		theInstance.StartCoroutine(theInstance.m_setEnabled());
	}

	/// <summary>
	/// Hiding waits 0.5 s and stops if the camera was made visible again meanwhile, so a quick hide
	/// then show changes nothing; showing applies at once.
	/// </summary>
	public IEnumerator m_setEnabled()
	{
		if(!FirstPersonScript.theInstance)
			yield break;

		// Delay the refresh when disabling being visible!
		if(!isVisible)
		{
			yield return new WaitForSeconds(0.5f);

			if(isVisible)
				yield break;
		}

		// First person view toggling
		if(FirstPersonScript.theInstance.getVisible())
			setFPSMode(isVisible);

		else if(useDualCamera)
		{
			theInstance.firstPersonCamera.cullingMask = nothingMask;
		}

		// Main camera toggling
		if(isVisible)
			theInstance.mainCamera.cullingMask = cameraMask;
		else
			theInstance.mainCamera.cullingMask = nothingMask;
	}

	public static void setRenderSettings(float bloomThreshold, float toneMappingExposure, AnimationCurve toneMappingCurve, float ambientOcclusionDistance)
	{
		if(!theInstance)
			return;

		theInstance.m_setRenderSettings(bloomThreshold, toneMappingExposure, toneMappingCurve, ambientOcclusionDistance);
	}

	public void m_setRenderSettings(float bloomThreshold, float toneMappingExposure, AnimationCurve toneMappingCurve, float ambientOcclusionDistance)
	{
		if(bloom)
			bloom.bloomThreshold = bloomThreshold;

		if(ambientOcclusion)
			ambientOcclusion.CutoffDistance = ambientOcclusionDistance;

		if(toneMapping)
		{
			// An exposure of zero or less selects the level's user curve; a positive value uses
			// photographic tone mapping with that exposure.
			if(toneMappingExposure <= 0)
			{
				toneMapping.type = Tonemapping.TonemapperType.UserCurve;
				toneMapping.remapCurve = toneMappingCurve;
			}

			else
			{
				toneMapping.type = Tonemapping.TonemapperType.Photographic;
				toneMapping.exposureAdjustment = toneMappingExposure;
			}
		}
	}

	public static void setFPSMode(bool value)
	{
		// Hide the FPS stuff if out of dual camera
		if(!theInstance.useDualCamera)
			return;

		if(value)
		{
			theInstance.firstPersonCamera.cullingMask = theInstance.firstPersonViewMaskOn;
		}

		else
		{
			theInstance.firstPersonCamera.cullingMask = theInstance.nothingMask;
		}
	}

	public static void reload(float speed) {
		theInstance.m_reload(speed);
	}

	private void m_reload (float speed) {
		// These parameter names must match those defined in the animator controller.
		cameraAnimation.SetFloat("reloadSpeed", speed);
		cameraAnimation.SetTrigger("triggerReload");
	}

	public static void setAlarmActive(bool value)
	{
		if(!theInstance.alarmAudio)
			Debug.LogWarning("alarmAudio is not assigned to CameraControllerScript!");

		else if(value)
		{
			// Play is skipped while the alarm is already sounding, so repeated calls don't restart
			// the clip.
			if(theInstance.alarmAudio.isPlaying != true)
				theInstance.alarmAudio.Play();
		}

		else
			theInstance.alarmAudio.Stop();
	}

	// Shakes, the lower index the less intense it is
	public static void shake(int shakeType, float intensity) {
		theInstance.m_shake((CameraShakeType)shakeType, intensity);
	}

	public static void shake(float radius, Vector3 position)
	{
		// Blast radius sets the shake range: 15 or more gives 150, 10 or more gives 100, 7 or more
		// gives 50, and anything smaller gives 30 at base intensity 0.3.
		CameraShakeType shakeType = CameraShakeType.Strong;
		float intensity = 1.0f;
		
		float radiusMax;
		
		if(radius >= 15)
			radiusMax = 150;
		
		else if(radius >= 10)
			radiusMax = 100;
		
		else if(radius >= 7)
			radiusMax = 50;
		
		else
		{
			intensity = 0.3f;
			radiusMax = 30;
		}
		
		float distanceSqr = (position - theInstance.transform.position).sqrMagnitude;
		
		// Shake falls off smoothly with distance. Radius 10 at distance 50 gives SmoothStep of
		// 0.5, so intensity 0.5; at distance 90, SmoothStep is 0.972, giving 0.028, which is
		// raised to 0.06. Results are therefore either exactly 0.06 or at least 0.10, and there is
		// no shake beyond radiusMax.
		if(distanceSqr < (radiusMax * radiusMax))
		{
			intensity = 
				(1 - Mathf.SmoothStep(0f, 1f, Mathf.Sqrt(distanceSqr) / radiusMax))
				* intensity;
			
			
			if(intensity >= 0.06f)
				intensity = Mathf.Max(0.10f, intensity);

			intensity = Mathf.Max(0.06f, intensity);

			PlayerController player = GameControllerScript.thePlayerController;
			// Halved while aiming a gun that has a scope camera, or while zooming with a scope
			// texture. This comes after the minimums, so the result can drop to 0.03.
			if( player != null && player.weaponsControllerScript != null)
				if( (player.weaponsControllerScript.currentGun != null && player.weaponsControllerScript.currentGun.scopeCamera != null && player.isIronSight() )
				   || (player.zooming && player.weaponsControllerScript.scopeTexture != null) )
				intensity *= 0.5f;

			shake((int)shakeType, intensity);
		}
	}

	public static void stopShake(float duration) {
		theInstance.StartCoroutine(theInstance.m_stopShake(duration));
	}

	public IEnumerator m_stopShake(float duration) {
		// Disabling the animator freezes the camera pose for the duration. Overlapping calls each
		// re-enable it when their own wait ends.
		cameraAnimation.enabled = false;

		yield return new WaitForSeconds(duration);

		cameraAnimation.enabled = true;
	}

	private void m_shake(CameraShakeType shakeType, float intensity) {
		// Probably unnecessary, since we can layer the animations
		if(cameraAnimation.GetCurrentAnimatorStateInfo(2).IsName("Shake.None") || ((int)shakeType) > cameraAnimation.GetFloat("shakeType") || ((int)shakeType >= cameraAnimation.GetFloat("shakeType") && intensity >= cameraAnimation.GetLayerWeight(2)))
		{
			cameraAnimation.SetFloat("shakeType", (int)shakeType);
			cameraAnimation.SetLayerWeight(2, intensity);
			cameraAnimation.SetTrigger("triggerShake");
		}
	}

	public void updateMoveAnimation(bool isSprinting, float velocity)
	{
		// Velocity is scaled by 9 and not clamped: velocity 9 gives layer weight 0.15 and speed 1,
		// while velocity 18 gives 0.3 and 2.
		cameraAnimation.SetLayerWeight(1, 0.15f * velocity / 9);
		cameraAnimation.SetFloat("speed", velocity / 9);
	}

	public void doHitEffect(float damage)
	{
		// No hit effect to speak of if we're armored driving!
		if(GameControllerScript.thePlayerController.operable)
			hitEffectTimer = Time.time;

		else
		{
			doCameraBlur(damage);
		}
	}

	public void doCameraBlur(float damage)
	{
		// Start a blur based on the amount of damage done
		int numIterations = 0;
		
		// Timer and damage are recorded even when blur is off or damage is 0.03 or less, so the
		// OnGUI overlay still plays.
		hitEffectTimer = Time.time;
		hitDamage = damage;

		if(GameSettingsController.damageBlur && damage > 0.03f)
		{
			// Starts at 0 iterations with a small spread; from the next frame Update drives the
			// values along the envelope.
			blurEffect.iterations = numIterations;
			blurEffect.blurSpread = 0.010f;
			
			blurEffect.enabled = true;
		}
	}

	public void playAudio(AudioClip a) {
		audioSource.PlayOneShot(a);
	}

	public void setQuality()
	{
		// Set quality of the environment effects
		QualityLevel quality = (QualityLevel)QualitySettings.GetQualityLevel();
		bool useTOD = LevelSettingsScript.theInstance.useTimeOfDay;

		// The SunShafts component is turned off at every quality level; the time-of-day shafts are
		// on only at Good or Simple quality, and only when the level uses time of day.
		if(quality == QualityLevel.Good)
		{
			if(sunShafts)
			{
				sunShafts.enabled = false;
				sunShafts_TOD.enabled = useTOD;
			}

			if(ambientOcclusion)
			{
				ambientOcclusion.enabled = GameSettingsController.ambientOcclusion2; 
				ambientOcclusion.Samples = SSAOPro.SampleCount.Medium;
			}
		}

		else if(quality == QualityLevel.Simple)
		{
			if(sunShafts)
			{
				sunShafts.enabled = false;
				sunShafts_TOD.enabled = useTOD;
			}

			if(ambientOcclusion)
			{
				ambientOcclusion.enabled = GameSettingsController.ambientOcclusion2; 
				ambientOcclusion.Samples = SSAOPro.SampleCount.Medium;
			}
		}

		else if(quality == QualityLevel.Fast)
		{
			if(ambientOcclusion)
				ambientOcclusion.enabled = true;	

			// Turn off expensive fragment shader sun shafts for medium
			if(sunShafts)
			{
				sunShafts.enabled = false;
				sunShafts_TOD.enabled = false;
			}

			
			if(ambientOcclusion)
			{
				ambientOcclusion.enabled = GameSettingsController.ambientOcclusion2; 
				ambientOcclusion.Samples = SSAOPro.SampleCount.Low;
			}

		}

		else
		{
			if(ambientOcclusion)
			{
				ambientOcclusion.enabled = GameSettingsController.ambientOcclusion2; 
				ambientOcclusion.Samples = SSAOPro.SampleCount.Low;
			} // Low is enough for normal stuff

			if(sunShafts)
			{
				sunShafts.enabled = false;
				sunShafts_TOD.enabled = false;
			}
		}

		// Settings 1, 2 and 3 map to 2, 4 and 8 MSAA samples; any other value gives 0.
		int antialiasAmount = 0;

		if(GameSettingsController.antiAliasing == 1)
			antialiasAmount = 2;

		else if(GameSettingsController.antiAliasing == 2)
			antialiasAmount = 4;
		
		else if(GameSettingsController.antiAliasing == 3)
			antialiasAmount = 8;
	
		// With forward rendering only, Unity's MSAA is used and the post-process anti-aliasing
		// component is switched off.
		if(FeatureManager.forwardRenderingOnly)
		{
			// Use Unity AA when forward rendering only
			QualitySettings.antiAliasing = antialiasAmount;
			antiAliasing.enabled = false;
		}

		// Fastest turns off depth of field, bloom, tone mapping and fog, and forces forward
		// rendering without HDR.
		if(quality == QualityLevel.Fastest)
		{
			if(depthOfField)
				depthOfField.enabled = false;

			if(bloom)
				bloom.enabled = false;

			if(toneMapping)
				toneMapping.enabled = false;

			if(globalFog)
				globalFog.enabled = false;

			mainCamera.renderingPath = RenderingPath.Forward;
			mainCamera.hdr = false;

			if(useDualCamera)
			{
				firstPersonCamera.renderingPath = RenderingPath.Forward;
				firstPersonCamera.hdr = false;
			}
		}

		else
		{
			if(depthOfField && depthOfField.enabled != GameSettingsController.depthOfField)
				depthOfField.enabled = GameSettingsController.depthOfField;

			if(bloom && bloom.enabled != GameSettingsController.bloom)
				bloom.enabled = GameSettingsController.bloom;

			// No tonemapping for forward rendering path
			if(FeatureManager.forwardRenderingOnly)
			{
				// No tonemapping, no dual camera stuff
				mainCamera.renderingPath = RenderingPath.Forward;
				mainCamera.hdr = false;

				if(useDualCamera)
				{
					firstPersonCamera.renderingPath = RenderingPath.Forward;
					firstPersonCamera.hdr = false;
				}

				// These components are destroyed, not just disabled, so later null-checked uses
				// such as setRenderSettings and isUsingTonemapping skip them.
				if(globalFog)
					Destroy(globalFog);

				if(toneMapping)
					Destroy(toneMapping);

				RenderSettings.fog = true;
			}

			// In-game tonemapping
			else
			{
				if(toneMapping)
				{
					toneMapping.enabled = true;
					// Goes through the static wrapper, which depends on theInstance already being
					// set in Awake.
					setRenderSettings(LevelSettingsScript.theInstance.bloomThreshold, LevelSettingsScript.theInstance.toneMappingExposure, LevelSettingsScript.theInstance.toneMappingCurve, LevelSettingsScript.theInstance.ambientOcclusionDistance);
				}

				mainCamera.renderingPath = RenderingPath.DeferredShading;
				mainCamera.hdr = true;

				if(useDualCamera)
				{
					firstPersonCamera.renderingPath = RenderingPath.DeferredShading;
					firstPersonCamera.hdr = true;
				}
				
				// On the deferred path, the post-process component is enabled only for
				// anti-aliasing setting 1.
				antiAliasing.enabled = GameSettingsController.antiAliasing == 1 ? true : false;

				if(globalFog)
					globalFog.enabled = true;
			}
		}


		if(colorEffect)
		{
			if(GameSettingsController.colorEffect && quality != QualityLevel.Fastest)
			{
				colorEffect.enabled = true;

				// If no override handled this map, the level's LUTs and mask are applied, and any
				// that are missing fall back to the defaults on this component.
				if( !ColorCorrectionOverride.process(ClientScript.mapID, colorEffect) )
				{
					colorEffect.BlendAmount = LevelSettingsScript.theInstance.lutBlend;
					colorEffect.LutTexture = LevelSettingsScript.theInstance.lut;
					colorEffect.LutBlendTexture = LevelSettingsScript.theInstance.lutBlendTexture;
					colorEffect.MaskTexture = LevelSettingsScript.theInstance.colorEffectMask;
				
					if(!colorEffect.LutTexture)
						colorEffect.LutTexture = defaultLUT;
				
					if(!colorEffect.LutBlendTexture)
						colorEffect.LutBlendTexture = defaultLUT;
				
					if(!colorEffect.MaskTexture)
						colorEffect.MaskTexture = colorEffectMask;
				}

				// Determines whether the color correction effect is using advanced tonemapping and compression/expansion correction
				colorEffect.QualityLevel = quality == QualityLevel.Fastest ? AmplifyColor.Quality.Mobile : AmplifyColor.Quality.Standard;
			}

			else
				colorEffect.enabled = false;
		}

		// Passing -1 sets the focal length to 20 when depth of field is enabled.
		setIronSightFocus(-1);
	}

	// Set post processing target
	public static void setTarget(Transform target)
	{
		if(theInstance.colorEffect)
			theInstance.colorEffect.TriggerVolumeProxy = target;
	}

	public void setDeathFocus(Transform target)
	{
		if(!depthOfField || !depthOfField.enabled)
			return;

		// Pull focus back
		setIronSightFocus(2);
	}

	public void removeDeathFocus()
	{
		if(!depthOfField || !depthOfField.enabled)
			return;

		// Pull focus back
		setIronSightFocus(-1);
	}

	/// <summary>
	/// Only a distance of exactly 0 sets the focal length to 0; any other value, such as -1 or 2,
	/// sets it to 20.
	/// </summary>
	public void setIronSightFocus(float distance)
	{
		// Make sure we have a depth-of-field setting, first
		if(!depthOfField || !depthOfField.enabled)
			return;

		if(distance == 0)
		{
			depthOfField.focalLength = 0;
		}

		else
		{
			depthOfField.focalLength = 20f;
		}
	}

	// Rocket cam
	public static bool isRocketCam() {
		// Uses Unity's object truth test, so a destroyed target also counts as no rocket cam.
		return rocketCamTarget ? true : false;
	}

	public static void clearRocketCam() {
		if(!rocketCamTarget)
			return;

		rocketCamTarget = null;

		// Restores the first-person visibility saved when the rocket cam started.
		FirstPersonScript.theInstance.setVisible(lastFirstPersonVisible, true);
	}

	public static void setRocketCam(Transform theTarget) {
		theInstance.updateMoveAnimation(false, 0);
		theInstance.StartCoroutine(theInstance.m_setRocketCam(theTarget));
	}

	IEnumerator m_setRocketCam(Transform theTarget) {
		// Zoom is left first, with a one-frame wait, before the current view state is saved.
		if(GameControllerScript.thePlayerController.isZooming())
		{
			StartCoroutine(GameControllerScript.thePlayerController.toggleZoom());
			yield return null;
		}

		lastFirstPersonVisible = FirstPersonScript.theInstance.getVisible();
		rocketCamPosition = theInstance.transform.position;
		rocketCamRotation = theInstance.transform.rotation;

		lastCamPosition = theInstance.transform.position;
		lastCamRotation = theInstance.transform.rotation;

		rocketCamTarget = theTarget;

		// The auto reset after 20 s clears only the same target, so a newer rocket cam is left
		// running.
		yield return new WaitForSeconds(20);

		// Auto reset at 20 seconds
		if(rocketCamTarget == theTarget)
			clearRocketCam();
	}

	/// <summary>
	/// Must be called each frame before rendering. It saves the real pose, then eases toward one
	/// unit ahead of the target at a rate of deltaTime times 5.
	/// </summary>
	public static void updateRocketCam() {
		if(rocketCamTarget)
		{
			lastCamPosition = theInstance.transform.position;
			lastCamRotation = theInstance.transform.rotation;

			rocketCamPosition = Vector3.Lerp(rocketCamPosition, rocketCamTarget.position + rocketCamTarget.forward, Time.deltaTime * 5);
			rocketCamRotation = Quaternion.Lerp (rocketCamRotation, rocketCamTarget.rotation, Time.deltaTime * 5);

			theInstance.transform.position = rocketCamPosition;
			theInstance.transform.rotation = rocketCamRotation;

			if(InputMapper.GetKeyDown("Perform Action"))
				clearRocketCam();
		}
	}

	public void OnPreRender()
	{
	}

	public void OnPostRender()
	{
		// After the frame is drawn from the rocket's view, the player pose is put back so other
		// code sees the real camera transform, and the first-person model is hidden again.
		if(rocketCamTarget)
		{
			FirstPersonScript.theInstance.setVisible(false);

			theInstance.transform.position = lastCamPosition;
			theInstance.transform.rotation = lastCamRotation;
		}
	}

	public static bool isUsingTonemapping() {
		// True only when both tone mapping and the color effect exist and are enabled.
		return (theInstance.toneMapping != null && theInstance.toneMapping.enabled == true)
			&& (theInstance.colorEffect != null && theInstance.colorEffect.enabled == true);
	}
}
