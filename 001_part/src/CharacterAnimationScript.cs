/*
 * Drives a character's third-person body animation on clients. Awake registers clips as named
 * AnimationStates on fixed layers, and OnSpawn sets their starting weights and speeds. Each Update
 * blends idle, walk, run, sprint, strafe, crouch and look poses from the character's local
 * velocity and aim, and fires footstep sounds at set points of the gait cycle. initWeapon swaps in
 * weapon-specific sprint, attack and reload states, and coroutines play jump, fall, land, fire,
 * reload, deploy and custom actions. While isCurrentView is true, most actions go to
 * FirstPersonScript.theInstance instead and Update skips body blending.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// Needs motor, controller and character assigned, plus the four bone transforms; Reset fills the
/// first three from the same GameObject.
/// </summary>
[Serializable]
public class CharacterAnimationScript : MonoBehaviour
{

	public CharacterController controller;

	public CharacterControllerScript character;

	public GravityCharacterMotor motor;

	/// <summary>
	/// Mixing root for the gun sprint pose, so that pose affects only this bone and its children.
	/// </summary>
	public Transform upperbody;

	/// <summary>
	/// Mixing root for the upper-body, reload and deploy states. It is also the weapon's temporary
	/// parent during attack and reload when the weapon does not follow the right hand.
	/// </summary>
	public Transform middleSpine;

	/// <summary>
	/// Mixing root for the attack state.
	/// </summary>
	public Transform lowerSpine;

	/// <summary>
	/// Origin of the look direction; the vector from here to character.aimTarget sets the look-up
	/// and look-down poses.
	/// </summary>
	public Transform headTransform;

	public AnimationClip idleAnimation;

	public AnimationClip walkAnimation;

	public AnimationClip runAnimation;

	public AnimationClip sprintAnimation;

	public AnimationClip strafeAnimation;

	public AnimationClip standingJumpAnimation;

	public AnimationClip jumpAnimation;

	public AnimationClip fallAnimation;

	public AnimationClip grenadeAnimation;

	/// <summary>
	/// Sprint poses used by initWeapon when the weapon asks for a generic one, picked by weapon
	/// type; the assault clip is the fallback for other types.
	/// </summary>
	public AnimationClip genericAssaultSprint;

	public AnimationClip genericSniperSprint;

	public AnimationClip genericSupportSprint;

	public AnimationClip genericMeleeSprint;

	public AnimationClip genericPistolSprint;

	public AnimationClip genericDemoSprint;

	/// <summary>
	/// Additive poses held still and scrubbed by normalizedTime from the aim angle, not played over
	/// time.
	/// </summary>
	public AnimationClip lookUpPose;

	public AnimationClip lookDownPose;

	/// <summary>
	/// crouchPose is additive and rises to weight 0.35 while crouched; crouchIdlePose is switched
	/// to Blend in Awake and rises to 0.75 only when crouched and idle.
	/// </summary>
	public AnimationClip crouchPose;

	public AnimationClip crouchIdlePose;

	/// <summary>
	/// Additive pose weighted in for the diagonal combinations that Update flags as movingBack.
	/// </summary>
	public AnimationClip strafeLeftPose;

	[NonSerialized] public AnimationClip gunAimPose;

	[NonSerialized] public AnimationClip gunSprintPose;

	/// <summary>
	/// Fire clips are additive and play once; Update disables them once normalizedTime reaches 1,
	/// and their weights come from the weapon.
	/// </summary>
	public AnimationClip gunFireShake;

	public AnimationClip gunFireRecoil;

	public AnimationClip pistolFireRecoil;

	/// <summary>
	/// Fallback reload clip, used when the weapon has no reloadAnimation of its own.
	/// </summary>
	public AnimationClip gunReloadGeneric;

	/// <summary>
	/// The weapon's own Animation component, taken from gun.gunAnimation in initWeapon; its reload
	/// clip is kept at the same speed as the body's reload state.
	/// </summary>
	public Animation gunReload;

	/// <summary>
	/// Velocity in the character's local axes (z forward, x right), recomputed at the start of
	/// every Update.
	/// </summary>
	[NonSerialized] public Vector3 velocity = Vector3.zero;

	[NonSerialized] public Animation myAnimation;

	/// <summary>
	/// True while this character is viewed in first person; many methods then delegate to
	/// FirstPersonScript.theInstance.
	/// </summary>
	[NonSerialized] public bool isCurrentView;

	private Transform theTransform;

	/// <summary>
	/// Sampled at most once every 0.3 s, and only while the motor is disabled.
	/// </summary>
	private Vector3 lastPosition = Vector3.zero;

	/// <summary>
	/// Latches so each foot plays one strike sound per gait cycle; a latch clears when the phase
	/// leaves its window.
	/// </summary>
	private bool footStep1;

	private bool footStep2;

	/// <summary>
	/// Debounce timer, clamped to 0..0.15 s; idle is chosen only after 0.15 s of near-zero planar
	/// velocity.
	/// </summary>
	private float idleTime;

	private float velocityTimer;

	/// <summary>
	/// Set to Time.time when a jump or fall animation starts.
	/// </summary>
	private float inAirTimer;

	/// <summary>
	/// Angle in degrees between straight down and the head-to-aim vector: 0 is straight down, 90 is
	/// level, 180 is straight up.
	/// </summary>
	private float lookAngle;

	private WeaponType gunType;

	/// <summary>
	/// Playback speed that stretches the reload clip to the weapon's reload time; set in
	/// initWeapon.
	/// </summary>
	private float reloadSpeed;

	private AnimationState currentMoveState;

	private AnimationState idleState;

	private AnimationState walkState;

	private AnimationState runState;

	private AnimationState sprintState;

	private AnimationState strafeState;

	private AnimationState jumpState;

	private AnimationState standingJumpState;

	private AnimationState fallState;

	private AnimationState deployState;

	private AnimationState customState;

	private AnimationState operatorState;

	private AnimationState upperbodyState;

	private AnimationState strafeLeftPoseState;

	private AnimationState lookUpState;

	private AnimationState lookDownState;

	private AnimationState crouchState;

	private AnimationState crouchIdleState;

	private AnimationState gunSprintState;

	private AnimationState gunFireShakeState;

	private AnimationState gunFireRecoilState;

	private AnimationState pistolFireRecoilState;

	/// <summary>
	/// Points at either the rifle or the pistol recoil state, chosen per weapon in initWeapon.
	/// </summary>
	private AnimationState currentFireRecoilState;

	/// <summary>
	/// Weapon-specific reload state, or the shared generic one. It rests at time 0 with speed 0; a
	/// speed above 0 is read throughout as "reload in progress".
	/// </summary>
	private AnimationState gunReloadState;

	private AnimationState gunReloadGenericState;

	private AnimationState attackState;

	/// <summary>
	/// Deployable waiting for its deploy call; deployObjectEvent calls deploy once and clears this
	/// field.
	/// </summary>
	private DeployableObject deployableObject = default(DeployableObject);

	/// <summary>
	/// Cached name of the weapon Animation's clip, used to index gunReload after initWeapon.
	/// </summary>
	private string reloadClipName;

	/// <summary>
	/// Unity calls this in the editor when the component is added or reset; it wires the sibling
	/// components automatically.
	/// </summary>
	public virtual void Reset()
	{
		this.motor = (GravityCharacterMotor)base.GetComponent(typeof(GravityCharacterMotor));
		this.controller = (CharacterController)base.GetComponent(typeof(CharacterController));
		this.character = (CharacterControllerScript)base.GetComponent(typeof(CharacterControllerScript));
	}

	public virtual void Awake()
	{
		this.myAnimation = (Animation)base.GetComponent(typeof(Animation));
		this.theTransform = base.transform;
		// On the server no AnimationStates are created. OnEnable and setEnabledState return early
		// there for the same reason.
		if (NetworkFunctions.network.isServer)
		{
			return;
		}
		// setupAnimation returns null for a missing clip, and later lines call members on several
		// results. The walk, crouch-idle, fire and generic reload clips must therefore be
		// assigned. Layers used: -1 locomotion, 0 idle, 1 strafe, 2 upper body and crouch, 3 jump,
		// 4 look, 5 fire, 6 reload, 7 sprint pose and deploy, 8 fall, attack and operator.
		this.walkState = this.setupAnimation(this.walkAnimation, "Walk", -1);
		this.runState = this.setupAnimation(this.runAnimation, "Run", -1);
		this.sprintState = this.setupAnimation(this.sprintAnimation, "Sprint", -1);
		this.idleState = this.setupAnimation(this.idleAnimation, "Idle", 0);
		this.strafeState = this.setupAnimation(this.strafeAnimation, "Strafe", 1);
		this.strafeLeftPoseState = this.setUpPose(this.strafeLeftPose, "StrafeLeft", 1);
		// A second state built from the walk clip, masked at middleSpine, so the upper body can
		// follow the gait; Update keeps its time equal to walkState's.
		this.upperbodyState = this.setupAnimation(this.walkAnimation, "UpperBody", 2);
		this.upperbodyState.AddMixingTransform(this.middleSpine, true);
		this.crouchState = this.setUpPose(this.crouchPose, "CrouchPose", 2);
		this.crouchIdleState = this.setUpPose(this.crouchIdlePose, "CrouchIdlePose", 2);
		// setUpPose made this state additive; it is switched to Blend here so the crouch-idle pose
		// replaces the pose beneath it.
		this.crouchIdleState.blendMode = AnimationBlendMode.Blend;
		this.jumpState = this.setupAnimation(this.jumpAnimation, "Jump", 3);
		this.standingJumpState = this.setupAnimation(this.standingJumpAnimation, "StandJump", 3);
		this.fallState = this.setupAnimation(this.fallAnimation, "Fall", 8);
		this.lookUpState = this.setUpPose(this.lookUpPose, "LookUp", 4);
		this.lookDownState = this.setUpPose(this.lookDownPose, "LookDown", 4);
		this.gunFireShakeState = this.setupAnimation(this.gunFireShake, "GunFireShake", 5);
		// Additive so the shake stacks on any current pose, and Once so it stops at its end.
		this.gunFireShakeState.blendMode = AnimationBlendMode.Additive;
		this.gunFireShakeState.wrapMode = WrapMode.Once;
		this.gunFireRecoilState = this.setupAnimation(this.gunFireRecoil, "GunFireRecoil", 5);
		this.gunFireRecoilState.blendMode = AnimationBlendMode.Additive;
		this.gunFireRecoilState.wrapMode = WrapMode.Once;
		this.pistolFireRecoilState = this.setupAnimation(this.pistolFireRecoil, "PistolFireRecoil", 5);
		this.pistolFireRecoilState.blendMode = AnimationBlendMode.Additive;
		this.pistolFireRecoilState.wrapMode = WrapMode.Once;
		// Masked at middleSpine so a reload moves only the upper body.
		this.gunReloadGenericState = this.setupAnimation(this.gunReloadGeneric, "DefaultReload", 6);
		this.gunReloadGenericState.AddMixingTransform(this.middleSpine, true);
	}

	/// <summary>
	/// Restores the neutral state for a fresh spawn. Run, sprint, strafe and upper body get speed 0
	/// because Update drives their time from walkState. The two recoil states get fixed playback
	/// speeds, and the rifle recoil is the default until initWeapon picks one.
	/// </summary>
	public virtual void OnSpawn()
	{
		this.walkState.enabled = true;
		this.runState.enabled = true;
		this.runState.speed = 0f;
		this.sprintState.enabled = true;
		this.sprintState.speed = 0f;
		this.idleState.speed = 1f;
		this.idleState.enabled = true;
		this.strafeState.enabled = true;
		this.strafeState.speed = 0f;
		this.strafeLeftPoseState.weight = 0f;
		this.strafeLeftPoseState.enabled = true;
		this.upperbodyState.speed = 0f;
		this.upperbodyState.weight = 1f;
		this.upperbodyState.enabled = true;
		this.crouchState.weight = 0f;
		this.crouchState.enabled = true;
		this.crouchIdleState.weight = 0f;
		this.crouchIdleState.enabled = true;
		this.lookUpState.enabled = true;
		this.lookDownState.enabled = true;
		this.gunFireRecoilState.speed = 0.3f;
		this.pistolFireRecoilState.speed = 0.5f;
		this.currentFireRecoilState = this.gunFireRecoilState;
	}

	public virtual void OnDespawn()
	{
		// Completes a deploy still pending at despawn, through the same path the deploy coroutine
		// uses.
		if (this.deployableObject != null)
		{
			this.deployObjectEvent();
		}
	}

	public virtual void OnEnable()
	{
		if (NetworkFunctions.network.isServer)
		{
			return;
		}
		this.setEnabledState(true);
	}

	public virtual void OnDisable()
	{
		this.setEnabledState(false);
	}

	/// <summary>
	/// Setting enabled triggers OnEnable and so setEnabledState(true); restoreState then replays
	/// jump or fall for the motor's current state.
	/// </summary>
	public virtual void OnBecameVisible()
	{
		this.enabled = true;
		this.restoreState();
	}

	/// <summary>
	/// Disabling the component stops Update and, through OnDisable, switches the locomotion states
	/// off while off screen.
	/// </summary>
	public virtual void OnBecameInvisible()
	{
		this.enabled = false;
	}

	/// <summary>
	/// Toggles every persistent state, snaps the held additive poses to their last frame, and
	/// recomputes the look pose right away so the first visible frame is not stale.
	/// </summary>
	public virtual void setEnabledState(bool value)
	{
		if (NetworkFunctions.network.isServer || !((bool)this.myAnimation))
		{
			return;
		}
		this.idleState.enabled = value;
		this.walkState.enabled = value;
		this.runState.enabled = value;
		this.sprintState.enabled = value;
		this.strafeState.enabled = value;
		this.crouchState.enabled = value;
		this.crouchIdleState.enabled = value;
		this.upperbodyState.enabled = value;
		this.lookUpState.enabled = value;
		this.lookDownState.enabled = value;
		if ((bool)this.gunSprintState)
		{
			this.gunSprintState.enabled = value;
			this.gunSprintState.normalizedTime = 1f;
		}
		this.strafeLeftPoseState.enabled = value;
		this.strafeLeftPoseState.normalizedTime = 1f;
		this.crouchState.normalizedTime = 1f;
		this.crouchIdleState.normalizedTime = 1f;
		// Look mapping example: at lookAngle 135 (aiming 45 degrees up), lookUp time is 1 - 45/90
		// = 0.5; at 45 (aiming 45 degrees down), lookDown time is 1 - 45/90 = 0.5. At exactly 90
		// both poses sit at time 0.
		this.lookAngle = Vector3.Angle(-Vector3.up, this.character.aimTarget.position - this.headTransform.position);
		if (this.lookAngle > 90f)
		{
			this.lookUpState.normalizedTime = 1f - (180f - this.lookAngle) / 90f;
			this.lookDownState.normalizedTime = 0f;
		}
		else
		{
			this.lookDownState.normalizedTime = 1f - this.lookAngle / 90f;
			this.lookUpState.normalizedTime = 0f;
		}
		this.resetReload();
	}

	/// <summary>
	/// Run on becoming visible so the body matches the motor. A jump restarts the jump coroutine,
	/// and any other airborne state starts the fall coroutine.
	/// </summary>
	public virtual void restoreState()
	{
		this.resetReload();
		if (this.motor.jumping)
		{
			this.StartCoroutine(this.playJumpAnimation());
		}
		else if (!this.motor.grounded)
		{
			this.StartCoroutine(this.playFallAnimation(!this.motor.isFreeFalling()));
		}
	}

	/// <summary>
	/// Registers the clip under animationName only if that name is free, then sets it up as an
	/// additive pose frozen at its last frame (speed 0, normalizedTime 1, weight 1). Returns null
	/// when the clip is missing.
	/// </summary>
	public virtual AnimationState setUpPose(AnimationClip a, string animationName, int layer)
	{
		if (!(bool)a)
		{
			return default(AnimationState);
		}
		if (!this.myAnimation[animationName])
		{
			this.myAnimation.AddClip(a, animationName);
		}
		AnimationState state = this.myAnimation[animationName];
		state.layer = layer;
		state.blendMode = AnimationBlendMode.Additive;
		state.speed = 0f;
		state.normalizedTime = 1f;
		state.weight = 1f;
		return state;
	}

	/// <summary>
	/// Looks up or registers the state and sets only its layer. If the name already exists, the
	/// passed clip is ignored and the old state is returned. That is why initWeapon removes its
	/// previous clips before re-adding them.
	/// </summary>
	public virtual AnimationState setupAnimation(AnimationClip animationClip, string animationName, int layer)
	{
		if (!(bool)animationClip)
		{
			return default(AnimationState);
		}
		if (!this.myAnimation[animationName])
		{
			this.myAnimation.AddClip(animationClip, animationName);
		}
		AnimationState state = this.myAnimation[animationName];
		state.layer = layer;
		return state;
	}

	/// <summary>
	/// Rebuilds the weapon-dependent states: the sprint pose, the recoil choice and weights, the
	/// attack state, the reload state and speed, and the weapon's own reload animation. A null gun
	/// leaves everything unchanged.
	/// </summary>
	public virtual void initWeapon(WeaponScript gun)
	{
		if (gun == null)
		{
			return;
		}
		this.resetReload();
		// The old SprintPose must be removed first, or setupAnimation would return the existing
		// state and keep the previous weapon's clip.
		if (this.gunSprintState != null)
		{
			this.myAnimation.RemoveClip(this.gunSprintState.name);
		}
		if (gun.useGenericSprintAnimation)
		{
			if (gun.type == WeaponType.Sniper && (bool)this.genericSniperSprint)
			{
				this.gunSprintState = this.setupAnimation(this.genericSniperSprint, "SprintPose", 7);
			}
			else if (gun.type == WeaponType.GrenadeLauncher && (bool)this.genericSupportSprint)
			{
				this.gunSprintState = this.setupAnimation(this.genericSupportSprint, "SprintPose", 7);
			}
			else if (gun.type == WeaponType.Demolitions && (bool)this.genericDemoSprint)
			{
				this.gunSprintState = this.setupAnimation(this.genericDemoSprint, "SprintPose", 7);
			}
			else if (gun.type == WeaponType.Pistol && (bool)this.genericPistolSprint)
			{
				this.gunSprintState = this.setupAnimation(this.genericPistolSprint, "SprintPose", 7);
			}
			else if (gun.type == WeaponType.Melee && (bool)this.genericMeleeSprint)
			{
				this.gunSprintState = this.setupAnimation(this.genericMeleeSprint, "SprintPose", 7);
			}
			else if ((bool)this.genericAssaultSprint)
			{
				this.gunSprintState = this.setupAnimation(this.genericAssaultSprint, "SprintPose", 7);
			}
		}
		else
		{
			this.gunSprintState = this.setupAnimation(gun.sprintPose, "SprintPose", 7);
		}
		if (this.gunSprintState != null)
		{
			// The sprint pose starts enabled but at weight 0, frozen at its last frame; Update
			// raises its weight while sprinting and slaves its time to the walk cycle.
			this.gunSprintState.AddMixingTransform(this.upperbody);
			this.gunSprintState.enabled = true;
			this.gunSprintState.weight = 0f;
			this.gunSprintState.normalizedTime = 1f;
			this.gunSprintState.speed = 0f;
		}
		this.gunFireRecoilState.enabled = false;
		this.pistolFireRecoilState.enabled = false;
		// Pistols get their own recoil state; every other type uses the rifle recoil. Both are
		// disabled first so a recoil in progress does not carry over.
		if (gun.type == WeaponType.Pistol)
		{
			this.currentFireRecoilState = this.pistolFireRecoilState;
		}
		else
		{
			this.currentFireRecoilState = this.gunFireRecoilState;
		}
		this.gunFireShakeState.weight = gun.shakeAnimation;
		this.currentFireRecoilState.weight = gun.recoilAnimation;
		if (this.attackState != null)
		{
			this.myAnimation.RemoveClip(this.attackState.name);
		}
		this.attackState = this.setupAnimation(gun.attackAnimation, "Attack", 8);
		if (this.attackState != null)
		{
			this.attackState.AddMixingTransform(this.lowerSpine);
			// Speeds the attack up only when the clip is longer than the fire interval. Example: a
			// 0.6 s clip with primaryWeaponFireRate 0.3 gets speed 2, so one swing fits between
			// shots; shorter clips keep their speed.
			if (!(this.attackState.length <= gun.primaryWeaponFireRate))
			{
				this.attackState.speed = this.attackState.length / gun.primaryWeaponFireRate;
			}
		}
		// The generic reload state is shared and kept for later weapons; only a weapon-specific
		// one is removed.
		if ((bool)this.gunReloadState && this.gunReloadState != gunReloadGenericState)
		{
			this.myAnimation.RemoveClip(this.gunReloadState.name);
		}
		this.gunReloadState = this.setupAnimation(gun.reloadAnimation, "WeaponReload", 6);
		if (this.gunReloadState == null)
		{
			this.gunReloadState = this.gunReloadGenericState;
		}
		else
		{
			this.gunReloadState.AddMixingTransform(this.middleSpine);
		}
		// Example: a 2 s clip and a primaryReloadTime of 2.5 give reloadSpeed 0.8. A reload time
		// of 0 gives speed 0, and the reload loop in playReloadAnimation then ends immediately.
		if (gun.primaryReloadTime == 0)
		{
			this.reloadSpeed = 0f;
		}
		else
		{
			this.reloadSpeed = this.gunReloadState.length / gun.primaryReloadTime;
		}
		// The reload state is played but parked at frame 0 with ClampForever, so at weight 1 it
		// holds that frame as a pose until playReloadAnimation gives it speed.
		this.gunReloadState.speed = 0f;
		this.gunReloadState.time = 0f;
		this.gunReloadState.wrapMode = WrapMode.ClampForever;
		this.myAnimation.Play(this.gunReloadState.name);
		// The weapon's own reload animation is parked the same way, at time 0 and speed 0.
		this.gunReload = gun.gunAnimation;
		if (gunReload != null)
		{
			if ((bool)this.gunReload.clip)
			{
				this.gunReload[this.gunReload.clip.name].speed = 0f;
				this.gunReload[this.gunReload.clip.name].time = 0f;
				this.gunReload[this.gunReload.clip.name].enabled = true;
				this.gunReload[this.gunReload.clip.name].weight = 1f;
				this.gunReload.Play(this.gunReload.clip.name);
			}
			else
			{
				LogMgr.LogWarning(RuntimeServices.op_Addition("Reload Animation missing:", gun.name));
			}
		}
		if ((bool)this.gunReload && (bool)this.gunReload.clip)
		{
			this.reloadClipName = this.gunReload.clip.name;
		}
	}

	/// <summary>
	/// Swaps the looping operator pose on layer 8. A non-null clip zeroes the look and sprint-pose
	/// weights and stops jump and fall, whose coroutines also stop while operatorState exists. Null
	/// restores the look weights.
	/// </summary>
	public virtual void setOperatorPose(AnimationClip operatorAnimation)
	{
		if (this.operatorState != null)
		{
			this.myAnimation.RemoveClip(this.operatorState.name);
		}
		this.operatorState = null;
		if (operatorAnimation != null)
		{
			this.operatorState = this.setupAnimation(operatorAnimation, "OperatorPose", 8);
			this.operatorState.wrapMode = WrapMode.Loop;
			this.myAnimation.Play(this.operatorState.name);
			this.operatorState.speed = 1f;
			this.operatorState.enabled = true;
			this.lookUpState.weight = 0f;
			this.lookDownState.weight = 0f;
			if ((bool)this.gunSprintState)
			{
				this.gunSprintState.weight = 0f;
			}
			this.jumpState.enabled = false;
			this.fallState.enabled = false;
		}
		else
		{
			this.lookUpState.weight = 1f;
			this.lookDownState.weight = 1f;
		}
	}

	public virtual void Update()
	{
		// localVelocity holds the velocity in local axes: z positive is forward and x positive is
		// to the right.
		Vector3 localVelocity = default(Vector3);
		if (this.motor.enabled)
		{
			// InverseTransformPoint of position plus velocity turns the world velocity into local
			// axes. The motor's CharacterController supplies it when the motor is enabled,
			// otherwise character.getVelocity does.
			this.velocity = this.theTransform.InverseTransformPoint(this.theTransform.position + this.controller.velocity);
			localVelocity = this.velocity;
		}
		else
		{
			this.velocity = this.theTransform.InverseTransformPoint(this.theTransform.position + this.character.getVelocity());
			localVelocity = this.velocity;
			if (!(Time.time - this.velocityTimer <= 0.3f))
			{
				this.velocityTimer = Time.time;
				this.lastPosition = this.theTransform.position;
			}
		}
		// Body blending runs only in third person and when not free falling; velocity above is
		// still updated in every case.
		if (!this.isCurrentView && !this.motor.isFreeFalling())
		{
			AnimationState targetState = null;
			float stepPhase = default(float);
			float firstStepPhase = default(float);
			float secondStepPhase = default(float);
			// Fractions of the gait cycle at which the first and second foot strikes sound.
			firstStepPhase = 0.2f;
			secondStepPhase = 0.7f;
			float speed = localVelocity.magnitude;
			float sideSpeed = Mathf.Abs(localVelocity.x);
			// Only x and z decide idleness, so vertical speed alone does not count as moving.
			// Leaving idle is immediate, because one moving frame drops idleTime below 0.15.
			if (Mathf.Abs(localVelocity.z) < 0.02f && Mathf.Abs(localVelocity.x) < 0.02f)
			{
				this.idleTime += Time.deltaTime;
				if (this.idleTime > 0.15f)
				{
					this.idleTime = 0.15f;
				}
			}
			else
			{
				this.idleTime -= Time.deltaTime;
				if (this.idleTime < 0)
				{
					this.idleTime = 0;
				}
			}
			if (this.idleTime >= 0.15f)
			{
				this.idleState.speed = 1f;
				targetState = this.idleState;
				this.character.soundEffectController.stopGeneralSounds();
			}
			else if (localVelocity.z > 0)
			{
				if (this.motor.isSprinting)
				{
					this.walkState.speed = speed / 6f * 1.8f;
					targetState = this.sprintState;
					if (this.motor.grounded)
					{
						this.character.soundEffectController.startGeneralSounds(speed > 2.5f);
					}
				}
				else if (speed > 3f)
				{
					this.walkState.speed = speed / 5.5f * 1.8f;
					targetState = this.runState;
					if (this.motor.grounded)
					{
						this.character.soundEffectController.startGeneralSounds(false);
					}
				}
				else
				{
					this.walkState.speed = speed / 2f;
					targetState = this.walkState;
					if (this.motor.grounded)
					{
						this.character.soundEffectController.startGeneralSounds(false);
					}
				}
			}
			else
			{
				this.walkState.speed = (0f - speed) / 2f;
				targetState = this.walkState;
				if (this.motor.grounded)
				{
					this.character.soundEffectController.startGeneralSounds(false);
				}
			}
			// In the air the target is forced to idle and every speed to zero, so the strafe logic
			// below sees no motion and ground sounds stop.
			if (!this.motor.grounded)
			{
				targetState = this.idleState;
				localVelocity = Vector3.zero;
				sideSpeed = 0f;
				speed = 0f;
				this.character.soundEffectController.stopGeneralSounds();
			}
			// True for forward-left (x < -0.01, z > 0.01) or backward-right (x > 0.01, z < -0.01)
			// motion; these use the strafe-left pose instead of the strafe state.
			bool movingBack = (localVelocity.x < -0.01f && localVelocity.z > 0.01f) || (localVelocity.x > 0.01f && localVelocity.z < -0.01f);
			float strafeSpeed = default(float);
			if (this.motor.grounded)
			{
				if (Mathf.Abs(sideSpeed) > 0.01f)
				{
					// Leftward motion gives a negative strafe speed divided by 2.1, rightward a
					// positive one divided by 2. Example: moving left at 2.1 gives -1.
					if (!(localVelocity.x >= -0.01f))
					{
						strafeSpeed = (0f - sideSpeed) / 2.1f;
					}
					else
					{
						strafeSpeed = sideSpeed / 2f;
					}
					float strafeWeight = default(float);
					if (localVelocity.z > 0f)
					{
						// The weight is half the share of sideways speed: pure sideways motion
						// gives 0.5, and a 45 degree diagonal gives about 0.35.
						strafeWeight = Mathf.Abs(sideSpeed * 0.5f) / Mathf.Abs(speed);
						// Forward diagonals scale the strafe speed by the angle from +x: at 45
						// degrees, strafeSpeed is doubled.
						strafeSpeed += strafeSpeed * (Vector3.Angle(localVelocity, Vector3.right) / 45f);
					}
					else
					{
						strafeWeight = Mathf.Abs(sideSpeed * 0.5f) / Mathf.Abs(speed);
						strafeSpeed += strafeSpeed * (1f - Vector3.Angle(localVelocity, new Vector3(-1f, 0f, -1f)) / 45f);
					}
					if (movingBack)
					{
						// Lerp with deltaTime*5 closes a part of the gap each frame, about 8% at
						// 60 fps. The diagonal case pushes walk speed toward 2.5 times its value
						// as the pose fades in.
						this.strafeLeftPoseState.weight = Mathf.Lerp(this.strafeLeftPoseState.weight, strafeWeight, Time.deltaTime * 5f);
						this.walkState.speed = Mathf.Lerp(this.walkState.speed, this.walkState.speed * 2.5f, this.strafeLeftPoseState.weight);
					}
					else
					{
						this.strafeState.weight = Mathf.Lerp(this.strafeState.weight, strafeWeight, Time.deltaTime * 5f);
						this.walkState.speed = Mathf.Lerp(this.walkState.speed, strafeSpeed, this.strafeState.weight);
					}
				}
				// For nearly pure sideways motion (|z| < 1), walk speed is set straight to the
				// strafe speed and the strafe state goes to full weight, overriding the blend just
				// computed.
				if (Mathf.Abs(localVelocity.z) < 1f && Mathf.Abs(sideSpeed) > 0.01f)
				{
					if (!(localVelocity.x >= -0.01f))
					{
						strafeSpeed = (0f - sideSpeed) / 2.1f;
					}
					else
					{
						strafeSpeed = sideSpeed / 2f;
					}
					this.walkState.speed = strafeSpeed;
					this.strafeState.weight = Mathf.Lerp(this.strafeState.weight, 1f, Time.deltaTime * 5f);
					this.strafeLeftPoseState.weight = Mathf.Lerp(this.strafeLeftPoseState.weight, 0f, Time.deltaTime * 5f);
				}
				else
				{
					// Otherwise the strafe layer not in use fades out, and both fade out when
					// sideways speed is 0.1 or less.
					if (movingBack || !(Mathf.Abs(sideSpeed) > 0.1f))
					{
						this.strafeState.weight = Mathf.Lerp(this.strafeState.weight, 0f, Time.deltaTime * 5f);
					}
					if (!movingBack || !(Mathf.Abs(sideSpeed) > 0.1f))
					{
						this.strafeLeftPoseState.weight = Mathf.Lerp(this.strafeLeftPoseState.weight, 0f, Time.deltaTime * 5f);
					}
				}
			}
			this.currentMoveState = targetState;
			// In idle the gait clock stops; once idle weight reaches 0.9, the walk cycle rewinds
			// to 0 so the next movement starts from the cycle's beginning.
			if (this.currentMoveState == idleState)
			{
				this.walkState.speed = 0f;
				this.idleState.weight = Mathf.Lerp(this.idleState.weight, 1f, Time.deltaTime * 5f);
				if (!(this.idleState.weight < 0.9f))
				{
					this.walkState.time = 0f;
				}
			}
			else
			{
				// Idle fades out faster (rate 8) than it fades in (rate 5).
				this.idleState.weight = Mathf.Lerp(this.idleState.weight, 0f, Time.deltaTime * 8f);
				if (this.currentMoveState == walkState)
				{
					this.sprintState.weight = Mathf.Lerp(this.sprintState.weight, 0f, Time.deltaTime * 5f);
					this.runState.weight = Mathf.Lerp(this.runState.weight, 0f, Time.deltaTime * 5f);
					this.walkState.weight = Mathf.Lerp(this.walkState.weight, 1f, Time.deltaTime * 5f);
				}
				else if (this.currentMoveState == sprintState)
				{
					float minVelocity = 1f;
					float maxVelocity = 6f;
					// Sprint share grows with speed as ((speed-1)/5)^1.8. Example: speed 3.5 gives
					// 0.5^1.8, about 0.29 sprint and 0.71 run; at 6 or more the share is 1.
					float sprintBlend = Mathf.Pow(speed - minVelocity, 1.8f) / Mathf.Pow(maxVelocity - minVelocity, 1.8f);
					sprintBlend = Mathf.Clamp(Mathf.Min(1f, sprintBlend), 0f, 1f);
					// At speeds of 1 or less the base would be zero or negative, so the share is
					// forced to 0.
					if (!(speed > minVelocity))
					{
						sprintBlend = 0f;
					}
					this.sprintState.weight = Mathf.Lerp(this.sprintState.weight, sprintBlend, Time.deltaTime * 5f);
					this.runState.weight = Mathf.Lerp(this.runState.weight, 1f - sprintBlend, Time.deltaTime * 5f);
					this.walkState.weight = Mathf.Lerp(this.walkState.weight, 0.005f, Time.deltaTime * 5f);
				}
				else
				{
					// MoveTowards changes weights linearly at 5 per second, unlike the exponential
					// Lerp used elsewhere.
					this.sprintState.weight = Mathf.MoveTowards(this.sprintState.weight, 0f, Time.deltaTime * 5f);
					this.runState.weight = Mathf.MoveTowards(this.runState.weight, 1f, Time.deltaTime * 5f);
					this.walkState.weight = Mathf.MoveTowards(this.walkState.weight, 0.005f, Time.deltaTime * 5f);
				}
			}
			// Run, sprint, strafe, upper body and sprint pose never advance on their own; they
			// copy walkState's normalizedTime, so all gait layers stay in phase and walk speed is
			// the only clock.
			this.runState.speed = 0f;
			this.runState.normalizedTime = this.walkState.normalizedTime;
			this.sprintState.speed = 0f;
			this.sprintState.normalizedTime = this.walkState.normalizedTime;
			if ((bool)this.gunSprintState)
			{
				this.gunSprintState.speed = 0f;
				this.gunSprintState.normalizedTime = this.walkState.normalizedTime;
			}
			this.strafeState.normalizedTime = this.walkState.normalizedTime;
			this.upperbodyState.normalizedTime = this.walkState.normalizedTime;
			if ((bool)this.gunReload && (bool)this.gunReload.clip)
			{
				this.gunReload[this.reloadClipName].enabled = true;
			}
			// When no reload, attack, deploy or operator pose is active, sprinting with a sprint
			// pose raises that pose and lowers the reload state. Every other case raises the
			// reload state, which holds its parked frame as the weapon-holding pose, and lowers
			// the sprint pose.
			if (!(this.character.isReloading || ((bool)this.gunReloadState && this.gunReloadState.speed > 0f) || ((bool)this.attackState && this.attackState.enabled) || (this.deployState != null && this.deployState.enabled) || ((bool)this.operatorState && this.operatorState.enabled)))
			{
				if (this.currentMoveState == runState || this.currentMoveState == sprintState)
				{
					if (this.motor.isSprinting && (bool)this.gunSprintState)
					{
						if ((bool)this.gunSprintState)
						{
							this.gunSprintState.weight = Mathf.Lerp(this.gunSprintState.weight, 1f, Time.deltaTime * 3.5f);
						}
						if ((bool)this.gunReloadState)
						{
							this.gunReloadState.weight = Mathf.Lerp(this.gunReloadState.weight, 0f, Time.deltaTime * 3.5f);
						}
					}
					else
					{
						if ((bool)this.gunReloadState)
						{
							this.gunReloadState.weight = Mathf.Lerp(this.gunReloadState.weight, 1f, Time.deltaTime * 4f);
						}
						if ((bool)this.gunSprintState)
						{
							this.gunSprintState.weight = Mathf.Lerp(this.gunSprintState.weight, 0f, Time.deltaTime * 4f);
						}
					}
				}
				else
				{
					if ((bool)this.gunReloadState)
					{
						this.gunReloadState.weight = Mathf.Lerp(this.gunReloadState.weight, 1f, Time.deltaTime * 4f);
					}
					if ((bool)this.gunSprintState)
					{
						this.gunSprintState.weight = Mathf.Lerp(this.gunSprintState.weight, 0f, Time.deltaTime * 4f);
					}
				}
			}
			else
			{
				if ((bool)this.gunReloadState)
				{
					this.gunReloadState.weight = Mathf.Lerp(this.gunReloadState.weight, 1f, Time.deltaTime * 4f);
				}
				if ((bool)this.gunSprintState)
				{
					this.gunSprintState.weight = Mathf.Lerp(this.gunSprintState.weight, 0f, Time.deltaTime * 4f);
				}
			}
			// The look angle is frozen during a reload and otherwise moves half the remaining
			// distance to its target each frame.
			if (!this.character.isReloading && !((bool)this.gunReloadState && this.gunReloadState.speed > 0f))
			{
				this.lookAngle = Mathf.Lerp(this.lookAngle, Vector3.Angle(-Vector3.up, this.character.aimTarget.position - this.headTransform.position), 0.5f);
			}
			if (this.lookAngle > 90f)
			{
				this.lookUpState.normalizedTime = 1f - (180f - this.lookAngle) / 90f;
				this.lookDownState.normalizedTime = 0f;
			}
			else
			{
				this.lookDownState.normalizedTime = 1f - this.lookAngle / 90f;
				this.lookUpState.normalizedTime = 0f;
			}
			if (!(this.gunFireShakeState.normalizedTime < 1f))
			{
				this.gunFireShakeState.enabled = false;
			}
			if (!(this.currentFireRecoilState.normalizedTime < 1f))
			{
				this.currentFireRecoilState.enabled = false;
			}
			if (this.motor.isCrouch)
			{
				this.crouchState.weight = Mathf.Lerp(this.crouchState.weight, 0.35f, Time.deltaTime * 8f);
			}
			else
			{
				this.crouchState.weight = Mathf.Lerp(this.crouchState.weight, 0f, Time.deltaTime * 8f);
			}
			if (this.motor.isCrouch && this.currentMoveState == idleState)
			{
				this.crouchIdleState.weight = Mathf.Lerp(this.crouchIdleState.weight, 0.75f, Time.deltaTime * 4f);
			}
			else
			{
				this.crouchIdleState.weight = Mathf.Lerp(this.crouchIdleState.weight, 0f, Time.deltaTime * 4f);
			}
			// Phase is the fractional part of the cycle: a normalizedTime of 2.35 gives 0.35. Run
			// and sprint share walk's time, so any target gives the same phase.
			if (this.currentMoveState == idleState)
			{
				stepPhase = 0f;
			}
			else
			{
				stepPhase = targetState.normalizedTime - Mathf.Floor(targetState.normalizedTime);
			}
			// No footsteps in the air or while crouched.
			if (this.motor.grounded && !this.motor.isCrouch)
			{
				// Forward playback sounds the first foot when the phase passes 0.2; reverse
				// playback sounds it while the phase is below 0.4. The latch resets outside the
				// window, so each cycle sounds once per foot.
				if ((this.walkState.speed > 0f && stepPhase > firstStepPhase) || (this.walkState.speed < 0f && stepPhase < firstStepPhase + 0.2f))
				{
					if (!this.footStep1)
					{
						this.footStep1 = true;
						if (this.motor.isSprinting)
						{
							this.character.soundEffectController.playFootStrikeSprint(this.character.groundMaterial);
						}
						else
						{
							this.character.soundEffectController.playFootStrike(this.character.groundMaterial);
						}
					}
				}
				else
				{
					this.footStep1 = false;
				}
				if ((this.walkState.speed > 0f && stepPhase > secondStepPhase) || (this.walkState.speed < 0f && stepPhase < secondStepPhase + 0.2f))
				{
					if (!this.footStep2)
					{
						this.footStep2 = true;
						if (this.motor.isSprinting)
						{
							this.character.soundEffectController.playFootStrikeSprint(this.character.groundMaterial);
						}
						else
						{
							this.character.soundEffectController.playFootStrike(this.character.groundMaterial);
						}
					}
				}
				else
				{
					this.footStep2 = false;
				}
			}
		}
	}

	/// <summary>
	/// Returns walkState because it is the single clock that the other gait layers follow.
	/// </summary>
	public virtual AnimationState getMoveState()
	{
		return this.walkState;
	}

	/// <summary>
	/// Going first person stops every body animation. isCurrentView is set first so that
	/// resetReload forwards to the first-person script. Leaving first person re-runs OnEnable to
	/// re-enable the states.
	/// </summary>
	public virtual void setFirstPersonView(bool value)
	{
		this.isCurrentView = value;
		if (this.isCurrentView)
		{
			this.myAnimation.Stop();
			this.resetReload();
		}
		else
		{
			this.OnEnable();
		}
	}

	/// <summary>
	/// Third-person characters at lodState above 1 skip fire effects. Shake and recoil restart from
	/// time 0 with the current weapon's weights, and the attack clip plays only if one exists and
	/// no reload is running.
	/// </summary>
	public virtual IEnumerator playFireAnimation()
	{
		if (!this.isCurrentView && this.character.lodState > 1)
		{
			yield break;
		}
		this.gunFireShakeState.time = 0f;
		this.gunFireShakeState.enabled = true;
		this.currentFireRecoilState.time = 0f;
		this.currentFireRecoilState.enabled = true;
		this.gunFireShakeState.weight = this.character.weapon.shakeAnimation;
		this.currentFireRecoilState.weight = this.character.weapon.recoilAnimation;
		if (!((bool)this.attackState) || this.character.isReloading)
		{
			yield break;
		}
		// A weapon that does not follow the right hand is parented to middleSpine for the swing.
		// The coroutine waits until the attack state is disabled, and resetReload then puts the
		// weapon back on rightGun.
		if (!this.character.weapon.attkAnimationFollowRightHand)
		{
			this.character.weapon.transform.parent = this.middleSpine;
		}
		this.attackState.time = 0f;
		this.myAnimation.CrossFade(this.attackState.name, 0.1f);
		if (!this.character.weapon.attkAnimationFollowRightHand)
		{
			while ((bool)this.attackState && this.attackState.enabled)
			{
				yield return null;
			}
		}
		this.resetReload();
	}

	/// <summary>
	/// First-person jumps are delegated. Third person cross-fades into the jump and waits one
	/// frame, then polls until grounded or an operator pose appears, switching to the fall clip if
	/// free fall begins. Landing is not started here.
	/// </summary>
	public virtual IEnumerator playJumpAnimation()
	{
		if (this.motor.isFreeFalling())
		{
			yield break;
		}
		this.inAirTimer = Time.time;
		if (this.isCurrentView)
		{
			FirstPersonScript.theInstance.playJumpAnimation();
			yield break;
		}
		this.jumpState.time = 0f;
		this.myAnimation.CrossFade(this.jumpState.name, 0.1f);
		yield return null;
		while (!this.motor.grounded && !this.operatorState)
		{
			if (this.motor.isFreeFalling() && !this.operatorState)
			{
				this.fallState.time = 0f;
				this.myAnimation.CrossFade(this.fallState.name, 0.3f);
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// A normal fall enters the jump clip 0.25 s in and waits until landing, free fall or an
	/// operator pose. Landing then starts playLandAnimation; otherwise the fall clip cross-fades
	/// in. Nothing runs if free fall has already begun.
	/// </summary>
	public virtual IEnumerator playFallAnimation(bool isNormalFall)
	{
		if (this.motor.isFreeFalling())
		{
			yield break;
		}
		this.inAirTimer = Time.time;
		if (this.isCurrentView)
		{
			this.StartCoroutine(FirstPersonScript.theInstance.playFallAnimation(isNormalFall));
			yield break;
		}
		if (isNormalFall)
		{
			this.jumpState.time = 0.25f;
			this.myAnimation.CrossFade(this.jumpState.name, 0.2f);
			while (!this.motor.isFreeFalling() && (!this.motor.grounded && !this.operatorState))
			{
				yield return null;
			}
		}
		if ((bool)this.operatorState)
		{
			yield break;
		}
		if (this.motor.grounded)
		{
			this.StartCoroutine(this.playLandAnimation());
			yield break;
		}
		this.fallState.time = 0f;
		this.myAnimation.CrossFade(this.fallState.name, 0.3f);
	}

	/// <summary>
	/// Fades jump and fall to zero over 0.2 s, then disables both after 0.3 s so they stop
	/// contributing.
	/// </summary>
	public virtual IEnumerator playLandAnimation()
	{
		if (this.motor.isFreeFalling())
		{
			yield break;
		}
		if (this.isCurrentView)
		{
			FirstPersonScript.theInstance.playLandAnimation();
		}
		else if (this.motor.grounded)
		{
			this.myAnimation.Blend(this.jumpState.name, 0f, 0.2f);
			this.myAnimation.Blend(this.fallState.name, 0f, 0.2f);
			yield return new WaitForSeconds(0.3f);
			this.jumpState.enabled = false;
			this.fallState.enabled = false;
		}
	}

	public virtual IEnumerator playReloadAnimation()
	{
		// Does nothing when a reload is already flagged or running, when there is no sprint pose
		// state, or for a third-person character at lodState above 1.
		if (this.character.isReloading || ((bool)this.gunReloadState && this.gunReloadState.speed > 0f) || (!(bool)this.gunSprintState || (!this.isCurrentView && this.character.lodState > 1)))
		{
			yield break;
		}
		this.character.isReloading = true;
		if (this.isCurrentView && FirstPersonScript.theInstance.gameObject.activeSelf)
		{
			yield return this.StartCoroutine(FirstPersonScript.theInstance.playReloadAnimation());
		}
		else
		{
			// Third person waits until sprinting, recoil and attack have finished. If isReloading
			// was cleared meanwhile, for example by resetReload, the reload is skipped.
			while (this.motor.isSprinting || this.currentFireRecoilState.enabled || ((bool)this.attackState && this.attackState.enabled))
			{
				yield return null;
			}
			if (this.character.isReloading)
			{
				this.gunReloadState.speed = this.reloadSpeed;
				this.myAnimation.Play(this.gunReloadState.name);
				if ((bool)this.gunReload && (bool)this.gunReload.clip)
				{
					if (!this.character.weapon.gunAnimationFollowRightHand)
					{
						this.character.weapon.transform.parent = this.middleSpine;
					}
					// The weapon's own clip runs at the body reload speed so both finish together.
					this.gunReload[this.reloadClipName].speed = this.gunReloadState.speed;
					this.gunReload.Play();
				}
				// Runs until the clip ends or its speed is reset to 0. If isReloading is cleared
				// from outside, the coroutine exits without resetting again.
				while (!(this.gunReloadState.normalizedTime >= 1f) && this.gunReloadState.speed > 0f)
				{
					yield return null;
					if (!this.character.isReloading)
					{
						yield break;
					}
				}
				this.resetReload();
			}
		}
		this.character.isReloading = false;
	}

	/// <summary>
	/// Ends any reload: the weapon goes back onto rightGun with zero local offset, and both reload
	/// animations are rewound and parked at speed 0, which other methods read as "not reloading".
	/// In first person the work is forwarded instead.
	/// </summary>
	public virtual void resetReload()
	{
		if (this.isCurrentView && (bool)FirstPersonScript.theInstance)
		{
			FirstPersonScript.theInstance.resetReload();
			return;
		}
		if ((bool)this.character.weapon)
		{
			this.character.weapon.transform.parent = this.character.rightGun;
			this.character.weapon.transform.localPosition = Vector3.zero;
			this.character.weapon.transform.localRotation = Quaternion.identity;
		}
		if ((bool)this.gunReloadState)
		{
			this.gunReloadState.time = 0f;
			this.gunReloadState.speed = 0f;
			this.myAnimation.Play(this.gunReloadState.name);
		}
		if ((bool)this.gunReload && (bool)this.gunReload.clip)
		{
			this.gunReload[this.reloadClipName].time = 0f;
			this.gunReload[this.reloadClipName].speed = 0f;
			this.gunReload[this.reloadClipName].enabled = true;
			this.gunReload.Play(this.reloadClipName);
		}
		this.character.isReloading = false;
	}

	/// <summary>
	/// Entry point that needs no coroutine from the caller. A third-person object inactive in the
	/// hierarchy cannot start coroutines, so the request is dropped.
	/// </summary>
	public virtual void playDeployAnimation(PlayerController playerControllerScript, DeployableObject deployable, string animationName, bool deployOther)
	{
		if (this.isCurrentView)
		{
			FirstPersonScript.theInstance.playDeployAnimation(playerControllerScript, deployable, animationName, deployOther);
		}
		else if (this.gameObject.activeInHierarchy)
		{
			this.StartCoroutine(this.playDeployAnimation(playerControllerScript, deployable, animationName, deployOther, false));
		}
	}

	/// <summary>
	/// Stores the deployable so deployObjectEvent or OnDespawn can complete it. At lodState above 1
	/// no animation plays: it waits the clip length, deploys, then destroys the deployable's
	/// GameObject. Otherwise it plays the deploy clip on layer 7 with the weapon hidden.
	/// </summary>
	public virtual IEnumerator playDeployAnimation(PlayerController playerControllerScript, DeployableObject deployable, string animationName, bool deployOther, bool ignoreIfPlaying)
	{
		if (this.isCurrentView)
		{
			FirstPersonScript.theInstance.playDeployAnimation(playerControllerScript, deployable, animationName, deployOther);
			yield break;
		}
		// With ignoreIfPlaying, a request for the deploy clip already running is ignored.
		if (ignoreIfPlaying && (bool)this.deployState && this.deployState.enabled && this.deployState.name == animationName)
		{
			yield break;
		}
		AnimationClip clip = null;
		if (deployOther)
		{
			clip = deployable.deployOtherAnimation;
		}
		else
		{
			clip = deployable.deployAnimation;
		}
		this.deployableObject = deployable;
		if (this.character.lodState > 1)
		{
			if ((bool)clip)
			{
				yield return new WaitForSeconds(clip.length);
			}
			this.deployObjectEvent();
			if ((bool)deployable)
			{
				UnityEngine.Object.Destroy(deployable.gameObject);
			}
		}
		else
		{
			if (!clip)
			{
				yield break;
			}
			if (this.deployState != null)
			{
				this.deployState.enabled = false;
				this.deployState.normalizedTime = 0f;
			}
			if (this.fallState.enabled)
			{
				// An active fall is faded out so it does not fight the deploy pose.
				this.myAnimation.Blend(this.fallState.name, 0f, 0.5f);
			}
			this.deployState = this.setupAnimation(clip, animationName, 7);
			this.deployState.AddMixingTransform(this.middleSpine, true);
			playerControllerScript.setCurrentWeaponVisible(false);
			this.myAnimation.CrossFade(this.deployState.name, 0.2f);
			Transform lastParent = deployable.transform.parent;
			// Waits the clip's real playing time: a 1.2 s clip at speed 2 waits 0.6 s.
			yield return new WaitForSeconds(this.deployState.length / this.deployState.speed);
			// Deploys only if still pending; deployObjectEvent clears the field, so a deploy
			// already completed elsewhere is not repeated.
			if ((bool)this.deployableObject)
			{
				this.deployObjectEvent();
			}
			// The deployable is detached to the scene root only if it is still under the parent it
			// had when the deploy began.
			if ((bool)deployable && deployable.transform.parent == lastParent)
			{
				deployable.transform.parent = null;
			}
			this.myAnimation.Blend(this.deployState.name, 0f, 0.2f);
			yield return new WaitForSeconds(0.2f);
			this.deployState.enabled = false;
			playerControllerScript.setCurrentWeaponVisible(true);
			if ((bool)this.gunSprintState)
			{
				this.gunSprintState.enabled = true;
				this.gunSprintState.normalizedTime = 1f;
			}
		}
	}

	/// <summary>
	/// Plays a one-off clip on layer 6, optionally hiding the weapon. A looping clip keeps playing
	/// until stopCustomAnimation; any other clip waits its length, fades out over 0.2 s and
	/// restores the weapon and sprint pose. A null clip does nothing.
	/// </summary>
	public virtual IEnumerator playCustomAnimation(PlayerController playerControllerScript, AnimationClip a, string animationName, bool hideWeapon, bool ignoreFirstPerson)
	{
		if (!a)
		{
			yield break;
		}
		if (this.isCurrentView && !ignoreFirstPerson)
		{
			this.StartCoroutine(FirstPersonScript.theInstance.playCustomAnimation(playerControllerScript, a, animationName, hideWeapon));
			yield break;
		}
		if (this.customState != null)
		{
			this.customState.enabled = false;
			this.customState.normalizedTime = 0f;
		}
		this.customState = this.setupAnimation(a, animationName, 6);
		if (hideWeapon)
		{
			playerControllerScript.setCurrentWeaponVisible(false);
		}
		this.myAnimation.CrossFade(this.customState.name, 0.2f);
		if (this.customState.wrapMode != WrapMode.Loop)
		{
			yield return new WaitForSeconds(this.customState.length);
			this.myAnimation.Blend(this.customState.name, 0f, 0.2f);
			yield return new WaitForSeconds(0.2f);
			this.customState.enabled = false;
			if (hideWeapon)
			{
				playerControllerScript.setCurrentWeaponVisible(true);
			}
			if ((bool)this.gunSprintState)
			{
				this.gunSprintState.enabled = true;
				this.gunSprintState.normalizedTime = 1f;
			}
		}
	}

	/// <summary>
	/// Over 0.5 s the custom state's weight is set to elapsed/0.5, rising from 0 toward 1, and then
	/// the state is disabled and rewound. Afterwards the weapon and sprint pose are restored.
	/// </summary>
	public virtual IEnumerator stopCustomAnimation(PlayerController playerControllerScript, string animationName, bool hideWeapon)
	{
		if (this.isCurrentView)
		{
			this.StartCoroutine(FirstPersonScript.theInstance.stopCustomAnimation(playerControllerScript, animationName, hideWeapon));
			yield break;
		}
		if ((bool)this.customState && this.customState.enabled)
		{
			float startTime = Time.time;
			while (Time.time - startTime < 0.5f)
			{
				this.customState.weight = (Time.time - startTime) / 0.5f;
				yield return null;
			}
			this.customState.enabled = false;
			this.customState.normalizedTime = 0f;
		}
		if (hideWeapon)
		{
			playerControllerScript.setCurrentWeaponVisible(true);
		}
		LogMgr.Log("Show weapon");
		if ((bool)this.gunSprintState)
		{
			this.gunSprintState.enabled = true;
			this.gunSprintState.normalizedTime = 1f;
		}
	}

	/// <summary>
	/// Plays the walk cycle at normal speed with the reload state parked as the weapon pose,
	/// without any motor input.
	/// </summary>
	public virtual void playGUIAnimation()
	{
		this.walkState.speed = 1f;
		this.myAnimation.Play(this.walkState.name);
		if ((bool)this.gunReloadState)
		{
			this.gunReloadState.time = 0f;
			this.gunReloadState.speed = 0f;
			this.myAnimation.Play(this.gunReloadState.name);
		}
	}

	/// <summary>
	/// Checks in order: a deploy pending on the character, a deployable not yet deployed, the
	/// first-person script's answer, and finally whether the third-person deploy state is enabled.
	/// </summary>
	public virtual bool isDeployingObject()
	{
		bool result;
		if (this.character.pendingDeploy)
		{
			result = true;
		}
		else if ((bool)this.deployableObject)
		{
			result = true;
		}
		else if (this.isCurrentView)
		{
			result = FirstPersonScript.theInstance.isDeployingObject();
		}
		else
		{
			result = this.deployState != null;
			if (result)
			{
				result = this.deployState.enabled;
			}
		}
		return result;
	}

	/// <summary>
	/// First person uses the script's answer and also blocks free fall. Third person blocks
	/// shooting during free fall, sprinting, an enabled deploy state, a reload state with speed
	/// above 0, or a set isReloading flag.
	/// </summary>
	public virtual bool allowShooting()
	{
		bool result;
		if (this.isCurrentView)
		{
			result = FirstPersonScript.theInstance.allowShooting();
			if (result)
			{
				result = !this.motor.isFreeFalling();
			}
		}
		else
		{
			bool value = this.motor.isFreeFalling();
			if (!value)
			{
				value = this.motor.isSprinting;
			}
			if (!value)
			{
				value = this.deployState != null;
				if (value)
				{
					value = this.deployState.enabled;
				}
			}
			object obj;
			if (value)
			{
				obj = value;
			}
			else
			{
				AnimationState animationState;
				if ((bool)(animationState = this.gunReloadState))
				{
					obj = this.gunReloadState.speed > 0f;
				}
				else
				{
					obj = animationState;
				}
			}
			if (!RuntimeServices.ToBool(obj))
			{
				obj = this.character.isReloading;
			}
			result = !RuntimeServices.ToBool(obj);
		}
		return result;
	}

	/// <summary>
	/// Same checks as allowShooting, except that sprinting and the isReloading flag do not block
	/// melee.
	/// </summary>
	public virtual bool allowMeleeWeapons()
	{
		bool result;
		if (this.isCurrentView)
		{
			result = FirstPersonScript.theInstance.allowMeleeWeapons();
			if (result)
			{
				result = !this.motor.isFreeFalling();
			}
		}
		else
		{
			bool value = this.motor.isFreeFalling();
			if (!value)
			{
				value = this.deployState != null;
				if (value)
				{
					value = this.deployState.enabled;
				}
			}
			object obj;
			if (value)
			{
				obj = value;
			}
			else
			{
				AnimationState animationState;
				if ((bool)(animationState = this.gunReloadState))
				{
					obj = this.gunReloadState.speed > 0f;
				}
				else
				{
					obj = animationState;
				}
			}
			result = !RuntimeServices.ToBool(obj);
		}
		return result;
	}

	/// <summary>
	/// In third person, true whenever run has any weight left, including mid-sprint blends and the
	/// frames while run fades out.
	/// </summary>
	public virtual bool isRunning()
	{
		return (!this.isCurrentView) ? (this.runState.weight > 0f) : FirstPersonScript.theInstance.isRunning();
	}

	public virtual bool isAttacking()
	{
		return (!this.isCurrentView) ? ((bool)this.attackState && this.attackState.enabled) : FirstPersonScript.theInstance.isAttacking();
	}

	/// <summary>
	/// Calls deploy at most once per stored object, because the reference is cleared right after.
	/// </summary>
	public virtual void deployObjectEvent()
	{
		if ((bool)this.deployableObject)
		{
			this.deployableObject.deploy();
			this.deployableObject = null;
		}
	}

	/// <summary>
	/// Starts a reload only for first person or for near third-person characters (lodState 1 or
	/// less), and cuts off any fire shake and recoil in progress.
	/// </summary>
	public virtual void OnReload()
	{
		if (this.isCurrentView || !(this.character.lodState > 1))
		{
			this.StartCoroutine(this.playReloadAnimation());
			this.gunFireShakeState.enabled = false;
			this.currentFireRecoilState.enabled = false;
		}
	}

	public virtual void Main()
	{
	}
}
