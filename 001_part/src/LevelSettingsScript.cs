/*
 * Holds per-level render settings. Awake registers the static instance, hides both water objects
 * and clones customEffect. init then publishes the level object, pushes the settings to the
 * camera, weather, fog and minimap, applies quality, and trims light culling masks.
 * updateClippingDistance fills per-layer cull distances for the main camera. updateQuality also
 * chooses the water variant and changes how some lights render.
 */
using UnityEngine;

[System.Serializable]
public class LevelSettingsScript : MonoBehaviour
{
	[System.NonSerialized]
	public static GameObject levelObject;
	[System.NonSerialized]
	public static LevelSettingsScript theInstance;
	
	/// <summary>
	/// The far end of the clipping lerp. Half of it is the near end.
	/// </summary>
	public float drawDistance = 1000;
	[System.NonSerialized]
	public static float theFogDistance = 1000;
	public float fogDistance = 1000;
	public float detailDistance = 50;
	public float maxShadowDistance = 50;
	public float maxMiniMapView = 125;

	public float minMiniMapView = 5;
	public float defaultMiniMapView = 15;
	public int mapRTSize = 512;

	public Weather weather;

	public GameObject waterLow;
	public GameObject waterHigh;

	public Transform cameraReference;

	public Transform customEffect;

	public float lutBlend = .5f;
	public Texture lut;
	public Texture lutBlendTexture;

	public Texture colorEffectMask;

	public float toneMappingExposure = 2f;
	
	public AnimationCurve toneMappingCurve = AnimationCurve.Linear(0,0,1,1);

	public float ambientOcclusionDistance = 150f;

	public float bloomThreshold = .6f;

	public bool useTimeOfDay;

	public int maxTransports = 4;
	public int maxAPCs = 4;
	public int maxTanks = 4;
	public int maxTransportHelicopters = 4;
	public int maxAttackHelicopters = 4;
	public int maxAircrafts = 4;
	public int maxAntiAirs = 4;
	public int maxArtilleries = 4;

	public void Awake ()
	{
		theInstance = this;

		if (waterLow)	waterLow.SetActive (false);
		
		if (waterHigh)	waterHigh.SetActive (false);

		// The field then points at the new clone rather than the object it was set to.
		if (customEffect)	customEffect = Instantiate(customEffect);
	}

	public void init ()
	{
		levelObject = gameObject;

		setSettings ();

		updateQuality ();

		Light currentLight = null;
		foreach (Light item in (Light[])FindObjectsOfType(typeof(Light)))
		{
			currentLight = item;
			
			// -524289 equals ~(1 << 19), so layer 19 is removed from every light's mask except
			// lights under a root named GameManager.
			if (currentLight && currentLight.transform.root.name != "GameManager")	currentLight.cullingMask &= -524289;
		}
	}

	public void setSettings ()
	{
		CameraControllerScript.setRenderSettings (bloomThreshold, toneMappingExposure, toneMappingCurve, ambientOcclusionDistance);
		updateClippingDistance ();

		GameControllerScript.weather = weather;

		theFogDistance = fogDistance;

		MiniMapController.updateZoomLevel ();
	}

	public void updateClippingDistance ()
	{
		// Each of the 32 layers starts at a lerp between half and full drawDistance, using the
		// clippingDistance percentage. With drawDistance 1000 and a setting of 50, each layer gets
		// 750.
		float[] distances = new float[32];
		for(int i=0;i<32;i++){
			distances[i] = Mathf.Lerp (drawDistance * .5f, drawDistance, GameSettingsController.clippingDistance/100f);
		}
		
		bool background = isBackgroundEnabled ();

		// Layer 14 always uses detailDistance.
		distances[14] = detailDistance;
		
		//background
		
		if (background)	
		{
			distances[12] = Mathf.Lerp (drawDistance * .5f, drawDistance, GameSettingsController.clippingDistance/100f);
		} else
		{
			// isBackgroundEnabled returns false, so layer 12 gets 3000 here. That value also
			// becomes the far clip plane.
			distances[12] = 3000;
		}
		
		distances[17] = 1000;
		distances[21] = 1000;
		
		//get the camera
		Camera sceneCam = Camera.main;
		
		if(sceneCam != null){
			sceneCam.farClipPlane = distances[12];
			sceneCam.layerCullDistances = distances;
			sceneCam.useOcclusionCulling = true;
		}
	}

	/// <summary>
	/// Always returns false, so every background branch takes its else path.
	/// </summary>
	public static bool isBackgroundEnabled ()
	{
		return false;
	}
	
	public void updateQuality ()
	{
		updateClippingDistance ();

		// Because the check is false, waterHigh is shown and waterLow is hidden.
		if (isBackgroundEnabled ())
		{
			if (waterLow)	waterLow.SetActive (true);
			
			if (waterHigh)	waterHigh.SetActive (false);
		} else
		{
			if (waterLow)	waterLow.SetActive (false);
			
			if (waterHigh)	waterHigh.SetActive (true);
		}

		Light[] lights = (Light[])FindObjectsOfType (typeof(Light));
		
		foreach (Light light in lights)
		{
			// Lights forced to per-pixel rendering that cast no shadows are switched to Auto.
			if (light.shadows == LightShadows.None && light.renderMode == LightRenderMode.ForcePixel)
			{
				light.renderMode = LightRenderMode.Auto;
			}
		}
	}
}
