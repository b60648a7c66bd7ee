/*
 * Forwards hits on a spawnable object to the server as damage RPCs, scaled by the part that was
 * hit.
 */
using UnityEngine;

[System.Serializable]
public class DamageReceiver : MonoBehaviour {
	private SpawnableObject spawnable;
	
	public virtual void Awake () {
		spawnable = (SpawnableObject)GetComponent(typeof(SpawnableObject));
		// Only logs when SpawnableObject is missing; applyDamage still reads spawnable.
		if (!spawnable) {
			LogMgr.LogWarning("SpawnableObject Component Required!");
		}
	}
	
	public virtual void applyDamage (int aDamage, string hitZone, int attackerServerID, int method) {
		// Objects whose spawnable id is -1 take no damage and show no hit marker.
		if (spawnable.id == -1) {
			return;
		}
		// Collision_1 halves damage and Collision_2 keeps three quarters, truncated toward zero:
		// 100 becomes 50 or 75, and 3 becomes 1 or 2.
		if (hitZone == "Collision_1") {
			aDamage = (int)(aDamage * 0.5f);
		} else if (hitZone == "Collision_2") {
			aDamage = (int)(aDamage * 0.75f);
		}
		// Marks the time of the hit for the local player's hit marker.
		if (GameControllerScript.thePlayerController) {
			GameControllerScript.thePlayerController.hitMarkerTime = Time.time;
		}
		// Splash hits use the stats command, which takes an extra trailing true flag.
		if (hitZone == "splash") {
			NetworkFunctions.network.RPC(GameNetworkCommand.DoSpawnableDamageStats, RPCMode.Server, new object[] {spawnable.id, aDamage, attackerServerID, method, false, true});
		} else {
			NetworkFunctions.network.RPC(GameNetworkCommand.DoSpawnableDamage, RPCMode.Server, new object[] {spawnable.id, aDamage, attackerServerID, method, false});
		}
	}
}
