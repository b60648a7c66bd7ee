using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Item3DPreview : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance of this component; it keeps the last loaded ID until `clear` sets
	/// it to -1, and `getItemPreview` hides it whenever no preview object exists.
	/// </summary>
	[NonSerialized]
	private static int loadedItemID;
	/// <summary>
	/// Static, so a load through any instance destroys the object that another instance loaded.
	/// </summary>
	[NonSerialized]
	public static GameObject currentObject;
	/// <summary>
	/// Set to true by each load that gets past the null check; `Update` then spins the object about
	/// its vertical axis.
	/// </summary>
	[NonSerialized]
	public static bool autoRotate;

	public Camera view;

	public Transform root;

	public Renderer background;

	public GameObject lighting;

	/// <summary>
	/// The yaw of the object destroyed last; the next loaded object starts from this heading.
	/// </summary>
	private float lastRotation;

	private bool showHitZones;

	private Vector3 rotAroundPoint;

	private Light[] lights;

	public Item3DPreview()
	{
	}
	public virtual void Awake()
	{
		// The lighting rig starts hidden until `EnableLighting` turns it on.
		lighting.SetActive(false);
		// On forward-only setups the preview camera drops HDR and its colour-grading component,
		// which keeps it in step with that path.
		if (FeatureManager.forwardRenderingOnly)
		{
			view.renderingPath = RenderingPath.Forward;
			view.hdr = false;
			AmplifyColorEffect amplifyColorEffect = (AmplifyColorEffect)view.GetComponent(typeof(AmplifyColorEffect));
			if (amplifyColorEffect != null)
			{
				UnityEngine.Object.Destroy(amplifyColorEffect);
			}
		}
	}
	public static int getItemPreview()
	{
		return (!currentObject) ? (-1) : loadedItemID;
	}
	public virtual void loadGameObject(int itemID, GameObject obj, Vector3 localPosition, Quaternion localRotation)
	{
		// The old object's yaw is saved before it is destroyed, so swapping items keeps the same
		// facing.
		if ((bool)currentObject)
		{
			lastRotation = currentObject.transform.eulerAngles.y;
			UnityEngine.Object.Destroy(currentObject);
		}
		// The camera returns to its rest pose before `TransformPoint`, so the rotation point is
		// taken from that pose and not from the last item's framing.
		view.transform.localPosition = Vector3.zero;
		view.transform.localRotation = Quaternion.identity;
		rotAroundPoint = view.transform.TransformPoint(localPosition);
		// With a null object the old preview is already gone and `loadedItemID` stays unchanged,
		// so `getItemPreview` returns -1.
		if (!(bool)obj)
		{
			return;
		}
		loadedItemID = itemID;
		GameObject previewObject = obj;
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		// Weapons and ammo use the HD model when it is available; otherwise a download is
		// requested and the given object is shown in the meantime.
		if (inventoryItem.itemType == ItemType.Weapon || inventoryItem.itemType == ItemType.Ammo)
		{
			WeaponScript weaponHD = FirstPersonScript.GetWeaponHD(3, itemID);
			if (weaponHD != null)
			{
				previewObject = weaponHD.gameObject;
			}
			else
			{
				InventoryController.theInstance.downloadWeaponHD(itemID);
			}
		}
		previewObject = UnityEngine.Object.Instantiate(previewObject);
		previewObject.transform.parent = root;
		previewObject.transform.localPosition = Vector3.zero;
		// For example, with `lastRotation` at 90, the item's own rotation is followed by a further
		// 90 degrees about Y.
		previewObject.transform.localRotation = localRotation * Quaternion.Euler(0f, lastRotation, 0f);
		CapsuleCollider capsuleCollider = (CapsuleCollider)previewObject.GetComponentInChildren(typeof(CapsuleCollider));
		if ((bool)capsuleCollider)
		{
			// The camera is pulled back and lifted by the capsule's size: with radius 0.5, height
			// 2 and localPosition (1,2,3), min(0.5,1)*0.5 = 0.25 and max(0.5,1) = 1, which gives
			// (-1, 2.25, -4).
			view.transform.localPosition = new Vector3(0f - localPosition.x, localPosition.y + Mathf.Min(capsuleCollider.radius, capsuleCollider.height * 0.5f) * 0.5f, 0f - (localPosition.z + Mathf.Max(capsuleCollider.radius, capsuleCollider.height * 0.5f)));
		}
		else
		{
			view.transform.localPosition = new Vector3(0f - localPosition.x, localPosition.y, 0f - localPosition.z);
		}
		// Every behaviour on the copy is removed, so none of the item's scripts run in the
		// preview.
		MonoBehaviour[] childScripts = previewObject.GetComponentsInChildren<MonoBehaviour>(true);
		int scriptIndex = 0;
		MonoBehaviour[] scripts = childScripts;
		for (int scriptCount = scripts.Length; scriptIndex < scriptCount; scriptIndex++)
		{
			UnityEngine.Object.Destroy(scripts[scriptIndex]);
		}
		Renderer[] childRenderers = previewObject.GetComponentsInChildren<Renderer>(true);
		int rendererIndex = 0;
		Renderer[] renderers = childRenderers;
		for (int rendererCount = renderers.Length; rendererIndex < rendererCount; rendererIndex++)
		{
			if ((bool)renderers[rendererIndex])
			{
				renderers[rendererIndex].useLightProbes = false;
			}
		}
		AudioSource[] childAudioSources = previewObject.GetComponentsInChildren<AudioSource>(true);
		int audioSourceIndex = 0;
		AudioSource[] audioSources = childAudioSources;
		for (int audioSourceCount = audioSources.Length; audioSourceIndex < audioSourceCount; audioSourceIndex++)
		{
			UnityEngine.Object.Destroy(audioSources[audioSourceIndex]);
		}
		Animation[] childAnimations = previewObject.GetComponentsInChildren<Animation>(true);
		AnimationState animationState = null;
		int animationIndex = 0;
		Animation[] animations = childAnimations;
		for (int animationCount = animations.Length; animationIndex < animationCount; animationIndex++)
		{
			// Animations without a default clip are skipped; the others are frozen on their first
			// frame with speed 0.
			if (!(bool)animations[animationIndex].clip)
			{
				continue;
			}
			animationState = animations[animationIndex][animations[animationIndex].clip.name];
			animationState.time = 0f;
			animationState.speed = 0f;
		}
		Rigidbody[] childRigidbodies = previewObject.GetComponentsInChildren<Rigidbody>(true);
		int rigidbodyIndex = 0;
		Rigidbody[] rigidbodies = childRigidbodies;
		for (int rigidbodyCount = rigidbodies.Length; rigidbodyIndex < rigidbodyCount; rigidbodyIndex++)
		{
			// Kinematic bodies keep physics from moving the copy away from the root.
			rigidbodies[rigidbodyIndex].isKinematic = true;
		}
		TrailRenderer[] childTrails = previewObject.GetComponentsInChildren<TrailRenderer>(true);
		int trailIndex = 0;
		TrailRenderer[] trails = childTrails;
		for (int trailCount = trails.Length; trailIndex < trailCount; trailIndex++)
		{
			UnityEngine.Object.Destroy(trails[trailIndex]);
		}
		// This assignment must come before `ApplyArmorVisibility`, which searches `currentObject`.
		currentObject = previewObject;
		RCUtils.setGUILayerRecursively(previewObject.transform);
		LODGroup lODGroup = (LODGroup)previewObject.GetComponentInChildren(typeof(LODGroup));
		if ((bool)lODGroup)
		{
			// Level 0 is forced, so the item always shows its most detailed mesh.
			lODGroup.ForceLOD(0);
		}
		// The last hit-zone setting is applied again, so it carries over from one item to the
		// next.
		ApplyArmorVisibility(showHitZones);
		autoRotate = true;
	}
	public virtual void clear()
	{
		if ((bool)currentObject)
		{
			lastRotation = currentObject.transform.eulerAngles.y;
			UnityEngine.Object.Destroy(currentObject);
		}
		// Only the camera position is reset here; its rotation is left as it was.
		loadedItemID = -1;
		view.transform.localPosition = Vector3.zero;
	}
	public virtual void EnableLighting(bool b)
	{
		lighting.SetActive(b);
	}
	public virtual void rotate(Vector3 angles)
	{
		if ((bool)currentObject)
		{
			currentObject.transform.Rotate(angles);
		}
	}
	public virtual void Update()
	{
		if (autoRotate)
		{
			// The object turns at 30 degrees per second; a 0.5 s frame turns it 15 degrees.
			rotate(new Vector3(0f, 30f * Time.deltaTime, 0f));
		}
	}
	public virtual bool HasPreview()
	{
		return (!currentObject) ? false : true;
	}
	public virtual void SetBackgroundTint(Color c)
	{
		background.material.color = c;
	}
	/// <summary>
	/// A depth-first search that matches names by substring at every depth below `theTransform`,
	/// not including `theTransform` itself; it adds to `results` and never clears it.
	/// </summary>
	public virtual void findChildren(string name, Transform theTransform, List<Transform> results)
	{
		Transform child = null;
		int childCount = theTransform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			child = theTransform.GetChild(i);
			if (child.name.Contains(name))
			{
				results.Add(child);
			}
			if (child.childCount != 0)
			{
				findChildren(name, child, results);
			}
		}
	}
	public virtual void ApplyArmorVisibility(bool v)
	{
		showHitZones = v;
		List<Transform> hitZones = new List<Transform>(20);
		// This needs a loaded `currentObject`.
		findChildren("HitZone", currentObject.transform, hitZones);
		Renderer renderer = null;
		if (hitZones.Count <= 0)
		{
			return;
		}
		foreach (Transform hitZone in hitZones)
		{
			renderer = hitZone.GetComponent<Renderer>();
			// A hit zone with no renderer is left as it is; for the others, both the renderer and
			// the GameObject are switched.
			if ((bool)renderer)
			{
				renderer.enabled = v;
				hitZone.gameObject.SetActive(v);
			}
		}
	}
	public virtual void ResetView()
	{
		view.transform.localPosition = Vector3.zero;
		view.transform.localRotation = Quaternion.identity;
	}
	public virtual void Main()
	{
	}
}
