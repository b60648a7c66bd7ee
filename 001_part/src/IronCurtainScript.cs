/*
 * Damages the local player, or a vehicle the local player drives, once it leaves this trigger
 * volume. OnTriggerExit applies an immediate hit, stores the target and sets canDamage, and Update
 * then applies repeating hits. Entering the volume again clears canDamage, which stops the
 * repeating hit and stops damageTime being extended, so the damage over time runs out after
 * damageDur. A stored player target is checked before a stored vehicle.
 */
using UnityEngine;

[System.Serializable]
public class IronCurtainScript : MonoBehaviour
{
	/// <summary>
	/// Applied once on exit, then every damageDelay seconds while canDamage is set.
	/// </summary>
	public int damage = 5;
	
	/// <summary>
	/// Applied every 0.5 seconds while Time.time is before damageTime.
	/// </summary>
	public int dotDamage = 1;

	/// <summary>
	/// While canDamage is set, damageTime is pushed forward every frame. This value only limits the
	/// time after canDamage is cleared.
	/// </summary>
	public float damageDur = 10;

	public float damageDelay = 1f;
	
	public int attackerID;
	public int teamID;

	public int type = 0;

	public bool hazardZone = false;

	private float delayTime;

	private float damageTime;

	private PlayerController playerTarget;

	private OperableController operableTarget;

	private float ticker;
	
	private bool canDamage;
	

	public void Update ()
	{
		if (playerTarget)
		{
			// Players whose teamID matches this zone are never damaged.
			if (playerTarget.teamID != teamID)
			{
				if (damageTime > Time.time)
				{
					if (ticker < Time.time)
					{
						if (playerTarget)	sendDamage (playerTarget, dotDamage);
						
						ticker = Time.time + .5f;
					}
					
					// Example: if canDamage is cleared at t=20 with damageDur 10, damageTime stays
					// near 30, so dotDamage keeps landing about every 0.5 s until then.
					if (canDamage)	damageTime = damageDur + Time.time;
				}
				
				if (canDamage && delayTime < Time.time)
				{
					if (playerTarget )	sendDamage (playerTarget, damage);
					
					delayTime = damageDelay + Time.time;
				}
			}
		} else if (operableTarget)
		{
			

			if (damageTime > Time.time)
			{
				if (ticker < Time.time)
				{
					if (operableTarget)	sendDamage (operableTarget, dotDamage);
					ticker = Time.time + .5f;
				}
				
				if (canDamage)	damageTime = damageDur + Time.time;
			}
			
			if (canDamage && delayTime < Time.time)
			{
				if (operableTarget )	sendDamage (operableTarget, damage);
				delayTime = damageDelay + Time.time;
			}

		}
	}

	public void OnTriggerExit (Collider other)
	{
		Transform currentObj = other.transform;

		// Moves to the hierarchy root, which is used to look for a vehicle controller when no
		// player was found.
		if (currentObj.root)	currentObj = currentObj.root;

		PlayerController currentPlayer = RCUtils.findPlayerControllerParent (other.transform);

		if (currentPlayer != null)
		{
			currentObj = currentPlayer.transform;

			if (currentObj == null)
				return;

			// Only the local player is hit, and only while its operable reference is empty.
			if (currentPlayer.networkPlayerScript.isMine () && !currentPlayer.operable)
			{
				sendDamage (currentPlayer, damage);

				playerTarget = currentPlayer;
				
				damageTime = damageDur + Time.time;
				delayTime = damageDelay + Time.time;
				
				canDamage = true;
			}
		} else if (currentObj)
		{
			OperableController controller = (OperableController)currentObj.GetComponent (typeof(OperableController));
			if (controller)
			{
				PlayerController driver = controller.getDriver ();
				if (driver && driver.networkPlayerScript.isMine ())
				{
					GameControllerScript.printMessage(Language.getText("Messages", "Entered Restricted Area"), Color.red);
					
					sendDamage (controller, damage);

					operableTarget = controller;
					
					damageTime = damageDur + Time.time;
					delayTime = damageDelay + Time.time;
					
					canDamage = true;
				}
			}
		}
	}
	
	public void OnTriggerEnter (Collider other)
	{
		Transform currentObj = other.transform;

		if (currentObj.root)	currentObj = currentObj.root;

		PlayerController currentPlayer = RCUtils.findPlayerControllerParent (other.transform);

		if (currentPlayer != null) {

			currentObj = currentPlayer.transform;
			
			if (currentObj == null)
				return;
			
			// Only the stored player coming back in clears canDamage. Any other player entering
			// changes nothing.
			if (playerTarget && currentPlayer.gameObject == playerTarget.gameObject)	canDamage = false;
			
		}
		else if (currentObj)
		{
			OperableController controller = (OperableController)currentObj.GetComponent (typeof(OperableController));
			if (controller)
			{
				PlayerController driver = controller.getDriver ();
				if (driver && driver.networkPlayerScript.isMine ())
				{
					// Clears canDamage even if this controller is not the stored operableTarget.
					canDamage = false;
				}
			}
		}
	}
	
	public void sendDamage ( PlayerController player, int aDamage )
	{
		if (player == null)	return;

		// The damage is credited to the player's own id, with -2 as the final argument.
		player.applyPlayerDamage (aDamage, "KillZone", player.networkPlayerScript.playerID, -2);
	}
	
	public void sendDamage ( OperableController operable, int aDamage)
	{
		if (operable  == null)	return;
		
		// Vehicles take ten times the amount, so a damage of 5 becomes 50, credited to
		// ClientScript.serverID.
		aDamage *= 10;//to combat anti stow

		operable.applyDamage (aDamage, "KillZone", ClientScript.serverID, -2);
	}
}
