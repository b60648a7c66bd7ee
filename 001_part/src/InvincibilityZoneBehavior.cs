/*
 * Manages spawn protection for the local player inside a trigger zone. Entering refreshes
 * invincibility to 30 for a controller that is already invincible and allowed to enter, and tells
 * the server. Leaving ends protection and tells the server too. On exit, a vehicle's driver is
 * also found through an OperableController on the vehicle root.
 */
using System;
using UnityEngine;

[Serializable]
public class InvincibilityZoneBehavior : MonoBehaviour
{
	public int teamID;

	public InvincibilityZoneBehavior()
	{
		teamID = -1;
	}

	public virtual void Awake()
	{
        this.gameObject.layer = 1;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// Trigger colliders and the named chest and head colliders are skipped, so a player's body
		// parts do not each fire the event.
		if (!other.isTrigger && !(other.name == "Chest_Collision_10") && !(other.name == "Head_Collision_9"))
		{
			Transform transform = other.transform;
			if ((bool)transform.root)
			{
				transform = transform.root;
			}
			PlayerController playerController = RCUtils.findPlayerControllerParent(other.transform);
			// Entry applies only when the player is already invincible, so it extends existing
			// protection rather than granting new protection.
			if (playerController != null && playerController.networkPlayerScript.isMine() && playerController.networkPlayerScript.thePlayerController.isInvincible() && playerController.networkPlayerScript.thePlayerController.allowEnterSpawnProtection())
			{
				playerController.setInvincible(30f);
				NetworkFunctions.network.RPC(GameNetworkCommand.setInvincibility, RPCMode.Server, ClientScript.serverID, 30f);
				Debug.Log("Entered Spawn Protection");
			}
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (!other.isTrigger && !(other.name == "Chest_Collision_10") && !(other.name == "Head_Collision_9"))
		{
			Transform transform = other.transform;
			if ((bool)transform.root)
			{
				transform = transform.root;
			}
			PlayerController playerController = RCUtils.findPlayerControllerParent(other.transform);
			// When no player controller is found, the root is checked for a vehicle, and its
			// driver is used.
			if (playerController == null && transform != null)
			{
				OperableController operableController = (OperableController)transform.GetComponent(typeof(OperableController));
				if (operableController != null)
				{
					playerController = operableController.getDriver();
				}
			}
			if (playerController != null && playerController.networkPlayerScript.isMine() && playerController.networkPlayerScript.thePlayerController.isInvincible() && playerController.networkPlayerScript.thePlayerController.allowExitSpawnProtection())
			{
				playerController.exitSpawnProtection(0f);
				// The server is sent the unset command with a duration of 0, matching the local
				// exit.
				NetworkFunctions.network.RPC(GameNetworkCommand.unsetInvincibility, RPCMode.Server, ClientScript.serverID, 0f);
				Debug.Log("Exit Spawn Protection");
			}
		}
	}
}
