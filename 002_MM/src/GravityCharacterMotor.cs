using UnityEngine;

[RequireComponent (typeof (CharacterController))]
public class GravityCharacterMotor : MonoBehaviour
{
	public float maxForwardSpeed = 1.5f;
	public float maxBackwardsSpeed = 1.5f;
	public float maxSidewaysSpeed = 1.5f;
	/// <summary>
	/// Largest change in velocity per call while grounded, multiplied by speedBoost. At 0.2 and
	/// boost 1, each call moves the velocity at most 0.2 toward the target.
	/// </summary>
	public float maxVelocityChange = 0.2f;
	[System.NonSerialized]
	public float speedBoost = 1f;
	
	public float gravity = 10.0f;
	
	public bool canJump = true;
	public float jumpHeight = 1.0f;
	public bool isSliding = false;
	[System.NonSerialized]
	public bool grounded = true;
	[System.NonSerialized]
	public bool isRunning = true;
	[System.NonSerialized]
	public bool sides = false;
	[System.NonSerialized]
	public bool jumping = false;
	[System.NonSerialized]
	public bool isSprinting = false;
	Vector3 m_groundSlide = Vector3.up;
	/// <summary>
	/// grounded may flip only when this much time has passed since its last flip: 0.2 s to leave
	/// the ground, 0.1 s to land.
	/// </summary>
	float fallThreshold = 0.2f;
	float groundedThreshold = 0.1f;
	float groundedChangeTimer = 0f;
	[System.NonSerialized]
	public bool isCrouch = false;
	public float maxRotationSpeed = 270;
	[System.NonSerialized]
	public bool parachuteDeployed = false;
	public Vector3 forwardVector = Vector3.forward;
	
	[System.NonSerialized]
	public int state;
	
	float currentSlope = 0;
	protected Quaternion alignCorrection;
	
	bool firstframe = true;
	Vector3 fallVelocity = Vector3.zero;

	Vector3 lastPosition = Vector3.zero;
	/// <summary>
	/// Holds twice the position, and zero means cleared. Halve it before comparing with a real
	/// position.
	/// </summary>
	Vector3 lastPositionAntiHack = Vector3.zero;
	Vector3 characterVelocity = Vector3.zero;
	
	Vector3 m_desiredMovementDirection;
	Vector3 m_desiredFacingDirection;
	
	Vector3 contactPoint;
	Vector3 contactNormal;
	
	CharacterController controller;
	
	bool doNextJump = false;
	float nextJumpTime;
	float lastJumpTime;
	
	float groundedTime;
	
	bool isFalling = false;
	/// <summary>
	/// Every grounded call resets this to the current time, so free-fall and parachute timing count
	/// from the last grounded frame.
	/// </summary>
	float inAirTime = -1;
	
	float freeFallTime; //set in setInAir
	
	void Awake ()
	{
		isSprinting = false;
		
		// Seeds lastPosition so the first measured velocity is not taken from the world origin.
		updatePosition(this.transform.position);
		
	}
	
	void Start()
	{
		controller = GetComponent(typeof(CharacterController)) as CharacterController;
		alignCorrection = new Quaternion();
		// Inverse of the rotation that looks along forwardVector. It turns forwardVector onto
		// Vector3.forward, and with the default forwardVector it is the identity.
		alignCorrection.SetLookRotation(forwardVector, Vector3.up);
		alignCorrection = Quaternion.Inverse(alignCorrection);
		
		isRunning = true;
	}
	
	void OnEnable(){
		// A motor enabled again starts out standing, with the air timer restarted.
		inAirTime = Time.time;
		isFalling = false;
		jumping = false;
		grounded = true;
		updatePosition(this.transform.position);
	}
	
	public void setSpeed(float scalar){
		speedBoost = scalar;
	}
	
	// The character's scripts send setSprint when the Sprint key is pressed and released.
	public void setSprint(bool sprint){
		isSprinting = sprint;
	}
	
	public Vector3 desiredMovementDirection {
		get {
			return m_desiredMovementDirection;
		}
		// Only lengths above 1 are cut back, so partial analog input keeps its strength.
		set {
			m_desiredMovementDirection = value;
			//stop overspeed diagonals
			if(m_desiredMovementDirection.magnitude > 1f)
				m_desiredMovementDirection = m_desiredMovementDirection.normalized;
		}
	}
	
	
	public Vector3 desiredFacingDirection {
		get {
			return m_desiredFacingDirection;
		}
		set {
			m_desiredFacingDirection = value;
			
			// Make sure the direction is normalized if its magnitude is greater than 1
			if (m_desiredFacingDirection.magnitude > 1f)
				m_desiredFacingDirection = m_desiredFacingDirection.normalized;
		}
	}
	
	
	//ground slide vars
	public Vector3 groundSlide {
		get {
			return m_groundSlide;
		}
		set {
			m_groundSlide = value;
			
			// Make sure the direction is normalized if its magnitude is greater than 1
			if (m_groundSlide.sqrMagnitude > 1)
				m_groundSlide = m_groundSlide.normalized;
		}
	}
	
	
	/// <summary>
	/// Example: maxForwardSpeed 3, maxSidewaysSpeed 1.5, full diagonal input (0.707,0,0.707). The
	/// ratio is 2, the scaled vector is (0.894,0,0.447), capFactor is about 1.90, and the local
	/// velocity is about (1.34,0,1.34) before rotating into world space.
	/// </summary>
	public Vector3 desiredVelocity {
		get {
			if(m_desiredMovementDirection == Vector3.zero)
				return Vector3.zero;
			
			//take the actual max speed values and create the ratio of forward (or backwards) speed to sideways speed
			float maxSidewaysChange = ( m_desiredMovementDirection.z > 0f ? maxForwardSpeed / maxSidewaysSpeed : maxBackwardsSpeed / maxSidewaysSpeed);
			
			//Scale the z value down by this ratio then normalize - this will give us a resulting vector that is unevenly scaled by the ratio
			Vector3 scaledVelocity = new Vector3(m_desiredMovementDirection.x, 0, m_desiredMovementDirection.z / maxSidewaysChange).normalized;
			
			//Last we cap the vector with the max speed, so the player moves at the right speed in any direction
			float capFactor = new Vector3(scaledVelocity.x, 0, scaledVelocity.z * maxSidewaysChange).magnitude * maxSidewaysSpeed;
			
			
			//retain sensitivity
			//we've now ensured that the player can move in any direction at the right ratio, with maxspeed enforced
			//switch now to assign sensitivity back
			Vector3 velocity = m_desiredMovementDirection * capFactor;
			
			
			
			// On ground steeper than the controller's slopeLimit, speed drops to 10%.
			if(grounded && currentSlope > controller.slopeLimit)
				return transform.rotation * (velocity * .1f);
				
			// A mostly vertical contact normal scales speed by upFactor/1.1, so flat ground (1)
			// gives about 0.91. Near-vertical contacts (up to 0.3) keep full speed.
			float upFactor = Mathf.Abs(Vector3.Dot(Vector3.up, contactNormal));
			if(upFactor > 0.3f){ //Does the current normal face too much in the wrong direction
				
				float scale = upFactor/1.1f;
				return transform.rotation * (velocity * scale); //No upward slides, sliding down along side?
			}
			
			//Everything is normal
			return transform.rotation * velocity;
		}
	}
	
	
	
	
	void UpdateFacingDirection()
	{
		// By default, we want the character to face where they're actually moving
		float m_deltaMovementStrength = desiredFacingDirection.magnitude;
		
		// Facing strength w blends the two. At w=0 the character faces its world-space movement,
		// at w=1 it faces desiredFacingDirection as given.
		Vector3 desiredDirection =  transform.rotation * desiredMovementDirection * (1-m_deltaMovementStrength) + desiredFacingDirection * m_deltaMovementStrength;
		
		// Can't face a direction that is straight up or straight down
		desiredDirection = Util.ProjectOntoPlane(desiredDirection, transform.up);
		
		// Keep the character's original orientation aligned with the model's orientation
		desiredDirection = alignCorrection * desiredDirection;
		
		// Directions shorter than 0.1 are ignored, so no look rotation is built from a near-zero
		// vector.
		if(desiredDirection.sqrMagnitude > 0.01f)
		{
			// Find two directions on the same plane and rotate between them
			Vector3 newDirection = Util.ConstantSlerp(transform.forward, desiredDirection, maxRotationSpeed * Time.deltaTime);
			newDirection = Util.ProjectOntoPlane(newDirection, transform.up);
			
			Quaternion desiredRotation = new Quaternion();
			desiredRotation.SetLookRotation(newDirection, transform.up);
			// Turning is capped at 180 degrees per second on top of maxRotationSpeed.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, desiredRotation, 180 * Time.deltaTime);
		}
	}
	
	
	public void UpdateVelocity(){
		if(controller == null)
			controller = GetComponent(typeof(CharacterController)) as CharacterController;
		
		Vector3 velocity = controller.velocity;
		
		// The first call and a stopped controller both start from rest.
		if(firstframe || velocity == Vector3.zero){
			velocity = Vector3.zero;
			firstframe = false;
		}
		
		Vector3 newVelocity = velocity;
		
		
		if(grounded){
			
			if(isFreeFalling())
				return;
			
			
			Vector3 targetVec = desiredVelocity - velocity;
			
			if(targetVec.magnitude > maxVelocityChange * speedBoost)
				targetVec = targetVec.normalized * (maxVelocityChange * speedBoost);
			
			newVelocity += targetVec;
			
			// A jump request expires 0.5 s after doJump.
			if(doNextJump && Time.time > nextJumpTime)
				doNextJump = false;
			
			// A jump needs 0.5 s since the last airborne call (groundedTime) and 0.5 s since the
			// last jump.
			if(canJump && doNextJump && Time.time - groundedTime > .5f && Time.time - lastJumpTime > .5f ) {
				
				doNextJump = false;
				// Below 2 units/s of measured speed the computed velocity is kept. Faster, the
				// jump carries the measured velocity plus 0.8 units of local forward.
				if(characterVelocity.sqrMagnitude < 4f){
					fallVelocity = newVelocity;
				}
				else {
					fallVelocity = characterVelocity + (transform.TransformPoint(0,0,.8f) - transform.position);
				}
				
				// Apply the jumping force to the velocity.
				fallVelocity.y = jumpHeight * 5.0f;
				
				this.SendMessage("playJumpSound");
				this.SendMessage("playJumpAnimation");
				jumping = true;
				lastJumpTime = Time.time;
				
			}
			else{
				// A steady downward push of half gravity keeps the controller touching the ground,
				// which CharacterController.isGrounded needs.
				fallVelocity = Vector3.up * -gravity * .5f;
			}
			
			newVelocity += fallVelocity;
			
			//stop jump anim change when falling from ledge
			if(!jumping)
				fallVelocity = new Vector3(newVelocity.x, -gravity * 0.5f, newVelocity.z);
			
			inAirTime = Time.time;
		}
		else if(parachuteDeployed || (isFalling && isFreeFalling())){ //in air, and parachute is open, or free falling, use second set of angular limitations
			jumping = false;
			
			// Air steering closes half the gap to four times the desired speed per second,
			// horizontally only.
			Vector3 direction = desiredVelocity*4f - velocity;
			direction.y = 0;
			
			fallVelocity += (direction * 0.5f * Time.deltaTime);
			
			if(!parachuteDeployed)
				fallVelocity.y -= Mathf.Max(-117f, gravity * 1.5f * Time.deltaTime);
			else if(fallVelocity.y < -gravity * 1f){
				if(Time.time - groundedTime < .2){
					fallVelocity.y -= fallVelocity.y * 1f * Time.deltaTime;
				}
				else if(fallVelocity.y < -gravity * 4f ){
					fallVelocity.y -= fallVelocity.y * 0.3f * Time.deltaTime;
				}
				else{
					fallVelocity.y += (gravity * .7f) * Time.deltaTime;
				}
				if(fallVelocity.y > -gravity * 1.2f) //normalize when parachuting at first
					fallVelocity.y = -gravity * 1.2f;
			}
			else{
				fallVelocity.y = -gravity * 1.2f;
			}
			
			newVelocity = fallVelocity;
		}
		else{
			fallVelocity.y -= Mathf.Max(-117f, gravity * 1.5f * Time.deltaTime);
			newVelocity = fallVelocity;
			
			// While airborne, groundedTime keeps the time of the latest airborne call.
			groundedTime = Time.time;
			
		}
		
		Vector3 trueVelocity = newVelocity;
		
		if(grounded){
			Vector3 normGrSlide = groundSlide;
			float angle = Vector3.Angle(Vector3.up, normGrSlide);
			
			// Sliding starts when the ground normal is more than min(60, slopeLimit) degrees from
			// up.
			if(angle > Mathf.Min(60, controller.slopeLimit)) {
				
				// Flipping y and then OrthoNormalize gives a direction along the slope. Flattened,
				// it adds a 1 unit/s horizontal downhill push.
				Vector3 walkableNormal = new Vector3(normGrSlide.x, -normGrSlide.y, normGrSlide.z); //Choose the run-direction of the slope, by projecting
				
				Vector3.OrthoNormalize(ref normGrSlide, ref walkableNormal);
				
				walkableNormal.y = 0;
				walkableNormal.Normalize();
				
				trueVelocity += (walkableNormal);
				
				isSliding = true;
				
				
				// Reset to up so the push applies once, until the ground raycast refreshes the
				// normal.
				groundSlide = Vector3.up;
				
			}
			else{
				isSliding = false;
			}
			
			currentSlope = angle;
		}
		
		
		//just in cases...
		if(!float.IsNaN((trueVelocity * Time.deltaTime).x)){
			
			//reset antihack position
			if(lastPositionAntiHack != Vector3.zero){
				// Cleared once the body is more than 0.2 units (squared 0.04) from the halved
				// stored point.
				if((transform.position - lastPositionAntiHack/2f).sqrMagnitude > .04f){
					lastPositionAntiHack = Vector3.zero;
				}
			}
			
			//move
			CollisionFlags movefinish = controller.Move(trueVelocity * Time.deltaTime);
			
			
			
			if(controller.isGrounded){
				RaycastHit ghit;
				// Ground normal lookup: a short ray from 0.2 above down radius+0.3, then a 5-unit
				// ray from the last low contact, and otherwise flat.
				if(Physics.Raycast(transform.position + new Vector3(0, .2f, 0), -Vector3.up, out ghit, controller.radius + .3f)){
					groundSlide = ghit.normal;
				}
				else if(Physics.Raycast(contactPoint + new Vector3(0, .2f, 0), -Vector3.up, out ghit, 5f)){
					groundSlide = ghit.normal;
				}
				else{
					groundSlide = Vector3.up;
				}
			}
			
			if(grounded != controller.isGrounded){
				if((grounded && Time.time > groundedChangeTimer + fallThreshold) || (!grounded && Time.time > groundedChangeTimer + groundedThreshold)){
					grounded = controller.isGrounded;
					
					if(grounded && !isFreeFalling()){
						if(isFalling || jumping){
							isFalling = false;
							jumping = false;
							
							this.SendMessage("playLandAnimation");
						}
					}
					else if(!grounded && !isFalling){
						
						// Free fall begins 2 s after a jump or 1.25 s after walking off. A
						// parachute is allowed after half of that: 1 s or 0.625 s.
						if(jumping)
							freeFallTime = 2f;
						else
							freeFallTime = 1.25f;
						
						isFalling = true;
						
						if(parachuteDeployed || isFreeFalling())
							isSprinting = false;
						
						if(!jumping)
							this.SendMessage("playFallAnimation", true);
					}
					
					groundedChangeTimer = Time.time;
				}
			}
			
			sides = (movefinish & CollisionFlags.Sides) != 0;
		}
		
		characterVelocity = (transform.position - lastPosition) / Time.deltaTime;
		lastPosition = transform.position;
		lastPositionAntiHack = transform.position * 2f;
	}
	
	/// <summary>
	/// Call after teleporting so the jump in position is not read as velocity.
	/// </summary>
	public void updatePosition(Vector3 v){
		lastPosition = v;
		lastPositionAntiHack = v * 2f;
	}
	
	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		if(!controller)
			return;

		// Only hits below a point half a unit above the capsule's bottom (position.y + center.y -
		// height/2) count as ground contacts.
		if(hit.point.y < transform.position.y + controller.center.y - controller.height*.5 + .5){
			contactPoint = hit.point;
			contactNormal = hit.normal;
		}
	}
	
	void doJump()
	{
		doNextJump = true;
		nextJumpTime = Time.time + 0.5f;
	}
	
	public bool allowDeployParachute()
	{
		// Example: after walking off at t=10, a parachute is allowed from t=10.625 and free fall
		// begins after t=11.25.
		return !parachuteDeployed && !grounded && inAirTime != -1 && Time.time > inAirTime + freeFallTime * .5;
	}
	
	public bool isFreeFalling(){
		return !parachuteDeployed && !grounded && inAirTime != -1 && Time.time > inAirTime + freeFallTime;
	}
	
	/// <summary>
	/// Restarts the air timer without touching grounded.
	/// </summary>
	public void setInAir(){ //used for "at the top of a jump" to consider falling without falling actually below groundedness
		if(jumping)
			freeFallTime = 2f;
		else
			freeFallTime = 1.25f;
		
		inAirTime = Time.time;
	}
}
