using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Integration.Serialization.VK;
using UnityEngine;

public class VKAdapter : ISocialAdapter
{
	
	/// <summary>
	/// Launch parameters, kept by reference from Init. Me, GetAuthData, GetAppId and InitRequest
	/// index this dictionary directly, so a missing key such as viewer_id or api_url throws
	/// KeyNotFoundException rather than giving an empty value.
	/// </summary>
	private Dictionary<string, string> currentParams;
	private string appKey = string.Empty;
	
	public void Init (Dictionary<string, string> param)
	{
		currentParams = param;
	}
	
	/// <summary>
	/// Signs requests when the launch vars carry no session secret.
	/// </summary>
	public void SetAppKey(string key)
	{
		appKey = key;
	}
	
	public void InviteFriends (string msg)
	{
		Application.ExternalCall("VK.callMethod", "showInviteBox");
	}
	
	/// <summary>
	/// The payment box takes the price in votes.
	/// </summary>
	public void ShowPayment (int count, string productName, int productCode)
	{
		Application.ExternalCall("VK.callMethod", "showPaymentBox", count);
	}
	
	public string Me
	{
		get {return currentParams["viewer_id"];}
	}
	
	public string GetAuthData
	{
		get {return currentParams["auth_key"];}
	}
	
	public string GetReferalId
	{
		get {
			// A referrer id is returned only when the app was opened from a request (referrer
			// equal to "request") and user_id is present. Any other launch gives string.Empty,
			// never null.
			if (currentParams.ContainsKey("referrer") && currentParams["referrer"] == "request" && currentParams.ContainsKey("user_id"))
			{
				return currentParams["user_id"];
			}
			return string.Empty;
		}
	}
	
	public string GetAppId
	{
		get {return currentParams["api_id"];}
	}
	
	public IEnumerator GetProfiles (string uids, Action<SocialProfile[]> callback)
	{
		var param = new Dictionary<string, string>();
		param.Add("uids", uids);
		param.Add("fields", "uid,first_name,last_name,photo,photo_medium,photo_big");
		var www = InitRequest("getProfiles", param);
		yield return www;
		
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(www.text));
		XmlSerializer xs = new XmlSerializer(typeof(ProfilesResponse));
		ProfilesResponse profilesResponse = null;
		try
		{
			profilesResponse = (ProfilesResponse)xs.Deserialize(ms);
		}
		catch (Exception e)
		{
			// When the XML cannot be parsed, a non-null callback still runs, with an empty array,
			// so it is called once on every path. The exception is logged and the coroutine ends.
			if (callback != null)
			{
				callback (new SocialProfile[0]);
			}
			UnityEngine.Debug.LogError (e.ToString());
			yield break;
		}
		
		// A response without a users element gives an empty array rather than null. photo,
		// photo_medium and photo_big become the small, medium and big pictures, and the profile
		// link is built from the uid.
		var profs = (profilesResponse.users ?? new User[0]).Select(u => new SocialProfile 
		                                           {
			Uid = u.uid,
			FirstName = u.first_name,
			LastName = u.last_name,
			PicBig = u.photo_big,
			PicMedium = u.photo_medium,
			PicSmall = u.photo,
			UrlProfile = "http://vk.com/id" + u.uid
		}).ToArray();
		if (callback != null)
		{
			callback (profs);
		}
	}
	
	public IEnumerator GetAppFriends (Action<string[]> callback)
	{
		// Both friend lists share GetUids and differ only in the API method. GetUids is an
		// iterator, so no request is made until the returned enumerator is stepped, for example as
		// a coroutine.
		return GetUids("friends.getAppUsers", callback);
	}
	
	public IEnumerator GetFirends (Action<string[]> callback)
	{
		return GetUids("friends.get", callback);
	}
	
	private IEnumerator GetUids (string method, Action<string[]> callback)
	{
		var www = InitRequest(method, null);
		yield return www;
		
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(www.text));
		var xs = new XmlSerializer(typeof(UidsResponse));
		UidsResponse uidsResponse = null;
		try
		{
			uidsResponse = xs.Deserialize(ms) as UidsResponse;
		}
		catch (Exception e)
		{
			if (callback != null)
			{
				callback (new string[0]);
			}
			UnityEngine.Debug.LogError (e.ToString());
			yield break;
		}
		
		if (callback != null)
		{
			// A response without a users list gives the callback an empty array.
			callback (uidsResponse.users ?? new string[0]);
		}
	}
	
	/// <summary>
	/// The post is prepared on the API (wall.savePost) and then confirmed by the player in the
	/// page's saveWallPost box. The picture is not uploaded; the link goes into the text.
	/// </summary>
	public IEnumerator PostToWall (string msg, string pictureUrl, string link)
	{
		// Returns the two-argument version's enumerator itself rather than wrapping it, so
		// stepping this one runs that request directly.
		return PostToWall(msg, link);
	}

	public IEnumerator PostToWall(string msg, string link)
	{
		var param = new Dictionary<string, string>();
		param.Add("wall_id", Me);
		// When a link is given, it is appended to the text after one space: msg "Hi" with link "L"
		// becomes "Hi L".
		param.Add("message", string.IsNullOrEmpty(link) ? msg : msg + " " + link);
		var www = InitRequest("wall.savePost", param);
		yield return www;
		
		// hash stays null when the XML has no /response/post_hash node or fails to parse, and then
		// no saveWallPost box is opened. A parse failure is only logged.
		string hash = null;
		try
		{
			var doc = new XmlDocument();
			doc.LoadXml(www.text);
			var node = doc.SelectSingleNode("/response/post_hash");
			if (node != null)
			{
				hash = node.InnerText;
			}
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError (e.ToString());
		}
		
		if (!string.IsNullOrEmpty(hash))
		{
			Application.ExternalCall("VK.callMethod", "saveWallPost", hash);
		}
	}
	
	public IEnumerator SendNotification(string message, string pictureUrl, string uid)
	{
		var param = new Dictionary<string, string>();
		param.Add("uids", uid);
		param.Add("message", message);
		var www = InitRequest("secure.sendNotification", param);
		// The coroutine ends as soon as the request completes; the response body is not examined.
		yield return www;
	}
	
	/// <summary>
	/// sig = md5(viewer_id + the "key=value" pairs sorted by key + secret).
	/// </summary>
	private WWW InitRequest(string method, Dictionary<string, string> param = null)
	{
		// Callers may pass null. A dictionary that is passed in is changed in place, gaining the
		// fixed fields, sig and possibly sid. If it already holds one of those keys, Add throws
		// ArgumentException.
		if (param == null)
		{
			param = new Dictionary<string, string>();
		}
		param.Add("api_id", currentParams["api_id"]);
		param.Add("method", method);
		param.Add("format", "XML");
		param.Add("v", "3.0");
		
		// Pairs are sorted by key and joined with no separator. For friends.get with api_id 42
		// this gives "api_id=42format=XMLmethod=friends.getv=3.0". With viewer_id 7 and secret s,
		// the string hashed is "7api_id=42format=XMLmethod=friends.getv=3.0s". Aggregate never
		// sees an empty sequence, because four fields were just added.
		var params_s = param.OrderBy(x => x.Key).Select(x => x.Key + "=" + x.Value).Aggregate((x, y) => x + y);
		// The session secret from the launch parameters takes precedence. The key set through
		// SetAppKey is used only when the parameters hold no "secret" entry.
		string secret = currentParams.ContainsKey("secret") ? currentParams["secret"] : appKey;
		params_s = currentParams["viewer_id"] + params_s + secret;
		param.Add("sig", CalcMD5(params_s));
		// sid is added after the signature has been computed, so it is sent but not covered by
		// sig.
		if (currentParams.ContainsKey("sid"))
		{
			param.Add("sid", currentParams["sid"]);
		}
		
		// Values are URL-escaped only here, so the signature covers the raw values. The query
		// pairs follow the dictionary's enumeration order, not the sorted order used for signing.
		var url = currentParams["api_url"] + "?" + param.Select(x => x.Key + "=" + WWW.EscapeURL(x.Value)).Aggregate((x, y) => x + "&" + y);
		return new WWW(url);
	}
	
	private string CalcMD5(string input)
	{
		// The digest comes back as 32 lowercase hex characters, two per byte ("x2"), which is the
		// form placed in sig.
		MD5 md5 = System.Security.Cryptography.MD5.Create();
		byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
		byte[] hash = md5.ComputeHash(inputBytes);
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i<hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
