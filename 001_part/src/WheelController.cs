using System;
using UnityEngine;

/// <summary>
/// One wheel of a VehicleController, on the wheel's axle: a ray cast down from the axle finds the
/// ground, the suspension pushes the chassis up from it, and friction pulls the chassis along the
/// wheel toward the wheel's rolling speed (set by the vehicle for driven wheels, else following the
/// ground) and holds it against sliding sideways. thisWheel, the mesh, spins with the speed.
/// TrackedWheelController is the tracked variant.
/// </summary>
[Serializable]
public class WheelController : MonoBehaviour
{
	[NonSerialized]
	public VehicleController vehicleControllerScript;
	// the vehicle's motor turns it
	[NonSerialized]
	public bool driven;
	// rolling speed along the wheel's forward axis, in metres per second
	[NonSerialized]
	public float speed;
	[NonSerialized]
	public Transform thisWheel;

	public float forwardFriction = 1500;
	public float forwardSlipFriction = 1000;
	public float forwardSlipForce = 1500;
	public float forwardSlipVelocity = 10;
	public float forwardStiffnessFactor = 0.5f;
	public float sidewaysFriction = 1500;
	public float sidewaysSlipFriction = 1000;
	public float sidewaysSlipForce = 1500;
	public float sidewaysSlipVelocity = 10;
	public float sidewaysStiffnessFactor = 0.5f;
	public float sidewaysDamp = 0;
	// 0 keeps full friction whatever the load; 1 scales it by the suspension's compression
	public float compressionFrictionFactor = 0.5f;
	// seconds over which the friction follows a change; 0 follows at once
	public float frictionSmoothing = 1;

	protected Transform theTransform;
	// the child that carries the wheel mesh up and down with the suspension
	protected Transform suspensionJoint;
	protected Rigidbody rootChassis;
	protected int playerMask;
	protected bool isInitialized;
	protected bool isHit;
	protected RaycastHit hit;
	protected int mass;
	protected float wheelRadius = 0.5f;
	protected float wheelCircumference = Mathf.PI;
	protected float suspensionRange;
	protected float suspensionForce;
	protected float suspensionDamp;
	protected float forwardSlip;
	protected float sideSlip;
	protected float usedForwardFriction;
	protected float usedSidewaysFriction;
	protected bool emergencyBreak;

	/// <summary>
	/// The vehicle turns its wheels on when a driver gets in.
	/// </summary>
	public virtual void Awake()
	{
		enabled = false;
	}

	/// <summary>
	/// The wheel mesh is the child of the axle's "WheelJoint" named as the axle up to its first
	/// underscore ("WheelL1_Axle" holds "WheelL1").
	/// </summary>
	public virtual void initialize()
	{
		isInitialized = true;
		theTransform = transform;
		suspensionJoint = theTransform.FindChild("WheelJoint");
		thisWheel = suspensionJoint.FindChild(name.Split('_')[0]);
		rootChassis = vehicleControllerScript.theRigidbody;
		playerMask = GameControllerScript.theInstance.wheelColliderIgnoreMask.value;
	}

	public virtual void setWheelAttributes(int aMass, float aRadius, float aSuspensionRange, float aSuspensionForce, float aSuspensionDamp)
	{
		mass = aMass;
		wheelRadius = aRadius;
		wheelCircumference = wheelRadius * Mathf.PI * 2;
		suspensionRange = aSuspensionRange;
		suspensionForce = aSuspensionForce;
		suspensionDamp = aSuspensionDamp;
	}

	/// <summary>
	/// Looks for the ground under the axle, from half a metre above it down to full extension,
	/// and lets the wheel mesh hang there (or fully out without ground).
	/// </summary>
	public virtual void updateSuspension()
	{
		if (!isInitialized) return;
		Vector3 down = -theTransform.up;
		isHit = Physics.Raycast(theTransform.position - down * 0.5f, down, out hit, 0.5f + suspensionRange + wheelRadius, playerMask);
		float travel = isHit ? hit.distance - 0.5f - wheelRadius : suspensionRange;
		suspensionJoint.position = theTransform.position + down * Mathf.Clamp(travel, -suspensionRange, suspensionRange);
	}

	public virtual void FixedUpdate()
	{
		if (!rootChassis) return;
		updateSuspension();
		if (!isHit)
		{
			// a wheel in the air slows down by itself
			speed -= speed * Time.deltaTime;
			return;
		}

		Vector3 up = theTransform.up;
		Vector3 contact = theTransform.position;
		Vector3 localVelocity = theTransform.InverseTransformDirection(rootChassis.GetPointVelocity(contact));

		// 1 with the ground half a metre under the ray's start, 0 at full extension
		float compression = 1 - (hit.distance - 0.5f) / (suspensionRange + wheelRadius);
		Vector3 springForce = up * (compression * suspensionForce);
		Vector3 dampingForce = up * (-localVelocity.y * suspensionDamp);

		if (emergencyBreak) speed = 0;
		float forwardOff = localVelocity.z - speed;
		float forwardGrip = Mathf.Lerp(forwardFriction, forwardSlipFriction, forwardSlip * forwardSlip);
		forwardGrip = Mathf.Lerp(forwardGrip, forwardGrip * compression, compressionFrictionFactor);
		float sidewaysGrip = Mathf.Lerp(sidewaysFriction, sidewaysSlipFriction, sideSlip * sideSlip);
		sidewaysGrip = Mathf.Lerp(sidewaysGrip, sidewaysGrip * compression, compressionFrictionFactor);
		if (frictionSmoothing > 0)
		{
			usedForwardFriction = Mathf.Lerp(usedForwardFriction, forwardGrip, Time.deltaTime / frictionSmoothing);
			usedSidewaysFriction = Mathf.Lerp(usedSidewaysFriction, sidewaysGrip, Time.deltaTime / frictionSmoothing);
		}
		else
		{
			usedForwardFriction = forwardGrip;
			usedSidewaysFriction = sidewaysGrip;
		}

		Vector3 forwardForce = theTransform.TransformDirection(new Vector3(0, 0, -forwardOff)) * usedForwardFriction;
		Vector3 sidewaysForce = theTransform.TransformDirection(new Vector3(-localVelocity.x, 0, 0)) * (usedSidewaysFriction + sidewaysDamp);
		forwardSlip = Mathf.Clamp01(Mathf.Lerp(forwardForce.magnitude / forwardSlipForce, Mathf.Abs(forwardOff) / forwardSlipVelocity, forwardStiffnessFactor));
		sideSlip = Mathf.Clamp01(Mathf.Lerp(sidewaysForce.magnitude / sidewaysSlipForce, Mathf.Abs(localVelocity.x) / sidewaysSlipVelocity, sidewaysStiffnessFactor));

		rootChassis.AddForceAtPosition(springForce + dampingForce + forwardForce + sidewaysForce, contact);

		// an undriven wheel rolls with the ground
		if (!driven && !emergencyBreak) speed += forwardOff;
	}

	public virtual void Update()
	{
		if (thisWheel) thisWheel.Rotate(360 * (speed / wheelCircumference) * Time.deltaTime, 0, 0);
	}

	/// <summary>
	/// Spins the mesh at the given speed without touching the physics (a vehicle turning on the
	/// spot, seen from another player's machine).
	/// </summary>
	public virtual void staticRotation(float staticSpeed)
	{
		if (!isInitialized) initialize();
		thisWheel.Rotate(360 * (staticSpeed / wheelCircumference) * Time.deltaTime, 0, 0);
	}

	/// <summary>
	/// A braking wheel locks: it stops rolling and its friction holds the vehicle.
	/// </summary>
	public virtual void setEmergencyBreak(bool aMode)
	{
		emergencyBreak = aMode;
	}
}
