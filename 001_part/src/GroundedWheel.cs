using UnityEngine;

/// <summary>
/// A landing wheel of a helicopter: it tells whether it stands on something other than its own
/// aircraft (HelicopterController.isGrounded needs every wheel down).
/// </summary>
[System.Serializable]
public class GroundedWheel : MonoBehaviour
{
	[System.NonSerialized]
	public bool isGrounded;

	public virtual void OnCollisionStay(Collision other)
	{
		if (other.transform.root != transform.root) isGrounded = true;
	}

	public virtual void OnCollisionExit(Collision other)
	{
		if (other.transform.root != transform.root) isGrounded = false;
	}

	/// <summary>
	/// A wheel that is put away stands on nothing until it touches down again.
	/// </summary>
	public virtual void OnDisable()
	{
		isGrounded = false;
	}
}
