/*
 * Flies a player-controlled aircraft built on a Rigidbody, as the IOperable part of an
 * OperableController. The lifecycle calls (OnInitialize, OnActivate, OnEnter, OnExit,
 * OnDeactivate) switch the component on and off and set whether the rigidbody is kinematic. While
 * a local pilot sits in the driver seat, fixedUpdateOperator turns input into a target rotation,
 * flyTowards, and into forces, and updateOperator handles the gear, contrails, sound and weapon
 * spread. Copies of the aircraft on other machines are driven by OnSerializeOperable and
 * updateNetworkOperator, which rebuild the roll and gear visuals from the synced pose and
 * velocity. After a bail-out, FixedUpdate takes over: it spins the aircraft and pushes it until a
 * collision or a 30-second timeout destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AircraftController : MonoBehaviour, IOperable{
	
	/// <summary>
	/// Vertical thrust demand on VTOL aircraft. Each physics step clamps it to
	/// [verticalThrottleMin, verticalThrottleMax] = [-1, 1] before elevationSpeedMultiple turns it
	/// into an upward force.
	/// </summary>
	public float verticalThrottle;
	/// <summary>
	/// Forward engine setting, clamped to [0, 50] in the air. On the ground the raw Move axis
	/// overwrites it every step, so it goes negative when reversing.
	/// </summary>
	public float horizThrottle;
	/// <summary>
	/// Negative while Move is pulled back (Move / decelRate) and zero otherwise. It lowers
	/// horizThrottle and, multiplied by brakeMultiplier, reduces forwardThrust.
	/// </summary>
	public float airBrake;
	public float brakeMultiplier;
	
	/// <summary>
	/// Slerp rate toward flyTowards in the air, multiplied by deltaTime and by a further 0.6 while
	/// braking.
	/// </summary>
	public float aircraftTurnSpeed=40f;
	/// <summary>
	/// Upper limit, in degrees per second, on how much buffered mouse input is spent per step. It
	/// is scaled by airspeed/maxAirspeed, so at half of maxAirspeed only half is allowed.
	/// </summary>
	public float mouseTurnSpeed=60f;
	/// <summary>
	/// Divides airspeed when yaw rate is turned into visual bank. A larger value gives less bank
	/// for the same turn.
	/// </summary>
	public float turnRollSpeedRatio=200f;
	
	public float maxRollAngle;
	public float rollSpeed=90f;
	
	/// <summary>
	/// Seconds after the last steering input before roll starts levelling out on its own (see
	/// inputTime).
	/// </summary>
	public float levelDelay;
	private float inputTime;
	
	/// <summary>
	/// Length of the ground raycast and also the ceiling. Within 1 unit of it, the nose is pulled
	/// down and a fixed downward force replaces lift.
	/// </summary>
	public float maxElevation;
	/// <summary>
	/// Height above ground from the last gear check. Set to maxElevation when the ray hits nothing.
	/// </summary>
	private float curElevation;
	private float verticalThrottleMax = 1;
	private float verticalThrottleMin = -1;
	private float horizThrottleMax = 50f;
	private float horizThrottleMin = 0f;
	
	/// <summary>
	/// The Move axis is divided by these. With accelRate 0.7, full Move adds about 1.43 throttle
	/// per step; decelRate 1 gives an air brake of -1.
	/// </summary>
	private float accelRate = 0.7f;
	private float decelRate = 1f;
	
	public float taxiSpeed;
	public float takeOffForce;
	public float takeoffSpeed;
	
	public float lift;
	public float liftMax;
	public float liftMultiplier;
	
	public float flightSpeed;
	
	/// <summary>
	/// Seconds between ground raycasts in updateLandingGear.
	/// </summary>
	public float gearCheckInterval;
	/// <summary>
	/// The gear is lowered below this height and raised above it.
	/// </summary>
	public float landingGearDistance;
	/// <summary>
	/// Rigidbody drag with the gear down; planeDrag applies with the gear up.
	/// </summary>
	public float gearDrag;
	public float planeDrag;
	
	private float initialIntakeAngle = 250f;
	private float initialEngineAngle;

	public Transform engine;
	public Transform intake;
	
	public GameObject engineFX;
	private ParticleSystem[] engineFXArray;
	private ParticleSystem pSystem;
	
	
	public Transform aircraftBody;
	
	/// <summary>
	/// Multiplies verticalThrottle into the upward force applied each physics step on VTOL
	/// aircraft.
	/// </summary>
	public float elevationSpeedMultiple;
	
	/// <summary>
	/// Multipliers on the Jump and Crouch axes when setting verticalThrottle. The result is clamped
	/// to [-1, 1] before it is next applied as a force.
	/// </summary>
	public float ascentSpeed;
	public float descentSpeed;
	
	/// <summary>
	/// Contrails turn on above this airspeed. It is also the speed at which the full mouse turn
	/// rate becomes available.
	/// </summary>
	public float maxAirspeed=100f;
	/// <summary>
	/// In flight with the gear up, the aircraft stalls below this speed. Recovery needs horizontal
	/// speed back above it, or the gear lowered.
	/// </summary>
	private float stallSpeed=43f;
	private float airspeed;
	private bool stalling;
	/// <summary>
	/// Relative collision speed above which an airborne collision destroys the aircraft.
	/// </summary>
	private float crashForce=20f;
	/// <summary>
	/// Takeoff will not clear the grounded state again before this time. It is set one second after
	/// a takeoff sequence ends.
	/// </summary>
	private float takeOffCooldown;
	
	private Transform cam;
	
	private float gearTimer=0f;
	/// <summary>
	/// Current gear state. It sets drag, gates stalls and is sent to remote copies on slow sync.
	/// </summary>
	private bool landingGearsUp=false;
	private bool myGearsUp=false;
	private bool gearBusy=false;
	
	/// <summary>
	/// Next time updateLandingGear may raycast.
	/// </summary>
	private float distChkTime=0;
	
	/// <summary>
	/// Visual bank angle in degrees applied to aircraftBody. It is derived from yaw rate and
	/// clamped to ±maxRollAngle.
	/// </summary>
	private float curRoll=0;
	private bool barrelRoll=false;
	
	/// <summary>
	/// True while taxiing. takeoff clears it; setGroundedState sets it again, from OnEnter or
	/// OnCollisionStay.
	/// </summary>
	public bool grounded = true;
	
	public GameObject[] contrails;
	public bool myTrailsOn=false;
	
	private bool isCockpitView = false;
	
	public GameObject cockpitView;
	
	/// <summary>
	/// Collected from cockpitView in Awake, inactive children included.
	/// </summary>
	private MeshRenderer[] cockpitRenderer;
	/// <summary>
	/// Used by position: [0] is shown with the gear down, [1] with the gear up, and [2] is
	/// re-enabled in exterior view. The array needs at least three entries.
	/// </summary>
	public MeshRenderer[] aircraftRenderer;
	
	public bool myWindOn=false;
	public AudioSource windFX;
	
	public bool gearSoundOn = false;
	public AudioSource gearSFX;
	
	/// <summary>
	/// Enabled half a second after the gear lowers and disabled half a second after it rises.
	/// Contacts on colliders named wheel_Collider never count as crashes.
	/// </summary>
	public Collider[] wheelColliders;
	
	public float weaponSpread;
	
	public WeaponsController weaponsController;
	public VehicleAnimation landingGearAnimations;
	
	public VehicleAnimation engineAnimation;
	public VehicleAnimation intakeAnimation;
	
	public Animation barrelRollAnimations;
	 
	public Texture reticleGraphics;
	public float weaponRange = 1000f;
	private float reticleResetSpeed = 3f;
	private Vector3 reticlePosition;
	
	public Transform primaryWeaponTip;
	public Transform primaryWeaponBarrel;
	public Transform [] secondaryWeaponBanks;
	/// <summary>
	/// Layers left out of the gear raycast; updateLandingGear inverts the mask.
	/// </summary>
	public LayerMask ignorePlayerLayer;
	
	private int secondaryWeaponBanksIndex;
	
	private Transform theTransform;
	private Rigidbody theRigidbody;
	
	private OperableController operableObject;
	/// <summary>
	/// Target rotation that each physics step edits from input. The rigidbody is slerped toward it,
	/// so pitch, yaw and roll input change this value rather than the body directly.
	/// </summary>
	private Quaternion flyTowards;
	
	private float lastXInput=0f;
	private float lastYInput=0f;
	
	public bool verticalTakeoff = false;
	
	/// <summary>
	/// True while a VTOL aircraft has non-zero verticalThrottle. It turns off stall logic, the
	/// throttle settling and the brake-pitch target.
	/// </summary>
	private bool inVTOL=false;
	
	/// <summary>
	/// Set when the driver bails out. From then on FixedUpdate drives the aircraft, serialization
	/// stops and any hard collision destroys it.
	/// </summary>
	private bool bailOut = false;
	
	float lastThrust;
	private float spinOut=0;
	
	public VehicleExplosionScript destroyedAircraft;
	public bool beingDestroyed;
	public Transform explosion;
	
	/// <summary>
	/// Rotation at the previous roll sample, used to measure the yaw change per frame.
	/// </summary>
	private Quaternion lastRotation;
	/// <summary>
	/// Set once two seconds have passed since takeoff while pitch control is active. Cleared when
	/// the aircraft is grounded and almost stopped.
	/// </summary>
	private bool inflight;
	/// <summary>
	/// Time.time when the latest takeoff began. For the first two seconds after it, pitch follows a
	/// scripted climb.
	/// </summary>
	private float takeOffTime;
	private float bailOutTime;
	private float groundedTime;
	
	/// <summary>
	/// Velocity snapshot. It is put back on bail-out so the aircraft keeps its momentum once the
	/// rigidbody is non-kinematic again.
	/// </summary>
	Vector3 lastVelocity;
	/// <summary>
	/// Buffered pitch (X) and yaw (Y) mouse input in degrees, spent a little at a time by
	/// fixedUpdateOperator.
	/// </summary>
	float rotateX;
	float rotateY;
	
	/// <summary>
	/// Roll rate in degrees per second, chosen when a stall starts: 60 to 119, with a random sign.
	/// </summary>
	float randomStallingRoll;
	
	AudioSource m_audio;
	/// <summary>
	/// Caches the transform on every build, but a server returns right after. Cockpit renderers,
	/// engine particles, gear visuals and audio are set up only on clients. Starting lowerGears
	/// shows the gear-down mesh and enables the wheel colliders half a second later.
	/// </summary>
	public virtual void Awake () {
		
		theTransform = transform;
		
		if(NetworkFunctions.network.isServer)
			return;
		
		if(cockpitView != null)
		cockpitRenderer = cockpitView.GetComponentsInChildren<MeshRenderer>(true);
		
		if(engineFX != null)
			engineFXArray = engineFX.GetComponentsInChildren<ParticleSystem>(true);
		
		StartCoroutine(lowerGears());
		switchCockpitView(false);
		playEngineFX(false);

		m_audio = GetComponent<AudioSource>();
	}
	/// <summary>
	/// Does work only after a bail-out; normal flight is handled in fixedUpdateOperator.
	/// </summary>
	public virtual void FixedUpdate() {
		
		if(bailOut){
			// spinOut eases toward 360 degrees per second over a few seconds. It spins the body
			// about its forward axis while the aircraft turns toward pitch 90 (nose straight down)
			// and is pushed forward.
			spinOut = Mathf.Lerp(spinOut, 360f, Time.deltaTime/3f);
			
			aircraftBody.transform.Rotate(Time.deltaTime*spinOut*Vector3.forward);
			theTransform.rotation = Quaternion.Lerp(theTransform.rotation, Quaternion.Euler(90, 0, 0), (Time.deltaTime/3f));
			
			theRigidbody.AddRelativeForce(0, 0, 75000f);
			
			// OnDeactivate may already have made the rigidbody kinematic. If so, it is released
			// with the last recorded velocity so the fall continues.
			if(theRigidbody.isKinematic){			
				theRigidbody.isKinematic = false;
				
				theRigidbody.Sleep();
				theRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		
				theRigidbody.velocity = lastVelocity;
			}
			
			// Crashes are handled in OnCollisionEnter; this timeout removes an aircraft that has
			// hit nothing after 30 seconds.
			if(Time.time-bailOutTime > 30f)
				destroyLocally();
		}
	}
	
	public virtual void OnVisibleChanged (bool visible) {}
	public virtual void OnVisibleUpdate () {}
	/// <summary>
	/// Caches components and starts disabled; OnEnter enables the component when a local driver
	/// boards. Interpolation smooths the drawn pose between physics steps.
	/// </summary>
	public virtual void OnInitialize () {
		operableObject = (OperableController)GetComponent(typeof(OperableController));
		theRigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
		theRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		this.enabled = false;
	}
	
	/// <summary>
	/// flyTowards starts at the current rotation so the first slerp does not snap the aircraft.
	/// </summary>
	public virtual void OnActivate (OperableController o){
		operableObject = o;
		cam = CameraControllerScript.theInstance.transform;
		
		flyTowards = theTransform.rotation;
		inflight = false;
	}

	/// <summary>
	/// Cuts throttle and makes the rigidbody kinematic. Only below a speed of 0.15 is the component
	/// shut down fully, with audio, gear sound and contrails stopped. Otherwise operableObject and
	/// enabled keep their values.
	/// </summary>
	public virtual void OnDeactivate (){
		
		playEngineFX(false);
		
		verticalThrottle = 0;
		horizThrottle = 0;
		
		theRigidbody.isKinematic = true;
		
		if(theRigidbody.velocity.magnitude < 0.15f){
			operableObject = null;
			this.enabled = false;
			
			m_audio.Stop();
			
			gearSFX.Stop();
			
			for(int i = 0; i < contrails.Length; i++)
				contrails[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// Only a local driver starts the aircraft. This sets the grounded state, releases a kinematic
	/// rigidbody, zeroes throttle and speed, marks the gear as down, and starts the engine effects
	/// and audio.
	/// </summary>
	public virtual void OnEnter (OperableSeat seat, bool isMine){
		
		if(seat.type == SeatType.Driver){
			
			if(isMine){	
				setGroundedState();
				
				if(theRigidbody.isKinematic){			
					theRigidbody.isKinematic = false;
					
					theRigidbody.Sleep();
					theRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
				}
				
				airspeed = 0;
				horizThrottle = 0;
				
				gearBusy = false;
				// Marking the gear as down lets the next gear check raise it, with its sound, once
				// the aircraft climbs above landingGearDistance.
				landingGearsUp = false;
				
				playEngineFX(true);
				this.enabled = true;

				m_audio.Play();
			}
		}
		
		else if(seat.type == SeatType.Gunner){
			
		}
	}
	
	/// <summary>
	/// A driver bail-out hands the aircraft to the bail-out path in FixedUpdate: it stays enabled
	/// and non-kinematic and keeps its last velocity. A normal exit goes through OnDeactivate
	/// instead.
	/// </summary>
	public virtual void OnExit (OperableSeat s, bool isMine, bool driverBail){
		if(s.type == SeatType.Driver){
			if(driverBail){
				
				bailOutTime = Time.time;
				
				bailOut = true;
				
				// Passes the aircraft transform and layer 9 to
				// RCUtils.setLayerRecursivelyNotRaycast.
				ejectPlayer();
				
				switchCockpitView(false);
				
				theRigidbody.isKinematic = false;
				theRigidbody.Sleep();
				theRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
				
				this.enabled = true;
				
				theRigidbody.velocity = lastVelocity;
				
				theRigidbody.WakeUp();
			}
			else{
				OnDeactivate();
				
				switchCockpitView(false);
			}
		} 
	}
	/// <summary>
	/// Resets flight state for taxiing. It clears vertical thrust, the buffered mouse input and
	/// takeOffTime, so the scripted climb window measured from takeOffTime is not entered.
	/// </summary>
	public virtual void setGroundedState (){
		grounded =true;
		inflight=false;
		
		verticalThrottle=0;
		
		takeOffTime=0;
		
		rotateX = 0f;
		rotateY = 0f;
		
		if(intake!=null){
		initialEngineAngle = engine.localRotation.x;
		
		initialIntakeAngle = intake.localRotation.x;
		}
			
	}
	public virtual void ejectPlayer (){
		RCUtils.setLayerRecursivelyNotRaycast(theTransform, 9);
	}
	public virtual bool allowExit (OperableSeat seat){
		return true;
	}

	/// <summary>
	/// Physics step for the driver seat; other seats do nothing here. The order matters: buffer
	/// mouse input, set throttle and brake, update the stall state, apply VTOL forces, edit
	/// flyTowards for yaw and pitch, run either ground or air forces, and finally damp drift in
	/// local space.
	/// </summary>
	public virtual void fixedUpdateOperator  (OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot) {

		if(seat.type == SeatType.Driver){
	
			airspeed = theRigidbody.velocity.magnitude;
			
			// AimV feeds pitch and AimH feeds yaw.
			float inputObject = InputMapper.GetAxis("AimV") * GameSettingsController.mouseSensitivity;
			float inputController = InputMapper.GetAxis("AimH") * GameSettingsController.mouseSensitivity;
			
			if(GameSettingsController.inverseFlight)
				inputObject = inputObject * -1;
			// Each buffer decays toward zero and is dropped when the input reverses direction, so
			// a turn back responds at once instead of first using up the old opposite input.
			rotateX = Mathf.Lerp(rotateX, 0, Time.deltaTime*0.5f);
			if((rotateX < 0 && inputObject > 0) || (inputObject < 0 && rotateX > 0))
				rotateX = 0;
			rotateX += inputObject;
				
			rotateY = Mathf.Lerp(rotateY, 0, Time.deltaTime*0.5f);
			if((rotateY < 0 && inputController > 0) || (inputController < 0 && rotateY > 0))
				rotateY = 0;
			rotateY += inputController;
			
			float tmpInputObject = rotateX;
			float tmpInputController = rotateY;
			
			// Only part of each buffer is spent per step. For example, mouseTurnSpeed 60,
			// deltaTime 0.02 and airspeed at half of maxAirspeed allow at most 0.6 degrees; the
			// rest stays for later steps. At zero airspeed nothing is spent.
			float clampMultiplier = Mathf.Clamp(airspeed/maxAirspeed, 0, 1f);
			tmpInputObject = Mathf.Clamp(rotateX, -mouseTurnSpeed * Time.deltaTime * clampMultiplier, mouseTurnSpeed * Time.deltaTime * clampMultiplier);
			tmpInputController = Mathf.Clamp(rotateY, -mouseTurnSpeed * Time.deltaTime * clampMultiplier, mouseTurnSpeed * Time.deltaTime * clampMultiplier);
			
			rotateX-=tmpInputObject;
			rotateY-=tmpInputController;
			
			// Horizontal thrust control
			if(InputMapper.GetAxis("Move") > 0)
				horizThrottle += InputMapper.GetAxis("Move")/accelRate;
			
			// Outside VTOL, with no Move input, the throttle settles toward 25, half of
			// horizThrottleMax.
			if(!inVTOL){
				if(InputMapper.GetAxis("Move") == 0)
					horizThrottle=Mathf.Lerp(horizThrottle, horizThrottleMax/2, Time.deltaTime);
			}
			
			if(horizThrottle > horizThrottleMax)
				horizThrottle = horizThrottleMax;
			
			if(horizThrottle < horizThrottleMin)
				horizThrottle = horizThrottleMin;
					
			
			if(InputMapper.GetAxis("Move") < 0)
				airBrake = InputMapper.GetAxis("Move")/decelRate;
			else
				airBrake=0;
			
			// Braking lowers the throttle by the brake amount after the clamp, so it can stay
			// below zero until the next step clamps it.
			if(airBrake < 0)
				horizThrottle += airBrake;
			
			// Lift grows with the log of speed. For example, airspeed 40 gives ln(200) ≈ 5.3,
			// which is then capped at liftMax.
			lift = Mathf.Log(5*airspeed);
			
			if(!inVTOL){
				// A stall starts only in flight, below stallSpeed, with the gear up. Lift becomes
				// -4 times its value for this step, and a random roll rate and direction are
				// chosen.
				if(airspeed < stallSpeed && inflight){
					if(!stalling){
						if(landingGearsUp){
							lift *= -4f;
							stalling = true;
							randomStallingRoll = UnityEngine.Random.Range(60,120);
							if(Mathf.Round(UnityEngine.Random.value) == 0)
								randomStallingRoll *= -1;
						}
					}
				}else{
					// Recovery needs horizontal speed above stallSpeed, compared squared to avoid
					// a square root, or the gear lowered.
					if(stalling){
						Vector3 velocity = theRigidbody.velocity;
						velocity.y = 0;
						if(!landingGearsUp || velocity.sqrMagnitude > stallSpeed*stallSpeed)
							stalling = false;
					}
				}
			}else{
				stalling = false;
			}
			
			if(lift >= liftMax)
				lift = liftMax;
			
			if(verticalTakeoff){
			
				// Force that exactly cancels gravity for this mass, used for hovering.
				float extraUpwardsForce = theRigidbody.mass * Mathf.Abs(Physics.gravity.y);

				// VTOL control
				bool liftEnabled=false;
				
				// Any non-zero vertical throttle puts the aircraft into VTOL mode for this step.
				if(verticalThrottle != 0 || liftEnabled){
					inVTOL=true;
				}else{
					inVTOL=false;
				}
				
				if(verticalThrottle > verticalThrottleMax)
					verticalThrottle = verticalThrottleMax;
				
				if(verticalThrottle < verticalThrottleMin)
					verticalThrottle = verticalThrottleMin;
				
				theRigidbody.AddForce(0, elevationSpeedMultiple*verticalThrottle, 0f);
				
				// If engine power is above 0 and airspeed is above takeoff speed
				if(horizThrottle > 0 && airspeed > takeoffSpeed)
					verticalThrottle =
						Mathf.Lerp(verticalThrottle, 0, horizThrottle);
				
				if(engineAnimation)
					engineAnimation.zeroToOne(InputMapper.GetAxis("Move"));
				
				if(intakeAnimation)
					intakeAnimation.zeroToOne(InputMapper.GetAxis("Move"));
				
				// Jump sets the vertical demand and Crouch then subtracts from it. With neither
				// held, it decays toward zero.
				if(InputMapper.GetButton("Jump"))
					verticalThrottle = InputMapper.GetAxis("Jump") * ascentSpeed;
				
				if(InputMapper.GetButton("Crouch"))
					verticalThrottle -= InputMapper.GetAxis("Crouch") * descentSpeed;
				
				if(!InputMapper.GetButton("Jump") && !InputMapper.GetButton("Crouch"))
					verticalThrottle = Mathf.Lerp(verticalThrottle, 0, Time.deltaTime);
				
				// Hover: when airborne with little vertical and forward throttle, gravity is
				// cancelled so the aircraft holds its height.
				if(!grounded && verticalThrottle < 1f && horizThrottle < 1f){
					theRigidbody.AddForce(0, extraUpwardsForce, 0);
					liftEnabled=true;
				}
				
				// In VTOL, target pitch is limited to -45..30 degrees. DeltaAngle first maps a
				// value such as 350 to -10 before the clamp.
				if(inVTOL){
					Vector3 rotation = flyTowards.eulerAngles;
					flyTowards = Quaternion.Euler(Mathf.Clamp(Mathf.DeltaAngle(0, rotation.x), -45, 30), rotation.y, rotation.z);
				}
			}
			
			// Horizontal Yaw Control
			if(inflight && !grounded && !stalling){

				// Yaw changes only in flight, and is halved below takeoffSpeed.
				if(airspeed < takeoffSpeed)
					tmpInputController = tmpInputController*0.5f;

				flyTowards = flyTowards * Quaternion.Euler(0, tmpInputController, 0);
			}
			
			// Pitch rotations
			if((horizThrottle > 0 && airspeed > takeoffSpeed) || (inflight && !stalling)){
				
				// Scripted climb for two seconds after takeoff. In the first second the nose rises
				// at 2 degrees per second. From 1 to 2 seconds the sine term eases the rate from
				// 20 degrees per second down to 0; at 1.5 s, sin 45° ≈ 0.71 gives about 5.9.
				if(Time.time-takeOffTime < 2){

					if(Time.time-takeOffTime<1.0f)
						tmpInputObject = -2*Time.smoothDeltaTime;
					else{
						tmpInputObject = 90 - 90.0f*(2-(Time.time-takeOffTime));
						tmpInputObject = 20*Mathf.Sin(Mathf.Deg2Rad*tmpInputObject); 
						tmpInputObject = -(20-tmpInputObject)*Time.smoothDeltaTime;
					}
					flyTowards = flyTowards * Quaternion.Euler(tmpInputObject, 0, 0);
					
				} else {
					// After the scripted climb the aircraft counts as in flight, and the buffered
					// pitch applies with its sign flipped, so a positive value raises the nose.
					inflight = true;
					
					flyTowards = flyTowards * Quaternion.Euler(-tmpInputObject, 0, 0);
				}
			}else{
				// On the ground below takeoff speed, the target pitch is pulled back toward level.
				if(!inflight){
				Vector3 rotation = flyTowards.eulerAngles;
				flyTowards = Quaternion.Euler(Mathf.LerpAngle(rotation.x, 0, Time.deltaTime*45), rotation.y, rotation.z);
				}
			}
			
			if(grounded && airspeed < 0.1f)
				inflight = false;

			lastYInput=tmpInputController;
			lastXInput=tmpInputObject;

			Vector3 tempRotation;
			float tempX;
			Vector3 temp;
			float tmpVelocity;
			Vector3 tempVector;

			float diveRecovery;
			float rollSpread;
			float thrust;
			float forwardThrust;
			
			// If aircraft is on ground
			if(grounded){
				// Rotation is frozen on the ground so physics cannot tip the aircraft; the slerp
				// below sets the rotation directly.
				if(theRigidbody.freezeRotation == false)
					theRigidbody.freezeRotation = true;
				
				// Taxi movement
				horizThrottle = InputMapper.GetAxis("Move");
				
				// Ground steering needs Move beyond 0.1. The yaw direction flips when reversing.
				if(Mathf.Abs(horizThrottle) > 0.1f && Mathf.Abs(InputMapper.GetAxis("Strafe")) > 0){
					if(horizThrottle > 0)
						flyTowards = flyTowards * Quaternion.Euler(0, InputMapper.GetAxis("Strafe") * Time.deltaTime*15f, 0);
					else
						flyTowards = flyTowards * Quaternion.Euler(0, -InputMapper.GetAxis("Strafe") * Time.deltaTime*15f, 0);
				}
				
				// Covers half of the remaining rotation toward the target each physics step.
				theRigidbody.rotation = Quaternion.Slerp(theRigidbody.rotation, flyTowards, 0.5f);
				
				// If we are moving forwards on ground
				if(InputMapper.GetAxis("Move") > 0)
					theRigidbody.AddRelativeForce(Vector3.forward * (horizThrottle*taxiSpeed)); 
				
				// If we are moving backwards on ground
				if(InputMapper.GetAxis("Move") < 0)
					theRigidbody.AddRelativeForce(Vector3.forward * (horizThrottle*(0.5f*taxiSpeed))); 
				
				// If our speed exceeds takeoff speed
				if(airspeed >= takeoffSpeed && Time.time > takeOffTime+3f){
					// takeOffTime also acts as a three-second guard, so the coroutine is not
					// restarted every step while speed stays above takeoffSpeed.
					takeOffTime = Time.time;
					StartCoroutine(takeoff());	
				}
				
			} else {
				
				// Once in the air with throttle, rotation is unfrozen so forces can turn the body.
				if(horizThrottle > 0 && theRigidbody.freezeRotation == true)
					theRigidbody.freezeRotation = false;
				
				thrust = 0;
				
				// Any steering input pushes the start of auto-levelling back by levelDelay.
				if(InputMapper.GetAxis("Strafe") != 0 || InputMapper.GetAxis("AimV") != 0 || InputMapper.GetAxis("AimH") != 0)
					inputTime = Time.time + levelDelay;
				
				// Level flight once we are flying at low speed(Vertical TakeOff and Landing)
				if(horizThrottle > 0 && airspeed < takeoffSpeed*0.5f){
					// At low speed with throttle, the target roll returns to 0 at 45 degrees per
					// second.
					tempRotation = flyTowards.eulerAngles;
					flyTowards = Quaternion.Euler(tempRotation.x, tempRotation.y, Mathf.MoveTowardsAngle(tempRotation.z, 0, Time.smoothDeltaTime*45f));
				}else{
					
					if(Mathf.Abs(InputMapper.GetAxis("Strafe")) > 0){
						// Strafe rolls both the target and the body directly, at rollSpeed degrees
						// per second.
						flyTowards = flyTowards * Quaternion.Euler(0, 0, -InputMapper.GetAxis("Strafe") * rollSpeed * Time.deltaTime);
						theRigidbody.rotation = theRigidbody.rotation * Quaternion.Euler(0, 0, -InputMapper.GetAxis("Strafe") * rollSpeed * Time.deltaTime);
					}
					else if(!stalling){
						if(inputTime < Time.time){
							// Auto-levelling applies only while the nose is within 30 degrees of
							// the horizon (the dot product with up and with down both below 0.5),
							// so steep climbs and dives keep their roll.
							if(Vector3.Dot(flyTowards * Vector3.forward, Vector3.up) < 0.5f  && Vector3.Dot(flyTowards * Vector3.forward, -Vector3.up) < 0.5f){
								tempRotation = flyTowards.eulerAngles;
								flyTowards = Quaternion.Euler(tempRotation.x, tempRotation.y, Mathf.MoveTowardsAngle(tempRotation.z, 0, Time.smoothDeltaTime*30f));
							}
						}
					}
				}
				
				tempRotation = Vector3.zero;
				tempX = 0;
				
				// Near the ceiling the nose eases toward 70 degrees down and the roll levels out.
				if(curElevation+1f >= maxElevation){
					
					tempRotation = flyTowards.eulerAngles;
					tempX = Mathf.LerpAngle(tempRotation.x, 70, Time.deltaTime*0.5f);
					
					tmpVelocity = Mathf.MoveTowardsAngle(tempRotation.z, 0, Time.smoothDeltaTime*30f);
					
					flyTowards = Quaternion.Euler(tempX, tempRotation.y, tmpVelocity);
				
				}else if(InputMapper.GetAxis("Move") < 0){

					// With the air brake on outside VTOL, the target pitch eases toward slightly
					// nose-up: -1 with the gear down, -5 with it up.
					if(!inVTOL){
	
						tempRotation = flyTowards.eulerAngles;
						tmpVelocity = tempRotation.z;
						
						// Keep the aircraft straight in the air
						if(Vector3.Dot(flyTowards * Vector3.forward, Vector3.up) < 0.5f  && Vector3.Dot(flyTowards * Vector3.forward, -Vector3.up) < 0.5f)
							tmpVelocity = Mathf.MoveTowardsAngle(tmpVelocity, 0, Time.smoothDeltaTime*45);
						
						// During a stall the nose eases toward 70 degrees down, the body rolls at
						// randomStallingRoll, and vertical speed falls by 3 per second every
						// second.
						if(inflight && stalling){
							
							tempX = Mathf.LerpAngle(tempRotation.x, 70, Time.deltaTime*0.5f);

							tmpVelocity = tempRotation.z + randomStallingRoll * Time.smoothDeltaTime;
							theRigidbody.rotation = theRigidbody.rotation * (Quaternion.Euler(0, 0, randomStallingRoll * Time.smoothDeltaTime));
							
							diveRecovery = theRigidbody.velocity.y - 3*Time.deltaTime;
										
							temp = theRigidbody.velocity;
							temp.y = diveRecovery;
							theRigidbody.velocity = temp;
							
						}else if(!landingGearsUp)
							tempX = Mathf.LerpAngle(tempRotation.x, -1, Time.deltaTime);
						else
							tempX = Mathf.LerpAngle(tempRotation.x, -5, Time.deltaTime*0.5f);

						flyTowards = Quaternion.Euler(tempX, tempRotation.y, tmpVelocity);
					}
						
					thrust = Mathf.Lerp(thrust, liftMultiplier*0.1f, Time.deltaTime*2);
					curRoll = Mathf.LerpAngle(curRoll, 0, Time.deltaTime);
					
				} else {
					
					if(!stalling){
						
						thrust = Mathf.Lerp(thrust, liftMultiplier, Time.deltaTime*2);
						
						// Make aircraft roll like a real aircraft in air
						curRoll = getAngleDifferenceY(theTransform.rotation,lastRotation) / Time.deltaTime * (airspeed/turnRollSpeedRatio);
						lastRotation = theTransform.rotation;
						
					}
					
				}
				
				// Bank is clamped, and the body leans only when the bank is above 0.1 degrees and
				// speed is above 13 (rollSpread > 1). Otherwise it eases back to level.
				if(inflight){
					if(curRoll > maxRollAngle)
						curRoll = maxRollAngle;
					if(curRoll < -maxRollAngle)
						curRoll = -maxRollAngle;
					
					float mSpeed = theRigidbody.velocity.magnitude;
					
					rollSpread = mSpeed/13f;
					
					if(!(Mathf.Abs(curRoll) <= 0.1f || rollSpread <= 1))
						aircraftBody.localRotation = Quaternion.Lerp(aircraftBody.localRotation, Quaternion.Euler(0, 0, curRoll), Time.smoothDeltaTime);
					else
						aircraftBody.localRotation = Quaternion.Lerp(aircraftBody.localRotation, Quaternion.identity, Time.smoothDeltaTime);
				}
				
				// Pitch, Roll and Turn rotations
				if(InputMapper.GetAxis("Move") < 0)
					theRigidbody.rotation = Quaternion.Slerp(theRigidbody.rotation, flyTowards, aircraftTurnSpeed * Time.deltaTime * 0.6f);
				else
					theRigidbody.rotation = Quaternion.Slerp(theRigidbody.rotation, flyTowards, aircraftTurnSpeed * Time.deltaTime);
				
				if(curRoll > 50)
					thrust = Mathf.Lerp(thrust, liftMultiplier/2, Time.deltaTime/2);
				else
					thrust = liftMultiplier;
				
				// Forward force is throttle times flightSpeed, plus the negative air brake times
				// brakeMultiplier.
				forwardThrust = horizThrottle * flightSpeed + airBrake*brakeMultiplier;
				
				// Thrust Clamping
				if(airBrake < 0){
					if(forwardThrust < 40000)
						forwardThrust = 40000f;
				}else{
					if(forwardThrust < 60000)
						forwardThrust = 55000f;
				}
				
				if(curElevation+1f >= maxElevation)
					theRigidbody.AddForce(0, -60000, 0);
				else{
					thrust = liftMultiplier;
					// Lift acts along the aircraft's local up axis, so it tilts with the body when
					// banking or pitching.
					theRigidbody.AddRelativeForce(0, lift*thrust, forwardThrust);
				}

				lastThrust = forwardThrust;
				
				// Drag switches with the gear state, so raising the gear changes top speed and
				// deceleration.
				if(landingGearsUp)
					theRigidbody.drag = planeDrag;
				else
					theRigidbody.drag = gearDrag;
				
				// If we exceed max airspeed, aircraft create contrails
				if(airspeed > maxAirspeed)
					myTrailsOn = true;
				else
					myTrailsOn = false;
				
				// If airspeed exceeds 30, the wind effect is played
				if(airspeed > 30)
					myWindOn = true;
				else
					myWindOn = false;
			}
			
			// Velocity is converted to local space, its sideways and local-vertical parts are
			// damped toward zero, and then the world vertical speed from before damping is
			// restored. The aircraft slides along its nose without gravity or lift being
			// cancelled.
			lastVelocity = theRigidbody.velocity;
			
			// Remove unwanted velocities
			tempVector = theTransform.InverseTransformDirection(theRigidbody.velocity);
	        tempVector.x = Mathf.Lerp(tempVector.x, 0, Time.deltaTime*2);
	        tempVector.y = Mathf.Lerp(tempVector.y, 0, Time.deltaTime*2);
	    
	    	theRigidbody.velocity = theTransform.TransformDirection(tempVector);
			
			tmpVelocity = lastVelocity.y;
			tempVector = theRigidbody.velocity;
			tempVector.y = tmpVelocity;
			theRigidbody.velocity = tempVector;

			lastVelocity = theRigidbody.velocity;
		}
	}

	/// <summary>
	/// Per-frame step. For the driver it runs the mechanics (sound, contrails, gear check, weapon
	/// spread) and then picks the cockpit or exterior view.
	/// </summary>
	public virtual void updateOperator (OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot) {
		// Here we are going to check if we are a pilot so that we update the mechanics of the craft. Mechanics include audio, contrails, landing gear etc.
		if(seat.type == SeatType.Driver){
			updateMechanics();
			
			// The cockpit view is used in the primary camera position, or when the seat has no
			// secondary position.
			if(isCameraPrimaryPosition || !seat.secondaryPosition)
				isCockpitView = true;
			else if(seat.secondaryPosition)
				isCockpitView = false;
			
			switchCockpitView(isCockpitView);
		
		//If we are a gunner, this code will execute.
		} else if(seat.type == SeatType.Gunner){
			
		}
	}
	
	/// <summary>
	/// Draws two reticles along the gun line, at half and at full operableObject.currentTargetZ.
	/// The first is drawn at half the texture size and the second at a quarter. The second turns
	/// red for 0.2 s after a hit marker.
	/// </summary>
	public virtual void OnOperatorGUI (OperableSeat seat, bool isCameraPrimaryPosition){
		
		
		int width=0;
		int height = 0;
		
		int numOfReticles = 2;
		float drawAmountPerReticle=0;
		Vector3 drawWithIndicator = Vector3.zero;
		
		for(int i=1;i<=numOfReticles;i++){
			
			drawAmountPerReticle = (1f*i)/(numOfReticles);
			
			// Drawn only during Repaint, and only for points in front of the camera, because
			// points behind it still project to screen coordinates.
			if(Event.current.type == EventType.Repaint){
				
				drawWithIndicator = primaryWeaponTip.TransformPoint(Vector3.forward * (operableObject.currentTargetZ * drawAmountPerReticle));
				reticlePosition = CameraControllerScript.theInstance.mainCamera.WorldToScreenPoint(drawWithIndicator);
					
				if(cam.InverseTransformPoint(drawWithIndicator).z >0){
						
					width = (int) (reticleGraphics.width/i * 0.5f);
					height =(int) (reticleGraphics.height/i*0.5f);
					
					if(i==numOfReticles && Time.time-seat.playerController.hitMarkerTime < 0.2f)
						GUI.color = Color.red;
						
					// Screen y is flipped because GUI coordinates start at the top, while
					// WorldToScreenPoint measures from the bottom.
					GUI.DrawTexture(new Rect(reticlePosition.x-(width/2), Screen.height-reticlePosition.y - height/2, width, height), reticleGraphics);
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the seat's visuals from network data. For the driver, bank is recomputed from the
	/// synced rotation change, and the gear visuals follow speed, raised above 13. For a gunner,
	/// the barrel turns toward the synced target point.
	/// </summary>
	public virtual void updateNetworkOperator (OperableSeat seat, Vector3 targetPosition, Quaternion targetRotation, Vector3 velocity, bool isCameraPrimaryPosition, Vector3 targetPoint) {
		if(seat.type == SeatType.Driver){
		
			updateWeaponSpread();
			updateContrails(myTrailsOn);
			
			curRoll = getAngleDifferenceY(theTransform.rotation,lastRotation) / Time.deltaTime * (airspeed/turnRollSpeedRatio);
			lastRotation = transform.rotation;
			
			if(curRoll > maxRollAngle)
				curRoll = maxRollAngle;
			if(curRoll < -maxRollAngle)
				curRoll = -maxRollAngle;
			
			float mSpeed = velocity.magnitude;
			
			float rollSpread = mSpeed/13f;
			
			if(!(Mathf.Abs(curRoll) <= 0.1f || rollSpread <= 1))
				aircraftBody.localRotation = Quaternion.Lerp(aircraftBody.localRotation, Quaternion.Euler(0, 0, curRoll), Time.smoothDeltaTime);
			else
				aircraftBody.localRotation = Quaternion.Lerp(aircraftBody.localRotation, Quaternion.identity, Time.smoothDeltaTime);
			
			if(rollSpread > 1)
				StartCoroutine(raiseGears());
			else
				StartCoroutine(lowerGears());
			
			lastVelocity = velocity;
		} else if(seat.type == SeatType.Gunner){
			updatePrimaryWeapon(seat.playerController.networkPlayerScript.currentTargetPoint);
		}
	}
	
	/// <summary>
	/// Both sides must write or read in the same order: position (passed deltaID), rotation,
	/// grounded, then contrails and gear on slow sync, then the turret aim with deltaID+1. On read,
	/// the server applies the pose directly, while clients hand it to the OperableController.
	/// Returns false when a position or aim serialize fails.
	/// </summary>
	public virtual bool OnSerializeOperable (OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID) {
		// After a bail-out nothing is synced.
		if(bailOut)
			return false;
		
		if(seat.type == SeatType.Driver){
			
			Vector3 processedPosition = Vector3.zero;
			Quaternion processedRotation = Quaternion.identity;
			bool tmpContrails = false;
			bool tmpLandingGear = false;
			bool tmpGrounded = false;
			
			if(stream.isWriting){
				processedPosition = theTransform.position;
				processedRotation = theTransform.rotation;
				tmpContrails = myTrailsOn;
				tmpLandingGear = landingGearsUp;
				tmpGrounded = grounded;
			}
			if(!stream.Serialize(ref processedPosition, deltaID)) return false;
			stream.Serialize(ref processedRotation);
			stream.Serialize(ref tmpGrounded);
			
			if(slowSync){
				stream.Serialize(ref tmpContrails);
				stream.Serialize(ref tmpLandingGear);
			}
			
			if(stream.isReading){
				
				if(slowSync){
					myTrailsOn = tmpContrails;
					landingGearsUp = tmpLandingGear;
				}
				
				if(NetworkFunctions.network.isServer){
					theTransform.position = processedPosition;
					theTransform.rotation = processedRotation;
					grounded = tmpGrounded;
				}
				else{
					o.setTargetPosition(processedPosition, info);
					o.setTargetRotation(processedRotation, info);
				}
			}
			if(!SerializeTurret(o, seat, stream, info, slowSync, deltaID+1)) return false;
		}
		
		if(seat.type == SeatType.Gunner){
			if(!SerializeTurret(o, seat, stream, info, slowSync, deltaID+1)) return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Syncs the seat's aim point. The server stores it as targetPoint; clients pass it to the
	/// network player script and to gunPoint.
	/// </summary>
	public virtual bool SerializeTurret(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID){
		
		Vector3 processedGunPoint = Vector3.zero;
		if(stream.isWriting)
			processedGunPoint = seat.playerController.targetPoint;
		if(!stream.Serialize(ref processedGunPoint, deltaID)) return false;
		if(stream.isReading){
			if(NetworkFunctions.network.isServer){	
				seat.playerController.targetPoint = processedGunPoint;
			} else {
				seat.playerController.networkPlayerScript.syncNetwork_TargetPoint(processedGunPoint, info);
				seat.playerController.gunPoint = processedGunPoint;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Swaps between the cockpit meshes and the exterior meshes. Going to exterior view re-runs the
	/// gear coroutine that matches landingGearsUp, so the right landed or raised mesh shows, and
	/// re-enables aircraftRenderer[2].
	/// </summary>
	public virtual void switchCockpitView (bool isCockpitView){
		
		// Aircraft without a cockpitView skip this; cockpitRenderer is filled only when
		// cockpitView exists.
		if(!cockpitView)
			return;
		
		if(isCockpitView){
			
			for(int i=0;i<cockpitRenderer.Length;i++)
				cockpitRenderer[i].enabled=true;
			for(int i=0;i<aircraftRenderer.Length;i++)
				aircraftRenderer[i].enabled=false;
		} else {
			for(int i=0;i<cockpitRenderer.Length;i++)
				cockpitRenderer[i].enabled=false;
			
			if(landingGearsUp)
				StartCoroutine(raiseGears());
			else
				StartCoroutine(lowerGears());
			
			aircraftRenderer[2].enabled=true;
		}
	}
	
	/// <summary>
	/// Does nothing on a server or on an aircraft without engineFX, because only Awake on a client
	/// fills the array.
	/// </summary>
	public virtual void playEngineFX (bool play){
		if(engineFXArray == null)
			return;
		if(play){
			foreach(ParticleSystem system in engineFXArray)
				system.Play(true);
		}else{
			foreach(ParticleSystem system in engineFXArray)
				system.Stop(true);
		}
		
	}
    
	public virtual void updateStats(OperableData data){}
	
	/// <summary>
	/// Sends OnDeath with -1 to the components on this object, then destroys it.
	/// </summary>
	public virtual void destroyLocally (){
		
		SendMessage("OnDeath", -1);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Spawns the wreck from the pool at the current pose and passes it the velocity.
	/// </summary>
	public virtual void OnDestruct (Vector3 velocity){
		if(destroyedAircraft){
			VehicleExplosionScript vehicleExplosionScript = DynamicObjectPooler.SpawnOperableDestroyed(destroyedAircraft, theTransform.position, theTransform.rotation);
			vehicleExplosionScript.doExplosion(velocity);
		}
	}
	
	/// <summary>
	/// Spawns the explosion as a child so it moves with the aircraft. A bailed-out aircraft is
	/// destroyed at once. Otherwise, after half a second, 100000 damage tagged KillZone with the
	/// server id is applied through the OperableController.
	/// </summary>
	public virtual IEnumerator flightCollision  (){
		Transform explode = Instantiate<Transform>(explosion, theTransform.position, theTransform.rotation);
		explode.parent = gameObject.transform;
		beingDestroyed = true;
		
		if(bailOut){
			destroyLocally();
		} else {
			yield return new WaitForSeconds(0.5f);
			operableObject.applyDamage(100000, "KillZone", ClientScript.serverID, 0);
		}
	}
	
	/// <summary>
	/// Sets every contrail object active or inactive and copies the state into myTrailsOn. With no
	/// contrails, the flag is left as it was.
	/// </summary>
	public virtual void updateContrails (bool status){
		if(status){
			for(int i=0;i<contrails.Length;i++){
				contrails[i].SetActive(true);
				myTrailsOn=true;
			}
		} else {
			for(int i=0;i<contrails.Length;i++){
				contrails[i].SetActive(false);
				myTrailsOn=false;
			}
		}
	}
	
	/// <summary>
	/// Raycasts at most once per gearCheckInterval. Height is measured straight down from
	/// aircraftBody, up to maxElevation; while grounded, the hit distance is used even without a
	/// hit, giving 0 from a fresh RaycastHit. Crossing landingGearDistance starts the raise or
	/// lower coroutine once, plays the gear sound and flips landingGearsUp.
	/// </summary>
	public virtual void updateLandingGear (){
	
		// Inverting the mask makes the ray hit every layer except those in ignorePlayerLayer.
		int layerMask = ~ignorePlayerLayer.value;
		
		if(Time.time>distChkTime){
			RaycastHit hit = new RaycastHit();
			// This function checks the distance of the planes body from the ground.
			// If it is below a specified value, the landing gears are lowered, otherwise they are raised.
			if(Physics.Raycast(aircraftBody.position, -Vector3.up, out hit, maxElevation, layerMask) || grounded == true)
				curElevation = hit.distance;
			else
				curElevation = maxElevation;
			
			
			if(!gearBusy){
				if(curElevation < landingGearDistance){
					if(landingGearsUp){
						StartCoroutine(lowerGears());
						if(!gearSFX.isPlaying)
							gearSFX.Play();
						landingGearsUp = false;
					}
				} else {
					if(!landingGearsUp){
						StartCoroutine(raiseGears());
						if(!gearSFX.isPlaying)
							gearSFX.Play();
						landingGearsUp = true;
					}
				}
			}
			
			gearBusy = false;
			distChkTime = Time.time+gearCheckInterval;
		}
	}
	
	/// <summary>
	/// Hides every renderer under aircraftRenderer[0], that object included, and shows
	/// aircraftRenderer[1] at once. The wheel colliders are turned off half a second later.
	/// </summary>
	public virtual IEnumerator raiseGears(){
		
		MeshRenderer[] landedRenderer = null;
		landedRenderer = aircraftRenderer[0].transform.GetComponentsInChildren<MeshRenderer>(true);
		
		foreach(MeshRenderer _renderer in landedRenderer)
			_renderer.enabled = false;
		aircraftRenderer[1].enabled = true;
		
		yield return new WaitForSeconds(0.5f);
		
		foreach(Collider _collider in wheelColliders)
			_collider.enabled = false;
	}
	
	/// <summary>
	/// Re-enables only the top renderer of [0], not its children, and skips colliders that are null
	/// or destroyed.
	/// </summary>
	public virtual IEnumerator lowerGears (){
		aircraftRenderer[0].enabled = true;
		aircraftRenderer[1].enabled = false;
		
		yield return new WaitForSeconds(0.5f);
		
		foreach(Collider _collider in wheelColliders)
			if(_collider)
				_collider.enabled = true;
	}
	
	/// <summary>
	/// Crash handling runs only while airborne, and on the driver's own machine or, after a
	/// bail-out, on any machine. Wheel contacts, projectiles and objects with a PlayerController
	/// parent never crash the aircraft. Any other hit faster than crashForce, or any hit after a
	/// bail-out, starts flightCollision.
	/// </summary>
	public virtual void OnCollisionEnter (Collision collision){
		if(!operableObject || grounded)
			return;
		
		if(!bailOut)
			if(!operableObject.driverSeat || !operableObject.driverSeat.playerController || !operableObject.driverSeat.playerController.networkPlayerScript.isMine())
				return;
		
		foreach(ContactPoint contact in collision.contacts){
			if(contact.thisCollider.name == "wheel_Collider" || contact.otherCollider.name == "wheel_Collider")
				return;
		}
		
		if(!collision.gameObject.CompareTag("Projectile") && collision.gameObject.layer != ~ignorePlayerLayer.value){
			// If crash force exceeds the max crash force defined in this script, or if player has bailed out, then run function to instantiate explosion to destroy craft completely.
			if(collision.relativeVelocity.magnitude>crashForce || bailOut){
				LogMgr.Log("Crash force: "+collision.relativeVelocity.magnitude);
				
				PlayerController _playerController = RCUtils.findPlayerControllerParent(collision.transform);
				if(!_playerController)
					StartCoroutine(flightCollision());
			}  
		}
	}
	
	/// <summary>
	/// Ongoing contact while airborne returns the aircraft to the grounded state, zeroing vertical
	/// speed and freezing rotation. While grounded, it only moves groundedTime one second ahead.
	/// Each call also returns the target roll toward 0 at 90 degrees per second.
	/// </summary>
	public virtual void OnCollisionStay (Collision other){
		if(!operableObject)
			return;
		
		if(Time.time > groundedTime){
			
				if(grounded == false){
					setGroundedState();
					
					Vector3 velocity = theRigidbody.velocity;
					velocity.y = 0;
					theRigidbody.velocity = velocity;
					theRigidbody.freezeRotation = true;
				}
				else
					groundedTime = Time.time + 1;
		}
		
			Vector3 tempRotation = flyTowards.eulerAngles;	
			flyTowards = Quaternion.Euler(tempRotation.x, tempRotation.y, Mathf.MoveTowardsAngle(tempRotation.z, 0, Time.smoothDeltaTime*90));
	}
	
	// Lets define whats excuted in this script's updateMechanics space. Basically used for pilot operators.
	public virtual void updateMechanics(){
		updateSFX(myWindOn, gearSoundOn);
		updateContrails(myTrailsOn);
		updateLandingGear();
		updateWeaponSpread();
	}
	
	/// <summary>
	/// Stops at once if throttle is under 1 or the air brake is positive. Past the cooldown, for
	/// two seconds it turns any downward velocity into 0.5 upward, lifts the body 0.5 units per
	/// second and raises the nose 15 degrees per second. After three more seconds, takeoff is
	/// allowed again one second later.
	/// </summary>
	public virtual IEnumerator takeoff(){
		
		if(horizThrottle < 1 || airBrake > 0)
			yield break;
			
		float takeOffTime = Time.time + 2;
		
		if(takeOffCooldown < Time.time){
				
				if(grounded){
					
					grounded = false;

					theRigidbody.freezeRotation = false;
				}
				
				while(takeOffTime>Time.time){
						
					if(theRigidbody.velocity.y<0){

						float tempVelocityIndicator = 0.5f;
					
						Vector3 temp=theRigidbody.velocity;
						temp.y=tempVelocityIndicator;
					
						theRigidbody.velocity = temp;
					}
					
					float tempHeightChange = 0;
					
					float tempPosition = theRigidbody.position.y + tempHeightChange + 0.5f * Time.deltaTime;
					
					Vector3 tempVector = theRigidbody.position;
					tempVector.y = tempPosition;
					theRigidbody.position = tempVector;
					
					theRigidbody.rotation *= Quaternion.Euler((-15*Time.deltaTime), 0, 0);
					
					yield return null;
				}
			
				yield return new WaitForSeconds(3f);
				takeOffCooldown = Time.time+1f;
		
		}
	}
	
	/// <summary>
	/// Cross-fades over one second to rollLeft for "left", and to rollRight for any other string.
	/// </summary>
	public virtual void doABarrelRoll (string dir){
		
		barrelRoll = true;
	
			if(dir=="left"){
				barrelRollAnimations.CrossFade("rollLeft", 1.0f);
				barrelRoll=false;
			} else {
				barrelRollAnimations.CrossFade("rollRight", 1.0f);
				barrelRoll=false;
			}
	}
	
	/// <summary>
	/// Only the gear sound is handled, and the parameters are not read. While gearBusy, it starts
	/// gearSFX once and latches gearSoundOn.
	/// </summary>
	public virtual void updateSFX(bool wind, bool gear){
		
		if(gearBusy){
			if(gearSFX!=null){
				if(!gearSoundOn && !gearSFX.isPlaying)
					gearSFX.Play();
				
				gearSoundOn = true;
			}
		}
	}
	
	/// <summary>
	/// While the first seat fires its primary weapon and is not reloading, the weapon tip turns by
	/// a random pitch and yaw within ±weaponSpread degrees.
	/// </summary>
	public virtual void updateWeaponSpread(){
		float spreadTime = 0;
		if(operableObject.seats[0] != null){
			if(operableObject.seats[0].playerController.isFiringPrimary && !weaponsController.isReloadingPrimary()){
				if(Time.time>spreadTime){
					primaryWeaponTip.localRotation = 
						Quaternion.Euler(UnityEngine.Random.Range(-weaponSpread, weaponSpread), 
								UnityEngine.Random.Range(-weaponSpread, weaponSpread),
								0);
				}
			}
			spreadTime=Time.time+0.1f;
		}
	}
	
	public virtual void resetWeaponSpread(){
		
	}
	
	/// <summary>
	/// Points the barrel at the target, then clamps local yaw to ±90 degrees and local pitch to
	/// -15..90, reading the Euler angles as signed values. For example, a pitch of 340 reads as -20
	/// and is clamped to -15.
	/// </summary>
	public virtual void updatePrimaryWeapon (Vector3 targetPoint){
		primaryWeaponBarrel.LookAt(targetPoint);
		
		float angle = getAngleDifference(0,primaryWeaponBarrel.localRotation.eulerAngles.y);
		
		if(angle < -90){
			primaryWeaponBarrel.localRotation = Quaternion.Euler(primaryWeaponBarrel.localRotation.eulerAngles.x, -90, primaryWeaponBarrel.localRotation.eulerAngles.z);
		} else if(angle > 90){
			primaryWeaponBarrel.localRotation = Quaternion.Euler(primaryWeaponBarrel.localRotation.eulerAngles.x, 90, primaryWeaponBarrel.localRotation.eulerAngles.z);
		}
		
		angle = getAngleDifference(0,primaryWeaponBarrel.localRotation.eulerAngles.x);
		if(angle< -15){
			primaryWeaponBarrel.localRotation = Quaternion.Euler(-15, primaryWeaponBarrel.localRotation.eulerAngles.y, primaryWeaponBarrel.localRotation.eulerAngles.z);
		} else if(angle > 90){
			primaryWeaponBarrel.localRotation = Quaternion.Euler(90, primaryWeaponBarrel.localRotation.eulerAngles.y, primaryWeaponBarrel.localRotation.eulerAngles.z);
		}
	}
	
	public virtual void setVerticalThrottle (float f){
		this.verticalThrottle = f;
	}
	
	public virtual float getVerticalThrottle (){
		return this.verticalThrottle;
	}
	
	/// <summary>
	/// Unsigned angle between two yaw values, with its sign set by which 90-degree offset of rot2
	/// lies nearer rot1. For example, rot1 0 and rot2 300 give c = 30 and d = 150, so the result is
	/// -60.
	/// </summary>
	public virtual float getAngleDifference(float rot1, float rot2){
		Quaternion a = Quaternion.Euler(0,rot1, 0);
		Quaternion b = Quaternion.Euler(0,rot2, 0);
		float angle = Quaternion.Angle(a,b);
		
		float c = Quaternion.Angle(a, Quaternion.Euler(0,rot2+90, 0));
		float d = Quaternion.Angle(a, Quaternion.Euler(0,rot2-90, 0));
		
		if(c>=d)
			return angle;
		else
			return -angle;
	}
		
	/// <summary>
	/// Signed angle between two rotations. The sign comes from whether q2 turned +90 or -90 degrees
	/// about its own up axis lies nearer q1, so it follows the yaw direction. The size also
	/// includes any pitch or roll change.
	/// </summary>
	float getAngleDifferenceY(Quaternion q1 , Quaternion q2){
		
		 float angle = Quaternion.Angle(q1, q2);
		 
		 float c = Quaternion.Angle(q1, q2 * Quaternion.Euler(0,90, 0));
		 float d = Quaternion.Angle(q1, q2 * Quaternion.Euler(0,-90, 0));
		 
		 if(c>=d){
			 return angle;
		 } else {
			 return -angle;
		 }
	 }
	 
	/// <summary>
	/// Same as getAngleDifferenceY, but the sign is taken about the local x (pitch) axis.
	/// </summary>
	float getAngleDifferenceX(Quaternion q1 , Quaternion q2){
			
		 float angle = Quaternion.Angle(q1, q2);
		 
		 float c = Quaternion.Angle(q1, q2 * Quaternion.Euler(90,0, 0));
		 float d = Quaternion.Angle(q1, q2 * Quaternion.Euler(-90,0, 0));
			 
		 if(c>=d){
			 return angle;
		 } else {
			 return -angle;
		 }
	 }

	 
	 /// <summary>
	 /// Depth-first search of this object's hierarchy for an exact name.
	 /// </summary>
	 public virtual GameObject findChild(string name){
		return findChild(name,transform);
	}
	
	/// <summary>
	/// Checks each child before searching inside it and returns the first match, or null. The
	/// parameter hides the theTransform field.
	/// </summary>
	public virtual GameObject findChild(string name, Transform theTransform){
		
		GameObject r=null;
		Transform rTransform=null;
		
		int childCount = theTransform.childCount;
		for(int i=0; i<childCount; i++){
			
			rTransform = theTransform.GetChild(i);
			if(rTransform.name == name)
				return rTransform.gameObject;
			
			if(rTransform.childCount != 0){
				r = findChild(name,rTransform);
				if(r)
					return r;
			}
		}
		
		return null;
	}

/// <summary>
/// Aircraft model ids with explicit int values, nested inside AircraftController.
/// </summary>
[Serializable] public enum aircraftType:  int {
Harrier = 0,
Yak = 1,
A10 = 2,
SU25 = 3,

 }
}
