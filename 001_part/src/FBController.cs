/*
 * Handles social network login and friend features for this client. Login entry points store state
 * and start coroutines on the connection object. retrieveFriends waits for an access token, reads
 * the friend list from the Graph API, and fills the static friends array. sendInvites posts a feed
 * message to each friend whose requested flag is set.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class FBController : MonoBehaviour {
	[System.NonSerialized]
	public static string userID;
	[System.NonSerialized]
	public static string token;
	[System.NonSerialized]
	public static UnityScript.Lang.Array friends;
	/// <summary>
	/// Friend invite ID passed with each login; -1 unless setInviteID ran.
	/// </summary>
	[System.NonSerialized]
	public static int inviteID = -1;
	/// <summary>
	/// Set after the login coroutine starts. StartCoroutine runs it until its first yield, so that
	/// part still sees the previous value.
	/// </summary>
	[System.NonSerialized]
	public static bool isSecure;
	[System.NonSerialized]
	public static FBController theInstance;
	
	public virtual void Awake () {
		if (theInstance) {
			Destroy(gameObject);
		} else {
			theInstance = this;
		}
	}
	
	/// <summary>
	/// Friends must exist before retrieveFriends or sendInvites use it, so they need Start to have
	/// run.
	/// </summary>
	public virtual void Start () {
		friends = new UnityScript.Lang.Array();
	}
	
	public virtual void setFacebookID (string fbUserID) {
		userID = fbUserID;
	}
	
	/// <summary>
	/// Unlike the two verification methods, it sets neither the web player flag nor the login mode.
	/// </summary>
	public virtual void DoFacebookLoginStandalone (string verificationCode) {
		StartCoroutine(MSConnectionClientSide.theInstance.doFacebookLoginWithVerificationCode(verificationCode, inviteID, false));
		isSecure = false;
	}
	
	public virtual void DoFacebookLoginVerification (string verificationCode) {
		DynamicAssetController.isWebPlayer = true;
		LobbyController.loginMode = LoginMode.FaceBook;
		StartCoroutine(MSConnectionClientSide.theInstance.doFacebookLoginWithVerificationCode(verificationCode, inviteID, false));
		isSecure = false;
	}
	
	public virtual void DoFacebookLoginVerification_Secure (string verificationCode) {
		DynamicAssetController.isWebPlayer = true;
		// Adds secure mode and passes true to the login coroutine.
		DynamicAssetController.theInstance.setSecureMode();
		LobbyController.loginMode = LoginMode.FaceBook;
		StartCoroutine(MSConnectionClientSide.theInstance.doFacebookLoginWithVerificationCode(verificationCode, inviteID, true));
		isSecure = true;
	}
	
	public virtual System.Collections.IEnumerator retrieveFriends () {
		MiniJSON JSON = new MiniJSON();
		WWWForm form = new WWWForm();
		// Polls once per frame until a token appears, so the request never goes out without one.
		while (string.IsNullOrEmpty(token)) {
			yield return null;
		}
		WWW www = new WWW((("https://graph.facebook.com/" + userID) + "/friends?access_token=") + token);
		yield return www;
		object decoded = MiniJSON.JsonDecode(www.text);
		System.Collections.Hashtable friendData = (System.Collections.Hashtable)((decoded is System.Collections.Hashtable) ? decoded : Boo.Lang.Runtime.RuntimeServices.Coerce(decoded, typeof(System.Collections.Hashtable)));
		// A response that does not decode to a table is logged and ends the coroutine with no
		// friends added.
		if (friendData == null) {
			LogMgr.LogError("Error retrieve friends! " + www.text);
			yield break;
		} else {
			System.Collections.ArrayList fl = ((friendData["data"] is System.Collections.ArrayList) ? (System.Collections.ArrayList)friendData["data"] : (System.Collections.ArrayList)Boo.Lang.Runtime.RuntimeServices.Coerce(friendData["data"], typeof(System.Collections.ArrayList)));
			if (fl != null) {
				SN_Friend f = null;
				// Walks the data list from last to first, so friends are appended in reverse
				// response order.
				for (int i = fl.Count - 1; i >= 0; i--) {
					f = new SN_Friend();
					friendData = ((fl[i] is System.Collections.Hashtable) ? (System.Collections.Hashtable)fl[i] : (System.Collections.Hashtable)Boo.Lang.Runtime.RuntimeServices.Coerce(fl[i], typeof(System.Collections.Hashtable)));
					f.name = ((friendData["name"] is string) ? (string)friendData["name"] : (string)Boo.Lang.Runtime.RuntimeServices.Coerce(friendData["name"], typeof(string)));
					f.id = ((friendData["id"] is string) ? (string)friendData["id"] : (string)Boo.Lang.Runtime.RuntimeServices.Coerce(friendData["id"], typeof(string)));
					friends.Add(f);
				}
			}
		}
	}
	
	public virtual void setInviteID (string friendInviteID) {
		// Parses the invite ID passed in as a string.
		inviteID = UnityScript.Lang.UnityBuiltins.parseInt(friendInviteID);
	}
	
	public virtual void sendInvites () {
		SN_Friend f = null;
		// Starts one invite coroutine per requested friend; they run concurrently.
		for (int i = 0; i < friends.length; i++) {
			f = ((friends[i] is SN_Friend) ? ((SN_Friend)friends[i]) : (SN_Friend)Boo.Lang.Runtime.RuntimeServices.Coerce(friends[i], typeof(SN_Friend)));
			if (f.requested) {
				StartCoroutine(sendInvite(f));
			}
		}
	}
	
	public virtual System.Collections.IEnumerator sendInvite (SN_Friend f) {
		MiniJSON JSON = new MiniJSON();
		WWWForm form = new WWWForm();
		// Posts to the friend's feed with this client's token and a link carrying this client's
		// userID.
		form.AddField("access_token", token);
		form.AddField("name", (ClientScript.nickName + " needs your help in Red Crucible!"));
		form.AddField("caption", "Hey come join my team in Red Crucible! It is the most advanced 3D game on facebook!");
		form.AddField("link", ("http://apps.facebook.com/redcrucible/index.php?invite=" + ClientScript.userID));
		form.AddField("picture", "http://www.gamestudio.example/redcrucible/appicon.png");
		WWW www = new WWW((("https://graph.facebook.com/" + f.id) + "/feed"), form);
		yield return www;
		LogMgr.Log(www.text);
		object decoded = MiniJSON.JsonDecode(www.text);
		System.Collections.Hashtable res = (System.Collections.Hashtable)((decoded is System.Collections.Hashtable) ? decoded : Boo.Lang.Runtime.RuntimeServices.Coerce(decoded, typeof(System.Collections.Hashtable)));
	}
}
