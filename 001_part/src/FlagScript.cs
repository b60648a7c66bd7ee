using UnityEngine;

/// <summary>
/// A team's flag of capture the flag, on the objective tagged "Flag". A player of the other team
/// who touches it takes it (the objective's state becomes his playerID + 1, 0 is at home) and it
/// rides on his back; when he touches his own team's flag he activates the one he carries, which
/// CTF_GameMode scores as a capture. When its carrier dies or leaves the match it goes back home.
/// </summary>
[System.Serializable]
public class FlagScript : MonoBehaviour
{
	// where the flag sits relative to the carrier's character
	public Vector3 carryOffset = new Vector3(0, 1.5f, -0.4f);

	private ObjectiveObject objective;
	private Vector3 homePosition;
	private Quaternion homeRotation;
	// the carrier state this client has asked the server to send home (0 for none)
	private int sentHome;

	public virtual void Start()
	{
		objective = (ObjectiveObject)GetComponent(typeof(ObjectiveObject));
		homePosition = transform.position;
		homeRotation = transform.rotation;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		PlayerController player = RCUtils.findPlayerControllerParent(other.transform);
		if (!objective || !player || !player.networkPlayerScript.isMine() || player.operable) return;
		if (ClientScript.teamID != objective.teamID)
		{
			if (objective.state == 0 && objective.objectiveState == ObjectiveState.Inactive)
				objective.setState(ClientScript.playerID + 1);
			return;
		}
		foreach (ObjectiveObject o in GameModeController.objectives)
		{
			if (o && o.tagName == "Flag" && o.state == ClientScript.playerID + 1)
			{
				o.activateObjective();
				o.setState(0);
			}
		}
	}

	public virtual void Update()
	{
		if (!objective || NetworkFunctions.network.isServer) return;
		int carrierID = objective.state - 1;
		Player carrier = carrierID >= 0 && ClientScript.players != null && carrierID < ClientScript.players.Length ? ClientScript.players[carrierID] : null;
		if (carrier != null && carrier.networkPlayerController)
		{
			Transform character = carrier.networkPlayerController.theCharacterTransform;
			transform.position = character.TransformPoint(carryOffset);
			transform.rotation = character.rotation;
			sentHome = 0;
			return;
		}
		transform.position = homePosition;
		transform.rotation = homeRotation;
		// its carrier died (his own client sends it home) or left the match; asked once, as the
		// server's answer takes a round trip
		if (carrierID >= 0 && objective.state != sentHome && (carrier == null || carrierID == ClientScript.playerID))
		{
			sentHome = objective.state;
			objective.setState(0);
		}
	}
}
