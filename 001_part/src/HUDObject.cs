/*
 * Registers an object with HUDController so it can show on the minimap. Awake caches the transform
 * and finds an OperableController on the root when this is a child. It resets progress, strips
 * shadows and probes from the minimap renderer and caches its material. Start lifts the marker
 * above the map, picks its texture, detects a player and registers. OnDestroy unregisters.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class HUDObject : BaseHUDObject
{
	public NetworkPlayerScript networkPlayer;

	public OperableController operable;

	public virtual void Awake()
	{
		theTransform = this.transform;
		if (theTransform.root != theTransform)
		{
			operable = (OperableController)theTransform.root.GetComponent(typeof(OperableController));
		}
		isActive = true;
		progress = 0;
		lastProgress = 0;
		lastProgressTime = (nextProgressTime = Time.time);
		mapObject.castShadows = false;
		mapObject.receiveShadows = false;
		mapObject.useLightProbes = false;
		mapObject.reflectionProbeUsage = ReflectionProbeUsage.Off;
		// Renderer.material gives this renderer its own material instance, so the texture swaps
		// below affect only this marker.
		mapMaterial = mapObject.material;
	}

	public virtual void Start()
	{
		Vector3 position = minimapTransform.position;
		// The marker sits above the top of the map bounds. For example, a top of 50 and
		// heightInMinimap of 2 puts it at y = 52.
		position.y = MiniMap.mapBounds.max.y + heightInMinimap;
		minimapTransform.position = position;
		if ((bool)minimapTex)
		{
			mapMaterial.mainTexture = minimapTex;
		}
		else
		{
			mapMaterial.mainTexture = primaryTexture;
		}
		if (networkPlayerObject != null)
		{
			networkPlayer = networkPlayerObject.GetComponent<NetworkPlayerScript>();
			if (networkPlayer != null)
			{
				isPlayerObject = true;
			}
		}
		if ((bool)HUDController.instance)
		{
			HUDController.AddHUDObject(this);
		}
	}

	public virtual void SetAsPlayer(GameObject np)
	{
		networkPlayerObject = np;
		SetAsPlayer(np.GetComponent<NetworkPlayerScript>());
	}

	public virtual void SetAsPlayer(NetworkPlayerScript np)
	{
		networkPlayer = np;
		if ((bool)networkPlayer)
		{
			isPlayerObject = true;
		}
		// When no icon is set, the player icon is used. This needs HUDController.instance to exist
		// and Awake to have cached mapMaterial.
		if (!minimapTex)
		{
			minimapTex = HUDController.instance.mmPlayerIcon;
		}
		mapMaterial.mainTexture = minimapTex;
	}

	public virtual void OnDestroy()
	{
		HUDController.RemoveHUDObject(this);
	}
}
