using UnityEngine;
using System;

/// <summary>
/// One seat of a vehicle or turret, on a child of the operable. The operable's seats array holds
/// them in seat order; the seat number that the network sends is index. playerController is the
/// player sitting in it, or null while it is free.
/// </summary>
[Serializable]
public class OperableSeat : MonoBehaviour
{
	public SeatType type = SeatType.Passenger;
	// false hides the player's character while seated (inside a tank), true keeps it shown (a
	// gunner standing in a hatch)
	public bool characterVisible = false;
	// where the camera sits for the first-person view of this seat, and for the other view
	public Transform primaryPosition;
	public Transform secondaryPosition;
	// the gun this seat fires, if it has one
	public WeaponScript weapon;

	[NonSerialized]
	public PlayerController playerController;
	[NonSerialized]
	public float timeEntered;
	[NonSerialized]
	public int index;
}
