/*
 * Shows a destructible object in stages as its health falls. The list of geometries is indexed by
 * the spawnable's state. OnDamaged and OnDeath change that state, but only on the attacking
 * client. OnStateChanged and OnNetworkAwake then show the geometry for the current state, and
 * OnStateChanged plays its particle effect. A fast vehicle collision deals fixed damage through
 * the spawner.
 */
using UnityEngine;

[System.Serializable]
public class DestructableController : MonoBehaviour {
	public GameObject[] objectGeos;
	public ParticleSystem[] destroyingPS;
	public SplashDamageScript splashDamage;
	public SpawnableObject spawner;
	public bool isDead;
	public int health;
	public int maxHealth;
	public int attackerID;
	
	/// <summary>
	/// Needs spawner assigned in the Inspector before Awake; both counters start at the spawner's
	/// health.
	/// </summary>
	public virtual void Awake () {
		maxHealth = spawner.health;
		health = maxHealth;
	}
	
	public virtual void OnDamaged (int attackerID) {
		health = spawner.health;
		// Integer division happens before the float conversion. Example: 1000 / (5 - 1) = 250 per
		// stage. A single geometry divides by zero.
		float stageHealth = spawner.maxHealth / (objectGeos.Length - 1);
		if (attackerID == ClientScript.playerID) {
			// Moves up one stage when health reaches the stage's threshold and the next geometry
			// exists. With 250 per stage at state 0, health 700 is at or below 750 and gives state
			// 1. Each call moves at most one stage.
			if (!(spawner.health > spawner.maxHealth - stageHealth * (spawner.state + 1)) && objectGeos[spawner.state + 1] != null) {
				spawner.setState(spawner.state + 1);
			}
		}
		// attackerID is stored only after OnDeath has run.
		if (spawner.health <= 1) {
			OnDeath(attackerID);
			this.attackerID = attackerID;
		}
	}
	
	public virtual void OnNetworkAwake () {
		if (spawner.state == 0) {
			isDead = false;
		}
		for (int i = 0; i < objectGeos.Length; i++) {
			if (!(objectGeos[i] == null)) {
				objectGeos[i].SetActive(false);
			}
		}
		health = spawner.health;
		// Full health always shows the first geometry; otherwise the state's geometry is shown if
		// it exists, and all others stay hidden.
		if (spawner.health == spawner.maxHealth) {
			objectGeos[0].SetActive(true);
		} else if (objectGeos[spawner.state] != null) {
			objectGeos[spawner.state].SetActive(true);
		}
	}
	
	public virtual void OnStateChanged () {
		// Everything is hidden only when the new state has geometry, so a state with a null entry
		// keeps the current look.
		if (objectGeos[spawner.state] != null) {
			for (int i = 0; i < objectGeos.Length; i++) {
				if (!(objectGeos[i] == null)) {
					objectGeos[i].SetActive(false);
				}
			}
		}
		if (objectGeos[spawner.state] != null) {
			objectGeos[spawner.state].SetActive(true);
		}
		// Each state may have its own particle effect, played when that state is entered.
		if (destroyingPS[spawner.state] != null) {
			destroyingPS[spawner.state].Play();
		}
	}
	
	public virtual void OnDeath (int attackerID) {
		LogMgr.Log((gameObject.name + "is dead"));
		// The splash object is activated before splash is called with the attacker's ID.
		if (splashDamage) {
			splashDamage.gameObject.SetActive(true);
			splashDamage.splash(attackerID, null, 0, true);
			LogMgr.Log((attackerID + " killed me"));
		}
		// Only the killing client moves the object to its last stage, and only if that geometry
		// exists.
		if (attackerID == ClientScript.playerID && objectGeos[objectGeos.Length - 1] != null) {
			spawner.setState(objectGeos.Length - 1);
		}
	}
	
	public virtual void OnCollisionEnter (Collision collision) {
		Transform hitTransform = collision.transform;
		OperableController vehicle = (OperableController)hitTransform.root.GetComponent(typeof(OperableController));
		// A vehicle hit with a relative speed above 2 (squared magnitude over 4) applies 500
		// damage to the spawner.
		if (vehicle && !(collision.relativeVelocity.sqrMagnitude <= 4)) {
			spawner.applyDamage(500, -2);
		}
	}
}
