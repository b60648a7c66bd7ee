/*
 * Applies 100000 damage on trigger entry or collision to the local player, and to any vehicle
 * whose driver seat holds the local player.
 */
using UnityEngine;

[System.Serializable]
public class KillZoneScript : MonoBehaviour
{
	public void OnTriggerEnter (Collider other)
	{
		Transform currentObj = other.transform.root;
		PlayerController currentPlayer = RCUtils.findPlayerControllerParent (other.transform);

		if (currentPlayer && currentPlayer.networkPlayerScript.isMine())
		{
			currentPlayer.applyPlayerDamage (100000, "KillZone",  currentPlayer.networkPlayerScript.playerID, 0);
		}
		
		// The vehicle is looked up on the root of the touching collider, so child colliders still
		// reach the controller.
		OperableController controller = (OperableController)currentObj.GetComponent (typeof(OperableController));
		
		if (controller != null 
		    && controller.driverSeat != null
		    && controller.driverSeat.playerController != null
			&& controller.driverSeat.playerController.networkPlayerScript.isMine())
		{
			controller.applyDamage (100000, "KillZone",  ClientScript.serverID, 0);
		}
	}
	
	public void OnCollisionEnter (Collision collisionInfo)
	{
		// A collision reuses the trigger path with the collider that was hit.
		OnTriggerEnter (collisionInfo.collider);
	}
}
