/*
 * Drives one networked soldier character: it wires up sibling components when the pooled object is
 * initialized and spawned, turns local input into motor movement, kills the local player on wall
 * glitches and hard landings, and places the camera and first-person gun each time updateCamera
 * runs. Two checks pick most branches: whether code runs on the server, and whether the character
 * is owned here (isMine through the network player script). The server skips appearance, view and
 * effect work, and remote characters get a disabled motor and take their velocity from network
 * data. InitImmediate must run before initialize, which fills playerControllerScript; OnEnable and
 * most per-frame code need that reference. OnDespawn puts motor, ammo and fall state back to
 * defaults so the next spawn starts clean.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = System.Array;

[Serializable]
public class CharacterControllerScript : IRecyclable
{

	/// <summary>
	/// Shared by every instance. getKeyInput, which runs only for an input-reading owner, consumes
	/// it for one frame: sprint off, movement zeroed, flag cleared.
	/// </summary>
	[NonSerialized]
	public static bool stopMovement;

	public float gunAdjustment;

	public float gunAngleAdjustment;

	/// <summary>
	/// Starts at -1 so the first setLODState call always differs and applies. Higher values mean
	/// less detail: below 2 the remote gun plays its fire animation, below 3 a head-shot spray may
	/// spawn, and at 4 or more the remote weapon is hidden and no muzzle flash shows.
	/// </summary>
	public int lodState;

	public CharacterCulling cullingComponent;

	public Transform player;

	public Transform aimTarget;

	/// <summary>
	/// Scales how fast the third-person camera offset eases toward its target: the lerp factor is
	/// deltaTime × 3.5 × this value.
	/// </summary>
	public float camTransitionSpeed;

	/// <summary>
	/// Third-person camera offset in camera space (x sideways, y up, z back). updateCamera negates
	/// x when camera3rdPersonView is 1 and picks the sprint or crouch variant from the motor state.
	/// </summary>
	public Vector3 camLocation;

	public Vector3 camLocationSprint;

	public Vector3 camLocationCrouch;

	public float horizontalAimingSpeed;

	public float verticalAimingSpeed;

	public float maxVerticalAngle;

	public float minVerticalAngle;

	public float mouseSensitivity;

	/// <summary>
	/// Standing height. An owned controller becomes this plus 0.3, and the crouch camera blend uses
	/// this minus 0.35 as eye height.
	/// </summary>
	public float playerHeight;

	public float playerHeightCrouched;

	[NonSerialized]
	public Transform myTransform;

	[NonSerialized]
	public GameObject theGameObject;

	[NonSerialized]
	public MaterialType groundMaterial;

	[NonSerialized]
	public WeaponsController weaponsControllerScript;

	[NonSerialized]
	public WeaponScript weapon;

	[NonSerialized]
	public bool isReloading;

	[NonSerialized]
	public bool pendingDeploy;

	/// <summary>
	/// World y of the controller centre at the last point where a fall was reset (grounded, rising,
	/// or parachuting slowly). -1000 is the sentinel meaning no fall is being tracked, and Update
	/// skips fall damage while it holds.
	/// </summary>
	[NonSerialized]
	public float fallDistance;

	/// <summary>
	/// Ragdoll spawned by the last OnDeath, or null when none was spawned.
	/// </summary>
	[NonSerialized]
	public GameObject deadReplacement;

	public CharacterController controller;

	public GravityCharacterMotor motor;

	public PlayerController playerControllerScript;

	public CharacterAnimationScript theAnimationController;

	public AppearanceController appearanceController;

	public SimpleAppearanceController simpleAppearanceController;

	public SoundEffectController soundEffectController;

	public AppearanceItem[] armRenderers;

	public AppearanceItem handRenderer;

	public GameObject visceralReplacement;

	public GameObject knifeCollider;

	public Parachute parachute;

	public Transform grenade;

	public SphereCollider headCollider;

	public Collider chestCollider;

	public Transform runOverCollider;

	public Transform rightGun;

	public GameObject hitParticles;

	public GameObject hitParticles2;

	public GameObject headShotSpray;

	public ParticleSystem burningParticles;

	public AudioClip hitSound;

	/// <summary>
	/// Accumulated camera yaw in degrees from mouse input and scoped recoil. setCameraRotaton
	/// overwrites it and getCameraRotatonY reads it back.
	/// </summary>
	private float angleH;

	/// <summary>
	/// Accumulated camera pitch in degrees. updateCamera clamps it between minVerticalAngle and
	/// maxVerticalAngle, or to a narrower range while a parachute is deployed.
	/// </summary>
	private float angleV;

	/// <summary>
	/// Smoothed per-frame yaw delta. Each frame it is lerped toward the raw mouse delta, so at high
	/// frame rates input spreads over several frames.
	/// </summary>
	private float smoothDeltaX;

	private float smoothDeltaY;

	private Transform cam;

	private float maxCamDist;

	private Vector3 smoothPlayerPos;

	/// <summary>
	/// Iron-sight point in the local space of FirstPersonScript.theTransform, refreshed by
	/// updateGunSightPosition. The tip position below pairs with it to give the sight line.
	/// </summary>
	private Vector3 relativeIronSightPosition;

	private Vector3 relativeIronSightTipPosition;

	/// <summary>
	/// Yaw lag in degrees that swings the first-person gun behind camera turns. It is clamped to
	/// ±12.5 when sighted and ±20 otherwise, and shrinks by ×0.4 or ×0.05 each frame.
	/// </summary>
	private float ironSightDelayRotation;

	private Quaternion ironSightLastCamRotation;

	/// <summary>
	/// Smoothed camera offset. A y below 0.1 makes updateCamera snap to the new offset instead of
	/// easing, and setView seeds it per stance.
	/// </summary>
	private Vector3 targetViewVector;

	/// <summary>
	/// Camera rotation from the end of the previous updateCamera; the next frame's aim rotation is
	/// lerped from it.
	/// </summary>
	private Quaternion targetViewRotation;

	private bool firstframe;

	private Camera playerCamera;

	private bool last_isIronSight;

	private bool last_isCrouch;

	/// <summary>
	/// Time.time of the last iron-sight or crouch change. Starting at -1 puts Time.time - (-1) ≥ 1
	/// past the 0.25 s blend window, so no transition plays at startup.
	/// </summary>
	private float zoomTime;

	private float crouchTime;

	private bool wasFiring;

	private bool wasFreeFalling;

	/// <summary>
	/// Set once m_destroyUnusedObjects has destroyed inactive renderer objects. From then on
	/// updateAppearance and loadGear do nothing, so no destroyed item is reactivated. OnSpawn
	/// clears it.
	/// </summary>
	private bool lockAppearance;

	public bool destroyUnusedObjectsOnEnabled;

	private LODGroup lod;

	private LODGroup weaponLOD;

	private float nextFireTime;

	private MuzzleFlashScript muzzleFlash;

	/// <summary>
	/// Objects of every child renderer, collected once on the first client spawn and kept across
	/// respawns.
	/// </summary>
	private GameObject[] renderers;

	/// <summary>
	/// Controller centre in world space from the previous frame. Vector3.zero means unset, and
	/// Update then skips the wall-glitch linecast.
	/// </summary>
	private Vector3 lastPosition;

	private Quaternion lastRotation;

	private Quaternion targetRotation;

	private float interpolationTime;

	private string hashKey;

	/// <summary>
	/// Checksum captured by updateAntiHack. validateAntiHack compares it with a freshly computed
	/// one.
	/// </summary>
	private string antiHackHash;

	private Transform antiWallHackingTrigger;

	private bool wasVisible;

	/// <summary>
	/// Multiplier applied to the horizontal move direction when the controller pushes a
	/// non-kinematic rigidbody.
	/// </summary>
	public float pushPower;

	/// <summary>
	/// Serialized fields start with these values, which the serialized data may then replace. The
	/// -1000 fall sentinel and the -1 transition times are explained on their fields.
	/// </summary>
	public CharacterControllerScript()
	{
		gunAdjustment = -0.004f;
		gunAngleAdjustment = -4f;
		lodState = -1;
		camTransitionSpeed = 1f;
		camLocation = new Vector3(0.7f, 1.45f, -1.4f);
		camLocationSprint = new Vector3(0f, 1.55f, -1.9f);
		camLocationCrouch = new Vector3(0.7f, 1.1f, -1.1f);
		horizontalAimingSpeed = 270f;
		verticalAimingSpeed = 270f;
		maxVerticalAngle = 80f;
		minVerticalAngle = -80f;
		mouseSensitivity = 0.1f;
		playerHeight = 1.8f;
		playerHeightCrouched = 1.4f;
		groundMaterial = MaterialType.Dirt;
		fallDistance = -1000f;
		maxCamDist = 1f;
		hashKey = "<anti-hack-hash-key>";
		pushPower = 2f;
		firstframe = true;
		zoomTime = -1f;
		crouchTime = -1f;
		interpolationTime = -1f;
	}

	/// <summary>
	/// Fills the serialized controller, motor and animation references from components on the same
	/// GameObject.
	/// </summary>
	public virtual void Reset()
	{
		controller = (CharacterController)this.GetComponent(typeof(CharacterController));
		motor = (GravityCharacterMotor)this.GetComponent(typeof(GravityCharacterMotor));
		theAnimationController = (CharacterAnimationScript)this.GetComponent(typeof(CharacterAnimationScript));
	}

	/// <summary>
	/// Does all setup at once through InitImmediate and returns an already finished enumerator, so
	/// callers that yield on it continue at once.
	/// </summary>
	public override IEnumerator Init()
	{
		InitImmediate();
		return UnityRuntimeServices.EmptyEnumerator;
	}

	/// <summary>
	/// Caches the transform and sibling components, then sets client-only rendering options. The
	/// motor null check only logs, so later motor calls would still fail.
	/// </summary>
	public override void InitImmediate()
	{
		myTransform = this.transform;
		theGameObject = this.gameObject;
		motor = (GravityCharacterMotor)this.GetComponent(typeof(GravityCharacterMotor));
		weaponsControllerScript = (WeaponsController)this.GetComponent(typeof(WeaponsController));
		controller = (CharacterController)this.GetComponent(typeof(CharacterController));
		lod = (LODGroup)this.GetComponent(typeof(LODGroup));
		if (motor == null)
		{
			LogMgr.Log("Motor is null!!");
		}
		// With no simple controller assigned, the full appearance controller is used in its place,
		// so later code can always go through simpleAppearanceController.
		if (!simpleAppearanceController)
		{
			simpleAppearanceController = appearanceController;
		}
		// The same step offset serves as the foot band in OnControllerColliderHit's
		// ground-material test.
		controller.stepOffset = 0.35f;
		updateAntiHack();
		// Rendering setup is client-only: animation culls by renderer visibility, and skinned
		// meshes stop updating off screen, which keeps hidden characters cheap.
		if (!NetworkFunctions.network.isServer)
		{
			theAnimationController.myAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
			SkinnedMeshRenderer[] componentsInChildren = this.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			int i = 0;
			int count = componentsInChildren.Length;
			for (; i < count; i++)
			{
				componentsInChildren[i].updateWhenOffscreen = false;
			}
			cullingComponent = this.GetComponent<CharacterCulling>();
			if (cullingComponent != null)
			{
				cullingComponent.SetVisible(true, true);
			}
		}
		CaptureTransformState();
	}

	/// <summary>
	/// Resets per-life state each time the pooled character is spawned. The setSprint message is
	/// sent without DontRequireReceiver, so some component on this GameObject must handle it.
	/// </summary>
	public override void OnSpawn()
	{
		lastPosition = Vector3.zero;
		wasFiring = false;
		wasFreeFalling = false;
		lockAppearance = false;
        this.SendMessage("setSprint", false);
        this.SendMessage("setRunning", true, SendMessageOptions.DontRequireReceiver);
		if (!NetworkFunctions.network.isServer)
		{
			simpleAppearanceController.updateAppearance();
			// Built only when null, so one pooled instance gathers its renderer objects once,
			// inactive ones included.
			if (RuntimeServices.op_Equality(renderers, null))
			{
				Renderer[] componentsInChildren = this.GetComponentsInChildren<Renderer>(true);
				renderers = new GameObject[Extensions.get_length(componentsInChildren)];
				int i = default(int);
				for (; i < Extensions.get_length(componentsInChildren); i++)
				{
					renderers[i] = componentsInChildren[i].gameObject;
				}
			}
		}
		// Aligning the desired facing with the current forward keeps the motor from turning the
		// body right after spawn.
		motor.desiredFacingDirection = myTransform.forward;
		if (CameraControllerScript.theInstance)
		{
			playerCamera = CameraControllerScript.theInstance.mainCamera;
		}
		// cam is set only when both the camera controller and its main camera exist; updateCamera
		// and OnBulletHit read cam.
		if (playerCamera && CameraControllerScript.theInstance)
		{
			cam = CameraControllerScript.theInstance.transform;
		}
		if (knifeCollider)
		{
			knifeCollider.SetActive(false);
		}
		updateAntiHack();
		if (!NetworkFunctions.network.isServer)
		{
			theAnimationController.OnSpawn();
		}
		// cullingComponent is found only on clients in InitImmediate, so this runs client-side
		// only.
		if (cullingComponent != null)
		{
			cullingComponent.SetCamera(playerCamera);
		}
	}

	/// <summary>
	/// Disables the component and undoes per-life state before the object goes back to the pool.
	/// The wall-hack trigger is destroyed on clients, and any parachute or grenade object is
	/// destroyed.
	/// </summary>
	public override void OnDespawn()
	{
        this.enabled = false;
		if (!NetworkFunctions.network.isServer)
		{
			if (antiWallHackingTrigger != null)
			{
				UnityEngine.Object.Destroy(antiWallHackingTrigger.gameObject);
			}
			theAnimationController.OnDespawn();
		}
		playerControllerScript = null;
		motor.parachuteDeployed = false;
		motor.isSprinting = false;
		motor.isRunning = true;
		motor.isCrouch = false;
        motor.enabled = false;
		isReloading = false;
		isReloading = false;
		pendingDeploy = false;
		destroyUnusedObjectsOnEnabled = false;
		fallDistance = -1000f;
		// Ammo counters are zeroed so a recycled character does not carry the previous life's ammo
		// into the next spawn.
		weaponsControllerScript.primaryAmmoCounter = 0;
		weaponsControllerScript.primaryTotalAmmoCounter = 0;
		weaponsControllerScript.secondaryAmmoCounter = 0;
		weaponsControllerScript.secondaryTotalAmmoCounter = 0;
		if (parachute != null)
		{
			UnityEngine.Object.Destroy(parachute.gameObject);
		}
		if (grenade != null)
		{
			UnityEngine.Object.Destroy(grenade.gameObject);
		}
	}

	/// <summary>
	/// Returns on the server and before initialize has linked a player controller. An owned
	/// character re-enables its controller and motor and resets its position trackers. A remote one
	/// keeps the motor off and sizes the controller from its head.
	/// </summary>
	public virtual void OnEnable()
	{
		if (NetworkFunctions.network.isServer || playerControllerScript == null)
		{
			return;
		}
		simpleAppearanceController.updateAppearance();
		knifeCollider.SetActive(false);
		if (playerControllerScript == null)
		{
			return;
		}
        controller.enabled = true;
		if (playerControllerScript.networkPlayerScript.isMine())
		{
            motor.enabled = true;
			// IgnoreCollision is only called when both colliders and their objects are active and
			// enabled, so the head collider never blocks the owner's own controller.
			if (headCollider.gameObject.activeInHierarchy && controller.gameObject.activeInHierarchy && headCollider.enabled && controller.enabled)
			{
				Physics.IgnoreCollision(headCollider, controller);
			}
            runOverCollider.gameObject.SetActive(true);
            antiWallHackingTrigger.gameObject.SetActive(true);
			// Reseeding lastPosition and the fall sentinel stops Update from linecasting across a
			// teleport or applying fall damage from the last life.
			lastPosition = myTransform.position + controller.center;
			fallDistance = -1000f;
			updateControllerHeight(motor.isCrouch, true);
			setPosition(myTransform.position);
		}
		else
		{
            motor.enabled = false;
            runOverCollider.gameObject.SetActive(false);
			updateControllerHeight(motor.isCrouch, false);
		}
		// A seat whose characterVisible is false hides the whole character object while the player
		// occupies it.
		if (playerControllerScript.operable != null)
		{
			OperableSeat playerSeat = playerControllerScript.operable.getPlayerSeat(playerControllerScript);
			if (playerSeat != null && !playerSeat.characterVisible)
			{
				theGameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Coroutine that points the local view at this character. First-person mode waits in 0.5 s
	/// steps until a current gun exists, hands that gun to FirstPersonScript and hides the
	/// third-person children. Third-person mode hides the first-person rig and seeds the camera
	/// offset for the stance. Both end with a 60 field of view.
	/// </summary>
	public virtual IEnumerator setView()
	{
		if (!NetworkFunctions.network.isServer)
		{
			// Releases whatever gun the previous view owner held, so only one character owns
			// FirstPersonScript's gun at a time.
			removeView();
			if (playerControllerScript != null && playerControllerScript.getCameraPrimaryPosition())
			{
				theAnimationController.setFirstPersonView(true);
				FirstPersonScript.gunOwner = this;
				while (!weaponsControllerScript.currentGun)
				{
					yield return new WaitForSeconds(0.5f);
				}
				FirstPersonScript.theInstance.setGun(playerControllerScript.weaponIndex, weaponsControllerScript.currentGun, playerControllerScript.currentTypeID);
				RCUtils.SetChildrenActive(this.transform, false);
				if (playerControllerScript.networkPlayerScript.isMine())
				{
                    runOverCollider.gameObject.SetActive(true);
                    antiWallHackingTrigger.gameObject.SetActive(true);
				}
                headCollider.gameObject.SetActive(false);
                playerControllerScript.hudObject.gameObject.SetActive(playerControllerScript.operable == null);
				// With a scope texture while zoomed, the first-person rig and the weapon are
				// hidden so only the scope overlay shows.
				if (playerControllerScript.zooming && playerControllerScript.weaponsControllerScript.scopeTexture != null)
				{
					FirstPersonScript.theInstance.setVisible(false);
					playerControllerScript.setCurrentWeaponVisible(false);
				}
				else
				{
					FirstPersonScript.theInstance.setVisible(true);
					playerControllerScript.setCurrentWeaponVisible(true, true);
				}
				updateGunSightPosition();
				if (weaponsControllerScript.currentGun.scopeCamera != null)
				{
                    weaponsControllerScript.currentGun.scopeCamera.enabled = true;
					playerControllerScript.updateZoom();
				}
			}
			else
			{
				FirstPersonScript.theInstance.setVisible(false);
				theAnimationController.setFirstPersonView(false);
				FirstPersonScript.setFPSshader(FirstPersonScript.currentGun, false);
				if (motor.isCrouch)
				{
					targetViewVector = new Vector3(0.2f, 1.25f, -0.5f);
				}
				else
				{
					targetViewVector = new Vector3(0.2f, 1.6f, -0.5f);
				}
			}
			playerControllerScript.zoomCam(60);
		}
	}

	/// <summary>
	/// Client-only teardown of first-person view. A gun with a recorded owner is put back in that
	/// owner's right hand at zero offset, its first-person effects are switched off, and the
	/// owner's head collider returns. A gun without an owner is destroyed.
	/// </summary>
	public virtual void removeView()
	{
		if (NetworkFunctions.network.isServer)
		{
			return;
		}
		CameraControllerScript.theInstance.updateMoveAnimation(false, 0);
		CameraControllerScript.setAlarmActive(false);
		theAnimationController.setFirstPersonView(false);
		Transform gun = null;
		gun = FirstPersonScript.currentGun;
		if (gun != null)
		{
			if (FirstPersonScript.gunOwner != null)
			{
				FirstPersonScript.gunOwner.theAnimationController.setFirstPersonView(false);
				// Third-person children come back only when the owner is not in an operable, since
				// seats may keep the body hidden.
				if (FirstPersonScript.gunOwner.playerControllerScript != null && !(bool)FirstPersonScript.gunOwner.playerControllerScript.operable)
				{
					RCUtils.SetChildrenActive(FirstPersonScript.gunOwner.transform, true);
				}
				knifeCollider.SetActive(false);
				WeaponScript weaponScript = (WeaponScript)gun.GetComponent(typeof(WeaponScript));
				if (weaponScript != null)
				{
					weaponScript.hideMuzzleFlash();
					weaponScript.setFPSmode(false);
					if (weaponScript.scopeCamera != null)
					{
                        weaponScript.scopeCamera.enabled = false;
					}
				}
				FirstPersonScript.setFPSshader(gun, false);
				if (FirstPersonScript.gunOwner.playerControllerScript != null)
				{
					if (FirstPersonScript.gunOwner.playerControllerScript.networkPlayerScript.isMine())
					{
                        FirstPersonScript.gunOwner.headCollider.gameObject.SetActive(true);
						if (headCollider.gameObject.activeInHierarchy && controller.gameObject.activeInHierarchy && headCollider.enabled && controller.enabled)
						{
							Physics.IgnoreCollision(headCollider, controller);
						}
					}
				}
				// Reparenting with zero local position and rotation puts the gun back into the
				// owner's right hand.
				gun.parent = FirstPersonScript.gunOwner.rightGun;
				gun.localPosition = Vector3.zero;
				gun.localRotation = Quaternion.identity;
				if (FirstPersonScript.gunOwner.playerControllerScript != null && FirstPersonScript.gunOwner.playerControllerScript != null)
				{
					FirstPersonScript.gunOwner.playerControllerScript.setCurrentWeaponVisible(true);
				}
				// Clearing both statics marks that no character now owns the first-person gun.
				FirstPersonScript.gunOwner = null;
				FirstPersonScript.currentGun = null;
			}
			else
			{
				UnityEngine.Object.Destroy(gun.gameObject);
			}
		}
	}

	/// <summary>
	/// Makes the spectated character always rendered. It is shown unless it sits in an operable,
	/// where the seat's characterVisible decides and a missing seat hides it.
	/// </summary>
	public virtual void OnSpectate()
	{
		if (cullingComponent != null)
		{
			if (playerControllerScript.operable != null)
			{
				OperableSeat playerSeat = playerControllerScript.operable.getPlayerSeat(playerControllerScript);
				if (playerSeat != null)
				{
					cullingComponent.IgnoreCulling(true);
					cullingComponent.SetVisible(playerSeat.characterVisible, true);
				}
				else
				{
					cullingComponent.IgnoreCulling(true);
					cullingComponent.SetVisible(false, true);
				}
			}
			else
			{
				cullingComponent.IgnoreCulling(true);
				cullingComponent.SetVisible(true, true);
			}
		}
	}

	/// <summary>
	/// Turns culling back on after spectating. Outside an operable, normal culling applies. In an
	/// operable, culling stays ignored when the seat shows the character or when no seat is found.
	/// </summary>
	public virtual void OnDeSpectate()
	{
		if (cullingComponent != null)
		{
			if (playerControllerScript.operable != null)
			{
				OperableSeat playerSeat = playerControllerScript.operable.getPlayerSeat(playerControllerScript);
				if (playerSeat != null)
				{
					cullingComponent.IgnoreCulling(playerSeat.characterVisible);
				}
				else
				{
					cullingComponent.IgnoreCulling(true);
				}
			}
			else
			{
				cullingComponent.IgnoreCulling(false);
			}
		}
	}

	/// <summary>
	/// Moves the run-over collider's local x and z under the player transform's position while
	/// keeping the y that setCrouchState sets. It does nothing while the character is inactive.
	/// </summary>
	public virtual void updateCollider()
	{
		if (!theGameObject.activeInHierarchy)
		{
			return;
		}
		Vector3 localPlayerPosition = myTransform.InverseTransformPoint(player.position);
		Vector3 colliderPosition = runOverCollider.localPosition;
		colliderPosition.x = localPlayerPosition.x;
		runOverCollider.localPosition = colliderPosition;
		colliderPosition = runOverCollider.localPosition;
		colliderPosition.z = localPlayerPosition.z;
		runOverCollider.localPosition = colliderPosition;
	}

	/// <summary>
	/// Per-frame work: turn the body toward aimTarget, read input, detect wall glitches and fall
	/// damage, advance motor velocity, and start any deferred cleanup. It reads
	/// playerControllerScript at once, so it relies on initialize having run; initialize enables
	/// this component only for the owner.
	/// </summary>
	public virtual void Update()
	{
		Quaternion lookRotation;
		float verticalVelocity;
		// Only yaw toward the aim target is kept. First-person snaps to it, while third-person
		// eases at 10 × deltaTime per frame.
		if (playerControllerScript.getCameraPrimaryPosition())
		{
			lookRotation = Quaternion.Euler(0f, Quaternion.LookRotation(aimTarget.position - myTransform.position).eulerAngles.y, 0f);
			myTransform.rotation = lookRotation;
		}
		else
		{
			lookRotation = Quaternion.Euler(0f, Quaternion.LookRotation(aimTarget.position - myTransform.position).eulerAngles.y, 0f);
			myTransform.rotation = Quaternion.Lerp(myTransform.rotation, lookRotation, Time.deltaTime * 10f);
		}
		motor.desiredFacingDirection = myTransform.forward;
		if ((bool)playerControllerScript)
		{
			// Input is read only while the player is controllable, key input is allowed and the
			// navigation menu is closed.
			if (!playerControllerScript.isNotControllable && GameControllerScript.allowKeyInput && !NavMenuViewController.IsVisible())
			{
				getKeyInput();
			}
			Vector3 center = myTransform.position + controller.center;
			RaycastHit hitInfo = default(RaycastHit);
			// A line from last frame's centre to this frame's centre that hits the wall-glitch
			// mask kills the player, unless the hit belongs to the current mobile spawn point's
			// hierarchy. A zero move or an unset lastPosition (zero) skips the test.
			if (lastPosition != Vector3.zero && (lastPosition - center).sqrMagnitude > 0 && Physics.Linecast(lastPosition, center, out hitInfo, GameControllerScript.theInstance.wallGlitchSuicideMask) && (!(bool)MobileSpawnPoint.currentSpawn || hitInfo.transform.root != MobileSpawnPoint.currentSpawn.transform.root))
			{
				playerControllerScript.applyPlayerDamage(100000, "KillZone", ClientScript.playerID, 0);
			}
			lastPosition = center;
			if (motor.grounded)
			{
				// Landing after the motor reported free fall is fatal whatever the height.
				if (wasFreeFalling)
				{
					playerControllerScript.applyPlayerDamage(100000, "KillZone", ClientScript.playerID, 0);
				}
				else if (fallDistance != -1000f)
				{
					// Thresholds are measured on the controller centre. For example, fallDistance
					// 30 landing at y 15: 30 > 34 fails, but 30 > 29 holds, so 26 damage. Drops
					// above 19 kill, above 14 give 26, above 9 give 10.
					if (fallDistance > lastPosition.y + 19f)
					{
						playerControllerScript.applyPlayerDamage(100000, "KillZone", ClientScript.playerID, 0);
					}
					else if (fallDistance > lastPosition.y + 14f)
					{
						playerControllerScript.applyPlayerDamage(26, "KillZone", ClientScript.playerID, 0);
					}
					else if (fallDistance > lastPosition.y + 9f)
					{
						playerControllerScript.applyPlayerDamage(10, "KillZone", ClientScript.playerID, 0);
					}
				}
				// On the ground the fall reference follows the current height, so a later fall
				// counts only from its start.
				fallDistance = lastPosition.y;
				// Landing with a deployed parachute destroys the parachute object and clears the
				// flag.
				if (motor.parachuteDeployed && parachute != null)
				{
					motor.parachuteDeployed = false;
                    parachute.deployableObject.destroyObject();
					parachute = null;
				}
			}
			else
			{
				// In the air the reference keeps rising with the player while they climb, or while
				// a parachute holds descent at -12 or slower. Only a faster drop builds fall
				// distance.
				verticalVelocity = getVelocity().y;
				if (motor.parachuteDeployed)
				{
					if (verticalVelocity >= -12f)
					{
						fallDistance = lastPosition.y;
					}
				}
				else if (verticalVelocity >= 0f)
				{
					fallDistance = lastPosition.y;
				}
				wasFreeFalling = motor.isFreeFalling();
			}
		}
		// Motor velocity advances only while time runs and only for the owning client.
		if (Time.deltaTime != 0f && Time.timeScale != 0f && (bool)motor && (bool)playerControllerScript && playerControllerScript.networkPlayerScript.isMine())
		{
			motor.UpdateVelocity();
		}
		// The parachute flag follows whether a parachute object exists, so destroying one
		// elsewhere clears deployment on the next frame.
		motor.parachuteDeployed = (parachute != null);
		// Picks up a cleanup request that destroyUnusedObjects made while the object was inactive.
		if (destroyUnusedObjectsOnEnabled)
		{
			destroyUnusedObjectsOnEnabled = false;
            this.StartCoroutine(m_destroyUnusedObjects());
		}
	}

	/// <summary>
	/// Runs only for the owned character. Hits in the foot band set the ground material used for
	/// footsteps, and non-kinematic rigidbodies get pushed.
	/// </summary>
	public virtual void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (!(bool)playerControllerScript || !playerControllerScript.networkPlayerScript.isMine())
		{
			return;
		}
		// The foot band runs from the capsule bottom up to the step offset. With position y 0,
		// centre y 1.05 and height 2.1, the bottom is 0, so hits below y 0.35 count.
		if (hit.point.y < myTransform.position.y + controller.center.y - controller.height * 0.5f + controller.stepOffset)
		{
			if ((bool)hit.collider)
			{
				// Terrain has no material, so weather decides: snow gives Snow, rain gives Mud,
				// and anything else gives Dirt.
				if (RuntimeServices.EqualityOperator(hit.collider.GetType(), typeof(TerrainCollider)))
				{
					if (LevelSettingsScript.theInstance.weather == Weather.Snowing)
					{
						groundMaterial = MaterialType.Snow;
					}
					else if (LevelSettingsScript.theInstance.weather == Weather.Raining)
					{
						groundMaterial = MaterialType.Mud;
					}
					else
					{
						groundMaterial = MaterialType.Dirt;
					}
				}
				else if ((bool)hit.collider.material)
				{
					// Names are matched with their " (Instance)" suffix. Any unmatched name falls
					// back to Concrete.
					string name = hit.collider.material.name;
					if (name == "Dirt (Instance)")
					{
						groundMaterial = MaterialType.Dirt;
					}
					else if (name == "Snow (Instance)")
					{
						groundMaterial = MaterialType.Snow;
					}
					else if (name == "Mud (Instance)")
					{
						groundMaterial = MaterialType.Mud;
					}
					else if (name == "Wood (Instance)")
					{
						groundMaterial = MaterialType.Wood;
					}
					else if (name == "Concrete (Instance)")
					{
						groundMaterial = MaterialType.Concrete;
					}
					else if (name == "Metal (Instance)")
					{
						groundMaterial = MaterialType.Metal;
					}
					else
					{
						groundMaterial = MaterialType.Concrete;
					}
				}
			}
			else
			{
				groundMaterial = MaterialType.Concrete;
			}
		}
		Rigidbody attachedRigidbody = hit.collider.attachedRigidbody;
		// Pushes only non-kinematic bodies, and not when the controller moves steeply downward (y
		// < -0.3), so standing on a body does not shove it. With moveDirection (0.6, -0.1, 0.8)
		// and pushPower 2, the velocity becomes (1.2, 0, 1.6).
		if (!(attachedRigidbody == null) && !attachedRigidbody.isKinematic && !(hit.moveDirection.y < -0.3f))
		{
			float x = hit.moveDirection.x;
			Vector3 moveDirection = hit.moveDirection;
			Vector3 velocity = new Vector3(x, 0f, moveDirection.z);
			attachedRigidbody.velocity = velocity * pushPower;
		}
	}

	/// <summary>
	/// Links this character to its player controller and weapons controller and sets
	/// ownership-dependent state. Only the owner gets an enabled motor, this component enabled, and
	/// a wall-hack trigger. Remote characters keep this component disabled, so Update runs for them
	/// only if something enables it later.
	/// </summary>
	public virtual void initialize(PlayerController thePlayerController)
	{
		playerControllerScript = thePlayerController;
		playerControllerScript.weaponsControllerScript = weaponsControllerScript;
		weaponsControllerScript.initialize(thePlayerController);
		playerControllerScript.lookPoint = playerControllerScript.targetPoint;
		updateControllerHeight(false, playerControllerScript.networkPlayerScript.isMine());
		setDefaultAppearance();
		if (playerControllerScript.networkPlayerScript.isMine())
		{
            motor.enabled = true;
			// The trigger is a layer-9 child at the controller centre. Its sphere is 0.12 smaller
			// than the capsule radius, and its kinematic rigidbody lets the trigger report
			// contacts without physics moving it.
			GameObject triggerObject = new GameObject("antiWallHackingTrigger");
			triggerObject.layer = 9;
			antiWallHackingTrigger = triggerObject.transform;
			antiWallHackingTrigger.parent = myTransform;
			antiWallHackingTrigger.localPosition = controller.center;
			SphereCollider sphere = (SphereCollider)(object)triggerObject.AddComponent(typeof(SphereCollider));
            sphere.isTrigger = true;
			sphere.radius = controller.radius - 0.12f;
			Rigidbody body = (Rigidbody)(object)triggerObject.AddComponent(typeof(Rigidbody));
			body.isKinematic = true;
			WallHackingColliderScript wallHackingCollider = (WallHackingColliderScript)(object)triggerObject.AddComponent(typeof(WallHackingColliderScript));
			wallHackingCollider.playerController = thePlayerController;
			setPosition(myTransform.position);
            this.enabled = true;
			// The owner's character is never culled and is forced visible; remote characters use
			// normal culling.
			if (cullingComponent != null)
			{
				cullingComponent.IgnoreCulling(true);
				cullingComponent.SetVisible(true, true);
			}
		}
		else
		{
            motor.enabled = false;
            this.enabled = false;
			if (cullingComponent != null)
			{
				cullingComponent.IgnoreCulling(false);
				cullingComponent.SetVisible(true);
			}
		}
		updateAntiHack();
	}

	/// <summary>
	/// Client-only rebuild of the outfit from the equipped-items array. Every category is hidden
	/// and reset to default. Each slot then loads its gear, or its default when the slot or its
	/// gear is empty. Nothing changes once lockAppearance is set.
	/// </summary>
	public virtual void updateAppearance(InventoryItem[] equipedItems, int teamID)
	{
		if (NetworkFunctions.network.isServer)
		{
			return;
		}
		if (!lockAppearance)
		{
			AppearanceItem[] categories = simpleAppearanceController.categories;
			int i = 0;
			int count = categories.Length;
			for (; i < count; i++)
			{
				if ((bool)categories[i])
				{
					categories[i].setActive(false);
				}
			}
			setDefaultAppearance();
			InventoryItem item = null;
			if ((bool)appearanceController)
			{
				// Each lookup indexes equipedItems by the slot number InventoryController gives
				// for the item type, so the array must be long enough for every slot used here.
				item = equipedItems[InventoryController.getItemSlot(ItemType.Skin)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.skin.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.HeadGear)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.headGears.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.EyeWear)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.eyeWear.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Mask)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.masks.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Shirt)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.shirts.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Vest)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.vests.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Hands)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.hands.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Belts)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.belts.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Legs)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.legs.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.Foot)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.boots.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.WebGear)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.webGears.setDefault();
				}
				item = equipedItems[InventoryController.getItemSlot(ItemType.BackPack)];
				if (item != null && item.gear != null)
				{
					loadGear(item.gear, teamID);
				}
				else
				{
					appearanceController.backPacks.setDefault();
				}
			}
			// The team character slots are read only when the array has at least 39 entries. Team
			// 1 uses the red character and any other team uses blue, with the other team's items
			// disabled.
			if (Extensions.get_length(equipedItems) >= 39)
			{
				AppearanceItem teamCharacter = null;
				int itemIndex = 0;
				if (teamID == 1 && (bool)simpleAppearanceController.redCharacter)
				{
					simpleAppearanceController.blueCharacter.disableItems();
					teamCharacter = simpleAppearanceController.redCharacter;
					item = equipedItems[InventoryController.getItemSlot(ItemType.RedCharacter)];
					// Equipped team character gear is loaded and the method returns, so the final
					// simpleAppearanceController.updateAppearance call is skipped on that path.
					if (item != null && item.gear != null)
					{
						itemIndex = item.gear.itemIndex;
						loadGear(item.gear, teamID);
						return;
					}
					if ((bool)teamCharacter)
					{
						teamCharacter.setDefault();
						teamCharacter.setGameObjectActive(0, true);
					}
				}
				else if ((bool)simpleAppearanceController.blueCharacter)
				{
					simpleAppearanceController.redCharacter.disableItems();
					teamCharacter = simpleAppearanceController.blueCharacter;
					item = equipedItems[InventoryController.getItemSlot(ItemType.BlueCharacter)];
					if (item != null && item.gear != null)
					{
						itemIndex = item.gear.itemIndex;
						loadGear(item.gear, teamID);
						return;
					}
					if ((bool)teamCharacter)
					{
						teamCharacter.setDefault();
						teamCharacter.setGameObjectActive(0, true);
					}
				}
				// Reached when no team gear was equipped: itemIndex stays 0, so the default entry
				// 0 is activated.
				if ((bool)teamCharacter)
				{
					teamCharacter.setActive(itemIndex, true);
					teamCharacter.setGameObjectActive(itemIndex, true);
				}
			}
			simpleAppearanceController.updateAppearance();
		}
	}

	public virtual void setDefaultAppearance()
	{
		simpleAppearanceController.setDefault();
	}

	/// <summary>
	/// Client-only setup when a weapon becomes current. It caches the weapon, its LOD group and its
	/// muzzle flash, tells the gun animation and the weapon controllers, and closes the knife
	/// collider.
	/// </summary>
	public virtual void initWeapon(WeaponScript w)
	{
		if (!NetworkFunctions.network.isServer)
		{
			weapon = w;
			weaponLOD = w.lod;
			if ((bool)weapon.primaryMuzzleFlash)
			{
				muzzleFlash = (MuzzleFlashScript)weapon.primaryMuzzleFlash.GetComponent(typeof(MuzzleFlashScript));
			}
			else
			{
				muzzleFlash = null;
			}
			if ((bool)weapon.gunAnimation)
			{
                weapon.gunAnimation.SendMessage("setCharacter", this, SendMessageOptions.DontRequireReceiver);
			}
			theAnimationController.initWeapon(w);
			weaponsControllerScript.initWeapon(w);
			knifeCollider.SetActive(false);
			// A primary counter at or above the primary count plays the ammo-out animation right
			// away.
			if (weaponsControllerScript.primaryAmmoCounter >= weaponsControllerScript.primaryAmmoCount)
			{
                w.SendMessage("playAmmoOutAnimation", SendMessageOptions.DontRequireReceiver);
			}
			// Knife reach follows the weapon's primary range.
			if (w.type == WeaponType.Knife)
			{
				((KnifeColliderScript)knifeCollider.GetComponent(typeof(KnifeColliderScript))).setRange(w.primaryRange);
			}
			if ((bool)playerControllerScript)
			{
				playerControllerScript.setCurrentWeaponVisible(true);
			}
			GameSettingsController.updateObjectQuality(w.gameObject);
		}
	}

	/// <summary>
	/// Sets the body yaw directly and stores both angles. updateCamera then builds its aim rotation
	/// from angleH and angleV.
	/// </summary>
	public virtual void setCameraRotaton(float rotY, float rotX)
	{
		myTransform.rotation = Quaternion.Euler(0f, rotY, 0f);
		angleH = rotY;
		angleV = rotX;
	}

	public virtual float getCameraRotatonY()
	{
		return angleH;
	}

	public virtual CharacterController getCharacterController()
	{
		return controller;
	}

	/// <summary>
	/// False until initialize has linked a player controller.
	/// </summary>
	public virtual bool isMine()
	{
		bool flag = playerControllerScript != null;
		if (flag)
		{
			flag = playerControllerScript.networkPlayerScript.isMine();
		}
		return flag;
	}

	/// <summary>
	/// Converts Strafe and Move axes into the motor's desired direction and handles jump, sprint
	/// and crouch keys.
	/// </summary>
	public virtual void getKeyInput()
	{
		Vector3 movement = new Vector3(InputMapper.GetAxis("Strafe"), InputMapper.GetAxis("Move"), 0f);
		if (motor.isSprinting)
		{
			// Sprinting ignores the stick and forces full forward.
			movement = new Vector3(0f, 1f, 0f);
		}
		if (!(movement.magnitude <= 1f))
		{
			movement = movement.normalized;
		}
		// Caps magnitude at 1 and then squares it while keeping direction, for finer low-speed
		// control. Half strafe, length 0.5, becomes 0.25.
		movement = movement.normalized * Mathf.Pow(movement.magnitude, 2f);
		// For an upright body this rotate, tilt and unrotate sequence turns the Move value from
		// local y into local z (forward). The tilt maps -forward onto up, which takes +y to +z.
		movement = myTransform.rotation * movement;
		Quaternion tilt = Quaternion.FromToRotation(myTransform.forward * -1f, myTransform.up);
		movement = tilt * movement;
		movement = Quaternion.Inverse(myTransform.rotation) * movement;
		if (InputMapper.GetKeyDown("Jump"))
		{
            this.SendMessage("doJump");
		}
		// Pushing Move past 0.9 logs analytics progress 17 on any map except 14.
		if (ClientScript.mapID != 14 && !(Mathf.Abs(InputMapper.GetAxis("Move")) <= 0.9f))
		{
			AnalyticsManager.logProgress(17);
		}
		// Sprint cannot start in free fall. Starting it stands the player up (if there is room)
		// and leaves iron sight.
		if (InputMapper.GetKeyDown("Sprint") && !motor.isFreeFalling())
		{
			if (motor.isCrouch)
			{
				standUp();
			}
			if (playerControllerScript.isIronSight())
			{
                this.StartCoroutine(playerControllerScript.toggleZoom());
			}
            this.SendMessage("setSprint", true);
			if (ClientScript.mapID != 14)
			{
				AnalyticsManager.logProgress(17);
			}
		}
		// Releasing sprint ends it only when not in iron sight.
		if (!playerControllerScript.isIronSight() && InputMapper.GetKeyUp("Sprint"))
		{
            this.SendMessage("setSprint", false);
		}
		if (stopMovement)
		{
            this.SendMessage("setSprint", false);
			movement = Vector3.zero;
			stopMovement = false;
		}
		// Crouch toggles. Standing needs clearance, while crouching also cancels sprint.
		if (InputMapper.GetKeyDown("Crouch"))
		{
			if (motor.isCrouch)
			{
				standUp();
			}
			else
			{
                this.SendMessage("setSprint", false);
				setCrouchState(!motor.isCrouch, playerControllerScript.networkPlayerScript.isMine());
			}
		}
		motor.desiredMovementDirection = movement;
	}

	/// <summary>
	/// Stands up only when the capsule has room overhead on the crouch-ignore mask, and otherwise
	/// shows a message.
	/// </summary>
	public virtual void standUp()
	{
		if (hasHeadClearance(myTransform.position, GameControllerScript.theInstance.crouchIgnoreMask))
		{
			setCrouchState(false, playerControllerScript.networkPlayerScript.isMine());
		}
		else
		{
			GameControllerScript.printMessage(Language.getText("Messages", "Not enough room to stand up."), Color.green);
		}
	}

	/// <summary>
	/// Casts a capsule upward from the current footprint. The lower sphere centre is at the capsule
	/// bottom and the upper one 0.35 below the top. The cast runs 0.86 (0.51 + 0.35), so any hit on
	/// the mask within that distance means no room.
	/// </summary>
	public virtual bool hasHeadClearance(Vector3 v, LayerMask mask)
	{
		float headroom = 0.35f;
		RaycastHit hitInfo = default(RaycastHit);
		Vector3 bottom = v + controller.center + Vector3.up * (0f - controller.height) * 0.5f;
		Vector3 top = bottom + Vector3.up * (controller.height - headroom);
		return !Physics.CapsuleCast(bottom, top, controller.radius, Vector3.up, out hitInfo, 0.51f + headroom, mask.value);
	}

	/// <summary>
	/// Places the camera, and in first-person the gun, for this character each frame it is called.
	/// It does nothing while time is paused or stopped, without a player transform or controller,
	/// or with no current gun.
	/// </summary>
	public virtual void updateCamera()
	{
		if (!(Time.deltaTime == 0) && !(Time.timeScale == 0) && !(player == null) && !(playerControllerScript == null))
		{
			WeaponScript currentGun = playerControllerScript.weaponsControllerScript.currentGun;
			if ((bool)currentGun)
			{
				// Starts from the feet and adds eye height below.
				cam.position = myTransform.position;
				float blend = default(float);
				if (last_isCrouch != motor.isCrouch)
				{
					last_isCrouch = motor.isCrouch;
					crouchTime = Time.time;
				}
				float camHeight = controller.height - 0.35f;
				Vector3 camPosition;
				// For 0.25 s after a stance change the eye height blends between playerHeight -
				// 0.35 and playerHeightCrouched - 0.35. With defaults and crouching 0.1 s ago,
				// blend 0.4 gives 1.45 + (1.05 - 1.45) × 0.4 = 1.29.
				if (Time.time - crouchTime < 0.25f)
				{
					if (motor.isCrouch)
					{
						blend = (Time.time - crouchTime) * 4f;
					}
					else
					{
						// Standing up runs the blend from 1 back to 0, so the height rises from
						// crouched to standing.
						blend = (0.25f - (Time.time - crouchTime)) * 4f;
					}
					camPosition = cam.position;
					camPosition.y = cam.position.y + Mathf.Lerp(playerHeight - 0.35f, playerHeightCrouched - 0.35f, blend);
					cam.position = camPosition;
					if (playerControllerScript.networkPlayerScript.isMine())
					{
						camPosition = cam.position;
						camPosition.y = cam.position.y + 0.3f;
						cam.position = camPosition;
					}
				}
				else
				{
					// After the transition the eye sits 0.35 below the controller top, so 2.1 -
					// 0.35 = 1.75 for an owned standing player.
					camPosition = cam.position;
					camPosition.y = cam.position.y + camHeight;
					cam.position = camPosition;
				}
				// Remote characters always get an extra 0.3, while the owner gets it only during
				// stance transitions.
				if (!playerControllerScript.networkPlayerScript.isMine())
				{
					camPosition = cam.position;
					camPosition.y = cam.position.y + 0.3f;
					cam.position = camPosition;
				}
				// Iron sight counts only when not reloading and not deploying. When it counts,
				// sight work uses the main camera's transform.
				bool ironSight = playerControllerScript.isIronSight() && !weaponsControllerScript.isReloadingPrimary() && !isDeployingObject();
				Transform sightCam = (!ironSight) ? cam : CameraControllerScript.theInstance.mainCamera.transform;
				// A change in sight state restarts the zoom blend and sets focus: 0 for scoped
				// guns, the sight tip's depth for open sights, and -1 when leaving.
				if (last_isIronSight != ironSight)
				{
					last_isIronSight = ironSight;
					zoomTime = Time.time;
					if (ironSight)
					{
						if ((bool)weaponsControllerScript.currentGun.scopeCamera)
						{
                            cam.SendMessage("setIronSightFocus", 0);
						}
						else
						{
                            cam.SendMessage("setIronSightFocus", relativeIronSightTipPosition.z);
						}
					}
					else
					{
                        cam.SendMessage("setIronSightFocus", -1);
					}
				}
				// Remote characters simply look at their networked target point and skip mouse and
				// recoil handling.
				if (!playerControllerScript.networkPlayerScript.isMine())
				{
					cam.LookAt(playerControllerScript.networkPlayerScript.currentTargetPoint);
				}
				else
				{
					if (GameControllerScript.allowMouseInput)
					{
						// Yaw input scales with field of view, so at 30 it is half the speed at
						// 60. Rocket cam cuts it to 20%. A parachute caps the size at 80 degrees
						// per second, or less at aim speed when sighted, while keeping the sign.
						float deltaH = InputMapper.GetAxis("AimH") * (4f * (playerControllerScript.fieldOfView / 60f)) * GameSettingsController.mouseSensitivity;
						if (CameraControllerScript.isRocketCam())
						{
							deltaH *= 0.2f;
						}
						else if (motor.parachuteDeployed)
						{
							float absDeltaH = Mathf.Abs(deltaH);
							if (ironSight)
							{
								absDeltaH = Mathf.Min(Mathf.Abs(deltaH * currentGun.aimSpeed), absDeltaH);
							}
							absDeltaH = Mathf.Min(absDeltaH, 80f * Time.deltaTime);
							if (!(deltaH >= 0))
							{
								deltaH = 0f - absDeltaH;
							}
							else
							{
								deltaH = absDeltaH;
							}
						}
						else if (ironSight)
						{
							deltaH *= currentGun.aimSpeed;
						}
						// Smoothing factor from frame rate: 10 fps or less gives 1 (no smoothing),
						// 35 fps gives 0.7, and 60 fps or more gives 0.4.
						float smoothing = 1f - 0.6f * (Mathf.Clamp(1f / Time.deltaTime - 10f, 0, 50f) / 50f);
						smoothDeltaX = Mathf.Lerp(smoothDeltaX, deltaH, smoothing);
						angleH += smoothDeltaX;
						float deltaV = InputMapper.GetAxis("AimV") * (3f * (playerControllerScript.fieldOfView / 60f)) * GameSettingsController.mouseSensitivity;
						if (CameraControllerScript.isRocketCam())
						{
							deltaV *= 0.2f;
						}
						else if (ironSight)
						{
							deltaV *= currentGun.aimSpeed;
						}
						if (GameSettingsController.inverseLook)
						{
							deltaV = 0f - deltaV;
						}
						smoothDeltaY = Mathf.Lerp(smoothDeltaY, deltaV, smoothing);
						angleV += smoothDeltaY;
					}
					if (motor.parachuteDeployed)
					{
						// Under a parachute pitch is held between 1.1 × min and 0.4 × max, which
						// is -88 to 32 with defaults.
						angleV = Mathf.Clamp(angleV, minVerticalAngle * 1.1f, maxVerticalAngle * 0.4f);
					}
					else
					{
						angleV = Mathf.Clamp(angleV, minVerticalAngle, maxVerticalAngle);
					}
					// With a scope texture recoil halves each frame and is added into the base
					// angles, so scoped recoil persists after it fades.
					if ((bool)weaponsControllerScript.scopeTexture)
					{
						playerControllerScript.recoilV *= 0.5f;
						playerControllerScript.recoilH *= 0.5f;
						angleV += playerControllerScript.recoilV * playerControllerScript.fieldOfView / 60f;
						angleH += playerControllerScript.recoilH * playerControllerScript.fieldOfView / 60f;
					}
					// Pitch and yaw for this frame add recoil on top of the base angles. Recoil
					// above 5 is folded into angleV permanently and reset.
					float pitch = angleV + playerControllerScript.recoilV * playerControllerScript.fieldOfView / 60f;
					float yaw = angleH + playerControllerScript.recoilH * playerControllerScript.fieldOfView / 60f;
					if (playerControllerScript.recoilV > 5f)
					{
						playerControllerScript.recoilV = 0;
						angleV = pitch;
					}
					else if (ironSight && !playerControllerScript.isFiringPrimary && !playerControllerScript.isFiringSecondary && wasFiring)
					{
						angleV += 0.4f * playerControllerScript.recoilSensitivity * 0.5f * playerControllerScript.fieldOfView / 60f;
					}
					bool firing = playerControllerScript.isFiringPrimary || playerControllerScript.isFiringSecondary;
					wasFiring = firing;
					Quaternion aimRotation = Quaternion.Euler(-pitch, yaw, 0f);
					// Lerping from last frame's rotation at 20 × deltaTime smooths the final aim.
					cam.rotation = Quaternion.Lerp(targetViewRotation, aimRotation, Time.deltaTime * 20f);
				}
				// Third-person placement: choose the stance offset, bend it with view pitch, pull
				// it in front of walls, then ease toward it.
				if (!playerControllerScript.getCameraPrimaryPosition())
				{
					cam.position = myTransform.position;
					RaycastHit hitInfo = default(RaycastHit);
					Vector3 rayOrigin = default(Vector3);
					Vector3 offset = default(Vector3);
					if (motor.isSprinting)
					{
						offset = camLocationSprint;
					}
					else if (motor.isCrouch)
					{
						offset = camLocationCrouch;
					}
					else
					{
						offset = camLocation;
					}
					if (PlayerController.camera3rdPersonView == 1)
					{
						offset.x = offset.x * -1;
					}
					float offsetHeight = offset.y;
					// tilt is 0 looking straight down and 1 from horizontal upward. The offset
					// height is scaled by tilt, and the rest is added along world up in camera
					// space. At tilt 0.5 half the height goes each way.
					float tilt = Mathf.Clamp(Vector3.Angle(-Vector3.up, cam.forward) / 90f, 0, 1f);
					offset.y = offset.y * tilt;
					offset += cam.InverseTransformDirection(Vector3.up) * ((1f - tilt) * offsetHeight);
					// Looking above horizontal adds more world-up height as the view approaches
					// straight up, where a full extra offsetHeight is added.
					if (tilt >= 0.99f)
					{
						tilt = Mathf.Clamp(Vector3.Angle(Vector3.up, cam.forward) / 90f, 0, 1f);
						offset += cam.InverseTransformDirection(Vector3.up) * ((1f - tilt) * offsetHeight);
					}
					// Side offsets over 0.05 are probed sideways from a point at the camera's
					// height and depth. A wall beyond half the offset shrinks x by squared
					// distance / 2.25, so a hit 0.9 away scales 0.7 to 0.252.
					if (!(Mathf.Abs(offset.x) <= 0.05f))
					{
						Vector3 sideDirection = Vector3.right;
						if (!(offset.x >= 0))
						{
							sideDirection.x = sideDirection.x * -1f;
						}
						rayOrigin = cam.position + cam.rotation * new Vector3(0, offset.y, offset.z + 0.1f);
						if (Physics.Raycast(rayOrigin, cam.rotation * sideDirection, out hitInfo, Mathf.Max(Mathf.Abs(offset.x), 1.2f), GameControllerScript.theInstance.cameraIgnoreMask.value))
						{
							Vector3 localHit = cam.InverseTransformPoint(hitInfo.point);
							if ((offset.x < 0 && localHit.x < (0f - offset.x) * 0.5f) || (offset.x > 0 && localHit.x > offset.x * 0.5f))
							{
								offset.x = offset.x * Mathf.Clamp((hitInfo.point - rayOrigin).sqrMagnitude / Mathf.Pow(1.5f, 2f), 0, 1f);
							}
						}
					}
					rayOrigin = myTransform.position;
					rayOrigin.y = rayOrigin.y + offset.y;
					Vector3 camDirection = cam.rotation * offset;
					float camDistance = camDirection.magnitude;
					// A wall between the body and the offset pulls the camera 0.3 before the hit
					// and 0.2 off the surface, keeping the offset height.
					if (Physics.Raycast(rayOrigin, camDirection, out hitInfo, camDistance + 0.3f, GameControllerScript.theInstance.cameraIgnoreMask.value))
					{
						Vector3 hitOffset = hitInfo.point - rayOrigin;
						Vector3 adjustedOffset = cam.InverseTransformPoint(hitInfo.point - camDirection.normalized * 0.3f + hitInfo.normal * 0.2f);
						adjustedOffset.y = (cam.rotation * new Vector3(0, offset.y, 0)).y;
						hitOffset.y = 0f;
						// closeness rises as the hit nears horizontally: at 0.65 away it is 1 -
						// 0.4225/1.69 = 0.75. The camera lifts 0.525, and above 0.5 a second ray
						// checks the lifted spot.
						float closeness = 1f - Mathf.Clamp(hitOffset.sqrMagnitude / Mathf.Pow(1.3f, 2f), 0, 1f);
						adjustedOffset += cam.InverseTransformDirection(Vector3.up) * (closeness * 0.7f);
						if (!(closeness <= 0.5f))
						{
							camDirection = cam.TransformPoint(adjustedOffset) - rayOrigin;
							camDistance = camDirection.magnitude;
							if (Physics.Raycast(rayOrigin, camDirection, out hitInfo, camDistance + 0.3f, GameControllerScript.theInstance.cameraIgnoreMask.value))
							{
								adjustedOffset = cam.InverseTransformPoint(hitInfo.point - camDirection.normalized * 0.3f + hitInfo.normal * 0.2f);
							}
						}
						offset = adjustedOffset;
					}
					// An offset left near zero height snaps straight to the new target instead of
					// easing from below the body.
					if (!(targetViewVector.y >= 0.1f))
					{
						targetViewVector = offset;
					}
					targetViewVector = Vector3.Lerp(targetViewVector, offset, Time.deltaTime * (3.5f * camTransitionSpeed));
					// Translate moves in the camera's own space by default, matching how offset
					// was built.
					cam.Translate(targetViewVector);
					targetViewRotation = cam.rotation;
					// Head-bob speed is 1.25 × velocity only when grounded and a first-person rig
					// exists; otherwise it gets speed 0.
					if (motor.grounded && (bool)FirstPersonScript.theInstance)
					{
						CameraControllerScript.theInstance.updateMoveAnimation(motor.isSprinting, getVelocity().magnitude * 1.25f);
					}
					else
					{
						CameraControllerScript.theInstance.updateMoveAnimation(motor.isSprinting, 0);
					}
				}
				else
				{
					// First-person mode keeps a stance-based third-person offset ready, so
					// switching views starts from a sensible spot.
					if (motor.isCrouch)
					{
						targetViewVector = new Vector3(0.2f, 1.25f, -0.5f);
					}
					else
					{
						targetViewVector = new Vector3(0.2f, 1.6f, -0.5f);
					}
					// The sight blend runs while sighted or within 0.25 s after leaving. It is
					// elapsed × 4, clamped to 0–1 and eased with a sine, so 0.125 s in gives
					// sin(π/4) ≈ 0.707.
					if ((bool)currentGun && (bool)currentGun.ironSight && (ironSight || Time.time - zoomTime < 0.25f))
					{
						if (ironSight)
						{
							blend = (Time.time - zoomTime) * 4f;
						}
						else
						{
							blend = (0.25f - (Time.time - zoomTime)) * 4f;
						}
						if (blend < 0)
						{
							blend = 0;
						}
						if (blend > 1f)
						{
							blend = 1f;
						}
						blend = Mathf.Sin(blend * ((float)Math.PI / 2f));
						float sightBlend = blend;
						// Sight points are refreshed until the blend completes, since the animated
						// pose still moves them.
						if (!(sightBlend >= 1f))
						{
							updateGunSightPosition();
						}
						if (!playerControllerScript.networkPlayerScript.isMine())
						{
							// Remote sighted views are yawed up to 5 degrees with the blend.
							sightCam.rotation = sightCam.rotation * Quaternion.Euler(0f, 5f * sightBlend, 0f);
						}
						FirstPersonScript.theInstance.updateAnimation(this.transform, sightCam);
						// Camera yaw change since last frame feeds the gun lag with the opposite
						// sign.
						ironSightDelayRotation -= RCUtils.getAngleDifference(sightCam.rotation.eulerAngles.y, ironSightLastCamRotation.eulerAngles.y);
						Vector3 startPosition = FirstPersonScript.theTransform.position;
						Quaternion startRotation = FirstPersonScript.theTransform.rotation;
						// Moves the gun so its sight point sits on the camera, then rotates it
						// about that point (world x, y, z in turn) so the sight line matches
						// camera forward.
						FirstPersonScript.theTransform.position = FirstPersonScript.theTransform.position - (FirstPersonScript.theTransform.TransformPoint(relativeIronSightPosition) - sightCam.position);
						Quaternion sightCorrection = Quaternion.FromToRotation(FirstPersonScript.theTransform.TransformPoint(relativeIronSightTipPosition) - sightCam.position, sightCam.forward);
						FirstPersonScript.theTransform.RotateAround(FirstPersonScript.theTransform.TransformPoint(relativeIronSightPosition), Vector3.right, sightCorrection.eulerAngles.x);
						FirstPersonScript.theTransform.RotateAround(FirstPersonScript.theTransform.TransformPoint(relativeIronSightPosition), Vector3.up, sightCorrection.eulerAngles.y);
						FirstPersonScript.theTransform.RotateAround(FirstPersonScript.theTransform.TransformPoint(relativeIronSightPosition), Vector3.forward, sightCorrection.eulerAngles.z);
						if (ironSightDelayRotation > 12.5f)
						{
							ironSightDelayRotation = 12.5f;
						}
						if (ironSightDelayRotation < -12.5f)
						{
							ironSightDelayRotation = -12.5f;
						}
						// Swings the gun about a point 30% from sight to tip. Dividing by
						// deltaTime/0.06 scales with frame rate, so at 60 fps the angle is
						// multiplied about 3.6.
						FirstPersonScript.theTransform.RotateAround(FirstPersonScript.theTransform.TransformPoint(relativeIronSightPosition + (relativeIronSightTipPosition - relativeIronSightPosition) * 0.3f), Vector3.up, ironSightDelayRotation / 30f * 3.2f * currentGun.turningSensitivity / (Time.deltaTime / 0.06f));
						ironSightDelayRotation *= 0.4f;
						// Pushes the gun 0.14 forward along its sight line, then blends the whole
						// result from the animated pose by the sight blend.
						FirstPersonScript.theTransform.position = FirstPersonScript.theTransform.position + (FirstPersonScript.theTransform.TransformPoint(relativeIronSightTipPosition) - FirstPersonScript.theTransform.TransformPoint(relativeIronSightPosition)).normalized * 0.14f;
						FirstPersonScript.theTransform.position = Vector3.Lerp(startPosition, FirstPersonScript.theTransform.position, blend);
						FirstPersonScript.theTransform.rotation = Quaternion.Lerp(startRotation, FirstPersonScript.theTransform.rotation, sightBlend);
					}
					else
					{
						FirstPersonScript.theInstance.updateAnimation(this.transform, cam);
						ironSightDelayRotation -= RCUtils.getAngleDifference(cam.rotation.eulerAngles.y, ironSightLastCamRotation.eulerAngles.y);
						if (ironSightDelayRotation > 20f)
						{
							ironSightDelayRotation = 20f;
						}
						if (ironSightDelayRotation < -20f)
						{
							ironSightDelayRotation = -20f;
						}
						// Hip lag pivots about a point level with the right gun in x and y, 0.25
						// in front of the camera.
						Vector3 gunPivot = cam.InverseTransformPoint(FirstPersonScript.theInstance.rightGun.position);
						gunPivot = cam.TransformPoint(gunPivot.x, gunPivot.y, 0.25f);
						FirstPersonScript.theTransform.RotateAround(gunPivot, cam.up, ironSightDelayRotation / 30f * 5f * currentGun.turningSensitivity / (Time.deltaTime / 0.06f));
						ironSightDelayRotation *= 0.05f;
					}
					targetViewRotation = cam.rotation;
				}
				// Kept for next frame's yaw delta in the gun lag.
				ironSightLastCamRotation = sightCam.rotation;
				// Update turns the body toward aimTarget, so moving it here links camera aim to
				// body facing.
				aimTarget.position = playerControllerScript.lookPoint;
			}
		}
	}

	/// <summary>
	/// Stores the current gun's sight and sight tip in first-person rig space; needs both a current
	/// gun and an iron sight.
	/// </summary>
	public virtual void updateGunSightPosition()
	{
		if ((bool)weaponsControllerScript.currentGun && (bool)weaponsControllerScript.currentGun.ironSight)
		{
			relativeIronSightPosition = FirstPersonScript.theTransform.InverseTransformPoint(weaponsControllerScript.currentGun.ironSight.position);
			relativeIronSightTipPosition = FirstPersonScript.theTransform.InverseTransformPoint(weaponsControllerScript.currentGun.ironSightTip.position);
		}
	}

	/// <summary>
	/// Teleports the character. Resetting lastPosition and the fall sentinel stops the next Update
	/// from treating the jump as a wall glitch or a fall.
	/// </summary>
	public virtual void setPosition(Vector3 v)
	{
		myTransform.position = v;
		lastPosition = myTransform.position + controller.center;
		motor.updatePosition(v);
		fallDistance = -1000f;
	}

	/// <summary>
	/// Same resets as setPosition, used when the transform was already moved elsewhere.
	/// </summary>
	public virtual void updatePosition()
	{
		lastPosition = myTransform.position + controller.center;
		motor.updatePosition(myTransform.position);
		fallDistance = -1000f;
	}

	/// <summary>
	/// The local player is always held at level 4. Other players use the given level, and work is
	/// done only when it changes.
	/// </summary>
	public virtual void setLODState(int value)
	{
		int index = default(int);
		if (playerControllerScript == GameControllerScript.thePlayerController)
		{
			index = 4;
		}
		else
		{
			index = value;
		}
		if (lodState != index)
		{
			if (playerControllerScript == GameControllerScript.thePlayerController)
			{
				lodState = 4;
			}
			else
			{
				lodState = index;
			}
			// A level at or past the LOD count disables the LOD group rather than forcing a level
			// that does not exist.
			if (index < lod.lodCount)
			{
				lod.ForceLOD(index);
				lod.enabled = true;
			}
			else
			{
				lod.enabled = false;
			}
			if ((bool)weaponLOD)
			{
				if (playerControllerScript == GameControllerScript.thePlayerController)
				{
					// For the local player ForceLOD(-1) returns the weapon to automatic selection.
					weaponLOD.ForceLOD(-1);
					weaponLOD.enabled = true;
				}
				else if (index < weaponLOD.lodCount)
				{
					weaponLOD.ForceLOD(index);
					weaponLOD.enabled = true;
				}
				else
				{
					weaponLOD.enabled = false;
				}
			}
			else if (playerControllerScript == GameControllerScript.thePlayerController)
			{
				playerControllerScript.setCurrentWeaponVisible(true);
			}
			else
			{
				// Weapons without an LOD group hide on remote characters at level 4.
				playerControllerScript.setCurrentWeaponVisible(!(index == 4));
			}
		}
	}

	/// <summary>
	/// Does nothing when the stance is already set. Otherwise it moves the run-over collider to y
	/// 0.5 or 1.3, resizes the controller, and for the owner adjusts speed.
	/// </summary>
	public virtual void setCrouchState(bool value, bool isMine)
	{
		if (!(motor.isCrouch == value))
		{
			motor.isCrouch = value;
			Vector3 colliderPosition = runOverCollider.localPosition;
			if (value)
			{
				colliderPosition.y = 0.5f;
			}
			else
			{
				colliderPosition.y = 1.3f;
			}
			runOverCollider.localPosition = colliderPosition;
			updateControllerHeight(value, isMine);
			if (isMine)
			{
                this.SendMessage("setCrouchSpeed", value);
			}
		}
	}

	/// <summary>
	/// The owned or local character uses fixed standing or crouched heights, while others size the
	/// controller from seat, culling or head position. Both paths end by placing the chest collider
	/// under the controller top.
	/// </summary>
	public virtual void updateControllerHeight(bool value, bool isMine)
	{
		if ((this.isMine() || GameControllerScript.thePlayerController == playerControllerScript) && !(bool)playerControllerScript.operable)
		{
			float height = controller.height;
			if (value)
			{
				// The extra 0.3 gives heights of 2.1 standing and 1.7 crouched with defaults.
				controller.height = playerHeightCrouched + 0.3f;
			}
			else
			{
				controller.height = playerHeight + 0.3f;
			}
			// Shifts the centre by half the change so the capsule bottom stays put: 2.1 to 1.7
			// lowers centre y by 0.2.
			float shift = (height - controller.height) * 0.5f;
			Vector3 center = controller.center;
			center.y = controller.center.y - shift;
			controller.center = center;
			if (this.isMine())
			{
				// Raising 0.4 and moving down 0.4 through the controller lets collision settle the
				// resized capsule onto the ground.
				Vector3 position = myTransform.position;
				position.y = myTransform.position.y + 0.4f;
				myTransform.position = position;
				controller.Move(new Vector3(0, -0.4f, 0));
				if (antiWallHackingTrigger != null)
				{
					antiWallHackingTrigger.localPosition = controller.center;
				}
				updateAntiHack();
			}
		}
		else
		{
			if ((bool)playerControllerScript.operable && playerControllerScript.getCameraPrimaryPosition())
			{
				OperableSeat playerSeat = playerControllerScript.operable.getPlayerSeat(playerControllerScript);
				if ((bool)playerSeat.primaryPosition)
				{
					// Seats size the controller from feet up to the seat's primary position, or
					// use crouched height without one.
					controller.height = playerSeat.primaryPosition.position.y - myTransform.position.y;
				}
				else
				{
					controller.height = playerHeightCrouched;
				}
			}
			else if (cullingComponent != null && !cullingComponent.IsVisible())
			{
				// Culled characters get a fixed height of 2, since head positions of unanimated
				// bones are not used.
				controller.height = 2f;
			}
			else
			{
				controller.height = headCollider.transform.position.y - myTransform.position.y;
			}
			Vector3 center2 = controller.center;
			// Centre at half height keeps the capsule bottom at the transform.
			center2.y = controller.height * 0.5f;
			controller.center = center2;
		}
		// Places the chest collider so its bounds centre lands 0.285 below the controller top,
		// allowing for the offset between its bounds centre and its transform.
		float chestHeight = controller.center.y + controller.height * 0.5f - (chestCollider.bounds.center.y - chestCollider.transform.position.y) - 0.285f;
		Vector3 localPosition = chestCollider.transform.localPosition;
		localPosition.y = chestHeight;
        chestCollider.transform.localPosition = localPosition;
	}

	/// <summary>
	/// Puts a weapon into a slot. It skips work when the slot already holds the same item, and on
	/// clients it swaps in a fresh instance in the right hand.
	/// </summary>
	public virtual void attachWeaponSlot(WeaponScript weapon, int slot)
	{
		WeaponScript oldWeapon = playerControllerScript.weaponSlot[slot];
		if (!(oldWeapon == weapon))
		{
			ItemScript itemScript = null;
			if ((bool)oldWeapon)
			{
				itemScript = (ItemScript)oldWeapon.GetComponent(typeof(ItemScript));
			}
			// The item id comes from local inventory for the owner, then from the player's record
			// when one exists; -1 means unknown.
			int itemId = -1;
			if (isMine() && !RuntimeServices.EqualityOperator(InventoryController.equipedItems[slot], null))
			{
				itemId = InventoryController.equipedItems[slot].id;
			}
			if (!RuntimeServices.EqualityOperator(ClientScript.players, null))
			{
				Player owner = ClientScript.players[playerControllerScript.networkPlayerScript.playerID];
				if (!RuntimeServices.EqualityOperator(owner, null) && !RuntimeServices.EqualityOperator(owner.equipedItems, null) && !RuntimeServices.EqualityOperator(owner.equipedItems[slot], null))
				{
					itemId = owner.equipedItems[slot].id;
				}
			}
			// On the server no weapon object is created or destroyed.
			if (NetworkFunctions.network.isServer)
			{
				if (itemId != -1 && (bool)itemScript && itemId == itemId)
				{
					return;
				}
				oldWeapon = weapon;
			}
			else
			{
				// Same item id, fully downloaded, means the current weapon already matches.
				if (itemId != -1 && (bool)itemScript && itemId == itemScript.id && itemScript.getInventoryItem().downloadItemCompleted)
				{
					return;
				}
				if ((bool)oldWeapon)
				{
					// The old weapon is destroyed after a 0.5 s delay.
					UnityEngine.Object.Destroy(oldWeapon.gameObject, 0.5f);
				}
				WeaponScript weaponScript = null;
				if (isMine())
				{
					// The owner prefers a high-detail weapon and requests a download when none is
					// cached, using the given weapon meanwhile.
					weaponScript = FirstPersonScript.GetWeaponHD(slot, itemId);
					if (weaponScript == null)
					{
						InventoryController.theInstance.downloadWeaponHD(itemId);
					}
				}
				if (weaponScript == null)
				{
					weaponScript = weapon;
				}
				weaponScript = UnityEngine.Object.Instantiate(weaponScript, rightGun.position, rightGun.rotation);
				// Ammo counts carry over when the item id matches the old weapon's.
				if ((bool)itemScript && itemId == itemScript.id)
				{
					weaponScript.primaryAmmoCounter = oldWeapon.primaryAmmoCounter;
					weaponScript.primaryTotalAmmoCounter = oldWeapon.primaryTotalAmmoCounter;
					weaponScript.secondaryAmmoCounter = oldWeapon.secondaryAmmoCounter;
					weaponScript.secondaryTotalAmmoCounter = oldWeapon.secondaryTotalAmmoCounter;
				}
				itemScript = (ItemScript)weaponScript.GetComponent(typeof(ItemScript));
				if (itemId != -1)
				{
					itemScript.copy(InventoryController.itemList[itemId]);
				}
				Transform weaponTransform = weaponScript.transform;
				weaponTransform.parent = rightGun;
				weaponTransform.localPosition = Vector3.zero;
				weaponTransform.localRotation = Quaternion.identity;
				// Owned weapons go on layer 9 and remote ones on 8. The knife collider always sits
				// on 17.
				if (playerControllerScript.networkPlayerScript.isMine())
				{
					RCUtils.setLayerRecursivelyNotRaycast(weaponTransform, 9);
                    runOverCollider.gameObject.layer = 0;
				}
				else
				{
					RCUtils.setLayerRecursivelyNotRaycast(weaponTransform, 8);
				}
				knifeCollider.layer = 17;
				playerControllerScript.weaponSlot[slot] = weaponScript;
				// Slot 0 sets the movement speed multiplier from the weapon.
				if (slot == 0)
				{
                    this.SendMessage("setMaxSpeedMultiplier", weaponScript.moveSpeed, SendMessageOptions.DontRequireReceiver);
				}
				// Renderer and light lists are filled only when empty, inactive children included.
				if (Extensions.get_length(weaponScript.renderers) == 0)
				{
					weaponScript.renderers = weaponScript.GetComponentsInChildren<Renderer>(true);
					weaponScript.lights = weaponScript.GetComponentsInChildren<Light>(true);
				}
				weaponScript.disableGunCollider();
				// Weapons attached at LOD 4 or above start hidden.
				if (lodState >= 4)
				{
					playerControllerScript.setCurrentWeaponVisible(false);
				}
				if (theAnimationController.isCurrentView)
				{
					updateGunSightPosition();
				}
			}
		}
	}

	/// <summary>
	/// Coroutine that drops a physics copy of the gun. It gets an impulse of 6.5 toward the target
	/// horizontally, 0.7 up and 70% of the character's velocity, is destroyed after 2 s, and has
	/// its first-person shader turned off after 0.5 s.
	/// </summary>
	public virtual IEnumerator throwGunEvent()
	{
		Transform gunRigidbodyTransform = weapon.gunRigidbody.transform;
		Rigidbody r = (Rigidbody)UnityEngine.Object.Instantiate(gunRigidbodyTransform, gunRigidbodyTransform.position, gunRigidbodyTransform.rotation).GetComponent(typeof(Rigidbody));
		if ((bool)r)
		{
			r.isKinematic = false;
			Vector3 vector = playerControllerScript.targetPoint - this.transform.position;
			vector.y = 0f;
			r.AddForce(vector.normalized * 6.5f + new Vector3(0, 0.7f, 0) + getVelocity() * 0.7f, ForceMode.Impulse);
		}
		playerControllerScript.setCurrentWeaponVisible(false, true);
		UnityEngine.Object.Destroy(r.gameObject, 2f);
		yield return new WaitForSeconds(0.5f);
		if ((bool)r)
		{
			FirstPersonScript.setFPSshader(r.transform, false);
		}
	}

	public virtual void showGunEvent()
	{
		playerControllerScript.setCurrentWeaponVisible(true);
	}

	/// <summary>
	/// Handles one primary shot: sound, animations, weapon fire, ejection, flash, and for the
	/// owner's knife a timed hit window.
	/// </summary>
	public virtual IEnumerator OnFirePrimary()
	{
		// In child-friendly mode knife attacks play no fire sound.
		if (!LobbyController.theInstance.childFriendly || weapon.type != WeaponType.Knife)
		{
			soundEffectController.playFire(weapon, theAnimationController.isCurrentView);
		}
        this.StartCoroutine(theAnimationController.playFireAnimation());
		// Remote shots run weapon fire at most once per 0.2 s unless this character is the viewed
		// one or the local player.
		if (theAnimationController.isCurrentView || playerControllerScript == GameControllerScript.thePlayerController || !(Time.time <= nextFireTime))
		{
			nextFireTime = Time.time + 0.2f;
			weaponsControllerScript.doPrimaryPlayerFireWeapon();
		}
		if (theAnimationController.isCurrentView)
		{
			// Ejection particles play in first person unless a scope overlay is showing.
			if (!playerControllerScript.zooming || !(bool)playerControllerScript.weaponsControllerScript.scopeTexture)
			{
                this.StartCoroutine(FirstPersonScript.theInstance.playFireAnimation());
				int i = 0;
				ParticleSystem[] ejection = weapon.ejection;
				int count = ejection.Length;
				for (; i < count; i++)
				{
					ParticleSystem particles = ejection[i];
					if ((bool)particles)
					{
						particles.Play(true);
					}
				}
			}
		}
		else if (lodState < 2 || playerControllerScript == GameControllerScript.thePlayerController)
		{
            weaponsControllerScript.currentGun.SendMessage("playFireAnimation", SendMessageOptions.DontRequireReceiver);
		}
		if ((bool)weapon.primaryMuzzleFlash && (lodState < 4 || playerControllerScript == GameControllerScript.thePlayerController))
		{
			ShowMuzzleFlash();
		}
		// A third-person owned knife opens its collider from 0.25 s to 0.65 s after the swing.
		if (playerControllerScript.networkPlayerScript.isMine() && weapon.type == WeaponType.Knife && FirstPersonScript.gunOwner != this)
		{
			yield return new WaitForSeconds(0.25f);
			knifeCollider.SetActive(true);
			knifeCollider.SendMessage("init");
			yield return new WaitForSeconds(0.4f);
			knifeCollider.SetActive(false);
		}
	}

	/// <summary>
	/// Coroutine that leaves zoom, waits one frame, then starts the reload animation.
	/// </summary>
	public virtual IEnumerator reloadGun()
	{
		if (playerControllerScript.isZooming())
		{
            this.StartCoroutine(playerControllerScript.toggleZoom());
		}
		yield return null;
		theAnimationController.OnReload();
	}

	public virtual void loadRound()
	{
        weaponsControllerScript.currentGun.SendMessage("loadRound", SendMessageOptions.DontRequireReceiver);
		if (theAnimationController.isCurrentView)
		{
			FirstPersonScript.setFPSshader(weaponsControllerScript.currentGun.transform, true);
		}
	}

	/// <summary>
	/// Spins the flash by a random whole-degree roll before showing it; needs an active primary
	/// flash and its script.
	/// </summary>
	public virtual void ShowMuzzleFlash()
	{
		if ((bool)weapon.primaryMuzzleFlash && (bool)muzzleFlash && weapon.primaryMuzzleFlash.activeInHierarchy)
		{
			muzzleFlash.theTransform.localRotation = muzzleFlash.theTransform.localRotation * Quaternion.Euler(0, 0, UnityEngine.Random.Range(-360, 360));
			muzzleFlash.doFlash(weapon);
		}
	}

	/// <summary>
	/// Impact particles show only within 20 m of the camera (400 = 20²). Child-friendly mode picks
	/// a low-violence type.
	/// </summary>
	public virtual void OnBulletHit(RayAndHit rayAndHit)
	{
		if (!DecalControllerScript.canAddParticles())
		{
			return;
		}
		if (!((rayAndHit.hit.point - cam.position).sqrMagnitude >= 400f))
		{
			if (LobbyController.theInstance.childFriendly)
			{
				ImpactParticlePooler.CreateParticle(BulletParticleType.GenericLowViolence, rayAndHit.hit.point, Quaternion.LookRotation(-rayAndHit.ray.direction));
			}
			else
			{
				ImpactParticlePooler.CreateParticle(BulletParticleType.Generic, rayAndHit.hit.point, Quaternion.LookRotation(-rayAndHit.ray.direction));
			}
		}
		if ((bool)hitSound)
		{
			AudioSource.PlayClipAtPoint(hitSound, rayAndHit.hit.point, 0.6f);
		}
		if (GameSettingsController.bloodlust)
		{
			RaycastHit hitInfo = default(RaycastHit);
			// With bloodlust on, a ray pitched 30 degrees from the shot's forward looks 4 m from
			// the hit on layer mask 1 for a surface to take a blood decal.
			if (Physics.Raycast(rayAndHit.hit.point, Quaternion.Euler(30f, 0, 0) * rayAndHit.forward, out hitInfo, 4f, 1))
			{
				DecalControllerScript.addBulletDecal(hitInfo.transform, hitInfo.point - hitInfo.normal * 0.001f, Quaternion.FromToRotation(Vector3.up, hitInfo.normal), "Blood", gameObject.GetInstanceID());
			}
		}
	}

	/// <summary>
	/// Plays fire particles and one random burning sound if any exist.
	/// </summary>
	public virtual void OnBurnPlayer()
	{
		LogMgr.Log("<color=red>Burning Player</color>");
		if ((bool)burningParticles)
		{
			burningParticles.Play();
		}
		if (soundEffectController.burningSounds.Length > 0)
		{
			soundEffectController.audioSource.PlayOneShot(soundEffectController.burningSounds[UnityEngine.Random.Range(0, soundEffectController.burningSounds.Length)]);
		}
	}

	/// <summary>
	/// Spawns a ragdoll copy of the pose when the character is active and near enough or owned,
	/// records it in deadReplacement, destroys slotted weapons and despawns. Velocity comes from
	/// the player's record in ClientScript.players.
	/// </summary>
	public virtual void OnDeath(bool decapitate, int method)
	{
		LogMgr.Log(RuntimeServices.op_Addition("<color=yellow> Player killed with method: </color>", method));
		if (playerControllerScript.networkPlayerScript.isMine())
		{
            CameraControllerScript.fisheye.enabled = false;
		}
		Player deadPlayer = ClientScript.players[playerControllerScript.networkPlayerScript.playerID];
		Vector3 velocity = deadPlayer.velocity;
		DeadReplacement ragdoll = null;
		if (cullingComponent != null)
		{
			cullingComponent.IgnoreCulling(true);
			cullingComponent.SetVisible(true, true);
		}
		if (this.gameObject.activeInHierarchy && (lodState < 4 || playerControllerScript.networkPlayerScript.isMine()))
		{
			// Decapitation needs the violence level above Medium and bloodlust on, and the head
			// spray needs LOD below 3.
			if (decapitate && FeatureManager.violenceLevel > ViolenceLevel.Medium && GameSettingsController.bloodlust)
			{
				LogMgr.Log("Decapitate Player");
				Decapitate();
			}
			// The owned player's ragdoll gets 20 instead of 5 for this pooler value.
			float maxValue = 5f;
			if (playerControllerScript.networkPlayerScript.isMine())
			{
				maxValue = 20f;
			}
			ragdoll = DynamicObjectPooler.SpawnPlayerRagdoll(myTransform.position, myTransform.rotation, maxValue);
			Rigidbody rb = ragdoll.rb;
			rb.centerOfMass = new Vector3(0, 0.8f, 0);
			// Pose and visible pieces are copied before DestroyInactive, so parts the character
			// had hidden are removed from the ragdoll.
			CopyTransformsRecurse(myTransform, ragdoll.transform, velocity);
			ragdoll.DestroyInactive();
			if (decapitate && FeatureManager.violenceLevel > ViolenceLevel.Medium)
			{
				Transform head = null;
				head = ragdoll.head;
				GameObject spray = null;
				spray = headShotSpray;
				if ((bool)spray && lodState < 3)
				{
					GameObject sprayInstance = UnityEngine.Object.Instantiate(spray, head.position, head.rotation);
					sprayInstance.transform.parent = head;
				}
			}
			RCUtils.setLayerRecursivelyNotRaycast(ragdoll.transform, 15);
            ragdoll.transform.position = myTransform.position;
            ragdoll.transform.rotation = myTransform.rotation;
		}
		if (ragdoll == null)
		{
			deadReplacement = null;
		}
		else
		{
			deadReplacement = ragdoll.gameObject;
		}
        this.SendMessage("Die", SendMessageOptions.DontRequireReceiver);
		int i = 0;
		WeaponScript[] weaponSlots = playerControllerScript.weaponSlot;
		int count = weaponSlots.Length;
		for (; i < count; i++)
		{
			if (weaponSlots[i] != null)
			{
				UnityEngine.Object.Destroy(weaponSlots[i].gameObject);
			}
		}
		Despawn();
	}

	/// <summary>
	/// Copies world pose from the character onto the ragdoll hierarchy, matching children by name.
	/// Unmatched or inactive parts are hidden, visible ones take the source material, and each
	/// rigidbody turns dynamic with 80% of the given velocity.
	/// </summary>
	public virtual void CopyTransformsRecurse(Transform src, Transform dst, Vector3 velocity)
	{
		dst.position = src.position;
		dst.rotation = src.rotation;
		Renderer renderer = (Renderer)src.GetComponent(typeof(Renderer));
		Renderer renderer2 = (Renderer)dst.GetComponent(typeof(Renderer));
		if ((bool)renderer2 && src.gameObject.activeSelf)
		{
            dst.gameObject.SetActive(true);
			if ((bool)renderer2)
			{
				renderer2.material = renderer.sharedMaterial;
			}
			SkinnedMeshRenderer srcSkin = (SkinnedMeshRenderer)src.GetComponent(typeof(SkinnedMeshRenderer));
			if ((bool)srcSkin)
			{
				SkinnedMeshRenderer dstSkin = (SkinnedMeshRenderer)dst.GetComponent(typeof(SkinnedMeshRenderer));
				if ((bool)dstSkin)
				{
					dstSkin.quality = srcSkin.quality;
				}
			}
		}
		Rigidbody body = null;
		body = (Rigidbody)dst.GetComponent(typeof(Rigidbody));
		if (body != null)
		{
			body.isKinematic = false;
			body.Sleep();
			body.velocity = velocity * 0.8f;
			body.useGravity = true;
		}
		Transform srcChild = null;
		int childCount = dst.childCount;
		Transform dstChild = null;
		for (int i = 0; i < childCount; i++)
		{
			dstChild = dst.GetChild(i);
			srcChild = src.Find(dstChild.name);
			if ((bool)srcChild)
			{
				if (srcChild.gameObject.activeSelf)
				{
					CopyTransformsRecurse(srcChild, dstChild, velocity);
				}
				else
				{
                    dstChild.gameObject.SetActive(false);
				}
			}
			else
			{
                dstChild.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides skin, headgear, masks and eyewear on the full appearance controller, and does nothing
	/// with simple characters.
	/// </summary>
	public virtual void Decapitate()
	{
		LogMgr.Log("Decapitated Player");
		if (FeatureManager.simpleCharacters)
		{
			return;
		}
		appearanceController.skin.setActive(false);
		appearanceController.headGears.setActive(false);
		appearanceController.masks.setActive(false);
		appearanceController.eyeWear.setActive(false);
	}

	public virtual void VisceralKill()
	{
	}

	/// <summary>
	/// The owner reads the local controller's velocity; others use the networked character's
	/// velocity.
	/// </summary>
	public virtual Vector3 getVelocity()
	{
		Vector3 result = default(Vector3);
		if (playerControllerScript.networkPlayerScript.isMine())
		{
			result = controller.velocity;
		}
		else
		{
			result = playerControllerScript.networkPlayerScript.networkCharacter.velocity;
		}
		return result;
	}

	public virtual bool isDeployingObject()
	{
		return theAnimationController.isDeployingObject();
	}

	public virtual bool isSprinting()
	{
		return motor.isSprinting;
	}

	/// <summary>
	/// True only once iron sight is active and the 0.25 s zoom blend has finished, and only with a
	/// gun that has an iron sight.
	/// </summary>
	public virtual bool isIronSightReady()
	{
		bool ironSight = playerControllerScript.isIronSight() && !weaponsControllerScript.isReloadingPrimary() && !isDeployingObject();
		WeaponScript currentGun = playerControllerScript.weaponsControllerScript.currentGun;
		return (bool)currentGun && (bool)currentGun.ironSight && ironSight && !(Time.time - zoomTime <= 0.25f);
	}

	public virtual void updateTextures(Transform theTransform)
	{
	}

	/// <summary>
	/// Activates one appearance item from gear data and applies its material and options. It stops
	/// without change when appearance is locked, the category is missing, or the item index is out
	/// of range.
	/// </summary>
	public virtual void loadGear(DynamicGear gear, int teamID)
	{
		if (lockAppearance)
		{
			return;
		}
		AppearanceItem item = null;
		AppearanceItem category = null;
		category = simpleAppearanceController.categories[gear.categoryIndex];
		if (!category)
		{
			return;
		}
		// Index -1 and indices past the end are logged and return before indexing.
		if (gear.itemIndex == -1 || gear.itemIndex >= Extensions.get_length(category.items))
		{
			LogMgr.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Category ", gear.categoryIndex), " does not have item "), gear.itemIndex));
		}
		if (gear.itemIndex == -1 || gear.itemIndex >= Extensions.get_length(category.items))
		{
			return;
		}
		item = category.items[gear.itemIndex];
		// The item is activated when it has no material of its own or when the gear supplies one.
		if (!(bool)item.material || (bool)gear.material)
		{
			category.setActive(gear.itemIndex, true);
		}
		if (item.material != gear.material)
		{
			item.setMaterial(gear.material);
		}
		// All options are hidden first. Listed ones whose ids are in range then take their
		// material, and are shown when that material is set.
		int i = default(int);
		i = 0;
		for (; i < Extensions.get_length(item.options); i++)
		{
			item.options[i].setActive(false);
		}
		if (gear.options != null)
		{
			int optionIndex = default(int);
			AppearanceOption option = null;
			AppearanceItem optionItem = null;
			i = 0;
			for (; i < Extensions.get_length(gear.options); i++)
			{
				option = gear.options[i];
				optionIndex = option.itemID;
				if (optionIndex < Extensions.get_length(item.options))
				{
					optionItem = item.options[optionIndex];
					if ((bool)option.material)
					{
						optionItem.setActive(true);
					}
					if (optionItem.material != option.material)
					{
						optionItem.setMaterial(option.material);
					}
				}
			}
		}
		// Without a full appearance controller the item's game object is also switched on.
		if (!(bool)appearanceController)
		{
			category.setActive(gear.itemIndex, true);
			category.setGameObjectActive(gear.itemIndex, true);
		}
	}

	/// <summary>
	/// Requests cleanup of inactive renderer objects. The flag makes Update start it later if the
	/// object is inactive now.
	/// </summary>
	public virtual void destroyUnusedObjects()
	{
		destroyUnusedObjectsOnEnabled = true;
		if (this.gameObject.activeInHierarchy)
		{
            this.StartCoroutine(m_destroyUnusedObjects());
		}
	}

	/// <summary>
	/// After 5 s it locks appearance and destroys every inactive renderer object. The right-hand
	/// gun is detached during the sweep so weapon renderers are not destroyed, then put back.
	/// </summary>
	private IEnumerator m_destroyUnusedObjects()
	{
		destroyUnusedObjectsOnEnabled = false;
		yield return new WaitForSeconds(5f);
		lockAppearance = true;
		Transform lastParent = null;
		lastParent = rightGun.parent;
		rightGun.SetParent(null);
		Component[] components = this.GetComponentsInChildren(typeof(Renderer), true);
		int i = 0;
		int count = components.Length;
		for (; i < count; i++)
		{
			if (!components[i].gameObject.activeSelf)
			{
				UnityEngine.Object.Destroy(components[i].gameObject);
			}
		}
		rightGun.SetParent(lastParent);
	}

	/// <summary>
	/// Passes through to the culling component when there is one.
	/// </summary>
	public virtual void IgnoreCulling(bool b)
	{
		if (cullingComponent != null)
		{
			cullingComponent.IgnoreCulling(b);
		}
	}

	public virtual void SetCullingVisible(bool b)
	{
		SetCullingVisible(b, false);
	}

	/// <summary>
	/// Passes through to the culling component when there is one; force is handed on unchanged.
	/// </summary>
	public virtual void SetCullingVisible(bool b, bool force)
	{
		if (cullingComponent != null)
		{
			cullingComponent.SetVisible(b, force);
		}
	}

	/// <summary>
	/// Only the owning client reports the data point.
	/// </summary>
	public virtual void kickAntiHack(DataPointType type)
	{
		if (playerControllerScript.networkPlayerScript.isMine())
		{
			MSConnectionClientSide.theInstance.kickAntiHack(type);
		}
	}

	/// <summary>
	/// Stores the current checksum on clients only; the server keeps none.
	/// </summary>
	public virtual void updateAntiHack()
	{
		if (!NetworkFunctions.network.isServer)
		{
			antiHackHash = getAntiHackHash();
		}
	}

	/// <summary>
	/// True when the stored checksum still equals a freshly computed one.
	/// </summary>
	public virtual bool validateAntiHack()
	{
		return antiHackHash == getAntiHackHash();
	}

	public virtual string getAntiHackHash()
	{
		return RCUtils.checksum(hashKey);
	}
}
