/*
 * Stores a social network user ID and starts the lobby login with it. The object survives scene
 * loads.
 */
using UnityEngine;

[System.Serializable]
public class MySpaceController : MonoBehaviour {
	[System.NonSerialized]
	public static string userID;
	[System.NonSerialized]
	public static string token;
	[System.NonSerialized]
	public static UnityScript.Lang.Array friends;
	[System.NonSerialized]
	public static MySpaceController theInstance;
	
	public virtual void Awake () {
		if (theInstance) {
			Destroy(gameObject);
		} else {
			theInstance = this;
			// Only the surviving instance is kept across scene loads; duplicates are destroyed.
			DontDestroyOnLoad(gameObject);
		}
	}
	
	public virtual void Start () {
		friends = new UnityScript.Lang.Array();
	}
	
	public virtual void setMySpaceID (string fbUserID) {
		userID = fbUserID;
	}
	
	/// <summary>
	/// Uses the userID stored by setMySpaceID, so that must be called first.
	/// </summary>
	public virtual void DoMySpaceLogin (string userName) {
		LobbyController.loginMode = LoginMode.MySpace;
		StartCoroutine(MSConnectionClientSide.theInstance.doMySpaceLogin(userID, userName));
	}
}
