using UnityEngine;
using System;

/// <summary>
/// A spawnable that a game mode plays for: a capture point, a bomb site, a bomb or a flag. A player
/// activates it (captures, plants, picks up) and another may cancel it (neutralises, defuses); the
/// server decides, tells every player (NetworkFunctions.activateObjective and cancelObjective) and
/// hands it to the game mode, which may then complete, fail or restart it.
/// </summary>
[Serializable]
public class ObjectiveObject : SpawnableObject {

	/// <summary>
	/// The spawnable state of a capture point: 4 is held by the first team (blue), 5 by the second
	/// (red); the game modes set those numbers.
	/// </summary>
	public enum State {
		Neutral,
		Capturing,
		Converting,
		Contested,
		Team1,
		Team2
	}

	[NonSerialized]
	public ObjectiveState objectiveState = ObjectiveState.Inactive;
	// who activated or cancelled it last; -1 for nobody
	[NonSerialized]
	public int playerActivated = -1;
	[NonSerialized]
	public int playerCancelled = -1;
	// Time.time of the activation on this machine
	[NonSerialized]
	public float timeActivated;

	/// <summary>
	/// Activated by the local player.
	/// </summary>
	public virtual void activateObjective() {
		activateObjective(ClientScript.playerID);
	}

	/// <summary>
	/// The server activates it at once; a client asks the server to. Nothing changes here until
	/// the server's answer comes back.
	/// </summary>
	public virtual void activateObjective(int playerID) {
		if (NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.activateObjective(id, playerID);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.ActivateObjective, RPCMode.Server, id, playerID);
	}

	/// <summary>
	/// Cancelled by the local player.
	/// </summary>
	public virtual void cancelObjective() {
		cancelObjective(ClientScript.playerID);
	}

	public virtual void cancelObjective(int playerID) {
		if (NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.cancelObjective(id, playerID);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.CancelObjective, RPCMode.Server, id, playerID);
	}
}
