/*
 * Drives a networked character's pose, movement flags, view-based detail and camera toggle from
 * the values held by a NetworkPlayerScript. initialize wires the references first; on a client,
 * for a character that is not the local one, it turns off local control and enables this component
 * so that Update moves the transform. In Update, a character inside the camera view follows the
 * interpolated pose, and one outside it snaps to the raw target pose. The syncNetwork_ handlers
 * take one incoming value each: on the server they store it in the NetworkPlayerScript arrays, and
 * on a client they apply it to the character controller. Update also runs periodic timers for the
 * head-collider size check, the collider refresh and bone quality, smooths a velocity estimate,
 * and handles scroll-wheel camera switching.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class NetworkCharacterScript : MonoBehaviour
{
	[System.NonSerialized]
	public NetworkPlayerScript theNetworkPlayerScript;
	[System.NonSerialized]
	public PlayerController thePlayerController;
	[System.NonSerialized]
	public CharacterControllerScript theCharacterController;
	[System.NonSerialized]
	public Vector3 velocity;
	[System.NonSerialized]
	public static bool bigHeadHack = false;

	private float testOcclusionTimer = 0;
	private float testColliderTimer = 0;
	private float checkBonesTime = 0;
	private int lodState = -1;
	private Vector3 lastPosition;
	private SkinnedMeshRenderer[] skinnedRenderers;
	private float changeViewTimer = 0;
	private bool allowScrollWheel = true;
	private float mouseWheelInput = 0;
	private float bigHeadHackTime = 0;
	private float bigHeadHackCount = 0;
	private bool wasWithinView = false;

	public virtual void Awake ()
	{
		// Starts disabled; only initialize turns it on, for a remote character on a client.
		enabled = false;
	}

	public virtual void Update ()
	{
		Camera mainCamera = CameraControllerScript.theInstance.mainCamera;
		bool isWithinView = false;

		if (mainCamera != null)
		{
			theNetworkPlayerScript.updateInterpolation();

			Vector3 testTargetPosition;

			// The visibility of the previous frame picks the point to test. A visible character is
			// tested at its interpolated currentPosition. Otherwise it is tested at
			// targetPosition, because interpolation is cleared while out of view.
			if (wasWithinView)
			{
				testTargetPosition = theNetworkPlayerScript.currentPosition;
			}
			else
			{
				testTargetPosition = theNetworkPlayerScript.targetPosition;
			}

			// The sum is NaN if any one component is NaN, so a single check skips the view test
			// for an invalid point. isWithinView then stays false and the target pose is used.
			if (!float.IsNaN(testTargetPosition.x + testTargetPosition.y + testTargetPosition.z))
			{
				isWithinView = RCUtils.isPointWithinView(mainCamera, testTargetPosition);
				if (isWithinView)
				{
					theCharacterController.myTransform.rotation = theNetworkPlayerScript.currentRotation;
					theCharacterController.myTransform.position = theNetworkPlayerScript.currentPosition;
					theCharacterController.aimTarget.position = theNetworkPlayerScript.currentTargetPoint;
				}
			}
		}

		wasWithinView = isWithinView;

		if (!isWithinView)
		{
			// Out of view, interpolation is dropped and the transform snaps straight to the target
			// values. The comparisons skip writing values that are unchanged.
			theNetworkPlayerScript.clearInterpolation();
			
			if (theCharacterController.myTransform.rotation != theNetworkPlayerScript.targetRotation)
			{
				theCharacterController.myTransform.rotation = theNetworkPlayerScript.targetRotation;
			}
			if (theCharacterController.myTransform.position != theNetworkPlayerScript.targetPosition)
			{
				theCharacterController.myTransform.position = theNetworkPlayerScript.targetPosition;
			}
			if (theCharacterController.aimTarget.position != theNetworkPlayerScript.targetPoint)
			{
				theCharacterController.aimTarget.position = theNetworkPlayerScript.targetPoint;
			}
		}

		theCharacterController.motor.parachuteDeployed = theCharacterController.parachute != null;

		// At most once every 2 seconds while the head collider is active, a bounds width above 0.4
		// adds one to bigHeadHackCount. The sixth such sample (6 > 5) sets the static flag and
		// starts the exile coroutine. Because the flag is static, later samples from any character
		// do not start it again.
		if (theCharacterController.headCollider.gameObject.activeInHierarchy &&
			Time.time -  bigHeadHackTime > 2.0f)
		{
			bigHeadHackTime = Time.time;
			if (theCharacterController.headCollider.bounds.size.x > 0.4f)
			{
				bigHeadHackCount += 1;
				if (bigHeadHackCount > 5.0f && !bigHeadHack)
				{
					bigHeadHack = true;
					StartCoroutine(MSConnectionClientSide.theInstance.exilePlayer("BigHeadHack", true));
				}
			}
		}

		// Once per second, the collider and controller height are rebuilt for the current crouch
		// state.
		if (Time.time > (testColliderTimer + 1.0f))
		{
			testColliderTimer = Time.time;

			theCharacterController.updateCollider();		
			theCharacterController.updateControllerHeight(theCharacterController.motor.isCrouch, false);
		}

		// A step of 15 units or more in one frame (225 = 15 squared) is left out, so a jump in
		// position does not spike the velocity. Otherwise the new velocity is 0.4 of the old plus
		// 0.6 of this frame's. Example: moving 0.1 in 0.02 s gives 5 units/s, so from rest the
		// velocity becomes 3.
		if ((theNetworkPlayerScript.currentPosition - lastPosition).sqrMagnitude < 225.0f)
		{
			velocity = velocity * 0.4f + (theNetworkPlayerScript.currentPosition - lastPosition) / Time.deltaTime * 0.6f;
		}

		// This is updated even after a skipped step, so the next frame measures from the new spot.
		lastPosition = theNetworkPlayerScript.currentPosition;

		// setBoneQuality moves checkBonesTime 2 seconds ahead, so this runs at most every 2
		// seconds and only while visible. isWithinView can only be true when mainCamera was
		// non-null.
		if (Time.time >= checkBonesTime && isWithinView)
		{
			setBoneQuality((mainCamera.transform.position - lastPosition).sqrMagnitude);
		}

		if (GameControllerScript.thePlayerController == thePlayerController)
		{		
			float mouseScroll = InputMapper.GetAxis("Change Camera");

			// work around for dead-zone issue with detecting incremental scrolling as of 1.2.0 level 75ish
			if (!allowScrollWheel)
			{
				if (Mathf.Abs(mouseScroll) < 0.05f)
				{
					allowScrollWheel = true;
				}
			}
			else if (Time.time > changeViewTimer)
			{
				// Scroll input is accumulated only after the cooldown set below has passed.
				mouseWheelInput += mouseScroll;
			}
			
			// Once the accumulated scroll reaches 0.35 in either direction, it is consumed.
			// Scrolling then stays locked until the axis falls below 0.05, and a 1-second cooldown
			// starts. The cooldown applies even when the view is not toggled.
			if (mouseWheelInput != 0 && Mathf.Abs(mouseWheelInput) >= 0.35f)
			{
				mouseWheelInput = 0;
				allowScrollWheel = false;

	            if (thePlayerController.operable == null && !thePlayerController.zooming && !thePlayerController.getCameraPrimaryPosition())
				{
					// Flips between views 0 and 1; any other value becomes 1.
					if (PlayerController.camera3rdPersonView == 0)
					{
						PlayerController.camera3rdPersonView = 1;
					}
					else
					{
						PlayerController.camera3rdPersonView = 0;
					}
				}

				changeViewTimer = Time.time + 1.0f;
			}
		}
	}

	/// <summary>
	/// Fetches the renderers lazily, including inactive children, and caches them; an empty cache
	/// is fetched again. Squared distance up to 49 (7 units) selects Bone4, up to 225 (15 units)
	/// Bone2, and beyond that Bone1. Example: at 10 units the squared distance is 100, so Bone2.
	/// Missing or disabled renderers are left unchanged.
	/// </summary>
	public virtual void setBoneQuality (float sqrDistance)
	{
		checkBonesTime = Time.time + 2.0f;

		if (skinnedRenderers == null || skinnedRenderers.get_length() == 0)
		{
			Component[] skinnedMeshRenderers_ = theCharacterController.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true);

			if (skinnedMeshRenderers_ == null)
			{
				return;
			}

			skinnedRenderers = new SkinnedMeshRenderer[skinnedMeshRenderers_.get_length()];
			
			int index = 0;
			while (index < skinnedMeshRenderers_.get_length())
			{
				// A component that is not a SkinnedMeshRenderer becomes null here, and the quality
				// loops skip it.
				skinnedRenderers[index] = skinnedMeshRenderers_[index] as SkinnedMeshRenderer;
				index++;
			}
		}
		
		if (sqrDistance <= 49.0f)
		{
			int index = 0;
			SkinnedMeshRenderer[] skinnedRenderers_length = skinnedRenderers;
			int skinnedRenderers_Length = skinnedRenderers_length.Length;
			while (index < skinnedRenderers_Length)
			{
				SkinnedMeshRenderer skinnedMeshRenderer = skinnedRenderers_length[index];
				
				if (skinnedMeshRenderer && skinnedMeshRenderer.enabled)
				{
					skinnedMeshRenderer.quality = SkinQuality.Bone4;
				}
				
				index++;
			}
		}
		else
		{
			if (sqrDistance <= 225.0f)
			{
				int index = 0;
				SkinnedMeshRenderer[] skinnedRenderers_length = skinnedRenderers;
				int skinnedRenderers_Length = skinnedRenderers_length.Length;
				while (index < skinnedRenderers_Length)
				{
					SkinnedMeshRenderer skinnedMeshRenderer = skinnedRenderers_length[index];
					
					if (skinnedMeshRenderer && skinnedMeshRenderer.enabled)
					{
						skinnedMeshRenderer.quality = SkinQuality.Bone2;
					}
					
					index++;
				}
			}
			else
			{
				int index = 0;
				SkinnedMeshRenderer[] skinnedRenderers_length = skinnedRenderers;
				int skinnedRenderers_Length = skinnedRenderers_length.Length;
				while (index < skinnedRenderers_Length)
				{
					SkinnedMeshRenderer skinnedMeshRenderer = skinnedRenderers_length[index];
					
					if (skinnedMeshRenderer && skinnedMeshRenderer.enabled)
					{
						skinnedMeshRenderer.quality = SkinQuality.Bone1;
					}
					
					index++;
				}
			}
		}
	}

	public virtual void DoDisable ()
	{
		enabled = false;
	}

	public virtual void syncNetwork ()
	{
		if (!theCharacterController) return;
	}

	/// <summary>
	/// This local velocity hides the field of the same name. Slot 2 of vector3Values is written
	/// only when the value changed.
	/// </summary>
	public virtual void syncNetworkSlow ()
	{
		if (!theCharacterController) return;

		// **** CHARACTER VELOCITY ****
		Vector3 velocity = theCharacterController.theAnimationController.velocity;
		
		if (theNetworkPlayerScript.vector3Values[2] != velocity)
		{
			theNetworkPlayerScript.vector3Values[2] = velocity;
		}
	}

	/// <summary>
	/// On the server, the value goes into the same slot 2 that syncNetworkSlow writes. On the
	/// server, initialize leaves theCharacterController unset, so only the client branch needs the
	/// guard.
	/// </summary>
	public virtual void syncNetwork_characterVelocity (Vector3 v)
	{
		if (NetworkFunctions.network.isServer)
		{
			theNetworkPlayerScript.vector3Values[2] = v;
		}
		else
		{
			if (!theCharacterController) return;

			theCharacterController.theAnimationController.velocity = v;
		}
	}

	public virtual void syncNetwork_groundMaterial (int groundMaterial)
	{
		if (NetworkFunctions.network.isServer)
		{
			theNetworkPlayerScript.groundMaterial = groundMaterial;
		}
		else
		{
			if (!theCharacterController) return;

			theCharacterController.groundMaterial = (MaterialType)groundMaterial;
		}
	}

	/// <summary>
	/// boolValues slot 0 holds grounded, 1 jump and 2 crouch. On a client only a change has
	/// effects: landing plays the land animation, and leaving the ground without a jump puts the
	/// motor in the air and plays the fall animation.
	/// </summary>
	public virtual void syncNetwork_isGrounded (bool b)
	{
		if (NetworkFunctions.network.isServer)
		{
			theNetworkPlayerScript.boolValues[0] = b;
		}
		else
		{
			if (!theCharacterController) return;
			
			if (theCharacterController.motor.grounded != b)
			{
				theCharacterController.motor.grounded = b;
				
				if (b)
				{
					StartCoroutine(theCharacterController.theAnimationController.playLandAnimation());
				}
				else if (!theCharacterController.motor.jumping)
				{
					theCharacterController.motor.setInAir();
					StartCoroutine(theCharacterController.theAnimationController.playFallAnimation(true));
				}
			}
		}
	}

	/// <summary>
	/// Starting a jump puts the motor in the air and plays the sound and animation. Ending a jump
	/// only clears the flag.
	/// </summary>
	public virtual void syncNetwork_isJump (bool b)
	{
		if (NetworkFunctions.network.isServer)
		{
			theNetworkPlayerScript.boolValues[1] = b;
		}
		else
		{
			if (!theCharacterController) return;
			
			if (theCharacterController.motor.jumping != b)
			{
				theCharacterController.motor.jumping = b;
				
				if (b)
				{
					theCharacterController.motor.setInAir();

					theCharacterController.soundEffectController.playJumpSound();

					StartCoroutine(theCharacterController.theAnimationController.playJumpAnimation());
				}
			}
		}
	}

	/// <summary>
	/// Unlike the grounded and jump handlers, the crouch state is applied on every call, with no
	/// change check.
	/// </summary>
	public virtual void syncNetwork_isCrouch (bool b)
	{
		if (NetworkFunctions.network.isServer)
		{
			theNetworkPlayerScript.boolValues[2] = b;
		}
		else
		{
			if (!theCharacterController) return;
			
			theCharacterController.motor.isCrouch = b;
			theCharacterController.setCrouchState(b, false);
		}
	}

	public virtual void syncNetwork_state (int i)
	{
		if (NetworkFunctions.network.isServer)
		{
			theNetworkPlayerScript.intValues[0] = i;
		}
		else
		{
			if (!theCharacterController) return;

			theCharacterController.motor.state = i;
		}
	}

	/// <summary>
	/// On the server this returns after setting the two references. theCharacterController stays
	/// null there, so the guarded methods return early. The character's camera yaw is taken from
	/// the player controller. A remote character loses its controller, motor and collision
	/// detection and is moved only by this component's Update.
	/// </summary>
	public virtual void initialize (NetworkPlayerScript networkPlayerScript)
	{
		theNetworkPlayerScript = networkPlayerScript;
		thePlayerController = networkPlayerScript.thePlayerController;

		if (NetworkFunctions.network.isServer) return;

        theCharacterController = networkPlayerScript.theCharacterTransform.GetComponent(typeof(CharacterControllerScript)) as CharacterControllerScript;
		theCharacterController.setCameraRotaton(thePlayerController.transform.rotation.eulerAngles.y, 0);
	    
	    if (theNetworkPlayerScript.isMine())
		{
			theCharacterController.enabled = true;
		}
		else
		{
			theCharacterController.enabled = false;
			theCharacterController.motor.enabled = false;
			theCharacterController.controller.detectCollisions = false;

			enabled = true;
		}
		
		// Seeds lastPosition so that the first velocity sample is not measured from the origin.
		lastPosition = theCharacterController.myTransform.position;
	}

	/// <summary>
	/// For slots 0 to 2, looks up the weapon in this player's inventory by playerID and equips it
	/// through NetworkPlayerScript at the same slot index.
	/// </summary>
	public virtual void setEquipedWeapons ()
	{
		if (!theCharacterController) return;

		WeaponScript weaponScript = null;
		
		for (int index = 0; index < 3; index++)
		{
			weaponScript = InventoryController.getWeaponSlot(ClientScript.players[theNetworkPlayerScript.playerID], index).weapon;
			
			theNetworkPlayerScript.equipWeapon(weaponScript, index);
		}
	}

	public virtual void setSpeedBoost (bool value)
	{
		if (!theCharacterController) return;
	}

	public virtual void Main ()
	{
	}
}
