/*
 * Tracks a target's health and, when it is scored, adds its pointValue to a linked ShootingRange
 * or ObstacleCourseScript, hides its meshes, shows destroyedMesh, can spawn an explosion and
 * disables its collider. ApplyDamage lowers health, and ApplyScore and ApplyKnifeScore then check
 * health, the linked course and canScore before awarding points. Trigger enter and exit record or
 * clear the locally owned player. Update calls ApplyKnifeScore when Primary Fire is released while
 * that player is inside and has weaponIndex 2. LowerTargets and TargetHit are sent up the
 * hierarchy to whatever component handles them.
 */
using UnityEngine;

[System.Serializable]
public class TargetScript : MonoBehaviour {
    public bool isMelee;
    public int pointValue;
    public int maxHealth;
    public int healthPoints;
    public bool hasHealth;
    public ShootingRange shootingRange;
    public ObstacleCourseScript obstacleCourse;
    public bool destructableTargets;
    public GameObject explosionPrefab;
    public MeshRenderer destroyedMesh;
    /// <summary>
    /// Cached in Start. Disabling it stops knife scoring in Update, and it is how a destroyed
    /// target is kept from scoring again.
    /// </summary>
    Collider _collider;
    MeshRenderer[] targetMeshes;
    PlayerController player;

    public virtual void Start() {
        _collider = (Collider)GetComponent(typeof(Collider));
        // The inspector value of healthPoints becomes the reset value used later to refill health.
        maxHealth = healthPoints;
        // With includeInactive true, inactive children are included too. If destroyedMesh is a
        // child, it also ends up in this array, so the scoring code enables it after the loop that
        // hides every mesh.
        targetMeshes = GetComponentsInChildren<MeshRenderer>(true);
        if (destroyedMesh) destroyedMesh.enabled = false;
    }

    public virtual void Update() {
        // Health is refilled every frame while the range total equals pointsToWin exactly. For
        // example, with pointsToWin 10 and curPoints 10, healthPoints returns to maxHealth.
        if (shootingRange && shootingRange.curPoints == shootingRange.pointsToWin) healthPoints = maxHealth;
        // Knife scoring fires once on key release, only while the local player is inside this
        // trigger and the collider is still enabled.
        if (player != null && _collider.enabled && player.weaponIndex == 2 && InputMapper.GetKeyUp("Primary Fire")) ApplyKnifeScore();
    }

    public virtual void OnTriggerEnter(Collider other) {
        // The PlayerController is looked up on the root of the entering collider's hierarchy.
        Transform parent = other.transform.root;
        if (parent == null) parent = other.transform;
        PlayerController ply = (PlayerController)parent.GetComponent(typeof(PlayerController));
        // Only the locally owned player is recorded, so remote players never trigger knife scoring
        // here.
        if (ply != null && ply.networkPlayerScript.isMine()) player = ply;
    }

    public virtual void OnTriggerExit(Collider other) {
        Transform parent = other.transform.root;
        if (parent == null) parent = other.transform;
        PlayerController ply = (PlayerController)parent.GetComponent(typeof(PlayerController));
        // Only the local player's exit clears the reference, so another player leaving has no
        // effect.
        if (ply != null && ply.networkPlayerScript.isMine()) player = null;
    }

    /// <summary>
    /// No damage is taken once health is at or below zero, and melee targets ignore all damage.
    /// bulletID 1 takes full damage. bulletID 2 takes a tenth by integer division, so 25 becomes 2.
    /// Any other ID does nothing.
    /// </summary>
    public virtual void ApplyDamage(int damage, int bulletID) {
        if (healthPoints > 0) {
            if (isMelee) return;
            if (bulletID == 1) healthPoints -= damage;
            else if (bulletID == 2) healthPoints -= (damage / 10);
        }
    }

    public virtual void ApplyKnifeScore() {
        // Only melee targets linked to an obstacle course score here.
        if (obstacleCourse && isMelee) {
            if (hasHealth) {
                // With health enabled, points are added only once health is already at or below
                // zero.
                if (healthPoints <= 0) {
                    obstacleCourse.curPoints += pointValue;
                    if (destructableTargets) {
                        foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                        if (destroyedMesh) destroyedMesh.enabled = true;
                        _collider.enabled = false;
                        // In this branch LowerTargets is sent only when the target is destroyed.
                        // In the branch without health it is sent whether or not the target is
                        // destructible.
                        SendMessageUpwards("LowerTargets", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            else {
                obstacleCourse.curPoints += pointValue;
                if (destructableTargets) {
                    foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                    if (destroyedMesh) destroyedMesh.enabled = true;
                    _collider.enabled = false;
                }
                SendMessageUpwards("LowerTargets", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// The shooting-range, obstacle-course and standalone blocks are checked independently. A
    /// target linked to both a range and a course runs both blocks and adds pointValue to each.
    /// </summary>
    public virtual void ApplyScore() {
        GameObject explosion = null;
        if (shootingRange) {
            if (hasHealth) {
                // Range points also require canScore, which VehicleScoringArea toggles.
                if (healthPoints <= 0 && shootingRange.canScore) {
                    shootingRange.curPoints += pointValue;
                    if (destructableTargets) {
                        // The instance is kept in explosion so the Destroy call at the end can
                        // remove it.
                        if (explosionPrefab) explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
                        foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                        if (destroyedMesh) destroyedMesh.enabled = true;
                        _collider.enabled = false; 
                    }
                }
            }
            else if (shootingRange.canScore) {
                shootingRange.curPoints += pointValue;
                if (destructableTargets) {
                    if (explosionPrefab) explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
                    foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                    if (destroyedMesh) destroyedMesh.enabled = true;
                    _collider.enabled = false;
                }
            }
        }
        if (obstacleCourse && !isMelee) {
            if (hasHealth) {
                if (healthPoints <= 0) {
                    obstacleCourse.curPoints += pointValue;
                    if (destructableTargets) {
                        if (explosionPrefab) explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
                        foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                        if (destroyedMesh) destroyedMesh.enabled = true;
                        _collider.enabled = false;
                        SendMessageUpwards("LowerTargets", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            else {
                obstacleCourse.curPoints += pointValue;
                if (destructableTargets) {
                    if (explosionPrefab) explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
                    foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                    if (destroyedMesh) destroyedMesh.enabled = true;
                    _collider.enabled = false;
                }
                SendMessageUpwards("LowerTargets", SendMessageOptions.DontRequireReceiver);
            }
        }
        // A target with neither course linked scores nothing. With health it refills to maxHealth
        // when destroyed, but its collider stays disabled.
        if (!obstacleCourse && !shootingRange) {
            if (hasHealth) {
                if (healthPoints <= 0) {
                    if (destructableTargets) {
                        if (explosionPrefab) explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
                        foreach (MeshRenderer t in targetMeshes) t.enabled = false;
                        if (destroyedMesh) destroyedMesh.enabled = true;
                    }
                    healthPoints = maxHealth;
                    _collider.enabled = false;
                    SendMessageUpwards("LowerTargets", SendMessageOptions.DontRequireReceiver);
                }
            }
            else SendMessageUpwards("LowerTargets", SendMessageOptions.DontRequireReceiver);
        }
        // The explosion is destroyed after 20 seconds. TargetHit is sent even when no points were
        // added, and TrainingArea.TargetHit uses it to pass checkpoint 2.
        Destroy(explosion, 20);
        SendMessageUpwards("TargetHit", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void Main() {

    }
}
