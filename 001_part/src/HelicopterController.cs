/*
 * Flies a player-operated helicopter in Unity. An operable controller calls the On... lifecycle
 * hooks, then fixedUpdateOperator and updateOperator for the local crew or updateNetworkOperator
 * for remote crew. rotor_Velocity is the central shared state: lift input raises or lowers it, and
 * it scales the upward rotor force, sets engine pitch and picks which of three rotor models is
 * shown. Aim input steers a slerped rigidbody rotation, while a child body tilts only for looks.
 * OnSerializeOperable syncs pose, rotor speed and turret aim. After a driver bail-out, FixedUpdate
 * spins the empty craft down until a collision or 20 seconds destroy it.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class HelicopterController : MonoBehaviour, IOperable
{
    [NonSerialized]
    static public float max_Rotor_Velocity = 7200.0f;
    
    public Transform heloBody;
    
    [Range(0.0f, 100.0f)]
    public float speed = 50.0f;
    
    [Range(0.0f, 100.0f)]
    public float reverseSpeed = 50.0f;
    
    [Range(0.0f, 100.0f)]
    public float strafeSpeed = 50.0f;
    
    [Range(0.0f, 100.0f)]
    public float elevation_Speed = 50.0f;
    
    /// <summary>
    /// Height allowed above the ground found by the last downward raycast; fixedUpdateOperator
    /// turns it into the world ceiling maxYPosition.
    /// </summary>
    public float maxElevation = 200.0f;
    /// <summary>
    /// Distance from one unit above the body down to the ground, refreshed every half second; it is
    /// set to maxElevation when the ray hits nothing.
    /// </summary>
    private float curElevation;
    private float maxYPosition;
    
    public float rotationResistance = 3;
    
    public float maxForwardTilt = 10.0f;
    public float maxBackwardsTilt = 10.0f;
    
    public Transform left_lGear;
    public Transform right_lGear;
    public Transform left_Gear_Cover;
    public Transform right_Gear_Cover;
    
    public Transform front_lGear;
    public Transform stabilizer;
    
    public Transform[] main_Rotors;
    public Transform[] tail_Rotors;
    
    public enum helicopterType
    {
        Hind,
        AH64,
    }
    
    public helicopterType type;
    
    public WeaponsController weaponsController;
    public Transform primaryWeaponTip;
    public Transform primaryWeaponBarrel;
    public Transform[] secondaryWeaponBanks;
    private int secondaryWeaponBanksIndex;
    
    public LayerMask ignorePlayerLayer;
    
    public OperableSeat ghostPilot;
    
    public Transform explosion;
    public bool grounded = true;
    private bool beingDestroyed;
    public GroundedWheel[] groundedWheels;
    
    /// <summary>
    /// Upward force at rotor_Velocity 1. updateOperator's hover value is mass * |g| / this, so a
    /// 2000 kg body under 9.81 gravity hovers at about 0.88.
    /// </summary>
    private float max_Rotor_Force = 22241.107f;
    private float rotor_Velocity;
    private float rotor_Rotation;
    private Transform cam;
    private Vector3 left_lGear_pos;
    private Vector3 right_lGear_pos;
    private float swayTime;
    private Quaternion newRot = Quaternion.identity;
    /// <summary>
    /// Set to baseElevationVelocity in OnInitialize and multiplied by elevation_Speed to get the
    /// rotor change per updateOperator call: 0.009 * 50 = 0.45 at full Jump input, not scaled by
    /// frame time.
    /// </summary>
    private float elevation_Speed_Multiple;
    /// <summary>
    /// Scales speed into the forward force, so speed 50 at full Move input pushes with 10000 units.
    /// </summary>
    private float baseVelocity = 200.0f;
    private float baseSideVelocity = 200.0f;
    private float baseElevationVelocity = 0.009f;
    /// <summary>
    /// Small random body tilt in degrees that only changes while airborne; it decays toward zero
    /// and is pushed by swayVal, which is cleared on a random interval.
    /// </summary>
    private Vector2 sway;
    private Vector2 swayVal;
    private float zRote;
    private float xRote;
    private float yRote;
    /// <summary>
    /// Target yaw in degrees, kept in -180..180 and built up from horizontal aim input.
    /// </summary>
    private float targetYAngle;
    private float targetXAngle;
    private Quaternion targetRot;
    /// <summary>
    /// End time of the current gear animation; gearBusy is true while it runs and gearClosed gives
    /// its direction.
    /// </summary>
    private float gearTimer;
    private bool gearClosed;
    private bool gearBusy;
    private float distChkTime;
    private Transform curRotor;
    private Transform curTail;
    private float stabXRot;
    
    /// <summary>
    /// Set when the driver bails; it makes FixedUpdate spin the empty craft down and makes
    /// collisions destroy it.
    /// </summary>
    private bool bailOut;
    private float spinOut;
    
    private Transform theTransform;
    
    public VehicleExplosionScript destroyedHelicopter;
    
    private SpawnableObject spawnable;
    private Rigidbody theRigidbody;
    
    private OperableController operableObject;
    private float bailOutTime;
    private Vector3 lastVelocity;
    private AudioSource m_audio;
    
    /// <summary>
    /// Caches components. On the server it returns before the rigidbody is fetched, so theRigidbody
    /// stays unset there. Elsewhere the body starts asleep and interpolated, and its rotation is
    /// frozen so that only this script turns it.
    /// </summary>
    public virtual void Awake() 
    {
        spawnable = gameObject.GetComponent(typeof(SpawnableObject)) as SpawnableObject;
        theTransform = transform;
        m_audio = GetComponent(typeof(AudioSource)) as AudioSource;
        if (NetworkFunctions.network.isServer)
        {
            return;
        }
        theRigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;
        theRigidbody.Sleep();
        theRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        theRigidbody.freezeRotation = true;
    }
    
    /// <summary>
    /// Does work only during bail-out. spinOut eases toward 360 degrees per second, so the yaw spin
    /// builds up: at a 0.02 s step the first rise is 360 * 0.02 / 1.5 = 4.8. rotor_Velocity fades
    /// toward zero, so lift drops and the craft sinks.
    /// </summary>
    public virtual void FixedUpdate () 
    {
        if (bailOut) 
        {
            spinOut = Mathf.Lerp(spinOut, 360.0f, (Time.deltaTime / 1.5f));
            rotor_Velocity = Mathf.Lerp(rotor_Velocity, 0, (Time.deltaTime / 4.0f));
            theRigidbody.rotation = (theRigidbody.rotation * Quaternion.Euler(0, (spinOut * Time.deltaTime), 0));
            theRigidbody.AddForce(new Vector3(0, (max_Rotor_Force * rotor_Velocity), 0));
            (curRotor).transform.Rotate(0, (max_Rotor_Velocity * rotor_Velocity) * Time.deltaTime, 0);
            (curTail).transform.Rotate((max_Rotor_Velocity * rotor_Velocity) * Time.deltaTime, 0, 0);
            // A body left kinematic by OnDeactivate would ignore forces, so it is made dynamic
            // again and given the last recorded velocity to keep its momentum.
            if (theRigidbody.isKinematic) 
            {
                theRigidbody.isKinematic = false;
                theRigidbody.Sleep();
                theRigidbody.velocity = lastVelocity;
            }
            // Twenty seconds after the bail, the wreck is removed even if it never hit anything.
            if (((Time.time - bailOutTime)) > 20) 
            {
                destroyLocally();
            }
        }
    }
    
    public virtual void OnVisibleChanged (bool visible)
    {
    }

    public virtual void OnVisibleUpdate()
    {
    }

    /// <summary>
    /// Leaves the component disabled, so FixedUpdate is idle until OnEnter or a bail enables it.
    /// For a Hind it records the rest positions of the gear, which UpdateLandingGear offsets from.
    /// Rotors start on the slowest models.
    /// </summary>
    public virtual void OnInitialize()
    {
        this.enabled = false;
        elevation_Speed_Multiple = baseElevationVelocity;
        if (type == helicopterType.Hind)
        {
            left_lGear_pos = left_lGear.localPosition;
            right_lGear_pos = right_lGear.localPosition;
            gearTimer = (Time.time + 3.0f);
        }
        // main_Rotors and tail_Rotors must each have at least one entry here; updateRotors indexes
        // up to [2] and [1].
        curRotor = main_Rotors[0];
        curTail = tail_Rotors[0];
        rotor_Velocity = 0;
    }
    
    /// <summary>
    /// The target angles start from the current rotation, so the first slerp causes no jump. The
    /// ceiling starts relative to the current height until the first raycast replaces it.
    /// </summary>
    public virtual void OnActivate(OperableController o)
    {
        operableObject = o;
        cam = CameraControllerScript.theInstance.transform;
        grounded = true;
        targetYAngle = theRigidbody.rotation.eulerAngles.y;
        targetXAngle = theRigidbody.rotation.eulerAngles.x;
        maxYPosition = theRigidbody.position.y + maxElevation;

    }
    
    /// <summary>
    /// Shuts down only when the craft is nearly still (speed under 0.15) or low (curElevation under
    /// 5); otherwise it keeps flying. rotor_Velocity is zeroed before updateRotors, so that call
    /// selects the idle models and then clamps the stored value back up to 0.1.
    /// </summary>
    public virtual void OnDeactivate()   
    {
        if (((theRigidbody.velocity.magnitude < 0.15f)) || ((curElevation < 5))) 
        {
            operableObject = null;
            theRigidbody.isKinematic = true;
            curRotor = main_Rotors[0];
            curTail = tail_Rotors[0];
            rotor_Velocity = 0;
            this.enabled = false;
            updateRotors();
            m_audio.Stop();
            foreach(GroundedWheel w in groundedWheels)
            {
                w.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Only the local driver makes physics live and enables the component. Engine audio starts for
    /// any driver entry, local or remote.
    /// </summary>
    public virtual void OnEnter(OperableSeat seat, bool isMine)  
    {
        if (seat.type == SeatType.Driver) 
        {
            if (isMine) 
            {
                bailOut = false;
                theRigidbody.isKinematic = false;
                theRigidbody.Sleep();
                this.enabled = true;
                theRigidbody.velocity = lastVelocity;
                foreach(GroundedWheel w in groundedWheels)
                {
                    w.gameObject.SetActive(true);
                }
            }
            m_audio.Play();
            
        } 
        else if (seat.type == SeatType.Gunner) 
        {
        }
    }
    
    /// <summary>
    /// A bailing driver leaves the craft live: the rotor is set to 1 so the spin-down in
    /// FixedUpdate starts from full speed, and the body is made dynamic and woken so forces apply
    /// at once. Exiting without a bail goes through OnDeactivate's speed and height check.
    /// </summary>
    public virtual void OnExit(OperableSeat s, bool isMine, bool driverBail)  
    {
        if (s.type == SeatType.Driver) 
        {
            if (driverBail) 
            {
                curRotor = main_Rotors[0];
                curTail = tail_Rotors[0];
                updateRotors();
                rotor_Velocity = 1;
                bailOutTime = Time.time;
                bailOut = true;
                ejectPlayer();
                RCUtils.setLayerRecursivelyNotRaycast(theTransform, 8);
                this.enabled = true;
                theRigidbody.isKinematic = false;
                theRigidbody.Sleep();
                theRigidbody.WakeUp();
                LogMgr.Log(RuntimeServices.op_Addition("driverBail: ", this.enabled));
            } 
            else 
            {
                OnDeactivate();
            }
        }
    }
    
    /// <summary>
    /// Coroutine that waits half a second and then applies the given pose through the spawnable
    /// component.
    /// </summary>
    public virtual IEnumerator syncTransform (Vector3 position, Quaternion rotation) 
    {
        yield return new WaitForSeconds(0.5f);
        spawnable.setPosition(position);
        spawnable.setRotation(rotation);
    }

    public virtual void ejectPlayer()
    {
        RCUtils.setLayerRecursivelyNotRaycast(theTransform, 9);
    }

    /// <summary>
    /// True only if every wheel reports ground contact; an empty array counts as grounded.
    /// </summary>
    public virtual bool  isGrounded()
    {
        foreach(GroundedWheel w in groundedWheels)
        {
            if(!w.isGrounded)
                return false;
        }
        return true;
    }

    public virtual bool allowExit(OperableSeat seat)
    {
        return true;
    }

    /// <summary>
    /// Driver physics step. Body sway is updated, aim input is turned into a target rotation, and
    /// forward, strafe and lift forces are applied. A periodic raycast updates height, ceiling and
    /// gear state. The final ceiling check runs for any seat.
    /// </summary>
    public virtual void fixedUpdateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot)
    {
        if (seat.type == SeatType.Driver) {
            if ((!(isGrounded()))) 
            {
                // Each sway axis moves toward zero by 2.5 degrees per second and can step slightly
                // past it before the next correction.
                if ((sway.x > 0)) 
                {
                    sway.x = sway.x - 2.5f * Time.deltaTime;
                }
                
                if ((sway.x < 0)) 
                {
                    sway.x = sway.x + 2.5f * Time.deltaTime;
                }
                
                if ((sway.y > 0)) 
                {
                    sway.y = sway.y - 2.5f * Time.deltaTime;
                }
                
                if ((sway.y < 0)) 
                {
                    sway.y = sway.y + 2.5f * Time.deltaTime;
                }
                
                sway.x = sway.x + swayVal.x * 10 * Time.deltaTime;
                sway.y = sway.y + swayVal.y * 10 * Time.deltaTime;
                
                // swayVal is cleared every 0.3 to 0.6 seconds, so any push it gives stays short.
                if ((Time.time > swayTime)) 
                {
                    swayTime = (Time.time + UnityEngine.Random.Range(0.3f, 0.6f));
                    swayVal = Vector2.zero;
                }
            }
            
            RaycastHit info = new RaycastHit();
            
            // cChangeInX and cChangeInY are still zero when summed below, so halving the doubled
            // input leaves one axis unit times mouse sensitivity per step.
            float changeInX = InputMapper.GetAxis("AimH") * 2.0f * GameSettingsController.mouseSensitivity;
            float changeInY = InputMapper.GetAxis("AimV") * 2.0f * GameSettingsController.mouseSensitivity;
            float cChangeInX = 0.0f;
            float cChangeInY = 0.0f;
            
            // Signed yaw gap between the body and last step's targetRot. Yaw input is ignored
            // while the body trails by 60 degrees or more, so the target cannot run far ahead.
            float dYangle = getAngleDifferenceY(theRigidbody.rotation, targetRot);
            
            if (!((Mathf.Abs(dYangle) >= 60))) 
            {
                targetYAngle += (changeInX + cChangeInX) / 2.0f;
            }
                
            targetXAngle -= (changeInY + cChangeInY) / 2.0f;
            
            // Wraps the yaw, for example 185 to -175.
            if ((targetYAngle > 180)) 
            {
                targetYAngle -= 360.0f;
            }
            
            if ((targetYAngle < -180)) 
            {
                targetYAngle += 360.0f;
            }
            
            cChangeInX = changeInX;
            cChangeInY = changeInY;
            
            // getAngleDifference gives a signed angle in -180..180, so a target of 350 counts as
            // -10. With maxForwardTilt 10, a target of 14 is cut to 10.
            if ((getAngleDifference(0, targetXAngle) > maxForwardTilt)) 
            {
                targetXAngle = maxForwardTilt;
            }
            
            if ((getAngleDifference(0, targetXAngle) < -maxBackwardsTilt)) 
            {
                targetXAngle = -maxBackwardsTilt;
            }
            
            targetRot = Quaternion.Euler(targetXAngle, targetYAngle, 0);
            // Each step closes deltaTime / rotationResistance of the gap: with resistance 3 and a
            // 0.02 s step, that is about 0.67%.
            theRigidbody.rotation = Quaternion.Slerp(theRigidbody.rotation, targetRot, (Time.deltaTime / rotationResistance));
            
            if ((isAutoPilot || InputMapper.GetButton("Move")) && (((getAngleDifference(0, heloBody.eulerAngles.x) < (maxForwardTilt / 2.0f))) || ((getAngleDifference(0, heloBody.eulerAngles.x) > (-maxBackwardsTilt / 2.0f))))) 
            {
                // xRote is the visual pitch of the body: Move drives it at 22 degrees per second
                // up to half the tilt limits. Without input it returns to zero at 20 degrees per
                // second.
                xRote += InputMapper.GetAxis("Move") * 22.0f * Time.deltaTime;
                
                if ((xRote > (maxForwardTilt / 2.0f))) 
                {
                    xRote = maxForwardTilt / 2.0f;
                }
                
                if ((xRote < (-maxBackwardsTilt / 2.0f))) 
                {
                    xRote = -maxBackwardsTilt / 2.0f;
                }
            } 
            else 
            {
                if ((xRote > 0)) 
                {
                    xRote = xRote - 20.0f * Time.deltaTime;
                } 
                else 
                {
                    if ((xRote < 0)) 
                    {
                        xRote = xRote + 20.0f * Time.deltaTime;
                    }
                }
            }
            
            if (InputMapper.GetButton("Strafe")) 
            {
                // zRote is the visual roll: Strafe drives it at 50 degrees per second, capped at
                // ±20, and it returns to zero at 20 degrees per second.
                zRote += InputMapper.GetAxis("Strafe") * 50.0f * Time.deltaTime;
                
                if ((zRote > 20.0f)) 
                {
                    zRote = 20.0f;
                }
                
                if ((zRote < -20.0f)) 
                {
                    zRote = -20.0f;
                }
                
            } 
            else 
            {
                if ((zRote > 0)) 
                {
                    zRote = zRote - 20.0f * Time.deltaTime;
                } 
                else 
                {
                    if ((zRote < 0)) 
                    {
                        zRote = zRote + 20.0f * Time.deltaTime;
                    }
                }
            }
            
            // Only the child heloBody gets this tilt, eased in at 4 * deltaTime; the rigidbody's
            // rotation and the forces are not affected.
            newRot = Quaternion.Euler((sway.x + xRote), 0, (sway.y - zRote));
            heloBody.localRotation = Quaternion.Lerp(heloBody.localRotation, newRot, (Time.deltaTime * 4.0f));
            
            // Forward is flattened to the horizontal, so pitching the body does not turn forward
            // thrust into climb or dive.
            var newDir = theTransform.forward;
            newDir.y = 0.0f;
            newDir.Normalize();
            
            float moveAmnt;
            
            if (isAutoPilot) {
                moveAmnt = 1.0f;
            } else {
                moveAmnt = InputMapper.GetAxis("Move");
            }
            
            // Sign picks the speed setting: moveAmnt -1 with reverseSpeed 50 pushes with 10000
            // units opposite newDir.
            if ((moveAmnt > 0)) 
            {
                theRigidbody.AddForce(((newDir * moveAmnt) * (speed * baseVelocity)));
            } 
            else 
            {
                theRigidbody.AddForce(((newDir * moveAmnt) * (reverseSpeed * baseVelocity)));
            }
            
            theRigidbody.AddRelativeForce((Vector3.right * InputMapper.GetAxis("Strafe")) * (strafeSpeed * baseSideVelocity));
            // Lift applies only below the ceiling. It is taken along the body's up axis so tilt
            // steers it, and its horizontal parts are quartered. At rotor 1 and level attitude it
            // is 22241 straight up.
            if ((!((theRigidbody.position.y >= maxYPosition)))) 
            {
                var newVector = theTransform.TransformDirection(0, (max_Rotor_Force * rotor_Velocity), 0);
                theRigidbody.AddForce(newVector.x * 0.25f, newVector.y, newVector.z * 0.25f);
            }
            
            if ((Time.time > distChkTime)) 
            {
                distChkTime = Time.time + 0.5f;
                // Casts from one unit above the body straight down, ignoring the ignorePlayerLayer
                // layers, so the ceiling follows the terrain below. With no hit, curElevation
                // becomes maxElevation and the ceiling is left as it was.
                if (Physics.Raycast((theRigidbody.position + Vector3.up), -Vector3.up, out info, float.PositiveInfinity, ~ignorePlayerLayer.value)) 
                {
                    curElevation = info.distance;
                    maxYPosition = info.point.y + maxElevation;
                    // Ground was found within 2 units below while the gear is up, so the gear is
                    // lowered over one second. Its parts are shown first so they are visible during the animation.
                    if ((!(gearBusy) && ((gearClosed && (type == helicopterType.Hind)))) && (curElevation <= 2)) 
                    {
                        gearTimer = (Time.time + 1.0f);
                        gearBusy = true;
                        gearClosed = false;
                        left_lGear.gameObject.SetActive(true);
                        right_lGear.gameObject.SetActive(true);
                    }
                } 
                else 
                {
                    curElevation = maxElevation;
                }
                // A Hind more than 2 units up with its gear open starts a one-second retract;
                // UpdateLandingGear animates it.
                if ((((curElevation > 2) && !(gearClosed)) && (type == helicopterType.Hind))) 
                {
                    gearTimer = (Time.time + 1.0f);
                    gearBusy = true;
                    gearClosed = true;
                }
            }
            // Saved so that later switches between kinematic and dynamic can restore the motion.
            lastVelocity = theRigidbody.velocity;
        }
        // If one second at the current vertical speed would cross the ceiling, the climb is cut to
        // the remaining gap: at y 195, ceiling 200 and vy 8, vy becomes 5.
        if ((!((theRigidbody.position.y > maxYPosition))) && (((theRigidbody.position.y + theRigidbody.velocity.y) > maxYPosition))) 
        {
            float newVelocity = Mathf.Min(theRigidbody.velocity.y, (maxYPosition - theRigidbody.position.y));
            Vector3 attempt = theRigidbody.velocity;
            attempt.y = newVelocity;
            theRigidbody.velocity = attempt;
        }
    }
    
    /// <summary>
    /// updateMechanics runs before rotor_Velocity changes, so the 0.1..1.2 clamp in updateRotors
    /// applies only on the next call. For example, 1.0 + 0.45 gives 1.45 until then. Without lift
    /// input the rotor eases toward the hover value at 5 * deltaTime. Crouch lowers it at twice the
    /// climb rate, but only while it is above 0.2.
    /// </summary>
    public virtual void updateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot)  
    {
        if (seat.type == SeatType.Driver) 
        {
            updateMechanics();
            float gravForce = ((theRigidbody.mass * (Mathf.Abs(Physics.gravity.y))) / max_Rotor_Force);
            if ((isAutoPilot || InputMapper.GetKey("Jump")) && (!(InputMapper.GetKey("Crouch")) && (GameControllerScript.allowKeyInput))) 
            {
                float jumpVal;
                if (isAutoPilot) {
                    jumpVal = 1.0f;
                } else {
                    jumpVal = InputMapper.GetAxis("Jump");
                }
                rotor_Velocity = (rotor_Velocity + (jumpVal * (elevation_Speed_Multiple * elevation_Speed)));
            } 
            else 
            {
                rotor_Velocity = Mathf.Lerp(rotor_Velocity, gravForce, (Time.deltaTime * 5.0f));
            }
            
            if(InputMapper.GetKey("Crouch"))
            {
                if ((!(rotor_Velocity <= 0.2f) && (GameControllerScript.allowKeyInput))) 
                {
                    rotor_Velocity = rotor_Velocity - (InputMapper.GetAxis("Crouch") * ((elevation_Speed_Multiple * elevation_Speed) * 2));
                }
            }

        } 
        else if (seat.type == SeatType.Gunner) 
        {
            // The gunner aims the barrel only when one is assigned.
            if (primaryWeaponBarrel) 
            {
              updatePrimaryWeapon(targetPoint);
            }
        }
    }
    
    public virtual void OnOperatorGUI(OperableSeat seat, bool isCameraPrimaryPosition)  
    {
    }
    
    /// <summary>
    /// A remote driver's pose comes from serialization, so only the visuals and lastVelocity are
    /// updated here. A remote gunner aims at the target point from the network player script.
    /// </summary>
    public virtual void updateNetworkOperator(OperableSeat seat, Vector3 targetPosition, Quaternion targetRotation, Vector3 velocity, bool isCameraPrimaryPosition, Vector3 targetPoint)  
    {
        if (seat.type == SeatType.Driver) 
        {
            updateMechanics();
            lastVelocity = theRigidbody.velocity;
        } 
        else if (seat.type == SeatType.Gunner) 
        {
            if (primaryWeaponBarrel) 
            {
                updatePrimaryWeapon(seat.playerController.networkPlayerScript.currentTargetPoint);
            }
        }
    }
    
    /// <summary>
    /// The same code writes and reads. When writing, the locals are filled from the transform
    /// first, and Serialize by ref then sends or receives them, so the field order must match on
    /// both ends. Delta IDs are used as follows: position takes deltaID, rotor deltaID+1, turret
    /// deltaID+3. A false result from a delta field stops the rest. Rotor speed travels only on
    /// slow syncs.
    /// </summary>
    public virtual bool OnSerializeOperable(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID)
    {
        if (seat.type == SeatType.Driver) 
        {
            Vector3 position = new Vector3();
            Quaternion rotation = new Quaternion();
            float rVelocity = 0.0f;
            if (stream.isWriting) 
            {
                position = theTransform.position;
                rotation = theTransform.rotation;
                rVelocity = rotor_Velocity;
            }
            if (!stream.Serialize(ref position, deltaID))
            {
                return false;
            }
            stream.Serialize(ref rotation);
            if (slowSync)
            {
                if (!stream.Serialize(ref rVelocity, deltaID + 1))
                {
                    return false;
                }
            }
            if (stream.isReading) 
            {
                if (slowSync) 
                {
                    rotor_Velocity = rVelocity;
                }
                // The server applies the pose directly. Clients pass it to the operable
                // controller's target setters along with the message info.
                if (NetworkFunctions.network.isServer) 
                {
                    theTransform.position = position;
                    theTransform.rotation = rotation;
                } 
                else 
                {
                    o.setTargetPosition(position, info);
                    o.setTargetRotation(rotation, info);
                }
            }
            // Both the driver and the gunner seat send their own turret aim after any driver data.
            if (!SerializeTurret(o, seat, stream, info, slowSync, deltaID + 2))
            {
                return false;
            }
        }
        if (seat.type == SeatType.Gunner)
        {
            if (!SerializeTurret(o, seat, stream, info, slowSync, deltaID + 2))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Syncs the seat player's target point. The server stores it as targetPoint, and clients pass
    /// it to the network player script and also use it as gunPoint.
    /// </summary>
    public virtual bool SerializeTurret(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID)
    {
        Vector3 p = new Vector3();
        if (stream.isWriting) 
        {
            p = seat.playerController.targetPoint;
        }
        if (!stream.Serialize(ref p, (deltaID + 1))) 
        {
            return false;
        }
        if (stream.isReading) 
        {
            if (NetworkFunctions.network.isServer) 
            {
                seat.playerController.targetPoint = p;
            } 
            else 
            {
                seat.playerController.networkPlayerScript.syncNetwork_TargetPoint(p, info);
                seat.playerController.gunPoint = p;
            }
        }
        return true;
    }

    public virtual void updateStats (OperableData data) 
    {
        speed = data.forwardSpeed;
        // Higher turnSpeed gives lower resistance and faster turning: turnSpeed 50 gives 0.5, and
        // 100 gives 0.25.
        rotationResistance = (0.5f / ((data.turnSpeed) / 50.0f));
        reverseSpeed = data.reverseSpeed;
        strafeSpeed = data.strafeSpeed;
        elevation_Speed = data.rotorPower;
        maxElevation = data.maxHeight;
    }

    /// <summary>
    /// Sends OnDeath with -1 to this object's components before it is destroyed.
    /// </summary>
    public virtual void destroyLocally()
    {
        SendMessage( "OnDeath", -1);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// If a wreck prefab is set, it spawns one from the pool at the current pose and passes the
    /// impact velocity to its explosion.
    /// </summary>
    public virtual void OnDestruct (Vector3 velocity)
    {
        if (destroyedHelicopter) 
        {
            VehicleExplosionScript destroyedHelo = DynamicObjectPooler.SpawnOperableDestroyed(destroyedHelicopter, theTransform.position, theTransform.rotation);
            destroyedHelo.doExplosion(velocity);
        }
    }
    
    /// <summary>
    /// Coroutine that sets the rotor to full, adds a strong yaw and downward impulse, and attaches
    /// an explosion so it follows the craft. After four seconds it applies 200 damage through the
    /// operable controller, which must still be set.
    /// </summary>
    public virtual IEnumerator rotorCollision()
    {
        rotor_Velocity = 1.2f;
        theRigidbody.AddRelativeTorque(0, 1000000.0f, 0, ForceMode.Impulse);
        theRigidbody.AddRelativeForce(0, -1000.0f, 0, ForceMode.Impulse);
        Transform explode = Instantiate(explosion, theTransform.position, theTransform.rotation);
        explode.parent = gameObject.transform;
        beingDestroyed = true;
        yield return new WaitForSeconds(4.0f);
        operableObject.applyDamage(200, "KillZone", ClientScript.serverID, 0);
    }
    
    /// <summary>
    /// Damage this large is applied as an outright kill through the operable controller.
    /// </summary>
    public virtual void crashCopter ()
    {
        LogMgr.Log("Crashed");
        operableObject.applyDamage(100000, "KillZone", ClientScript.serverID, -2);
    }
    
    /// <summary>
    /// Ignored while no operable controller is attached. During bail-out, a hit from anything not
    /// tagged Projectile that passes the layer test and has no PlayerController above it destroys
    /// the craft at once.
    /// </summary>
    public virtual void OnCollisionEnter (Collision other)
    { 
        if (!operableObject) return;
        if ((!(other.gameObject.CompareTag("Projectile")) && (other.gameObject.layer != ~ignorePlayerLayer.value))) 
        {
            if (bailOut)
            {
                PlayerController playerBailed = RCUtils.findPlayerControllerParent(other.transform);
                if (!playerBailed)
                {
                    destroyLocally();
                }
            }
        }
    }
    
    /// <summary>
    /// Sets the grounded field when a contact uses the collider named wheel_Collider; isGrounded()
    /// reads the GroundedWheel components instead.
    /// </summary>
    public virtual void OnCollisionStay (Collision other)
    { 
        if (!operableObject) return;
        foreach (ContactPoint contact in other.contacts) {
            if (contact.thisCollider.name == "wheel_Collider") {
                grounded = true;
                LogMgr.Log("grounded");
                break;
            }
        }
    }
    
    public virtual void OnCollisionExit (Collision other)
    { 
        if (!operableObject) return;
        foreach (ContactPoint contact in other.contacts) {
            if (contact.thisCollider && contact.thisCollider.name == "wheel_Collider") {
                grounded = false;
                LogMgr.Log("not grounded");
                break;
            }
        }
    }
    
    /// <summary>
    /// Rotors animate for both types; only a Hind has animated gear and only an AH64 has a moving
    /// stabilizer.
    /// </summary>
    public virtual void updateMechanics ()
    {
        updateRotors();
        if (type == helicopterType.Hind) {
            UpdateLandingGear();
        }
        if (type == helicopterType.AH64) {
            updateStabilizer();
        }
    }
    
    /// <summary>
    /// Jump tilts the stabilizer negative and Crouch positive, at 20 degrees per second. With both
    /// held the angle eases back toward zero, and it is kept within ±20.
    /// </summary>
    public virtual void updateStabilizer ()
    {
        if (type == helicopterType.AH64) {
            if (InputMapper.GetKey("Jump")) {
                stabXRot = stabXRot + (-InputMapper.GetAxis("Jump") * 20 * Time.deltaTime);
            }
            
            if (InputMapper.GetKey("Crouch")) {
                stabXRot = stabXRot + (InputMapper.GetAxis("Crouch") * 20 * Time.deltaTime);
            }
            
            if (InputMapper.GetKey("Jump") && InputMapper.GetKey("Crouch")) {
                stabXRot = Mathf.Lerp(stabXRot, 0, Time.deltaTime);
            }
            
            var stabRot = stabilizer.localRotation;
            var stabEuler = stabRot.eulerAngles;
            stabEuler.x = stabXRot;
            stabRot.eulerAngles = stabEuler;
            stabilizer.localRotation = stabRot;
            
            if ((stabXRot > 20)) {
                stabXRot = 20;
            }
            
            if ((stabXRot < -20)) {
                stabXRot = -20;
            }
        }
    }
    
    /// <summary>
    /// Spins the current blades by the current rotor speed, then shows one of three model sets: up
    /// to 0.1 idle, above 0.1 to 0.4 middle, above 0.4 fast. The fast tail set is used only if
    /// tail_Rotors has a third entry. Audio pitch and spin use the value before the final 0.1..1.2
    /// clamp.
    /// </summary>
    public virtual void updateRotors ()
    {
        m_audio.pitch = rotor_Velocity;
        (curRotor).transform.Rotate(0, (max_Rotor_Velocity * rotor_Velocity) * Time.deltaTime, 0);             
        (curTail).transform.Rotate((max_Rotor_Velocity * rotor_Velocity) * Time.deltaTime, 0, 0);
        
        if ((rotor_Velocity <= 0.1f)) 
        {
            main_Rotors[0].gameObject.SetActive(true);
            main_Rotors[1].gameObject.SetActive(false);
            main_Rotors[2].gameObject.SetActive(false);
            tail_Rotors[0].gameObject.SetActive(true);
            tail_Rotors[1].gameObject.SetActive(false);
            if (UnityScript.Lang.Extensions.get_length(tail_Rotors) > 2) 
            {
                tail_Rotors[2].gameObject.SetActive(false);
            }
            curRotor = main_Rotors[0];
            curTail = tail_Rotors[0];
        }
        if ((((rotor_Velocity > 0.1f) && !((rotor_Velocity > 0.4f))))) 
        {
            main_Rotors[0].gameObject.SetActive(false);
            main_Rotors[1].gameObject.SetActive(true);
            main_Rotors[2].gameObject.SetActive(false);
            tail_Rotors[0].gameObject.SetActive(false);
            tail_Rotors[1].gameObject.SetActive(true);
            if (UnityScript.Lang.Extensions.get_length(tail_Rotors) > 2) 
            {
                tail_Rotors[2].gameObject.SetActive(false);
            }
            curRotor = main_Rotors[1];
            curTail = tail_Rotors[1];
        }
        if (((rotor_Velocity > 0.4f))) 
        {
            main_Rotors[0].gameObject.SetActive(false);
            main_Rotors[1].gameObject.SetActive(false);
            main_Rotors[2].gameObject.SetActive(true);
            curRotor = main_Rotors[2];
            if (UnityScript.Lang.Extensions.get_length(tail_Rotors) > 2) 
            {
                tail_Rotors[0].gameObject.SetActive(false);
                tail_Rotors[1].gameObject.SetActive(false);
                tail_Rotors[2].gameObject.SetActive(true);
                curTail = tail_Rotors[2];
            } 
            else 
            {
                tail_Rotors[0].gameObject.SetActive(false);
                tail_Rotors[1].gameObject.SetActive(true);
                curTail = tail_Rotors[1];
            }
        }
        if ((rotor_Velocity > 1.2f)) 
        {
            rotor_Velocity = 1.2f;
        } 
        else 
        {
            if ((rotor_Velocity < 0.1f)) 
            {
                rotor_Velocity = 0.1f;
            }
        }
    }
    
    /// <summary>
    /// While the timer runs, aTimer falls from 1 to 0 when closing and rises from 0 to 1 when
    /// opening. Each part moves by (1 - aTimer): halfway through closing, the left cover is at
    /// 52.5, the front gear at 30 and the gear offset at (0.5, 0.75, 0). When the time is up,
    /// closed gear is hidden.
    /// </summary>
    public virtual void UpdateLandingGear ()
    {
        if (!(gearBusy)) 
        {
            return;
        }
        if ((Time.time < gearTimer)) 
        {
            float aTimer = gearTimer - Time.time;
            if (!(gearClosed)) 
            {
                aTimer = 1 - aTimer;
            }
            float leftG_Z = 105 * (1 - aTimer);
            var punk = left_Gear_Cover.localEulerAngles;
            punk.z = leftG_Z;
            left_Gear_Cover.localEulerAngles = punk;
            float rightG_Z = 255 + 105 * aTimer;
            var pNuk = right_Gear_Cover.localEulerAngles;
            pNuk.z = rightG_Z;
            right_Gear_Cover.localEulerAngles = pNuk;
            float leftLG_Z = 20 * (1 - aTimer);
            var punkk = left_lGear.localEulerAngles;
            punkk.z = leftLG_Z; 
            left_lGear.localEulerAngles = punkk;
            float rightLG_Z = -20 * (1 - aTimer);
            var pNukk = right_lGear.localEulerAngles;
            pNukk.z = rightLG_Z;
            right_lGear.localEulerAngles = pNukk;
            float frontLG_X = 60 * (1 - aTimer);
            var punkkk = front_lGear.localEulerAngles;
            punkkk.x = frontLG_X;
            front_lGear.localEulerAngles = punkkk;
            left_lGear.localPosition = left_lGear_pos + new Vector3(1, 1.5f, 0) * (1 - aTimer);
            right_lGear.localPosition = right_lGear_pos + new Vector3(-1, 1.5f, 0) * (1 - aTimer);
            return;
        } 
        else 
        {
            gearBusy = false;
            if (gearClosed) 
            {
                left_lGear.gameObject.SetActive(false);
                right_lGear.gameObject.SetActive(false);                
            }
        }
    }
    
    /// <summary>
    /// Points the barrel at the target, then clamps its local yaw to ±90 and its local pitch to
    /// -15..90 degrees.
    /// </summary>
    public virtual void updatePrimaryWeapon (Vector3 targetPoint) 
    {
        primaryWeaponBarrel.LookAt(targetPoint);
        float tempRot = getAngleDifference(0, primaryWeaponBarrel.localRotation.eulerAngles.y);
        if ((tempRot < -90)) 
        {
            int vertClamp1 = -90;
            var rotter = primaryWeaponBarrel.localRotation;
            var eulerRotter = rotter.eulerAngles;
            eulerRotter.y = vertClamp1;
            rotter.eulerAngles = eulerRotter;
            primaryWeaponBarrel.localRotation = rotter;
        } 
        else 
        {
            if ((tempRot > 90)) 
            {
                int vertClamp2 = 90;
                var rotter = primaryWeaponBarrel.localRotation;
                var eulerRotter = rotter.eulerAngles;
                eulerRotter.y = vertClamp2;
                rotter.eulerAngles = eulerRotter;
                primaryWeaponBarrel.localRotation = rotter;
            }
        }
        tempRot = getAngleDifference(0, primaryWeaponBarrel.localRotation.eulerAngles.x);
        if ((tempRot < -15)) 
        {
            int vertClamp1 = -15;
            var rotter = primaryWeaponBarrel.localRotation;
            var eulerRotter = rotter.eulerAngles;
            eulerRotter.x = vertClamp1;
            rotter.eulerAngles = eulerRotter;
            primaryWeaponBarrel.localRotation = rotter;
        }
        else 
        {
            if ((tempRot > 90)) 
            {
                int vertClamp2 = 90;
                var rotter = primaryWeaponBarrel.localRotation;
                var eulerRotter = rotter.eulerAngles;
                eulerRotter.x = vertClamp2;
                rotter.eulerAngles = eulerRotter;
                primaryWeaponBarrel.localRotation = rotter;
            }
        }
    }

    public virtual void setRotor_Velocity (float f)
    {
        rotor_Velocity = f;
    }
    
    public virtual float getRotor_Velocity ()
    {
        return rotor_Velocity;
    }

    /// <summary>
    /// Signed yaw difference in -180..180. The size is the unsigned angle; the sign comes from
    /// whether rot2 + 90 or rot2 - 90 is closer to rot1. For rot1 0 and rot2 10, b = 100 and c =
    /// 80, so the result is +10. For rot2 350, b = 80 and c = 100, so it is -10.
    /// </summary>
    public virtual float getAngleDifference (float rot1, float rot2) 
    {
        Quaternion q1 = Quaternion.Euler(0,rot1,0);
        Quaternion q2 = Quaternion.Euler(0,rot2,0);
        float a = Quaternion.Angle(q1, q2);
        float b = Quaternion.Angle(q1, Quaternion.Euler(0,rot2+90,0));
        float c = Quaternion.Angle(q1, Quaternion.Euler(0,rot2-90,0));
        return (b >= c) ? a : -a;
    }

    /// <summary>
    /// Same sign rule for whole rotations, with the ±90 yaw offsets applied in q2's local frame.
    /// </summary>
    private float getAngleDifferenceY (Quaternion q1, Quaternion q2) 
    {
        float a = Quaternion.Angle(q1, q2);
        float b = Quaternion.Angle(q1, q2 * Quaternion.Euler(0,90,0));
        float c = Quaternion.Angle(q1, q2 * Quaternion.Euler(0,-90,0));
        return (b >= c) ? a : -a;
    }

    /// <summary>
    /// Like getAngleDifferenceY but with the ±90 offsets about the local X axis.
    /// </summary>
    private float getAngleDifferenceX (Quaternion q1, Quaternion q2) 
    {
        float a = Quaternion.Angle(q1, q2);
        float b = Quaternion.Angle(q1, q2 * Quaternion.Euler(90,0,0));
        float c = Quaternion.Angle(q1, q2 * Quaternion.Euler(-90,0,0));
        return (b >= c) ? a : -a;
    }

    /// <summary>
    /// Coroutine that only waits the given number of seconds.
    /// </summary>
    public virtual IEnumerator waitFor (float sec)
    {
        yield return new WaitForSeconds(sec);
    }
    
    public virtual GameObject findChild (string name) 
    {
        return findChild(name, transform);
    }

    /// <summary>
    /// Depth-first search from the last child to the first, returning the first match at any depth
    /// or null. The root itself is never compared.
    /// </summary>
    public virtual GameObject findChild (string name, Transform theTransform)
    {
        GameObject rtn = null;
        Transform aChild = null;
        for (int i = theTransform.childCount-1; i >= 0; --i)
        {
            aChild = theTransform.GetChild(i);
            if (aChild.name == name)
            {
                return aChild.gameObject;
            }
            if (aChild.childCount != 0)
            {
                rtn = findChild(name, aChild);
                if (!!(rtn)) return rtn;
            }
        }
        return null;
    }
}
