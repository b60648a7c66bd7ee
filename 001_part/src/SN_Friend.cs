/*
 * Holds one friend from a friend list; requested marks them for an invite.
 */
using UnityEngine;

[System.Serializable]
public class SN_Friend {
	public string id;
	public string name;
	public bool requested;
}
