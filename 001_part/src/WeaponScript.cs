using System;
using UnityEngine;

/// <summary>
/// The gun on a weapon prefab: its stats (written from the item by ItemScript.updateStats), the
/// ammunition counters of this copy, and the parts the character, first-person view and effects
/// use. The counters count rounds used: primaryAmmoCounter in the loaded magazine,
/// primaryTotalAmmoCounter since the last refill (a refill sets it back to 0).
/// </summary>
[Serializable]
public class WeaponScript : MonoBehaviour
{
	public WeaponType type;

	public float primaryReloadTime = 2f;

	public float gunSpread;

	public float fireSpread;

	public float zoom = 50f;

	public float shakeAnimation;

	public float recoilAnimation;

	public float recoilSensitivity;

	public float moveSpeed = 1f;

	public float aimSpeed = 1f;

	public float primaryWeaponFireRate = 0.1f;

	public float primaryRange = 300f;

	public float primaryEffectiveRange = 100f;

	public int primaryAmmoCount = 30;

	public int primaryClips = 4;

	public int damage;

	public int minDamage;

	public bool triggerShot;

	public bool burstFire;

	public bool primaryUseReload = true;

	public bool secondaryUseReload;

	public bool silenced;

	public bool variableScope;

	public AmmoType primaryAmmoType;

	/// <summary>
	/// The round this gun fires (reused copies are made from it) and, for guns with a launcher,
	/// the secondary round with its magazine size and clips.
	/// </summary>
	public ProjectileBehavior primaryProjectile;

	public ProjectileBehavior secondaryProjectile;

	public int secondaryAmmoCount;

	public int secondaryClips;

	public float secondaryWeaponFireRate = 1f;

	public float secondaryReloadTime = 2f;

	[NonSerialized]
	public int primaryAmmoCounter;

	[NonSerialized]
	public int primaryTotalAmmoCounter;

	[NonSerialized]
	public int secondaryAmmoCounter;

	[NonSerialized]
	public int secondaryTotalAmmoCounter;

	public LODGroup lod;

	public Camera scopeCamera;

	public Material scopeMaterial;

	public Texture2D scopeTexture;

	/// <summary>
	/// The scope shows the distance to the aim point (FPSCounter).
	/// </summary>
	public bool rangeFinder;

	public Transform ironSight;

	public Transform ironSightTip;

	public GameObject primaryMuzzleFlash;

	public ParticleSystem[] ejection = new ParticleSystem[0];

	public Animation gunAnimation;

	public AnimationClip sprintPose;

	public AnimationClip attackAnimation;

	public AnimationClip reloadAnimation;

	public AnimationClip cameraAnimation;

	public bool gunAnimationFollowRightHand;

	public bool attkAnimationFollowRightHand;

	public bool useGenericSprintAnimation = true;

	public bool highQualityMode;

	public float turningSensitivity = 1f;

	public float gunPitch = 1f;

	public Renderer[] renderers = new Renderer[0];

	public Light[] lights = new Light[0];

	public Rigidbody gunRigidbody;

	public AudioClip gunSound;

	public AudioClip farGunSound;

	private int defaultLayer = -1;

	/// <summary>
	/// A gun in a hand must not collide: its colliders are turned off and its body made kinematic.
	/// The thrown copy (throwGunEvent) is instantiated from gunRigidbody and turns its own back on.
	/// </summary>
	public virtual void disableGunCollider()
	{
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
		{
			c.enabled = false;
		}
		if ((bool)gunRigidbody)
		{
			gunRigidbody.isKinematic = true;
			gunRigidbody.detectCollisions = false;
		}
	}

	public virtual void hideMuzzleFlash()
	{
		if ((bool)primaryMuzzleFlash)
		{
			primaryMuzzleFlash.SetActive(false);
		}
	}

	/// <summary>
	/// In first person the gun draws on the first-person layer (16); back in third person it
	/// returns to the layer it had. Shadows are set by FirstPersonScript.setFPSshader.
	/// </summary>
	public virtual void setFPSmode(bool FPSmode)
	{
		if (gameObject.layer != 16)
		{
			defaultLayer = gameObject.layer;
		}
		if (FPSmode)
		{
			RCUtils.setLayerRecursivelyNotRaycast(transform, 16);
		}
		else if (defaultLayer != -1)
		{
			RCUtils.setLayerRecursivelyNotRaycast(transform, defaultLayer);
		}
		if ((bool)primaryMuzzleFlash && !FPSmode)
		{
			primaryMuzzleFlash.SetActive(false);
		}
	}
}
