/*
 * Wheel for a tracked vehicle that replaces the base wheel physics with its own suspension and
 * friction model. Awake leaves the component disabled; initialize, also run lazily by
 * staticRotation, finds the wheel mesh from the object's name and takes the chassis rigidbody.
 * Each FixedUpdate calls the base updateSuspension and, while isHit is set, pushes spring, damping
 * and friction forces into the chassis. It also tracks a rolling speed that Update turns into mesh
 * rotation, and that decays while the wheel is off the ground.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackedWheelController : WheelController
{
	public TrackedWheelController()
	{
	}

	public override void Awake() 
    {
    	// With frictionSmoothing at 0, FixedUpdate always takes the unsmoothed friction branches.
    	enabled = false;
    	frictionSmoothing = 0;
	}
	
	public override void initialize()
    {
        isInitialized = true;
        var name1 = name;
  		// The mesh name is the part of this object's name before the first underscore, so
  		// "Tread_L3" looks up child "Tread" under WheelJoint.
  		var splitResult = name1.Split("_"[0]);
        theTransform = transform;
        suspensionJoint = theTransform.FindChild("WheelJoint");
        thisWheel = suspensionJoint.FindChild(splitResult[0]);
        rootChassis = vehicleControllerScript.theRigidbody;
        playerMask = GameControllerScript.theInstance.wheelColliderIgnoreMask.value;
    }

    public override void FixedUpdate ()
    {
        // No physics runs until initialize has assigned the chassis.
        if (!rootChassis) { return; }
		updateSuspension();
        Vector3 worldVert = -theTransform.up;
        if (isHit)
        {
            Vector3 worldContactPoint = theTransform.position;
            // The contact point is raised to the chassis centre-of-mass height, so the forces act
            // at that level.
            worldContactPoint.y += rootChassis.worldCenterOfMass.y - rootChassis.position.y;
            Vector3 pointVelocityAtWheel = rootChassis.GetPointVelocity(worldContactPoint);

            // toCOM is a compression factor: with suspensionRange 1, wheelRadius 0.5 and
            // hit.distance 0.8, (0.8 - 0.5) / 1.5 = 0.2, giving 1 - 0.2 = 0.8 of suspensionForce.
            float toCOM = (hit.distance - 0.5f) / (suspensionRange + wheelRadius);
            toCOM = -toCOM + 1;
            Vector3 springForce = -worldVert * toCOM * suspensionForce;

            Vector3 localizedVelocity = theTransform.InverseTransformDirection(pointVelocityAtWheel);
            // Only the velocity along the wheel's up axis is kept, so this damping opposes
            // vertical motion alone.
            localizedVelocity.z = localizedVelocity.x = 0;
            Vector3 dampingForce = theTransform.TransformDirection(localizedVelocity) * -suspensionDamp;

            // Forward slip is the chassis's forward velocity at the wheel minus the wheel's
            // current rolling speed.
            float wheelOffVelocity = theTransform.InverseTransformDirection(pointVelocityAtWheel).z - speed;
            // Grip blends from forwardFriction toward forwardSlipFriction by slip squared, then
            // compressionFrictionFactor blends in scaling by compression.
            float wheelOffForwardsForce = Mathf.Lerp(forwardFriction, forwardSlipFriction, forwardSlip * forwardSlip);
            wheelOffForwardsForce = Mathf.Lerp(wheelOffForwardsForce, wheelOffForwardsForce * toCOM * 1, compressionFrictionFactor);

            Vector3 forwardFrictionForce = new Vector3();
            if (frictionSmoothing > 0)
            {
                usedForwardFriction = Mathf.Lerp(usedForwardFriction, wheelOffForwardsForce, Time.deltaTime / frictionSmoothing);
            } else
            {
                usedForwardFriction = wheelOffForwardsForce;
                forwardFrictionForce = theTransform.TransformDirection(new Vector3(0, 0, -wheelOffVelocity)) * usedForwardFriction;
                forwardSlip = Mathf.Lerp(forwardFrictionForce.magnitude / forwardSlipForce, wheelOffVelocity / forwardSlipVelocity, forwardStiffnessFactor);
            }

            float wheelOffSidewaysVelocity = theTransform.InverseTransformDirection(pointVelocityAtWheel).x;
            float wheelOffSidewaysVelocityForce = Mathf.Lerp(sidewaysFriction, sidewaysSlipFriction, sideSlip * sideSlip);
            wheelOffSidewaysVelocityForce = Mathf.Lerp(wheelOffSidewaysVelocityForce, wheelOffSidewaysVelocityForce * toCOM * 1, compressionFrictionFactor);

            float usedSidewaysFriction = 0f;
            if (frictionSmoothing > 0)
            {
                usedSidewaysFriction = Mathf.Lerp(usedSidewaysFriction, wheelOffSidewaysVelocityForce, Time.deltaTime / frictionSmoothing);
            } else
            {
                usedSidewaysFriction = wheelOffSidewaysVelocityForce;
            }

            Vector3 sidewaysFrictionForce = theTransform.TransformDirection(new Vector3(-wheelOffSidewaysVelocity, 0, 0)) * usedSidewaysFriction;
            sideSlip = Mathf.Lerp(sidewaysFrictionForce.magnitude / sidewaysSlipForce, wheelOffSidewaysVelocity / sidewaysSlipVelocity, sidewaysStiffnessFactor);

            localizedVelocity = theTransform.InverseTransformDirection(pointVelocityAtWheel);
            // Only sideways velocity is kept, which yields an extra lateral damping force.
            localizedVelocity.z = localizedVelocity.y = 0;
            Vector3 wheelCircumferenceStuff = theTransform.TransformDirection(localizedVelocity) * -sidewaysDamp;

            // The visible joint follows the ground by at most Time.deltaTime units per step and is
            // never raised more than suspensionRange above the wheel transform.
            suspensionJoint.position = Vector3.MoveTowards(suspensionJoint.position, theTransform.position + worldVert * Mathf.Max(hit.distance - 0.5f - wheelRadius, -suspensionRange), Time.deltaTime);

            // Adding the slip difference makes speed equal the wheel's forward ground velocity.
            speed += wheelOffVelocity;
            // Spring force is scaled to 80% and sideways friction to 50% before everything is
            // applied at the raised contact point.
            rootChassis.AddForceAtPosition(springForce * 0.8f + dampingForce + forwardFrictionForce + sidewaysFrictionForce * 0.5f + wheelCircumferenceStuff, worldContactPoint);
        } else
        {
            // In the air the rolling speed loses the fraction deltaTime each step, about 2% per
            // step at a 0.02 s step.
            speed -= speed * Time.deltaTime;
        }
    }
    
    public override void Update ()
    {
        // Degrees per second equal 360 times revolutions per second: speed 2 with circumference 1
        // turns the mesh 720° per second about its x axis.
        thisWheel.Rotate(360 * (speed / wheelCircumference) * Time.deltaTime, 0, 0);
    }
    
    
    public override void setWheelAttributes(int aMass, float aRadius, float aSuspensionRange, float aSuspensionForce, float aSuspensionDamp)
    {
        wheelRadius = aRadius;
        mass = aMass;
        // Circumference is 2πr; the suspension range is stored doubled and the damping at 1.25
        // times the passed value.
        wheelCircumference = wheelRadius * 3.1415927f * 2;
        suspensionRange = aSuspensionRange * 2;
        suspensionForce = aSuspensionForce;
        suspensionDamp = aSuspensionDamp * 1.25f;
    }
    
    public override void staticRotation(float staticSpeed)
    {
        // Lazy initialization lets the wheel spin visually before any physics has run.
        if (!isInitialized) initialize();
    	
        thisWheel.Rotate(360 * (staticSpeed / wheelCircumference) * Time.deltaTime, 0, 0);
    }
    
    /// <summary>
    /// Tracks take no emergency brake, so this accepts the call and ignores it.
    /// </summary>
    public override void setEmergencyBreak(bool aMode)
    {
    }
}
