/*
 * Logs the player in from a portal's pipe-separated user string and sends stats or kill streak
 * reports with the same credentials.
 */
using UnityEngine;
using System;

[System.Serializable]
public class KongregateController : MonoBehaviour {
	[System.NonSerialized]
	public static string userName = string.Empty;
	[System.NonSerialized]
	public static string userID = string.Empty;
	[System.NonSerialized]
	public static string token = string.Empty;
	/// <summary>
	/// Single instance, kept by the same Awake rule as the other login controllers.
	/// </summary>
	[System.NonSerialized]
	public static KongregateController theInstance;
	
	public virtual void Awake () {
		if (theInstance) {
			Destroy(gameObject);
		} else {
			theInstance = this;
		}
	}
	
	public virtual void LoginKongregate (string userInfo) {
		LobbyController.loginMode = LoginMode.Kongregate;
		// An empty string falls back to a guest login.
		if (userInfo == string.Empty) {
			MSConnectionClientSide.theInstance.loginGuest();
		} else {
			LogMgr.Log("LoginKongregate");
			// Expects "id|name|token"; with fewer than three parts, indexing throws before any
			// login starts.
			string[] vars = userInfo.Split(new []{"|"[0]});
			userID = vars[0];
			userName = vars[1];
			token = vars[2];
			StartCoroutine(MSConnectionClientSide.theInstance.doKongregateLogin(userID, userName, token));
		}
	}
	
	public virtual void submitStats (string userInfo) {
		// Expects "id|token" and overwrites the stored ID and token before submitting.
		string[] vars = userInfo.Split(new []{"|"[0]});
		userID = vars[0];
		token = vars[1];
		MSConnectionClientSide.submitStats(userID, token);
	}
	
	public virtual void submitKillStreak (string userInfo) {
		string[] vars = userInfo.Split(new []{"|"[0]});
		userID = vars[0];
		token = vars[1];
		MSConnectionClientSide.submitKillStreak(userID, token);
	}
	
	/// <summary>
	/// Only logs the result.
	/// </summary>
	public virtual void purchaseResults (bool success) {
		LogMgr.Log("Purchase success: " + success);
	}
}
