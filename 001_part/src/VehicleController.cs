/*
 * Runs a tracked or wheeled vehicle that players occupy through seats. OnInitialize finds named
 * child objects (turrets, wheel groups, treads, exhaust) and wires a controller on every wheel
 * axle; it must run before any other method here, since they rely on the rigidbody, wheel arrays
 * and audio source it sets. For the local driver, updateOperator reads input, sets the speed cap
 * and aims turrets, and fixedUpdateOperator turns the shared motorSpeed into per-wheel speeds and
 * scrolling tread textures. Remote copies instead take wheel motion from network velocity and yaw
 * change in updateNetworkOperator, fed by OnSerializeOperable. Seat callbacks switch physics,
 * wheels and engine audio on or off, and a driver bail-out hands the hull to free physics until it
 * hits something or five seconds pass.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class VehicleController : MonoBehaviour, IOperable
{
    public float maxAcceleration = 150.0f; // how much speed it takes to reach max speed
    public float maxMotorSpeed = 8.0f; // your base move speed for wheels
    public float maxMotorSpeedBackwards = -1; // backwards max speed of the motor
    public float minTorque = 100.01f; // what torque do you want to move at minimum (fill gauge)
    public float maxTorque = 500; // how fast you want to go at max speed (fill gauge)
    /// <summary>
    /// Sizes the four wheel arrays and bounds every per-wheel loop; axles must be direct children
    /// of WheelsLeft and WheelsRight named WheelL1_Axle to WheelLn_Axle and WheelR1_Axle to
    /// WheelRn_Axle.
    /// </summary>
    public int numOfWheelsPerSide = 0;
    /// <summary>
    /// When set, OnDestruct spawns this from the pool at the hull's pose and passes it the hull
    /// velocity; when null the VehicleRoot child is detached and given a timed destruction
    /// component instead.
    /// </summary>
    public VehicleExplosionScript destroyedVehicle = null;
        
    //Wheel Type
    public bool hasTracks = true;
    
    //Steering and Drive
    public bool frontWheelSteering = false;
    /// <summary>
    /// Rear steering turns wheelBL and wheelBR, which only the wheeled setup fills, taking the last
    /// axle on each side.
    /// </summary>
    public bool rearWheelSteering = false;
    /// <summary>
    /// Marks axle 0 on both sides as driven during OnInitialize, and each fixed step on wheeled
    /// vehicles feeds -motorSpeed to the front wheels; without either drive flag
    /// updateVehicleWheels never changes motorSpeed.
    /// </summary>
    public bool frontWheelDrive = false;
    public bool rearWheelDrive = false;
    /// <summary>
    /// For wheeled vehicles updateStats sets the max to data.turnSpeed and the min to 30% of it, so
    /// a turnSpeed of 40 gives 40 and 12 degrees.
    /// </summary>
    public float minSteeringAngle = 0;
    public float maxSteeringAngle = 0;
    //Wheel Objects
    public int wheelMass = 10;
    /// <summary>
    /// Radius, suspension range, force and damping go to every wheel through setWheelAttributes
    /// right after that wheel's initialize call.
    /// </summary>
    public float wheelRadius = 0.5f;
    public float wheelSuspensionRange = 0.03f;
    public float wheelSuspensionForce = 2500.0f;
    public float wheelSuspensionDamp = 250.0f;
    //Input Variables
    [NonSerialized]
    public float steeringInput = 0;
    /// <summary>
    /// getKeyInput sets this each frame (1 on autopilot, else the Move axis) and then scales it by
    /// motorInputSpeedLimit; its sign picks the forward or reverse speed cap, and zero means
    /// coasting.
    /// </summary>
    [NonSerialized]
    public float motorInput = 0;
    //Turret
    public Vector2 primaryWeaponClampAngles = new Vector2(-10,20);
    public Vector2 secondaryWeaponClampAngles = new Vector2(-10,20);
    /// <summary>
    /// When null the driver seat aims the turrets; when set, only this seat does, in local update,
    /// network update and serialization alike.
    /// </summary>
    public OperableSeat turretSeat = null;
    /// <summary>
    /// The local occupant sees this renderer switched to a transparent shader at alpha 0.3 on entry
    /// and back to an opaque one at alpha 1 on exit; rain picks the specular variant.
    /// </summary>
    public Renderer transparentPlayerObject = null;
    /// <summary>
    /// Degrees per second for RotateTowards on the turret; the barrel turns at 1.5 times this.
    /// </summary>
    public float turretSpeed = 90;
    public float steeringFactor = .80f;
    /// <summary>
    /// handleDirtEffects only probes the ground when this array is non-empty, and the emission
    /// state of element 0 decides whether the whole set is switched.
    /// </summary>
    public ParticleSystem[] dirtPS;
    public ParticleEmitter[] dirtFXs;
    /// <summary>
    /// Miles per hour; getKeyInput converts it by 1609.34/3600, so 40 gives about 17.9 m/s. The
    /// tracked drive also divides body speed by it to blend steering angles.
    /// </summary>
    public float maxVehicleSpeed = 40.0f;
    public float maxVehicleReverseSpeed = 20.0f;
    /// <summary>
    /// For tracked vehicles updateStats overwrites this from track length; it is the wheel speed
    /// difference applied between the sides when steering.
    /// </summary>
    public float turnSpeed = 90;
    /// <summary>
    /// Multiplies the speed cap while groundMaterial is Dirt, Snow or Mud.
    /// </summary>
    public float offroadMultiplier = 1.0f;

    //the effect of driving off-road: for speed
    private float motorInputSpeedLimit = 1.0f;//changes slowly changes speed of road if on off-road terrain
    /// <summary>
    /// Recomputed by getKeyInput each frame; updateOperator clamps motorSpeed to plus or minus this
    /// value.
    /// </summary>
    private float motorSpeedMax;

    /// <summary>
    /// Divides acceleration when motorSpeed is integrated: with the defaults 500/5, full input adds
    /// 100 per second, or 2 per 0.02 s step.
    /// </summary>
    public float motorMass = 5;
    /// <summary>
    /// Used only in the wheeled drag step, where it is divided by motorTorque.
    /// </summary>
    public float motorDrag = 1;
    /// <summary>
    /// updateStats sets this to data.acceleration times 6.
    /// </summary>
    public float acceleration = 500;
    /// <summary>
    /// Multiplies both the forward and the reverse speed caps.
    /// </summary>
    public float speedBoost = 1.0f;
    /// <summary>
    /// Engine pitch targets |motorSpeed| divided by this; with 8, a motorSpeed of 4 aims for pitch
    /// 0.5, and below 0.8 the volume falls toward 0.1.
    /// </summary>
    public float motorSoundSpeedRatio = 8.0f;
    /// <summary>
    /// motorTorque is torque/30 times |motorInput|, so 500 at full input gives about 16.7.
    /// </summary>
    public float torque = 500;
    /// <summary>
    /// Recomputed by both drive methods each fixed step and used as a divisor by AddForceOnMotor
    /// and the wheeled drag step.
    /// </summary>
    private float motorTorque;
    private float motorAccel;
    /// <summary>
    /// The simulated drive speed shared by input, drive, audio, exhaust and network sync; positive
    /// is forward, and the wheels are given its negation.
    /// </summary>
    private float motorSpeed = 0;

    /// <summary>
    /// Local center of mass written to the rigidbody in OnInitialize.
    /// </summary>
    private Vector3 centerOfMass;
    public Transform centerOfMassTransform = null; // if you don't want CoM to be in the center
    /// <summary>
    /// For wheeled models this adds 180 degrees of yaw to the steered wheels and, in network
    /// updates, keeps the remote steering sign instead of flipping it.
    /// </summary>
    public bool reverseNetworkSteeringInput = false;
    /// <summary>
    /// Assigned in OnInitialize and null before it.
    /// </summary>
    [NonSerialized]
    public Rigidbody theRigidbody;
    /// <summary>
    /// Cached in Awake and used by the ground probe, destruction, serialization and network
    /// updates.
    /// </summary>
    private Transform theTransform;

    /// <summary>
    /// Only the wheeled setup fills these: axle 0 is the front, and the last axle is the back.
    /// </summary>
    private Transform wheelFL, wheelFR, wheelBL, wheelBR;
    /// <summary>
    /// The circumference of a unit-radius wheel, independent of wheelRadius; it converts linear
    /// speed into spoke rotation and tread texture offset.
    /// </summary>
    private float wheelCircumference = 2 * Mathf.PI;

    private WheelController scriptWheelFL, scriptWheelFR, scriptWheelBL, scriptWheelBR;  // the script for each wheel

    /// <summary>
    /// Tracked models only; each drive step copies their rotation from the WheelL2 and WheelR2
    /// mimic wheels.
    /// </summary>
    private GameObject spokedWheelsFront = null;
    private GameObject spokedWheelsBack = null;

    private Transform mimicWheelL, mimicWheelR;
    private GameObject leftWheelGroup = null;
    private GameObject rightWheelGroup = null;
    /// <summary>
    /// Captured in OnInitialize so OnVisibleChanged can put the detached wheel groups and treads
    /// back under their parents.
    /// </summary>
    private Vector3 leftWheelPosition;
    private Vector3 rightWheelPosition;
    private Transform leftWheelParent;
    private Transform rightWheelParent;

    /// <summary>
    /// Starts true, so an OnVisibleChanged(true) call before anything is hidden changes nothing.
    /// </summary>
    private bool isTransformVisible = true;

    private Transform[] wheelL;
    private Transform[] wheelR;
    private WheelController[] scriptwheelL;
    private WheelController[] scriptwheelR;
    /// <summary>
    /// Wheeled vehicles ease this toward maxSteeringAngle and turn it into a look direction for the
    /// steered wheels; remote wheeled copies set it to half the yaw rate.
    /// </summary>
    private float steeringAngle = 0;

    [SerializeField]
    private float differential = 2.5f;
    /// <summary>
    /// Accumulated V offsets of the tread textures; the left one is fed by right-side wheel speed
    /// and the right one by left-side wheel speed.
    /// </summary>
    private float leftoffset = 0;
    private float rightoffset = 0;
    private GameObject leftTrack = null;
    private GameObject rightTrack = null;
    private Material leftTrackMat = null;
    private Material rightTrackMat = null;
    private GameObject primaryTurret = null;
    private GameObject primaryWeaponBarrel = null;
    private GameObject secondaryTurret = null;
    private GameObject secondaryWeaponBarrel = null;
    private AudioSource vehicleEngineAudioFX;
    private ParticleSystem exhaustPEFX;

    /// <summary>
    /// Refreshed at most once a second by handleDirtEffects; Concrete is also the fallback for
    /// unrecognised physics materials.
    /// </summary>
    private MaterialType groundMaterial = MaterialType.Concrete;
    /// <summary>
    /// Starting at -1 makes the first ground probe pass as soon as Time.time exceeds 0.
    /// </summary>
    private float groundCheckTimer = -1;
    private float nextPrimaryFireTime = 0;
    private float nextSecondaryFireTime = 0;

    /// <summary>
    /// The previous rotation, from which updateNetworkOperator derives the remote yaw rate.
    /// </summary>
    private Quaternion lastRotation;
    
    /// <summary>
    /// Once set, FixedUpdate pushes the hull, serialization stops, and most collisions destroy it.
    /// </summary>
    private bool bailOut = false;
    private float bailOutTime = 0;
    /// <summary>
    /// Copied from the body (or the network velocity) every update, so re-enabling physics on
    /// bail-out keeps the hull's momentum.
    /// </summary>
    private Vector3 lastVelocity;

    /// <summary>
    /// Caches the transform before the ground probe, destruction and serialization code reads it.
    /// </summary>
    public virtual void Awake ()
    {
        theTransform = transform;
        
        if (NetworkFunctions.network.isServer) {
        }
    }
    
    /// <summary>
    /// Only acts after a driver bail-out, which also sets enabled so this keeps running. If the
    /// body is still kinematic, physics is restored with the saved velocity; then a constant 3500
    /// forward force along local z is added each step, and five seconds after the bail the vehicle
    /// removes itself.
    /// </summary>
    public virtual void FixedUpdate ()
    {
    	// Controller fell over. Physics takeover.
    	if (bailOut) {
    		if (theRigidbody.isKinematic == true) {
    			theRigidbody.isKinematic = false;
    			theRigidbody.Sleep();
    			theRigidbody.velocity = lastVelocity;
			}
			theRigidbody.AddRelativeForce(0, 0, 3500);
    		if (Time.time - bailOutTime > 5.0f) {
    			destroyLocally();
			}
    	}
	}
	
	/// <summary>
	/// Must run before every other method here. With no center-of-mass marker it keeps the
	/// rigidbody's computed center but sets local y to 0. Engine audio starts silent at pitch 0.3
	/// so revEngine can fade it in, and an AudioSource on this object is required.
	/// </summary>
	public virtual void OnInitialize () {
	    theRigidbody = (Rigidbody) GetComponent(typeof(Rigidbody));
        if (centerOfMassTransform != null)
            centerOfMass = centerOfMassTransform.localPosition;
        else
        {
            centerOfMass = theRigidbody.centerOfMass;
            centerOfMass.y = 0;
        }
        
        theRigidbody.centerOfMass = centerOfMass;
        
        primaryTurret = findChild("PrimaryTurret");
        primaryWeaponBarrel = findChild("PrimaryWeaponBarrel");
        secondaryTurret = findChild("SecondaryTurret");
        secondaryWeaponBarrel = findChild("SecondaryWeaponBarrel");
        // Looks for the AudioSource on this object only, not its children.
        vehicleEngineAudioFX = (AudioSource) GetComponent(typeof(AudioSource));
		vehicleEngineAudioFX.pitch = 0.3f;
		vehicleEngineAudioFX.volume = 0; 
		vehicleEngineAudioFX.Play();
        
        // WheelsLeft and WheelsRight are required; their local pose and parent are saved for
        // OnVisibleChanged.
        leftWheelGroup = findChild("WheelsLeft");
        rightWheelGroup = findChild("WheelsRight");
        leftWheelPosition = leftWheelGroup.transform.localPosition;
        rightWheelPosition = rightWheelGroup.transform.localPosition;
        leftWheelParent = leftWheelGroup.transform.parent;
        rightWheelParent = rightWheelGroup.transform.parent;
        
        Transform theLeftWheelAxle = null;
		Transform theRightWheelAxle = null;
		
        scriptwheelL = new WheelController[numOfWheelsPerSide];
        scriptwheelR = new WheelController[numOfWheelsPerSide];
        wheelL = new Transform[numOfWheelsPerSide];
        wheelR = new Transform[numOfWheelsPerSide];
        int i;
            
        // Tracked models require TreadLeft and TreadRight renderers, WheelL2 and WheelR2 mimic
        // wheels and the spoked wheel groups; the exhaust is optional. Renderer.material gives
        // each vehicle its own material copy, so scrolling one tread does not move another
        // vehicle's.
        if (hasTracks) {
            i = 0;
            leftTrack = findChild("TreadLeft");
            rightTrack = findChild("TreadRight");
            leftTrackMat = ((Renderer)leftTrack.GetComponent(typeof(Renderer))).material;
            rightTrackMat = ((Renderer)rightTrack.GetComponent(typeof(Renderer))).material;
            GameObject exhaustLoc = findChild("ExhaustFX");
            if (exhaustLoc) exhaustPEFX = (ParticleSystem) exhaustLoc.GetComponent(typeof(ParticleSystem));

            spokedWheelsFront = findChild("Spoked_Wheel_Front");
            spokedWheelsBack = findChild("Spoked_Wheel_Back");
            
            mimicWheelL = findChild("WheelL2").transform;
            mimicWheelR = findChild("WheelR2").transform;
            
            TrackedWheelController leftWheelController = null;
            TrackedWheelController rightWheelController = null;
            // Transform.Find with a plain name only looks at direct children of the wheel group.
            // Each axle must carry a TrackedWheelController, which is stored in the
            // WheelController arrays, and this branch never fills the front and back wheel fields.
            for (i=0;i<numOfWheelsPerSide;i++)
            {
				theLeftWheelAxle = leftWheelGroup.transform.Find("WheelL" + (i + 1) + "_Axle");
				theRightWheelAxle = rightWheelGroup.transform.Find("WheelR" + (i + 1) + "_Axle");
				wheelL[i] = theLeftWheelAxle;
				wheelR[i] = theRightWheelAxle;
				leftWheelController = (TrackedWheelController) wheelL[i].GetComponent(typeof(TrackedWheelController));
				rightWheelController = (TrackedWheelController) wheelR[i].GetComponent(typeof(TrackedWheelController));
				leftWheelController.vehicleControllerScript = this;
				rightWheelController.vehicleControllerScript = this;
				
                leftWheelController.initialize();
                rightWheelController.initialize();
                
                leftWheelController.setWheelAttributes(wheelMass, wheelRadius, wheelSuspensionRange, wheelSuspensionForce, wheelSuspensionDamp);
                rightWheelController.setWheelAttributes(wheelMass, wheelRadius, wheelSuspensionRange, wheelSuspensionForce, wheelSuspensionDamp);
				scriptwheelL[i] = leftWheelController;
				scriptwheelR[i] = rightWheelController;
			}
        }
        else {
        	WheelController leftWheelController = null;
			WheelController rightWheelController = null;
        	for (i=0;i<numOfWheelsPerSide;i++)
            {
				theLeftWheelAxle = leftWheelGroup.transform.Find("WheelL" + (i + 1) + "_Axle");
				theRightWheelAxle = rightWheelGroup.transform.Find("WheelR" + (i + 1) + "_Axle");
				wheelL[i] = theLeftWheelAxle;
				wheelR[i] = theRightWheelAxle;
				leftWheelController = (WheelController) wheelL[i].GetComponent(typeof(WheelController));
				rightWheelController = (WheelController) wheelR[i].GetComponent(typeof(WheelController));
				leftWheelController.vehicleControllerScript = this;
				rightWheelController.vehicleControllerScript = this;
				
				// *Should* be initialized before the suspension gets set.
                leftWheelController.initialize();
                rightWheelController.initialize();
                
                leftWheelController.setWheelAttributes(wheelMass, wheelRadius, wheelSuspensionRange, wheelSuspensionForce, wheelSuspensionDamp);
                rightWheelController.setWheelAttributes(wheelMass, wheelRadius, wheelSuspensionRange, wheelSuspensionForce, wheelSuspensionDamp);
				scriptwheelL[i] = leftWheelController;
				scriptwheelR[i] = rightWheelController;
				
				// With one wheel per side only the front fields are set, because the else-if never
				// runs when i is 0.
				if (i == 0)
				{
				    wheelFL = theLeftWheelAxle;
				    wheelFR = theRightWheelAxle;
				    scriptWheelFL = leftWheelController;
				    scriptWheelFR = rightWheelController;
				}
				else if (i + 1 == numOfWheelsPerSide)
				{
				    wheelBL = theLeftWheelAxle;
				    wheelBR = theRightWheelAxle;
				    scriptWheelBL = leftWheelController;
				    scriptWheelBR = rightWheelController;
				}
            }
        }
        
        // Rear drive marks the last index, so with one wheel per side both flags mark the same
        // axle.
        if (frontWheelDrive) scriptwheelL[0].driven = scriptwheelR[0].driven = true;
        if (rearWheelDrive) scriptwheelL[scriptwheelL.Length - 1].driven = scriptwheelR[scriptwheelR.Length - 1].driven = true;
        
	}
    
    public virtual void OnActivate (OperableController o) {
	}
	
	/// <summary>
	/// Makes the body kinematic first, then disables this component (which stops FixedUpdate), then
	/// the wheels, audio and dirt emission. The final OnVisibleChanged(true) reattaches any
	/// detached wheel groups, so a parked vehicle keeps its wheels.
	/// </summary>
	public virtual void OnDeactivate () {
		theRigidbody.isKinematic = true;	// Immediately pull us from physics calculations so vehicle doesn't shake it's spawn.
		enabled = false; 
		setWheelsAndTracksEnabled( false );

		vehicleEngineAudioFX.Stop();
		
        if (dirtPS.Length > 0)
        {
        	foreach (ParticleSystem dirtPSComp in dirtPS) {
        		if (dirtPSComp) ParticleSystemExtension.EnableEmission(dirtPSComp, false);
            }
        }
        OnVisibleChanged( true );
	}
	
	/// <summary>
	/// Only the local driver resets motor state, turns physics and the wheels on, and briefly
	/// cycles colliders; a remote driver's entry only starts the engine sound. Gunner seats change
	/// nothing here except the transparency below.
	/// </summary>
	public virtual void OnEnter (OperableSeat seat, bool isMine) {
		var thisVehicleController = this;
		
		if (seat.type == SeatType.Driver) {
			if (isMine) {
				motorSpeed = 0;
				motorInput = 0;
				theRigidbody.isKinematic = false;
				theRigidbody.Sleep();
				setWheelsAndTracksEnabled(true);
				enabled = true; 		
				StartCoroutine(thisVehicleController.initializeColliders());	// Without thisVehicleController coroutine gets stopped when object is disabled.
				theRigidbody.WakeUp();
	    	}
	    	vehicleEngineAudioFX.Play();
		}
		else if (seat.type == SeatType.Gunner) {}
		
		if (isMine && transparentPlayerObject != null)
    	{
    		// Shader.Find looks up built-in shaders by name; the material's colour alpha is set to
    		// 0.3 afterwards.
    		if (GameControllerScript.weather == Weather.Raining)
				transparentPlayerObject.material.shader = Shader.Find("Legacy Shaders/Transparent/Bumped Specular");
			else
				transparentPlayerObject.material.shader = Shader.Find("Legacy Shaders/Transparent/Bumped Diffuse");
			
    		float AlphaValue = 0.3f;
    		Color tempMaterial = transparentPlayerObject.material.color;
    		tempMaterial.a = AlphaValue;
    		transparentPlayerObject.material.color = tempMaterial;
		}
	}
	
	/// <summary>
	/// A bail puts the hull into free physics with its last velocity and keeps this component
	/// enabled for FixedUpdate; a normal driver exit parks it through OnDeactivate. Every seat
	/// restores the opaque shader for the local player and stops the exhaust.
	/// </summary>
	public virtual void OnExit (OperableSeat s, bool isMine, bool driverBail) {
		if (s.type == SeatType.Driver) {
			if (driverBail) {
		 		this.bailOutTime = Time.time;
				this.bailOut = true;
				// ejectPlayer sets the layer to 9, and the next line sets it to 8, so the hull
				// ends on layer 8.
				ejectPlayer();
				RCUtils.setLayerRecursivelyNotRaycast( theTransform, 8 );
				theRigidbody.isKinematic = false;
				theRigidbody.Sleep();
				theRigidbody.velocity = lastVelocity;
				theRigidbody.WakeUp();
				enabled = true;
			}
			else {
				OnDeactivate();
			}
		
		}
		
    	if (isMine && transparentPlayerObject != null)
    	{
    		if (GameControllerScript.weather == Weather.Raining)
				transparentPlayerObject.material.shader = Shader.Find("Legacy Shaders/Bumped Specular");
			else
				transparentPlayerObject.material.shader = Shader.Find("Legacy Shaders/Bumped Diffuse");
			
    		float AlphaValue = 1.0f;
    		Color tempMaterial = transparentPlayerObject.material.color;
   		 	tempMaterial.a = AlphaValue;
    		transparentPlayerObject.material.color = tempMaterial;
		}
		
		if (exhaustPEFX) { exhaustPEFX.Stop(); }
	}
	
	/// <summary>
	/// Every seat may always be left.
	/// </summary>
	public virtual bool allowExit (OperableSeat seat) {
		return true;
	}
	
	/// <summary>
	/// Recursively sets the hull's layer to 9 through the helper.
	/// </summary>
	public virtual void ejectPlayer ()
    {
    	RCUtils.setLayerRecursivelyNotRaycast( theTransform, 9 );
    }
    
	/// <summary>
	/// Only the driver seat moves the vehicle; hasTracks picks the tracked or the wheeled drive
	/// model.
	/// </summary>
	public virtual void fixedUpdateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot) {
        // Updates Vehicle and Track rotations
        // Called even if current view is not this Vehicles player, So Update for all vehicles.
        if (seat.type == SeatType.Driver) {
            if (hasTracks) {
				updateVehicleTrackedWheels();
    		}
    		else {
    			updateVehicleWheels();
    		}
		}
		return;
    }
    
    /// <summary>
    /// The turret seat, or the driver when no turret seat is set, aims with RotateTowards at
    /// turretSpeed. For the driver, getKeyInput must run first because it sets motorInput and
    /// motorSpeedMax, which the clamp below reads.
    /// </summary>
    public virtual void updateOperator (OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot) {
        if (seat == turretSeat || (turretSeat == null && seat.type == SeatType.Driver)) {
            if (primaryTurret) updateTurretRotation(primaryTurret.transform, primaryWeaponBarrel.transform, primaryWeaponClampAngles, isCameraPrimaryPosition, targetPoint);
            if (secondaryTurret) updateTurretRotation(secondaryTurret.transform, secondaryWeaponBarrel.transform, secondaryWeaponClampAngles, isCameraPrimaryPosition, targetPoint);
        }
        
        if (seat.type == SeatType.Driver) {
        	getKeyInput(isAutoPilot);
			revEngine();
			handleDirtEffects(motorInput);
			
			if (motorInput == 0) {
				// 0.04 squared speed is 0.2 m/s; below that a coasting vehicle is stopped
				// outright.
				if (theRigidbody.velocity.sqrMagnitude < 0.04f) theRigidbody.velocity = Vector3.zero; //put this in if since we only want to execute it only when the user is not gassing to gradually stop them rather than instantaneous
			}
			if (motorSpeed > 0 && motorSpeed > motorSpeedMax) motorSpeed = motorSpeedMax;  // limits max speed
			else if (motorSpeed < 0 && motorSpeed < -motorSpeedMax) motorSpeed = -motorSpeedMax;
			lastVelocity = theRigidbody.velocity;
		}
    }

    
    public virtual void OnOperatorGUI(OperableSeat seat, bool isCameraPrimaryPosition) {
	}

    /// <summary>
    /// When key input is off and there is no autopilot, motorInput keeps its last value and is
    /// scaled again below, so it never grows. The result is a speed cap in m/s: forward or reverse
    /// by input sign, boosted, reduced off-road and when steering, with tracks using the cap as is
    /// and wheels allowing 1.5 times it.
    /// </summary>
    public virtual void getKeyInput(bool isAutoPilot)
    {
    	if (GameControllerScript.allowKeyInput || isAutoPilot) {
			if (isAutoPilot) motorInput = 1.0f; else motorInput = InputMapper.GetAxisRaw("Move");
			steeringInput = InputMapper.GetAxisRaw("Strafe");
	    }
        
        // Cap Negative or Forwards Acceleration (MPH) 
        float maxSpeed = 0.0f;
        if (motorInput >= 0) maxSpeed = maxVehicleSpeed * speedBoost;
        else maxSpeed = maxVehicleReverseSpeed * speedBoost;
        
        // Miles per hour to metres per second: 40 times 1609.34/3600 is about 17.9.
        maxSpeed = maxSpeed*1609.34f/60.0f / 60.0f;

        if (groundMaterial != MaterialType.Unknown) {
            if (groundMaterial == MaterialType.Dirt ||
                groundMaterial == MaterialType.Snow ||
                groundMaterial == MaterialType.Mud) {
                maxSpeed *= this.offroadMultiplier;
            }
        }
        
        if (hasTracks)
        {
	        maxSpeed *= (1 - (Mathf.Abs(steeringInput)*0.3f));// slow down for turning
	        motorSpeedMax = maxSpeed * 1;
        }
        else
        {
	        maxSpeed *= (1 - (Mathf.Abs(steeringInput)*0.2f));// slow down for turning
	        motorSpeedMax = maxSpeed * 1.5f;
        }
        
        // && binds tighter than ||, so this is true when motorSpeed and motorInput share a sign,
        // meaning the driver pushes the way the vehicle is already moving. Above the cap, input is
        // cut to 5%; from there it takes about 0.1 s at 10 per second to return to full.
        if (Mathf.Abs(motorInput) > 0 && motorSpeed > 0 && motorInput > 0 || motorSpeed < 0 && motorInput < 0)
        {
        	if (theRigidbody.velocity.sqrMagnitude > maxSpeed*maxSpeed) motorInputSpeedLimit = 0.05f;
        	else // Allow speed to pickup after crossing off road patch.
        	{
        		motorInputSpeedLimit += Time.deltaTime*10;
        		if (motorInputSpeedLimit > 1.0f) motorInputSpeedLimit = 1.0f;
        	}
        }
        else {
        	// Coasting or reversing direction starts from at least 0.3, so input is never cut
        	// below that when braking or changing direction.
        	if (motorInputSpeedLimit < 0.3f) motorInputSpeedLimit = 0.3f; // to allow buildup
        	
        	motorInputSpeedLimit += Time.deltaTime*5;
        	if (motorInputSpeedLimit > 1.0f) motorInputSpeedLimit = 1.0f;
        }
        
        motorInput *= motorInputSpeedLimit;
	}
	
	/// <summary>
	/// Updates the exhaust every call and probes the ground at most once a second. The ray starts 1
	/// m above the pivot and reaches 2 m down, so only ground within 1 m below the pivot counts. A
	/// miss, or a hit collider without a physics material, leaves groundMaterial unchanged. Without
	/// dirt particles no probe runs, so such vehicles stay on Concrete and never get the off-road
	/// multiplier.
	/// </summary>
	public virtual void handleDirtEffects(float speed) {
      showExhaust();
      
      if (dirtPS.Length > 0) {
        if (Time.time > (this.groundCheckTimer + 1.0f) ||
            this.groundCheckTimer == 0) {
          this.groundCheckTimer = Time.time;

            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast (theTransform.position + Vector3.up, -Vector3.up, out hit, 2.0f, GameControllerScript.theInstance.wheelColliderIgnoreMask.value) == true) {
              if (hit.collider) {
                // Any terrain collider counts as dirt.
                if (hit.collider.GetType() == typeof(TerrainCollider))
                {
                  this.groundMaterial = MaterialType.Dirt;
                }
                else if(hit.collider.material) {


                  // Unity appends " (Instance)" to the name of a physics material read from a
                  // collider, so names are compared with that suffix.
                  string materialName = hit.collider.material.name;
                  if (materialName == "Dirt (Instance)") this.groundMaterial = MaterialType.Dirt;
                  else if (materialName == "Snow (Instance)") this.groundMaterial = MaterialType.Snow;
                  else if (materialName == "Mud (Instance)") this.groundMaterial = MaterialType.Mud;
                  else if (materialName == "Wood (Instance)") this.groundMaterial = MaterialType.Wood;
                  else if (materialName == "Concrete (Instance)") this.groundMaterial = MaterialType.Concrete;
                  else if (materialName == "Metal (Instance)") this.groundMaterial = MaterialType.Metal;
                  else this.groundMaterial = MaterialType.Concrete;
                }
              }
              else this.groundMaterial = MaterialType.Concrete;
            }
        }
        
        // Emission is switched only when element 0's state differs from the ground type, so the
        // set is not reset every frame; a null element 0 blocks both switches.
        if (dirtPS[0] != null && !dirtPS[0].emission.enabled && this.groundMaterial == MaterialType.Dirt) {
          foreach (ParticleSystem dirtPSComp in dirtPS) {
              if (dirtPSComp) ParticleSystemExtension.EnableEmission(dirtPSComp, true);
          }
          return;
        }
        if (dirtPS[0] != null && dirtPS[0].emission.enabled && this.groundMaterial != MaterialType.Dirt) {
          foreach (ParticleSystem dirtPSComp in dirtPS) {
              if (dirtPSComp) ParticleSystemExtension.EnableEmission(dirtPSComp, false);
          }
        }
      }
    }
    
    /// <summary>
    /// Enables or disables the wheel controller component on every axle.
    /// </summary>
    public virtual void setWheelsAndTracksEnabled( bool state ) {
    	for (int i = 0; i < numOfWheelsPerSide; i++)
    	{
    		(scriptwheelL[i]).enabled = state;
    		(scriptwheelR[i]).enabled = state;
    	}
    }
    
    /// <summary>
    /// Runs each wheel's suspension update; OnVisibleUpdate calls it only within the near camera
    /// radius.
    /// </summary>
    public virtual void updateSuspension() {
		for (int i = 0; i < numOfWheelsPerSide; i++)
		{
			(scriptwheelL[i]).updateSuspension();
			(scriptwheelR[i]).updateSuspension();
		}
	}
	
	/// <summary>
	/// SendMessage OnDeath runs on this object's components before Destroy, which Unity completes
	/// at the end of the frame.
	/// </summary>
	public virtual void destroyLocally() {
		// So respawn system doesn't find us.
		SendMessage("OnDeath", -1 );
		Destroy( gameObject );
	}
	
	public virtual void OnDestruct (Vector3 velocity) {
		OnVisibleChanged( true );    // if destroyed, all wheels and treads must be factored in again (updateSuspension)
		if (destroyedVehicle != null)
		{
			// The spawned wreck is moved to layer 8 and receives the hull's velocity.
			var explosion = DynamicObjectPooler.SpawnOperableDestroyed( destroyedVehicle, theTransform.position, theTransform.rotation );
			RCUtils.setLayerRecursivelyNotRaycast( explosion.transform, 8 );
			explosion.doExplosion( velocity ); // make the explosion's velocity the driven vehicle's velocity
		}
		else // Just delete the vehicle
		{
			// Transform.Find looks for VehicleRoot as a direct child only; the third argument to
			// the layer helper is passed only on this path.
			var vehicle = theTransform.Find("VehicleRoot");
			if (vehicle != null) {
				RCUtils.setLayerRecursivelyNotRaycast( vehicle, 8, true );
				vehicle.parent = null;
				vehicle.gameObject.AddComponent(typeof(TimedDestructionScript));
			}
		}
	}
	
	/// <summary>
	/// Copies speed, acceleration and off-road settings from data and derives steering. For tracks,
	/// turnSpeed comes from the distance between the first and last left wheels: a 4 m run gives
	/// 4π, about 12.57; divided by 20 and raised to 1.8 that is about 0.433, so data.turnSpeed 30
	/// becomes 30 times 2.222 times 0.433, about 28.9. This needs OnInitialize to have filled the
	/// wheel arrays.
	/// </summary>
	public virtual void updateStats(OperableData data) {
		acceleration = (((data.acceleration) * 6));
	    maxVehicleSpeed = data.forwardSpeed;
	    maxVehicleReverseSpeed = data.reverseSpeed;
	    this.offroadMultiplier = data.offroadMultiplier;
		float trackWidth;
		float trackLength;
		if (hasTracks)
		{
			trackWidth = (scriptwheelL[0].thisWheel.position - scriptwheelR[0].thisWheel.position).magnitude;
			trackLength = (scriptwheelL[0].thisWheel.position - scriptwheelL[scriptwheelL.Length - 1].thisWheel.position).magnitude;
			float trackDifferential = trackLength * Mathf.PI;
			turnSpeed = ((data.turnSpeed*2.222f) * Mathf.Pow((trackDifferential/20.0f),1.8f));
		}
		else
		{
			maxSteeringAngle = data.turnSpeed;
			minSteeringAngle = maxSteeringAngle * 0.3f;
		}
	}
	
	/// <summary>
	/// Collects colliders on inactive children too, disables them all, waits one frame and turns
	/// them back on. The null check skips any destroyed during that frame.
	/// </summary>
	private IEnumerator initializeColliders () {
		Collider[] coliders = gameObject.GetComponentsInChildren<Collider>(true);
		int i;
		for (i=coliders.Length-1; i >= 0; --i) { coliders[i].enabled = false; }
		yield return null;
		for (i=coliders.Length-1; i >= 0; --i) { if ( coliders[i] != null ) coliders[i].enabled = true; }
	}
	
	/// <summary>
	/// Animates a remote vehicle from network data. localVelocity is the forward component of
	/// velocity in the hull's space, and rotDifference is the signed yaw change per second. When
	/// the vehicle moves more than 0.1, both sides roll with that speed; when it is nearly still
	/// but yawing faster than 5 degrees per second, the sides spin opposite at 6/deltaTime (300 at
	/// 0.02 s). Tracks use negated values.
	/// </summary>
	public virtual void updateNetworkOperator(OperableSeat seat, Vector3 targetPosition, Quaternion targetRotation, Vector3 velocity,
	bool isCameraPrimaryPosition, Vector3 targetPoint) {
		if (seat.type == SeatType.Driver) {
			Transform tr = theTransform;
			float moveInput = 0;
			float steelInput = 0;

			float localVelocity = tr.InverseTransformPoint(tr.position + velocity).z;
			var rotDifference = getAngleDifference(lastRotation.eulerAngles.y, tr.eulerAngles.y) / Time.deltaTime;
			lastRotation = tr.rotation;
			
			if (localVelocity > 0.1f || localVelocity < -0.1f) {
				moveInput = localVelocity;			// Do Remote specific input
				steelInput = localVelocity;
			} else if (rotDifference < -5) {
				moveInput = -6/Time.deltaTime;
				steelInput = 6/Time.deltaTime;
			} else if (rotDifference > 5) {
				moveInput = 6/Time.deltaTime;
				steelInput = -6/Time.deltaTime;
			}
			
			if (hasTracks) {
				rotateWheels(-moveInput, -steelInput);
				updateTracks(-moveInput, -steelInput);
			} else {
				rotateWheels(moveInput, steelInput);
				// Half the yaw rate becomes the remote wheel angle; the sign is flipped when
				// reverseNetworkSteeringInput is off and again when reversing.
				steeringAngle = rotDifference * 0.5f;
				if (!reverseNetworkSteeringInput) steeringAngle = -steeringAngle;	// This is different for wheels and tracks
				if (localVelocity < 0) steeringAngle = -steeringAngle;				// This allows backwards rotation direction for coming at us while backing up
				float lerpMuliplier;
				// Wheels return to centre at rate 8 when steeringInput is zero, and follow
				// steering at 1.8.
				if (steeringInput == 0) lerpMuliplier = 8;
				else lerpMuliplier = 1.8f;
				float angleModifier = 0;
				if (reverseNetworkSteeringInput) angleModifier = 180.0f;
				if (frontWheelSteering) wheelFL.localRotation = wheelFR.localRotation = Quaternion.Lerp(wheelFR.localRotation, Quaternion.Euler(0, angleModifier + steeringAngle, 0), lerpMuliplier * Time.deltaTime);
				if (rearWheelSteering) wheelBL.localRotation = wheelBR.localRotation = Quaternion.Lerp(wheelFR.localRotation, Quaternion.Euler(0, angleModifier - steeringAngle, 0), lerpMuliplier * Time.deltaTime);
			}
			revEngine();
			handleDirtEffects(motorSpeed);
			
			lastVelocity = velocity;
		}
		
		// Turrets follow the synced target only after 0.75 s in the seat, using a halfway Lerp per
		// call instead of RotateTowards.
		if (Time.time - seat.timeEntered <= 0.75f) { }    // skip a sec for the spawning player to adjust
		else if (seat == turretSeat || (turretSeat == null && seat.type == SeatType.Driver)) {
			updatePrimaryTurret( targetPoint );
			updateSecondaryTurret( targetPoint );
		}
	}
	
	/// <summary>
	/// Acts only when visibility changes. Hiding detaches the wheel groups and treads to the scene
	/// root before deactivating them; showing reparents them, restores the saved local position
	/// with identity rotation, and activates them. The treads get the same saved positions as the
	/// wheel groups.
	/// </summary>
	public virtual void OnVisibleChanged( bool visible ) {
	    if (isTransformVisible != visible) {
	        isTransformVisible = visible;
		    if (isTransformVisible) {
				leftWheelGroup.transform.parent = leftWheelParent;
				rightWheelGroup.transform.parent = rightWheelParent;
				leftWheelGroup.transform.localPosition = leftWheelPosition;
				rightWheelGroup.transform.localPosition = rightWheelPosition;
				leftWheelGroup.transform.localRotation = Quaternion.identity;
				rightWheelGroup.transform.localRotation = Quaternion.identity;
            if (leftTrack != null) {
				leftTrack.transform.parent = leftWheelParent;
				rightTrack.transform.parent = rightWheelParent;
				leftTrack.transform.localPosition = leftWheelPosition;
				rightTrack.transform.localPosition = rightWheelPosition;
				leftTrack.transform.localRotation = Quaternion.identity;
				rightTrack.transform.localRotation = Quaternion.identity;	
			}
		    } else {
				leftWheelGroup.transform.parent = null;
				rightWheelGroup.transform.parent = null;
            if (leftTrack != null) {
				leftTrack.transform.parent = null;
				rightTrack.transform.parent = null;
			}
		    }
		    leftWheelGroup.SetActive( visible );
		    rightWheelGroup.SetActive( visible );
		    if (leftTrack != null) {
		        leftTrack.SetActive( visible );
		        rightTrack.SetActive( visible );
			}
		}
	}

	/// <summary>
	/// Both radii scale with 60 divided by the camera's field of view: at 60 degrees suspension
	/// updates within 35 m and parts stay visible within 75 m, while at 20 degrees (factor 3) these
	/// become 105 m and 225 m.
	/// </summary>
	public virtual void OnVisibleUpdate() {
	    var distSqr = (CameraControllerScript.theInstance.transform.position-theTransform.position).sqrMagnitude;
	    var fov = 60.0f / CameraControllerScript.theInstance.mainCamera.fieldOfView; // more visible tanks at zoom 3
	    if ( distSqr < (35*fov)*(35*fov) ) updateSuspension();
		OnVisibleChanged( distSqr < (75*fov)*(75*fov) );
	}
	
	/// <summary>
	/// Writes or reads, in this order, the turret target, then position, rotation and (on slow
	/// sync) motor speed; both sides must follow the same order. Driver fields use deltaID+1 and +2
	/// so they don't clash with the turret's deltaID. A bailed-out vehicle and a failed turret read
	/// both return false.
	/// </summary>
	public virtual bool OnSerializeOperable (OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID) {
		if (bailOut) return false;	// No longer synced to player.
		
		if (seat == turretSeat || (turretSeat == null && seat.type == SeatType.Driver))
			if ( !SerializeTurret( o, seat, stream, info, slowSync, deltaID ) ) return false;
		if (seat.type == SeatType.Driver)
			SerializeDriver( o, seat, stream, info, slowSync, deltaID+1 );
		
		return true;
	}
	
	/// <summary>
	/// The same locals serve both directions: when writing they are filled from this vehicle before
	/// Serialize, and when reading Serialize fills them. The server snaps its transform, while
	/// clients hand the pose and message info to OperableController through setTargetPosition and
	/// setTargetRotation.
	/// </summary>
	public virtual bool SerializeDriver(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID) {
		Vector3 pos = new Vector3();
		Quaternion rot = new Quaternion();
		float mot = 0;
		if (stream.isWriting) {
			pos = theTransform.position;
			rot = theTransform.rotation;
			if (slowSync) mot = motorSpeed;
		}
		if ( !stream.Serialize( ref pos, deltaID ) ) return false;	// pos
		stream.Serialize( ref rot );
		if ( slowSync ) { if ( !stream.Serialize( ref mot, (deltaID+1) ) ) return false; }
		if (stream.isReading) {
			if (slowSync) {
				motorInput = 1.0f;		// For the animation, want to set this to one, this way the syncing of the motor value below, will constantly push the vehicle forwards.
				motorSpeed = mot;
			}
			if (NetworkFunctions.network.isServer) {
				theTransform.position = pos;
				theTransform.rotation = rot;
			}
			else {
				o.setTargetPosition( pos, info );
				o.setTargetRotation( rot, info );
			}
			// Intentionally send transform regardless of type. This is because driver should update transform of all watching players.
		}
		return true;
	}
	
	/// <summary>
	/// Sends the seat player's aim point; the server stores it directly, while clients pass it with
	/// the message info to the network player script.
	/// </summary>
	public virtual bool SerializeTurret(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID) {
		Vector3 targ = new Vector3();
		if (stream.isWriting) targ = seat.playerController.targetPoint;
		if ( !stream.Serialize( ref targ, deltaID ) ) return false;
		if (stream.isReading) {
			if (NetworkFunctions.network.isServer) seat.playerController.targetPoint = targ;
			else seat.playerController.networkPlayerScript.syncNetwork_TargetPoint( targ, info );
		}
		return true;
	}
	
	/// <summary>
	/// During a bail-out, any contact with an object that is not tagged Projectile and has no
	/// PlayerController among its parents removes the vehicle.
	/// </summary>
	public virtual void OnCollisionEnter(Collision other) {
		if (bailOut) {
			if (!other.gameObject.CompareTag("Projectile")) {
				PlayerController testPlayer = RCUtils.findPlayerControllerParent (other.transform);
				if (!testPlayer) {
					destroyLocally();
				}
			}
		}
		return;
	}
	
	
public virtual Transform getVehicleTransform() {
    return gameObject.transform;
}

/// <summary>
/// Needs the PrimaryTurret child; getPrimaryGunTransform and getSecondaryGunTransform need their
/// barrels the same way.
/// </summary>
public virtual Transform getTurretTransform() {
    return primaryTurret.transform;
}

public virtual Transform getPrimaryGunTransform() {
    return primaryWeaponBarrel.transform;
}


public virtual Transform getSecondaryGunTransform() {
    return secondaryWeaponBarrel.transform;
}


/// <summary>
/// Alpha is motorSpeed clamped to 0.3–1 and the emission rate is clamped to 5–15, so reversing
/// (negative speed) gives the faintest, slowest smoke. Play is called each update.
/// </summary>
public virtual void showExhaust() {
    if ( exhaustPEFX ) {
        float emitterColor = Mathf.Clamp(motorSpeed, .3f, 1);
        Color prevEmitterColor = exhaustPEFX.startColor;
        prevEmitterColor.a = emitterColor;
        exhaustPEFX.startColor = prevEmitterColor;
        ParticleSystemExtension.SetEmissionRate(exhaustPEFX, Mathf.Clamp(motorSpeed, 5, 15));
        exhaustPEFX.Play();
    }
}

public virtual void revEngine() {
    revEngine( Mathf.Abs(motorSpeed) );
}

/// <summary>
/// Pitch eases toward speed/motorSoundSpeedRatio at deltaTime per frame; volume eases toward 0.1
/// when that ratio is under 0.1, and toward 0.5 otherwise.
/// </summary>
public virtual void revEngine(float speed) {
    vehicleEngineAudioFX.pitch = Mathf.Lerp(vehicleEngineAudioFX.pitch, speed/motorSoundSpeedRatio, Time.deltaTime);
    if (Mathf.Abs(speed/motorSoundSpeedRatio) < 0.100f)
      vehicleEngineAudioFX.volume = Mathf.Lerp(vehicleEngineAudioFX.volume, 0.1f, Time.deltaTime*2);
    else
      vehicleEngineAudioFX.volume = Mathf.Lerp(vehicleEngineAudioFX.volume, 0.5f, Time.deltaTime*2);
}
    
/// <summary>
/// Sets the same target speed on every axle of each side, index 0 included.
/// </summary>
public virtual void updateTrackedWheels(float turnSpeedLeft, float turnSpeedRight) {
    // i is index to column for wheels
    for(int i = 0; i < numOfWheelsPerSide; i++)
    {
        scriptwheelL[i].speed = turnSpeedLeft;
        scriptwheelR[i].speed = turnSpeedRight;
    }
}

/// <summary>
/// Spins every wheel by its side's speed. 360/wheelCircumference is about 57.3, which turns the
/// speed into degrees per second: a speed of 2 gives about 114.6 degrees per second. Both spoked
/// sets use the left speed.
/// </summary>
public virtual void rotateWheels(float turnSpeedLeft, float turnSpeedRight) {
    // i is index to column for wheels
    for(int i = 0; i < numOfWheelsPerSide; i++)
    {
        scriptwheelL[i].staticRotation(turnSpeedLeft);
        scriptwheelR[i].staticRotation(turnSpeedRight);
    }
    if (hasTracks) {
        spokedWheelsFront.transform.Rotate(((360*(turnSpeedLeft)/wheelCircumference)*Time.deltaTime),0,0);
        spokedWheelsBack.transform.Rotate(((360*(turnSpeedLeft)/wheelCircumference)*Time.deltaTime),0,0);
    }
}
    
/// <summary>
/// motorSpeed changes by force/motorTorque: at full input with torque 500, motorTorque is about
/// 16.7, so a force of 100 adds about 6.
/// </summary>
public virtual void AddForceOnMotor(float force) {
    motorSpeed += force/motorTorque;
}

/// <summary>
/// Reads axle index 1 on each side, so at least two wheels per side are needed. The divisor is
/// 2π/2.5, about 2.51, so a speed of 5 over 0.02 s moves the offset by about 0.04. The normal map
/// offset is kept in step with the main texture.
/// </summary>
public virtual void updateTracks(bool movingInplace) {
    if (movingInplace) {
        leftoffset += Time.deltaTime*scriptwheelR[1].speed/(wheelCircumference/2.5f);
        rightoffset += Time.deltaTime*scriptwheelL[1].speed/(wheelCircumference/2.5f);
    } else {
        leftoffset += Time.deltaTime*scriptwheelR[1].speed/(wheelCircumference/2.5f);// offset is meters to move over seconds time its speed in meters
        rightoffset += Time.deltaTime*scriptwheelL[1].speed/(wheelCircumference/2.5f);
    }
    Vector2 tempVector = new Vector2 (0 , leftoffset);
    leftTrackMat.mainTextureOffset = tempVector;
    if (leftTrackMat.HasProperty ("_BumpMap")) leftTrackMat.SetTextureOffset ("_BumpMap", tempVector);
    tempVector = new Vector2 (0 , rightoffset);
    rightTrackMat.mainTextureOffset = tempVector;
    if (rightTrackMat.HasProperty ("_BumpMap")) rightTrackMat.SetTextureOffset ("_BumpMap", tempVector);
}

/// <summary>
/// Same crossed mapping as above: the left tread offset follows rightSpeed and the right one
/// follows leftSpeed.
/// </summary>
public virtual void updateTracks(float leftSpeed, float rightSpeed){
    leftoffset += Time.deltaTime*rightSpeed/(wheelCircumference/2.5f);// offset is meters to move over seconds time its speed in meters
    rightoffset += Time.deltaTime*leftSpeed/(wheelCircumference/2.5f);

    Vector2 tempVector = new Vector2 (0 , leftoffset);
    leftTrackMat.mainTextureOffset = tempVector;
    if (leftTrackMat.HasProperty ("_BumpMap")) leftTrackMat.SetTextureOffset ("_BumpMap", tempVector);
    tempVector = new Vector2 (0 , rightoffset);
    rightTrackMat.mainTextureOffset = tempVector;
    if (rightTrackMat.HasProperty ("_BumpMap")) rightTrackMat.SetTextureOffset ("_BumpMap", tempVector);
}

/// <summary>
/// Wraps a into the window [min, min+360) and returns it if it is at most max; otherwise it returns
/// the nearer bound. With min -10 and max 20: 350 becomes -10 and is kept, 100 gives 20, and 300
/// gives -10, since 300-5 is at least 180.
/// </summary>
public virtual float ClampAngle(float a, float min, float max) {
    //Makes sure max and min are in proper order
    while(max < min) max+=360;
    //Brings a to between 0 and 360
    while(a > max) a-=360;
    while(a < min) a+=360;
    return(a <= max)? a : (a-((max+min)/2) >= 180)? min : max;
}

/// <summary>
/// isPrimaryView is not passed on; the turret turns at most deltaTime*turretSpeed degrees per call
/// without interpolation.
/// </summary>
public virtual void updateTurretRotation(Transform turret, Transform weaponBarrel, Vector3 clampAngle, bool isPrimaryView, Vector3 targetPoint) {
	updateTurretRotation(turret, weaponBarrel, clampAngle, targetPoint, Time.deltaTime*turretSpeed, false);
}

/// <summary>
/// The turret target is LookRotation toward the point composed with a 180-degree yaw, so the
/// turret's local -z faces the target. Local x and then z are zeroed in two passes, rereading Euler
/// angles after each rebuild, to leave only yaw. The barrel looks from the target toward itself,
/// which also puts its -z on the target; its pitch is then pulled halfway toward the clamp range
/// and its local y and z are zeroed.
/// </summary>
public virtual void updateTurretRotation(Transform turret, Transform weaponBarrel, Vector3 clampAngle, Vector3 theTargetPoint, float speed, bool interpolate) {
    Quaternion newRot = new Quaternion();
    
    if (interpolate) {
    	turret.rotation = Quaternion.Lerp( turret.rotation, Quaternion.LookRotation( theTargetPoint - turret.position ) * Quaternion.Euler( 0, 180, 0 ), 0.5f );
	} else {
		newRot = Quaternion.RotateTowards(turret.rotation,Quaternion.LookRotation(theTargetPoint - turret.position)*Quaternion.Euler(0, 180, 0),speed);
	    turret.rotation = newRot;
	}
	
	Vector3 turretAngles = turret.localRotation.eulerAngles;
	turretAngles.x = 0;
	turret.localRotation = Quaternion.Euler(turretAngles);
	turretAngles = turret.localRotation.eulerAngles;
	turretAngles.z = 0;
	turret.localRotation = Quaternion.Euler(turretAngles);
    
    if (interpolate) {
	    weaponBarrel.rotation = Quaternion.Lerp( weaponBarrel.rotation, Quaternion.LookRotation( weaponBarrel.position - theTargetPoint ), 0.5f );
    } else {
	    newRot = Quaternion.RotateTowards(weaponBarrel.rotation,Quaternion.LookRotation(weaponBarrel.position - theTargetPoint),speed*1.5f);
	    weaponBarrel.rotation = newRot;
	}

    var x = weaponBarrel.localRotation.eulerAngles.x;
    var clampXAngle = ClampAngle(x, clampAngle.x, clampAngle.y);
    // Interpolate towards it
    x = Mathf.Lerp(x, clampXAngle, 0.5f);
    
    // Below looks "nicest"
    Vector3 barrelAngles = weaponBarrel.localRotation.eulerAngles;
    barrelAngles.x = x;
    weaponBarrel.localRotation = Quaternion.Euler(barrelAngles);
    barrelAngles = weaponBarrel.localRotation.eulerAngles;
    barrelAngles.y = 0;
    weaponBarrel.localRotation = Quaternion.Euler(barrelAngles);
    barrelAngles = weaponBarrel.localRotation.eulerAngles;
    barrelAngles.z = 0;
    weaponBarrel.localRotation = Quaternion.Euler(barrelAngles);
}

/// <summary>
/// Uses the interpolated mode, a Lerp of 0.5 per call; a PrimaryWeaponBarrel must exist whenever
/// PrimaryTurret does, and updateSecondaryTurret has the same rule for its pair.
/// </summary>
public virtual void updatePrimaryTurret(Vector3 theTargetPoint) {
    if (primaryTurret)
        updateTurretRotation(primaryTurret.transform, primaryWeaponBarrel.transform, primaryWeaponClampAngles, theTargetPoint, Time.deltaTime*turretSpeed, true);
}

public virtual void updateSecondaryTurret(Vector3 theTargetPoint) {
    if (secondaryTurret)
        updateTurretRotation(secondaryTurret.transform, secondaryWeaponBarrel.transform, secondaryWeaponClampAngles, theTargetPoint, Time.deltaTime*turretSpeed, true);
}

/// <summary>
/// Coasting decays motorSpeed by its own value times deltaTime (about 2% per 0.02 s step); driving
/// adds input*acceleration/mass*deltaTime. Pushing against the current motion zeroes speed first.
/// Going straight, every axle except index 0 gets -motorSpeed; near standstill a steer spins the
/// sides in opposite directions at half turnSpeed; when moving, the inner and outer sides get
/// different shares of turnSpeed. The spoked wheels end each step copying the mimic wheels.
/// </summary>
public virtual void updateVehicleTrackedWheels() {
    motorTorque = torque / 30.0f * Mathf.Abs(motorInput);
	// Torque under 1 is treated as none.
	if (motorTorque < 1.0f) motorTorque = 0.0f;
    if (motorInput == 0) {
        motorAccel -= 5.0f;
        if (motorAccel < 0) motorAccel = 0;
        motorSpeed -= motorSpeed * Time.deltaTime;
    }
    else {
        motorAccel = acceleration;
        motorSpeed += motorInput * motorAccel / motorMass * Time.deltaTime;
    }
    
    // Mathf.Lerp clamps its fraction, so above maxVehicleSpeed the angle stays at
    // minSteeringAngle.
    steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, theRigidbody.velocity.magnitude / maxVehicleSpeed);
    
    if (motorInput < 0 && motorSpeed > 0) {
        motorSpeed = 0; motorAccel = 0;
    }
    else if (motorInput > 0 && motorSpeed < 0) {
        motorSpeed = 0; motorAccel = 0;
    }
    
    updateTracks(false);
    
    if(Mathf.Abs(steeringInput) < 0.010f)
    {
        for(int i = 1; i < numOfWheelsPerSide; i++)
        {
            scriptwheelL[i].speed = scriptwheelR[i].speed = -motorSpeed;
        }
    }
    else
    {
        float steelInput = Mathf.Abs(steeringInput);
        if(Mathf.Abs(motorSpeed) < 0.05f)
        {
            if (steeringInput < 0)
                updateTrackedWheels((steelInput*turnSpeed*0.5f),(steelInput*-turnSpeed*0.5f));
            else if(steeringInput > 0 )
                updateTrackedWheels((steelInput*-turnSpeed*0.5f),(steelInput*turnSpeed*0.5f));
                
            updateTracks(true);
        }
        else
        {
            // A full steer with turnSpeed 50 gives 1-0.4*0.5 = 0.8; if |motorSpeed| plus
            // 0.6*turnSpeed exceeds motorSpeedMax it drops to 0.65, which slows the vehicle in the
            // turn.
            float steeringMultiplier = 1-(steelInput*0.4f*Mathf.Min(1, (turnSpeed/100.0f)));
            
            if ((Mathf.Abs(motorSpeed)+(steelInput*turnSpeed*0.6f)) > motorSpeedMax)
                steeringMultiplier = steeringMultiplier-0.15f;
            
            if ((motorSpeed > 0) || (motorInput == 0)) {
                if (steeringInput < 0)
                    updateTrackedWheels(-(motorSpeed*steeringMultiplier)+(steelInput*turnSpeed*0.4f),-(motorSpeed*steeringMultiplier)-(steelInput*turnSpeed*0.6f));
                else
                    updateTrackedWheels(-(motorSpeed*steeringMultiplier)-(steelInput*turnSpeed*0.6f),-(motorSpeed*steeringMultiplier)+(steelInput*turnSpeed*0.3f));                    
            } else {
                if (steeringInput < 0)
                    updateTrackedWheels(-(motorSpeed*steeringMultiplier)-(steelInput*turnSpeed*0.4f),-(motorSpeed*steeringMultiplier)+(steelInput*turnSpeed*0.6f));
                else
                    updateTrackedWheels(-(motorSpeed*steeringMultiplier)+(steelInput*turnSpeed*0.6f),-(motorSpeed*steeringMultiplier)-(steelInput*turnSpeed*0.4f));                    
            }
        }
    }
    
    spokedWheelsFront.transform.rotation = mimicWheelL.rotation;
    spokedWheelsBack.transform.rotation = mimicWheelR.rotation;
}
    
/// <summary>
/// Steered wheels aim along (s*a/90, 0, 1-|s*a/90|), where s is steeringInput and a is
/// steeringAngle: with a=45 and s=1 that is (0.5, 0, 0.5), a 45-degree yaw. They recentre at rate 8
/// and follow steering at rate 1. Drive only runs when a drive flag is set; motorTorque has a floor
/// of 1 here, so the drag step divides by at least 1.
/// </summary>
public virtual void updateVehicleWheels() {
    // On input, slowly or instance rotate wheels
    float lerpMuliplier; 
    if (steeringInput == 0) lerpMuliplier = 8;
    else lerpMuliplier = 1;
    float angleModifier = 0;
	if (reverseNetworkSteeringInput) angleModifier = 180.0f;
    if (frontWheelSteering) wheelFL.localRotation = wheelFR.localRotation = Quaternion.Lerp(wheelFR.localRotation, Quaternion.Euler(0, angleModifier, 0)*Quaternion.LookRotation(new Vector3(steeringInput*(steeringAngle/90),0,1 + -1*Mathf.Abs(steeringInput*(steeringAngle/90)))), lerpMuliplier*Time.deltaTime);
    if (rearWheelSteering) wheelBL.localRotation = wheelBR.localRotation = Quaternion.Lerp(wheelBR.localRotation, Quaternion.Euler(0, angleModifier, 0)*Quaternion.LookRotation(new Vector3(steeringInput*(steeringAngle/90),0,1 + -1*Mathf.Abs(steeringInput*(steeringAngle/90)))), lerpMuliplier*Time.deltaTime);
    
    if (frontWheelDrive || rearWheelDrive) {
        motorTorque = torque / 30.0f * Mathf.Abs(motorInput);
        if (motorTorque < 1.0f) motorTorque = 1.0f;
        motorAccel = acceleration;
        
        // steeringAngle approaches maxSteeringAngle by deltaTime each step.
        steeringAngle = Mathf.Lerp(steeringAngle, maxSteeringAngle, Time.deltaTime);
        
        if (motorInput == 0) {
            // Coasting loses 20% per second here, plus the drag step below: with motorTorque at
            // its floor of 1 and drag 1, that adds about 100% per second, so speed decays at about
            // 1.2 per second overall.
            motorSpeed -= motorSpeed*Time.deltaTime*0.2f;
        }
        else {
            motorSpeed += motorInput * motorAccel / motorMass * Time.deltaTime;
        }
        
        if (motorInput < 0 && motorSpeed > 0) {
            motorSpeed = 0;
        }
        else if (motorInput > 0 && motorSpeed < 0) {
            motorSpeed = 0;
        }
        
        if (frontWheelDrive) scriptWheelFL.speed = scriptWheelFR.speed = -motorSpeed;
        if (rearWheelDrive) scriptWheelBL.speed = scriptWheelBR.speed = -motorSpeed;
        
        // At full input (motorTorque about 16.7, drag 1) this removes about 6% of speed per
        // second.
        motorSpeed += -motorSpeed * motorDrag / motorTorque * Time.deltaTime;
    }
}

/// <summary>
/// Returns the unsigned yaw angle, made negative when rot2+90 is closer to rot1 than rot2-90. With
/// rot1 10 and rot2 20 the result is +10; with rot1 30 and rot2 20 it is -10, so the sign follows
/// rot2 minus rot1 within ±180.
/// </summary>
public virtual float getAngleDifference (float rot1, float rot2)
{
	Quaternion q1 = Quaternion.Euler(0, rot1, 0);
	Quaternion q2 = Quaternion.Euler(0, rot2, 0);
	float angle1 = Quaternion.Angle(q1, q2);
	float angle2 = Quaternion.Angle(q1, Quaternion.Euler(0, rot2+90, 0));
	float angle3 = Quaternion.Angle(q1, Quaternion.Euler(0, rot2-90, 0));
	
	if (angle2 < angle3) angle1 = -angle1;
	
	return angle1;
}

public virtual GameObject findChild(string name) {
    return findChild(name, transform);
}

/// <summary>
/// Depth-first search in child order: each child's name is checked before its own children are
/// searched, and the first match wins. Returns null when nothing matches; the theTransform
/// parameter hides the field of the same name.
/// </summary>
public virtual GameObject findChild(string name, Transform theTransform) {
    GameObject theGameObject = null;
    Transform child;
    int count = theTransform.childCount;
    
    for(int i=0; i<count; i++) {
        child = theTransform.GetChild(i);
        if(child.name == name ) {
            return child.gameObject;
        }
        if (child.childCount != 0) {
            theGameObject = findChild(name, child);
            if(theGameObject) {
                return theGameObject;
            }
        }
    }
    return null;
}
}
