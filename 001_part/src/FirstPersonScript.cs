/*
 * Drives a first-person arms rig that follows the camera: layered Animation states for idle, walk,
 * run, sprint, fall, reload, fire, attack and deploy. A static four-slot cache holds loaded weapon
 * items and their asset bundles. Awake makes one instance persistent and builds the base states.
 * setGun then parks the per-gun states and parents the gun to the hand. updateAnimation runs every
 * frame and blends locomotion from ground speed, plays footsteps and times the lowering on gun
 * change. Coroutines play reload, fire, fall, deploy and custom clips, and changeGunTimer gates
 * shooting for half a second after a switch.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class FirstPersonScript : MonoBehaviour
{
    /// <summary>
    /// Cache of weapon items keyed by slot index 0..3, kept in step with weaponsAsset at the same
    /// index; static so it survives across instances and scenes.
    /// </summary>
    [NonSerialized] public static ItemScript[] weapons = new ItemScript[4];

    /// <summary>
    /// Asset bundle that each cached weapon in weapons came from; unloading the bundle with
    /// Unload(true) also unloads the assets loaded from it.
    /// </summary>
    [NonSerialized] public static AssetBundle[] weaponsAsset = new AssetBundle[4];

    /// <summary>
    /// Single live instance; Awake destroys any later copy of this object.
    /// </summary>
    [NonSerialized] public static FirstPersonScript theInstance;

    /// <summary>
    /// Transform of the gun currently held; setGun parents it to rightGun and reload or attack may
    /// move it temporarily to upperSpine.
    /// </summary>
    [NonSerialized] public static Transform currentGun;

    [NonSerialized] public static CharacterControllerScript gunOwner;

    /// <summary>
    /// Set to this component's transform in initAnimations; updateAnimation copies the camera pose
    /// onto it.
    /// </summary>
    [NonSerialized] public static Transform theTransform;

    public Animation myAnimation;

    public Transform upperSpine;

    public Transform body;

    public Renderer arms;

    public Renderer hands;

    public GameObject watch;

    public GameObject[] armList;

    public Transform rightGun;

    public GameObject knifeCollider;

    /// <summary>
    /// Last sampled position of the movement target, used to derive ground speed from one frame to
    /// the next.
    /// </summary>
    private Texture2D blue_texture;

    private Texture2D red_texture;

    private Vector3 lastPosition;

    public AnimationClip idleAnimation;

    public AnimationClip moveAnimation;

    public AnimationClip runAnimation;

    public AnimationClip sprintAnimation;

    public AnimationClip fallAnimation;

    public AnimationClip gunFireShakeAnimation;

    public AnimationClip gunRecoilAnimation;

    public AnimationClip pistolFireRecoil;

    public AnimationClip grenadeAnimation;

    public AnimationClip genericReloadAnimation;

    public Animation gunReload;

    /// <summary>
    /// State of the gun's own reload clip while a reload plays; updateGunAnimation keeps its time
    /// in step with gunReloadState, and it is null when the gun has no clip.
    /// </summary>
    private AnimationState gunReloadClipState;

    public AnimationState idleState;

    public AnimationState moveState;

    public AnimationState runState;

    public AnimationState sprintState;

    public AnimationState fallState;

    private AnimationState gunReloadGenericState;

    private AnimationState gunFireShakeState;

    private AnimationState gunFireRecoilState;

    private AnimationState pistolFireRecoilState;

    /// <summary>
    /// Either pistolFireRecoilState or gunFireRecoilState, chosen in setGun by weapon type.
    /// </summary>
    private AnimationState currentFireRecoilState;

    private AnimationState gunSprintState;

    private AnimationState gunReloadState;

    private AnimationState deployState;

    private AnimationState customState;

    private AnimationState attackState;

    /// <summary>
    /// Latches so each footstep sound fires once per step cycle; see the threshold logic in
    /// updateAnimation.
    /// </summary>
    private bool footStep1;

    private bool footStep2;

    private WeaponType gunType;

    /// <summary>
    /// Playback speed that fits the reload clip into the weapon's reload time; computed in setGun
    /// and applied when a reload starts.
    /// </summary>
    private float reloadSpeed;

    /// <summary>
    /// Time of the last accepted gun change. It drives the 0.5 s lowering and raising of the body
    /// and blocks shooting during that window.
    /// </summary>
    private float changeGunTimer;

    private Vector3 initialRootPosition;

    /// <summary>
    /// Object waiting to be deployed; non-null means a deploy is pending, and deployObjectEvent or
    /// setVisible(false) clears it.
    /// </summary>
    private DeployableObject deployableObject;

    public FirstPersonScript()
    {
        // With the timer starting at 1, changeGun refuses until game time reaches 1.5 s.
        changeGunTimer = 1f;
    }

    /// <summary>
    /// Registers a weapon in a slot unless an item with the same id is already cached. GetWeaponHD
    /// may move that cached entry into this slot, and in that case the new bundle is not stored.
    /// </summary>
    public static void loadWeapon(int slot, ItemScript item, AssetBundle assetBundle)
    {
        if ((bool)GetWeaponHD(slot, item.id)) return;
        // Unloads the bundle that previously held this slot before replacing it.
        if ((bool)weaponsAsset[slot]) weaponsAsset[slot].Unload(true);
        weapons[slot] = item;
        weaponsAsset[slot] = assetBundle;
    }

    /// <summary>
    /// Looks up a cached weapon by item id and returns its WeaponScript, or null when the id is -1
    /// or not cached. When the item sits in another slot and the requested slot is not 3, the entry
    /// and its bundle move into the requested slot and the old slot is cleared. For example, id 7
    /// cached at 0 and requested for slot 2 ends up at 2. Asking for slot 3 never moves anything.
    /// </summary>
    public static WeaponScript GetWeaponHD(int slot, int id)
    {
        if (id == -1) return null;
        for (int i = 0; i < weapons.Length; i++)
            if ((bool)weapons[i] && weapons[i].id == id)
            {
                if (slot != 3)
                    if (slot != i)
                    {
                        // The requested slot is overwritten here; whatever item it held is not
                        // unloaded by this method.
                        weapons[slot] = weapons[i];
                        weaponsAsset[slot] = weaponsAsset[i];
                        weapons[i] = null;
                        weaponsAsset[i] = null;
                        return (WeaponScript) weapons[slot].GetComponent(typeof (WeaponScript));
                    }
                return (WeaponScript) weapons[i].GetComponent(typeof (WeaponScript));
            }
        return null;
    }

    /// <summary>
    /// Finds the first cached entry with this id, unloads its bundle including loaded assets, and
    /// clears both arrays at that index. Only one match is removed.
    /// </summary>
    public static WeaponScript UnloadWeaponHD(int id)
    {
        for (int i = 0; i < weapons.Length; i++)
            if ((bool)weapons[i] && weapons[i].id == id)
            {
                weaponsAsset[i].Unload(true);
                weaponsAsset[i] = null;
                weapons[i] = null;
                break;
            }
        return null;
    }

    /// <summary>
    /// Singleton setup: a second copy destroys itself before touching any state, so only the first
    /// instance builds animations.
    /// </summary>
    public virtual void Awake()
    {
        if ((bool) theInstance)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        theInstance = this;
        initAnimations();
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        // Rest height of the body, used as the base of the dip on gun change.
        initialRootPosition = body.localPosition;
        // When no standard shader is set, the watch material falls back to
        // InventoryController.diffuse and every child of the watch is hidden.
        if ((bool)InventoryController.standardShader == false)
            if ((bool)watch)
            {
                Renderer renderer = (Renderer)watch.GetComponent(typeof(Renderer));
                if ((bool)renderer.material) renderer.material.shader = InventoryController.diffuse;
                foreach (var o in watch.transform)
                {
                    Transform watchChild = (Transform) RuntimeServices.Coerce(o, typeof (Transform));
                    watchChild.gameObject.SetActive(false);
                }
            }
    }

    /// <summary>
    /// Builds the base locomotion, fire and reload states on fixed layers. Higher layers take
    /// priority in Unity's Animation blending, and fall on layer 17 sits above the rest. All of
    /// these clips must be assigned, because the returned states are used without a null check.
    /// </summary>
    public virtual void initAnimations()
    {
        theTransform = transform;
        // Turns this behaviour off so Unity does not call its per-frame messages.
        enabled = false;
        idleState = setupAnimation(idleAnimation, "Idle", 2);
        idleState.blendMode = AnimationBlendMode.Additive;
        idleState.speed = 1f;
        moveState = setupAnimation(moveAnimation, "Move", 2);
        moveState.blendMode = AnimationBlendMode.Additive;
        runState = setupAnimation(runAnimation, "Run", 3);
        runState.blendMode = AnimationBlendMode.Additive;
        // Run and sprint do not advance on their own; updateAnimation copies moveState's
        // normalizedTime into them each frame so the three cycles stay in phase.
        runState.speed = 0;
        sprintState = setupAnimation(sprintAnimation, "Sprint", 3);
        sprintState.blendMode = AnimationBlendMode.Additive;
        sprintState.speed = 0;
        gunFireShakeState = setupAnimation(gunFireShakeAnimation, "GunFireShake", 3);
        gunFireShakeState.blendMode = AnimationBlendMode.Additive;
        gunFireShakeState.wrapMode = WrapMode.Once;
        gunFireRecoilState = setupAnimation(gunRecoilAnimation, "GunFireRecoil", 3);
        gunFireRecoilState.blendMode = AnimationBlendMode.Additive;
        gunFireRecoilState.wrapMode = WrapMode.Once;
        // Recoil plays at 0.3x and pistol recoil at 0.5x; both play once and are switched off by
        // updateAnimation when they reach the end.
        gunFireRecoilState.speed = 0.3f;
        pistolFireRecoilState = setupAnimation(pistolFireRecoil, "PistolFireRecoil", 3);
        pistolFireRecoilState.blendMode = AnimationBlendMode.Additive;
        pistolFireRecoilState.wrapMode = WrapMode.Once;
        pistolFireRecoilState.speed = 0.5f;
        gunReloadGenericState = setupAnimation(genericReloadAnimation, "DefaultReload", 4);
        // Recursive mixing transform limits the generic reload to upperSpine and its children, so
        // legs keep their locomotion.
        gunReloadGenericState.AddMixingTransform(upperSpine, true);
        fallState = setupAnimation(fallAnimation, "Fall", 17);
    }

    /// <summary>
    /// Adds the clip under the name if needed, then freezes it as a full-weight additive pose on
    /// its last frame (normalizedTime 1, speed 0). Returns null for a missing clip.
    /// </summary>
    public virtual AnimationState setUpPose(AnimationClip a, string animationName, int layer)
    {
        if (!(bool) a) return null;
        if (!(bool) myAnimation[animationName])
            myAnimation.AddClip(a, animationName);
        AnimationState aState = myAnimation[animationName];
        aState.layer = layer;
        aState.blendMode = AnimationBlendMode.Additive;
        aState.speed = 0;
        aState.normalizedTime = 1;
        aState.weight = 1;
        return aState;
    }

    /// <summary>
    /// Returns the state named animationName on the given layer, adding the clip only when no state
    /// of that name exists. An existing state keeps its old clip, which is why setGun removes named
    /// states before calling this for a new gun. Returns null when the clip is missing.
    /// </summary>
    public virtual AnimationState setupAnimation(AnimationClip animationClip, string animationName, int layer)
    {
        if (!(bool) animationClip) return null;
        if (!(bool) myAnimation[animationName])
            myAnimation.AddClip(animationClip, animationName);
        AnimationState a = myAnimation[animationName];
        a.layer = layer;
        return a;
    }

    /// <summary>
    /// Accepts a change only if at least 0.5 s has passed since the last accepted one, and then
    /// stamps the timer. The &amp;&amp; short-circuit means the assignment runs only on acceptance;
    /// the &gt; 0 test turns the assignment into a bool. For example, timer 10 and time 10.3 gives
    /// false with no stamp, and at 10.6 it gives true with the timer set to 10.6.
    /// </summary>
    public virtual bool changeGun()
    {
        return !(Time.time - changeGunTimer < 0.5f) && (changeGunTimer = Time.time) > 0;
    }

    /// <summary>
    /// Rebuilds the per-gun animation states for gun and attaches it to the hand. Old gun-specific
    /// states are removed first so setupAnimation adds the new clips under the same names. Needs
    /// gunOwner to be set beforehand.
    /// </summary>
    public virtual void setGun(int slot, WeaponScript gun, int typeID)
    {
        knifeCollider.SetActive(false);
        resetReload();
        if ((bool) gunSprintState) myAnimation.RemoveClip(gunSprintState.name);
        // Sprint pose goes on layer 8, frozen on its last frame with speed 0 and weight 0.001.
        // That weight is the lowered value that allowShooting, playFireAnimation and
        // playReloadAnimation test against.
        gunSprintState = setupAnimation(gun.sprintPose, "SprintPose", 1);
        if ((bool) gunSprintState)
        {
            gunSprintState.enabled = true;
            gunSprintState.normalizedTime = 1;
            gunSprintState.weight = 0.001f;
            gunSprintState.speed = 0;
            gunSprintState.layer = 8;
        }
        // If the owner is already falling, the fall state is started; otherwise any leftover fall
        // pose from the previous gun is switched off.
        if (gunOwner.motor.isFreeFalling())
            StartCoroutine(playFallAnimation(false));
        else
            fallState.enabled = false;
        gunFireRecoilState.enabled = false;
        pistolFireRecoilState.enabled = false;
        if (gun.type == WeaponType.Pistol)
            currentFireRecoilState = pistolFireRecoilState;
        else
            currentFireRecoilState = gunFireRecoilState;
        gunFireShakeState.weight = gun.shakeAnimation;
        currentFireRecoilState.weight = gun.recoilAnimation;
        if ((bool) attackState) myAnimation.RemoveClip(attackState.name);
        attackState = setupAnimation(gun.attackAnimation, "Attack", 8);
        // Speeds the attack clip up so one play fits inside one fire interval; for example, a 0.6
        // s clip with a 0.2 s fire rate plays at 3x. Shorter clips keep their own speed.
        if ((bool) attackState && attackState.length > gun.primaryWeaponFireRate)
            attackState.speed = attackState.length/gun.primaryWeaponFireRate;
        // The shared generic reload state is never removed, because initAnimations creates it only
        // once.
        if ((bool) gunReloadState)
            if (gunReloadState != gunReloadGenericState)
                myAnimation.RemoveClip(gunReloadState.name);
        gunReloadState = setupAnimation(gun.reloadAnimation, "WeaponReload", 4);
        // Guns without their own reload clip use the generic one; a gun-specific clip is masked to
        // upperSpine and its children.
        if (!(bool) gunReloadState)
            gunReloadState = gunReloadGenericState;
        else
            gunReloadState.AddMixingTransform(upperSpine);
        // Reload is parked at time 0 with speed 0 and weight 1 on layer 7. playReloadAnimation
        // starts it by setting the speed, and ClampForever holds the last frame until resetReload
        // rewinds it.
        gunReloadState.layer = 7;
        gunReloadState.speed = 0;
        gunReloadState.time = 0;
        gunReloadState.wrapMode = WrapMode.ClampForever;
        gunReloadState.enabled = true;
        gunReloadState.weight = 1;
        // A zero reload time gives speed 0 instead of dividing by zero. Otherwise, for example, a
        // 2 s clip with a 1 s reload time plays at 2x.
        if (gun.primaryReloadTime == 0)
            reloadSpeed = 0;
        else
            reloadSpeed = gunReloadState.length/gun.primaryReloadTime;
        gunReload = gun.gunAnimation;
        // The gun's own reload clip is parked at time 0 with speed 0; playReloadAnimation later
        // gives it the reload speed.
        if (gunReload)
            if (!(bool) gunReload.clip)
                Debug.LogWarning("Gun Reload Animation clip missing: " + gun.gameObject.name);
            else
            {
                gunReload[gunReload.clip.name].speed = 0;
                gunReload[gunReload.clip.name].time = 0;
                gunReload.Play();
            }
        // The camera's reload clip is swapped in only when the owner is the local player's
        // controller.
        if (gunOwner.playerControllerScript == GameControllerScript.thePlayerController)
        {
            CameraControllerScript.theInstance.overrideController["Camera_Reload"] = gun.cameraAnimation;
            CameraControllerScript.theInstance.cameraAnimation.runtimeAnimatorController =
                 CameraControllerScript.theInstance.overrideController;
        }
        updateArms();
        currentGun = gun.transform;
        // The gun snaps to the hand bone with zero local offset and rotation.
        currentGun.parent = rightGun;
        currentGun.localPosition = Vector3.zero;
        currentGun.localRotation = Quaternion.identity;
        gun.disableGunCollider();
        gunType = gun.type;
        gun.setFPSmode(true);
        setFPSshader(currentGun, true);
        // Melee weapons pass their range to the knife collider, which playFireAnimation switches
        // on briefly.
        if (gun.type == WeaponType.Melee)
            ((KnifeColliderScript) knifeCollider.GetComponent(typeof(KnifeColliderScript))).setRange(gun.primaryRange);
        GameSettingsController.updateObjectQuality(gun.gameObject);
    }

    /// <summary>
    /// Chooses the material and mesh for the first-person arms and then evicts stale weapon cache
    /// entries for the local player. With an appearance controller, the material of the first
    /// active arm item is used. Otherwise the local player's equipped torso item picks one arm
    /// object by its first option's itemID.
    /// </summary>
    public virtual void updateArms()
    {
        Material material = null;
        if ((bool)gunOwner)
        {
            if ((bool)gunOwner.appearanceController)
            {
                material = null;
                foreach (var o in gunOwner.armRenderers)
                {
                    AppearanceItem appearanceItem = (AppearanceItem)RuntimeServices.Coerce(o, typeof (AppearanceItem));
                    if ((bool)appearanceItem)
                        if (appearanceItem.isActive)
                        {
                            material = appearanceItem.material;
                            break;
                        }
                }
                // Assigning and then reading Renderer.material gives this renderer its own
                // material instance.
                arms.material = material;
                material = arms.material;
                hands.material = gunOwner.handRenderer.material;
            }
            else if ((bool) GameControllerScript.thePlayerController)
            {
                Player player =

                        ClientScript.players[
                            GameControllerScript.thePlayerController.networkPlayerScript.playerID];
                if (player!=null)
                {
                    InventoryItem inventoryItem = null;
                    // Team 1 reads the Torso2 slot and every other team reads the Shirt slot.
                    if (player.teamID == 1)
                        inventoryItem = player.equipedItems[InventoryController.getItemSlot(ItemType.Torso2)];
                    else
                        inventoryItem = player.equipedItems[InventoryController.getItemSlot(ItemType.Shirt)];
                    // All arm variants are hidden first, so at most one ends up active. Index 0 is
                    // the default when nothing is equipped, and a gear option's itemID must be a
                    // valid index into armList.
                    for (int i = 0; i < armList.Length; i++) armList[i].SetActive(false);
                    GameObject armObject = null;
                    if (inventoryItem!=null && inventoryItem.gear!=null)
                    {
                        armObject = armList[inventoryItem.gear.options[0].itemID];
                        material = inventoryItem.gear.options[0].material;
                    }
                    else {
                        armObject = armList[0];
                    }
                    armObject.SetActive(true);
                    Renderer rendererCache = (Renderer)armObject.GetComponentInChildren(typeof (Renderer));
                    rendererCache.sharedMaterial = material;
                }
            }
        }
        PlayerController playerControllerScript = GameControllerScript.thePlayerController;
        if (playerControllerScript != null &&
            playerControllerScript.networkPlayerScript.isMine())
        {
            // Only slots 0..2 are checked, matching GetWeaponHD, which never moves entries into
            // slot 3. A cached item whose id differs from the weapon now in the controller's slot
            // is unloaded and cleared.
            for (int i = 0; i < 3; i++)
                if (weapons[i] != null &&
                    playerControllerScript.weaponSlot[i] != null &&
                    ((ItemScript)playerControllerScript.weaponSlot[i].GetComponent(typeof (ItemScript))).id !=
                    weapons[i].id)
                {
                    if (weaponsAsset[i] != null) weaponsAsset[i].Unload(true);
                    weaponsAsset[i] = null;
                    weapons[i] = null;
                }
        }
    }

    /// <summary>
    /// Applies the renderer shadow settings to every renderer under t, inactive ones included. A
    /// null transform is ignored.
    /// </summary>
    public static void setFPSshader(Transform t, bool FPSmode)
    {
        if (!t) return;
        Renderer[] childRenderers = t.GetComponentsInChildren<Renderer>(true);
        int i = 0;
        Renderer[] renderers = childRenderers;
        for (int length = renderers.Length; i < length; i++) setFPSshader(renderers[i], FPSmode);
    }

    /// <summary>
    /// In FPS mode renderers still receive shadows but do not cast them.
    /// </summary>
    public static void setFPSshader(Renderer r, bool FPSmode)
    {
        r.receiveShadows = true;
        r.castShadows = !FPSmode;
    }

    /// <summary>
    /// While the owner reloads a gun whose clip does not follow the right hand, and the arm reload
    /// has started (time &gt; 0), the gun clip's time is copied from the arm reload state so both
    /// stay in sync.
    /// </summary>
    public virtual void updateGunAnimation()
    {
        if ((bool) gunOwner && gunOwner.isReloading && !gunOwner.weapon.gunAnimationFollowRightHand &&
            (bool) gunReloadClipState && !(gunReloadState.time <= 0))
            gunReloadClipState.time = gunReloadState.time;
    }

    /// <summary>
    /// Per-frame update. It copies the camera pose onto the rig, derives horizontal ground speed
    /// from the target's movement, and animates the body dip after a gun change. It then blends the
    /// sprint pose and locomotion layers, fires footstep messages and feeds movement to the camera.
    /// gunOwner and the player controller must be set.
    /// </summary>
    public virtual void updateAnimation(Transform theTarget, Transform theCamera)
    {
        float groundSpeed = 0;
        if ((bool) theCamera)
        {
            theTransform.position = theCamera.position;
            theTransform.rotation = theCamera.rotation;
            groundSpeed = 0;
            if (!Equals(lastPosition, null))
            {
                // Speed is displacement per frame with the vertical part removed; for example, 0.1
                // m horizontally in 0.02 s gives 5 m/s.
                Vector3 velocity = (theTarget.position - lastPosition)/Time.deltaTime;
                lastPosition = theTarget.position;
                velocity.y = 0;
                groundSpeed = velocity.magnitude;
            }
            else
                groundSpeed = 0;
        }
        // Seconds since the last accepted gun change; this variable is reused further down as the
        // step-cycle phase.
        float num2 = Time.time - changeGunTimer;
        if (num2 < 0.5f)
            if (num2 < 0.25f)
            {
                // First quarter second: the body sinks 0.5 units linearly; for example, at 0.1 s
                // it sits 0.2 below rest. The sprint pose rises toward full weight at 4.5 per
                // second.
                float bodyY = Mathf.Lerp(initialRootPosition.y, initialRootPosition.y - 0.5f, num2/0.25f);
                Vector3 bodyPosition = body.localPosition;
                bodyPosition.y = bodyY;
                body.localPosition = bodyPosition;
                if ((bool) gunSprintState)
                    gunSprintState.weight = Mathf.MoveTowards(gunSprintState.weight, 1, Time.deltaTime*4.5f);
            }
            else
            {
                // Second quarter second: the body rises back to rest. The sprint pose weight is
                // computed fresh from 0.7 toward 0.001 by the elapsed fraction; for example, at
                // 0.4 s the fraction 0.6 gives 0.1.
                float bodyY = Mathf.Lerp(initialRootPosition.y - 0.5f, initialRootPosition.y, (num2 - 0.25f)/0.25f);
                Vector3 bodyPosition = body.localPosition;
                bodyPosition.y = bodyY;
                body.localPosition = bodyPosition;
                if ((bool) gunSprintState)
                    gunSprintState.weight = Mathf.MoveTowards(0.7f, 0.001f, (num2 - 0.25f)/0.25f);
            }
        else
        {
            float bodyY = initialRootPosition.y;
            Vector3 bodyPosition = body.localPosition;
            bodyPosition.y = bodyY;
            body.localPosition = bodyPosition;
        }
        // Reloading or attacking always lowers the sprint pose. Sprinting raises it. Otherwise,
        // once the change window is over, it sinks back to 0.001.
        if (gunOwner.isReloading || ((bool) attackState && attackState.enabled))
        {
            if ((bool) gunSprintState)
                gunSprintState.weight = Mathf.MoveTowards(gunSprintState.weight, 0.001f, Time.deltaTime*4.5f);
            updateGunAnimation();
        }
        else if (gunOwner.motor.isSprinting && (bool) gunSprintState)
        {
            if ((bool) gunSprintState)
            {
                gunSprintState.weight = Mathf.MoveTowards(gunSprintState.weight, 1, Time.deltaTime*3.5f);
            }
        }
        else if (num2 >= 0.5f && (bool) gunSprintState)
        {
            gunSprintState.weight = Mathf.MoveTowards(gunSprintState.weight, 0.001f, Time.deltaTime*4);
        }
        // Scales movement cycle speed; iron sight cuts it to 0.64 and halves idle speed.
        float len = 0.8f;
        if (GameControllerScript.thePlayerController.isIronSight())
        {
            len *= 0.8f;
            idleState.speed = 0.5f;
        }
        else
            idleState.speed = 1f;
        idleState.enabled = true;
        moveState.enabled = true;
        runState.enabled = true;
        sprintState.enabled = true;
        // Grounded above 2 m/s and not aiming blends run (weight 0.65) or sprint; from 0.5 to 2
        // m/s it blends walk; at or below 0.5 m/s it blends idle. All weights move at 5 per
        // second.
        if (gunOwner.motor.grounded)
            if (!(groundSpeed <= 2) && !GameControllerScript.thePlayerController.isIronSight())
            {
                // moveState keeps advancing even while its weight fades to 0, because run and
                // sprint take their phase from it. For example, 6 m/s gives 6/3*0.8 = 1.6x.
                moveState.speed = groundSpeed/3*len;
                if (gunOwner.motor.isSprinting && (bool)gunSprintState)
                {
                    sprintState.weight = Mathf.MoveTowards(sprintState.weight, 1, Time.deltaTime*5);
                    runState.weight = Mathf.MoveTowards(runState.weight, 0, Time.deltaTime*5);
                    if ((bool) gunOwner) gunOwner.soundEffectController.startGeneralSounds(true);
                }
                else
                {
                    sprintState.weight = Mathf.MoveTowards(sprintState.weight, 0, Time.deltaTime*5);
                    runState.weight = Mathf.MoveTowards(runState.weight, 0.65f, Time.deltaTime*5);
                    if ((bool) gunOwner) gunOwner.soundEffectController.startGeneralSounds(false);
                }
                moveState.weight = Mathf.MoveTowards(moveState.weight, 0, Time.deltaTime*5);
                idleState.weight = Mathf.MoveTowards(idleState.weight, 0, Time.deltaTime*5);
            }
            else if (!(groundSpeed <= 0.5f))
            {
                moveState.speed = groundSpeed/2*len;
                sprintState.weight = Mathf.MoveTowards(sprintState.weight, 0, Time.deltaTime*5);
                runState.weight = Mathf.MoveTowards(runState.weight, 0, Time.deltaTime*5);
                moveState.weight = Mathf.MoveTowards(moveState.weight, 1, Time.deltaTime*5);
                idleState.weight = Mathf.MoveTowards(idleState.weight, 0, Time.deltaTime*5);
                if ((bool) gunOwner) gunOwner.soundEffectController.startGeneralSounds(false);
            }
            else
            {
                moveState.speed = 0f;
                sprintState.weight = Mathf.MoveTowards(sprintState.weight, 0, Time.deltaTime*5);
                idleState.weight = Mathf.MoveTowards(idleState.weight, 1, Time.deltaTime*5);
                runState.weight = Mathf.MoveTowards(runState.weight, 0, Time.deltaTime*5);
                moveState.weight = Mathf.MoveTowards(moveState.weight, 0, Time.deltaTime*5);
                if ((bool) gunOwner) gunOwner.soundEffectController.stopGeneralSounds();
            }
        else
        {
            // In the air the cycle runs at a fixed 0.6*len and the rig blends to idle.
            moveState.speed = 0.6f*len;
            sprintState.weight = Mathf.MoveTowards(sprintState.weight, 0, Time.deltaTime*5);
            runState.weight = Mathf.MoveTowards(runState.weight, 0, Time.deltaTime*5);
            moveState.weight = Mathf.MoveTowards(moveState.weight, 0, Time.deltaTime*5);
            idleState.weight = Mathf.MoveTowards(idleState.weight, 1, Time.deltaTime*5);
            if ((bool) gunOwner) gunOwner.soundEffectController.stopGeneralSounds();
        }
        runState.normalizedTime = moveState.normalizedTime;
        sprintState.normalizedTime = moveState.normalizedTime;
        // A pending or playing deploy zeroes all locomotion weights immediately so the deploy clip
        // is not mixed with walking.
        if (isDeployingObject())
        {
            sprintState.weight = 0f;
            runState.weight = 0f;
            moveState.weight = 0f;
            idleState.weight = 0f;
        }
        // Shake and recoil play once; they are switched off once they reach the end so the next
        // shot can restart them.
        if (!(gunFireShakeState.normalizedTime < 1)) gunFireShakeState.enabled = false;
        if (!(currentFireRecoilState.normalizedTime < 1)) currentFireRecoilState.enabled = false;
        float firstStepThreshold = 0f;
        float secondStepThreshold = 0f;
        firstStepThreshold = 0.4f;
        secondStepThreshold = 0.9f;
        // Footsteps use the fractional phase of the move cycle. Step one fires when the phase
        // passes 0.4 and step two when it passes 0.9; each latch resets once the phase is back
        // below its threshold. For example, normalizedTime 3.45 has phase 0.45, so step one fires
        // once. A negative speed uses the second clause instead.
        if (gunOwner.motor.grounded && !gunOwner.motor.isCrouch)
        {
            num2 = moveState.normalizedTime - Mathf.Floor(moveState.normalizedTime);
            if (!(moveState.speed <= 0) && num2 > firstStepThreshold ||
                !(moveState.speed >= 0) && !(num2 >= firstStepThreshold + 0.2f))
            {
                if (!footStep1)
                {
                    footStep1 = true;
                    if (gunOwner.motor.isSprinting)
                        gunOwner.SendMessage("playFootStrikeSprint", gunOwner.groundMaterial, SendMessageOptions.DontRequireReceiver);
                    else
                        gunOwner.SendMessage("playFootStrike", gunOwner.groundMaterial, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
                footStep1 = false;
            if (!(moveState.speed <= 0) && num2 > secondStepThreshold || !(moveState.speed >= 0) && !(num2 >= secondStepThreshold + 0.2f))
            {
                if (!footStep2)
                {
                    footStep2 = true;
                    if (gunOwner.motor.isSprinting)
                        gunOwner.SendMessage("playFootStrikeSprint", gunOwner.groundMaterial,
                            SendMessageOptions.DontRequireReceiver);
                    else
                        gunOwner.SendMessage("playFootStrike", gunOwner.groundMaterial,
                            SendMessageOptions.DontRequireReceiver);
                }
            }
            else
                footStep2 = false;
        }
        // Camera bob gets 1.5x the ground speed while grounded and 0 otherwise.
        if ((bool)theCamera && gunOwner.motor.grounded)
            CameraControllerScript.theInstance.updateMoveAnimation(gunOwner.motor.isSprinting, groundSpeed*1.5f);
        else
            CameraControllerScript.theInstance.updateMoveAnimation(gunOwner.motor.isSprinting, 0f);
        // The gun's reload clip stays enabled but is held at time 0 whenever no reload is in
        // progress.
        if (gunReload)
            if ((bool) gunReload.clip)
            {
                gunReload[gunReload.clip.name].enabled = true;
                if (!gunOwner.isReloading) gunReload[gunReload.clip.name].time = 0;
            }
    }

    /// <summary>
    /// Visibility is defined as whether the body object is active in the hierarchy.
    /// </summary>
    public virtual bool getVisible()
    {
        return body.gameObject.activeInHierarchy;
    }

    public virtual void setVisible(bool value)
    {
        setVisible(value, false);
    }

    /// <summary>
    /// Shows or hides the rig's children; calls that match the current state are ignored. Hiding
    /// also destroys a pending deployable. Unless ignoreAnimation is set, the sprint pose and
    /// reload states are parked again as setGun leaves them, and the camera is told the new mode.
    /// </summary>
    public virtual void setVisible(bool value, bool ignoreAnimation)
    {
        if (body.gameObject.activeInHierarchy == value) return;
        // The knife collider is forced off both before and after the children are toggled, so it
        // stays off whatever SetChildrenActive leaves it in.
        knifeCollider.SetActive(false);
        RCUtils.SetChildrenActive(transform, value);
        knifeCollider.SetActive(false);
        if (!value && (bool) deployableObject)
            UnityEngine.Object.Destroy(deployableObject.gameObject);
        if (!ignoreAnimation)
        {
            if ((bool) gunSprintState)
            {
                gunSprintState.enabled = true;
                gunSprintState.normalizedTime = 1f;
                gunSprintState.weight = 0.001f;
                gunSprintState.speed = 0.0f;
            }
            if ((bool) gunReloadState)
            {
                gunReloadState.enabled = true;
                gunReloadState.speed = 0.0f;
                gunReloadState.time = 0.0f;
                gunReloadState.weight = 1f;
            }
        }
        CameraControllerScript.setFPSMode(value);
    }

    /// <summary>
    /// Deploys the pending object once and clears it, so later calls do nothing and
    /// isDeployingObject can turn false.
    /// </summary>
    public virtual void deployObjectEvent()
    {
        if ((bool) deployableObject)
        {
            deployableObject.deploy();
            deployableObject = null;
        }
    }

    public virtual void playJumpAnimation()
    {
    }

    /// <summary>
    /// Does nothing if the fall state is missing, there is no owner, or the fall is already
    /// playing. It waits up to 4 s for free fall to begin, ends sprinting, then fades the fall
    /// state in linearly over 0.4 s. Other code switches it off: setGun, or the end of a deploy or
    /// custom clip.
    /// </summary>
    public virtual IEnumerator playFallAnimation(bool isNormalFall)
    {
        if (!(bool)fallState || !(bool)gunOwner || fallState.enabled) yield break;
        float t = Time.time;
        while ((bool)gunOwner && !gunOwner.motor.isFreeFalling())
        {
            yield return null;
            if (Time.time - t > 4) yield break;
        }
        if ((bool)gunOwner && gunOwner.motor.isSprinting) gunOwner.motor.isSprinting = false;
        fallState.time = 0;
        fallState.speed = 1f;
        fallState.weight = 0;
        fallState.enabled = true;
        t = Time.time;
        while (Time.time < t + 0.4f)
        {
            fallState.weight = (Time.time - t)/0.4f;
            yield return null;
        }
    }

    public virtual void playLandAnimation()
    {
        myAnimation.CrossFade(idleState.name, 0.2f);
    }

    /// <summary>
    /// Non-coroutine entry point: starts the deploy coroutine with ignoreIfPlaying off.
    /// </summary>
    public virtual void playDeployAnimation(PlayerController playerControllerScript, DeployableObject deployable,
        string animationName, bool deployOther)
    {
        StartCoroutine(playDeployAnimation(playerControllerScript, deployable, animationName, deployOther, false));
    }

    /// <summary>
    /// Plays the deploy clip for deployable on layer 17, masked to upperSpine, with the current
    /// weapon hidden. Once the clip's duration has passed it deploys the object if that has not
    /// happened yet, detaches it into the scene if its parent is unchanged, and shows the weapon
    /// again. With ignoreIfPlaying, a running state of the same name is left alone.
    /// </summary>
    public virtual IEnumerator playDeployAnimation(PlayerController playerControllerScript,
        DeployableObject deployable, string animationName, bool deployOther, bool ignoreIfPlaying)
    {
        if (ignoreIfPlaying && (bool) deployState && deployState.enabled && deployState.name == animationName)
            yield break;
        AnimationClip animV = null;
        if (deployOther)
            animV = deployable.deployOtherAnimation;
        else
            animV = deployable.deployAnimation;
        // Stored before the clip check, so even with no clip the object counts as deploying until
        // it is deployed or the rig is hidden.
        deployableObject = deployable;
        if (!animV) yield break;
        if (!(deployState == null))
        {
            deployState.enabled = false;
            deployState.normalizedTime = 0f;
        }
        // A playing fall pose is blended down to weight 0 over 0.5 s so it does not fight the
        // deploy clip.
        if (fallState.enabled) myAnimation.Blend(fallState.name, 0f, 0.5f);
        deployState = setupAnimation(animV, animationName, 17);
        deployState.AddMixingTransform(upperSpine, true);
        playerControllerScript.setCurrentWeaponVisible(false);
        myAnimation.CrossFade(deployState.name, 0.2f);
        Transform lastParent = deployable.transform.parent;
        // Waits clip length divided by playback speed; for example, a 1.2 s clip at speed 1 waits
        // 1.2 s.
        yield return new WaitForSeconds(deployState.length/deployState.speed);
        if ((bool) deployableObject) deployObjectEvent();
        if ((bool) deployable && deployable.transform.parent == lastParent) deployable.transform.parent = null;
        playerControllerScript.setCurrentWeaponVisible(true);
        if (fallState.enabled) fallState.enabled = false;
    }

    /// <summary>
    /// Plays clip a on layer 16, optionally hiding the weapon, and waits the clip's length at
    /// normal speed before showing the weapon again. Any previous custom state is switched off and
    /// rewound first.
    /// </summary>
    public virtual IEnumerator playCustomAnimation(PlayerController playerControllerScript, AnimationClip a,
        string animationName, bool hideWeapon)
    {
        if (!(bool) a) yield break;
        if (!(customState == null))
        {
            customState.enabled = false;
            customState.normalizedTime = 0f;
        }
        customState = setupAnimation(a, animationName, 16);
        if (hideWeapon) playerControllerScript.setCurrentWeaponVisible(false);
        myAnimation.CrossFade(customState.name, 0.2f);
        yield return new WaitForSeconds(customState.length);
        if (hideWeapon) playerControllerScript.setCurrentWeaponVisible(true);
        if (fallState.enabled) fallState.enabled = false;
    }

    /// <summary>
    /// If a custom clip is playing, its weight is ramped from 0 up to 1 over 0.5 s and the state is
    /// then switched off and rewound. Afterwards the weapon is shown again if requested, and the
    /// sprint pose is re-enabled frozen on its last frame.
    /// </summary>
    public virtual IEnumerator stopCustomAnimation(PlayerController playerControllerScript, string animationName,
        bool hideWeapon)
    {
        if ((bool) customState && customState.enabled)
        {
            float t = Time.time;
            while (Time.time - t < 0.5f)
            {
                customState.weight = (Time.time - t)/0.5f;
                yield return null;
            }
            customState.enabled = false;
            customState.normalizedTime = 0;
        }
        if (hideWeapon) playerControllerScript.setCurrentWeaponVisible(true);
        if ((bool) gunSprintState)
        {
            gunSprintState.enabled = true;
            gunSprintState.normalizedTime = 1;
        }
    }

    /// <summary>
    /// True while a deployable is pending or the deploy state is enabled.
    /// </summary>
    public virtual bool isDeployingObject()
    {
        bool deploying = (bool) deployableObject;
        if (!deploying)
        {
            deploying = (deployState != null);
            if (deploying)
            {
                deploying = deployState.enabled;
            }
        }
        return deploying;
    }

    public virtual bool isRunning()
    {
        return runState.weight > 0;
    }

    public virtual bool isAttacking()
    {
        return (bool) attackState && attackState.enabled;
    }

    /// <summary>
    /// Shooting is allowed only when four things hold: the sprint pose is at its lowered 0.001
    /// weight or absent, the reload state is parked at time 0, no deploy is playing, and at least
    /// 0.5 s has passed since the last gun change.
    /// </summary>
    public virtual bool allowShooting()
    {
        return (!(bool) gunSprintState || !((Single) gunSprintState.weight > 0.001f)) &&
               (!(bool) gunReloadState || !(gunReloadState.time > 0)) && ((deployState == null) || !deployState.enabled) &&
               Time.time - changeGunTimer >= 0.5f;
    }

    /// <summary>
    /// Same checks as allowShooting except for the sprint pose, so melee can still be used while
    /// the sprint pose is raised.
    /// </summary>
    public virtual bool allowMeleeWeapons()
    {
        return (!(bool) gunReloadState || !(gunReloadState.time > 0)) && ((deployState == null) || !deployState.enabled) &&
               Time.time - changeGunTimer >= 0.5f;
    }

    /// <summary>
    /// Runs one reload. It exits if a reload is already under way (state time &gt; 0). It waits
    /// until the sprint pose is lowered and any recoil has finished, then checks again that the
    /// owner is still reloading, because that wait can take several frames.
    /// </summary>
    public virtual IEnumerator playReloadAnimation()
    {
        if (gunOwner == null) yield break;
        if ((bool) gunReloadState && !(gunReloadState.time <= 0)) yield break;
        while ((bool) gunSprintState && (Single) gunSprintState.weight > (Single) 0.001f ||
               currentFireRecoilState.enabled) yield return null;
        if (gunOwner == null) yield break;
        if (!gunOwner.isReloading) yield break;
        gunReloadState.speed = reloadSpeed;
        Transform t = null;
        Vector3 lastLocalPosition = default(Vector3);
        Quaternion lastLocalRotation = default(Quaternion);
        if ((bool) gunReload && (bool) gunReload.clip)
        {
            // A gun whose reload clip does not follow the right hand is moved under upperSpine
            // during the reload. The clip's object pose is saved so it can be restored afterwards.
            if (!gunOwner.weapon.gunAnimationFollowRightHand) currentGun.parent = upperSpine;
            t = gunReload.transform;
            lastLocalPosition = t.localPosition;
            lastLocalRotation = t.localRotation;
            gunReloadClipState = gunReload[gunReload.clip.name];
            gunReloadClipState.speed = gunReloadState.speed;
            gunReloadClipState.wrapMode = WrapMode.Once;
            gunReload.Play();
        }
        else gunReloadClipState = null;
        CameraControllerScript.reload(reloadSpeed);
        // Waits the weapon controller's reload time. If the reload was cancelled meanwhile, the
        // coroutine exits without the clean-up below.
        yield return new WaitForSeconds(gunOwner.weaponsControllerScript.primaryReloadTime);
        if (!gunOwner || !gunOwner.isReloading) yield break;
        if ((bool) currentGun) currentGun.SendMessage("playReloadAnimation", SendMessageOptions.DontRequireReceiver);
        if ((bool) gunReload && (bool) gunReloadClipState)
        {
            gunReloadClipState.speed = 0;
            gunReloadClipState.time = 0;
            gunReload.Stop();
            if ((bool) t)
            {
                t.localPosition = lastLocalPosition;
                t.localRotation = lastLocalRotation;
            }
        }
        // Puts the gun back in the hand and rewinds the arm reload, which lets allowShooting pass
        // again.
        resetReload();
    }

    /// <summary>
    /// Returns the gun to the hand at zero offset, rewinds the arm reload state to time 0 with
    /// speed 0, and rewinds and stops the gun's own clip. Each part runs only when its objects
    /// exist.
    /// </summary>
    public virtual void resetReload()
    {
        if ((bool) gunReloadState && (bool) currentGun)
        {
            currentGun.parent = rightGun;
            currentGun.localPosition = Vector3.zero;
            currentGun.localRotation = Quaternion.identity;
        }
        if ((bool) gunReloadState)
        {
            gunReloadState.speed = 0;
            gunReloadState.time = 0;
        }
        if ((bool) gunReload && (bool) gunReload.clip)
        {
            gunReload[gunReload.clip.name].time = 0;
            gunReload.Stop();
        }
    }

    /// <summary>
    /// Waits for the sprint pose to lower, then restarts shake and recoil from time 0 with the
    /// current weapon's weights.
    /// </summary>
    public virtual IEnumerator playFireAnimation()
    {
        while ((bool) gunSprintState && (Single) gunSprintState.weight > (Single) 0.001f) yield return null;
        gunFireShakeState.time = 0;
        gunFireShakeState.enabled = true;
        Transform transformCache = null;
        Vector3 lastLocalPosition = default(Vector3);
        Quaternion lastLocalRotation = default(Quaternion);
        currentFireRecoilState.time = 0;
        currentFireRecoilState.enabled = true;
        gunFireShakeState.weight = gunOwner.weapon.shakeAnimation;
        currentFireRecoilState.weight = gunOwner.weapon.recoilAnimation;
        // The attack clip plays only when not reloading. A gun that does not follow the right hand
        // is moved under upperSpine, and the coroutine waits until the attack state ends before
        // restoring the pose and putting the gun back in the hand.
        if ((bool) attackState && !gunOwner.isReloading)
        {
            if (!gunOwner.weapon.attkAnimationFollowRightHand)
            {
                currentGun.parent = upperSpine;
                if ((bool) gunReload)
                {
                    transformCache = gunReload.transform;
                    lastLocalPosition = transformCache.localPosition;
                    lastLocalRotation = transformCache.localRotation;
                }
                if (currentGun != null)
                    currentGun.SendMessage("playFireAnimation", SendMessageOptions.DontRequireReceiver);
            }
            attackState.time = 0;
            myAnimation.CrossFade(attackState.name, 0.2f);
            if (!gunOwner.weapon.attkAnimationFollowRightHand)
                while ((bool) attackState && attackState.enabled)
                    yield return null;
            if ((bool) transformCache)
            {
                transformCache.localPosition = lastLocalPosition;
                transformCache.localRotation = lastLocalRotation;
            }
            resetReload();
        }
        // Guns that follow the right hand get their own fire animation message here instead of
        // inside the attack branch.
        if (gunOwner != null && currentGun != null && !gunOwner.isReloading &&
            gunOwner.weapon.attkAnimationFollowRightHand)
            currentGun.SendMessage("playFireAnimation", SendMessageOptions.DontRequireReceiver);
        // For a local melee weapon, the knife collider is switched on 0.25 s after the swing and
        // stays on for 0.4 s; the init message prepares it for the swing.
        if ((bool) GameControllerScript.thePlayerController &&
            GameControllerScript.thePlayerController.networkPlayerScript.isMine() && gunType == WeaponType.Melee)
        {
            yield return new WaitForSeconds(0.25f);
            knifeCollider.SetActive(true);
            knifeCollider.SendMessage("init");
            yield return new WaitForSeconds(0.4f);
            knifeCollider.SetActive(false);
        }
    }

    public virtual void Main()
    {
    }
}
