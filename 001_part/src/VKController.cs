/*
 * Stores a user ID and token and starts a platform login tagged "vk". setUserID_vk must run before
 * LoginVK, which reads the stored userID.
 */
using UnityEngine;

[System.Serializable]
public class VKController : MonoBehaviour {
	[System.NonSerialized]
	public static string userID = string.Empty;
	[System.NonSerialized]
	public static string displayName = string.Empty;
	[System.NonSerialized]
	public static string token = string.Empty;
	[System.NonSerialized]
	public static VKController theInstance;
	
	/// <summary>
	/// Single instance, kept by the same Awake rule as the other login controllers.
	/// </summary>
	public virtual void Awake () {
		if (theInstance) {
			Destroy(gameObject);
		} else {
			theInstance = this;
		}
	}
	
	public virtual void setUserID_vk (string userID) {
		VKController.userID = userID;
	}
	
	public virtual void LoginVK (string token) {
		LobbyController.loginMode = LoginMode.VK;
		LogMgr.Log("LoginVK");
		// The token is stored in the static field before being passed to the login coroutine.
		VKController.token = token;
		StartCoroutine(MSConnectionClientSide.theInstance.doPlatformLogin("vk", userID, token));
	}
}
