using UnityEngine;
using System;

/// <summary>
/// The state stream of one player (ClientScript.player_NetworkView is the prefab; the local player
/// uses the prefab itself, every other player a copy). A client writes its own player's state for
/// the server and reads the other players' states; the server reads each client's state and writes
/// it on to the others. On foot the stream holds position, rotation and aim point, and on slow syncs
/// the movement state too; in a vehicle or turret the seat's behaviour writes it
/// (IOperable.OnSerializeOperable). Delta ids start at the id the caller gives.
/// </summary>
[Serializable]
public class Player_NetworkView : MonoBehaviour
{
	/// <summary>
	/// The engine's view of this player on the legacy kind of link (it observes this component).
	/// </summary>
	[NonSerialized]
	public NetworkView networkView1;

	/// <summary>
	/// The build of the client this player plays with.
	/// </summary>
	[NonSerialized]
	public int version;

	[NonSerialized]
	private Player player;

	/// <summary>
	/// The character that died; its stream stays shut until the player has a new one.
	/// </summary>
	[NonSerialized]
	private NetworkPlayerScript deadCharacter;

	public virtual Player getPlayer()
	{
		return player;
	}

	public virtual void setPlayer(Player p)
	{
		player = p;
		deadCharacter = null;
	}

	/// <summary>
	/// The player's character has died: nothing is written for it until it is instantiated again.
	/// </summary>
	public virtual void OnPlayerDeath()
	{
		if (player != null)
			deadCharacter = player.networkPlayerController;
	}

	/// <summary>
	/// Writes or reads the player's state; false when there is nothing to write, or when what was
	/// read cannot be applied here (the character is not there yet or sits elsewhere).
	/// </summary>
	public virtual bool OnSerializeNetworkObject(BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int n)
	{
		NetworkPlayerScript nps = player != null ? player.networkPlayerController : null;
		if (nps == null || (stream.isWriting && nps == deadCharacter))
			return false;
		bool isServer = NetworkFunctions.network.isServer;

		// The writer's choice of slow sync travels with the stream, so both ends read the same values.
		bool slow = slowSync;
		stream.Serialize(ref slow);

		PlayerController pc = nps.thePlayerController;
		OperableController operable = pc != null ? pc.operable : null;
		OperableSeat seat = operable != null ? operable.getPlayerSeat(pc) : null;
		IOperable behaviour = operable != null ? operable.operableBehavior as IOperable : null;
		bool seated = seat != null && behaviour != null;
		bool writerSeated = seated;
		stream.Serialize(ref writerSeated);
		if (writerSeated != seated)
			return false;
		if (seated)
			return behaviour.OnSerializeOperable(operable, seat, stream, info, slow, n + 3);

		Vector3 position = Vector3.zero;
		Quaternion rotation = Quaternion.identity;
		Vector3 targetPoint = Vector3.zero;
		Vector3 velocity = Vector3.zero;
		bool grounded = true;
		bool jumping = false;
		bool crouching = false;
		bool zooming = false;
		int movement = 0;
		int groundMaterial = 0;

		if (stream.isWriting) {
			NetworkCharacterScript character = nps.networkCharacter;
			if (isServer) {
				position = nps.targetPosition;
				rotation = nps.targetRotation;
				targetPoint = nps.targetPoint;
				grounded = nps.boolValues[0];
				jumping = nps.boolValues[1];
				crouching = nps.boolValues[2];
				zooming = nps.boolValues[3];
				movement = nps.intValues[0];
				groundMaterial = nps.groundMaterial;
			} else {
				Transform t = nps.theCharacterTransform != null ? nps.theCharacterTransform : nps.transform;
				position = t.position;
				rotation = t.rotation;
				targetPoint = pc != null ? pc.targetPoint : nps.targetPoint;
				zooming = pc != null && pc.zooming;
				if (slow && character != null)
					character.syncNetworkSlow();
				CharacterControllerScript body = character != null ? character.theCharacterController : null;
				if (body != null && body.motor != null) {
					grounded = body.motor.grounded;
					jumping = body.motor.jumping;
					crouching = body.motor.isCrouch;
					movement = body.motor.state;
					groundMaterial = (int)body.groundMaterial;
				}
			}
			velocity = nps.vector3Values[2];
		}

		if (!stream.Serialize(ref position, n))
			return false;
		stream.Serialize(ref rotation);
		if (!stream.Serialize(ref targetPoint, n + 1))
			return false;
		if (slow) {
			if (!stream.Serialize(ref velocity, n + 2))
				return false;
			stream.Serialize(ref grounded);
			stream.Serialize(ref jumping);
			stream.Serialize(ref crouching);
			stream.Serialize(ref zooming);
			stream.Serialize(ref movement);
			stream.Serialize(ref groundMaterial);
		}

		if (stream.isReading) {
			nps.syncNetwork_Position(position, info);
			nps.syncNetwork_Rotation(rotation, info);
			nps.syncNetwork_TargetPoint(targetPoint, info);
			if (slow) {
				NetworkCharacterScript character = nps.networkCharacter;
				if (character != null) {
					character.syncNetwork_characterVelocity(velocity);
					character.syncNetwork_isGrounded(grounded);
					character.syncNetwork_isJump(jumping);
					character.syncNetwork_isCrouch(crouching);
					character.syncNetwork_state(movement);
					character.syncNetwork_groundMaterial(groundMaterial);
				}
				nps.syncNetwork_setZooming(zooming);
			}
		}
		return true;
	}

	/// <summary>
	/// The engine's legacy views call this on what they observe.
	/// </summary>
	public virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		OnSerializeNetworkObject(new BitSerializer(stream), new GameNetworkMessageInfo((float)info.timestamp, null, 1f / Mathf.Max(1f, GameNetwork.sendRate)), true, 1);
	}
}
