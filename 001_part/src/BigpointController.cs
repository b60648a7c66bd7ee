/*
 * Stores a portal user's identity in static fields and starts the lobby login with it; the ID and
 * name setters must run before the login call, since it reads the stored values.
 */
using UnityEngine;

[System.Serializable]
public class BigpointController : MonoBehaviour {
	[System.NonSerialized]
	public static string userID = string.Empty;
	[System.NonSerialized]
	public static string userName = string.Empty;
	[System.NonSerialized]
	public static string sessionKey = string.Empty;
	[System.NonSerialized]
	public static BigpointController theInstance;
	
	public virtual void Awake () {
		// Single instance: a later copy destroys its own GameObject and the first stays in
		// theInstance.
		if (theInstance) {
			Destroy(gameObject);
		} else {
			theInstance = this;
		}
	}
	
	public virtual void setBigpointID (string bpUserID) {
		userID = bpUserID;
		// Setting the ID also switches the lobby into child-friendly mode.
		LobbyController.theInstance.childFriendly = true;
	}
	
	public virtual void setBigpointName (string bpUserName) {
		userName = bpUserName;
	}
	
	public virtual void DoBigpointLogin (string key) {
		sessionKey = key;
		LobbyController.loginMode = LoginMode.Bigpoint;
		StartCoroutine(MSConnectionClientSide.theInstance.doBigpointLogin(userID, userName, key));
	}
}
