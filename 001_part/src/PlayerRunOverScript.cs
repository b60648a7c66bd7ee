/*
 * Kills the local player when a vehicle with a driver touches them at squared speed above 20.25,
 * which is more than 4.5 units per second. The driver's player ID is credited. Players whose
 * operable flag is set are exempt.
 */
using UnityEngine;

public class PlayerRunOverScript : MonoBehaviour
{
	public PlayerRunOverScript()
	{
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		OperableController oC;
		oC = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
		if (oC && oC.driverSeat && oC.driverSeat.playerController && !(oC.velocity.sqrMagnitude <= 20.25f))
		{
			PlayerController player;
			player = (PlayerController)transform.root.GetComponent(typeof(PlayerController));
			if (player && !player.operable && player.networkPlayerScript.isMine()) player.applyPlayerDamage(1000, string.Empty, oC.driverSeat.playerController.networkPlayerScript.playerID, 1);
		}
	}
}
