using UnityEngine;

/// <summary>
/// The bomb of search and destroy, on the objective tagged "Bomb". A player who touches it asks to
/// activate it: an attacker picks it up (the server makes him its owner), a defender sends it back
/// to its spawn. While it has an owner it rides on the carrier's back; when the carrier dies it is
/// dropped where he fell, and when a site is armed (the owner cleared) it stays there.
/// </summary>
[System.Serializable]
public class SpawnableBombScript : MonoBehaviour
{
	// where the bomb sits relative to the carrier's character
	public Vector3 carryOffset = new Vector3(0, 1.2f, -0.3f);

	private ObjectiveObject objective;
	private Vector3 spawnPosition;
	private Quaternion spawnRotation;

	public virtual void Start()
	{
		objective = (ObjectiveObject)GetComponent(typeof(ObjectiveObject));
		spawnPosition = transform.position;
		spawnRotation = transform.rotation;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (!objective || objective.objectiveState != ObjectiveState.Inactive || objective.ownerID != -1) return;
		PlayerController player = RCUtils.findPlayerControllerParent(other.transform);
		if (player && player.networkPlayerScript.isMine() && !player.operable)
			objective.activateObjective();
	}

	public virtual void Update()
	{
		Transform carrier = getCarrier();
		if (carrier)
		{
			transform.position = carrier.TransformPoint(carryOffset);
			transform.rotation = carrier.rotation;
		}
	}

	private Transform getCarrier()
	{
		if (!objective || objective.ownerID < 0 || NetworkFunctions.network.isServer) return null;
		if (ClientScript.players == null || objective.ownerID >= ClientScript.players.Length) return null;
		Player player = ClientScript.players[objective.ownerID];
		if (player == null || !player.networkPlayerController) return null;
		return player.networkPlayerController.theCharacterTransform;
	}

	/// <summary>
	/// A defender touched it: it goes back to where the round put it.
	/// </summary>
	public virtual void resetBomb()
	{
		transform.position = spawnPosition;
		transform.rotation = spawnRotation;
	}

	/// <summary>
	/// Its carrier is gone: it lies where he was, upright, until someone picks it up.
	/// </summary>
	public virtual void dropBomb()
	{
		Transform carrier = getCarrier();
		if (carrier) transform.position = carrier.position;
		transform.rotation = spawnRotation;
	}
}
