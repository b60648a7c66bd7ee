using UnityEngine;
using System;

/// <summary>
/// The behaviour of an operable that does not move: a gun emplacement. Its gun (the child
/// "PrimaryTurret" turning sideways and the "PrimaryWeaponBarrel" in it tilting) follows the aim of
/// the player at it, and other players see that aim through the player's stream.
/// </summary>
[Serializable]
public class StationaryController : MonoBehaviour, IOperable
{
	// how far the barrel tilts down (x) and up (y), in degrees
	public Vector2 weaponClampAngles = new Vector2(-10, 20);
	// degrees a second the gun turns
	public float turretSpeed = 90;

	private Transform theTransform;
	private Transform turret;
	private Transform weaponBarrel;

	public virtual void Awake()
	{
		theTransform = transform;
	}

	public virtual void OnInitialize()
	{
		turret = findChild("PrimaryTurret", theTransform);
		weaponBarrel = findChild("PrimaryWeaponBarrel", theTransform);
	}

	public virtual void OnActivate(OperableController o)
	{
	}

	public virtual void OnDeactivate()
	{
	}

	public virtual void OnEnter(OperableSeat seat, bool isMine)
	{
	}

	public virtual void OnExit(OperableSeat s, bool isMine, bool driverBail)
	{
	}

	public virtual bool allowExit(OperableSeat seat)
	{
		return true;
	}

	public virtual void ejectPlayer()
	{
	}

	public virtual void fixedUpdateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot)
	{
	}

	public virtual void updateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot)
	{
		aim(targetPoint, Time.deltaTime * turretSpeed);
	}

	public virtual void OnOperatorGUI(OperableSeat seat, bool isCameraPrimaryPosition)
	{
	}

	public virtual void updateNetworkOperator(OperableSeat seat, Vector3 targetPosition, Quaternion targetRotation, Vector3 velocity, bool isCameraPrimaryPosition, Vector3 targetPoint)
	{
		aim(targetPoint, Time.deltaTime * turretSpeed);
	}

	/// <summary>
	/// The gun turns toward the point at most speed degrees (the barrel 1.5 times that): the turret
	/// about its own up axis only, the barrel in its pitch only, within weaponClampAngles.
	/// </summary>
	private void aim(Vector3 targetPoint, float speed)
	{
		if (!turret || !weaponBarrel) return;

		Vector3 flat = turret.parent ? turret.parent.InverseTransformPoint(targetPoint) - turret.localPosition : targetPoint - turret.position;
		flat.y = 0;
		if (flat.sqrMagnitude > 0.0001f)
			turret.localRotation = Quaternion.RotateTowards(turret.localRotation, Quaternion.LookRotation(flat), speed);

		Vector3 local = turret.InverseTransformPoint(targetPoint) - weaponBarrel.localPosition;
		float pitch = -Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * Mathf.Rad2Deg;
		pitch = Mathf.Clamp(pitch, -weaponClampAngles.y, -weaponClampAngles.x);
		weaponBarrel.localRotation = Quaternion.RotateTowards(weaponBarrel.localRotation, Quaternion.Euler(pitch, 0, 0), speed * 1.5f);
	}

	public virtual bool OnSerializeOperable(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID)
	{
		return SerializeTurret(o, seat, stream, info, slowSync, deltaID);
	}

	/// <summary>
	/// The aim point of the player at the gun: the server takes it as it is, clients pass it to the
	/// player's interpolation.
	/// </summary>
	public virtual bool SerializeTurret(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID)
	{
		Vector3 targ = new Vector3();
		if (stream.isWriting) targ = seat.playerController.targetPoint;
		if (!stream.Serialize(ref targ, deltaID)) return false;
		if (stream.isReading)
		{
			if (NetworkFunctions.network.isServer) seat.playerController.targetPoint = targ;
			else seat.playerController.networkPlayerScript.syncNetwork_TargetPoint(targ, info);
		}
		return true;
	}

	/// <summary>
	/// The gun turns at the turn speed of its first seat, when the data gives one.
	/// </summary>
	public virtual void updateStats(OperableData data)
	{
		if (data.seatInfo != null && data.seatInfo.Length > 0 && data.seatInfo[0].turnSpeed > 0)
			turretSpeed = data.seatInfo[0].turnSpeed;
	}

	public virtual void destroyLocally()
	{
		SendMessage("OnDeath", -1);
		Destroy(gameObject);
	}

	/// <summary>
	/// The wrecked gun comes off its mount and fades away.
	/// </summary>
	public virtual void OnDestruct(Vector3 velocity)
	{
		if (!turret) return;
		RCUtils.setLayerRecursivelyNotRaycast(turret, 8, true);
		turret.parent = null;
		turret.gameObject.AddComponent(typeof(TimedDestructionScript));
		turret = null;
		weaponBarrel = null;
	}

	public virtual void OnVisibleChanged(bool visible)
	{
	}

	public virtual void OnVisibleUpdate()
	{
	}

	private Transform findChild(string name, Transform parent)
	{
		Transform found;
		foreach (Transform child in parent)
		{
			if (child.name == name) return child;
			found = findChild(name, child);
			if (found) return found;
		}
		return null;
	}
}
