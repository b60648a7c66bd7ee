/*
 * Parses a URL-style login string from a web portal and starts the lobby login with its fields.
 * login7k7k turns the string into a key/value map and calls Do7k7kLogin, which marks the client as
 * a web player, sets the login mode and runs the connection coroutine.
 */
using UnityEngine;

[System.Serializable]
public class ChinaController : MonoBehaviour {
	[System.NonSerialized]
	public static string userID = string.Empty;
	[System.NonSerialized]
	public static string token;
	[System.NonSerialized]
	public static UnityScript.Lang.Array friends;
	[System.NonSerialized]
	public static int inviteID = -1;
	/// <summary>
	/// Single instance, kept by the same Awake rule as the other login controllers.
	/// </summary>
	[System.NonSerialized]
	public static ChinaController theInstance;
	
	public virtual void Awake () {
		if (theInstance) {
			Destroy(gameObject);
		} else {
			theInstance = this;
		}
	}
	
	public virtual void Start () {
		friends = new UnityScript.Lang.Array();
	}
	
	public virtual void login7k7k (string param) {
		// Unescaping happens before splitting, so an escaped "&" or "=" inside a value also splits
		// it.
		param = WWW.UnEscapeURL(param);
		string[] pairs = param.Split(new []{"&"[0]});
		System.Collections.Generic.Dictionary<string,string> values = new System.Collections.Generic.Dictionary<string,string>();
		string[] keyValue;
		int index = 0;
		while (index < pairs.Length) {
			keyValue = pairs[index].Split(new []{"="[0]});
			// Pieces that do not split into exactly two parts are skipped: "a=b=c" is dropped,
			// while "a=" is kept with an empty value.
			if (keyValue.Length != 2) {
				index++;
				continue;
			}
			// A key that repeats in the string makes Dictionary.Add throw.
			values.Add(keyValue[0],keyValue[1]);
			index++;
		}
		// Login runs only when userid is present. The other five keys are read by indexer, so
		// "userid=5&username=a" without flag throws KeyNotFoundException.
		if (values.ContainsKey("userid")) {
			userID = values["userid"];
			Do7k7kLogin(userID, values["username"], values["flag"], values["time"], values["server_id"], values["isAdult"]);
		}
	}
	
	public virtual void Do7k7kLogin (string userID, string name, string authentication, string timeStamp, string server_id, string isAdult) {
		DynamicAssetController.isWebPlayer = true;
		LobbyController.loginMode = LoginMode.China;
		StartCoroutine(MSConnectionClientSide.theInstance.do7k7kLogin(userID, name, authentication, timeStamp, server_id, isAdult));
	}
}
